/*
 * Tracks one device and drives three jobs for it: loading its UI from a per-device App.dll,
 * installing a software package, and flashing firmware. LoadDevice starts an STA thread that loads
 * App.dll by reflection and fills hidType and hidObj. Once started, m_checkHidTimer polls while
 * plugIn is true and calls LoadUI when hidObj appears; LoadUI opens the form and reports through
 * CallbackOnUIComplete. DownloadSW and DownloadFW fetch zips into Commdefines.AppFolder, retry
 * through one-shot timers after errors, and extract on background threads. Firmware extraction
 * ends in BurnFw, which runs the flash tools and then either starts the software download or
 * updates the shared HidProcess flags and restarts the application.
 */
using System;
using System.Windows.Forms;
using System.Net;
using System.ComponentModel;
using Ionic.Zip;
using System.Threading;
using System.Diagnostics;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.IO;
using Framewrok.Hid;
using Framewrok.Tools;
using Microsoft.Win32;
using Timer = System.Windows.Forms.Timer;

namespace Framewrok
{
    public class DeviceInfo
    {
        // Device Info defintion
        public string ProductName;
        public string PID;
        public string VID;
        public string ProductID;
        public string FWVer;
        /// <summary>
        /// FWLink and SWLink are passed to new Uri, so they must be absolute links.
        /// </summary>
        public string FWLink;
        public string SWVer;
        public string SWLink;
        /// <summary>
        /// OnCheckHidTimer stops as soon as this is false.
        /// </summary>
        public bool plugIn = false;
        /// <summary>
        /// Set after either zip is extracted; nothing in this class resets it.
        /// </summary>
        public bool installing = false;
        /// <summary>
        /// A WinForms timer raises Tick on the thread whose message loop runs it; the constructor
        /// sets all three timers to 10 ms but starts none.
        /// </summary>
        public Timer m_checkHidTimer;                   // Timer for hid checker
        public Thread hidTrhead = null;
        /// <summary>
        /// Written by CreateMainUI on its own thread, hidType before hidObj, so a non-null hidObj
        /// means hidType is already set.
        /// </summary>
        public System.Type hidType = null;
        public object hidObj = null;
        public System.Windows.Forms.Form uiForm = null;

        //使用Delegate把事件丟回FormFrame
        public delegate void OnEvtComplete(DeviceInfo devinfo);
        /// <summary>
        /// CallbackOnDownloadSWComplete is raised after both software and firmware extraction, on
        /// the background extraction thread rather than the UI thread.
        /// </summary>
        public OnEvtComplete CallbackOnUIComplete = null;
        public OnEvtComplete CallbackOnDownloadSWComplete = null;
        /// <summary>
        /// Each WebClient field is non-null only while its download runs; DownloadSW and DownloadFW
        /// do nothing while it is set.
        /// </summary>
        Timer m_downloadSWTimer;
        WebClient m_swWebClient = null;
        Timer m_downloadFWTimer;
        WebClient m_fwWebClient = null;
        /// <summary>
        /// -1 means no exit code has been recorded; BurnFw resets it before each tool run.
        /// </summary>
        int ifwexit = -1;

		public DeviceInfo() 
        {

            m_checkHidTimer = new Timer();
            m_checkHidTimer.Tick += new EventHandler(OnCheckHidTimer);
            m_checkHidTimer.Interval = 10;

            m_downloadSWTimer = new Timer();
            m_downloadSWTimer.Tick += new EventHandler(OnDownloadSWTimer);
            m_downloadSWTimer.Interval = 10;

            m_downloadFWTimer = new Timer();
            m_downloadFWTimer.Tick += new EventHandler(OnDownloadFWTimer);
            m_downloadFWTimer.Interval = 10;
        }

        /// <summary>
        /// Keeps ticking while the device is plugged in but the App.dll object does not exist yet,
        /// e.g. while CreateMainUI is still loading.
        /// </summary>
        protected void OnCheckHidTimer(object sender, EventArgs e)
        {
            if(!plugIn)
                m_checkHidTimer.Stop();
            else
            {
                if (hidObj != null )
                {
                    m_checkHidTimer.Stop();
                    LoadUI();
                }
            }
        }

