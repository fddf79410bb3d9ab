/*
 * Writes a supplied skin file to disk as XML at a path the user picks. On open, OnDialogInit fills
 * the folder list, lists the skin files in the selected folder, previews the skin and proposes a
 * default target path. The browse button or a folder change can replace that target path. On Save,
 * OnValidateInput writes the file, and any failed step cancels closing. SaveSettings stores the
 * chosen folder and template in Registry, and LoadFolders and LoadFolder read them back the next
 * time the dialog opens. SkinFileToExport must be set before Save, since the save step calls
 * ToXmlDocument on it.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;

using TELTATRO.AppKit;
using TELTATRO.MimicProjectKit;
using TELTATRO.CoreKit;
using TELTATRO.XmlKit;

namespace TELTATRO.MimicControlsKit {
    public partial class SaveSkinDialog : Dialog {
        public SaveSkinDialog() : base() {
            this.InitializeComponent();
            // Built once from the skin extension and used in two places: as the SaveFileDialog
            // filter pattern and as the match pattern when collecting template files.
            mPatterns = Url.ExtensionListToPatternList(MimicSkinFile.Extension);
            this.HelpSystemCSHID = "Save_Skin_Dialog";
        }

        #region Public Members
        public MimicSkinFile SkinFileToExport {
            get { return mSkinFileToExport; }
            set { mSkinFileToExport = value; }
        }
        public MimicProject Project {
            get { return mProject; }
            set { mProject = value; }
        }
        /// <summary>
        /// Builds a new Url from whatever the text box holds at the moment it is read, so it
        /// reflects manual edits as well as browse results.
        /// </summary>
        public IUrl SelectedTarget {
            get { return new Url(mTarget.Text); }
        }
        #endregion
        #region Protected And Internal Members
        protected override bool OnControlClicked(Control c) {
            if (c == mBrowse) {

                using (SaveFileDialog sfd = new SaveFileDialog()) {
                    sfd.RestoreDirectory = true;
                    sfd.Filter = "";
                    // The filter is display text, then "|", then the pattern, so the dialog shows
                    // "Mimic Skin Files (...)" and matches on the same pattern list.
                    sfd.Filter += string.Format("{0} Files ({1})|{1}", mTypeName, mPatterns, mPatterns);
                    string folder = GetControlString(mFolders);

                    // When a folder is selected, it is created if missing so that InitialDirectory
                    // names a real directory. Otherwise the last location stored under
                    // "AddSkinToProject" is restored.
                    if (folder != "") {
                        Url url = new Url(folder);
                        if (!url.DoesDirectoryExist()) {
                            FileSystem.Shared.TryCreateDirectory(url);
                        }
                        sfd.InitialDirectory = url.ToFileSystemPath();
                    } else {
                        this.RestoreFileDialog(sfd, "AddSkinToProject");
                    }

                    // Show the dialog
                    DialogResult dr = sfd.ShowDialog(this);

                    // Only a confirmed choice changes the target, stores the location and
                    // refreshes the UI, which re-evaluates whether Save is enabled.
                    if (dr == DialogResult.OK) {
                        mTarget.Text = sfd.FileName;
                        this.StoreFileDialog(sfd, "AddSkinToProject");
                        this.OnUpdateUI(mTarget);
                        UpdatePreview();
                    }
                }

                // Returning true marks the browse click as handled, so the base handler does not
                // also run.
                return true;
            }

            return base.OnControlClicked(c);
        }
        protected override void OnDialogInit(EventArgs e) {
            base.OnDialogInit(e);

            Url.UserDocumentsPath.AddFolder("My Mimic Skins");
            
            // LoadFolders must run first because LoadFolder reads the folder selection. The final
            // call then sets the default target path and reloads the template list again.
            this.LoadFolders();
            this.LoadFolder();
            UpdatePreview();
            
            this.OnSelectedIndexChanged(mFolders);
        }
        protected override void OnDialogVisible(EventArgs e) {
            base.OnDialogVisible(e);
        }
        protected override void OnSelectedIndexChanged(Control c) {
            if (c == mFolders) {
                this.LoadFolder();
                IUrl url = new Url(this.GetControlString(mFolders));
                // The target becomes "MySkin" plus the skin extension inside the selected folder,
                // which overwrites any path typed or browsed earlier.
                url = url.AddFile("MySkin", MimicSkinFile.Extension);

                mTarget.Text = url.ToFileSystemPath();
            } else {
                base.OnSelectedIndexChanged(c);
            }
        }
        protected override void OnUpdateUI(Control c) {
            mOK.Enabled = (this.GetControl(mTarget) != null);

            base.OnUpdateUI(c);
        }
        /// <summary>
        /// Each failing step sets Cancel and returns early, so the dialog stays open and base
        /// validation is skipped.
        /// </summary>
        protected override void OnValidateInput(CancelEventArgs e) {
            if (!this.ValidateOverwrite(mTarget, "Target File")) {
                e.Cancel = true;
                return;
            }

            IUrl targetFile = this.SelectedTarget;

            // An existing file is first made writable and then recycled, so the write below goes
            // to a free path.
            if (targetFile.DoesFileExist()) {
                if (!this.UA.TryMakeWritable(targetFile)) {
                    e.Cancel = true;
                    return;
                }

                if (!this.UA.TryRecycleFile(targetFile)) {
                    e.Cancel = true;
                    return;
                }
            }

            // The XML is serialized into memory before anything is written to the target file. The
            // using block disposes the stream whether or not the write succeeds.
            using (MemoryStream ms = XmlDocumentWrapper.SaveToMemory(SkinFileToExport.ToXmlDocument())) {
                if (!this.UA.TryWriteToDisk(ms, targetFile)) {
                    e.Cancel = true;
                    return;
                }
            }

            base.OnValidateInput(e);
        }
        private void UpdatePreview() {
            mPreview.LoadSkin(mSkinFileToExport);
        }
        private void LoadFolder() {
            this.ClearList(mTemplates);

            Url folder = this.GetControl(mFolders) as Url;

            // With no folder selected, or with an empty folder, the list gets one placeholder
            // entry and is disabled, so no template can be picked.
            if (folder == null) {
                mTemplates.Enabled = false;
                this.AddList(mTemplates, folder, "[No folder is selected]");
            } else {
                UrlList templatesList = new UrlList();

                FileSystem.Shared.CollectFiles(folder, templatesList, mPatterns, FileTreeOperation.IncludeTopFolder);

                if (templatesList.Count == 0) {
                    mTemplates.Enabled = false;
                    this.AddList(mTemplates, folder, "[Selected folder is empty]");
                } else {
                    mTemplates.Enabled = true;
                    this.AddFileNameOnlyList(mTemplates, templatesList, false);

                    // The stored template name is tried first. If it matches nothing in this
                    // folder, the first entry is selected instead.
                    string templateName = Registry.GetAttributeString("Template");
                    if (templateName != null) {
                        this.SetControl(mTemplates, templateName);
                    }

                    if (this.GetControl(mTemplates) == null) {
                        mTemplates.SelectedIndex = 0;
                    }
                }
            }
        }
        private void LoadFolders() {
            this.ClearList(mFolders);

            // Only one folder entry is added: the user documents path, then the UserTemplates
            // folder, then "Mimic Skins", labelled with SharedStrings.UserTemplates.
            Url folder = new Url(Url.UserDocumentsPath);
            folder.AppendFolder(SharedStrings.UserTemplates);
            folder.AppendFolder(mTypeFolder);

            this.AddList(mFolders, folder, SharedStrings.UserTemplates);

            string folderName = Registry.GetAttributeString("Folder");
            if (folderName != null) {
                this.SetControl(mFolders, folderName);
            }

            if (this.GetControl(mFolders) == null) {
                this.SelectItemAt(mFolders, 0);
            }
        }
        /// <summary>
        /// These keys are the ones LoadFolders and LoadFolder read back when the dialog next opens.
        /// </summary>
        protected override void SaveSettings() {
            Registry.Set("Folder", this.GetControlString(mFolders));
            Registry.Set("Template", this.GetControlString(mTemplates));

            base.SaveSettings();
        }
        #endregion
        #region Private Members
        private string mPatterns;
        private MimicProjectKit.MimicProject mProject;
        private MimicProjectKit.MimicSkinFile mSkinFileToExport;
        private string mTypeName = "Mimic Skin";
        private string mTypeFolder = "Mimic Skins";
        #endregion
    }
    public delegate TargetPropertiesDialog CreateTargetPropertiesDialogDelegate();
}
