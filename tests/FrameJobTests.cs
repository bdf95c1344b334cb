using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using App;
using Framewrok;
using Framewrok.Hid;
using Framewrok.Popup;
using Framewrok.Tools;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The frame's own jobs: devices coming and going, LED sync, device-side keys, the window, the
    /// tray, a second start and the session's end.
    /// </summary>
    public class FrameJobTests
    {
        public FrameJobTests()
        {
            Frame.Start();
        }

        static T Field<T>(object owner, string name)
        {
            return (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public).GetValue(owner);
        }

        static void Raise(Control control, string handler, MouseEventArgs e)
        {
            typeof(Control).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { e });
        }

        /// <summary>
        /// A click on one of the bitmap buttons: the frame's act on mouse up, the App's on click.
        /// </summary>
        static void Click(object owner, string button)
        {
            foreach (string handler in new[] { "OnMouseUp", "OnMouseClick" })
                Raise(Field<Control>(owner, button), handler, new MouseEventArgs(MouseButtons.Left, 1, 1, 1, 0));
        }

        /// <summary>
        /// An entry of the tray icon's menu: 0 Open, 1 Exit.
        /// </summary>
        static void Tray(int item)
        {
            Field<ContextMenu>(FormFrame.m_MainHID.m_sysTray, "trayMenu").MenuItems[item].PerformClick();
        }

        /// <summary>
        /// A click on the tray icon: its Click and MouseClick, as the icon raises them.
        /// </summary>
        static void TrayClick(MouseButtons button)
        {
            NotifyIcon icon = Field<NotifyIcon>(FormFrame.m_MainHID.m_sysTray, "trayIcon");
            foreach (string handler in new[] { "OnClick", "OnMouseClick" })
                typeof(NotifyIcon).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(icon, new object[] { new MouseEventArgs(button, 1, 0, 0, 0) });
        }

        static bool Docked()
        {
            Form ui = FormFrame.m_devList.GetDevInfo(0).uiForm;
            return ui is Main_Control && ui.Visible && ui.MdiParent == Frame.Form && Frame.Form.Visible;
        }

        static Main_Control Ui95()
        {
            return (Main_Control)FormFrame.m_devList.GetDevInfo(0).uiForm;
        }

        /// <summary>
        /// Device log lines written after the given count, of one slot and command byte.
        /// </summary>
        static string[] Sent(int from, int slot, string cmd)
        {
            return Device.Lines().Skip(from).Where(l => l.Contains("slot=" + slot + " SetFeature 00 " + cmd)).ToArray();
        }

        /// <summary>
        /// Plugs in the MK75, whose UI is no part of this project: loading its App.dll fails and the
        /// frame shows the exception in a message box on the loader thread, which is closed here.
        /// </summary>
        /// <summary>
        /// The open forms; the MK75's error box opens on the loader thread, which may change the
        /// list while it is read.
        /// </summary>
        internal static Form[] OpenForms()
        {
            while (true)
            {
                try { return Application.OpenForms.Cast<Form>().ToArray(); }
                catch (InvalidOperationException) { }
            }
        }

        static void PlugMK75()
        {
            Device.Send("plug 1");
            Form box = null;
            Assert.True(Ui.Pump(() => (box = OpenForms().FirstOrDefault(f => f.GetType().Name == "MessageBoxForm")) != null));
            Assert.Contains("Exception", Field<string>(box, "msgbox_text"));
            box.BeginInvoke(new MethodInvoker(box.Close));
            Assert.True(Ui.Pump(() => FormFrame.bConnectDevice[1] && !OpenForms().Contains(box)));
        }

        static void UnplugMK75()
        {
            Device.Send("unplug 1");
            Assert.True(Ui.Pump(() => !FormFrame.bConnectDevice[1]));
        }

        [Fact]
        public void UnplugBringsTheNoDeviceDialogAndPlugClosesIt()
        {
            Ui.Run(() =>
            {
                bool whileOut = false;
                Ui.WhenShown<NoDeviceDlg>(dlg =>
                {
                    whileOut = FormFrame.m_CurrentDevice == -1 && !FormFrame.bConnectDevice[0] && !Frame.Form.Visible && FormFrame.m_devList.GetDevInfo(0).uiForm == null;
                    Device.Send("plug 0");
                    Ui.Pump(() => !dlg.Visible);
                });
                Device.Send("unplug 0");
                Assert.True(Ui.Pump(() => whileOut && Frame.Form.noDeviceDlg == null && FormFrame.m_CurrentDevice == 0));

                // The UI shows when it is opened again, with the plugged-in model's button only.
                Tray(0);
                Assert.True(Ui.Pump(Docked));
                Assert.True(Field<Control>(Frame.Form, "m_DevKbBtn").Visible);
                Assert.False(Field<Control>(Frame.Form, "m_DevKbBtn_T99U").Visible);
            });
        }

        [Fact]
        public void NoDeviceDialogClosesWithItsButtonAndTheTrayOpensItAgain()
        {
            Ui.Run(() =>
            {
                Ui.WhenShown<NoDeviceDlg>(dlg => Click(dlg, "m_CloseBtn"));
                Device.Send("unplug 0");
                Assert.True(Ui.Pump(() => !FormFrame.bConnectDevice[0] && Frame.Form.noDeviceDlg == null));

                // Opened from the tray with no device, the dialog shows again; closed, the tray
                // can open the UI once the keyboard is back.
                NoDeviceDlg shown = null;
                Ui.WhenShown<NoDeviceDlg>(dlg => { shown = dlg; Click(dlg, "m_CloseBtn"); });
                Tray(0);
                Assert.True(Ui.Pump(() => shown != null && Frame.Form.noDeviceDlg == null && !FormFrame.bOpenUIing));
                Assert.False(Frame.Form.Visible);

                Device.Send("plug 0");
                Assert.True(Ui.Pump(() => FormFrame.bConnectDevice[0]));
                Tray(0);
                Assert.True(Ui.Pump(Docked));
            });
        }

        [Fact]
        public void SecondModelShowsItsButtonWhileTheMK95StaysCurrent()
        {
            Ui.Run(() =>
            {
                Main_Control ui = Ui95();
                PlugMK75();
                Assert.True(Field<Control>(Frame.Form, "m_DevKbBtn").Visible && Field<Control>(Frame.Form, "m_DevKbBtn_T99U").Visible);
                Assert.Equal(0, FormFrame.m_CurrentDevice);
                Assert.Null(FormFrame.m_devList.GetDevInfo(1).hidObj);

                // The current device's own button changes nothing.
                Click(Frame.Form, "m_DevKbBtn");
                Ui.Pump(() => false, 300);
                Assert.Same(ui, Ui95());
                Assert.True(Docked());

                UnplugMK75();
                Assert.Equal(0, FormFrame.m_CurrentDevice);
                Assert.Same(ui, Ui95());
            });
        }

        [Fact]
        public void SyncButtonLightsEveryDeviceAlikeUntilItIsTurnedOff()
        {
            Ui.Run(() =>
            {
                Control sync = Field<Control>(Frame.Form, "m_SyncBtn");
                Framewrok.Tools.BitmapBtn kb = Field<Framewrok.Tools.BitmapBtn>(Frame.Form, "m_DevKbBtn");
                Assert.Same(sync, Frame.Form.GetChildAtPoint(new Point(sync.Left + sync.Width / 2, sync.Top + sync.Height / 2)));
                // An animated effect, so the lighting page follows the sync position.
                Main_Control.ca_Setting.currentProfileData.lightData.effMode = App.Struct.LightingData.EffectModeKind.Breathing;
                Main_Control.ca_Setting.currentProfileData.lightData.effColorType = App.Struct.LightingData.EffectColorType.OneColor;
                Main_Control.ca_Setting.currentProfileData.Save();

                Color normal = ((Bitmap)kb.BmpNormal).GetPixel(32, 32);
                int from = Device.Lines().Length;
                Click(Frame.Form, "m_SyncBtn");
                Assert.True(Ui.Pump(() => Sent(from, 0, "40").Length > 0 && Sent(from, 0, "41").Length > 0 && Sent(from, 0, "42").Length > 3));
                Assert.True(Main_Control.ca_Setting.m_profileManage.useData.bCurSync);
                Assert.True(new CommonData().bSync);
                Assert.NotEqual(normal, ((Bitmap)kb.BmpNormal).GetPixel(32, 32));   // the sync look
                int position = Field<int>(Ui95().pnlLighting, "m_iDisplayIndex");
                Assert.True(Ui.Pump(() => Field<int>(Ui95().pnlLighting, "m_iDisplayIndex") != position));

                // A device plugged in meanwhile joins the sync.
                int plugged = Device.Lines().Length;
                PlugMK75();
                Assert.True(Ui.Pump(() => Sent(plugged, 1, "40").Length > 0 && Sent(plugged, 1, "41").Length > 0 && Sent(plugged, 1, "42").Length > 0));

                // Off: the position stops and each device gets its own profile's colour and effect back.
                int off = Device.Lines().Length;
                Click(Frame.Form, "m_SyncBtn");
                Assert.True(Ui.Pump(() => Sent(off, 0, "03").Length > 0 && Sent(off, 1, "03").Length > 0));
                int stopped = Device.Lines().Length;
                Ui.Pump(() => false, 200);
                Assert.Empty(Sent(stopped, 0, "42"));
                Assert.False(Main_Control.ca_Setting.m_profileManage.useData.bCurSync);
                Assert.False(new CommonData().bSync);
                Assert.Equal(normal, ((Bitmap)kb.BmpNormal).GetPixel(32, 32));
                Assert.Equal("02", Sent(off, 0, "03")[0].Split(' ')[5]);   // Breathing, as the profile says
                UnplugMK75();
            });
        }

        [Fact]
        public void WindowDragsByItsTopLogoOpensTheSiteAndCloseHidesIt()
        {
            Ui.Run(() =>
            {
                // Dragged with the mouse by the top band, where the docked UI lies: the first move
                // anchors, then the frame, the UI with it, follows the pointer on every other move.
                Point start = Frame.Form.Location;
                Point docked = Ui95().PointToScreen(Point.Empty);
                Point from = Frame.Form.PointToScreen(new Point(800, 40));
                Input.MoveTo(from);
                Input.LeftButton(true);
                for (int i = 0; i <= 10; i++)
                    Input.MoveTo(new Point(from.X + 1 + 10 * i, from.Y + 1 + 5 * i));
                Input.LeftButton(false);
                Assert.InRange(Frame.Form.Location.X - start.X, 90, 100);
                Assert.InRange(Frame.Form.Location.Y - start.Y, 45, 50);
                Assert.Equal(new Size(Frame.Form.Location.X - start.X, Frame.Form.Location.Y - start.Y), new Size(Ui95().PointToScreen(Point.Empty)) - new Size(docked));
                Frame.Form.Location = start;

                string log = Path.Combine(Device.Folder, "explorer.log");
                Environment.SetEnvironmentVariable("EXPLORER_LOG", log);
                Environment.SetEnvironmentVariable("PATH", AppDomain.CurrentDomain.BaseDirectory + ":" + Environment.GetEnvironmentVariable("PATH"));
                Click(Frame.Form, "m_LogoBtn");
                Assert.True(Ui.Pump(() => File.Exists(log) && File.ReadAllText(log).Contains("explorer https://www.vendor.example")));

                Main_Control ui = Ui95();
                Click(Frame.Form, "m_CloseBtn");
                Assert.True(ui.IsDisposed && FormFrame.m_devList.GetDevInfo(0).uiForm == null && !Frame.Form.Visible);
                Tray(0);
                Assert.True(Ui.Pump(Docked));
            });
        }

        [Fact]
        public void DeviceKeysShowInTheUiAtOnce()
        {
            Ui.Run(() =>
            {
                Main_Control ui = Ui95();
                ProfilePanel profile = Field<ProfilePanel>(ui, "pnlProfile");
                bool gameMode = !profile.m_btnGameMode.IsSelected;
                Device.Send("gamemode 0 " + (gameMode ? 1 : 0));
                Assert.True(Ui.Pump(() => profile.m_btnGameMode.IsSelected == gameMode));

                // Win lock shows in the settings dialog, open meanwhile.
                bool lockWin = !Main_Control.ca_Setting.currentProfileData.settingData.bLockWin;
                bool shown = false;
                Ui.WhenShown<App.Popup.SettingDlg>(dlg =>
                {
                    // What the dialog posts as it opens is handled first: the HID side and the
                    // keyboard's report both rewrite the profile file.
                    Ui.Pump(() => false, 300);
                    Device.Send("winlock 0 " + (lockWin ? 1 : 0));
                    shown = Ui.Pump(() => dlg.m_btnLockWinKey.IsSelected == lockWin);
                    dlg.Close();
                });
                Click(ui, "m_btnSetting");
                Assert.True(shown);

                // The lighting hotkey: brightness 2 of 4, green, Breathing, speed 1.
                Device.Send("hotkey 0 2 3 2 1");
                Assert.True(Ui.Pump(() => Field<App.Tools.PngHSliderBar>(ui.pnlLighting, "m_SdBrightness").Value == 50
                    && Field<App.Tools.PngHSliderBar>(ui.pnlLighting, "m_SdTempo").Value == 4
                    && Main_Control.ca_Setting.currentProfileData.lightData.RectColor.ToArgb() == Color.FromArgb(0, 255, 0).ToArgb()));
            });
        }

        [Fact]
        public void TrayOpenShowsTheHiddenFrame()
        {
            Ui.Run(() =>
            {
                FormFrame.RunHIDMessage(0x1401, 0, 0);   // WM_CLOSE_UI, as the App's close posts it
                Assert.True(Ui.Pump(() => !Frame.Form.Visible));
                Assert.True(Field<NotifyIcon>(FormFrame.m_MainHID.m_sysTray, "trayIcon").Visible);
                Tray(0);
                Assert.True(Ui.Pump(Docked));

                // A right click on the icon only brings its menu; a left click opens.
                FormFrame.RunHIDMessage(0x1401, 0, 0);
                Assert.True(Ui.Pump(() => !Frame.Form.Visible));
                TrayClick(MouseButtons.Right);
                Ui.Pump(() => false, 300);
                Assert.False(Frame.Form.Visible);
                TrayClick(MouseButtons.Left);
                Assert.True(Ui.Pump(Docked));
            });
        }

        [Fact]
        public void SecondStartShowsTheRunningFrameUnlessHidden()
        {
            Ui.Run(() =>
            {
                MethodInfo main = typeof(FormFrame).Assembly.GetType("Framewrok.Program").GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static);
                using (new Mutex(true, Commdefines.FRAME_NAME))
                {
                    Click(Frame.Form, "m_CloseBtn");
                    main.Invoke(null, new object[] { new[] { "-hide" } });
                    Ui.Pump(() => false, 300);
                    Assert.False(Frame.Form.Visible);
                    main.Invoke(null, new object[] { new string[0] });
                    Assert.True(Ui.Pump(Docked));
                }
            });
        }

        [Fact]
        public void SessionEndStopsSyncAndRestoresTheLighting()
        {
            Ui.Run(() =>
            {
                int from = Device.Lines().Length;
                Click(Frame.Form, "m_SyncBtn");
                Assert.True(Ui.Pump(() => Sent(from, 0, "42").Length > 1));
            });
            string[] lines = Frame.SendToHid(0x0011, 0, 0, l => l.Any(x => x.Contains("slot=0 SetFeature 00 03")));   // WM_QUERYENDSESSION
            Assert.Contains(lines, x => x.Contains("slot=0 SetFeature 00 04"));
            Ui.Run(() =>
            {
                int stopped = Device.Lines().Length;
                Ui.Pump(() => false, 200);
                Assert.Empty(Sent(stopped, 0, "42"));
                Click(Frame.Form, "m_SyncBtn");
                Assert.False(HidProcess.commData.bSync);
                // The UI saves the sync's end before the next device report can reach use.ini.
                Assert.True(Ui.Pump(() => !Main_Control.ca_Setting.m_profileManage.useData.bCurSync));
            });
        }

        [Fact]
        public void BitmapButtonShowsItsTextColoursForDisabledPressedAndSelected()
        {
            Ui.Run(() =>
            {
                Framewrok.Tools.BitmapBtn btn = new Framewrok.Tools.BitmapBtn { ForeColorDisable = Color.Gray, ForeColorMouseDown = Color.Yellow, ForeColorSelected = Color.Lime };
                btn.IsSelected = true;
                Assert.Equal(Color.Lime, btn.ForeColor);
                Raise(btn, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 1, 1, 0));
                Assert.Equal(Color.Yellow, btn.ForeColor);
                btn.IsDisabled = true;
                Assert.Equal(Color.Gray, btn.ForeColor);
                btn.Dispose();
            });
        }

        [Fact]
        public void FirstRunStartsWithTheDefaultSyncLighting()
        {
            Ui.Run(() =>
            {
                string file = Commdefines.CommFolder + "use.ini";
                string kept = File.ReadAllText(file);
                File.Delete(file);
                try
                {
                    CommonData data = new CommonData();
                    Assert.Equal(CommonData.EffectModeKind.Static, data.effMode);
                    Assert.Equal(100, data.iBrightness);
                    Assert.Equal(Color.FromArgb(255, 0, 0).ToArgb(), data.color.ToArgb());
                }
                finally
                {
                    File.WriteAllText(file, kept);
                }
            });
        }
    }
}
