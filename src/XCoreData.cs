using System;

namespace MatrixUpdate
{
    /// <summary>
    /// Data the windows share: the unit in use, the DSP read buffer and the memory import buffer.
    /// </summary>
    public class XCoreData
    {
        public static XCoreData coreData;

        public static Byte[] m_meoryRead = new byte[FinalConst.Memory_Max_Package * FinalConst.Meory_Per_Packeg_len];
        public static Byte[] m_dspRead;

        //every unit is addressed until one is chosen
        public int APP_ID = FinalConst.SCAN_ALL_APID;
        public int Device_ID = FinalConst.SCAN_ALL_APID;

        public static void shareData()
        {
            if (coreData == null)
            {
                coreData = new XCoreData();
            }
        }

        /// <summary>
        /// a clean buffer for every read
        /// </summary>
        public void cxhDSP_readData()
        {
            m_dspRead = new byte[FinalConst.MAX_DSP_Package * FinalConst.MAX_DSP_Read_OneSeg];
        }
    }
}
