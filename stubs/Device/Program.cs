/*
 * Stand-in for a unit of the conference system, to try the program without one. It listens on
 * 127.0.0.1 at FinalConst.DEVICE_PORT, prints each frame it gets in hex with its command, and
 * answers a DSP read request (CMD_Read_DSPCode) with the DSP image file named on its command
 * line, in as many segments as the request asks, laid out as ../shared/frame.md says. Nothing
 * else is answered and no firmware is written.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;

using CommLibrary;
using MatrixUpdate;

namespace Device
{
    class Program
    {
        //the stand-in's own ids
        const int APP_ID = FinalConst.ID_MACHINE;
        const int DEVICE_ID = 0x0001;

        static void Main(string[] args)
        {
            Byte[] image = File.ReadAllBytes(args[0]);
            TcpListener listener = new TcpListener(IPAddress.Loopback, FinalConst.DEVICE_PORT);
            listener.Start();
            Console.WriteLine("device on 127.0.0.1:{0}, DSP image of {1} bytes", FinalConst.DEVICE_PORT, image.Length);

            while (true)
            {
                using (TcpClient client = listener.AcceptTcpClient())
                {
                    serve(client.GetStream(), image);
                }
            }
        }

        static void serve(NetworkStream stream, Byte[] image)
        {
            try
            {
                while (true)
                {
                    Byte[] frame = IoSocketProces.readFrame(stream);
                    int cmd = frame[9] * 256 + frame[10];
                    Console.WriteLine("cmd 0x{0:X2}: {1}", cmd, BitConverter.ToString(frame).Replace('-', ' '));

                    if (cmd == FinalConst.CMD_Read_DSPCode)
                        sendDspImage(stream, image, frame[11] * 256 + frame[12]);
                }
            }
            catch (IOException)
            {
                Console.WriteLine("disconnected");
            }
        }

        //segment i: index, then up to MAX_DSP_Read_OneSeg bytes of the image from i * MAX_DSP_Read_OneSeg
        static void sendDspImage(Stream stream, Byte[] image, int count)
        {
            for (int i = 0; i < count; i++)
            {
                Byte[] seg = image.Skip(i * FinalConst.MAX_DSP_Read_OneSeg).Take(FinalConst.MAX_DSP_Read_OneSeg).ToArray();
                LCommand cmdPacket = new LCommand(FinalConst.DSP_Header_index_begin + seg.Length + 2, FinalConst.CMD_Read_DSPCode);
                cmdPacket.ID_Machine = APP_ID;
                cmdPacket.Device_ID = DEVICE_ID;

                Byte[] answer = cmdPacket.getPackage_withDataArray(seg, i);
                stream.Write(answer, 0, answer.Length);
            }
            Console.WriteLine("sent {0} DSP segments", count);
        }
    }
}
