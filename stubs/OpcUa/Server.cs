// Stand-in for the OPC UA SDK (namespace Opc.Ua.Server): a server that runs in this process only.
// Start claims its base addresses in a table of this process (a second server on a port in use
// fails as a listener would), and ServerBase.Connect finds a running server by its address.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;

namespace Opc.Ua.Server
{
    public interface IServerInternal
    {
        NamespaceTable NamespaceUris { get; }

        SessionManager SessionManager { get; }

        MasterNodeManager NodeManager { get; }
    }

    public class ServerBase
    {
        private class ServerInternal : IServerInternal
        {
            public NamespaceTable NamespaceUris { get; } = new NamespaceTable();

            public SessionManager SessionManager { get; } = new SessionManager();

            public MasterNodeManager NodeManager { get; set; }
        }

        private static readonly ConcurrentDictionary<int, IServerInternal> Listeners = new ConcurrentDictionary<int, IServerInternal>();

        private readonly List<int> _ports = new List<int>();

        protected ApplicationConfiguration Configuration { get; private set; }

        public void Start(ApplicationConfiguration configuration)
        {
            Configuration = configuration;
            OnServerStarting(configuration);

            var server = new ServerInternal();
            try
            {
                foreach (var port in GetEndpoints().Select(address => new Uri(address).Port))
                {
                    if (!Listeners.TryAdd(port, server))
                    {
                        throw new AddressAlreadyInUseException($"Порт {port} занят");
                    }
                    _ports.Add(port);
                }

                server.NodeManager = CreateMasterNodeManager(server, configuration);
                server.NodeManager.Startup();
                OnServerStarted(server);
            }
            catch
            {
                // A server that failed to start listens nowhere.
                Stop();
                throw;
            }
        }

        public void Stop()
        {
            foreach (var port in _ports)
            {
                Listeners.TryRemove(port, out _);
            }
            _ports.Clear();
        }

        public IList<string> GetEndpoints() => Configuration.ServerConfiguration.BaseAddresses.ToList();

        /// <summary>
        /// The running server that listens at the endpoint's address, as a client would reach it.
        /// </summary>
        public static IServerInternal Connect(string endpointUrl)
        {
            if (!Listeners.TryGetValue(new Uri(endpointUrl).Port, out var server))
            {
                throw new EndpointNotFoundException(endpointUrl);
            }
            return server;
        }

        protected virtual void OnServerStarting(ApplicationConfiguration configuration)
        {
        }

        protected virtual MasterNodeManager CreateMasterNodeManager(IServerInternal server, ApplicationConfiguration configuration) =>
            new MasterNodeManager(server, configuration, null);

        protected virtual void OnServerStarted(IServerInternal server)
        {
        }
    }

    public class StandardServer : ServerBase
    {
    }

    public class ReverseConnectServer : StandardServer
    {
    }

    public class Session
    {
        public IUserIdentity Identity { get; internal set; }
    }

    public class ImpersonateEventArgs : EventArgs
    {
        public ImpersonateEventArgs(UserIdentityToken newIdentity)
        {
            NewIdentity = newIdentity;
        }

        public UserIdentityToken NewIdentity { get; }

        public IUserIdentity Identity { get; set; }
    }

    public delegate void ImpersonateEventHandler(Session session, ImpersonateEventArgs args);

    public class SessionManager
    {
        public event ImpersonateEventHandler ImpersonateUser;

        /// <summary>
        /// A null token is an anonymous login. A handler that throws fails the activation.
        /// </summary>
        public Session ActivateSession(UserIdentityToken token)
        {
            var session = new Session();
            var args = new ImpersonateEventArgs(token);
            ImpersonateUser?.Invoke(session, args);
            session.Identity = args.Identity
                ?? (token is UserNameIdentityToken user ? new UserIdentity(user.UserName, user.DecryptedPassword) : new UserIdentity());
            return session;
        }
    }

    public class MasterNodeManager
    {
        public MasterNodeManager(IServerInternal server, ApplicationConfiguration configuration, string dynamicNamespaceUri, params CustomNodeManager2[] additionalManagers)
        {
            // The server, configuration and namespace arguments are ignored and only the
            // additional managers are kept, so NodeManagers holds none of the core or
            // configuration managers that the SDK's master manager adds itself.
            NodeManagers = additionalManagers;
        }

