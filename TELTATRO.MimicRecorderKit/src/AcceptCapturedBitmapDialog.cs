/*
 * Shows the first frame of a captured movie, asks for a name, and saves the movie under the
 * project's base URL when the dialog is accepted. The caller must set Movie before the dialog
 * initialises. OnDialogInit builds the preview and OnDialogVisible supplies a default name.
 * OnValidateInput then checks the name, refuses an existing target and saves, and it keeps the
 * dialog open if any of these steps fails.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using System.IO;

using TELTATRO.CoreKit;
using TELTATRO.AppKit;
using TELTATRO.MimicProjectKit;
using TELTATRO.ImageViewerKit;

namespace TELTATRO.MimicRecorderKit {
    public class AcceptCapturedBitmapDialog : Dialog {
        private IContainer components;

        private Button mOK;
        private Button mCancel;
        private Label mLabel;
        private ComboBox mName;
        private GroupBox mPreviewBox;

        /// <summary>
        /// Must be set through Movie before initialisation unless PreviewMode is on, because both
        /// the preview and GetTargetFile read it.
        /// </summary>
        private MimicMovieFile mMovie;
        private PictureBox mPreview;

        protected override void Dispose(bool disposing) {
            if (disposing && this.components != null) {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            this.mOK = new System.Windows.Forms.Button();
            this.mCancel = new System.Windows.Forms.Button();
            this.mLabel = new System.Windows.Forms.Label();
            this.mName = new System.Windows.Forms.ComboBox();
            this.mPreviewBox = new System.Windows.Forms.GroupBox();
            this.SuspendLayout();
            // 
            // mOK
            // 
            this.mOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.mOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.mOK.Location = new System.Drawing.Point(245, 257);
            this.mOK.Name = "mOK";
            this.mOK.Size = new System.Drawing.Size(82, 23);
            this.mOK.TabIndex = 0;
            this.mOK.Text = "OK";
            // 
            // mCancel
            // 
            this.mCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.mCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.mCancel.Location = new System.Drawing.Point(333, 257);
            this.mCancel.Name = "mCancel";
            this.mCancel.Size = new System.Drawing.Size(82, 23);
            this.mCancel.TabIndex = 1;
            this.mCancel.Text = "Cancel";
            // 
            // mLabel
            // 
            this.mLabel.AutoSize = true;
            this.mLabel.Location = new System.Drawing.Point(13, 13);
            this.mLabel.Name = "mLabel";
            this.mLabel.Size = new System.Drawing.Size(194, 13);
            this.mLabel.TabIndex = 4;
            this.mLabel.Text = "Please enter a name for the new movie:";
            // 
            // mName
            // 
            this.mName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.mName.FormattingEnabled = true;
            this.mName.Location = new System.Drawing.Point(16, 30);
            this.mName.Name = "mName";
            this.mName.Size = new System.Drawing.Size(399, 21);
            this.mName.TabIndex = 5;
            // 
            // mPreviewBox
            // 
            this.mPreviewBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.mPreviewBox.Location = new System.Drawing.Point(16, 58);
            this.mPreviewBox.Name = "mPreviewBox";
            this.mPreviewBox.Size = new System.Drawing.Size(399, 193);
            this.mPreviewBox.TabIndex = 6;
            this.mPreviewBox.TabStop = false;
            // 
            // AcceptCapturedBitmapDialog
            // 
            this.AcceptButton = this.mOK;
            this.CancelButton = this.mCancel;
            this.ClientSize = new System.Drawing.Size(427, 293);
            this.Controls.Add(this.mPreviewBox);
            this.Controls.Add(this.mName);
            this.Controls.Add(this.mLabel);
            this.Controls.Add(this.mCancel);
            this.Controls.Add(this.mOK);
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(434, 214);
            this.Name = "AcceptCapturedBitmapDialog";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
            this.Text = "Accept New Movie";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        public MimicMovieFile Movie {
            get { return this.mMovie; }
            set { this.mMovie = value; }
        }

        public AcceptCapturedBitmapDialog() {
            InitializeComponent();

            SetControlProperty(this.mName, "SaveValue", true);
            SetControlProperty(this.mName, "SaveItems", true);
        }

        protected override void OnDialogInit(EventArgs e) {
            base.OnDialogInit(e);

            // The preview box is built here rather than in InitializeComponent, so it exists even
            // in preview mode, where no frame is loaded into it.
            this.mPreview = new PictureBox();
            this.mPreview.Dock = DockStyle.Fill;
            this.mPreview.SizeMode = PictureBoxSizeMode.Zoom;
            this.mPreviewBox.Controls.Add(this.mPreview);

            if (PreviewMode) {
                // Is instance used for prewiew ? 
                return;
            }

            // Show first frame of the video
            this.mPreview.Image = mMovie.NormalFrames[0].OrigBitmap;
        }

        protected override void OnDialogVisible(EventArgs e) {
            base.OnDialogVisible(e);

            // An empty name becomes "Movie" each time the dialog shows, and a non-empty name is
            // left as it is.
            if (this.mName.Text == "") {
                this.mName.Text = "Movie";
            }
            this.mName.Focus();
        }

        protected override bool OnControlClicked(Control c) {
            return base.OnControlClicked(c);
        }

        protected override void OnAcceptInput(EventArgs e) {
            base.OnAcceptInput(e);
        }

        protected override void OnValidateInput(System.ComponentModel.CancelEventArgs e) {
            if (!ValidateFileName(this.mName, "File name", false)) {
                e.Cancel = true;
                return;
            }

            // An existing target is refused rather than overwritten: the name box is flagged and
            // validation is cancelled before any save.
            IUrl target = GetTargetFile();
            if (target.DoesFileExist()) {
                UA.Format("The movie {0} exists. Please enter another file name", target.GetFileNameAndExtension());
                UA.ReportException();
                ShowValidationError(this.mName);
                e.Cancel = true;
                return;
            }

            // Saving happens during validation, so a failed save cancels it and the dialog stays
            // open with the name still editable.
            if (!TrySaveMovie(target)) {
                e.Cancel = true;
                return;
            }
            base.OnValidateInput(e);
        }

        protected override void OnUpdateUI(Control c) {
            base.OnUpdateUI(c);
        }

        protected IUrl GetTargetFile() {
            string filename = this.mName.Text;
            // For the name "Demo", the result is the file "Demo" with extension
            // MimicMovieFile.Extension, inside a folder named "Demo." + MimicMovieFile.Extension +
            // "f" under the project's base URL. Each movie therefore gets its own folder.
            string foldername = filename + "." + MimicMovieFile.Extension + "f";

            Url url = this.mMovie.Project.BaseUrl.AddFolder(foldername).AddFile(filename).ToUrl();
            url.Extension = MimicMovieFile.Extension;
            return url;
        }

        protected bool TrySaveMovie(IUrl target) {
            try {
                mMovie.SaveAs(target);
                return true;
            } catch (Exception ex) {
                // Any exception from SaveAs is caught and reported, and the false result makes
                // OnValidateInput cancel.
                ExecContext.LastException = ex;
                UA.ReportLastException("Failed to save movie", ExecContext);
                return false;
            }
        }
    }
}
