/*
 * Finds the first logic device in the core whose DRIVERID matches this driver. Returns null when
 * the list is missing, empty or has no match.
 */
using TelnoLio.Bastion.IKDv2;
using Jaldevan.Bastion.Com;

namespace OPCUASrvDriver
{
	public static class OPCHelper
	{
		static public IBSubDevice GetThisDriverDevice(IBCore core) {
			var devices = (IBUnknownList)core.DeviceManager.LogicDeviceList;

			if (devices == null || devices.Count == 0) {
				devices = (IBUnknownList)core.DeviceManager.LogicDeviceList;
			}

			for (int i = 0; devices != null && i < devices.Count; i++) {
				if((devices[i] as IBSubDevice).DRIVERID == Consts.DriverID) {
					return devices[i] as IBSubDevice;
				}
			}
			return null;
		}
	}
}
