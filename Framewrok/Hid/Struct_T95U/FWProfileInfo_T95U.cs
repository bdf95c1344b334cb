/*
 * Holds a fixed 504-byte firmware profile block and a macro store kept as XML. FWProfileInfo_T95U
 * copies the block in and out whole and compares it byte by byte. MacroDocument_T95U keeps a macro
 * as a Macro element of Action children with KeyCode, Delay and IsKeyUp attributes. That element
 * sits at the document root or, when SubNameInMode is set, under Mode/Macros, picked by its NAME
 * attribute. Setting FullFilePathName loads or creates the file, the copy methods move steps
 * between that XML and ListBoxes or ArrayLists of MacroStep, and OutputToArray flattens key codes
 * into a byte buffer through KBHook.
 */
using System;

namespace Framewrok.Hid.Struct_T95U
{
    //FW操作檔(504BYTE)
    public class FWProfileInfo_T95U
    {
        public const int SIZE = 504;

        /// <summary>
        /// Allocated once at SIZE and readonly, so its length stays 504; SetData, OutData and
        /// IsSameValue all rely on that length.
        /// </summary>
        public readonly byte[] FWData = new byte[SIZE];     //FW一般設置

        public FWProfileInfo_T95U()
        {

        }

        private const int KEY_MATRIX_NUM = 6 * 21;

        #region Public Methods
        /// <summary>
        /// Copies through SetData into a new instance's own array, so later edits to either object
        /// do not reach the other.
        /// </summary>
        public FWProfileInfo_T95U Clone()
        {
            FWProfileInfo_T95U fwproInfo = new FWProfileInfo_T95U();
            fwproInfo.SetData(FWData);
            return fwproInfo;
        }

        /// <summary>
        /// Returns false at the first differing byte; obj must be non-null, and its buffer has the
        /// same 504-byte length.
        /// </summary>
        public bool IsSameValue(FWProfileInfo_T95U obj)
        {
            bool isSame = true;
            for (int i = 0; i < FWData.Length; i++)
            {
                if (FWData[i] != obj.FWData[i])
                {
                    isSame = false;
                    break;
                }
            }
            return isSame;
        }

        /// <summary>
        /// Copies exactly SIZE bytes from the start of srcData; a shorter array makes Array.Copy
        /// throw, and bytes past 504 are ignored.
        /// </summary>
        public void SetData(byte[] srcData)
        {
            Array.Copy(srcData, 0, FWData, 0, FWData.Length);
        }
        #endregion

        /// <summary>
        /// Writes the 504 bytes to the start of targetData, which must hold at least that many;
        /// anything after them is left untouched.
        /// </summary>
        public void OutData(byte[] targetData)
        {
            Array.Copy(FWData, 0, targetData, 0, FWData.Length);
        }
    }

    /// <summary>
    /// MacroData資料格式管理
    /// 資料格式為XML格式, 存無線設定檔中
    /// </summary>
    internal class MacroDocument_T95U : System.Xml.XmlDocument
    {
        public const string DocTab = "Macro";
        string fullFilePathName = null;
        /// <summary>
        /// Key-code count from the last OutputToArray call, set to 0 when there is no macro
        /// element.
        /// </summary>
        public int macrolength = 0;//巨集AGPD互相轉換使用
        /// <summary>
        /// Empty means the Macro element sits at the document root; otherwise it is the NAME of the
        /// Macro element under Mode/Macros that the methods work on.
        /// </summary>
        public string SubNameInMode = "";

        public MacroDocument_T95U()
        {
            // With no resolver, loading does not fetch external resources referenced by the file.
            XmlResolver = null;
        }

        public string FullFilePathName
        {
            get
            {
                return fullFilePathName;
            }
            // Loading replaces the whole document; for a missing file Create builds a macro and,
            // through SetCreateID, saves it to the new path at once.
            set
            {
                fullFilePathName = value;
                if (System.IO.File.Exists(fullFilePathName))
                    Load(fullFilePathName);
                else
                {
                    Create();			    // 檔案不存在就自動產生一個新檔案
                }
            }
        }
        
        /// <summary>
        /// Only detaches the selected Macro element in memory; Save must be called to persist the
        /// removal.
        /// </summary>
        public void RemoveMacroNode()
        {
            System.Xml.XmlElement MacroRootNode = GetMacroRoot();
            if (MacroRootNode != null)
            {
                System.Xml.XmlNode rootNode = GetRoot();
                rootNode.RemoveChild(MacroRootNode);
            }
        }

