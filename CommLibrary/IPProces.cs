/*
 * Writes a label and then the bytes as space-separated hex pairs to the debug output.
 */
using System;
using System.Diagnostics;

namespace CommLibrary
{
    public class IPProces
    {
        public static void printAryByte(String str, Byte[] data)
        {
            Debug.WriteLine(str + BitConverter.ToString(data).Replace('-', ' '));
        }
    }
}
