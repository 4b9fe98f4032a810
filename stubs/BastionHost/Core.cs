// Stand-in for the host platform: a plain in-memory core behind the SDK's interfaces, with devices,
// events, device states, commands, operators, locks and a licence manager that refuses every licence.
using System;
using System.Collections.Generic;
using System.Linq;
using Jaldevan.Bastion.Com;
using TelnoLio.Bastion.IKDv2;
using TelnoLio.Bastion.SubCores;

namespace BastionHost
{
	public class UnknownList : IBUnknownList
	{
		private readonly IList<object> _items;

		public UnknownList(IEnumerable<object> items) {
			_items = items.ToList();
		}

		public int Count => _items.Count;

		public object this[int aIndex] => _items[aIndex];
	}

	public class SpecificParams : IBSpecificParams
	{
		private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

		private T Read<T>(string aName, T aDefault) => _values.TryGetValue(aName, out var value) ? (T)value : aDefault;

		public int ReadInt(string aName, int aDefault) => Read(aName, aDefault);
		public string ReadStr(string aName, string aDefault) => Read(aName, aDefault);
		public bool ReadBool(string aName, bool aDefault) => Read(aName, aDefault);
		public void WriteInt(string aName, int aValue) => _values[aName] = aValue;
		public void WriteStr(string aName, string aValue) => _values[aName] = aValue;
		public void WriteBool(string aName, bool aValue) => _values[aName] = aValue;
	}

	public class Device : IBSubDevice
	{
		public int SDN { get; set; }
		public int DeviceNo { get; set; }
		public int DRIVERID { get; set; }
		public int DevType { get; set; }
		public string Name { get; set; }
		public int State { get; set; } = 1;
		// Лицензия не выдаётся никому
		public bool IsLicensing => false;
		public Device Parent { get; set; }
		public List<Device> Children { get; } = new List<Device>();
		public SpecificParams Params { get; } = new SpecificParams();

		public IBSubDevice ParentDevice => Parent;
		public object Childs => new UnknownList(Children);
		public object SpecificParams => Params;

		void IBSubDevice.Finalize() {
		}
	}

	public class State : IBState
	{
		public int Code { get; set; }
		public ushort Id { get; set; }
		public DateTime Time { get; set; }
	}

	public class PersInfo : IBPersInfo
	{
		public string Name { get; set; }
		public string FirstName { get; set; }
		public string SecondName { get; set; }
		public int PassType { get; set; }
	}

	public class EventRecord : IBMsgRecord
	{
		public int SDN { get; set; }
		public DateTime Time { get; set; } = DateTime.Now;
		public int Code { get; set; }
		public int MessageId { get; set; }
		public string CardNo { get; set; }
		public string CARDNO3Byte { get; set; }
		public string FULLCARDCODE { get; set; }
		public string PinCode { get; set; }
		public int SiteCode { get; set; }
		public string DetectedStr { get; set; }
		public double ExtDouble { get; set; }
		public int ExtInt { get; set; }
		public string ExtStr1 { get; set; }
		public string ExtStr2 { get; set; }
		public string UserName { get; set; }
		public string VPath { get; set; }
		public IBState State { get; set; }
	}

	public class MsgRecord : EventRecord, IBMsgInfo
	{
		public string PreparedText { get; set; }
		public int Priority { get; set; }
		public int MsgType { get; set; }
		public IBPersInfo PersInfo { get; set; } = new PersInfo();
	}

	public class DeviceManager : IBDeviceManager, IBDevicesStateNotifier
	{
		private readonly List<Device> _devices = new List<Device>();

		public List<(int Sdn, int Action)> Commands { get; } = new List<(int, int)>();
		public List<IBSubDevice> Saved { get; } = new List<IBSubDevice>();
		public List<_IBDevicesStateNotifier> Subscribers { get; } = new List<_IBDevicesStateNotifier>();

		public Device Add(int sdn, int driverId, int devType, string name, Device parent = null) {
			var device = new Device { SDN = sdn, DeviceNo = sdn, DRIVERID = driverId, DevType = devType, Name = name, Parent = parent };
			parent?.Children.Add(device);
			_devices.Add(device);
			return device;
		}

		public object LogicDeviceList => new UnknownList(_devices);

		public IBSubDevice GetSubDeviceBySdn(int aSdn) => _devices.FirstOrDefault(d => d.SDN == aSdn);

		public void SaveSubDevice(IBSubDevice aDevice) {
			Saved.Add(aDevice);
			Console.WriteLine($"Устройство [{aDevice.SDN}] {aDevice.Name} сохранено");
		}

