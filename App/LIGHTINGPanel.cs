/*
 * Shows a preview of the current lighting profile on a drawn keyboard and lets the user pick an
 * effect, a color type, colors, brightness and tempo. Each change is saved to the profile. Most
 * handlers edit m_lightData, save, and call RefreshData with MSG_REFRESH_LIGHTING while raising
 * one of bSetColor, bSetEffect or bSetPerKey. When PutAllSetting receives that event or
 * MSG_INIT_SUCESS, it rebuilds buttons, sliders and tooltips, restarts the preview and sends the
 * HID messages whose flags are raised. In normal mode Timer_Effect drives CalculusEffect, which
 * advances the frame counters and fills the color matrices; paint turns them into per-key colors
 * through GetKeyColor, while in sync mode RefreshLedSync stops the timers and Sync_UI moves the
 * preview. Each key gets a 6 by 21 grid cell and a slot in a linear order by matching its VK code
 * from the keyboard XML against tables that depend on the layout.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace App
{
	public class LightingPanel : System.Windows.Forms.Panel
	{
		/// <summary>
		/// Created in LoadSkin from the cursor image and placed by the COLOR_TOOL rectangle; its
		/// SelectedColorChanged event is handled by OnWheelColorChanged, which writes the picked
		/// color into the selected circle.
		/// </summary>
		private Tools.ColorWheel m_colorWheel;
		/// <summary>
		/// Starts as red; OnWheelColorChanged copies only hue and saturation from the wheel into
		/// it, so its lightness stays at whatever value was last assigned through SelectedHSLColor.
		/// </summary>
		private Tools.HSLColor m_selectedColor = new Tools.HSLColor(Color.Red);
        /// <summary>
        /// Raised with null event args every time SelectedHSLColor is assigned, including the
        /// assignment made inside OnWheelColorChanged.
        /// </summary>
        public event EventHandler SelectedColorChanged;

        /// <summary>
        /// Setting pushes the value to the wheel first, then stores it, then raises
        /// SelectedColorChanged, so a handler sees both the wheel and this property already holding
        /// the new color.
        /// </summary>
        public Tools.HSLColor SelectedHSLColor
        {
            get { return m_selectedColor; }
            set
            {
                m_colorWheel.SelectedHSLColor = value;
                m_selectedColor = value;
                if (SelectedColorChanged != null)
                    SelectedColorChanged(this, null);
            }
        }

        /// <summary>
        /// True only while the color type lets the user pick colors (OneColor or PerKey);
        /// OnMouseDown ignores clicks on the color circles while it is false.
        /// RefreshStatusColorType sets it and RefreshStatusEffect clears it for Neon and
        /// RainbowWave.
        /// </summary>
        private bool bChoiceColor = false;
		/// <summary>
		/// Hit and draw rectangles of the color circles; LoadSkin fills indices 0 to 8 from
		/// BUTTON_COLOR_1 to BUTTON_COLOR_9, and OnPaint and OnMouseDown only look at those nine.
		/// </summary>
		private Rectangle[] m_BtnColor = new Rectangle[10];
		private Tools.BitmapBtn m_btnDeleteColor = new Tools.BitmapBtn();
		/// <summary>
		/// A button's index is cast straight to EffectModeKind in Btn_MouseClick and compared with
		/// (int)effMode in PutAllSetting, so BUTTON_EFFECT_1 to BUTTON_EFFECT_8 must follow the
		/// order of that enum.
		/// </summary>
		private Tools.BitmapBtn[] m_btnEffect = new Tools.BitmapBtn[8];
		/// <summary>
		/// Indices 0 and 1 are built with the normal frame bitmaps and 2 and 3 with the Static
		/// frame bitmaps; for Static, RefreshStatusEffect shows only 2 and 3.
		/// </summary>
		private Tools.BitmapBtn[] m_btnChoice = new Tools.BitmapBtn[4];
		/// <summary>
		/// Range 1 to 5 is set in LoadSkin, matching the tempo cases in RefreshEffect and
		/// RefreshLedSync.
		/// </summary>
		private Tools.PngHSliderBar m_SdTempo = new Tools.PngHSliderBar();
		/// <summary>
		/// Range 0 to 100 in steps of 25; the value is used as a percentage in every brightness
		/// scaling, for example a channel of 200 at brightness 75 gives 200 * 75 / 100 = 150.
		/// </summary>
		private Tools.PngHSliderBar m_SdBrightness = new Tools.PngHSliderBar();

		/// <summary>
		/// Three-digit boxes holding R, G and B of RectColor; typing into one rewrites that channel
		/// of RectColor and of the selected circle color, keeping the other two.
		/// </summary>
		private Tools.BitmapEdit m_EditR = new Tools.BitmapEdit();
		private Tools.BitmapEdit m_EditG = new Tools.BitmapEdit();
		private Tools.BitmapEdit m_EditB = new Tools.BitmapEdit();

		/// <summary>
		/// The profile's lighting data, read once when the panel is built; every handler reads and
		/// writes this object and then saves currentProfileData.
		/// </summary>
		private Struct.LightingData m_lightData = App.Main_Control.ca_Setting.currentProfileData.lightData;
        private ToolTip toolTip1 = new ToolTip();

		/// <summary>
		/// Per-key hit and paint rectangles read from BUTTON_i/POS of the keyboard XML; index i is
		/// the XML button index, not a grid position.
		/// </summary>
		private Rectangle[] m_KeyRect = new Rectangle[App.Struct.Commdefines.KEY_NUM];
		/// <summary>
		/// Each entry is replaced and disposed key by key during every paint, so no brush outlives
		/// a paint.
		/// </summary>
		private SolidBrush[] m_KeyBrush = new SolidBrush[App.Struct.Commdefines.KEY_NUM];
		private Bitmap[] m_KeyBitmap = new Bitmap[App.Struct.Commdefines.KEY_NUM];
        
        // for Matrix key
        private Point[] m_ptKeyPos = new Point[App.Struct.Commdefines.KEY_NUM];
        private Point[] m_ptKeyPos2 = new Point[App.Struct.Commdefines.KEY_NUM];
        /// <summary>
        /// For each XML key index, its position in the PiLi3 order, set by MapMatrixPos2; paint
        /// looks up m_ColorMatrix_PiLi3 through it.
        /// </summary>
        private int[] m_KeyPos_PiLi3 = new int[App.Struct.Commdefines.KEY_NUM];
        /// <summary>
        /// Each CalculusEffect raises it by one before the effect runs, and each effect wraps it at
        /// its own length: 1..30 for Scanner, 0..20 for Breathing, 1..4 for Rotate, 1..9 for
        /// RainbowWave and 1..2*KEY_NUM for PiLi3. In synced Breathing, Sync_UI stores the raw sync
        /// count in it instead.
        /// </summary>
        private int m_iDisplayIndex = 0;	//effect calculus counter		
        /// <summary>
        /// Its meaning depends on the mode: palette index 0..7 for GetEffectColor in Scanner,
        /// Breathing, Rotate and PiLi3, position 0..1529 on the Neon ramp, and index into
        /// rainbowWaveColor for RainbowWave.
        /// </summary>
        private int m_EffectIndex = 0;		//effect color index
        /// <summary>
        /// Next slot of m_ColorMatrix_PiLi3 to change; it counts up during the first half of a
        /// PiLi3 round and back down to 0 during the second half.
        /// </summary>
        private int m_keyIndex = 0;			//effect of PiLi3_Key index
        /// <summary>
        /// Counts PiLi3 rounds from 1 to 8 and so selects the palette color of the current round.
        /// </summary>
        private int m_ColorIndex = 0;		//effect of PiLi3_Key index
		/// <summary>
		/// Key grid for the non-US layouts, 6 rows by 21 columns, searched row by row by
		/// MapMatrixPos; Keys.None marks cells without a key. A key's row and column become its
		/// cell in m_ColorMatrix, so changing a cell here moves that key within every grid effect.
		/// </summary>
		public Keys[,] Matrix_key = {
   { Keys.Escape    , Keys.F1       , Keys.F2           , Keys.F3           , Keys.F4              , Keys.None , Keys.F5   , Keys.F6      , Keys.F7        , Keys.F8         , Keys.F9         , Keys.F10      , Keys.F11          , Keys.F12         , Keys.Snapshot, Keys.Scroll, Keys.Pause, Keys.None  , Keys.None, Keys.None, Keys.None },
   { Keys.Oemtilde  , Keys.D1 , Keys.D2, Keys.D3, Keys.D4, Keys.D5, Keys.D6, Keys.D7, Keys.D8, Keys.D9, Keys.D0, Keys.OemMinus , Keys.Oemplus     ,  Keys.Back       , Keys.Insert , Keys.Home, Keys.Prior  , Keys.NumLock, Keys.Divide, Keys.Multiply ,Keys.Subtract },
   { Keys.Tab       , Keys.Q  , Keys.W  , Keys.E  , Keys.R      , Keys.T  , Keys.Y    , Keys.U     , Keys.I       , Keys.O      , Keys.P      , Keys.OemOpenBrackets , Keys.OemCloseBrackets ,  Keys.Return     , Keys.Delete , Keys.End , Keys.Next   , Keys.NumPad7, Keys.NumPad8, Keys.NumPad9 , Keys.Add },
   { Keys.Capital   , Keys.A  , Keys.S  , Keys.D  , Keys.F      , Keys.G  , Keys.H    , Keys.J     , Keys.K       , Keys.L      , Keys.OemSemicolon      , Keys.OemQuotes       , Keys.OemPipe    ,  Keys.None       , Keys.None   , Keys.None, Keys.None   , Keys.NumPad4, Keys.NumPad5, Keys.NumPad6 , Keys.None },
   { Keys.LShiftKey , Keys.OemBackslash, Keys.Z, Keys.X, Keys.C, Keys.V, Keys.B, Keys.N, Keys.M, Keys.Oemcomma, Keys.OemPeriod     , Keys.OemQuestion     , Keys.None         , Keys.RShiftKey, Keys.None   , Keys.Up , Keys.None   , Keys.NumPad1, Keys.NumPad2, Keys.NumPad3 , Keys.None },
   { Keys.LControlKey, Keys.RWin    , Keys.LMenu        , Keys.None          , Keys.None    , Keys.Space, Keys.None , Keys.None    , Keys.None      , Keys.RMenu      , Keys.LWin       , Keys.None     , Keys.Apps         , Keys.RControlKey , Keys.Left   , Keys.Down , Keys.Right  , Keys.NumPad0, Keys.None  , Keys.Decimal, Keys.Separator }
		};
		/// <summary>
		/// Grid for the US layout; compared with Matrix_key only OemPipe and Return sit in other
		/// cells, so those two keys light at different moments in the grid effects.
		/// </summary>
		public Keys[,] Matrix_key_us = {
   { Keys.Escape    , Keys.F1       , Keys.F2                 , Keys.F3           , Keys.F4              , Keys.None    , Keys.F5    , Keys.F6      , Keys.F7        , Keys.F8         , Keys.F9         , Keys.F10      , Keys.F11          , Keys.F12         , Keys.Snapshot, Keys.Scroll , Keys.Pause       , Keys.None  , Keys.None    , Keys.None   , Keys.None },
   { Keys.Oemtilde  , Keys.D1 , Keys.D2       , Keys.D3, Keys.D4, Keys.D5, Keys.D6, Keys.D7, Keys.D8, Keys.D9, Keys.D0, Keys.OemMinus , Keys.Oemplus     ,  Keys.Back       , Keys.Insert , Keys.Home  , Keys.Prior     , Keys.NumLock, Keys.Divide , Keys.Multiply ,Keys.Subtract },
   { Keys.Tab       , Keys.Q  , Keys.W        , Keys.E  , Keys.R      , Keys.T  , Keys.Y    , Keys.U     , Keys.I       , Keys.O      , Keys.P      , Keys.OemOpenBrackets , Keys.OemCloseBrackets ,  Keys.OemPipe    , Keys.Delete , Keys.End   , Keys.Next      , Keys.NumPad7, Keys.NumPad8, Keys.NumPad9 , Keys.Add },
   { Keys.Capital   , Keys.A  , Keys.S        , Keys.D  , Keys.F      , Keys.G  , Keys.H    , Keys.J     , Keys.K       , Keys.L      , Keys.OemSemicolon      , Keys.OemQuotes       , Keys.None        ,  Keys.Return    , Keys.None   , Keys.None  , Keys.None      , Keys.NumPad4, Keys.NumPad5, Keys.NumPad6 , Keys.None },
   { Keys.LShiftKey , Keys.OemBackslash, Keys.Z, Keys.X, Keys.C, Keys.V, Keys.B, Keys.N, Keys.M, Keys.Oemcomma, Keys.OemPeriod     , Keys.OemQuestion     , Keys.None         , Keys.RShiftKey, Keys.None   , Keys.Up    , Keys.None      , Keys.NumPad1, Keys.NumPad2, Keys.NumPad3 , Keys.None },
   { Keys.LControlKey, Keys.RWin    , Keys.LMenu       , Keys.None          , Keys.None    , Keys.Space, Keys.None , Keys.None    , Keys.None      , Keys.RMenu     , Keys.LWin       , Keys.None     , Keys.Apps         , Keys.RControlKey , Keys.Left   , Keys.Down  , Keys.Right     , Keys.NumPad0, Keys.None  , Keys.Decimal, Keys.Separator }
		};
        /// <summary>
        /// Order in which the PiLi3 effect lights keys, one per tick; a key's position in this list
        /// is its slot in m_ColorMatrix_PiLi3.
        /// </summary>
        public Keys[] MatrixKey_PiLi3 =
        {  
           Keys.Escape , Keys.F1, Keys.F2, Keys.F3, Keys.F4, Keys.F5, Keys.F6, Keys.F7, Keys.F8, Keys.F9, Keys.F10, Keys.F11, Keys.F12, Keys.Snapshot, Keys.Scroll, Keys.Pause , Keys.Subtract,Keys.Add, Keys.Separator, Keys.Decimal, Keys.NumPad0, Keys.Right, Keys.Down,  Keys.Left,  Keys.RControlKey, Keys.Apps, Keys.LWin, Keys.RMenu, Keys.Space, Keys.LMenu, Keys.RWin, Keys.LControlKey, 
           Keys.LShiftKey , Keys.Capital, Keys.Tab, Keys.Oemtilde, Keys.D1 , Keys.D2, Keys.D3, Keys.D4, Keys.D5, Keys.D6, Keys.D7, Keys.D8, Keys.D9, Keys.D0, Keys.OemMinus, Keys.Oemplus,  Keys.Back, Keys.Insert , Keys.Home, Keys.Prior,  Keys.NumLock, Keys.Divide, Keys.Multiply, Keys.NumPad9, Keys.NumPad6, Keys.NumPad3, Keys.NumPad2, Keys.NumPad1, Keys.Up, Keys.RShiftKey, 
           Keys.OemQuestion, Keys.OemPeriod, Keys.Oemcomma, Keys.M, Keys.N, Keys.B, Keys.V, Keys.C, Keys.X, Keys.Z, Keys.OemBackslash, Keys.A, Keys.Q, Keys.W, Keys.E, Keys.R, Keys.T, Keys.Y, Keys.U, Keys.I, Keys.O, Keys.P , Keys.OemOpenBrackets,Keys.OemCloseBrackets , Keys.Return , Keys.Delete, Keys.End, Keys.Next, Keys.NumPad7, Keys.NumPad8 , 
           Keys.NumPad5 , Keys.NumPad4 , Keys.OemPipe , Keys.OemQuotes , Keys.OemSemicolon , Keys.L, Keys.K, Keys.J , Keys.H , Keys.G , Keys.F , Keys.D, Keys.S
        };
        /// <summary>
        /// Order for the US layout; compared with MatrixKey_PiLi3 it swaps the places of OemPipe
        /// and Return and has no OemBackslash entry.
        /// </summary>
        public Keys[] MatrixKey_PiLi3_us =
        {  
            Keys.Escape , Keys.F1, Keys.F2, Keys.F3, Keys.F4, Keys.F5, Keys.F6, Keys.F7, Keys.F8, Keys.F9, Keys.F10, Keys.F11, Keys.F12, Keys.Snapshot, Keys.Scroll, Keys.Pause , Keys.Subtract , Keys.Add, Keys.Separator, Keys.Decimal, Keys.NumPad0, Keys.Right, Keys.Down,  Keys.Left,  Keys.RControlKey, Keys.Apps, Keys.LWin, Keys.RMenu, Keys.Space, Keys.LMenu, Keys.RWin, Keys.LControlKey, 
            Keys.LShiftKey , Keys.Capital, Keys.Tab, Keys.Oemtilde, Keys.D1 , Keys.D2, Keys.D3, Keys.D4, Keys.D5, Keys.D6, Keys.D7, Keys.D8, Keys.D9, Keys.D0, Keys.OemMinus, Keys.Oemplus,  Keys.Back, Keys.Insert , Keys.Home, Keys.Prior, Keys.NumLock, Keys.Divide, Keys.Multiply, Keys.NumPad9, Keys.NumPad6, Keys.NumPad3, Keys.NumPad2, Keys.NumPad1, Keys.Up, Keys.RShiftKey, 
            Keys.OemQuestion, Keys.OemPeriod, Keys.Oemcomma, Keys.M, Keys.N, Keys.B, Keys.V, Keys.C, Keys.X, Keys.Z,Keys.A, Keys.Q, Keys.W, Keys.E, Keys.R, Keys.T, Keys.Y, Keys.U, Keys.I, Keys.O, Keys.P , Keys.OemOpenBrackets,Keys.OemCloseBrackets , Keys.OemPipe , Keys.Delete ,Keys.End ,Keys.Next , Keys.NumPad7, Keys.NumPad8 , 
            Keys.NumPad5 , Keys.NumPad4 , Keys.Return , Keys.OemQuotes , Keys.OemSemicolon , Keys.L, Keys.K, Keys.J , Keys.H , Keys.G , Keys.F , Keys.D, Keys.S
        };

		/// <summary>
		/// Shared first-pass flag of EffectRotate and EffectPiLi3; RefreshEffect clears it so a
		/// newly started effect does its first-pass work again.
		/// </summary>
		private bool bInit = false;
		/// <summary>
		/// Base color of the current frame for Breathing and Neon, read by GetKeyColor; Scanner,
		/// Rotate, RainDrop and RainbowWave also use it as scratch while filling m_ColorMatrix, so
		/// its value after those effects is the last cell written.
		/// </summary>
		private Color tmpColor = new System.Drawing.Color();
		/// <summary>
		/// Cell colors of the 6 by 21 key grid for Scanner, RainDrop, Rotate and RainbowWave,
		/// indexed [row, column] like Matrix_key; GetKeyColor scales a cell by brightness when
		/// painting.
		/// </summary>
		private Color[,] m_ColorMatrix = new Color[6, 21];
        private Color[,] m_ColorMatrix2 = new Color[6, 21];
        /// <summary>
        /// One color per PiLi3 slot, filled and blackened in order by EffectPiLi3 and read by paint
        /// through m_KeyPos_PiLi3.
        /// </summary>
        private Color[] m_ColorMatrix_PiLi3 = new Color[App.Struct.Commdefines.KEY_NUM];
		
        /// <summary>
        /// Red one-pixel pen for the drag outline that OnPaint draws while m_bRectButton is set.
        /// </summary>
        private Pen pen = new Pen(Color.FromArgb(255, 0, 0), 1f);
		/// <summary>
		/// True from a mouse-down inside m_drawRect until the next mouse-up in Static per-key mode;
		/// while set, OnPaint draws the drag outline and OnMouseMove keeps the cross cursor even
		/// outside the drawing area.
		/// </summary>
		private bool m_bRectButton = false;
        /// <summary>
        /// Raised only around a RefreshData call; PutAllSetting reads it to decide whether to send
        /// WM_SET_LED_COLOR, or WM_SET_LED_COLOR_SYNC in sync mode.
        /// </summary>
        private bool bSetColor = false;
		/// <summary>
		/// Raised only around a RefreshData call; PutAllSetting sends WM_SET_LED while it is set.
		/// </summary>
		private bool bSetEffect = false;
        /// <summary>
        /// Raised only around a RefreshData call when a choice button switches to PerKey;
        /// PutAllSetting sends WM_SET_PERKEY_COLOR while it is set.
        /// </summary>
        private bool bSetPerKey = false;

        //SYNC
        public System.Timers.Timer Timer_Effect = new System.Timers.Timer();
        /// <summary>
        /// TickCount of the last WM_LED_SYNC send, used by the 20 ms limit in RefreshLedSync.
        /// </summary>
        int start_tc = 0;
        /// <summary>
        /// Length of one synced effect cycle, computed by RefreshLedSync and written to
        /// commData.cycleTime; Sync_UI does nothing while it is 0 and ignores counts at or beyond
        /// it.
        /// </summary>
        int m_LedSync_Cycle = 0;

        /// <summary>
        /// Frame bitmaps for the non-Static effects, chosen by layout in LoadSkin; bmpFrmNormal
        /// also shapes the panel's region and is the source of every key bitmap.
        /// </summary>
        Bitmap bmpFrmNormal;
        Bitmap bmpFrmOver;
        Bitmap bmpFrmDown;
        /// <summary>
        /// Backgrounds for the Static effect; RefreshStatusEffect assigns bmpFrmNormal_Static as
        /// the background when the mode is Static.
        /// </summary>
        Bitmap bmpFrmNormal_Static;
        Bitmap bmpFrmOver_Static;
        Bitmap bmpFrmDown_Static;

        /// <summary>
        /// Rounded box that shows RectColor, read from COLOR_RECT.
        /// </summary>
        private Rectangle m_colorRect;
        private Point mouse_offset;
        /// <summary>
        /// Area where a per-key drag can start, read from RECT_KB; clicks outside it still toggle
        /// single keys.
        /// </summary>
        private Rectangle m_drawRect;
        /// <summary>
        /// Drag start point; GetDrawRectangle combines it with m_ptLast into the drag rectangle.
        /// </summary>
        private Point m_ptFirst;
        /// <summary>
        /// Current drag corner, moved by OnMouseMove while the left button is held.
        /// </summary>
        private Point m_ptLast;

        private System.ComponentModel.IContainer components = null;

        //Rainbow Wave Color
        public Color[] rainbowWaveColor = {  Color.FromArgb(0xFF0000), Color.FromArgb(0xF30C00), Color.FromArgb(0xE61900), Color.FromArgb(0xD92600), Color.FromArgb(0xCC3200), Color.FromArgb(0xBF3F00), Color.FromArgb(0xB24B00), Color.FromArgb(0xA65800), Color.FromArgb(0x996500), Color.FromArgb(0x8C7200), Color.FromArgb(0x7F7F00), Color.FromArgb(0x728C00),
        Color.FromArgb(0x659900),Color.FromArgb(0x58A600),Color.FromArgb(0x4BB200),Color.FromArgb(0x3FBF00),Color.FromArgb(0x32CC00),Color.FromArgb(0x26D900),Color.FromArgb(0x19E600),Color.FromArgb(0x0CF300),Color.FromArgb(0x00FF00),Color.FromArgb(0x00F30C),Color.FromArgb(0x00E619),
        Color.FromArgb(0x00D926),Color.FromArgb(0x00CC32),Color.FromArgb(0x00BF3F),Color.FromArgb(0x00B24B),Color.FromArgb(0x00A658),Color.FromArgb(0x009965),Color.FromArgb(0x008C72),Color.FromArgb(0x007F7F),Color.FromArgb(0x00728C),Color.FromArgb(0x006599),Color.FromArgb(0x0058A6),Color.FromArgb(0x004BB2),
        Color.FromArgb(0x003FBF),Color.FromArgb(0x0032CC),Color.FromArgb(0x0026D9),Color.FromArgb(0x0019E6),Color.FromArgb(0x000CF3),Color.FromArgb(0x0000FF),Color.FromArgb(0x0C00F3),Color.FromArgb(0x1900E6),Color.FromArgb(0x2600D9),Color.FromArgb(0x3200CC),Color.FromArgb(0x3F00BF),Color.FromArgb(0x4B00B2),
        Color.FromArgb(0x5800A6),Color.FromArgb(0x650099),Color.FromArgb(0x72008C),Color.FromArgb(0x7F007F),Color.FromArgb(0x8C0072),Color.FromArgb(0x990065),Color.FromArgb(0xA60058),Color.FromArgb(0xB2004B),Color.FromArgb(0xBF003F),Color.FromArgb(0xCC0032),Color.FromArgb(0xD90026),Color.FromArgb(0xE60019),Color.FromArgb(0xF3000C)};
        #region "TIMERPROC"
        /// <summary>
        /// Signature of a winmm timer callback, marshalled as a function pointer for timeSetEvent.
        /// </summary>
        private delegate void MultimediaTimerCallback(
            UInt32 id,
            UInt32 msg,
            ref UInt32 userCtx,
            UInt32 rsv1,
            UInt32 rsv2);

        /// <summary>
        /// winmm multimedia timer; it returns a timer id, or 0 when no timer was created.
        /// RefreshEffect calls it with 1 ms resolution and event type 1, TIME_PERIODIC, so the
        /// callback repeats every msDelay until timeKillEvent.
        /// </summary>
        [DllImport("winmm.dll", SetLastError = true)]
        private static extern UInt32 timeSetEvent
            (UInt32 msDelay,
             UInt32 msResolution,
             MultimediaTimerCallback callback,
             ref UInt32 userCtx,
             UInt32 eventType);


        /// <summary>
        /// Stops a timer started by timeSetEvent; RefreshEffect, RefreshLedSync and Dispose call it
        /// when timerId is nonzero and then reset timerId to 0.
        /// </summary>
        [DllImport("winmm.dll", SetLastError = true)]
        private static extern void timeKillEvent(UInt32 uTimerId);

        /// <summary>
        /// Kept in a field so the delegate stays reachable while winmm may still call it; a
        /// delegate passed inline to timeSetEvent could be collected while the timer is running.
        /// </summary>
        MultimediaTimerCallback Callback;

        /// <summary>
        /// Runs on the winmm timer thread once per period while unsynced Neon runs; it only steps
        /// the Neon position, and the 50 ms Timer_Effect repaint turns that position into a color.
        /// </summary>
        void TimerCallbackMethod(
            uint id,
            uint msg,
            ref uint userCtx,
            uint rsv1,
            uint rsv2)
        {
            // Wraps at 1530, the six segments of 255 steps that EffectNeon maps to colors; with
            // m_interval 10 one full round takes 1530 * 10 = 15300 ms.
            m_EffectIndex = (m_EffectIndex + 1) % 1530;
        }

        /// <summary>
        /// Neon step period in milliseconds, chosen from tempo (20, 14, 10, 6 or 2 for tempo 1 to
        /// 5); Sync_UI also divides a sync count by it to get the Neon position.
        /// </summary>
        uint m_interval = 1000;
        /// <summary>
        /// Id of the running multimedia timer, 0 when none runs.
        /// </summary>
        uint timerId = 0;
        #endregion

		/// <summary>
		/// LoadSkin builds the child controls, key rectangles and paint handler; the constructor
		/// then wires the slider callbacks, maps every XML key to its grid cell and PiLi3 slot and
		/// hooks Timer_Effect, which does not start until RefreshEffect sets its interval.
		/// </summary>
		public LightingPanel() {
            InitializeComponent();

			this.LoadSkin();

            // Each slider move saves the new brightness or tempo and raises a lighting refresh
            // through OnSilderMove_Brightness or OnSilderMove_Tempo.
            m_SdTempo.callbackMove = new App.Tools.PngHSliderBar.CallbackMove(OnSilderMove_Tempo);
			m_SdBrightness.callbackMove = new App.Tools.PngHSliderBar.CallbackMove(OnSilderMove_Brightness);

            // The tooltips show the current slider values set in PutAllSetting; they appear after
            // 100 ms and stay for 5000 ms.
            toolTip1.AutoPopDelay = 5000;
            toolTip1.InitialDelay = 100;
            toolTip1.ReshowDelay = 100;
            toolTip1.ShowAlways = true;

            // ClickAutoEvent has an empty body, so this subscription changes nothing in the panel.
            App.Main_Control.ClickAutoEvent += new EventHandler(ClickAutoEvent);
			
            //keyboard key map
            System.Xml.XmlDocument xmlConfig =  Main_Control.ca_Setting.xmlKbBtn ;
            
			// For every key index, reads its VK code from root/KEYBOARD/BUTTON_i/VK_CODE and
			// records both its grid cell and its PiLi3 slot.
			for (int i = 0; i < App.Struct.Commdefines.KEY_NUM; i++){
				string tmpStr = string.Format("root/KEYBOARD/BUTTON_{0}/VK_CODE", i.ToString());
				int key_code = App.PublicObj.GetXmlValueInt(tmpStr, xmlConfig);
                
				// A code found in neither table leaves the default 0 in both maps, so that key
				// shows the colors of grid cell (0, 0) and PiLi3 slot 0.
				MapMatrixPos(key_code, i);
                MapMatrixPos2(key_code, i);
			}
            
            // Elapsed runs CalculusEffect on every tick once RefreshEffect has started the timer.
            Timer_Effect.Elapsed += new System.Timers.ElapsedEventHandler(Timer_Effect_Tick);//到达时间的时候执行事件；
            Timer_Effect.AutoReset = true;//设置是执行一次（false）还是一直执行(true)；

            // Created once here and reused for every timeSetEvent call.
            Callback = new MultimediaTimerCallback(TimerCallbackMethod);
        }

		/// <summary>
		/// Scans the layout's grid row by row for the first cell whose key equals VKey and stores
		/// the row in X and the column in Y of m_ptKeyPos[index]. For example the code of Keys.F1
		/// gives (0, 1), and a code of 0 matches the first Keys.None at (0, 5).
		/// </summary>
		private void MapMatrixPos (int VKey, int index)
		{
			for (int i = 0; i < 6 ; i++) {
				for (int j = 0; j < 21; j++) {
					int key = 0;
					if (Struct.Commdefines.KB_Layout == Struct.Commdefines.Layout.US)
						key = (int)Matrix_key_us[i, j];
					else
						key = (int)Matrix_key[i, j];

					// Returning at the first match means a key listed twice keeps its first cell.
					if (key == VKey) {
						m_ptKeyPos[index].X = i;
						m_ptKeyPos[index].Y = j;
						return;
					}
				}
			}
		}
        /// <summary>
        /// Stores the first position of VKey in the layout's PiLi3 order into
        /// m_KeyPos_PiLi3[index]; Keys.Escape gives 0 and Keys.F1 gives 1.
        /// </summary>
        private void MapMatrixPos2(int VKey, int index)
        {
            for (int i = 0; i < App.Struct.Commdefines.KEY_NUM; i++)
            {
                int key = 0;
                if (Struct.Commdefines.KB_Layout == Struct.Commdefines.Layout.US)
                    key = (int)MatrixKey_PiLi3_us[i];
                else
                    key = (int)MatrixKey_PiLi3[i];

                if (key == VKey)
                {
                    this.m_KeyPos_PiLi3[index] = i;
                    return;
                }
            }
        }
		/// <summary>
		/// Subscribed in the constructor to Main_Control.ClickAutoEvent; it does nothing.
		/// </summary>
		private void ClickAutoEvent(object sender, EventArgs e)
		{
		}

		/// <summary>
		/// The single ButtonInfo is changed step by step, so the order of the steps matters: each
		/// InitBtn picks up the bitmaps, XML node, button string and parent current at that moment.
		/// </summary>
		private void LoadSkin()
		{
			System.Xml.XmlDocument xmlConfig = App.Main_Control.ca_Setting.xmlSkin;
			System.Xml.XmlDocument xmlBtn = Main_Control.ca_Setting.xmlBtn;
            System.Xml.XmlDocument xmlStr = Main_Control.ca_Setting.xmlString;

            System.Xml.XmlDocument xmlKbBtn = Main_Control.ca_Setting.xmlKbBtn;

            string tmpSkinCur = App.Struct.Commdefines.SkinPath;
            // The US skin folder is the skin path with its last character replaced by "_US\\"; for
            // "Skin\\" that gives "Skin_US\\". This relies on SkinPath ending in a single
            // separator.
            string tmpSkinCur_US = tmpSkinCur.Substring(0, tmpSkinCur.Length - 1) + "_US\\";

            Bitmap disAbled;
			if (Struct.Commdefines.KB_Layout == Struct.Commdefines.Layout.US)
			{
				this.bmpFrmNormal = App.PublicObj.GetImageFile("root/LIGHTINGPANEL/NORMAL", xmlConfig, tmpSkinCur_US);
				this.bmpFrmOver = App.PublicObj.GetImageFile("root/LIGHTINGPANEL/OVER",xmlConfig, tmpSkinCur_US);//over
				this.bmpFrmDown = App.PublicObj.GetImageFile("root/LIGHTINGPANEL/DOWN",xmlConfig, tmpSkinCur_US);//down
				disAbled = App.PublicObj.GetImageFile("root/LIGHTINGPANEL/DISABLE", xmlConfig, tmpSkinCur_US);
			}
			else
			{
				this.bmpFrmNormal = App.PublicObj.GetImageFile("root/LIGHTINGPANEL/NORMAL", xmlConfig, tmpSkinCur);
				this.bmpFrmOver = App.PublicObj.GetImageFile("root/LIGHTINGPANEL/OVER",xmlConfig, tmpSkinCur);//over
				this.bmpFrmDown = App.PublicObj.GetImageFile("root/LIGHTINGPANEL/DOWN",xmlConfig, tmpSkinCur);//down
				disAbled = App.PublicObj.GetImageFile("root/LIGHTINGPANEL/DISABLE", xmlConfig, tmpSkinCur);
			}

            // Shapes the panel's window region from the normal frame bitmap.
            Framewrok.Tools.BitmapRegion.CreateControlRegion(this, bmpFrmNormal);
            // One ButtonInfo serves every button; its bitmaps, node, callback and parent are
            // changed between the InitBtn calls below.
            Tools.ButtonInfo buttonInfo = new Tools.ButtonInfo(bmpFrmNormal, bmpFrmOver, bmpFrmDown, disAbled, bmpFrmDown, null);

            buttonInfo.xmlNode = xmlBtn.SelectSingleNode("root/LIGHTING");
            // Every BitmapBtn built from this info sends its clicks to Btn_MouseClick, which tells
            // the buttons apart by sender.
            buttonInfo.clickCallback = new MouseEventHandler(Btn_MouseClick);
            buttonInfo.parent = this;

            //Color Tool:
            this.m_colorWheel = new Tools.ColorWheel(App.PublicObj.GetImageFile("root/CURSOR/NORMAL", xmlConfig, tmpSkinCur));
            // The wheel is placed and sized from COLOR_TOOL below and then added as a child
            // control.
            m_colorWheel.SelectedColorChanged += new EventHandler(OnWheelColorChanged);
            // SelectSingleNode returns null for a missing node, so a skin without COLOR_TOOL stops
            // here with a NullReferenceException; the same holds for every node read below.
            System.Xml.XmlNode tmpNode = buttonInfo.xmlNode.SelectSingleNode("COLOR_TOOL");
            Rectangle tmpRt = Tools.BitmapBtn.StringToPos(tmpNode.InnerText);
            m_colorWheel.Location = new Point(tmpRt.X, tmpRt.Y);
            m_colorWheel.Width = tmpRt.Width;
            m_colorWheel.Height = tmpRt.Height;
            m_colorWheel.MouseMove += new MouseEventHandler(M_colorWheel_MouseMove);
            
            this.Controls.Add(m_colorWheel);
            tmpNode = buttonInfo.xmlNode.SelectSingleNode("COLOR_RECT");
            m_colorRect = Tools.BitmapBtn.StringToPos(tmpNode.InnerText);
			
            tmpNode = buttonInfo.xmlNode.SelectSingleNode("RECT_KB");
			m_drawRect = Tools.BitmapBtn.StringToPos(tmpNode.InnerText);

            m_btnDeleteColor.InitBtn(buttonInfo,"BUTTON_DELETE_COLOR");
		  
            // Only nine circle rectangles are read, so m_BtnColor[9] stays an empty rectangle.
            for (int i = 0; i < 9; i++){
                string tmpStr = string.Format("BUTTON_COLOR_{0}", (i + 1).ToString());
				tmpNode = buttonInfo.xmlNode.SelectSingleNode(tmpStr);
				m_BtnColor[i] = Tools.BitmapBtn.StringToPos(tmpNode.InnerText);
            }

			// Button i becomes effect mode i through the cast in Btn_MouseClick.
			for (int i = 0; i < 8; i++){
				string tmpStr = string.Format("BUTTON_EFFECT_{0}", (i+1).ToString());
				m_btnEffect[i] = new Tools.BitmapBtn();
				m_btnEffect[i].InitBtn(buttonInfo, tmpStr);
			}

			// The first two choice buttons take the normal frame bitmaps; the last two are built
			// after SetBmp below with the Static ones.
			for (int i = 0; i < 2; i++){
				string tmpStr = string.Format("BUTTON_CHOICE_{0}", (i+1).ToString());
				m_btnChoice[i] = new Tools.BitmapBtn();
				m_btnChoice[i].InitBtn(buttonInfo, tmpStr);
            }

            this.m_EditR.InitBtn(buttonInfo, "TEXT_R");
            this.m_EditR.txtEdit.MaxLength = 3; //要限制能傳送多少個字元
			// OnRestrictTextChanged is subscribed before OnEditTextChanged, so the clamp to 0..255
			// runs before the color is applied.
			this.m_EditR.txtEdit.KeyPress += new KeyPressEventHandler(App.Tools.EditRestrict.NumberKeyPress);//限制按鍵過慮
			this.m_EditR.txtEdit.TextChanged += new EventHandler(OnRestrictTextChanged);//設定show出0-255數值
            this.m_EditR.txtEdit.TextChanged += new EventHandler(OnEditTextChanged);//輸入數字立即送出LightingData

			this.m_EditG.InitBtn(buttonInfo, "TEXT_G");
            this.m_EditG.txtEdit.MaxLength = 3;
			this.m_EditG.txtEdit.KeyPress += new KeyPressEventHandler(App.Tools.EditRestrict.NumberKeyPress);
			this.m_EditG.txtEdit.TextChanged += new EventHandler(OnRestrictTextChanged);
			this.m_EditG.txtEdit.TextChanged += new EventHandler(OnEditTextChanged);
            
			this.m_EditB.InitBtn(buttonInfo, "TEXT_B");
            this.m_EditB.txtEdit.MaxLength = 3;
			this.m_EditB.txtEdit.KeyPress += new KeyPressEventHandler(App.Tools.EditRestrict.NumberKeyPress);
			this.m_EditB.txtEdit.TextChanged += new EventHandler(OnRestrictTextChanged);
			this.m_EditB.txtEdit.TextChanged += new EventHandler(OnEditTextChanged);

            // When CurrentResolution is false the three edit boxes are shrunk to 1 by 1.
            if (App.Struct.Commdefines.CurrentResolution == false)
            {
                this.m_EditR.SetWidthHeight(1, 1);
                this.m_EditG.SetWidthHeight(1, 1);
                this.m_EditB.SetWidthHeight(1, 1);
            }

            //Static background
            if (Struct.Commdefines.KB_Layout == Struct.Commdefines.Layout.US)
			{
				this.bmpFrmNormal_Static = App.PublicObj.GetImageFile("root/LIGHTINGPANEL/STATIC_NORMAL", xmlConfig, tmpSkinCur_US);
				this.bmpFrmOver_Static = App.PublicObj.GetImageFile("root/LIGHTINGPANEL/STATIC_OVER", xmlConfig, tmpSkinCur_US);
				this.bmpFrmDown_Static = App.PublicObj.GetImageFile("root/LIGHTINGPANEL/STATIC_DOWN", xmlConfig, tmpSkinCur_US);
			}
			else
			{
				this.bmpFrmNormal_Static = App.PublicObj.GetImageFile("root/LIGHTINGPANEL/STATIC_NORMAL", xmlConfig, tmpSkinCur);
				this.bmpFrmOver_Static = App.PublicObj.GetImageFile("root/LIGHTINGPANEL/STATIC_OVER", xmlConfig, tmpSkinCur);
				this.bmpFrmDown_Static = App.PublicObj.GetImageFile("root/LIGHTINGPANEL/STATIC_DOWN", xmlConfig, tmpSkinCur);
			}
			// From here on, buttons built from buttonInfo use the Static frame bitmaps.
			buttonInfo.SetBmp(bmpFrmNormal_Static,bmpFrmOver_Static,bmpFrmDown_Static,
							  disAbled,bmpFrmDown_Static,null);

            // Choice buttons 2 and 3 are the only ones shown for Static, so they get the Static
            // bitmaps.
            for (int i = 2; i < 4; i++)
            {
                string tmpStr = string.Format("BUTTON_CHOICE_{0}", (i + 1).ToString());
                m_btnChoice[i] = new Tools.BitmapBtn();
                m_btnChoice[i].InitBtn(buttonInfo, tmpStr);
            }
            
            // btnStr picks the slider's entry inside the LIGHTING node before init reads it.
            buttonInfo.btnStr = "SLIDER_BRIGHTNESS";
			m_SdBrightness.init(buttonInfo, false);
			buttonInfo.btnStr = "SLIDER_TEMPO";
			m_SdTempo.init(buttonInfo, false);

            // The slider head bitmap is used for every button state.
            Bitmap image = PublicObj.GetImageFile("root/SLIDER_HEAD/NORMAL", xmlConfig, tmpSkinCur);
            buttonInfo.SetBmp(image,image,image,image,image,null);
			Tools.BitmapBtn _sliderBmpBrightness = m_SdBrightness.ControlBar;
			// parent is switched before each InitBtn so each head is created inside its own
			// slider.
			buttonInfo.parent = m_SdBrightness;
			_sliderBmpBrightness.InitBtn(buttonInfo, "SLIDER_HEAD");
			Tools.BitmapBtn _sliderBmpTempo = m_SdTempo.ControlBar;
			buttonInfo.parent = m_SdTempo;
			_sliderBmpTempo.InitBtn(buttonInfo, "SLIDER_HEAD");
			
			// Brightness is a percentage; with steps of 25 the slider offers 0, 25, 50, 75 and
			// 100.
			m_SdBrightness.MinSliderValue = 0;
			m_SdBrightness.MaxSliderValue = 100;
			m_SdBrightness.SliderStepValue = 25;

            // Tempo values 1 to 5 are the only ones the timing switches in RefreshEffect and
            // RefreshLedSync handle.
            m_SdTempo.MinSliderValue = 1;
			m_SdTempo.MaxSliderValue = 5;
			m_SdTempo.SliderStepValue = 1;
			    
            //keyboard key pos
            buttonInfo.xmlNode = xmlKbBtn.SelectSingleNode("root/KEYBOARD");
            // With xmlNode switched to root/KEYBOARD, BUTTON_i/POS is read for every key, and each
            // key gets a bitmap cut from the normal frame at its rectangle.
            for (int i = 0; i < App.Struct.Commdefines.KEY_NUM; i++)
			{
				string tmpStr = string.Format("BUTTON_{0}/POS", i.ToString());
				tmpNode = buttonInfo.xmlNode.SelectSingleNode(tmpStr);
				m_KeyRect[i] = Tools.BitmapBtn.StringToPos(tmpNode.InnerText);
				m_KeyBitmap[i] = bmpFrmNormal.Clone(m_KeyRect[i], bmpFrmNormal .PixelFormat);
			}
            // The Paint handler draws the key colors; it runs from base.OnPaint, before OnPaint
            // draws the drag outline, the color box and the circles.
            this.Paint += new PaintEventHandler(LightingPanel_Paint);
		}
        /// <summary>
        /// The wheel is a child control and shows this panel's Cursor when it has none of its own,
        /// so the cross set over the drawing area is reset once the mouse moves over the wheel.
        /// </summary>
        private void M_colorWheel_MouseMove(object sender, MouseEventArgs e)
        {
            if (Cursor == Cursors.Cross)
                Cursor = Cursors.Default;
        }
        /// <summary>
        /// Rainbow types are ignored, so the wheel only changes colors when the type is OneColor or
        /// PerKey.
        /// </summary>
        private void OnWheelColorChanged(object sender, EventArgs e)
        {
           
            //如果是per key 和none時才可以換顏色
            if (m_lightData.effColorType == Struct.LightingData.EffectColorType.OneColor || m_lightData.effColorType == Struct.LightingData.EffectColorType.PerKey)
            {
                // Only hue and saturation come from the wheel; the lightness of m_selectedColor is
                // kept.
                m_selectedColor.Hue = m_colorWheel.SelectedHSLColor.Hue;
                m_selectedColor.Saturation = m_colorWheel.SelectedHSLColor.Saturation;
                // Assigning through the property pushes the merged color back to the wheel and
                // raises SelectedColorChanged.
                SelectedHSLColor = m_selectedColor;

                // The wheel's own color, not the merged m_selectedColor, is what goes into the
                // profile.
                Color tmpColor = m_colorWheel.SelectedHSLColor.Color;
                // Writes into the selected circle, so the wheel edits whichever circle is
                // selected.
                m_lightData.CircleColor[m_lightData.iSelColor] = tmpColor;

                m_lightData.RectColor = tmpColor;
                // Each Text assignment that differs from the box's current text fires
                // OnEditTextChanged, which saves and refreshes again for that channel.
                m_EditR.txtEdit.Text = Convert.ToInt16(m_lightData.RectColor.R).ToString();
                m_EditG.txtEdit.Text = Convert.ToInt16(m_lightData.RectColor.G).ToString();
                m_EditB.txtEdit.Text = Convert.ToInt16(m_lightData.RectColor.B).ToString();

                App.Main_Control.ca_Setting.currentProfileData.Save();
                // Repaints the color box, the selected circle and every key, since the Static
                // one-color preview draws the selected circle color on all keys.
                this.Invalidate(m_colorRect);
                this.Invalidate(m_BtnColor[m_lightData.iSelColor]);

                for (int i = 0; i < Struct.Commdefines.KEY_NUM; i++)
                {
                    this.Invalidate(m_KeyRect[i]);
                }
            }
        }

		/// <summary>
		/// One handler serves the delete button, the eight effect buttons and the four choice
		/// buttons; it finds the button by reference, and each branch saves the profile and raises
		/// MSG_REFRESH_LIGHTING with the flag for the HID message it needs.
		/// </summary>
		private void Btn_MouseClick(object sender,MouseEventArgs e)
		{
            if (sender == m_btnDeleteColor)
            {
                // The cleared circle is hidden; OnPaint draws it as an empty circle with a plus
                // sign.
                m_lightData.CircleColor[m_lightData.iSelColor] = Color.FromArgb(-1);
                m_lightData.ShowCircleColor[m_lightData.iSelColor] = false;

                // Picks the first circle still shown, scanning ShowCircleColor 0 to 9; for example
                // with circles 0 and 3 shown and 0 deleted, circle 3 becomes selected and
                // RectColor takes its color.
                int iShow = -1;
                for (int i = 0; i < 10; i++)
                {
                    if (m_lightData.ShowCircleColor[i])
                    {
                        iShow = i;
                        break;
                    }
                }
                bool bNobodyShow = false;
                if (iShow != -1)
                {
                    m_lightData.iSelColor = iShow;
                    m_lightData.RectColor = m_lightData.CircleColor[m_lightData.iSelColor];
                }
                else
                {
                    // With no circle left, circle 0 is restored as a shown red circle so there is
                    // a selected color again.
                    bNobodyShow = true;
                    m_lightData.iSelColor = 0;
                    m_lightData.CircleColor[m_lightData.iSelColor] = Color.FromArgb(255, 0, 0);
                    m_lightData.RectColor = Color.FromArgb(255, 0, 0);
                    m_lightData.ShowCircleColor[m_lightData.iSelColor] = true;
                }
                App.Main_Control.ca_Setting.currentProfileData.Save();
                // bSetColor is raised only in the no-circle case, so a color HID message goes out
                // only when the color was reset to red.
                if (bNobodyShow) bSetColor = true;
                Main_Control.ca_Setting.RefreshData(new Struct.SettingEvent(Struct.SettingEvent.MSG_LIST.MSG_REFRESH_LIGHTING));

                if (bNobodyShow) bSetColor = false;
                return;
            }

			//effect
			for (int i = 0; i < 8; i++)
			{
				if (sender == m_btnEffect[i])
				{
					// In sync mode only buttons 0, 1 and 3 act, and they also set the common data:
					// 0 is Static one color, 1 is Breathing one color and 3 is Neon rainbow; the
					// other buttons do nothing here.
					if (Main_Control.ca_Setting.m_profileManage.useData.bCurSync)
					{																	
						if (i == 0 || i == 1 || i ==3 )
						{
                            // Stops the preview before the mode changes; the refresh below
                            // restarts it or hands it to the sync cycle.
                            Timer_Effect.Stop();
							m_lightData.effMode = (Struct.LightingData.EffectModeKind)i;
							if (i == 0)
							{
								m_lightData.effColorType = Struct.LightingData.EffectColorType.OneColor;
								Struct.Commdefines.commData.effMode = Struct.CommonData.EffectModeKind.Static;
								Struct.Commdefines.commData.effColorType = Struct.CommonData.EffectColorType.OneColor;
							}
							else if (i == 1)
							{
								m_lightData.effColorType = Struct.LightingData.EffectColorType.OneColor;
								Struct.Commdefines.commData.effMode = Struct.CommonData.EffectModeKind.Breathing;
								Struct.Commdefines.commData.effColorType = Struct.CommonData.EffectColorType.OneColor;								
							}
							else if (i == 3)
							{
								m_lightData.effColorType = Struct.LightingData.EffectColorType.Rainbow;
                                Struct.Commdefines.commData.effMode = Struct.CommonData.EffectModeKind.Neon;
								Struct.Commdefines.commData.effColorType = Struct.CommonData.EffectColorType.Rainbow;								
							}
							// The common color is taken from the first per-key color.
							Struct.Commdefines.commData.color = m_lightData.btnKeyColor[0];
							bSetEffect = true;

							// Both commData and the profile are saved before the refresh, so the
							// refresh reads the new mode.
							Struct.Commdefines.commData.Save();
							App.Main_Control.ca_Setting.currentProfileData.Save();
							//send hid message to UI #3 effect(static/breathing) or clean effect			
							Main_Control.ca_Setting.RefreshData(new Struct.SettingEvent(Struct.SettingEvent.MSG_LIST.MSG_REFRESH_LIGHTING));
							bSetEffect = false;
						}
					}
					else
					{
                        // Stops the preview before the mode changes; PutAllSetting restarts it
                        // through RefreshEffect.
                        Timer_Effect.Stop();						
						// Neon and RainbowWave get Rainbow and every other mode gets OneColor,
						// which also moves a Static panel out of PerKey.
						m_lightData.effMode = (Struct.LightingData.EffectModeKind)i;                        
						if (m_lightData.effMode == Struct.LightingData.EffectModeKind.Neon || m_lightData.effMode == Struct.LightingData.EffectModeKind.RainbowWave)
							m_lightData.effColorType = Struct.LightingData.EffectColorType.Rainbow;
						else
							m_lightData.effColorType = Struct.LightingData.EffectColorType.OneColor;
                          						
						bSetEffect = true;
						App.Main_Control.ca_Setting.currentProfileData.Save();
						//send hid message to UI #3 effect
						Main_Control.ca_Setting.RefreshData(new Struct.SettingEvent(Struct.SettingEvent.MSG_LIST.MSG_REFRESH_LIGHTING));
						bSetEffect = false;						
					}
				}
			}
            // In Static only two choices exist: button 2 sets OneColor and button 3 sets PerKey,
            // which also raises bSetPerKey and repaints every key. In other modes the button index
            // is cast directly to EffectColorType.
            for (int i = 0; i < 4; i++)
            {
                if (sender == m_btnChoice[i])
                {
                    bSetEffect = true;
                    Timer_Effect.Stop();
                    if (m_lightData.effMode == Struct.LightingData.EffectModeKind.Static)
                    {
                        if (i == 2)
                        {
                            m_lightData.effColorType = Struct.LightingData.EffectColorType.OneColor;
                        }
                        else
                        {
                            bSetPerKey = true;
                            m_lightData.effColorType = Struct.LightingData.EffectColorType.PerKey;
                            for (int j = 0; j < App.Struct.Commdefines.KEY_NUM; j++)
                            {
                                this.Invalidate(m_KeyRect[j]);
                            }
                        }
                    }
                    else
                        m_lightData.effColorType = (Struct.LightingData.EffectColorType)i;

                    // The common data takes the raw button index as its color type in every mode,
                    // even in Static where the profile stores OneColor or PerKey instead.
                    App.Struct.Commdefines.commData.effColorType = (Struct.CommonData.EffectColorType)i;
                    Struct.Commdefines.commData.Save();
                    App.Main_Control.ca_Setting.currentProfileData.Save();
                    Main_Control.ca_Setting.RefreshData(new Struct.SettingEvent(Struct.SettingEvent.MSG_LIST.MSG_REFRESH_LIGHTING));
                    // Both flags are lowered together, whichever branch raised them.
                    bSetEffect = false;
                    bSetPerKey = false;
                }

            }
            
			
		}

		/// <summary>
		/// Moves itself onto the UI thread with a synchronous Invoke, then for MSG_INIT_SUCESS or
		/// MSG_REFRESH_LIGHTING rebuilds the controls from m_lightData. Sync mode limits the
		/// effects, restarts the sync cycle and may send the sync color; normal mode restarts the
		/// preview and sends the HID messages for the flags the caller raised.
		/// </summary>
		public void PutAllSetting(object sender, EventArgs e)
		{
            if (this.InvokeRequired)
            {
                // Invoke blocks until the UI thread has run the call, so a flag the caller raised
                // stays raised for the whole handling.
                this.Invoke(new Action<object, EventArgs>(this.PutAllSetting), new object[] { sender, e });
            }
            else
            {
                if (e is Struct.SettingEvent)
                {
                    Struct.SettingEvent tmpEvent = e as Struct.SettingEvent;
                    if (tmpEvent.Msg == Struct.SettingEvent.MSG_LIST.MSG_INIT_SUCESS || tmpEvent.Msg == Struct.SettingEvent.MSG_LIST.MSG_REFRESH_LIGHTING)
                    {
                        int i;
                        // Sync mode: only Static, Breathing and Neon are offered and the preview
                        // follows the sync cycle.
                        if (Main_Control.ca_Setting.m_profileManage.useData.bCurSync)
                        {
                            RefreshStatusEffect(m_lightData.effMode);
                            RefreshStatusColorType();
                            // Choice 3 (per key) is not offered in sync mode.
                            this.m_btnChoice[3].IsDisabled = true;
							// Any other mode falls back to one-color Breathing, and the change is
							// saved.
							if (m_lightData.effMode != Struct.LightingData.EffectModeKind.Static && m_lightData.effMode != Struct.LightingData.EffectModeKind.Breathing && m_lightData.effMode != Struct.LightingData.EffectModeKind.Neon)
							{
								m_lightData.effMode = Struct.LightingData.EffectModeKind.Breathing;
								m_lightData.effColorType = Struct.LightingData.EffectColorType.OneColor;								
							}
							Main_Control.ca_Setting.currentProfileData.Save();

							// Only effect buttons 0, 1 and 3 stay usable, and the button whose
							// index equals the current mode is marked.
							for (i = 0 ; i < 8 ; i++)
                            {
								if (i != 0 && i != 1 && i != 3)
								{
									this.m_btnEffect[i].IsDisabled = true;                                   
								}
								if (i == (int)m_lightData.effMode)
									this.m_btnEffect[i].IsSelected = true;
								else
									this.m_btnEffect[i].IsSelected = false;
                            }                                                    
							for (i = 0 ; i < 4 ; i++)
                            {                                                              
                              // In Static the one-color choice, button 2, is shown selected.
                              if (m_lightData.effMode == Struct.LightingData.EffectModeKind.Static)
                              {
                                  this.m_btnChoice[2].IsSelected = true;
                                  this.m_btnChoice[3].IsSelected = false;
                              }
                              else
                              {
                                  if (i == (int)m_lightData.effColorType)
                                      this.m_btnChoice[i].IsSelected = true;
                                  else
                                      this.m_btnChoice[i].IsSelected = false;
                              }
                            }

                            // Slider values come from the profile; the tooltips show brightness as
                            // a number and tempo with an X suffix, for example "3X".
                            this.m_SdBrightness.Value = m_lightData.iBrightness;
                            this.m_SdTempo.Value = m_lightData.iTempo;

                            toolTip1.SetToolTip(m_SdBrightness, m_lightData.iBrightness.ToString());
                            toolTip1.SetToolTip(m_SdBrightness.ControlBar,m_lightData.iBrightness.ToString());
                            toolTip1.SetToolTip(m_SdTempo, m_lightData.iTempo.ToString() + "X");
                            toolTip1.SetToolTip(m_SdTempo.ControlBar, m_lightData.iTempo.ToString() + "X");

                            // Replaces the local animation with the sync cycle: the timers stop
                            // and Sync_UI moves the preview from then on.
                            RefreshLedSync(m_lightData.effMode);

                            this.Invalidate();
                            //send hid message #2 set color
                            if (bSetColor) Main_Control.RunHIDMessage(Struct.Commdefines.WM_SET_LED_COLOR_SYNC, 0, 0);
                        }
                        else
                        {
                            // Normal mode: all eight effects are offered and the preview runs on
                            // the local timers.
                            RefreshStatusEffect(m_lightData.effMode);
                            RefreshStatusColorType();                          
                            //Normal
                            for (i = 0 ; i < 8 ; i++)
                            {
                                this.m_btnEffect[i].IsDisabled = false;

                                if (i == (int)m_lightData.effMode)
                                    this.m_btnEffect[i].IsSelected = true;
                                else
                                    this.m_btnEffect[i].IsSelected = false;

                            }
                            
                            for (i = 0; i < 4; i++)
                            {
                                // In Static, choice 2 or 3 is marked by whether the type is
                                // OneColor; in other modes the choice whose index equals the color
                                // type is marked.
                                if (m_lightData.effMode == Struct.LightingData.EffectModeKind.Static)
                                {
                                    if (m_lightData.effColorType == Struct.LightingData.EffectColorType.OneColor)
                                    {
                                        this.m_btnChoice[2].IsSelected = true;
                                        this.m_btnChoice[3].IsSelected = false;
                                    }
                                    else
                                    {
                                        this.m_btnChoice[2].IsSelected = false;
                                        this.m_btnChoice[3].IsSelected = true;
                                    }
                                }
                                else //4 option for dynamic
                                {
                                    if (i == (int)m_lightData.effColorType)
                                        this.m_btnChoice[i].IsSelected = true;
                                    else
                                        this.m_btnChoice[i].IsSelected = false;
                                }
                            }

                            this.m_SdBrightness.Value = m_lightData.iBrightness;
                            this.m_SdTempo.Value = m_lightData.iTempo;

                            toolTip1.SetToolTip(m_SdBrightness, m_lightData.iBrightness.ToString());
                            toolTip1.SetToolTip(m_SdBrightness.ControlBar,m_lightData.iBrightness.ToString());
                            toolTip1.SetToolTip(m_SdTempo, m_lightData.iTempo.ToString() + "X");
                            toolTip1.SetToolTip(m_SdTempo.ControlBar, m_lightData.iTempo.ToString() + "X");


                            // Static per-key needs no animation, so it only repaints; every other
                            // type restarts the animation with the current mode and tempo.
                            if (m_lightData.effColorType != Struct.LightingData.EffectColorType.PerKey)
                            {
                                RefreshEffect();
                            }
                            else
                            {
                                this.Invalidate();
                            }
                            
                            // With LEDs disabled the brightness slider shows 0 and the preview
                            // timer stops; GetKeyColor returns black for every key it colors.
                            if (m_lightData.bDisableLed == true)
                            {
                                m_SdBrightness.Value = 0;
                                Timer_Effect.Stop();
                                this.Invalidate();
                            }

                            //send hid message #3 effect, #2 Set Color, #1 set per key
                            if (!Main_Control.blightNoCmd)
                            {                 				
                                // Messages go out in the order per-key, color, effect, each only
                                // if its flag is raised, and none while blightNoCmd is set.
                                if (bSetPerKey) Main_Control.RunHIDMessage(Struct.Commdefines.WM_SET_PERKEY_COLOR, 0, 0);
                                if (bSetColor) Main_Control.RunHIDMessage(Struct.Commdefines.WM_SET_LED_COLOR, 0, 0);
                                if (bSetEffect) Main_Control.RunHIDMessage(Struct.Commdefines.WM_SET_LED, 0, 0);
                            }
                        }
                    }
                }
            }
        }

		/// <summary>
		/// Stops both timers, chooses the Timer_Effect period from mode and tempo, resets all
		/// effect counters and bInit so the effect starts at its first frame, and starts
		/// Timer_Effect. For Neon it also starts the multimedia timer that steps the color, while
		/// Timer_Effect only repaints every 50 ms.
		/// </summary>
		private void RefreshEffect()
        {
			// Stays 1 ms only when the tempo matches none of the cases 1 to 5.
			int delaytime = 1;	//default delay timer
            Timer_Effect.Stop();
            if (timerId != 0)
            {
                timeKillEvent(timerId);
                timerId = 0;
            }
			
            switch (m_lightData.effMode)
            {
				// Static does not animate; each 500 ms tick only repaints.
				case Struct.LightingData.EffectModeKind.Static:				
					delaytime = 500;
					break;
				// One breath lasts 21 frames (see EffectBreathing), so tempo 1 gives about 21 *
				// 1100 = 23100 ms per breath and tempo 5 about 21 * 128 = 2688 ms.
				case Struct.LightingData.EffectModeKind.Breathing:					
					switch (m_lightData.iTempo)
					{
						case 1:
							delaytime = 1100;
							break;
						case 2:
							delaytime = 290;
							break;
						case 3:
							delaytime = 160;
							break;
						case 4:
							delaytime = 150;
							break;
						case 5:
							delaytime = 128;
							break;
					}
					break;
				case Struct.LightingData.EffectModeKind.Neon:

                    // userCtx is passed by reference to timeSetEvent; TimerCallbackMethod does not
                    // read it.
                    UInt32 userCtx = 0;
                    m_interval = 1000;
					switch (m_lightData.iTempo)
                    {
                        case 1:
							m_interval = 20;
                            break;
                        case 2:
							m_interval = 14;
                            break;
                        case 3:
							m_interval = 10;
                            break;
                        case 4:
							m_interval = 6;
                            break;
                        case 5:
                            m_interval = 2;
                            break;
                    }

                    // Periodic timer every m_interval ms with 1 ms resolution; the id is kept so
                    // the next refresh or Dispose can kill it.
                    timerId = timeSetEvent(m_interval, 1, Callback, ref userCtx, 1);
					// Timer_Effect only repaints Neon every 50 ms, independent of the step period.
					delaytime = 50;
					break;
				// One Scanner pass is 30 frames, so tempo 1 takes 30 * 352 = 10560 ms and tempo 5
				// takes 30 * 96 = 2880 ms.
				case Struct.LightingData.EffectModeKind.Scanner:										
					switch (m_lightData.iTempo)
					{
						case 1:
							delaytime = 352;
							break;
						case 2:
							delaytime = 280;
							break;
						case 3:
							delaytime = 212;
							break;
						case 4:
							delaytime = 144;
							break;
						case 5:
							delaytime = 96;
							break;
					}
					break;
				// One RainbowWave run is 9 frames before the index restarts, so tempo 1 takes 9 *
				// 340 = 3060 ms.
				case Struct.LightingData.EffectModeKind.RainbowWave:										
					switch (m_lightData.iTempo)
					{
						case 1:
							delaytime = 340;
							break;
						case 2:
							delaytime = 330;
							break;
						case 3:
							delaytime = 320;
							break;
						case 4:
							delaytime = 310;
							break;
						case 5:
							delaytime = 300;
							break;
					}
					break;
				// RainDrop redraws random drops on every tick, so the period is how often the
				// drops change.
				case Struct.LightingData.EffectModeKind.RainDrop:										
					switch (m_lightData.iTempo)
					{
						case 1:
							delaytime = 1200;
							break;
						case 2:
							delaytime = 840;
							break;
						case 3:
							delaytime = 600;
							break;
						case 4:
							delaytime = 360;
							break;
						case 5:
							delaytime = 2;
							break;
					}
					break;
				// One Rotate loop is 4 frames, so tempo 1 takes 4 * 180 = 720 ms.
				case Struct.LightingData.EffectModeKind.Rotate:				
					switch (m_lightData.iTempo)
					{
						case 1:
							delaytime = 180;
							break;
						case 2:
							delaytime = 170;
							break;
						case 3:
							delaytime = 150;
							break;
						case 4:
							delaytime = 130;
							break;
						case 5:
							delaytime = 110;
							break;
					}
					break;
				// One PiLi3 round is 2 * KEY_NUM ticks, so its duration grows with the number of
				// keys.
				case Struct.LightingData.EffectModeKind.PiLi3:				
					switch (m_lightData.iTempo)
					{
						case 1:
							delaytime = 110;
							break;
						case 2:
							delaytime = 100;
							break;
						case 3:
							delaytime = 90;
							break;
						case 4:
							delaytime = 80;
							break;
						case 5:
							delaytime = 70;
							break;
					}
					break;
            }
			
			// Counters return to the state each effect expects before its first tick;
			// CalculusEffect raises m_iDisplayIndex to 1 before the first frame.
			this.m_EffectIndex = 0;
			this.m_iDisplayIndex = 0;
            this.m_keyIndex = 0;
            this.m_ColorIndex = 0;
			this.bInit = false;
			
			// Interval is in milliseconds; Start begins repeating Elapsed events because AutoReset
			// is true.
			this.Timer_Effect.Interval = delaytime;
			this.Timer_Effect.Start();
		}

		/// <summary>
		/// Stops local animation, computes the cycle length from mode, tempo and color type, writes
		/// mode, color, brightness and cycle into commData and saves it, then sends WM_LED_SYNC at
		/// most once per 20 ms. From then on the preview moves only through Sync_UI.
		/// </summary>
		private void RefreshLedSync(Struct.LightingData.EffectModeKind effectKind)
		{
            int tc = Environment.TickCount;
			Timer_Effect.Stop();

            if (timerId != 0)
            {
                timeKillEvent(timerId);
                timerId = 0;
            }
			
			// The Neon cycle is one full ramp of 1530 steps at m_interval ms each; tempo 3 gives
			// 10 * 255 * 6 = 15300.
			if (m_lightData.effMode == Struct.LightingData.EffectModeKind.Neon){
                Struct.Commdefines.commData.effMode = Struct.CommonData.EffectModeKind.Neon;
                m_interval = 1000;
				
				switch (m_lightData.iTempo)
				{
					case 1:
						m_interval = 20;
						break;
					case 2:
						m_interval = 14;
						break;
					case 3:
						m_interval = 10;
						break;
					case 4:
						m_interval = 6;
						break;
					case 5:
						m_interval = 2;
						break;
				}
				
				m_LedSync_Cycle = (int)m_interval * 255 * 6;

                m_EffectIndex = 0;
			}			
			else if (m_lightData.effMode == Struct.LightingData.EffectModeKind.Breathing){
				Struct.Commdefines.commData.effMode = Struct.CommonData.EffectModeKind.Breathing;
				// The breathing color type follows choice button 0: selected means one color,
				// otherwise rainbow.
				if (m_btnChoice[0].IsSelected) Struct.Commdefines.commData.effColorType = Struct.CommonData.EffectColorType.OneColor; 
				else Struct.Commdefines.commData.effColorType = Struct.CommonData.EffectColorType.Rainbow; 
				
				
				// One breath lasts from 6000 at tempo 1 down to 2000 at tempo 5.
				switch (m_lightData.iTempo)
				{
					case 1:
						m_LedSync_Cycle = 6000;
						break;
					case 2:
						m_LedSync_Cycle = 5000;
						break;
					case 3:
						m_LedSync_Cycle = 4000;
						break;
					case 4:
						m_LedSync_Cycle = 3000;
						break;
					case 5:
						m_LedSync_Cycle = 2000;
						break;
				}

				// Rainbow breathes once per palette color, so the cycle covers all eight; tempo 1
				// gives 6000 * 8 = 48000.
				if (Struct.Commdefines.commData.effColorType == Struct.CommonData.EffectColorType.Rainbow)
					m_LedSync_Cycle = m_LedSync_Cycle * 8;

				m_EffectIndex = 0;
			}
			else{
				// Every other mode is sent as Static with a fixed cycle of 5000.
				Struct.Commdefines.commData.effMode = Struct.CommonData.EffectModeKind.Static;
				m_LedSync_Cycle = 5000;
			}
			Struct.Commdefines.commData.color = m_lightData.RectColor;
			Struct.Commdefines.commData.iBrightness = m_lightData.iBrightness;
			// Cast to UInt16, which holds up to 65535; the largest cycle the tempo cases produce
			// is 48000.
			Struct.Commdefines.commData.cycleTime = (UInt16)m_LedSync_Cycle;
			Struct.Commdefines.commData.Save();

            // The sync message is sent at most once per 20 ms by comparing TickCount values. The
            // difference is taken unsigned, so it stays correct when TickCount wraps or is
            // negative against the first start value of 0.
            if (20 < (uint)(tc - start_tc))
            {
                start_tc = tc;
                    Main_Control.RunHIDMessage(Struct.Commdefines.WM_LED_SYNC, 1, 0);
            }
			
            // Restarts the display index so synced Breathing starts from the bottom of its curve.
            this.m_iDisplayIndex = 0;
		}

        /// <summary>
        /// Draws a synced frame from a count within the current cycle: Neon turns the count into a
        /// ramp position, Breathing stores it as the display index that GetKeyColor turns into
        /// brightness, and other modes only repaint.
        /// </summary>
        public void Sync_UI(int sync_cnt)
        {           
					// Zero means no cycle has been set up yet, and a count at or beyond the cycle
					// is outside it, so both cases are ignored.
					if (m_LedSync_Cycle == 0)
						return;

					if (m_LedSync_Cycle <= sync_cnt)
						return;
			
				if (m_lightData.effMode == Struct.LightingData.EffectModeKind.Neon)
				{ 
					// With m_interval 10 and sync_cnt 3000 the position is 300, the point the
					// multimedia timer would reach after 3000 ms.
					m_EffectIndex = (int)(sync_cnt / m_interval);

					EffectNeon();
					
				}
				else if (m_lightData.effMode == Struct.LightingData.EffectModeKind.Breathing)
				{
					m_iDisplayIndex = sync_cnt;
					if (m_lightData.effColorType == Struct.LightingData.EffectColorType.Rainbow)
					{
						// Each palette color owns an eighth of the cycle; with a cycle of 32000,
						// sync_cnt 9000 falls in color 9000 / 4000 = 2.
						m_EffectIndex = sync_cnt / (m_LedSync_Cycle / 8);
					}					                    
                	   
					// For one-color breathing GetEffectColor ignores the index and returns the
					// selected circle color.
					tmpColor = GetEffectColor(m_EffectIndex, m_lightData.effColorType);				
				}
			// Invalidate(false) repaints the panel without invalidating its child controls.
			this.Invalidate(false);
        }

        /// <summary>
        /// Sets the effect index directly, as a Neon position or palette index depending on the
        /// mode, without repainting.
        /// </summary>
        public void Sync_Color(int sync_index)
        {
            m_EffectIndex = sync_index;
        }

		/// <summary>
		/// Runs on each Elapsed event of Timer_Effect.
		/// </summary>
		public void Timer_Effect_Tick(object sender, System.EventArgs e)
		{
            CalculusEffect();
		}

        /// <summary>
        /// For Rainbow it returns one of eight fixed colors for indices 0 to 7, and any other index
        /// leaves the default empty Color with all channels 0; for every other type it returns the
        /// selected circle color. Palette and circle results carry alpha 110.
        /// </summary>
        private Color GetEffectColor(int Index, Struct.LightingData.EffectColorType type)
        {
            Color color = new Color();
            if (type == Struct.LightingData.EffectColorType.Rainbow)
            {
                switch (Index)
                {
                    case 0:
                        color = System.Drawing.Color.FromArgb(110, 255, 0, 0);
                        break;
                    case 1:
                        color = System.Drawing.Color.FromArgb(110, 255, 165, 0);
                        break;
                    case 2:
                        color = System.Drawing.Color.FromArgb(110, 255, 255, 0);
                        break;
                    case 3:
                        color = System.Drawing.Color.FromArgb(110, 0, 255, 0);
                        break;
                    case 4:
                        color = System.Drawing.Color.FromArgb(110, 0, 127, 255);
                        break;
                    case 5:
                        color = System.Drawing.Color.FromArgb(110, 0, 0, 255);
                        break;
                    case 6:
                        color = System.Drawing.Color.FromArgb(110, 255, 0, 255);
                        break;
                    case 7:
                        color = System.Drawing.Color.FromArgb(110, 255, 255, 255);
                        break;
                }
            }
            else
            {
                // FromArgb(alpha, color) keeps R, G and B of the circle color and replaces only
                // its alpha.
                color = System.Drawing.Color.FromArgb(110, m_lightData.CircleColor[m_lightData.iSelColor]);
            }
            return color;
        }

        /// <summary>
        /// One animation step: raise the frame counter, let the current mode's effect update
        /// m_EffectIndex, tmpColor or the matrices, then invalidate the panel. Static has no case,
        /// so a Static tick only repaints.
        /// </summary>
        public void CalculusEffect()
        {
            m_iDisplayIndex++; // for material
            switch (m_lightData.effMode)
            {
                case Struct.LightingData.EffectModeKind.Breathing:
                    EffectBreathing();
                    break;
				case Struct.LightingData.EffectModeKind.Neon:
                    EffectNeon();
                    break;
				case Struct.LightingData.EffectModeKind.Scanner:
					EffectScanner();
					break;
                case Struct.LightingData.EffectModeKind.RainDrop:
                    EffectRainDrop();
                    break;
				case Struct.LightingData.EffectModeKind.Rotate:
                    EffectRotate();
                    break;
				case Struct.LightingData.EffectModeKind.PiLi3:
                    EffectPiLi3();
                    break;
                case Struct.LightingData.EffectModeKind.RainbowWave:
                    EffectRainbowWave();
                    break;
            }
            // Key colors are computed during paint from the state set above, so this invalidation
            // is what shows the new frame.
            this.Invalidate();
        }

        /// <summary>
        /// Moves a band of up to ten columns across the 21-column grid, the same on all six rows:
        /// frames 1 to 11 bring the head in from the left and move it right, 12 to 15 let the tail
        /// leave the right edge, 16 to 26 run back leftwards and 27 to 30 leave the left edge.
        /// Brightness in the band falls off by the temp_color divisors away from the head.
        /// </summary>
        private void EffectScanner ()
        {
			//circular cycle
            if (m_iDisplayIndex == 31)
                m_iDisplayIndex = 1;

			//calculus Rainbow Color
			if (m_lightData.effColorType == Struct.LightingData.EffectColorType.Rainbow)
			{
				// The rainbow color steps at frames 15 and 30, when the band has fully left an
				// edge, and wraps after the eighth color.
				if (m_EffectIndex == 8)
					m_EffectIndex = 0;

				if (m_iDisplayIndex == 15 || m_iDisplayIndex == 30)
					m_EffectIndex++;
			}

			//all of matrix init
			for (int i=0; i <= m_ColorMatrix.GetLength(0)-1; i++)
			{
				// Every cell is cleared to black each frame, so only the current band shows.
				for (int j = 0 ; j <= m_ColorMatrix.GetLength(1)-1 ; j++)
				{
					m_ColorMatrix[i,j] = Color.FromArgb(110,0,0,0);//RGB Black
				}
			}

			// Channel divisors by distance from the head: 1 keeps the color, 2 halves it, 4 turns
			// 255 into 63, and 256 turns any channel from 0 to 255 into 0, so the last two band
			// cells are black.
			int[] temp_color = {1,1,1,2,2,3,3,4,256,256}; //color calculus parameters
			Color keyColor = new Color(); //RGB

			//1
			if (m_iDisplayIndex == 1 )
            {
				for (int i = 0 ; i < 6 ; i++)
                {
					for (int j = 0 ; j < 2 ; j++)
                    {
						keyColor = GetEffectColor(m_EffectIndex,m_lightData.effColorType);//get RGB						
						tmpColor = System.Drawing.Color.FromArgb(110,keyColor.R / temp_color[j], keyColor.G / temp_color[j], keyColor.B / temp_color[j]);//calculus output color, it is weaken by 100 / 255
						m_ColorMatrix[i,j] = tmpColor;
                    }
                }
            } 
            //2
			else if (m_iDisplayIndex == 2 )
            {
				for (int i = 0 ; i < 6 ; i++)
                {
					for (int j = 0 ; j < 4 ; j++)
                    {
                        keyColor = GetEffectColor(m_EffectIndex, m_lightData.effColorType);//get RGB						
						tmpColor = System.Drawing.Color.FromArgb(110,keyColor.R / temp_color[j], keyColor.G / temp_color[j], keyColor.B / temp_color[j]);//calculus output color, it is weaken by 100 / 255
						// Writing to 3 - j puts the full-strength cells at the right of the band,
						// where the head is: frame 2 gives columns 3, 2 and 1 at full strength and
						// column 0 at half.
						m_ColorMatrix[i,3-j] = tmpColor;
                    }
                }
            } 
            //3
			else if (m_iDisplayIndex == 3 )
            {
				for (int i = 0 ; i < 6 ; i++)
                {
					for (int j = 0 ; j < 6 ; j++)
                    {
						keyColor = GetEffectColor(m_EffectIndex,m_lightData.effColorType);//get RGB						
						tmpColor = System.Drawing.Color.FromArgb(110,keyColor.R / temp_color[j], keyColor.G / temp_color[j], keyColor.B / temp_color[j]);//calculus output color, it is weaken by 100 / 255
						m_ColorMatrix[i,5-j] = tmpColor;
                    }
                }
            } 
            //4
			else if (m_iDisplayIndex == 4 )
            {
				for (int i = 0 ; i < 6 ; i++)
                {
					for (int j = 0 ; j < 8 ; j++)
                    {
						keyColor = GetEffectColor(m_EffectIndex,m_lightData.effColorType);//get RGB						
						tmpColor = System.Drawing.Color.FromArgb(110,keyColor.R / temp_color[j], keyColor.G / temp_color[j], keyColor.B / temp_color[j]);//calculus output color, it is weaken by 100 / 255
						m_ColorMatrix[i,7-j] = tmpColor;
                    }
                }
            }
            //5
			else if (m_iDisplayIndex == 5 )
            {
				for (int i = 0 ; i < 6 ; i++)
                {
					for (int j = 0 ; j < 10 ; j++)
                    {
						keyColor = GetEffectColor(m_EffectIndex,m_lightData.effColorType);//get RGB						
						tmpColor = System.Drawing.Color.FromArgb(110,keyColor.R / temp_color[j], keyColor.G / temp_color[j], keyColor.B / temp_color[j]);//calculus output color, it is weaken by 100 / 255
						m_ColorMatrix[i,9-j] = tmpColor;
                    }
                }
            } 
            //6
			else if (m_iDisplayIndex == 6 )
            {
				for (int i = 0 ; i < 6 ; i++)
                {
					for (int j = 0 ; j < 10 ; j++)
                    {
						keyColor = GetEffectColor(m_EffectIndex,m_lightData.effColorType);//get RGB						
						tmpColor = System.Drawing.Color.FromArgb(110,keyColor.R / temp_color[j], keyColor.G / temp_color[j], keyColor.B / temp_color[j]);//calculus output color, it is weaken by 100 / 255
						m_ColorMatrix[i,11-j] = tmpColor;
                    }
                }
            }
            //7
			else if (m_iDisplayIndex == 7 )
            {
				for (int i = 0 ; i < 6 ; i++)
                {
					for (int j = 0 ; j < 10 ; j++)
                    {
						keyColor = GetEffectColor(m_EffectIndex,m_lightData.effColorType);//get RGB						
						tmpColor = System.Drawing.Color.FromArgb(110,keyColor.R / temp_color[j], keyColor.G / temp_color[j], keyColor.B / temp_color[j]);//calculus output color, it is weaken by 100 / 255
						m_ColorMatrix[i,13-j] = tmpColor;
                    }
                }
            } 
            //8
			else if (m_iDisplayIndex == 8 )
            {
				for (int i = 0 ; i < 6 ; i++)
                {
					for (int j = 0 ; j < 10 ; j++)
                    {
						keyColor = GetEffectColor(m_EffectIndex,m_lightData.effColorType);//get RGB						
						tmpColor = System.Drawing.Color.FromArgb(110,keyColor.R / temp_color[j], keyColor.G / temp_color[j], keyColor.B / temp_color[j]);//calculus output color, it is weaken by 100 / 255
						m_ColorMatrix[i,15-j] = tmpColor;
                    }
                }
            }
            //9
			else if (m_iDisplayIndex == 9 )
            {
				for (int i = 0 ; i < 6 ; i++)
                {
					for (int j = 0 ; j < 10 ; j++)
                    {
						keyColor = GetEffectColor(m_EffectIndex,m_lightData.effColorType);//get RGB						
						tmpColor = System.Drawing.Color.FromArgb(110,keyColor.R / temp_color[j], keyColor.G / temp_color[j], keyColor.B / temp_color[j]);//calculus output color, it is weaken by 100 / 255
						m_ColorMatrix[i,17-j] = tmpColor;
                    }
                }
            } 
            //10
			else if (m_iDisplayIndex == 10 )
            {
				for (int i = 0 ; i < 6 ; i++)
                {
					for (int j = 0 ; j < 10 ; j++)
                    {
						keyColor = GetEffectColor(m_EffectIndex,m_lightData.effColorType);//get RGB						
						tmpColor = System.Drawing.Color.FromArgb(110,keyColor.R / temp_color[j], keyColor.G / temp_color[j], keyColor.B / temp_color[j]);//calculus output color, it is weaken by 100 / 255
						m_ColorMatrix[i,19-j] = tmpColor;
                    }
                }
            }
            //11
			else if (m_iDisplayIndex == 11 )
            {
				for (int i = 0 ; i < 6 ; i++)
                {
					for (int j = 0 ; j < 10 ; j++)
                    {
						keyColor = GetEffectColor(m_EffectIndex,m_lightData.effColorType);//get RGB						
						tmpColor = System.Drawing.Color.FromArgb(110,keyColor.R / temp_color[j], keyColor.G / temp_color[j], keyColor.B / temp_color[j]);//calculus output color, it is weaken by 100 / 255
						// Frame 11 puts the head at column 20, the last column.
						m_ColorMatrix[i,20-j] = tmpColor;
                    }
                }
            } 
            //12
			else if (m_iDisplayIndex == 12 )
            {
				for (int i = 0 ; i < 6 ; i++)
                {
					int k = 0;
					for (int j = 2 ; j < 10 ; j++)
                    {
						keyColor = GetEffectColor(m_EffectIndex,m_lightData.effColorType);//get RGB						
						tmpColor = System.Drawing.Color.FromArgb(110,keyColor.R / temp_color[j], keyColor.G / temp_color[j], keyColor.B / temp_color[j]);//calculus output color, it is weaken by 100 / 255
						// From frame 12 the loop starts further into the divisor list, so the
						// brightest cells have passed the right edge and column 20 shows the
						// fading tail; by frame 15 only the two divisor-256 cells remain.
						m_ColorMatrix[i,20-k] = tmpColor;
						k++;
                    }
                }
            } 
            //13
			else if (m_iDisplayIndex == 13 )
            {
				for (int i = 0 ; i < 6 ; i++)
                {
					int k = 0;
					for (int j = 4 ; j < 10 ; j++)
                    {
						keyColor = GetEffectColor(m_EffectIndex,m_lightData.effColorType);//get RGB						
						tmpColor = System.Drawing.Color.FromArgb(110,keyColor.R / temp_color[j], keyColor.G / temp_color[j], keyColor.B / temp_color[j]);//calculus output color, it is weaken by 100 / 255
						m_ColorMatrix[i,20-k] = tmpColor;
						k++;
                    }
                }
            }
            //14
			else if (m_iDisplayIndex == 14 )
            {
				for (int i = 0 ; i < 6 ; i++)
                {
					int k = 0;
					for (int j = 6 ; j < 10 ; j++)
                    {
						keyColor = GetEffectColor(m_EffectIndex,m_lightData.effColorType);//get RGB						
						tmpColor = System.Drawing.Color.FromArgb(110,keyColor.R / temp_color[j], keyColor.G / temp_color[j], keyColor.B / temp_color[j]);//calculus output color, it is weaken by 100 / 255
						m_ColorMatrix[i,20-k] = tmpColor;
						k++;
                    }
                }
            }
            //15
			else if (m_iDisplayIndex == 15 )
            {
				for (int i = 0 ; i < 6 ; i++)
                {
					int k = 0;
					for (int j = 8 ; j < 10 ; j++)
                    {
						keyColor = GetEffectColor(m_EffectIndex,m_lightData.effColorType);//get RGB						
						tmpColor = System.Drawing.Color.FromArgb(110,keyColor.R / temp_color[j], keyColor.G / temp_color[j], keyColor.B / temp_color[j]);//calculus output color, it is weaken by 100 / 255
						m_ColorMatrix[i,20-k] = tmpColor;
						k++;
                    }
                }
            } 
            //16
			else if (m_iDisplayIndex == 16 )
            {
				for (int i = 0 ; i < 6 ; i++)
                {
					for (int j = 0 ; j < 2 ; j++)
                    {
						keyColor = GetEffectColor(m_EffectIndex,m_lightData.effColorType);//get RGB						
						tmpColor = System.Drawing.Color.FromArgb(110,keyColor.R / temp_color[j], keyColor.G / temp_color[j], keyColor.B / temp_color[j]);//calculus output color, it is weaken by 100 / 255
						// Frame 16 brings the head back in at the right edge, now moving left.
						m_ColorMatrix[i,20-j] = tmpColor;
                    }
                }
            } 
            //17
			else if (m_iDisplayIndex == 17 )
            {
				for (int i = 0 ; i < 6 ; i++)
                {
					for (int j = 0 ; j < 4 ; j++)
                    {
						keyColor = GetEffectColor(m_EffectIndex,m_lightData.effColorType);//get RGB						
						tmpColor = System.Drawing.Color.FromArgb(110,keyColor.R / temp_color[j], keyColor.G / temp_color[j], keyColor.B / temp_color[j]);//calculus output color, it is weaken by 100 / 255
						// Writing to 17 + j keeps the full-strength cells at the left of the band,
						// where the head is now that it moves left.
						m_ColorMatrix[i,17+j] = tmpColor;
                    }
                }
            } 
            //18
			else if (m_iDisplayIndex == 18 )
            {
				for (int i = 0 ; i < 6 ; i++)
                {
					for (int j = 0 ; j < 6 ; j++)
                    {
						keyColor = GetEffectColor(m_EffectIndex,m_lightData.effColorType);//get RGB						
						tmpColor = System.Drawing.Color.FromArgb(110,keyColor.R / temp_color[j], keyColor.G / temp_color[j], keyColor.B / temp_color[j]);//calculus output color, it is weaken by 100 / 255
						m_ColorMatrix[i,15+j] = tmpColor;
                    }
                }
            } 
            //19
			else if (m_iDisplayIndex == 19 )
            {
				for (int i = 0 ; i < 6 ; i++)
                {
					for (int j = 0 ; j < 8 ; j++)
                    {
						keyColor = GetEffectColor(m_EffectIndex,m_lightData.effColorType);//get RGB						
						tmpColor = System.Drawing.Color.FromArgb(110,keyColor.R / temp_color[j], keyColor.G / temp_color[j], keyColor.B / temp_color[j]);//calculus output color, it is weaken by 100 / 255
						m_ColorMatrix[i,13+j] = tmpColor;
                    }
                }
            }
            //20
			else if (m_iDisplayIndex == 20 )
            {
				for (int i = 0 ; i < 6 ; i++)
                {
					for (int j = 0 ; j < 10 ; j++)
                    {
						keyColor = GetEffectColor(m_EffectIndex,m_lightData.effColorType);//get RGB						
						tmpColor = System.Drawing.Color.FromArgb(110,keyColor.R / temp_color[j], keyColor.G / temp_color[j], keyColor.B / temp_color[j]);//calculus output color, it is weaken by 100 / 255
						m_ColorMatrix[i,11+j] = tmpColor;
                    }
                }
            } 
            //21
			else if (m_iDisplayIndex == 21 )
            {
				for (int i = 0 ; i < 6 ; i++)
                {
					for (int j = 0 ; j < 10 ; j++)
                    {
						keyColor = GetEffectColor(m_EffectIndex,m_lightData.effColorType);//get RGB						
						tmpColor = System.Drawing.Color.FromArgb(110,keyColor.R / temp_color[j], keyColor.G / temp_color[j], keyColor.B / temp_color[j]);//calculus output color, it is weaken by 100 / 255
						m_ColorMatrix[i,9+j] = tmpColor;
                    }
                }
            } 
            //22
			else if (m_iDisplayIndex == 22 )
            {
				for (int i = 0 ; i < 6 ; i++)
                {
					for (int j = 0 ; j < 10 ; j++)
                    {
						keyColor = GetEffectColor(m_EffectIndex,m_lightData.effColorType);//get RGB						
						tmpColor = System.Drawing.Color.FromArgb(110,keyColor.R / temp_color[j], keyColor.G / temp_color[j], keyColor.B / temp_color[j]);//calculus output color, it is weaken by 100 / 255
						m_ColorMatrix[i,7+j] = tmpColor;
                    }
                }
            }
            //23
			else if (m_iDisplayIndex == 23 )
            {
				for (int i = 0 ; i < 6 ; i++)
                {
					for (int j = 0 ; j < 10 ; j++)
                    {
						keyColor = GetEffectColor(m_EffectIndex,m_lightData.effColorType);//get RGB						
						tmpColor = System.Drawing.Color.FromArgb(110,keyColor.R / temp_color[j], keyColor.G / temp_color[j], keyColor.B / temp_color[j]);//calculus output color, it is weaken by 100 / 255
						m_ColorMatrix[i,5+j] = tmpColor;
                    }
                }
            } 
            //24
			else if (m_iDisplayIndex == 24 )
            {
				for (int i = 0 ; i < 6 ; i++)
                {
					for (int j = 0 ; j < 10 ; j++)
                    {
						keyColor = GetEffectColor(m_EffectIndex,m_lightData.effColorType);//get RGB						
						tmpColor = System.Drawing.Color.FromArgb(110,keyColor.R / temp_color[j], keyColor.G / temp_color[j], keyColor.B / temp_color[j]);//calculus output color, it is weaken by 100 / 255
						m_ColorMatrix[i,3+j] = tmpColor;
                    }
                }
            } 
            //25
			else if (m_iDisplayIndex == 25 )
            {
				for (int i = 0 ; i < 6 ; i++)
                {
					for (int j = 0 ; j < 10 ; j++)
                    {
						keyColor = GetEffectColor(m_EffectIndex,m_lightData.effColorType);//get RGB						
						tmpColor = System.Drawing.Color.FromArgb(110,keyColor.R / temp_color[j], keyColor.G / temp_color[j], keyColor.B / temp_color[j]);//calculus output color, it is weaken by 100 / 255
						m_ColorMatrix[i,1+j] = tmpColor;
                    }
                }
            }
            //26
			else if (m_iDisplayIndex == 26 )
            {
				for (int i = 0 ; i < 6 ; i++)
                {
					for (int j = 0 ; j < 10 ; j++)
                    {
						keyColor = GetEffectColor(m_EffectIndex,m_lightData.effColorType);//get RGB						
						tmpColor = System.Drawing.Color.FromArgb(110,keyColor.R / temp_color[j], keyColor.G / temp_color[j], keyColor.B / temp_color[j]);//calculus output color, it is weaken by 100 / 255
						// Frame 26 puts the head at column 0.
						m_ColorMatrix[i,j] = tmpColor;
                    }
                }
            } 
            //27
			else if (m_iDisplayIndex == 27 )
            {
				for (int i = 0 ; i < 6 ; i++)
                {
					int k = 0;
					for (int j = 2 ; j < 10 ; j++)
                    {
						keyColor = GetEffectColor(m_EffectIndex,m_lightData.effColorType);//get RGB						
						tmpColor = System.Drawing.Color.FromArgb(110,keyColor.R / temp_color[j], keyColor.G / temp_color[j], keyColor.B / temp_color[j]);//calculus output color, it is weaken by 100 / 255
						// Frames 27 to 30 let the tail leave the left edge the same way frames 12
						// to 15 leave the right one.
						m_ColorMatrix[i,k] = tmpColor;
						k++;
                    }
                }
            } 
            //28
			else if (m_iDisplayIndex == 28 )
            {
				for (int i = 0 ; i < 6 ; i++)
                {
					int k = 0;
					for (int j = 4 ; j < 10 ; j++)
                    {
						keyColor = GetEffectColor(m_EffectIndex,m_lightData.effColorType);//get RGB						
						tmpColor = System.Drawing.Color.FromArgb(110,keyColor.R / temp_color[j], keyColor.G / temp_color[j], keyColor.B / temp_color[j]);//calculus output color, it is weaken by 100 / 255
						m_ColorMatrix[i,k] = tmpColor;
						k++;
                    }
                }
            } 
            //29
			else if (m_iDisplayIndex == 29)
            {
				for (int i = 0 ; i < 6 ; i++)
                {
					int k = 0;
					for (int j = 6 ; j < 10 ; j++)
                    {
						keyColor = GetEffectColor(m_EffectIndex,m_lightData.effColorType);//get RGB						
						tmpColor = System.Drawing.Color.FromArgb(110,keyColor.R / temp_color[j], keyColor.G / temp_color[j], keyColor.B / temp_color[j]);//calculus output color, it is weaken by 100 / 255
						m_ColorMatrix[i,k] = tmpColor;
						k++;
                    }
                }
            } 
            //30
			else if (m_iDisplayIndex == 30 )
            {
				for (int i = 0 ; i < 6 ; i++)
                {
					int k = 0;
					for (int j = 8 ; j < 10 ; j++)
                    {
						keyColor = GetEffectColor(m_EffectIndex,m_lightData.effColorType);//get RGB						
						tmpColor = System.Drawing.Color.FromArgb(110,keyColor.R / temp_color[j], keyColor.G / temp_color[j], keyColor.B / temp_color[j]);//calculus output color, it is weaken by 100 / 255
						m_ColorMatrix[i,k] = tmpColor;
						k++;
                    }
                }
            }
        }

		/// <summary>
		/// Changes the base color once per breath: every 21 frames the frame counter returns to 0
		/// and the palette index steps, wrapping after 8. GetKeyColor turns the frame counter into
		/// a rising, holding and falling brightness.
		/// </summary>
		private void EffectBreathing()
        {
			//m_EffectIndex : rainbow color

			//length
            if (m_iDisplayIndex == 21)
            {
                m_iDisplayIndex = 0;
                m_EffectIndex++;
            }
            // Also catches an index left at 8 or more by another effect.
            if (m_EffectIndex == 8)
                m_EffectIndex = 0;
			
			// For one color, tmpColor is the selected circle color in every frame.
			tmpColor = GetEffectColor(m_EffectIndex, m_lightData.effColorType);//get RGB
        }

		/// <summary>
		/// Runs a four-frame loop over a grid dimmed to one fifth of the key color: frames 1 and 2
		/// light the left and then the right half of the top three rows, frames 3 and 4 the right
		/// and then the left half of the bottom three rows. In Rainbow the color steps at frame 4
		/// from the second loop on, because bInit stays false until frame 5 has been seen once.
		/// </summary>
		private void EffectRotate()
        {
			//m_EffectIndex : rainbow color
			
			//calculus Rainbow Color
			if (m_lightData.effColorType == Struct.LightingData.EffectColorType.Rainbow)
			{
				//retar color
				if (m_EffectIndex == 8)
					m_EffectIndex = 0;

				//delay
				if(bInit == false && (m_iDisplayIndex == 5))
					bInit = true;
				else if(m_iDisplayIndex == 4 && bInit == true)
					m_EffectIndex++;						
			}

			//length
            if (m_iDisplayIndex == 5)
                m_iDisplayIndex = 1;

			// Divisors indexed 0 to 10: the last four halve the color, so the four cells at the
			// outer edge of each lit half are at half strength.
			int[] brightness_cal = new int[] {1,1,1,1,1,1,1,2,2,2,2}; //brightness calculus parameters			
			Color keyColor = GetEffectColor(m_EffectIndex, m_lightData.effColorType);//get RGB

			//initial is dimmed key color
			for (int i=0; i <= m_ColorMatrix.GetLength(0)-1; i++)
            {
                for (int j = 0 ; j <= m_ColorMatrix.GetLength(1)-1 ; j++)
                {
                    // Background cells are at one fifth, so a channel of 255 becomes 51.
                    m_ColorMatrix[i,j] = Color.FromArgb(110,(keyColor.R / 5),(keyColor.G / 5),(keyColor.B / 5));
                }
            }

			if (m_iDisplayIndex < 3) //0~10, 10~20, output color is scrolling from left to right
            {
                for (int i = 0; i < 3; i++) //scanner 3 lines
                {
                    for (int j = 0; j < 11; j++)//recursion
                    {
                        if (m_iDisplayIndex == 1)
                        {
                            tmpColor = System.Drawing.Color.FromArgb(110,keyColor.R / brightness_cal[10-j], keyColor.G / brightness_cal[10-j], keyColor.B / brightness_cal[10-j]);//calculus output color, it is weaken by 100 / 255
                        }
                        else
                        {
							tmpColor = System.Drawing.Color.FromArgb(110,keyColor.R / brightness_cal[j], keyColor.G / brightness_cal[j], keyColor.B / brightness_cal[j]);//calculus output color, it is weaken by 100 / 255
                        }
                        
                        
                        // Frame 1 writes columns 0 to 10 and frame 2 columns 10 to 20, both
                        // overlapping at column 10.
                        m_ColorMatrix[i, j + (10 * (m_iDisplayIndex - 1))] = tmpColor;//brightness                        
                    }
 
                }
            }
            else //10~20, 20~30, output color is scrolling from left to right
            {
                for (int i = 3; i < 6; i++)
                {
                    for (int j = 0; j < 11; j++)
                    {
						if (m_iDisplayIndex == 4)
                        {
							tmpColor = System.Drawing.Color.FromArgb(110,keyColor.R / brightness_cal[10-j], keyColor.G / brightness_cal[10-j], keyColor.B / brightness_cal[10-j]);//calculus output color, it is weaken by 100 / 255
                        }
                        else
                        {
							tmpColor = System.Drawing.Color.FromArgb(110,keyColor.R / brightness_cal[j], keyColor.G / brightness_cal[j], keyColor.B / brightness_cal[j]);//calculus output color, it is weaken by 100 / 255
                        }

						// Frame 3 writes columns 10 to 20 and frame 4 columns 0 to 10.
						m_ColorMatrix[i, 10-(10*(m_iDisplayIndex-3))+j] = tmpColor;//brightness
                    }
 
                }
            }
            
        }

		/// <summary>
		/// Each tick clears the grid, then for each row picks ten random columns and a random
		/// palette index from 0 to 6 (the upper bound of Next is exclusive); repeated columns
		/// overwrite each other, so a row can show fewer than ten drops. For one color the index is
		/// ignored.
		/// </summary>
		private void EffectRainDrop()
        {
			//all of matrix value is 0, it is Black; 
			for (int i=0; i <= m_ColorMatrix.GetLength(0)-1; i++)
            {
                for (int j = 0 ; j <= m_ColorMatrix.GetLength(1)-1 ; j++)
                {
                    m_ColorMatrix[i,j] = Color.FromArgb(110,0,0,0);
                }
            }

			//random (0~20) key, random (0~6) color
			Random rnd = new Random();

			for (int i = 0 ; i < 6 ; i++)
			{
				for (int j = 0 ; j < 10 ; j++)
				{
					
					int key_x = rnd.Next(0,21);//maximum by 20
					int key_y = rnd.Next(0,7);//maximum by 6

					tmpColor = GetEffectColor(key_y, m_lightData.effColorType);//get RGB
					m_ColorMatrix[i,key_x] = tmpColor;//palette RGB
				}
				
			}
		}

		/// <summary>
		/// Maps m_EffectIndex 0..1529 onto a six-segment ramp where one channel rises or falls by
		/// one per step while another stays at 255; 300 is in the second segment and gives R = 510
		/// - 300 = 210, G = 255, B = 0. An index of 1530 or more leaves tmpColor unchanged.
		/// </summary>
		private void EffectNeon()
        {
            if (m_EffectIndex < 255)
                tmpColor = System.Drawing.Color.FromArgb(110,255, m_EffectIndex, 0);
            else if (m_EffectIndex < 510)
                tmpColor = System.Drawing.Color.FromArgb(110,510 - m_EffectIndex, 255, 0);
            else if (m_EffectIndex < 765)
                tmpColor = System.Drawing.Color.FromArgb(110,0, 255, m_EffectIndex - 510);
            else if (m_EffectIndex < 1020)
                tmpColor = System.Drawing.Color.FromArgb(110,0, 1020 - m_EffectIndex, 255);
            else if (m_EffectIndex < 1275)
                tmpColor = System.Drawing.Color.FromArgb(110,m_EffectIndex - 1020, 0, 255);
            else if (m_EffectIndex < 1530)
                tmpColor = System.Drawing.Color.FromArgb(110,255, 0, 1530 - m_EffectIndex);
        }

        /// <summary>
        /// Over 2 * KEY_NUM ticks it lights the PiLi3 slots one by one in the round's color, then
        /// blackens them one by one from the last back to the first; after that the next of eight
        /// palette colors starts. The first call after RefreshEffect clears every slot.
        /// </summary>
        private void EffectPiLi3()
        {			
            Color key_color = Color.Black; //color of current key from EffectIndex
            Color key_color_black = Color.FromArgb(110, Color.Black); //color of key after EffectIndex
            
            //latest init
            if (this.bInit == false)
            {
                //all of matrix value is 0, it is Black; 

                bInit = true;                
                for (int i = 0; i < App.Struct.Commdefines.KEY_NUM; i++)
                {
                    m_ColorMatrix_PiLi3[i] = Color.FromArgb(110, 0, 0, 0);
                }
                // The first round uses palette color 0.
                m_ColorIndex = 1;
            }

            // The tick after the second half ends starts a new round with the next color.
            if (this.m_iDisplayIndex == App.Struct.Commdefines.KEY_NUM * 2 + 1)
            {
                m_iDisplayIndex = 1;
                m_ColorIndex++;
            }
            if (m_ColorIndex == 9)
                m_ColorIndex = 1;

			// Rounds 1 to 8 select palette indices 0 to 7.
			switch (m_ColorIndex) {
				case 1:
					m_EffectIndex = 0;
					break;
				case 2:
					m_EffectIndex = 1;
					break;
				case 3:
					m_EffectIndex = 2;
					break;
				case 4:
					m_EffectIndex = 3;
					break;
				case 5:
					m_EffectIndex = 4;
					break;
				case 6:
					m_EffectIndex = 5;
					break;
				case 7:
					m_EffectIndex = 6;
					break;
				case 8:
					m_EffectIndex = 7;
					break;
			}

            // Ticks 1 to KEY_NUM fill slots 0 to KEY_NUM - 1; ticks KEY_NUM + 1 to 2 * KEY_NUM
            // pre-decrement m_keyIndex, so they blacken the same slots in reverse and leave the
            // index at 0 for the next round.
            key_color = GetEffectColor(m_EffectIndex, m_lightData.effColorType);//get keycolor

			//part of key color
            if (m_iDisplayIndex <= App.Struct.Commdefines.KEY_NUM)
                m_ColorMatrix_PiLi3[m_keyIndex++] = key_color;
            else
                m_ColorMatrix_PiLi3[--m_keyIndex] = key_color_black; //for dispap position
        }

        /// <summary>
        /// Gives each of the 21 columns the next rainbowWaveColor entry, the same on all six rows,
        /// so neighbouring columns differ by one table step. The index carries on from column to
        /// column and frame to frame, so each frame shifts the pattern by 21 entries, and after 9
        /// frames it restarts at 0.
        /// </summary>
        private void EffectRainbowWave()
        {        	
			//length
			if (m_iDisplayIndex == 10)
			{
				m_iDisplayIndex = 1;
				m_EffectIndex = 0;
			}

			// Wrapping is checked per column: a frame starting at 42 uses 42 to 58, then 0 to 3,
			// and ends at 4.
			for (int i = 0; i <= m_ColorMatrix.GetLength(1)-1; i++)
			{
				//EffectIndex color length is 59 unit, so start from 0 to 58, also 21 rows
				if (m_EffectIndex == 59)
					m_EffectIndex = 0;

				for (int j = 0 ; j < 6 ; j++)
				{
					Color keyColor = rainbowWaveColor[m_EffectIndex];
					// Only R, G and B of the table entry are kept; alpha becomes 110 like every
					// other effect color.
					tmpColor = System.Drawing.Color.FromArgb(110,keyColor.R,keyColor.G,keyColor.B);//palette RGB
					m_ColorMatrix[j, i] = tmpColor;
				}

				m_EffectIndex++;
			}			

        } //EffectRainbowWave done

        /// <summary>
        /// Returns one key's preview color: Static one color scales the selected circle by
        /// brightness, Breathing scales tmpColor by a breathing factor, Neon scales tmpColor, and
        /// the grid effects scale their cell. Any other combination stays black, and disabled LEDs
        /// turn every result black. icnt is the frame counter used by unsynced Breathing.
        /// </summary>
        private Color GetKeyColor(int iLine, int iCol,int icnt)
        {
            Color color = Color.Black;
            Color srcColor = m_lightData.CircleColor[m_lightData.iSelColor];
            int brightness = m_lightData.iBrightness;
            if (m_lightData.effMode == Struct.LightingData.EffectModeKind.Static && m_lightData.effColorType == Struct.LightingData.EffectColorType.OneColor)
            {
                // Example: circle R 200 at brightness 75 gives 200 * 75 / 100 = 150.
                color = System.Drawing.Color.FromArgb(110, srcColor.R * brightness / 100, srcColor.G * brightness / 100, srcColor.B * brightness / 100);
            }			
			//Breathing 
			else if (m_lightData.effMode == Struct.LightingData.EffectModeKind.Breathing)
            {
                // Synced breathing follows the sync cycle length; unsynced breathing follows the
                // 21-frame local curve.
                if (App.Struct.Commdefines.commData.bSync)
                {
                    // Only counts inside a known cycle produce light; otherwise the key stays
                    // black.
                    if (0 < m_LedSync_Cycle && m_iDisplayIndex < m_LedSync_Cycle)
                    {
                        int x_value, max_x;
                        if (m_lightData.effColorType == Struct.LightingData.EffectColorType.Rainbow)
                        {
                            // Rainbow: the factor runs over each color's eighth of the cycle; a
                            // cycle of 32000 gives 4000 per color and max_x 2000, and index 9000
                            // is 1000 into its color, so x_value is 1000 and brightness is half.
                            int rainbow_cycle = m_LedSync_Cycle / 8;
                            int colorCycle = m_iDisplayIndex % rainbow_cycle;
                            max_x = rainbow_cycle / 2;
                            if (colorCycle <= max_x)
                                x_value = colorCycle;
                            else
                                x_value = (rainbow_cycle) - colorCycle;
                        }
                        else
                        {
                            // One color: a triangle over the whole cycle; with a cycle of 4000 and
                            // index 3000, x_value is 4000 - 3000 = 1000 out of max_x 2000.
                            max_x = m_LedSync_Cycle / 2;
                            if (m_iDisplayIndex <= max_x)
                                x_value = m_iDisplayIndex;
                            else
                                x_value = m_LedSync_Cycle - m_iDisplayIndex;
                        }
                        // Integer math in this order: R 255 at brightness 100 with x_value 1000 of
                        // 2000 gives 255 * 100 * 1000 / 2000 / 100 = 127.
                        color = System.Drawing.Color.FromArgb(110, tmpColor.R * brightness * x_value / max_x / 100, tmpColor.G * brightness * x_value / max_x / 100, tmpColor.B * brightness * x_value / max_x / 100);
                    }
                }
                else
                {
                    // Unsynced curve over 21 frames: frames 0 to 5 rise from 0 to 5, 6 to 15 hold
                    // at 5, 16 to 20 fall from 5 to 1; frame 18 gives 3, that is three fifths of
                    // full brightness.
                    int x_value = icnt % 21;
                    if (x_value > 5 && x_value <= 15) x_value = 5;
                    else if (x_value > 15) x_value = 21 - x_value;
                    color = System.Drawing.Color.FromArgb(110, tmpColor.R * brightness * x_value / 5 / 100, tmpColor.G * brightness * x_value / 5 / 100, tmpColor.B * brightness * x_value / 5 / 100);
                }
            }
            //Neon
            else if (m_lightData.effMode == Struct.LightingData.EffectModeKind.Neon)
            {
                // Neon keys all share tmpColor, scaled only by brightness.
                color = System.Drawing.Color.FromArgb(110, tmpColor.R * brightness / 100, tmpColor.G * brightness / 100, tmpColor.B * brightness / 100);                
            }
			//new for per key effect
			else if (m_lightData.effMode == Struct.LightingData.EffectModeKind.Scanner || m_lightData.effMode == Struct.LightingData.EffectModeKind.RainDrop || m_lightData.effMode == Struct.LightingData.EffectModeKind.Rotate || m_lightData.effMode == Struct.LightingData.EffectModeKind.RainbowWave) {
                // The grid effects give each key the cell found by MapMatrixPos.
                color = System.Drawing.Color.FromArgb(110, m_ColorMatrix[iLine, iCol].R * brightness / 100, m_ColorMatrix[iLine, iCol].G * brightness / 100, m_ColorMatrix[iLine, iCol].B * brightness / 100);
            }

			// Applied last, so disabled LEDs override every mode handled here.
			if (m_lightData.bDisableLed == true)
				color = System.Drawing.Color.FromArgb(110,0,0,0);
            return color;
        }

        /// <summary>
        /// For each key it picks a color by mode and fills the key with a new brush disposed right
        /// after: Static per-key uses the key's stored color, PiLi3 looks up the key's slot, and
        /// all other modes ask GetKeyColor with the key's grid cell. The first two scale by
        /// brightness here; GetKeyColor scales itself.
        /// </summary>
        private void LightingPanel_Paint(object sender, PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            int brightness = m_lightData.iBrightness;
            
        	for (int i = 0;i < App.Struct.Commdefines.KEY_NUM; i ++)
            {
                if (m_lightData.effMode == Struct.LightingData.EffectModeKind.Static && m_lightData.effColorType == Struct.LightingData.EffectColorType.PerKey)
                {
                    Color color = m_lightData.btnKeyColor[i];
                    // The brush for each key is created again on every paint, stored in m_KeyBrush
                    // and disposed once the key is filled.
                    m_KeyBrush[i] =  new SolidBrush( Color.FromArgb(110, color.R * brightness / 100, color.G * brightness / 100, color.B * brightness / 100));
                }
                else if (m_lightData.effMode == Struct.LightingData.EffectModeKind.PiLi3)
                {
					//fixed the position of effect output
                    int iKeyIndex = m_KeyPos_PiLi3[i];
                    // The key's slot in the PiLi3 order picks its color, so keys light in
                    // MatrixKey_PiLi3 order, not in XML order.
                    Color color = m_ColorMatrix_PiLi3[iKeyIndex] ;
                    m_KeyBrush[i] = new SolidBrush( Color.FromArgb(110, color.R * brightness / 100, color.G * brightness / 100, color.B * brightness / 100));
                }
                else
                    m_KeyBrush[i] = new SolidBrush(GetKeyColor(m_ptKeyPos[i].X, m_ptKeyPos[i].Y,m_iDisplayIndex));
                
                //非S21,M687美规才有UK按键
                if (Struct.Commdefines.KB_Layout == Struct.Commdefines.Layout.UK && i == 70)
                {
                    // In the UK layout key 70 is filled as a fixed polygon instead of its
                    // rectangle, with one set of coordinates for each value of CurrentResolution;
                    // the path is disposed after filling.
                    System.Drawing.Drawing2D.GraphicsPath p = new System.Drawing.Drawing2D.GraphicsPath();
                    if (Struct.Commdefines.CurrentResolution == true)
                    {
                        p.AddLine(814, 450, 892, 450);
                        p.AddLine(892, 450, 892, 555);
                        p.AddLine(892, 555, 827, 555);
                        p.AddLine(827, 555, 827, 505);
                        p.AddLine(827, 505, 823, 501);
                        p.AddLine(823, 501, 814, 501);
                        p.AddLine(814, 501, 814, 450);
                    }
                    else
                    {
                        p.AddLine(651, 360, 714, 360);
                        p.AddLine(714, 360, 713, 444);
                        p.AddLine(713, 444, 662, 444);
                        p.AddLine(662, 444, 662, 403);
                        p.AddLine(662, 403, 659, 401);
                        p.AddLine(659, 401, 651, 401);
                        p.AddLine(651, 401, 651, 360);
                    }
                    g.FillPath(m_KeyBrush[i], p);
                    p.Dispose();
                }
                else
                    g.FillRectangle(m_KeyBrush[i], m_KeyRect[i].X, m_KeyRect[i].Y, m_KeyRect[i].Width, m_KeyRect[i].Height);
                // Disposed right after filling, so each paint creates one brush per key.
                m_KeyBrush[i].Dispose();
            }
        }

		/// <summary>
		/// Copies RectColor into the three edit boxes, then enables the boxes, the delete button
		/// and circle picking for OneColor and PerKey, while Rainbow disables all of them. A type
		/// outside these three leaves their state unchanged.
		/// </summary>
		private void RefreshStatusColorType()
        {
            // A Text assignment fires OnEditTextChanged only when the text differs, so the
            // re-entry stops once the boxes match RectColor.
            this.m_EditR.txtEdit.Text = Convert.ToInt16(m_lightData.RectColor.R).ToString();
            this.m_EditG.txtEdit.Text = Convert.ToInt16(m_lightData.RectColor.G).ToString();
            this.m_EditB.txtEdit.Text = Convert.ToInt16(m_lightData.RectColor.B).ToString();

            switch (m_lightData.effColorType)
            {
                case Struct.LightingData.EffectColorType.OneColor:
                    this.m_EditR.Enabled = true;
                    this.m_EditG.Enabled = true;
                    this.m_EditB.Enabled = true;
                    this.m_EditR.IsDisabled = false;
                    this.m_EditG.IsDisabled = false;
                    this.m_EditB.IsDisabled = false;

                    bChoiceColor = true;
                    m_btnDeleteColor.Enabled = true;
                    m_btnDeleteColor.IsDisabled = false;
                    break;
                case Struct.LightingData.EffectColorType.Rainbow:
                    this.m_EditR.Enabled = false;
                    this.m_EditG.Enabled = false;
                    this.m_EditB.Enabled = false;
                    this.m_EditR.IsDisabled = true;
                    this.m_EditG.IsDisabled = true;
                    this.m_EditB.IsDisabled = true;

                    bChoiceColor = false;
                    m_btnDeleteColor.Enabled = false;
                    m_btnDeleteColor.IsDisabled = true;
                    break;
                case Struct.LightingData.EffectColorType.PerKey:
                    this.m_EditR.Enabled = true;
                    this.m_EditG.Enabled = true;
                    this.m_EditB.Enabled = true;
                    this.m_EditR.IsDisabled = false;
                    this.m_EditG.IsDisabled = false;
                    this.m_EditB.IsDisabled = false;

                    bChoiceColor = true;
                    m_btnDeleteColor.Enabled = true;
                    m_btnDeleteColor.IsDisabled = false;
                    break;
            }
        }

		/// <summary>
		/// Sets the background and the visible, enabled and disabled look of the four choice
		/// buttons for the effect: Static shows only choices 2 and 3 on the Static background;
		/// Breathing, Scanner, RainDrop, Rotate and PiLi3 enable 0 and 1; Neon and RainbowWave
		/// disable all four plus color editing.
		/// </summary>
		private void RefreshStatusEffect(Struct.LightingData.EffectModeKind effect)
        {            
            switch (effect)
            {
                case Struct.LightingData.EffectModeKind.Static:
                    this.BackgroundImage = this.bmpFrmNormal_Static;
                    this.m_btnChoice[0].Enabled = false;
                    this.m_btnChoice[1].Enabled = false;
                    this.m_btnChoice[2].Enabled = true;
                    this.m_btnChoice[3].Enabled = true;

                    this.m_btnChoice[0].Visible = false;
                    this.m_btnChoice[1].Visible = false;
                    this.m_btnChoice[2].Visible = true;
                    this.m_btnChoice[3].Visible = true;

                    this.m_btnChoice[0].IsDisabled = true;
                    this.m_btnChoice[1].IsDisabled = true;
                    this.m_btnChoice[2].IsDisabled = false;
                    this.m_btnChoice[3].IsDisabled = false;
                    
                    break;
                case Struct.LightingData.EffectModeKind.Breathing:
                    this.BackgroundImage = this.bmpFrmNormal;

					this.m_btnChoice[0].Visible = true;
                    this.m_btnChoice[1].Visible = true;
                    this.m_btnChoice[2].Visible = true;
                    this.m_btnChoice[3].Visible = true;

                    this.m_btnChoice[0].Enabled = true;
                    this.m_btnChoice[1].Enabled = true;
                    this.m_btnChoice[2].Enabled = false;
                    this.m_btnChoice[3].Enabled = false;

                    this.m_btnChoice[0].IsDisabled = false;
                    this.m_btnChoice[1].IsDisabled = false;
                    this.m_btnChoice[2].IsDisabled = true;
                    this.m_btnChoice[3].IsDisabled = true;
                    break;
                // For Neon and RainbowWave the colors come from the effect, so color editing is
                // switched off here too; RefreshStatusColorType, which PutAllSetting calls next,
                // does the same in its Rainbow case.
                case Struct.LightingData.EffectModeKind.Neon:
                    this.BackgroundImage = this.bmpFrmNormal;

					this.m_btnChoice[0].Visible = true;
                    this.m_btnChoice[1].Visible = true;
                    this.m_btnChoice[2].Visible = true;
                    this.m_btnChoice[3].Visible = true;

                    this.m_btnChoice[0].Enabled = false;
                    this.m_btnChoice[1].Enabled = false;
                    this.m_btnChoice[2].Enabled = false;
                    this.m_btnChoice[3].Enabled = false;

                    this.m_btnChoice[0].IsDisabled = true;
                    this.m_btnChoice[1].IsDisabled = true;
                    this.m_btnChoice[2].IsDisabled = true;
                    this.m_btnChoice[3].IsDisabled = true;

                    this.m_EditR.Enabled = false;
                    this.m_EditG.Enabled = false;
                    this.m_EditB.Enabled = false;
                    this.m_EditR.IsDisabled = true;
                    this.m_EditG.IsDisabled = true;
                    this.m_EditB.IsDisabled = true;

                    bChoiceColor = false;
                    m_btnDeleteColor.Enabled = false;
                    m_btnDeleteColor.IsDisabled = true;
                    break;
                case Struct.LightingData.EffectModeKind.Scanner:
                    this.BackgroundImage = this.bmpFrmNormal;

					this.m_btnChoice[0].Visible = true;
                    this.m_btnChoice[1].Visible = true;
                    this.m_btnChoice[2].Visible = true;
                    this.m_btnChoice[3].Visible = true;

                    this.m_btnChoice[0].Enabled = true;
                    this.m_btnChoice[1].Enabled = true;
                    this.m_btnChoice[2].Enabled = false;
                    this.m_btnChoice[3].Enabled = false;

                    this.m_btnChoice[0].IsDisabled = false;
                    this.m_btnChoice[1].IsDisabled = false;
                    this.m_btnChoice[2].IsDisabled = true;
                    this.m_btnChoice[3].IsDisabled = true;
                    break;
                case Struct.LightingData.EffectModeKind.RainbowWave:
                    this.BackgroundImage = this.bmpFrmNormal;

					this.m_btnChoice[0].Visible = true;
                    this.m_btnChoice[1].Visible = true;
                    this.m_btnChoice[2].Visible = true;
                    this.m_btnChoice[3].Visible = true;

                    this.m_btnChoice[0].Enabled = false;
                    this.m_btnChoice[1].Enabled = false;
                    this.m_btnChoice[2].Enabled = false;
                    this.m_btnChoice[3].Enabled = false;

                    this.m_btnChoice[0].IsDisabled = true;
                    this.m_btnChoice[1].IsDisabled = true;
                    this.m_btnChoice[2].IsDisabled = true;
                    this.m_btnChoice[3].IsDisabled = true;

                    this.m_EditR.Enabled = false;
                    this.m_EditG.Enabled = false;
                    this.m_EditB.Enabled = false;
                    this.m_EditR.IsDisabled = true;
                    this.m_EditG.IsDisabled = true;
                    this.m_EditB.IsDisabled = true;

                    bChoiceColor = false;
                    m_btnDeleteColor.Enabled = false;
                    m_btnDeleteColor.IsDisabled = true;
                    break;
                case Struct.LightingData.EffectModeKind.RainDrop:
                    this.BackgroundImage = this.bmpFrmNormal;

					this.m_btnChoice[0].Visible = true;
                    this.m_btnChoice[1].Visible = true;
                    this.m_btnChoice[2].Visible = true;
                    this.m_btnChoice[3].Visible = true;

                    this.m_btnChoice[0].Enabled = true;
                    this.m_btnChoice[1].Enabled = true;
                    this.m_btnChoice[2].Enabled = false;
                    this.m_btnChoice[3].Enabled = false;

                    this.m_btnChoice[0].IsDisabled = false;
                    this.m_btnChoice[1].IsDisabled = false;
                    this.m_btnChoice[2].IsDisabled = true;
                    this.m_btnChoice[3].IsDisabled = true;
                    break;
				case Struct.LightingData.EffectModeKind.Rotate:
                    this.BackgroundImage = this.bmpFrmNormal;

					this.m_btnChoice[0].Visible = true;
                    this.m_btnChoice[1].Visible = true;
                    this.m_btnChoice[2].Visible = true;
                    this.m_btnChoice[3].Visible = true;

                    this.m_btnChoice[0].Enabled = true;
                    this.m_btnChoice[1].Enabled = true;
                    this.m_btnChoice[2].Enabled = false;
                    this.m_btnChoice[3].Enabled = false;

                    this.m_btnChoice[0].IsDisabled = false;
                    this.m_btnChoice[1].IsDisabled = false;
                    this.m_btnChoice[2].IsDisabled = true;
                    this.m_btnChoice[3].IsDisabled = true;
                    break;
                case Struct.LightingData.EffectModeKind.PiLi3:
                    this.BackgroundImage = this.bmpFrmNormal;

					this.m_btnChoice[0].Visible = true;
                    this.m_btnChoice[1].Visible = true;
                    this.m_btnChoice[2].Visible = true;
                    this.m_btnChoice[3].Visible = true;

                    this.m_btnChoice[0].Enabled = true;
                    this.m_btnChoice[1].Enabled = true;
                    this.m_btnChoice[2].Enabled = false;
                    this.m_btnChoice[3].Enabled = false;

                    this.m_btnChoice[0].IsDisabled = false;
                    this.m_btnChoice[1].IsDisabled = false;
                    this.m_btnChoice[2].IsDisabled = true;
                    this.m_btnChoice[3].IsDisabled = true;
                    break;
            }            
        }

		/// <summary>
		/// Clamps the box to 0..255 by rewriting its text, which raises TextChanged again for both
		/// handlers with the clamped value; typing "300" becomes "255". Empty text and text that
		/// does not parse are left as they are.
		/// </summary>
		private void OnRestrictTextChanged(object sender, EventArgs e)
		{
			TextBox textBox = (TextBox)sender;
			if (textBox.Text.Length <= 0) 
				{
					return;
				}else {
					int iR = 0;
					int.TryParse (textBox.Text, out iR);
					//限制R值數據內容
					if (iR < 0){
						textBox.Text = "0";
					}
					else if (iR > 255) {
						textBox.Text = "255";
					}
				}
		}

		/// <summary>
		/// Applies the edited channel to RectColor and to the selected circle, keeping the other
		/// two channels, then saves and refreshes with bSetColor raised so the new color is sent.
		/// </summary>
		private void OnEditTextChanged(object sender, EventArgs e)
        {
            if (m_EditR.txtEdit == sender)
            {                
                    if (m_EditR.txtEdit.Text != string.Empty)
                    {
                        byte iR;
                        // byte.TryParse yields 0 when the text is not a number from 0 to 255.
                        byte.TryParse(m_EditR.txtEdit.Text, out iR);
                        Color tmpColor = Color.FromArgb(iR, m_lightData.RectColor.G, m_lightData.RectColor.B);
                        m_lightData.RectColor = tmpColor;
                        m_lightData.CircleColor[m_lightData.iSelColor] = tmpColor;
                        bSetColor = true;
                        App.Main_Control.ca_Setting.currentProfileData.Save();
                        Main_Control.ca_Setting.RefreshData(new Struct.SettingEvent(Struct.SettingEvent.MSG_LIST.MSG_REFRESH_LIGHTING));//fix Texbox上下鍵數字改變無變色問題
                        //send hid message #2 set color
                        bSetColor = false;
                    }				
            }
            else if (m_EditG.txtEdit == sender)
            {
                if (m_EditG.txtEdit.Text != string.Empty)
                {
                    byte iG;
                    byte.TryParse(m_EditG.txtEdit.Text, out iG);
                    Color tmpColor = Color.FromArgb(m_lightData.RectColor.R, iG, m_lightData.RectColor.B);
                    m_lightData.RectColor = tmpColor;
                    m_lightData.CircleColor[m_lightData.iSelColor] = tmpColor;
                    bSetColor = true;
                    App.Main_Control.ca_Setting.currentProfileData.Save();
                    Main_Control.ca_Setting.RefreshData(new Struct.SettingEvent(Struct.SettingEvent.MSG_LIST.MSG_REFRESH_LIGHTING));//fix Texbox上下鍵數字改變無變色問題
                    //send hid message #2 set color
                    bSetColor = false;
                }
            }
            else if (m_EditB.txtEdit == sender)
            {
                if (m_EditB.txtEdit.Text != string.Empty)
                {
                    byte iB;
                    byte.TryParse(m_EditB.txtEdit.Text, out iB);
                    Color tmpColor = Color.FromArgb(m_lightData.RectColor.R, m_lightData.RectColor.G, iB);
                    m_lightData.RectColor = tmpColor;
                    m_lightData.CircleColor[m_lightData.iSelColor] = tmpColor;
                    bSetColor = true;
                    App.Main_Control.ca_Setting.currentProfileData.Save();
                    Main_Control.ca_Setting.RefreshData(new Struct.SettingEvent(Struct.SettingEvent.MSG_LIST.MSG_REFRESH_LIGHTING));//fix Texbox上下鍵數字改變無變色問題
                    //send hid message #2 set color
                    bSetColor = false;
                }
            }
        }

		/// <summary>
		/// Stores the brightness and refreshes with bSetEffect raised, so PutAllSetting repaints
		/// with the new scale and sends WM_SET_LED.
		/// </summary>
		private void OnSilderMove_Brightness(object sender, int iValue)
		{			
			m_lightData.iBrightness = iValue;
			bSetEffect = true;
			App.Main_Control.ca_Setting.currentProfileData.Save();

			//send hid message #3 send brightness
			Main_Control.ca_Setting.RefreshData(new Struct.SettingEvent(Struct.SettingEvent.MSG_LIST.MSG_REFRESH_LIGHTING));
			bSetEffect = false;			
		}

		/// <summary>
		/// Stores the tempo and refreshes with bSetEffect raised, so in normal mode PutAllSetting
		/// restarts the animation at the new speed and sends WM_SET_LED.
		/// </summary>
		private void OnSilderMove_Tempo(object sender, int iValue)
		{
			m_lightData.iTempo = iValue;
			bSetEffect = true;
			App.Main_Control.ca_Setting.currentProfileData.Save();

			//send hid message #3 send tempo
			Main_Control.ca_Setting.RefreshData(new Struct.SettingEvent(Struct.SettingEvent.MSG_LIST.MSG_REFRESH_LIGHTING));
			bSetEffect = false;			
		}

        #region Mouse/Drag
        /// <summary>
        /// Ignores every click while LEDs are disabled, without calling the base handler. Otherwise
        /// a click on a color circle selects it, a first click on a hidden circle fills it from the
        /// wheel, and the panel refreshes; in Static per-key mode a click elsewhere may start a
        /// drag and toggles the clicked key.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
		{
			if (m_lightData.bDisableLed == true)
				return;

            bool bChoiceCircle = false;
            if (bChoiceColor)
            { 
				//color ball select
				for (int i = 0 ; i < 9 ; i++)
				{
					if (m_BtnColor[i].Contains(e.Location))
					{
						bChoiceCircle = true;
						m_lightData.iSelColor = i;
						// A hidden circle takes the wheel's current color and becomes shown.
						if (!m_lightData.ShowCircleColor[i])
						{
							Color tmpColor = m_colorWheel.SelectedHSLColor.Color;
							m_lightData.CircleColor[i] = tmpColor;
							m_lightData.RectColor = tmpColor;
							m_lightData.ShowCircleColor[i] = true;
						}
						else
						{
							m_lightData.RectColor = m_lightData.CircleColor[i];
						}
						App.Main_Control.ca_Setting.currentProfileData.Save();
						// Per-key clicks refresh without bSetColor, so no LED color message is
						// sent; per-key colors are sent when keys are painted with the circle
						// color.
						if (m_lightData.effColorType != Struct.LightingData.EffectColorType.PerKey)
						{
							bSetColor = true;
							//send hid message #2 set color
							Main_Control.ca_Setting.RefreshData(new Struct.SettingEvent(Struct.SettingEvent.MSG_LIST.MSG_REFRESH_LIGHTING));
							bSetColor = false;							
						}
                        else
                            Main_Control.ca_Setting.RefreshData(new Struct.SettingEvent(Struct.SettingEvent.MSG_LIST.MSG_REFRESH_LIGHTING));
                        
					}
				}
            }
			
            // A click that selected a circle does not also paint a key.
            if (m_lightData.effMode == Struct.LightingData.EffectModeKind.Static && m_lightData.effColorType == Struct.LightingData.EffectColorType.PerKey && bChoiceCircle == false)
            {
                Point pressPoint = new Point(e.X, e.Y);
				if (m_drawRect.Contains(pressPoint))
                {
                    m_bRectButton = true;
                    m_ptFirst = m_ptLast = pressPoint;
                }

                Color selColor = m_lightData.CircleColor[m_lightData.iSelColor];
                for (int i = 0; i < App.Struct.Commdefines.KEY_NUM; i++)
                {
                    if (m_KeyRect[i].Contains(e.Location))
                    {
                        // Color equality in System.Drawing compares the known-color state as well
                        // as the channels, so Color.Black and FromArgb(255, 0, 0, 0) are different
                        // values; checking all three black forms treats any of them as unlit. A
                        // lit key becomes FromArgb(110, 0, 0, 0), and the next click gives it the
                        // selected circle color again.
                        if (m_lightData.btnKeyColor[i] != System.Drawing.Color.Black
							  && m_lightData.btnKeyColor[i] != System.Drawing.Color.FromArgb(110,0,0,0)
							  && m_lightData.btnKeyColor[i] != System.Drawing.Color.FromArgb(255,0,0,0)) 
                        {                            
							m_lightData.btnKeyColor[i] = System.Drawing.Color.FromArgb(110,0,0,0);
                        }
						else
                        {
                            m_lightData.btnKeyColor[i] = selColor;
                        }

                        App.Main_Control.ca_Setting.currentProfileData.Save();
                        this.Invalidate(m_KeyRect[i]);

                        //send hid message #1 set per key
                        Main_Control.RunHIDMessage(Struct.Commdefines.WM_SET_PERKEY_COLOR, 0, 0);
                        // Key rectangles are not expected to overlap, so the first hit ends the
                        // search after the change is saved and sent.
                        break;
                    }
                }
            }
			
            base.OnMouseDown(e);
        }

        /// <summary>
        /// In Static per-key mode inside the drawing area it shows a cross and, with the left
        /// button down, moves the drag corner, repaints the old and new outlines and paints every
        /// key the rectangle touches with the selected circle color. These colors are saved and
        /// sent only on mouse-up.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
		{
            if (m_lightData.effMode == Struct.LightingData.EffectModeKind.Static && m_lightData.effColorType == Struct.LightingData.EffectColorType.PerKey)
            {
                Color keyColor = m_lightData.CircleColor[m_lightData.iSelColor];
                Point curPoint = new Point(e.X, e.Y);
				if (m_drawRect.Contains(curPoint))
                {
                    this.Cursor = Cursors.Cross;
                    if (e.Button == MouseButtons.Left)
                    {
                        Rectangle lastRect = GetDrawRectangle(m_ptFirst, m_ptLast);
                        // One pixel is added because DrawRectangle's outline covers Width + 1 by
                        // Height + 1 pixels; without it the right and bottom edges of the old
                        // outline would stay on screen.
                        lastRect.Width += 1;
                        lastRect.Height += 1;
                        m_ptLast = curPoint;
                        Rectangle currentRect = GetDrawRectangle(m_ptFirst, m_ptLast);
                        currentRect.Width += 1;
                        currentRect.Height += 1;
                        this.Invalidate(Rectangle.Union(lastRect, currentRect));
                        for (int i = 0; i < Struct.Commdefines.KEY_NUM; i++)
                        {
                            if (Rectangle.Intersect(m_KeyRect[i], currentRect).IsEmpty)
                                continue;
                            m_lightData.btnKeyColor[i] = keyColor;
                            this.Invalidate(m_KeyRect[i]);
                        }
                    }
                }
                else
                {
					// While a drag is in progress the cross stays even outside the drawing area.
					if (m_bRectButton == false)
					{
						this.Cursor = Cursors.Default;
						base.OnMouseMove(e);
					}
                }
            }
            else
			if (m_bRectButton == false)
			{
				this.Cursor = Cursors.Default;
				base.OnMouseMove(e);
			}
		}

        /// <summary>
        /// Ends a drag: clears the flag, erases the outline, and if the rectangle has area paints
        /// the keys it touches, saves and sends the per-key message. A drag of zero width or height
        /// is a plain click, already handled in OnMouseDown.
        /// </summary>
        protected override void OnMouseUp(MouseEventArgs e)
		{
            if (m_lightData.effMode == Struct.LightingData.EffectModeKind.Static && m_lightData.effColorType == Struct.LightingData.EffectColorType.PerKey)
            {
                Color keyColor = m_lightData.CircleColor[m_lightData.iSelColor];
                if (m_bRectButton)
                {
                    m_bRectButton = false;
                    Rectangle lastRect = GetDrawRectangle(m_ptFirst, m_ptLast);
                    lastRect.Width += 1;
                    lastRect.Height += 1;
                    this.Invalidate(lastRect);
                    Rectangle currentRect = GetDrawRectangle(m_ptFirst, m_ptLast);
                    // Zero width or zero height means no rectangle was dragged, so nothing is
                    // painted, saved or sent.
                    if (currentRect.Width != 0 && currentRect.Height != 0)
                    {
                        for (int i = 0; i < Struct.Commdefines.KEY_NUM; i++)
                        {
                            if (Rectangle.Intersect(m_KeyRect[i], currentRect).IsEmpty)
                                continue;
                            m_lightData.btnKeyColor[i] = keyColor;
                            this.Invalidate(m_KeyRect[i]);
							this.Invalidate(lastRect);
                        }
                        App.Main_Control.ca_Setting.currentProfileData.Save();

                        //send hid message #1 set per key
                        Main_Control.RunHIDMessage(Struct.Commdefines.WM_SET_PERKEY_COLOR, 0, 0);
                    }
                }
            }
            base.OnMouseUp(e);
        }

        /// <summary>
        /// Builds the rectangle spanned by two corners in any order; (50, 80) and (20, 100) give X
        /// 20, Y 80, width 30 and height 20.
        /// </summary>
        private Rectangle GetDrawRectangle(Point srcPt, Point tarPt)
        {
            return new Rectangle()
            {
                X = (srcPt.X < tarPt.X ? srcPt.X : tarPt.X),
                Y = (srcPt.Y < tarPt.Y ? srcPt.Y : tarPt.Y),
                Width = Math.Abs(tarPt.X - srcPt.X),
                Height = Math.Abs(tarPt.Y - srcPt.Y)
            };
        }
        #endregion

		#region "LightingPaint"
		/// <summary>
		/// base.OnPaint raises Paint, so the key colors are drawn first; the drag outline follows
		/// on top, then the color box and the nine circles are drawn with antialiasing.
		/// </summary>
		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);

			if (m_bRectButton)
			{
				Graphics g = e.Graphics;
				Rectangle currentRect = GetDrawRectangle(m_ptFirst, m_ptLast);
				g.DrawRectangle(pen, currentRect);
			}

			//AntiAlias
			Graphics Ani_graphics = e.Graphics;
			// Set after the drag outline is drawn, so only the color box and the circles are
			// smoothed.
			Ani_graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;

			//color rect
			Color currentColor = m_lightData.RectColor;
			SolidBrush Boxbrush = new SolidBrush(currentColor);
			// Radius 8; CreateRoundedRectanglePath rounds only the top two corners.
			FillRoundRectangle(Ani_graphics,Boxbrush,m_colorRect,8);

			//Color Circle
			Color nocirclecolor = System.Drawing.Color.FromArgb(128,128,128);
			SolidBrush Cbrush = new SolidBrush(nocirclecolor);
			string Plus1 = "+";
			System.Drawing.Font stringPlus1 = new System.Drawing.Font("Arial",17);//文本字型大小
			SolidBrush newB = new SolidBrush(System.Drawing.Color.FromArgb(162,162,162));
			StringFormat sf = new StringFormat();
			// Hidden circles are drawn as a gray disc with a plus sign whose offset depends on
			// CurrentResolution; the selected circle gets a white ring and the others a black one.
			for (int i = 0; i < 9 ; i++)
			{
				if (!m_lightData.ShowCircleColor[i])
				{
					Pen tmp_pen;
					if (i == m_lightData.iSelColor)
						tmp_pen = new Pen(System.Drawing.Color.FromArgb(255,255,255),3);
					else
						tmp_pen = new Pen(System.Drawing.Color.FromArgb(0,0,0),3);

					Ani_graphics.DrawEllipse(tmp_pen,m_BtnColor[i].X,m_BtnColor[i].Y,m_BtnColor[i].Width,m_BtnColor[i].Height);
					Ani_graphics.FillEllipse(Cbrush,m_BtnColor[i].X,m_BtnColor[i].Y,m_BtnColor[i].Width,m_BtnColor[i].Height);	
                    if (App.Struct.Commdefines.CurrentResolution)
						Ani_graphics.DrawString(Plus1,stringPlus1,newB,m_BtnColor[i].X+1,m_BtnColor[i].Y-1,sf);
                    else
					    Ani_graphics.DrawString(Plus1,stringPlus1,newB,m_BtnColor[i].X-1,m_BtnColor[i].Y-3,sf);
					tmp_pen.Dispose();
				}
				else
				{
					//Cal pixel of X and Y
					if (i == m_lightData.iSelColor)
					{
						Pen tmp_pen = new Pen(System.Drawing.Color.FromArgb(255,255,255),3);
						// The ring is drawn before the fill, so the fill covers the inner half of
						// the white ring.
						Ani_graphics.DrawArc(tmp_pen,m_BtnColor[i].X,m_BtnColor[i].Y,m_BtnColor[i].Width,m_BtnColor[i].Height,0,360);//float x,float y,float width,float height,float startAngle,float sweepAngle

						SolidBrush tmpBrush = new SolidBrush(m_lightData.CircleColor[i]);
						Ani_graphics.FillEllipse(tmpBrush,m_BtnColor[i].X,m_BtnColor[i].Y,m_BtnColor[i].Width,m_BtnColor[i].Height);			
						tmp_pen.Dispose();
						tmpBrush.Dispose();
					}
					else
					{
						// Here the fill comes first and the black outline is drawn on top, so the
						// full ring shows.
						Pen tmp_pen = new Pen(System.Drawing.Color.FromArgb(0,0,0),3);
						
						//Cal pixel of X and Y
						SolidBrush tmpBrush = new SolidBrush(m_lightData.CircleColor[i]);
						Ani_graphics.FillEllipse(tmpBrush,m_BtnColor[i].X,m_BtnColor[i].Y,m_BtnColor[i].Width,m_BtnColor[i].Height);
						Ani_graphics.DrawEllipse(tmp_pen,m_BtnColor[i].X,m_BtnColor[i].Y,m_BtnColor[i].Width,m_BtnColor[i].Height);
						tmp_pen.Dispose();
						tmpBrush.Dispose();
					}
				}
			}
			// Disposes only the objects created once per paint; the per-circle pens and brushes
			// are disposed inside the loop.
			Cbrush.Dispose();
			stringPlus1.Dispose();
			newB.Dispose();
			sf.Dispose();
			Boxbrush.Dispose();			
		}

		//Arc Color rectangle
		public static void FillRoundRectangle(Graphics g, Brush brush, Rectangle rect, int cornerRadius)
        {
            // The using block disposes the path after filling.
            using (System.Drawing.Drawing2D.GraphicsPath path = CreateRoundedRectanglePath(rect, cornerRadius))
            {
                g.FillPath(brush, path);
            }
        }

        /// <summary>
        /// Only the top two corners get arcs: cornerRadius is set to 0 before the bottom edge, so
        /// the bottom and left lines run to the corners. For rect (10, 10, 100, 40) and radius 8,
        /// the arcs sit in 16 by 16 boxes at (10, 10) and (94, 10), and the right edge drops
        /// straight to (110, 50).
        /// </summary>
        internal static System.Drawing.Drawing2D.GraphicsPath CreateRoundedRectanglePath(Rectangle rect, int cornerRadius)
        {
            System.Drawing.Drawing2D.GraphicsPath roundedRect = new System.Drawing.Drawing2D.GraphicsPath();
            roundedRect.AddArc(rect.X, rect.Y, cornerRadius * 2, cornerRadius * 2, 180, 90);
            roundedRect.AddLine(rect.X + cornerRadius, rect.Y, rect.Right - cornerRadius * 2, rect.Y);
            roundedRect.AddArc(rect.X + rect.Width - cornerRadius * 2, rect.Y, cornerRadius * 2, cornerRadius * 2, 270, 90);
            roundedRect.AddLine(rect.Right, rect.Y + cornerRadius * 2, rect.Right, rect.Y + rect.Height - cornerRadius * 2);
            // From here on the bottom and left edges use a radius of 0.
            cornerRadius = 0;
            roundedRect.AddLine(rect.Right - cornerRadius * 2, rect.Bottom, rect.X + cornerRadius * 2, rect.Bottom);
            roundedRect.AddLine(rect.X, rect.Bottom - cornerRadius * 2, rect.X, rect.Y + cornerRadius * 2);
            roundedRect.CloseFigure();
            return roundedRect;
        }

        /// <summary>
        /// Rounds all four corners with arcs in 2 * cornerRadius boxes; GraphicsPath joins each arc
        /// to the following line.
        /// </summary>
        internal static System.Drawing.Drawing2D.GraphicsPath CreateRoundedRectanglePath2(Rectangle rect, int cornerRadius)
        {
            System.Drawing.Drawing2D.GraphicsPath roundedRect = new System.Drawing.Drawing2D.GraphicsPath();
            roundedRect.AddArc(rect.X, rect.Y, cornerRadius * 2, cornerRadius * 2, 180, 90);
            roundedRect.AddLine(rect.X + cornerRadius, rect.Y, rect.Right - cornerRadius * 2, rect.Y);
            roundedRect.AddArc(rect.X + rect.Width - cornerRadius * 2, rect.Y, cornerRadius * 2, cornerRadius * 2, 270, 90);
            roundedRect.AddLine(rect.Right, rect.Y + cornerRadius * 2, rect.Right, rect.Y + rect.Height - cornerRadius * 2);
            roundedRect.AddArc(rect.X + rect.Width - cornerRadius * 2, rect.Y + rect.Height - cornerRadius * 2, cornerRadius * 2, cornerRadius * 2, 0, 90);
            roundedRect.AddLine(rect.Right - cornerRadius * 2, rect.Bottom, rect.X + cornerRadius * 2, rect.Bottom);
            roundedRect.AddArc(rect.X, rect.Bottom - cornerRadius * 2, cornerRadius * 2, cornerRadius * 2, 90, 90);
            roundedRect.AddLine(rect.X, rect.Bottom - cornerRadius * 2, rect.X, rect.Y + cornerRadius * 2);
            roundedRect.CloseFigure();
            return roundedRect;
        }
        #endregion

        /// <summary>
        /// Kills the Neon multimedia timer before releasing the designer container and the base
        /// control.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // The Neon multimedia timer calls back into this panel, so it must not outlive it.
            if (timerId != 0)
            {
                timeKillEvent(timerId);
                timerId = 0;
            }
            // components holds only the designer container created in InitializeComponent.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }
        #endregion
    }
}
