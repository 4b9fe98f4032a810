using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Opc.Ua;

namespace TelnoLio.Ikd.Ua
{
    #region DriverInstanceState Class
    #if (!OPCUA_EXCLUDE_DriverInstanceState)
    /// <summary>
    /// Stores an instance of the DriverInstanceType ObjectType.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Opc.Ua.ModelCompiler", "1.0.0.0")]
    public class DriverInstanceState : FolderState
    {
        #region Constructors
        /// <summary>
        /// Initializes the type with its default values.
        /// </summary>
        public DriverInstanceState(NodeState parent) : base(parent)
        {
        }
        
        protected override NodeId GetDefaultTypeDefinitionId(NamespaceTable namespaceUris)
        {
            return Opc.Ua.NodeId.Create(1u, "http://alarm-systems.example/ikdua/", namespaceUris);
        }
        
        #if (!OPCUA_EXCLUDE_InitializationStrings)
        /// <summary>
        /// Initializes the instance.
        /// </summary>
        protected override void Initialize(ISystemContext context)
        {
            base.Initialize(context);
            Initialize(context, InitializationString);
            InitializeOptionalChildren(context);
        }

        /// <summary>
        /// Initializes the instance from a node.
        /// </summary>
        protected override void Initialize(ISystemContext context, NodeState source)
        {
            InitializeOptionalChildren(context);
            base.Initialize(context, source);
        }
        #endif

        /// <summary>
        /// Initializes the any option children defined for the instance.
        /// </summary>
        protected override void InitializeOptionalChildren(ISystemContext context)
        {
            base.InitializeOptionalChildren(context);
        }

        #region Initialization String
        private const string InitializationString = "AQAAABgAAABodHRwOi8vdHJldm9nLm5ldC9pa2R1YS//////BGCAAgEAAAABABoAAABEcml2ZXJJbnN0YW5jZVR5cGVJbnN0YW5jZQEBAQABAQEAAQAAAP////8CAAAAFWCpCgIAAAABAAIAAABJZAEBAgAALgBEAgAAAAYAAAAAAAb/////AQH/////AAAAABVgqQoCAAAAAQAIAAAARHJpdmVySWQBAQMAAC4ARAMAAAAGAAAAAAAG/////wEB/////wAAAAA=";
        #endregion
        #endregion

        #region Public Properties
        public PropertyState<int> Id
        {
            get
            {
                return m_id;
            }

            set
            {
                if (!Object.ReferenceEquals(m_id, value))
                {
                    ChangeMasks |= NodeStateChangeMasks.Children;
                }
                
                m_id = value;
            }
        }

        public PropertyState<int> DriverId
        {
            get
            {
                return m_driverId;
            }

            set
            {
                if (!Object.ReferenceEquals(m_driverId, value))
                {
                    ChangeMasks |= NodeStateChangeMasks.Children;
                }
                
                m_driverId = value;
            }
        }
        #endregion

        #region Overridden Methods
        /// <summary>
        /// Populates a list with the children that belong to the node.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="children">The children.</param>
        public override void GetChildren(
            ISystemContext context,
            IList<BaseInstanceState> children)
        {
            if (m_id != null)
            {
                children.Add(m_id);
            }

            if (m_driverId != null)
            {
                children.Add(m_driverId);
            }

            base.GetChildren(context, children);
        }

        /// <summary>
        /// Finds the child with the specified browse name.
        /// </summary>
        protected override BaseInstanceState FindChild(
            ISystemContext context,
            QualifiedName browseName,
            bool createOrReplace,
            BaseInstanceState replacement)
        {
            if (QualifiedName.IsNull(browseName))
            {
                return null;
            }

            BaseInstanceState instance = null;

            switch (browseName.Name)
            {
                case "Id":
                {
                    if (createOrReplace)
                    {
                        if (Id == null)
                        {
                            if (replacement == null)
                            {
                                Id = new PropertyState<int>(this);
                            }
                            else
                            {
                                Id = (PropertyState<int>)replacement;
                            }
                        }
                    }

                    instance = Id;
                    break;
                }

                case "DriverId":
                {
                    if (createOrReplace)
                    {
                        if (DriverId == null)
                        {
                            if (replacement == null)
                            {
                                DriverId = new PropertyState<int>(this);
                            }
                            else
                            {
                                DriverId = (PropertyState<int>)replacement;
                            }
                        }
                    }

                    instance = DriverId;
                    break;
                }
            }

            if (instance != null)
            {
                return instance;
            }

            return base.FindChild(context, browseName, createOrReplace, replacement);
        }
        #endregion
        
