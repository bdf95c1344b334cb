using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;

using App.Struct;
using App.Popup;
using App.Tools;
using System.IO;


namespace App
{
	/// <summary>
	/// ProfilePanel separates two sections up and down.
	/// For up section has ten profile buttons and profile control buttons,eg add, cut, copy, import and export. 
	/// For down section has some basic adjustment button.
	/// </summary>
	public class ProfilePanel : Panel
	{
		#region control
		public BitmapBtn m_btnGameMode = new BitmapBtn();

		/// <summary>
		/// Both arrays hold exactly ten entries, and every profile loop and limit check uses the
		/// same count.
		/// </summary>
		private BitmapBtn[] m_BtnProf = new BitmapBtn[Commdefines.PROFILE_NUM];
		private BitmapEdit[] m_BtnProfEdit = new BitmapEdit[Commdefines.PROFILE_NUM];

		ExtensionMenu m_extensionMenu;
		#endregion
		/// <summary>
		/// Initialize defined variable.
		/// iSelExten default number is -1.
		/// </summary>
		private int iSelExten = -1;
		int iTextsize = 14;
		int iTextsize1 = 12;
		/// <summary>
		/// Variable for an ongoing SettingData class to manage.
		/// </summary>
		private SettingData m_settingData = Main_Control.ca_Setting.currentProfileData.settingData;
		/// <summary>
		/// This field is static, so all panels share it and each constructor overwrites it.
		/// </summary>
		public static ProfileManage m_profileManage;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		public ProfilePanel(ProfileManage profileManage)
		{
			// This call is required by the ProfilePanel.[Class Designer] require.
			InitializeComponent();

			// Smaller font sizes are used when Commdefines.CurrentResolution is false.
			if (Commdefines.CurrentResolution)
			{
				iTextsize = 14;
				iTextsize1 = 12;
			}
			else
			{
				iTextsize = 12;
				iTextsize1 = 10;
			}

			// Bind custom various methods (include icon buttons and triggers).
			LoadSkin();

			m_profileManage = profileManage;
		}

		private void LoadSkin()
		{
			// Load skin xml and button xml.
			XmlDocument dskin = Main_Control.ca_Setting.xmlSkin;
			XmlDocument dBtn = Main_Control.ca_Setting.xmlBtn;
			string path = Commdefines.SkinPath;

			// Define parent panel's image.
			Bitmap norImage;
			Bitmap overImage;
			Bitmap downImage;
			Bitmap disableImage;

			norImage = PublicObj.GetImageFile("root/PROFILEPANEL/NORMAL", dskin, path);
			overImage = PublicObj.GetImageFile("root/PROFILEPANEL/OVER", dskin, path);
			downImage = PublicObj.GetImageFile("root/PROFILEPANEL/DOWN", dskin, path);
			disableImage = PublicObj.GetImageFile("root/PROFILEPANEL/DISABLE", dskin, path);

			// Define <ProfilePanel Object> this panel's background.
			Framewrok.Tools.BitmapRegion.CreateControlRegion(this, norImage);

			// Add basic button struct which access access to <XML File>.
			ButtonInfo btnInfo = new ButtonInfo(norImage, overImage, downImage, disableImage, downImage, null);
			btnInfo.xmlNode = dBtn.SelectSingleNode("root/PROFILE");
			btnInfo.clickCallback = new MouseEventHandler(Btn_MouseClick);
			btnInfo.doubleClickCallback = new MouseEventHandler(Btn_MouseDoubleClick);
			btnInfo.parent = this;

			// Add btnInfo each Child button class.
			m_btnGameMode.InitBtn(btnInfo, "BUTTON_GAMEMODE");

			#region BITMAPBTN INIT FOR 10 PROFILEBUTTON
			for (int i = 0; i < Commdefines.PROFILE_NUM; i++)
			{
				// Combine an attribute name.
				string btnName = String.Format("Profile_{0}", (i + 1).ToString());

				// new an button which type is BitmapBtn base.
				m_BtnProf[i] = new BitmapBtn();
				m_BtnProf[i].InitBtn(btnInfo, btnName);
                m_BtnProf[i].InitTextColor(Color.FromArgb(255, 255, 255), Color.FromArgb(220, 220, 220), Color.FromArgb(220, 220, 220));
                m_BtnProf[i].BackColor = Color.Red;

				m_BtnProfEdit[i] = new BitmapEdit();
				m_BtnProfEdit[i].InitBtn(btnInfo, btnName);

				// The edit box starts at zero size and hidden. EditName swaps it in for the button
				// on a double click.
				m_BtnProfEdit[i].SetWidthHeight(0, 0);
				m_BtnProfEdit[i].Visible = false;
				m_BtnProfEdit[i].IsSelected = true;
				m_BtnProfEdit[i].IsFileName = true;
				m_BtnProfEdit[i].Font = new Font(Commdefines.FontGOTHIC, iTextsize, FontStyle.Regular);
				m_BtnProfEdit[i].txtEdit.KeyPress += new KeyPressEventHandler(keyPressEventHandler);
				// Profile names are limited to nine characters.
				m_BtnProfEdit[i].txtEdit.MaxLength = 9;
			}
			#endregion

			// Set menu which is pop-up menu.
			SetExtensionMenu();

			// A click elsewhere in the app commits any rename that is in progress.
			Main_Control.ClickAutoEvent += new EventHandler(ClickAutoEvent);
		}

