/*
 * Holds mouse settings: polling rate, DPI stages, current DPI, lift-off, alert and a pairing flag.
 */
using System;

namespace Framewrok.Hid.Struct_MQ0G3
{
    public class SettingData_MQ0G3
    {
        /// <summary>
        /// The values are 0 to 3 in declaration order, so RATE_125HZ is also a new instance's
        /// default.
        /// </summary>
        public enum POLLING_RATE
        {
            RATE_125HZ,
            RATE_250HZ,
            RATE_500HZ,
            RATE_1000HZ
        }
        public POLLING_RATE pollingRate;    
        public int iMaxStage;
        public Int32[] iDPIStage = new Int32[StructDefine_MQ0G3.DPI_NUM];
        public Int32 iCurDPI;
        public int iLiftOff;
        public int iAlert;
        public Boolean bPair = false; 
    }

}
