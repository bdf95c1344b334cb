/*
 * Builds a fixed table of HID device descriptions and opens a driver for each one at startup.
 * HidDeviceInfo.InitDevice fills one DeviceContent per DeviceID with a vendor ID, a product ID and
 * two Usage/UsagePage pairs. DetecHid then fetches each entry by ID and wraps it in a HidInfo,
 * whose constructor passes the content to its own UsbDriver and opens it. Both arrays are indexed
 * by casting DeviceID to int, so each ID used must be below Commdefines.DEVICE_NUM, and the table
 * must be filled before any lookup because its slots start out null.
 */
namespace Framewrok.Hid
{
    public class DetecHid
    {
        /// <summary>
        /// One HidInfo per DeviceID, each with its own opened UsbDriver; slots for IDs the
        /// constructor does not create stay null.
        /// </summary>
        public HidInfo[] m_hidInfo = new HidInfo[Commdefines.DEVICE_NUM];

        /// <summary>
        /// Description table read by CreateDeviceHid; each DetecHid has its own instance.
        /// </summary>
        HidDeviceInfo g_deviceInfo = new HidDeviceInfo();

        public DetecHid()
        {
            // Must run first: until InitDevice fills the table, GetDeviceContent returns null for
            // every ID, and HidInfo would pass null to its driver.
            g_deviceInfo.InitDevice();
            // Seven devices are opened in this order, each as its HidInfo is built;
            // CreateDeviceHid already stores into the slot, so each assignment writes the same
            // reference back.
            m_hidInfo[(int)DeviceID.DEVICE_T95U] = CreateDeviceHid(DeviceID.DEVICE_T95U);
            m_hidInfo[(int)DeviceID.DEVICE_T99U] = CreateDeviceHid(DeviceID.DEVICE_T99U);
            m_hidInfo[(int)DeviceID.DEVICE_FLX900] = CreateDeviceHid(DeviceID.DEVICE_FLX900);
            m_hidInfo[(int)DeviceID.DEVICE_MQ0U5] = CreateDeviceHid(DeviceID.DEVICE_MQ0U5);
            m_hidInfo[(int)DeviceID.DEVICE_MQ0G3_USB] = CreateDeviceHid(DeviceID.DEVICE_MQ0G3_USB);
            m_hidInfo[(int)DeviceID.DEVICE_MQ0G3_DONGLE] = CreateDeviceHid(DeviceID.DEVICE_MQ0G3_DONGLE);
            m_hidInfo[(int)DeviceID.DEVICE_T95U_B] = CreateDeviceHid(DeviceID.DEVICE_T95U_B);
        }
        /// <summary>
        /// Looks up the description by ID, builds a HidInfo (which opens its driver), stores it at
        /// the same index and returns it. For example, DEVICE_T99U yields content with VendorID
        /// 0x0D62 and ProductID 0xD99E.
        /// </summary>
        HidInfo CreateDeviceHid(DeviceID deviceID)
        {
            var deviceContent = g_deviceInfo.GetDeviceContent(deviceID);
            m_hidInfo[(int)deviceID] = new HidInfo(deviceContent);
            return m_hidInfo[(int)deviceID];
        }
    }

    public class UsageDevice
    {
        public uint Usage;         /* IN, Specify the top  level collection   */
        public uint UsagePage;     /* IN, Specify the top  level collection   */
    }

    public class DeviceContent
    {
        /// <summary>
        /// Capacity of the UsageDevice array; only the first UsageDevice_Num entries are filled,
        /// and the rest stay null.
        /// </summary>
        public const int MAX_USAGE_DEVICE = 10;
        /// <summary>
        /// Count of valid entries in UsageDevice, at most MAX_USAGE_DEVICE.
        /// </summary>
        public uint UsageDevice_Num;
        public DeviceID DeviceID;
        public uint VendorID;      /* IN, Specify the device vendor ID        */
        public uint ProductID;     /* IN, Specify the device product ID       */
        public UsageDevice[] UsageDevice = new UsageDevice[MAX_USAGE_DEVICE];
    }

