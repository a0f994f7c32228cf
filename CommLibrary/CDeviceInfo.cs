using System;

namespace CommLibrary
{
    /// <summary>
    /// The unit in use: its IP, APP_ID and Device_ID.
    /// </summary>
    public class CDeviceInfo
    {
        public String IP;
        public int APP_ID;
        public int Device_ID;

        public CDeviceInfo(String ip, int appID, int deviceID)
        {
            IP = ip;
            APP_ID = appID;
            Device_ID = deviceID;
        }

        public String getDevInfo()
        {
            return String.Format("IP: {0}  APP_ID: 0x{1:X4}  Device_ID: 0x{2:X4}", IP, APP_ID, Device_ID);
        }
    }
}
