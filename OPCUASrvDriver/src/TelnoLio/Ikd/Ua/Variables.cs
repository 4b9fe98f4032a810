namespace TelnoLio.Ikd.Ua
{
    using Opc.Ua;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("Opc.Ua.ModelCompiler", "1.0.0.0")]
    public static class Variables
    {
        /// <summary>
        /// The identifier for the DriverInstanceType_Id Variable.
        /// </summary>
        public const uint DriverInstanceType_Id = 2;

        /// <summary>
        /// The identifier for the DriverInstanceType_DriverId Variable.
        /// </summary>
        public const uint DriverInstanceType_DriverId = 3;

        /// <summary>
        /// The identifier for the DeviceTypeGroupType_DeviceTypeId Variable.
        /// </summary>
        public const uint DeviceTypeGroupType_DeviceTypeId = 5;

        /// <summary>
        /// The identifier for the DeviceType_SDN Variable.
        /// </summary>
        public const uint DeviceType_SDN = 8;

        /// <summary>
        /// The identifier for the DeviceType_DeviceTypeId Variable.
        /// </summary>
        public const uint DeviceType_DeviceTypeId = 9;

        /// <summary>
        /// The identifier for the DeviceType_DeviceName Variable.
        /// </summary>
        public const uint DeviceType_DeviceName = 10;

        /// <summary>
        /// The identifier for the DeviceType_ParentId Variable.
        /// </summary>
        public const uint DeviceType_ParentId = 11;

        /// <summary>
        /// The identifier for the DeviceType_State Variable.
        /// </summary>
        public const uint DeviceType_State = 12;

        /// <summary>
        /// The identifier for the DeviceType_StateText Variable.
        /// </summary>
        public const uint DeviceType_StateText = 13;

        /// <summary>
        /// The identifier for the DeviceType_MsgText Variable.
        /// </summary>
        public const uint DeviceType_MsgText = 14;

        /// <summary>
        /// The identifier for the DeviceType_MsgCode Variable.
        /// </summary>
        public const uint DeviceType_MsgCode = 15;

        /// <summary>
        /// The identifier for the DeviceType_Params Variable.
        /// </summary>
        public const uint DeviceType_Params = 16;

        /// <summary>
        /// The identifier for the DeviceType_EventTime Variable.
        /// </summary>
        public const uint DeviceType_EventTime = 17;

        /// <summary>
        /// The identifier for the DeviceType_MsgType Variable.
        /// </summary>
        public const uint DeviceType_MsgType = 18;

        /// <summary>
        /// The identifier for the DeviceType_MsgPriority Variable.
        /// </summary>
        public const uint DeviceType_MsgPriority = 19;

        /// <summary>
        /// The identifier for the DeviceType_AdditionalParams Variable.
        /// </summary>
        public const uint DeviceType_AdditionalParams = 20;

        /// <summary>
        /// The identifier for the DeviceType_ControlCommand Variable.
        /// </summary>
        public const uint DeviceType_ControlCommand = 21;
    }
}