        // 建立新的XML Macro格式
        public void Create()
        {
            // In root mode the whole document is cleared; in named mode only the first Macro with
            // this NAME is removed, so macros of other names stay.
            if (string.IsNullOrEmpty(this.SubNameInMode))
                this.RemoveAll();
            else
            {
                System.Xml.XmlElement ModeRootNode = GetMacroRoot();
                if (ModeRootNode != null)
                {
                    GetRoot().RemoveChild(ModeRootNode);
                }
            }

            // Null here except in named mode when a second Macro with the same NAME existed; that
            // one is emptied in the else branch, which also drops its NAME and ID attributes.
            System.Xml.XmlElement MacroRootNode = GetMacroRoot();
            if (MacroRootNode == null)
            {
                System.Xml.XmlNode root = GetRoot();
                MacroRootNode = CreateElement(DocTab);
                root.AppendChild(MacroRootNode);
                // The declaration is added only when the macro sits directly in the document, that
                // is when SubNameInMode is empty.
                if (root is System.Xml.XmlDocument)
                {
                    System.Xml.XmlDeclaration dec = CreateXmlDeclaration("1.0", "UTF-8", "yes");
                    InsertBefore(dec, MacroRootNode);
                }
                if (!string.IsNullOrEmpty(this.SubNameInMode))
                    MacroRootNode.SetAttribute("NAME", this.SubNameInMode);

                // Stamps a new ID and saves, so a fresh macro reaches disk as soon as it is
                // created when a path is set.
                SetCreateID();           
            }
            else MacroRootNode.RemoveAll();
        }

        public System.Xml.XmlNode GetRoot()
        {
            System.Xml.XmlNode root;

            if (string.IsNullOrEmpty(this.SubNameInMode))
                root = this;
            else
            {
                // Named mode expects a top-level Mode element; the Macros container under it is
                // created on first use, so this getter can change the document.
                System.Xml.XmlNode docNode = this.SelectSingleNode("Mode");
                root = docNode.SelectSingleNode("Macros");
                if (root == null)
                {
                    System.Xml.XmlElement rootNode = CreateElement("Macros");
                    docNode.AppendChild(rootNode);
                    root = rootNode;
                }
            }

            return root;
        }

        public System.Xml.XmlElement GetMacroRoot()
        {
            System.Xml.XmlElement MacroRootNode = null;
            System.Xml.XmlNode root = GetRoot();
            if (string.IsNullOrEmpty(this.SubNameInMode))
            {
                // Returns the first Macro child, or null on an empty document.
                MacroRootNode = (System.Xml.XmlElement)root.SelectSingleNode(DocTab);
            }
            else
            {
                // Linear search where the first Macro whose NAME matches wins; null is returned
                // when none does.
                System.Xml.XmlNodeList macroList = root.SelectNodes(DocTab);
                foreach (System.Xml.XmlElement element in macroList)
                {
                    if (element.GetAttribute("NAME") == this.SubNameInMode)
                    {
                        MacroRootNode = element;
                        break;
                    }
                }
            }
            return MacroRootNode;
        }

        public void SetCreateID()
        {
            System.Xml.XmlElement MacroRootNode = GetMacroRoot();
            if (MacroRootNode != null)
            {
                // Masking with Int32.MaxValue clears the sign bit, so the ID is never negative
                // even after TickCount wraps; for example -5 becomes 2147483643.
                int createID = Environment.TickCount & Int32.MaxValue;
                MacroRootNode.SetAttribute("ID", Convert.ToString(createID));
                Save();
            }
        }

        public int GetCreateID()
        {
            // Stays 0 when no macro element exists.
            int createID = 0;

            System.Xml.XmlElement MacroRootNode = GetMacroRoot();
            if (MacroRootNode != null)
            {
                createID = PublicObj.GetXmlChildNodeAttributeInt(MacroRootNode, "ID");
            }
            return createID;
        }

        public void Save()
        {
            // Nothing is written until a path has been set, because the name part is then null or
            // empty.
            string fileNameOnly = System.IO.Path.GetFileNameWithoutExtension(fullFilePathName);
            if (!string.IsNullOrEmpty(fileNameOnly))
                Save(FullFilePathName);
        }



