/*
 * Stores macros of key steps as XML, either as a standalone file whose top-level Macro element
 * holds the steps or, when SubNameInMode is set, as named Macro elements under Mode/Macros.
 * Assigning FullFilePathName loads the file or builds a fresh macro, and GetRoot and GetMacroRoot
 * locate the parent node and the current macro for every other method. Steps are Action elements
 * with KeyCode, Delay and IsKeyUp attributes, copied to and from a ListBox or an ArrayList of
 * MacroStep. The copy methods change the document only in memory; the file is written by Save,
 * which SetCreateID calls when Create builds a new element. OutputToArray packs the steps into a
 * byte buffer through KBHookTurnFwkey, and the other conversion methods translate between the two
 * key-code sets.
 */
using System;
using System.Collections;
using System.IO;
using System.Windows.Forms;
using System.Xml;

namespace App.Struct
{
    class MacroDocument : XmlDocument
    {
        #region Field

        /// <summary>
        /// Element name of one macro; GetMacroRoot and Create look up and create elements with this
        /// name.
        /// </summary>
        public const string DocTab = "Macro";
        /// <summary>
        /// Empty means the document itself is the macro file; otherwise macros live under
        /// Mode/Macros and this value picks the one whose NAME attribute matches. Set it before
        /// assigning FullFilePathName, because Create reads it.
        /// </summary>
        public string SubNameInMode = "";
        /// <summary>
        /// Count of bytes last written by OutputToArray; 0 when there was no macro root.
        /// </summary>
        public int macrolength;

        #endregion

        #region Property

        string fullFilePathName;

        public string FullFilePathName
        {
            get { return fullFilePathName; }
            set
            {
                // Stored before Load or Create because Create ends in SetCreateID, which saves to
                // this path, so a missing file is written at once.
                fullFilePathName = value;

                if (File.Exists(fullFilePathName))
                    Load(fullFilePathName);
                else
                {
                    Create();
                }
            }
        }

        #endregion

        #region Xml標準網格

        /// <summary>
        /// Detaches the current macro element from GetRoot, the same parent GetMacroRoot searches;
        /// nothing is saved.
        /// </summary>
        public void RemoveMacroNode()
        {
            var node = GetMacroRoot();
            if (node != null)
            {
                GetRoot().RemoveChild(node);
            }
        }

        /// <summary>
        /// Resets the current macro to an empty element with a fresh ID. With no SubNameInMode the
        /// whole document is cleared and rebuilt as a declaration plus one Macro element; otherwise
        /// only the matching element is replaced, so other named macros and the Mode tree stay.
        /// </summary>
        public void Create()
        {
            XmlElement node;
            if (string.IsNullOrEmpty(SubNameInMode))
                this.RemoveAll();
            else
            {
                XmlElement macroNode = GetMacroRoot();
                if (macroNode != null)
                {
                    GetRoot().RemoveChild(macroNode);
                }
            }

            node = GetMacroRoot(); // 取得節點，判斷表是否存成功


            // After the removal above this is null unless a second Macro element shares the same
            // NAME; that duplicate goes to the else branch, where RemoveAll strips its children
            // and attributes, NAME and ID included, and nothing is saved.
            if (node == null)//判斷表page是否存成功
            {

                XmlNode pointer = GetRoot();

                node = this.CreateElement(DocTab);

                pointer.AppendChild(node);

                // Only a standalone document gets the declaration; InsertBefore puts it ahead of
                // the new Macro element, the one node of the emptied document.
                if (pointer is XmlDocument) //new
                {
                    XmlDeclaration xmldecl = this.CreateXmlDeclaration("1.0", "UTF-8", "yes");
                    this.InsertBefore(xmldecl, node);
                }

                if (!string.IsNullOrEmpty(SubNameInMode))
                    node.SetAttribute("NAME", SubNameInMode);

                SetCreateID();
            }
            else//如果資料表page裡其他有資料,刪掉,當create時
                node.RemoveAll();
        }

        /// <summary>
        /// Returns the node that holds Macro elements: the document for an empty SubNameInMode,
        /// else the Macros child of the top-level Mode element, appended if absent. In the named
        /// case a Mode element must already exist, since its lookup result is used without a check.
        /// </summary>
        public XmlNode GetRoot()
        {
            XmlNode node;

            if (string.IsNullOrEmpty(SubNameInMode))
                node = this;
            else
            {
                var pNode = this.SelectSingleNode("Mode");
                node = pNode.SelectSingleNode("Macros");

                if (node == null)
                {
                    XmlElement _node = this.CreateElement("Macros");
                    pNode.AppendChild(_node);
                    node = _node;
                }
            }
            return node;
        }

