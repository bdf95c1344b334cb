/*
 * Keeps one macro as XML Action elements, each with KeyCode, Delay and IsKeyUp attributes, and
 * moves it between that XML, ListBox items and ArrayLists of MacroStep. With SubNameInMode empty,
 * the macro is the top-level Macro element; otherwise it is the Macro element under Mode/Macros
 * whose NAME matches, and GetRoot and GetMacroRoot find that location for the other methods.
 * Setting FullFilePathName loads the file or builds an empty macro, and Create stamps a tick-count
 * ID and saves when it adds the element. The copy methods change only the in-memory tree until
 * Save, and OutputToArray packs keys one byte each through KBHookTurnFwkey.
 */
using System;
using System.Xml;
using System.Windows.Forms;
using System.IO;
using System.Collections;

namespace Framewrok.Hid.Struct_MQ0U5
{
    internal class MacroDocument_MQ0U5 : XmlDocument
    {
        /// <summary>
        /// Element name of the macro, used both at the top level and under Mode/Macros.
        /// </summary>
        public const string DocTab = "Macro";
        /// <summary>
        /// Empty selects the single top-level Macro element. Any other value selects a Macro
        /// element by its NAME attribute, and the document must then already have a top-level Mode
        /// element, because GetRoot looks there.
        /// </summary>
        public string SubNameInMode = "";

        /// <summary>
        /// Number of bytes packed by the last OutputToArray call; 0 when there was no macro
        /// element.
        /// </summary>
        public int macrolength;
        private string fullFilePathName;

        //-----------------------------------------------------------------
        public string FullFilePathName
        {
            get { return fullFilePathName; }
            // Every assignment reloads. An existing file replaces the whole tree; otherwise Create
            // builds an empty macro and, through SetCreateID, writes it to this path.
            set
            {
                fullFilePathName = value;
                //Verify file is existed. Yes, Load(), No, Create root node
                if (File.Exists(fullFilePathName))
                    Load(fullFilePathName);
                else
                {
                    Create();
                }
            }
        }

        /// <summary>
        /// Codes that KBHookTurnFwkey returns for mouse-button key-downs; OutputToArray never adds
        /// the key-up bit to ScrollDown.
        /// </summary>
        public enum FWMacroKeyCode : int
        {
            LeftClick_Down = 241,
            RightClick_Down = 242,
            ScrollClick_Down = 240,
            Back_Down = 243,
            Foward_Down = 244,
            ScrollDown = 126,
        }

        /// <summary>
        /// Remove the macro node selected by SubNameInMode
        /// </summary>
        public void RemoveMacroNode()
        {
            // Only the in-memory element is removed; the file changes on the next Save.
            XmlElement rootMacro = GetMacroRoot();
            if (rootMacro != null)
            {
                XmlNode rootNode = GetRoot();
                rootNode.RemoveChild(rootMacro);
            }
        }

        public void Create()
        {
            // With no SubNameInMode, the whole document is cleared, XML declaration included. With
            // a name, only the matching Macro element is dropped, so other named macros under
            // Macros remain.
            if (string.IsNullOrEmpty(this.SubNameInMode))
                this.RemoveAll();
            else
            {//remove Macros[Name="?"]
                XmlElement rootMacro = GetMacroRoot();
                if (rootMacro != null)
                {
                    GetRoot().RemoveChild(rootMacro);
                }
            }
            //Get root node
            XmlElement subNode = GetMacroRoot();
            // After the removal above, the element is normally absent here, so a fresh one is
            // built with no Action children.
            if (subNode == null)
            {
                XmlNode macrosParentNode = GetRoot();
                subNode = this.CreateElement(DocTab);
                macrosParentNode.AppendChild(subNode);
                // Only a top-level macro gets the declaration; a named macro sits under
                // Mode/Macros and no new declaration is added.
                if (macrosParentNode is XmlDocument)
                {
                    XmlDeclaration xmldecl = this.CreateXmlDeclaration("1.0", "UTF-8", "yes");
                    this.InsertBefore(xmldecl, subNode);
                }
                //For Sub node
                if (!string.IsNullOrEmpty(SubNameInMode))
                    subNode.SetAttribute("NAME", SubNameInMode);
                // Stamping the ID also saves the new, empty macro when a path with a file name is
                // set.
                SetCreateID();
            }
            else subNode.RemoveAll();
        }
        //-----------------------------------------------------------------
        public XmlNode GetRoot()
        {
            XmlNode ret;
            if (string.IsNullOrEmpty(SubNameInMode))
                ret = this;
            else
            {
                // The document-level query finds only a top-level Mode element. Macros is created
                // under it on first use, so even lookups such as GetMacroRoot can add that
                // element.
                XmlNode modesNode = this.SelectSingleNode("Mode");
                ret = modesNode.SelectSingleNode("Macros");
                if (ret == null)
                {
                    XmlElement element = this.CreateElement("Macros");
                    modesNode.AppendChild(element);
                    ret = element;
                }
            }
            return ret;
        }

