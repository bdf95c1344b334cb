/*
 * Stores keyboard macros as XML in one of two modes: a whole document whose root is a Macro
 * element, or a named Macro element under Mode/Macros when SubNameInMode is set. Setting
 * FullFilePathName loads an existing file or creates an empty macro. GetRoot and GetMacroRoot find
 * the container and the macro element that every other method works on. Steps move between Action
 * elements and MacroStep objects held in a ListBox or ArrayList, and OutputToArray turns key steps
 * into byte codes through KBHook. SubNameInMode must be set before FullFilePathName, because the
 * setter already depends on it.
 */
using System;
using System.Xml;
using System.IO;
using System.Windows.Forms;
using System.Collections;

namespace Framewrok.Hid.Struct_T99U
{
    /// <summary>
    /// Summary description for MacroDocument.
    /// </summary>
    internal class MacroDocument_T99U : XmlDocument
    {

        #region member variables
        /// <summary>
        /// Element name of the macro root, also used as the XPath that finds it.
        /// </summary>
        public const String DocTab = "Macro";
        /// <summary>
        /// When this path is null or empty, Save() writes nothing.
        /// </summary>
        private String fullFilePathName;
        /// <summary>
        /// Number of bytes written by the last OutputToArray call.
        /// </summary>
        public int macrolength;
        #endregion

        #region properties
        public String FullFilePathName
        {
            get { return fullFilePathName; }
            // Loading replaces the whole in-memory document. A missing file leads to Create, which
            // saves a new file through SetCreateID.
            set
            {
                fullFilePathName = value;
                if (File.Exists(fullFilePathName)) Load(fullFilePathName);
                else
                {
                    Create();
                }
            }
        }
        #endregion
        #region Methods
        /// <summary>
        /// Detaches the current macro element from its container. The Macros container stays, and
        /// nothing is saved.
        /// </summary>
        public void RemoveMacroNode()
        {
            XmlElement root = this.GetMacroRoot();
            if (root != null)
            {
                XmlNode nd = GetRoot();
                nd.RemoveChild(root);
            }
        }
        /// <summary>
        /// Rebuilds an empty macro. With no sub-name the whole document is wiped; otherwise only
        /// the matching named Macro element is removed and the rest of the Mode document is kept. A
        /// new Macro element is then added with a fresh ID, and the file is saved.
        /// </summary>
        public void Create()
        {
            if (string.IsNullOrEmpty(SubNameInMode))
                RemoveAll();
            else
            {
                XmlElement root = this.GetMacroRoot();
                if (root != null)
                {
                    GetRoot().RemoveChild(root);
                }
            }
            XmlElement macroRoot = this.GetMacroRoot();
            // This is null unless another Macro with the same NAME was left after the removal
            // above; in that case that element is emptied instead, attributes included.
            if (macroRoot == null)
            {
                XmlNode nd = this.GetRoot();
                macroRoot = CreateElement(MacroDocument_T99U.DocTab);
                nd.AppendChild(macroRoot);

                // GetRoot returns the document itself only in whole-document mode, so the UTF-8
                // declaration is added only there, placed before the root element.
                if (nd is XmlDocument)
                {
                    XmlDeclaration xmldecl = CreateXmlDeclaration("1.0", "UTF-8", "yes");
                    this.InsertBefore(xmldecl, macroRoot);
                }
                if (!string.IsNullOrEmpty(SubNameInMode))
                    macroRoot.SetAttribute("NAME", SubNameInMode);
                this.SetCreateID();
            }
            else
                macroRoot.RemoveAll();
        }
        /// <summary>
        /// In whole-document mode the document is the container. Otherwise the document element
        /// must be named Mode, and its Macros child is created on first use, so this call can
        /// change the document.
        /// </summary>
        public XmlNode GetRoot()
        {
            XmlNode root;
            if (string.IsNullOrEmpty(SubNameInMode))
                root = this;
            else
            {
                XmlNode nd = this.SelectSingleNode("Mode");
                root = nd.SelectSingleNode("Macros");
                if (root == null)
                {
                    XmlElement rootEm = this.CreateElement("Macros");
                    nd.AppendChild(rootEm);
                    root = rootEm;
                }
            }
            return root;
        }
        /// <summary>
        /// Whole-document mode takes the first Macro child. Named mode returns the first Macro
        /// whose NAME equals SubNameInMode, or null when none matches.
        /// </summary>
        public XmlElement GetMacroRoot()
        {
            XmlElement root = null;
            XmlNode nd = GetRoot();
            if (string.IsNullOrEmpty(SubNameInMode))
            {
                root = (XmlElement)nd.SelectSingleNode(DocTab);
            }
            else
            {
                XmlNodeList mcrs = nd.SelectNodes(DocTab);
                foreach (XmlElement mcr in mcrs)
                {
                    if (mcr.GetAttribute("NAME") == SubNameInMode)
                    {
                        root = mcr;
                        break;
                    }
                }

            }
            return root;
        }
        public void SetCreateID()
        {
            XmlElement root = this.GetMacroRoot();
            if (root != null)
            {
                // Masking with Int32.MaxValue clears the sign bit so the ID is never negative; for
                // example, a tick count of -5 becomes 2147483643.
                Int32 Id = Environment.TickCount & Int32.MaxValue;
                root.SetAttribute("ID", Convert.ToString(Id));
                // This writes the whole document, including any step changes not yet saved.
                Save();
            }
        }
        /// <summary>
        /// Returns 0 when there is no macro element.
        /// </summary>
        public int GetCreateID()
        {
            int rel = 0;
            XmlElement root = this.GetMacroRoot();
            if (root != null)
            {
                rel = PublicObj.GetXmlChildNodeAttributeInt(root, "ID");
            }
            return rel;
        }
        public void Save()
        {
            // A null or empty path has no file name, so nothing is written.
            string nm = Path.GetFileNameWithoutExtension(fullFilePathName);
            if (!string.IsNullOrEmpty(nm))
                Save(FullFilePathName);
        }
        /// <summary>
        /// Replaces every Action child with one Action per list item, and each item must be a
        /// MacroStep. A null list only resets the macro through Create. The new actions are not
        /// saved here, so the caller must call Save afterwards.
        /// </summary>
        public void CopyFromListBox(ListBox lb)
        {
            XmlElement root = this.GetMacroRoot();
            if (lb != null && root == null)
            {
                Create();
                root = this.GetMacroRoot();
            }
            if (lb != null && root != null)
            {
                XmlNode child = root.SelectSingleNode("Action");
                // Each pass removes the first remaining Action, so the loop ends when none are
                // left.
                while (child != null)
                {
                    root.RemoveChild(child);
                    child = null;
                    child = root.SelectSingleNode("Action");
                }

                foreach (MacroStep li in lb.Items)
                {
                    XmlElement Action = CreateElement("Action");
                    // Convert.ToString writes the key as a decimal number and IsKeyUp as True or
                    // False.
                    Action.SetAttribute("KeyCode", Convert.ToString(li.map));
                    Action.SetAttribute("Delay", Convert.ToString(li.wDelay));
                    Action.SetAttribute("IsKeyUp", Convert.ToString(li.IsKeyUp));
                    root.AppendChild(Action);
                }
            }
            else
                Create();
        }
        /// <summary>
        /// Replaces the list items with a press and then a release of the same key, both with zero
        /// delay. The XML is not touched.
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
                lb.Items.Add(keydown);

