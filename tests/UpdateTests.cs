using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using App.Popup;
using Framewrok;
using Framewrok.Hid;
using Framewrok.Tools;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The update jobs of the MK95, against the update server's stand-in (stubs/update/server.sh)
    /// serving a folder of this run, with the stand-ins of QUpdate.exe and of the zips' programs
    /// tracing to one file. QUpdate.exe is started by its bare name and found on PATH.
    /// </summary>
    public class UpdateTests : IDisposable
    {
        static readonly string Served = Path.Combine(Device.Folder, "served");
        static readonly string RequestLog = Path.Combine(Device.Folder, "requests.log");
        static readonly string Trace = Path.Combine(Device.Folder, "update-trace.log");
        Process m_server;
        string m_url, m_list;

        public UpdateTests()
        {
            Frame.Start();
            StartServer();
        }

        void StartServer()
        {
            string folder = AppDomain.CurrentDomain.BaseDirectory;
            if (!Environment.GetEnvironmentVariable("PATH").StartsWith(folder))
                Environment.SetEnvironmentVariable("PATH", folder + ":" + Environment.GetEnvironmentVariable("PATH"));
            Environment.SetEnvironmentVariable("UPDATE_TRACE", Trace);
            File.WriteAllText(Trace, "");
            File.WriteAllText(RequestLog, "");
            if (Directory.Exists(Served))
                Directory.Delete(Served, true);
            Directory.CreateDirectory(Served);

            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            m_server = Process.Start("sh", string.Format("\"{0}../../../../stubs/update/server.sh\" \"{1}\" {2} \"{3}\"", folder, Served, port, RequestLog));
            Assert.True(SpinWait.SpinUntil(() => { try { new TcpClient("127.0.0.1", port).Close(); return true; } catch (SocketException) { return false; } }, 10000));
            m_url = "http://127.0.0.1:" + port + "/";
            m_list = Setting.InnerText;
            Setting.InnerText = m_url + "list.csv";
        }

        /// <summary>
        /// Leaves the frame as it was: no update running, flags cleared, the UI docked.
        /// </summary>
        public void Dispose()
        {
            m_server.Kill();
            Ui.Run(() =>
            {
                Setting.InnerText = m_list;
                FormFrame.bupdate_FW = FormFrame.bupdate_SW = false;
                FormFrame.m_UpdateDevice = -1;
                Dev.installing = false;
                HidProcess.useData_T95U.Load();
                HidProcess.useData_T95U.bFWUpdate = HidProcess.useData_T95U.bSWUpdate = false;
                HidProcess.useData_T95U.Save();
                // The stand-ins of QUpdate.exe end by themselves.
                Ui.Pump(() => !new CommunicationWnd().FindQupdate());
                // A board a failed step left in its boot loader is plugged back.
                if (!FormFrame.bConnectDevice[0])
                {
                    Device.Send("plug 0");
                    Ui.Pump(() => FormFrame.bConnectDevice[0]);
                }
                if (Dev.uiForm == null)
                {
                    FormFrame.m_MainHID.bShowUI = true;
                    Frame.Form.OnOpenUI();
                    Ui.Pump(() => Dev.uiForm != null && Dev.uiForm.Visible);
                }
            });
        }

        static System.Xml.XmlNode Setting { get { return FormFrame.ca_Setting.xmlInfo.SelectSingleNode("root/UPDATE/LIST"); } }
        static DeviceInfo Dev { get { return FormFrame.m_devList.GetDevInfo(0); } }

        void List(string fwver, string swver)
        {
            File.WriteAllText(Path.Combine(Served, "list.csv"), string.Format("MK95,{0},{1}MK95_FwUpdate.zip,{2},{1}MK95_AP.zip\n", fwver, m_url, swver));
        }

        static void Serve(string zip)
        {
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "UpdateServer", zip), Path.Combine(Served, zip));
        }

        static int Requests(string file, int status)
        {
            return File.ReadAllLines(RequestLog).Count(l => l.Contains("GET /" + file + " ") && l.Contains("\" " + status + " "));
        }

        static bool Traced(string line)
        {
            return File.ReadAllLines(Trace).Any(l => l.EndsWith(line));
        }

        static Control Field(object owner, string name)
        {
            return (Control)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
        }

        static void Click(Control button)
        {
            typeof(Control).GetMethod("OnMouseClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(button, new object[] { new MouseEventArgs(MouseButtons.Left, 1, 1, 1, 0) });
        }

        /// <summary>
        /// Opens the settings dialog with the UI's Setting tab, as the user does, and hands its
        /// update button to the step, which closes the dialog.
        /// </summary>
        static void InSettings(Action<SettingDlg, Control> step)
        {
            Ui.WhenShown<SettingDlg>(dlg => step(dlg, Field(dlg, "m_btnUpdate")));
            Click(Field(Dev.uiForm, "m_btnSetting"));
        }

        /// <summary>
        /// The update button, confirmed with Yes: the App posts 5125 to the frame.
        /// </summary>
        static void UpdateNow()
        {
            Ui.WhenShown<App.Popup.WarnDlg>(warn => warn.DialogResult = DialogResult.OK);
            InSettings((dlg, update) => Click(update));
        }

        /// <summary>
        /// Runs the steps on the UI thread with a window captioned "QUpdate" up. The flash runs on
        /// the thread that reports the download; it is stopped while it waits for QUpdate's window
        /// to close, even when a step fails: RestartAP, next, would end this process. The restart is
        /// seen by running the program.
        /// </summary>
        static void WhileQUpdateHoldsTheRestart(Action steps)
        {
            DeviceInfo.OnEvtComplete frameCallback = Dev.CallbackOnDownloadSWComplete;
            Thread flash = null;
            Dev.CallbackOnDownloadSWComplete = d => { flash = Thread.CurrentThread; frameCallback(d); };
            Form qupdate = null;
            try
            {
                Ui.Run(() =>
                {
                    qupdate = new Form { Text = "QUpdate" };
                    qupdate.Show();
                    steps();
                });
            }
            finally
            {
                if (flash != null)
                {
                    flash.Abort();
                    flash.Join();
                }
                Dev.CallbackOnDownloadSWComplete = frameCallback;
                Ui.Run(() => qupdate.Close());
            }
        }

        [Fact]
        public void CheckAtSecondStartShowsUpdateButtonOnlyForNewerFirmware()
        {
            foreach (string fwver in new[] { "2", "1" })
            {
                List(fwver, "1.0.0");
                Ui.Run(() =>
                {
                    // A second start posts 5120 to the running frame, as Program.Main does.
                    int before = Requests("list.csv", 200);
                    CommunicationWnd comm = new CommunicationWnd();
                    Assert.True(comm.FindWnd(null, Framewrok.Commdefines.FRAME_NAME));
                    comm.PostMessage(5120u, 0, 0);
                    Assert.True(Ui.Pump(() => Requests("list.csv", 200) > before));

                    bool shown = false;
                    InSettings((dlg, update) => { shown = update.Enabled; dlg.Close(); });
                    Assert.Equal(fwver == "2", shown);
                });
            }
        }

        [Fact]
        public void FirmwareUpdateFlashesWithTheZipsFlasherAndClearsTheFlags()
        {
            List("2", "1.0.0");
            Serve("MK95_FwUpdate.zip");
            WhileQUpdateHoldsTheRestart(() =>
            {
                Assert.True(FormFrame.m_devList.DownloaadCSV());
                int before = Device.Lines().Length;
                // A flasher that writes much to its output (here Mono's call trace) is waited out.
                DeviceInfo.OnEvtComplete flash = Dev.CallbackOnDownloadSWComplete;
                Dev.CallbackOnDownloadSWComplete = d => { Environment.SetEnvironmentVariable("MONO_ENV_OPTIONS", "--trace"); flash(d); };
                UpdateNow();
                Ui.Pump(() => Traced("FwUpdate.exe /p /f"), 20000);
                Environment.SetEnvironmentVariable("MONO_ENV_OPTIONS", null);
                Assert.True(Ui.Pump(() => Traced("QUpdate.exe Complete"), 20000));
                Assert.Contains(Device.Lines().Skip(before), l => l.Contains("slot=0 SetFeature 00 02 "));
            });
            Assert.True(Traced("QUpdate.exe Hi 12") && Traced("FwUpdate.exe /p /f"));
            Assert.Equal(1, Requests("MK95_FwUpdate.zip", 200));
            HidProcess.useData_T95U.Load();
            Assert.False(HidProcess.useData_T95U.bFWUpdate);
            string link;
            DeviceList.Load_Fw_Link(out link);
            Assert.Equal(m_url + "MK95_FwUpdate.zip", link);
        }

        [Fact]
        public void BoardLeftInItsBootLoaderIsFlashedAgainFromTheSavedLink()
        {
            Serve("MK95_FwUpdate.zip");
            DeviceList.Save_Fw_Link(m_url + "MK95_FwUpdate.zip");
            HidProcess.useData_T95U.Load();
            HidProcess.useData_T95U.bBootMode = HidProcess.useData_T95U.bFWUpdate = true;
            HidProcess.useData_T95U.Save();
            WhileQUpdateHoldsTheRestart(() =>
            {
                // No: the no-device dialog, which the board closes when it is plugged again.
                bool closed = false;
                Ui.WhenShown<Framewrok.Popup.WarnDlg>(warn => { closed = Dev.uiForm == null && !FormFrame.bConnectDevice[0]; warn.Close(); });
                Ui.WhenShown<Framewrok.Popup.NoDeviceDlg>(dlg => Device.Send("plug 0"));
                Device.Send("boot 0");
                Assert.True(Ui.Pump(() => closed && FormFrame.bConnectDevice[0] && Frame.Form.noDeviceDlg == null));
                Assert.Equal(0, Requests("MK95_FwUpdate.zip", 200));

                // Yes: the saved link is downloaded and flashed, which brings the board back.
                Ui.WhenShown<Framewrok.Popup.WarnDlg>(warn => warn.DialogResult = DialogResult.OK);
                Device.Send("boot 0");
                Assert.True(Ui.Pump(() => Traced("QUpdate.exe Complete"), 20000));
                Assert.True(FormFrame.bConnectDevice[0]);
            });
            Assert.True(Traced("FwUpdate.exe /p /f"));
            Assert.Equal(1, Requests("MK95_FwUpdate.zip", 200));
            HidProcess.useData_T95U.Load();
            Assert.False(HidProcess.useData_T95U.bBootMode || HidProcess.useData_T95U.bFWUpdate);
        }

        [Fact]
        public void SoftwareUpdateRunsTheZipsInstaller()
        {
            List("1", "1.0.1");
            Serve("MK95_AP.zip");
            Ui.Run(() =>
            {
                Assert.True(FormFrame.m_devList.DownloaadCSV());
                UpdateNow();
                Assert.True(Ui.Pump(() => Traced("Setup.exe /silent /suppressmsgboxes"), 20000));
            });
            Assert.True(Traced("QUpdate.exe Hi 15") && Traced("QUpdate.exe Complete") && !Traced("FwUpdate.exe /p /f"));
            Assert.Equal(1, Requests("MK95_AP.zip", 200));
        }

        [Fact]
        public void FailedDownloadIsRetriedUntilTheZipIsThere()
        {
            Dev.SWLink = m_url + "MK95_AP.zip";
            Ui.Run(() =>
            {
                Dev.DownloadSW();
                Assert.True(Ui.Pump(() => Requests("MK95_AP.zip", 404) >= 2));
                Serve("MK95_AP.zip");
                Assert.True(Ui.Pump(() => Traced("Setup.exe /silent /suppressmsgboxes"), 20000));
            });
            Assert.Equal(1, Requests("MK95_AP.zip", 200));
        }
    }
}
