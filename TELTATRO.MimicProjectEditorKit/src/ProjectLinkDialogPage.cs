/*
 * Lets the user type the linked project's path or browse to its file. Browse shows a file dialog
 * whose state is restored and stored under the name "LinkedProject". The chosen file becomes a
 * path relative to the folder of the editor's project. That path is written to the text box, and
 * the operation for that box is run. Cancelling leaves the text unchanged.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using TELTATRO.AppKit;
using TELTATRO.CoreKit;

namespace TELTATRO.MimicProjectEditorKit
{
	/// <summary>
	/// The "Project Link" page: the project whose condition tag sets the collection shares
	/// (prop/LinkedProject, a path relative to the collection's folder).
	/// </summary>
	public class ProjectLinkDialogPage : Dialog
	{
		private Label mLabel;
		private TextBox sync_prop_LinkedProject;
		private Button mBrowse;

		public ProjectLinkDialogPage()
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			mLabel = new Label { Text = "Linked project (its condition tag sets are offered in this collection):", AutoSize = true, Location = new Point(5, 9) };
			sync_prop_LinkedProject = new TextBox { Name = "sync_prop_LinkedProject", Location = new Point(8, 30), Size = new Size(400, 20), Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right };
			mBrowse = new Button { Text = "...", Location = new Point(414, 28), Size = new Size(27, 23), Anchor = AnchorStyles.Top | AnchorStyles.Right };
			ClientSize = new Size(449, 253);
			Controls.AddRange(new Control[] { mLabel, sync_prop_LinkedProject, mBrowse });
			Name = "ProjectLinkDialogPage";
			Text = "Project Link";
		}

		public MimicProjectEditor Editor
		{
			// Looked up from the caller each time it is read, not stored.
			get { return CommandRouter.FindEditor(Caller) as MimicProjectEditor; }
		}

		protected override bool OnControlClicked(Control c)
		{
			if (c == mBrowse)
			{
				using (OpenFileDialog dlg = new OpenFileDialog())
				{
					dlg.Filter = "All files (*.*)|*.*";
					dlg.CheckFileExists = true;
					RestoreNamedFileDialog(dlg, "LinkedProject");
					DialogResult result = dlg.ShowDialog(this);
					// The file dialog's state is stored whatever the result, before the cancel
					// check.
					StoreNamedFileDialog(dlg, "LinkedProject");
					if (result != DialogResult.OK)
						return true;
					// Kept relative to the collection's folder, where the project reads it from.
					sync_prop_LinkedProject.Text = new Url(dlg.FileName).ToRelative(Editor.Project.SourceUrl.ToFolder()).ToString();
					RunOperation(sync_prop_LinkedProject);
				}
				return true;
			}
			return base.OnControlClicked(c);
		}
	}
}