        #region Private Fields
        private PropertyState<int> m_id;
        private PropertyState<int> m_driverId;
        #endregion
    }
    #endif
    #endregion

    #region DeviceTypeGroupState Class
    #if (!OPCUA_EXCLUDE_DeviceTypeGroupState)
    /// <summary>
    /// Stores an instance of the DeviceTypeGroupType ObjectType.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Opc.Ua.ModelCompiler", "1.0.0.0")]
    public class DeviceTypeGroupState : FolderState
    {
        #region Constructors
        /// <summary>
        /// Initializes the type with its default values.
        /// </summary>
        public DeviceTypeGroupState(NodeState parent) : base(parent)
        {
        }
        
        protected override NodeId GetDefaultTypeDefinitionId(NamespaceTable namespaceUris)
        {
            return Opc.Ua.NodeId.Create(4u, "http://alarm-systems.example/ikdua/", namespaceUris);
        }
        
        #if (!OPCUA_EXCLUDE_InitializationStrings)
        /// <summary>
        /// Initializes the instance.
        /// </summary>
        protected override void Initialize(ISystemContext context)
        {
            base.Initialize(context);
            Initialize(context, InitializationString);
            InitializeOptionalChildren(context);
        }

        /// <summary>
        /// Initializes the instance from a node.
        /// </summary>
        protected override void Initialize(ISystemContext context, NodeState source)
        {
            InitializeOptionalChildren(context);
            base.Initialize(context, source);
        }
        #endif

        /// <summary>
        /// Initializes the any option children defined for the instance.
        /// </summary>
        protected override void InitializeOptionalChildren(ISystemContext context)
        {
            base.InitializeOptionalChildren(context);
        }

        #region Initialization String
        private const string InitializationString = "AQAAABgAAABodHRwOi8vdHJldm9nLm5ldC9pa2R1YS//////BGCAAgEAAAABABsAAABEZXZpY2VUeXBlR3JvdXBUeXBlSW5zdGFuY2UBAQQAAQEEAAQAAAD/////AQAAABVgqQoCAAAAAQAMAAAARGV2aWNlVHlwZUlkAQEFAAAuAEQFAAAABgAAAAAABv////8BAf////8AAAAA";
        #endregion
        #endregion

        #region Public Properties
        public PropertyState<int> DeviceTypeId
        {
            get
            {
                return m_deviceTypeId;
            }

            set
            {
                if (!Object.ReferenceEquals(m_deviceTypeId, value))
                {
                    ChangeMasks |= NodeStateChangeMasks.Children;
                }
                
                m_deviceTypeId = value;
            }
        }
        #endregion

        #region Overridden Methods
        /// <summary>
        /// Populates a list with the children that belong to the node.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="children">The children.</param>
        public override void GetChildren(
            ISystemContext context,
            IList<BaseInstanceState> children)
        {
            if (m_deviceTypeId != null)
            {
                children.Add(m_deviceTypeId);
            }

            base.GetChildren(context, children);
        }

        /// <summary>
        /// Finds the child with the specified browse name.
        /// </summary>
        protected override BaseInstanceState FindChild(
            ISystemContext context,
            QualifiedName browseName,
            bool createOrReplace,
            BaseInstanceState replacement)
        {
            if (QualifiedName.IsNull(browseName))
            {
                return null;
            }

            BaseInstanceState instance = null;

            switch (browseName.Name)
            {
                case "DeviceTypeId":
                {
                    if (createOrReplace)
                    {
                        if (DeviceTypeId == null)
                        {
                            if (replacement == null)
                            {
                                DeviceTypeId = new PropertyState<int>(this);
                            }
                            else
                            {
                                DeviceTypeId = (PropertyState<int>)replacement;
                            }
                        }
                    }

                    instance = DeviceTypeId;
                    break;
                }
            }

            if (instance != null)
            {
                return instance;
            }

            return base.FindChild(context, browseName, createOrReplace, replacement);
        }
        #endregion
        
        #region Private Fields
        private PropertyState<int> m_deviceTypeId;
        #endregion
    }
    #endif
    #endregion

    #region ChildsState Class
    #if (!OPCUA_EXCLUDE_ChildsState)
    /// <summary>
    /// Stores an instance of the ChildsType ObjectType.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Opc.Ua.ModelCompiler", "1.0.0.0")]
    public class ChildsState : FolderState
    {
        #region Constructors
        /// <summary>
        /// Initializes the type with its default values.
        /// </summary>
        public ChildsState(NodeState parent) : base(parent)
        {
        }
        
