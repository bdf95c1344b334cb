using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Xml;
using Framewrok.Hid;
using Framewrok.Tools;

namespace Framewrok
{
    /// <summary>
    /// The seven device slots, indexed by DeviceID, with what the frame knows of each: its name,
    /// whether it is plugged in, and the versions and links of the update list.
    /// </summary>
    public class DeviceList
    {
        public delegate void OnDeviceChange(DeviceInfo devinfo);

        /// <summary>
        /// Product names by DeviceID. The UI folder is the name up to its first '_'.
        /// </summary>
        static readonly string[] ProductNames = { "MK95", "MK75", "FLX900", "MQ0U5", "MQ0G3", "MQ0G3_Dongle", "MK95_B" };

        public ArrayList devInfoList = new ArrayList();
        OnDeviceChange m_onDeviceChange;
        DeviceInfo.OnEvtComplete m_onUIComplete;
        DeviceInfo.OnEvtComplete m_onDownloadComplete;

        public DeviceList(OnDeviceChange onDeviceChange, DeviceInfo.OnEvtComplete onUIComplete, DeviceInfo.OnEvtComplete onDownloadComplete)
        {
            m_onDeviceChange = onDeviceChange;
            m_onUIComplete = onUIComplete;
            m_onDownloadComplete = onDownloadComplete;
        }

        /// <summary>
        /// Builds the slots, then reports each device that is plugged in already, so the frame
        /// knows it before it first shows.
        /// </summary>
        public void Init()
        {
            HidDeviceInfo devices = new HidDeviceInfo();
            devices.InitDevice();
            devInfoList.Clear();
            foreach (string name in ProductNames)
            {
                DeviceInfo devinfo = new DeviceInfo();
                devinfo.ProductName = name;
                devinfo.CallbackOnUIComplete = m_onUIComplete;
                devinfo.CallbackOnDownloadSWComplete = m_onDownloadComplete;
                devInfoList.Add(devinfo);
            }
            for (int index = 0; index < devInfoList.Count; index++)
            {
                DeviceContent content = devices.GetDeviceContent((DeviceID)index);
                int version = 0;
                if (HID_Tool.Get_Device_Version(content.VendorID, content.ProductID, ref version))
                    HidDeviceChange(1, index);
            }
        }

        /// <summary>
        /// Null for -1 (no device selected) or any index outside the list.
        /// </summary>
        public DeviceInfo GetDevInfo(int index)
        {
            if (index < 0 || index >= devInfoList.Count)
                return null;
            return (DeviceInfo)devInfoList[index];
        }

        /// <summary>
        /// A device was plugged in (open = 1) or out (open = 0). A device already known in that
        /// state is no change.
        /// </summary>
        public void HidDeviceChange(int open, int deviceId)
        {
            DeviceInfo devinfo = GetDevInfo(deviceId);
            if (devinfo == null || devinfo.plugIn == (open != 0))
                return;
            devinfo.plugIn = open != 0;
            if (m_onDeviceChange != null)
                m_onDeviceChange(devinfo);
        }

        /// <summary>
        /// Reads the update list named by root/UPDATE/LIST in Info.xml, one line a product:
        /// "ProductName,FWVer,FWLink,SWVer,SWLink". Fills each device's versions and links, marks
        /// in its use.ini whether the plugged-in device's firmware or this software is older, and
        /// tells whether anything newer was found.
        /// </summary>
        public bool DownloaadCSV()
        {
            XmlNode listNode = FormFrame.ca_Setting.xmlInfo.SelectSingleNode("root/UPDATE/LIST");
            XmlNode verNode = FormFrame.ca_Setting.xmlInfo.SelectSingleNode("root/MAIN/VER");
            if (listNode == null || verNode == null)
                return false;

            string csv;
            try
            {
                using (WebClient client = new WebClient())
                    csv = client.DownloadString(listNode.InnerText.Trim());
            }
            catch (WebException)
            {
                return false;
            }

            bool bnewer = false;
            foreach (string line in csv.Split('\n'))
            {
                string[] fields = line.Trim().Split(',');
                if (fields.Length < 5)
                    continue;
                int index = Array.IndexOf(ProductNames, fields[0].Trim());
                if (index < 0)
                    continue;
                DeviceInfo devinfo = GetDevInfo(index);
                devinfo.FWVer = fields[1].Trim();
                devinfo.FWLink = fields[2].Trim();
                devinfo.SWVer = fields[3].Trim();
                devinfo.SWLink = fields[4].Trim();
                if (!devinfo.plugIn)
                    continue;

                int fwver;
                Version swver;
                bool bFW = int.TryParse(devinfo.FWVer, out fwver) && fwver > GetFWVersion(index);
                bool bSW = Version.TryParse(devinfo.SWVer, out swver) && swver > new Version(verNode.InnerText.Trim());
                SetUpdate(index, bFW, bSW);
                bnewer |= bFW || bSW;
            }
            return bnewer;
        }

