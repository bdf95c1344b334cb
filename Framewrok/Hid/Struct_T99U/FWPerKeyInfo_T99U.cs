/*
 * Holds one fixed 504-byte buffer with helpers that copy it in, copy it out, clone it and compare
 * it byte by byte. The array reference never changes, and SetData overwrites its contents in
 * place.
 */
using System;


namespace Framewrok.Hid.Struct_T99U
{
    /// <summary>
    /// FWPerKeyInfo_T99U
    /// </summary>
    public class FWPerKeyInfo_T99U
    {
        /// <summary>
        /// Member Variable
        /// </summary>
        public readonly byte[] FWData = new byte[SIZE];

        public const int SIZE = 504;
        private const int KEY_MATRIX_NUM = 126;

        public FWPerKeyInfo_T99U Clone()
        {
            FWPerKeyInfo_T99U copyobj = new FWPerKeyInfo_T99U();
            copyobj.SetData(FWData);
            return copyobj;
        }
        /// <summary>
        /// Returns false at the first differing byte. obj must have a buffer at least SIZE bytes
        /// long, which every instance has.
        /// </summary>
        public bool IsSameValue(FWPerKeyInfo_T99U obj)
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
        /// <summary>
        /// srcData must hold at least SIZE bytes or Array.Copy throws; any bytes beyond SIZE are
        /// ignored.
        /// </summary>
        public void SetData(byte[] srcData)
        {
            Array.Copy(srcData, 0, FWData, 0, FWData.Length);
        }
        public void OutData(byte[] targetData)
        {
            Array.Copy(FWData, 0, targetData, 0, FWData.Length);
        }

    }
}
