/*
 * Drives the docked macro page as a user would, then checks the macro XML files in the profile's
 * macro folder, the saved profile XML and the device log. Clicks and double clicks go straight
 * into each control's protected mouse handlers by reflection. The REC icon, held keys and drops
 * use real cursor and key input through Input. Each test runs inside Ui.Run and starts from Fresh
 * or Open, which bring the page and the static MacroPanel flags to a known state. Each takes
 * Device.Lines().Length before an action so LogSince and Skip see only the log lines that action
 * caused.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using App;
using App.Popup;
using App.Struct;
using Framewrok;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The macro page of the docked MK95 UI: its buttons, name list, step list and recorder, with
    /// keys delivered as the message loop does, through the KBHook's message filter.
    /// </summary>
    public class MacroTests
    {
        /// <summary>
        /// Static is included alongside Instance so the same flags find private instance fields
        /// such as m_nameList and static members alike.
        /// </summary>
        const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;

        /// <summary>
        /// xUnit builds a new instance of the class for every test, so this constructor runs
        /// Frame.Start before each one.
        /// </summary>
        public MacroTests()
        {
            Frame.Start();
        }

        /// <summary>
        /// GetField with these flags does not return private fields declared by a base class, so
        /// the loop climbs from the runtime type until some type declares the name. If none does,
        /// type becomes null and the next call throws.
        /// </summary>
        static T F<T>(object owner, string name)
        {
            Type type = owner.GetType();
            while (type.GetField(name, Any) == null)
                type = type.BaseType;
            return (T)type.GetField(name, Any).GetValue(owner);
        }

        /// <summary>
        /// The protected On* method is looked up on Control itself, and Invoke on that virtual
        /// method still runs the derived control's override.
        /// </summary>
        static void Raise(Control c, string method, object e)
        {
            typeof(Control).GetMethod(method, Any).Invoke(c, new[] { e });
        }

        static void Mouse(Control c, string method, Point p)
        {
            // The click count is 2 only for OnMouseDoubleClick, so handlers that read e.Clicks see
            // a real double click. Every other event reports a single left-button click.
            Raise(c, method, new MouseEventArgs(MouseButtons.Left, method == "OnMouseDoubleClick" ? 2 : 1, p.X, p.Y, 0));
        }

        static void Click(object owner, string button)
        {
            // The point (5, 5) lies inside the button's client area, so its hit test passes.
            Mouse(F<Control>(owner, button), "OnMouseClick", new Point(5, 5));
        }

        /// <summary>
        /// Characters typed into an edit box, as its window gets them.
        /// </summary>
        static void Type(Control box, string text)
        {
            // Each character goes straight to the box's WndProc as a character message with the
            // char code in wParam. This bypasses the message queue, so the box handles it before
            // the call returns. Reading box.Handle creates the window if it does not exist yet. A
            // "\r" in the text arrives as Enter.
            foreach (char ch in text)
                typeof(Control).GetMethod("WndProc", Any).Invoke(box, new object[] { Message.Create(box.Handle, 0x0102, (IntPtr)ch, IntPtr.Zero) });
        }

        static MacroNameListBox Names(MacroPanel p) { return F<MacroNameListBox>(p, "m_nameList"); }
        static ListBox Steps(MacroPanel p) { return F<ListBox>(p, "m_macroList"); }
        /// <summary>
        /// FilePath ends with a separator, which is why Dir + name + ".xml" builds a path. For
        /// example, a FilePath of MacroPath + "P1\\" becomes MacroPath + "P1/".
        /// </summary>
        static string Dir { get { return Main_Control.ca_Setting.m_MacroManage.FilePath.Replace('\\', '/'); } }
        /// <summary>
        /// This is the current profile's live array. Assigning an element changes the profile in
        /// memory only, so tests call Save when the profile file must show it.
        /// </summary>
        static BtnKey[] Keys { get { return Main_Control.ca_Setting.currentProfileData.btnKeys; } }

        static void RefreshMacros()
        {
            // Files written or deleted behind the page's back are only seen after this refresh
            // message.
            Main_Control.ca_Setting.RefreshData(new SettingEvent(SettingEvent.MSG_LIST.MSG_REFRESH_MACRO));
        }

        /// <summary>
        /// The macro page shown in the wanted mode, not recording.
        /// </summary>
        static MacroPanel Open(bool keyassign)
        {
            // Device 0's UI form is the main control that owns the macro page.
            Main_Control main = (Main_Control)FormFrame.m_devList.GetDevInfo(0).uiForm;
            Click(main, "m_btnMacro");
            // Single asserts that clicking the macro button left exactly one MacroPanel among the
            // form's controls.
            MacroPanel p = main.Controls.OfType<MacroPanel>().Single();
            // bREC is static, so a recording left running by an earlier test would otherwise carry
            // over.
            p.EndRecord();
            // The key-assign button toggles the mode, so it is clicked only when the static flag
            // differs from the wanted one.
            if (MacroPanel.bKeyassign != keyassign)
                Click(p, "m_btnKeyassign");
            // The condition is never true, so this pumps messages for 50 ms and lets queued UI
            // work finish before the test goes on.
            Ui.Pump(() => false, 50);
            return p;
        }

        /// <summary>
        /// Macro mode with the current profile's macros cleared (the page makes Macro1 again) and
        /// every key at its default.
        /// </summary>
        static MacroPanel Fresh()
        {
            MacroPanel p = Open(false);
            RefreshMacros();
            foreach (string file in Directory.GetFiles(Dir))
                File.Delete(file);
            // Every key of the current profile goes back to a DefaultKey, so drops and renames
            // start from keys that use no macro.
            for (int i = 0; i < Keys.Length; i++)
                Keys[i] = new DefaultKey();
            // The LED is re-enabled so the drop test can see the keyboard turned off and back on
            // around its writes.
            Main_Control.ca_Setting.currentProfileData.lightData.bDisableLed = false;
            Main_Control.ca_Setting.currentProfileData.Save();
            // With the folder emptied and the counter at 1, the refresh that follows recreates
            // Macro1, which is why Add later yields Macro2.
            MacroPanel.iMacroIndex = 1;
            RefreshMacros();
            return p;
        }

        static XmlElement[] Actions(string macro)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(Dir + macro + ".xml");
            // Only Action elements directly under a root named Macro are returned, in file order.
            // A file with a different root gives an empty array.
            return doc.SelectNodes("Macro/Action").Cast<XmlElement>().ToArray();
        }

        static string Codes(string macro)
        {
            // Each action becomes its KeyCode plus "u" for a key-up. Delay rows carry KeyCode 0.
            // For example, A down, a 20 ms delay, A up and a 30 ms delay give "65 0 65u 0u".
            return string.Join(" ", Actions(macro).Select(a => a.GetAttribute("KeyCode") + (a.GetAttribute("IsKeyUp") == "True" ? "u" : "")));
        }

        static XmlElement SavedKey(int i)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(Main_Control.ca_Setting.currentProfileData.FullFilePathName.Replace('\\', '/'));
            // The result is null when the saved profile has no such BtnKey element.
            return (XmlElement)doc.SelectSingleNode("Profile/Buttons/BtnKey_" + i);
        }

        static void WriteMacro(string macro, string actions)
        {
            // Every macro written here carries ID 7, which lets the import test tell a reassigned
            // ID apart. The actions are inserted as raw XML, and "" gives a macro with no steps.
            File.WriteAllText(Dir + macro + ".xml", "<?xml version=\"1.0\" encoding=\"UTF-8\"?><Macro ID=\"7\">" + actions + "</Macro>");
        }

        /// <summary>
        /// A click with the mouse on the REC icon of the selected row.
        /// </summary>
        static void Rec(MacroPanel p)
        {
            MacroNameListBox names = Names(p);
            // Refresh repaints at once, so rectRec matches the row selected now before it is read.
            names.Refresh();
            Rectangle r = names.rectRec;
            // The icon is hit at its centre, converted to screen coordinates, because Input moves
            // the real cursor.
            Input.MoveTo(names.PointToScreen(new Point(r.X + r.Width / 2, r.Y + r.Height / 2)));
            Input.LeftButton(true);
            Input.LeftButton(false);
            // The next click on it is not taken for a double click (which renames).
            Ui.Pump(() => false, SystemInformation.DoubleClickTime);
        }

        static string[] LogSince(int before, string what)
        {
            string[] lines = null;
            // The whole log is reread on each pump, skipping the first "before" lines. The lines
            // from the last read are returned once any of them contains "what".
            Ui.Pump(() => (lines = Device.Lines().Skip(before).ToArray()).Any(l => l.Contains(what)));
            return lines;
        }

        /// <summary>
        /// Drags a row of a list onto a key of the keyboard picture.
        /// </summary>
        static void Drag(MacroPanel p, ListBox list, int row, int key)
        {
            Rectangle r = list.GetItemRectangle(row);
            Point start = new Point(r.X + 5, r.Y + r.Height / 2);
            // The cursor is placed over the row before the mouse-down, in case the list's handlers
            // read Cursor.Position rather than the event point.
            Cursor.Position = list.PointToScreen(start);
            Mouse(list, "OnMouseDown", start);
            // The move of 10 pixels each way from the press point is what turns the press into a
            // drag.
            Mouse(list, "OnMouseMove", new Point(start.X + 10, start.Y + 10));
            Rectangle k = F<Rectangle[]>(p, "m_KeyRect")[key];
            Cursor.Position = p.PointToScreen(new Point(k.X + k.Width / 2, k.Y + k.Height / 2));
            // The mouse-up goes to the list, but with the cursor's position over the key centre
            // mapped into the list's coordinates, so the drop target is found from where the
            // cursor really is.
            Mouse(list, "OnMouseUp", list.PointToClient(Cursor.Position));
        }

        /// <summary>
        /// Answers the next file dialog with a path, from inside its modal loop.
        /// </summary>
        static void WhenFileDialog(string path)
        {
            // This must be called before the click that opens the dialog, because the dialog's
            // modal loop blocks that click until it closes. The timer's ticks still run inside
            // that loop.
            Timer timer = new Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                Form form = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Visible && f.GetType().Name == "DialogForm");
                if (form != null)
                {
                    // The timer is disposed before answering, so it fires at most once.
                    timer.Dispose();
                    // The visible DialogForm is reached through its "owner" field to the dialog
                    // object that holds the file-name box and the open/save button.
                    object dialog = F<object>(form, "owner");
                    F<ComboBox>(dialog, "fileNameComboBox").Text = path;
                    F<Button>(dialog, "openSaveButton").PerformClick();
                }
            };
            timer.Start();
        }

        [Fact]
        public void AddMakesTheNextMacroAndOpensItsName_At32ItWarns()
        {
            Ui.Run(() =>
            {
                MacroPanel p = Fresh();
                // After Fresh only Macro1 exists, so Add creates Macro2 and opens the in-place
                // name edit on it.
                Click(p, "m_btnAdd");
                Assert.True(File.Exists(Dir + "Macro2.xml"));
                Assert.True(Names(p).m_Edit.Visible);
                Assert.Equal("Macro2", Names(p).m_Edit.Text);
                Assert.Equal("Macro2", Names(p).SelectedItem);
                Names(p).EndEdit();

                // Macro3 to Macro32 bring the folder to 32 files, so the next Add hits the limit.
                for (int i = 3; i <= 32; i++)
                    WriteMacro("Macro" + i, "");
                RefreshMacros();
                bool warned = false;
                // The warning is modal, so its handler is registered before the click that shows
                // it.
                Ui.WhenShown<WarnDlg>(d => { warned = true; d.DialogResult = DialogResult.OK; });
                Click(p, "m_btnAdd");
                Assert.True(warned);
                // The refused Add leaves the folder at the 32 files already there.
                Assert.Equal(32, Directory.GetFiles(Dir).Length);
            });
        }

        [Fact]
        public void RenameInPlaceMovesTheFileAndTheKeysThatUseIt()
        {
            Ui.Run(() =>
            {
                MacroPanel p = Fresh();
                // Key 5 uses Macro1 and is saved, so the rename has to rewrite the saved profile
                // as well as the file.
                Keys[5] = new MacroKey { macroName = "Macro1" };
                Main_Control.ca_Setting.currentProfileData.Save();
                MacroNameListBox names = Names(p);
                // Row 0 has no macro file, so row 1 is Macro1.
                names.SelectedIndex = 1;
                Mouse(names, "OnMouseDoubleClick", new Point(5, 30));
                Assert.True(names.m_Edit.Visible);
                names.m_Edit.Text = "Run";
                // Enter is typed as a character so the edit box commits through its own message
                // handling.
                Type(names.m_Edit, "\r");

                Assert.True(File.Exists(Dir + "Run.xml"));
                Assert.Equal("Run", names.SelectedItem);
                Assert.Equal("Run", SavedKey(5)["MacroName"].InnerText);
                // The page saves the renamed macro from now on, not the old file.
                Click(p, "m_btnActDelete");
                Assert.False(File.Exists(Dir + "Macro1.xml"));
            });
        }

        [Fact]
        public void DeleteResetsTheKeysThatUsedItAndRewritesTheKeyboard()
        {
            Ui.Run(() =>
            {
                MacroPanel p = Fresh();
                // Macro2 sits at row 2 behind the file-less row 0 and Macro1, and key 7 uses it.
                WriteMacro("Macro2", "");
                Keys[7] = new MacroKey { macroName = "Macro2" };
                Main_Control.ca_Setting.currentProfileData.Save();
                RefreshMacros();
                Names(p).SelectedIndex = 2;
                int before = Device.Lines().Length;
                Click(p, "m_btnDelete");

                Assert.False(File.Exists(Dir + "Macro2.xml"));
                Assert.Equal("DefaultKey", SavedKey(7).GetAttribute("Type"));
                // Waiting for the 0B callback ensures the key-matrix write that the delete
                // triggers has finished before the log is checked.
                Assert.Contains(LogSince(before, "Callback 30 0B"), l => l.Contains("SetFeature 00 0B"));
            });
        }

        [Fact]
        public void ExportWritesTheMacroAndImportBringsItBackWithANewId()
        {
            Ui.Run(() =>
            {
                MacroPanel p = Fresh();
                WriteMacro("Macro1", "<Action KeyCode=\"65\" Delay=\"0\" IsKeyUp=\"False\" />");
                RefreshMacros();
                string file = Path.Combine(Device.Folder, "Export.xml");
                // The export target is removed first so the content checked afterwards can only
                // come from this export.
                File.Delete(file);
                Names(p).SelectedIndex = 1;
                WhenFileDialog(file);
                Click(p, "m_btnExport");
                Assert.Contains("KeyCode=\"65\"", File.ReadAllText(file));

                WhenFileDialog(file);
                Click(p, "m_btnImport");
                // The imported macro takes its name from the file, "Export".
                Assert.Equal("Export", Names(p).SelectedItem);
                Assert.Equal("65", Actions("Export").Single().GetAttribute("KeyCode"));
                XmlDocument doc = new XmlDocument();
                doc.Load(Dir + "Export.xml");
                // The import gives the new macro its own ID instead of the 7 in the file, while
                // Macro1 keeps 7.
                Assert.NotEqual("7", doc.DocumentElement.GetAttribute("ID"));
                doc.Load(Dir + "Macro1.xml");
                Assert.Equal("7", doc.DocumentElement.GetAttribute("ID"));
            });
        }

        [Fact]
        public void RecordTakesTheKeysWithTheirDelaysAndSavesOnStop()
        {
            Ui.Run(() =>
            {
                // N starts another macro's name: the keys belong to the recording, not to the list.
                MacroPanel p = Fresh();
                WriteMacro("Nap", "");
                RefreshMacros();
                // Add makes and selects a new macro. Its name is kept so the test can check that
                // typing N during recording does not jump the selection to Nap.
                Click(p, "m_btnAdd");
                Names(p).EndEdit();
                string selected = (string)Names(p).SelectedItem;
                int before = Device.Lines().Length;
                Rec(p);
                LogSince(before, "SetFeature 00 09 01");
                Assert.True(MacroPanel.bREC);
                Input.Key(0x4E, 200);
                Input.Key(0x42);
                // Two keys give 8 rows, each key adding down, delay, up and delay.
                Assert.True(Ui.Pump(() => Steps(p).Items.Count == 8));
                Assert.Same(selected, Names(p).SelectedItem);
                Rec(p);

                Assert.False(MacroPanel.bREC);
                LogSince(before, "SetFeature 00 09 00");
                // Both letters are stored with a delay row after each down and each up, and Nap
                // stays empty.
                Assert.Equal("78 0 78u 0u 66 0 66u 0u", Codes(selected));
                Assert.Equal("", Codes("Nap"));
                // Index 3 is the delay row after 78u, so it holds the gap between N's release and
                // B's press.
                Assert.InRange(int.Parse(Actions(selected)[3].GetAttribute("Delay")), 150, 2000);
            });
        }

        [Fact]
        public void AFileWithNoMacroShowsNoStepsAndRecordingIntoItKeepsTheKeys()
        {
            Ui.Run(() =>
            {
                // A profile imported as a macro by mistake.
                MacroPanel p = Fresh();
                // The file's root is Profile, so Actions finds nothing and the page shows no
                // steps.
                File.WriteAllText(Dir + "Prof.xml", "<?xml version=\"1.0\" encoding=\"UTF-8\"?><Profile />");
                RefreshMacros();
                Names(p).SelectedItem = "Prof";
                Assert.Empty(Steps(p).Items);
                int before = Device.Lines().Length;
                Rec(p);
                LogSince(before, "SetFeature 00 09 01");
                Input.Key(0x4E);
                Assert.True(Ui.Pump(() => Steps(p).Items.Count == 4));
                Rec(p);
                LogSince(before, "SetFeature 00 09 00");
                // Codes reads only Macro/Action, so this passing means the recording rewrote the
                // file with a Macro root.
                Assert.Equal("78 0 78u 0u", Codes("Prof"));
            });
        }

        [Fact]
        public void TheRecToggleLeavesWithItsRow()
        {
            Ui.Run(() =>
            {
                MacroPanel p = Fresh();
                WriteMacro("Macro1", "<Action KeyCode=\"65\" Delay=\"0\" IsKeyUp=\"False\" />");
                RefreshMacros();
                MacroNameListBox names = Names(p);
                names.SelectedIndex = 1;
                // rectRec is read while row 1 is selected and painted, then row 0 is selected so
                // the toggle moves away from that spot.
                names.Refresh();
                Rectangle r = names.rectRec;
                names.SelectedIndex = 0;
                names.Refresh();
                // A click where row 1 showed its toggle only selects that row: no recording
                // starts, and none stops over the macro with an empty list.
                int before = Device.Lines().Length;
                Input.MoveTo(names.PointToScreen(new Point(r.X + r.Width / 2, r.Y + r.Height / 2)));
                Input.LeftButton(true);
                Input.LeftButton(false);
                Ui.Pump(() => false, SystemInformation.DoubleClickTime);
                Assert.Equal(1, names.SelectedIndex);
                Assert.DoesNotContain(Device.Lines().Skip(before), l => l.Contains("SetFeature 00 09"));
                Assert.Equal("65", Codes("Macro1"));
            });
        }

        [Fact]
        public void RecordingStopsItselfAt62Events()
        {
            Ui.Run(() =>
            {
                MacroPanel p = Fresh();
                int before = Device.Lines().Length;
                Rec(p);
                LogSince(before, "SetFeature 00 09 01");
                for (int i = 0; i < 31; i++)
                    Input.Key(0x41 + i % 26);
                Assert.True(Ui.Pump(() => !MacroPanel.bREC));
                LogSince(before, "SetFeature 00 09 00");
                // 31 presses with a down and an up each give 62 non-delay actions. The recording
                // has to stop by itself here, since Rec is clicked only once.
                Assert.Equal(62, Actions("Macro1").Count(a => a.GetAttribute("KeyCode") != "0"));
            });
        }

        [Fact]
        public void StepsAreEditedByKeyInsertedAndDeletedWithTheirPairs()
        {
            Ui.Run(() =>
            {
                MacroPanel p = Fresh();
                WriteMacro("Macro1", "<Action KeyCode=\"65\" Delay=\"0\" IsKeyUp=\"False\" /><Action KeyCode=\"0\" Delay=\"20\" IsKeyUp=\"False\" />"
                    + "<Action KeyCode=\"65\" Delay=\"0\" IsKeyUp=\"True\" /><Action KeyCode=\"0\" Delay=\"30\" IsKeyUp=\"True\" />");
                RefreshMacros();
                ListBox steps = Steps(p);

                steps.SelectedIndex = 0;
                // Double-clicking the key-down row and pressing C (67) rewrites both the down and
                // its paired up row.
                Mouse(steps, "OnMouseDoubleClick", new Point(5, 5));
                Input.Key(0x43);
                Assert.True(Ui.Pump(() => Codes("Macro1") == "67 0 67u 0u"));

                steps.SelectedIndex = 3;
                // The new key's four rows are inserted after row 3, the 0u delay, so they land at
                // the end.
                Click(p, "m_btnActAdd");
                Input.Key(0x44);
                Assert.True(Ui.Pump(() => Codes("Macro1") == "67 0 67u 0u 68 0 68u 0u"));

                // Row 6 is 68u. Deleting it also removes the D down and both delay rows that go
                // with it.
                steps.SelectedIndex = 6;
                Click(p, "m_btnActDelete");
                Assert.Equal("67 0 67u 0u", Codes("Macro1"));

                // An added step left without a code by a click elsewhere goes again, and the next
                // edit of a key pairs nothing new.
                steps.SelectedIndex = 3;
                Click(p, "m_btnActAdd");
                F<MacroPanel.MacroRecord>(p, "m_macroRecord").EndEdit();
                steps.SelectedIndex = 0;
                Mouse(steps, "OnMouseDoubleClick", new Point(5, 5));
                Input.Key(0x45);
                Assert.True(Ui.Pump(() => Codes("Macro1") == "69 0 69u 0u"));

                // Row 0 has no file: deleting a step there leaves the open macro alone.
                Names(p).SelectedIndex = 0;
                Click(p, "m_btnActDelete");
                Assert.Equal("69 0 69u 0u", Codes("Macro1"));
            });
        }

        [Fact]
        public void DelayEditTakesDigitsOnlyAndKeeps1To65535()
        {
            Ui.Run(() =>
            {
                MacroPanel p = Fresh();
                WriteMacro("Macro1", "<Action KeyCode=\"65\" Delay=\"0\" IsKeyUp=\"False\" /><Action KeyCode=\"0\" Delay=\"20\" IsKeyUp=\"False\" />");
                RefreshMacros();
                // The delay edit box belongs to the nested MacroRecord object, so it is reached
                // through two reflection hops.
                TextBox box = F<TextBox>(F<object>(p, "m_macroRecord"), "m_eventEdit");
                // Each pair is typed text and the delay then saved. Non-digits are dropped ("4x2"
                // becomes 42), and values are clamped to 1 through 65535 (0 becomes 1, 70000
                // becomes 65535).
                foreach (string[] typed in new[] { new[] { "4x2", "42" }, new[] { "0", "1" }, new[] { "70000", "65535" } })
                {
                    Steps(p).SelectedIndex = 1;
                    Mouse(Steps(p), "OnMouseDoubleClick", new Point(5, 5));
                    // The box is cleared first so each case is typed alone, not appended to the
                    // previous value.
                    box.Text = "";
                    Type(box, typed[0] + "\r");
                    Assert.Equal(typed[1], Actions("Macro1")[1].GetAttribute("Delay"));
                }
            });
        }

        [Fact]
        public void TheListSwitchesBetweenMacrosKeyAssignAndMedia()
        {
            Ui.Run(() =>
            {
                MacroPanel p = Fresh();
                Click(p, "m_btnKeyassign");
                Assert.True(MacroPanel.bKeyassign);
                // Key-assign mode lists three rows, and the row at index 2 shows 7 steps.
                Assert.Equal(3, Names(p).Items.Count);
                Names(p).SelectedIndex = 2;
                Assert.Equal(7, Steps(p).Items.Count);

                Click(p, "m_btnKeyassign");
                Assert.False(MacroPanel.bKeyassign);
                // Back in macro mode, the list is the same first row plus Macro1.
                Assert.Equal(new object[] { Names(p).Items[0], "Macro1" }, Names(p).Items.Cast<object>());
            });
        }

        [Fact]
        public void KeyAssignRecordCapturesOneKey()
        {
            Ui.Run(() =>
            {
                // Open alone is used here, so the profile's keys are not reset for this test.
                MacroPanel p = Open(true);
                Names(p).SelectedIndex = 1;
                int before = Device.Lines().Length;
                Rec(p);
                LogSince(before, "SetFeature 00 09 01");
                Input.Key(0x51);
                // In key-assign mode one key press ends the recording without a second click on
                // REC.
                Assert.True(Ui.Pump(() => !MacroPanel.bREC));

                LogSince(before, "SetFeature 00 09 00");
                Assert.Equal(0x51, MacroPanel.GetKeymap);
                XmlDocument doc = new XmlDocument();
                doc.Load(Main_Control.ca_Setting.currentProfileData.FullFilePathName.Replace('\\', '/'));
                // The captured key 0x51 is saved in decimal, as 81.
                Assert.Equal("81", doc.SelectSingleNode("Profile/Setting/KeyAssign").InnerText);
                Assert.Equal(2, Steps(p).Items.Count);
            });
        }

        [Fact]
        public void DroppingAMacroOnAKeySavesItAndWritesMacroThenMatrixWithTheLedOff()
        {
            Ui.Run(() =>
            {
                MacroPanel p = Fresh();
                WriteMacro("Macro1", "<Action KeyCode=\"65\" Delay=\"0\" IsKeyUp=\"False\" /><Action KeyCode=\"0\" Delay=\"20\" IsKeyUp=\"False\" />");
                RefreshMacros();
                int before = Device.Lines().Length;
                // Waiting for "02 01" afterwards means the LED is on before the drop, and the log
                // window is restarted after it.
                Main_Control.RunHIDMessage(0x1416, 0, 0);
                LogSince(before, "SetFeature 00 02 01");
                before = Device.Lines().Length;
                Drag(p, Names(p), 1, 1);

                Assert.Equal("Macro1", SavedKey(1)["MacroName"].InnerText);
                string[] log = LogSince(before, "Callback 30 0B");
                // From here, "macro" is the index of the macro write and "matrix" the index of the
                // key-matrix write, as the LED-off/on comment in ProfileTests labels 0A and 0B.
                // The checks below require the LED to go off before the macro write, the 0A
                // callback before the matrix write, and the LED back on after the 0B callback.
                int macro = Array.FindIndex(log, l => l.Contains("SetFeature 00 0A 00 00 04"));
                int matrix = Array.FindIndex(log, l => l.Contains("SetFeature 00 0B 00 00 08"));
                Assert.True(Array.FindIndex(log, l => l.Contains("SetFeature 00 02 00")) < macro);
                // The macro is sent as four Write lines straight after its feature line, and the
                // matrix as eight.
                Assert.Equal(4, log.Skip(macro + 1).TakeWhile(l => l.Contains(" Write ")).Count());
                Assert.Contains(" Write 00 01 7F 04 00 14 ", log[macro + 1]);
                Assert.True(Array.FindIndex(log, l => l.Contains("Callback 30 0A")) < matrix);
                Assert.Equal(8, log.Skip(matrix + 1).TakeWhile(l => l.Contains(" Write ")).Count());
                Assert.Contains(LogSince(before, "SetFeature 00 02 01"), l => l.Contains("Callback 30 0B"));
            });
        }

        [Fact]
        public void DroppingAKeyAMediaFunctionOrDefaultSetsTheKey()
        {
            Ui.Run(() =>
            {
                MacroPanel p = Fresh();
                // Fresh has reset the keys. The page is then reopened in key-assign mode, where
                // the list holds key, media and default rows instead of macros.
                p = Open(true);
                // The captured key is set directly instead of recorded, and is saved in decimal as
                // 81.
                MacroPanel.GetKeymap = 0x51;
                Names(p).SelectedIndex = 1;
                Drag(p, Names(p), 1, 2);
                Assert.Equal("81", SavedKey(2)["MAP"].InnerText);

                Names(p).SelectedIndex = 2;
                Steps(p).SelectedIndex = 6;
                // Step 6 of the row at index 2 is dropped on key 2 and is saved as Function 55.
                Drag(p, Steps(p), 6, 2);
                Assert.Equal("55", SavedKey(2).GetAttribute("Function"));

                Names(p).SelectedIndex = 0;
                // Row 0 resets the key to DefaultKey.
                Drag(p, Names(p), 0, 2);
                Assert.Equal("DefaultKey", SavedKey(2).GetAttribute("Type"));
            });
        }

        [Fact]
        public void HoveringAKeyShowsWhatItIsAssignedTo()
        {
            Ui.Run(() =>
            {
                MacroPanel p = Fresh();
                // The key is changed in memory only, and the tooltip reads it from there.
                Keys[3] = new MacroKey { macroName = "Macro1" };
                Rectangle k = F<Rectangle[]>(p, "m_KeyRect")[3];
                Cursor.Position = p.PointToScreen(new Point(k.X + 5, k.Y + 5));
                Mouse(p, "OnMouseMove", new Point(k.X + 5, k.Y + 5));
                // The tooltip's visible window is reached through ToolTip's private tooltip_window
                // field.
                Control tip = F<Control>(F<ToolTip>(p, "toolTip1"), "tooltip_window");
                Assert.True(tip.Visible);
                Assert.Equal("Macro1", tip.Text);
            });
        }
    }
}
