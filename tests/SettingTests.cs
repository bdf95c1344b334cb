/*
 * Drives the settings dialog and main window on the single UI thread of Ui.Run, then checks three
 * results: what reached the simulated keyboard's log, what was saved in the profile or use files,
 * and which page is visible. A dialog shown modally blocks the click that opens it, so each test
 * registers its answer with Ui.WhenShown before that click, and the answer runs inside the
 * dialog's modal loop. Values captured there are asserted only after the dialog has closed. Sent
 * filters logged feature reports by their hex prefix. Tests that toggle a switch first bring it to
 * a known state read from the current profile.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using App;
using App.Popup;
using App.Struct;
using App.Tools;
using Framewrok;
using Framewrok.Hid;
using Xunit;
using Commdefines = App.Struct.Commdefines;

namespace Tests
{
    public class SettingTests
    {
        public SettingTests()
        {
            // xUnit creates one instance per test, so this runs before every test method.
            Frame.Start();
        }

        /// <summary>
        /// These are properties rather than fields, so each access reads the current profile and
        /// page anew.
        /// </summary>
        static Control MacroPage { get { return UiUser.Get<Control>(UiUser.Main, "pnlMacro"); } }
        static SettingData Setting { get { return Main_Control.ca_Setting.currentProfileData.settingData; } }
        static LightingData Light { get { return Main_Control.ca_Setting.currentProfileData.lightData; } }

        /// <summary>
        /// Opens the settings dialog with its tab button, does the steps in it and closes it with
        /// its own Setting tab. Checks belong after it: the steps run inside its modal loop.
        /// </summary>
        static void InSettings(Action<SettingDlg> steps)
        {
            // The answer must be registered first, because the click on the next line does not
            // return until the dialog closes.
            Ui.WhenShown<SettingDlg>(dlg => { steps(dlg); UiUser.Click(dlg, "m_btnSetting"); });
            UiUser.Click(UiUser.Main, "m_btnSetting");
        }

        static string[] Sent(string[] lines, string command)
        {
            // For example, typing 30 minutes is expected to log a report that starts with "07 01
            // 1E", since 30 is 0x1E.
            return UiUser.Features(lines).Where(f => f.StartsWith(command)).ToArray();
        }

        [Fact]
        public void TabsShowTheirPageAndTheSettingsDialogReturnsOne()
        {
            Ui.Run(() =>
            {
                UiUser.Click(UiUser.Main, "m_btnMacro");
                Assert.True(MacroPage.Visible && !UiUser.Main.pnlLighting.Visible);
                UiUser.Click(UiUser.Main, "m_btnLighting");
                Assert.True(UiUser.Main.pnlLighting.Visible && !MacroPage.Visible);

                Point at = Point.Empty;
                // Clicking a tab inside the dialog closes it and switches the main window to that
                // page.
                Ui.WhenShown<SettingDlg>(dlg => { at = dlg.Location; UiUser.Click(dlg, "m_btnMacro"); });
                UiUser.Click(UiUser.Main, "m_btnSetting");
                // The dialog is expected at the main window's client origin in screen coordinates.
                Assert.Equal(UiUser.Main.PointToScreen(Point.Empty), at);
                Assert.True(MacroPage.Visible);

                // Closing through the dialog's own Setting tab must leave the page that was
                // already shown.
                InSettings(dlg => { });
                Assert.True(MacroPage.Visible);

                Ui.WhenShown<SettingDlg>(dlg => UiUser.Click(dlg, "m_btnLighting"));
                UiUser.Click(UiUser.Main, "m_btnSetting");
                Assert.True(UiUser.Main.pnlLighting.Visible);
            });
        }

        [Fact]
        public void LedSleepMinutesReachTheKeyboardAndMistakesAreRefused()
        {
            Ui.Run(() =>
            {
                string[] typed = null, emptied = null, over = null;
                bool letterRefused = false;
                InSettings(dlg =>
                {
                    TextBox box = UiUser.Get<BitmapEdit>(dlg, "m_BtnEdit").txtEdit;
                    typed = UiUser.Logged(() => box.Text = "30", l => Sent(l, "07 01 1E").Any());
                    KeyPressEventArgs letter = new KeyPressEventArgs('a');
                    // A letter is offered straight to the key-press handler, and the handler
                    // refuses it by setting Handled.
                    UiUser.Raise(box, "OnKeyPress", letter);
                    letterRefused = letter.Handled;
                    // This predicate pumps messages for 300 ms and then accepts, so the log covers
                    // that whole window and must hold no report starting with "07" for empty text.
                    emptied = UiUser.Logged(() => box.Text = "", l => { Ui.Pump(() => false, 300); return true; });
                    // 300 minutes is beyond one byte, and the test expects it to be sent as FF.
                    over = UiUser.Logged(() => box.Text = "300", l => Sent(l, "07 01 FF").Any());
                    // Setting the box back to 0 is what the profile check below reads.
                    box.Text = "0";
                });
                Assert.NotEmpty(Sent(typed, "07 01 1E"));
                Assert.True(letterRefused);
                Assert.Empty(Sent(emptied, "07"));
                Assert.NotEmpty(Sent(over, "07 01 FF"));
                Assert.Equal("0", UiUser.Profile(UiUser.Cur, "Setting/LedSleepMin"));
            });
        }

        [Fact]
        public void QuickModeAndEachKeyLockReachTheirByteOfTheKeyboardMode()
        {
            Ui.Run(() =>
            {
                // The locks by their byte in the keyboard-mode report (after game mode).
                string[] locks = { "m_btnLockWinKey", "m_btnLockLShift", "m_btnLockTab", "m_btnLockApp", "m_btnLockAlt" };
                // These profile nodes are listed in the same order as the lock buttons above.
                string[] nodes = { "LockWin", "LockLShift", "LockTab", "LockApp", "LockAlt" };
                // The two extra slots hold quick mode turned on and then off; the locks follow
                // from slot 2.
                string[][] sent = new string[locks.Length + 2][];
                bool[][] saved = new bool[locks.Length + 2][];
                Func<bool[]> file = () => nodes.Select(n => UiUser.Profile(UiUser.Cur, "Setting/" + n) == "True").ToArray();
                Func<string[], bool> kbMode = l => Sent(l, "08").Any();
                InSettings(dlg =>
                {
                    // If quick mode is already on, one click turns it off, so the click into slot
                    // 0 turns it on.
                    if (Setting.bQuickmode)
                        UiUser.Logged(() => UiUser.Click(dlg, "m_btnQuickMode"), kbMode);
                    sent[0] = UiUser.Logged(() => UiUser.Click(dlg, "m_btnQuickMode"), kbMode);
                    saved[0] = file();
                    sent[1] = UiUser.Logged(() => UiUser.Click(dlg, "m_btnQuickMode"), kbMode);
                    saved[1] = file();
                    for (int i = 0; i < locks.Length; i++)
                    {
                        sent[i + 2] = UiUser.Logged(() => UiUser.Click(dlg, locks[i]), kbMode);
                        saved[i + 2] = file();
                        // A second click clears the lock again, so each later slot starts with
                        // every lock off.
                        UiUser.Logged(() => UiUser.Click(dlg, locks[i]), kbMode);
                    }
                });
                // Single requires exactly one keyboard-mode report per click. Characters 6 to 19
                // are the five lock bytes after the command and game-mode bytes, e.g. "01 01 01 01
                // 01" is 5×2 digits plus 4 spaces.
                Func<string[], string> lockBytes = l => Sent(l, "08").Single().Substring(6, 14);
                Assert.Equal("01 01 01 01 01", lockBytes(sent[0]));
                Assert.All(saved[0], Assert.True);
                Assert.Equal("00 00 00 00 00", lockBytes(sent[1]));
                Assert.All(saved[1], Assert.False);
                for (int i = 0; i < locks.Length; i++)
                {
                    // For i = 1 the expected bytes are "00 01 00 00 00".
                    Assert.Equal(string.Join(" ", locks.Select((x, j) => j == i ? "01" : "00")), lockBytes(sent[i + 2]));
                    Assert.Equal(locks.Select((x, j) => j == i), saved[i + 2]);
                }
            });
        }

        [Fact]
        public void DisableLedTurnsTheLedsOffAndOnAndTheLightingPageFollows()
        {
            Ui.Run(() =>
            {
                // If the LEDs are already disabled, one click enables them, so the next click is
                // known to turn them off.
                if (Light.bDisableLed)
                    InSettings(dlg => UiUser.Logged(() => UiUser.Click(dlg, "m_btnDisableLed"), l => Sent(l, "02").Any()));
                PngHSliderBar brightness = UiUser.Get<PngHSliderBar>(UiUser.Main.pnlLighting, "m_SdBrightness");
                string[] off = null, on = null;
                string savedOff = null;
                int shownOff = -1;
                InSettings(dlg =>
                {
                    off = UiUser.Logged(() => UiUser.Click(dlg, "m_btnDisableLed"), l => Sent(l, "02").Any());
                    savedOff = UiUser.Profile(UiUser.Cur, "Lighting/DisableLed");
                    shownOff = brightness.Value;
                    on = UiUser.Logged(() => UiUser.Click(dlg, "m_btnDisableLed"), l => Sent(l, "02").Any());
                });
                // The first five characters hold the command byte and its first data byte: 00 for
                // off, 01 for on.
                Assert.Equal(new[] { "02 00" }, Sent(off, "02").Select(f => f.Substring(0, 5)));
                Assert.Equal("True", savedOff);
                // While the LEDs are off, the lighting page's brightness slider shows 0. Once they
                // are back on, it shows the profile's brightness again.
                Assert.Equal(0, shownOff);
                Assert.Equal(new[] { "02 01" }, Sent(on, "02").Select(f => f.Substring(0, 5)));
                Assert.Equal("False", UiUser.Profile(UiUser.Cur, "Lighting/DisableLed"));
                Assert.Equal(Light.iBrightness, brightness.Value);
            });
        }

        [Fact]
        public void VersionIsShownAndTheUpdateButtonOnlyWhenAnUpdateIsMarked()
        {
            Ui.Run(() =>
            {
                UseData use = Main_Control.ca_Setting.m_profileManage.useData;
                // Clearing and saving both marks makes the dialog open with its update button
                // disabled.
                use.bFWUpdate = use.bSWUpdate = false;
                use.Save();
                string version = null;
                bool enabledUnmarked = true, enabledMarked = false;
                InSettings(dlg =>
                {
                    version = UiUser.Get<BitmapBtn>(dlg, "m_BtnVer").Text;
                    enabledUnmarked = UiUser.Get<BitmapBtn>(dlg, "m_btnUpdate").Enabled;
                });
                // The version button shows the text of root/MAIN/VER from the settings XML.
                Assert.Equal(Main_Control.ca_Setting.xmlInfo.SelectSingleNode("root/MAIN/VER").InnerText, version);
                Assert.False(enabledUnmarked);

                // The frame has marked a firmware update. The frame's own update flow is not
                // started here: the mark is taken back before the request is sent.
                use.bFWUpdate = true;
                use.Save();
                Framewrok.Tools.MessageReceiver frame = UiUser.Get<Framewrok.Tools.MessageReceiver>(Frame.Form, "m_messageRec");
                int requests = 0;
                // 5125 is the message UpdateTests' UpdateNow describes as posted to the frame once
                // the update is confirmed.
                EventHandler<Framewrok.Tools.MessageEventArgs> count = (s, e) => { if (e.Message == 5125) requests++; };
                frame.WndProc += count;
                Ui.WhenShown<SettingDlg>(dlg =>
                {
                    enabledMarked = UiUser.Get<BitmapBtn>(dlg, "m_btnUpdate").Enabled;
                    use.bFWUpdate = false;
                    use.Save();
                    HidProcess.useData_T95U.bFWUpdate = false;
                    // The warning opens from within the settings dialog, so its answer is
                    // registered inside that dialog's answer, just before the click.
                    Ui.WhenShown<WarnDlg>(warn => UiUser.Click(warn, "m_YesBtn"));
                    UiUser.Click(dlg, "m_btnUpdate");
                });
                UiUser.Click(UiUser.Main, "m_btnSetting");
                // The posted message arrives asynchronously, so messages are pumped until exactly
                // one request has been counted, for up to Pump's default 10 seconds.
                Assert.True(Ui.Pump(() => requests == 1));
                frame.WndProc -= count;
                Assert.True(enabledMarked);
            });
        }

        [Fact]
        public void AHandlerTakenOffTheProfileMenuIsNotCalledAgain()
        {
            Ui.Run(() =>
            {
                ExtensionMenu menu = UiUser.Get<ExtensionMenu>(UiUser.Panel, "m_extensionMenu");
                int calls = 0;
                EventHandler count = (s, e) => calls++;
                menu.Click += count;
                // Attaching and then detaching must leave only the panel's own handler on the
                // menu.
                menu.Click -= count;
                // A click below the rows selects nothing, so the panel's own handler only hides the menu.
                menu.SelectedItemIndex = -1;
                // The click is raised on the menu's drop-down form, found by its control name.
                UiUser.Raise(UiUser.Get<Form>(menu, "ddmMenuSelect"), "OnClick", EventArgs.Empty);
                Assert.Equal(0, calls);
            });
        }

        [Fact]
        public void WelcomeAtFirstStartOpensTheChosenPageAndIsMarkedSeen()
        {
            Ui.Run(() =>
            {
                // Device.Setup points the application data folder under Mono to the test's config
                // folder, where this use.ini was written with Welcome set to True.
                string useIni = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "RALDARO Qontrol Panel", "use.ini");
                Action<string, bool> greet = (button, minimise) =>
                {
                    // Clearing the flag makes the next shown event open the welcome dialog again.
                    Commdefines.commData.bWelcome = false;
                    bool shown = false;
                    Ui.WhenShown<WelcomeDlg>(dlg =>
                    {
                        // Without a window manager (Xvfb) the window cannot be seen iconified;
                        // minimising must at least leave the dialog open.
                        if (minimise)
                            UiUser.Click(dlg, "m_MiniBtn");
                        shown = dlg.Visible;
                        UiUser.Click(dlg, button);
                    });
                    // Raising the main window's shown event replays the first-start path.
                    UiUser.Raise(UiUser.Main, "OnShown", EventArgs.Empty);
                    // The check waits until the dialog has been seen visible and no welcome dialog
                    // remains open.
                    Assert.True(Ui.Pump(() => shown && !Application.OpenForms.OfType<WelcomeDlg>().Any()));
                    Assert.Equal("True", UiUser.Xml(useIni, "USE/Welcome"));
                };

                // Starting on the lighting page makes the switch to the macro page visible.
                UiUser.Click(UiUser.Main, "m_btnLighting");
                greet("m_btnMacro", true);
                Assert.True(MacroPage.Visible);
                // The close button keeps the page already shown, which is still the macro page.
                greet("m_CloseBtn", false);
                Assert.True(MacroPage.Visible);
                greet("m_btnLighting", false);
                Assert.True(UiUser.Main.pnlLighting.Visible);
            });
        }
    }
}
