using System.Collections.Generic;
using System.Xml;

namespace Framewrok.Tools
{
    public static class KBHook
    {
        static Dictionary<int, int> s_vkToFw;
        static Dictionary<int, int> s_fwToVk;

        /// <summary>
        /// Both tables come from the keyboard's key table (VK_CODE and FW_CODE of each button).
        /// </summary>
        static void LoadTables()
        {
            if (s_vkToFw != null)
                return;
            Dictionary<int, int> vkToFw = new Dictionary<int, int>();
            Dictionary<int, int> fwToVk = new Dictionary<int, int>();
            foreach (XmlNode button in FormFrame.ca_Setting.xmlKb.SelectNodes("root/KEYBOARD/*"))
            {
                int vk = int.Parse(button.SelectSingleNode("VK_CODE").InnerText);
                int fw = int.Parse(button.SelectSingleNode("FW_CODE").InnerText) & 0xFF;
                vkToFw[vk] = fw;
                fwToVk[fw] = vk;
            }
            s_fwToVk = fwToVk;
            s_vkToFw = vkToFw;
        }

        /// <summary>
        /// Windows virtual-key code to the keyboard's firmware code (its HID usage); 0 if unknown.
        /// </summary>
        public static int VKToFWCode(int vk)
        {
            LoadTables();
            int fw;
            return s_vkToFw.TryGetValue(vk, out fw) ? fw : 0;
        }

        /// <summary>
        /// Firmware code to Windows virtual-key code; 0 if unknown.
        /// </summary>
        public static int FWCodeToVK(int fw)
        {
            LoadTables();
            int vk;
            return s_fwToVk.TryGetValue(fw, out vk) ? vk : 0;
        }
    }
}
