/*
 * Enumerates Plug and Play devices through a WMI query on Win32_PnPEntity and turns each result
 * into an immutable record holding its device ID, PnP device ID and description.
 */
using System.Collections.Generic;
using System.Management;

namespace ConnectorLib
{
    internal static class USBTools
    {
        public static List<PNPDeviceInfo> GetPNPDevices()
        {
            List<PNPDeviceInfo> result = new List<PNPDeviceInfo>();

            ManagementObjectCollection collection;

            // The searcher is disposed right after Get, while the collection it returned is
            // enumerated afterwards and disposed explicitly at the end.
            using (var searcher = new ManagementObjectSearcher(@"Select * From Win32_PnPEntity"))
                collection = searcher.Get();

            foreach (var device in collection)
            {
                // The string casts keep any property that WMI reports as null as null in the
                // record.
                result.Add(
                    new PNPDeviceInfo(
                        (string) device.GetPropertyValue("DeviceID"),
                        (string) device.GetPropertyValue("PNPDeviceID"),
                        (string) device.GetPropertyValue("Description")
                    ));
            }

            collection.Dispose();

            return result;
        }

        public class PNPDeviceInfo
        {
            public string DeviceID { get; }
            public string PnpDeviceID { get; }
            public string Description { get; }

            public override string ToString()
            {
                // Formatting a device as text shows only its description, which may be null.
                return Description;
            }

            public PNPDeviceInfo(string deviceID, string pnpDeviceID, string description)
            {
                DeviceID = deviceID;
                PnpDeviceID = pnpDeviceID;
                Description = description;
            }
        }
    }
}
