/*
 * Device state code, id and time, copied out of Bastion state records.
 */
using System;

namespace OPCUASrvDriver
{
	public class DeviceStateEntry
	{
		public int Code { get; set; }
		public ushort Id { get; set; }
		public DateTime Time { get; set; }
	}
}
