/*
 * Runs the HID side of the framework against a simulated device and checks the text lines that
 * device logs ("slot=N SetFeature ...", "Callback", "Write", "Echo") for report bytes, checksums
 * and order. Each test starts the frame, triggers a send or a device-side event, and waits on a
 * predicate over the log. Profile XML is then reloaded from disk to compare saved values with what
 * reached the device. Tests that plug a mouse or withhold echoes undo that in a finally block, so
 * the next test starts from the same device state.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using Framewrok;
using Framewrok.Hid;
using Framewrok.Hid.Struct_T95U;
using Xunit;

namespace Tests
{
    public class FrameTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so Frame.Start runs before every test.
        /// </summary>
        public FrameTests()
        {
            Frame.Start();
        }

        static string[] Bytes(string line)
        {
            // The offset 12 is the length of " SetFeature ", so the result starts at the first
            // byte: "slot=0 SetFeature 00 04 01" gives ["00", "04", "01"].
            return line.Substring(line.IndexOf(" SetFeature ", StringComparison.Ordinal) + 12).Split(' ');
        }

        static XmlDocument CurrentProfile()
        {
            // Loading first refreshes CurProfileName, so the file opened below is the profile that
            // is current now.
            HidProcess.useData_T95U.Load();
            XmlDocument doc = new XmlDocument();
            doc.Load(Path.Combine(StructDefine_T95U.ProfilePath, HidProcess.useData_T95U.CurProfileName + ".xml"));
            return doc;
        }

        [Fact]
        public void DevicePluggedInAtStartReachesDeviceList()
        {
            Assert.True(FormFrame.m_devList.GetDevInfo(0).plugIn);
            Assert.False(FormFrame.m_devList.GetDevInfo(1).plugIn);
            Assert.Equal(0, FormFrame.m_CurrentDevice);
            // The first two open notifications for slot 0 must carry IDs 1 and 2, in that order.
            string[] opened = Device.Lines().Where(l => l.Contains("slot=0 Notify bOpen=1")).Take(2).ToArray();
            Assert.Contains("ID=1 ", opened[0]);
            Assert.Contains("ID=2 ", opened[1]);
        }

        [Fact]
        public void LedColourReachesDeviceAsNineByteReport()
        {
            // The predicate ends the wait once a 00 04 report for slot 0 has been logged.
            string[] lines = Frame.SendToHid(0x1421, 0, 0, l => l.Any(x => x.Contains("slot=0 SetFeature 00 04")));
            string[] b = Bytes(lines.First(x => x.Contains("slot=0 SetFeature 00 04")));
            Assert.Equal(9, b.Length);
            // Every byte after the leading 00 is summed, and the low byte of the sum must be 0xFF;
            // a sum of 0x1FF passes, 0x200 fails.
            Assert.Equal(0xFF, b.Skip(1).Sum(x => Convert.ToInt32(x, 16)) & 0xFF);

            XmlNode lighting = CurrentProfile().SelectSingleNode("Profile/Lighting");
            int sel = int.Parse(lighting["SelColor"].InnerText);
            // The colour is stored as a Win32 COLORREF integer, and SelColor picks which
            // CircleColor_n entry is in use.
            System.Drawing.Color colour = System.Drawing.ColorTranslator.FromWin32(int.Parse(lighting["CircleColor_" + sel].InnerText));
            Assert.Equal(new[] { colour.R, colour.G, colour.B }, b.Skip(4).Take(3).Select(x => Convert.ToByte(x, 16)));
        }

        [Fact]
        public void KeyMatrixWriteCompletesAfterItsEcho()
        {
            // The wait ends only when the 30 0B echo has arrived and the newest line is again a
            // SetFeature, so the write went on after the echo.
            string[] lines = Frame.SendToHid(0x1414, 0, 0, l => l.Any(x => x.Contains("slot=0 Callback 30 0B")) && l.Last().Contains("SetFeature"));
            int header = Array.FindIndex(lines, x => x.Contains("slot=0 SetFeature 00 0B"));
            Assert.True(header >= 0);
            // The header must be followed at once by exactly eight Write lines.
            Assert.Equal(8, lines.Skip(header + 1).TakeWhile(x => x.Contains(" Write ")).Count());
            Assert.Contains(lines.Skip(header), x => x.Contains("slot=0 Callback 30 0B"));
        }

        [Fact]
        public void KeyMatrixWriteReturnsWhenTheEchoNeverComes()
        {
            // The device is told to withhold the echo; the finally block turns echoes back on even
            // if an assertion fails.
            Device.Send("noecho 0 1");
            try
            {
                Ui.Run(() => Assert.True(Ui.Pump(() => Device.Lines().Any(l => l.Contains("slot=0 Control noecho 0 1")))));
                string[] lines = null;
                // The write runs on a background thread so a hang ends at Join(15000) rather than
                // blocking the test, and cannot keep the process alive.
                System.Threading.Thread write = new System.Threading.Thread(() => lines = Frame.SendToHid(0x1414, 0, 0,
                    l => l.SkipWhile(x => !x.Contains("slot=0 SetFeature 00 0B")).Any(x => x.Contains("slot=0 SetFeature 00 02 01")))) { IsBackground = true };
                write.Start();
                bool returned = write.Join(15000);
                if (!returned)
                    Device.Send("report 0 30 0B 00 FF");   // the late echo frees the UI thread
                Assert.True(returned);
                Assert.Contains(lines, x => x.Contains("slot=0 Echo withheld 30 0B"));
            }
            finally
            {
                Device.Send("noecho 0 0");
            }
        }

        [Fact]
        public void MouseReportsCarryTheirChecksumAndAColourShownTwiceIsSaved()
        {
            Ui.Run(() =>
            {
                // Its UI is not here: the loader's box that says so is closed.
                Device.Send("plug 4");
                Form box = null;
                // The wait needs both slot 4 connected and the loader's MessageBoxForm open; box
                // is assigned inside the condition.
                Assert.True(Ui.Pump(() => FormFrame.bConnectDevice[4] && (box = FrameJobTests.OpenForms().FirstOrDefault(f => f.GetType().Name == "MessageBoxForm")) != null));
                // BeginInvoke runs Close on the thread that owns the box.
                box.BeginInvoke(new MethodInvoker(box.Close));
                Assert.True(Ui.Pump(() => !FrameJobTests.OpenForms().Contains(box)));
            });
            try
            {
                UsbDriver mouse = FormFrame.m_MainHID.detecHid.m_hidInfo[4].m_UsbDriver;
                int before = Device.Lines().Length;
                mouse.SetDeviceAPmode_MQ0G3();
                Assert.Equal(0xFF, Bytes(Device.Lines().Skip(before).First(x => x.Contains("slot=4 SetFeature 00 14"))).Skip(1).Sum(x => Convert.ToInt32(x, 16)) & 0xFF);

                before = Device.Lines().Length;
                // The same colour is set twice; the test then expects a 00 04 report for 01 02 03
                // ending in 01 within 3000 ms.
                mouse.SetColor_MQ0G3(1, 2, 3);
                mouse.SetColor_MQ0G3(1, 2, 3);
                Ui.Run(() => Assert.True(Ui.Pump(() => Device.Lines().Skip(before).Any(x => x.Contains("slot=4 SetFeature 00 04 00 00 01 02 03 01")), 3000)));
            }
            finally
            {
                // Unplugging and waiting until slot 4 reads as disconnected keeps later tests free
                // of the mouse.
                Device.Send("unplug 4");
                Ui.Run(() => Ui.Pump(() => !FormFrame.bConnectDevice[4]));
            }
        }

        [Fact]
        public void GameModeKeyOnDeviceIsWrittenToProfile()
        {
            // Each value is the opposite of the last, so the UI's reload after the HID side has
            // saved the profile tells that the report was handled.
            bool current = App.Main_Control.ca_Setting.currentProfileData.settingData.bGamemode;
            // Toggling to the opposite value and then back leaves the profile as it was found.
            foreach (bool value in new[] { !current, current })
            {
                Device.Send("gamemode 0 " + (value ? "1" : "0"));
                Ui.Run(() => Assert.True(Ui.Pump(() => App.Main_Control.ca_Setting.currentProfileData.settingData.bGamemode == value)));
                // bool.ToString gives "True" or "False", the form the HID side writes.
                Assert.Equal(value.ToString(), CurrentProfile().SelectSingleNode("Profile/Setting/GameMode").InnerText);
            }
        }

        [Fact]
        public void ProfileSetToNewFileStartsFromDefaults()
        {
            ProfileData_T95U profile = new ProfileData_T95U();
            profile.FullFilePathName = Path.Combine(Device.Folder, "old.xml");
            profile.settingData.sleepMin = 7;
            profile.Save();
            // A path with no file behind it must reset the settings, so the 7 just saved does not
            // carry over.
            profile.FullFilePathName = Path.Combine(Device.Folder, "new.xml");
            Assert.Equal(0, profile.settingData.sleepMin);
        }

        [Fact]
        public void ProfileKeyWithModifierIsSavedAsItsLowByte()
        {
            ProfileData_T95U profile = new ProfileData_T95U();
            profile.FullFilePathName = Path.Combine(Device.Folder, "keys.xml");
            // Keys.Shift | Keys.A is 0x10041; after the save and reload only the low byte, 0x41
            // (Keys.A), remains.
            profile.btnKeys[0] = new StructDefine_T95U.KeyboardKey(System.Windows.Forms.Keys.Shift | System.Windows.Forms.Keys.A);
            profile.Save();
            profile.LoadProfile();
            Assert.Equal(System.Windows.Forms.Keys.A, ((StructDefine_T95U.KeyboardKey)profile.btnKeys[0]).map);
        }
    }
}