        /// <summary>
        /// Finds the current macro: the first top-level Macro element, or the first Macro under
        /// GetRoot whose NAME equals SubNameInMode; null if none.
        /// </summary>
        public XmlElement GetMacroRoot()
        {

            XmlElement node = null;
            XmlNode pNode = GetRoot();

            if (string.IsNullOrEmpty(SubNameInMode))
            {
                node = (XmlElement)pNode.SelectSingleNode(DocTab);
            }
            else
            {
                var all = pNode.SelectNodes(DocTab);
                foreach (XmlElement _node in all)
                {
                    if (_node.GetAttribute("NAME") == SubNameInMode)
                    {
                        node = _node;
                        break;
                    }
                }
            }

            return node;
        }

        public void SetCreateID()
        {
            var node = GetMacroRoot();
            if (node != null)
            {
                // Masking with Int32.MaxValue clears the sign bit, so the ID stays non-negative
                // after TickCount has wrapped: -5 & 0x7FFFFFFF = 2147483643.
                Int32 val = Environment.TickCount & Int32.MaxValue;

                node.SetAttribute("ID", Convert.ToString(val));

                // Saving here is what makes Create write a new macro to disk.
                Save();
            }
        }

        public Int32 GetCreateID()
        {
            // 0 is returned when there is no macro root.
            Int32 rtn = 0;
            var node = GetMacroRoot();
            if (node != null)
            {
                rtn = PublicObj.GetXmlChildNodeAttributeInt(node, "ID");
            }
            return rtn;
        }

        public void Save()
        {
            // Saves only when the stored path has a file name part; with no path set, nothing is
            // written.
            string strFile = Path.GetFileNameWithoutExtension(fullFilePathName);
            if (!string.IsNullOrEmpty(strFile))
                Save(FullFilePathName);
        }



        #endregion

        #region Form and Xml - CopyFromListBox, RefreshKeyListBox, OutputToListBox

        /// <summary>
        /// Replaces the Action children of the current macro with one per ListBox item, each item
        /// cast to MacroStep; Convert.ToString writes the bool as True or False. A null list leads
        /// to the final Create, which empties the macro.
        /// </summary>
        public void CopyFromListBox(ListBox lb)
        {
            var node = GetMacroRoot();
            // A missing root is created first, so the steps of the list are still written.
            if (lb != null && node == null)
            {
                Create();
                node = GetMacroRoot();
            }
            if (lb != null && node != null)
            {
                XmlNode childElement = node.SelectSingleNode("Action");
                // Action children are removed one at a time, re-querying after each removal, so
                // children with other names are kept.
                while (childElement != null)
                {
                    node.RemoveChild(childElement);
                    childElement = node.SelectSingleNode("Action");
                }
                XmlElement newElem;
                foreach (MacroStep ms in lb.Items)
                {
                    newElem = this.CreateElement("Action");
                    newElem.SetAttribute("KeyCode", Convert.ToString(ms.map));
                    newElem.SetAttribute("Delay", Convert.ToString(ms.wDelay));
                    newElem.SetAttribute("IsKeyUp", Convert.ToString(ms.IsKeyUp));
                    node.AppendChild(newElem);
                }
            }
            else
                Create();
        }

        /// <summary>
        /// Fills the list with a single press of bymap: a key-down step then a key-up step, both
        /// with zero delay. The document is not touched.
        /// </summary>
        public void RefreshKeyAssignListBox(ListBox lb, byte bymap)
        {
            if (lb != null)
            {
                lb.Items.Clear();

                MacroStep keydown = new MacroStep();
                keydown.map = bymap;
                keydown.wDelay = 0;
                keydown.IsKeyUp = false;
                lb.Items.Add( keydown);

                MacroStep keyup = new MacroStep();
                keyup.map = bymap;
                keyup.wDelay = 0;
                keyup.IsKeyUp = true;
                lb.Items.Add(keyup);
            }
        }

