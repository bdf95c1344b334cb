using System;
using Framewrok.Hid;

namespace Framewrok.Tools
{
    public static class HID_Tool
    {
        /// <summary>
        /// Finds the device with this VID and PID among the models DetecHid knows and gives its
        /// release number (its high byte is 0x33 on a US board). False when it is not plugged in.
        /// Any other device, such as a board in its boot loader, is looked for as
        /// GetUsbDevice.CheckUSBboot finds it; its version is then left as it is.
        /// </summary>
        public static bool Get_Device_Version(uint vid, uint pid, ref int version)
        {
            HidDeviceInfo deviceInfo = new HidDeviceInfo();
            deviceInfo.InitDevice();
            foreach (DeviceID id in Enum.GetValues(typeof(DeviceID)))
            {
                DeviceContent content = deviceInfo.GetDeviceContent(id);
                if (content.VendorID != vid || content.ProductID != pid)
                    continue;
                int release = HidDevice.HidDevice_GetDevVersion((uint)id);
                if (release == 0)
                    return false;
                version = release;
                return true;
            }
            return new GetUsbDevice().CheckUSBboot(pid.ToString("X4"), vid.ToString("X4"));
        }
    }
}
