/*
 * Drives the lighting panel of the docked UI through reflection: private fields give the effect
 * and colour buttons, the wheel, the sliders and the key rectangles. Protected Control handlers
 * are invoked to fake clicks, drags and key presses. Every action goes through Step, which waits
 * for the device-log lines it must bring and then for the log to settle, so the assertions see the
 * whole burst of reports. Each result is checked twice: in the profile XML reloaded from disk and
 * in the hex bytes of the 03, 04 and 0C SetFeature reports and the Write chunks after them.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using App;
using App.Tools;
using Framewrok;
using Framewrok.Hid.Struct_T95U;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The lighting page of the docked MK95 UI: each change is saved in the current profile and
    /// reaches the simulated keyboard through HidProcess.
    /// </summary>
    public class LightingTests
    {
        /// <summary>
        /// NonPublic | Instance covers both the panel's private fields and Control's protected On*
        /// handlers.
        /// </summary>
        const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;

        public LightingTests()
        {
            Frame.Start();
        }

        static LightingPanel Panel()
        {
            // The cast throws if device 0's UI form is not a Main_Control, so every panel test
            // needs that docked UI.
            return ((Main_Control)FormFrame.m_devList.GetDevInfo(0).uiForm).pnlLighting;
        }

        static T Field<T>(object owner, string name)
        {
            // GetField searches the runtime type, and a private field declared only in a base
            // class is not found; GetValue on the null result then throws.
            return (T)owner.GetType().GetField(name, Private).GetValue(owner);
        }

        /// <summary>
        /// Raises a control's own mouse or key event (OnMouseDown, OnMouseClick...).
        /// </summary>
        static void Raise(Control control, string on, EventArgs e)
        {
            // The protected method is found on Control, but Invoke dispatches virtually, so an
            // override in the control's own class runs as it would for real input.
            typeof(Control).GetMethod(on, Private).Invoke(control, new object[] { e });
        }

        static void Click(Control button)
        {
            // Only OnMouseClick is raised, at (5, 5); controls that act on mouse down or up need
            // Press instead.
            Raise(button, "OnMouseClick", new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0));
        }

        static void Press(Control control, Point at)
        {
            // Down and then up at the same point, as a real click delivers them.
            Raise(control, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, at.X, at.Y, 0));
            Raise(control, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, at.X, at.Y, 0));
        }

        static Point Centre(Rectangle rect)
        {
            // Integer division: a rectangle at (10, 20) of size 31 by 41 gives (25, 40).
            return new Point(rect.X + rect.Width / 2, rect.Y + rect.Height / 2);
        }

        /// <summary>
        /// Runs a step on the UI thread, waits for the device-log lines it must bring, then until
        /// the log stays still; returns the lines it brought.
        /// </summary>
        static string[] Step(Action step, Func<string[], bool> done)
        {
            // Lines already in the log are counted so that only the lines this step brings are
            // examined.
            int before = Device.Lines().Length;
            step();
            string[] lines = null;
            // The assignment inside the condition keeps the last snapshot, so lines holds what
            // satisfied done.
            Assert.True(Ui.Pump(() => done(lines = Device.Lines().Skip(before).ToArray())));
            int count;
            // Lines are read again until two reads in a row have the same count, so late reports
            // of the same burst are not left for the next step.
            do
            {
                count = lines.Length;
                Ui.Pump(() => false, 200);
                lines = Device.Lines().Skip(before).ToArray();
            } while (lines.Length != count);
            return lines;
        }

        static bool Led(string[] lines) { return lines.Any(l => l.Contains("SetFeature 00 03 ")); }
        static bool Rgb(string[] lines) { return lines.Any(l => l.Contains("SetFeature 00 04 ")); }
        /// <summary>
        /// Eight Write lines are the per-key chunks that AssertKeyColours reads after a 0C header.
        /// </summary>
        static bool PerKey(string[] lines) { return lines.Count(l => l.Contains(" Write ")) >= 8; }

        /// <summary>
        /// The bytes after the report ID of the last report of that command: "03 02 0A 04 ...".
        /// </summary>
        static string Report(string[] lines, string command)
        {
            // The trailing space makes the command match a whole byte token, and the last report
            // wins when a step sends several.
            string line = lines.Last(l => l.Contains("SetFeature 00 " + command + " "));
            // The offset 14 is the length of "SetFeature 00 ", so "... SetFeature 00 03 02 0A"
            // yields "03 02 0A".
            return line.Substring(line.IndexOf("SetFeature 00 ", StringComparison.Ordinal) + 14);
        }

        static string Hex(Color colour)
        {
            // Red gives "FF 00 00", the same spacing as the log, so StartsWith can compare
            // reports.
            return string.Format("{0:X2} {1:X2} {2:X2}", colour.R, colour.G, colour.B);
        }

        static XmlNode Lighting()
        {
            XmlDocument doc = new XmlDocument();
            // The file is read from disk, so the checks see what was saved rather than what the
            // panel holds in memory.
            doc.Load(Main_Control.ca_Setting.currentProfileData.FullFilePathName);
            return doc.SelectSingleNode("Profile/Lighting");
        }

        static Color Saved(XmlNode lighting, string name)
        {
            return ColorTranslator.FromWin32(int.Parse(lighting[name].InnerText));
        }

        static Color SelectedColour()
        {
            XmlNode lighting = Lighting();
            // SelColor is the index of the colour slot in use; "1" reads CircleColor_1.
            return Saved(lighting, "CircleColor_" + lighting["SelColor"].InnerText);
        }

        static void ChooseStatic(LightingPanel panel)
        {
            // Effect button 0 is clicked, and the wait is for the 03 report it brings.
            Step(() => Click(Field<BitmapBtn[]>(panel, "m_btnEffect")[0]), Led);
        }

        [Fact]
        public void EachEffectReachesTheKeyboardWithBrightnessSpeedAndColourType()
        {
            // The expected second byte of the 03 report for effect buttons 0 to 7, in order.
            byte[] codes = { 1, 2, 3, 8, 10, 11, 12, 13 };
            Ui.Run(() =>
            {
                BitmapBtn[] effects = Field<BitmapBtn[]>(Panel(), "m_btnEffect");
                for (int i = 0; i < 8; i++)
                {
                    string[] lines = Step(() => Click(effects[i]), Led);
                    XmlNode lighting = Lighting();
                    Assert.Equal(i.ToString(), lighting["EffectModeKind"].InnerText);
                    // Neon and RainbowWave are rainbow only; Rotate sets its own flag.
                    string led = string.Format("03 {0:X2} {1:X2} {2:X2} {3:X2} {4:X2} 01", codes[i], i == 2 || i == 3 ? 9 : 10,
                        int.Parse(lighting["Brightness"].InnerText) / 25, 5 - int.Parse(lighting["Tempo"].InnerText), i == 6 ? 1 : 0);
                    Assert.StartsWith(led, Report(lines, "03"));
                    // The colour report 04 must be sent before the effect report 03.
                    Assert.True(Array.FindIndex(lines, l => l.Contains("SetFeature 00 04 ")) < Array.FindIndex(lines, l => l.Contains("SetFeature 00 03 ")));
                    // After "04 00 00" come the red, green and blue bytes of the selected slot's
                    // colour.
                    Assert.StartsWith("04 00 00 " + Hex(SelectedColour()), Report(lines, "04"));
                }
            });
        }

        [Fact]
        public void ColourTypeReachesTheKeyboardAndPerKeySendsTheKeyColoursFirst()
        {
            Ui.Run(() =>
            {
                LightingPanel panel = Panel();
                BitmapBtn[] effects = Field<BitmapBtn[]>(panel, "m_btnEffect");
                BitmapBtn[] choices = Field<BitmapBtn[]>(panel, "m_btnChoice");
                ChooseStatic(panel);
                // Choice button 3 saves colour type 2.
                string[] lines = Step(() => Click(choices[3]), Led);
                Assert.Equal("2", Lighting()["EffectColorType"].InnerText);
                // The lower bound 0 also requires a 0C report to exist, and it must come no later
                // than the 03 report.
                Assert.InRange(Array.FindIndex(lines, l => l.Contains("SetFeature 00 0C ")), 0, Array.FindIndex(lines, l => l.Contains("SetFeature 00 03 ")));
                Assert.StartsWith("03 33 0A", Report(lines, "03"));

                // Effect 1 is chosen before choices 1 and 0, so the colour type byte can be
                // checked as 09 and then 0A.
                Step(() => Click(effects[1]), Led);
                lines = Step(() => Click(choices[1]), Led);
                Assert.Equal("1", Lighting()["EffectColorType"].InnerText);
                Assert.StartsWith("03 02 09", Report(lines, "03"));
                lines = Step(() => Click(choices[0]), Led);
                Assert.Equal("0", Lighting()["EffectColorType"].InnerText);
                Assert.StartsWith("03 02 0A", Report(lines, "03"));
                // Without the per-key type no 0C report may be sent.
                Assert.DoesNotContain(lines, l => l.Contains("SetFeature 00 0C "));
            });
        }

        [Fact]
        public void ColourPickedOnTheWheelReachesTheKeyboard()
        {
            Ui.Run(() =>
            {
                LightingPanel panel = Panel();
                ChooseStatic(panel);
                Control wheel = Field<Control>(panel, "m_colorWheel");
                // The wheel is pressed 20 pixels from its right edge and then 20 from its left,
                // both on its horizontal middle.
                string[] reports = new[] { wheel.Width - 20, 20 }.Select(x =>
                {
                    string[] lines = Step(() => Press(wheel, new Point(x, wheel.Height / 2)), Rgb);
                    Assert.StartsWith("04 00 00 " + Hex(SelectedColour()), Report(lines, "04"));
                    return Report(lines, "04");
                }).ToArray();
                // Right of the centre is a red, left of it a cyan.
                Assert.True(string.CompareOrdinal(reports[0].Substring(9, 2), reports[0].Substring(12, 2)) > 0);
                Assert.True(string.CompareOrdinal(reports[1].Substring(9, 2), reports[1].Substring(12, 2)) < 0);
            });
        }

        [Fact]
        public void TypedChannelReachesTheKeyboardAndIsHeldTo255()
        {
            Ui.Run(() =>
            {
                LightingPanel panel = Panel();
                ChooseStatic(panel);
                TextBox red = Field<BitmapEdit>(panel, "m_EditR").txtEdit;
                // Setting Text raises TextChanged as typing would, and the wait is for a 04
                // report.
                string[] lines = Step(() => red.Text = "12", Rgb);
                Assert.Equal(12, SelectedColour().R);
                Assert.StartsWith("04 00 00 0C", Report(lines, "04"));
                // 300 must be clamped to 255 in the box, in the profile and in the report.
                lines = Step(() => red.Text = "300", Rgb);
                Assert.Equal("255", red.Text);
                Assert.Equal(255, SelectedColour().R);
                Assert.StartsWith("04 00 00 FF", Report(lines, "04"));
            });
        }

        [Fact]
        public void EmptyChannelBoxOrALetterSendsNothing()
        {
            Ui.Run(() =>
            {
                LightingPanel panel = Panel();
                ChooseStatic(panel);
                TextBox green = Field<BitmapEdit>(panel, "m_EditG").txtEdit;
                string value = green.Text;
                Color colour = SelectedColour();
                // With an always-true predicate, Step only waits for the log to settle; an empty
                // box must send no SetFeature at all and leave the saved colour as it was.
                Assert.DoesNotContain(Step(() => green.Text = "", l => true), l => l.Contains("SetFeature"));
                Assert.Equal(colour, SelectedColour());

                KeyPressEventArgs letter = new KeyPressEventArgs('x'), digit = new KeyPressEventArgs('7');
                Raise(green, "OnKeyPress", letter);
                Raise(green, "OnKeyPress", digit);
                // A letter is marked handled, so it is kept out of the box; a digit is let
                // through.
                Assert.True(letter.Handled);
                Assert.False(digit.Handled);
                // The original value is typed back, and its 04 report is awaited.
                Step(() => green.Text = value, Rgb);
            });
        }

        [Fact]
        public void ColourSlotsSelectFillAndDeleteAndTheLastDeletedBringsRedBack()
        {
            Ui.Run(() =>
            {
                LightingPanel panel = Panel();
                ChooseStatic(panel);
                Control wheel = Field<Control>(panel, "m_colorWheel");
                // A colour from the left of the wheel is given to the selected slot before the
                // slots are deleted.
                Step(() => Press(wheel, new Point(20, wheel.Height / 2)), l => true);
                Rectangle[] slots = Field<Rectangle[]>(panel, "m_BtnColor");
                BitmapBtn delete = Field<BitmapBtn>(panel, "m_btnDeleteColor");

                int shown = Main_Control.ca_Setting.currentProfileData.lightData.ShowCircleColor.Count(s => s);
                // All but one of the shown slots are deleted without waiting for a report; the
                // last delete must bring a 04 report.
                for (int i = 1; i < shown; i++)
                    Step(() => Click(delete), l => true);
                string[] lines = Step(() => Click(delete), Rgb);
                XmlNode lighting = Lighting();
                // Once the last slot is deleted, slot 0 is selected and shown, slot 1 hidden, and
                // slot 0 holds red.
                Assert.Equal(new[] { "0", "True", "False" }, new[] { lighting["SelColor"].InnerText, lighting["ShowCircleColor_0"].InnerText, lighting["ShowCircleColor_1"].InnerText });
                Assert.Equal(Color.Red.ToArgb(), Saved(lighting, "CircleColor_0").ToArgb());
                Assert.StartsWith("04 00 00 FF 00 00", Report(lines, "04"));

                // Pressing the hidden slot 1 shows it, selects it and fills it with the wheel's
                // current colour.
                lines = Step(() => Press(panel, Centre(slots[1])), Rgb);
                lighting = Lighting();
                Assert.Equal(new[] { "1", "True" }, new[] { lighting["SelColor"].InnerText, lighting["ShowCircleColor_1"].InnerText });
                Assert.Equal(Hex(((ColorWheel)wheel).SelectedHSLColor.Color), Hex(Saved(lighting, "CircleColor_1")));
                Assert.StartsWith("04 00 00 " + Hex(Saved(lighting, "CircleColor_1")), Report(lines, "04"));

                // Selecting slot 0 again sends its red.
                lines = Step(() => Press(panel, Centre(slots[0])), Rgb);
                Assert.Equal("0", Lighting()["SelColor"].InnerText);
                Assert.StartsWith("04 00 00 FF 00 00", Report(lines, "04"));
            });
        }

        [Fact]
        public void InNeonTheDeleteButtonDoesNothingAndTheGreyedChannelsStayReadable()
        {
            Ui.Run(() =>
            {
                LightingPanel panel = Panel();
                // Effect button 3 is chosen; its 03 report is awaited.
                Step(() => Click(Field<BitmapBtn[]>(panel, "m_btnEffect")[3]), Led);
                string file = Main_Control.ca_Setting.currentProfileData.FullFilePathName;
                DateTime saved = System.IO.File.GetLastWriteTimeUtc(file);
                Step(() => Click(Field<BitmapBtn>(panel, "m_btnDeleteColor")), l => true);
                // An unchanged write time shows the delete click did not save the profile.
                Assert.Equal(saved, System.IO.File.GetLastWriteTimeUtc(file));
                TextBox red = Field<BitmapEdit>(panel, "m_EditR").txtEdit;
                // The greyed channel box must keep its text colour apart from its background.
                Assert.NotEqual(red.BackColor, red.ForeColor);
                // Effect 0 is chosen again before the test ends.
                ChooseStatic(panel);
            });
        }

        [Fact]
        public void BrightnessAndTempoSlidersReachTheKeyboard()
        {
            Ui.Run(() =>
            {
                LightingPanel panel = Panel();
                ChooseStatic(panel);
                foreach (string name in new[] { "m_SdBrightness", "m_SdTempo" })
                {
                    PngHSliderBar slider = Field<PngHSliderBar>(panel, name);
                    BitmapBtn thumb = slider.ControlBar;
                    // The thumb is dragged to steps 2, 1 and 3 of 0 to 4.
                    foreach (int step in new[] { 2, 1, 3 })
                    {
                        string[] lines = Step(() =>
                        {
                            // A move without a button, then one with the left button at (5, 5),
                            // starts the drag before the move to the target.
                            Raise(thumb, "OnMouseMove", new MouseEventArgs(MouseButtons.None, 0, 5, 5, 0));
                            Raise(thumb, "OnMouseMove", new MouseEventArgs(MouseButtons.Left, 0, 5, 5, 0));
                            // The X is relative to the thumb: x - 5 is the distance from its Left
                            // to the step's position; with a 200-pixel track, step 1 and Left 100,
                            // x is 5 + 50 - 100 = -45.
                            Raise(thumb, "OnMouseMove", new MouseEventArgs(MouseButtons.Left, 0, 5 + (slider.Width - thumb.Width) * step / 4 - thumb.Left, 5, 0));
                        }, l => step == 2 || Led(l));
                        // Step 2 is placed first and need not bring a report; it is not checked,
                        // so steps 1 and 3 are both real moves.
                        if (step == 2)
                            continue;
                        XmlNode lighting = Lighting();
                        if (name == "m_SdBrightness")
                        {
                            Assert.Equal((25 * step).ToString(), lighting["Brightness"].InnerText);
                            // Brightness 25 * step is saved and the report's fourth byte carries
                            // the step: step 3 gives "75" and "03".
                            Assert.Equal(step.ToString("X2"), Report(lines, "03").Substring(9, 2));
                        }
                        else
                        {
                            Assert.Equal((1 + step).ToString(), lighting["Tempo"].InnerText);
                            // Tempo 1 + step is saved and the fifth byte carries 4 - step: step 1
                            // gives "2" and "03", the same 5 - Tempo as in the effect test.
                            Assert.Equal((4 - step).ToString("X2"), Report(lines, "03").Substring(12, 2));
                        }
                    }
                }
            });
        }

        [Fact]
        public void SyncStartReachesTheKeyboardAfterTheTickCountWraps()
        {
            Ui.Run(() =>
            {
                // The sync button belongs to the frame's main form, not the lighting panel.
                Control sync = Field<Control>(Frame.Form, "m_SyncBtn");
                MouseEventArgs up = new MouseEventArgs(MouseButtons.Left, 1, 1, 1, 0);
                // The last start's tick count above the present one, as once the count is negative.
                typeof(LightingPanel).GetField("start_tc", Private).SetValue(Panel(), int.MaxValue);
                int before = Device.Lines().Length;
                // The first mouse up must bring a 00 41 report within 3000 ms.
                Raise(sync, "OnMouseUp", up);
                bool started = Ui.Pump(() => Device.Lines().Skip(before).Any(l => l.Contains("slot=0 SetFeature 00 41 ")), 3000);
                // The second mouse up runs before started is asserted, so it happens whether or
                // not the report came; its 03 report is awaited.
                Step(() => Raise(sync, "OnMouseUp", up), Led);
                Assert.True(started);
            });
        }

        [Fact]
        public void SliderSetByCodeOrGivenANewRangePlacesThumbAndLabelAsADragDoes()
        {
            Ui.Run(() =>
            {
                PngHSliderBar slider = Field<PngHSliderBar>(Panel(), "m_SdBrightness");
                BitmapBtn thumb = slider.ControlBar;
                Label label = Field<Label>(slider, "lblSliderValue");
                int value = slider.Value;
                // Going to 0 first makes setting 50 a real change.
                slider.Value = 0;
                slider.Value = 50;
                // With a maximum of 100, 50 is step 2, so the label sits two step widths right of
                // its starting Left.
                Assert.Equal(Field<int>(slider, "lblSliderValueInitLeft") + Convert.ToInt32(2 * Field<float>(slider, "stepWidth")), label.Left);
                // With a maximum of 200 the value 50 is a quarter of the range, and thumb.Left is
                // read before the maximum and value are restored.
                slider.MaxSliderValue = 200;
                int quarter = thumb.Left;
                slider.MaxSliderValue = 100;
                slider.Value = value;
                // With a 200-pixel track the thumb must stand at Left 50.
                Assert.Equal(Convert.ToInt32((slider.Width - thumb.Width) / 4f), quarter);
            });
        }

        /// <summary>
        /// The eight chunks after the last PER_KEY header hold each key's saved colour at the slot
        /// of its firmware code.
        /// </summary>
        static byte[] AssertKeyColours(string[] lines)
        {
            // The last header is used, so earlier per-key writes in the same burst are ignored.
            int header = Array.FindLastIndex(lines, l => l.Contains("SetFeature 00 0C 00 00 08 "));
            string[] chunks = lines.Skip(header + 1).Take(8).ToArray();
            Assert.All(chunks, l => Assert.Contains(" Write ", l));
            // The offset 7 is the length of " Write "; the hex bytes of the eight chunks are
            // joined into one array.
            byte[] data = chunks.SelectMany(l => l.Substring(l.IndexOf(" Write ", StringComparison.Ordinal) + 7).Split(' ').Select(b => Convert.ToByte(b, 16))).ToArray();
            XmlNode lighting = Lighting();
            for (int i = 0; i < 105; i++)
            {
                // Each of the 105 keys has its firmware code in the keyboard button XML.
                int fw = int.Parse(Main_Control.ca_Setting.xmlKbBtn.SelectSingleNode("root/KEYBOARD/BUTTON_" + i + "/FW_CODE").InnerText);
                int slot = Array.IndexOf(FWDefine_T95U.FwLEDKey, (byte)fw);
                Color colour = Saved(lighting, "BtnKeyColor_" + i);
                // Each slot is four bytes, 0 then red, green and blue: slot 3 covers bytes 12 to
                // 15.
                Assert.Equal(new byte[] { 0, colour.R, colour.G, colour.B }, data.Skip(slot * 4).Take(4));
            }
            return data;
        }

        [Fact]
        public void PerKeyClickAndDragReachTheKeyboardAtEachKeysFirmwareSlot()
        {
            Ui.Run(() =>
            {
                LightingPanel panel = Panel();
                ChooseStatic(panel);
                // Choice button 3 selects the per-key colour type.
                Step(() => Click(Field<BitmapBtn[]>(panel, "m_btnChoice")[3]), Led);
                Rectangle[] keys = Field<Rectangle[]>(panel, "m_KeyRect");

                // A click turns a key on or off.
                byte[] first = AssertKeyColours(Step(() => Press(panel, Centre(keys[60])), PerKey));
                // The second click on key 60 must change the data the first sent.
                byte[] second = AssertKeyColours(Step(() => Press(panel, Centre(keys[60])), PerKey));
                Assert.NotEqual(first, second);

                // A rectangle from the area's corner paints every key it touches.
                Rectangle area = Field<Rectangle>(panel, "m_drawRect");
                // The drag starts just inside the drawing area's top-left corner and ends at the
                // centre of key 40.
                Point from = new Point(area.X + 1, area.Y + 1), to = Centre(keys[40]);
                string[] lines = Step(() =>
                {
                    Raise(panel, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, from.X, from.Y, 0));
                    Raise(panel, "OnMouseMove", new MouseEventArgs(MouseButtons.Left, 0, to.X, to.Y, 0));
                    Raise(panel, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, to.X, to.Y, 0));
                }, PerKey);
                // The whole drag sends a single per-key header.
                Assert.Equal(1, lines.Count(l => l.Contains("SetFeature 00 0C ")));
                AssertKeyColours(lines);
                XmlNode lighting = Lighting();
                Rectangle drawn = Rectangle.FromLTRB(from.X, from.Y, to.X, to.Y);
                // Keys whose rectangles touch the dragged rectangle are the ones expected to be
                // painted; more than 10 keeps the check from passing on a near-empty drag.
                int[] painted = Enumerable.Range(0, 105).Where(i => keys[i].IntersectsWith(drawn)).ToArray();
                Assert.True(painted.Length > 10);
                Assert.All(painted, i => Assert.Equal(Hex(SelectedColour()), Hex(Saved(lighting, "BtnKeyColor_" + i))));
            });
        }

        [Fact]
        public void KeyPicturePreviewsTheEffectUntilTheUiCloses()
        {
            Ui.Run(() =>
            {
                LightingPanel panel = Panel();
                Step(() => Click(Field<BitmapBtn[]>(panel, "m_btnEffect")[3]), Led);
                // Neon: the effect timer draws the frames, the multimedia timer walks the hues.
                int frame = Field<int>(panel, "m_iDisplayIndex"), hue = Field<int>(panel, "m_EffectIndex");
                // The wait needs more than two new frames and a changed hue.
                Assert.True(Ui.Pump(() => Field<int>(panel, "m_iDisplayIndex") > frame + 2 && Field<int>(panel, "m_EffectIndex") != hue));

                DeviceInfo devinfo = FormFrame.m_devList.GetDevInfo(0);
                ((FrameProcess)devinfo.hidObj).OnCloseUI();
                bool[] stopped = { !panel.Timer_Effect.Enabled, Field<uint>(panel, "timerId") == 0 };

                // With uiForm cleared and bShowUI set, OnOpenUI builds the UI again; the test
                // waits until a visible Main_Control stands there.
                devinfo.uiForm = null;
                FormFrame.m_MainHID.bShowUI = true;
                Frame.Form.OnOpenUI(true);
                Assert.True(Ui.Pump(() => devinfo.uiForm is Main_Control && devinfo.uiForm.Visible));
                // The stopped flags are asserted only after the UI is reopened, so a failure does
                // not leave it closed.
                Assert.Equal(new[] { true, true }, stopped);
            });
        }
    }
}
