/*
 * Hosts the driver's OPC UA server. StartAsync loads the XML configuration beside the assembly,
 * installs the supplied certificate into a freshly emptied store folder, adds an opc.tcp base
 * address and starts a nested ReverseConnectServer subclass. When the SDK builds its master node
 * manager, that subclass creates the BastionNodeManager, and the outer class forwards device
 * loading, event and state updates and existence checks to it. Those calls therefore need
 * StartAsync to have finished first. User name logins are checked through a supplied delegate, and
 * a non-negative result becomes the session's role id.
 */
using Opc.Ua;
using Opc.Ua.Configuration;
using Opc.Ua.Server;
using OPCUASrvDriver.OPC;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;
using Jaldevan.Bastion.Com;
using TelnoLio.Addons.NDebug.Common;
using System.Collections.Concurrent;

namespace OPCUASrvDriver
{
    internal class OpcUaServer
    {

        /// <summary>
        /// Owns the node manager and the login hook; created and started only from StartAsync.
        /// </summary>
        internal class OpcUaReverseConnectServer : ReverseConnectServer
        {
            /// <summary>
            /// Returns a role id for a user name and password; the login handler accepts any value
            /// of 0 or more and rejects negatives.
            /// </summary>
            private readonly Func<string, string, int> _verifyUser;
            /// <summary>
            /// Not used here; it is handed unchanged to the BastionNodeManager constructor.
            /// </summary>
            private readonly Func<int, int, int, bool> _controlDevice;

            /// <summary>
            /// Stays null until the SDK calls CreateMasterNodeManager during start, so the
            /// forwarding methods below throw NullReferenceException if called earlier.
            /// </summary>
            public BastionNodeManager BastionNodeManager { get; private set; }

            public OpcUaReverseConnectServer(Func<string, string, int> verifyUser, Func<int, int, int, bool> controlDevice)
            {
                _verifyUser = verifyUser;
                _controlDevice = controlDevice;
            }

            public void LoadDevices(TagsMode tagsMode, IBCore core, Dictionary<int, string> devTypeMap, CancellationToken token)
            {
                BastionNodeManager.LoadDevices(tagsMode, core, devTypeMap, token);
            }


            protected override void OnServerStarting(ApplicationConfiguration configuration)
            {
                GetEndpoints();
                base.OnServerStarting(configuration);
            }

            protected override void OnServerStarted(IServerInternal server)
            {
                base.OnServerStarted(server);
                // Subscribed after the base start, once the session manager exists.
                server.SessionManager.ImpersonateUser += SessionManager_ImpersonateUser;
            }

            protected override MasterNodeManager CreateMasterNodeManager(IServerInternal server, ApplicationConfiguration configuration)
            {
                BastionNodeManager = new BastionNodeManager(server, configuration, _controlDevice);
                // The Bastion manager is the only additional node manager registered.
                return new MasterNodeManager(server, configuration, null, BastionNodeManager);
            }



            /// <summary>
            /// With no delegate, every identity passes unchanged, and anonymous or certificate
            /// tokens always do. For a user name token, a delegate result of 3 grants a NodeId with
            /// string identifier "3". A result of -1 throws BadIdentityTokenInvalid, which rejects
            /// the session activation.
            /// </summary>
            private void SessionManager_ImpersonateUser(Session session, ImpersonateEventArgs args)
            {
                if (_verifyUser == null)
                {
                    return;
                }

                if (args.NewIdentity is UserNameIdentityToken userNameToken)
                {
                    var roleId = _verifyUser(userNameToken.UserName, userNameToken.DecryptedPassword);
                    if (roleId >= 0)
                    {
                        args.Identity = new OperatorIdentity(userNameToken.UserName, userNameToken.DecryptedPassword)
                        {
                            GrantedRoleIds = new NodeIdCollection()
                                {
                                    new NodeId(roleId.ToString())
                                }
                        };
                        return;
                    }
                    else
                    {
                        throw new ServiceResultException(new ServiceResult(StatusCodes.BadIdentityTokenInvalid));
                    }
                }
            }



            internal Task ApplyEventAsync(int sdn, DateTime now, string text, BastionMessage message, DeviceEvent @event, DeviceStateEntry state, string parameters, string additionalParameters)
            {
                return BastionNodeManager.ApplyEventAsync(sdn, now, text, message, @event, state, parameters, additionalParameters);
            }

            internal Task ApplyStateAsync(int sdn, DateTime now, DeviceStateEntry state)
            {
                return BastionNodeManager.ApplyStateAsync(sdn, now, state);
            }

            internal bool CheckIfDeviceExists(int sdn)
            {
                return BastionNodeManager.CheckIfDeviceExists(sdn);
            }
        }

        private readonly int _portOpcTcp;

        private readonly Func<int, int, int, bool> _controlDevice;
        private readonly Func<string, string, int> _verifyUser;

        private ApplicationInstance _applicationInstance;
        private OpcUaReverseConnectServer _serverOpc;


