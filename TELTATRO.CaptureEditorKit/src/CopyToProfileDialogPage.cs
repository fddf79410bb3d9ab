/*
 * Lets the user write the current dialog's settings into a profile file, either overwriting the
 * current profile after a confirmation or saving a new one at a location picked in a new-profile
 * dialog. Button clicks arrive through OnControlClicked, which dispatches to CopyCurrent or
 * CopyNew. Both build the profile with CreateProfileFile, set its SourceUrl, save it and then
 * route a file-open command to the caller editor so the saved profile is opened. CreateProfileFile
 * needs RootDialog.Caller to be a CaptureEditorPaneView.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using TELTATRO.CoreKit;
using TELTATRO.ControlsKit;
using TELTATRO.AppKit;
using TELTATRO.CaptureEditorApi;

namespace TELTATRO.CaptureEditorKit
{
    public class CopyToProfileDialogPage : global::TELTATRO.AppKit.Dialog
    {
        #region Designer Generated Code
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // When disposing is false, as on the finalizer path, managed components are left alone
            // and only the base cleanup runs.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
 
        private void InitializeComponent()
            {
				this.label2 = new System.Windows.Forms.Label();
				this.mCopyCurrent = new System.Windows.Forms.Button();
				this.label1 = new System.Windows.Forms.Label();
				this.mCopyNew = new System.Windows.Forms.Button();
				this.SuspendLayout();
				// 
				// label2
				// 
				this.label2.AutoSize = true;
				this.label2.Location = new System.Drawing.Point(12, 20);
				this.label2.Name = "label2";
				this.label2.Size = new System.Drawing.Size(338, 13);
				this.label2.TabIndex = 24;
				this.label2.Text = "Click this button to copy the settings in this dialog to the current profile:";
				// 
				// mCopyCurrent
				// 
				this.mCopyCurrent.Location = new System.Drawing.Point(15, 46);
				this.mCopyCurrent.Name = "mCopyCurrent";
				this.mCopyCurrent.Size = new System.Drawing.Size(154, 23);
				this.mCopyCurrent.TabIndex = 25;
				this.mCopyCurrent.Text = "Copy To Current Profile...";
				this.mCopyCurrent.UseVisualStyleBackColor = true;
				// 
				// label1
				// 
				this.label1.AutoSize = true;
				this.label1.Location = new System.Drawing.Point(12, 109);
				this.label1.Name = "label1";
				this.label1.Size = new System.Drawing.Size(316, 13);
				this.label1.TabIndex = 26;
				this.label1.Text = "Click this button to copy the settings in this dialog to a new profile:";
				// 
				// mCopyNew
				// 
				this.mCopyNew.Location = new System.Drawing.Point(15, 138);
				this.mCopyNew.Name = "mCopyNew";
				this.mCopyNew.Size = new System.Drawing.Size(154, 23);
				this.mCopyNew.TabIndex = 27;
				this.mCopyNew.Text = "Copy To New Profile...";
				this.mCopyNew.UseVisualStyleBackColor = true;
				// 
				// CopyToProfileDialogPage
				// 
				this.ClientSize = new System.Drawing.Size(426, 413);
				this.Controls.Add(this.mCopyNew);
				this.Controls.Add(this.label1);
				this.Controls.Add(this.mCopyCurrent);
				this.Controls.Add(this.label2);
				this.MinimizeBox = false;
				this.MinimumSize = new System.Drawing.Size(375, 219);
				this.Name = "CopyToProfileDialogPage";
				this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
				this.Text = "Profile";
				this.ResumeLayout(false);
				this.PerformLayout();

            }
        #endregion

        private IContainer components;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Button mCopyCurrent;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button mCopyNew;

        public CopyToProfileDialogPage() : base()
        {
            InitializeComponent();
        }

        protected override void OnDialogInit(EventArgs e)
        {
            base.OnDialogInit(e);
        }
        
		protected override void OnDialogVisible(EventArgs e)
        {
            base.OnDialogVisible(e);
        }

        protected override void OnAcceptInput(EventArgs e)
        {
            base.OnAcceptInput(e);
        }
        

        protected override void OnValidateInput(CancelEventArgs e)
        {
            base.OnValidateInput(e);
        }

        /// <summary>
        /// Returning true marks the click as handled; clicks on any other control go to the base
        /// handler.
        /// </summary>
        protected override bool OnControlClicked(Control e)
        {
            if (e == mCopyCurrent)
            {
                CopyCurrent();
                return true;
            }
            else if (e == mCopyNew)
            {
                CopyNew();
                return true;
            }
            return base.OnControlClicked(e);
        }

        protected void CopyNew()
        {
            // The using block disposes the new-profile dialog only after its EnteredUrl has been
            // read and the open command issued.
            using (NewProfileDialog dialog = new NewProfileDialog())
            {               
                DialogResult result = dialog.Run(this);
                // Only Cancel aborts; any other result goes on and uses the URL entered in the
                // dialog.
                if (result == DialogResult.Cancel)
                {
                    return;
                }
                ProfileFile profile = CreateProfileFile();
                // The same SourceUrl is set before Save and is then reused as the file to open.
                profile.SourceUrl = dialog.EnteredUrl;
                profile.Save();
                
                // Open the new profile
                CommandRouter.TryInvoke(this.FindCallerEditor(), this, new FileOpenThisFileCommand(profile.SourceUrl));
            }
        }

        /// <summary>
        /// Builds the profile from the caller pane view's root, saves every setting of the root
        /// dialog into a property bag, and reads that bag into an image shape wrapping the
        /// profile's root.
        /// </summary>
        protected ProfileFile CreateProfileFile()
        {
            // The cast throws InvalidCastException if the root dialog was opened from anything
            // other than a CaptureEditorPaneView.
            CaptureEditorPaneView originalView = (CaptureEditorPaneView)RootDialog.Caller;
            ProfileFile profile = ProfileFile.CreateFrom(originalView.Root);

            TELTATRO.CoreKit.PropertyBag pbag = new TELTATRO.CoreKit.PropertyBag();
            this.RootDialog.SaveToPropertyBag(pbag);

            // The shape is only a wrapper used to apply the bag and is disposed at once; the
            // returned profile keeps its root.
            using (FileEditorImageShape shape = new FileEditorImageShape(profile.Root))
            {
                shape.ReadBag(pbag);
            }

            return profile;
        }

        protected void CopyCurrent()
        {
            IUrl currentProfileSource = CaptureProfileInterchange.GetCurrentProfileUrl();
            this.UA.Format("Confirm updating current profile {0} with settings in this dialog.", currentProfileSource.Name);
            // A false result leaves the current profile untouched and nothing is saved or opened.
            Boolean result = UA.ConfirmOKCancel();
            if (result == false)
            {
                return;
            }

            ProfileFile profile = CreateProfileFile();
            // Pointing SourceUrl at the current profile's URL makes Save overwrite that profile
            // instead of creating a new file.
            profile.SourceUrl = currentProfileSource;
            profile.Save();

            // Open the updated profile
            CommandRouter.TryInvoke(this.FindCallerEditor(), this, new FileOpenThisFileCommand(profile.SourceUrl));
        }
    }
}
