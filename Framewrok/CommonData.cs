/*
 * Keeps lighting settings and a welcome flag in public fields, and stores them as child nodes of a
 * USE element in an XML file named use.ini under Commdefines.CommFolder. If the file is absent,
 * the constructor creates it with default values. In both cases Load then reads the file back into
 * the fields. Callers change fields and call Save themselves; the one exception is bWelcome, whose
 * setter saves. Commdefines must be constructed first: CommFolder is empty before that, so the
 * path would become just "use.ini" in the working directory.
 */
using System.Drawing;
using System.Xml;
using System.IO;

namespace Framewrok
{
    public class CommonData
    {
        public bool bSync = false;
        public Color color = new Color();
        public EffectModeKind effMode;
        public EffectColorType effColorType;
        /// <summary>
        /// Load casts the stored int to ushort, so a stored 70000 would come back as 4464.
        /// </summary>
        public ushort cycleTime;

        public int iBrightness;
        public int iTempo;

        /// <summary>
        /// Save writes into this same loaded document rather than building a new one.
        /// </summary>
        private XmlDocument rootXml = new XmlDocument();
        private string FullFilePathName;
        private bool bwelcome = false;
        /// <summary>
        /// Saves only when the value really changes; because Save writes every field, any other
        /// pending field edits are written at the same time.
        /// </summary>
        public bool bWelcome
        {
            get { return bwelcome; }
            set
            {
                if (bwelcome != value)
                {
                    bwelcome = value;
                    Save();
                }
            }
        }

        public CommonData()
        {
            FullFilePathName = Commdefines.CommFolder + "use.ini";

            if (File.Exists(FullFilePathName))
                rootXml.Load(FullFilePathName);
            else
            {
                rootXml.RemoveAll();
                XmlElement element = rootXml.CreateElement("USE");
                rootXml.AppendChild(element);

                XmlDeclaration declaration = rootXml.CreateXmlDeclaration("1.0", "UTF-8", "yes");
                rootXml.InsertBefore(declaration, element);
                // Fills in defaults before the first Save; bSync and cycleTime are not touched
                // here, so they are written as False and 0.
                Verify(true);
                Save();
            }
            // Runs in both branches and rereads the file from disk, overwriting the fields with
            // what was saved.
            Load();
        }

        public enum EffectColorType
        {
            OneColor = 0,
            Rainbow = 1
        }

        public enum EffectModeKind
        {
            Static = 1,
            Breathing = 2,
            Neon = 8
        }

        public void Load()
        {
            System.Diagnostics.Debug.WriteLine("common data load = " + FullFilePathName);
            rootXml.Load(FullFilePathName);
            // If the USE element is missing, the fields keep their current values.
            XmlElement documentElement = (XmlElement)rootXml.SelectSingleNode("USE");
            if (documentElement != null)
            {
                XmlNode node = documentElement;
                bSync = PublicObj.GetXmlChildNodeValueBool(node, "Sync");
                effMode = (EffectModeKind)PublicObj.GetXmlChildNodeValueInt(node, "EffectModeKind");
                effColorType = (EffectColorType)PublicObj.GetXmlChildNodeValueInt(node, "EffectColorType");
                cycleTime = (ushort)PublicObj.GetXmlChildNodeValueInt(node, "CycleTime");
                // The color is stored as a Win32 COLORREF with red in the low byte, so pure red
                // (255,0,0) is saved as 255; alpha is not stored, and FromWin32 returns an opaque
                // color.
                color = System.Drawing.ColorTranslator.FromWin32(PublicObj.GetXmlChildNodeValueInt(node, "Color"));
                iBrightness = PublicObj.GetXmlChildNodeValueInt(node, "Brightness");
                iTempo = PublicObj.GetXmlChildNodeValueInt(node, "Tempo");
                // Assigns the backing field rather than bWelcome, so loading does not trigger a
                // Save.
                bwelcome = PublicObj.GetXmlChildNodeValueBool(node, "Welcome");
            }
        }

        public void Save()
        {
            XmlElement documentElement = (XmlElement)rootXml.SelectSingleNode("USE");
            if (documentElement != null)
            {
                XmlNode parentNode = documentElement;
                PublicObj.SetDataNode(parentNode, "Sync", this.bSync.ToString(), rootXml);
                // Enums are stored as their numbers, e.g. Breathing as "2"; bools are stored as
                // "True" or "False".
                PublicObj.SetDataNode(parentNode, "EffectModeKind", ((int)this.effMode).ToString(), rootXml);
                PublicObj.SetDataNode(parentNode, "EffectColorType", ((int)this.effColorType).ToString(), rootXml);
                PublicObj.SetDataNode(parentNode, "CycleTime", this.cycleTime.ToString(), rootXml);
                PublicObj.SetDataNode(parentNode, "Color", System.Drawing.ColorTranslator.ToWin32(this.color).ToString(), rootXml);
                PublicObj.SetDataNode(parentNode, "Brightness", this.iBrightness.ToString(), rootXml);
                PublicObj.SetDataNode(parentNode, "Tempo", this.iTempo.ToString(), rootXml);
                PublicObj.SetDataNode(parentNode, "Welcome", bwelcome.ToString(), rootXml);
            }
            System.Diagnostics.Debug.WriteLine("Framework.CommonData.Save Path = " + FullFilePathName);
            rootXml.Save(FullFilePathName);
        }
        /// <summary>
        /// Resets only when bInit is true; false leaves every field unchanged.
        /// </summary>
        public void Verify(bool bInit)
        {
            if (bInit)
            {
                effMode = EffectModeKind.Static;
                effColorType = EffectColorType.OneColor;
                color = Color.FromArgb(255, 0, 0);
                iBrightness = 100;
                iTempo = 5;
                bwelcome = false;
            }
        }
    }
}
