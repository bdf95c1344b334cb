/*
 * Shows a borderless popup that plays the animated image named by the LOADING node of the skin
 * XML. LoadSkin sizes the form and a picture box to that image, reads its frame count and starts a
 * 16 ms timer. On each tick the timer advances the shared frame index and repaints, and Pb_Paint
 * selects that frame and draws it. Red is both the background and the TransparencyKey, so red
 * areas are see-through.
 */
using Framewrok.Tools;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace Framewrok.Popup
{
    public class Loading : System.Windows.Forms.Form
    {
        PictureBox pb = new PictureBox();
        System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
        private IContainer components = null;

        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams pm = base.CreateParams;
                pm.ExStyle |= 0x80;
                return pm;

            }
        }

        private Bitmap bmpFrmNormal;

        private System.Drawing.Imaging.FrameDimension dimension;

        private int frameCount;
        /// <summary>
        /// indexToPaint is the frame Pb_Paint draws, and icnt counts frames since the last pause;
        /// both start at 0 and wrap at frameCount on the same tick.
        /// </summary>
        private int indexToPaint;
        private int icnt;

        public Loading()
        {
            InitializeComponent();
            SetStyle(ControlStyles.UserPaint | ControlStyles.SupportsTransparentBackColor
                | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer | ControlStyles.OptimizedDoubleBuffer, true);
            UpdateStyles();
            LoadSkin();
            this.Load += Loading_Load;
        }

        /// <summary>
        /// With frameCount 10, the tenth tick makes icnt 10, so the timer resets it and sleeps 500
        /// ms, and indexToPaint also wraps from 10 to 0. The sleep runs on the UI thread, so the
        /// form holds still for that time between loops.
        /// </summary>
        private void timer_Tick(object sender, EventArgs e)
        {
            indexToPaint++;
            icnt++;
            if (icnt >= frameCount)
            {
                icnt = 0;
                Thread.Sleep(500);
            }
            if (indexToPaint >= frameCount)
            {
                indexToPaint = 0;
            }
            pb.Refresh();
        }

        private void Pb_Paint(object sender, PaintEventArgs e)
        {
            // Clearing to red, the TransparencyKey color, lets any area the frame leaves uncovered
            // show through.
            e.Graphics.Clear(Color.Red);
            pb.Image.SelectActiveFrame(dimension, indexToPaint);
            e.Graphics.DrawImage(pb.Image, Point.Empty);
        }

        private void Loading_Load(object sender, EventArgs e)
        {
            this.ShowInTaskbar = false;
            this.CenterToScreen();
        }

        private void LoadSkin()
        {
            System.Xml.XmlDocument xmlSkin = FormFrame.ca_Setting.xmlSkin;

            string skinpath = Commdefines.SkinPath;
            bmpFrmNormal = PublicObj.GetImageFile("root/LOADING/NORMAL", xmlSkin, skinpath);

            this.TransparencyKey = Color.Red;
            this.BackColor = Color.Red;
            FormBorderStyle = FormBorderStyle.None;
            this.ClientSize = bmpFrmNormal.Size;
            this.Size = bmpFrmNormal.Size;

            pb.Size = bmpFrmNormal.Size;
            pb.Image = bmpFrmNormal;
            // Pb_Paint needs dimension and frameCount, so both are read from the image's first
            // listed frame dimension before the Paint handler and timer are attached.
            dimension = new System.Drawing.Imaging.FrameDimension(pb.Image.FrameDimensionsList[0]);

            frameCount = pb.Image.GetFrameCount(dimension);
            pb.Paint += Pb_Paint;
            
            timer.Interval = 16;
            timer.Tick += timer_Tick;
            timer.Start();
            this.Controls.Add(pb);


        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
                // The timer is not held in components, so it is disposed here. This happens only
                // when components exists, which InitializeComponent ensures.
                timer.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new Container();
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Text = "Loading";
        }
    }
}
