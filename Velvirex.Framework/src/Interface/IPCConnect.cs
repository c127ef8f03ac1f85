/*
 * Declares scan, advertise and device-selection operations, selection taking raw address bytes.
 */
namespace Velvirex.Framework.Interface
{
    public interface IPCConnect
    {
		void StartScan();
		void StopScan();
		void StartAdvertisment();
		void StopAdvertisment();
		void SelectTargetDevice(byte[] bleAddressInBytes);
	}
}
