/*
 * Builds the shared fixtures for the OPC UA tests: a fresh host core with a fixed device tree and
 * one operator, a loaded host over it, the test certificate, and reflection helpers for non-public
 * members. Test parallelization is turned off for the whole assembly, because every server test
 * uses the same fixed ports.
 */
using System;
using System.IO;
using System.Reflection;
using BastionHost;
using OPCUASrvDriver;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace OPCUASrvDriver.Tests
{
    /// <summary>
    /// A host core with the driver's device, a controller with a group of two doors and a reader,
    /// two PCN servers, each with an object and its loop, a device of the restricted driver, and one operator.
    /// </summary>
    internal static class TestHost
    {
        public const int OtherDriverId = 0x1000000;

        /// <summary>
        /// Read once, when the class is first used, from Data/server.pfx beside the test binaries;
        /// if the file is absent, the type initializer fails and so does every test that touches
        /// TestHost.
        /// </summary>
        public static readonly byte[] Certificate = File.ReadAllBytes(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "server.pfx"));

        public const string CertificatePassword = "secret";

        public static Core NewCore()
        {
            var core = new Core();
            // SDN 1 is the driver's own device, the one the settings tests open.
            core.Devices.Add(1, Consts.DriverID, 26, "OPC UA");
            var controller = core.Devices.Add(100, OtherDriverId, 5, "Контроллер");
            var group = core.Devices.Add(101, OtherDriverId, 43, "Группа", controller);
            core.Devices.Add(102, OtherDriverId, 3, "Дверь 1", group);
            core.Devices.Add(103, OtherDriverId, 3, "Дверь 2", group);
            core.Devices.Add(104, OtherDriverId, 19, "Считыватель", controller);
            var pcn = core.Devices.Add(300, Consts.PCNSrvDriverID, 26, "ПЦН");
            var pcnServer = core.Devices.Add(301, Consts.PCNSrvDriverID, 26, "Сервер 1", pcn);
            // Objects have type 0 and sit between each PCN server and its loop.
            var pcnObject = core.Devices.Add(302, Consts.PCNSrvDriverID, 0, "Объект 1", pcnServer);
            core.Devices.Add(303, Consts.PCNSrvDriverID, 6, "Шлейф 1", pcnObject);
            var secondPcnServer = core.Devices.Add(304, Consts.PCNSrvDriverID, 26, "Сервер 2", pcn);
            var secondPcnObject = core.Devices.Add(305, Consts.PCNSrvDriverID, 0, "Объект 2", secondPcnServer);
            core.Devices.Add(306, Consts.PCNSrvDriverID, 6, "Шлейф 2", secondPcnObject);
            var restricted = core.Devices.Add(200, Consts.RestrictedDriverId, 5, Consts.RestrictedDriverName);
            core.Devices.Add(201, Consts.RestrictedDriverId, 8, "Пожарный шлейф", restricted);
            // Role 7 is what a successful login of this operator is expected to grant.
            core.Operators.Add("operator", "12345", 7);
            return core;
        }

        public static Host LoadedHost(Core core)
        {
            var host = new Host(core);
            host.Load();
            return host;
        }

        public static T Field<T>(object instance, string name) =>
            (T)instance.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(instance);

        /// <summary>
        /// The name must resolve to exactly one non-public instance method whose signature fits T,
        /// and the delegate is bound to the given instance.
        /// </summary>
        public static T Method<T>(object instance, string name) where T : Delegate =>
            (T)Delegate.CreateDelegate(typeof(T), instance, instance.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic));
    }
}
