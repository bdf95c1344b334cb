/*
 * Wraps a fixed 504-byte buffer with copy-in, copy-out, cloning and byte-wise comparison, and
 * every method works on that same array.
 */
using System;

namespace Framewrok.Hid.Struct_T95U
{ 
    public class FWPerKeyInfo_T95U
    {
        
        private const int KEY_MATRIX_NUM = 126;
        /// <summary>
        /// Equals KEY_MATRIX_NUM times four (126 × 4 = 504).
        /// </summary>
        public const int SIZE = 504;
        public readonly byte[] FWData = new byte[SIZE];

        /// <summary>
        /// The clone gets its own new array filled through SetData, so later changes to one object
        /// do not reach the other.
        /// </summary>
        public FWPerKeyInfo_T95U Clone()
        {
            FWPerKeyInfo_T95U result = new FWPerKeyInfo_T95U();
            
            //複製資料內容給新的物件
            result.SetData(FWData);
            
            return result;
        }

        /// <summary>
        /// Stops at the first differing byte, and a null obj throws.
        /// </summary>
        public bool IsSameValue(FWPerKeyInfo_T95U obj)
        {
            bool result = true;

            for (int i = 0; i < FWData.Length; i++)
            {
                if (FWData[i] != obj.FWData[i])
                {
                    result = false;
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// srcData needs at least SIZE bytes, or Array.Copy throws, and any bytes past SIZE are
        /// ignored.
        /// </summary>
        public void SetData(byte[] srcData)
        {
            Array.Copy(srcData, 0, FWData, 0, FWData.Length);
        }

        /// <summary>
        /// targetData must hold at least SIZE bytes, or Array.Copy throws.
        /// </summary>
        public void OutData(byte[] targetData)
        {
            Array.Copy(FWData, 0, targetData, 0, FWData.Length);
        }
    }
}
