/*
 * Shows a borderless dialog skinned from the NODEVICE_DLG entries of the skin and button XML, with
 * a close button and a minimize button that share one click handler. Closing sets DialogResult to
 * Cancel, and minimizing only changes WindowState. Dragging with the left button inside the top 60
 * pixels moves the window from a grab point recorded on the first move event.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Framewrok.Tools;

namespace Framewrok.Popup
{
    public class NoDeviceDlg : System.Windows.Forms.Form
    {
        const int WS_MINIMIZEBOX = 0x00020000;
        /// <summary>
        /// Adds the WS_MINIMIZEBOX bit to the window style the base form builds for this borderless
        /// window.
        /// </summary>
        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams cp = base.CreateParams;
                cp.Style = cp.Style | WS_MINIMIZEBOX;
                return cp;
            }
        }
        private int firstMouseX = 0;    //최초에 눌린 마우스의 x좌표
        private int firstMouseY = 0;    //최초에 눌린 마우스의 y좌표
        private bool isFirst = true;    //최초로 클릭을 한 상태인지
        /// <summary>
        /// toBlock flips on every drag move after the grab, so only every second move changes
        /// Location. It is never reset, so its parity carries over from one drag to the next.
        /// </summary>
        private bool toBlock = true;

        private BitmapBtn m_CloseBtn = new BitmapBtn();
        private BitmapBtn m_MiniBtn = new BitmapBtn();

        private IContainer components = null;

        public NoDeviceDlg()
        {
            InitializeComponent();
            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
            UpdateStyles();
            // The Icon constructor throws if the file is missing from Commdefines.CurrentFolder,
            // and then the dialog is never built.
            this.Icon = new Icon(Framewrok.Commdefines.CurrentFolder + "QPad.ico");
            LoadSkin();
            this.MouseMove += new MouseEventHandler(Control_MouseMove);
        }

        private void LoadSkin()
        {
            Bitmap bmpControlNormal;

            System.Xml.XmlDocument xmlSkin = FormFrame.ca_Setting.xmlSkin, xmlbtn = FormFrame.ca_Setting.xmlBtn;
            string skinpath = Commdefines.SkinPath;

            bmpControlNormal = PublicObj.GetImageFile("root/NODEVICE_DLG/NORMAL", xmlSkin, skinpath);

            BitmapRegion.CreateControlRegion(this, bmpControlNormal);
            // This single ButtonInfo, with only the normal image set, is shared by both buttons.
            // InitBtn picks each button by its key under the NODEVICE_DLG node, and clicks come
            // back to Btn_MouseClick.
            ButtonInfo popupbtn = new ButtonInfo(bmpControlNormal, null, null, null, null, null);

            popupbtn.xmlNode = xmlbtn.SelectSingleNode("root/NODEVICE_DLG");
            popupbtn.clickCallback = new MouseEventHandler(this.Btn_MouseClick);
            popupbtn.parent = this;

            m_CloseBtn.InitBtn(popupbtn, this, "BUTTON_CLOSE");
            m_MiniBtn.InitBtn(popupbtn, this, "BUTTON_MINI");
        }

        private void Btn_MouseClick(object sender, MouseEventArgs e)
        {
            if (sender == m_CloseBtn)
            {
                this.DialogResult = DialogResult.Cancel;
                Close();
            }
            else if (sender == m_MiniBtn)
            {
                WindowState = FormWindowState.Minimized;
            }
        }

        private void Control_MouseMove( object sender, MouseEventArgs e )
        {
            // For example, a first left-button move at (100,20) records the grab point, and a
            // later applied move at (112,25) shifts the form by (12,5). Releasing the button or
            // moving to y 60 or below sets isFirst again, so the next drag records a new grab
            // point.
            if(e.Button == MouseButtons.Left && e.Y<60)
            {
                if (isFirst)
                {
                    isFirst = false;
                    firstMouseX = e.X;
                    firstMouseY = e.Y;
                }
                else
                {
                    if (toBlock == false)
                    {
                        Location = new Point(Location.X + e.X - firstMouseX, Location.Y + e.Y - firstMouseY);
                    }
                    toBlock = !toBlock;
                }
            }
            else isFirst = true;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new Container();
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(800, 450);
            this.Text = "NoDeviceDlg";
        }
    }
}