        public IList<CustomNodeManager2> NodeManagers { get; }

        internal void Startup()
        {
            foreach (var nodeManager in NodeManagers)
            {
                // Each manager gets its own fresh dictionary, which is then dropped, so references
                // that one manager adds for another's nodes are lost. The SDK passes one shared
                // dictionary to all managers and applies it afterwards.
                nodeManager.CreateAddressSpace(new Dictionary<NodeId, IList<IReference>>());
            }
        }

        public NodeState FindNode(NodeId nodeId) => NodeManagers.Select(m => m.Find(nodeId)).FirstOrDefault(n => n != null);

        /// <summary>
        /// A client's write of a variable's value, in the context of the session's user.
        /// </summary>
        public ServiceResult Write(Session session, NodeId nodeId, object value)
        {
            // No access level or user access check comes before the write here, unlike the SDK's
            // Write, which checks the node's access levels first.
            foreach (var nodeManager in NodeManagers)
            {
                if (nodeManager.Find(nodeId) is BaseVariableState variable)
                {
                    return variable.WriteValue(nodeManager.SystemContext.Copy(session.Identity), value);
                }
            }
            return new ServiceResult(StatusCodes.BadNodeIdUnknown);
        }
    }

    public class MonitoredItem
    {
        public MonitoredItem(uint id, NodeId nodeId)
        {
            Id = id;
            NodeId = nodeId;
        }

        public uint Id { get; }

        public NodeId NodeId { get; }

        public DataValue LastValue { get; private set; }

        public ServiceResult LastError { get; private set; }

        /// <summary>
        /// Only the latest value and error are kept, where the SDK queues values up to the item's
        /// queue size.
        /// </summary>
        public void QueueValue(DataValue value, ServiceResult error)
        {
            LastValue = value;
            LastError = error;
        }
    }

    public class CustomNodeManager2 : INodeIdFactory, ITypeTable
    {
        private readonly ConcurrentDictionary<NodeId, NodeState> _predefinedNodes = new ConcurrentDictionary<NodeId, NodeState>();
        private IEnumerable<string> _namespaceUris = new string[0];
        private long _lastId;

        protected CustomNodeManager2(IServerInternal server)
        {
            Server = server;
            SystemContext = new SystemContext { NamespaceUris = server.NamespaceUris, NodeIdFactory = this, TypeTable = this };
        }

        public IServerInternal Server { get; }

        public object Lock { get; } = new object();

        public SystemContext SystemContext { get; }

        public ConcurrentDictionary<uint, MonitoredItem> MonitoredItems { get; } = new ConcurrentDictionary<uint, MonitoredItem>();

        public IEnumerable<string> NamespaceUris
        {
            get => _namespaceUris;
            protected set
            {
                _namespaceUris = value;
                foreach (var uri in value)
                {
                    Server.NamespaceUris.GetIndexOrAppend(uri);
                }
            }
        }

        public virtual NodeId New(ISystemContext context, NodeState node) =>
            new NodeId(Utils.IncrementIdentifier(ref _lastId), Server.NamespaceUris.GetIndexOrAppend(_namespaceUris.First()));

        public virtual void CreateAddressSpace(IDictionary<NodeId, IList<IReference>> externalReferences)
        {
            foreach (var node in LoadPredefinedNodes(SystemContext))
            {
                AddPredefinedNode(SystemContext, node);
            }
        }

        protected virtual NodeStateCollection LoadPredefinedNodes(ISystemContext context) => new NodeStateCollection();

        protected void AddPredefinedNode(ISystemContext context, NodeState node)
        {
            _predefinedNodes[node.NodeId] = node;
            var children = new List<BaseInstanceState>();
            node.GetChildren(context, children);
            foreach (var child in children)
            {
                AddPredefinedNode(context, child);
            }
        }

        protected NodeState FindPredefinedNode(NodeId nodeId, Type expectedType) =>
            Find(nodeId) is NodeState node && expectedType.IsInstanceOfType(node) ? node : null;

        public NodeState Find(NodeId nodeId) => nodeId != null && _predefinedNodes.TryGetValue(nodeId, out var node) ? node : null;
    }
}
