/*
 * Builds and maintains an OPC UA address space that mirrors the core's device tree. LoadDevices
 * walks the core's logical devices and creates a driver-instance node for each top-level one under
 * the predefined DriverInstances node. It then fills that node either by connection hierarchy or
 * grouped by device type, with a separate path for the Consts.PCNSrvDriverID driver.
 * CreateDeviceNode records every DeviceState in _deviceNodesMap by SDN, and ApplyEventAsync and
 * ApplyStateAsync later look devices up there to update properties and push values to monitored
 * items. Client writes to a device's ControlCommand go through OnWriteValue to the controlDevice
 * callback supplied to the constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using TelnoLio.Ikd.Ua;
using TelnoLio.Addons.NDebug.Common;
using TelnoLio.Bastion.IKDv2;
using Jaldevan.Bastion.Com;
using OPCUASrvDriver.Configuration;
using Opc.Ua;
using Opc.Ua.Server;

namespace OPCUASrvDriver.OPC
{
    public class BastionNodeManager: CustomNodeManager2
    {
        private const string DebugName = "OPC Server node manager";
        /// <summary>
        /// In the by-type layout, devices of this type act only as containers: their children are
        /// walked, but the device itself gets no node.
        /// </summary>
        private const int GroupDeviceTypeId = 43;
        private readonly ushort _namespaceIndex;
        /// <summary>
        /// Callback taking (SDN, action code, role id) and returning whether the command was
        /// accepted; OnWriteValue is its only caller here.
        /// </summary>
        private readonly Func<int,int,int,bool> _controlDevice;
        private long _lastUsedId;
        /// <summary>
        /// Maps SDN to device node. A null value marks a device that was visited during loading but
        /// has no DeviceState, so lookups can tell it apart from an SDN that is not configured at
        /// all.
        /// </summary>
        private readonly Dictionary<int, DeviceState> _deviceNodesMap =  new Dictionary<int, DeviceState>();

        public BastionNodeManager(IServerInternal server, ApplicationConfiguration configuration, Func<int, int, int, bool> controlDevice)
            : base(server)
        {
            _controlDevice = controlDevice;
            NamespaceUris = new List<string>
            {
                "http://alarm-systems.example/ikdua/",
                "http://alarm-systems.example/ikdua//Instance"
            };

            // Only the second, instance URI is registered or appended; its index is used for every
            // NodeId from New and every browse name created below.
            _namespaceIndex = Server.NamespaceUris.GetIndexOrAppend(NamespaceUris.ElementAt(1));
            _lastUsedId = 0L;
        }

        /// <summary>
        /// The stack calls this for each node created here; it returns the next numeric id from the
        /// shared counter, in the instance namespace.
        /// </summary>
        public override NodeId New(ISystemContext context, NodeState node) =>
            new NodeId(Utils.IncrementIdentifier(ref _lastUsedId), _namespaceIndex);

        public override void CreateAddressSpace(IDictionary<NodeId, IList<IReference>> externalReferences)
        {
            // The base build runs under the manager's Lock, so it cannot interleave with other
            // code that takes the same lock.
            lock (Lock)
            {
                base.CreateAddressSpace(externalReferences);
            }
        }

        private ServiceResult OnWriteValue(
            ISystemContext context,
            NodeState node,
            NumericRange indexRange,
            QualifiedName dataEncoding,
            ref object value,
            ref StatusCode statusCode,
            ref DateTime timestamp)
        {
            try
            {
                // The role id comes from the first granted role. With no role the string is null,
                // int.Parse throws, and the catch below turns that into a bad result.
                var roleId = int.Parse(context.UserIdentity.GrantedRoleIds.FirstOrDefault()?.Identifier.ToString()); 
                // Unboxing cast: the written value must be a boxed int, otherwise the
                // InvalidCastException is reported through the catch.
                var actionCode = (int)value;
                DeviceState device = (node as PropertyState)?.Parent as DeviceState;

                // If the written node is not a property whose parent is a DeviceState, sdn is null
                // and 0 is passed to the callback.
                int? sdn = device?.SDN?.Value;
                
                // The callback runs on the thread pool while this write blocks until it returns;
                // false maps to BadOutOfService.
                bool result = Task.Run( () => _controlDevice(sdn.GetValueOrDefault(), actionCode, roleId) ).Result;
                
                return result ? ServiceResult.Good : new ServiceResult(StatusCodes.BadOutOfService);
            }
            catch (Exception e)
            {
                NDebugCommon.LogEvent(LogEventType.Error, DebugName, "Ошибка применения команды управления: " + e.Message);
                return new ServiceResult(e);
            }
        }

        protected override NodeStateCollection LoadPredefinedNodes(ISystemContext context)
        {
            NodeStateCollection predefinedNodes = new NodeStateCollection();
            // The resource name must match the embedded .uanodes resource in this assembly;
            // LoadDevices looks up its DriverInstances root among the nodes loaded here.
            predefinedNodes.LoadFromBinaryResource(context,
                "OPCUASrvDriver.OPC.TelnoLio.Ikd.Ua.PredefinedNodes.uanodes",
                GetType().GetTypeInfo().Assembly, true);
            return predefinedNodes;
        }
        
        public void LoadDevices(TagsMode tagsMode, IBCore core, Dictionary<int,string> devTypeMap, CancellationToken token)
        {
            try
            {
                var root = FindPredefinedNode(
                    ExpandedNodeId.ToNodeId(TelnoLio.Ikd.Ua.ObjectIds.DriverInstances, Server.NamespaceUris),
                    typeof(NodeState));
                
                var logicDevices = core.DeviceManager.LogicDeviceList as IBUnknownList;

                for (var i = 0; i < logicDevices.Count; i++)
                {
                    token.ThrowIfCancellationRequested();

                    var subDevice = logicDevices[i] as IBSubDevice;

                    // Only top-level logical devices become driver instances; nested devices are
                    // reached through their parents' Childs lists.
                    if (subDevice.ParentDevice == null)
                    {
                        var driverInstance = new DriverInstanceState(null);
                        driverInstance.Create(SystemContext, null, new QualifiedName(subDevice.Name, _namespaceIndex), null, true);

                        // Each parent-child link is added in both directions, forward from the
                        // parent and inverse from the child, before the child is registered. Every
                        // node created below follows the same pattern.
                        root.AddReference(ReferenceTypeIds.Organizes, false, driverInstance.NodeId);
                        driverInstance.AddReference(ReferenceTypeIds.Organizes, true, root.NodeId);
                        AddPredefinedNode(SystemContext, driverInstance);

                        driverInstance.DriverId.Value = subDevice.DRIVERID;
                        driverInstance.Id.Value = subDevice.DeviceNo;
                        
                        var childs = new ChildsState(null);
                        childs.Create(SystemContext, null, new QualifiedName("Childs", _namespaceIndex), null, true);
                        driverInstance.AddReference(ReferenceTypeIds.Organizes, false, childs.NodeId);
                        childs.AddReference(ReferenceTypeIds.Organizes, true, driverInstance.NodeId);
                        AddPredefinedNode(SystemContext, childs);

                        if (tagsMode == TagsMode.ByConnection)
                        {
                            AddDeviceByConnection(childs, subDevice, token);
                        }
                        else
                        {
                            // A fresh type map per driver instance, so type groups are never
                            // shared between instances.
                            var typesGroupMap = new Dictionary<int, BaseObjectState>();
                            if (subDevice.DRIVERID == Consts.PCNSrvDriverID)
                            {
                                AddPcnDevice(childs, subDevice, devTypeMap, typesGroupMap, token);
                            }
                            else
                            {
                                AddDeviceByType(childs, subDevice, devTypeMap, typesGroupMap, token);
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Every failure, including OperationCanceledException from the token, is rethrown
                // as a plain Exception that keeps only the message, so callers cannot detect
                // cancellation by type.
                throw new Exception("Ошибка при загрузке кэша устройств: " + e.Message);
            }
        }

        private void AddDeviceByConnection(BaseObjectState parentNode, IBSubDevice subDevice, CancellationToken token)
        {
            if (subDevice != null)
            {
                // Returns the new device's Childs node, which becomes the parent of its children,
                // so the tree follows the connection hierarchy one level per device.
                var currentDeviceNode = CreateDeviceNode(parentNode, subDevice);

                var childs = subDevice.Childs as IBUnknownList;

                if (childs != null && childs.Count > 0)
                {
                    for (int i = 0; i < childs.Count; i++)
                    {
                        token.ThrowIfCancellationRequested();
                        var childSubDevice = childs[i] as IBSubDevice;
                        // A list item that is not an IBSubDevice arrives as null and is skipped by
                        // the null check at the top of the recursion.
                        AddDeviceByConnection(currentDeviceNode, childSubDevice, token);
                    }
                }
            }
        }

        private void AddDeviceByType(BaseObjectState parentNode, IBSubDevice subDevice, Dictionary<int, string> devTypeMap,
                                    Dictionary<int, BaseObjectState> typesGroupMap, CancellationToken token)
        {
            // Marks the device as visited with no node; if a DeviceState is created for it
            // afterwards, CreateDeviceNode replaces this entry.
            _deviceNodesMap[subDevice.SDN] = null;
            var childs = subDevice.Childs as IBUnknownList;

            for (int i = 0; i < childs.Count; i++)
            {
                token.ThrowIfCancellationRequested();
                
                var child = childs[i] as IBSubDevice;

                // Group devices get no node, and their children are flattened into the same
                // parentNode and type map.
                if (child.DevType == GroupDeviceTypeId)
                {
                    AddDeviceByType(parentNode, child, devTypeMap, typesGroupMap, token);

                    continue;
                }

                // This type already has a group under this parent. For example, two devices of
                // type 5 share one group. The code descends first, which places the child's
                // descendants into type groups under the same parentNode. It then adds the child,
                // without its own Childs node, to the existing group.
                if (typesGroupMap.TryGetValue(child.DevType, out var childsRoot))
                {
                    AddDeviceByType(parentNode, child, devTypeMap, typesGroupMap, token);
                    CreateDeviceNode(childsRoot, child, false);
                    continue;
                }

                // A type missing from devTypeMap still gets a group, whose browse name is built
                // from the null lookup result.
                devTypeMap.TryGetValue(child.DevType, out var devTypeName);
                var typeGroup = new DeviceTypeGroupState(null);
                typeGroup.Create(SystemContext, null, new QualifiedName($"{devTypeName}", _namespaceIndex), null, true);

                parentNode.AddReference(ReferenceTypeIds.Organizes, false, typeGroup.NodeId);
                typeGroup.AddReference(ReferenceTypeIds.Organizes, true, parentNode.NodeId);
                AddPredefinedNode(SystemContext, typeGroup);
                
                typeGroup.DeviceTypeId.Value = child.DevType;

                var typeChildsNode = new ChildsState(null);
                typeChildsNode.Create(SystemContext, null, new QualifiedName("Childs", _namespaceIndex), null, true);
                typeGroup.AddReference(ReferenceTypeIds.Organizes, false, typeChildsNode.NodeId);
                typeChildsNode.AddReference(ReferenceTypeIds.Organizes, true, typeGroup.NodeId);
                AddPredefinedNode(SystemContext, typeChildsNode);

                // Registered before the recursive call, so descendants of the same type inside
                // this child join this group instead of creating a second one.
                typesGroupMap[child.DevType] = typeChildsNode;
                
                AddDeviceByType(parentNode, child, devTypeMap, typesGroupMap, token);
                CreateDeviceNode(typeChildsNode, child, false);

            }
        }

        /// <summary>
        /// Each direct child gets its own DeviceState with a Childs node, and that child's own
        /// children are laid out by type beneath it.
        /// </summary>
        private void AddPcnDevice(BaseObjectState parentNode, IBSubDevice subDevice, Dictionary<int, string> devTypeMap,
                                         Dictionary<int, BaseObjectState> typesGroupMap, CancellationToken token)
        {
            _deviceNodesMap[subDevice.SDN] = null;
            var childs = subDevice.Childs as IBUnknownList;

            if (childs != null && childs.Count > 0)
            {
                for (var i = 0; i < childs.Count; i++)
                {
                    var child = childs[i] as IBSubDevice;
                    var pcnNode = CreateDeviceNode(parentNode, child, true);
                    // Cleared per child so type groups stay scoped to one node; otherwise a device
                    // whose type was seen under an earlier node would be placed in that node's
                    // group.
                    typesGroupMap.Clear();

                    var pcnChilds = child.Childs as IBUnknownList;

                    if (pcnChilds != null && pcnChilds.Count > 0)
                    {
                        for (var j = 0; j < pcnChilds.Count; j++)
                        {
                            var pcnChild = pcnChilds[j] as IBSubDevice;
                            // The cancellation token is checked only inside AddDeviceByType, not
                            // in these two loops.
                            AddDeviceByType(pcnNode, pcnChild, devTypeMap, typesGroupMap, token);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the new Childs node when withChildGroup is true and null otherwise; the by-type
        /// callers pass false and ignore the result.
        /// </summary>
        private BaseObjectState CreateDeviceNode(BaseObjectState parentNode, IBSubDevice subDevice, bool withChildGroup = true)
        {
            var deviceNode = new DeviceState(null);
            deviceNode.Create(SystemContext, null, new QualifiedName(subDevice.Name, _namespaceIndex), null,
                true);

            parentNode.AddReference(ReferenceTypeIds.Organizes, false, deviceNode.NodeId);
            deviceNode.AddReference(ReferenceTypeIds.Organizes, true, parentNode.NodeId);
            AddPredefinedNode(SystemContext, deviceNode);

            // Overwrites any null marker for this SDN, which makes the device a target for event
            // and state updates.
            _deviceNodesMap[subDevice.SDN] = deviceNode;
            deviceNode.SDN.Value = subDevice.SDN;
            deviceNode.DeviceTypeId.Value = subDevice.DevType;
            deviceNode.DeviceName.Value = subDevice.Name;
            // -1 marks a device without a parent.
            deviceNode.ParentId.Value = subDevice.ParentDevice != null ? subDevice.ParentDevice.SDN : -1;
            deviceNode.State.Value = subDevice.State;
            deviceNode.StateText.Value = Consts.DeviceStatesCode[subDevice.State];

            // Client writes to this device's ControlCommand go to OnWriteValue, which finds the
            // device again through the property's Parent.
            deviceNode.ControlCommand.OnWriteValue = OnWriteValue;
            
            if (withChildGroup)
            {
                var childsNode = new ChildsState(null);
                childsNode.Create(SystemContext, null, new QualifiedName("Childs", _namespaceIndex), null, true);
                deviceNode.AddReference(ReferenceTypeIds.Organizes, false, childsNode.NodeId);
                childsNode.AddReference(ReferenceTypeIds.Organizes, true, deviceNode.NodeId);
                AddPredefinedNode(SystemContext, childsNode);

                return childsNode;
            }

            return null;
        }
        
        /// <summary>
        /// Sets the value, then scans every monitored item of this manager and queues a DataValue,
        /// with both timestamps set to timeStamp, on each item that watches this property.
        /// </summary>
        private void SetValueAndSendMonitoringMessage<T>(PropertyState prop, T value, DateTime timeStamp)
        {
            prop.Value = value;
            foreach (var monitoringItem in MonitoredItems.Values.Where(n => ((MonitoredItem)n).NodeId == prop.NodeId))
            {
                monitoringItem.QueueValue(new DataValue(new Variant(prop.Value)) { ServerTimestamp = timeStamp, SourceTimestamp = timeStamp}, ServiceResult.Good);
            }
        }

        internal Task  ApplyEventAsync(int sdn, DateTime now, string text, BastionMessage message, DeviceEvent @event,
                                       DeviceStateEntry state, string parameters, string additionalParameters)
        {
            // Runs on the thread pool; the returned Task completes once all properties are
            // updated.
            return Task.Run(() =>
            {
                if (!_deviceNodesMap.TryGetValue(sdn, out var deviceNode))
                {
                    NDebugCommon.LogEvent(LogEventType.Warning, DebugName, "Обнаружено событие от устройства, которое отсутствует в конфигурации сервера OPC");
                    return;
                }

                // Devices visited during loading but given no node are ignored without a warning.
                if (deviceNode == null)
                {
                    return;
                }
                
                SetValueAndSendMonitoringMessage(deviceNode.MsgCode, @event.Code, now);
                SetValueAndSendMonitoringMessage(deviceNode.MsgText, text, now);
                // The event time is converted to local time, while both timestamps of the queued
                // values use now.
                SetValueAndSendMonitoringMessage(deviceNode.EventTime, @event.Time.ToLocalTime(), now);
                SetValueAndSendMonitoringMessage(deviceNode.MsgType, message.EventType, now);
                SetValueAndSendMonitoringMessage(deviceNode.MsgPriority, message.EventPriority, now);
                SetValueAndSendMonitoringMessage(deviceNode.Params, parameters, now);
                SetValueAndSendMonitoringMessage(deviceNode.AdditionalParams, additionalParameters, now);

                // The state argument only decides whether state is updated; the values written
                // come from @event.State.Code.
                if (state != null)
                {
                    SetValueAndSendMonitoringMessage(deviceNode.State, @event.State.Code, now);
                    SetValueAndSendMonitoringMessage(deviceNode.StateText, Consts.DeviceStatesCode[@event.State.Code], now);
                }
            });
        }

        internal Task ApplyStateAsync(int sdn, DateTime now, DeviceStateEntry state)
        {
            return Task.Run(() =>
            {
                if (!_deviceNodesMap.TryGetValue(sdn, out var deviceNode))
                {
                    NDebugCommon.LogEvent(LogEventType.Warning, DebugName, "Обнаружено изменение состояния устройства, которое отсутствует в конфигурации сервера OPC");
                    return;
                }
                
                // A null state or a device without a node leaves the node unchanged, with nothing
                // logged.
                if (state != null && deviceNode != null)
                {
                    deviceNode.State.Value = state.Code;
                    deviceNode.StateText.Value = Consts.DeviceStatesCode[state.Code];
                    
                    SetValueAndSendMonitoringMessage(deviceNode.State, state.Code, now);
                    SetValueAndSendMonitoringMessage(deviceNode.StateText, Consts.DeviceStatesCode[state.Code], now);
                }
            });
        }

        /// <summary>
        /// Also returns true for SDNs mapped to null, that is, devices visited during loading but
        /// given no node.
        /// </summary>
        internal bool CheckIfDeviceExists(int sdn)
        {
            return _deviceNodesMap.ContainsKey(sdn);
        }
    }
}