        /// <summary>
        /// Works as a one-shot retry delay: stopping first makes each Start produce a single
        /// DownloadSW call.
        /// </summary>
        protected void OnDownloadSWTimer(object sender, EventArgs e)
        {
            m_downloadSWTimer.Stop();
            DownloadSW();
        }

        public void DownloadSW()
        {
            if(m_swWebClient == null)
            {
                m_swWebClient = new WebClient();
                String strRemoteFile = SWLink;
                // The zip goes to AppFolder + ProductName + "_AP.zip", the same name
                // OnSWExtractApp reads.
                String strLocalFile = Commdefines.AppFolder + this.ProductName + "_AP.zip";
                Debug.WriteLine("Sw remote file = " + strRemoteFile);
                Debug.WriteLine("Sw local file = " + strLocalFile);
                try
                {
                   m_swWebClient.DownloadFileCompleted += new AsyncCompletedEventHandler(OnSWDownloadCompleted);
                   // new Uri throws on a null or relative link; the catch drops the client and
                   // restarts the timer, so a bad SWLink is retried on every tick.
                   m_swWebClient.DownloadFileAsync(new Uri(strRemoteFile), strLocalFile);
                }
                catch (Exception)
                {
                   m_swWebClient = null;
                   m_downloadSWTimer.Start();
                }
            }
        }

        public void OnSWDownloadCompleted(object sender, AsyncCompletedEventArgs e)
        {
            // Cleared first so a retry can create a fresh client.
            m_swWebClient.Dispose();
            m_swWebClient = null;
            if (e.Error == null)
            {
                ThreadStart threadStart = new ThreadStart(OnSWExtractApp);
                Thread thread = new Thread(threadStart);
                thread.IsBackground = true;
                thread.Start();

            }
            else
            {
                // A cancelled download is not retried; any other error is retried through the
                // timer.
                if(!e.Cancelled)
                    m_downloadSWTimer.Start();
            }
        }

        /// <summary>
        /// Extracts into AppFolder + ProductName + "\", overwriting existing files, then deletes
        /// the zip and ignores any error from that. The callback, the updater step and Setup.exe
        /// run even when the zip is missing.
        /// </summary>
        public void OnSWExtractApp()
        {
            String strDownload = Commdefines.AppFolder;
            String strFilePath = strDownload + this.ProductName + "_AP.zip";
            Framewrok.Tools.CommunicationWnd connectHandler; 
            strDownload += this.ProductName;
            String appfolder = strDownload + "\\";
            // Extract the zip 
            if (System.IO.File.Exists(strFilePath))
            {
                using (ZipFile zip = ZipFile.Read(strFilePath))
                {
                    foreach (ZipEntry e in zip)
                    {
                        e.Extract(appfolder, ExtractExistingFileAction.OverwriteSilently);
                    }
                }
                installing = true;
                try
                {
                    System.IO.File.Delete(strFilePath);
                }
                catch (Exception)
                {
                }                
            }
            if (CallbackOnDownloadSWComplete != null)
            {
                CallbackOnDownloadSWComplete(this);
            }
            // Starts QUpdate.exe with "Complete", then blocks this background thread, checking
            // every 100 ms, until FindQupdate returns false; only after that does Setup.exe start.
            System.Diagnostics.Process.Start("QUpdate.exe", "Complete");
            connectHandler = new Framewrok.Tools.CommunicationWnd();
            while (connectHandler.FindQupdate()) { 
                System.Threading.Thread.Sleep(100);
            }

            System.Diagnostics.Process.Start(appfolder + "Setup.exe","/silent /suppressmsgboxes");           

        }



        protected void OnDownloadFWTimer(object sender, EventArgs e)
        {
            m_downloadFWTimer.Stop();
            DownloadFW();
        }

