/*
 * Wraps a 504-byte profile buffer with copy-in, copy-out, clone and equality helpers. Clone gives
 * a new instance whose buffer is a separate copy, so a change to one does not reach the other.
 */
using System;


namespace Framewrok.Hid.Struct_T99U
{
    /// <summary>
    /// FWProfileInfo_T99U
    /// </summary>
    public class FWProfileInfo_T99U
    {
        /// <summary>
        /// Member Variable
        /// </summary>
        public readonly byte[] FWData = new byte[SIZE];

        public const int SIZE = 504;
        private const int KEY_MATRIX_NUM = 126;

        public FWProfileInfo_T99U Clone()
        {
            FWProfileInfo_T99U copyobj = new FWProfileInfo_T99U();
            copyobj.SetData(FWData);
            return copyobj;
        }
        /// <summary>
        /// Compares all SIZE bytes in order and stops at the first mismatch.
        /// </summary>
        public bool IsSameValue(FWProfileInfo_T99U obj)
        {
            bool bRes = true;
            for (int i = 0; i < FWData.Length; i++)
            {
                if (FWData[i] != obj.FWData[i])
                {
                    bRes = false;
                    break;
                }
            }
            return bRes;
        }
        public void SetData(byte[] srcData)
        {
            Array.Copy(srcData, 0, FWData, 0, FWData.Length);
        }
        /// <summary>
        /// targetData must have room for SIZE bytes; only its first SIZE bytes are overwritten.
        /// </summary>
        public void OutData(byte[] targetData)
        {
            Array.Copy(FWData, 0, targetData, 0, FWData.Length);
        }
    }
}
