/*
 * Wizard page that lists the primary targets defined by the chosen template and shows a help pane
 * beside the list. On activation it loads the template project named by attribute_Template and
 * builds one list entry per Target element. It then restores the saved selection from the property
 * bag. The template's url is cached, so reactivating with the same template keeps the list and the
 * selection as they are. Moving forward requires a target to be chosen; going back does not.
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
	public class NewProjectSelectTypeDialogPage : TELTATRO.AppKit.Dialog
    {
		#region Form Controls
	    private System.ComponentModel.IContainer components;
	    private System.Windows.Forms.Label label1;
	    private System.Windows.Forms.ListBox sync_attribute_PrimaryTarget;
	    private System.Windows.Forms.Label label2;
	    private System.Windows.Forms.WebBrowser mBrowser;
        #endregion

        /// <summary>
        /// Url of the template whose targets are currently listed; compared on each activation to
        /// skip reloading.
        /// </summary>
        private string mLoadedSource;
        /// <summary>
        /// Template loaded on the last activation; null until the first activation reaches the
        /// load.
        /// </summary>
        private MimicProject mTemplateProject;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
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
	       this.label1 = new System.Windows.Forms.Label();
	       this.sync_attribute_PrimaryTarget = new System.Windows.Forms.ListBox();
	       this.label2 = new System.Windows.Forms.Label();
	       this.mBrowser = new System.Windows.Forms.WebBrowser();
	       this.SuspendLayout();
	       // 
	       // label1
	       // 
	       this.label1.AutoSize = true;
	       this.label1.Location = new System.Drawing.Point(13, 13);
	       this.label1.Name = "label1";
	       this.label1.Size = new System.Drawing.Size(112, 14);
	       this.label1.TabIndex = 0;
	       this.label1.Text = "Available Targets:";
	       // 
	       // sync_attribute_PrimaryTarget
	       // 
	       this.sync_attribute_PrimaryTarget.FormattingEnabled = true;
	       this.sync_attribute_PrimaryTarget.Location = new System.Drawing.Point(13, 34);
	       this.sync_attribute_PrimaryTarget.Name = "sync_attribute_PrimaryTarget";
	       this.sync_attribute_PrimaryTarget.Size = new System.Drawing.Size(196, 95);
	       this.sync_attribute_PrimaryTarget.TabIndex = 1;
	       // 
	       // label2
	       // 
	       this.label2.Anchor = ((System.Windows.Forms.AnchorStyles) ((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
	       this.label2.AutoSize = true;
	       this.label2.Location = new System.Drawing.Point(238, 13);
	       this.label2.Name = "label2";
	       this.label2.Size = new System.Drawing.Size(92, 14);
	       this.label2.TabIndex = 2;
	       this.label2.Text = "Type Description:";
	       // 
	       // mBrowser
	       // 
	       this.mBrowser.AllowWebBrowserDrop = false;
	       this.mBrowser.Anchor = ((System.Windows.Forms.AnchorStyles) ((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
	       this.mBrowser.IsWebBrowserContextMenuEnabled = false;
	       this.mBrowser.Location = new System.Drawing.Point(238, 34);
	       this.mBrowser.Name = "mBrowser";
	       this.mBrowser.Size = new System.Drawing.Size(280, 208);
	       this.mBrowser.TabIndex = 3;
	       this.mBrowser.TabStop = false;
	       this.mBrowser.WebBrowserShortcutsEnabled = false;
	       // 
	       // NewProjectSelectTypeDialogPage
	       // 
	       this.ClientSize = new System.Drawing.Size(542, 266);
	       this.Controls.Add(this.mBrowser);
	       this.Controls.Add(this.label2);
	       this.Controls.Add(this.sync_attribute_PrimaryTarget);
	       this.Controls.Add(this.label1);
	       this.MinimizeBox = false;
	       this.MinimumSize = new System.Drawing.Size(434, 176);
	       this.Name = "NewProjectSelectTypeDialogPage";
	       this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
	       this.Text = "Start";
	       this.ResumeLayout(false);
	       this.PerformLayout();

        }
        #endregion

		public NewProjectSelectTypeDialogPage()
			: base()
		{
			InitializeComponent();
		}

		protected override bool OnControlClicked(Control c)
		{
			return base.OnControlClicked(c);
		}

        protected override void OnDialogActivated(EventArgs e)
        {
            base.OnDialogActivated(e);
            if (PreviewMode)
                return;

            WizardDialog.WizardSubheading = "Select the primary target...";
            // No further page is set here, so the next step follows the wizard's own sequence.
            WizardDialog.SetNextPage(null);

            string url = WizardDialog.PropertyBag["attribute_Template"].ToString();
            if (url == mLoadedSource)
                return;

            mLoadedSource = url;
		    Url uri = new Url(url);
            try
            {
                mTemplateProject = new MimicProject();
                mTemplateProject.Load(uri);
			}
            catch (System.Exception ex)
            {
				UA.Format("Failed to load template project [{0}]", ex.Message );
				UA.ReportException();
				return;
			}

            // One entry a target of the template: its title, with its output type as extension.
            UrlList ul = new UrlList();
            // Example: a Target titled "Web" with OutputType "html" becomes the url Web.html, so
            // the output type rides along as the extension.
            foreach (System.Xml.XmlNode target in XmlNodeWrapper.LookupChildren(mTemplateProject.TargetSetFile.Root, "Target"))
                ul.Add(new Url(XmlNodeWrapper.GetAttributeString(target, "Title", "") + "." + XmlNodeWrapper.GetAttributeString(target, "OutputType", "")));
		    if (ul.Count == 0)
            {
				UA.Format("Selected template has no defined targets [{0}]", uri.GetFileName() );
				UA.ReportException();
				return;
			}

		    // The target urls are made relative to the template's base folder before they are
		    // listed.
		    ul.MakeRootFrom(mTemplateProject.BaseUrl);

		    ClearList(sync_attribute_PrimaryTarget);
		    foreach (Url u in ul)
            {
			    // Each entry's value is the full url string and its display text is the file name,
			    // i.e. Title.OutputType.
			    AddList(sync_attribute_PrimaryTarget, u.ToString(), u.GetFileName());
			}

            // Reloading from the property bag after rebuilding the list restores any earlier
            // selection.
            LoadFromPropertyBag(RootDialog.PropertyBag);
            LoadBrowser();
	    }

	    protected override void OnDialogInit(EventArgs e)
        {
            base.OnDialogInit(e);
            LoadBrowser();
        }

        protected override void OnDialogVisible(EventArgs e)
        {
            base.OnDialogVisible(e);
        }

        protected override void OnSelectedIndexChanged(Control c)
        {
            // A change in the target list only refreshes the help pane; the base is not called for
            // it.
            if (c == sync_attribute_PrimaryTarget)
            {
                LoadBrowser();
                return;
            }
            base.OnSelectedIndexChanged(c);
        }

        protected override void OnUpdateUI(Control c)
        {
            base.OnUpdateUI(c);
        }

        protected override void OnValidateInput(System.ComponentModel.CancelEventArgs e)
        {
            // Going back skips the check, so the user can leave the page without choosing a
            // target.
            if (WizardDialog.IsGoingBack)
            {
                base.OnValidateInput(e);
                return;
            }

            if (!ValidateNonEmpty(sync_attribute_PrimaryTarget, "Primary target"))
            {
                e.Cancel = true;
                return;
            }
			base.OnValidateInput(e);
	    }

        protected void LoadBrowser()
		{
		    // Nothing is shown until a template has been loaded.
		    if (mTemplateProject == null)
		        return;
		
		    string primaryTarget = GetControlString(sync_attribute_PrimaryTarget);
            if (!String.IsNullOrEmpty(primaryTarget))
		        return;
		
		    Url url = new Url("applanguage:/QuickHelp/TargetType_NoTarget.htm");
            mBrowser.Navigate(new Uri(url.ToString()));
	    }
	}
}
