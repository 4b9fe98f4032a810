// Stand-in for the OPC UA SDK (namespace Opc.Ua): nodes of an address space.
// Instances create their children through each type's FindChild, named after the children of
// their type definition node; the generated InitializationStrings are not read.
// NodeStateCollection.LoadFromBinaryResource reads the plain text layout of
// OPC/TelnoLio.Ikd.Ua.PredefinedNodes.uanodes, which that file describes, not the SDK's binary one.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Opc.Ua
{
    [Flags]
    public enum NodeStateChangeMasks
    {
        None = 0,
        Children = 1,
        References = 2,
        Value = 4
    }

    public interface IReference
    {
        NodeId ReferenceTypeId { get; }

        bool IsInverse { get; }

        NodeId TargetId { get; }
    }

    public interface INodeIdFactory
    {
        NodeId New(ISystemContext context, NodeState node);
    }

    public interface ITypeTable
    {
        NodeState Find(NodeId nodeId);
    }

    public interface ISystemContext
    {
        NamespaceTable NamespaceUris { get; }

        INodeIdFactory NodeIdFactory { get; }

        ITypeTable TypeTable { get; }

        IUserIdentity UserIdentity { get; }
    }

    public class SystemContext : ISystemContext
    {
        public NamespaceTable NamespaceUris { get; set; }

        public INodeIdFactory NodeIdFactory { get; set; }

        public ITypeTable TypeTable { get; set; }

        public IUserIdentity UserIdentity { get; set; }

        public SystemContext Copy(IUserIdentity identity) =>
            new SystemContext { NamespaceUris = NamespaceUris, NodeIdFactory = NodeIdFactory, TypeTable = TypeTable, UserIdentity = identity };
    }

    public delegate ServiceResult NodeValueEventHandler(
        ISystemContext context,
        NodeState node,
        NumericRange indexRange,
        QualifiedName dataEncoding,
        ref object value,
        ref StatusCode statusCode,
        ref DateTime timestamp);

    public class NodeState
    {
        private class Reference : IReference
        {
            public NodeId ReferenceTypeId { get; set; }

            public bool IsInverse { get; set; }

            public NodeId TargetId { get; set; }
        }

        private readonly List<IReference> _references = new List<IReference>();
        private readonly List<BaseInstanceState> _children = new List<BaseInstanceState>();

        public NodeId NodeId { get; set; }

        public QualifiedName BrowseName { get; set; }

        public NodeId TypeDefinitionId { get; set; }

        public NodeStateChangeMasks ChangeMasks { get; set; }

        public IList<IReference> References => _references;

        public void AddReference(NodeId referenceTypeId, bool isInverse, NodeId targetId)
        {
            _references.Add(new Reference { ReferenceTypeId = referenceTypeId, IsInverse = isInverse, TargetId = targetId });
        }

        public void AddChild(BaseInstanceState child)
        {
            _children.Add(child);
        }

        /// <summary>
        /// The displayName argument is ignored and the node keeps no DisplayName, while the SDK's
        /// Create stores it on the node.
        /// </summary>
        public void Create(ISystemContext context, NodeId nodeId, QualifiedName browseName, LocalizedText displayName, bool assignNodeIds)
        {
            Initialize(context);
            BrowseName = browseName ?? BrowseName;
            NodeId = nodeId ?? (assignNodeIds ? context.NodeIdFactory.New(context, this) : null);
            if (assignNodeIds)
            {
                AssignChildIds(context, this);
            }
        }

        private static void AssignChildIds(ISystemContext context, NodeState node)
        {
            var children = new List<BaseInstanceState>();
            node.GetChildren(context, children);
            foreach (var child in children)
            {
                child.NodeId = context.NodeIdFactory.New(context, child);
                AssignChildIds(context, child);
            }
        }

        protected virtual void Initialize(ISystemContext context)
        {
        }

        /// <summary>
        /// Empty here, so nothing is copied from source, whereas in the SDK this overload copies
        /// the source node's attributes onto this one.
        /// </summary>
        protected virtual void Initialize(ISystemContext context, NodeState source)
        {
        }

        /// <summary>
        /// Creates the children that the type definition node has, through FindChild.
        /// </summary>
        protected void Initialize(ISystemContext context, string initializationString)
        {
            var type = TypeDefinitionId == null ? null : context.TypeTable?.Find(TypeDefinitionId);
            if (type == null)
            {
                return;
            }

            var typeChildren = new List<BaseInstanceState>();
            type.GetChildren(context, typeChildren);
            foreach (var typeChild in typeChildren)
            {
                var child = FindChild(context, typeChild.BrowseName, true, null);
                if (child != null)
                {
                    child.BrowseName = typeChild.BrowseName;
                }
            }
        }

        protected virtual void InitializeOptionalChildren(ISystemContext context)
        {
        }

        /// <summary>
        /// Null for every node in this stub, and FolderState does not override it, so
        /// BaseObjectState.Initialize leaves TypeDefinitionId null. In the SDK, BaseObjectState
        /// gives BaseObjectType and FolderState gives FolderType.
        /// </summary>
        protected virtual NodeId GetDefaultTypeDefinitionId(NamespaceTable namespaceUris) => null;

        public virtual void GetChildren(ISystemContext context, IList<BaseInstanceState> children)
        {
            foreach (var child in _children)
            {
                children.Add(child);
            }
        }

        protected virtual BaseInstanceState FindChild(ISystemContext context, QualifiedName browseName, bool createOrReplace, BaseInstanceState replacement)
        {
            // Matches on Name alone, so children with the same name in different namespaces are
            // not told apart. The createOrReplace and replacement arguments are ignored, so a
            // missing child is never created or replaced, which the SDK does when they ask for it.
            return _children.FirstOrDefault(c => c.BrowseName?.Name == browseName?.Name);
        }
    }

    public class BaseInstanceState : NodeState
    {
        public BaseInstanceState(NodeState parent)
        {
            Parent = parent;
        }

        public NodeState Parent { get; }
    }

    public class BaseObjectState : BaseInstanceState
    {
        public BaseObjectState(NodeState parent)
            : base(parent)
        {
        }

        protected override void Initialize(ISystemContext context)
        {
            TypeDefinitionId = GetDefaultTypeDefinitionId(context.NamespaceUris);
        }
    }

    public class FolderState : BaseObjectState
    {
        public FolderState(NodeState parent)
            : base(parent)
        {
        }
    }

    public class BaseObjectTypeState : NodeState
    {
    }

    public class BaseVariableState : BaseInstanceState
    {
        public BaseVariableState(NodeState parent)
            : base(parent)
        {
        }

        public object Value { get; set; }

        public NodeValueEventHandler OnWriteValue { get; set; }

        /// <summary>
        /// A write from a client: OnWriteValue decides, and the value is kept only when it answers Good.
        /// </summary>
        public ServiceResult WriteValue(ISystemContext context, object value)
        {
            var statusCode = new StatusCode(StatusCodes.Good);
            var timestamp = DateTime.UtcNow;
            var result = OnWriteValue?.Invoke(context, this, NumericRange.Empty, null, ref value, ref statusCode, ref timestamp) ?? ServiceResult.Good;
            if (ServiceResult.IsGood(result))
            {
                Value = value;
            }
            return result;
        }
    }

    public class PropertyState : BaseVariableState
    {
        public PropertyState(NodeState parent)
            : base(parent)
        {
        }
    }

    public class PropertyState<T> : PropertyState
    {
        public PropertyState(NodeState parent)
            : base(parent)
        {
        }

        public new T Value
        {
            get => base.Value is T value ? value : default(T);
            set => base.Value = value;
        }
    }

    public class NodeStateCollection : List<NodeState>
    {
        /// <summary>
        /// Reads the plain text layout: a "Namespace uri" line, then a node a line,
        /// "ObjectType id name", "Object id name" or "Property id name parentId", with '#' comments.
        /// An Object is organized under the standard Objects folder.
        /// </summary>
        public void LoadFromBinaryResource(ISystemContext context, string resourcePath, Assembly assembly, bool updateTables)
        {
            var stream = assembly.GetManifestResourceStream(resourcePath);
            if (stream == null)
            {
                throw new ServiceResultException(new ServiceResult(new FileNotFoundException("Нет ресурса " + resourcePath)));
            }

            ushort ns = 0;
            var nodes = new Dictionary<uint, NodeState>();
            using (var reader = new StreamReader(stream))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    var fields = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                    if (fields.Length < 2 || fields[0].StartsWith("#"))
                    {
                        continue;
                    }
                    if (fields[0] == "Namespace")
                    {
                        ns = context.NamespaceUris.GetIndexOrAppend(fields[1]);
                        continue;
                    }

                    var id = uint.Parse(fields[1]);
                    NodeState node;
                    switch (fields[0])
                    {
                        case "ObjectType":
                            node = new BaseObjectTypeState();
                            Add(node);
                            break;
                        case "Object":
                            node = new FolderState(null);
                            node.AddReference(ReferenceTypeIds.Organizes, true, new NodeId(85u));
                            Add(node);
                            break;
                        case "Property":
                            var parent = nodes[uint.Parse(fields[3])];
                            var property = new PropertyState(parent);
                            parent.AddChild(property);
                            parent.AddReference(ReferenceTypeIds.HasProperty, false, new NodeId(id, ns));
                            node = property;
                            break;
                        default:
                            throw new InvalidDataException(line);
                    }

                    node.NodeId = new NodeId(id, ns);
                    node.BrowseName = new QualifiedName(fields[2], ns);
                    nodes[id] = node;
                }
            }
        }
    }
}
