/*
 * xUnit tests of the MK95 UI docked in the frame, which the constructor starts once for the whole
 * run through Frame.Start. Most checks run inside Ui.Run and wait on conditions with Ui.Pump. They
 * cover the docked Main_Control and its profile panel, closing and reopening the UI, CommonData
 * defaults in a fresh folder, and a reload of the profile after a posted notice. Every test shares
 * one frame and the same profile files, so a change made by one test, such as the LockWin value,
 * is still there in later tests.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using App;
using Framewrok;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The MK95 UI as the frame loads it: App.FrameProcess.OnOpenUI(true), docked in the frame.
    /// </summary>
    public class AppTests
    {
        public AppTests()
        {
            Frame.Start();
        }

        static Main_Control Docked()
        {
            // Slot 0 holds the simulated MK95; the cast throws if its UI is not a Main_Control.
            return (Main_Control)FormFrame.m_devList.GetDevInfo(0).uiForm;
        }

        [Fact]
        public void OpensDockedWithItsPanelsFilledFromTheCurrentProfile()
        {
            Ui.Run(() =>
            {
                Main_Control main = Docked();
                Assert.Same(Frame.Form, main.MdiParent);
                Assert.True(main.Visible && main.pnlLighting.Visible);

                string current = Main_Control.ca_Setting.m_profileManage.useData.CurProfileName;
                Assert.EndsWith(current + ".xml", Main_Control.ca_Setting.currentProfileData.FullFilePathName.Replace('\\', '/'));
                // Every non-empty profile name must appear as the text of some control of the
                // single ProfilePanel.
                string[] texts = main.Controls.OfType<ProfilePanel>().Single().Controls.Cast<Control>().Select(c => c.Text).ToArray();
                Assert.All(Main_Control.ca_Setting.m_profileManage.useData.TotalProfileName.Where(n => !string.IsNullOrEmpty(n)), name => Assert.Contains(name, texts));
            });
        }

        [Fact]
        public void OnCloseUIClosesTheUiAndTheFrameOpensItAgain()
        {
            Ui.Run(() =>
            {
                DeviceInfo devinfo = FormFrame.m_devList.GetDevInfo(0);
                Main_Control main = Docked();
                ((FrameProcess)devinfo.hidObj).OnCloseUI();
                Assert.True(main.IsDisposed);

                // The slot's UI is cleared and bShowUI is set before OnOpenUI(true); the pump then
                // waits for a visible Main_Control, which must be a new instance.
                devinfo.uiForm = null;
                FormFrame.m_MainHID.bShowUI = true;
                Frame.Form.OnOpenUI(true);
                Assert.True(Ui.Pump(() => devinfo.uiForm is Main_Control && devinfo.uiForm.Visible));
                Assert.NotSame(main, devinfo.uiForm);
            });
        }

        [Fact]
        public void FirstRunKeepsTheDefaultSettings()
        {
            // use.ini in a fresh folder, as on a first run.
            System.Reflection.FieldInfo folder = typeof(App.Struct.Commdefines).GetField("appFolder", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);
            object old = folder.GetValue(null);
            // The tick count gives a new folder each run, so no use.ini from an earlier run is
            // there.
            string fresh = Path.Combine(Device.Folder, "first" + System.DateTime.Now.Ticks) + "/";
            Directory.CreateDirectory(fresh);
            // The private static appFolder is swapped by reflection, and the finally block puts it
            // back even when an assertion fails.
            folder.SetValue(null, fresh);
            try
            {
                App.Struct.CommonData data = new App.Struct.CommonData();
                Assert.Equal(App.Struct.CommonData.EffectModeKind.Static, data.effMode);
                Assert.Equal(100, data.iBrightness);
                Assert.Equal(5, data.iTempo);
            }
            finally
            {
                folder.SetValue(null, old);
            }
        }

        [Fact]
        public void NoticePostedToMK95ReloadsTheProfile()
        {
            Ui.Run(() =>
            {
                string file = Main_Control.ca_Setting.currentProfileData.FullFilePathName;
                // The stored value is inverted so that a reload shows up as a change.
                bool lockWin = !Main_Control.ca_Setting.currentProfileData.settingData.bLockWin;
                XmlDocument doc = new XmlDocument();
                doc.Load(file);
                doc.SelectSingleNode("Profile/Setting/LockWin").InnerText = lockWin.ToString();
                doc.Save(file);

                Assert.True(FormFrame.RunUIMessage(5170, 0, 0, "MK95"));
                // The new value exists only in the file on disk, so a match shows the profile was
                // read again.
                Assert.True(Ui.Pump(() => Main_Control.ca_Setting.currentProfileData.settingData.bLockWin == lockWin));
            });
        }
    }
}
