/*
 * Window that reads the DSP firmware back from the connected device and offers to save it. The
 * read button clears the shared read buffer, sends the read command, and disables itself. Progress
 * then arrives as window messages through a static MessageReceiver registered under the
 * DspReadFormClass class name. Reading messages advance the progress bar. The finish message fills
 * the bar and asks whether to save XCoreData.m_dspRead as a .bin file, after which the button is
 * enabled again.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;

using Microsoft.Win32;

using CommLibrary;


namespace MatrixUpdate
{
    /// <summary>
    /// DSPReadForm.xaml 的交互逻辑
    /// </summary>
    public partial class DSPReadForm : Window
    {
        /// <summary>
        /// One dialog instance is reused, so a later save starts from the settings of the previous
        /// one.
        /// </summary>
        SaveFileDialog saveDlg = new SaveFileDialog();

        //recv form message
        private static MessageReceiver m_MsgRecver = new MessageReceiver(FinalConst.DspReadFormClass, "ReadDsp from Device Form");

        public DSPReadForm()
        {
            InitializeComponent();

            XCoreData.shareData();

            // The receiver is static, so this subscription must be removed in Window_Closing or
            // the handler keeps a closed window alive and keeps firing.
            m_MsgRecver.WndProc += new EventHandler<MessageEventArgs>(WindowMsg_recevierWndProc);
        }


        private void WindowMsg_recevierWndProc(object sender, MessageEventArgs e)
        {
            if (e.Message == FinalConst.USER_MSG_DSP_FirmwareRead)
            {
                COPYDATASTRUCT msgS;
                msgS = new COPYDATASTRUCT();
                Type msgType = msgS.GetType();
                // The sender's COPYDATASTRUCT is read through lParam; preWph selects the action
                // and preWpl carries its argument.
                msgS = (COPYDATASTRUCT)Marshal.PtrToStructure(e.lParam, msgType);  // change to read more ,overwrite not need,but astr don't need clear

                switch (msgS.preWph)
                {
                    case FinalConst.MSG_DSP_Reading:
                        {
                            Int32 index = msgS.preWpl;

                            // The maximum is reset on every progress message, so it always follows
                            // the current MAX_DSP_Package.
                            pbar.Maximum = FinalConst.MAX_DSP_Package;
                            pbar.Value = index;
                            updatePrecent(index);
                        }

                        break;

                    case FinalConst.MSG_DSP_ReadFinish:
                        {
                            pbar.Value = FinalConst.MAX_DSP_Package;
                            rdspLb.Content = "100%";
                            // The save prompt opens only after the bar has been set to full.
                            popupDialogForChoose();
                        }

                        break;
                }
            }

        }

        /// <summary>
        /// Can run after a finished read or from the manual export button. Either way the read
        /// button is enabled again, whether the user saves, declines or cancels.
        /// </summary>
        public void popupDialogForChoose()
        {
            if (MessageBox.Show("Do you want to save to file ?", "Confirmation", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
            {
                Debug.WriteLine("you choose yes item to save");

                saveDlg.InitialDirectory = AppDomain.CurrentDomain.BaseDirectory;
                saveDlg.Filter = "Bin File|*.bin";
                saveDlg.OverwritePrompt = true;

                // ShowDialog returns true only when the user confirms a file name; cancelling
                // writes nothing.
                if (saveDlg.ShowDialog() == true)
                {
                    String fileName = saveDlg.FileName;
                    IOBinaryOperation.writeBinaryToFile(fileName, XCoreData.m_dspRead);
                }
            }
            readDSPBtn.IsEnabled = true;
        }

        public void updateDeviceInfo(CDeviceInfo dev)
        {
            devinfoLb.Content = dev.getDevInfo();
        }


        public void updatePrecent(Int32 index)
        {
            // Shows progress using the next index. For example, index 37 of 76 gives 38/76 = 0.5,
            // shown as 50%, and index 75 gives 100%.
            int total = (int)pbar.Maximum;  //the last seg maybe less than 256 it's not important

            double flag = (double)(index+1) / total;
            int iflag = (int)(flag * 100);

            rdspLb.Content = String.Format("{0}%", iflag);
        }


        private void readDSPBtn_Click(object sender, RoutedEventArgs e)
        {
            Button rdspBtn = (Button)sender;

            // Sends the read request only when the socket reports ready; otherwise it just warns
            // the user.
            if (IoSocketProces.ioProc.isReady())
            {
                // Clears the previous read data before the request goes out, so new packages do
                // not mix with old ones.
                XCoreData.coreData.clearDSP_readData();

                CMDSender.sendCMD_DSP_FirmwareRead(XCoreData.coreData.APP_ID, XCoreData.coreData.Device_ID);
                rdspBtn.IsEnabled = false;
            }
            else
            {
                MessageBox.Show("No net work connected ,please recheck ");
                rdspBtn.IsEnabled = true;           //只是读提示后enable变掉，如果不变就一直脑袋晕

            }
        }


        public void updateLed(Boolean sts)
        {
            if (sts)
                XCover.setLedStatus(XCover.LED_Status.led_green, this.conLed);
            else
                XCover.setLedStatus(XCover.LED_Status.led_default, this.conLed);
        }


        private void Window_Loaded(object sender, RoutedEventArgs e)
        {

        }

        private void manualExportBtn_Click(object sender, RoutedEventArgs e)
        {
            popupDialogForChoose();
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Setting DialogResult is only valid for a window opened with ShowDialog.
            this.DialogResult = true;
            m_MsgRecver.WndProc -= WindowMsg_recevierWndProc;
        }

    }
}
