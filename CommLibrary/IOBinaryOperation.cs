/*
 * Writes a byte array to the named file, replacing anything already there.
 */
using System;
using System.IO;

namespace CommLibrary
{
    public class IOBinaryOperation
    {
        public static void writeBinaryToFile(String fileName, Byte[] data)
        {
            File.WriteAllBytes(fileName, data);
        }
    }
}