        public void DownloadFW()
        {
            if(m_fwWebClient == null)
            {
                m_fwWebClient = new WebClient();
                String strRemoteFile = FWLink;                
                // Only this product name rewrites the firmware link; other products use FWLink as
                // it is.
                if (ProductName == "MK95")
                {
                    int version = 0;
                    if (HID_Tool.Get_Device_Version(0x0d62, 0xd95e, ref version))  //Us
                    {
                        // The high byte of the reported version selects the alternate package:
                        // 0x3302 >> 8 = 0x33 matches, while 0x3202 gives 0x32 and does not.
                        if ((version >> 0x08) == 0x33)
                        {
                            // Replaces the last four characters, so ".../fw.zip" becomes
                            // ".../fw_us.zip"; the link has to end in a four-character extension.
                            strRemoteFile = strRemoteFile.Substring(0, strRemoteFile.Length - 4) + "_us.zip";
                        }
                        // The chosen link is passed to DeviceList.Save_Fw_Link whenever the first
                        // ID pair answers.
                        DeviceList.Save_Fw_Link(strRemoteFile);
                    }
                    else if (HID_Tool.Get_Device_Version(0x0d62, 0x8888, ref version))
                    {
                        // Only when the first pair does not answer and this one does, the link
                        // comes from DeviceList.Load_Fw_Link; this is the same ID pair BurnFw
                        // checks with CheckUSBboot.
                        DeviceList.Load_Fw_Link(out strRemoteFile);
                    }
                    Debug.Print("Download Fw = " + strRemoteFile);
                }
                // The local file name matches what OnFWExtractApp looks for.
                String strLocalFile = Commdefines.AppFolder + this.ProductName + "_FwUpdate.zip";
                try
                {
                    m_fwWebClient.DownloadFileCompleted += new AsyncCompletedEventHandler(OnFWDownloadCompleted);
                    m_fwWebClient.DownloadFileAsync(new Uri(strRemoteFile), strLocalFile);
                }
                catch (Exception)
                {
                    m_fwWebClient = null;
                    m_downloadFWTimer.Start();
                }
            }
        }

        void OnFWDownloadCompleted(object sender, AsyncCompletedEventArgs e)
        {
            // Same dispose, clear and retry pattern as OnSWDownloadCompleted.
            m_fwWebClient.Dispose();
            m_fwWebClient = null;
            
            if (e.Error == null)
            {
                ThreadStart threadStart = new ThreadStart(OnFWExtractApp);
                Thread thread = new Thread(threadStart);
                thread.IsBackground = true;
                thread.Start();
            }
            else
            {
                if (!e.Cancelled)
                    m_downloadFWTimer.Start();
            }
            
        }
        
        /// <summary>
        /// Extracts into the same AppFolder + ProductName + "\" folder as software packages; unlike
        /// the software path, nothing at all happens when the zip is missing.
        /// </summary>
        protected void OnFWExtractApp()
        {           
            String strDownload = Commdefines.AppFolder;
            String strFilePath = strDownload + this.ProductName + "_FwUpdate.zip";
            String appfolder;

            strDownload += this.ProductName;
            appfolder = strDownload + "\\";
                        // Extract the zip 
            if (System.IO.File.Exists(strFilePath))
            {
                using (ZipFile zip = ZipFile.Read(strFilePath))
                {
                    foreach (ZipEntry e in zip)
                    {
                        e.Extract(appfolder, ExtractExistingFileAction.OverwriteSilently);
                    }
                }
                installing = true;
                try
                {
                    System.IO.File.Delete(strFilePath);
                }
                catch (Exception)
                {
                    
                }
                if (CallbackOnDownloadSWComplete != null)
                {
                    CallbackOnDownloadSWComplete(this);
                }
                // Before flashing, turns LED power off (Convert.ToByte(false) is 0) for the device
                // chosen by FormFrame.m_UpdateDevice, each at a fixed slot 0 to 3 of m_hidInfo;
                // other devices skip this step.
                if (FormFrame.m_UpdateDevice == FormFrame.TM_95U)
                    FormFrame.m_MainHID.detecHid.m_hidInfo[0].m_UsbDriver.SetLedPower(Convert.ToByte(false));
                else if (FormFrame.m_UpdateDevice == FormFrame.TM_99U)
                    FormFrame.m_MainHID.detecHid.m_hidInfo[1].m_UsbDriver.SetLedPower_T99U(Convert.ToByte(false));
                else if (FormFrame.m_UpdateDevice == FormFrame.FLX900)
                    FormFrame.m_MainHID.detecHid.m_hidInfo[2].m_UsbDriver.SetLedPower_FLX900(Convert.ToByte(false));
                else if (FormFrame.m_UpdateDevice == FormFrame.MQ0U5)
                    FormFrame.m_MainHID.detecHid.m_hidInfo[3].m_UsbDriver.SetLedPower_MQ0U5(Convert.ToByte(false));

                // These two device constants run the device tool and then the dongle tool from
                // FwUpdate\; every other device runs the single FwUpdate.exe at the folder root.
                if (FormFrame.m_UpdateDevice == FormFrame.MQ0G3)
                {
                    BurnFw(appfolder + "FwUpdate\\MQ0G3_DFU_Tool.exe", appfolder+"FwUpdate\\Dongle\\FwUpdate.exe");
                }
                else if(FormFrame.m_UpdateDevice == FormFrame.MQ0G3_V3)
                {
                    BurnFw(appfolder + "FwUpdate\\MQ0G3_DFU_Tool.exe", appfolder + "FwUpdate\\Dongle\\FwUpdate.exe");
                }
                else
                    BurnFw(appfolder + "FwUpdate.exe");
            }
        }

