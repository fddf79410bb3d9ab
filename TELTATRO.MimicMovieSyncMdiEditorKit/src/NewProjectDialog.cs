/*
 * Dialog that pairs a new movie file with an old one. Both combo boxes start with recently used
 * movie files. Updating the new movie box reads that file's xml:lang into the language list and,
 * when an older version is recorded for it and exists, fills in the old movie. On commit the
 * inputs are checked, the chosen language is written into the new movie file, and the old movie is
 * recorded as its old version.
 */
using System;
using System.Windows.Forms;
using TELTATRO.AppKit;
using TELTATRO.CoreKit;
using TELTATRO.MimicProjectKit;
using System.ComponentModel;
using System.Xml;
using TELTATRO.XmlKit;

namespace TELTATRO.MimicMovieSyncMdiEditorKit
{
	public class NewProjectDialog : Dialog
	{
        public string NewMovie
        {
            get { return mNewMovie.Text; }
            set { mNewMovie.Text = value; }
        }
        public string OldMovie
        {
            get { return mOldMovie.Text; }
            set { mOldMovie.Text = value; }
        }

		public NewProjectDialog()
		{
            InitializeComponent();
            base.HelpSystemCSHID = "Open_Mimic_Projects_Dialog";
		}
        /// <summary>
        /// Handles the two browse buttons and returns true so the base class skips those clicks; a
        /// cancelled browse leaves the box unchanged, and other controls go to the base.
        /// </summary>
        protected override bool OnControlClicked(Control c)
        {
            if (c == mBrowseNew)
            {
                string title = Browse("Select the New Movie");
                if (title != null)
                {
                    mNewMovie.Text = title;
                    // Runs the update step by hand, so a browsed file also refreshes the language
                    // and the suggested old movie.
                    OnUpdateUI(mNewMovie);
                }
                return true;
            }
            else if (c == mBrowseOld)
            {
                string title = Browse("Select the Old Movie");
                if (title != null)
                {
                    mOldMovie.Text = title;
                    OnUpdateUI(mOldMovie);
                }
                return true;
            }
            return base.OnControlClicked(c);
        }
        protected override void OnDialogInit(EventArgs e)
        {
            base.OnDialogInit(e);
            // Both boxes get the same recent-files list, filtered to the movie extension.
            base.LoadRecentFiles("Mimic/MimicMdiEditor/RecentFiles", mNewMovie, MimicMovieFile.Extension);
            base.LoadRecentFiles("Mimic/MimicMdiEditor/RecentFiles", mOldMovie, MimicMovieFile.Extension);
            ClearList(mLanguages);
            foreach (XmlLanguage lang in XmlLanguageManager.Shared)
            {
                // Every language except the one coded "none" is offered, added with its code and
                // its language name.
                if (lang.Code != "none")
                    AddList(mLanguages, lang.Code, lang.Language);
            }
        }

