using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;

using CommLibrary;

namespace MatrixUpdate
{
    /// <summary>
    /// The start: connects to the unit that MatrixUpdate.ini names and opens the read DSP dialog.
    /// </summary>
    public partial class App : Application
    {
        [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
        private static extern int GetPrivateProfileString(string section, string key, string def, StringBuilder retVal, int size, string filePath);

        private void Application_Startup(object sender, StartupEventArgs e)
        {
            StringBuilder ip = new StringBuilder(64);
            // At most 63 characters fit in the 64-character buffer. A missing file, section or key
            // yields the default.
            GetPrivateProfileString(FinalConst.INI_IP_Section, FinalConst.INI_KEY_IP, "127.0.0.1", ip, ip.Capacity,
                                    Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "MatrixUpdate.ini"));
            // A failed connect only returns false, so startup goes on and isReady reports the
            // failure to the form.
            IoSocketProces.ioProc.connect(ip.ToString(), FinalConst.DEVICE_PORT);

            DSPReadForm form = new DSPReadForm();
            form.updateLed(IoSocketProces.ioProc.isReady());
            form.updateDeviceInfo(new CDeviceInfo(ip.ToString(), XCoreData.coreData.APP_ID, XCoreData.coreData.Device_ID));
            form.ShowDialog();
            // ShowDialog blocks until the form closes, so Shutdown runs only after that.
            Shutdown();
        }
    }
}
