/*
 * Numbers the BLE operations: getting or setting advertisement info and starting or stopping
 * device scans; Default is 0.
 */
namespace Velvirex.Dictionary.Enum
{
    public enum ServiceIdTypeEnum
    {
        Default = 0,
        GetBleAdvInf = 1,
        SetBleAdvInf = 2,
        StartScanBleDev = 3,
        StopScanBleDev = 4
    }
}
