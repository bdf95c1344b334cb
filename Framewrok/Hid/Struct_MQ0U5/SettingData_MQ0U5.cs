/*
 * Holds a profile's polling rate, X and Y DPI stage tables of DPI_NUM entries each, iMaxStage,
 * iLiftOff, iCurDPI and bEnableXY. ProfileData_MQ0U5 saves these under the Setting element.
 */
namespace Framewrok.Hid.Struct_MQ0U5
{
    public class SettingData_MQ0U5
    {
        public enum POLLING_RATE
        {
            RATE_125HZ = 0,
            RATE_250HZ ,
            RATE_500HZ ,
            RATE_1000HZ ,
        }

        public POLLING_RATE pollingRate;
        public int iMaxStage;

        public int[] iDPIStage_X = new int[StructDefine_MQ0U5.DPI_NUM];
        public int[] iDPIStage_Y = new int[StructDefine_MQ0U5.DPI_NUM];

        public int iLiftOff;
        public int iCurDPI;
        public bool bEnableXY = false;
    }
}