        public void OutputToListBox(ListBox lb)
        {
            var node = GetMacroRoot();

            if (lb != null)
            {
                lb.Items.Clear();
                MacroStep stp;
                // Every child is treated as an action; with no macro root the list stays empty.
                if (node == null)
                    return;
                // Each KeyCode is narrowed to a byte, keeping only its low eight bits.
                foreach (XmlElement subElem in node.ChildNodes)
                {
                    stp = new MacroStep();
                    stp.map = (byte)PublicObj.GetXmlChildNodeAttributeInt(subElem, "KeyCode");
                    stp.wDelay = PublicObj.GetXmlChildNodeAttributeInt(subElem, "Delay");
                    stp.IsKeyUp = PublicObj.GetXmlChildNodeValueBool(subElem, "IsKeyUp");
                    lb.Items.Add(stp);
                }
            }
        }

        /// <summary>
        /// Builds MacroStep objects from the current macro's children in document order, or an
        /// empty list with no macro root; IsSameArrayList compares against this list.
        /// </summary>
        public ArrayList OutputToArrayList()
        {
            ArrayList rtnList = new ArrayList();
            var node = GetMacroRoot();

            if (node != null)
            {
                MacroStep stp;
                foreach (XmlElement subElem in node.ChildNodes)
                {
                    stp = new MacroStep();
                    stp.map = (byte)PublicObj.GetXmlChildNodeAttributeInt(subElem, "KeyCode");
                    stp.wDelay = PublicObj.GetXmlChildNodeAttributeInt(subElem, "Delay");
                    stp.IsKeyUp = PublicObj.GetXmlChildNodeValueBool(subElem, "IsKeyUp");
                    rtnList.Add(stp);
                }
            }

            return rtnList;
        }

        /// <summary>
        /// Builds the same list as OutputToArrayList, step for step.
        /// </summary>
        public ArrayList OutputToArrayListKBhook()
        {
            ArrayList rtnList = new ArrayList();
            var node = GetMacroRoot();

            if (node != null)
            {
                MacroStep stp;
                foreach (XmlElement subElem in node.ChildNodes)
                {
                    stp = new MacroStep();
                    stp.map = (byte)PublicObj.GetXmlChildNodeAttributeInt(subElem, "KeyCode");
                    stp.wDelay = PublicObj.GetXmlChildNodeAttributeInt(subElem, "Delay");
                    stp.IsKeyUp = PublicObj.GetXmlChildNodeValueBool(subElem, "IsKeyUp");
                    rtnList.Add(stp);
                }
            }

            return rtnList;
        }

        public void CopyFormArrayList(ArrayList stepList)
        {
            var node = GetMacroRoot();
            // As in CopyFromListBox, a missing root is created first so the steps are always
            // written when the list is non-null.
            if (node == null)
            {
                Create();
                node = GetMacroRoot();
            }

            // With a null list nothing changes here, unlike CopyFromListBox, which then empties
            // the macro.
            if (stepList != null && node != null)
            {
                XmlNode childElement = node.SelectSingleNode("Action");
                while (childElement != null)
                {
                    node.RemoveChild(childElement);
                    childElement = node.SelectSingleNode("Action");
                }
                XmlElement newElem;
                foreach (MacroStep ms in stepList)
                {
                    newElem = this.CreateElement("Action");
                    newElem.SetAttribute("KeyCode", Convert.ToString(ms.map));
                    newElem.SetAttribute("Delay", Convert.ToString(ms.wDelay));
                    newElem.SetAttribute("IsKeyUp", Convert.ToString(ms.IsKeyUp));
                    node.AppendChild(newElem);
                }
            }
        }

        /// <summary>
        /// Compares the stored steps with stepList by position on map, wDelay and IsKeyUp; a
        /// different count is false at once, e.g. two stored steps against three given. stepList
        /// must not be null and its items must be MacroStep.
        /// </summary>
        public bool IsSameArrayList(ArrayList stepList)
        {
            bool same = true;

            ArrayList ChkList = OutputToArrayList();
            if (ChkList.Count == stepList.Count)
            {
                MacroStep chkData, stepData;
                for (int i = 0; i < ChkList.Count; i++)
                {
                    chkData = (MacroStep)ChkList[i];
                    stepData = (MacroStep)stepList[i];

                    if (chkData.map != stepData.map
                        || chkData.wDelay != stepData.wDelay
                        || chkData.IsKeyUp != stepData.IsKeyUp)
                    {
                        same = false;
                        break;
                    }
                }
            }
            else
                same = false;

            return same;
        }

