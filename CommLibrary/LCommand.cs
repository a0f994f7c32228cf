using System;

namespace CommLibrary
{
    /// <summary>
    /// One device frame of len bytes: 0x01,0x20,0x03, len, ID_Machine, Device_ID and the command,
    /// each in 2 bytes big-endian, the data from offset 11, the low byte of the data's sum and 0x40.
    /// </summary>
    public class LCommand
    {
        public int ID_Machine;
        public int Device_ID;

        private int m_len;
        private int m_cmd;

        public LCommand(int len, int cmd)
        {
            m_len = len;
            m_cmd = cmd;
        }

        public Byte[] getPackage_withoutDataArray()
        {
            return organPackage(new byte[m_len]);
        }

        public Byte[] getPackage_withDataArray(Byte[] data)
        {
            Byte[] pack = new byte[m_len];
            Array.Copy(data, 0, pack, 11, data.Length);
            return organPackage(pack);
        }

        /// <summary>
        /// firmware packet: index in 2 bytes, then the file data
        /// </summary>
        public Byte[] getPackage_withDataArray(Byte[] fileData, Int32 index)
        {
            Byte[] pack = new byte[m_len];
            setWord(pack, 11, index);
            Array.Copy(fileData, 0, pack, 13, fileData.Length);
            return organPackage(pack);
        }

        /// <summary>
        /// rData is a stored memory frame of the same length: its data is carried over,
        /// header, ids, command and checksum are written anew
        /// </summary>
        public Byte[] getPackage_withDataMemory(Byte[] rData)
        {
            Byte[] pack = new byte[m_len];
            Array.Copy(rData, 11, pack, 11, m_len - 13);
            return organPackage(pack);
        }

        private Byte[] organPackage(Byte[] pack)
        {
            pack[0] = 0x01;
            pack[1] = 0x20;
            pack[2] = 0x03;
            setWord(pack, 3, m_len);
            setWord(pack, 5, ID_Machine);
            setWord(pack, 7, Device_ID);
            setWord(pack, 9, m_cmd);

            int sum = 0;
            for (int i = 11; i < m_len - 2; i++)
                sum += pack[i];
            pack[m_len - 2] = (byte)sum;
            pack[m_len - 1] = 0x40;
            return pack;
        }

        private static void setWord(Byte[] pack, int offset, int value)
        {
            pack[offset] = (byte)(value / 256);
            pack[offset + 1] = (byte)(value % 256);
        }
    }
}
