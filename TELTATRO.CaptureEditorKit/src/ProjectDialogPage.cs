/*
 * Builds a settings page with two group boxes, one for an image's screen tip and alternate text
 * and one for choosing a linked project file. InitializeComponent creates and lays out every
 * control, and the constructor then flags the project combo box through the Dialog base. When the
 * dialog initialises, OnDialogInit may hide the image group and stretch the link group into its
 * space, and it shows the auto-link hint according to the calling pane. Clicks on the browse
 * button go through OnControlClicked to SelectProject, which writes the chosen path into the combo
 * box and runs the base dialog's operation for that control.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;

using TELTATRO.CoreKit;
using TELTATRO.AppKit;

namespace TELTATRO.CaptureEditorKit
{
	/// <summary>
	/// Child dialog page; the base class Dialog supplies preview mode, the root dialog and its
	/// caller, control helpers and stored file-dialog state.
	/// </summary>
	public class ProjectDialogPage : Dialog
	{
		private IContainer components;
		private GroupBox mImageTextGroupBox;
		private Label mImageTextLabel;
		private Label mScreenTipLabel;
		private TextBox sync_attribute_Title;
		private Label mAltTextLabel;
		private TextBox sync_attribute_Alt;
		private GroupBox mProjectLinkGroupBox;
		private Label mProjectLinkLabel1;
		private Label mProjectLinkLabel2;
		private Label mProjectLinkLabel3;
		private ComboBox sync_prop_LinkedProject;
		private Button mBrowse;
		private Label mAutoLinkHint;

		/// <summary>
		/// Disposes the designer container only on an explicit dispose, then always lets the base
		/// class release the form.
		/// </summary>
		protected override void Dispose (bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent ()
		{
			mImageTextGroupBox = new GroupBox();
			mImageTextLabel = new Label();
			mAltTextLabel = new Label();
			sync_attribute_Alt = new TextBox();
			mScreenTipLabel = new Label();
			sync_attribute_Title = new TextBox();
			mProjectLinkGroupBox = new GroupBox();
			mProjectLinkLabel1 = new Label();
			mProjectLinkLabel2 = new Label();
			mProjectLinkLabel3 = new Label();
			sync_prop_LinkedProject = new ComboBox();
			mBrowse = new Button();
			mAutoLinkHint = new Label();
			// Layout is suspended on both group boxes and the form while children are added and
			// placed, and resumed in the same nesting at the end of this method.
			mImageTextGroupBox.SuspendLayout();
			mProjectLinkGroupBox.SuspendLayout();
			SuspendLayout();
			// 
			// mImageTextGroupBox
			// 
			mImageTextGroupBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			mImageTextGroupBox.Controls.Add(mImageTextLabel);
			mImageTextGroupBox.Controls.Add(mAltTextLabel);
			mImageTextGroupBox.Controls.Add(sync_attribute_Alt);
			mImageTextGroupBox.Controls.Add(mScreenTipLabel);
			mImageTextGroupBox.Controls.Add(sync_attribute_Title);
			mImageTextGroupBox.Location = new Point(12, 12);
			mImageTextGroupBox.Name = "mImageTextGroupBox";
			mImageTextGroupBox.Size = new Size(375, 135);
			mImageTextGroupBox.TabIndex = 1;
			mImageTextGroupBox.TabStop = false;
			mImageTextGroupBox.Text = "Image Accessibility";
			// 
			// mImageTextLabel
			// 
			mImageTextLabel.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			mImageTextLabel.Location = new Point(6, 26);
			mImageTextLabel.Name = "mImageTextLabel";
			mImageTextLabel.Size = new Size(363, 50);
			mImageTextLabel.TabIndex = 2;
			mImageTextLabel.Text = "The accessibility text will only be inserted at the time the image is inserted into a TorbeTra Flare (V4 and above) project. Changing this text will not update images already inserted.";
			// 
			// mAltTextLabel
			// 
			mAltTextLabel.Anchor = AnchorStyles.Bottom;
			mAltTextLabel.Location = new Point(3, 107);
			mAltTextLabel.Name = "mAltTextLabel";
			mAltTextLabel.Size = new Size(85, 13);
			mAltTextLabel.TabIndex = 5;
			mAltTextLabel.Text = "Alternate Text:";
			mAltTextLabel.TextAlign = ContentAlignment.MiddleRight;
			// 
			// sync_attribute_Alt
			// 
			sync_attribute_Alt.Anchor = AnchorStyles.Bottom;
			sync_attribute_Alt.Location = new Point(94, 104);
			sync_attribute_Alt.Name = "sync_attribute_Alt";
			sync_attribute_Alt.Size = new Size(277, 20);
			sync_attribute_Alt.TabIndex = 6;
			// 
			// mScreenTipLabel
			// 
			mScreenTipLabel.Anchor = AnchorStyles.Bottom;
			mScreenTipLabel.Location = new Point(3, 81);
			mScreenTipLabel.Name = "mScreenTipLabel";
			mScreenTipLabel.Size = new Size(85, 13);
			mScreenTipLabel.TabIndex = 3;
			mScreenTipLabel.Text = "Screen Tip:";
			mScreenTipLabel.TextAlign = ContentAlignment.MiddleRight;
			// 
			// sync_attribute_Title
			// 
			sync_attribute_Title.Anchor = AnchorStyles.Bottom;
			sync_attribute_Title.Location = new Point(94, 78);
			sync_attribute_Title.Name = "sync_attribute_Title";
			sync_attribute_Title.Size = new Size(277, 20);
			sync_attribute_Title.TabIndex = 4;
			// 
			// mProjectLinkGroupBox
			// 
			mProjectLinkGroupBox.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			mProjectLinkGroupBox.Controls.Add(mProjectLinkLabel1);
			mProjectLinkGroupBox.Controls.Add(mProjectLinkLabel2);
			mProjectLinkGroupBox.Controls.Add(mProjectLinkLabel3);
			mProjectLinkGroupBox.Controls.Add(sync_prop_LinkedProject);
			mProjectLinkGroupBox.Controls.Add(mBrowse);
			mProjectLinkGroupBox.Controls.Add(mAutoLinkHint);
			mProjectLinkGroupBox.Location = new Point(12, 153);
			mProjectLinkGroupBox.Name = "mProjectLinkGroupBox";
			mProjectLinkGroupBox.Size = new Size(375, 204);
			mProjectLinkGroupBox.TabIndex = 7;
			mProjectLinkGroupBox.TabStop = false;
			mProjectLinkGroupBox.Text = "Project Link";
			// 
			// mProjectLinkLabel1
			// 
			mProjectLinkLabel1.AutoSize = true;
			mProjectLinkLabel1.Location = new Point(6, 26);
			mProjectLinkLabel1.Name = "mProjectLinkLabel1";
			mProjectLinkLabel1.Size = new Size(229, 13);
			mProjectLinkLabel1.TabIndex = 8;
			mProjectLinkLabel1.Text = "You can link this file to a TorbeTra Flare project.";
			// 
			// mProjectLinkLabel2
			// 
			mProjectLinkLabel2.AutoSize = true;
			mProjectLinkLabel2.Location = new Point(6, 52);
			mProjectLinkLabel2.Name = "mProjectLinkLabel2";
			mProjectLinkLabel2.Size = new Size(406, 13);
			mProjectLinkLabel2.TabIndex = 9;
			mProjectLinkLabel2.Text = "Linking to a project allows you to use variables and conditions defined in that project.";
			// 
			// mProjectLinkLabel3
			// 
			mProjectLinkLabel3.AutoSize = true;
			mProjectLinkLabel3.Location = new Point(6, 78);
			mProjectLinkLabel3.Name = "mProjectLinkLabel3";
			mProjectLinkLabel3.Size = new Size(78, 13);
			mProjectLinkLabel3.TabIndex = 10;
			mProjectLinkLabel3.Text = "Linked Project:";
			// 
			// sync_prop_LinkedProject
			// 
			sync_prop_LinkedProject.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			sync_prop_LinkedProject.FormattingEnabled = true;
			sync_prop_LinkedProject.Location = new Point(6, 96);
			sync_prop_LinkedProject.Name = "sync_prop_LinkedProject";
			sync_prop_LinkedProject.Size = new Size(327, 21);
			sync_prop_LinkedProject.TabIndex = 11;
			// 
			// mBrowse
			// 
			mBrowse.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			mBrowse.Location = new Point(339, 96);
			mBrowse.Name = "mBrowse";
			mBrowse.Size = new Size(30, 21);
			mBrowse.TabIndex = 12;
			mBrowse.Text = "...";
			mBrowse.UseVisualStyleBackColor = true;
			// 
			// mAutoLinkHint
			// 
			mAutoLinkHint.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			// Bold 8.25-point font with the default character set, so the hint stands out from the
			// plain labels.
			mAutoLinkHint.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
			mAutoLinkHint.Location = new Point(6, 131);
			mAutoLinkHint.Name = "mAutoLinkHint";
			mAutoLinkHint.Size = new Size(363, 39);
			mAutoLinkHint.TabIndex = 13;
			mAutoLinkHint.Text = "This file is within a Flare project. Therefore you have automatic access to all variables and condition tags defined in that project and do not need to link to it using the field above. ";
			// 
			// ProjectDialogPage
			// 
			ClientSize = new Size(399, 380);
			Controls.Add(mImageTextGroupBox);
			Controls.Add(mProjectLinkGroupBox);
			MinimizeBox = false;
			// Minimum outer size, which keeps the anchored controls from overlapping when the user
			// shrinks the dialog.
			MinimumSize = new Size(415, 416);
			Name = "ProjectDialogPage";
			SizeGripStyle = SizeGripStyle.Show;
			Text = "Project";
			// ResumeLayout(false) skips an immediate pass; the PerformLayout calls then lay out
			// each box and its children.
			mImageTextGroupBox.ResumeLayout(false);
			mImageTextGroupBox.PerformLayout();
			mProjectLinkGroupBox.ResumeLayout(false);
			mProjectLinkGroupBox.PerformLayout();
			ResumeLayout(false);
		}

		public ProjectDialogPage ()
		{
			InitializeComponent();

			// Runs after InitializeComponent, because the combo box must exist before the base
			// dialog can record the property on it.
			SetControlProperty(sync_prop_LinkedProject, "saveitems", true);
		}

		 protected override void OnDialogInit (EventArgs e)
		{
			base.OnDialogInit(e);
			
			
			// For any brand other than the two tested values, the image-text group is hidden and
			// the link group takes over its space.
			if (Branding.Name != Brand.FlareProject && Branding.Name != Brand.FlareExternalResource)
			{
				
				// Adds the gap between the boxes plus the image box height: with the designer
				// values that is 153 - 147 + 135 = 141, so the height goes from 204 to 345. With
				// the top moved to 12, the bottom stays at 357.
				mProjectLinkGroupBox.Height += (mProjectLinkGroupBox.Top - mImageTextGroupBox.Bottom) + mImageTextGroupBox.Height;
				mProjectLinkGroupBox.Top = mImageTextGroupBox.Top;
				mImageTextGroupBox.Visible = false;
				
				
				
				
			}
			
			// Skipped in preview mode, so the hint keeps its designer visibility there.
			if (!PreviewMode)
			{



				// The cast yields null when the dialog was opened by anything other than a
				// CaptureEditorPaneView, and then the hint stays visible as designed.
				CaptureEditorPaneView pane = RootDialog.Caller as CaptureEditorPaneView;
				if (pane != null)
				{
					// Shown only when the pane reports a project it linked automatically, meaning
					// no manual link is needed.
					mAutoLinkHint.Visible = pane.GetAutoLinkedProject() != null ? true : false;
				}
			}


		}
		 
		 protected override void OnDialogVisible (EventArgs e)
		{
			base.OnDialogVisible(e);
			
		}
		 
		 protected override void OnAcceptInput (EventArgs e)
		{
			base.OnAcceptInput(e);
			
		}
		 
		 protected override void OnValidateInput (CancelEventArgs e)
		{
			base.OnValidateInput(e);
			
		}
		 /// <summary>
		 /// Returning true marks the click as handled; clicks on any other control fall through to
		 /// the base dialog.
		 /// </summary>
		 protected override bool OnControlClicked (Control c)
		{
			if (c == mBrowse)
			{
				SelectProject();
				return true;
			}
			
			return base.OnControlClicked(c);
		
		}
		
		/// <summary>
		/// Opens a file picker filtered to .flprj files and, on OK, pushes the chosen path into the
		/// linked-project combo box.
		/// </summary>
		protected bool SelectProject ()
		{
			using (OpenFileDialog dlg = new OpenFileDialog())
			{
				dlg.Filter = "TorbeTra Flare Projects (*.flprj)|*.flprj";
				dlg.FilterIndex = 1;
				// Makes the process's current directory return to its earlier value after the
				// picker closes.
				dlg.RestoreDirectory = true;
				
				// Loads and then saves picker state under the same "LinkedProject" key, so the
				// next browse starts where this one ended.
				RestoreFileDialog(dlg, "LinkedProject");
				dlg.Title = "Select Linked Project:";
				DialogResult result = dlg.ShowDialog();
				// Stored before the result is checked, so the state is saved even when the user
				// cancels.
				StoreFileDialog(dlg, "LinkedProject");

				if (result == DialogResult.OK)
				{
					// The path is placed in the combo box first, so RunOperation acts on the new
					// value.
					SetControl(sync_prop_LinkedProject, dlg.FileName);
					RunOperation(sync_prop_LinkedProject);
					return true;
				}
					
			}

			// Reached after a cancel, and returns the same value as an accepted selection.
			return true;
		}


			
	}
	
}
