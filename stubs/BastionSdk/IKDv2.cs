// Stand-in for the host platform's SDK (TelnoLio.Bastion.IKDv2 and TelnoLio.Bastion.SubCores).
namespace TelnoLio.Bastion.IKDv2
{
	public interface IBUnknownList
	{
		int Count { get; }
		object this[int aIndex] { get; }
	}

	public interface IBSpecificParams
	{
		int ReadInt(string aName, int aDefault);
		string ReadStr(string aName, string aDefault);
		bool ReadBool(string aName, bool aDefault);
		void WriteInt(string aName, int aValue);
		void WriteStr(string aName, string aValue);
		void WriteBool(string aName, bool aValue);
	}
}

namespace TelnoLio.Bastion.IKDv2.Sources
{
	internal static class NamespaceMarker
	{
	}
}

namespace TelnoLio.Bastion.IKDv2.Common
{
	internal static class NamespaceMarker
	{
	}
}

namespace TelnoLio.Bastion.SubCores
{
	using Jaldevan.Bastion.Com;

	public interface _IBEventSubCore
	{
		void OnNewEvent(IBMsgRecord aEvent);
		void OnConfirmEvent(IBMsgRecord aEvent);
	}

	public interface _IBDevicesStateNotifier
	{
		void OnClearState(IBSubDevice aDevice);
		void OnState(IBSubDevice aDevice, IBState aState);
	}

	public interface IBEventSubCore
	{
		void Subscribe(_IBEventSubCore aSubscriber);
	}

	public interface IBDevicesStateNotifier
	{
		void Subscribe(_IBDevicesStateNotifier aSubscriber);
	}
}
