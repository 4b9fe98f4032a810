/*
 * Hosts the OPC UA server for this driver device: it feeds Bastion events and states into the
 * server's tags and lets OPC clients send device actions back into Bastion. CreateInit stores the
 * port, socket and owner, then Init subscribes a BastionConnection, caches settings and registers
 * a license module. The server is started by InitializeOPC, which is reached from ReceiveLimit,
 * from ReloadConfig when settings change, and from message handling when an unknown SDN appears.
 * _opcLocker serializes server start, stop and tag updates, and DestroyDone undoes Init.
 */
using TelnoLio.Addons.NDebug.Common;
using TelnoLio.Bastion.IKDv2;
using Jaldevan.Bastion.Com;
using System;
using System.Linq;
using System.Threading;
using System.Runtime.InteropServices;

namespace OPCUASrvDriver
{
	[ComVisible(true)]
	[Guid("BA334EAE-3037-481C-BB5F-76EEFD01F83E"), ClassInterface(ClassInterfaceType.None)]
	[ComDefaultInterface(typeof(IOPCDevice))]
	public partial class OPCDevice : IBCustomDevice, IOPCDevice
	{
		public int Port { get; private set; }
        public int Socket { get; private set; }
        public IBCustomDeviceClass OwnerClass { get; private set; }

        /// <summary>
        /// Guards _serverInstance. Monitor locks are reentrant, so InitializeOPC can run under this
        /// lock even when the caller already holds it.
        /// </summary>
        private object _opcLocker = new object();
		private int _portOpcTcp;
		private int _portHttps;
		private TagsMode _tagsMode;
		private byte[] _certificate;
		private string _password;
		private bool _isEnabled;

		private uint _licenseEntityListId;
		/// <summary>
		/// Passed to LoadDevices. FinalizeOPC cancels it and swaps in a fresh source, so the next
		/// server starts with an uncancelled token.
		/// </summary>
		private CancellationTokenSource _doneToken = new CancellationTokenSource();
		private IBCore _core;
		private BastionConnection _bastionConnection;
		private OpcUaServer _serverInstance;

		public void CreateInit(int aPort, int aSocket, object aOwnerClass) {
			_bastionConnection = null;

			Port = aPort;
			Socket = aSocket;
            OwnerClass = aOwnerClass as OPCDeviceClass;
            _core = OwnerClass.Core as IBCore;

            Init();
		}

		private void Init() {

			try {

				// If subscribing fails, Init returns early: settings are not read and no license
				// module is registered. _isEnabled then stays false, so InitializeOPC creates no
				// server.
				this._bastionConnection = new BastionConnection(_core);
				this._bastionConnection.NewMessage += OnNewBastionMessage;
				this._bastionConnection.Initialize();


			} catch (Exception ex) {
				NDebugCommon.OutputDebugEvent(NDebugColor.Red, "Ошибка при подписке на события Бастиона: " + ex.Message, Consts.DriverCirillicName);
				return;
			}

			CheckParameters();
			_licenseEntityListId = this._core.LicenseManager.RegisterModule(Consts.DriverCID, (uint)Port);
		}

		/// <summary>
		/// Returns true only when a stored setting differs from the cache, and updates the cache in
		/// that case. The first successful read always reports a change because _certificate starts
		/// null. Read or decode failures, such as invalid Base64, are logged and return false with
		/// the cache unchanged.
		/// </summary>
		private bool CheckParameters() {

			var dev = OPCHelper.GetThisDriverDevice(_core);

			try {
                var sp = dev.SpecificParams as IBSpecificParams;

                var portHttps = sp.ReadInt(Consts.TagRecord.PortHttps, 62563);
				var portOpcTcp = sp.ReadInt(Consts.TagRecord.PortOpcTcp, 62561);
				// Any stored mode other than ByConnection maps to ByTypeDevices.
				var treeMode = sp.ReadInt(Consts.TagRecord.TreeMode, (int)TagsMode.ByConnection) == (int)TagsMode.ByConnection ? TagsMode.ByConnection : TagsMode.ByTypeDevices;
				var cert = Convert.FromBase64String(sp.ReadStr(Consts.TagRecord.CertificateOpcUa, string.Empty));
				var password = sp.ReadStr(Consts.TagRecord.PasswordCertificate, string.Empty);
				var isEnabled = sp.ReadBool(Consts.TagRecord.IsEnabled, false);

				// The null check comes before SequenceEqual, so the comparison never receives a
				// null cache.
				if (portHttps != _portHttps || portOpcTcp != _portOpcTcp || treeMode != _tagsMode || _certificate == null || !cert.SequenceEqual(_certificate) || password != _password || isEnabled != _isEnabled) {

					_portHttps = portHttps;
					_portOpcTcp = portOpcTcp;
					_tagsMode = treeMode;
					_certificate = cert;
					_password = password;
					_isEnabled = isEnabled;

					return true;
				}
			}
			catch (Exception ex) {
				NDebugCommon.OutputDebugEvent(NDebugColor.Red, "Ошибка при получении параметров OPC сервера: " + ex.Message, Consts.DriverCirillicName);
			}

			return false;
		}

