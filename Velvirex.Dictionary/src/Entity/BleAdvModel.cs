/*
 * Holds the Guid used when the PC advertises, along with the GATT service provider's advertisement
 * status.
 */
using System;
using Windows.Devices.Bluetooth.GenericAttributeProfile;

namespace Velvirex.Dictionary.Entity
{
    public class BleAdvModel
    {
        #region BLE 交互使用到的参数
        public Guid blePCAdvGuid { get; set; }
        public GattServiceProviderAdvertisementStatus gattServiceProviderAdvertisementStatus { get; set; }
        #endregion
    }
}