        /// <summary>
        /// Runs on the extraction thread and blocks it until each tool exits.
        /// </summary>
        public void BurnFw(string Path, string Path2 = null)     //Device original path;    Dongle path
        {
            ifwexit = -1;
            Process p = new Process();
            p.StartInfo.FileName = Path;
            p.StartInfo.Arguments = "/p /f";
            // Stream redirection requires UseShellExecute to be false; standard input is
            // redirected but never written.
            p.StartInfo.UseShellExecute = false;
            p.StartInfo.RedirectStandardInput = true;
            p.StartInfo.RedirectStandardOutput = false;
            p.StartInfo.RedirectStandardError = false;
            p.StartInfo.CreateNoWindow = true;
            p.EnableRaisingEvents = true;
            p.Exited += new EventHandler(P_Exited);
            p.Start();
            p.WaitForExit();
            // Mono may raise Exited (P_Exited) only after WaitForExit has returned.
            ifwexit = p.ExitCode;
            // The second tool runs only after the first has exited and a further 3 s pause, and
            // its exit code replaces the first.
            if (Path2 != null)
            {
                System.Threading.Thread.Sleep(3000);   //wait device burn OK
                ifwexit = -1;
                p = new Process();
                p.StartInfo.FileName = Path2;
                p.StartInfo.Arguments = " ";
                p.StartInfo.UseShellExecute = false;
                p.StartInfo.RedirectStandardInput = true;
                p.StartInfo.RedirectStandardOutput = false;
                p.StartInfo.RedirectStandardError = false;
                p.StartInfo.CreateNoWindow = true;
                p.EnableRaisingEvents = true;
                p.Exited += new EventHandler(P_Exited);
                p.Start();
                p.WaitForExit();
                ifwexit = p.ExitCode;
            }
            // After WaitForExit an exit code is always recorded, so this skips only when the last
            // tool itself returned -1; an exit code of 0, for example, continues.
            if (ifwexit != -1)
            {
                // Cleared before either branch, whichever path follows.
                FormFrame.bupdate_FW = false;
                // If any device still has its software-update flag set, the firmware run chains
                // into DownloadSW instead of restarting.
                if (HidProcess.useData_T99U.bSWUpdate == true || HidProcess.useData_T95U.bSWUpdate == true || HidProcess.useData_FLX900.bSWUpdate == true ||
                    HidProcess.useData_MQ0G3.bSWUpdate == true || HidProcess.useData_MQ0U5.bSWUpdate == true)
                {
                    DownloadSW();
                }
                else
                {
                    try
                    {
                        GetUsbDevice getusb = new GetUsbDevice();
                        if (FormFrame.m_UpdateDevice == FormFrame.TM_95U)
                        {
                            // If the device no longer shows up with these IDs, the update counts
                            // as finished and all three flags are cleared; otherwise bBootMode is
                            // set, and bFWUpdate and bSWUpdate keep their values.
                            if (!getusb.CheckUSBboot("8888", "0D62"))     //FW Update Done
                            {
                                HidProcess.useData_T95U.bBootMode = false;
                                HidProcess.useData_T95U.bFWUpdate = false;
                                HidProcess.useData_T95U.bSWUpdate = false;
                                HidProcess.useData_T95U.Save();
                            }
                            else
                            {
                                HidProcess.useData_T95U.bBootMode = true;      //entry Boot 
                                HidProcess.useData_T95U.Save();
                            }
                        }
                        else if (FormFrame.m_UpdateDevice == FormFrame.TM_99U)
                        {
                            if (!getusb.CheckUSBboot("8888", "0D62"))     //FW Update Done
                            {
                                HidProcess.useData_T99U.bBootMode = false;
                                HidProcess.useData_T99U.bFWUpdate = false;
                                HidProcess.useData_T99U.bSWUpdate = false;
                                HidProcess.useData_T99U.Save();
                            }
                            else
                            {
                                HidProcess.useData_T99U.bBootMode = true;      //entry Boot 
                                HidProcess.useData_T99U.Save();
                            }
                        }
                        else if (FormFrame.m_UpdateDevice == FormFrame.MQ0U5)
                        {
                            if (!getusb.CheckUSBboot("8888", "0D62"))     //FW Update Done
                            {
                                HidProcess.useData_MQ0U5.bBootMode = false;
                                HidProcess.useData_MQ0U5.bFWUpdate = false;
                                HidProcess.useData_MQ0U5.bSWUpdate = false;
                                HidProcess.useData_MQ0U5.Save();
                            }
                            else
                            {
                                HidProcess.useData_MQ0U5.bBootMode = true;      //entry Boot 
                                HidProcess.useData_MQ0U5.Save();
                            }
                        }
                        else if (FormFrame.m_UpdateDevice == FormFrame.FLX900)
                        {
                            if (!getusb.CheckUSBboot("1020", "0603"))     //FW Update Done
                            {
                                HidProcess.useData_FLX900.bBootMode = false;
                                HidProcess.useData_FLX900.bFWUpdate = false;
                                HidProcess.useData_FLX900.bSWUpdate = false;
                                HidProcess.useData_FLX900.Save();
                            }
                            else
                            {
                                HidProcess.useData_FLX900.bBootMode = true;      //entry Boot 
                                HidProcess.useData_FLX900.Save();
                            }
                        }
                        else if (FormFrame.m_UpdateDevice == FormFrame.MQ0G3)
                        {
                            if (!getusb.CheckUSBboot("52DF", "1915"))     //FW Update Done
                            {
                                HidProcess.useData_MQ0G3.bBootMode = false;
                                HidProcess.useData_MQ0G3.bFWUpdate = false;
                                HidProcess.useData_MQ0G3.bSWUpdate = false;
                                HidProcess.useData_MQ0G3.Save();
                            }
                            else
                            {
                                HidProcess.useData_MQ0G3.bBootMode = true;      //entry Boot 
                                HidProcess.useData_MQ0G3.Save();
                            }
                        }
                        // Same updater step as OnSWExtractApp, followed by a restart; any
                        // exception in this block is swallowed, so a failure skips the restart.
                        System.Threading.Thread.Sleep(10);
                        System.Diagnostics.Process.Start("QUpdate.exe", "Complete");
                        Framewrok.Tools.CommunicationWnd connectHandler = new Framewrok.Tools.CommunicationWnd();
                        while (connectHandler.FindQupdate())
                        {
                            System.Threading.Thread.Sleep(100);
                        }
                        RestartAP();
                    }
                    catch
                    {
                        
                    }
                }
            }
        }