    public class HidDeviceInfo
    {
        /// <summary>
        /// Each entry is built the same way: a new DeviceContent placed at its DeviceID index, then
        /// its IDs and two usage pairs. All seven share VendorID 0x0D62 and differ in ProductID;
        /// DEVICE_FLX900 alone uses UsagePage 0xFF00 for both pairs, while the others use 0xFF01
        /// and 0xFF02.
        /// </summary>
        public void InitDevice()
        {
            m_device[(int)DeviceID.DEVICE_T95U] = new DeviceContent();
            var devcontent = m_device[(int)DeviceID.DEVICE_T95U];
            devcontent.DeviceID = DeviceID.DEVICE_T95U;
            devcontent.ProductID = 0xD95E;
            devcontent.VendorID = 0x0D62;
            devcontent.UsageDevice_Num = 2;
            devcontent.UsageDevice[0] = new UsageDevice();
            devcontent.UsageDevice[0].Usage = 0x01;
            devcontent.UsageDevice[0].UsagePage = 0xFF01;
            devcontent.UsageDevice[1] = new UsageDevice();
            devcontent.UsageDevice[1].Usage = 1;
            devcontent.UsageDevice[1].UsagePage = 0xFF02;


            // DEVICE_T95U_B repeats the DEVICE_T95U usages and differs only in ProductID.
            m_device[(int)DeviceID.DEVICE_T95U_B] = new DeviceContent();
            devcontent = m_device[(int)DeviceID.DEVICE_T95U_B];
            devcontent.DeviceID = DeviceID.DEVICE_T95U_B;
            devcontent.ProductID = 0xD95B;
            devcontent.VendorID = 0x0D62;
            devcontent.UsageDevice_Num = 2;
            devcontent.UsageDevice[0] = new UsageDevice();
            devcontent.UsageDevice[0].Usage = 0x01;
            devcontent.UsageDevice[0].UsagePage = 0xFF01;
            devcontent.UsageDevice[1] = new UsageDevice();
            devcontent.UsageDevice[1].Usage = 1;
            devcontent.UsageDevice[1].UsagePage = 0xFF02;



            m_device[(int)DeviceID.DEVICE_T99U] = new DeviceContent();
            devcontent = m_device[(int)DeviceID.DEVICE_T99U];


            devcontent.DeviceID = DeviceID.DEVICE_T99U;
            devcontent.ProductID = 0xD99E;
            devcontent.VendorID = 0x0D62;
            devcontent.UsageDevice_Num = 2;
            devcontent.UsageDevice[0] = new UsageDevice();
            devcontent.UsageDevice[0].Usage = 0x01;
            devcontent.UsageDevice[0].UsagePage = 0xFF01;
            devcontent.UsageDevice[1] = new UsageDevice();
            devcontent.UsageDevice[1].Usage = 1;
            devcontent.UsageDevice[1].UsagePage = 0xFF02;

            m_device[(int)DeviceID.DEVICE_FLX900] = new DeviceContent();
            devcontent = m_device[(int)DeviceID.DEVICE_FLX900];
            devcontent.DeviceID = DeviceID.DEVICE_FLX900;
            devcontent.ProductID = 0x3511;
            devcontent.VendorID = 0x0D62;
            devcontent.UsageDevice_Num = 2;
            devcontent.UsageDevice[0] = new UsageDevice();
            devcontent.UsageDevice[0].Usage = 0x02;
            devcontent.UsageDevice[0].UsagePage = 0xFF00;
            devcontent.UsageDevice[1] = new UsageDevice();
            devcontent.UsageDevice[1].Usage = 1;
            devcontent.UsageDevice[1].UsagePage = 0xFF00;

            m_device[(int)DeviceID.DEVICE_MQ0U5] = new DeviceContent();
            devcontent = m_device[(int)DeviceID.DEVICE_MQ0U5];
            devcontent.DeviceID = DeviceID.DEVICE_MQ0U5;
            devcontent.ProductID = 0xA0E5;
            devcontent.VendorID = 0x0D62;
            devcontent.UsageDevice_Num = 2;
            devcontent.UsageDevice[0] = new UsageDevice();
            devcontent.UsageDevice[0].Usage = 0x01;
            devcontent.UsageDevice[0].UsagePage = 0xFF01;
            devcontent.UsageDevice[1] = new UsageDevice();
            devcontent.UsageDevice[1].Usage = 1;
            devcontent.UsageDevice[1].UsagePage = 0xFF02;

            m_device[(int)DeviceID.DEVICE_MQ0G3_USB] = new DeviceContent();
            devcontent = m_device[(int)DeviceID.DEVICE_MQ0G3_USB];
            devcontent.DeviceID = DeviceID.DEVICE_MQ0G3_USB;
            devcontent.ProductID = 0xA0E3;
            devcontent.VendorID = 0x0D62;
            devcontent.UsageDevice_Num = 2;
            devcontent.UsageDevice[0] = new UsageDevice();
            devcontent.UsageDevice[0].Usage = 0x01;
            devcontent.UsageDevice[0].UsagePage = 0xFF01;
            devcontent.UsageDevice[1] = new UsageDevice();
            devcontent.UsageDevice[1].Usage = 1;
            devcontent.UsageDevice[1].UsagePage = 0xFF02;

            m_device[(int)DeviceID.DEVICE_MQ0G3_DONGLE] = new DeviceContent();
            devcontent = m_device[(int)DeviceID.DEVICE_MQ0G3_DONGLE];
            devcontent.DeviceID = DeviceID.DEVICE_MQ0G3_DONGLE;
            devcontent.ProductID = 0xA003;
            devcontent.VendorID = 0x0D62;
            devcontent.UsageDevice_Num = 2;
            devcontent.UsageDevice[0] = new UsageDevice();
            devcontent.UsageDevice[0].Usage = 0x01;
            devcontent.UsageDevice[0].UsagePage = 0xFF01;
            devcontent.UsageDevice[1] = new UsageDevice();
            devcontent.UsageDevice[1].Usage = 1;
            devcontent.UsageDevice[1].UsagePage = 0xFF02;
        }


        /// <summary>
        /// Filled by InitDevice; field initializers run before any method, so the array exists even
        /// though it is declared after InitDevice.
        /// </summary>
        DeviceContent[] m_device = new DeviceContent[Commdefines.DEVICE_NUM];

        /// <summary>
        /// Returns null for any ID whose slot InitDevice has not filled; an ID at or above
        /// DEVICE_NUM throws IndexOutOfRangeException.
        /// </summary>
        public DeviceContent GetDeviceContent(DeviceID deviceID)
        {
            return m_device[(int)deviceID];
        }
    }

    public class HidInfo
    {
        /// <summary>
        /// Each HidInfo owns a separate UsbDriver instance.
        /// </summary>
        public UsbDriver m_UsbDriver = new UsbDriver();
        public HidInfo(DeviceContent devContent)
        {
            // The content is set before OpenUSBDriver is called, so opening happens with this
            // device's description in place; constructing a HidInfo therefore opens the driver at
            // once.
            m_UsbDriver.SetDeviceContent(devContent);
            m_UsbDriver.OpenUSBDriver();
        }
    }

}