        /// <summary>
        /// Writes one byte per step with a non-zero KeyCode into content, which must have room for
        /// all of them, and returns that count, also kept in macrolength. Steps with KeyCode 0 add
        /// no byte.
        /// </summary>
        public int OutputToArray(byte[] content)
        {
            XmlElement node = GetMacroRoot();
            if (node == null)
                return macrolength = 0;
            MacroStep stp;
            int map;
            int n = 0;
            foreach (XmlElement subElem in node.ChildNodes)
            {
                stp = new MacroStep();
                stp.map = (byte)PublicObj.GetXmlChildNodeAttributeInt(subElem, "KeyCode");

                stp.IsKeyUp = PublicObj.GetXmlChildNodeValueBool(subElem, "IsKeyUp");
                if (stp.map != 0)
                {
                    // The stored hook code is converted; for example 0xA4 on key-up gives 242, and
                    // the cast below keeps the low eight bits.
                    map = KBHookTurnFwkey(stp.map, stp.IsKeyUp);

                    content[n] = (byte)map;

                    // Key-up sets the top bit unless the code is one of the two scroll codes. Up
                    // codes from the explicit table already carry it (242 stays 242); a code below
                    // 128 from VKToFWCode gains 128, so 4 becomes 132.
                    if (stp.IsKeyUp && map != 126 && map != 254)
                        content[n] |= 0x80;
                    n++;
                }
                if (stp.map == 0)
                {
                    stp.wDelay = PublicObj.GetXmlChildNodeAttributeInt(subElem, "Delay");
                }
            }
            macrolength = n;
            return macrolength;
        }

        /// <summary>
        /// Maps codes 112–124 and 126 and their up forms 240–252 and 254 to fixed hook bytes; down
        /// and up give the same byte, e.g. 121 and 249 both give 0xF1, and both scroll codes give
        /// 0xF3. FwkeyTurnKBHook_IsKeyup recovers the direction. Other values go through
        /// FWCodeToVK, cut to a byte.
        /// </summary>
        public byte FwkeyTurnKBHook(int fwmap)
        {
            byte map;
            if (fwmap == 120 || fwmap == 248)//左鍵
                map = 0xf0;
            else if (fwmap == 121 || fwmap == 249)//右鍵
                map = 0xf1;
            else if (fwmap == 122 || fwmap == 250)//中鍵
                map = 0xf2;
            else if (fwmap == 123 || fwmap == 251)//上一頁
                map = 0xf4;
            else if (fwmap == 124 || fwmap == 252)//下一頁
                map = 0xf5;
            else if (fwmap == 126)//滾輪下
                map = 0xf3;
            else if (fwmap == 254)//滾輪上
                map = 0xf3;
            else if (fwmap == 114 || fwmap == 242)
                map = 0xa4;
            else if (fwmap == 112 || fwmap == 240)
                map = 0xa2;
            else if (fwmap == 113 || fwmap == 241)
                map = 0xa0;
            else if (fwmap == 115 || fwmap == 243)
                map = 0x5b;
            else if (fwmap == 118 || fwmap == 246)
                map = 0xa5;
            else if (fwmap == 116 || fwmap == 244)
                map = 0xa3;
            else if (fwmap == 117 || fwmap == 245)
                map = 0xa1;
            else if (fwmap == 119 || fwmap == 247)
                map = 0x5C;
            else
            {
                fwmap = Framewrok.Tools.KBHook.FWCodeToVK(fwmap);

                map = (byte)fwmap;
            }

            return map;
        }