        /// <summary>
        /// Starts a new copy of the running executable, then kills this process at once, so no
        /// finally blocks, closing handlers or pending saves run.
        /// </summary>
        public void RestartAP()
        {
            Process.Start(Application.ExecutablePath);
            Process.GetCurrentProcess().Kill();
        }

        /// <summary>
        /// Process.Exited can be raised on another thread; BurnFw sets ifwexit itself after
        /// WaitForExit, so this only writes the same value.
        /// </summary>
        private void P_Exited(object sender, EventArgs e)
        {
            Process p = sender as Process;
            if (p != null)
            {
                ifwexit = p.ExitCode;
            }
        }       

        /// <summary>
        /// Blocks the caller, polling every 1 ms, until CreateMainUI has set both fields; returns
        /// true in every case.
        /// </summary>
        public bool LoadUI()
        {
            while (hidObj == null || hidType == null)
                Thread.Sleep(1);
            try
            {
                MethodInfo method = hidType.GetMethod("OnOpenUI");
                // OnOpenUI is looked up by name and must return a Form; a missing method or a
                // failed call lands in the catch, which shows a message box.
                uiForm = (Form)method.Invoke(hidObj, new object[] { true });
                if (uiForm != null)
                {
                    // Strips the window frame and docks the form to fill, so it can sit inside
                    // another control.
                    uiForm.FormBorderStyle = FormBorderStyle.None;
                    uiForm.ControlBox = false;
                    uiForm.MaximizeBox = false;
                    uiForm.MinimizeBox = false;
                    uiForm.ShowIcon = false;
                    uiForm.StartPosition = FormStartPosition.Manual;
                    uiForm.Dock = DockStyle.Fill;
                    uiForm.Location = new System.Drawing.Point(0, 0);
   
                    if (CallbackOnUIComplete != null)
                    {
                        Debug.WriteLine("CallbackOnUIComplete");
                        CallbackOnUIComplete(this);
                    }
                }
            }
            catch
            {
                MessageBox.Show("OnOpenUI error");
            }
            return true;
        }

