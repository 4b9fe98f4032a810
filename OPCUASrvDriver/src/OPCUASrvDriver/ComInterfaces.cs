/*
 * Declares four member-less interfaces that are visible to COM, each with an explicit GUID that
 * COM uses as its interface identifier.
 */
using System.Runtime.InteropServices;

namespace OPCUASrvDriver
{
	[ComVisible(true)]
	[Guid("6B0F2C4E-7A1D-4E58-9C3B-1F8E2D5A7C01")]
	public interface IOPCDevice
	{
	}

	[ComVisible(true)]
	[Guid("6B0F2C4E-7A1D-4E58-9C3B-1F8E2D5A7C02")]
	public interface IOPCDeviceClass
	{
	}

	[ComVisible(true)]
	[Guid("6B0F2C4E-7A1D-4E58-9C3B-1F8E2D5A7C03")]
	public interface IOPCNet
	{
	}

	[ComVisible(true)]
	[Guid("6B0F2C4E-7A1D-4E58-9C3B-1F8E2D5A7C04")]
	public interface IOPCInfo
	{
	}
}
