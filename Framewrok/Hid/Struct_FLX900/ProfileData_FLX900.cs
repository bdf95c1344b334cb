/*
 * Holds one FLX900 profile as two linked copies: the lighting settings in a LightingData_FLX900
 * object and an XmlDocument whose root element is "Profile". Save copies every lighting field into
 * a "Lighting" child element and then writes the document to disk, while LoadProfile reads the
 * file back into the same document and copies the nodes into the lighting fields. When the file is
 * missing, LoadProfile rebuilds the document with default values instead. Assigning a new path to
 * FullFilePathName triggers a load, but SaveFwFullFilePathName changes the same path without
 * loading. Both rootXml and lightData are shared by every public method, so a Save after any
 * change writes whatever those two objects currently hold.
 */
using System.Xml;
using System.Drawing;
using System.Windows.Forms;
using System.IO;

namespace Framewrok.Hid.Struct_FLX900
{
	public class ProfileData_FLX900
	{
		#region ------Profile Define------
	    /// <summary>
	    /// Name of the document's root element, used with SelectSingleNode by Save, LoadProfile and
	    /// RemoveContentInMode.
	    /// </summary>
	    public const string DocTab = "Profile";

	    /// <summary>
	    /// Derived from the path on each read, so "Profiles\Profile1.xml" gives "Profile1".
	    /// </summary>
	    public string Name
	    {
	        get { return Path.GetFileNameWithoutExtension(FullFilePathName); }
	    }

	    public string FullFilePathName
	    {
	        get { return fullFilePathName; }
	        // The profile is reloaded only when the path actually changes, so assigning the same
	        // path again does not reread the file.
	        set
	        {
	            if (fullFilePathName != value)
	            {
	                fullFilePathName = value;
	                LoadProfile();
	            }
	        }
	    }

	    /// <summary>
	    /// Uses the same backing field as FullFilePathName but skips LoadProfile, so the current
	    /// lightData and rootXml stay in memory and the next Save writes them to the new path.
	    /// </summary>
	    public string SaveFwFullFilePathName
	    {
	        get { return fullFilePathName; }
	        set
	        {
	            if (fullFilePathName != value)
	            {
	                fullFilePathName = value;
	            }
	        }
	    }

		/// <summary>
		/// Starts empty, and Save writes nothing to disk until a path is set.
		/// </summary>
		private string fullFilePathName = "";

		/// <summary>
		/// The reference is readonly, so LoadProfile clears and refills this same document rather
		/// than replacing it.
		/// </summary>
		public readonly XmlDocument rootXml = new XmlDocument();

		public LightingData_FLX900 lightData = new LightingData_FLX900();
        #endregion

		#region ------Public Method------
		/// <summary>
		/// Builds the default profile and writes it straight away, using basePath as the full file
		/// path including the file name.
		/// </summary>
		public ProfileData_FLX900(int NewID, string basePath)
		{
			fullFilePathName = basePath;
			Init();
			Save();
		}
        /// <summary>
        /// Builds the default profile in memory only, because the path stays empty and Save
        /// therefore skips writing.
        /// </summary>
        public ProfileData_FLX900()
        {
            Init();
        }
		/// <summary>
		/// Appends a new root element, so the document must be empty first, since an XmlDocument
		/// accepts only one document element; LoadProfile calls RemoveAll before calling this.
		/// </summary>
		private void Init()
		{
            // Create a Xml Tree Structure.
            XmlElement documentRoot = rootXml.CreateElement(DocTab);
            rootXml.AppendChild(documentRoot);
			var xmlDeclaration = rootXml.CreateXmlDeclaration("1.0", "UTF-8", "yes");
			// Inserting the declaration before the root makes it the first node of the saved file.
			rootXml.InsertBefore(xmlDeclaration, documentRoot);
			// This resets every lighting field to its default value, so calling Init discards any
			// lighting values held in memory.
			Verify(true);
		}
		public void Save()
		{
            XmlElement documentRoot = (XmlElement)rootXml.SelectSingleNode(DocTab);
            if (documentRoot != null)
            {
                // Lighting Save
                XmlNode LightingData = documentRoot.SelectSingleNode("Lighting");
                // The Lighting element is created on the first save and reused on later saves.
                if (LightingData == null)
                {
					LightingData = rootXml.CreateElement("Lighting");

					documentRoot.AppendChild(LightingData);
				}

                PublicObj.SetDataNode(LightingData, "Brightness", lightData.iBrightness.ToString(), rootXml);
                PublicObj.SetDataNode(LightingData, "SelColor", lightData.iSelColor.ToString(), rootXml);
                PublicObj.SetDataNode(LightingData, "Tempo", lightData.iTempo.ToString(), rootXml);
                // Colors are stored as Win32 integers that hold no alpha; for example, pure red
                // (255,0,0) is written as 255.
                PublicObj.SetDataNode(LightingData, "RectColor", ColorTranslator.ToWin32(lightData.RectColor).ToString(), rootXml);
                // COLOR_NUM is 8, so this writes the nodes CircleColor_0 to CircleColor_7 and
                // ShowCircleColor_0 to ShowCircleColor_7.
                for (int i = 0; i < StructDefine_FLX900.COLOR_NUM; i++)
                {
                    PublicObj.SetDataNode(LightingData, "CircleColor_" + i, ColorTranslator.ToWin32(lightData.CircleColor[i]).ToString(), rootXml);
                    PublicObj.SetDataNode(LightingData, "ShowCircleColor_" + i, (lightData.ShowCircleColor[i]).ToString(), rootXml);
                }
                for (int i = 0; i < StructDefine_FLX900.KEY_NUM; i++)
                {
                    // Each enum value is stored as its underlying integer, and LoadProfile casts
                    // it back.
                    PublicObj.SetDataNode(LightingData, "EffectModeKind_" + i, ((int)lightData.effMode[i]).ToString(), rootXml);
                    PublicObj.SetDataNode(LightingData, "EffectColorType_" + i, ((int)lightData.effColorType[i]).ToString(), rootXml);
                    PublicObj.SetDataNode(LightingData, "BtnKeyColor_" + i, ColorTranslator.ToWin32(lightData.btnKeyColor[i]).ToString(), rootXml);
                    PublicObj.SetDataNode(LightingData, "EffLed_" + i, (lightData.effLed[i]).ToString(), rootXml);
                }
            }
            // The file is written only when the path is non-empty and contains a file name; a path
            // ending in a directory separator gives an empty name, so nothing is written.
            string name = Path.GetFileNameWithoutExtension(FullFilePathName);
            if (fullFilePathName != null && fullFilePathName != "" && name.Length > 0)
				rootXml.Save(fullFilePathName);
		}

