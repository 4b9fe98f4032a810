/*
 * Driver class object exposed over COM that creates the OPCDevice running the server and the
 * OPCNet clients. It forwards reload and remote-control calls to them and resolves bundled
 * dependency assemblies from the driver's folder. Core must be set before CreateInst, because
 * OPCDevice.CreateInit reads it.
 */
using Jaldevan.Bastion.Com;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;

namespace OPCUASrvDriver
{
	[ComVisible(true)]
	[Guid("AEDE2D2D-F8C8-4AFC-8A33-2C2179F494AE"), ClassInterface(ClassInterfaceType.None)]
	[ComDefaultInterface(typeof(IOPCDeviceClass))]
	public class OPCDeviceClass : IBCustomDeviceClass, IOPCDeviceClass
	{
        /// <summary>
        /// Simple names of the assemblies that are loaded from the driver's own folder when normal
        /// binding fails.
        /// </summary>
        private static readonly List<string> DependencyList = new List<string>
        {
            "Microsoft.AspNetCore.Server.Kestrel.Core",
            "Microsoft.Extensions.Logging.Abstractions",
            "Microsoft.AspNetCore.Http",
            "System.IO.Pipelines",
            "System.Memory",
            "System.Runtime.CompilerServices.Unsafe"
        };

        private List<IBNetDriver> _netInstanceList = new List<IBNetDriver>();
		private IBCustomDevice _localInstance;

		public int DRIVERID { get; set; } = Consts.DriverID;

		public OPCDeviceClass() {
			AppDomain.CurrentDomain.AssemblyResolve += CurrentDomain_AssemblyResolve;
		}

		/// <summary>
		/// Matches on the simple name only. For example, a request for "System.Memory,
		/// Culture=neutral, ..." becomes "System.Memory" and loads System.Memory.dll from beside
		/// this assembly. Unlisted names and load failures return null, so other resolution
		/// continues.
		/// </summary>
		Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args) {
			
			var name = args.Name?.Split(',')?.FirstOrDefault();
			
			if(DependencyList.Contains(name)) {
				try {
					return Assembly.LoadFrom(System.IO.Path.Combine(
						System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), name + ".dll"
					));
				}catch(Exception ex) {
					System.Diagnostics.Trace.WriteLine("Не удалось разрешить зависимость " + name + ": " + ex.Message);
				}
			}

			return null;
		}

		public object Core { get; set; }
		public object CreateInst(int aPort, int aSocket) {
			
			IBCustomDevice customDevice = new OPCDevice();
			// Only the most recently created device is kept, and ReloadConfig is forwarded to it.
			this._localInstance = customDevice;
			customDevice.CreateInit(aPort, aSocket, this);

			return customDevice;
		}

		public IBNetDriver CreateClient(int aPort, int aSocket) {
			var res = new OPCNet();

			// Tracked so RemoteControlDevice can send commands to every client and DestroyClient
			// can drop a client by its port and socket.
			_netInstanceList.Add(res);
			res.CreateInit(aPort, aSocket, this);

			return res;
		}
		
		/// <summary>
		/// Exceptions from any client are swallowed, and the result is always true.
		/// </summary>
		public bool RemoteControlDevice(int aDevice, int aDevType, int aActionCode, string aUserName, TControlSource aAsource, string AParamValue) {

			try {
				_netInstanceList.ForEach((netInst) => netInst?.ControlDevice(aDevice, aDevType, aActionCode, aUserName, aAsource, AParamValue));
			}
			catch {
			}

			return true;
		}

		public void ReloadConfig(int aDeviceNo) {
			if(this._localInstance != null) {
				(this._localInstance as OPCDevice).ReloadConfig(aDeviceNo);
			}
		}

		public void DestroyClient(int aPort, int aSocket) {
			_netInstanceList.RemoveAll(netInst => netInst is OPCNet net && net.Port == aPort && net.Socket == aSocket);
		}

		public string GetNetActionListName(int aPort, int aSocket) {
			return Consts.DriverCirillicName;
		}

		public int GetDeviceNoForMenu() {
			// Returns -1 when no logic device belongs to this driver.
			return OPCHelper.GetThisDriverDevice(Core as IBCore)?.DeviceNo ?? -1;
		}

		public bool GetIsSingleDriverMenu() {
			return true;
		}

		public void InitDriverClass() {
		}

		public void DoneDriverClass() {
		}

		public void ReceiveNetString(string aStr, int aId) {
		}

		public object ControlPanels(int aPort, int aSocket) {
			return null;
		}

		public void DrvWindows(int AAction) {
		}

		public void SetNetControlPanel(int aPort, int aSocket, out object aControlPanel) {
			aControlPanel = null;
		}

		public void UpdateLicenseObject(int AObjectID, bool aFlag) {
		}

		public object ControlPanelsList { get { return null; } }

		public void OnDBConnectionLost() {
		}

		public void OnDBConnectionRestore() {
		}

		public void OnDrvServerConnectionLost(int aPort, int aSocket) {
		}

		public void OnDrvServerConnectionRestore(int aPort, int aSocket) {
		}

		public string GetHelpFileName() {
			return "";
		}

		public void OnUpdateDrvList(ushort aDrvOperation, bool aNoReload) {
		}
	}
}
