// Stand-in for the host platform's SDK (Jaldevan.Bastion.Com): the interfaces that the driver and
// the host program in stubs/BastionHost call, with only the members they call.
using System;
using System.Runtime.InteropServices;

namespace Jaldevan.Bastion.Com
{
	public enum TControlSource
	{
		IC_SOURCE_DEFAULT = 0
	}

	public interface IBCore
	{
		IBDeviceManager DeviceManager { get; }
		object EventManager { get; }
		IBLicenseManager LicenseManager { get; }
		IBDBManager DBManager { get; }
		IBOperatorManager OperatorManager { get; }
	}

	public interface IBCore3 : IBCore
	{
		IBLockManager LockManager { get; }
	}

	public interface IBDeviceManager
	{
		object LogicDeviceList { get; }
		IBSubDevice GetSubDeviceBySdn(int aSdn);
		void SaveSubDevice(IBSubDevice aDevice);
		void ControlDevice(int aSdn, int aAction, string aUserName, TControlSource aSource, string aParamValue);
	}

	public interface IBSubDevice
	{
		int SDN { get; }
		int DeviceNo { get; }
		int DRIVERID { get; }
		int DevType { get; }
		string Name { get; }
		int State { get; }
		bool IsLicensing { get; }
		IBSubDevice ParentDevice { get; }
		object Childs { get; }
		object SpecificParams { get; }
#pragma warning disable CS0465 // the host's own name for releasing a device
		void Finalize();
#pragma warning restore CS0465
	}

	public interface IBState
	{
		int Code { get; }
		ushort Id { get; }
		DateTime Time { get; }
	}

	public interface IBMsgRecord
	{
		int SDN { get; }
		DateTime Time { get; }
		int Code { get; }
		int MessageId { get; }
		string CardNo { get; }
		string CARDNO3Byte { get; }
		string FULLCARDCODE { get; }
		string PinCode { get; }
		int SiteCode { get; }
		string DetectedStr { get; }
		double ExtDouble { get; }
		int ExtInt { get; }
		string ExtStr1 { get; }
		string ExtStr2 { get; }
		string UserName { get; }
		string VPath { get; }
		IBState State { get; }
	}

	public interface IBPersInfo
	{
		string Name { get; }
		string FirstName { get; }
		string SecondName { get; }
		int PassType { get; }
	}

	public interface IBMsgInfo
	{
		string PreparedText { get; }
		int Priority { get; }
		int MsgType { get; }
		IBPersInfo PersInfo { get; }
	}

	public interface IBLicenseManager
	{
		uint RegisterModule(uint aModuleCID, uint aPort);
		void UnRegisterModule(uint aEntitiesListId);
		void ClearEntitiesList(uint aEntitiesListId);
		void AddEntitiyToList(uint aEntitiesListId, uint aEntityId);
		void GetLicense(uint aEntitiesListId);
	}

	public interface IBDBManager
	{
		bool IsDBConnected { get; }
	}

	public interface IBLockManager
	{
		bool LockDevices(int aDriverId, ref int aLockId, ref string aMessage);
		void Unlock(int aLockId);
	}

	public interface IBOperator
	{
		string Login { get; }
		string Password { get; }
		int RoleId { get; }
	}

	public interface IBOperatorManager
	{
		IBOperator GetOperatorByLogin(string aLogin);
	}

	[Guid("5C1A3F3E-2B8D-4C61-9E0A-7D4B6E1F2A90")]
	public interface IBCustomDeviceClass
	{
		object Core { get; set; }
		object CreateInst(int aPort, int aSocket);
		IBNetDriver CreateClient(int aPort, int aSocket);
		void ReloadConfig(int aDeviceNo);
	}

	public interface IBCustomDevice
	{
		void CreateInit(int aPort, int aSocket, object aOwnerClass);
		void DestroyDone();
		void ReceiveLimit(uint aEntitiesListId, int aCount);
		void UpdateLicenseLimit(uint aEntitiesListId);
	}

	public interface IBNetDriver
	{
		bool ControlDevice(int aDevice, int aDevType, int aActionCode, string aUserName, TControlSource aAsource, string AParamValue);
	}

	public interface IBDriverInfo2
	{
		Guid DriverClassCLSID { get; }
	}
}

// The namespaces below hold no type of the SDK: only the driver's using directives name them, and a
// namespace reaches another assembly only through a type, hence each one's internal marker.
namespace Jaldevan.Bastion.Logger
{
	internal static class NamespaceMarker
	{
	}
}

namespace Jaldevan.Bastion.Interfaces.AttributesSources
{
	internal static class NamespaceMarker
	{
	}
}

namespace Jaldevan.Bastion.Interfaces.DBObjects
{
	internal static class NamespaceMarker
	{
	}
}
