using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Plugin.BLE.Abstractions;

namespace ZalviRen.VLP.Bluetooth {
    /// <summary>
    /// How a fixture shows itself. It advertises the fixture service's UUID (least significant
    /// byte first, as Bluetooth sends it) and, as manufacturer data, one byte saying whether its
    /// name can change (1) followed by its original name in UTF-8. Its advertised name is the name
    /// it was given, or the original one.
    /// </summary>
    public static class BLEProfile {
        public const string SERVICE_UUID = "71040000-7686-466d-a0d1-127a092f410c";

        // SERVICE_UUID as advertised: its 16 bytes, least significant first.
        private static readonly byte[] serviceUuid = Enumerable.Range(0, 16)
            .Select(i => Convert.ToByte(SERVICE_UUID.Replace("-", "").Substring(i * 2, 2), 16)).Reverse().ToArray();

        public class DeviceInfo {
            public string OriginalName { get; set; }
            public string CustomName { get; set; }
            public bool IsNameChangingSupported { get; set; }
        }

        /// <summary>
        /// Returns null for an advertisement that is not a fixture's. CustomName is null unless the
        /// advertised name differs from the original one.
        /// </summary>
        public static DeviceInfo GetDeviceInfo(string name, IEnumerable<AdvertisementRecord> records) {
            if (records == null || !records.Any(r => r.Type == AdvertisementRecordType.UuidsComplete128Bit && r.Data.SequenceEqual(serviceUuid))) {
                return null;
            }
            var manufacturerData = records.FirstOrDefault(r => r.Type == AdvertisementRecordType.ManufacturerSpecificData)?.Data;
            if (manufacturerData == null || manufacturerData.Length == 0) {
                return null;
            }

            string originalName = Encoding.UTF8.GetString(manufacturerData, 1, manufacturerData.Length - 1);
            return new DeviceInfo {
                OriginalName = originalName,
                CustomName = name == originalName ? null : name,
                IsNameChangingSupported = manufacturerData[0] == 1
            };
        }
    }
}
