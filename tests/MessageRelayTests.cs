/*
 * Tests messages sent to the window of the DSP read class, both those sent through CMDSender
 * directly and those XCoreData raises while a DSP read streams in over the shared link. A single
 * static MessageReceiver stands for that window. Each test attaches collect, which records each
 * message's code, sub-codes and payload in m_got, and detaches it in Dispose. The last test plays
 * the unit on a loopback listener with MAX_DSP_Package lowered to 3 and restores the value in
 * finally.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Threading;

using CommLibrary;
using MatrixUpdate;
using Xunit;

namespace MatrixUpdate.Tests
{
    /// <summary>
    /// Progress messages to the window of FinalConst.DspReadFormClass: CMDSender's, and the DSP read's.
    /// </summary>
    public class MessageRelayTests : IDisposable
    {
        //made once, as DSPReadForm makes it: a class is registered only once
        private static MessageReceiver m_receiver = new MessageReceiver(FinalConst.DspReadFormClass, "ReadDsp from Device Form");

        //message, preWph, preWpl and the payload, as the window read them
        private List<(int, int, int, Byte[])> m_got = new List<(int, int, int, Byte[])>();

        public MessageRelayTests()
        {
            m_receiver.WndProc += collect;
        }

        public void Dispose()
        {
            m_receiver.WndProc -= collect;
        }

        private void collect(object sender, MessageEventArgs e)
        {
            // lParam is read as a COPYDATASTRUCT, and the bytes at hData are copied out within the
            // call, while the sender's data is still in place.
            COPYDATASTRUCT msg = Marshal.PtrToStructure<COPYDATASTRUCT>(e.lParam);
            Byte[] payload = new byte[msg.dLength];
            // A zero hData leaves dLength zero bytes in the payload.
            if (msg.hData != IntPtr.Zero)
                Marshal.Copy(msg.hData, payload, 0, msg.dLength);
            lock (m_got)
                m_got.Add((e.Message, msg.preWph, msg.preWpl, payload));
        }

        [Fact]
        public void windowGetsSubCodesAndPayload()
        {
            CMDSender.sendMsgWithData(FinalConst.DspReadFormClass, FinalConst.USER_MSG_DSP_FirmwareRead, new byte[] { 7, 8, 9 },
                                      FinalConst.MSG_DSP_Reading, 5);
            CMDSender.sendMsgWithoutData(FinalConst.DspReadFormClass, FinalConst.USER_MSG_DSP_FirmwareRead, FinalConst.MSG_DSP_ReadFinish, 6);

            // The count is checked at once because SendMessage returns only after the window
            // procedure has run.
            Assert.Equal(2, m_got.Count);
            Assert.Equal((FinalConst.USER_MSG_DSP_FirmwareRead, FinalConst.MSG_DSP_Reading, 5), (m_got[0].Item1, m_got[0].Item2, m_got[0].Item3));
            Assert.Equal(new byte[] { 7, 8, 9 }, m_got[0].Item4);
            // A message without data arrives with an empty payload.
            Assert.Equal((FinalConst.USER_MSG_DSP_FirmwareRead, FinalConst.MSG_DSP_ReadFinish, 6, 0), (m_got[1].Item1, m_got[1].Item2, m_got[1].Item3, m_got[1].Item4.Length));
        }

        [Fact]
        public void nullDataOrNoWindowOfTheClassDeliversNothing()
        {
            // Nothing is expected for null data, nor for FirmwareUpdateClass, which has no window
            // in this test.
            CMDSender.sendMsgWithData(FinalConst.DspReadFormClass, FinalConst.USER_MSG_DSP_FirmwareRead, null, FinalConst.MSG_DSP_Reading, 1);
            CMDSender.sendMsgWithData(FinalConst.FirmwareUpdateClass, FinalConst.USER_MSG_DSP_FirmwareRead, new byte[] { 1 }, FinalConst.MSG_DSP_Reading, 1);
            CMDSender.sendMsgWithoutData(FinalConst.FirmwareUpdateClass, FinalConst.USER_MSG_DSP_FirmwareRead, FinalConst.MSG_DSP_Reading, 1);

            Assert.Empty(m_got);
        }

        [Fact]
        public void dspReadFillsTheBufferAndTellsTheWindowSegmentBySegment()
        {
            int maxPackage = FinalConst.MAX_DSP_Package;
            TcpListener unit = new TcpListener(IPAddress.Loopback, 0);
            try
            {
                // With three packages the read finishes after segment 2. The value is restored in
                // finally because the other tests use FinalConst too.
                FinalConst.MAX_DSP_Package = 3;
                Byte[] image = Enumerable.Range(0, 600).Select(i => (byte)(i % 253 + 1)).ToArray();
                unit.Start();
                IoSocketProces.ioProc.connect("127.0.0.1", ((IPEndPoint)unit.LocalEndpoint).Port);
                NetworkStream stream = unit.AcceptTcpClient().GetStream();

                XCoreData.shareData();
                // clearDSP_readData sizes m_dspRead from MAX_DSP_Package, so it must run after the
                // value is lowered.
                XCoreData.coreData.clearDSP_readData();
                CMDSender.sendCMD_DSP_FirmwareRead(XCoreData.coreData.APP_ID, XCoreData.coreData.Device_ID);

                // the unit answers with 256 + 256 + 88 bytes, the stream cut in the middle of a frame
                Byte[] request = new byte[15];
                stream.ReadExactly(request, 0, 15);
                // request[12] is the low byte of the requested count, here 3. The 600 bytes split
                // into segments of 256, 256 and 88, and the assertions hold only when
                // MAX_DSP_Read_OneSeg is 256 and DSP_Header_index_begin is 13.
                Byte[] answer = Enumerable.Range(0, request[12]).SelectMany(i =>
                {
                    Byte[] seg = image.Skip(i * 256).Take(256).ToArray();
                    // The frame length is 13 bytes of header and index, plus the segment, plus the
                    // checksum and end byte. The ids stay zero because recvFrame does not read
                    // them.
                    LCommand cmdPacket = new LCommand(15 + seg.Length, FinalConst.CMD_Read_DSPCode);
                    return cmdPacket.getPackage_withDataArray(seg, i);
                }).ToArray();
                // The first frame is 271 bytes long, so this cut falls 29 bytes into the second
                // frame and readFrame must wait for the rest.
                stream.Write(answer, 0, 300);
                stream.Write(answer, 300, answer.Length - 300);

                // Four messages are expected: one progress message for each of the three segments,
                // then the finish message after index 2.
                Assert.True(SpinWait.SpinUntil(() => m_got.Count == 4, 5000));
                int[] seen = { FinalConst.MSG_DSP_Reading, 0, FinalConst.MSG_DSP_Reading, 1, FinalConst.MSG_DSP_Reading, 2, FinalConst.MSG_DSP_ReadFinish };
                // Only the first seven sub-code values are compared, which leaves out the finish
                // message's preWpl.
                Assert.Equal(seen, m_got.SelectMany(m => new[] { m.Item2, m.Item3 }).Take(7));
                // Each segment is copied to index * 256, which rebuilds the 600-byte image in
                // order.
                Assert.Equal(image, XCoreData.m_dspRead.Take(600));
            }
            finally
            {
                FinalConst.MAX_DSP_Package = maxPackage;
                unit.Stop();
            }
        }
    }
}
