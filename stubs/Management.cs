// Stand-in for WMI's System.Management.dll, which Mono does not implement (not Microsoft's code).
// stubs/build.sh lays it next to Framewrok.exe on Linux, where Mono loads it before its own. It has
// only what GetUsbDevice.CheckUSBboot calls, and answers its one query,
//   SELECT ... FROM Win32_PnPEntity WHERE DeviceID LIKE '%VID_xxxx&PID_yyyy%'
// with the simulated USB devices of stubs/HidDevice.c (this process's libHidDevice.so): as many
// objects as devices with that VID and PID are present, boot loaders included. Any other query
// throws ManagementException, as WMI does for a query it can't run.
using System;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;

namespace System.Management
{
    public class ManagementObjectSearcher : IDisposable
    {
        readonly string m_query;

        public ManagementObjectSearcher(string queryString)
        {
            m_query = queryString;
        }

        [DllImport("libHidDevice.so")]
        static extern int HidSim_CountPresent(uint vid, uint pid);

        public ManagementObjectCollection Get()
        {
            Match match = Regex.Match(m_query, @"^SELECT .+ FROM Win32_PnPEntity WHERE DeviceID LIKE '%VID_([0-9A-F]{4})&PID_([0-9A-F]{4})%'$", RegexOptions.IgnoreCase);
            if (!match.Success)
                throw new ManagementException("Invalid query");
            return new ManagementObjectCollection(HidSim_CountPresent(Convert.ToUInt32(match.Groups[1].Value, 16), Convert.ToUInt32(match.Groups[2].Value, 16)));
        }

        public void Dispose()
        {
        }
    }

    public class ManagementObjectCollection : IDisposable
    {
        internal ManagementObjectCollection(int count)
        {
            Count = count;
        }

        public int Count { get; private set; }

        public void Dispose()
        {
        }
    }

    public class ManagementException : SystemException
    {
        public ManagementException(string message) : base(message)
        {
        }
    }
}
