/*
 * Asks for a library name and, on validation, turns it into a .miflib url in the libraries folder,
 * exposed as EnteredUrl. Validation rejects invalid file names and names whose file already
 * exists, and keeps the dialog open with an error. The caller reads EnteredUrl after Run returns;
 * the dialog itself creates no file.
 */
using TELTATRO.AppKit;
using TELTATRO.CoreKit;
using TELTATRO.MimicProjectKit;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
namespace TELTATRO.MimicFramesLibraryViewerKit
{
    public class NewLibraryDialog : Dialog
    {
        private IContainer components;
        private Button mOK;
        private Button mCancel;
        private Label mLabel;
        private TextBox mName;
        private IUrl mUrl;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }
        private void InitializeComponent()
        {
            this.mOK = new Button();
            this.mCancel = new Button();
            this.mLabel = new Label();
            this.mName = new TextBox();
            base.SuspendLayout();
            this.mOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.mOK.Location = new Point(0x101, 0x6b);
            this.mOK.Name = "mOK";
            this.mOK.TabIndex = 0;
            this.mOK.Text = "OK";
            this.mCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.mCancel.DialogResult = DialogResult.Cancel;
            this.mCancel.Location = new Point(0x153, 0x6b);
            this.mCancel.Name = "mCancel";
            this.mCancel.TabIndex = 1;
            this.mCancel.Text = "Cancel";
            this.mLabel.AutoSize = true;
            this.mLabel.Location = new Point(13, 13);
            this.mLabel.Name = "mLabel";
            this.mLabel.Size = new Size(0xd3, 14);
            this.mLabel.TabIndex = 2;
            this.mLabel.Text = "Enter a name for the library:";
            this.mName.Anchor = AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top | AnchorStyles.Bottom;
            this.mName.Location = new Point(14, 0x26);
            this.mName.Name = "mName";
            this.mName.Size = new Size(0x190, 20);
            this.mName.TabIndex = 3;
            base.AcceptButton = this.mOK;
            base.CancelButton = this.mCancel;
            base.ClientSize = new Size(0x1aa, 0x8e);
            base.Controls.Add(this.mName);
            base.Controls.Add(this.mLabel);
            base.Controls.Add(this.mCancel);
            base.Controls.Add(this.mOK);
            base.MinimizeBox = false;
            this.MinimumSize = new Size(0x1b2, 0xb0);
            base.Name = "NewLibraryDialog";
            base.SizeGripStyle = SizeGripStyle.Show;
            this.Text = "New Library";
            base.ResumeLayout(false);
            base.PerformLayout();
        }

        public string LibraryName
        {
            get
            {
                return this.mName.Text;
            }
            set
            {
                this.mName.Text = value;
            }
        }
        public IUrl EnteredUrl
        {
            get
            {
                return this.mUrl;
            }
            set
            {
                this.mUrl = value;
            }
        }

        public NewLibraryDialog()
        {
            this.InitializeComponent();
            base.HelpSystemCSHID = "New_Library_Dialog";
        }
        protected override void OnDialogInit(EventArgs e)
        {
            base.OnDialogInit(e);
        }
        protected override void OnDialogVisible(EventArgs e)
        {
            base.OnDialogVisible(e);
            // Puts the caret in the name box as soon as the dialog appears.
            this.mName.Select();
        }

        protected override void OnAcceptInput(EventArgs e)
        {
            base.OnAcceptInput(e);
        }
        /// <summary>
        /// A name such as Shapes becomes Shapes.miflib inside LibrariesFolder. mUrl is set before
        /// the existence check, so EnteredUrl also holds a rejected url.
        /// </summary>
        protected override void OnValidateInput(CancelEventArgs e)
        {
            if (!base.ValidateFileName(this.mName, "Library name", false))
            {
                e.Cancel = true;
            }
            else
            {
                IUrl url = MimicFramesLibraryInterchange.LibrariesFolder.AddFile(this.mName.Text);
                url = url.ToExtension("miflib");
                this.mUrl = url;
                if (!url.DoesFileExist())
                {
                    // Base validation runs only for an unused name.
                    base.OnValidateInput(e);
                }
                else
                {
                    // Reports the clash, marks the name box and cancels, so the user can enter
                    // another name.
                    base.UA.Format("The library {0} does already exist.\n\nPlease enter another name.", new object[] { url.ToFileSystemPath() });
                    base.UA.ReportException();
                    base.ShowValidationError(this.mName);
                    e.Cancel = true;
                }
            }
        }
    }
}
