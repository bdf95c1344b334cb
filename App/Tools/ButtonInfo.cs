/*
 * Carries what InitBtn needs for one button: full-skin bitmaps for each state, cut at the button's
 * rectangle, an optional mask, and the XML node plus btnStr naming the element that holds the
 * rectangle. It also holds the default parent, the click handlers, and separate offsets for the
 * picture cut and for placement. One instance can be shared, since each InitBtn overload taking a
 * string overwrites btnStr.
 */
using System.Windows.Forms;
using System.Drawing;
using System.Xml;

namespace App.Tools
{
    /**
     * 按鈕信息
     */
    public class ButtonInfo
    {
        public Bitmap bmpNormal;
        public Bitmap bmpOver;
        public Bitmap bmpDown;
        public Bitmap bmpDisable;
        public Bitmap bmpSelected;
        public Bitmap bmpMask;
        public XmlNode xmlNode;
        public Control parent;
        public string btnStr;//用于加载显示效果Pic,及目标在Btn整图基础上的偏移位置，以及用来读Font
        public bool bTransparentBG;
        public MouseEventHandler clickCallback;
        public MouseEventHandler doubleClickCallback;//程序示例中，对界面没有可能会发生鼠标点击事件的直接指定了MouseClick=""callback；而DoubleClick如果也指定的话，那么MouseClick也能一起指定了。原先没有用特别指定哪个时，MouseDoubleClick是直接调用MouseClick的回调的，加入了Double回调之后什么都不用改了。

        /// <summary>
        /// offsetPicPos moves the cut inside the skin bitmaps; offsetPos moves where the control is
        /// placed.
        /// </summary>
        public Point offsetPicPos = new Point(0, 0);
        public Point offsetPos = new Point(0, 0);
        public ButtonInfo()
        {
            //整个全局都影响不大，先所有默认全局不透项，在Act insert I主机界面设置为透明
            bTransparentBG = false;
        }
        public ButtonInfo(Bitmap _pMain,
            Bitmap _pOver,
            Bitmap _pDown,
            Bitmap _pDisable,
            Bitmap _pSelected, Bitmap _pMask)
        {
            // bTransparentBG stays false here, its default, as in the other constructor.
            SetBmp(_pMain, _pOver, _pDown, _pDisable, _pSelected, _pMask);
        }

        public void SetBmp(Bitmap _pMain,
            Bitmap _pOver,
            Bitmap _pDown,
            Bitmap _pDisable,
            Bitmap _pSelected, Bitmap _pMask)
        {
            bmpNormal = _pMain;
            bmpOver = _pOver;
            bmpDown = _pDown;
            bmpDisable = _pDisable;
            bmpMask = _pMask;
            bmpSelected = _pSelected;
        }
    }
}