        //-----------------------------------------------------------------
        public XmlElement GetMacroRoot()
        {
            XmlElement ret = null;
            XmlNode parentNode = GetRoot();
            if (string.IsNullOrEmpty(SubNameInMode))
            {//fixed subMode
                // Only the first top-level Macro element counts.
                ret = (XmlElement)parentNode.SelectSingleNode(DocTab);
            }
            else
            {//Find subNode by NAME
                // The first Macro element whose NAME equals SubNameInMode wins; the result is null
                // when none matches.
                XmlNodeList nodes = parentNode.SelectNodes(DocTab);
                foreach (XmlElement ele in nodes)
                {
                    if (ele.GetAttribute("NAME") == this.SubNameInMode)
                    {
                        ret = ele;
                        break;
                    }
                }
            }
            return ret;

        }

        public void SetCreateID()
        {
            XmlElement rootMacro = this.GetMacroRoot();
            if (rootMacro != null)
            {
                // Masking with int.MaxValue clears the sign bit, so the ID is never negative after
                // TickCount wraps. For example, a TickCount of -5 (0xFFFFFFFB) becomes 2147483643.
                int ms = Math.Abs(System.Environment.TickCount & int.MaxValue);
                rootMacro.SetAttribute("ID", Convert.ToString(ms));
                // Writes the file at once, so each element that Create adds is persisted
                // immediately.
                this.Save();
            }
        }

        public int GetCreateID()
        {
            // 0 means no macro element was found.
            int ret = 0;
            XmlElement rootMacro = this.GetMacroRoot();
            if (rootMacro != null)
            {
                ret = PublicObj.GetXmlChildNodeAttributeInt(rootMacro, "ID");
            }
            return ret;
        }

        //-----------------------------------------------------------------
        public void Save()
        {
            // For no path, or a path ending in a separator, the name is null or empty and nothing
            // is written.
            string filename = System.IO.Path.GetFileNameWithoutExtension(this.fullFilePathName);
            if (!string.IsNullOrEmpty(filename))
                Save(FullFilePathName);
        }
        //-----------------------------------------------------------------
        public void CopyFromListBox(ListBox lb)
        {
            XmlElement subNode = this.GetMacroRoot();
            // A missing macro element is created first, which also saves the empty macro to the
            // file.
            if (lb != null && subNode == null)
            {
                this.Create();
                subNode = GetMacroRoot();
            }
            // With a null lb, the else branch only resets the macro through Create, giving it a
            // new ID and no steps.
            if (lb != null && subNode != null)
            {
                //Clear original MacroStep nodes
                XmlNode childNode = subNode.SelectSingleNode("Action");
                // Removes Action children one at a time, re-querying after each removal, so the
                // macro element's own attributes such as NAME and ID stay.
                while (childNode != null)
                {
                    subNode.RemoveChild(childNode);
                    childNode = null;
                    childNode = subNode.SelectSingleNode("Action");
                }
                XmlElement newNode;
                // Every item must be a MacroStep or the cast throws. KeyCode is written as the
                // decimal byte and IsKeyUp as True or False, and the tree is not saved here.
                foreach (MacroStep step in lb.Items)
                {
                    newNode = this.CreateElement("Action");
                    //---------------------------------------------
                    newNode.SetAttribute("KeyCode", Convert.ToString((int)step.map));
                    newNode.SetAttribute("Delay", Convert.ToString(step.wDelay));
                    newNode.SetAttribute("IsKeyUp", Convert.ToString(step.IsKeyUp));
                    subNode.AppendChild(newNode);
                }
            }//Verify filename then Create root node
            else this.Create();
        }
        //-----------------------------------------------------------------
        public void RefreshKeyAssignListBox(ListBox lb, byte bymap)
        {
            if (lb != null)
            {
                // Replaces the list with a press and a release of the single key bymap, both with
                // zero delay.
                lb.Items.Clear();
                MacroStep keydown = new MacroStep();
                keydown.map = bymap;
                keydown.wDelay = 0;
                keydown.IsKeyUp = false;
                lb.Items.Add(keydown);
                //---------------------------------------------
                MacroStep keyup = new MacroStep();
                keyup.map = bymap;
                keyup.wDelay = 0;
                keyup.IsKeyUp = true;
                lb.Items.Add(keyup);
            }
        }

