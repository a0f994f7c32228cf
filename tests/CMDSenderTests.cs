/*
 * Tests the frames CMDSender writes by connecting the shared IoSocketProces.ioProc to a loopback
 * listener that plays the unit, then reading back exactly the bytes that arrive. Each test gets
 * its own listener on a free port and a new connection. recv checks the frame header, the ids, the
 * command, the checksum and the end byte, and each test then checks its data bytes. Tests run one
 * at a time because they all send through the one static link.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;

using CommLibrary;
using MatrixUpdate;
using Xunit;

//the tests share the static IoSocketProces.ioProc
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MatrixUpdate.Tests
{
    /// <summary>
    /// Every CMDSender command through IoSocketProces.ioProc to a listener that stands for the unit.
    /// </summary>
    public class CMDSenderTests : IDisposable
    {
        /// <summary>
        /// Port 0 lets the system choose a free port, which is read back from LocalEndpoint.
        /// </summary>
        private TcpListener m_listener = new TcpListener(IPAddress.Loopback, 0);
        private TcpClient m_unit;

        public CMDSenderTests()
        {
            m_listener.Start();
            // connect closes any earlier test's client, so this test's frames reach this test's
            // listener.
            Assert.True(IoSocketProces.ioProc.connect("127.0.0.1", ((IPEndPoint)m_listener.LocalEndpoint).Port));
            m_unit = m_listener.AcceptTcpClient();
            // A missing or short frame fails the test after five seconds instead of hanging it.
            m_unit.GetStream().ReadTimeout = 5000;
            // Hooks XCoreData's frame handler onto the link only on the first call; later calls
            // reuse that instance.
            XCoreData.shareData();
        }

        public void Dispose()
        {
            // Closing the unit side ends ioProc's receive loop, since ReadExactly then throws an
            // EndOfStreamException, which is an IOException.
            m_unit.Close();
            m_listener.Stop();
        }

        /// <summary>
        /// reads len bytes as the unit gets them and checks the frame around the data
        /// </summary>
        private Byte[] recv(int len, int cmd, int appID, int deviceID)
        {
            Byte[] frame = new byte[len];
            m_unit.GetStream().ReadExactly(frame, 0, len);

            // Three fixed bytes, then length, app id, device id and command, each high byte first;
            // for example, len 15 gives 0x00, 0x0F.
            Byte[] head = { 0x01, 0x20, 0x03, (byte)(len >> 8), (byte)len, (byte)(appID >> 8), (byte)appID,
                            (byte)(deviceID >> 8), (byte)deviceID, (byte)(cmd >> 8), (byte)cmd };
            Assert.Equal(head, frame.Take(11));
            // The checksum is the sum of bytes 11 through len - 3, and the cast keeps only the low
            // byte of that int sum.
            Assert.Equal((byte)frame.Skip(11).Take(len - 13).Sum(b => b), frame[len - 2]);
            Assert.Equal(0x40, frame[len - 1]);
            return frame;
        }

        [Fact]
        public void scanFrameGoesOutUnchanged()
        {
            CMDSender.sendCMD_getDevicesID();
            // Both ids are expected to be 0xFFFF, and the two data bytes are zero, so the checksum
            // is zero.
            Assert.Equal(new byte[] { 0x01, 0x20, 0x03, 0x00, 0x0F, 0xFF, 0xFF, 0xFF, 0xFF, 0x00, 0x03, 0x00, 0x00, 0x00, 0x40 },
                         recv(15, 0x03, 0xFFFF, 0xFFFF));
        }

        [Fact]
        public void mcuEnterReadyThenGotoRestAddressesTheUnitAndAllIapSetEveryUnit()
        {
            CMDSender.sendCMD_MCU_EnterReady(0x0102, 0x0304, 300);
            // The 300 appears high byte first as 0x01, 0x2C at the start of the data, followed by
            // 0x01, 0x01.
            Assert.Equal(new byte[] { 0x01, 0x2C, 0x01, 0x01 }, recv(17, FinalConst.CMD_MCU_READY_PROGRAM, 0x0102, 0x0304).Skip(11).Take(4));

            CMDSender.sendCMD_MCU_GotoRest(0x0102, 0x0304);
            Assert.Equal(new byte[2], recv(15, FinalConst.CMD_MCU_IAP_Enter_IN_App, 0x0102, 0x0304).Skip(11).Take(2));

            CMDSender.sendCMD_AllIapSet();
            // Uses the same command as GotoRest but addresses every unit with 0xFFFF ids.
            recv(15, FinalConst.CMD_MCU_IAP_Enter_IN_App, 0xFFFF, 0xFFFF);
        }

        [Fact]
        public void dspBeginUpdateAndReadRequestCarryTheirCounts()
        {
            CMDSender.sendCMD_DSP_GotoRest(1, 2, 300);
            Assert.Equal(new byte[] { 0x01, 0x2C }, recv(15, FinalConst.CMD_DSP_EnterUpdateBegin, 1, 2).Skip(11).Take(2));

            CMDSender.sendCMD_DSP_FirmwareRead(1, 2);
            Byte[] count = { (byte)(FinalConst.MAX_DSP_Package >> 8), (byte)FinalConst.MAX_DSP_Package };
            // The read request carries the package count high byte first.
            Assert.Equal(count, recv(15, FinalConst.CMD_Read_DSPCode, 1, 2).Skip(11).Take(2));
        }

        [Fact]
        public void programPacketsCarryIndexAndDataAndResendRepeatsTheLast()
        {
            // The i * 7 + 1 pattern differs from offset to offset, so a shifted or truncated copy
            // fails.
            Byte[] data = Enumerable.Range(0, FinalConst.Firmware_Max_len).Select(i => (byte)(i * 7 + 1)).ToArray();

            CMDSender.sendCMD_DSP_FirmwareUpdate(0x0105, data, 1, 2);
            Byte[] dsp = recv(FinalConst.Firmware_DSP_TransLen, FinalConst.CMD_DSP_DO_PROGRAM, 1, 2);
            Assert.Equal(new byte[] { 0x01, 0x05 }, dsp.Skip(11).Take(2));
            // Compares the data with 1024 bytes after the 2-byte index, so the test holds only
            // when Firmware_Max_len is 1024.
            Assert.Equal(data, dsp.Skip(13).Take(1024));

            CMDSender.sendCMD_MCU_FirmwareUpdate(7, data, 1, 2);
            Byte[] mcu = recv(FinalConst.Firmware_MCU_TransLen, FinalConst.CMD_MCU_DO_PROGRAM, 1, 2);
            Assert.Equal(new byte[] { 0x00, 0x07 }, mcu.Skip(11).Take(2));
            // The MCU frame carries two more data bytes, and they are expected to stay zero after
            // the copied data.
            Assert.Equal(data.Concat(new byte[2]), mcu.Skip(13).Take(1026));

            CMDSender.sendCMD_FirmwareUpdateAgain();
            // The resend is expected to repeat the last frame sent, here the MCU one, byte for
            // byte.
            Assert.Equal(mcu, recv(FinalConst.Firmware_MCU_TransLen, FinalConst.CMD_MCU_DO_PROGRAM, 1, 2));
        }

        [Fact]
        public void memoryExportRequestAndImportOfAStoredSlice()
        {
            CMDSender.readExportAllMemory_toFile(1, 2);
            recv(FinalConst.MIN_LEN_PACK, FinalConst.CMD_MemoryExport, 1, 2);

            // slice 2, stored with a stale header and checksum
            int len = FinalConst.Meory_Per_Packeg_len;
            Byte[] slice = Enumerable.Range(0, len).Select(i => (byte)(i % 251 + 1)).ToArray();
            // Slice index 2 sits at offset 2 * len in the import buffer.
            Array.Copy(slice, 0, XCoreData.m_meoryRead, 2 * len, len);

            CMDSender.sendCMD_ImportMemory(2);
            // The header and checksum are written anew, so only the data between offset 11 and the
            // last two bytes must match the stored slice.
            Byte[] frame = recv(len, FinalConst.CMD_MemoryImport, XCoreData.coreData.APP_ID, XCoreData.coreData.Device_ID);
            Assert.Equal(slice.Skip(11).Take(len - 13), frame.Skip(11).Take(len - 13));
        }

        [Fact]
        public void connectWithNoUnitListeningLeavesTheLinkNotReady()
        {
            int port = ((IPEndPoint)m_listener.LocalEndpoint).Port;
            // Stopping the listener leaves nothing on the port, so the connect is refused.
            m_listener.Stop();

            Assert.False(IoSocketProces.ioProc.connect("127.0.0.1", port));
            // After a refused connect, the new client is not connected, so isReady reports false.
            Assert.False(IoSocketProces.ioProc.isReady());
        }
    }
}
