using System.Runtime.CompilerServices;
using Opc.Ua;

namespace TelnoLio.Ikd.Ua
{
    /// <summary>
    /// A class that declares constants for all Objects in the Model Design.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Opc.Ua.ModelCompiler", "1.0.0.0")]
    public static class ObjectIds
    {
        public static readonly ExpandedNodeId DriverInstances = new ExpandedNodeId(22u, "http://alarm-systems.example/ikdua/");
    }

    /// <summary>
    /// A class that declares constants for all ObjectTypes in the Model Design.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Opc.Ua.ModelCompiler", "1.0.0.0")]
    public static class ObjectTypeIds
    {
        public static readonly ExpandedNodeId DriverInstanceType = new ExpandedNodeId(1u, "http://alarm-systems.example/ikdua/");
        public static readonly ExpandedNodeId DeviceTypeGroupType = new ExpandedNodeId(4u, "http://alarm-systems.example/ikdua/");
        public static readonly ExpandedNodeId ChildsType = new ExpandedNodeId(6u, "http://alarm-systems.example/ikdua/");
        public static readonly ExpandedNodeId DeviceType = new ExpandedNodeId(7u, "http://alarm-systems.example/ikdua/");
    }

    /// <summary>
    /// A class that declares constants for all Variables in the Model Design.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Opc.Ua.ModelCompiler", "1.0.0.0")]
    public static class VariableIds
    {
        public static readonly ExpandedNodeId DriverInstanceType_Id = new ExpandedNodeId(2u, "http://alarm-systems.example/ikdua/");
        public static readonly ExpandedNodeId DriverInstanceType_DriverId = new ExpandedNodeId(3u, "http://alarm-systems.example/ikdua/");
        public static readonly ExpandedNodeId DeviceTypeGroupType_DeviceTypeId = new ExpandedNodeId(5u, "http://alarm-systems.example/ikdua/");
        public static readonly ExpandedNodeId DeviceType_SDN = new ExpandedNodeId(8u, "http://alarm-systems.example/ikdua/");
        public static readonly ExpandedNodeId DeviceType_DeviceTypeId = new ExpandedNodeId(9u, "http://alarm-systems.example/ikdua/");
        public static readonly ExpandedNodeId DeviceType_DeviceName = new ExpandedNodeId(10u, "http://alarm-systems.example/ikdua/");
        public static readonly ExpandedNodeId DeviceType_ParentId = new ExpandedNodeId(11u, "http://alarm-systems.example/ikdua/");
        public static readonly ExpandedNodeId DeviceType_State = new ExpandedNodeId(12u, "http://alarm-systems.example/ikdua/");
        public static readonly ExpandedNodeId DeviceType_StateText = new ExpandedNodeId(13u, "http://alarm-systems.example/ikdua/");
        public static readonly ExpandedNodeId DeviceType_MsgText = new ExpandedNodeId(14u, "http://alarm-systems.example/ikdua/");
        public static readonly ExpandedNodeId DeviceType_MsgCode = new ExpandedNodeId(15u, "http://alarm-systems.example/ikdua/");
        public static readonly ExpandedNodeId DeviceType_Params = new ExpandedNodeId(16u, "http://alarm-systems.example/ikdua/");
        public static readonly ExpandedNodeId DeviceType_EventTime = new ExpandedNodeId(17u, "http://alarm-systems.example/ikdua/");
        public static readonly ExpandedNodeId DeviceType_MsgType = new ExpandedNodeId(18u, "http://alarm-systems.example/ikdua/");
        public static readonly ExpandedNodeId DeviceType_MsgPriority = new ExpandedNodeId(19u, "http://alarm-systems.example/ikdua/");
        public static readonly ExpandedNodeId DeviceType_AdditionalParams = new ExpandedNodeId(20u, "http://alarm-systems.example/ikdua/");
        public static readonly ExpandedNodeId DeviceType_ControlCommand = new ExpandedNodeId(21u, "http://alarm-systems.example/ikdua/");
    }
}
