/*
 * Finds Plug and Play devices whose display name contains a given substring, using a WMI query
 * over Win32_PnPEntity. The one-argument overload scans all devices and returns a list, which is
 * empty when nothing matches. The two-argument overload filters that list by a manufacturer
 * substring and returns null instead of an empty list.
 */
using System.Collections.Generic;
using System.Linq;
using System.Management;

namespace QueuingSystemSDK.Utils
{
    /// <summary>
    /// 设备管理器中的一项，Name 如 "USB-SERIAL CH340 (COM3)"
    /// </summary>
    public class DevicesEntry
    {
        public string Name { get; set; }
        public string Manufacturer { get; set; }
    }

    /// <summary>
    /// 按名称查找即插即用设备（WMI Win32_PnPEntity）
    /// </summary>
    public static class DevicesHelper
    {
        /// <summary>
        /// Contains is case-sensitive, and an empty name matches every device that has a name.
        /// Devices without a Name are skipped.
        /// </summary>
        public static IEnumerable<DevicesEntry> GetDevice(string name)
        {
            List<DevicesEntry> list = new List<DevicesEntry>();
            using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("select Name,Manufacturer from Win32_PnPEntity"))
            {
                foreach (ManagementBaseObject item in searcher.Get())
                {
                    string deviceName = item["Name"] as string;
                    if (deviceName != null && deviceName.Contains(name))
                    {
                        list.Add(new DevicesEntry() { Name = deviceName, Manufacturer = item["Manufacturer"] as string });
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// 名称与厂商都相符的设备，没有时为 null
        /// </summary>
        public static IEnumerable<DevicesEntry> GetDevice(string name, string manufacturer)
        {
            // Devices with no Manufacturer are dropped before the substring test.
            List<DevicesEntry> list = GetDevice(name).Where(o => o.Manufacturer != null && o.Manufacturer.Contains(manufacturer)).ToList();
            return list.Count > 0 ? list : null;
        }
    }
}
