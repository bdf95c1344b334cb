/*
 * Keeps one macro as an XML element whose Action children each hold a key code, a delay and a
 * key-up flag. It moves that macro between the XML, Windows Forms list boxes, ArrayLists of
 * MacroStep and a byte buffer for the device. When SubNameInMode is empty, the document itself
 * holds a single Macro element; otherwise macros live under Mode/Macros and are told apart by
 * their NAME attribute. GetRoot and GetMacroRoot resolve that location for the other methods.
 * Setting FullFilePathName loads the file or creates a fresh macro, so it has to happen before the
 * other calls.
 */
using System;
using System.IO;
using System.Collections;
using System.Xml;
using Framewrok.Tools;
using System.Windows.Forms;

namespace Framewrok.Hid.Struct_MQ0G3
{
    internal class MacroDocument_MQ0G3 : XmlDocument
    {
        #region 自定義撠訫
        /// <summary>
        /// These are the codes written into the device buffer. ScrollDown is the one code that
        /// OutputToArray never marks with the key-up bit.
        /// </summary>
        public enum FWMacroKeyCode
        {
            LeftClick_Down = 0XF1,
            RightClick_Down = 0XF2,
            ScrollClick_Down = 0XF0,
            Back_Down = 0XF3,
            Foward_Down = 0XF4,
            ScrollDown = 126
        }
        #endregion

        #region preivate/public field
        public const String DocTab = "Macro";
        /// <summary>
        /// Byte count from the last OutputToArray call; it is zero when no macro element exists.
        /// </summary>
        public int macrolength = 0;
        #endregion

        #region 額外方法
        public String SubNameInMode = "";
        /// <summary>
        /// The setter has side effects. An existing file is loaded and replaces the whole document;
        /// a missing path triggers Create, which builds a new macro element and saves it to this
        /// path.
        /// </summary>
        public String FullFilePathName
        {
            get
            {
                return fullFilePathName;
            }
            set
            {
                fullFilePathName = value;
                if (File.Exists(fullFilePathName))
                    Load(fullFilePathName);
                else
                {
                    Create();
                }
            }
        }

        /// <summary>
        /// Detaches the current macro element from its parent, and does nothing when no element
        /// matches.
        /// </summary>
        public void RemoveMacroNode()
        {
            XmlElement rootNode = GetMacroRoot();
            if (rootNode != null)
            {
                XmlNode father = GetRoot();
                father.RemoveChild(rootNode);
            }
        }

        /// <summary>
        /// Discards the current macro and starts a blank one. With no SubNameInMode the whole
        /// document is cleared; otherwise only the matching named element is removed, and sibling
        /// macros stay. Because the element is removed first, GetMacroRoot below normally finds
        /// nothing, so the new element gets a NAME, a fresh ID and a save. The else branch, which
        /// only empties an element, is reached when a second element with the same NAME remained.
        /// </summary>
        public void Create()
        {
            if (String.IsNullOrEmpty(SubNameInMode))
                RemoveAll();
            else
            {
                XmlElement existN = GetMacroRoot();
                if (existN != null)
                {
                    GetRoot().RemoveChild(existN);
                }
            }
            XmlElement rootNode = GetMacroRoot();
            if (rootNode == null)
            {
                XmlNode father = GetRoot();
                rootNode = CreateElement(DocTab);
                father.AppendChild(rootNode);
                // InsertBefore on the document needs rootNode to be a direct child of it. That
                // holds only when the parent is the document itself, so a macro nested under
                // Mode/Macros gets no declaration.
                if (father is XmlDocument)
                {
                    XmlDeclaration xmldecl = CreateXmlDeclaration("1.0", "UTF-8", "yes");
                    InsertBefore(xmldecl, rootNode);
                }
                if (!String.IsNullOrEmpty(SubNameInMode))
                    rootNode.SetAttribute("NAME", SubNameInMode);
                SetCreateID();
            }
            else
                rootNode.RemoveAll();
        }

