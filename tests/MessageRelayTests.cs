using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

using CommLibrary;
using MatrixUpdate;
using Xunit;

namespace MatrixUpdate.Tests
{
    /// <summary>
    /// CMDSender's progress messages to the window of FinalConst.DspReadFormClass.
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
            COPYDATASTRUCT msg = Marshal.PtrToStructure<COPYDATASTRUCT>(e.lParam);
            Byte[] payload = new byte[msg.dLength];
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

            Assert.Equal(2, m_got.Count);
            Assert.Equal((FinalConst.USER_MSG_DSP_FirmwareRead, FinalConst.MSG_DSP_Reading, 5), (m_got[0].Item1, m_got[0].Item2, m_got[0].Item3));
            Assert.Equal(new byte[] { 7, 8, 9 }, m_got[0].Item4);
            Assert.Equal((FinalConst.USER_MSG_DSP_FirmwareRead, FinalConst.MSG_DSP_ReadFinish, 6, 0), (m_got[1].Item1, m_got[1].Item2, m_got[1].Item3, m_got[1].Item4.Length));
        }

        [Fact]
        public void nullDataOrNoWindowOfTheClassDeliversNothing()
        {
            CMDSender.sendMsgWithData(FinalConst.DspReadFormClass, FinalConst.USER_MSG_DSP_FirmwareRead, null, FinalConst.MSG_DSP_Reading, 1);
            CMDSender.sendMsgWithData(FinalConst.FirmwareUpdateClass, FinalConst.USER_MSG_DSP_FirmwareRead, new byte[] { 1 }, FinalConst.MSG_DSP_Reading, 1);
            CMDSender.sendMsgWithoutData(FinalConst.FirmwareUpdateClass, FinalConst.USER_MSG_DSP_FirmwareRead, FinalConst.MSG_DSP_Reading, 1);

            Assert.Empty(m_got);
        }
    }
}