		/// <summary>
		/// Set extension menu to actual position and size and access to <XML File>.
		/// </summary>
		private void SetExtensionMenu()
		{
			// Define <extensionMenu Object> this variable which is show extension menu at the prescribed position.
			Rectangle rect = new Rectangle(m_BtnProf[0].Left, m_BtnProf[0].Height + m_BtnProf[0].Top, m_BtnProf[0].Width, m_BtnProf[0].Height);
			m_extensionMenu = new ExtensionMenu();

			// Saving as access <XML File> instance when this is mouse right click.
			m_extensionMenu.InitMenu(null, rect, Commdefines.FontGOTHIC, iTextsize1);
			m_extensionMenu.Click += new EventHandler(MenuExtension_Click);
		}

		/// <summary>
		/// is the extension menu operation, create, modification, copy, delete, reset, import, export.
		/// </summary>
		/// <param name="sender">Event source</param>
		/// <param name="e">Event data</param>
		private void MenuExtension_Click(object sender, EventArgs e)
		{
			// Clear parent's inheritance and hide Extension Menu.
			m_extensionMenu.Visible = false;

			// Only a ListItem selection triggers an action. Any other click just hides the menu.
			if (m_extensionMenu.SelectedItemObj is ListItem)
			{
				ListItem selectedItem = m_extensionMenu.SelectedItemObj as ListItem;
				ExtensionMenu.MenuIndex menuIndex = (ExtensionMenu.MenuIndex)selectedItem.value;
				switch (menuIndex)
				{
					#region NEW MENU
					case ExtensionMenu.MenuIndex.NewMenu://New
						// Check whether the current setting file is full or not.
						if (m_profileManage.fileList.Count < Commdefines.PROFILE_MAX_NUM)
						{
							m_profileManage.AddFiles();
							Main_Control.ca_Setting.RefreshData(new SettingEvent(SettingEvent.MSG_LIST.MSG_REFRESH_ALL));
						}
						else
						{
							WarnDlg wd = new WarnDlg("WRRNDLG_MAXPROFILE");
							wd.ShowDialog(this);
						}

						break;
					#endregion

					#region CUT MENU
					case ExtensionMenu.MenuIndex.CutMenu://Cut
						// Check whether the current setting file is minimum or not.
						if (m_profileManage.fileList.Count > Commdefines.PROFILE_MIN_NUM)
						{
							WarnDlg delDlg = new WarnDlg("WRRNDLG_DELPROFILE");
							DialogResult dr = delDlg.ShowDialog(this);
							if (dr == DialogResult.OK)
							{
								// iSelExten is set only by a right click on a button whose index
								// is below fileList.Count, and that click is what opens this menu.
								// It is reset to -1 after each cut or copy.
								string pName = m_profileManage.useData.TotalProfileName[iSelExten];
								m_profileManage.DelFile(pName);

								string path = Commdefines.MacroPath + pName;
								if (Directory.Exists(path))
									Directory.Delete(path, true); //recursive delete
	
								string[] allName = m_profileManage.useData.TotalProfileName;
								// Names after iSelExten move up one slot, and the slot at index
								// fileList.Count is then blanked. For example, names A,B,C,D with
								// iSelExten 1 and a count of 3 become A,C,D,empty. Clearing slot
								// iSelExten first lets the next index overwrite it.
								for (int i = 0; i < m_profileManage.fileList.Count + 1; i++)
								{
									if (i == iSelExten)
										allName[i] = string.Empty;
									else if (i > iSelExten)
										allName[i - 1] = allName[i];
								}
								allName[m_profileManage.fileList.Count] = string.Empty;

								// If the deleted profile was the current one, the first remaining
								// name becomes current.
								if (m_profileManage.useData.CurProfileName == pName)
									m_profileManage.useData.CurProfileName = allName[0];
								m_profileManage.useData.SetTotalProfileName(allName);

								Main_Control.ca_Setting.RefreshData(new SettingEvent(SettingEvent.MSG_LIST.MSG_REFRESH_ALL));

								iSelExten = -1;
							}
							else
								return;
						}
						else
						{
							WarnDlg wd = new WarnDlg("WRRNDLG_MINIPROFILE");
							wd.ShowDialog(this);
						}
						break;
					#endregion

					#region COPY MENU
					case ExtensionMenu.MenuIndex.CopyMenu://Copy
						// Check whether the current setting file is full or not.
						if (m_profileManage.fileList.Count < Commdefines.PROFILE_MAX_NUM)
						{
							string oldpName = m_profileManage.useData.TotalProfileName[iSelExten];
							string newpName = m_profileManage.CopyFile(oldpName);

							string Srcpath = Commdefines.MacroPath + oldpName + "\\";
							string Despath = Commdefines.IniPath + "Macros\\" + newpName;
							// The destination folder is created even when the source has no macro
							// folder, so the copy always gets one. Only top-level files are
							// copied, and existing files are overwritten.
							Directory.CreateDirectory(Despath);
							if (Directory.Exists(Srcpath))
							{
								// Checking for files in selected folder.
								string[] files = Directory.GetFiles(Srcpath);

								// Copying selected folder file.
								foreach (string file in files)
								{
									string copyname = Path.GetFileName(file);
									string destFile = Despath + "\\" + copyname;
									File.Copy(file, destFile, true);
								}
							}
							Main_Control.ca_Setting.RefreshData(new SettingEvent(SettingEvent.MSG_LIST.MSG_REFRESH_ALL));
							iSelExten = -1;
						}
						else
						{
							WarnDlg wd = new WarnDlg("WRRNDLG_MAXPROFILE");
							wd.ShowDialog(this);
						}
						break;
					#endregion

					#region DEFAULT MENU
					case ExtensionMenu.MenuIndex.DefaultMenu://Default
						// Keypad setting reload and re-save.
						{
							Main_Control.ca_Setting.currentProfileData.Verify(true);
							// The profile is saved before the device message and the refresh.
							Main_Control.ca_Setting.currentProfileData.Save();
							Main_Control.RunHIDMessage(Commdefines.WM_SET_DEFAULT, 0, 0);
							Main_Control.ca_Setting.RefreshData(new SettingEvent(SettingEvent.MSG_LIST.MSG_REFRESH_ALL));
						}
						break;
					#endregion

					#region EXPORT MENU
					case ExtensionMenu.MenuIndex.Export:
						m_profileManage.ExportFile(m_profileManage.useData.CurProfileName);
						break;
					#endregion

					#region IMPORT MENU
					case ExtensionMenu.MenuIndex.Import:
						// New profile based on the settings.
						if (m_profileManage.fileList.Count < Commdefines.PROFILE_MAX_NUM)
						{
							m_profileManage.ImportFile();
							
							Main_Control.ca_Setting.RefreshData(new SettingEvent(SettingEvent.MSG_LIST.MSG_REFRESH_ALL));
						}
						else
						{
							WarnDlg wd = new WarnDlg("WRRNDLG_MAXPROFILE");
							wd.ShowDialog(this);
						}
                        
						break;
						#endregion
				}
			}

			// Clear parent data.
			m_extensionMenu.Parent = null;
		}

