using System.Drawing;
using System.Windows.Forms;

namespace App.Tools
{
    /// <summary>
    /// The same skinned scroll bar, for the macro step list: its row step is MacroPanel.CntList.
    /// </summary>
    public class ScrollbarMacroList : CustomScrollbar
    {
        public ScrollbarMacroList(Control parent, Rectangle area, Bitmap up, Bitmap down, Bitmap thumb)
            : base(parent, area, up, down, thumb)
        {
        }

        protected override int RowStep
        {
            get { return App.MacroPanel.CntList; }
        }
    }
}
