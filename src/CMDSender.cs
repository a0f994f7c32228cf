/*
 * Builds binary command packets for networked devices and sends them over the shared
 * IoSocketProces.ioProc connection. It also relays status to other windows of the program through
 * Win32 messages. Most senders follow the same path: create an LCommand with a packet length and
 * command code, set ID_Machine and Device_ID, build the bytes with or without a payload, log them,
 * then send. The two firmware-chunk senders also copy their packet into the static Resend_Data
 * buffer, which sendCMD_FirmwareUpdateAgain sends again. The message helpers find a target window
 * by class name and pass it a COPYDATASTRUCT carrying two command words and an optional byte
 * buffer.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;

using CommLibrary;

namespace MatrixUpdate
{
    class CMDSender
    {
        //resend buffer
        private static Byte[] Resend_Data;           

        /// <summary>
        /// only get the scan command from loca0 to all ,no data follow
        /// no return command
        /// </summary>
        public static void sendCMD_getDevicesID()
        {
            // This packet is a fixed byte sequence written out by hand rather than built through
            // LCommand, so it carries no appID or deviceID.
            byte[] data = new byte[]
                {
                    0x01,0x20,0x03,0x00,0x0F,0xff,0xff,0xff,0xff,0x00,0x03,0x00,0x00,0x00,0x40
                };
            IPProces.printAryByte("send cmd getDevice ID with byte:-- ", data);
            IoSocketProces.ioProc.sendByte(data);
        }

        /// <summary>
        /// update MCU destination appID,deviceID
        /// </summary>
        /// <param name="appID"></param>
        /// <param name="deviceID"></param>
        /// <param name="totalSegmentData"></param>
        public static void sendCMD_MCU_EnterReady(int appID, int deviceID, int totalSegmentData)
        {
            Debug.WriteLine("EnterReady delay start");
            // Blocks the calling thread for three seconds before anything is built or sent, so
            // every caller waits that long.
            System.Threading.Thread.Sleep(3000);
            Debug.WriteLine("EnterReady delay end");

            // 13 header bytes plus a 4-byte payload gives 17.
            int headerlen = FinalConst.MIN_LEN_PACK + 4;

            LCommand cmdPacket = new LCommand(headerlen, FinalConst.CMD_MCU_READY_PROGRAM);
            cmdPacket.ID_Machine = appID;
            cmdPacket.Device_ID = deviceID;

            byte[] readyPacket = new byte[headerlen];
            byte[] organData = new byte[4];
            // The segment count goes high byte first. For example, 300 becomes 300/256 = 1 and
            // 300%256 = 44, so the bytes are 0x01, 0x2C. Counts above 65535 lose their upper bits
            // in the byte cast.
            organData[0] = (byte)(totalSegmentData / 256);
            organData[1] = (byte)(totalSegmentData % 256);
            organData[2] = 0x01;//my updater flag
            organData[3] = 0x01;
            readyPacket = cmdPacket.getPackage_withDataArray(organData);
            IPProces.printAryByte("command cmd byte:-- ", readyPacket);
            IoSocketProces.ioProc.sendByte(readyPacket);
        }

        /// <summary>
        /// /update MCU recall with appID , deviceID ,only header
        /// </summary>
        /// <param name="appID"></param>
        /// <param name="deviceID"></param>
        public static void sendCMD_MCU_GotoRest(int appID, int deviceID)
        {
            Debug.WriteLine("gotorest");

            // The length is the literal 15, and the packet is built without a payload.
            int headerlen = 15;

            // This method and sendCMD_AllIapSet send the same command code 0xEE and differ only in
            // the IDs they address.
            LCommand cmdPacket = new LCommand(headerlen, FinalConst.CMD_MCU_IAP_Enter_IN_App);
            cmdPacket.ID_Machine = appID;
            cmdPacket.Device_ID = deviceID;

            byte[] readyPacket = new byte[headerlen];
            readyPacket = cmdPacket.getPackage_withoutDataArray();
            IPProces.printAryByte("command cmd byte:-- ", readyPacket);
            IoSocketProces.ioProc.sendByte(readyPacket);
        }

        /// <summary>
        /// goto reset and switch again
        /// </summary>
        public static void sendCMD_AllIapSet()
        {
            Debug.WriteLine("alliapset");

            int headerlen = 15;

            LCommand cmdPacket = new LCommand(headerlen, FinalConst.CMD_MCU_IAP_Enter_IN_App);
            // Puts SCAN_ALL_APID (0xFFFF) in both ID fields instead of one appID/deviceID pair.
            cmdPacket.ID_Machine = FinalConst.SCAN_ALL_APID;
            cmdPacket.Device_ID = FinalConst.SCAN_ALL_APID;

            byte[] readyPacket = new byte[headerlen];
            readyPacket = cmdPacket.getPackage_withoutDataArray();
            IPProces.printAryByte("command cmd byte:-- ", readyPacket);
            IoSocketProces.ioProc.sendByte(readyPacket);
        }

        /// <summary>
        /// update DSP destination appID,deviceID
        /// </summary>
        /// <param name="appID"></param>
        /// <param name="deviceID"></param>
        /// <param name="totalSeg"></param>
        public static void sendCMD_DSP_GotoRest(int appID, int deviceID, int totalSeg)
        {
            // 13 header bytes plus a 2-byte segment count gives 15. Despite the method name, the
            // command sent is CMD_DSP_EnterUpdateBegin.
            int headerlen = FinalConst.MIN_LEN_PACK + 2;

            LCommand cmdPacket = new LCommand(headerlen, FinalConst.CMD_DSP_EnterUpdateBegin);
            cmdPacket.ID_Machine = appID;
            cmdPacket.Device_ID = deviceID;

            byte[] readyPacket = new byte[headerlen];
            byte[] organData = new byte[2];
            // Same high-byte-first split as in sendCMD_MCU_EnterReady, so at most 65535 segments
            // can be expressed.
            organData[0] = (byte)(totalSeg / 256);
            organData[1] = (byte)(totalSeg % 256);
            readyPacket = cmdPacket.getPackage_withDataArray(organData);
            IPProces.printAryByte("send cmd dsp goto reset command cmd byte:-- ", readyPacket);
            IoSocketProces.ioProc.sendByte(readyPacket);
        }



        #region update firmware and gui recall com window handle
        /// <summary>
        /// Sends one DSP firmware chunk in a packet of 1024+15 = 1039 bytes. The chunk index is
        /// handed to getPackage_withDataArray along with the whole file data.
        /// </summary>
        public static void sendCMD_DSP_FirmwareUpdate(Int32 index, Byte[] fileData, int appID, int deviceID)
        {
            int headerlen = FinalConst.Firmware_DSP_TransLen;

            LCommand cmdPacket = new LCommand(headerlen, FinalConst.CMD_DSP_DO_PROGRAM);
            cmdPacket.ID_Machine = appID;
            cmdPacket.Device_ID = deviceID;

            Byte[] readyPacket;

            readyPacket = cmdPacket.getPackage_withDataArray(fileData, index);

            // A fresh buffer is used on each call, so a resend repeats exactly the last chunk.
            // Array.Copy throws if the packet is longer than headerlen, and a shorter packet
            // leaves trailing zero bytes that a resend also transmits.
            Resend_Data = new byte[headerlen];
            Array.Copy(readyPacket, Resend_Data, readyPacket.Count());

            Debug.WriteLine("Send DSP update index :" + index);
            IoSocketProces.ioProc.sendByte(readyPacket);
        }

        /// <summary>
        /// MCU counterpart of sendCMD_DSP_FirmwareUpdate, using a packet of 1024+17 = 1041 bytes
        /// and CMD_MCU_DO_PROGRAM.
        /// </summary>
        public static void sendCMD_MCU_FirmwareUpdate(Int32 index, Byte[] fileData, int appID, int deviceID)
        {
            int headerlen = FinalConst.Firmware_MCU_TransLen;

            LCommand cmdPacket = new LCommand(headerlen, FinalConst.CMD_MCU_DO_PROGRAM);
            cmdPacket.ID_Machine = appID;
            cmdPacket.Device_ID = deviceID;

            Byte[] readyPacket;

            readyPacket = cmdPacket.getPackage_withDataArray(fileData, index);

            Resend_Data = new byte[headerlen];
            Array.Copy(readyPacket, Resend_Data, readyPacket.Count());

            Debug.WriteLine("Send MCU update index :" + index);
            IoSocketProces.ioProc.sendByte(readyPacket);
        }

        /// <summary>
        /// Resends whichever chunk, MCU or DSP, was sent last. It needs at least one earlier
        /// firmware send, since Resend_Data starts out null.
        /// </summary>
        public static void sendCMD_FirmwareUpdateAgain()
        {
            IoSocketProces.ioProc.sendByte(Resend_Data);
        }
        #endregion

        #region dsp read
        /// <summary>
        /// read DSP firmware with appID , deviceID
        /// </summary>
        /// <param name="appID"></param>
        /// <param name="deviceID"></param>
        public static void sendCMD_DSP_FirmwareRead(int appID, int deviceID)
        {
            // The 2-byte payload is the number of packages requested.
            int headerlen = FinalConst.MIN_LEN_PACK + 2;

            LCommand cmdPacket = new LCommand(headerlen, FinalConst.CMD_Read_DSPCode);
            cmdPacket.ID_Machine = appID;
            cmdPacket.Device_ID = deviceID;

            byte[] readyPacket = new byte[headerlen];
            byte[] organData = new byte[2];
            // With MAX_DSP_Package at 76, the payload is 76/256 = 0 and 76%256 = 76, i.e. 0x00,
            // 0x4C. That field is static rather than const, so the request reflects its value at
            // call time.
            organData[0] = (byte)(FinalConst.MAX_DSP_Package / 256);
            organData[1] = (byte)(FinalConst.MAX_DSP_Package % 256);
            readyPacket = cmdPacket.getPackage_withDataArray(organData);
            IPProces.printAryByte("command cmd byte:-- ", readyPacket);
            IoSocketProces.ioProc.sendByte(readyPacket);
        }

        #endregion

        #region memory export and import

        /// <summary>
        /// Sends only the header-length export request; nothing in this method reads a reply.
        /// </summary>
        public static void readExportAllMemory_toFile(int appID, int deviceID)
        {
            int headerlen = FinalConst.MIN_LEN_PACK;

            LCommand cmdPacket = new LCommand(headerlen, FinalConst.CMD_MemoryExport);
            cmdPacket.ID_Machine = appID;
            cmdPacket.Device_ID = deviceID;

            byte[] readyPacket = new byte[headerlen];
            readyPacket = cmdPacket.getPackage_withoutDataArray();
            IPProces.printAryByte("memory export to file command cmd byte:-- ", readyPacket);
            IoSocketProces.ioProc.sendByte(readyPacket);
        }

        /// <summary>
        /// Sends rData as one memory-import packet built by getPackage_withDataMemory.
        /// </summary>
        public static void sendCMD_ImportAllMemory(Byte[] rData, int appID, int deviceID)
        {
            int headerlen = FinalConst.Meory_Per_Packeg_len;  //13+3000+5+1
            LCommand cmdPacket = new LCommand(headerlen, FinalConst.CMD_MemoryImport);
            cmdPacket.ID_Machine = appID;
            cmdPacket.Device_ID = deviceID;

            byte[] readyPacket = new byte[headerlen];
            readyPacket = cmdPacket.getPackage_withDataMemory(rData);
            IoSocketProces.ioProc.sendByte(readyPacket);
        }

        /// <summary>
        /// import every packge with cal the crc
        /// </summary>
        /// <param name="index"></param>
        public static void sendCMD_ImportMemory(int index)
        {
            Byte[] readData = new byte[FinalConst.Meory_Per_Packeg_len];
            // Takes the index-th 3019-byte slice of XCoreData.m_meoryRead; for example, index 2
            // starts at offset 6038. Array.Copy throws if the buffer is shorter than
            // (index+1)*3019 bytes.
            Array.Copy(XCoreData.m_meoryRead, index * FinalConst.Meory_Per_Packeg_len, readData, 0, FinalConst.Meory_Per_Packeg_len);

            // Addresses the packet to the IDs currently held in XCoreData.coreData.
            sendCMD_ImportAllMemory(readData, XCoreData.coreData.APP_ID, XCoreData.coreData.Device_ID);
        }
        #endregion

        #region send message
        /// <summary>
        /// A null tdata or a missing window ends the call with only a debug line, and no message is
        /// sent.
        /// </summary>
        public static void sendMsgWithData(string strClass, int MSG, byte[] tdata, int hCMD, int lCMD)
        {
            if (tdata == null)
            {
                Debug.WriteLine("data is null array ,so return");
                return;
            }

            IntPtr m_handle = MessageHelper.FindWindow(strClass, null);
            if (m_handle == IntPtr.Zero)
            {
                Debug.WriteLine("No find the window,or the handle is null");
                return;
            }

            IntPtr m_pDataPtr;
            COPYDATASTRUCT msg;
            msg = new COPYDATASTRUCT();
            msg.dLength = tdata.Length;

            msg.preWph = hCMD;
            msg.preWpl = lCMD;

            // The bytes are copied into unmanaged memory so the receiver can read them through the
            // raw hData pointer.
            m_pDataPtr = Marshal.AllocHGlobal(tdata.Length);
            msg.hData = m_pDataPtr;          //must allocate memory for structure
            Marshal.Copy(tdata, 0, msg.hData, tdata.Length);

            // SendMessage does not return until the target window has processed the message, so
            // freeing the buffer right after is in order. The receiver must copy any data it needs
            // before returning.
            MessageHelper.SendMessage(m_handle, MSG, IntPtr.Zero, ref msg);

            Marshal.FreeHGlobal(m_pDataPtr);
        }


        /// <summary>
        /// Sends only the two command words. dLength stays 0 and hData stays zero, so receivers
        /// must not read data from this message.
        /// </summary>
        public static void sendMsgWithoutData(string strClass, int MSG, int hCMD, int lCMD)
        {
            COPYDATASTRUCT msg;
            msg = new COPYDATASTRUCT();
            msg.preWph = hCMD;
            msg.preWpl = lCMD;
            msg.hData = IntPtr.Zero;

            IntPtr m_handle = MessageHelper.FindWindow(strClass, null);
            if (m_handle == IntPtr.Zero)
            {
                Debug.WriteLine("No find the window,or the handle is null");
                return;
            }

            MessageHelper.SendMessage(m_handle, MSG, IntPtr.Zero, ref msg);
        }
        #endregion
    }

}
