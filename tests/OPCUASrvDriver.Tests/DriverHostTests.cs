/*
 * xUnit tests of the driver in a test host. Three of them load the driver into a core built by
 * TestHost.NewCore, read the device's private fields by name through TestHost.Field and check
 * through ServerBase.Connect that no server listens. The others turn core events and states into
 * BastionMessage objects, and register and unregister OPCInfo under HKEY_CLASSES_ROOT.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using BastionHost;
using Microsoft.Win32;
using Opc.Ua.Server;
using OPCUASrvDriver.Configuration;
using Xunit;

namespace OPCUASrvDriver.Tests
{
    public class DriverHostTests
    {
        [Fact]
        public void TheDriverLoadsInTheHostAndStaysWithoutAServerWhileTheLicenceIsRefused()
        {
            // The subdevice with SDN 1 is set up before the host loads, so the field checks below
            // show that the device read these saved parameters. The certificate goes in as Base64
            // text.
            var core = TestHost.NewCore();
            var parameters = ((Device)core.Devices.GetSubDeviceBySdn(1)).Params;
            parameters.WriteBool(Consts.TagRecord.IsEnabled, true);
            parameters.WriteInt(Consts.TagRecord.PortOpcTcp, 48101);
            parameters.WriteStr(Consts.TagRecord.CertificateOpcUa, Convert.ToBase64String(TestHost.Certificate));
            parameters.WriteStr(Consts.TagRecord.PasswordCertificate, TestHost.CertificatePassword);

            var host = TestHost.LoadedHost(core);

            Assert.IsType<OPCDevice>(host.Device);
            Assert.IsType<OPCNet>(host.Net);
            // Loading subscribes exactly once to the core's events and once to its devices.
            Assert.Single(core.Events.Subscribers);
            Assert.Single(core.Devices.Subscribers);
            Assert.Equal(48101, TestHost.Field<int>(host.Device, "_portOpcTcp"));
            Assert.True(TestHost.Field<bool>(host.Device, "_isEnabled"));
            // Loading registers exactly one licence list, which holds the single value 1.
            var licence = Assert.Single(core.Licenses.Lists);
            Assert.Equal(new List<uint> { 1 }, licence.Value);
            Assert.Null(TestHost.Field<OpcUaServer>(host.Device, "_serverInstance"));
            // Connect looks only at the port, so it throws when nothing in this process has
            // claimed 48101, which means no server was started.
            Assert.Throws<EndpointNotFoundException>(() => ServerBase.Connect("opc.tcp://localhost:48101/" + Consts.OPCProgID));
            Assert.Equal(-1, new OPCDeviceClass { Core = new Core() }.GetDeviceNoForMenu());

            // The quit command returns false and removes the licence list that was registered at
            // load.
            Assert.False(host.Execute("quit"));
            Assert.Empty(core.Licenses.Lists);
        }

        [Fact]
        public void SavedParametersComeBackThroughRestoreAndReloadConfig()
        {
            var core = TestHost.NewCore();
            var host = TestHost.LoadedHost(core);
            var configuration = new ConfigurationOpcUa(core.Devices.GetSubDeviceBySdn(1))
            {
                PortHttps = 48111,
                PortOpcTcp = 48112,
                TreeMode = TagsMode.ByTypeDevices,
                IsEnabled = true
            };
            // Save writes to the same subdevice that a new ConfigurationOpcUa then reads back,
            // giving a round trip of all four values.
            configuration.Save();

            var restored = new ConfigurationOpcUa(core.Devices.GetSubDeviceBySdn(1));
            Assert.Equal(48111, restored.PortHttps);
            Assert.Equal(48112, restored.PortOpcTcp);
            Assert.Equal(TagsMode.ByTypeDevices, restored.TreeMode);
            Assert.True(restored.IsEnabled);

            // After reload the device holds the new ports and tree mode, yet it still has no
            // server, even though IsEnabled was saved as true.
            Assert.True(host.Execute("reload"));
            Assert.Equal(48111, TestHost.Field<int>(host.Device, "_portHttps"));
            Assert.Equal(48112, TestHost.Field<int>(host.Device, "_portOpcTcp"));
            Assert.Equal(TagsMode.ByTypeDevices, TestHost.Field<TagsMode>(host.Device, "_tagsMode"));
            Assert.Null(TestHost.Field<OpcUaServer>(host.Device, "_serverInstance"));
        }

        [Fact]
        public void HostEventsAndStatesBecomeBastionMessages()
        {
            var core = TestHost.NewCore();
            var connection = new BastionConnection(core);
            var messages = new List<BastionMessage>();
            connection.NewMessage += messages.Add;
            connection.Initialize();

            var time = new DateTime(2026, 12, 1, 8, 30, 0);
            // Each call gives one message, in order. This record, the state set on 103, the
            // EventRecord for 104 and the OnState call become messages 0 to 3.
            core.Events.Raise(new MsgRecord
            {
                SDN = 102, Code = 40, Time = time, PreparedText = "Проход", Priority = 3, MsgType = 1,
                FULLCARDCODE = "00AB12", CardNo = "4370", DetectedStr = "вход", ExtInt = 2,
                PersInfo = new PersInfo { Name = "Иванов", FirstName = "Иван", SecondName = "", PassType = 2 },
                State = new State { Code = 40, Id = 9, Time = time }
            });
            core.Devices.SetState(103, 4);
            core.Events.Raise(new EventRecord { SDN = 104, Code = 7 });
            connection.OnState(core.Devices.GetSubDeviceBySdn(103), null);

            Assert.Equal(4, messages.Count);
            var message = messages[0];
            Assert.Equal(MessageType.Event, message.MessageType);
            Assert.Equal(102, message.SDN);
            Assert.Equal(3, message.EventPriority);
            Assert.Equal(1, message.EventType);
            Assert.Equal("Проход", message.Event.Text);
            Assert.Equal("4370", message.Event.CardNo);
            Assert.Equal(40, message.Event.State.Code);
            // Parameters holds lower-case key=value pairs joined by ';', and the empty SecondName
            // is left out. In AdditionalParams the unset ExtDouble shows as 0, and ExtStr1 and
            // ExtStr2 show as empty values.
            Assert.Equal("fullcardcode=00AB12;name=Иванов;firstname=Иван;passtype=2", message.Event.Parameters);
            Assert.Equal("detectedstr=вход;extdouble=0;extint=2;extstr1=;extstr2=", message.Event.AdditionalParams);

            Assert.Equal(MessageType.State, messages[1].MessageType);
            Assert.Equal(103, messages[1].SDN);
            Assert.Equal(4, messages[1].State.Code);
            Assert.Null(messages[1].Event);

            // A bare EventRecord gives an event with only its code, with no text and no priority.
            // OnState with a null state gives a message whose State is null.
            Assert.Equal(7, messages[2].Event.Code);
            Assert.Null(messages[2].Event.Text);
            Assert.Null(messages[2].EventPriority);
            Assert.Null(messages[3].State);
        }

        [Fact]
        public void RegAndUnregWriteAndRemoveTheImplementedCategory()
        {
            // The key path puts the class GUID in B format, with braces, under CLSID in
            // HKEY_CLASSES_ROOT.
            var categories = @"CLSID\" + typeof(OPCInfo).GUID.ToString("B") + @"\Implemented Categories";

            // Reg writes exactly one implemented category, the GUID of IBCustomDeviceClass, and
            // Unreg deletes the whole Implemented Categories key.
            OPCInfo.Reg(typeof(OPCInfo));
            using (var key = Registry.ClassesRoot.OpenSubKey(categories))
            {
                Assert.Equal(new[] { typeof(Jaldevan.Bastion.Com.IBCustomDeviceClass).GUID.ToString("B") }, key.GetSubKeyNames());
            }

            OPCInfo.Unreg(typeof(OPCInfo));
            Assert.Null(Registry.ClassesRoot.OpenSubKey(categories));
        }
    }
}
