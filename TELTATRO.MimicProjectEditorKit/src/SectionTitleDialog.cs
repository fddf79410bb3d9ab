/*
 * Edits SectionTitle in a single text box. Init shows the current title, or an empty box when it
 * is null. Accepting stores the trimmed text back, so a blank entry becomes an empty string.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using TELTATRO.AppKit;

namespace TELTATRO.MimicProjectEditorKit
{
	/// <summary>
	/// Asks for a section's title, the name a collection shows for a movie instead of its file
	/// name; an empty title drops back to the file name.
	/// </summary>
	public class SectionTitleDialog : Dialog
	{
		private Label mLabel;
		private TextBox mTitle;
		private Button mOK;
		private Button mCancel;

		public string SectionTitle { get; set; }

		public SectionTitleDialog()
		{
			InitializeComponent();
			HelpSystemCSHID = "Section_Title_Dialog";
		}

		private void InitializeComponent()
		{
			mLabel = new Label { Text = "Title:", AutoSize = true, Location = new Point(12, 15) };
			mTitle = new TextBox { Location = new Point(60, 12), Size = new Size(282, 20), Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right };
			mOK = new Button { Name = "mOK", Text = "OK", Location = new Point(186, 46), Size = new Size(75, 23), Anchor = AnchorStyles.Bottom | AnchorStyles.Right };
			mCancel = new Button { Name = "mCancel", Text = "Cancel", Location = new Point(267, 46), Size = new Size(75, 23), Anchor = AnchorStyles.Bottom | AnchorStyles.Right };
			ClientSize = new Size(354, 81);
			Controls.AddRange(new Control[] { mLabel, mTitle, mOK, mCancel });
			MaximizeBox = false;
			MinimizeBox = false;
			Name = "SectionTitleDialog";
			Text = "Section Title";
		}

		protected override void OnDialogInit(EventArgs e)
		{
			base.OnDialogInit(e);
			mTitle.Text = SectionTitle ?? "";
			// The title is selected so that typing replaces it.
			mTitle.SelectAll();
		}

		protected override void OnAcceptInput(EventArgs e)
		{
			base.OnAcceptInput(e);
			SectionTitle = mTitle.Text.Trim();
		}
	}
}