        protected override NodeId GetDefaultTypeDefinitionId(NamespaceTable namespaceUris)
        {
            return Opc.Ua.NodeId.Create(6u, "http://alarm-systems.example/ikdua/", namespaceUris);
        }
        
        #if (!OPCUA_EXCLUDE_InitializationStrings)
        /// <summary>
        /// Initializes the instance.
        /// </summary>
        protected override void Initialize(ISystemContext context)
        {
            base.Initialize(context);
            Initialize(context, InitializationString);
            InitializeOptionalChildren(context);
        }

        /// <summary>
        /// Initializes the instance from a node.
        /// </summary>
        protected override void Initialize(ISystemContext context, NodeState source)
        {
            InitializeOptionalChildren(context);
            base.Initialize(context, source);
        }
        #endif

        /// <summary>
        /// Initializes the any option children defined for the instance.
        /// </summary>
        protected override void InitializeOptionalChildren(ISystemContext context)
        {
            base.InitializeOptionalChildren(context);
        }

        #region Initialization String
        private const string InitializationString = "AQAAABgAAABodHRwOi8vdHJldm9nLm5ldC9pa2R1YS//////BGCAAgEAAAABABIAAABDaGlsZHNUeXBlSW5zdGFuY2UBAQYAAQEGAAYAAAD/////AAAAAA==";
        #endregion
        #endregion
    }
    #endif
    #endregion

    #region DeviceState Class
    #if (!OPCUA_EXCLUDE_DeviceState)
    /// <summary>
    /// Stores an instance of the DeviceType ObjectType.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Opc.Ua.ModelCompiler", "1.0.0.0")]
    public class DeviceState : BaseObjectState
    {
        #region Constructors
        /// <summary>
        /// Initializes the type with its default values.
        /// </summary>
        public DeviceState(NodeState parent) : base(parent)
        {
        }
        
        protected override NodeId GetDefaultTypeDefinitionId(NamespaceTable namespaceUris)
        {
            return Opc.Ua.NodeId.Create(7u, "http://alarm-systems.example/ikdua/", namespaceUris);
        }
        
        #if (!OPCUA_EXCLUDE_InitializationStrings)
        /// <summary>
        /// Initializes the instance.
        /// </summary>
        protected override void Initialize(ISystemContext context)
        {
            base.Initialize(context);
            Initialize(context, InitializationString);
            InitializeOptionalChildren(context);
        }

        /// <summary>
        /// Initializes the instance from a node.
        /// </summary>
        protected override void Initialize(ISystemContext context, NodeState source)
        {
            InitializeOptionalChildren(context);
            base.Initialize(context, source);
        }
        #endif

        /// <summary>
        /// Initializes the any option children defined for the instance.
        /// </summary>
        protected override void InitializeOptionalChildren(ISystemContext context)
        {
            base.InitializeOptionalChildren(context);
        }

        #region Initialization String
        private const string InitializationString = "AQAAABgAAABodHRwOi8vdHJldm9nLm5ldC9pa2R1YS//////BGCAAgEAAAABABIAAABEZXZpY2VUeXBlSW5zdGFuY2UBAQcAAQEHAAcAAAD/////DgAAABVgqQoCAAAAAQADAAAAU0ROAQEIAAAuAEQIAAAABgAAAAAABv////8BAf////8AAAAAFWCpCgIAAAABAAwAAABEZXZpY2VUeXBlSWQBAQkAAC4ARAkAAAAGAAAAAAAG/////wEB/////wAAAAAVYKkKAgAAAAEACgAAAERldmljZU5hbWUBAQoAAC4ARAoAAAAMAAAAAAAM/////wEB/////wAAAAAVYKkKAgAAAAEACAAAAFBhcmVudElkAQELAAAuAEQLAAAABgAAAAAABv////8BAf////8AAAAAFWCpCgIAAAABAAUAAABTdGF0ZQEBDAAALgBEDAAAAAYAAAAAAAb/////AQH/////AAAAABVgqQoCAAAAAQAJAAAAU3RhdGVUZXh0AQENAAAuAEQNAAAADAAAAAAADP////8BAf////8AAAAAFWCpCgIAAAABAAcAAABNc2dUZXh0AQEOAAAuAEQOAAAADAAAAAAADP////8BAf////8AAAAAFWCpCgIAAAABAAcAAABNc2dDb2RlAQEPAAAuAEQPAAAABgAAAAAABv////8BAf////8AAAAAFWCpCgIAAAABAAYAAABQYXJhbXMBARAAAC4ARBAAAAAMAAAAAAAM/////wEB/////wAAAAAVYKkKAgAAAAEACQAAAEV2ZW50VGltZQEBEQAALgBEEQAAAA0AQOD9OzdPAQAN/////wEB/////wAAAAAVYKkKAgAAAAEABwAAAE1zZ1R5cGUBARIAAC4ARBIAAAAGAAAAAAAG/////wEB/////wAAAAAVYKkKAgAAAAEACwAAAE1zZ1ByaW9yaXR5AQETAAAuAEQTAAAABgAAAAAABv////8BAf////8AAAAAFWCpCgIAAAABABAAAABBZGRpdGlvbmFsUGFyYW1zAQEUAAAuAEQUAAAADAAAAAAADP////8BAf////8AAAAAFWCJCgIAAAABAA4AAABDb250cm9sQ29tbWFuZAEBFQAALgBEFQAAAAAG/////wIC/////wAAAAA=";
        #endregion
        #endregion

