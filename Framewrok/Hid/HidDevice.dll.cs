/*
 * Declares the managed side of a native HID library: constants for window messages, packed structs
 * exchanged with the DLL, and P/Invoke entry points that open a device, move reports and features,
 * and register a read callback. Every import except HidDevice_Version takes a productID as its
 * last argument, so each call names the device it acts on. Pack = 1 means the managed layouts
 * carry no padding and must match the native ones byte for byte.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Framewrok.Hid
{
    public class HidDevice
    {
        #region 公用常數
        /// <summary>
        /// 0x502 lies above WM_USER (0x400), in the range Windows leaves for application-defined
        /// messages.
        /// </summary>
        public const int WM_DEVICEMSG = 0x502;              //自訂義訊息
        public const int DEVICE_MSG = 0x1;                  //裝置接訊息
        public const int BUTTON_MSG = 0x2;                  //按鍵訊息
        public const int MONITOROPEN = 0x01;                //螢幕打開
        public const int MONITORCLOSE = 0x00;               //螢幕關閉
        /// <summary>
        /// Fixes the length of CAPTURE_HID_DEVICE.UsageDevice; the array passed must hold exactly
        /// this many entries, or marshaling fails.
        /// </summary>
        public const int MAX_USAGE_DEVICE = 10;             //最多可接收10種裝置之usage page & usage
        #endregion

        #region  公用結構
        /// <summary>
        /// Eight bytes with no padding, Usage first and UsagePage second.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct USAGE_DEVICE
        {
            internal UInt32 Usage;
            internal UInt32 UsagePage;
        }

        /// <summary>
        /// Marshals to 92 bytes: three 4-byte IDs followed by ten 8-byte USAGE_DEVICE entries
        /// inline.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct CAPTURE_HID_DEVICE
        {
            internal UInt32 VendorID;                       //裝置VID
            internal UInt32 ProductID;                      //裝置PID
            internal UInt32 DeviceNumber;                   //裝置編號
            [MarshalAsAttribute(UnmanagedType.ByValArray, SizeConst = MAX_USAGE_DEVICE, ArraySubType = UnmanagedType.Struct)]
            internal USAGE_DEVICE[] UsageDevice;
        }
        #endregion

        #region API
        /// <summary>
        /// The StringBuilder is passed as a UTF-16 buffer sized by its Capacity, so set Capacity
        /// large enough before the call.
        /// </summary>
        [DllImport("HidDevice.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        internal static extern float HidDevice_Version([MarshalAs(UnmanagedType.LPWStr)] StringBuilder date);
        [DllImport("HidDevice.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern Boolean HidDevice_PowerSuspend(UInt32 productID);
        [DllImport("HidDevice.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern IntPtr HidDevice_GETCAPS(UInt32 Id, UInt32 productID);
        [DllImport("HidDevice.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern UInt16 HidDevice_GetDevVersion(UInt32 productID);
        [DllImport("HidDevice.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern int HidDevice_Open(IntPtr handle, UInt32 devMsg, UInt32 productID);
        [DllImport("HidDevice.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern void HidDevice_Close(UInt32 productID);
        /// <summary>
        /// Length travels apart from the array, so it must not exceed pOutBuffer.Length.
        /// </summary>
        [DllImport("HidDevice.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern bool HidDevice_Write(UInt32 Id, Byte[] pOutBuffer, UInt32 Length, UInt32 productID);
        [DllImport("HidDevice.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern bool HidDevice_SetFeature(UInt32 Id, Byte[] pOutBuffer, UInt32 Length, UInt32 productID);
        /// <summary>
        /// The byte array is blittable and pinned for the call, so what the native side writes into
        /// pOutBuffer is visible after return; the same holds for HidDevice_GetInputReport.
        /// </summary>
        [DllImport("HidDevice.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern bool HidDevice_GetFeature(UInt32 Id, Byte[] pOutBuffer, UInt32 Length, UInt32 productID);
        [DllImport("HidDevice.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern bool HidDevice_SetOutputReport(UInt32 Id, Byte[] pOutBuffer, UInt32 Length, UInt32 productID);
        [DllImport("HidDevice.dll" ,CallingConvention = CallingConvention.Cdecl)]
        internal static extern bool HidDevice_GetInputReport(UInt32 Id, Byte[] pOutBuffer, UInt32 Length, UInt32 productID);
        [DllImport("HidDevice.dll" , CharSet=CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void HidDevice_SetCaptureDevice(ref CAPTURE_HID_DEVICE pDevice,UInt32 productID);
        /// <summary>
        /// Callbacks use StdCall while the imports use Cdecl; pBuffer is an unmanaged pointer, so
        /// its Length bytes must be copied out, for example with Marshal.Copy, to be kept.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate void CallBack(Int32 ID, IntPtr pBuffer, Int32 Length);
                                    
        /// <summary>
        /// The marshaler does not keep the delegate alive, so the caller must hold a reference for
        /// as long as native code may call it, or the garbage collector can reclaim it.
        /// </summary>
        [DllImport("HidDevice.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void HidDevice_SetReadCallBack([MarshalAs(UnmanagedType.FunctionPtr)] CallBack callback, UInt32 productID);
        #endregion

        /// <summary>
        /// Packs to 14 bytes: a 4-byte int followed by five 16-bit fields.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        internal struct DEVICE_STATE
        {
            internal int bOpen;
            internal UInt16 ID;
            internal UInt16 VID;
            internal UInt16 PID;
            internal UInt16 Usage;
            internal UInt16 UsagePage;
        }

        /// <summary>
        /// Mirrors the Windows HIDP_CAPS layout in 64 bytes, but with signed fields, so a length or
        /// count above 32767 reads as negative.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        internal struct HIDP_CAPS
        {
            internal Int16 Usage;
            internal Int16 UsagePage;
            internal Int16 InputReportByteLength;
            internal Int16 OutputReportByteLength;
            internal Int16 FeatureReportByteLength;
            [MarshalAsAttribute(UnmanagedType.ByValArray, SizeConst = 17)]
            internal Int16[] Reserved;
            internal Int16 NumberLinkCollectionNodes;
            internal Int16 NumberInputButtonCaps;
            internal Int16 NumberInputValueCaps;
            internal Int16 NumberInputDataIndices;
            internal Int16 NumberOutputButtonCaps;
            internal Int16 NumberOutputValueCaps;
            internal Int16 NumberOutputDataIndices;
            internal Int16 NumberFeatureButtonCaps;
            internal Int16 NumberFeatureValueCaps;
            internal Int16 NumberFeatureDataIndices;
        }
    }

}