		/// <summary>
		/// Unsubscribes before stopping, so later Bastion messages no longer reach
		/// OnNewBastionMessage. The stop runs under the lock so it cannot interleave with a tag
		/// update.
		/// </summary>
		public void DestroyDone() {
			this._bastionConnection.NewMessage -= OnNewBastionMessage;
			lock (_opcLocker) {
				FinalizeOPC();
			}
			this._core.LicenseManager.UnRegisterModule(_licenseEntityListId);
		}

		/// <summary>
		/// Receiving the license limit restarts the server. InitializeOPC decides from _isEnabled
		/// and IsLicensing whether a new server is created.
		/// </summary>
		public void ReceiveLimit(uint aEntitiesListId, int aCount) {
			lock (_opcLocker) {
				InitializeOPC();
			}
		}

		/// <summary>
		/// Rebuilds the license entity list so it holds only this driver's device SDN, then
		/// requests a license for that list.
		/// </summary>
		public void UpdateLicenseLimit(uint aEntitiesListId) {
			var core = _core;
			core.LicenseManager.ClearEntitiesList(_licenseEntityListId);
			core.LicenseManager.AddEntitiyToList(_licenseEntityListId, (uint)OPCHelper.GetThisDriverDevice(_core).SDN);
			core.LicenseManager.GetLicense(_licenseEntityListId);
		}

		/// <summary>
		/// Stops any running server, then starts a new one if the device is enabled and licensed.
		/// Because the method is async void, a caller's lock covers only the part before the first
		/// await. After StartAsync the lock is taken again, and devices are loaded only if this
		/// server is still the current instance.
		/// </summary>
		private async void InitializeOPC() {
			
            FinalizeOPC();

            if (_isEnabled && OPCHelper.GetThisDriverDevice(_core).IsLicensing) {

				var server = new OpcUaServer(_portHttps, _portOpcTcp, ControlDeviceFromOpc, VerifyUser);
				try {
					this._serverInstance = server;
					await server.StartAsync(_certificate, _password);
					lock (_opcLocker) {
						// Another InitializeOPC or FinalizeOPC replaced or cleared the instance
						// during StartAsync, so this server is stale and is stopped.
						if (server != this._serverInstance) {
							server.Stop();
							return;
						}
						server.LoadDevices(_tagsMode, _core, Consts.DeviceTypePluralNames, this._doneToken.Token);
					}

					NDebugCommon.OutputDebugEvent(NDebugColor.Green, $"OPC сервер запущен (порт: {_portOpcTcp}, режим: {this._tagsMode})", Consts.DriverCirillicName);
				}
				catch (System.ServiceModel.AddressAlreadyInUseException) {
					NDebugCommon.LogEvent(LogEventType.Alert, Consts.DriverCirillicName, "Ошибка запуска сервера: Используемый порт или порты заняты другими устройствами.");
					try { server.Stop(); } catch { }
					// Clears the field only if it still points at this server, which leaves any
					// newer instance in place.
					Interlocked.CompareExchange(ref this._serverInstance, null, server);
				}
				catch (Exception ex) {
					NDebugCommon.LogEvent(LogEventType.Alert, Consts.DriverCirillicName, "Ошибка инициализации OPC-сервера: " + ex.Message);
					try { server.Stop(); } catch { }
					Interlocked.CompareExchange(ref this._serverInstance, null, server);
				}
			}
		}

