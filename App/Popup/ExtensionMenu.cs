/*
 * Builds and wraps a styled drop-down menu whose item labels come from the shared settings XML.
 * InitMenu creates the inner DropDownMenu, subscribes to a global click event, and fills the
 * items. Until InitMenu runs the inner menu is null, so the position, visibility, selection and
 * Click members can only be used after it. Changing IsDisabled rebuilds the list, and when
 * disabled the list is left empty.
 */
using System;
using System.Windows.Forms;
using App.Tools;
using System.Drawing;

namespace App.Popup
{
    /// <summary>부속 DropDownMenu 생성</summary>
    public class ExtensionMenu
    {
        /// <summary>
        /// The wrapped menu; every forwarding property and the Click event read or write this
        /// instance.
        /// </summary>
        private DropDownMenu ddmMenuSelect = null;
        /// <summary>
        /// When true, InitItem skips every item, leaving an empty, hidden menu.
        /// </summary>
        private Boolean isDisabled = false;

        /// <summary>부모 컨트롤을 설정한다.</summary>
        public Control Parent = null;

        /// <summary>메뉴 클릭 이벤트핸들러 설정</summary>
        public event EventHandler Click { add { ddmMenuSelect.Click += value; } remove { ddmMenuSelect.Click -= value; } }

        /// <summary>표시할 메뉴 열 번호를 변경 또는 선택된 열 번호를 반환</summary>
        public int Left { get { return ddmMenuSelect.Left; } set { ddmMenuSelect.Left = value; } }
        /// <summary>표시할 메뉴 행 번호를 변경 또는 선택된 행 번호를 반환</summary>
        public int Top { get { return ddmMenuSelect.Top; } set { ddmMenuSelect.Top = value; } }
        /// <summary>메뉴 표시 여부를 설정 또는 반환</summary>
        public Boolean Visible { get { return ddmMenuSelect.Visible; } set { ddmMenuSelect.Visible = value; } }
        /// <summary>항목 비활성화 여부 설정 또는 반환</summary>
        public Boolean IsDisabled { get { return isDisabled; } set { if (isDisabled != value) { isDisabled = value; InitItem(); } } }
        /// <summary>선택된 항목 인덱스 설정 또는 반환</summary>
        public Int32 SelectedItemIndex { get { return ddmMenuSelect.SelectedItemIndex; } set { ddmMenuSelect.SelectedItemIndex = value; } }
        /// <summary>선택된 항목 객체를 반환</summary>
        public Object SelectedItemObj { get { return ddmMenuSelect.SelectedItemObj; } }

        /// <summary>
        /// 드롭다운 메뉴 초기화
        /// </summary>
        /// <param name="pParent">부모 클래스를 설정한다. Null은 외부 컨트롤을 의미한다.</param>
        /// <param name="rectPos">메뉴 위치 및 크기</param>
        /// <param name="FontName">폰트이름</param>
        /// <param name="FontSize">폰트크기</param>
        public void InitMenu(Control pParent, Rectangle rectPos, FontFamily FontName, Int32 FontSize)
        {
            // Builds the font once and passes it to whichever constructor is chosen below.
            Font f = new Font(FontName, FontSize, FontStyle.Regular);

            // A null parent selects the constructor overload without a parent control; both
            // branches otherwise pass the same colors and the same two numeric arguments.
            if (pParent == null)
                ddmMenuSelect = new DropDownMenu
                    (
                        rectPos,
                        Color.FromArgb(37, 35, 48),
                        Color.FromArgb(255, 255, 255),
                        f,
                        19,
                        10
                    );
            else
                ddmMenuSelect = new DropDownMenu
                (
                    pParent, 
                    rectPos,
                    Color.FromArgb(37, 35, 48),
                    Color.FromArgb(255, 255, 255),
                    f,
                    19,
                    10
                );

            // Each call to InitMenu adds another handler to this shared event.
            Main_Control.ClickAutoEvent += ClickAutoEvent;

            // Runs last because it needs both the created menu and the current isDisabled value.
            InitItem();
        }

        private void InitItem()
        {
            // Clearing first keeps a rebuild from IsDisabled from duplicating items.
            ddmMenuSelect.Items.Clear();
            System.Xml.XmlDocument xmlResource = Main_Control.ca_Setting.xmlString;
            // Labels are the inner text of child nodes under root/EXTENSION, so the six item
            // labels follow the loaded settings text.
            System.Xml.XmlNode xmlScript = xmlResource.SelectSingleNode("root/EXTENSION");
            System.Xml.XmlNode xmlResult;

            if (!isDisabled)
            {
                xmlResult = xmlScript.SelectSingleNode("NEW");
                // Each item stores its MenuIndex as an integer, here NewMenu as 0, up to
                // DefaultMenu as 5.
                ddmMenuSelect.Items.Add(new ListItem(xmlResult.InnerText, (Int32)MenuIndex.NewMenu));
            }

            if (!isDisabled)
            {
                xmlResult = xmlScript.SelectSingleNode("CUT");
                ddmMenuSelect.Items.Add(new ListItem(xmlResult.InnerText, (Int32)MenuIndex.CutMenu));
            }

            if (!isDisabled)
            {
                xmlResult = xmlScript.SelectSingleNode("COPY");
                ddmMenuSelect.Items.Add(new ListItem(xmlResult.InnerText, (Int32)MenuIndex.CopyMenu));
            }

            if (!isDisabled)
            {
                xmlResult = xmlScript.SelectSingleNode("IMPORT");
                ddmMenuSelect.Items.Add(new ListItem(xmlResult.InnerText, (Int32)MenuIndex.Import));
            }

            if (!isDisabled)
            {
                xmlResult = xmlScript.SelectSingleNode("EXPORT");
                ddmMenuSelect.Items.Add(new ListItem(xmlResult.InnerText, (Int32)MenuIndex.Export));
            }

            if (!isDisabled)
            {
                xmlResult = xmlScript.SelectSingleNode("DEFAULT");
                ddmMenuSelect.Items.Add(new ListItem(xmlResult.InnerText, (Int32)MenuIndex.DefaultMenu));
            }

            Int32 intTotalItemCount = ddmMenuSelect.Items.Count;

            // Visible rows are capped at 17; with six items ShowItemCount is 6, and when disabled
            // it is 0.
            if (intTotalItemCount <= 17)
                ddmMenuSelect.ShowItemCount = intTotalItemCount;
            else
                ddmMenuSelect.ShowItemCount = 17;

            // A rebuild always leaves the menu hidden, including one triggered through IsDisabled
            // while the menu is showing.
            ddmMenuSelect.Visible = false;
        }

        /// <summary>
        /// Hides the menu on any click reported through the shared event.
        /// </summary>
        private void ClickAutoEvent(Object sender, EventArgs e)
        {
            // 드롭다운 메뉴 자동 숨김
            if (ddmMenuSelect.Visible)
                ddmMenuSelect.Visible = false;
        }

        /// <summary>메뉴 인덱스</summary>
        public enum MenuIndex
        {
            /// <summary>
            /// The implicit values 0 to 5 are the integers stored in the items, so reordering
            /// members changes what each item carries.
            /// </summary>
            NewMenu,
            CutMenu,
            CopyMenu,
            Import,
            Export,
            DefaultMenu
        }
    }
}
