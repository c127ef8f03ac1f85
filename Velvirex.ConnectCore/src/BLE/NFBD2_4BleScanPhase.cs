/*
 * Keeps a live list of nearby phones found through BLE advertisements and local-network discovery
 * events, and raises PhoneSearchListChanged with that list when entries are added, renamed, given
 * an identity or dropped. AdvertisementWatcher_Received parses packets: scan responses only enrich
 * entries already in the list, while manufacturer-data packets refresh or create entries matched
 * by deviceUuid. DiscoverLocalNetHelper events add or remove entries through
 * AddDiscoverLocalNetDevice and RemoveDiscoverLocalNetDevice, and adds are ignored while the timer
 * is stopped. A 10-second timer prunes entries whose update timestamp has fallen behind the expiry
 * window, and manufacturer packets that pass the filters prune the same way. Every add, remove and
 * clear of the list takes a lock on the list object itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using Velvirex.ConnectCore.mDNS;
using Velvirex.ConnectCore.NFBD;
using Velvirex.Dictionary.Constant;
using Velvirex.Helper;
using static Velvirex.Helper.TCCP.Models.SupplyProperties;
using Windows.Devices.Bluetooth.Advertisement;
using Windows.Storage.Streams;

namespace Velvirex.ConnectCore.BLE
{
    internal partial class NFBD2_4BleScanPhase : IDisposable
    {
        /// <summary>
        /// Expiry window before scaling: each expiry check compares a timestamp difference against
        /// AD_NO_REFRESH_TIME * 1000, which is 10000 in the units of
        /// DateTimeUtil.GetTimeStampInLong.
        /// </summary>
        private const int AD_NO_REFRESH_TIME = 10;
        
        /// <summary>
        /// Shared by the advertisement handler, the timer callback and local-network events, and
        /// used as their lock object. Adds, removes and clears happen in place under that lock, and
        /// PhoneSearchListChanged passes out this same instance rather than a copy.
        /// </summary>
        private IList<PhoneSearched> _searchedPhoneList = new List<PhoneSearched>();
        private BluetoothLEAdvertisementWatcher _advertisementWatcher ;
        private Timer ThreadTimer;
        private int CountDownCount = 10;
        /// <summary>
        /// True from StartTimer until StopTimer. While it is false, AddDiscoverLocalNetDevice
        /// ignores new devices and RemoveDiscoverLocalNetDevice does not notify.
        /// </summary>
        private bool timeState;
        public event PhoneSearchListChangeEvent PhoneSearchListChanged;

        /// <summary>
        /// Subscribes to local-network device events and starts the expiry timer at once.
        /// Local-network devices can therefore be collected before StartScan is ever called.
        /// </summary>
        public NFBD2_4BleScanPhase()
        {
            _advertisementWatcher = new BluetoothLEAdvertisementWatcher();
            DiscoverLocalNetHelper.Instance.DeviceChanged += OnDeviceChanged;
            // The timer is created disabled (both times infinite) and only starts running when
            // StartTimer calls Change.
            ThreadTimer = new Timer(new TimerCallback(ThreadMethod), null, Timeout.Infinite, Timeout.Infinite);
            StartTimer();              
        }
        
        /// <summary>
        /// Empties the list under the lock before watching again, so no entry from an earlier scan
        /// survives into the new one. The timer restarts only if StopScan or Dispose stopped it,
        /// which avoids resetting its 10-second period while it is already running.
        /// </summary>
        public void StartScan()
        {
            Log.DBle("NFBD2_4BleScanPhase StartScan");
            lock (_searchedPhoneList)
            {
                _searchedPhoneList.Clear();
            }
            WatchAdvertisment();
            if (!timeState)
            {
                StartTimer();
            }           
        }

        /// <summary>
        /// Stops both the watcher and the timer. Clearing timeState also makes later local-network
        /// adds return early and local-network removals skip notifying.
        /// </summary>
        public void StopScan()
        {
            Log.DBle("NFBD2_4BleScanPhase StopScan");
            _advertisementWatcher.Stop();
            StopTimer();
        }
       
        /// <summary>
        /// Handles one received advertisement in two separate paths. Scan responses are used only
        /// to update entries that already exist, matched by bleAddress. All other packets go
        /// through the manufacturer-data path, which can refresh, create and expire entries.
        /// </summary>
        private void AdvertisementWatcher_Received(BluetoothLEAdvertisementWatcher sender, BluetoothLEAdvertisementReceivedEventArgs args)
        {          
            // The return at the end of this branch keeps scan responses out of the
            // manufacturer-data path below.
            if (args.AdvertisementType == BluetoothLEAdvertisementType.ScanResponse)
            {
                args.Advertisement.DataSections.ToList().ForEach(data =>
                {
                    // Only 16-bit service-data sections are inspected; every other section type is
                    // skipped.
                    if (data.DataType == BluetoothLEAdvertisementDataTypes.ServiceData16BitUuids)
                    {
                        DataReader reader = DataReader.FromBuffer(data.Data);
                        byte[] input = new byte[reader.UnconsumedBufferLength];
                        reader.ReadBytes(input);
                        // Packets that begin 0x35, 0xFD, 0x00 carry only a name. The return below
                        // ends work on this section alone, since it sits inside the ForEach
                        // lambda, so later sections of the same packet are still examined.
                        if (input.Length > 3 && input[0] == 0x35 && input[1] == 0xFD && input[2] == 0x00)
                        {
                            bool isCombSearchedDevice = false;
                            foreach (PhoneSearched searchedDevice in _searchedPhoneList)
                            {
                                if (searchedDevice.bleAddress == args.BluetoothAddress)
                                {
                                    // Drops the two leading bytes, then reads field 0xEF from the
                                    // rest as the device name.
                                    byte[] input2 = new byte[input.Length - 2];
                                    Array.Copy(input, 2, input2, 0, input2.Length);
                                    byte[] bytesDeviceInfo = ByteUtil.ParseDeviceInfo(input2, 0xEF);
                                    if (bytesDeviceInfo != null && bytesDeviceInfo.Length != 0)
                                    {
                                        // UTF-8 decode, with trailing NUL and space characters
                                        // trimmed from the end.
                                        string deviceName = Encoding.UTF8.GetString(bytesDeviceInfo).TrimEnd('\0', ' ');
                                        // Only a longer, different name replaces the stored one.
                                        // For example, a stored "Ab" becomes "Abcd", but a stored
                                        // "Abcd" stays when "Ab" arrives.
                                        if (searchedDevice.deviceName != deviceName && searchedDevice.deviceName.Length < deviceName.Length)
                                        {
                                            isCombSearchedDevice = true;
                                            searchedDevice.deviceName = deviceName;
                                        }
                                    }
                                }
                            }
                            if (isCombSearchedDevice)
                            {
                                PhoneSearchListChanged?.Invoke(_searchedPhoneList);
                            }
                            return;
                        }
                        // Same two-byte prefix but without the 0x00 name marker. These packets
                        // supply the six-byte identity for an entry that has none yet.
                        if (input.Length > 2 && input[0] == 0x35 && input[1] == 0xFD)
                        {
                            bool isCombSearchedDevice = false;
                            foreach (PhoneSearched searchedDevice in _searchedPhoneList)
                            {
                                if (searchedDevice.bleAddress == args.BluetoothAddress)
                                {
                                    ulong deviceUuid = 0;
                                    // advVersion was taken from the manufacturer packet that
                                    // created the entry. Below 20, the identity sits at fixed
                                    // offsets 2 to 7; from 20 up, it sits in a tagged 0xFF field.
                                    if (searchedDevice.advVersion < 20)
                                    {
                                        // At least 8 bytes are needed for the 2-byte prefix plus
                                        // the 6 identity bytes. Shorter data skips this entry and
                                        // moves on to the next list entry.
                                        if (input.Length < 8)
                                        {
                                            continue;
                                        }
                                        byte[] macAddress = new byte[6];
                                        Array.Copy(input, 2, macAddress, 0, macAddress.Length);
                                        deviceUuid = ByteUtil.Bytes6ToULong(macAddress);

                                        // Tagged fields after the identity start at offset 8. The
                                        // entry is only given an identity when its 0xfb field
                                        // yields a result with AirCast set.
                                        byte[] input2 = new byte[input.Length - 8];
                                        Array.Copy(input, 8,input2,0, input2.Length);
                                        byte[] bytes_fb = ByteUtil.ParseDeviceInfo(input2, 0xfb);
                                        FBFieldResult fbFieldResult = NFBDUtil.ProcessFBField(bytes_fb);
                                        if (fbFieldResult == null || !fbFieldResult.AirCast)
                                        {
                                            continue;
                                        }
                                        byte[] bytes_CA = ByteUtil.ParseDeviceInfo(input2, 0xCA);
                                        NFBDUtil.ProcessCAField(bytes_CA);
                                    }
                                    else
                                    {
                                        byte[] input2 = new byte[input.Length - 2];
                                        Array.Copy(input, 2, input2, 0, input2.Length);
                                        byte[] bytes_macAddress = ByteUtil.ParseDeviceInfo(input2, 0xFF);
                                        // Identities shorter than 6 bytes are rejected before
                                        // Bytes6ToULong is called.
                                        if (bytes_macAddress == null || bytes_macAddress.Length < 6)
                                        {
                                            continue;
                                        }
                                        byte[] bytes_LEFlag = ByteUtil.ParseDeviceInfo(input2, 0xFC);
                                        if (bytes_LEFlag != null)
                                        {
                                            // In the second byte of the 0xFC field, bit 0x04 marks
                                            // the entry as found over BLE 5.0, and bit 0x02
                                            // reverses the identity bytes before conversion.
                                            byte bitConfig = bytes_LEFlag[1];
                                            bool isBle40 = (bitConfig & 0x02) != 0;
                                            bool isBle50 = (bitConfig & 0x04) != 0;
                                            if (isBle50)
                                            {
                                                searchedDevice.isFindByBle50 = true;
                                            }
                                            if (isBle40)
                                            {
                                                 Array.Reverse(bytes_macAddress);
                                                 Log.DBle("isBle40 ffValueBytes: " + BitConverter.ToString(bytes_macAddress));
                                            } 
                                        }
                                        deviceUuid = ByteUtil.Bytes6ToULong(bytes_macAddress);

                                        byte[] bytes_fb = ByteUtil.ParseDeviceInfo(input2, 0xfb);
                                        FBFieldResult fbFieldResult = NFBDUtil.ProcessFBField(bytes_fb);

                                        byte[] bytes_af = ByteUtil.ParseDeviceInfo(input2, 0xaf);
                                        FBFieldResult resultAf = NFBDUtil.ProcessFBField(bytes_af);
                                        
                                        // As in the other version branch, the identity is only
                                        // kept when the 0xfb field reports AirCast.
                                        if (fbFieldResult == null || !fbFieldResult.AirCast)
                                        {
                                            continue;
                                        }
                                        byte[] bytes_CA = ByteUtil.ParseDeviceInfo(input2, 0xCA);
                                        NFBDUtil.ProcessCAField(bytes_CA);
                                    }
                                    // The identity is filled in once: a nonzero deviceUuid already
                                    // on the entry is never overwritten, and a zero result is
                                    // never stored.
                                    if (searchedDevice.deviceUuid == 0 && deviceUuid != 0)
                                    {
                                        isCombSearchedDevice = true;
                                        searchedDevice.deviceUuid = deviceUuid;
                                        byte[] _ = BluetoothUtil.ConvertToBluetoothAddressBytes(deviceUuid);
                                    }
                                }
                            }
                            if (isCombSearchedDevice)
                            {
                                PhoneSearchListChanged?.Invoke(_searchedPhoneList);
                            }
                        }
                    }
                });
                return;
            }
            args.Advertisement.ManufacturerData.ToList().ForEach(manufacturerData =>
            {
                // Only manufacturer sections with company id 2370 are processed. Each one runs the
                // full refresh-or-create-then-expire sequence on its own.
                if (manufacturerData.CompanyId == 2370)
                {
                    bool _isSearchedDeviceUpdate = false;
                    string modelId = "";
                    ulong _deviceUuid = 0;
                    bool isBle50 = false;
                    try
                    {
                        // Taken from byte 6 of the first 0xFF-type section that has at least 7
                        // bytes and starts with 0x42. It stays 0 when there is no such section,
                        // which selects the fixed-offset layout below.
                        byte bleSdkCode = 0;
                        IReadOnlyList<BluetoothLEAdvertisementDataSection> ffSection = args.Advertisement.GetSectionsByType(BLEConstant.BLE_AD_TYPE_FF);
                        for (int i = 0; i < ffSection.Count; i++)
                        {
                            byte[] ffData = ByteUtil.ConvertIBuffer2ByteArray(ffSection[i].Data);
                            if (ffData != null && ffData.Length >= 7 && ffData[0] == 0x42)
                            {
                                bleSdkCode = ffData[6];
                                break;
                            }
                        }

                        byte[] macAddress = null;
                        bool isSameDeviceAdv = false;
                        long timeStamp = DateTimeUtil.GetTimeStampInLong();
                        String localName = "";

                        // Works out the identity to match on. A 16-bit section gives a six-byte
                        // identity, or the packet's BluetoothAddress when no identity is found.
                        // Without any 16-bit section, entries are matched by bleAddress instead.
                        var ad16Section = args.Advertisement.GetSectionsByType(BLEConstant.BLE_AD_TYPE_16);
                        if (ad16Section.Any())
                        {
                            for (int i = 0; i < ad16Section.Count; i++)
                            {
                                byte[] _16Data = ByteUtil.ConvertIBuffer2ByteArray(ad16Section[i].Data);
                                if (_16Data != null && _16Data.Length >= 8)
                                {
                                    // From SDK code 20 up, the identity comes from the tagged 0xFF
                                    // field. It is accepted only when the 0xfc field has at least
                                    // 3 bytes, the 0xFF field at least 6, and the 0xfb field
                                    // reports AirCast. There is no break here, so the last
                                    // qualifying section wins.
                                    if (bleSdkCode >= 20)
                                    {
                                        byte[] input = new byte[_16Data.Length - 2];
                                        Array.Copy(_16Data, 2, input, 0, input.Length);
                                        byte[] bytes_LEFlag = ByteUtil.ParseDeviceInfo(input, 0xfc);
                                        if (bytes_LEFlag !=null && bytes_LEFlag.Length >=3)
                                        {
                                            byte bitConfig = bytes_LEFlag[1];
                                            byte[] ffValueBytes = ByteUtil.ParseDeviceInfo(input, 0xFF);
                                            if (ffValueBytes != null && ffValueBytes.Length >= 6)
                                            {
                                                byte[] bytes_fb = ByteUtil.ParseDeviceInfo(input, 0xfb);
                                                FBFieldResult fbFieldResult = NFBDUtil.ProcessFBField(bytes_fb);
                                                if (fbFieldResult != null && fbFieldResult.AirCast)
                                                {
                                                    bool isBle40 = (bitConfig & 0x02) != 0;
                                                    // isBle50 stays set for the match and creation steps
                                                    // below. In that case the packet's LocalName must
                                                    // also match the stored name.
                                                    isBle50 = (bitConfig & 0x04) != 0;
                                                    if (isBle40)
                                                    {
                                                        Array.Reverse(ffValueBytes);
                                                    }
                                                    macAddress = ffValueBytes;
                                                    if (isBle50)
                                                    {
                                                        localName = args.Advertisement.LocalName;
                                                        Log.DBle("isBle50 ffValueBytes: " + BitConverter.ToString(ffValueBytes));
                                                    } 
                                                }  
                                            }  
                                        }                                
                                    }
                                    else if (_16Data[0] == 0x35 && _16Data[1] == 0xFD)
                                    {
                                        macAddress = new byte[6];
                                        Array.Copy(_16Data, 2, macAddress, 0, macAddress.Length);
                                        break;
                                    }
                                }
                            }
                            // When no section gave an identity, the raw BluetoothAddress becomes
                            // the deviceUuid. Such entries are then matched by that address value.
                            if (macAddress == null)
                            {
                                _deviceUuid = args.BluetoothAddress;
                            }
                            else
                            {
                                _deviceUuid = ByteUtil.Bytes6ToULong(macAddress);
                            }
                            
                            foreach (PhoneSearched searchedDevice in _searchedPhoneList)
                            {
                                if (_deviceUuid == searchedDevice.deviceUuid)
                                {
                                    // A BLE 5.0 packet refreshes only an entry whose stored name
                                    // equals the packet's LocalName. A name mismatch moves on to
                                    // look for another entry with the same deviceUuid.
                                    if (isBle50 && localName != searchedDevice.deviceName)
                                    {
                                        Log.DBle("isBle50 fullName:"+ localName);
                                        continue;
                                    }
                                    // Refreshing the timestamp is what keeps an entry clear of the
                                    // expiry checks here and in ThreadMethod.
                                    searchedDevice.updateTimeStamp = timeStamp;
                                    isSameDeviceAdv = true;
                                    break;
                                }
                            }

                        }
                        else//one connection mode
                        {
                            // Without a 16-bit section, _deviceUuid stays 0, and the packet can
                            // only refresh an entry with the same bleAddress.
                            foreach (PhoneSearched searchedDevice in _searchedPhoneList)
                            {
                                if (args.BluetoothAddress == searchedDevice.bleAddress)
                                {
                                    searchedDevice.updateTimeStamp = timeStamp;
                                    isSameDeviceAdv = true;
                                    break;
                                }
                            }
                        }

                        Log.DBle("NFBD2_4BleScanPhase AdvertisementWatcher_Received: {0} {1}", args.Advertisement.LocalName, args.RawSignalStrengthInDBm);
                        Log.DBle("NFBD2_4BleScanPhase AdvertisementWatcher_Received: {0} {1}", _deviceUuid, isSameDeviceAdv);
                        // An unmatched packet creates a new entry. It must pass three checks: a
                        // recognised device-type byte, a non-empty brand, and signal strength of
                        // at least -70 dBm.
                        if (!isSameDeviceAdv)
                        {
                            byte[] uuid = null;
                            String phoneBrand = "";
                            String phoneName = "";
                            PCConnectDeviceType deviceType = 0;

                            try
                            {
                                IReadOnlyList<BluetoothLEAdvertisementDataSection> ffSections = args.Advertisement.GetSectionsByType(BLEConstant.BLE_AD_TYPE_FF);

                                for (int i = 0; i < ffSections.Count; i++)
                                {
                                    byte[] ffData = ByteUtil.ConvertIBuffer2ByteArray(ffSections[i].Data);
                                    Log.DBle("NFBD2_4BleScanPhase AdvertisementWatcher_Received data.Length:{0}", ffData.Length);
                                    
                                    // Only the first 0xFF section that starts with 0x42 and has at
                                    // least 4 bytes is used. Each path through it ends in break or
                                    // return.
                                    if (ffData != null && ffData.Length >= 4 && ffData[0] == 0x42)
                                    {
                                        // When byte 1 is 9, bytes 3 to 6 are copied into uuid.
                                        // uuid[0] selects the brand, uuid[3] is stored as
                                        // advVersion, and uuid[0..2] build the model id.
                                        if (ffData[1] == 9)
                                        {
                                            uuid = new byte[4];
                                            Array.Copy(ffData, 3, uuid, 0, uuid.Length);
                                        }

                                        // The type byte at index 2 maps 0x0F and 0x15 to CoolLine
                                        // and 0x12 to AirCast. 0x0D keeps the zero default. Any
                                        // other value returns from this manufacturer section, so
                                        // nothing is added, expired or notified.
                                        if (ffData[2] == 0x0F || ffData[2] == 0x15)
                                        {
                                            deviceType = PCConnectDeviceType.CoolLine;
                                        }
                                        else if (ffData[2] == 0x12)
                                        {
                                            deviceType = PCConnectDeviceType.AirCast;
                                        }
                                        else if(ffData[2] != 0x0D)
                                        {
                                            return;
                                        }

                                        // With 8 bytes or fewer there is no name payload, so the
                                        // advertised LocalName is used. Otherwise the bytes from
                                        // offset 8 onward are decoded as the name.
                                        if (ffData.Length <= 8)
                                        {
                                            phoneName = args.Advertisement.LocalName;
                                            break;
                                        }
                                        byte[] bytes_deviceName = new byte[ffData.Length - 8];
                                        Array.Copy(ffData, 8, bytes_deviceName, 0, bytes_deviceName.Length);
                                        phoneName = ByteUtil.Bytes2String(bytes_deviceName);
                                        break;
                                    }
                                }
                               //soruce id : 0 - ORAIMO 1 - SYINIX 2 - ITEL 3 - VELVIREX 4 - Infinix
                                switch (uuid[0])
                                    {
                                        case 0: phoneBrand = "ORAIMO";break;
                                        case 1: phoneBrand = "SYINIX";break;
                                        case 2: phoneBrand = "ITEL";break;
                                        case 3: phoneBrand = "VELVIREX";break;
                                        case 4: phoneBrand = "Infinix";break;
                                        default: phoneBrand = ""; break;
                                }
                                // The model id is the three bytes uuid[2], uuid[1], uuid[0] read
                                // as a little-endian UInt32 and printed in upper-case hex without
                                // leading zeros. For example, uuid {0x03, 0x1A, 0x2B, 0x11} gives
                                // 0x00031A2B, which prints as "31A2B".
                                if (uuid[3] == 0x11)
                                {
                                    modelId = Convert.ToString(BitConverter.ToUInt32(new byte[] { uuid[2], uuid[1], uuid[0], 0 }, 0), 16).ToUpper();
                                    Log.D("modelId{0}", modelId);
                                }
                            }
                            catch (Exception exception)
                            {
                            	Log.E("parse brand error: {0}", exception.StackTrace);
                            }

                            // Any exception during parsing is logged and leaves the brand empty,
                            // so this return also drops packets that failed to parse.
                            if (String.IsNullOrWhiteSpace(phoneBrand))
                            {
                                return;
                            }
                            
                            // Weak signals are not added: -75 dBm returns here, while -70 dBm
                            // passes. Existing entries are refreshed above whatever their
                            // strength.
                            if (args.RawSignalStrengthInDBm < -70)
                            {
                                return;
                            }

                            Log.DBle("NFBD2_4BleScanPhase AdvertisementWatcher_Received phoneName:{0}", phoneName);
							PhoneSearched phone = new PhoneSearched(phoneName, _deviceUuid, args.RawSignalStrengthInDBm, deviceType);
                            phone.updateTimeStamp = timeStamp;
                            phone.bleFirstDiscoveredTimeStamp = timeStamp;
                            phone.brand = phoneBrand;
                            // Marked recent when the identity equals the phone MAC reported by
                            // NFBDUtil.GetRecentPhoneBleMac.
                            bool isRecent = _deviceUuid == NFBDUtil.GetRecentPhoneBleMac();
                            Log.DBle("is recent: {0}", isRecent);
                            phone.isRecent = isRecent;
							phone.modelId = modelId;
                            phone.bleAddress = args.BluetoothAddress;
                            // advVersion records uuid[3]. A later scan response for this entry
                            // uses it to pick the fixed-offset or tagged-field layout.
                            phone.advVersion = uuid[3];
                            phone.isFindByBle50 = isBle50;
                            lock (_searchedPhoneList)
                            {
                                _searchedPhoneList.Add(phone);
                            }
                            _isSearchedDeviceUpdate = true;
                        }

                        // Entries whose last update is more than 10000 timestamp units older than
                        // this packet are removed. For example, with an update at 1000 and now at
                        // 11001, the difference of 10001 removes the entry, while a difference of
                        // exactly 10000 keeps it.
                        lock (_searchedPhoneList)
                        {
                            for (int i = (_searchedPhoneList.Count - 1); i >= 0; i--)
                            {
                                if ((timeStamp - _searchedPhoneList[i].updateTimeStamp) > AD_NO_REFRESH_TIME * 1000)
                                {
                                    Log.DBle("device too long time no update, remove from list");
                                    _searchedPhoneList.RemoveAt(i);
                                    _isSearchedDeviceUpdate = true;
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Log.EBle("AdvertisementWatcher_Received error: {0}", ex.StackTrace);
                    }

                    // Notifies at most once per manufacturer section, covering both the new entry
                    // and any expiries. A plain refresh of an existing entry does not notify.
                    if (_isSearchedDeviceUpdate)
                    {
                        PhoneSearchListChanged?.Invoke(_searchedPhoneList);
                    }
                }
            });
        }

        #region ProtectedTimer

        /// <summary>
        /// Timer callback, run on a thread-pool thread every 10 seconds while the timer is enabled.
        /// It does the same expiry as the advertisement path, so entries still expire when no
        /// matching packets arrive.
        /// </summary>
        private  void ThreadMethod(object state)
        {
            // An empty list needs no work, so the copy and the lock are skipped.
            if (!_searchedPhoneList.Any())
            {
                return;
            }
            try
            {
                long currentTimeStamp = DateTimeUtil.GetTimeStampInLong();
                List<PhoneSearched> tmpSearchedPhoneList = new List<PhoneSearched>();
                // The entries are copied under the lock, and the copy is filtered outside it. If
                // the copy shows expired entries, the list itself is then pruned under the lock,
                // so entries added or refreshed in between are kept.
                lock (_searchedPhoneList)
                {
                    foreach (PhoneSearched phoneSearched in _searchedPhoneList)
                    {
                        tmpSearchedPhoneList.Add(new PhoneSearched
                        {
                            deviceName = phoneSearched.deviceName,
                            phoneType = phoneSearched.phoneType,
                            deviceUuid = phoneSearched.deviceUuid,
                            deviceUuidInBytes = phoneSearched.deviceUuidInBytes,
                            rawSignalStrengthInDBm = phoneSearched.rawSignalStrengthInDBm,
                            isRecent = phoneSearched.isRecent,
                            deviceId = phoneSearched.deviceId,
                            updateTimeStamp = phoneSearched.updateTimeStamp,
                            brand = phoneSearched.brand,
                            connectType = phoneSearched.connectType,
                            modelId = phoneSearched.modelId,
                            bleFirstDiscoveredTimeStamp = phoneSearched.bleFirstDiscoveredTimeStamp,
                            bleAddress = phoneSearched.bleAddress,
                            advVersion = phoneSearched.advVersion,
                            isFindByBle50 = phoneSearched.isFindByBle50,
                            isFindByLocalNet = phoneSearched.isFindByLocalNet
                        });
                    }
                }

                // The count before filtering tells whether any entry in the copy has expired. Only
                // in that case is the list itself locked and pruned again.
                int originPhoneListCount = tmpSearchedPhoneList.Count;
                tmpSearchedPhoneList.RemoveAll(t => { return currentTimeStamp - t.updateTimeStamp > AD_NO_REFRESH_TIME * 1000; });
                if (originPhoneListCount != tmpSearchedPhoneList.Count)
                {
                    // Pruning in place keeps the list reference, so every thread locks the same
                    // object.
                    bool isRemoved = false;
                    lock (_searchedPhoneList)
                    {
                        for (int i = _searchedPhoneList.Count - 1; i >= 0; i--)
                        {
                            if (currentTimeStamp - _searchedPhoneList[i].updateTimeStamp > AD_NO_REFRESH_TIME * 1000)
                            {
                                _searchedPhoneList.RemoveAt(i);
                                isRemoved = true;
                            }
                        }
                    }
                    // The re-check may remove nothing if the expired entries were refreshed after
                    // the copy was taken, and then no notification is sent.
                    if (isRemoved)
                    {
                        Log.EBle("SearchedPhoneList update timeOut ,notify phoneList change.");
                        PhoneSearchListChanged?.Invoke(_searchedPhoneList);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.EBle("蓝牙扫描定时器异常：" + ex.Message);
            }

        }

        /// <summary>
        /// A due time of 0 makes the first expiry check run immediately, then every 10 * 1000
        /// milliseconds.
        /// </summary>
        private void StartTimer()
        {
            timeState = true;
            Log.DBle("StartScan Begin Timer.");
            ThreadTimer.Change(0, 10 * 1000);
        }

        /// <summary>
        /// A due time of Timeout.Infinite disables the timer, and the period argument has no
        /// effect. timeState goes false first, so local-network adds stop at once.
        /// </summary>
        private void StopTimer()
        {
            timeState = false;
            Log.DBle("StopTimer Stop Timer.");
            ThreadTimer.Change(Timeout.Infinite, 1000);
        }
        #endregion

        /// <summary>
        /// Only stops the timer; the watcher and the local-network subscription are left as they
        /// are.
        /// </summary>
        public void Dispose()
        {
            StopTimer();
        }

        /// <summary>
        /// Added events pass the 16-bit, 0xFF and 0x09 data blocks to AddDiscoverLocalNetDevice.
        /// Removed events pass the Bluetooth address to RemoveDiscoverLocalNetDevice. Other change
        /// types are ignored.
        /// </summary>
        private void OnDeviceChanged(object sender, DeviceChangedEventArgs e)
        {
            if (e.ChangeType == DeviceChangeType.Added)
            {
                ServiceData serviceData = e.ServiceData;
                AddDiscoverLocalNetDevice(serviceData.Data16, serviceData.DataFF, serviceData.Data09);
            }else if (e.ChangeType == DeviceChangeType.Removed)
            {
                ServiceData serviceData = e.ServiceData;
                RemoveDiscoverLocalNetDevice(serviceData.BtAddress);
            }
        }

        /// <summary>
        /// Turns a local-network device record into a list entry, or refreshes the matching entry.
        /// Exceptions, for example from a null block, are logged and the device is skipped.
        /// </summary>
        private void AddDiscoverLocalNetDevice(byte[] data16, byte[] dataFF, byte[] data09)
        {
            try
            {
                if (!timeState)
                {
                    return;
                }
                // Needs a non-empty 0x09 name block and at least 8 bytes in both the 0xFF and
                // 16-bit blocks. The 0xFF block must also start with 0x42, 0x09.
                if (data09.Length == 0 || dataFF.Length <8 || data16.Length <8)
                {
                    return;
                }
                if (dataFF[0] != 0x42 || dataFF[1] != 0x09)
                {
                    return;
                }
                // isNewAd is true only when the 16-bit block starts with 0x35, 0xFD, and both
                // accepted version branches need it.
                bool isNewAd = true;
                if (data16[0] != 0x35 || data16[1] != 0xFD)
                {
                    isNewAd = false;
                }
                long timeStamp = DateTimeUtil.GetTimeStampInLong();
                byte[] macAddress = null;
                // dataFF[6] is the version. Below 20, the identity is read from data16 offsets 2
                // to 7. At exactly 20, it is read from the 0xFF field, or the 0xAD field when 0xFF
                // is missing or empty. Above 20, macAddress stays null and the record is dropped.
                if (dataFF[6] < 20)
                {
                    if (isNewAd == false)
                    {
                        return;
                    }
                    macAddress = new byte[6];
                    System.Array.Copy(data16, 2, macAddress, 0, macAddress.Length);
                }else if (dataFF[6] == 20)
                {
                    if (!isNewAd)
                    {
                        return;
                    }
                    int newDataLength = data16.Length - 2;
                    byte[] input2 = new byte[newDataLength];
                    Array.Copy(data16, 2, input2, 0, newDataLength);
                    macAddress = ByteUtil.ParseDeviceInfo(input2, 0xFF);
                    if (macAddress == null || macAddress.Length == 0)
                    {
                        macAddress = ByteUtil.ParseDeviceInfo(input2, 0xAD);
                    } 
                }
                if (macAddress == null)
                {
                    return;
                }
                ulong deviceUuid = ByteUtil.Bytes6ToULong(macAddress);
                string deviceName = ByteUtil.Bytes2String(data09);
                // A known identity only refreshes the timestamp, plus a rename and notification
                // when the name changed. The method returns here, so brand and type are never
                // re-read for an existing entry.
                foreach (PhoneSearched searchedDevice in _searchedPhoneList)
                {
                    if (deviceUuid == searchedDevice.deviceUuid)
                    {
                        searchedDevice.updateTimeStamp = timeStamp;
                        if (searchedDevice.deviceName != deviceName)
                        {
                            searchedDevice.deviceName = deviceName;
                            PhoneSearchListChanged?.Invoke(_searchedPhoneList);
                        }
                        return;
                    }
                }
                string phoneBrand = "";
                string modelId = "";
                //soruce id : 0 - ORAIMO 1 - SYINIX 2 - ITEL 3 - VELVIREX 4 - Infinix
                byte sourceId = dataFF[3];
                // The same source-id mapping as the BLE path, read from dataFF[3]. Unknown ids
                // drop the record.
                switch (sourceId)
                {
                    case 0: phoneBrand = "ORAIMO"; break;
                    case 1: phoneBrand = "SYINIX"; break;
                    case 2: phoneBrand = "ITEL"; break;
                    case 3: phoneBrand = "VELVIREX"; break;
                    case 4: phoneBrand = "Infinix"; break;
                    default: return;
                }
                PCConnectDeviceType deviceType = PCConnectDeviceType.Unknown;
                // Maps 0x0F and 0x0E to CoolLine and 0x12 to AirCast; 0x0D stays Unknown. Any
                // other type byte drops the record.
                if (dataFF[2] == 0x0F || dataFF[2] == 0x0E)
                {
                    deviceType = PCConnectDeviceType.CoolLine;
                }
                else if (dataFF[2] == 0x12)
                {
                    deviceType = PCConnectDeviceType.AirCast;
                }
                else if (dataFF[2] != 0x0D)
                {
                    return;
                }
                // From version 17 up, the model id is built from dataFF[5], dataFF[4] and
                // dataFF[3] in the same way as in the BLE path. For example, {0x03, 0x1A, 0x2B} at
                // indexes 3 to 5 gives "31A2B".
                if (dataFF[6] >= 17)
                {
                    modelId = Convert.ToString(BitConverter.ToUInt32(new byte[] { dataFF[5], dataFF[4], dataFF[3], 0 }, 0), 16).ToUpper();
                }
                // Signal strength is 0 and isFindByLocalNet is set. bleFirstDiscoveredTimeStamp
                // and bleAddress are not assigned here.
                PhoneSearched phone = new PhoneSearched(deviceName, deviceUuid, 0, deviceType);
                phone.updateTimeStamp = timeStamp;
                phone.brand = phoneBrand;
                bool isRecent = deviceUuid == NFBDUtil.GetRecentPhoneBleMac();
                phone.isRecent = isRecent;
                phone.modelId = modelId;
                phone.isFindByLocalNet = true;
                lock (_searchedPhoneList)
                {
                    _searchedPhoneList.Add(phone);
                }
                Log.D(String.Format("mDNS Add discover local net device Name:{0} macAddressInULong:{1} phoneType:{2} brand:{3} isRecent{4} modelId:{5}",
                    phone.deviceName, phone.deviceUuid, phone.phoneType ,phone.brand, phone.isRecent, phone.modelId));
                PhoneSearchListChanged?.Invoke(_searchedPhoneList);
            }
            catch (Exception ex)
            {
                Log.EBle("Add discover local net device Error：" + ex.Message);
            }
        }

        /// <summary>
        /// Removes every entry whose deviceUuid equals the converted address, whether it was found
        /// over BLE or the local network. It notifies whenever the timer is running, even if
        /// nothing matched.
        /// </summary>
        private void RemoveDiscoverLocalNetDevice(byte[] macAddress)
        {
            ulong macAddressInULong = ByteUtil.Bytes6ToULong(macAddress);
            lock (_searchedPhoneList)
            {
                for (int i = _searchedPhoneList.Count - 1; i >= 0; i--)
                {
                    if (macAddressInULong == _searchedPhoneList[i].deviceUuid)
                    {
                        _searchedPhoneList.RemoveAt(i);
                    }
                }
            }
            if (timeState)
            {
                PhoneSearchListChanged?.Invoke(_searchedPhoneList);
            }
        }

        /// <summary>
        /// Returns the first-discovery timestamp of the first entry with this deviceUuid, or null
        /// when no entry matches. Entries created by AddDiscoverLocalNetDevice never have that
        /// field set in this class.
        /// </summary>
        public long? GetBleFirstDiscoveredTimeStamp(ulong macAddressInULong)
        {
            // Use LINQ to find the first PhoneSearched object with the matching macAddressInULong
            PhoneSearched foundPhone = _searchedPhoneList.FirstOrDefault(p => p.deviceUuid == macAddressInULong);

            return foundPhone != null ? (long?)foundPhone.bleFirstDiscoveredTimeStamp : null;
        }

        /// <summary>
        /// Handlers receive the live shared list, so they see later changes made by the other
        /// threads.
        /// </summary>
        public delegate void PhoneSearchListChangeEvent(IList<PhoneSearched> searchedPhoneList);
    }
}