        public OpcUaServer(int portHttps, int portOpcTcp, Func<int, int, int, bool> controlDevice, Func<string, string, int> verifyUser)
        {
            _portOpcTcp = portOpcTcp;
            _verifyUser = verifyUser;
            _controlDevice = controlDevice;
        }

        /// <summary>
        /// Order matters: configuration, certificate store, base address, then server start. A null
        /// or empty certificate throws ArgumentNullException before anything is created.
        /// </summary>
        public async Task StartAsync(byte[] rawCertificate, string password)
        {
            if (rawCertificate == null || !rawCertificate.Any())
            {
                throw new ArgumentNullException("Необходим сертификат для запуска сервера");
            }

            _applicationInstance = new ApplicationInstance();

            var configPath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "Opc.Ua.Server.Config.xml");
            var config = await _applicationInstance.LoadApplicationConfiguration(configPath, false);

            X509Certificate2 certificate;
            // A null password and an empty password both load the certificate with an empty
            // password.
            if (password != null && password.Length > 0)
            {
                certificate = new X509Certificate2(rawCertificate, password, X509KeyStorageFlags.Exportable);
            }
            else
            {
                certificate = new X509Certificate2(rawCertificate, string.Empty, X509KeyStorageFlags.Exportable);
            }

            // An expired certificate is only reported to the debug output, and the server still
            // starts with it.
            if (DateTime.Now > certificate.NotAfter)
            {
                NDebugCommon.OutputDebugEvent(NDebugColor.Warning, $"Используемый TLS-сертификат просрочен (дата окончания действия: {certificate.NotAfter})", "");
            }

            var specialSystemPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData,
                           Environment.SpecialFolderOption.Create), "ES-Prom", "Bastion2");
            var opcCertificatePath = Path.Combine(specialSystemPath, Consts.OPCProgID, "Certificate");

            try
            {
                // Clears the previous store so only the current certificate is installed; any
                // failure, such as a missing folder, is ignored.
                Directory.Delete(opcCertificatePath, true);
            }
            catch 
            { }

            config.SecurityConfiguration.ApplicationCertificate.StorePath = opcCertificatePath;
            config.SecurityConfiguration.ApplicationCertificate.Certificate = certificate;
            var store = config.SecurityConfiguration.ApplicationCertificate.OpenStore();
            // If no store opens, the certificate is still set on the configuration but not added
            // to a store.
            store?.Add(certificate, password);

            config.ServerConfiguration.BaseAddresses.Add($"opc.tcp://localhost:{_portOpcTcp}/{Consts.OPCProgID}");

            _serverOpc = new OpcUaReverseConnectServer(_verifyUser, _controlDevice);
            await _applicationInstance.Start(_serverOpc);
        }

        /// <summary>
        /// Only the application instance is stopped; _serverOpc is kept. Errors are logged and not
        /// rethrown, so the instance reference is cleared only when the stop succeeds. A repeated
        /// call does nothing once it has been cleared.
        /// </summary>
        public void Stop()
        {

            try
            {
                if (_applicationInstance != null)
                {
                    _applicationInstance.Stop();
                }

                _applicationInstance = null;
            }
            catch (Exception ex)
            {
                NDebugCommon.LogEvent(LogEventType.Error, "Driver OPC UA", $"Ошибка остановки сервера OPC: {ex.Message}");
            }
        }

        /// <summary>
        /// Requires a completed StartAsync; before that _serverOpc is null.
        /// </summary>
        public void LoadDevices(TagsMode tagsMode, IBCore core, Dictionary<int, string> devTypeMap, CancellationToken token)
        {
            _serverOpc.LoadDevices(tagsMode, core, devTypeMap, token);
        }

        internal Task ApplyEventAsync(int sdn, DateTime now, string text, BastionMessage message, DeviceEvent @event, DeviceStateEntry state, string parameters, string additionalParameters)
        {
            return _serverOpc.ApplyEventAsync(sdn, now, text, message, @event, state, parameters, additionalParameters);
        }

        internal Task ApplyStateAsync(int sdn, DateTime now, DeviceStateEntry state)
        {
            return _serverOpc.ApplyStateAsync(sdn, now, state);
        }

        /// <summary>
        /// Stops a server that was never stopped when the object is collected. Stop catches its own
        /// exceptions, so the finalizer does not throw from them.
        /// </summary>
        ~OpcUaServer()
        {
            Stop();
        }

        internal bool CheckIfDeviceExists(int sdn)
        {
            return _serverOpc.CheckIfDeviceExists(sdn);
        }
    }

    /// <summary>
    /// A logged-in operator; GrantedRoleIds holds the operator's role id.
    /// </summary>
    internal class OperatorIdentity : UserIdentity, IUserIdentity
    {
        /// <summary>
        /// Passes the credentials straight to UserIdentity; roles are assigned afterwards through
        /// the property below.
        /// </summary>
        public OperatorIdentity(string userName, string password)
            : base(userName, password)
        {
        }

        /// <summary>
        /// Hides the inherited property with new; the login handler sets it to a one-element
        /// collection holding the role id.
        /// </summary>
        public new NodeIdCollection GrantedRoleIds { get; set; }
    }
}