        /// <summary>
        /// 將ListBox中MacroStep數資料複製到XML Obj中
        /// </summary>
        /// <param name="lb">來源ListBox</param>
        public void CopyFromListBox(System.Windows.Forms.ListBox lb)
        {
            // A non-null list with no macro gets a new one through Create, which also saves; a
            // null list falls to the final else, which resets the macro.
            System.Xml.XmlElement MacroRootNode = GetMacroRoot();
            if (lb != null && MacroRootNode == null)
            {
                Create();
                MacroRootNode = GetMacroRoot();
            }
            if (lb != null && MacroRootNode != null)
            {
                // Old Action children are removed one at a time, re-querying after each removal,
                // before the new steps are appended in list order.
                System.Xml.XmlNode childNode = MacroRootNode.SelectSingleNode("Action");
                while (childNode != null)
                {
                    MacroRootNode.RemoveChild(childNode);
                    childNode = null;
                    childNode = MacroRootNode.SelectSingleNode("Action");
                }

                System.Xml.XmlElement action;
                // Each item must be a MacroStep or the foreach cast throws; IsKeyUp is written as
                // True or False, command is not stored, and the changes stay in memory until Save.
                foreach (MacroStep step in lb.Items)
                {
                    action = CreateElement("Action");
                    action.SetAttribute("KeyCode", Convert.ToString(step.map));
                    action.SetAttribute("Delay", Convert.ToString(step.wDelay));
                    action.SetAttribute("IsKeyUp", Convert.ToString(step.IsKeyUp));
                    MacroRootNode.AppendChild(action);
                }
            }
            else Create();
        }