		/// <summary>
		/// Event if clicked a auto close event.
		/// </summary>
		/// <param name="sender">Event.</param>
		/// <param name="e">Event.</param>
		private void ClickAutoEvent(object sender, EventArgs e)
		{
			EndEdit();
		}

		/// <summary>
		/// Event if clicked a profile button.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void Btn_MouseClick(object sender, MouseEventArgs e)
		{
			#region Game mode button.
			if (sender == m_btnGameMode)
			{
				m_settingData.bGamemode = !m_settingData.bGamemode;
				m_btnGameMode.IsSelected = m_settingData.bGamemode;
				// The new game mode is saved before the device message is sent.
				Main_Control.ca_Setting.currentProfileData.Save();
				
				Main_Control.RunHIDMessage(Commdefines.WM_SET_KBMODE, 0, 0);
			}
			#endregion

            #region Profile list right click menu.
            else if (e.Button == MouseButtons.Right)
			{
				for (int i = 0; i < Commdefines.PROFILE_NUM; i++)
				{
                    // select profile
					if (sender == m_BtnProf[i] && i < m_profileManage.fileList.Count)
					{
						iSelExten = i;
						ShowExtensionMenu((Control)sender);
					}
				}
			}
            // The select profile button is the base of the left click execution
			else
			{
				for (int i = 0; i < Commdefines.PROFILE_NUM; i++)
				{
					if (sender == m_BtnProf[i])
					{
						// Buttons at or past fileList.Count do not stand for a profile and are
						// ignored.
						if (m_profileManage.fileList.Count > 0 && i < m_profileManage.fileList.Count)
						{
							// Check whether sender's string has been changed or not.
							if (m_profileManage.useData.CurProfileName != m_BtnProf[i].Text)
							{
                                // 選択されたプロファイルエリアのマクロ一覧から打点マクロを開始させる
                                MacroPanel.iMacroIndex  = 1;

                                // The profile is chosen by the button text, so button texts must
                                // match TotalProfileName.
                                m_profileManage.useData.CurProfileName = m_BtnProf[i].Text;
								Main_Control.ca_Setting.RefreshData(new SettingEvent(SettingEvent.MSG_LIST.MSG_REFRESH_ALL));
								Main_Control.RunHIDMessage(Commdefines.WM_SET_PROFILE, 0, 0);
							}
						}
					}
				}
			}
			#endregion
		}
		
