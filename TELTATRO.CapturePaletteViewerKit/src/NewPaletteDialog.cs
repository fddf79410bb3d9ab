/*
 * Modal dialog that asks for a new palette name and turns it into a .capal file location in the My
 * Palettes folder under the user documents path. Validation builds that location, stores it for
 * EnteredUrl, and keeps the dialog open for names that fail the file-name check or that point at a
 * file that already exists.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using TELTATRO.CoreKit;
using TELTATRO.AppKit;

namespace TELTATRO.CapturePaletteViewerKit
{
    public class NewPaletteDialog : Dialog
    {
        /// <summary>
        /// Location computed by the last validation; stays null until OnValidateInput gets past the
        /// name check.
        /// </summary>
        IUrl mUrl;
        #region Fields and Properties
        private System.ComponentModel.IContainer components;
        private Button mOK;
        private Button mCancel;

        private Label mLabel;
        private TextBox mName;
        public string PaletteName
        {
            get { return mName.Text; }
            set { mName.Text = value; }
        }

        public IUrl EnteredUrl
        {
            get { return mUrl; }
            set { mUrl = value; }
        }

        #endregion

        #region Constructor and Destructor

        public NewPaletteDialog()
        {
            InitializeComponent();

            HelpSystemCSHID = "New_Palette_Dialog";
        }
        #endregion

        #region Methods

        protected override void OnDialogInit(EventArgs e)
        {
            base.OnDialogInit(e);
        }

        protected override void OnDialogVisible(EventArgs e)
        {
            base.OnDialogVisible(e);
            // Puts keyboard focus in the name box once the dialog shows, so the user can type at
            // once.
            mName.Select();
        }

        protected override void OnAcceptInput(EventArgs e)
        {
            base.OnAcceptInput(e);
        }

        protected override void OnValidateInput(CancelEventArgs e)
        {
            if (!ValidateFileName(mName, "Palette name", false))
            {
                e.Cancel = true;
                return;
            }
            // For a name such as Arrows this yields Arrows.capal inside the My Palettes folder of
            // the user documents path.
            IUrl url = new Url(Url.UserDocumentsPath);
            url = url.AddFolder("My Palettes");
            url = url.AddFile(mName.Text);
            url = url.ToExtension("capal");
            // Stored before the existence test, so a rejected name still leaves its location in
            // EnteredUrl.
            mUrl = url;
            if (url.DoesFileExist())
            {
                UA.Format("The palette {0} already exists.\n\nPlease enter another name.",
                    url.ToFileSystemPath());
                UA.ReportException();
                ShowValidationError(mName);
                // Cancelling keeps the dialog open and skips the base validation.
                e.Cancel = true;
                return;
            }
            base.OnValidateInput(e);
        }

        #endregion

        #region Dispose & designer

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.mOK = new System.Windows.Forms.Button();
            this.mCancel = new System.Windows.Forms.Button();
            this.mLabel = new System.Windows.Forms.Label();
            this.mName = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // mOK
            // 
            this.mOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.mOK.Location = new System.Drawing.Point(257, 107);
            this.mOK.Name = "mOK";
            this.mOK.TabIndex = 0;
            this.mOK.Text = "OK";
            // 
            // mCancel
            // 
            this.mCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.mCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.mCancel.Location = new System.Drawing.Point(339, 107);
            this.mCancel.Name = "mCancel";
            this.mCancel.TabIndex = 1;
            this.mCancel.Text = "Cancel";
            // 
            // mLabel
            // 
            this.mLabel.AutoSize = true;
            this.mLabel.Location = new System.Drawing.Point(13, 13);
            this.mLabel.Name = "mLabel";
            this.mLabel.Size = new System.Drawing.Size(211, 14);
            this.mLabel.TabIndex = 2;
            this.mLabel.Text = "Enter a name for the palette:";
            // 
            // mName
            // 
            this.mName.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.mName.Location = new System.Drawing.Point(14, 38);
            this.mName.Name = "mName";
            this.mName.Size = new System.Drawing.Size(400, 20);
            this.mName.TabIndex = 3;
            // 
            // NewPaletteDialog
            // 
            this.AcceptButton = this.mOK;
            this.CancelButton = this.mCancel;
            this.ClientSize = new System.Drawing.Size(426, 142);
            this.Controls.Add(this.mName);
            this.Controls.Add(this.mLabel);
            this.Controls.Add(this.mCancel);
            this.Controls.Add(this.mOK);
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(333, 142);
            this.Name = "NewPaletteDialog";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
            this.Text = "New Palette";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        #endregion
    }
}
