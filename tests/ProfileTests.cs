/*
 * Drives the docked profile panel through UiUser and checks the results on disk, in use.ini and in
 * the device log. UiUser raises each control's protected mouse handlers by reflection and picks
 * items from the right-click menu by their row position. It answers the modal warnings through
 * Ui.WhenShown and waits on log lines with Logged. The profile folder and the profile manager
 * persist between tests, so tests first bring the profile count into range with AtLeast or AtMost.
 * They also pick buttons by name, never assuming a fixed set of profiles.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using App;
using App.Popup;
using App.Struct;
using App.Tools;
using Framewrok;
using Xunit;
using Commdefines = App.Struct.Commdefines;

namespace Tests
{
    /// <summary>
    /// The user's hand on the docked MK95 UI: clicks go through each control's own mouse events,
    /// and the panels' private parts are reached by name. Every call runs on the UI thread.
    /// </summary>
    static class UiUser
    {
        /// <summary>
        /// Without Static, Get and Raise reach only instance members, both public and private.
        /// </summary>
        const BindingFlags Any = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        public static Main_Control Main { get { return (Main_Control)FormFrame.m_devList.GetDevInfo(0).uiForm; } }
        public static ProfilePanel Panel { get { return Get<ProfilePanel>(Main, "pnlProfile"); } }
        public static ProfileManage Manage { get { return Main_Control.ca_Setting.m_profileManage; } }
        /// <summary>
        /// TotalProfileName can hold more slots than there are files, so it is cut to the file
        /// count.
        /// </summary>
        public static string[] Names { get { return Manage.useData.TotalProfileName.Take(Manage.fileList.Count).ToArray(); } }
        public static string Cur { get { return Manage.useData.CurProfileName; } }

        public static T Get<T>(object owner, string field)
        {
            // Base types are searched in turn because private fields of a base class are not
            // returned for the derived type. MissingFieldException names the field when no type
            // declares it.
            for (Type t = owner.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(field, Any);
                if (f != null)
                    return (T)f.GetValue(owner);
            }
            throw new MissingFieldException(owner.GetType().Name, field);
        }

        public static void Raise(object target, string method, EventArgs e)
        {
            // The method is looked up on the runtime type by the exact parameter type, so a
            // MouseEventArgs picks the MouseEventArgs overload. Inherited protected methods are
            // found because Instance and NonPublic cover them.
            target.GetType().GetMethod(method, Any, null, new[] { e.GetType() }, null).Invoke(target, new object[] { e });
        }

        public static void Click(Control control, MouseButtons which = MouseButtons.Left)
        {
            // One click at (1, 1), near the top-left corner, with the chosen button.
            Raise(control, "OnMouseClick", new MouseEventArgs(which, 1, 1, 1, 0));
        }

        public static void Click(object owner, string button)
        {
            Click(Get<Control>(owner, button));
        }

        public static BitmapBtn ProfileButton(int i)
        {
            return Get<BitmapBtn[]>(Panel, "m_BtnProf")[i];
        }

        /// <summary>
        /// Right-clicks profile button i and clicks the item of its drop-down menu.
        /// </summary>
        public static void Menu(int i, ExtensionMenu.MenuIndex item)
        {
            Click(ProfileButton(i), MouseButtons.Right);
            Form menu = Get<Form>(Get<ExtensionMenu>(Panel, "m_extensionMenu"), "ddmMenuSelect");
            // The menu is taken to pick its item from the press height, 19 pixels per row. For
            // example, item 2 presses at y 43, inside the third row. OnClick then runs the pressed
            // item.
            Raise(menu, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 5, (int)item * 19 + 5, 0));
            Raise(menu, "OnClick", EventArgs.Empty);
        }

        /// <summary>
        /// Runs the step and pumps until the device-log lines it brought satisfy done.
        /// </summary>
        public static string[] Logged(Action step, Func<string[], bool> done)
        {
            string[] lines = null;
            // The log length is taken before the step so only the lines the step adds are passed
            // to done.
            int before = Device.Lines().Length;
            step();
            // On failure, the lines from the last read become the assertion message.
            Assert.True(Ui.Pump(() => done(lines = Device.Lines().Skip(before).ToArray())), string.Join("\n", lines));
            return lines;
        }

        /// <summary>
        /// The bytes of each feature report in the lines, from the command byte on.
        /// </summary>
        public static string[] Features(IEnumerable<string> lines)
        {
            // 15 is the length of " SetFeature 00 ", so each result starts at the command byte.
            // For example, "... SetFeature 00 02 01" becomes "02 01".
            return lines.Where(l => l.Contains(" SetFeature 00 ")).Select(l => l.Substring(l.IndexOf(" SetFeature 00 ", StringComparison.Ordinal) + 15)).ToArray();
        }

        public static string Xml(string file, string node)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(file);
            return doc.SelectSingleNode(node).InnerText;
        }

        public static string Profile(string name, string node)
        {
            return Xml(Commdefines.ProfilePath + name + ".xml", "Profile/" + node);
        }

        public static void AtLeast(int count)
        {
            // New profiles are added from button 0's menu until the manager lists enough files.
            while (Manage.fileList.Count < count)
                Menu(0, ExtensionMenu.MenuIndex.NewMenu);
        }

        public static void Delete(int i)
        {
            // The confirmation is modal, so its Yes handler is registered before the menu shows
            // it.
            Ui.WhenShown<WarnDlg>(dlg => Click(dlg, "m_YesBtn"));
            Menu(i, ExtensionMenu.MenuIndex.CutMenu);
        }

        public static void AtMost(int count)
        {
            // The last profile is deleted each time until at most count remain.
            while (Manage.fileList.Count > count)
                Delete(Manage.fileList.Count - 1);
        }

        /// <summary>
        /// Answers the next warning with its OK button; returns a getter of its skin key.
        /// </summary>
        public static Func<string> Warned()
        {
            string key = null;
            // The key is captured when the dialog shows, and the returned getter reads it after
            // the menu call that triggered the warning has returned.
            Ui.WhenShown<WarnDlg>(dlg => { key = dlg.Name; Click(dlg, "m_OkBtn"); });
            return () => key;
        }
    }

    public class ProfileTests
    {
        public ProfileTests()
        {
            Frame.Start();
        }

        static IEnumerable<Control> All(Control c)
        {
            // Returns every descendant depth-first, each control before its children.
            return c.Controls.Cast<Control>().SelectMany(x => new[] { x }.Concat(All(x)));
        }

        /// <summary>
        /// Types the path into the next file dialog (Mono's, a Form of its own) and accepts it.
        /// </summary>
        static void AnswerFileDialog(string path)
        {
            Timer timer = new Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                // Requiring an AcceptButton narrows the match to the file dialog's own form.
                Form dlg = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Visible && f.AcceptButton != null && f.GetType().Name == "DialogForm");
                if (dlg == null)
                    return;
                timer.Dispose();
                // The exact type check skips ComboBox subclasses, and the DropDown style picks the
                // editable file-name box.
                All(dlg).OfType<ComboBox>().First(c => c.GetType() == typeof(ComboBox) && c.DropDownStyle == ComboBoxStyle.DropDown).Text = path;
                dlg.AcceptButton.PerformClick();
            };
            timer.Start();
        }

        [Fact]
        public void SelectingAProfileShowsItAndPushesItWholeToTheKeyboard()
        {
            Ui.Run(() =>
            {
                UiUser.AtLeast(2);
                // Picks a profile other than the current one, so the click really switches.
                int i = UiUser.Cur == UiUser.Names[0] ? 1 : 0;
                string name = UiUser.Names[i];
                ProfileData data = new ProfileData();
                data.FullFilePathName = Commdefines.ProfilePath + name + ".xml";
                data.lightData.iBrightness = 50;
                data.lightData.bDisableLed = false;
                for (int k = 0; k < data.btnKeys.Length; k++)
                    data.btnKeys[k] = new DefaultKey();
                data.btnKeys[1] = new MacroKey { macroName = "Macro1" };
                // The target profile is written to disk before the click, so the switch loads
                // brightness 50 and Macro1 on key 1.
                data.Save();

                // "02 01" turns the LED back on and is the last command of the switch, so the wait
                // ends once everything is sent.
                string[] lines = UiUser.Logged(() => UiUser.Click(UiUser.ProfileButton(i)), l => l.Any(x => x.Contains(" SetFeature 00 02 01")));

                Assert.Equal(name, UiUser.Xml(Commdefines.ProfilePath + "use.ini", "USE/CurrentProfileName"));
                Assert.Equal(50, UiUser.Get<PngHSliderBar>(UiUser.Main.pnlLighting, "m_SdBrightness").Value);
                Assert.Equal(Commdefines.MacroPath + name + "\\", Main_Control.ca_Setting.m_MacroManage.FilePath);
                // LED off, colour, effect, per-key, sleep, keyboard mode, the macro, the key matrix, LED on.
                Assert.Equal(new[] { "02 00", "04", "03", "0C", "07", "08", "0A", "0B", "02 01" },
                    UiUser.Features(lines).Select(f => f.StartsWith("02") ? f.Substring(0, 5) : f.Substring(0, 2)));
                int macro = Array.FindIndex(lines, l => l.Contains("SetFeature 00 0A"));
                int matrix = Array.FindIndex(lines, l => l.Contains("SetFeature 00 0B"));
                // The macro's callback comes between the macro and matrix writes. The matrix's
                // callback comes after it and before the final line.
                Assert.InRange(Array.FindIndex(lines, l => l.Contains("Callback 30 0A")), macro, matrix);
                Assert.InRange(Array.FindIndex(lines, l => l.Contains("Callback 30 0B")), matrix, lines.Length - 2);
            });
        }

        [Fact]
        public void GameModeButtonTogglesGameModeOnTheKeyboard()
        {
            Ui.Run(() =>
            {
                bool before = Main_Control.ca_Setting.currentProfileData.settingData.bGamemode;
                string[] lines = UiUser.Logged(() => UiUser.Click(UiUser.Panel.m_btnGameMode), l => UiUser.Features(l).Any(f => f.StartsWith("08")));
                // The file holds the toggled flag as bool.ToString, "True" or "False".
                Assert.Equal((!before).ToString(), UiUser.Profile(UiUser.Cur, "Setting/GameMode"));
                // Exactly one 08 command is sent, with 01 when game mode turns on and 00 when it
                // turns off.
                Assert.Equal(before ? "08 00" : "08 01", UiUser.Features(lines).Single().Substring(0, 5));
            });
        }

        [Fact]
        public void RenameInPlaceOnEnterOrAClickElsewhereAndNotToNothing()
        {
            Ui.Run(() =>
            {
                UiUser.AtLeast(2);
                int i = Array.IndexOf(UiUser.Names, UiUser.Cur);
                // The edit box in the same slot as the current profile's button is the one its
                // double click opens.
                BitmapEdit edit = UiUser.Get<BitmapEdit[]>(UiUser.Panel, "m_BtnProfEdit")[i];
                Action<string, bool> rename = (text, enter) =>
                {
                    UiUser.Raise(UiUser.ProfileButton(i), "OnMouseDoubleClick", new MouseEventArgs(MouseButtons.Left, 2, 1, 1, 0));
                    Assert.True(edit.Visible);
                    edit.txtEdit.Text = text;
                    // This left-button-down message for the lighting panel stands for a click
                    // elsewhere. Application.FilterMessage runs it through the application's
                    // message filters without dispatching it.
                    Message click = Message.Create(UiUser.Main.pnlLighting.Handle, 0x0201, IntPtr.Zero, IntPtr.Zero);
                    if (enter)
                        UiUser.Raise(edit.txtEdit, "OnKeyPress", new KeyPressEventArgs('\r'));
                    else
                        Application.FilterMessage(ref click);
                    Assert.False(edit.Visible);
                };

                // "Ren" is committed with Enter and "Ren2" with the click elsewhere. Each time,
                // the profile file, its macro folder, the list, use.ini and the button text must
                // all move to the new name.
                foreach (string name in new[] { "Ren", "Ren2" })
                {
                    string old = UiUser.Cur;
                    Assert.True(Directory.Exists(Commdefines.MacroPath + old));
                    rename(name, name == "Ren");
                    Assert.True(File.Exists(Commdefines.ProfilePath + name + ".xml"));
                    Assert.False(File.Exists(Commdefines.ProfilePath + old + ".xml"));
                    Assert.True(Directory.Exists(Commdefines.MacroPath + name));
                    Assert.False(Directory.Exists(Commdefines.MacroPath + old));
                    Assert.Equal(name, UiUser.Names[i]);
                    Assert.Equal(name, UiUser.Xml(Commdefines.ProfilePath + "use.ini", "USE/CurrentProfileName"));
                    Assert.Equal(name, UiUser.ProfileButton(i).Text);
                }

                // An empty name is refused, so the profile keeps "Ren2" and its button shows
                // again.
                rename("", true);
                Assert.Equal("Ren2", UiUser.Names[i]);
                Assert.True(UiUser.ProfileButton(i).Visible);
                Assert.True(File.Exists(Commdefines.ProfilePath + "Ren2.xml"));

                // The manager's rename alone keeps the current profile current too.
                Assert.Equal("Ren3", UiUser.Manage.RenameFile("Ren2", "Ren3"));
                Assert.Equal("Ren3", UiUser.Cur);
                // The name is put back so the panel and the files agree again.
                UiUser.Manage.RenameFile("Ren3", "Ren2");
            });
        }

        [Fact]
        public void ReloadDropsAProfileWhoseFileIsGone()
        {
            Ui.Run(() =>
            {
                UiUser.AtLeast(3);
                string[] before = UiUser.Manage.useData.TotalProfileName;
                // One of the first two profiles that is not current is moved aside, so a file
                // actually disappears.
                string name = UiUser.Names.Take(2).First(n => n != UiUser.Cur);
                string file = Commdefines.ProfilePath + name + ".xml";
                File.Move(file, file + ".away");
                try
                {
                    UiUser.Manage.useData.Load();
                    // The reloaded list must equal the old one without empty slots and without the
                    // missing profile.
                    Assert.Equal(before.Where(n => !string.IsNullOrEmpty(n) && n != name), UiUser.Manage.useData.TotalProfileName.Where(n => n != null));
                }
                finally
                {
                    // The file and the name list are restored even if an assertion failed, since
                    // later tests share them.
                    File.Move(file + ".away", file);
                    UiUser.Manage.useData.SetTotalProfileName(before);
                }
            });
        }

        [Fact]
        public void FilesNamedWithLongOrWideNumbersListInNumberOrder()
        {
            // A fresh folder per run keeps files from an earlier run out of the listing.
            string folder = Path.Combine(Device.Folder, "sort" + DateTime.Now.Ticks) + "/";
            Directory.CreateDirectory(folder);
            foreach (string name in new[] { "Take20261214103000", "Take2", "Take\uFF11" })
                File.WriteAllText(folder + name + ".xml", "");
            FileManage files = new FileManage();
            // Setting FilePath fills fileList from the folder.
            files.FilePath = folder;
            Assert.Equal(new[] { "Take\uFF11", "Take2", "Take20261214103000" }, files.fileList.Cast<string>());
        }

        [Fact]
        public void NewProfileIsWrittenWithTheDefaults()
        {
            Ui.Run(() =>
            {
                // Nine profiles at most leaves room for one more under the limit of ten.
                UiUser.AtMost(9);
                string[] before = UiUser.Names;
                UiUser.Menu(0, ExtensionMenu.MenuIndex.NewMenu);
                string name = UiUser.Names.Except(before).Single();
                Assert.StartsWith("Profile", name);
                Assert.Equal("2", UiUser.Profile(name, "Lighting/EffectModeKind"));
                Assert.Equal("100", UiUser.Profile(name, "Lighting/Brightness"));
                Assert.Equal("True", UiUser.Profile(name, "Setting/GameMode"));
                Assert.True(UiUser.ProfileButton(UiUser.Names.Length - 1).Visible);
            });
        }

        [Fact]
        public void PastTenProfilesNewCopyAndImportWarn()
        {
            Ui.Run(() =>
            {
                // Ten profiles is the limit. New, Copy and Import must each warn with the
                // max-profile key and leave ten files.
                UiUser.AtLeast(10);
                foreach (ExtensionMenu.MenuIndex item in new[] { ExtensionMenu.MenuIndex.NewMenu, ExtensionMenu.MenuIndex.CopyMenu, ExtensionMenu.MenuIndex.Import })
                {
                    Func<string> warned = UiUser.Warned();
                    UiUser.Menu(0, item);
                    Assert.Equal("WRRNDLG_MAXPROFILE", warned());
                    Assert.Equal(10, Directory.GetFiles(Commdefines.ProfilePath, "*.xml").Length);
                }
            });
        }

        [Fact]
        public void DeleteAskedFirstMovesTheCurrentToTheFirstAndKeepsTheLastOne()
        {
            Ui.Run(() =>
            {
                UiUser.AtLeast(3);
                // Button 1 is made current first, waiting for its matrix write, so the delete
                // below removes the current profile.
                if (UiUser.Cur != UiUser.Names[1])
                    UiUser.Logged(() => UiUser.Click(UiUser.ProfileButton(1)), l => l.Any(x => x.Contains("SetFeature 00 0B")));
                string name = UiUser.Cur;

                // Answering No must keep the file.
                Ui.WhenShown<WarnDlg>(dlg => UiUser.Click(dlg, "m_NoBtn"));
                UiUser.Menu(1, ExtensionMenu.MenuIndex.CutMenu);
                Assert.True(File.Exists(Commdefines.ProfilePath + name + ".xml"));

                UiUser.Delete(1);
                Assert.False(File.Exists(Commdefines.ProfilePath + name + ".xml"));
                Assert.False(Directory.Exists(Commdefines.MacroPath + name));
                Assert.DoesNotContain(name, UiUser.Names);
                // Deleting the current profile makes the first listed profile current.
                Assert.Equal(UiUser.Names[0], UiUser.Xml(Commdefines.ProfilePath + "use.ini", "USE/CurrentProfileName"));

                // With one profile left, deleting it warns with the minimum-profile key and the
                // file stays.
                UiUser.AtMost(1);
                Func<string> warned = UiUser.Warned();
                UiUser.Menu(0, ExtensionMenu.MenuIndex.CutMenu);
                Assert.Equal("WRRNDLG_MINIPROFILE", warned());
                Assert.Single(Directory.GetFiles(Commdefines.ProfilePath, "*.xml"));
            });
        }

        [Fact]
        public void CopyIsNamedWithASuffixAndTakesTheMacros()
        {
            Ui.Run(() =>
            {
                UiUser.AtMost(9);
                string name = UiUser.Names[0];
                // A macro is placed in the source profile's folder so the copy can be checked for
                // it.
                Directory.CreateDirectory(Commdefines.MacroPath + name);
                File.WriteAllText(Commdefines.MacroPath + name + "\\Copied.xml", "<Macro ID=\"7\" />");
                string[] before = UiUser.Names;

                UiUser.Menu(0, ExtensionMenu.MenuIndex.CopyMenu);

                string copy = UiUser.Names.Except(before).Single();
                // The copy is named after the source with a suffix starting "(".
                Assert.StartsWith(name + "(", copy);
                Assert.Equal(File.ReadAllText(Commdefines.ProfilePath + name + ".xml"), File.ReadAllText(Commdefines.ProfilePath + copy + ".xml"));
                Assert.True(File.Exists(Commdefines.MacroPath + copy + "\\Copied.xml"));
            });
        }

        [Fact]
        public void ResetRewritesTheDefaultsAndResetsTheKeyboard()
        {
            Ui.Run(() =>
            {
                ProfileData data = Main_Control.ca_Setting.currentProfileData;
                data.lightData.iBrightness = 25;
                data.settingData.sleepMin = 9;
                data.Save();

                // The reset is applied to the current profile's own button, and the wait ends on
                // the 01 callback.
                string[] lines = UiUser.Logged(() => UiUser.Menu(Array.IndexOf(UiUser.Names, UiUser.Cur), ExtensionMenu.MenuIndex.DefaultMenu),
                    l => l.Any(x => x.Contains("Callback 30 01")));

                Assert.Equal("100", UiUser.Profile(UiUser.Cur, "Lighting/Brightness"));
                Assert.Equal("0", UiUser.Profile(UiUser.Cur, "Setting/LedSleepMin"));
                // A reset sends only the "01 FF" command, and the profile file goes back to
                // brightness 100 and sleep 0.
                Assert.Equal(new[] { "01 FF" }, UiUser.Features(lines).Select(f => f.Substring(0, 5)));
            });
        }

        [Fact]
        public void ExportedProfileImportsBackWithItsMacros()
        {
            Ui.Run(() =>
            {
                UiUser.AtMost(9);
                string name = UiUser.Cur;
                Directory.CreateDirectory(Commdefines.MacroPath + name);
                File.WriteAllText(Commdefines.MacroPath + name + "\\Exported.xml", "<Macro ID=\"8\" />");
                string folder = Path.Combine(Device.Folder, "export" + DateTime.Now.Ticks);

                // The dialog is answered with a new folder per run. The export writes the profile
                // XML there and its macros under "Macros".
                AnswerFileDialog(folder);
                UiUser.Menu(Array.IndexOf(UiUser.Names, name), ExtensionMenu.MenuIndex.Export);
                Assert.True(File.Exists(Path.Combine(folder, name + ".xml")));
                Assert.True(File.Exists(Path.Combine(folder, "Macros", "Exported.xml")));

                string[] before = UiUser.Names;
                // Importing the exported file while the original still exists adds a profile with
                // a "(" suffix, and its macros come along.
                AnswerFileDialog(Path.Combine(folder, name + ".xml"));
                UiUser.Menu(0, ExtensionMenu.MenuIndex.Import);
                string added = UiUser.Names.Except(before).Single();
                Assert.StartsWith(name + "(", added);
                Assert.True(File.Exists(Commdefines.ProfilePath + added + ".xml"));
                Assert.True(File.Exists(Commdefines.MacroPath + added + "\\Exported.xml"));
            });
        }
    }
}