        /// <summary>
        /// Removes the first child of the root named strContent plus "s", so "Macro" removes
        /// "Macros". The change stays in memory until Save is called.
        /// </summary>
        public void RemoveContentInMode(string strContent)
		{
            XmlNode documentRoot = rootXml.SelectSingleNode(DocTab);
            if (documentRoot != null)
			{
                XmlNode oldNode = documentRoot.SelectSingleNode(strContent + "s");
				if (oldNode != null)
				{
                    documentRoot.RemoveChild(oldNode);
				}
            }
        }

		public void LoadProfile()
		{
            string name = Path.GetFileNameWithoutExtension(FullFilePathName);
            // The path must both contain a file name and point to an existing file; otherwise the
            // profile falls back to defaults.
            if (name.Length > 0 && File.Exists(fullFilePathName))
			{
				rootXml.Load(fullFilePathName);
			}
			else
			{
				// The document is cleared so that Init can add a single new root element.
				rootXml.RemoveAll();
				Init();
			}

			// The lighting fields are reset to their defaults before reading, so they keep those
			// defaults when the file has no Lighting element.
			Verify(true);
            XmlElement documentRoot = (XmlElement)rootXml.SelectSingleNode(DocTab);
            if (documentRoot != null)
			{
                // Lighting load
                XmlNode LightingData = documentRoot.SelectSingleNode("Lighting");
                if (LightingData != null)
                {
                    lightData.iBrightness = PublicObj.GetXmlChildNodeValueInt(LightingData, "Brightness");
                    lightData.iSelColor = PublicObj.GetXmlChildNodeValueInt(LightingData, "SelColor");
                    lightData.iTempo = PublicObj.GetXmlChildNodeValueInt(LightingData, "Tempo");
                    // FromWin32 reverses the integer form written by Save, and the color comes
                    // back fully opaque.
                    lightData.RectColor = ColorTranslator.FromWin32(PublicObj.GetXmlChildNodeValueInt(LightingData, "RectColor"));
                    for (int i = 0; i < StructDefine_FLX900.COLOR_NUM; i++)
                    {
                        lightData.CircleColor[i] = ColorTranslator.FromWin32(PublicObj.GetXmlChildNodeValueInt(LightingData, "CircleColor_" + i));
                        lightData.ShowCircleColor[i] = PublicObj.GetXmlChildNodeValueBool(LightingData, "ShowCircleColor_" + i);
                    }

                    for (int i = 0; i < StructDefine_FLX900.KEY_NUM; i++)
                    {
                        lightData.effMode[i] = (LightingData_FLX900.EffectModeKind)PublicObj.GetXmlChildNodeValueInt(LightingData, "EffectModeKind_" + i);
                        lightData.effColorType[i] = (LightingData_FLX900.EffectColorType)PublicObj.GetXmlChildNodeValueInt(LightingData, "EffectColorType_" + i);
                        lightData.btnKeyColor[i] = ColorTranslator.FromWin32(PublicObj.GetXmlChildNodeValueInt(LightingData, "BtnKeyColor_" + i));
                        lightData.effLed[i] = PublicObj.GetXmlChildNodeValueBool(LightingData, "EffLed_" + i);
                    }
                }
				// With false, Verify changes nothing.
				Verify(false);
			}
		}
		
		/// <summary>
		/// With true, resets lighting to defaults: brightness 100, tempo 3, selected color 0 and a
		/// red rectangle color. Only the first circle color is shown, in red, and the other seven
		/// are hidden and set to FromArgb(-1), which is opaque white. Each key gets its LED off,
		/// Scanner mode, Rainbow color type and red. With false, the method does nothing.
		/// </summary>
		public void Verify(bool bInit)
        {
            if (bInit)
            {
                lightData.iBrightness = 100;
                lightData.iTempo = 3;
                lightData.iSelColor = 0;
                lightData.RectColor = Color.FromArgb(255, 0, 0);
                for (int i = 0; i < StructDefine_FLX900.COLOR_NUM; i++)
                {
                    if (i == 0)
                    {
                        lightData.ShowCircleColor[i] = true;
                        lightData.CircleColor[i] = Color.Red;
                    }
                    else
                    {
                        lightData.ShowCircleColor[i] = false;
                        lightData.CircleColor[i] = Color.FromArgb(-1);
                    }
                }

                for (int i = 0; i < StructDefine_FLX900.KEY_NUM; i++)
                {
                    lightData.effLed[i] = false;
                    lightData.effMode[i] = LightingData_FLX900.EffectModeKind.Scanner;
                    lightData.effColorType[i] = LightingData_FLX900.EffectColorType.Rainbow;
                    lightData.btnKeyColor[i] = Color.FromArgb(255, 0, 0);
                }
			}
        }
		#endregion
	}
}