        /// <summary>
        /// Returns the parent under which macro elements live. In named mode it needs a top-level
        /// Mode element; without one, ModeNode is null and the next call throws
        /// NullReferenceException. It creates Mode/Macros on demand, so even a lookup can modify
        /// the document.
        /// </summary>
        public XmlNode GetRoot()
        {
            XmlNode rootNode;
            if (String.IsNullOrEmpty(SubNameInMode))
                rootNode = this;
            else
            {
                XmlNode ModeNode = SelectSingleNode("Mode");
                rootNode = ModeNode.SelectSingleNode("Macros");
                if (rootNode == null)
                {
                    XmlElement createNode = CreateElement("Macros");
                    ModeNode.AppendChild(createNode);
                    rootNode = createNode;
                }
            }
            return rootNode;
        }

        /// <summary>
        /// With no SubNameInMode, it uses the first Macro child of the document. Otherwise it uses
        /// the first Macro under Macros whose NAME equals SubNameInMode. It returns null when
        /// nothing matches.
        /// </summary>
        public XmlElement GetMacroRoot()
        {
            XmlElement macroN = null;
            XmlNode root = GetRoot();
            if (String.IsNullOrEmpty(SubNameInMode))
            {
                macroN = (XmlElement)root.SelectSingleNode(DocTab);
            }
            else
            {
                XmlNodeList macrolist = root.SelectNodes(DocTab);
                foreach (XmlElement macroE in macrolist)
                {
                    if (macroE.GetAttribute("NAME") == SubNameInMode)
                    {
                        macroN = macroE;
                        break;
                    }
                }
            }
            return macroN;
        }

        public void SetCreateID()
        {
            XmlElement macroRoot = GetMacroRoot();
            if (macroRoot != null)
            {
                // TickCount goes negative after long uptime, and masking off the sign bit keeps
                // the ID non-negative. For example, -5 (0xFFFFFFFB) becomes 0x7FFFFFFB, which is
                // 2147483643.
                int id = Environment.TickCount & Int32.MaxValue;
                macroRoot.SetAttribute("ID", Convert.ToString(id));
                // Saving here means that creating a new macro element writes the file right away.
                Save();
            }
        }

        /// <summary>
        /// Returns 0 when no macro element exists; otherwise it returns the value PublicObj reads
        /// from the ID attribute.
        /// </summary>
        public int GetCreateID()
        {
            int id = 0;
            XmlElement macroRoot = GetMacroRoot();
            if (macroRoot != null)
            {
                id = PublicObj.GetXmlChildNodeAttributeInt(macroRoot, "ID");
            }
            return id;
        }

        /// <summary>
        /// Skips saving when the path has no file-name part, for example while fullFilePathName is
        /// still null or when the path ends in a separator.
        /// </summary>
        public void Save()
        {
            String fileName = Path.GetFileNameWithoutExtension(fullFilePathName);
            if (!String.IsNullOrEmpty(fileName))
                Save(FullFilePathName);
        }

        /// <summary>
        /// Replaces all Action children with one per list-box item, in display order. A null list
        /// box resets the macro through Create instead. Every item must be a MacroStep, or the
        /// foreach cast throws InvalidCastException.
        /// </summary>
        public void CopyFromListBox(System.Windows.Forms.ListBox lb)
        {
            XmlElement mRootNode = GetMacroRoot();
            if (lb != null && mRootNode == null)
            {
                Create();
                mRootNode = GetMacroRoot();
            }
            if (lb != null && mRootNode != null)
            {
                // Removes Action children one at a time and re-queries after each removal, rather
                // than walking a child list while it changes.
                XmlNode node = mRootNode.SelectSingleNode("Action");
                while (node != null)
                {
                    mRootNode.RemoveChild(node);
                    node = null;
                    node = mRootNode.SelectSingleNode("Action");
                }
                foreach (MacroStep step in lb.Items)
                {
                    XmlElement mactionNode = CreateElement("Action");
                    // Stores the byte as decimal text, so 65 is written as "65", and stores the
                    // flag as "True" or "False".
                    mactionNode.SetAttribute("KeyCode", Convert.ToString(step.map));
                    mactionNode.SetAttribute("Delay", step.wDelay.ToString());
                    mactionNode.SetAttribute("IsKeyUp", Convert.ToString(step.IsKeyUp));
                    mRootNode.AppendChild(mactionNode);
                }
            }
            else
                Create();
        }

