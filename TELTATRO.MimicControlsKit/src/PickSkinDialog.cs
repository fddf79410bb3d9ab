/*
 * Lets the user pick a skin file from one of two template folders or by browsing to any file, and
 * previews the chosen skin. On init the folder list is filled and a folder selected, then that
 * folder's matching files fill the template list. Picking a template copies it into the source
 * box. Every change of folder, template or browsed file rebuilds the preview through
 * AquireSkinFile, which builds and returns a skin file loaded from the source path. The folder and
 * template last chosen are saved to the dialog's registry settings and reselected next time.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;

using TELTATRO.AppKit;
using TELTATRO.CoreKit;
using TELTATRO.MimicProjectKit;

namespace TELTATRO.MimicControlsKit
{
	public partial class PickSkinDialog : Dialog
	{
		/// <summary>
		/// File-name patterns built from the skin file extension; used both for the browse filter
		/// and for collecting template files.
		/// </summary>
		string mPatterns;
		
		MimicProject mProject;
		public MimicProject Project {
			get { return mProject; }
			set { mProject=value; }
		}
		
		string mTypeName="Mimic Skin";
		/// <summary>
		/// mTypeFolder names the user-templates subfolder, and mProjectTypeFolder names the
		/// factory-templates subfolder.
		/// </summary>
		string mTypeFolder="Mimic Skins";
		string mProjectTypeFolder="Mimic Skins";
		
		/// <summary>
		/// The skin file last built by AquireSkinFile; each call replaces it.
		/// </summary>
		MimicSkinFile mSkinFile;
		
		public PickSkinDialog()
		{
			InitializeComponent();
		
			mPatterns=Url.ExtensionListToPatternList(MimicSkinFile.Extension);
			
			HelpSystemCSHID="Pick_Skin_Dialog";
		}
		
		protected override bool OnControlClicked(Control c)
		{
			if(c==mBrowse) {
				// The file dialog's folder is remembered under the key AddSkinToProject. On OK the
				// path goes into the source box, OnUpdateUI re-enables Import and the preview
				// reloads; returning true marks the click as handled.
				using(OpenFileDialog ofd=new OpenFileDialog()) {
					ofd.RestoreDirectory=true;
					ofd.Filter="";
					ofd.Filter+=string.Format("{0} Files ({1})|{1}",mTypeName,mPatterns);
					
					RestoreFileDialog(ofd,"AddSkinToProject");
					DialogResult dr=ofd.ShowDialog(this);
					if(dr==DialogResult.OK) {
						mSource.Text=ofd.FileName;
						StoreFileDialog(ofd,"AddSkinToProject");
						OnUpdateUI(mSource);
						UpdatePreview();
					}
				}
				return true;
			}
			return base.OnControlClicked (c);
		}
		
		
		protected override void OnDialogInit (System.EventArgs e)
		{
			base.OnDialogInit (e);
			
			Url.UserDocumentsPath.AddFolder("My Mimic Skins");
			
			// Folders must be loaded first because LoadFolder reads the selected folder; the last
			// call then fills the source box and preview from the template that LoadFolder
			// selected.
			LoadFolders();
			LoadFolder();
			
			OnSelectedIndexChanged(mTemplates);
		}

		protected override void OnDialogVisible(System.EventArgs e)
		{
			base.OnDialogVisible(e);
		}
		
		protected override void OnSelectedIndexChanged(Control c)
		{
			if(c==mFolders) {
				LoadFolder();
				UpdatePreview();
			}
			else if(c==mTemplates) {
				// The preview and validation both work from the source box, so the selected
				// template's string is copied there.
				mSource.Text=GetControlString(mTemplates);
				UpdatePreview();
			}
			else base.OnSelectedIndexChanged(c);
		}
		
		protected override void OnUpdateUI(Control c)
		{
			bool v;
		
			// Import is enabled whenever the source box holds any text; whether that file exists
			// is checked only in OnValidateInput.
			v=!string.IsNullOrEmpty(GetControlString(mSource));
			mOK.Enabled=v;
			
			base.OnUpdateUI(c);
		}
		
		protected override void OnValidateInput(CancelEventArgs e)
		{
			// The dialog will not close unless the source path names an existing file.
			if(!ValidateExistingFile(mSource,"Source File")) {
				e.Cancel=true;
				return;
			}
			base.OnValidateInput(e);
		}
		
		/// <summary>
		/// works like a constructor. 
		/// 
		/// Creates a skin file, then loads it from the source path if that file exists, and returns it. 
		/// </summary>
		public MimicSkinFile AquireSkinFile()
		{
			// Each call creates a new skin file on the shared temporary project; a path that names
			// no existing file yields an unloaded one.
			mSkinFile=new MimicSkinFile(MimicProject.SharedTemporaryProject);
			
			Url px=new Url(mSource.Text);
			if(px.DoesFileExist()) {
				mSkinFile.Load(px);
			}
			return mSkinFile;
		}
		
		void UpdatePreview()
		{
			mPreview.LoadSkin(AquireSkinFile());
		}
		
		void LoadFolder()
		{
			ClearList(mTemplates);
			
			Url folder=GetControl(mFolders) as Url;
			// With no folder selected, or a folder with no matching files, the list is disabled
			// and shows one placeholder entry.
			if(folder==null) {
				mTemplates.Enabled=false;
				AddList(mTemplates,folder,"[No folder is selected]");
				return;
			}
			
			UrlList templates=new UrlList();
			FileSystem.Shared.CollectFiles(folder,templates,mPatterns,FileTreeOperation.Default);

			if(templates.Count==0) {
				mTemplates.Enabled=false;
				AddList(mTemplates,folder,"[Selected folder is empty]");
				return;
			}
			mTemplates.Enabled=true;
			AddFileNameOnlyList(mTemplates,templates,false);

			// Reselects the saved template; if there is none, or it is not in this folder, the
			// first entry is selected (the list is known to be non-empty here).
			string s=Registry.GetAttributeString("Template");
				if(s!=null) SetControl(mTemplates,s);
			if(GetControl(mTemplates)==null) mTemplates.SelectedIndex=0;
		}
		
		void LoadFolders()
		{
			ClearList(mFolders);
			
			// Factory Templates
			// applanguage:/Templates/Mimic Skins
			Url folder=new Url("applanguage:/Templates/"+mProjectTypeFolder);
			// Two fixed entries: the factory folder under the application language path and the
			// user templates folder in the user's documents, each with the folder Url as its
			// value.
			AddList(mFolders,folder,"Factory Templates");
			
			// ~/Documents/User Templates/Mimic Skins
			// User Templates
			folder=new Url(Url.UserDocumentsPath);
			folder.AppendFolder(SharedStrings.UserTemplates);
			folder.AppendFolder(mTypeFolder);
			AddList(mFolders,folder,SharedStrings.UserTemplates);
			
			string s=Registry.GetAttributeString("Folder");
				if(s!=null) SetControl(mFolders,s);
			// Falls back to the first entry, the factory folder, when no saved folder matches.
			if(GetControl(mFolders)==null) SelectItemAt(mFolders,0);
		}
		
		protected override void SaveSettings()
		{
			// Saved here so that LoadFolders and LoadFolder can reselect them next time.
			Registry.Set("Folder",GetControlString(mFolders));
			Registry.Set("Template",GetControlString(mTemplates));
			
			base.SaveSettings();
		}
	}
}