        #region Public Properties
        public PropertyState<int> SDN
        {
            get
            {
                return m_sDN;
            }

            set
            {
                if (!Object.ReferenceEquals(m_sDN, value))
                {
                    ChangeMasks |= NodeStateChangeMasks.Children;
                }
                
                m_sDN = value;
            }
        }

        public PropertyState<int> DeviceTypeId
        {
            get
            {
                return m_deviceTypeId;
            }

            set
            {
                if (!Object.ReferenceEquals(m_deviceTypeId, value))
                {
                    ChangeMasks |= NodeStateChangeMasks.Children;
                }
                
                m_deviceTypeId = value;
            }
        }

        public PropertyState<string> DeviceName
        {
            get
            {
                return m_deviceName;
            }

            set
            {
                if (!Object.ReferenceEquals(m_deviceName, value))
                {
                    ChangeMasks |= NodeStateChangeMasks.Children;
                }
                
                m_deviceName = value;
            }
        }

        public PropertyState<int> ParentId
        {
            get
            {
                return m_parentId;
            }

            set
            {
                if (!Object.ReferenceEquals(m_parentId, value))
                {
                    ChangeMasks |= NodeStateChangeMasks.Children;
                }
                
                m_parentId = value;
            }
        }

        public PropertyState<int> State
        {
            get
            {
                return m_state;
            }

            set
            {
                if (!Object.ReferenceEquals(m_state, value))
                {
                    ChangeMasks |= NodeStateChangeMasks.Children;
                }
                
                m_state = value;
            }
        }

        public PropertyState<string> StateText
        {
            get
            {
                return m_stateText;
            }

            set
            {
                if (!Object.ReferenceEquals(m_stateText, value))
                {
                    ChangeMasks |= NodeStateChangeMasks.Children;
                }
                
                m_stateText = value;
            }
        }

        public PropertyState<string> MsgText
        {
            get
            {
                return m_msgText;
            }

            set
            {
                if (!Object.ReferenceEquals(m_msgText, value))
                {
                    ChangeMasks |= NodeStateChangeMasks.Children;
                }
                
                m_msgText = value;
            }
        }

        public PropertyState<int> MsgCode
        {
            get
            {
                return m_msgCode;
            }

            set
            {
                if (!Object.ReferenceEquals(m_msgCode, value))
                {
                    ChangeMasks |= NodeStateChangeMasks.Children;
                }
                
                m_msgCode = value;
            }
        }

        public PropertyState<string> Params
        {
            get
            {
                return m_params;
            }

            set
            {
                if (!Object.ReferenceEquals(m_params, value))
                {
                    ChangeMasks |= NodeStateChangeMasks.Children;
                }
                
                m_params = value;
            }
        }

        public PropertyState<System.DateTime> EventTime
        {
            get
            {
                return m_eventTime;
            }

            set
            {
                if (!Object.ReferenceEquals(m_eventTime, value))
                {
                    ChangeMasks |= NodeStateChangeMasks.Children;
                }
                
                m_eventTime = value;
            }
        }

        public PropertyState<int> MsgType
        {
            get
            {
                return m_msgType;
            }

            set
            {
                if (!Object.ReferenceEquals(m_msgType, value))
                {
                    ChangeMasks |= NodeStateChangeMasks.Children;
                }
                
                m_msgType = value;
            }
        }