        /// <summary>
        /// The firmware version the plugged-in device reports.
        /// </summary>
        static int GetFWVersion(int index)
        {
            UsbDriver driver = FormFrame.m_MainHID.detecHid.m_hidInfo[index].m_UsbDriver;
            switch ((DeviceID)index)
            {
                case DeviceID.DEVICE_T99U: return driver.GetFWver_T99U();
                case DeviceID.DEVICE_FLX900: return driver.GetFWver_FLX900();
                case DeviceID.DEVICE_MQ0U5: return driver.GetFWver_MQ0U5();
                case DeviceID.DEVICE_MQ0G3_USB: return driver.GetFWver_MQ0G3();
                case DeviceID.DEVICE_MQ0G3_DONGLE: return driver.GetFWver_MQ0G3_Dongle();
                default: return driver.GetFWver();
            }
        }

        static void SetUpdate(int index, bool bFW, bool bSW)
        {
            switch ((DeviceID)index)
            {
                case DeviceID.DEVICE_T99U:
                    HidProcess.useData_T99U.Load();
                    HidProcess.useData_T99U.bFWUpdate = bFW;
                    HidProcess.useData_T99U.bSWUpdate = bSW;
                    HidProcess.useData_T99U.Save();
                    break;
                case DeviceID.DEVICE_FLX900:
                    HidProcess.useData_FLX900.Load();
                    HidProcess.useData_FLX900.bFWUpdate = bFW;
                    HidProcess.useData_FLX900.bSWUpdate = bSW;
                    HidProcess.useData_FLX900.Save();
                    break;
                case DeviceID.DEVICE_MQ0U5:
                    HidProcess.useData_MQ0U5.Load();
                    HidProcess.useData_MQ0U5.bFWUpdate = bFW;
                    HidProcess.useData_MQ0U5.bSWUpdate = bSW;
                    HidProcess.useData_MQ0U5.Save();
                    break;
                case DeviceID.DEVICE_MQ0G3_USB:
                case DeviceID.DEVICE_MQ0G3_DONGLE:
                    HidProcess.useData_MQ0G3.Load();
                    HidProcess.useData_MQ0G3.bFWUpdate = bFW;
                    HidProcess.useData_MQ0G3.bSWUpdate = bSW;
                    HidProcess.useData_MQ0G3.Save();
                    break;
                default:
                    HidProcess.useData_T95U.Load();
                    HidProcess.useData_T95U.bFWUpdate = bFW;
                    HidProcess.useData_T95U.bSWUpdate = bSW;
                    HidProcess.useData_T95U.Save();
                    break;
            }
        }

        static string FwLinkFile
        {
            get { return Commdefines.CommFolder + "FwLink.txt"; }
        }

        /// <summary>
        /// Keeps the last firmware address, for a board left in boot mode.
        /// </summary>
        public static void Save_Fw_Link(string url)
        {
            File.WriteAllText(FwLinkFile, url);
        }

        public static void Load_Fw_Link(out string url)
        {
            url = File.Exists(FwLinkFile) ? File.ReadAllText(FwLinkFile) : "";
        }
    }
}