        protected override void OnDialogVisible(EventArgs e)
        {
            base.OnDialogVisible(e);
            mNewMovie.Select();
        }
		/// <summary>
		/// Only a non-empty path to an existing file is read; an empty or missing path leaves the
		/// other controls as they are.
		/// </summary>
		protected override void OnUpdateUI(Control c)
		{
            base.OnUpdateUI(c);
            if (c == mNewMovie)
            {
                if (!String.IsNullOrEmpty(mNewMovie.Text))
                {
                    IUrl newMovieUrl = new Url(mNewMovie.Text);
                    if (newMovieUrl.DoesFileExist())
                    {
                        XmlDocument doc = new XmlDocument();
                        // With no resolver, loading doesn't fetch external DTDs or entities
                        // referenced by the movie XML.
                        doc.XmlResolver = null;
                        doc.Load(mNewMovie.Text);
                        string language = doc.DocumentElement.GetAttributeString("xml:lang");
                        if (!String.IsNullOrEmpty(language))
                        {
                            // An empty or absent xml:lang leaves the current language selection
                            // unchanged.
                            SetControl(mLanguages, language);
                        }
                        IUrl oldMovieUrl = MimicMovieFile.AquireOldVersion(newMovieUrl);
                        if (oldMovieUrl != null && oldMovieUrl.DoesFileExist())
                        {
                            mOldMovie.Text = oldMovieUrl.ToFileSystemPath();
                            // Replaced only when a recorded old version exists on disk; otherwise
                            // whatever the user entered stays.
                            OnUpdateUI(mOldMovie);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Checks run in order and stop at the first failure, cancelling the close: the new movie
        /// must be an existing file, then the old one, then the two must differ.
        /// </summary>
        protected override void OnValidateInput(System.ComponentModel.CancelEventArgs e)
        {
            PathValidator pv = new PathValidator("New Movie", false);
            pv.CheckExistFile = true;
            if (!pv.TryValidateWithUI(GetControlString(mNewMovie)))
            {
                e.Cancel = true;
                return;
            }
            pv = new PathValidator("Old Movie", false);
            pv.CheckExistFile = true;
            if (!pv.TryValidateWithUI(GetControlString(mOldMovie)))
            {
                e.Cancel = true;
                return;
            }
            string xmlNew = GetControlString(mNewMovie);
            string xmlOld = GetControlString(mOldMovie);
            // Paths are compared as exact strings.
            if (xmlNew == xmlOld)
            {
                UserAssistent ua = new UserAssistent();
                ua.ReportException("The new and the old must be different movies.");
                e.Cancel = true;
                return;
            }
            string language = GetControlString(mLanguages);
            // Only a chosen language is written, and it rewrites the new movie file on disk before
            // the dialog closes.
            if (!String.IsNullOrEmpty(language))
            {
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.Load(xmlNew);
                XmlNodeWrapper.SetAttribute(doc.DocumentElement, "xml:lang", language);
                doc.Save(xmlNew);
            }
            MimicMovieFile.SetOldVersion(new Url(xmlNew), xmlOld);
            base.OnValidateInput(e); // Has to be last in a Commit
        }
        /// <summary>
        /// Shows a file picker limited to movie files, restoring its state under the "NewProject"
        /// key and saving it only on OK; returns the chosen path, or null when cancelled.
        /// </summary>
        protected string Browse(string caption)
        {
            using (OpenFileDialog d = new OpenFileDialog())
            {
                d.Title = caption;
                d.RestoreDirectory = true;
                d.Filter = "";
                AddFilterExtensionList(d, "Files", MimicMovieFile.Extension);
                RestoreFileDialog(d, "NewProject");
                DialogResult res = d.ShowDialog(this);
                if (res == DialogResult.OK)
                {
                    StoreFileDialog(d, "NewProject");
                    return d.FileName;
                }
            }
            return null;
        }
        #region Windows Form Designer generated code

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
        {
            this.mOK = new System.Windows.Forms.Button();
            this.mCancel = new System.Windows.Forms.Button();
            this.mLabel = new System.Windows.Forms.Label();
            this.mNewMovie = new System.Windows.Forms.ComboBox();
            this.mBrowseNew = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.mOldMovie = new System.Windows.Forms.ComboBox();
            this.mBrowseOld = new System.Windows.Forms.Button();
            this.mLanguages = new System.Windows.Forms.ComboBox();
            this.label3 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // mOK
            // 
            this.mOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.mOK.AutoEllipsis = true;
            this.mOK.Location = new System.Drawing.Point(433, 254);
            this.mOK.Name = "mOK";
            this.mOK.Size = new System.Drawing.Size(75, 23);
            this.mOK.TabIndex = 9;
            this.mOK.Text = "OK";
            // 
            // mCancel
            // 
            this.mCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.mCancel.AutoEllipsis = true;
            this.mCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.mCancel.Location = new System.Drawing.Point(515, 254);
            this.mCancel.Name = "mCancel";
            this.mCancel.Size = new System.Drawing.Size(75, 23);
            this.mCancel.TabIndex = 10;
            this.mCancel.Text = "Cancel";
            // 
            // mLabel
            // 
            this.mLabel.AutoSize = true;
            this.mLabel.Location = new System.Drawing.Point(13, 13);
            this.mLabel.Name = "mLabel";
            this.mLabel.Size = new System.Drawing.Size(194, 13);
            this.mLabel.TabIndex = 0;
            this.mLabel.Text = "Enter the new movie and the old movie:";
            // 
            // mNewMovie
            // 
            this.mNewMovie.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.mNewMovie.FormattingEnabled = true;
            this.mNewMovie.Location = new System.Drawing.Point(16, 66);
            this.mNewMovie.Margin = new System.Windows.Forms.Padding(3, 3, 3, 2);
            this.mNewMovie.Name = "mNewMovie";
            this.mNewMovie.Size = new System.Drawing.Size(537, 21);
            this.mNewMovie.TabIndex = 2;
            // 
            // mBrowseNew
            // 
            this.mBrowseNew.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.mBrowseNew.Location = new System.Drawing.Point(559, 66);
            this.mBrowseNew.Name = "mBrowseNew";
            this.mBrowseNew.Size = new System.Drawing.Size(30, 21);
            this.mBrowseNew.TabIndex = 3;
            this.mBrowseNew.Text = "...";
            // 
            // label2
            // 
            this.label2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(12, 46);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(83, 13);
            this.label2.TabIndex = 1;
            this.label2.Text = "The new movie:";
            // 
            // label1
            // 
            this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 150);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(77, 13);
            this.label1.TabIndex = 6;
            this.label1.Text = "The old movie:";
            // 
            // mOldMovie
            // 
            this.mOldMovie.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.mOldMovie.FormattingEnabled = true;
            this.mOldMovie.Location = new System.Drawing.Point(15, 166);
            this.mOldMovie.Margin = new System.Windows.Forms.Padding(3, 3, 3, 2);
            this.mOldMovie.Name = "mOldMovie";
            this.mOldMovie.Size = new System.Drawing.Size(538, 21);
            this.mOldMovie.TabIndex = 7;
            // 
            // mBrowseOld
            // 
            this.mBrowseOld.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.mBrowseOld.Location = new System.Drawing.Point(559, 166);
            this.mBrowseOld.Name = "mBrowseOld";
            this.mBrowseOld.Size = new System.Drawing.Size(30, 21);
            this.mBrowseOld.TabIndex = 8;
            this.mBrowseOld.Text = "...";
            // 
            // mLanguages
            // 
            this.mLanguages.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.mLanguages.FormattingEnabled = true;
            this.mLanguages.Location = new System.Drawing.Point(76, 92);
            this.mLanguages.Name = "mLanguages";
            this.mLanguages.Size = new System.Drawing.Size(168, 21);
            this.mLanguages.TabIndex = 5;
            this.mLanguages.Visible = false;
            // 
            // label3
            // 
            this.label3.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(12, 95);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(58, 13);
            this.label3.TabIndex = 4;
            this.label3.Text = "Language:";
            this.label3.Visible = false;
            // 
            // NewProjectDialog
            // 
            this.AcceptButton = this.mOK;
            this.CancelButton = this.mCancel;
            this.ClientSize = new System.Drawing.Size(602, 289);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.mLanguages);
            this.Controls.Add(this.mBrowseOld);
            this.Controls.Add(this.mOldMovie);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.mBrowseNew);
            this.Controls.Add(this.mNewMovie);
            this.Controls.Add(this.mLabel);
            this.Controls.Add(this.mCancel);
            this.Controls.Add(this.mOK);
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(434, 176);
            this.Name = "NewProjectDialog";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
            this.Text = "Open";
            this.ResumeLayout(false);
            this.PerformLayout();

		}
		#endregion

        #region Miscalleaneous

        private Button mOK;
        private Button mCancel;
        private Label mLabel;
        private System.Windows.Forms.ComboBox mNewMovie;
        private System.Windows.Forms.Button mBrowseNew;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ComboBox mOldMovie;
        private System.Windows.Forms.Button mBrowseOld;
        /// <summary>
        /// The designer hides this list and its label, yet OnDialogInit still fills it and
        /// OnValidateInput still reads it.
        /// </summary>
        private System.Windows.Forms.ComboBox mLanguages;
        private System.Windows.Forms.Label label3;
        private System.ComponentModel.IContainer components;
        #endregion
    }
}
