namespace TelnoLio.Ikd.Ua
{
    /// <summary>
    /// A class that declares constants for all BrowseNames in the model.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Opc.Ua.ModelCompiler", "1.0.0.0")]
    public static class BrowseNames
    {
        /// <summary>
        /// The BrowseName for the AdditionalParams component.
        /// </summary>
        public const string AdditionalParams = "AdditionalParams";

        /// <summary>
        /// The BrowseName for the ChildsType component.
        /// </summary>
        public const string ChildsType = "ChildsType";

        /// <summary>
        /// The BrowseName for the ControlCommand component.
        /// </summary>
        public const string ControlCommand = "ControlCommand";

        /// <summary>
        /// The BrowseName for the DeviceName component.
        /// </summary>
        public const string DeviceName = "DeviceName";

        /// <summary>
        /// The BrowseName for the DeviceType component.
        /// </summary>
        public const string DeviceType = "DeviceType";

        /// <summary>
        /// The BrowseName for the DeviceTypeGroupType component.
        /// </summary>
        public const string DeviceTypeGroupType = "DeviceTypeGroupType";

        /// <summary>
        /// The BrowseName for the DeviceTypeId component.
        /// </summary>
        public const string DeviceTypeId = "DeviceTypeId";

        /// <summary>
        /// The BrowseName for the DriverId component.
        /// </summary>
        public const string DriverId = "DriverId";

        /// <summary>
        /// The BrowseName for the DriverInstances component.
        /// </summary>
        public const string DriverInstances = "DriverInstances";

        /// <summary>
        /// The BrowseName for the DriverInstanceType component.
        /// </summary>
        public const string DriverInstanceType = "DriverInstanceType";

        /// <summary>
        /// The BrowseName for the EventTime component.
        /// </summary>
        public const string EventTime = "EventTime";

        /// <summary>
        /// The BrowseName for the Id component.
        /// </summary>
        public const string Id = "Id";

        /// <summary>
        /// The BrowseName for the MsgCode component.
        /// </summary>
        public const string MsgCode = "MsgCode";

        /// <summary>
        /// The BrowseName for the MsgPriority component.
        /// </summary>
        public const string MsgPriority = "MsgPriority";

        /// <summary>
        /// The BrowseName for the MsgText component.
        /// </summary>
        public const string MsgText = "MsgText";

        /// <summary>
        /// The BrowseName for the MsgType component.
        /// </summary>
        public const string MsgType = "MsgType";

        /// <summary>
        /// The BrowseName for the Params component.
        /// </summary>
        public const string Params = "Params";

        /// <summary>
        /// The BrowseName for the ParentId component.
        /// </summary>
        public const string ParentId = "ParentId";

        /// <summary>
        /// The BrowseName for the SDN component.
        /// </summary>
        public const string SDN = "SDN";

        /// <summary>
        /// The BrowseName for the State component.
        /// </summary>
        public const string State = "State";

        /// <summary>
        /// The BrowseName for the StateText component.
        /// </summary>
        public const string StateText = "StateText";
    }
}