        /// <summary>
        /// Replaces the list contents with a one-key macro: a press and then a release of bymap,
        /// both with zero delay.
        /// </summary>
        public void RefreshKeyAssignListBox(System.Windows.Forms.ListBox lb, Byte bymap)
        {
            if (lb != null)
            {
                lb.Items.Clear();
                MacroStep keydown = new MacroStep();
                keydown.map = bymap;
                keydown.wDelay = 0;
                keydown.IsKeyUp = false;
                lb.Items.Add(keydown);

                MacroStep keyup = new MacroStep();
                keyup.map = bymap;
                keyup.wDelay = 0;
                keyup.IsKeyUp = true;
                lb.Items.Add(keyup);
            }
        }

        /// <summary>
        /// Clears the list box first, so a missing macro element leaves it empty rather than stale.
        /// The macro element is expected to hold only element children, because the foreach casts
        /// each child to XmlElement.
        /// </summary>
        public void OutputToListBox(System.Windows.Forms.ListBox lb)
        {
            XmlElement mRootNode = GetMacroRoot();
            if (lb != null)
            {
                lb.Items.Clear();
                if (mRootNode == null)
                    return;
                foreach (XmlElement node in mRootNode.ChildNodes)
                {
                    MacroStep step = new MacroStep();
                    // The cast truncates the key code to a byte; for example, 300 becomes 44.
                    step.map = (Byte)PublicObj.GetXmlChildNodeAttributeInt(node, "KeyCode");
                    step.wDelay = PublicObj.GetXmlChildNodeAttributeInt(node, "Delay");
                    step.IsKeyUp = PublicObj.GetXmlChildNodeValueBool(node, "IsKeyUp");
                    lb.Items.Add(step);
                }
            }
        }

        /// <summary>
        /// Reads every child into a new MacroStep, in document order. It returns an empty list, not
        /// null, when no macro element exists.
        /// </summary>
        public ArrayList OutputToArrayList()
        {
            ArrayList stepList = new ArrayList();
            XmlElement mRootNode = GetMacroRoot();
            if (mRootNode != null)
            {
                foreach (XmlElement node in mRootNode.ChildNodes)
                {
                    MacroStep step = new MacroStep();
                    step.map = (Byte)PublicObj.GetXmlChildNodeAttributeInt(node, "KeyCode");
                    step.wDelay = PublicObj.GetXmlChildNodeAttributeInt(node, "Delay");
                    step.IsKeyUp = PublicObj.GetXmlChildNodeValueBool(node, "IsKeyUp");
                    stepList.Add(step);
                }
            }
            return stepList;
        }

        /// <summary>
        /// Builds the same list as OutputToArrayList, field for field.
        /// </summary>
        public ArrayList OutputToArrayListKBhook()
        {
            ArrayList stepList = new ArrayList();
            XmlElement mRootNode = GetMacroRoot();
            if (mRootNode != null)
            {
                foreach (XmlElement node in mRootNode.ChildNodes)
                {
                    MacroStep step = new MacroStep();
                    step.map = (Byte)PublicObj.GetXmlChildNodeAttributeInt(node, "KeyCode");
                    step.wDelay = PublicObj.GetXmlChildNodeAttributeInt(node, "Delay");
                    step.IsKeyUp = PublicObj.GetXmlChildNodeValueBool(node, "IsKeyUp");
                    stepList.Add(step);
                }
            }
            return stepList;
        }

        /// <summary>
        /// Works like CopyFromListBox but takes an ArrayList. It first creates the macro element if
        /// it is missing, then replaces its Action children. A null stepList leaves the existing
        /// actions untouched, although a missing element is still created.
        /// </summary>
        public void CopyFormArrayList(ArrayList stepList)
        {
            XmlElement mRootNode = GetMacroRoot();
            if (mRootNode == null)
            {
                Create();
                mRootNode = GetMacroRoot();
            }
            if (stepList != null && mRootNode != null)
            {
                XmlNode node = mRootNode.SelectSingleNode("Action");
                while (node != null)
                {
                    mRootNode.RemoveChild(node);
                    node = null;
                    node = mRootNode.SelectSingleNode("Action");
                }
                foreach (MacroStep step in stepList)
                {
                    XmlElement mactionNode = CreateElement("Action");
                    mactionNode.SetAttribute("KeyCode", Convert.ToString(step.map));
                    mactionNode.SetAttribute("Delay", step.wDelay.ToString());
                    mactionNode.SetAttribute("IsKeyUp", Convert.ToString(step.IsKeyUp));
                    mRootNode.AppendChild(mactionNode);
                }
            }
        }

