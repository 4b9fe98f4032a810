/*
 * Runs the OPC UA server against a loaded test host and checks it end to end through an in-process
 * client. Start brings the server up, builds its tag tree from the host core, gives it to the
 * device and connects the client, after which Node walks that tree by browse names. Tests then
 * drive the host through its command line or core events, poll tags with WaitFor, and write
 * control commands through sessions, checking the commands the core records. xUnit builds a new
 * instance per test, so each test gets a fresh core, host and server, and Dispose stops the server
 * so the fixed ports are free again.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using BastionHost;
using Opc.Ua;
using Opc.Ua.Server;
using TelnoLio.Ikd.Ua;
using Xunit;

namespace OPCUASrvDriver.Tests
{
    /// <summary>
    /// Starts behind the licence check of OPCDevice.InitializeOPC: the server as it creates it, on
    /// the device's own ControlDeviceFromOpc and VerifyUser, handed to the device as its server.
    /// </summary>
    public class OpcUaServerTests : IDisposable
    {
        private readonly Core _core = TestHost.NewCore();
        private readonly Host _host;
        private readonly OpcUaServer _server;
        private IServerInternal _client;

        public OpcUaServerTests()
        {
            _host = TestHost.LoadedHost(_core);
            // Binds the device's non-public ControlDeviceFromOpc and VerifyUser, so logins and
            // control writes reach the device's own code; the client connects on 48202, the second
            // port given here.
            _server = new OpcUaServer(
                48201,
                48202,
                TestHost.Method<Func<int, int, int, bool>>(_host.Device, "ControlDeviceFromOpc"),
                TestHost.Method<Func<string, string, int>>(_host.Device, "VerifyUser"));
        }

        public void Dispose()
        {
            _server.Stop();
        }

        /// <summary>
        /// The order matters: devices are loaded into a started server, and the client connects
        /// only after that, since Node reads the tree through it.
        /// </summary>
        private async Task Start(TagsMode mode)
        {
            await _server.StartAsync(TestHost.Certificate, TestHost.CertificatePassword);
            _server.LoadDevices(mode, _core, Consts.DeviceTypePluralNames, CancellationToken.None);
            _host.Device.GetType().GetField("_serverInstance", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(_host.Device, _server);
            _client = ServerBase.Connect("opc.tcp://localhost:48202/" + Consts.OPCProgID);
        }

        /// <summary>
        /// The node at the end of a path of browse names, down Organizes references from DriverInstances.
        /// </summary>
        private NodeState Node(params string[] path)
        {
            var node = _client.NodeManager.FindNode(ExpandedNodeId.ToNodeId(ObjectIds.DriverInstances, _client.NamespaceUris));
            foreach (var name in path)
            {
                // Each step follows only forward Organizes references; SingleOrDefault throws if
                // two children share the name, and no match fails the assert with the missing name
                // in its message.
                node = node.References
                    .Where(r => r.ReferenceTypeId == ReferenceTypeIds.Organizes && !r.IsInverse)
                    .Select(r => _client.NodeManager.FindNode(r.TargetId))
                    .SingleOrDefault(n => n.BrowseName.Name == name);
                Assert.True(node != null, "Нет узла " + name);
            }
            return node;
        }

        private static void WaitFor(Func<bool> condition)
        {
            // SpinUntil polls for up to 5000 ms and returns false on timeout, which fails the test
            // instead of letting it hang.
            Assert.True(SpinWait.SpinUntil(condition, 5000));
        }

        /// <summary>
        /// Writes an action code to the device's ControlCommand node under the given session; tests
        /// judge success or refusal from the returned status only.
        /// </summary>
        private ServiceResult Write(Session session, DeviceState device, int actionCode) =>
            _client.NodeManager.Write(session, device.ControlCommand.NodeId, actionCode);

        [Fact]
        public async Task HostEventsShowInTagsAndAnOperatorsWriteControlsTheDevice()
        {
            await Start(TagsMode.ByConnection);
            // In ByConnection mode the tree follows the host hierarchy, each level below a Childs
            // folder: driver instance, controller 100, group 101, door 102.
            var door = (DeviceState)Node("Контроллер", "Childs", "Контроллер", "Childs", "Группа", "Childs", "Дверь 1");
            Assert.Equal(102, door.SDN.Value);
            Assert.Equal(101, door.ParentId.Value);
            Assert.Equal("Нормальное состояние", door.StateText.Value);
            var monitored = new MonitoredItem(1, door.MsgText.NodeId);
            var secondMonitored = new MonitoredItem(2, door.MsgText.NodeId);
            var nodeManager = _client.NodeManager.NodeManagers.Single();
            // Two items on the same MsgText node check that one value change reaches every
            // registered item.
            nodeManager.MonitoredItems[monitored.Id] = monitored;
            nodeManager.MonitoredItems[secondMonitored.Id] = secondMonitored;

            Assert.True(_host.Execute("event 102 40 3 Проход"));
            // The test takes a non-null AdditionalParams as the sign that the event has been
            // applied, and reads the other tags only after it.
            WaitFor(() => door.AdditionalParams.Value != null);
            Assert.Equal("Проход", door.MsgText.Value);
            Assert.Equal(40, door.MsgCode.Value);
            Assert.Equal(3, door.MsgPriority.Value);
            Assert.Equal("Проход", monitored.LastValue.Value);
            Assert.Equal("Проход", secondMonitored.LastValue.Value);
            // An event changes only the message tags; the state text stays as it was before.
            Assert.Equal("Нормальное состояние", door.StateText.Value);

            // Raised straight on the core's events instead of through the host command line; state
            // code 4 is expected to show as Тревога.
            _core.Events.Raise(new MsgRecord { SDN = 102, Code = 33, PreparedText = "Тревога зоны", State = new State { Code = 4 } });
            WaitFor(() => door.StateText.Value == "Тревога");
            Assert.Equal(4, door.State.Value);

            // The operator from TestHost.NewCore logs in, and its role 7 comes back as the one
            // granted role NodeId.
            var session = _client.SessionManager.ActivateSession(new UserNameIdentityToken { UserName = "operator", DecryptedPassword = "12345" });
            Assert.Equal(new NodeId("7"), session.Identity.GrantedRoleIds.Single());
            Assert.True(ServiceResult.IsGood(Write(session, door, 5)));
            // The write reaches the core as one (SDN, action) command, here (102, 5), and the tag
            // keeps the written value.
            Assert.Equal((102, 5), _core.Devices.Commands.Single());
            Assert.Equal(5, door.ControlCommand.Value);
        }

        [Fact]
        public async Task ByConnectionKeepsGroupsAndFollowsStateChanges()
        {
            await Start(TagsMode.ByConnection);
            // Groups keep their own node in this mode, with the host type 43 set in NewCore.
            var group = (DeviceState)Node("Контроллер", "Childs", "Контроллер", "Childs", "Группа");
            var reader = (DeviceState)Node("Контроллер", "Childs", "Контроллер", "Childs", "Считыватель");
            // The top node is the driver instance for SDN 100 and carries the controller's driver
            // id, not the OPC UA driver's.
            var driverInstance = (DriverInstanceState)Node("Контроллер");
            Assert.Equal(43, group.DeviceTypeId.Value);
            Assert.Equal(TestHost.OtherDriverId, driverInstance.DriverId.Value);
            Assert.Equal(100, driverInstance.Id.Value);

            // Changes the reader's state through the host command line; the same code 4 again
            // yields Тревога.
            Assert.True(_host.Execute("state 104 4"));
            WaitFor(() => reader.StateText.Value == "Тревога");
            Assert.Equal(4, reader.State.Value);
        }

        [Fact]
        public async Task ByTypeFlattensGroupsAndGivesEveryDeviceOfATypeItsEvents()
        {
            await Start(TagsMode.ByTypeDevices);
            // In ByTypeDevices mode devices are regrouped by type, so both doors of group 101 sit
            // directly under Двери.
            var doors = (DeviceTypeGroupState)Node("Контроллер", "Childs", "Двери");
            Assert.Equal(3, doors.DeviceTypeId.Value);
            var secondDoor = (DeviceState)Node("Контроллер", "Childs", "Двери", "Childs", "Дверь 2");
            Node("Контроллер", "Childs", "Считыватели", "Childs", "Считыватель");
            // The loop is reached from its PCN server through Охранные шлейфы, without passing its
            // object 302.
            var pcnLoop = (DeviceState)Node("ПЦН", "Childs", "Сервер 1", "Childs", "Охранные шлейфы", "Childs", "Шлейф 1");
            Node("ПЦН", "Childs", "Сервер 2", "Childs", "Охранные шлейфы", "Childs", "Шлейф 2");

            Assert.True(_host.Execute("event 103 12 2 Взлом"));
            Assert.True(_host.Execute("state 303 10"));
            // Waits for both results at once: the event on door 103 and the state change on loop
            // 303.
            WaitFor(() => secondDoor.MsgText.Value == "Взлом" && pcnLoop.StateText.Value == "Взлом");

            var groupEvent = new BastionMessage { SDN = 101, Event = new DeviceEvent { Code = 12 } };
            await _server.ApplyEventAsync(101, DateTime.Now, "Взлом", groupEvent, groupEvent.Event, null, "", "");
        }

        [Fact]
        public async Task RefusesAWrongPasswordAWriteWithoutLoginAndTheRestrictedDriver()
        {
            await Start(TagsMode.ByConnection);
            var door = (DeviceState)Node("Контроллер", "Childs", "Контроллер", "Childs", "Группа", "Childs", "Дверь 1");
            var fireLoop = (DeviceState)Node(Consts.RestrictedDriverName, "Childs", Consts.RestrictedDriverName, "Childs", "Пожарный шлейф");

            var refused = Assert.Throws<ServiceResultException>(() =>
                _client.SessionManager.ActivateSession(new UserNameIdentityToken { UserName = "operator", DecryptedPassword = "54321" }));
            Assert.Equal(StatusCodes.BadIdentityTokenInvalid, refused.Result.StatusCode.Code);

            // A session activated with no identity token cannot write, even to a device the
            // operator may control.
            Assert.False(ServiceResult.IsGood(Write(_client.SessionManager.ActivateSession(null), door, 5)));
            var session = _client.SessionManager.ActivateSession(new UserNameIdentityToken { UserName = "operator", DecryptedPassword = "12345" });
            // A logged-in operator still cannot write to a device of the restricted driver.
            Assert.False(ServiceResult.IsGood(Write(session, fireLoop, 5)));
            // Neither refused write reached the core, and the door's tag kept its initial 0.
            Assert.Empty(_core.Devices.Commands);
            Assert.Equal(0, door.ControlCommand.Value);
        }

        [Theory]
        [InlineData(null)]
        [InlineData(new byte[0])]
        public async Task DoesNotStartWithoutACertificate(byte[] certificate)
        {
            // An empty array is refused with the same ArgumentNullException as null.
            await Assert.ThrowsAsync<ArgumentNullException>(() => _server.StartAsync(certificate, TestHost.CertificatePassword));
            // After the failed start nothing listens on the client port, so connecting finds no
            // endpoint.
            Assert.Throws<System.ServiceModel.EndpointNotFoundException>(() => ServerBase.Connect("opc.tcp://localhost:48202/"));
        }
    }
}