        public PropertyState<int> MsgPriority
        {
            get
            {
                return m_msgPriority;
            }

            set
            {
                if (!Object.ReferenceEquals(m_msgPriority, value))
                {
                    ChangeMasks |= NodeStateChangeMasks.Children;
                }
                
                m_msgPriority = value;
            }
        }

        public PropertyState<string> AdditionalParams
        {
            get
            {
                return m_additionalParams;
            }

            set
            {
                if (!Object.ReferenceEquals(m_additionalParams, value))
                {
                    ChangeMasks |= NodeStateChangeMasks.Children;
                }
                
                m_additionalParams = value;
            }
        }

        public PropertyState<int> ControlCommand
        {
            get
            {
                return m_controlCommand;
            }

            set
            {
                if (!Object.ReferenceEquals(m_controlCommand, value))
                {
                    ChangeMasks |= NodeStateChangeMasks.Children;
                }
                
                m_controlCommand = value;
            }
        }
        #endregion

        #region Overridden Methods
        /// <summary>
        /// Populates a list with the children that belong to the node.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="children">The children.</param>
        public override void GetChildren(
            ISystemContext context,
            IList<BaseInstanceState> children)
        {
            if (m_sDN != null)
            {
                children.Add(m_sDN);
            }

            if (m_deviceTypeId != null)
            {
                children.Add(m_deviceTypeId);
            }

            if (m_deviceName != null)
            {
                children.Add(m_deviceName);
            }

            if (m_parentId != null)
            {
                children.Add(m_parentId);
            }

            if (m_state != null)
            {
                children.Add(m_state);
            }

            if (m_stateText != null)
            {
                children.Add(m_stateText);
            }

            if (m_msgText != null)
            {
                children.Add(m_msgText);
            }

            if (m_msgCode != null)
            {
                children.Add(m_msgCode);
            }

            if (m_params != null)
            {
                children.Add(m_params);
            }

            if (m_eventTime != null)
            {
                children.Add(m_eventTime);
            }

            if (m_msgType != null)
            {
                children.Add(m_msgType);
            }

            if (m_msgPriority != null)
            {
                children.Add(m_msgPriority);
            }

            if (m_additionalParams != null)
            {
                children.Add(m_additionalParams);
            }

            if (m_controlCommand != null)
            {
                children.Add(m_controlCommand);
            }

            base.GetChildren(context, children);
        }