        /// <summary>
        /// Returns true only when the counts match and every position has the same map, delay and
        /// key-up flag; the command field is not compared. stepList must not be null.
        /// </summary>
        public bool IsSameArrayList(ArrayList stepList)
        {
            bool rtn = true;
            ArrayList curList = OutputToArrayList();
            if (curList.Count == stepList.Count)
            {
                for (int i = 0; i < curList.Count; ++i)
                {
                    MacroStep curStep = (MacroStep)curList[i];
                    MacroStep cmpStep = (MacroStep)stepList[i];
                    if (curStep.map != cmpStep.map || curStep.wDelay != cmpStep.wDelay || curStep.IsKeyUp != cmpStep.IsKeyUp)
                    {
                        rtn = false;
                        break;
                    }
                }
            }
            else
                rtn = false;
            return rtn;
        }

        /// <summary>
        /// Encodes the macro into the device byte format: one byte for each step with a non-zero
        /// key code, translated by KBHookTurnFwkey. Steps with map 0 write nothing, so delays are
        /// not encoded. content must hold every encoded step, or the indexing throws
        /// IndexOutOfRangeException. The count written is returned and kept in macrolength.
        /// </summary>
        public int OutputToArray(byte[] content) //FOR FW
        {
            XmlElement mRootNode = GetMacroRoot();
            if (mRootNode == null)
                return macrolength = 0;
            MacroStep step;
            int fwKeyMap = 0;
            int idx = 0;
            foreach (XmlElement node in mRootNode.ChildNodes)
            {
                step = new MacroStep();
                step.map = (Byte)PublicObj.GetXmlChildNodeAttributeInt(node, "KeyCode");
                step.IsKeyUp = PublicObj.GetXmlChildNodeValueBool(node, "IsKeyUp");
                if (step.map != 0)
                {
                    fwKeyMap = KBHookTurnFwkey(step.map, step.IsKeyUp);
                    content[idx] = (byte)fwKeyMap;
                    // Releases get the high bit, so a code of 0x04 on release becomes 0x84.
                    // KBHookTurnFwkey returns 0 for releases of 0xF0 through 0xF5, so those
                    // releases are written as 0x80.
                    if (step.IsKeyUp && fwKeyMap != (int)FWMacroKeyCode.ScrollDown)
                        content[idx] |= 0x80;
                    idx++;
                }
                if (step.map == 0)
                {
                    step.wDelay = PublicObj.GetXmlChildNodeAttributeInt(node, "Delay");
                }
            }
            macrolength = idx;
            return macrolength;
        }

        /// <summary>
        /// key to fwkey
        /// </summary>
        public int KBHookTurnFwkey(byte map, bool IsKeyup)
        {
            // The mouse codes map by fixed pairs. For example, an 0xF0 press gives LeftClick_Down
            // (0xF1), an 0xF2 press gives ScrollClick_Down (0xF0) and an 0xF3 press gives
            // ScrollDown (126), while their releases give 0. Any other code goes to
            // KBHook.VKToFWCode whatever IsKeyup is.
            int fwKey = 0;
            if (map == 0xF0)
            {
                if (!IsKeyup) fwKey = (int)FWMacroKeyCode.LeftClick_Down;
            }
            else if (map == 0xF1)
            {
                if (!IsKeyup) fwKey = (int)FWMacroKeyCode.RightClick_Down;
            }
            else if (map == 0xF2)
            {
                if (!IsKeyup) fwKey = (int)FWMacroKeyCode.ScrollClick_Down;
            }
            else if (map == 0xF4)
            {
                if (!IsKeyup) fwKey = (int)FWMacroKeyCode.Back_Down;
            }
            else if (map == 0xF5)
            {
                if (!IsKeyup) fwKey = (int)FWMacroKeyCode.Foward_Down;
            }
            else if (map == 0xF3)
            {
                if (!IsKeyup) fwKey = (int)FWMacroKeyCode.ScrollDown;
            }
            else
                fwKey = KBHook.VKToFWCode(map);
            return fwKey;
        }
        #endregion

        /// <summary>
        /// Null until FullFilePathName is set, and Save writes nothing while it is null.
        /// </summary>
        private String fullFilePathName = null;
    }
}