        /// <summary>
        /// 將ListBox中MacroStep數資料輸出到MacroBaseData.mapDelay數值中
        /// </summary>
        /// <param name="lb">MacroData 存放ListBox目標</param>
        /// <param name="bymap">KeyAssign 存放的按鍵</param>
        public void RefreshKeyAssignListBox(System.Windows.Forms.ListBox lb,byte bymap)
        {          
            // Replaces the list with one zero-delay press and release of bymap; for example bymap
            // 65 gives steps (65, down) then (65, up). Nothing is written to the XML.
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
        /// 將XML Obj中的資料複製到ListBox中的MacroStep
        /// </summary>
        /// <param name="lb">目標ListBox</param>
        public void OutputToListBox(System.Windows.Forms.ListBox lb)
        {
            System.Xml.XmlElement MacroRootNode = GetMacroRoot();
            if (lb != null)
            {
                // The list is cleared even when no macro exists, leaving it empty.
                lb.Items.Clear();
                if (MacroRootNode == null)
                    return;
                MacroStep step;
                // Every child node is cast to XmlElement, so the macro may hold only elements; the
                // byte cast keeps the low 8 bits of KeyCode, so 300 becomes 44.
                foreach (System.Xml.XmlElement element in MacroRootNode.ChildNodes)
                {
                    step = new MacroStep();
                    step.map = (byte)PublicObj.GetXmlChildNodeAttributeInt(element, "KeyCode");
                    step.wDelay = PublicObj.GetXmlChildNodeAttributeInt(element, "Delay");
                    step.IsKeyUp = PublicObj.GetXmlChildNodeValueBool(element, "IsKeyUp");
                    lb.Items.Add(step);
                }
            }
        }

        /// <summary>
        /// Same read as OutputToListBox but into a new list, which is empty when no macro exists.
        /// </summary>
        public System.Collections.ArrayList OutputToArrayList()
        {
            System.Collections.ArrayList stepList = new System.Collections.ArrayList();

            System.Xml.XmlElement MacroRootNode = GetMacroRoot();
            if (MacroRootNode != null)
            {
                MacroStep step;
                foreach (System.Xml.XmlElement element in MacroRootNode.ChildNodes)
                {
                    step = new MacroStep();
                    step.map = (byte)PublicObj.GetXmlChildNodeAttributeInt(element, "KeyCode");
                    step.wDelay = PublicObj.GetXmlChildNodeAttributeInt(element, "Delay");
                    step.IsKeyUp = PublicObj.GetXmlChildNodeValueBool(element, "IsKeyUp");
                    stepList.Add(step);
                }
            }
            return stepList;
        }
        //kb hook 會用到 輸出VK to Arraylist
        public System.Collections.ArrayList OutputToArrayListKBhook()
        {
            // Reads the steps the same way as OutputToArrayList.
            System.Collections.ArrayList stepList = new System.Collections.ArrayList();

            System.Xml.XmlElement MacroRootNode = GetMacroRoot();
            if (MacroRootNode != null)
            {
                MacroStep step;
                foreach (System.Xml.XmlElement element in MacroRootNode.ChildNodes)
                {
                    step = new MacroStep();
                    step.map = (byte)PublicObj.GetXmlChildNodeAttributeInt(element, "KeyCode");
                    step.wDelay = PublicObj.GetXmlChildNodeAttributeInt(element, "Delay");
                    step.IsKeyUp = PublicObj.GetXmlChildNodeValueBool(element, "IsKeyUp");
                    stepList.Add(step);
                }
            }
            return stepList;
        }
        public void CopyFormArrayList(System.Collections.ArrayList stepList)
        {
            System.Xml.XmlElement MacroRootNode = GetMacroRoot();
            // Unlike CopyFromListBox, a missing macro is created even when stepList is null; a
            // null stepList then leaves the existing Actions unchanged.
            if (MacroRootNode == null)
            {
                Create();
                MacroRootNode = GetMacroRoot();
            }
            if (stepList != null && MacroRootNode != null)
            {
                // Old Actions are removed the same way as in CopyFromListBox, then one Action is
                // written per step; command is not stored and nothing is saved here.
                System.Xml.XmlNode childNode = MacroRootNode.SelectSingleNode("Action");
                while (childNode != null)
                {
                    MacroRootNode.RemoveChild(childNode);
                    childNode = null;
                    childNode = MacroRootNode.SelectSingleNode("Action");
                }

                System.Xml.XmlElement action;
                foreach (MacroStep step in stepList)
                {
                    action = CreateElement("Action");
                    action.SetAttribute("KeyCode", Convert.ToString(step.map));
                    action.SetAttribute("Delay", Convert.ToString(step.wDelay));
                    action.SetAttribute("IsKeyUp", Convert.ToString(step.IsKeyUp));
                    MacroRootNode.AppendChild(action);
                }
            }
        }


        public bool IsSameArrayList(System.Collections.ArrayList stepList)
        {
            bool isSame = true;
            // Compares the stored steps with stepList in order on map, delay and key-up state;
            // command is ignored, a count mismatch gives false, and stepList must not be null.
            System.Collections.ArrayList xmlList = OutputToArrayList();
            if (xmlList.Count == stepList.Count)
            {
                for (int i = 0; i < xmlList.Count; i++)
                {
                    MacroStep xmlStep = (MacroStep)xmlList[i];
                    MacroStep objStep = (MacroStep)stepList[i];
                    if (xmlStep.map != objStep.map || xmlStep.wDelay != objStep.wDelay || xmlStep.IsKeyUp != objStep.IsKeyUp)
                    {
                        isSame = false;
                        break;
                    }
                }
            }
            else isSame = false;
            return isSame;
        }

        //巨集
        public int OutputToArray(byte[] content)
        {
            System.Xml.XmlElement MacroRootNode = GetMacroRoot();
            if (MacroRootNode == null)
                return macrolength = 0;
            MacroStep step;
            int fwKey=0;
            int j=0;
            // Only steps with a nonzero KeyCode produce a byte, written from content[0] on;
            // zero-code steps are skipped and their delay is read but not output. Codes 65, 0, 65
            // give two bytes and a return of 2, so content must hold that many.
            foreach (System.Xml.XmlElement element in MacroRootNode.ChildNodes)
            {
                step = new MacroStep();
                step.map = (byte)PublicObj.GetXmlChildNodeAttributeInt(element, "KeyCode");
                step.IsKeyUp = PublicObj.GetXmlChildNodeValueBool(element, "IsKeyUp");
                if (step.map != 0 )//過濾 ,bit text mode ,mouse
                {
                    // KBHookTurnFwkey uses only the key code, so the press and the release of a
                    // key give the same byte.
                    fwKey = KBHookTurnFwkey(step.map, step.IsKeyUp);
                    content[j] = (byte)fwKey;
                    j = j + 1;
                }
                if (step.map == 0)//delay time 是 0
                {
                    step.wDelay = PublicObj.GetXmlChildNodeAttributeInt(element, "Delay");
                }
            }
            macrolength = j;
            return macrolength;
        }

        /// <summary>
        /// Converts a firmware code back to a virtual-key code through KBHook and keeps its low 8
        /// bits.
        /// </summary>
        public byte FwkeyTurnKBHook(int fwmap)
        {
            fwmap = Framewrok.Tools.KBHook.FWCodeToVK(fwmap);
            return (byte)fwmap;
        }
        public bool FwkeyTurnKBHook_IsKeyup(byte fwmap, byte mapj)
        {
            bool xKeyup = false;
            // The bytes are promoted to int, so for fwmap 200 this is true when mapj is 72 or 71;
            // an fwmap below 128 gives a negative difference and always false.
            if ((fwmap - 128) == mapj || (fwmap - 129) == mapj)//先取下為再取 是為了hook 做KBhook
                xKeyup = true;
            else
                xKeyup = false;

            return xKeyup;
        }
        /// <summary>
        /// IsKeyup is accepted but not passed on to the conversion.
        /// </summary>
        public int KBHookTurnFwkey(byte map, bool IsKeyup)
        {
            return Framewrok.Tools.KBHook.VKToFWCode(map);
        }
    }
}
