using System;
using System.Management;

namespace Framewrok.Tools
{
    public class GetUsbDevice
    {
        /// <summary>
        /// True when a USB device with this PID and VID (hex strings) is present now, such as a
        /// board left in boot mode. Asks WMI; a host without WMI finds none.
        /// </summary>
        public bool CheckUSBboot(string pid, string vid)
        {
            string query = string.Format("SELECT DeviceID FROM Win32_PnPEntity WHERE DeviceID LIKE '%VID_{0}&PID_{1}%'", vid, pid);
            try
            {
                using (ManagementObjectSearcher searcher = new ManagementObjectSearcher(query))
                using (ManagementObjectCollection devices = searcher.Get())
                    return devices.Count > 0;
            }
            catch (ManagementException)
            {
                return false;
            }
            catch (NotImplementedException)
            {
                return false;
            }
        }
    }
}
