/*
 * Shows the first page of the start wizard: an "Action" group of four radio buttons beside a
 * browser pane that displays quick help for the chosen action. Each time the selection is
 * evaluated, OnControlClicked loads the matching help page and sets the wizard's next page and
 * FinishAction. Only the "Sample" choice leads on to another page ("OpenSample"); every other
 * choice, and no choice, ends the wizard from here. OnDialogActivated sets the welcome headings
 * and runs that evaluation once, so the pane and the wizard state match the current selection on
 * entry.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using TELTATRO.CoreKit;
using TELTATRO.XmlKit;

using TELTATRO.AppKit;
using TELTATRO.MimicProjectKit;

namespace TELTATRO.MimicGettingStartedKit
{
    public class GettingStartedStartDialogPage : TELTATRO.AppKit.Dialog
	{
		#region Form Controls
	    private System.ComponentModel.IContainer components;
	    private System.Windows.Forms.WebBrowser mWebBrowser;
	    private System.Windows.Forms.GroupBox sync_attribute_StartAction;
	    private System.Windows.Forms.RadioButton radioButton1;
	    private System.Windows.Forms.RadioButton radioButton2;
	    private System.Windows.Forms.RadioButton radioButton3;
	    private System.Windows.Forms.RadioButton radioButton4;
        #endregion

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // The components container is disposed only on an explicit Dispose, and only if it was
            // ever created.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.mWebBrowser = new System.Windows.Forms.WebBrowser();
            this.sync_attribute_StartAction = new System.Windows.Forms.GroupBox();
            this.radioButton4 = new System.Windows.Forms.RadioButton();
            this.radioButton3 = new System.Windows.Forms.RadioButton();
            this.radioButton2 = new System.Windows.Forms.RadioButton();
            this.radioButton1 = new System.Windows.Forms.RadioButton();
            this.sync_attribute_StartAction.SuspendLayout();
            this.SuspendLayout();
            // 
            // mWebBrowser
            // 
            this.mWebBrowser.Anchor = ((System.Windows.Forms.AnchorStyles) ((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.mWebBrowser.Location = new System.Drawing.Point(287, 12);
            this.mWebBrowser.Name = "mWebBrowser";
            this.mWebBrowser.Size = new System.Drawing.Size(223, 211);
            this.mWebBrowser.TabIndex = 5;
            // 
            // sync_attribute_StartAction
            // 
            this.sync_attribute_StartAction.Anchor = ((System.Windows.Forms.AnchorStyles) (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            this.sync_attribute_StartAction.Controls.Add(this.radioButton4);
            this.sync_attribute_StartAction.Controls.Add(this.radioButton3);
            this.sync_attribute_StartAction.Controls.Add(this.radioButton2);
            this.sync_attribute_StartAction.Controls.Add(this.radioButton1);
            this.sync_attribute_StartAction.Location = new System.Drawing.Point(12, 12);
            this.sync_attribute_StartAction.Name = "sync_attribute_StartAction";
            this.sync_attribute_StartAction.Size = new System.Drawing.Size(269, 211);
            this.sync_attribute_StartAction.TabIndex = 0;
            this.sync_attribute_StartAction.TabStop = false;
            this.sync_attribute_StartAction.Text = "Action";
            // 
            // radioButton4
            // 
            this.radioButton4.AutoSize = true;
            this.radioButton4.Location = new System.Drawing.Point(19, 105);
            this.radioButton4.Name = "radioButton4";
            this.radioButton4.Size = new System.Drawing.Size(114, 17);
            this.radioButton4.TabIndex = 4;
            this.radioButton4.Tag = "StartProject";
            this.radioButton4.Text = "Start a new collection";
            // 
            // radioButton3
            // 
            this.radioButton3.AutoSize = true;
            this.radioButton3.Location = new System.Drawing.Point(19, 81);
            this.radioButton3.Name = "radioButton3";
            this.radioButton3.Size = new System.Drawing.Size(131, 17);
            this.radioButton3.TabIndex = 3;
            this.radioButton3.Tag = "Sample";
            this.radioButton3.Text = "Open a sample collection";
            // 
            // radioButton2
            // 
            this.radioButton2.AutoSize = true;
            this.radioButton2.Location = new System.Drawing.Point(19, 35);
            this.radioButton2.Name = "radioButton2";
            this.radioButton2.Size = new System.Drawing.Size(209, 17);
            this.radioButton2.TabIndex = 1;
            this.radioButton2.Tag = "Tutorial";
            this.radioButton2.Text = "Watch tutorial \"How to Create Movies\"";
            // 
            // radioButton1
            // 
            this.radioButton1.AutoSize = true;
            this.radioButton1.Location = new System.Drawing.Point(19, 58);
            this.radioButton1.Name = "radioButton1";
            this.radioButton1.Size = new System.Drawing.Size(127, 17);
            this.radioButton1.TabIndex = 2;
            this.radioButton1.Tag = "Movie";
            this.radioButton1.Text = "Open a sample movie";
            // 
            // GettingStartedStartDialogPage
            // 
            this.ClientSize = new System.Drawing.Size(525, 236);
            this.Controls.Add(this.sync_attribute_StartAction);
            this.Controls.Add(this.mWebBrowser);
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(533, 270);
            this.Name = "GettingStartedStartDialogPage";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
            this.Text = "Start";
            this.sync_attribute_StartAction.ResumeLayout(false);
            this.sync_attribute_StartAction.PerformLayout();
            this.ResumeLayout(false);
        }
        #endregion

        public GettingStartedStartDialogPage()
			: base()
		{
			InitializeComponent();
		}

		protected override bool OnControlClicked(Control c)
		{
		    // The strings compared below are the Tag values given to the radio buttons in
		    // InitializeComponent.
		    string action = GetControlString(sync_attribute_StartAction);

		    if (action == "Movie")
            {
			    LoadBrowser(action);
			    WizardDialog.SetNextPage(null);
			    WizardDialog.FinishAction = action;
                return true;
		    }

		    // "Sample" is the only branch that points the wizard at a further page; the other
		    // matches clear the next page so Finish ends the wizard.
		    if (action == "Sample")
            {
			    LoadBrowser(action);
			    WizardDialog.FinishAction = action;
			    WizardDialog.SetNextPage("OpenSample");
                return true;
		    }

		    if (action == "Tutorial")
            {
			    LoadBrowser(action);
			    WizardDialog.SetNextPage(null);
			    WizardDialog.FinishAction = action;
			    return true;
		    }

		    if (action == "StartProject")
            {
			    LoadBrowser(action);
			    WizardDialog.SetNextPage(null);
			    WizardDialog.FinishAction = action;
			    return true;
		    }
		    // No recognised selection: show the neutral help page, clear FinishAction so nothing
		    // runs on finish, and let the base handle the click.
		    LoadBrowser("NoAction");
		    WizardDialog.SetNextPage(null);
		    WizardDialog.FinishAction = null;
		    return base.OnControlClicked(c);
		}

        protected override void OnDialogActivated(EventArgs e)
        {
            base.OnDialogActivated(e);
            if (PreviewMode)
                return;

            WizardDialog.WizardHeading = String.Format("Welcome to {0}...", GlobalVariables.ProgramTitle);
            WizardDialog.WizardSubheading = "What do you want to do first?";

            // Evaluating the group on activation syncs the help pane, next page and FinishAction
            // with whatever is already selected.
            OnControlClicked(sync_attribute_StartAction);
        }

        protected override void OnDialogInit(EventArgs e)
        {
            base.OnDialogInit(e);
		    // Shows the neutral page before any selection has been evaluated.
		    LoadBrowser("NoAction");
        }

        protected override void OnDialogVisible(EventArgs e)
        {
            base.OnDialogVisible(e);
        }

        protected override void OnSelectedIndexChanged(Control c)
        {
            base.OnSelectedIndexChanged(c);
        }

        protected override void OnUpdateUI(Control c)
        {
            base.OnUpdateUI(c);
        }

        protected override void OnValidateInput(CancelEventArgs e)
        {
            base.OnValidateInput(e);
        }

        protected void LoadBrowser(string what)
        {
            // The action name picks the page, e.g. "Tutorial" gives
            // applanguage:/QuickHelp/GettingStarted_Tutorial.htm; the Url is turned into a string
            // and then into a System.Uri for Navigate.
            Url url = new Url(String.Format("applanguage:/QuickHelp/GettingStarted_{0}.htm", what));
            mWebBrowser.Navigate(new Uri(url.ToString()));
        }
	}
}