        public void OutputToListBox(ListBox lb)
        {
            XmlElement subNode = GetMacroRoot();
            if (lb != null)
            {
                lb.Items.Clear();
                // The list stays empty when there is no macro element.
                if (subNode == null)
                    return;
                MacroStep newstep;
                // Each child of the macro element becomes one step, in document order, with
                // KeyCode narrowed to a byte.
                foreach (XmlElement childNode in subNode.ChildNodes)
                {
                    newstep = new MacroStep();
                    //---------------------------------------------
                    newstep.map = (byte)PublicObj.GetXmlChildNodeAttributeInt(childNode, "KeyCode");
                    newstep.wDelay = PublicObj.GetXmlChildNodeAttributeInt(childNode, "Delay");
                    newstep.IsKeyUp = PublicObj.GetXmlChildNodeValueBool(childNode, "IsKeyUp");
                    lb.Items.Add(newstep);
                }
            }
        }

        public ArrayList OutputToArrayList()
        {
            // Returns an empty list, never null, when there is no macro element.
            ArrayList macroStepArray = new ArrayList();
            XmlElement subNode = GetMacroRoot();
            if (subNode != null)
            {
                MacroStep newstep;
                foreach (XmlElement childNode in subNode.ChildNodes)
                {
                    newstep = new MacroStep();
                    newstep.map = (byte)PublicObj.GetXmlChildNodeAttributeInt(childNode, "KeyCode");
                    newstep.wDelay = PublicObj.GetXmlChildNodeAttributeInt(childNode, "Delay");
                    newstep.IsKeyUp = PublicObj.GetXmlChildNodeValueBool(childNode, "IsKeyUp");
                    macroStepArray.Add(newstep);
                }
            }
            return macroStepArray;
        }
        //-----------------------------------------------------------------
        public ArrayList OutputToArrayListKBhook()
        {
            // Builds the same list as OutputToArrayList.
            ArrayList macroStepArray = new ArrayList();
            XmlElement subNode = GetMacroRoot();
            if (subNode != null)
            {
                MacroStep newstep;
                foreach (XmlElement childNode in subNode.ChildNodes)
                {
                    newstep = new MacroStep();
                    newstep.map = (byte)PublicObj.GetXmlChildNodeAttributeInt(childNode, "KeyCode");
                    newstep.wDelay = PublicObj.GetXmlChildNodeAttributeInt(childNode, "Delay");
                    newstep.IsKeyUp = PublicObj.GetXmlChildNodeValueBool(childNode, "IsKeyUp");
                    macroStepArray.Add(newstep);
                }
            }
            return macroStepArray;
        }

         public void CopyFormArrayList(ArrayList stepList)
        {
            // As in CopyFromListBox, a missing macro element is created first, so the steps are
            // kept.
            XmlElement subNode = GetMacroRoot();
            //Verify filename then Create root node
            if (subNode == null)
            {
                this.Create();
                subNode = GetMacroRoot();
            }

            // A null stepList leaves existing steps untouched, apart from the creation above.
            if (stepList != null && subNode != null)
            {
                //Clear original MacroStep nodes
                XmlNode childNode = subNode.SelectSingleNode("Action");
                while (childNode != null)
                {
                    subNode.RemoveChild(childNode);
                    childNode = null;
                    childNode = subNode.SelectSingleNode("Action");
                }
                XmlElement newNode;
                // Each item must be a MacroStep, and nothing is saved here.
                foreach (MacroStep step in stepList)
                {
                    newNode = this.CreateElement("Action");
                    //---------------------------------------------
                    newNode.SetAttribute("KeyCode", Convert.ToString((int)step.map));
                    newNode.SetAttribute("Delay", Convert.ToString(step.wDelay));
                    newNode.SetAttribute("IsKeyUp", Convert.ToString(step.IsKeyUp));
                    subNode.AppendChild(newNode);
                }
            }
        }

