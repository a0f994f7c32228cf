using System;

using CommLibrary;

namespace MatrixUpdate
{
    /// <summary>
    /// Data the windows share: the unit in use, the DSP read buffer and the memory import buffer.
    /// </summary>
    public class XCoreData
    {
        public static XCoreData coreData;

        public static Byte[] m_meoryRead = new byte[FinalConst.Memory_Max_Package * FinalConst.Meory_Per_Packeg_len];
        public static Byte[] m_dspRead = new byte[0];   //empty until a read, so a save before one writes an empty file

        //every unit is addressed until one is chosen
        public int APP_ID = FinalConst.SCAN_ALL_APID;
        public int Device_ID = FinalConst.SCAN_ALL_APID;

        public static void shareData()
        {
            if (coreData == null)
            {
                coreData = new XCoreData();
                IoSocketProces.ioProc.FrameRecv += coreData.recvFrame;
            }
        }

        /// <summary>
        /// a unit's frame: a DSP read segment goes into m_dspRead, and the read window is told
        /// </summary>
        private void recvFrame(Byte[] frame)
        {
            if (frame[9] * 256 + frame[10] == FinalConst.CMD_Read_DSPCode)
            {
                int index = frame[11] * 256 + frame[12];
                int segLen = frame.Length - FinalConst.DSP_Header_index_begin - 2;
                Array.Copy(frame, FinalConst.DSP_Header_index_begin, m_dspRead, index * FinalConst.MAX_DSP_Read_OneSeg, segLen);

                CMDSender.sendMsgWithoutData(FinalConst.DspReadFormClass, FinalConst.USER_MSG_DSP_FirmwareRead, FinalConst.MSG_DSP_Reading, index);
                if (index == FinalConst.MAX_DSP_Package - 1)
                {
                    CMDSender.sendMsgWithoutData(FinalConst.DspReadFormClass, FinalConst.USER_MSG_DSP_FirmwareRead, FinalConst.MSG_DSP_ReadFinish, index);
                }
            }
        }

        /// <summary>
        /// a clean buffer for every read
        /// </summary>
        public void clearDSP_readData()
        {
            m_dspRead = new byte[FinalConst.MAX_DSP_Package * FinalConst.MAX_DSP_Read_OneSeg];
        }
    }
}
