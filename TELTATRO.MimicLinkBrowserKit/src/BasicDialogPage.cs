/*
 * A resizable dialog holding one label and one text box; the constructor builds the controls, and
 * each dialog hook override only hands on to the AppKit.Dialog base class.
 */
namespace TELTATRO.MimicLinkBrowserKit
{
	using Generic = System.Collections.Generic;
	using IO = System.IO;
	using Data = System.Data;
    using Drawing = System.Drawing;
    using Text = System.Text;
    using Forms = System.Windows.Forms;
	using AppKit = TELTATRO.AppKit;
	using CoreKit = TELTATRO.CoreKit;
    using System.ComponentModel;
    using System.Drawing;


    /// <summary>
    /// Summary description for BasicDialogPage.
    /// </summary>
    public class BasicDialogPage : AppKit.Dialog
    {
        #region Windows Form Designer generated code

        private System.ComponentModel.IContainer components = null;
        private Forms.Label mLabel;

        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
                this.components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// The text box lives only in a local variable, so after this returns it can be reached
        /// only through Controls, for example by its Name "sync_prop_name". It is anchored on all
        /// four sides, so it stretches with the dialog.
        /// </summary>
        private void InitializeComponent()
        {
            this.mLabel = new System.Windows.Forms.Label();
            System.Windows.Forms.TextBox mFindNameTextBox = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // sync_prop_name
            // 
            mFindNameTextBox.Anchor = Forms.AnchorStyles.Top | Forms.AnchorStyles.Bottom | Forms.AnchorStyles.Left | Forms.AnchorStyles.Right;
            mFindNameTextBox.Location = new System.Drawing.Point(65, 13);
            mFindNameTextBox.Name = "sync_prop_name";
            mFindNameTextBox.Size = new System.Drawing.Size(349, 20);
            mFindNameTextBox.TabIndex = 3;
            // 
            // mLabel
            // 
            this.mLabel.AutoSize = true;
            this.mLabel.Location = new System.Drawing.Point(13, 16);
            this.mLabel.Name = "mLabel";
            this.mLabel.Size = new System.Drawing.Size(32, 14);
            this.mLabel.TabIndex = 2;
            this.mLabel.Text = "Label";
            // 
            // BasicDialogPage
            // 
            this.ClientSize = new System.Drawing.Size(426, 165);
            this.Controls.Add(mFindNameTextBox);
            this.Controls.Add(this.mLabel);
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(434, 176);
            this.Name = "BasicDialogPage";
            this.SizeGripStyle = Forms.SizeGripStyle.Show;
            this.Text = "Basic";
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        public BasicDialogPage()
        {
            InitializeComponent();
        }

        protected override void OnDialogInit(System.EventArgs e)
        {
            base.OnDialogInit(e);
        }

        protected override void OnDialogVisible(System.EventArgs e)
        {
            base.OnDialogVisible(e);
        }

        protected override void OnAcceptInput(System.EventArgs e)
        {
            base.OnAcceptInput(e);
        }

        protected override void OnValidateInput(CancelEventArgs e)
        {
            base.OnValidateInput(e);
        }
    }
}