		private void FinalizeOPC() {
			
			try {

				if(this._serverInstance != null) {
					// Cancelling stops work still running under the old token from LoadDevices.
					// The fresh source is for the next server.
					this._doneToken.Cancel();
					this._doneToken = new CancellationTokenSource();
					this._serverInstance.Stop();
					this._serverInstance = null;
					NDebugCommon.LogEvent(LogEventType.Message, Consts.DriverCirillicName, "OPC UA сервер остановлен");
				}
			} catch (Exception ex) {
				NDebugCommon.LogEvent(LogEventType.Alert, Consts.DriverCirillicName, "Ошибка выгрузки OPC-сервера: " + ex.Message);
			}
		}

		private void OnNewBastionMessage(BastionMessage msg) {
			lock (_opcLocker) {
				if(this._serverInstance == null) {
					return;
				}

				// An SDN the server does not know means the device configuration changed, so the
				// whole server is rebuilt instead of applying this message.
				if (!this._serverInstance.CheckIfDeviceExists(msg.SDN)) {
					NDebugCommon.OutputDebugEvent(NDebugColor.Green, "Обнаружено изменение конфигурации устройств, перезагрузка OPC сервера ...", Consts.DriverCirillicName);

					lock (_opcLocker) {
						InitializeOPC();
					}
					return;
				}

				// Tags are stamped with the local time of arrival, not with the message's own
				// Time.
				var notificationTime = DateTime.Now;
				
				try {
				
					// ClearState messages match no case and are ignored here.
					switch (msg.MessageType) {
						case MessageType.Event: {
                            _serverInstance.ApplyEventAsync(msg.SDN, notificationTime, msg.Event.Text, msg, msg.Event, msg.Event.State, msg.Event.Parameters, msg.Event.AdditionalParams);
						}
						break;
						case MessageType.State: {
							_serverInstance.ApplyStateAsync(msg.SDN, notificationTime, msg.State);
						}
						break;
					}
					
				} catch(Exception ex) {
					NDebugCommon.LogEvent(LogEventType.Alert, Consts.DriverCirillicName, $"Устройство [{msg.SDN}] ({msg.Event?.UserName}): ошибка обновления тега: {ex.Message}");
				}
			}
		}

		public void ReloadConfig(int aDeviceNo) {
			if(CheckParameters()) {
				lock (_opcLocker) {
					InitializeOPC();
				}
			}
		}

		/// <summary>
		/// Callback given to OpcUaServer for control requests from OPC clients. For a device of the
		/// restricted driver it throws, and the exception goes back to the server. Otherwise it
		/// returns true once the action is sent, or false if sending throws.
		/// </summary>
		private bool ControlDeviceFromOpc(int sdn, int actionCode, int operatorRole) {
			var device = _core.DeviceManager.GetSubDeviceBySdn(sdn);

            if(device.DRIVERID == Consts.RestrictedDriverId) {
                throw new Exception("Управление устройствами драйвера " + Consts.RestrictedDriverName + " недоступно");
            }

            try {
                
                _bastionConnection.ControlDevice(device.SDN, actionCode, string.Empty);
                NDebugCommon.OutputDebugEvent(NDebugColor.Green, $"Отправка для устройства [{device.SDN}] ({device.Name}) действия с кодом {actionCode}", Consts.DriverCirillicName);
				return true;

			} catch(Exception ex) {
				NDebugCommon.OutputDebugEvent(NDebugColor.Red, $"Ошибка выполнения для устройства [{(device != null ? device.SDN.ToString() : "unknown")}] ({(device != null ? device.Name : "unknown")}) действия с кодом {actionCode}: {ex.Message}", Consts.DriverCirillicName);
			}
			
			return false;
		}

		public bool ControlDevice(int aDevice, int aDevType, int aActionCode, string aUserName, TControlSource aAsource, string AParamValue) {
			return true;
		}

		public void OnReloadGlobals() {
		}

		public string GetActionListName() {
			return Consts.DriverCirillicName;
		}

		public sbyte GetDeviceState(int aDevice) {
			return 0;
		}

		public void SetDate(DateTime aDate) {
		}

		public void Wait() {
		}

		public void Restore() {
		}

		public bool DeletePort(int aPort, int aSocketNo) {
			return false;
		}

		public bool UpdatePort(int aPort, int aSocketNo) {
			return false;
		}

		public void Synchronize() {
		}

		public bool CanControlDevice(int aDeviceNo, int aActionCode, string AParams) {
			return false;
		}		
	}
}
