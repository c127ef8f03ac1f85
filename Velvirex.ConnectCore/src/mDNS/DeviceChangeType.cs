/*
 * Two change kinds for a device entry: Added (0) and Removed (1).
 */
namespace Velvirex.ConnectCore.mDNS
{
	public enum DeviceChangeType
	{
		Added = 0,
		Removed = 1,
	}
}