        /// <summary>
        /// Finds the child with the specified browse name.
        /// </summary>
        protected override BaseInstanceState FindChild(
            ISystemContext context,
            QualifiedName browseName,
            bool createOrReplace,
            BaseInstanceState replacement)
        {
            if (QualifiedName.IsNull(browseName))
            {
                return null;
            }

            BaseInstanceState instance = null;

            switch (browseName.Name)
            {
                case "SDN":
                {
                    if (createOrReplace)
                    {
                        if (SDN == null)
                        {
                            if (replacement == null)
                            {
                                SDN = new PropertyState<int>(this);
                            }
                            else
                            {
                                SDN = (PropertyState<int>)replacement;
                            }
                        }
                    }

                    instance = SDN;
                    break;
                }

                case "DeviceTypeId":
                {
                    if (createOrReplace)
                    {
                        if (DeviceTypeId == null)
                        {
                            if (replacement == null)
                            {
                                DeviceTypeId = new PropertyState<int>(this);
                            }
                            else
                            {
                                DeviceTypeId = (PropertyState<int>)replacement;
                            }
                        }
                    }

                    instance = DeviceTypeId;
                    break;
                }

                case "DeviceName":
                {
                    if (createOrReplace)
                    {
                        if (DeviceName == null)
                        {
                            if (replacement == null)
                            {
                                DeviceName = new PropertyState<string>(this);
                            }
                            else
                            {
                                DeviceName = (PropertyState<string>)replacement;
                            }
                        }
                    }

                    instance = DeviceName;
                    break;
                }

                case "ParentId":
                {
                    if (createOrReplace)
                    {
                        if (ParentId == null)
                        {
                            if (replacement == null)
                            {
                                ParentId = new PropertyState<int>(this);
                            }
                            else
                            {
                                ParentId = (PropertyState<int>)replacement;
                            }
                        }
                    }

                    instance = ParentId;
                    break;
                }

                case "State":
                {
                    if (createOrReplace)
                    {
                        if (State == null)
                        {
                            if (replacement == null)
                            {
                                State = new PropertyState<int>(this);
                            }
                            else
                            {
                                State = (PropertyState<int>)replacement;
                            }
                        }
                    }

                    instance = State;
                    break;
                }

                case "StateText":
                {
                    if (createOrReplace)
                    {
                        if (StateText == null)
                        {
                            if (replacement == null)
                            {
                                StateText = new PropertyState<string>(this);
                            }
                            else
                            {
                                StateText = (PropertyState<string>)replacement;
                            }
                        }
                    }

                    instance = StateText;
                    break;
                }

                case "MsgText":
                {
                    if (createOrReplace)
                    {
                        if (MsgText == null)
                        {
                            if (replacement == null)
                            {
                                MsgText = new PropertyState<string>(this);
                            }
                            else
                            {
                                MsgText = (PropertyState<string>)replacement;
                            }
                        }
                    }

                    instance = MsgText;
                    break;
                }

                case "MsgCode":
                {
                    if (createOrReplace)
                    {
                        if (MsgCode == null)
                        {
                            if (replacement == null)
                            {
                                MsgCode = new PropertyState<int>(this);
                            }
                            else
                            {
                                MsgCode = (PropertyState<int>)replacement;
                            }
                        }
                    }

                    instance = MsgCode;
                    break;
                }

                case "Params":
                {
                    if (createOrReplace)
                    {
                        if (Params == null)
                        {
                            if (replacement == null)
                            {
                                Params = new PropertyState<string>(this);
                            }
                            else
                            {
                                Params = (PropertyState<string>)replacement;
                            }
                        }
                    }

                    instance = Params;
                    break;
                }

                case "EventTime":
                {
                    if (createOrReplace)
                    {
                        if (EventTime == null)
                        {
                            if (replacement == null)
                            {
                                EventTime = new PropertyState<System.DateTime>(this);
                            }
                            else
                            {
                                EventTime = (PropertyState<System.DateTime>)replacement;
                            }
                        }
                    }

                    instance = EventTime;
                    break;
                }

                case "MsgType":
                {
                    if (createOrReplace)
                    {
                        if (MsgType == null)
                        {
                            if (replacement == null)
                            {
                                MsgType = new PropertyState<int>(this);
                            }
                            else
                            {
                                MsgType = (PropertyState<int>)replacement;
                            }
                        }
                    }

                    instance = MsgType;
                    break;
                }

                case "MsgPriority":
                {
                    if (createOrReplace)
                    {
                        if (MsgPriority == null)
                        {
                            if (replacement == null)
                            {
                                MsgPriority = new PropertyState<int>(this);
                            }
                            else
                            {
                                MsgPriority = (PropertyState<int>)replacement;
                            }
                        }
                    }

                    instance = MsgPriority;
                    break;
                }

                case "AdditionalParams":
                {
                    if (createOrReplace)
                    {
                        if (AdditionalParams == null)
                        {
                            if (replacement == null)
                            {
                                AdditionalParams = new PropertyState<string>(this);
                            }
                            else
                            {
                                AdditionalParams = (PropertyState<string>)replacement;
                            }
                        }
                    }

                    instance = AdditionalParams;
                    break;
                }

                case "ControlCommand":
                {
                    if (createOrReplace)
                    {
                        if (ControlCommand == null)
                        {
                            if (replacement == null)
                            {
                                ControlCommand = new PropertyState<int>(this);
                            }
                            else
                            {
                                ControlCommand = (PropertyState<int>)replacement;
                            }
                        }
                    }

                    instance = ControlCommand;
                    break;
                }
            }

            if (instance != null)
            {
                return instance;
            }

            return base.FindChild(context, browseName, createOrReplace, replacement);
        }
        #endregion
        
        #region Private Fields
        private PropertyState<int> m_sDN;
        private PropertyState<int> m_deviceTypeId;
        private PropertyState<string> m_deviceName;
        private PropertyState<int> m_parentId;
        private PropertyState<int> m_state;
        private PropertyState<string> m_stateText;
        private PropertyState<string> m_msgText;
        private PropertyState<int> m_msgCode;
        private PropertyState<string> m_params;
        private PropertyState<System.DateTime> m_eventTime;
        private PropertyState<int> m_msgType;
        private PropertyState<int> m_msgPriority;
        private PropertyState<string> m_additionalParams;
        private PropertyState<int> m_controlCommand;
        #endregion
    }
    #endif
    #endregion
}
