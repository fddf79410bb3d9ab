/*
 * Takes a .mimov path and a name, and checks that the target folder is free. On accept it copies
 * the source movie's folder into the collection, renames the movie file to the new name and has
 * the project read its files again. Validation sets mNewFile, which the accept step depends on.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using TELTATRO.CoreKit;
using TELTATRO.AppKit;
using TELTATRO.MimicProjectKit;

namespace TELTATRO.MimicGettingStartedKit
{
	/// <summary>
	/// Imports a movie into the collection: the movie's folder is copied into the collection's
	/// folder as &lt;name&gt;.mimovf holding &lt;name&gt;.mimov, and the collection reads it in.
	/// </summary>
	public class ImportMovieDialog : Dialog
	{
		private Label mSourceLabel;
		private TextBox mSource;
		private Button mBrowse;
		private Label mNameLabel;
		private TextBox mName;
		private Button mOK;
		private Button mCancel;
		private IUrl mNewFile;

		public MimicProject Project { get; set; }

		public ImportMovieDialog()
		{
			InitializeComponent();
			HelpSystemCSHID = "Import_Movie_Dialog";
		}

		private void InitializeComponent()
		{
			mSourceLabel = new Label { Text = "Movie:", AutoSize = true, Location = new Point(12, 15) };
			mSource = new TextBox { Location = new Point(90, 12), Size = new Size(286, 20), Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right };
			mBrowse = new Button { Text = "...", Location = new Point(382, 10), Size = new Size(27, 23), Anchor = AnchorStyles.Top | AnchorStyles.Right };
			mNameLabel = new Label { Text = "Name:", AutoSize = true, Location = new Point(12, 42) };
			mName = new TextBox { Location = new Point(90, 39), Size = new Size(319, 20), Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right };
			mOK = new Button { Name = "mOK", Text = "Import", Location = new Point(253, 74), Size = new Size(75, 23), Anchor = AnchorStyles.Bottom | AnchorStyles.Right };
			mCancel = new Button { Name = "mCancel", Text = "Cancel", Location = new Point(334, 74), Size = new Size(75, 23), Anchor = AnchorStyles.Bottom | AnchorStyles.Right };
			ClientSize = new Size(421, 109);
			Controls.AddRange(new Control[] { mSourceLabel, mSource, mBrowse, mNameLabel, mName, mOK, mCancel });
			MaximizeBox = false;
			MinimizeBox = false;
			Name = "ImportMovieDialog";
			Text = "Import Movie";
		}

		protected override bool OnControlClicked(Control c)
		{
			if (c == mBrowse)
			{
				using (OpenFileDialog dlg = new OpenFileDialog())
				{
					dlg.Filter = "Mimic Movie files (*.mimov)|*.mimov";
					dlg.CheckFileExists = true;
					RestoreNamedFileDialog(dlg, "ImportMovie");
					if (dlg.ShowDialog(this) == DialogResult.OK)
					{
						Url url = new Url(dlg.FileName);
						mSource.Text = url.ToFileSystemPath();
						// The name starts as the picked file's name; the user may change it before
						// importing.
						mName.Text = url.GetFileName();
					}
					StoreNamedFileDialog(dlg, "ImportMovie");
				}
				return true;
			}
			return base.OnControlClicked(c);
		}

		protected override void OnUpdateUI(Control c)
		{
			// Import stays disabled until a source path is typed or picked.
			mOK.Enabled = mSource.Text.Trim() != "";
			base.OnUpdateUI(c);
		}

		protected override void OnValidateInput(CancelEventArgs e)
		{
			if (!ValidateExistingFile(mSource, "Movie") || !ValidateFileName(mName, "Movie name", false))
			{
				e.Cancel = true;
				return;
			}
			string name = mName.Text.Trim();
			// The name Intro gives Intro.mimovf under the collection's base folder; if that folder
			// already exists, the name is refused.
			IUrl folder = Project.BaseUrl.AddFolder(name + "." + MimicMovieFile.FolderExtension);
			if (folder.DoesDirectoryExist())
			{
				UA.Format("The movie name {0} is already in use. Please enter another name", name);
				UA.ReportException();
				ShowValidationError(mName);
				e.Cancel = true;
				return;
			}
			mNewFile = folder.AddFile(name, MimicMovieFile.Extension);
			base.OnValidateInput(e);
		}

		protected override void OnAcceptInput(EventArgs e)
		{
			base.OnAcceptInput(e);
			IUrl source = new Url(mSource.Text.Trim());
			IUrl folder = mNewFile.ToFolder();
			try
			{
				// The movie's whole folder comes along (frame bitmaps, sounds, videos); the movie
				// file then takes the new name, as a rename does.
				FileSystem.Shared.CopyContents(FileCopy.Always, source.ToFolder(), folder, "*", null,
					FileTreeOperation.Recursive, FolderCopy.Always, ReadOnlyAction.Remove, PostCopyAction.Unprotect);
				// Picking Take1.mimov and naming it Intro copies it as Intro.mimovf\Take1.mimov,
				// then moves it to Intro.mimov; when the two names match, no move is made.
				if (!folder.AddFile(source.Name).EqualsPlain(mNewFile))
					FileSystem.Shared.MoveFile(folder.AddFile(source.Name), mNewFile);
				Project.ReadFileSystem();
				Project.AquireSections();
			}
			catch (Exception ex)
			{
				// A failure part-way leaves in place whatever was already copied, and the error is
				// reported instead of thrown.
				ExecContext.LastException = ex;
				UA.ReportLastException("Failed to import movie", ExecContext);
			}
		}
	}
}