        //-----------------------------------------------------------------
        public bool IsSameArrayList(ArrayList stepList)
        {
            // Compares stored steps with stepList by position on map, wDelay and IsKeyUp only;
            // command is ignored, unlike MacroStep.Comapre. Two empty lists count as the same, and
            // stepList must not be null.
            bool bSame = true;
            ArrayList srcList = OutputToArrayList();
            if (srcList.Count == stepList.Count)
            {
                for (int i = 0; i < srcList.Count; i++)
                {
                    MacroStep srcStep = (MacroStep)srcList[i];
                    MacroStep refStep = (MacroStep)stepList[i];
                    if (srcStep.map != refStep.map || srcStep.wDelay != refStep.wDelay || srcStep.IsKeyUp != refStep.IsKeyUp)
                    {
                        bSame = false;
                        break;
                    }
                }
            }
            else bSame = false;
            return bSame;
        }

        //-----------------------------------------------------------------
        public int OutputToArray(byte[] content)
        {
            // Packs one byte per step with a non-zero key and returns that count. Delay-only steps
            // (map 0) add nothing, and no delay is packed. content must hold at least that many
            // bytes. With no macro element nothing is packed.
            XmlElement subNode = GetMacroRoot();
            if (subNode == null)
                return macrolength = 0;
            MacroStep newstep;
            int fwKey = 0;
            int index = 0;
            foreach (XmlElement childNode in subNode.ChildNodes)
            {
                newstep = new MacroStep();
                newstep.map = (byte)PublicObj.GetXmlChildNodeAttributeInt(childNode, "KeyCode");
                newstep.IsKeyUp = PublicObj.GetXmlChildNodeValueBool(childNode, "IsKeyUp");
                if (newstep.map != 0)
                {
                    fwKey = KBHookTurnFwkey(newstep.map, newstep.IsKeyUp);
                    content[index] = (byte)fwKey;
                    // Key-up goes into the high bit. A release of map 240 maps to 0 in
                    // KBHookTurnFwkey and is stored as 0x80, while a key-up whose code equals
                    // ScrollDown (126) gets no flag.
                    if (newstep.IsKeyUp && fwKey != (int)FWMacroKeyCode.ScrollDown)
                        content[index] |= 0x80;
                    index++;
                }
                if (newstep.map == 0)
                {
                    newstep.wDelay = PublicObj.GetXmlChildNodeAttributeInt(childNode, "Delay");
                }
            }
            // Also kept in macrolength for later callers.
            macrolength = index;
            return macrolength;
        }

        //-----------------------------------------------------------------
        public int KBHookTurnFwkey(byte map, bool IsKeyup)
        {
            // Mouse maps 240 to 245 are renumbered: 240 becomes 241 (LeftClick_Down), 242 becomes
            // 240 and 243 becomes 126 (ScrollDown). Key-ups of these maps return 0. Every other
            // map goes to KBHook.VKToFWCode, whatever IsKeyup is.
            int ret = 0;
            if (map == 240)
            {
                if (!IsKeyup) ret = (int)FWMacroKeyCode.LeftClick_Down;
            }
            else if (map == 241)
            {
                if (!IsKeyup) ret = (int)FWMacroKeyCode.RightClick_Down;
            }
            else if (map == 242)
            {
                if (!IsKeyup) ret = (int)FWMacroKeyCode.ScrollClick_Down;
            }
            else if (map == 244)
            {
                if (!IsKeyup) ret = (int)FWMacroKeyCode.Back_Down;
            }
            else if (map == 245)
            {
                if (!IsKeyup) ret = (int)FWMacroKeyCode.Foward_Down;
            }
            else if (map == 243)
            {
                if (!IsKeyup) ret = (int)FWMacroKeyCode.ScrollDown;
            }
            else ret = Framewrok.Tools.KBHook.VKToFWCode(map);
            return ret;
        }
    }//end of public class MacroDocument
}