                MacroStep keyup = new MacroStep();
                keyup.map = bymap;
                keyup.wDelay = 0;
                keyup.IsKeyUp = true;
                lb.Items.Add(keyup);
            }

        }
        /// <summary>
        /// The list is cleared even when there is no macro, so it stays empty in that case. Each
        /// child element becomes one MacroStep, in document order.
        /// </summary>
        public void OutputToListBox(ListBox lb)
        {


            XmlElement root = this.GetMacroRoot();
            if (lb != null)
            {
                lb.Items.Clear();
                if (root == null)
                    return;
                foreach (XmlElement ActionEm in root.ChildNodes)
                {
                    MacroStep li = new MacroStep();
                    li.map = (byte)PublicObj.GetXmlChildNodeAttributeInt(ActionEm, "KeyCode");
                    li.wDelay = PublicObj.GetXmlChildNodeAttributeInt(ActionEm, "Delay");
                    li.IsKeyUp = PublicObj.GetXmlChildNodeValueBool(ActionEm, "IsKeyUp");
                    lb.Items.Add(li);
                }
            }

        }
        /// <summary>
        /// Builds a new list with one MacroStep per child element, in order, or an empty list when
        /// no macro exists. command keeps its default of 0.
        /// </summary>
        public ArrayList OutputToArrayList()
        {


            XmlElement root = this.GetMacroRoot();
            ArrayList stepList = new ArrayList();
            if (root != null)
            {

                foreach (XmlElement ActionEm in root.ChildNodes)
                {
                    MacroStep li = new MacroStep();
                    li.map = (byte)PublicObj.GetXmlChildNodeAttributeInt(ActionEm, "KeyCode");
                    li.wDelay = PublicObj.GetXmlChildNodeAttributeInt(ActionEm, "Delay");
                    li.IsKeyUp = PublicObj.GetXmlChildNodeValueBool(ActionEm, "IsKeyUp");
                    stepList.Add(li);
                }
            }
            return stepList;
        }
        /// <summary>
        /// Produces the same list as OutputToArrayList, read the same way.
        /// </summary>
        public ArrayList OutputToArrayListKBhook()
        {

            XmlElement root = this.GetMacroRoot();
            ArrayList stepList = new ArrayList();
            if (root != null)
            {

                foreach (XmlElement ActionEm in root.ChildNodes)
                {
                    MacroStep li = new MacroStep();
                    li.map = (byte)PublicObj.GetXmlChildNodeAttributeInt(ActionEm, "KeyCode");
                    li.wDelay = PublicObj.GetXmlChildNodeAttributeInt(ActionEm, "Delay");
                    li.IsKeyUp = PublicObj.GetXmlChildNodeValueBool(ActionEm, "IsKeyUp");
                    stepList.Add(li);
                }
            }
            return stepList;
        }

        /// <summary>
        /// Unlike CopyFromListBox, this creates the macro first even when stepList is null, and a
        /// null list then leaves the existing actions in place. Nothing is saved here.
        /// </summary>
        public void CopyFormArrayList(ArrayList stepList)
        {
            XmlElement root = this.GetMacroRoot();
            if (root == null)
            {
                Create();
                root = this.GetMacroRoot();
            }
            if (stepList != null && root != null)
            {
                XmlNode child = root.SelectSingleNode("Action");
                while (child != null)
                {
                    root.RemoveChild(child);
                    child = null;
                    child = root.SelectSingleNode("Action");
                }

                foreach (MacroStep li in stepList)
                {
                    XmlElement Action = CreateElement("Action");
                    Action.SetAttribute("KeyCode", Convert.ToString(li.map));
                    Action.SetAttribute("Delay", Convert.ToString(li.wDelay));
                    Action.SetAttribute("IsKeyUp", Convert.ToString(li.IsKeyUp));
                    root.AppendChild(Action);
                }
            }
        }
        /// <summary>
        /// Compares the given steps by position with the steps read back from XML, using map,
        /// wDelay and IsKeyUp but not command. For example, lists of 2 and 3 steps differ at once
        /// on their count.
        /// </summary>
        public bool IsSameArrayList(ArrayList stepList)
        {
            bool bRes = true;

            ArrayList srcList = this.OutputToArrayList();

            if (srcList.Count == stepList.Count)
            {
                for (int i = 0; i < srcList.Count; i++)
                {
                    MacroStep srcStep = (MacroStep)srcList[i];
                    MacroStep refStep = (MacroStep)stepList[i];

                    if (srcStep.map != refStep.map || srcStep.wDelay != refStep.wDelay || srcStep.IsKeyUp != refStep.IsKeyUp)
                    {
                        bRes = false;
                        break;
                    }
                }
            }
            else
                bRes = false;
            return bRes;
        }
        /// <summary>
        /// Writes one byte for each step whose KeyCode is nonzero, so zero-key steps add nothing,
        /// and content must have room for every such step. For example, actions with KeyCode 65, 0
        /// and 65 give two bytes and return 2. The int from KBHookTurnFwkey is cast to byte, which
        /// keeps its low eight bits.
        /// </summary>
        public int OutputToArray(byte[] content)
        {


            XmlElement root = this.GetMacroRoot();

            MacroStep li;
            Int32 fwKey = 0;
            int j = 0;
            if (root != null)
            {
                foreach (XmlElement ActionEm in root.ChildNodes)
                {

                    li = new MacroStep();
                    li.map = (byte)PublicObj.GetXmlChildNodeAttributeInt(ActionEm, "KeyCode");
                    li.IsKeyUp = PublicObj.GetXmlChildNodeValueBool(ActionEm, "IsKeyUp");
                    if (li.map != 0)
                    {
                        fwKey = KBHookTurnFwkey(li.map, li.IsKeyUp);
                        content[j] = (Byte)fwKey;
                        j++;
                    }
                    if (li.map == 0)
                    {
                        li.wDelay = PublicObj.GetXmlChildNodeAttributeInt(ActionEm, "Delay");
                    }
                }
            }
            // The count is kept in macrolength for later callers.
            macrolength = j;
            return macrolength;
        }
        /// <summary>
        /// Converts through KBHook.FWCodeToVK and keeps the low byte of the result.
        /// </summary>
        public byte FwkeyTurnKBHook(int fwmap)
        {
            fwmap = Framewrok.Tools.KBHook.FWCodeToVK(fwmap);
            return (Byte)fwmap;
        }
        /// <summary>
        /// True when fwmap is exactly 0x80 or 0x81 above mapj; for example, fwmap 0x84 with mapj
        /// 0x04 gives true, and equal values give false. The subtraction is done in int, so a small
        /// fwmap gives a negative number that never matches.
        /// </summary>
        public bool FwkeyTurnKBHook_IsKeyup(byte fwmap, byte mapj)
        {
            Boolean IsKeyUp = false;
            if ((fwmap - 0x80) == mapj || (fwmap - 0x81) == mapj)
                IsKeyUp = true;
            else
                IsKeyUp = false;
            return IsKeyUp;
        }
        /// <summary>
        /// Returns KBHook.VKToFWCode for the key in map.
        /// </summary>
        public int KBHookTurnFwkey(byte map, Boolean IsKeyup)
        {
            return Framewrok.Tools.KBHook.VKToFWCode(map);
        }
        #endregion


        /// <summary>
        /// An empty value selects whole-document mode. A non-empty value selects the named Macro
        /// element under Mode/Macros and is written as its NAME.
        /// </summary>
        public String SubNameInMode = "";

    }
}