		private void ShowExtensionMenu(Control sender)
		{
			// Estimate popup position's relative coordinate value.
			Point pointRelative = new Point(sender.Left, sender.Bottom);
			// Change pointRelative to actual position form.
			pointRelative = PointToScreen(pointRelative);

			// Set menu position.
			m_extensionMenu.Left = pointRelative.X;
			m_extensionMenu.Top = pointRelative.Y;
			// A second right click on the same button toggles the menu. A right click on a
			// different button always shows it.
			if (m_extensionMenu.Parent == sender)
				m_extensionMenu.Visible = !m_extensionMenu.Visible;
			else
				m_extensionMenu.Visible = true;

			if (m_extensionMenu.Visible)
				m_extensionMenu.Parent = sender;
			else
				m_extensionMenu.Parent = null;
		}

		/// <summary>
		/// To change and display underline status of the button.
		/// </summary>
		/// <param name="ibtn">Parameters of selected button's index.</param>
		private void SelectUnderlineStatus(int ibtn)
		{
			// To change between each button.
			for (int i = 0; i < m_profileManage.fileList.Count; i++)
			{
				if (ibtn == i)
				{
					m_BtnProf[i].InitTextSize(FontStyle.Bold | FontStyle.Underline, iTextsize, Commdefines.FontGOTHICB);
				}
				else
				{
					m_BtnProf[i].InitTextSize(FontStyle.Bold, iTextsize, Commdefines.FontGOTHICB);
					m_BtnProf[i].InitTextSize(FontStyle.Bold, iTextsize, Commdefines.FontGOTHICB);
					m_BtnProf[i].InitTextSize(FontStyle.Bold, iTextsize, Commdefines.FontGOTHICB);
					m_BtnProf[i].InitTextSize(FontStyle.Bold, iTextsize, Commdefines.FontGOTHICB);
				}
			}
		}

		/// <summary>
		/// Profile button event mouse - double click.
		/// </summary>
		/// <param name="sender">Profile Button</param>
		/// <param name="e"> Mouse double click</param>
		private void Btn_MouseDoubleClick(object sender, MouseEventArgs e)
		{
			// Sender is profile button 
			for (int i = 0; i < Commdefines.PROFILE_NUM; i++)
			{
				if (sender == m_BtnProf[i] && i < m_profileManage.fileList.Count)
				{
					EditName(m_BtnProf[i], m_BtnProfEdit[i]);
				}
			}
		}

		/// <summary>
		/// Use button events controling edit name.
		/// </summary>
		/// <param name="targetBtn">File of BitmapBtn class</param>
		/// <param name="editBtn">File of BitmapEdit class</param>
		private void EditName(BitmapBtn targetBtn, BitmapEdit editBtn)
		{
			editBtn.txtEdit.Text = targetBtn.Text;
			targetBtn.Visible = false;
			editBtn.Visible = true;
			editBtn.txtEdit.Focus();
			editBtn.txtEdit.SelectAll();
		}