		public void ControlDevice(int aSdn, int aAction, string aUserName, TControlSource aSource, string aParamValue) {
			Commands.Add((aSdn, aAction));
			Console.WriteLine($"Команда {aAction} устройству [{aSdn}] {GetSubDeviceBySdn(aSdn)?.Name}");
		}

		public void Subscribe(_IBDevicesStateNotifier aSubscriber) => Subscribers.Add(aSubscriber);

		public void SetState(int sdn, int code) {
			var device = _devices.First(d => d.SDN == sdn);
			device.State = code;
			var state = new State { Code = code, Id = (ushort)code, Time = DateTime.Now };
			Console.WriteLine($"Состояние устройства [{sdn}] {device.Name}: {code}");
			Subscribers.ForEach(s => s.OnState(device, state));
		}
	}

	public class EventManager : IBEventSubCore
	{
		public List<_IBEventSubCore> Subscribers { get; } = new List<_IBEventSubCore>();

		public void Subscribe(_IBEventSubCore aSubscriber) => Subscribers.Add(aSubscriber);

		public void Raise(IBMsgRecord aEvent) {
			Console.WriteLine($"Событие {aEvent.Code} устройства [{aEvent.SDN}]: {(aEvent as IBMsgInfo)?.PreparedText}");
			Subscribers.ForEach(s => s.OnNewEvent(aEvent));
		}
	}

	/// <summary>
	/// Stands in for a licence server that can't be reached: every request is refused.
	/// </summary>
	public class LicenseManager : IBLicenseManager
	{
		private uint _lastId;

		public Dictionary<uint, List<uint>> Lists { get; } = new Dictionary<uint, List<uint>>();

		public uint RegisterModule(uint aModuleCID, uint aPort) {
			var id = ++_lastId;
			Lists[id] = new List<uint>();
			return id;
		}

		public void UnRegisterModule(uint aEntitiesListId) => Lists.Remove(aEntitiesListId);
		public void ClearEntitiesList(uint aEntitiesListId) => Lists[aEntitiesListId].Clear();
		public void AddEntitiyToList(uint aEntitiesListId, uint aEntityId) => Lists[aEntitiesListId].Add(aEntityId);

		public void GetLicense(uint aEntitiesListId) {
			Console.WriteLine($"Лицензия на {Lists[aEntitiesListId].Count} объект(ов) не выдана: сервер лицензий недоступен");
		}

		public int GetLimit(uint aEntitiesListId) => 0;
	}

	public class DBManager : IBDBManager
	{
		public bool IsDBConnected { get; set; } = true;
	}

	public class LockManager : IBLockManager
	{
		private readonly Dictionary<int, int> _locks = new Dictionary<int, int>();
		private int _lastId;

		public bool LockDevices(int aDriverId, ref int aLockId, ref string aMessage) {
			if (_locks.ContainsValue(aDriverId)) {
				aMessage = "Устройства драйвера уже заблокированы";
				return false;
			}
			aLockId = ++_lastId;
			_locks[aLockId] = aDriverId;
			return true;
		}

		public void Unlock(int aLockId) => _locks.Remove(aLockId);
	}

	public class Operator : IBOperator
	{
		public string Login { get; set; }
		public string Password { get; set; }
		public int RoleId { get; set; }
	}

	public class OperatorManager : IBOperatorManager
	{
		private readonly List<Operator> _operators = new List<Operator>();

		public void Add(string login, string password, int roleId) => _operators.Add(new Operator { Login = login, Password = password, RoleId = roleId });

		public IBOperator GetOperatorByLogin(string aLogin) => _operators.FirstOrDefault(o => o.Login == aLogin);
	}

	public class Core : IBCore3
	{
		public DeviceManager Devices { get; } = new DeviceManager();
		public EventManager Events { get; } = new EventManager();
		public LicenseManager Licenses { get; } = new LicenseManager();
		public DBManager DB { get; } = new DBManager();
		public LockManager Locks { get; } = new LockManager();
		public OperatorManager Operators { get; } = new OperatorManager();

		IBDeviceManager IBCore.DeviceManager => Devices;
		object IBCore.EventManager => Events;
		IBLicenseManager IBCore.LicenseManager => Licenses;
		IBDBManager IBCore.DBManager => DB;
		IBOperatorManager IBCore.OperatorManager => Operators;
		IBLockManager IBCore3.LockManager => Locks;
	}
}
