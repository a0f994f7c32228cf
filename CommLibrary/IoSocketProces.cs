using System;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Threading;

namespace CommLibrary
{
    /// <summary>
    /// The TCP link to a unit. sendByte writes a frame; a receive thread cuts the stream into
    /// whole frames by their length field and hands each on through FrameRecv.
    /// </summary>
    public class IoSocketProces
    {
        public static IoSocketProces ioProc = new IoSocketProces();

        public event Action<Byte[]> FrameRecv;

        private TcpClient m_client;
        private NetworkStream m_stream;

        public Boolean connect(String ip, int port)
        {
            if (m_client != null)
                m_client.Close();

            m_client = new TcpClient();
            try
            {
                m_client.Connect(ip, port);
            }
            catch (SocketException ex)
            {
                Debug.WriteLine("connect to " + ip + " failed: " + ex.Message);
                return false;
            }

            m_stream = m_client.GetStream();
            Thread recvThread = new Thread(recvLoop);
            recvThread.IsBackground = true;
            recvThread.Start(m_stream);
            return true;
        }

        public Boolean isReady()
        {
            return m_client != null && m_client.Connected;
        }

        public void sendByte(Byte[] data)
        {
            m_stream.Write(data, 0, data.Length);
        }

        private void recvLoop(object stream)
        {
            try
            {
                while (true)
                {
                    Byte[] frame = readFrame((Stream)stream);
                    FrameRecv?.Invoke(frame);
                }
            }
            catch (Exception ex) when (ex is IOException || ex is ObjectDisposedException)
            {
                Debug.WriteLine("receive stopped: " + ex.Message);
            }
        }

        /// <summary>
        /// reads one whole frame: 5 bytes up to the length field, then the rest of it
        /// </summary>
        public static Byte[] readFrame(Stream stream)
        {
            Byte[] head = new byte[5];
            stream.ReadExactly(head, 0, 5);

            Byte[] frame = new byte[head[3] * 256 + head[4]];
            Array.Copy(head, frame, 5);
            stream.ReadExactly(frame, 5, frame.Length - 5);
            return frame;
        }
    }
}
