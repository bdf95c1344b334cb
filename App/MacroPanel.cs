/*
 * Shows and edits keyboard macros and key assignments in a skinned panel. The panel switches
 * between two modes through the static bKeyassign flag. Macro mode lists macro files in the name
 * list and their recorded steps in the step list. Key-assign mode lists fixed rows for the default
 * key, a captured keyboard key and media functions. Dragging a row onto a key area writes a BtnKey
 * into the current profile, saves it and notifies the device. The nested MacroRecord turns hook
 * messages into step rows and reports back through callbacks, MacroEditRec captures one key code
 * to edit a step, and LoadSkin must run before the panel's handlers or PutAllSetting are used.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Diagnostics;
using App.Struct;
using App.Popup;
using System.Xml;
using App.Tools;
using System.Runtime.InteropServices;

namespace App
{
    /// <summary>
    /// Each panel is built in three stages: the constructor sets sizes and the auto-click hook,
    /// LoadSkin creates every child control and the key images, and PutAllSetting fills the lists
    /// for the current profile. The lists and scroll bars live in static fields, so calling
    /// LoadSkin on another instance replaces the controls that every static member reads.
    /// </summary>
    public class MacroPanel : Panel
    {
        /// <summary>
        /// These five buttons work on whole macro files or switch modes. RefreshBtnStatus and
        /// RefreshBtnStatusREC enable or disable them together.
        /// </summary>
        private App.Tools.BitmapBtn m_btnAdd = new App.Tools.BitmapBtn();
        private App.Tools.BitmapBtn m_btnDelete = new App.Tools.BitmapBtn();
        private App.Tools.BitmapBtn m_btnImport = new App.Tools.BitmapBtn();
        private App.Tools.BitmapBtn m_btnExport = new App.Tools.BitmapBtn();
        private App.Tools.BitmapBtn m_btnKeyassign = new App.Tools.BitmapBtn();

        /// <summary>
        /// These two buttons add or delete one step of the selected macro through m_macroRecord.
        /// </summary>
        private App.Tools.BitmapBtn m_btnActAdd = new App.Tools.BitmapBtn();
        private App.Tools.BitmapBtn m_btnActDelete = new App.Tools.BitmapBtn();

        /// <summary>
        /// bmpFrmNormal is the unpressed panel image and also defines the panel's window region.
        /// bmpFrmDown is the pressed image that LoadSkin cuts into per-key pieces in
        /// m_KeyBitmap_Check.
        /// </summary>
        private Bitmap bmpFrmNormal;
        private Bitmap bmpFrmDown;

        /// <summary>
        /// The name list and its scroll bar are static so that the static properties recRecord,
        /// bREC and CntNameList can reach them without an instance.
        /// </summary>
        static private MacroNameListBox m_nameList;
        static private App.Tools.CustomScrollbar m_nameListScroll;
        public App.Struct.FileManage m_MacroManage;

        /// <summary>
        /// There is one hit rectangle per key, read from the keyboard layout XML. The same
        /// rectangles are used for tooltips on hover, for finding the drop target and for painting
        /// assigned keys.
        /// </summary>
        private Rectangle[] m_KeyRect = new Rectangle[Commdefines.KEY_NUM];
        /// <summary>
        /// The label follows the cursor during a drag. For a macro drop, its Text is the macro name
        /// stored in the new MacroKey, so it must hold the dragged row's text when the mouse is
        /// released.
        /// </summary>
        private Label dragLabel = new Label();
        /// <summary>
        /// These hold the MouseDown arguments of a press that landed inside the selected row.
        /// ctrl_MouseMove compares the current location with the saved one and starts a drag on the
        /// first move away from it.
        /// </summary>
        private MouseEventArgs _pos_namelist = null;
        private MouseEventArgs _pos_macrolist = null;

        /// <summary>
        /// bdrag is true from the first drag move until MouseUp. While it is set, the hover tooltip
        /// is suppressed.
        /// </summary>
        private bool bdrag = false;
        /// <summary>
        /// These hold the row indexes that were pressed, or -1 when no drag can start. The import
        /// button resets idrag_namelist to -1 so a stale press cannot start a drag.
        /// </summary>
        private int idrag_namelist = -1;
        private int idrag_macrolist = -1;

        static private MacroListBox m_macroList;
        private MacroRecord m_macroRecord;
        static private bool brec;
        static private App.Tools.ScrollbarMacroList m_macroListScroll;

        /// <summary>
        /// This document is the file behind the selected macro row. FullFilePathName is set before
        /// each load or save, and CopyFromListBox/Save write the step list back to it.
        /// </summary>
        private App.Struct.MacroDocument m_macroDoc = new App.Struct.MacroDocument();
        /// <summary>
        /// The profile's key array is captured once, at construction. Writes through this field
        /// change the same array the profile saves. If the profile later replaces its array, this
        /// field still points at the old one.
        /// </summary>
        private BtnKey[] m_btnKeyData = Main_Control.ca_Setting.currentProfileData.btnKeys;

        private System.ComponentModel.IContainer components = null;

        static private Rectangle recrecord;
        /// <summary>
        /// The getter re-reads the name list's record rectangle on every call.
        /// MacroRecord.RecRecord reads it through this property.
        /// </summary>
        static public Rectangle recRecord
        {
            get
            {
                recrecord = m_nameList.rectRec;
                return recrecord;
            }
            set
            {
                recrecord = value;
            }
        }

        /// <summary>
        /// The name list's bRec flag is the single source of the recording state: the getter reads
        /// it and the setter writes through to it. The name list toggles it itself when its record
        /// area is clicked and then raises RecStatus.
        /// </summary>
        public static bool bREC
        {
            get
            {
                brec = m_nameList.bRec;
                return brec;
            }
            set
            {
                brec = value;
                m_nameList.bRec = brec;
            }
        }

        /// <summary>
        /// The mode flag is static so that MacroListBox's drawing code can read it. iNamelistIndex
        /// remembers the key-assign row (1 keyboard key, 2 media), iMacrolistIndex the media row,
        /// and iMacroIndex the macro row, so each mode's selection returns after a switch.
        /// </summary>
        public static bool bKeyassign = false;
        public static int iNamelistIndex = 1;
        public static int iMacrolistIndex = 0;
        public static int iMacroIndex = 1;
        private ToolTip toolTip1 = new ToolTip();
        static private int icntNamelist;
        static private int icntlist;

        /// <summary>
        /// iPageItem is the number of rows that fit without scrolling; the constructor sets it by
        /// resolution. The scroll bars are hidden while a list has no more rows than this, and the
        /// scroll handlers ignore lists shorter than it.
        /// </summary>
        static private int iPageItem = 9;
        private int iTextsize = 10;
        private int iTextsize1 = 11;
        private int iItemsize = 22;
        /// <summary>
        /// This holds the key code last captured in key-assign mode. 0 means nothing has been
        /// captured, and the code checks for 0 before showing or assigning a key.
        /// </summary>
        static private byte byKeymap;
        public static int CntNameList
        {
            get
            {
                int iOverflow = m_nameList.Items.Count - iPageItem;
                if (iOverflow > m_nameListScroll.LargeChange)
                {
                    icntNamelist = iOverflow / m_nameListScroll.LargeChange;
                }
                else if (m_nameList.Items.Count > iPageItem)
                {
                    icntNamelist = m_nameListScroll.LargeChange / iOverflow;
                }
                else
                    icntNamelist = 0;

                return icntNamelist;
            }

        }
        public static int CntList
        {
            get
            {
                int iOverflow = m_macroList.Items.Count - iPageItem;
                if (iOverflow > m_macroListScroll.LargeChange)
                {
                    icntlist = iOverflow / m_macroListScroll.LargeChange;
                }
                else if (m_macroList.Items.Count > iPageItem)
                {
                    icntlist = m_macroListScroll.LargeChange / iOverflow;
                }
                else
                    icntlist = 0;

                return icntlist;
            }

        }

        public static byte GetKeymap
        {
            get
            {
                return byKeymap;
            }
            set
            {
                byKeymap = value;
            }
        }

        /// <summary>
        /// The constructor creates no child controls; LoadSkin does. The handler subscribed at its
        /// end uses m_macroRecord and m_nameList, which only exist after LoadSkin has run.
        /// </summary>
        public MacroPanel()
        {
            InitializeComponent();

            toolTip1.AutoPopDelay = 5000;
            toolTip1.InitialDelay = 100;
            toolTip1.ReshowDelay = 100;
            toolTip1.ShowAlways = true;

            // The first branch is for the resolution flag being set. The second uses smaller fonts
            // and rows and fits 8 rows per page instead of 9.
            if (Commdefines.CurrentResolution)
            {
                iTextsize = 10;
                iTextsize1 = 11;
                iItemsize = 22;
                iPageItem = 9;
            }
            else
            {
                iTextsize = 8;
                iTextsize1 = 9;//字體
                iItemsize = 20;
                iPageItem = 8;
            }

            // The saved key code is restored from the profile, so a key captured in an earlier
            // session can still be dragged onto a key.
            GetKeymap = Main_Control.ca_Setting.currentProfileData.settingData.byKeyAssign;

            Main_Control.ClickAutoEvent += new EventHandler(ClickAutoEvent);
        }

        /// <summary>
        /// Commits any open delay edit and ends key-code capture in the recorder, then closes the
        /// inline rename box of the name list. It is also wired to the name list's MouseClick.
        /// </summary>
        private void ClickAutoEvent(object sender, EventArgs e)
        {
           m_macroRecord.EndEdit();
            m_nameList.EndEdit();
           
        }

        public void LoadSkin()
        {
       // Loads all images and XML-placed rectangles, creates the lists, scroll bars and recorder,
       // and cuts the pressed image per key. Only the four frame images come from the "_US" skin
       // folder for the US layout; icons and scroll images always come from skinPath.
       XmlDocument docSkin = Main_Control.ca_Setting.xmlSkin;
            XmlDocument docBtn = Main_Control.ca_Setting.xmlBtn;
            XmlDocument docString = Main_Control.ca_Setting.xmlString;
            XmlDocument xmlKbBtn = Main_Control.ca_Setting.xmlKbBtn;
            string skinPath = Commdefines.SkinPath;
            Bitmap bmpFrmOver;
            Bitmap bmpFrmDisable;

            // The last character of skinPath, its trailing separator, is dropped and "_US\" is
            // appended, so "Skin\" becomes "Skin_US\".
            string SkinPath_US = skinPath.Substring(0, skinPath.Length - 1) + "_US\\";
            if (Commdefines.KB_Layout == Commdefines.Layout.US)
            {
                bmpFrmNormal = PublicObj.GetImageFile("root/MACROPANEL/NORMAL", docSkin, SkinPath_US);
                bmpFrmOver = PublicObj.GetImageFile("root/MACROPANEL/OVER", docSkin, SkinPath_US);
                bmpFrmDown = PublicObj.GetImageFile("root/MACROPANEL/DOWN", docSkin, SkinPath_US);
                bmpFrmDisable = PublicObj.GetImageFile("root/MACROPANEL/DISABLE", docSkin, SkinPath_US);
            }
            else
            {
                bmpFrmNormal = PublicObj.GetImageFile("root/MACROPANEL/NORMAL", docSkin, skinPath);
                bmpFrmOver = PublicObj.GetImageFile("root/MACROPANEL/OVER", docSkin, skinPath);
                bmpFrmDown = PublicObj.GetImageFile("root/MACROPANEL/DOWN", docSkin, skinPath);
                bmpFrmDisable = PublicObj.GetImageFile("root/MACROPANEL/DISABLE", docSkin, skinPath);
            }

            // The panel's region is shaped by the normal frame bitmap.
            Framewrok.Tools.BitmapRegion.CreateControlRegion(this, bmpFrmNormal);

            // One ButtonInfo carries the frame images, the MACRO XML node and the click callback
            // for all seven buttons. Each InitBtn call differs only by the child node name it
            // passes.
            ButtonInfo button_info = new ButtonInfo(bmpFrmNormal, bmpFrmOver, bmpFrmDown, bmpFrmDisable, bmpFrmDown, null);
            button_info.xmlNode = docBtn.SelectSingleNode("root/MACRO");
            button_info.clickCallback = Btn_MouseClick;
            button_info.parent = this;

            dragLabel.BackColor = Color.FromArgb(22, 71, 65);
            dragLabel.ForeColor = Color.FromArgb(0, 253, 250);
            dragLabel.Font = new Font(Commdefines.FontGOTHIC, 12, FontStyle.Regular);
            dragLabel.Visible = false;
            dragLabel.AutoSize = true;
            Controls.Add(dragLabel);

            //macro panel
            m_btnAdd.InitBtn(button_info, "BUTTON_ADD");
            m_btnDelete.InitBtn(button_info, "BUTTON_DELETE");
            m_btnImport.InitBtn(button_info, "BUTTON_IMPORT");
            m_btnExport.InitBtn(button_info, "BUTTON_EXPORT");
            m_btnKeyassign.InitBtn(button_info, "BUTTON_KEYASSIGN");
            XmlNode node_temp = docString.SelectSingleNode("root/MACRO/BUTTON_KEYASSIGN");
            m_btnKeyassign.InitTextSize(FontStyle.Bold, iTextsize, Commdefines.FontGOTHIC);
            m_btnKeyassign.InitTextColor(Color.FromArgb(0, 253, 250), Color.FromArgb(0, 253, 250), Color.White);
            // The button starts with the key-assign caption. RefreshBtnStatus later swaps it for
            // the caption of whichever mode the button would switch to.
            m_btnKeyassign.Text = node_temp.InnerText;

            node_temp = button_info.xmlNode.SelectSingleNode("PANEL_STROKE");//螢光筆區域
            node_temp = button_info.xmlNode.SelectSingleNode("NAMELIST");
            // StringToPos turns the node's text into the list's rectangle within the panel.
            Rectangle rect_nameListtemp = App.Tools.BitmapBtn.StringToPos(node_temp.InnerText);
            m_nameList = new MacroNameListBox(this, rect_nameListtemp);
            m_nameList.Font = new Font(Commdefines.FontGOTHIC, iTextsize1, FontStyle.Regular);
            m_nameList.ItemHeight = iItemsize;
            // A (object, EventArgs) handler is accepted as a MouseEventHandler through delegate
            // contravariance, so a click in the name list ends open edits.
            m_nameList.MouseClick += new MouseEventHandler(ClickAutoEvent);
            m_nameList.MouseDown += new MouseEventHandler(ctrl_MouseDown);
            m_nameList.MouseMove += new MouseEventHandler(ctrl_MouseMove);
            m_nameList.MouseUp += new MouseEventHandler(ctrl_MouseUp);
            m_nameList.SelectedIndexChanged += new EventHandler(M_nameList_SelectedIndexChanged);
            // RecStatus fires after the name list flips bRec from its record area.
            // callbackEventChanged fires after an inline rename is committed.
            m_nameList.RecStatus += new EventHandler(M_nameList_RecStatus);
            m_nameList.callbackEventChanged += new MacroNameListBox.CallbackEventChanged(OnNameListEdit);

            m_nameList.BmpIcon = PublicObj.GetImageFile("root/MACRONAME/NAME_ICON", docSkin, skinPath);
            m_nameList.BmpRec = PublicObj.GetImageFile("root/MACRONAME/REC", docSkin, skinPath);
            m_nameList.BmpStop = PublicObj.GetImageFile("root/MACRONAME/REC_STOP", docSkin, skinPath);

            Bitmap BmpUp = PublicObj.GetImageFile("root/MACRONAME/SCROLL_UP", docSkin, skinPath);
            Bitmap BmpDown = PublicObj.GetImageFile("root/MACRONAME/SCROLL_DOWN", docSkin, skinPath);
            Bitmap BmpMiddle = PublicObj.GetImageFile("root/MACRONAME/SCROLL_MIDDLE", docSkin, skinPath);
            node_temp = button_info.xmlNode.SelectSingleNode("NAMELIST_SCROLL");
            Rectangle rect_namelistScroll = App.Tools.BitmapBtn.StringToPos(node_temp.InnerText);
            // The scroll bar maximum is the list's display height. The scroll handlers map the
            // bar's Value to a top row index.
            m_nameListScroll = new App.Tools.CustomScrollbar(this, rect_namelistScroll, BmpUp, BmpDown, BmpMiddle);
            m_nameListScroll.Minimum = 0;
            m_nameListScroll.Maximum = m_nameList.DisplayRectangle.Height;
            m_nameListScroll.LargeChange = m_nameListScroll.Maximum / m_nameListScroll.Height + m_nameList.Height;
            m_nameListScroll.Value = Math.Abs(m_nameList.AutoScrollOffset.Y);
            m_nameListScroll.Scroll += new EventHandler(m_nameListScroll_Scroll);

            //actionbutton
            m_btnActAdd.InitBtn(button_info, "BUTTON_ACT_ADD");
            m_btnActDelete.InitBtn(button_info, "BUTTON_ACT_DEL");

            node_temp = button_info.xmlNode.SelectSingleNode("MACROLIST");
            Rectangle rect_macroListtemp = App.Tools.BitmapBtn.StringToPos(node_temp.InnerText);
            // The step list shows MacroStep rows, or plain media names in key-assign media mode;
            // its DrawItem code tells the two apart.
            m_macroList = new MacroListBox(this, rect_macroListtemp);
            m_macroList.SetFont(Commdefines.FontGOTHIC, iTextsize1, FontStyle.Regular);
            m_macroList.ItemHeight = iItemsize;
            m_macroList.MouseDown += new MouseEventHandler(ctrl_MouseDown);
            m_macroList.MouseMove += new MouseEventHandler(ctrl_MouseMove);
            m_macroList.MouseUp += new MouseEventHandler(ctrl_MouseUp);
            m_macroList.MouseDoubleClick += new MouseEventHandler(M_macroList_MouseDoubleClick);

            m_macroList.BmpKeyUp = PublicObj.GetImageFile("root/MACROLIST/KEY_UP", docSkin, skinPath);
            m_macroList.BmpKeyDown = PublicObj.GetImageFile("root/MACROLIST/KEY_DOWN", docSkin, skinPath);
            m_macroList.BmpTime = PublicObj.GetImageFile("root/MACROLIST/CLOCK", docSkin, skinPath);
            node_temp = docString.SelectSingleNode("root/MACRO/DELAY");
            // The delay suffix comes from the string table and replaces the list's built-in
            // default.
            m_macroList.StrDelay = node_temp.InnerText;

            // The recorder writes straight into the step list. Its constructor also builds a
            // MacroEditRec whose capture list is added on top of the step list. RecordBtnList
            // gives the recorder the name list, whose record area it locates through RecRecord.
            m_macroRecord = new MacroRecord(m_macroList);
            m_macroRecord.RecordBtnList = m_nameList;
            // A full list goes to OnEventFull, which stops recording and saves. A finished step
            // edit goes to OnEditEventComplete, which saves the edited macro.
            m_macroRecord.callbackEventFull = new MacroRecord.CallbackEventFull(OnEventFull);
            m_macroRecord.callbackEventChanged = new MacroRecord.CallbackEventChanged(OnEditEventComplete);

            node_temp = button_info.xmlNode.SelectSingleNode("MACROLIST_SCROLL");
            Rectangle rect_macrolistScroll = App.Tools.BitmapBtn.StringToPos(node_temp.InnerText);
            m_macroListScroll = new App.Tools.ScrollbarMacroList(this, rect_macrolistScroll, BmpUp, BmpDown, BmpMiddle);
            m_macroListScroll.Minimum = 0;
            m_macroListScroll.Maximum = m_macroList.DisplayRectangle.Height;
            m_macroListScroll.LargeChange = m_macroListScroll.Maximum / m_macroListScroll.Height + m_macroList.Height;
            m_macroListScroll.Value = Math.Abs(m_macroList.AutoScrollOffset.Y);
            m_macroListScroll.Scroll += new EventHandler(M_macroListScroll_Scroll);

            //Show KeyCode
            button_info.xmlNode = xmlKbBtn.SelectSingleNode("root/KEYBOARD");
            string xpath;
            // Each key's POS node gives its rectangle, and the pressed image is cut to that
            // rectangle. Paint later draws the cut piece over keys that carry an assignment.
            for (int i = 0; i < Commdefines.KEY_NUM; i++)
            {
                xpath = string.Format("BUTTON_{0}/POS", i.ToString());
                node_temp = button_info.xmlNode.SelectSingleNode(xpath);
                m_KeyRect[i] = App.Tools.BitmapBtn.StringToPos(node_temp.InnerText);

                // Key 70 is cut along a polygon outline instead of its rectangle, with one set of
                // coordinates per resolution. BitmapCrop keeps the pixels inside the outline and
                // leaves the rest of the piece transparent.
                if (i == 70)
                {
                    GraphicsPath path = new GraphicsPath();
                    if (Commdefines.CurrentResolution)
                    {
                        path.AddLine(814, 450, 892, 450);
                        path.AddLine(892, 450, 892, 555);
                        path.AddLine(892, 555, 827, 555);
                        path.AddLine(827, 555, 827, 505);
                        path.AddLine(827, 505, 823, 501);
                        path.AddLine(823, 501, 814, 501);
                        path.AddLine(814, 501, 814, 450);
                    }
                    else
                    {
                        path.AddLine(651, 360, 714, 360);
                        path.AddLine(714, 360, 713, 444);
                        path.AddLine(713, 444, 662, 444);
                        path.AddLine(662, 444, 662, 403);
                        path.AddLine(662, 403, 659, 401);
                        path.AddLine(659, 401, 651, 401);
                        path.AddLine(651, 401, 651, 360);
                    }
                    BitmapCrop(bmpFrmDown, path, out m_KeyBitmap_Check[i]);
                }
                else
                {
                    // Clone needs each key rectangle to lie inside the pressed bitmap, so the
                    // layout XML and the skin image must match in size.
                    m_KeyBitmap_Check[i] = bmpFrmDown.Clone(m_KeyRect[i], bmpFrmDown.PixelFormat);
                }
            }
            MouseMove += new MouseEventHandler(MacroPanel_MouseMove);
            Paint += new PaintEventHandler(MacroPanel_Paint);
        }

        /// <summary>
        /// Walks every pixel of the path's bounding box. A pixel inside the path is copied into
        /// outputBitmap and made fully transparent in a clone of the source. A pixel outside it
        /// becomes transparent in outputBitmap. With the first outline for key 70, the bounds run
        /// from 814 to 892 and from 450 to 555, so outputBitmap is 78 by 105 pixels.
        /// </summary>
        public static Bitmap BitmapCrop(Bitmap bitmap, GraphicsPath path, out Bitmap outputBitmap)
        {
            RectangleF rect = path.GetBounds();
            // The bounds are truncated to whole pixels, and output pixel (i - x, j - y)
            // corresponds to source pixel (i, j).
            int x = (int)rect.Left; int y = (int)rect.Top; int width = (int)rect.Width; int height = (int)rect.Height;
            Bitmap BmpBackground = (Bitmap)bitmap.Clone();
            outputBitmap = new Bitmap(width, height);
            //绘制图形          
            for (int i = x; i < x + width; i++)
            {
                for (int j = y; j < y + height; j++)
                {
                    if (path.IsVisible(i, j))
                    {
                        outputBitmap.SetPixel(i - x, j - y, BmpBackground.GetPixel(i, j));
                        BmpBackground.SetPixel(i, j, Color.FromArgb(0, BmpBackground.GetPixel(i, j)));
                    }
                    else
                    {
                        outputBitmap.SetPixel(i - x, j - y, Color.FromArgb(0, 255, 255, 255));
                    }
                }
            }
            return BmpBackground;
        }

        Bitmap[] m_KeyBitmap_Check = new Bitmap[Commdefines.KEY_NUM];
        /// <summary>
        /// Shows a tooltip naming what the key under the cursor does. The first key rectangle that
        /// contains the cursor is used, with key 97 skipped. Keys with any other BtnKey type, and
        /// places outside every key, hide the tooltip.
        /// </summary>
        private void MacroPanel_MouseMove(object sender, MouseEventArgs e)
        {
            if (!bdrag)
            {
                bool Isin = false;
                for (int i = 0; i < Commdefines.KEY_NUM; i++)
                {
                    if (m_KeyRect[i].Contains(PointToClient(Cursor.Position)) && i != 97)
                    {
                        Isin = true;
                        if (m_btnKeyData[i] is KeyboardKey)
                        {
                            var key = m_btnKeyData[i] as KeyboardKey;
                            // KeyassignName holds the key code as decimal text, as written in
                            // ctrl_MouseUp, so "65" is parsed back to code 65 before its name is
                            // looked up.
                            toolTip1.Show(App.Tools.KBHook.GetKeyName((byte)Convert.ToInt16(key.KeyassignName)),
                                this, PointToClient(new Point(Cursor.Position.X + 10, Cursor.Position.Y - 10)));
                        }
                        else if (m_btnKeyData[i] is MacroKey)
                        {
                            MacroKey key = m_btnKeyData[i] as MacroKey;
                            toolTip1.Show(key.macroName,
                                this, PointToClient(new Point(Cursor.Position.X + 10, Cursor.Position.Y - 10)));
                        }
                        else if (m_btnKeyData[i] is MultimediaKey)
                        {
                            MultimediaKey key = m_btnKeyData[i] as MultimediaKey;
                            toolTip1.Show(key.GetName(),
                                this, PointToClient(new Point(Cursor.Position.X + 10, Cursor.Position.Y - 10)));
                        }
                        else
                        {
                            toolTip1.Hide(this);
                        }
                        break;
                    }
                }
                if (!Isin)
                    toolTip1.Hide(this);
            }
        }

        private void MacroPanel_Paint(object sender, PaintEventArgs e)
        {
            System.GC.Collect();
            Graphics g = CreateGraphics();
            // Every key that holds anything other than a DefaultKey gets its pressed-image piece
            // drawn over it, so assigned keys look pressed.
            for (int i = 0; i < Commdefines.KEY_NUM; i++)
            {
                if (!(m_btnKeyData[i] is DefaultKey))
                    g.DrawImageUnscaledAndClipped(m_KeyBitmap_Check[i], m_KeyRect[i]);
            }
            g.Dispose();
        }

        /// <summary>
        /// Finishes a drag by turning the key under the cursor into a new assignment. Name list row
        /// 0 resets the key to DefaultKey in either mode. Other rows give a KeyboardKey, a
        /// MultimediaKey or a MacroKey depending on the mode and iNamelistIndex.
        /// </summary>
        private void ctrl_MouseUp(object sender, MouseEventArgs e)
        {
            if (bdrag)
            {
                bdrag = false;
                for (int i = 0; i < Commdefines.KEY_NUM; i++)
                {
                    // Only the first matching key is changed, because the loop breaks after
                    // handling it, and key 97 is never a drop target.
                    if (m_KeyRect[i].Contains(PointToClient(Cursor.Position)) && i != 97)
                    {
                        if (m_nameList.SelectedIndex == 0)
                        {
                            m_btnKeyData[i] = new DefaultKey();
                        }
                        else
                        {
                            if (bKeyassign)
                            {
                                // In key-assign mode the switch uses the remembered row, not the
                                // dragged row. A value other than 1 or 2 leaves the key unchanged,
                                // but the profile is still saved and the device notified below.
                                switch (iNamelistIndex)
                                {
                                    case 1:
                                        // Code 0 means no key was captured yet.
                                        if (GetKeymap == 0) break;
                                        // The captured code is stored twice: as decimal text for
                                        // the tooltip and as a Keys value. For example, code 65 is
                                        // stored as "65" and as (Keys)65.
                                        m_btnKeyData[i] = new KeyboardKey();
                                        KeyboardKey key = (KeyboardKey)m_btnKeyData[i];
                                        key.KeyassignName = Convert.ToInt16(GetKeymap).ToString();
                                        key.map = (Keys)GetKeymap;
                                        break;
                                    case 2:
                                        m_btnKeyData[i] = new MultimediaKey();
                                        MultimediaKey mkey = (MultimediaKey)m_btnKeyData[i];
                                        // The dragged step-list row picks the function. Rows 0 to
                                        // 6 follow the order in which
                                        // M_nameList_SelectedIndexChanged adds the media names, so
                                        // the two lists must keep the same order. Any other row
                                        // leaves func as the new MultimediaKey had it.
                                        switch (idrag_macrolist)
                                        {
                                            case 0: //VOLUEME_UP
                                                mkey.func = (byte)MultimediaKey.FuncTypes.VolumeUp;
                                                break;
                                            case 1://VOLUEM_DOWN
                                                mkey.func = (byte)MultimediaKey.FuncTypes.VolumeDown;
                                                break;
                                            case 2://MUTE_VOLUME 
                                                mkey.func = (byte)MultimediaKey.FuncTypes.VolumeMute;
                                                break;
                                            case 3://PLAYPAUSE  
                                                mkey.func = (byte)MultimediaKey.FuncTypes.PlayPause;
                                                break;
                                            case 4://PREVIOUS   
                                                mkey.func = (byte)MultimediaKey.FuncTypes.PreviosTrack;
                                                break;
                                            case 5://NEXT        
                                                mkey.func = (byte)MultimediaKey.FuncTypes.NextTrack;
                                                break;
                                            case 6://STOP        
                                                mkey.func = (byte)MultimediaKey.FuncTypes.Stop;
                                                break;
                                        }
                                        iMacrolistIndex = idrag_macrolist;
                                        break;
                                }
                            }
                            else
                            {
                                // In macro mode the macro name comes from dragLabel, which
                                // ctrl_MouseMove filled with the selected name-list item.
                                m_btnKeyData[i] = new MacroKey();
                                MacroKey key = (MacroKey)m_btnKeyData[i];
                                key.macroName = dragLabel.Text;
                            }
                        }

                        // After any assignment the profile is saved, the key images repainted,
                        // MSG_REFRESH_MACRO broadcast and WM_SET_KEYASSIGN sent to the device, in
                        // that order.
                        Main_Control.ca_Setting.currentProfileData.Save();
                        dragLabel.Visible = false;
                        Invalidate();
                        Main_Control.ca_Setting.RefreshData(new SettingEvent(SettingEvent.MSG_LIST.MSG_REFRESH_MACRO));
                        Main_Control.RunHIDMessage(Commdefines.WM_SET_KEYASSIGN, 0 ,0) ;
                        break;
                    }
                }
                // A drop outside every key rectangle changes nothing; it only hides the label.
                dragLabel.Visible = false;
            }
            else
            {
                bdrag = false;
                dragLabel.Visible = false;
            }
        }

        /// <summary>
        /// Decides whether moving with the left button held starts a drag. Step-list rows drag only
        /// in key-assign mode while name row 2 (media) is selected. In key-assign mode, name rows
        /// other than 2 can be dragged. In macro mode, every name row can be dragged. A drag needs
        /// a recorded press and a move away from the press point.
        /// </summary>
        private void ctrl_MouseMove(object sender, MouseEventArgs e)
        {
            if (sender == m_macroList && e.Button == MouseButtons.Left && _pos_macrolist != null && m_nameList.SelectedIndex == 2 && bKeyassign)  
            {
                if (e.Location != _pos_macrolist.Location && idrag_macrolist != -1)
                {
                    // The pressed row is selected again so that the label text and the drop code
                    // read that row, and not one the pointer passed over.
                    m_macroList.SelectedIndex = idrag_macrolist;
                    m_macroList.Focus();

                    bdrag = true;
                    dragLabel.Location = PointToClient(new Point(Cursor.Position.X, Cursor.Position.Y));
                    dragLabel.Visible = true;
                    dragLabel.Text = m_macroList.SelectedItem.ToString();
                }
                else
                {
                    bdrag = false;
                    dragLabel.Visible = false;
                }
            }
            else if (sender == m_nameList && e.Button == MouseButtons.Left && _pos_namelist != null && idrag_namelist == 2 && bKeyassign)//keyassign Multimedia can't drag
            {
                // The media row keeps its selection but never starts a drag, so any drag state
                // left from earlier is cleared.
                m_nameList.SelectedIndex = idrag_namelist;
                m_nameList.Focus();
                bdrag = false;
                dragLabel.Visible = false;
            }
            else if (sender == m_nameList && e.Button == MouseButtons.Left && _pos_namelist != null && idrag_namelist != 2 && bKeyassign)
            {
                if (e.Location != _pos_namelist.Location && idrag_namelist != -1)
                {
                    m_nameList.SelectedIndex = idrag_namelist;
                    m_nameList.Focus();

                    bdrag = true;
                    dragLabel.Location = PointToClient(new Point(Cursor.Position.X, Cursor.Position.Y));
                    dragLabel.Visible = true;
                    // In key-assign mode the label shows the row's caption. The drop code ignores
                    // it and uses iNamelistIndex instead.
                    dragLabel.Text = m_nameList.SelectedItem.ToString();
                }
                else
                {
                    bdrag = false;
                    dragLabel.Visible = false;
                }
            }
            else if (sender == m_nameList && e.Button == MouseButtons.Left && _pos_namelist != null && !bKeyassign)
            {
                if (e.Location != _pos_namelist.Location && idrag_namelist != -1)
                {
                    m_nameList.SelectedIndex = idrag_namelist;
                    m_nameList.Focus();

                    bdrag = true;
                    dragLabel.Location = PointToClient(new Point(Cursor.Position.X, Cursor.Position.Y));
                    dragLabel.Visible = true;
                    dragLabel.Text = m_nameList.SelectedItem.ToString();
                }
                else
                {
                    bdrag = false;
                    dragLabel.Visible = false;
                }
            }
            else
            {
                bdrag = false;
                dragLabel.Visible = false;
            }
        }

        /// <summary>
        /// Records a press as a possible drag start only when the cursor lies inside the selected
        /// row's rectangle. A press on empty space below the last row therefore cannot start a
        /// drag.
        /// </summary>
        private void ctrl_MouseDown(object sender, MouseEventArgs e)
        {
           // Step-list presses only count in key-assign mode with the media row selected. In macro
           // mode step rows are never dragged.
           if (sender == m_macroList && e.Button == MouseButtons.Left && m_nameList.SelectedIndex == 2 && bKeyassign)//keyassign Multimedia 
            {
                if (m_macroList.SelectedIndex != -1)
                {
                    if (m_macroList.GetItemRectangle(m_macroList.SelectedIndex).Contains(m_macroList.PointToClient(Cursor.Position)))
                    {
                        idrag_macrolist = m_macroList.SelectedIndex;
                        _pos_macrolist = e;
                    }
                }
            }
            else if ((sender == m_nameList) && (e.Button == MouseButtons.Left && bKeyassign))
            {
                if (m_nameList.SelectedIndex != -1)
                {
                    // Selecting any other row stops recording. In key-assign mode that means any
                    // row other than 1, and in macro mode any row other than the one recording.
                    // The RecStatus handler is called directly so the recorder and the device
                    // follow the change.
                    if (m_nameList.SelectedIndex != 1 && bREC)
                    {
                        bREC = false;
                        m_nameList.Refresh();
                        M_nameList_RecStatus(this, new EventArgs());
                    }

                    // The rectangle is tested in the name list's own coordinates, so
                    // Cursor.Position is converted with the list's PointToClient, not the panel's.
                    if (m_nameList.GetItemRectangle(m_nameList.SelectedIndex).Contains(m_nameList.PointToClient(Cursor.Position)))
                    {
                        idrag_namelist = m_nameList.SelectedIndex;
                        _pos_namelist = e;
                    }
                }
            }
            else if ((sender == m_nameList) && (e.Button == MouseButtons.Left && !bKeyassign))
            {
                if (m_nameList.SelectedIndex != -1)
                {
                    // In macro mode the row being recorded is iMacroIndex, so pressing any other
                    // macro row ends the recording before the selection is used.
                    if (m_nameList.SelectedIndex != iMacroIndex && bREC)
                    {
                        bREC = false;
                        m_nameList.Refresh();
                        M_nameList_RecStatus(this, new EventArgs());
                    }

                    if (m_nameList.GetItemRectangle(m_nameList.SelectedIndex).Contains(m_nameList.PointToClient(Cursor.Position)))
                    {
                        idrag_namelist = m_nameList.SelectedIndex;
                        _pos_namelist = e;
                    }
                }
            }
        }

        /// <summary>
        /// A double click opens the step editor: a key step gets the key-code capture list and a
        /// delay step gets the number box. Nothing opens while recording or in key-assign mode.
        /// </summary>
        private void M_macroList_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            if (!bKeyassign && !bREC)
            {
                m_macroRecord.EditStep(m_macroList.SelectedIndex);
            }
        }

        /// <summary>
        /// In macro mode while not recording, the chosen row becomes iMacroIndex and its file is
        /// loaded into the step list. In key-assign mode the step list is cleared and refilled: row
        /// 1 shows the captured key, row 2 the seven media names, and other rows leave it empty.
        /// The scroll bars are updated in every case.
        /// </summary>
        private void M_nameList_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!bREC && !bKeyassign)
            {
                if (m_nameList.SelectedIndex != -1)
                {
                    iMacroIndex = m_nameList.SelectedIndex; 
                    m_macroList.Visible = true;
                    RefreshMacro();
                }
            }
            else if (bKeyassign)
            {
                m_macroList.Items.Clear();
                // iNamelistIndex is updated for every row, including 0 and -1, and the drop code
                // in ctrl_MouseUp relies on this value.
                iNamelistIndex = m_nameList.SelectedIndex;
                switch (iNamelistIndex)
                {
                    case 1:
                        m_macroList.Visible = true;
                        RefreshMacro();
                        break;
                    case 2:
                        m_macroList.Visible = true;
                        // The seven media names come from the string table. Their order is what
                        // ctrl_MouseUp's row-to-function switch expects.
                        XmlDocument docString = Main_Control.ca_Setting.xmlString;
                        XmlNode node_temp = docString.SelectSingleNode("root/MACRO/VOLUME_UP");
                        string strListMsg = node_temp.InnerText;
                        m_macroList.Items.Add(strListMsg);
                        node_temp = docString.SelectSingleNode("root/MACRO/VOLUME_DOWN");
                        strListMsg = node_temp.InnerText;
                        m_macroList.Items.Add(strListMsg);
                        node_temp = docString.SelectSingleNode("root/MACRO/MUTE_VOLUME");
                        strListMsg = node_temp.InnerText;
                        m_macroList.Items.Add(strListMsg);
                        node_temp = docString.SelectSingleNode("root/MACRO/PLAYPAUSE");
                        strListMsg = node_temp.InnerText;
                        m_macroList.Items.Add(strListMsg);
                        node_temp = docString.SelectSingleNode("root/MACRO/PREVIOUS");
                        strListMsg = node_temp.InnerText;
                        m_macroList.Items.Add(strListMsg);
                        node_temp = docString.SelectSingleNode("root/MACRO/NEXT");
                        strListMsg = node_temp.InnerText;
                        m_macroList.Items.Add(strListMsg);
                        node_temp = docString.SelectSingleNode("root/MACRO/STOP");
                        strListMsg = node_temp.InnerText;
                        m_macroList.Items.Add(strListMsg);
                        if (m_nameList.SelectedIndex == 2)
                            m_macroList.SelectedIndex = iMacrolistIndex;
                        break;
                }
            }
            RefreshScrollStatus();
        }
        /// <summary>
        /// Starts or stops recording after bREC has changed. Starting clears the step list and sets
        /// limits. Key-assign mode stops after two events with no delay rows, one key down and one
        /// up, and resets the captured code to 0. Macro mode records real delays up to
        /// MAX_KEYBOARD_EVENTS events. Stopping shows the captured key, or writes the step list to
        /// the selected macro file.
        /// </summary>
        private void M_nameList_RecStatus(object sender, EventArgs e)
        {
            // The recorder is switched before the device is told, and the device gets bREC as 0 or
            // 1.
            m_macroRecord.IsRecord = bREC;
            Main_Control.RunHIDMessage(Commdefines.WM_SET_MACRO_RECORD, 0, Convert.ToInt16(bREC));
            if (bREC)
            {
                m_macroRecord.ClearList();
                if (bKeyassign)
                {
                    m_macroRecord.MaxEventNum = 2;
                    m_macroRecord.RecordDelayType = MacroRecord.RecordDelayTypes.NoDelay;
                    // The code is reset so that, if no key is pressed before the recording stops,
                    // no old code is shown or assigned.
                    GetKeymap = 0;
                }
                else
                {
                    m_macroRecord.MaxEventNum = Commdefines.MAX_KEYBOARD_EVENTS;
                    m_macroRecord.RecordDelayType = MacroRecord.RecordDelayTypes.RecordDelay;
                }
            }
            else
            {
                if (bKeyassign)
                {
                    if(GetKeymap !=0)
                        m_macroDoc.RefreshKeyAssignListBox(m_macroList, GetKeymap) ;
                }
                else
                {
                    // The document path was set by RefreshMacro when the row was selected, so this
                    // writes the steps to the macro being recorded.
                    m_macroDoc.CopyFromListBox(m_macroList);
                    m_macroDoc.Save();
                }
            }
            // RefreshBtnStatusREC runs first and RefreshBtnStatus second. In key-assign mode the
            // second call disables the file and step buttons again, so the mode's rules win over
            // the plain "not recording" state.
            RefreshBtnStatusREC();
            RefreshBtnStatus();
        }

        /// <summary>
        /// Ends a running recording the way selecting another row does: the recorder, the hook and
        /// the keyboard's recording notice follow, and the recorded steps are kept.
        /// </summary>
        public void EndRecord()
        {
            if (bREC)
            {
                bREC = false;
                M_nameList_RecStatus(this, new EventArgs());
            }
        }

        /// <summary>
        /// Applies a committed inline rename. An empty name, or no selected row, changes nothing.
        /// The file is renamed, the row shows the name FileManage returned, the document follows
        /// the new file, and every MacroKey bound to the old name is moved to the new one. The
        /// profile is saved only if some key changed.
        /// </summary>
        private void OnNameListEdit()
        {
            if ((m_nameList.m_Edit.Text != "") && m_nameList.SelectedIndex != -1)
            {
                string newName = RenameFile(m_nameList.SelectedItem.ToString(), m_nameList.m_Edit.Text);
                // The old name is read from the row before the row is overwritten, because the key
                // bindings are matched against it.
                string oldName = m_nameList.Items[m_nameList.SelectedIndex].ToString();
                m_nameList.Items[m_nameList.SelectedIndex] = newName;
                // The open macro document follows to the new file, or its next save would bring
                // the old file back.
                RefreshMacro();

                bool bMacroAssigned = false;
                for (int i = 0; i < Commdefines.KEY_NUM; i++)
                {
                    if (m_btnKeyData[i] is MacroKey)
                    {
                        MacroKey key = (MacroKey)m_btnKeyData[i];
                        if (key.macroName == oldName)
                        {
                            bMacroAssigned = true;
                            key.macroName = newName;
                        }
                    }
                }

                if (bMacroAssigned)
                {
                    Main_Control.ca_Setting.currentProfileData.Save();
                }
            }
        }

        /// <summary>
        /// Renames only names found in fileList and returns the name FileManage chose, which may
        /// differ from the typed one. For a name not in fileList, no file is touched and the typed
        /// name comes back unchanged.
        /// </summary>
        private string RenameFile(string oldName, string newName)
        {
            if (m_MacroManage.fileList.Contains(oldName))
            {
                newName = m_MacroManage.RenameFile(oldName, newName);
            }
            return newName;
        }

        /// <summary>
        /// Runs after the recorder has stopped itself on a full list, so IsRecord is already false
        /// and bREC is cleared from it. The rest mirrors the stop path of M_nameList_RecStatus, and
        /// it also updates the scroll bars and repaints.
        /// </summary>
        private void OnEventFull()
        {
            bREC = m_macroRecord.IsRecord;
            m_nameList.Refresh();
            Main_Control.RunHIDMessage(Commdefines.WM_SET_MACRO_RECORD, 0, Convert.ToInt16(bREC));
            if (bKeyassign)
            {
                if (GetKeymap != 0)
                    m_macroDoc.RefreshKeyAssignListBox(m_macroList, GetKeymap);
            }
            else
            {
                m_macroDoc.CopyFromListBox(m_macroList);
                m_macroDoc.Save();
            }
            RefreshBtnStatusREC();
            RefreshBtnStatus();
            RefreshScrollStatus();
            Invalidate();
        }

        /// <summary>
        /// Saves after a delay or key code was edited. Row 0 has no file. In macro mode the
        /// document path is rebuilt from the selected row as FilePath + name + FileExtension before
        /// saving, so the edit goes to the macro on screen.
        /// </summary>
        private void OnEditEventComplete()
        {
            if (m_nameList.SelectedIndex != 0)
            {
                m_macroList.Invalidate();
                if (bKeyassign)
                {
                    if (GetKeymap != 0)
                        m_macroDoc.RefreshKeyAssignListBox(m_macroList, GetKeymap);
                }
                else
                {
                    string strSelName = m_nameList.SelectedItem.ToString();
                    m_macroDoc.FullFilePathName = m_MacroManage.FilePath + strSelName + m_MacroManage.FileExtension;

                    m_macroDoc.CopyFromListBox(m_macroList);
                    m_macroDoc.Save();
                }
            }
        }

        /// <summary>
        /// Maps the bar position to the first visible row as ceil(Value / SmallChange). With Value
        /// 45 and SmallChange 22, ceil(2.05) gives row 3 at the top. A SmallChange of 0 puts row 0
        /// at the top. Lists with fewer rows than a page are not scrolled.
        /// </summary>
        private void M_macroListScroll_Scroll(object sender, EventArgs e)
        {
            if (m_macroList.Items.Count < iPageItem)
                return;
            if (m_macroList.Items.Count != 0)
            {
                double m_scroll_value = m_macroListScroll.Value;
                double m_scroll_smallchg = m_macroListScroll.SmallChange;
                if (m_scroll_smallchg != 0)
                    m_macroList.TopIndex = Convert.ToInt16(Math.Ceiling(m_scroll_value / m_scroll_smallchg));
                else
                    m_macroList.TopIndex = 0;
            }
            m_macroListScroll.Invalidate();
            Application.DoEvents();
        }
        /// <summary>
        /// Works the same way as the step-list handler, for the name list and its scroll bar.
        /// </summary>
        private void m_nameListScroll_Scroll(object sender, EventArgs e)
        {
            if (m_nameList.Items.Count < iPageItem)
                return;
            if (m_nameList.Items.Count != 0)
            {
                double m_scroll_value = m_nameListScroll.Value;
                double m_scroll_smallchg = m_nameListScroll.SmallChange;
                if (m_scroll_smallchg != 0)
                    m_nameList.TopIndex = Convert.ToInt16(Math.Ceiling(m_scroll_value / m_scroll_smallchg));
                else
                    m_nameList.TopIndex = 0;
            }
            m_nameListScroll.Invalidate();
            Application.DoEvents();
        }

        /// <summary>
        /// FileManage calls this when it creates a file. The name it passes becomes the document's
        /// path as given.
        /// </summary>
        private void OnCreateMacro(int iIndex, string name)
        {
            m_macroDoc.FullFilePathName = name;
        }

        /// <summary>
        /// Row 0 empties the step list. For other rows, key-assign mode shows the captured key (if
        /// any) through the document, and macro mode loads the row's file into the step list. With
        /// no selection, nothing is loaded.
        /// </summary>
        public void RefreshMacro()
        {
            if (m_nameList.SelectedIndex == 0)
            {
                m_macroRecord.ClearList();
            }

            if (m_nameList.SelectedItem != null && (m_nameList.SelectedIndex != 0))
            {
                if (bKeyassign)
                {
                    if(GetKeymap != 0) 
                        m_macroDoc.RefreshKeyAssignListBox(m_macroList, GetKeymap);
                }
                else
                {
                    string strSelName = m_nameList.SelectedItem.ToString();
                    m_macroDoc.FullFilePathName = m_MacroManage.FilePath + strSelName + m_MacroManage.FileExtension;
                    m_macroDoc.OutputToListBox(m_macroList);
                }
            }
        }

        /// <summary>
        /// Rebuilds the name list for the current mode and empties the step list. Row 0 is always
        /// the DEFAULT caption. Key-assign mode adds KEYASSIGN as row 1 and MEDIA as row 2, which
        /// is where the fixed row numbers used elsewhere come from. Macro mode adds one row per
        /// file in fileList order, so file i ends up as row i + 1.
        /// </summary>
        public void RefreshMacroNameList()
        {
            m_nameList.Items.Clear();
            m_macroRecord.ClearList();
            XmlDocument docString = Main_Control.ca_Setting.xmlString;
            XmlNode node_temp = docString.SelectSingleNode("root/MACRO/DEFAULT");
            string strListMsg = node_temp.InnerText;
            m_nameList.Items.Add(strListMsg);
            if (bKeyassign)
            {
                node_temp = docString.SelectSingleNode("root/MACRO/KEYASSIGN");
                strListMsg = node_temp.InnerText;
                m_nameList.Items.Add(strListMsg);
                node_temp = docString.SelectSingleNode("root/MACRO/MEDIA");
                strListMsg = node_temp.InnerText;
                m_nameList.Items.Add(strListMsg);
            }
            else
            {
                for (int i = 0; i < m_MacroManage.fileList.Count; i++)
                {
                    string filename = (string)m_MacroManage.fileList[i];
                    m_nameList.Items.Add(filename);
                }
            }
        }

        /// <summary>
        /// While recording, every button, the mode button and the step-list scroll bar are
        /// disabled; afterwards all of them are enabled again. Each button gets both IsDisabled and
        /// Enabled set.
        /// </summary>
        public void RefreshBtnStatusREC()
        {
            if (bREC)
            {
                m_btnActAdd.IsDisabled = true;
                m_btnActDelete.IsDisabled = true;
                m_btnAdd.IsDisabled = true;
                m_btnDelete.IsDisabled = true;
                m_btnExport.IsDisabled = true;
                m_btnImport.IsDisabled = true;

                m_btnActAdd.Enabled = false;
                m_btnActDelete.Enabled = false;
                m_btnAdd.Enabled = false;
                m_btnDelete.Enabled = false;
                m_btnExport.Enabled = false;
                m_btnImport.Enabled = false;
                m_btnKeyassign.Enabled = false;
                m_macroListScroll.Enabled = false;
            }
            else
            {
                m_btnActAdd.IsDisabled = false;
                m_btnActDelete.IsDisabled = false;
                m_btnAdd.IsDisabled = false;
                m_btnDelete.IsDisabled = false;
                m_btnExport.IsDisabled = false;
                m_btnImport.IsDisabled = false;

                m_btnActAdd.Enabled = true;
                m_btnActDelete.Enabled = true;
                m_btnAdd.Enabled = true;
                m_btnDelete.Enabled = true;
                m_btnExport.Enabled = true;
                m_btnImport.Enabled = true;
                m_btnKeyassign.Enabled = true;
                m_macroListScroll.Enabled = true;
            }
        }

        /// <summary>
        /// A scroll bar is shown only when its list has more rows than a page. With iPageItem 9,
        /// nine rows hide the bar and ten rows show it.
        /// </summary>
        public void RefreshScrollStatus()
        {
            if (m_macroList.Items.Count <= iPageItem)
            {
                m_macroListScroll.Visible = false;
            }
            else
            {
                m_macroListScroll.Visible = true;
            }
            if (m_nameList.Items.Count <= iPageItem)
            {
                m_nameListScroll.Visible = false;
            }
            else
            {
                m_nameListScroll.Visible = true;
            }

        }

        /// <summary>
        /// In key-assign mode the file and step buttons are disabled and the mode button shows
        /// BUTTON_MACRO. In macro mode they are enabled and it shows BUTTON_KEYASSIGN. The caption
        /// always names the mode the button switches to, and the mode button's Enabled state is
        /// left as it was.
        /// </summary>
        public void RefreshBtnStatus()
        {
            XmlDocument docString = Main_Control.ca_Setting.xmlString;
            XmlNode temp;
            if (bKeyassign)
            {
                temp = docString.SelectSingleNode("root/MACRO/BUTTON_MACRO");
                m_btnActAdd.IsDisabled = true;
                m_btnActDelete.IsDisabled = true;
                m_btnAdd.IsDisabled = true;
                m_btnDelete.IsDisabled = true;
                m_btnExport.IsDisabled = true;
                m_btnImport.IsDisabled = true;

                m_btnActAdd.Enabled = false;
                m_btnActDelete.Enabled = false;
                m_btnAdd.Enabled = false;
                m_btnDelete.Enabled = false;
                m_btnExport.Enabled = false;
                m_btnImport.Enabled = false;
            }
            else
            {
                temp = docString.SelectSingleNode("root/MACRO/BUTTON_KEYASSIGN");
                m_btnActAdd.IsDisabled = false;
                m_btnActDelete.IsDisabled = false;
                m_btnAdd.IsDisabled = false;
                m_btnDelete.IsDisabled = false;
                m_btnExport.IsDisabled = false;
                m_btnImport.IsDisabled = false;

                m_btnActAdd.Enabled = true;
                m_btnActDelete.Enabled = true;
                m_btnAdd.Enabled = true;
                m_btnDelete.Enabled = true;
                m_btnExport.Enabled = true;
                m_btnImport.Enabled = true;
            }

            m_btnKeyassign.Text = temp.InnerText;
        }

        /// <summary>
        /// Dispatches every button click by comparing the sender with each button field.
        /// </summary>
        private void Btn_MouseClick(object sender, MouseEventArgs e)
        {
            if (sender == m_btnAdd)
            {
                // At MAX_MACRO files a warning dialog is shown instead of adding a file. Otherwise
                // the new file's row is added and selected, which loads it through
                // SelectedIndexChanged, and an inline name edit opens on that row.
                if (!(m_MacroManage.fileList.Count < Commdefines.MAX_MACRO))
                {
                    WarnDlg WarnDlg_Start = new WarnDlg("WRRNDLG_MACRO");
                    WarnDlg_Start.ShowDialog(this);
                }
                else
                {
                    string strCreateFile = "";
                    strCreateFile = m_MacroManage.AddFiles();
                    int index = m_nameList.Items.Add(strCreateFile);
                    m_nameList.SelectedIndex = index;
                    m_nameList.AddEdit(strCreateFile, index);
                }
            }
            else if (sender == m_btnDelete)
            {
                // Deletes the selected macro's file and row; row 0 and no selection are ignored.
                // The selection memory goes back to row 1, and keys bound to the deleted name
                // become DefaultKey. The profile is saved and the device told only if a key
                // changed. MSG_REFRESH_MACRO is always broadcast so PutAllSetting rebuilds the
                // lists.
                if ((m_nameList.SelectedIndex != -1) && (m_nameList.SelectedIndex != 0))
                {
                    string selName = m_nameList.SelectedItem.ToString();
                    m_MacroManage.DelFile(selName);
                    m_nameList.Items.Remove(selName);
                    iMacroIndex = 1;
                    // check this macro is assigned key or not
                    bool bMacroAssigned = false;
                    for (int i = 0; i < Commdefines.KEY_NUM; i++)
                    {
                        if (m_btnKeyData[i] is MacroKey)
                        {
                            MacroKey macrokey = (MacroKey)m_btnKeyData[i];
                            if (macrokey.macroName == selName)
                            {
                                bMacroAssigned = true;
                                m_btnKeyData[i] = new DefaultKey();
                            }
                        }
                    }

                    if (bMacroAssigned)
                    {
                        Main_Control.ca_Setting.currentProfileData.Save();
                        Main_Control.RunHIDMessage(Commdefines.WM_SET_KEYASSIGN, 0, 0);
                    }
                    Main_Control.ca_Setting.RefreshData(new SettingEvent(SettingEvent.MSG_LIST.MSG_REFRESH_MACRO));
                }
            }
            else if (sender == m_btnExport)
            {
                if ((m_nameList.SelectedIndex != -1) && (m_nameList.SelectedIndex != 0))
                {
                    string selName = m_nameList.SelectedItem.ToString();
                    m_MacroManage.ExportFile(selName);
                }
            }
            else if (sender == m_btnImport)
            {
                // Import uses the same MAX_MACRO limit as Add and runs only while a macro row
                // other than 0 is selected. An empty string from ImportFile means nothing was
                // imported, and the list is left unchanged.
                if (!(m_MacroManage.fileList.Count < Commdefines.MAX_MACRO))
                {
                    WarnDlg WarnDlg_Start = new WarnDlg("WRRNDLG_MACRO");
                    WarnDlg_Start.ShowDialog(this);
                }
                else if ((m_nameList.SelectedIndex != -1) && (m_nameList.SelectedIndex != 0))
                {
                    idrag_namelist = -1;
                    string StrImportFile = "";
                    StrImportFile = m_MacroManage.ImportFile();
                    if (StrImportFile != "")
                    {
                        m_nameList.Items.Add(StrImportFile);
                        // The imported macro is selected first, so it is the one that gets the new
                        // ID.
                        m_nameList.SelectedIndex = m_nameList.Items.Count - 1;
                        RefreshMacro();
                        m_macroDoc.SetCreateID();
                    }
                }
            }
            else if (sender == m_btnActAdd)
            {
                // Inserts a new key step after the selected step and opens key-code capture for
                // it. With no selection AddStep returns without doing anything.
                m_macroRecord.AddStep(m_macroList.SelectedIndex);
            }
            else if (sender == m_btnActDelete)
            {
                // Removes the selected step together with its down/up partner and the delay rows
                // that follow them.
                m_macroRecord.Delete();
                // Row 0 has no file behind it, so nothing is saved there.
                if (m_nameList.SelectedIndex != 0)
                {
                    m_macroDoc.CopyFromListBox(m_macroList);
                    m_macroDoc.Save();
                }
            }
            else if (sender == m_btnKeyassign)
            {
                // Flips the mode through the button's selected state. bKeyassign must be set
                // before RefreshMacroNameList, which reads it to choose the rows. Selecting the
                // remembered row afterwards fires SelectedIndexChanged, which fills the step list
                // for the new mode.
                m_macroList.Visible = true;
                BackgroundImage = bmpFrmNormal;
                m_btnKeyassign.IsSelected = !bKeyassign;
                m_btnKeyassign.HaveForeColorSelected = !bKeyassign;
                bKeyassign = m_btnKeyassign.IsSelected;
                RefreshMacroNameList();
                RefreshBtnStatus();
                RefreshScrollStatus();
                Invalidate();
                if (bKeyassign)
                {
                    m_nameList.SelectedIndex = iNamelistIndex;
                    if (m_nameList.SelectedIndex == 2)
                        m_macroList.SelectedIndex = iMacrolistIndex;
                }
                else
                {
                    m_nameList.SelectedIndex = iMacroIndex;
                }
            }
        }

        /// <summary>
        /// Handles settings events on the UI thread; calls from other threads are re-sent through
        /// Invoke. MSG_INIT and MSG_REFRESH_MACRO point the shared FileManage at this profile's
        /// macro folder, rescan it and rebuild the lists and buttons. Drawing is suspended around
        /// the whole handler and resumed for every SettingEvent.
        /// </summary>
        public void PutAllSetting(object sender, EventArgs e)
        {
            if (InvokeRequired)
            {
                Invoke(new Action<object, EventArgs>(PutAllSetting), new object[] { sender, e });
            }
            else
            {
                if (e is SettingEvent)
                {
                    DrawingControl.SuspendDrawing(this);
                    SettingEvent setting = e as SettingEvent;
                    if (setting.Msg == SettingEvent.MSG_LIST.MSG_INIT || setting.Msg == SettingEvent.MSG_LIST.MSG_REFRESH_MACRO)
                    {
                        // The folder is MacroPath plus the current profile name plus a separator,
                        // so a profile named P keeps its macros in MacroPath + "P\".
                        Main_Control.ca_Setting.m_MacroManage.FilePath = Commdefines.MacroPath + Main_Control.ca_Setting.m_profileManage.useData.CurProfileName + "\\";
                        m_MacroManage = Main_Control.ca_Setting.m_MacroManage;

                        m_MacroManage.OnCreateFile = new FileManage.CallBackCreateFile(OnCreateMacro);
                        m_MacroManage.GetFiles();
                        // An empty folder gets one new macro file, so macro mode always has at
                        // least one file row after row 0.
                        if (m_MacroManage.fileList.Count == 0)
                        {
                            string strCreateFile = "";
                            strCreateFile = m_MacroManage.AddFiles();
                            m_nameList.Items.Add(strCreateFile);
                            iMacroIndex = 1;
                        }
                        RefreshMacroNameList();
                        RefreshBtnStatus();
                        RefreshScrollStatus();
                        Invalidate();

                        // The selection memory is reapplied after the lists are rebuilt, and
                        // selecting the row loads its steps.
                        if (bKeyassign)
                        {
                            m_nameList.SelectedIndex = iNamelistIndex;
                            if (m_nameList.SelectedIndex == 2)
                                m_macroList.SelectedIndex = iMacrolistIndex;
                        }
                        else
                        {
                            m_nameList.SelectedIndex = iMacroIndex;
                        }
                    }
                    DrawingControl.ResumeDrawing(this);
                  
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
        }

        /// <summary>
        /// A hidden Panel whose window handle is passed to KBHook, so key events arrive as
        /// WM_USER_KBREC messages in WndProc. A step with map 0 is a delay row holding wDelay
        /// milliseconds; any other map is an event row with a down or up direction. Each recorded
        /// event is normally followed by its delay row, and every method here keeps that pairing.
        /// </summary>
        public class MacroRecord : Panel
        {
            private ListBox m_macroList;
            public App.Tools.BitmapBtn RecordBtn { get; set; }
            public MacroNameListBox RecordBtnList { get; set; }
            private Rectangle recRecord;
            public Rectangle RecRecord
            {
                get
                {
                    recRecord = MacroPanel.recRecord;
                    return recRecord;
                }
            }

            /// <summary>
            /// When IsRecordBefore is true, the next event goes before the selected row instead of
            /// after it; ProcessEventInsert clears it after one use. IsRecordKeys gates keyboard
            /// messages in WndProc.
            /// </summary>
            public bool IsRecordBefore { get; set; }
            public bool IsRecordMouseKeys { get; set; }
            public bool IsRecordKeys { get; set; }

            /// <summary>
            /// Is Macro Record status
            /// </summary>
            private bool m_bRecord = false;

            /// <summary>
            /// The stopwatch measures the time since the previous event, which becomes the next
            /// delay row.
            /// </summary>
            private Stopwatch stopWatch = new Stopwatch();

            private int maxEventNum = Commdefines.MAX_KEYBOARD_EVENTS;
            private int defaultDelayTime = Commdefines.DEFAULT_DELAY_TIME;
            public enum RecordDelayTypes { RecordDelay, DefaultDelay, NoDelay }

            private int baseDelayTime = Commdefines.DELAY_BASE_TIME;

            /// <summary>
            /// lastStepKey is the last recorded event. An event with the same code and direction
            /// right after it is ignored, such as the repeated key-down messages of a held key.
            /// </summary>
            MacroStep lastStepKey = null;
            public CallbackEventChanged callbackEventChanged = null;
            /// <summary>
            /// baddKey is true from AddStep until the new step's code is captured or abandoned.
            /// EndEditKeyCode then adds the matching up step, and EndEdit removes the placeholder.
            /// </summary>
            bool baddKey = false;

            /// <summary>
            /// A number box placed over a delay row. Enter commits the value through EndEditDelay,
            /// and Escape hides the box without saving.
            /// </summary>
            TextBox m_eventEdit = new TextBox();

            public RecordDelayTypes RecordDelayType = RecordDelayTypes.RecordDelay;

            public CallbackEventFull callbackEventFull = null;
            public delegate void CallbackEventFull();


            /// <summary>
            /// Both keys and mouse are recorded by default. The editor is created only for lists
            /// that are not an EditListBox. MacroEditRec itself builds a MacroRecord over an
            /// EditListBox, and this check keeps that inner recorder from creating another editor.
            /// </summary>
            public MacroRecord(ListBox listbox)
            {
                IsRecordKeys = IsRecordMouseKeys = true;
                IsRecordBefore = false;

                m_macroList = listbox;
                m_eventEdit.AutoSize = false;
                m_eventEdit.Visible = false;
                m_eventEdit.KeyPress += new KeyPressEventHandler(EditRestrict.NumberKeyPress);
                m_eventEdit.KeyPress += new KeyPressEventHandler(keyPressEventHandler);
                m_eventEdit.MaxLength = Commdefines.DELALY_MAX_LEN;
                listbox.Controls.Add(m_eventEdit);

                if (!(listbox is MacroEditRec.EditListBox))
                    m_editRec = new MacroEditRec(listbox, new CallbackEventFull(EndEditKeyCode));
            }

            private void keyPressEventHandler(object sender, KeyPressEventArgs e)
            {

                if (m_eventEdit == sender)
                {
                    if (e.KeyChar == '\r')
                    {
                        EndEditDelay();
                    }

                    if (e.KeyChar == 27)
                    {
                        m_eventEdit.Visible = false;
                    }
                }
            }

            /// <summary>
            /// Commits the number box into the selected delay row. Text that fails to parse gives
            /// 0, and the value is then clamped to the MIN_DELAY_TIME to MAX_DELAY_TIME range, so
            /// an empty box yields MIN_DELAY_TIME. The callback saves the macro.
            /// </summary>
            private void EndEditDelay()
            {
                if (m_eventEdit.Visible)
                {
                    m_eventEdit.Visible = false;
                    MacroStep step = (MacroStep)m_macroList.Items[m_macroList.SelectedIndex];
                    int delay;
                    int.TryParse(m_eventEdit.Text, out delay);
                    delay = Math.Min(Commdefines.MAX_DELAY_TIME, delay);
                    delay = Math.Max(Commdefines.MIN_DELAY_TIME, delay);
                    step.wDelay = delay;
                    if (callbackEventChanged != null) callbackEventChanged();
                }
            }

            public ListBox OwnerListBox
            {
                get
                {
                    return m_macroList;
                }
            }

            public int MaxEventNum
            {
                get
                {
                    return maxEventNum;
                }
                set
                {
                    maxEventNum = value;
                }
            }

            public int DefaultDelayTime
            {
                get
                {
                    return defaultDelayTime;
                }
                set
                {
                    defaultDelayTime = value;
                }
            }

            public int BaseDelayTime
            {
                get
                {
                    return baseDelayTime;
                }
                set
                {
                    baseDelayTime = value;
                }
            }

            /// <summary>
            /// A row is a delay exactly when its map is 0.
            /// </summary>
            public bool IsDelay(int iIndex)
            {
                MacroStep macroStep = (MacroStep)m_macroList.Items[iIndex];
                if (macroStep.map != 0) return false;
                return true;
            }

            /// <summary>
            /// Inserts a placeholder key-down with code 4 after the selected step and opens key
            /// capture over it. After an event row, the insert skips its delay row. For [A down, 10
            /// ms, A up, 10 ms] with row 0 selected, the placeholder goes to index 2 and a 1 ms
            /// delay row to index 3. When the last row is selected, the placeholder is appended.
            /// </summary>
            public void AddStep(int iIndex)
            {
                if (iIndex < 0 || iIndex >= m_macroList.Items.Count) return;

                int iSel;
                MacroStep macroStep = (MacroStep)m_macroList.Items[iIndex];
                if (!IsDelay(iIndex))
                    iSel = iIndex + 2;
                else
                    iSel = iIndex + 1;

                MacroStep insertStep = new MacroStep();
                insertStep.InitValue();
                insertStep.map = 4;

                if (iIndex == m_macroList.Items.Count - 1)
                {
                    m_macroList.Items.Add(insertStep);
                    iSel = iIndex + 1;
                }
                else
                {
                    m_macroList.Items.Insert(iSel, insertStep);
                }

                // The list scrolls so the selected row stays on screen. pageSize is the number of
                // whole rows in the client area; for example 198 / 22 gives 9.
                int pageSize = m_macroList.ClientSize.Height / m_macroList.ItemHeight;
                if ((m_macroList.TopIndex > m_macroList.SelectedIndex) || (m_macroList.TopIndex + pageSize < m_macroList.SelectedIndex))
                    m_macroList.TopIndex = m_macroList.SelectedIndex;

                // The editor is shifted 40 pixels right so it covers the key-name text, which
                // MacroListBox draws at X + 40.
                Rectangle rect = m_macroList.GetItemRectangle(iSel);
                rect.X += 40;
                m_eventEdit.Height = rect.Height;
                m_eventEdit.Bounds = rect;

                // Setting map puts the placeholder code in the capture list, and IsRecord then
                // starts capture and shows that list.
                m_editRec.map = insertStep.map;
                m_editRec.rectBounds = rect;
                m_editRec.IsRecord = true;
                m_macroList.SelectedIndex = iSel;

                iSel++;
                MacroStep insertDelayStep = new MacroStep();
                insertDelayStep.InitValue();
                insertDelayStep.wDelay = 1;
                m_macroList.Items.Insert(iSel, insertDelayStep);

                baddKey = true;
            }

            /// <summary>
            /// Selects and scrolls to a step, then opens the matching editor over it. For a key
            /// row, capture shows the step's current code. For a delay row, the number box opens
            /// with the delay selected.
            /// </summary>
            public void EditStep(int iIndex)
            {
                if (iIndex < 0 || iIndex >= m_macroList.Items.Count) return;
                m_macroList.SelectedIndex = iIndex;

                int pageSize = m_macroList.ClientSize.Height / m_macroList.ItemHeight;
                if ((m_macroList.TopIndex > m_macroList.SelectedIndex) || (m_macroList.TopIndex + pageSize < m_macroList.SelectedIndex))
                    m_macroList.TopIndex = m_macroList.SelectedIndex;

                int iSel = iIndex;
                Rectangle rect = m_macroList.GetItemRectangle(iSel);
                rect.X += 40;
                m_eventEdit.Height = rect.Height;
                m_eventEdit.Bounds = rect;

                MacroStep editStep = (MacroStep)m_macroList.Items[iSel];
                if (!IsDelay(iIndex))
                {
                    m_editRec.map = editStep.map;
                    m_editRec.rectBounds = rect;
                    m_editRec.IsRecord = true;
                }
                else
                {
                    m_eventEdit.Text = editStep.wDelay.ToString();
                    m_eventEdit.Visible = true;
                    m_eventEdit.Focus();
                    m_eventEdit.SelectAll();
                }
            }
            MacroEditRec m_editRec;
            /// <summary>
            /// Applies the code captured by MacroEditRec to the selected step. The step's down/up
            /// partner is kept consistent: it gets the same code, or it is removed when the new
            /// code is 243, which FindMatchStep never pairs. If the old step was 243 and the new
            /// code is not, a partner is created. After a fresh AddStep, an up step and a delay are
            /// appended. The callback then saves.
            /// </summary>
            private void EndEditKeyCode()
            {
                int iSel = m_macroList.SelectedIndex;
                MacroStep matchStep = null;
                int iMatchSel = FindMatchStep(iSel);
                if (iMatchSel != -1)
                {
                    matchStep = m_macroList.Items[iMatchSel] as MacroStep;
                    if (m_editRec.map == 243)
                    {
                        int nDelStepCount = RmoveMacroStep(iMatchSel);

                        // Rows removed before the selected one shift it up, so its index is
                        // reduced by the count RmoveMacroStep returned.
                        if (iMatchSel < iSel)
                        {
                            iSel -= nDelStepCount;
                        }
                    }
                    else
                        matchStep.map = m_editRec.map;
                }
                MacroStep selStep = m_macroList.Items[iSel] as MacroStep;
                if ((selStep.map == 243) && (m_editRec.map != 243))
                {
                    selStep.map = m_editRec.map;
                    MacroStep insertStep = selStep.Clone();
                    insertStep.IsKeyUp = !selStep.IsKeyUp;
                    // A new partner for an up step goes just before it. A partner for a down step
                    // goes after the step's delay row, or right after the step when no delay row
                    // follows.
                    if (selStep.IsKeyUp)
                        m_macroList.Items.Insert(iSel, insertStep);
                    else
                    {
                        MacroStep macroStep = m_macroList.Items[iSel + 1] as MacroStep;
                        if (macroStep.map == 0)
                            m_macroList.Items.Insert(iSel + 2, insertStep);
                        else
                            m_macroList.Items.Insert(iSel + 1, insertStep);
                    }
                }
                else if (baddKey)
                {
                    baddKey = false;
                    selStep.map = m_editRec.map;

                    MacroStep insertStep = new MacroStep();
                    insertStep.InitValue();
                    insertStep.map = m_editRec.map;

                    insertStep.IsKeyUp = !selStep.IsKeyUp;

                    MacroStep insertDelayStep = new MacroStep();
                    insertDelayStep.InitValue();
                    insertDelayStep.IsKeyUp = !selStep.IsKeyUp;
                    insertDelayStep.wDelay = 1;

                    // The placeholder's delay row sits at iSel + 1. The up step and its 1 ms delay
                    // go after it: for a placeholder at 4, they end up at 6 and 7.
                    iSel++;
                    if (iSel == m_macroList.Items.Count - 1)
                    {
                        m_macroList.Items.Add(insertStep);
                        m_macroList.Items.Add(insertDelayStep);
                    }
                    else
                    {
                        m_macroList.Items.Insert(iSel + 1, insertStep);
                        m_macroList.Items.Insert(iSel + 2, insertDelayStep);
                    }
                }
                else
                {
                    selStep.map = m_editRec.map;
                    // A wheel code has no partner, so its direction is taken from the captured
                    // step.
                    if (m_editRec.map == 243)
                    {
                        selStep.IsKeyUp = m_editRec.recStep.IsKeyUp;
                    }
                }
                if (callbackEventChanged != null) callbackEventChanged();
            }

            /// <summary>
            /// Commits an open delay edit and stops key capture if it is running.
            /// </summary>
            public void EndEdit()
            {
                EndEditDelay();
                if (m_editRec.IsRecord)
                {
                    m_editRec.IsRecord = false;
                    // A step just added gets no code, so it goes again with its delay step, and
                    // the row it was added after is selected.
                    if (baddKey)
                    {
                        baddKey = false;
                        int iSel = m_macroList.SelectedIndex;
                        RmoveMacroStep(iSel);
                        m_macroList.SelectedIndex = iSel - 1;
                    }
                }
            }

            /// <summary>
            /// Removes the selected step, its partner and the delay row after each, then keeps a
            /// valid selection. For [A down, d, B down, d, A up, d] with row 4 selected, the
            /// partner at 0 and its delay go first, the index drops to 2, rows 2 and 3 follow, and
            /// the selection is clamped to 1.
            /// </summary>
            public void Delete()
            {
                if (m_macroList.SelectedIndex != -1)
                {
                    int iSel = m_macroList.SelectedIndex;
                    int iMatchSel = FindMatchStep(iSel);
                    if (iMatchSel != -1)
                    {
                        int nDelStepCount = RmoveMacroStep(iMatchSel);

                        if (iMatchSel < iSel)
                        {
                            iSel -= nDelStepCount;
                            if (iSel < 0) iSel = 0;
                        }
                    }

                    RmoveMacroStep(iSel);
                    if (m_macroList.Items.Count <= iSel)
                        iSel = m_macroList.Items.Count - 1;
                    else if (iSel < 0) iSel = 0;

                    m_macroList.SelectedIndex = iSel;
                }
            }

            /// <summary>
            /// Searches downward from a key-down, or upward from a key-up, for the nearest row with
            /// the same code and the opposite direction. It returns -1 for delay rows, for code 243
            /// and when the edge of the list is reached.
            /// </summary>
            private int FindMatchStep(int iIndex)
            {
                int iSel = -1;

                MacroStep macroStep = (MacroStep)m_macroList.Items[iIndex];
                if (!IsDelay(iIndex) && (macroStep.map != 243))
                {
                    int iDir = macroStep.IsKeyUp ? -1 : 1;
                    iSel = iIndex + iDir;
                    while (true)
                    {
                        if (iSel < 0 || iSel >= m_macroList.Items.Count)
                        {
                            iSel = -1;
                            break;
                        }
                        MacroStep step = (MacroStep)m_macroList.Items[iSel];
                        if (step.map == macroStep.map && step.IsKeyUp == !macroStep.IsKeyUp)
                        {
                            break;
                        }
                        iSel += iDir;
                    }
                }
                return iSel;
            }

            /// <summary>
            /// Removes the row and, when a delay row directly follows it, that delay too. It
            /// returns 1 or 2 so that callers can shift indexes that lay after the removed rows.
            /// </summary>
            private int RmoveMacroStep(int iIndex)
            {
                int nDelStepCount = 1;
                m_macroList.Items.RemoveAt(iIndex);
                if (m_macroList.Items.Count > iIndex)
                {
                    MacroStep nextStep = (MacroStep)m_macroList.Items[iIndex];
                    if (nextStep.map == 0)
                    {
                        m_macroList.Items.RemoveAt(iIndex);
                        nDelStepCount++;
                    }
                }

                return nDelStepCount;
            }

            /// <summary>
            /// Every set, whether on or off, hands a RecordEvent carrying this panel's Handle to
            /// KBHook.StartRecord; reading Handle creates the window if it does not exist yet.
            /// Starting clears lastStepKey so the first event is never compared with a previous
            /// session. Stopping resets the stopwatch.
            /// </summary>
            public bool IsRecord
            {
                set
                {
                    m_bRecord = value;

                    App.Tools.KBHook.RecordEvent revent = new App.Tools.KBHook.RecordEvent(App.Tools.KBHook.RecordEvent.RECORD_SOURCE.MACRO_RECORD, this, m_bRecord, Handle);
                    App.Tools.KBHook.StartRecord(revent);

                    if (m_bRecord)
                    {
                        lastStepKey = null;
                    }
                    else
                    {
                        stopWatch.Reset();
                    }
                }
                get
                {
                    return m_bRecord;
                }
            }

            public void ClearList()
            {
                m_macroList.Items.Clear();
            }

            /// <summary>
            /// wParam carries the key code and lParam the flags. In key-assign mode every event is
            /// stored as the captured code and saved to the profile. A capture list is cleared
            /// first so it holds only the newest event. On a full list, recording stops and
            /// callbackEventFull fires. Otherwise the event becomes a step, unless it repeats the
            /// previous one.
            /// </summary>
            private void ProcessKBHookKey(IntPtr wParam, IntPtr lParam)
            {
                byte vkCode = (byte)(int)wParam;
                int flag = (int)lParam;

                // Code 13 with flag bit 0 set is recorded as a separate code, 253, and codes 166
                // through 183 are not recorded at all.
                if (vkCode == 13 && (flag & 1) == 1)
                    vkCode = 253;
                if (166 <= vkCode && vkCode <= 183) return;
                if (MacroPanel.bKeyassign)
                {
                    MacroPanel.GetKeymap = vkCode;
                    Main_Control.ca_Setting.currentProfileData.settingData.byKeyAssign = vkCode;
                    Main_Control.ca_Setting.currentProfileData.Save();
                }

                if (m_macroList is MacroEditRec.EditListBox)
                    ClearList();

                if (IsFullEvent())
                {
                    IsRecord = false;
                    if (callbackEventFull != null) callbackEventFull();
                }
                else
                {
                    // The first event of a session starts the stopwatch, so its delay row measures
                    // close to 0 ms and is raised to 1.
                    if (lastStepKey == null)
                    {
                        stopWatch.Reset();
                        stopWatch.Start();
                    }

                    MacroStep macroStep = new MacroStep();
                    macroStep.InitValue();

                    // Flags with bit 0 or bit 7 set, or flags of 0, set the code. Only flags of
                    // exactly 128 or 129 count as key-up; other flags leave the step as InitValue
                    // made it.
                    if ((flag & 128) > 0 || (flag & 129) > 0 || flag == 0 || (flag & 1) > 0)
                    {
                        macroStep.map = vkCode;
                        macroStep.IsKeyUp = (flag == 128 || flag == 129) ? true : false;
                    }

                    if (lastStepKey != null && lastStepKey.map == macroStep.map &&
                        lastStepKey.IsKeyUp == macroStep.IsKeyUp)
                    {
                        return;
                    }
                    lastStepKey = macroStep;
                    ProcessEventInsert(macroStep);
                }
            }

            /// <summary>
            /// The new event goes to the end, or after the selected row. If the row it would land
            /// on is a delay, the position moves past that delay, or before it when IsRecordBefore
            /// is set. The delay row follows the event, and the selection moves to the last
            /// inserted row so the next event lands after it. For a selected event at 0 with its
            /// delay at 1, the event goes to 2, the delay to 3, and row 3 is selected.
            /// </summary>
            private void ProcessEventInsert(MacroStep macroStep)
            {
                int iPushSel = m_macroList.Items.Count;

                if (m_macroList.SelectedIndex != -1)
                {
                    iPushSel = m_macroList.SelectedIndex + 1;
                    if (IsRecordBefore)
                        iPushSel--;
                    if (iPushSel < m_macroList.Items.Count)
                    {
                        MacroStep tempStep = m_macroList.Items[iPushSel] as MacroStep;
                        if (tempStep.map == 0)
                        {
                            if (IsRecordBefore)
                                iPushSel--;
                            else
                                iPushSel++;
                        }
                    }
                }
                if (IsRecordBefore)
                    IsRecordBefore = false;

                m_macroList.Items.Insert(iPushSel, macroStep);

                iPushSel++;
                iPushSel = ProcessDelayEvent(iPushSel, macroStep);

                if (iPushSel >= m_macroList.Items.Count)
                    m_macroList.SelectedIndex = m_macroList.Items.Count - 1;
                else
                    m_macroList.SelectedIndex = iPushSel;

                // The check runs again after the insert, so the event that reaches MaxEventNum
                // stops recording at once.
                if (IsFullEvent())
                {
                    IsRecord = false;
                    if (callbackEventFull != null) callbackEventFull();
                }
            }

            /// <summary>
            /// Inserts the delay row that follows an event and returns its index. With NoDelay it
            /// inserts nothing and returns the event's index. The elapsed time is capped at 32767
            /// ms and rounded by Convert.ToInt32, so 150.6 ms is stored as 151. DefaultDelay stores
            /// defaultDelayTime instead. A result of 0 is stored as 1, and the stopwatch restarts
            /// for the next event.
            /// </summary>
            private int ProcessDelayEvent(int iPushSel, MacroStep macroStep)
            {
                if (RecordDelayType != RecordDelayTypes.NoDelay)
                {
                    MacroStep delayStep = new MacroStep();
                    delayStep.InitValue();
                    delayStep.IsKeyUp = macroStep.IsKeyUp;

                    TimeSpan d = TimeSpan.FromMilliseconds(32767);
                    if (d < stopWatch.Elapsed)
                    { }
                    else
                    {
                        d = stopWatch.Elapsed;
                    }

                    if (RecordDelayType == RecordDelayTypes.RecordDelay)
                        delayStep.wDelay = Convert.ToInt32(d.TotalMilliseconds);
                    else if (RecordDelayType == RecordDelayTypes.DefaultDelay)
                        delayStep.wDelay = defaultDelayTime;
                    if (delayStep.wDelay == 0)
                        delayStep.wDelay = 1;
                    m_macroList.Items.Insert(iPushSel, delayStep);
                    stopWatch.Reset();
                    stopWatch.Start();
                }
                else iPushSel--;

                return iPushSel;
            }

            private void ProcessMSHookKey(IntPtr wParam, IntPtr lParam)
            {
                int iEvent = (int)wParam;
                int mouseData = (int)lParam;

                if (m_macroList is MacroEditRec.EditListBox)
                    ClearList();

                if (IsFullEvent())
                {
                    IsRecord = false;
                    if (callbackEventFull != null) callbackEventFull();
                }
                else
                {
                    if (RecordBtn != null)
                    {
                        Point recordPoint = RecordBtn.Parent.PointToClient(Cursor.Position);
                        if (RecordBtn.Bounds.Contains(recordPoint)) return;
                    }
                    if (RecordBtnList != null)
                    {
                        Point recPoint = RecordBtnList.PointToClient(Cursor.Position);
                        if (RecRecord.Contains(recPoint)) return;
                    }
                    MacroStep macroStep = new MacroStep();
                    macroStep.InitValue();

                    switch (iEvent)
                    {
                        case (int)MSWHEEL.MOUSEVETICAL_DOWN:
                            macroStep.map = 240;
                            macroStep.IsKeyUp = false;
                            break;
                        case (int)MSWHEEL.MOUSEVETICAL_UP:
                            macroStep.map = 240;
                            macroStep.IsKeyUp = true;
                            break;
                        case (int)MSWHEEL.MOUSERIGHT_DOWN:
                            macroStep.map = 241;
                            macroStep.IsKeyUp = false;
                            break;
                        case (int)MSWHEEL.MOUSERIGHT_UP:
                            macroStep.map = 241;
                            macroStep.IsKeyUp = true;
                            break;
                        case (int)MSWHEEL.MOUSELEFT_DOWN:
                            macroStep.map = 242;
                            macroStep.IsKeyUp = false;
                            break;
                        case (int)MSWHEEL.MOUSELEFT_UP:
                            macroStep.map = 242;
                            macroStep.IsKeyUp = true;
                            break;
                        case (int)MSWHEEL.MOUSEVETICALWHEEL:
                            macroStep.map = 243;
                            mouseData -= 119;
                            macroStep.IsKeyUp = mouseData > 0 ? true : false;
                            break;
                        case (int)MSWHEEL.MOUSEBUTTON_DOWN:
                            if (mouseData == 1)
                                macroStep.map = 244;
                            else
                                macroStep.map = 245;
                            macroStep.IsKeyUp = false;
                            break;
                        case (int)MSWHEEL.MOUSEBUTTON_UP:
                            if (mouseData == 1)
                                macroStep.map = 244;
                            else
                                macroStep.map = 245;
                            macroStep.IsKeyUp = true;
                            break;
                    }

                    ProcessEventInsert(macroStep);
                }
            }

            /// <summary>
            /// Counts event rows and skips delay rows. Any item that is not a MacroStep also
            /// counts. On true the caller stops recording and fires callbackEventFull. The limit
            /// is 62 in macro mode, 2 in key-assign mode and 1 in the key-code editor.
            /// </summary>
            private bool IsFullEvent()
            {
                int iEventCount = 0;
                foreach (object item in m_macroList.Items)
                {
                    if (item is MacroStep)
                    {
                        MacroStep step = item as MacroStep;
                        if (step.map != 0)
                            iEventCount++;
                    }
                    else
                        iEventCount++;
                }
                if (iEventCount >= MaxEventNum)
                {
                    return true;
                }
                return false;
            }

            /// <summary>
            /// Only WM_USER_KBREC is handled here, and only while IsRecordKeys is true. Every
            /// message, including that one, is still passed on to the base class.
            /// </summary>
            protected override void WndProc(ref Message m)
            {
                if (m.Msg == KBHook.WM_USER_KBREC && IsRecordKeys)
                {
                    ProcessKBHookKey(m.WParam, m.LParam);
                }
                base.WndProc(ref m);
            }

            public delegate void CallbackEventChanged();
        }

        /// <summary>
        /// Captures one key code for editing a step. A hidden EditListBox is placed over the step
        /// row, and an inner MacroRecord with MaxEventNum 1 records into it. The first event fills
        /// the list, the inner recorder stops itself, and EndEditKeyCode hides the list and calls
        /// the owner's callback.
        /// </summary>
        public class MacroEditRec
        {
            private EditListBox m_listKeyCodeEdit;
            private MacroRecord m_macroRecord;
            private MacroRecord.CallbackEventFull m_callbackEventFull;
            int iTextsize1 = 11;
            public MacroEditRec(Control parent, MacroRecord.CallbackEventFull callbackEventFull)
            {
                m_callbackEventFull = callbackEventFull;

                m_listKeyCodeEdit = new EditListBox(parent);
                if (Commdefines.CurrentResolution)
                {
                    iTextsize1 = 11;//字體
                }
                else
                {
                    iTextsize1 = 9;//字體
                }
                m_listKeyCodeEdit.SetFont(Commdefines.FontGOTHIC, iTextsize1, FontStyle.Regular);

                m_listKeyCodeEdit.Visible = false;

                // The inner recorder keeps RecordDelay, so a capture leaves the event at row 0
                // followed by a delay row. map and recStep only read row 0.
                m_macroRecord = new MacroRecord(m_listKeyCodeEdit);

                m_macroRecord.MaxEventNum = 1;
                m_macroRecord.callbackEventFull = new MacroRecord.CallbackEventFull(EndEditKeyCode);
                IsAutoVis = true;
                IsRecordKeys = IsRecordMouseKeys = true;
            }

            public Color BackColor
            {
                set
                {
                    m_listKeyCodeEdit.BackColor = value;
                }
                get
                {
                    return m_listKeyCodeEdit.BackColor;
                }
            }

            /// <summary>
            /// Font Color
            /// </summary>
            public System.Drawing.Brush FontBrush
            {
                get
                {
                    return m_listKeyCodeEdit.FontBrush;
                }
                set
                {
                    m_listKeyCodeEdit.FontBrush = value;
                }
            }

            public bool IsRecordKeys
            {
                set
                {
                    m_macroRecord.IsRecordKeys = value;
                }
                get
                {
                    return m_macroRecord.IsRecordKeys;
                }
            }

            public bool IsRecordMouseKeys
            {
                set
                {
                    m_macroRecord.IsRecordMouseKeys = value;
                }
                get
                {
                    return m_macroRecord.IsRecordMouseKeys;
                }
            }

            /// <summary>
            /// The capture list takes the given rectangle, with a single row as tall as the list.
            /// </summary>
            public Rectangle rectBounds
            {
                set
                {
                    Rectangle bounds = value;
                    m_listKeyCodeEdit.Width = bounds.Width;
                    m_listKeyCodeEdit.Height = bounds.Height;
                    m_listKeyCodeEdit.ItemHeight = bounds.Height;
                    m_listKeyCodeEdit.Location = new System.Drawing.Point(bounds.X, bounds.Y);
                }

                get
                {
                    return m_listKeyCodeEdit.Bounds;
                }
            }

            /// <summary>
            /// The setter empties the list and adds one key-down step with the given code, so the
            /// list shows the current code until a new one is captured.
            /// </summary>
            public byte map
            {
                set
                {
                    m_macroRecord.ClearList();
                    MacroStep macroStep = new MacroStep();
                    macroStep.InitValue(false, value, 0);
                    m_listKeyCodeEdit.Items.Add(macroStep);
                }
                get
                {
                    MacroStep macroStep = m_listKeyCodeEdit.Items[0] as MacroStep;
                    return macroStep.map;
                }
            }

            public MacroStep recStep
            {
                get
                {
                    return m_listKeyCodeEdit.Items[0] as MacroStep;
                }
            }

            public bool IsAutoVis { get; set; }

            public bool IsVisible
            {
                set
                {
                    m_listKeyCodeEdit.Visible = value;
                }
                get
                {
                    return m_listKeyCodeEdit.Visible;
                }
            }

            /// <summary>
            /// The getter reports whether the capture list is visible. That tracks the recording
            /// state only while IsAutoVis is true, as the constructor sets it.
            /// </summary>
            public bool IsRecord
            {
                set
                {
                    m_macroRecord.IsRecord = value;
                    if (IsAutoVis)
                    {
                        m_listKeyCodeEdit.Visible = value;
                    }
                }
                get
                {
                    return m_listKeyCodeEdit.Visible;
                }
            }

            /// <summary>
            /// The visibility check lets the owner's callback run only once per capture.
            /// </summary>
            private void EndEditKeyCode()
            {
                if (m_listKeyCodeEdit.Visible)
                {
                    if (IsAutoVis)
                        m_listKeyCodeEdit.Visible = false;
                    if (m_callbackEventFull != null) m_callbackEventFull();
                }
            }

            /// <summary>
            /// An owner-drawn list that shows the key name of event rows in FontBrush and leaves
            /// delay rows blank.
            /// </summary>
            public class EditListBox : ListBox
            {
                /// <summary>
                /// Font Color
                /// </summary>
                public System.Drawing.Brush FontBrush { get; set; }

                public EditListBox(Control AParent)
                {
                    FontBrush = System.Drawing.Brushes.Black;
                    this.BackColor = System.Drawing.Color.White;
                    this.BorderStyle = BorderStyle.None;
                    this.DrawMode = DrawMode.OwnerDrawFixed;
                    this.Font = new Font(Commdefines.FontGOTHIC, 11);
                    this.ForeColor = System.Drawing.Color.White;
                    this.Margin = new Padding(0);
                    ItemHeight = 22;

                    this.DrawItem += new DrawItemEventHandler(listBox_DrawItem);

                    AutoSize = false;
                    AParent.Controls.Add(this);
                }

                public void SetFont(FontFamily family, float emSize, FontStyle style)
                {
                    this.Font = new Font(family, emSize, style);
                }

                private void listBox_DrawItem(object sender, DrawItemEventArgs e)
                {
                    ListBox lb = sender as ListBox;
                    if (lb != null)
                    {
                        if (e.Index < 0)
                            return;
                        MacroStep macroStep = (MacroStep)this.Items[e.Index];
                        if (macroStep.map != 0)
                        {
                            string strKeyName = App.Tools.KBHook.GetKeyName(macroStep.map);
                            e.Graphics.DrawString(strKeyName, this.Font, FontBrush, e.Bounds.X, e.Bounds.Y, StringFormat.GenericDefault);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The owner-drawn step list. In key-assign mode with a row other than 1, its items are
        /// plain media names drawn as text; otherwise every item must be a MacroStep. Event rows
        /// show an up or down icon and the key name. Delay rows show a clock icon and text such as
        /// "150 ms delay".
        /// </summary>
        public class MacroListBox : ListBox
        {
            [DllImport("user32.dll", EntryPoint = "ShowScrollBar")]
            private static extern int ShowScrollBar(IntPtr hWnd, int wBar, int bShow);
            private const int SB_BOTH = 0x03;

            public System.Drawing.SolidBrush FontColor;

            public Bitmap BmpTime { get; set; }
            public Bitmap BmpKeyUp { get; set; }
            public Bitmap BmpKeyDown { get; set; }
            public string StrDelay { get; set; }
            private int baseDelayTime = Commdefines.DELAY_BASE_TIME;
            public int BaseDelayTime
            {
                get
                {
                    return baseDelayTime;
                }
                set
                {
                    baseDelayTime = value;
                }
            }

            /// <summary>
            /// These static copies are refreshed from MacroPanel's static fields on every read, so
            /// DrawItem always sees the current mode and row.
            /// </summary>
            static private bool bKeyassign;
            static private int inamelistIndex;

            public static bool GetKeyassign
            {
                get
                {
                    bKeyassign = MacroPanel.bKeyassign;
                    return bKeyassign;
                }
            }

            public static int GetNamelistIndex
            {
                get
                {
                    inamelistIndex = MacroPanel.iNamelistIndex;
                    return inamelistIndex;
                }
            }

            public MacroListBox(Control AParent, Rectangle AArea)
            {
                this.BackColor = System.Drawing.Color.Black;
                this.BorderStyle = BorderStyle.None;
                this.DrawMode = DrawMode.OwnerDrawFixed;
                this.Font = new Font(Commdefines.FontGOTHIC, 10);
                this.ForeColor = System.Drawing.Color.White;
                this.Margin = new Padding(0);
                this.Left = AArea.Left;
                this.Top = AArea.Top;
                this.Width = AArea.Width;
                this.Height = AArea.Height;
                ItemHeight = 22;
                this.DrawItem += new DrawItemEventHandler(listBox_DrawItem);
                AParent.Controls.Add(this);
                StrDelay = " ms delay";
                FontColor = new System.Drawing.SolidBrush(Color.FromArgb(0, 253, 250));
            }

            public void SetFont(FontFamily family, float emSize, FontStyle style)
            {
                this.Font = new Font(family, emSize, style);
            }

            private void listBox_DrawItem(object sender, DrawItemEventArgs e)
            {
                ListBox lb = sender as ListBox;
                if (lb != null)
                {
                    if (e.Index < 0)
                        return;
                    if ((e.State & DrawItemState.Selected) == DrawItemState.Selected)
                    {
                        // A selected row is drawn with its own dark fill instead of the system
                        // highlight, and the Selected bit is removed from the state passed on.
                        e = new DrawItemEventArgs(e.Graphics, e.Font, e.Bounds, e.Index, e.State ^ DrawItemState.Selected, e.ForeColor, Color.Black);
                        using (System.Drawing.SolidBrush brush = new System.Drawing.SolidBrush(Color.FromArgb(22, 71, 65)))
                            e.Graphics.FillRectangle(brush, new Rectangle(e.Bounds.X, e.Bounds.Y, e.Bounds.Width, e.Bounds.Height));
                    }
                    else
                    {
                        e.DrawBackground();
                    }

                    if (GetKeyassign && GetNamelistIndex != 1)
                        e.Graphics.DrawString(lb.Items[e.Index].ToString(), this.Font, FontColor, e.Bounds, StringFormat.GenericDefault);
                    else
                    {
                        MacroStep macroStep = (MacroStep)this.Items[e.Index];
                        if (macroStep.map != 0)
                        {
                            string strKeyName = App.Tools.KBHook.GetKeyName(macroStep.map);
                            e.Graphics.DrawString(strKeyName, this.Font, FontColor, e.Bounds.X + 40, e.Bounds.Y, StringFormat.GenericDefault);
                            if (macroStep.IsKeyUp)
                            {
                                Rectangle rect = new Rectangle(e.Bounds.X + 15, e.Bounds.Y + 3, BmpKeyUp.Width, BmpKeyUp.Height);
                                e.Graphics.DrawImage(BmpKeyUp, rect);
                            }
                            else
                            {
                                Rectangle rect = new Rectangle(e.Bounds.X + 15, e.Bounds.Y + 3, BmpKeyDown.Width, BmpKeyDown.Height);
                                e.Graphics.DrawImage(BmpKeyDown, rect);
                            }
                        }
                        else
                        {
                            // The delay text is the number followed by StrDelay. The clock icon is
                            // drawn at the size of BmpKeyUp.
                            string strMsg = string.Format("{0}{1}", Convert.ToDouble(macroStep.wDelay), StrDelay);
                            e.Graphics.DrawString(strMsg, this.Font, FontColor, e.Bounds.X + 40, e.Bounds.Y, StringFormat.GenericDefault);
                            Rectangle rect = new Rectangle(e.Bounds.X + 15, e.Bounds.Y + 3, BmpKeyUp.Width, BmpKeyUp.Height);
                            e.Graphics.DrawImage(BmpTime, rect);
                        }
                    }
                }
            }

            protected override void WndProc(ref Message m)
            {
                // The native scroll bars (SB_BOTH covers both) are hidden on every message, so
                // only the panel's custom scroll bars are ever shown.
                ShowScrollBar(this.Handle, SB_BOTH, 0);
                base.WndProc(ref m);
            }
        }
    }
}