        /// <summary>
        /// Close the current UI
        /// </summary>
        /// <returns></returns>
        public bool CloseUI()
        {            
            // Returns false without stopping the timer if hidType was never set.
            if (hidType == null)
                return false;

            m_checkHidTimer.Stop();

            // Closing reuses OnOpenUI with false; OnCloseUI is only used by CheckCloseUI.
            MethodInfo method = hidType.GetMethod("OnOpenUI");
            if (uiForm != null)
            {
                uiForm.Hide();
                uiForm.MdiParent = null;
                if (hidObj != null)
                    method.Invoke(hidObj, new object[] { false });
                // Cleared so that a later LoadUI creates the form again.
                uiForm = null;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Check to close the current UI
        /// </summary>
        /// <returns></returns>
        public bool CheckCloseUI()
        {
            bool ret = false;
            if (hidObj != null)
            {
                // Asks the App.dll object whether its UI may close; the result is false when no
                // object exists.
                MethodInfo method = hidType.GetMethod("OnCloseUI");
                if (hidObj != null)
                {
                    ret = (bool)method.Invoke(hidObj, null);
                }
            }            
            return ret;
        }
        /// <summary>
        /// Load the UI
        /// </summary>
        public void LoadDevice()
        {
            // Does nothing once the App.dll object exists.
            if (hidObj == null)
            {
                Debug.WriteLine("CreateMainUI");
                hidTrhead = new Thread(new ParameterizedThreadStart(this.CreateMainUI));
                // The App.dll object is created on this thread, and WinForms controls need a
                // single-threaded apartment.
                hidTrhead.SetApartmentState(ApartmentState.STA);
                // Passes this instance; CreateMainUI writes hidType and hidObj onto the object it
                // receives.
                hidTrhead.Start(this);
            }
        }

        /// <summary>
        /// Create a UI by inherit the Windows.Form
        /// </summary>
        public void CreateMainUI(object obj)
        {
            DeviceInfo hidInfo = (DeviceInfo)obj;
            string strdevName = hidInfo.ProductName;
            string strDllPath;
            string strFrameProcess;

            if (hidInfo.ProductName.Contains("_"))
            {
                // Everything from the first underscore on is dropped, so a name "X_2" loads
                // CurrentFolder + "X\App.dll".
                int sIndex = strdevName.IndexOf("_");
                strdevName = strdevName.Remove(sIndex);
            }

            strDllPath = Commdefines.CurrentFolder +strdevName;
            strDllPath = strDllPath + "\\App.dll";
            strFrameProcess = "App.FrameProcess";

            Debug.WriteLine("Ori path = " + strDllPath);
            try
            {
                // The runtime looks for App.dll's own config beside the path it is given, so the
                // path gets this system's separator.
                Assembly assemFrame = Assembly.LoadFile(strDllPath.Replace('\\', Path.DirectorySeparatorChar));
                // GetType returns null for a missing type, and the FullName access below then
                // throws into the catch.
                Type typeFrame = assemFrame.GetType(strFrameProcess);
                hidInfo.hidType = typeFrame;
                hidInfo.hidObj = assemFrame.CreateInstance(typeFrame.FullName, true);
            }
            catch(Exception ex)
            {
                // On any failure the exception text is shown and hidObj stays null, so
                // OnCheckHidTimer never calls LoadUI.
                MessageBox.Show(ex.ToString());
            }
        }

    }
}
