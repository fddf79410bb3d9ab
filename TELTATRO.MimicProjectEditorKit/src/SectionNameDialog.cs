/*
 * Renames a movie section on disk and in the project. Validation turns the typed name into a
 * target URL: a folder named after the section with a .mimovf suffix under the project base,
 * holding a .mimov file of the same name. It rejects a name that matches the current file or a
 * folder that already exists. Accepting moves the old folder and file to that target, then updates
 * the project and the movie's source URL. Movie must be set before the dialog runs, because init
 * and validation both read it.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;

using TELTATRO.XmlKit;
using TELTATRO.AppKit;
using TELTATRO.CoreKit;

using TELTATRO.MimicProjectKit;

namespace TELTATRO.MimicProjectEditorKit
{
	public partial class SectionNameDialog : Dialog
	{
		MimicMovieFile mMovie;
		public MimicMovieFile Movie
		{
			get { return mMovie; }
			set { mMovie = value; }
		}

		public SectionNameDialog()
		{
			InitializeComponent();

			this.HelpSystemCSHID = "Rename_Movie_Dialog";
		}

		IUrl mNewFile;

		protected override void OnAcceptInput(EventArgs e)
		{
			base.OnAcceptInput(e);

			StringResult = mNewFile.ToString();

			IUrl newFolder = mNewFile.ToFolder();

			IUrl oldFile = Movie.SourceUrl;
			IUrl oldFolder = Movie.SourceUrl.ToFolder();
			IUrl newJoe = newFolder.AddFile(oldFile.Name);
			try
			{
				// The folder moves first, so the old file now sits in the new folder under its old
				// name (newJoe); the second move gives it the new name.
				FileSystem.Shared.MoveFile(oldFolder, newFolder);
				FileSystem.Shared.MoveFile(newJoe, mNewFile);

				Movie.Project.RenameSection(oldFile, mNewFile);
				Movie.SetSourceUrl(mNewFile);
			}
			catch (Exception ex)
			{
				// A failed move or project update is reported through UA.
				ExecContext.LastException = ex;
				UA.ReportLastException("Failed to rename section", ExecContext);
			}
		}

		protected override void OnDialogInit(EventArgs e)
		{
			base.OnDialogInit(e);
			if (PreviewMode) return;

			mName.Text = Movie.SourceUrl.GetFileName();
			mName.Select();
        }

		protected override void OnDialogVisible(EventArgs e)
		{
			base.OnDialogVisible(e);
			mName.Select();
		}

		protected override void OnValidateInput(CancelEventArgs e)
		{
            if (!ValidateFileName(mName, "Movie name", false))
            {
                e.Cancel = true;
                return;
            }

			string scnName = mName.Text.Trim();

			IUrl movieDirectoryU = Movie.Project.BaseUrl;
			
			// For the name "Intro" this gives BaseUrl/Intro.mimovf/Intro.mimov.
			IUrl scnDirectoryU = movieDirectoryU.AddFolder(scnName + ".mimovf");
			IUrl scnFileU = scnDirectoryU.AddFile(scnName, "mimov");

			// A name that maps to the current file leaves nothing to rename, so validation fails
			// without a message.
			if (Movie.SourceUrl.EqualsPlain(scnFileU))
			{
				e.Cancel = true;
				return;
			}
			else if (scnDirectoryU.DoesDirectoryExist())
			{
				UA.Format("The movie name {0} is already in use. Please enter another name", scnName);
				UA.ReportException();
				ShowValidationError(mName);
				e.Cancel = true;
				return;
			}
			// Kept for OnAcceptInput, which builds the moves and StringResult from this URL.
			mNewFile = scnFileU;
			base.OnValidateInput(e);
		}
	}
}
