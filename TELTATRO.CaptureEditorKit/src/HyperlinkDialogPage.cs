/*
 * A dialog page that edits a hyperlink's link, frame target, title and alt text through four combo
 * boxes. On init the target combo gets default and as-is entries, then named frame targets.
 * Clicking the "..." button opens a file picker, turns the chosen file into a link relative to the
 * calling editor's current document folder, puts it in the link combo and runs the operation at
 * once. The remaining overrides only defer to the Dialog base class.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using TELTATRO.AppKit;
using TELTATRO.CoreKit;

namespace TELTATRO.CaptureEditorKit
{
	public class HyperlinkDialogPage : Dialog
	{
		/// <summary>
		/// Holds designer components; Dispose releases it only when it has been set.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.Label mArgumentLabel;
		private System.Windows.Forms.ComboBox sync_attribute_HyperlinkTarget;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.ComboBox sync_attribute_Hyperlink;
		private System.Windows.Forms.ComboBox sync_attribute_HyperlinkAlt;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.ComboBox sync_attribute_HyperlinkTitle;
		private System.Windows.Forms.Label label4;
		/// <summary>
		/// The "..." button beside the link combo that opens the file picker.
		/// </summary>
		private System.Windows.Forms.Button mPick;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing && ( components != null ) )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.mArgumentLabel = new System.Windows.Forms.Label();
            this.sync_attribute_HyperlinkTarget = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.sync_attribute_Hyperlink = new System.Windows.Forms.ComboBox();
            this.sync_attribute_HyperlinkAlt = new System.Windows.Forms.ComboBox();
            this.label3 = new System.Windows.Forms.Label();
            this.sync_attribute_HyperlinkTitle = new System.Windows.Forms.ComboBox();
            this.label4 = new System.Windows.Forms.Label();
            this.mPick = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // mArgumentLabel
            // 
            this.mArgumentLabel.AutoSize = true;
            this.mArgumentLabel.Location = new System.Drawing.Point(9, 54);
            this.mArgumentLabel.Name = "mArgumentLabel";
            this.mArgumentLabel.Size = new System.Drawing.Size(39, 13);
            this.mArgumentLabel.TabIndex = 3;
            this.mArgumentLabel.Text = "Frame:";
            // 
            // sync_attribute_HyperlinkTarget
            // 
            this.sync_attribute_HyperlinkTarget.FormattingEnabled = true;
            this.sync_attribute_HyperlinkTarget.Location = new System.Drawing.Point(12, 70);
            this.sync_attribute_HyperlinkTarget.Name = "sync_attribute_HyperlinkTarget";
            this.sync_attribute_HyperlinkTarget.Size = new System.Drawing.Size(175, 21);
            this.sync_attribute_HyperlinkTarget.TabIndex = 39;
            // 
            // label1
            // 
            this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 217);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(0, 13);
            this.label1.TabIndex = 8;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(9, 9);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(30, 13);
            this.label2.TabIndex = 0;
            this.label2.Text = "Link:";
            // 
            // sync_attribute_Hyperlink
            // 
            this.sync_attribute_Hyperlink.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.sync_attribute_Hyperlink.FormattingEnabled = true;
            this.sync_attribute_Hyperlink.Location = new System.Drawing.Point(12, 25);
            this.sync_attribute_Hyperlink.Name = "sync_attribute_Hyperlink";
            this.sync_attribute_Hyperlink.Size = new System.Drawing.Size(436, 21);
            this.sync_attribute_Hyperlink.TabIndex = 1;
            // 
            // sync_attribute_HyperlinkAlt
            // 
            this.sync_attribute_HyperlinkAlt.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.sync_attribute_HyperlinkAlt.FormattingEnabled = true;
            this.sync_attribute_HyperlinkAlt.Location = new System.Drawing.Point(12, 176);
            this.sync_attribute_HyperlinkAlt.Name = "sync_attribute_HyperlinkAlt";
            this.sync_attribute_HyperlinkAlt.Size = new System.Drawing.Size(472, 21);
            this.sync_attribute_HyperlinkAlt.TabIndex = 7;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(9, 160);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(22, 13);
            this.label3.TabIndex = 6;
            this.label3.Text = "Alt:";
            // 
            // sync_attribute_HyperlinkTitle
            // 
            this.sync_attribute_HyperlinkTitle.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.sync_attribute_HyperlinkTitle.FormattingEnabled = true;
            this.sync_attribute_HyperlinkTitle.Location = new System.Drawing.Point(12, 124);
            this.sync_attribute_HyperlinkTitle.Name = "sync_attribute_HyperlinkTitle";
            this.sync_attribute_HyperlinkTitle.Size = new System.Drawing.Size(472, 21);
            this.sync_attribute_HyperlinkTitle.TabIndex = 5;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(9, 108);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(30, 13);
            this.label4.TabIndex = 4;
            this.label4.Text = "Title:";
            // 
            // mPick
            // 
            this.mPick.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.mPick.Location = new System.Drawing.Point(454, 25);
            this.mPick.Name = "mPick";
            this.mPick.Size = new System.Drawing.Size(30, 21);
            this.mPick.TabIndex = 2;
            this.mPick.Text = "...";
            this.mPick.UseVisualStyleBackColor = true;
            // 
            // HyperlinkDialogPage
            // 
            this.ClientSize = new System.Drawing.Size(496, 304);
            this.Controls.Add(this.mPick);
            this.Controls.Add(this.sync_attribute_HyperlinkTarget);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.sync_attribute_HyperlinkAlt);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.sync_attribute_Hyperlink);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.sync_attribute_HyperlinkTitle);
            this.Controls.Add(this.mArgumentLabel);
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(308, 297);
            this.Name = "HyperlinkDialogPage";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
            this.Text = "Hyperlink";
            this.ResumeLayout(false);
            this.PerformLayout();

		}
		#endregion

		public HyperlinkDialogPage()
		{
			InitializeComponent();
		}

		protected override void OnDialogInit(EventArgs e)
		{
			base.OnDialogInit(e);

			// The default and as-is entries are added before the named targets, so they come first
			// in the list.
			AddDefaultList(sync_attribute_HyperlinkTarget);
			AddAsIsList(sync_attribute_HyperlinkTarget);

			// A null value stands for the default target; the remaining entries map HTML target
			// names to readable labels.
			AddList(sync_attribute_HyperlinkTarget, null, SharedStrings.DefaultValue);
			AddList(sync_attribute_HyperlinkTarget, "_parent", "Parent Frame");
			AddList(sync_attribute_HyperlinkTarget, "_blank", "New Window");
			AddList(sync_attribute_HyperlinkTarget, "_self", "Same Frame");
			AddList(sync_attribute_HyperlinkTarget, "_top", "Top Frame");
			AddList(sync_attribute_HyperlinkTarget, "_popup", "Popup Window");
		}


		/// <summary>
		/// Returns true when this page handled the click; clicks on any other control go to the
		/// base class.
		/// </summary>
		protected override bool OnControlClicked(Control e)
		{
			if (e == mPick)
			{
				using (System.Windows.Forms.OpenFileDialog dlg = new System.Windows.Forms.OpenFileDialog())
				{
					// The picker lists the web page filter first, then the drawing filter, then
					// the all-files filter.
					AddFilterExtension(dlg, "Web Page", "htm;html");
					AddFilterExtension(dlg, "Brightway Drawing", "mcdraw");
					AddFilterAll(dlg);

					// The picker's last folder and state are restored and stored under the name
					// "Hyperlink". Storing happens even on cancel, so navigation in the picker is
					// remembered either way.
					RestoreNamedFileDialog(dlg, "Hyperlink");

					System.Windows.Forms.DialogResult dr = dlg.ShowDialog(this);

					StoreNamedFileDialog(dlg, "Hyperlink");

					// A cancelled pick still counts as handled, so the base class gets no click
					// and the link is left unchanged.
					if (dr == System.Windows.Forms.DialogResult.Cancel)
						return true;

					// The picker gives an absolute file path, which is wrapped as a URL before it
					// is made relative.
					IUrl url = new Url(dlg.FileName);
					// The chosen file is turned into a link relative to the folder of the calling
					// editor's current document. That editor must be found and must have a display
					// URL.
					url = url.ToRelative(this.FindCallerEditor().CurrentDisplayUrl.ToFolder());

					SetControl(sync_attribute_Hyperlink, url.ToString());
					// The operation runs at once, so the picked link is applied without waiting
					// for the dialog to be accepted.
					RunOperation(sync_attribute_Hyperlink);
				}

				// A successful pick is also reported as handled, so the base class never sees a
				// click on this button.
				return true;
			}

			return base.OnControlClicked(e);
		}

		/// <summary>
		/// Adds nothing to the base behavior; the same holds for the overrides below.
		/// </summary>
		protected override void OnSelectedIndexChanged(Control e)
		{
			base.OnSelectedIndexChanged(e);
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
	}
}
