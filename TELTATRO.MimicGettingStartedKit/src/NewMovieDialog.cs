/*
 * Checks the name against the folder it would occupy, then builds a blank movie of the chosen size
 * in the shared temporary project. It saves the movie to mNewFile and sends an open command for
 * it; the collection rereads its files only when the movie went into it.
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
	/// Makes a new blank movie of the size given: &lt;name&gt;.mimovf holding &lt;name&gt;.mimov in
	/// the collection's folder (in My Mimic Movies when there is no collection), then opens it.
	/// </summary>
	public class NewMovieDialog : Dialog
	{
		private Label mNameLabel;
		private TextBox mName;
		private Label mSizeLabel;
		private NumericUpDown mWidth;
		private NumericUpDown mHeight;
		private Button mOK;
		private Button mCancel;
		private IUrl mNewFile;

		public MimicProject Project { get; set; }

		public NewMovieDialog()
		{
			InitializeComponent();
			HelpSystemCSHID = "New_Movie_Dialog";
		}

		private void InitializeComponent()
		{
			mNameLabel = new Label { Text = "Name:", AutoSize = true, Location = new Point(12, 15) };
			mName = new TextBox { Text = "New Movie", Location = new Point(90, 12), Size = new Size(252, 20), Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right };
			mSizeLabel = new Label { Text = "Size:", AutoSize = true, Location = new Point(12, 42) };
			mWidth = new NumericUpDown { Location = new Point(90, 40), Size = new Size(60, 20), Minimum = 16, Maximum = 4096, Value = 800 };
			mHeight = new NumericUpDown { Location = new Point(160, 40), Size = new Size(60, 20), Minimum = 16, Maximum = 4096, Value = 600 };
			mOK = new Button { Name = "mOK", Text = "OK", Location = new Point(186, 76), Size = new Size(75, 23), Anchor = AnchorStyles.Bottom | AnchorStyles.Right };
			mCancel = new Button { Name = "mCancel", Text = "Cancel", Location = new Point(267, 76), Size = new Size(75, 23), Anchor = AnchorStyles.Bottom | AnchorStyles.Right };
			ClientSize = new Size(354, 111);
			Controls.AddRange(new Control[] { mNameLabel, mName, mSizeLabel, mWidth, mHeight, mOK, mCancel });
			MaximizeBox = false;
			MinimizeBox = false;
			Name = "NewMovieDialog";
			Text = "New Movie";
		}

		private bool InCollection
		{
			// Without a project, or with a temporary one or one with no SourceUrl, new movies go
			// to My Mimic Movies instead.
			get { return Project != null && !Project.IsTemporaryProject && Project.SourceUrl != null; }
		}

		protected override void OnValidateInput(CancelEventArgs e)
		{
			if (!ValidateFileName(mName, "Movie name", false))
			{
				e.Cancel = true;
				return;
			}
			string name = mName.Text.Trim();
			IUrl folder = (InCollection ? Project.BaseUrl : MimicMovieFile.MyMoviesPath).AddFolder(name + "." + MimicMovieFile.FolderExtension);
			if (folder.DoesDirectoryExist())
			{
				UA.Format("The movie name {0} is already in use. Please enter another name", name);
				UA.ReportException();
				ShowValidationError(mName);
				e.Cancel = true;
				return;
			}
			// Set only after both checks pass; the accept step saves to it.
			mNewFile = folder.AddFile(name, MimicMovieFile.Extension);
			base.OnValidateInput(e);
		}

		protected override void OnAcceptInput(EventArgs e)
		{
			base.OnAcceptInput(e);
			try
			{
				using (MimicMovieFile movie = new MimicMovieFile(MimicProject.SharedTemporaryProject))
				{
					// Both sizes lie between 16 and 4096; the defaults give an 800 by 600 movie.
					movie.InnerWidth = (int)mWidth.Value;
					movie.InnerHeight = (int)mHeight.Value;
					// One blank frame, as the movie editor keeps at least one.
					movie.AddFrame((Bitmap)null);
					movie.SaveAs(mNewFile);
				}
				if (InCollection)
				{
					Project.ReadFileSystem();
					Project.AquireSections();
				}
				FileOpenThisFileCommand cmd = new FileOpenThisFileCommand(mNewFile);
				// If opening fails, the saved movie stays on disk and the error is reported below.
				CommandRouter.TryInvoke(Caller, this, cmd);
			}
			catch (Exception ex)
			{
				ExecContext.LastException = ex;
				UA.ReportLastException("Failed to create movie", ExecContext);
			}
		}
	}
}