		/// <summary>
		/// Event in the case of input in edit button per keystroke.
		/// </summary>
		/// <param name="sender">Profile button</param>
		/// <param name="e">Key event</param>
		private void keyPressEventHandler(object sender, KeyPressEventArgs e)
		{
			for (int i = 0; i < Commdefines.PROFILE_NUM; i++)
			{
				if (sender == m_BtnProfEdit[i].txtEdit)
				{
					// Enter (character 13) commits the rename.
					if (e.KeyChar == (char)13)
					{
						EndEdit();
					}
				}
			}
		}
		
		private void EndEdit()
		{
			string[] allName = m_profileManage.useData.TotalProfileName;

			// Any edit box that is visible is closed. Empty or unchanged text only restores the
			// button and does not rename anything.
			for (int i = 0; i < Commdefines.PROFILE_NUM; i++)
			{
				if (m_BtnProfEdit[i].Visible)
				{
					m_BtnProfEdit[i].Visible = false;
					m_BtnProf[i].Visible = true;

					// Changed the setting name and saved it.
					if (m_BtnProfEdit[i].txtEdit.Text.Length > 0 &&
						m_BtnProfEdit[i].txtEdit.Text != m_BtnProf[i].Text)
					{
						// The returned name, not the typed text, is used from here on for the
						// current profile, the name list and the button.
						string nName = m_profileManage.RenameFile(m_BtnProf[i].Text, m_BtnProfEdit[i].txtEdit.Text);

						// This uses the button text before it is overwritten below, so the macro
						// folder is renamed from the old name.
						m_profileManage.RenameMacroDir(m_BtnProf[i].Text, nName);

						if (m_BtnProf[i].Text == m_profileManage.useData.CurProfileName)
							m_profileManage.useData.CurProfileName = nName;

						allName[i] = nName;
						m_BtnProf[i].Text = nName;
						m_profileManage.useData.SetTotalProfileName(allName);
						Main_Control.ca_Setting.RefreshData(new SettingEvent(SettingEvent.MSG_LIST.MSG_REFRESH_ALL));
					}
				}
			}
		}

		/// <summary>
		/// displays all the relevant settings screen.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		public void PutAllSetting(object sender, EventArgs e)
		{
			// This can be raised off the UI thread, so it re-enters itself on the UI thread before
			// touching any controls.
			if (InvokeRequired)
			{ Invoke(new System.Action<object, EventArgs>(PutAllSetting), sender, e); return; }

			if (e is SettingEvent)
			{
				SettingEvent evt = e as SettingEvent;
				if (evt.Msg == SettingEvent.MSG_LIST.MSG_REFRESH_ALL)
				{
					#region variable initial
					UseData useData = m_profileManage.useData;

					for (int i = 0; i < useData.TotalProfileName.Length; i++)
					{
						if (useData.CurProfileName == useData.TotalProfileName[i])
							SelectUnderlineStatus(i);

						// A null name leaves the button's earlier text in place.
						if (useData.TotalProfileName[i] != null)
							m_BtnProf[i].Text = useData.TotalProfileName[i];
						// Every button is hidden first. The loop below then shows only the first
						// fileList.Count buttons, so slots past the list stay hidden whatever text
						// they hold.
						m_BtnProf[i].Hide();
					}

					for (int i = 0; i < m_profileManage.fileList.Count; i++)
					{
						m_BtnProf[i].Show();
					}
					#endregion
					
					#region Sync setting.
					// The macro and profile paths must both point at the current profile before
					// LoadProfile reads it.
					Main_Control.ca_Setting.m_MacroManage.FilePath = Commdefines.MacroPath + useData.CurProfileName + "\\";
					Main_Control.ca_Setting.currentProfileData.FullFilePathName = Commdefines.ProfilePath + useData.CurProfileName + ".xml";
					Main_Control.ca_Setting.currentProfileData.LoadProfile();

					m_btnGameMode.IsSelected = m_settingData.bGamemode;
					#endregion
				}
			}
		}

		/// <summary>
		/// Clean all resources being used.
		/// </summary>
		/// <param name="disposing">If true, clear managed resource; if false, and then clear the unmanaged resources only.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region initial
		/// <summary>
		/// The method does not modify the contents required for support and the editor code to initialize designers.
		/// Use the code editor to modify this method.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
		}
		#endregion
	}
}
