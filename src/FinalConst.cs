/*
 * Shared constants for the updater: packet sizes, command codes, window class names, message IDs
 * and INI keys. Command senders use the packet lengths and command codes to build device packets.
 * The window class names and USER_MSG/MSG codes link message senders to receiving windows.
 * MAX_DSP_Package is the only non-const value, so it can change at runtime.
 */
using System;
using System.Linq;

namespace MatrixUpdate
{
    public class FinalConst
    {
        public const int Memory_Max_Package = 33;  //(50K-512)/1536
        /// <summary>
        /// sendCMD_ImportMemory slices the memory buffer in steps of this length, so buffer offsets
        /// are multiples of 3019.
        /// </summary>
        public const int Meory_Per_Packeg_len = 3019;  //13+(3000+6)

        public const string DCS100M_MCU_Firmware_Name = "MASTER";
        public const string DCS101C_MCU_Firmware_Name = "CHAIRMAN";
        public const string DCS102D_MCU_Firmware_Name = "DELEGATE";

        public const string DCS100_DSP_Firmware_Name = "SAM5504";

        public const int Firmware_Max_len =1024;
        /// <summary>
        /// 1024 data bytes plus 17 bytes for MCU packets (1041) and 15 for DSP packets (1039).
        /// </summary>
        public const int Firmware_MCU_TransLen = Firmware_Max_len+17;
        public const int Firmware_DSP_TransLen = Firmware_Max_len+15;
        /// <summary>
        /// Static rather than const: the DSP read request and the read window's progress maximum
        /// both use its current value.
        /// </summary>
        public static int MAX_DSP_Package = 76;

        /// <summary>
        /// Class names used to find or register receiving windows; the sender and receiver must use
        /// the same string.
        /// </summary>
        public const string FirmwareUpdateClass = "FirmwareUpdateWindow";
        public const string DspReadFormClass = "DSPReadWindow";

        /// <summary>
        /// 0x0400 is the Win32 WM_USER base, so these IDs sit in the range for private window
        /// messages. The MSG_ values below go into preWph to select the sub-action.
        /// </summary>
        public const int USER_MSG_MCU_FirmwareUpdate = 0x0400 + 0x0002;
        public const int USER_MSG_DSP_FirmwareRead = 0x0400 + 0x0003;
        public const int USER_MSG_DSP_FirmwareUpdate = 0x0400 + 0x0004;
        public const int USER_MSG_Memory_ReadWrite = 0x0400 + 0x0005;

        //last msg progress update, from 0x300 to 0x3ff
        public const int MSG_MCU_setProgresMax = 0x0300 + 0x00;
        public const int MSG_Note_ProgresUpdate = 0x0300 + 0x01;
        public const int MSG_MCU_FinishUpdate = 0x0300 + 0x02;

        public const int MSG_DSP_setProgresMax = 0x0300 + 0x03;
        public const int MSG_DSP_ProgresUpdate = 0x0300 + 0x04;
        public const int MSG_DSP_FinishUpdate = 0x0300 + 0x05;

        /// <summary>
        /// The DSP read window handles these two codes, with the package index carried in preWpl.
        /// </summary>
        public const int MSG_DSP_Reading = 0x0300 + 0x06;
        public const int MSG_DSP_ReadFinish = 0x0300 + 0x07;

        public const int MSG_Memory_Export = 0x0300 + 0x08;
        public const int MSG_Memory_Import = 0x0300 + 0x09;

        public const string FILE_MEMORY_Filter = "Memory File|*.Memy";

        //command packet struct
        public const int MIN_LEN_PACK = 13;
        /// <summary>
        /// Packet lengths in CMDSender add their payload size to MIN_LEN_PACK, e.g. 13+4 = 17 and
        /// 13+2 = 15.
        /// </summary>
        public const int FILE_Len_Max = 3000;

        //id and weather following data or not
        public const int ID_MACHINE = 0x02;  //end with output command
        public const int ID_LOCAL = 0x1000;

        //useful
        public const int UTRAL_H0 = 0x01;
        public const int UTRAL_H1 = 0x20;
        public const int UTRAL_H2 = 0x03;
        public const int UTRAL_End = 0x40;

        //command
        public const int CMD_CHECK_DEVICE = 0xAA;

        public const int CMD_MCU_IAP_Enter_IN_App = 0xEE;

        public const int CMD_MCU_READY_PROGRAM = 0xEF;
        public const int CMD_MCU_DO_PROGRAM = 0xF0;
        public const int CMD_MCU_FINISH_PROGRAM = 0xF1;

        //index +13 + if index >13 then store the data
        public const int CMD_DSP_EnterUpdateBegin = 0xF2;
        public const int CMD_DSP_DO_PROGRAM = 0xF3;
        public const int CMD_DSP_Finish_PROGRAM = 0xF5;

        /// <summary>
        /// Used as both the machine ID and the device ID when a command targets every device.
        /// </summary>
        public const int SCAN_ALL_APID = 0xFFFF;

        public const int CMD_Read_DSPCode = 0xF4;

        //when key pad is pressed then it should ready for program ==> save the app_id and send command back before recall funciton
        public const int CMD_READY_STOP = 0xE0;
        public const int CMD_GETADDRS_RECALL = 0x21;

        //for memory import and export
        public const int CMD_MemoryExport = 0x66;
        public const int CMD_MemoryExportAck = 0x6A;
        public const int CMD_MemoryImport = 0x69;

        //Max read dsp firmware len =256-13
        public const int MAX_DSP_Read_OneSeg = 256;
        /// <summary>
        /// 256 bytes per read segment; the index constant matches MIN_LEN_PACK at 13.
        /// </summary>
        public const int DSP_Header_index_begin = 13;


        public const int LEN_DeviceName = 16;

        //INI file save
        public const string INI_IP_Section = "IP-Config";
        public const string INI_KEY_IP = "DeviceIP";
        /// <summary>
        /// Port number kept next to the INI key for the device IP address.
        /// </summary>
        public const int DEVICE_PORT = 6000;

        public const string INI_NAME_Section = "App-Name";
        public const string INI_NAME = "name";
        //firmware store
        public const string INI_Firmware_Section_12 = "Firmware-Config-12";
        public const string INI_Firmware_Section_13 = "Firmware-Config-13";
        public const string INI_Firmware_Section_14 = "Firmware-Config-14";

        public const string INI_KEY_MCUV = "MCU_Ver";
        public const string INI_KEY_DSPV = "DSP_Ver";

    }
}