        /// <summary>
        /// Decides key-up for a code: 240–252 and 254 are up, 112–124 and 126 down. Any other code
        /// is up when it is 128 or 129 above mapj: 132 with mapj 4 or 3 is up, with mapj 5 down.
        /// </summary>
        public bool FwkeyTurnKBHook_IsKeyup(byte fwmap, byte mapj)
        {
            bool IsKeyUp;
            if (fwmap == 120)//左鍵
                IsKeyUp = false;
            else if (fwmap == 248)//左鍵
                IsKeyUp = true;
            else if (fwmap == 121)//右鍵
                IsKeyUp = false;
            else if (fwmap == 249)//右鍵
                IsKeyUp = true;
            else if (fwmap == 122)//中鍵
                IsKeyUp = false;
            else if (fwmap == 250)//中鍵
                IsKeyUp = true;
            else if (fwmap == 123)//上一頁
                IsKeyUp = false;
            else if (fwmap == 251)//上一頁
                IsKeyUp = true;
            else if (fwmap == 124)//下一頁
                IsKeyUp = false;
            else if (fwmap == 252)//下一頁
                IsKeyUp = true;
            else if (fwmap == 126)//滾輪下
                IsKeyUp = false;
            else if (fwmap == 254)//滾輪上
                IsKeyUp = true;
            else if (fwmap == 114)
                IsKeyUp = false;
            else if (fwmap == 242)
                IsKeyUp = true;
            else if (fwmap == 112)
                IsKeyUp = false;
            else if (fwmap == 240)
                IsKeyUp = true;
            else if (fwmap == 113)
                IsKeyUp = false;
            else if (fwmap == 241)
                IsKeyUp = true;
            else if (fwmap == 115)
                IsKeyUp = false;
            else if (fwmap == 243)
                IsKeyUp = true;
            else if (fwmap == 118)
                IsKeyUp = false;
            else if (fwmap == 246)
                IsKeyUp = true;
            else if (fwmap == 116)
                IsKeyUp = false;
            else if (fwmap == 244)
                IsKeyUp = true;
            else if (fwmap == 117)
                IsKeyUp = false;
            else if (fwmap == 245)
                IsKeyUp = true;
            else if (fwmap == 119)
                IsKeyUp = false;
            else if (fwmap == 247)
                IsKeyUp = true;
            else
            {
                if (fwmap - 128 == mapj || fwmap - 129 == mapj)
                    IsKeyUp = true;
                else
                    IsKeyUp = false;
            }

            return IsKeyUp;
        }

        #region 鍵碼轉換

        /// <summary>
        /// Inverse of FwkeyTurnKBHook for the hook bytes it lists: 0xF0–0xF5, 0xA4, 0xA2, 0xA0 and
        /// 0x5B get a down or up code by IsKeyup, e.g. 0xF1 gives 249 when up, matching 249 → 0xF1
        /// there. Every other byte goes to VKToFWCode without IsKeyup; OutputToArray adds the up
        /// bit afterwards.
        /// </summary>
        public int KBHookTurnFwkey(byte map, bool IsKeyup)
        {
            int fwmap = 0;
            if (map == 0xf0)//左鍵
                fwmap = IsKeyup ? 248 : 120;
            else if (map == 0xf1)//右鍵
                fwmap = IsKeyup ? 249 : 121;
            else if (map == 0xf2)//中鍵
                fwmap = IsKeyup ? 250 : 122;
            else if (map == 0xf4)//上一頁
                fwmap = IsKeyup ? 251 : 123;
            else if (map == 0xf5)//下一頁
                fwmap = IsKeyup ? 252 : 124;
            else if (map == 0xf3)//滾輪
                fwmap = IsKeyup ? 254 : 126;
            else if (map == 0xa4)
                fwmap = IsKeyup ? 242 : 114;
            else if (map == 0xa2)
                fwmap = IsKeyup ? 240 : 112;
            else if (map == 0xa0)
                fwmap = IsKeyup ? 241 : 113;
            else if (map == 0x5b)
                fwmap = IsKeyup ? 243 : 115;
            else
                fwmap = Framewrok.Tools.KBHook.VKToFWCode(map);
            return fwmap;
        }

        /// <summary>
        /// Names the codes the conversion methods use as literals; each Up member is its Down
        /// member plus 0x80, e.g. 0x78 + 0x80 = 0xF8.
        /// </summary>
        public enum FWMacroKeyCode : int
        {
            LeftClick_Down = 0x78,//120
            LeftClick_Up = 0xF8,//248

            RightClick_Down = 0x79,//121
            RightClick_Up = 0xF9,//249

            ScrollClick_Down = 0x7A,//122
            ScrollClick_Up = 0xFA,//250

            Back_Down = 0x7B,//123
            Back_Up = 0xFB,//251

            Foward_Down = 0x7C,//124
            Foward_Up = 0xFC,//252

            ScrollDown = 0x7E,//126
            ScrollUp = 0xFE,//254

            LCtrlDown = 0x70,//112
            LCtrlUP = 0xF0,//240

            LShiftDown = 0x71,//113
            LShiftUP = 0xF1,//241

            LAltDown = 0x72,//114
            LAltUP = 0xF2,//242

            LWinDown = 0x73,//115
            LWinUP = 0xF3,//243

            RCtrlDown = 0x74,//116
            RCtrlUP = 0xF4,//244

            RShiftDown = 0x75,//117
            RShiftUP = 0xF5,//245

            RAltDown = 0x76,//118
            RAltUP = 0xF6,//246

            RWinDown = 0x77,//119
            RWinUP = 0xF7//247
        }
        #endregion


        #endregion
    }
}
