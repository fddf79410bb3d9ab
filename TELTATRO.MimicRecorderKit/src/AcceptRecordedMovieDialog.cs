/*
 * Lets the user name a freshly recorded movie, shows its first frame as a preview, and saves it on
 * OK. Movie must be set before the dialog initialises, because the preview, the suggested name and
 * the target path all read it. Validation builds the path from the name, refuses existing files
 * and does the save itself, so a failed save keeps the dialog open.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using TELTATRO.AppKit;
using TELTATRO.CoreKit;
using TELTATRO.MimicProjectKit;

namespace TELTATRO.MimicRecorderKit
{
    public partial class AcceptRecordedMovieDialog : Dialog
    {
        private MimicMovieFile mMovie;
        private PictureBox mPreview;

        public MimicMovieFile Movie
        {
            get { return mMovie; }
            set { mMovie = value; }
        }


        public AcceptRecordedMovieDialog()
        {
            InitializeComponent();

            SetControlProperty(mName, "SaveValue", true);
            SetControlProperty(mName, "SaveItems", true);

            HelpSystemCSHID = "Accept_Recorded_Movie_Dialog";
        }

        protected override void OnDialogInit(EventArgs e)
        {
            base.OnDialogInit(e);

            //Create the preview:
            mPreview = new PictureBox();
            mPreview.Dock = DockStyle.Fill;
            mPreview.SizeMode = PictureBoxSizeMode.Zoom;
            mPreviewBox.Controls.Add(mPreview);

            // In PreviewMode no frame is loaded, so mMovie may still be null here.
            if (PreviewMode)
                return;

            //Generate a first frame
            mPreview.Image = (System.Drawing.Image)mMovie.NormalFrames[0].AquireImage();
        }

        protected override void OnDialogVisible(EventArgs e)
        {
            base.OnDialogVisible(e);

            //Suggest a name:
            if (mName.Text == "")
                mName.Text = "Movie";

            if (!PreviewMode)
            {             	
            	//Pick another unique file name if needed            	
            	IUrl targetFile = GetTargetFile();
            	// Passes the folder that holds the movie folder, plus the movie folder's own
            	// extension, matching the layout built by GetTargetFile.
            	GenerateAndSetUniqueFolder(mName, targetFile.ToFolder().ToFolder(),targetFile.ToFolder().Extension);                                    
            }             

            mName.Focus();
        }

        protected override bool OnControlClicked(Control c)
        {
            return base.OnControlClicked(c);
        }

        protected override void OnAcceptInput(EventArgs e)
        {
            base.OnAcceptInput(e);
        }

        protected override void OnValidateInput(CancelEventArgs e)
        {
            if (!ValidateFileName(mName, "File name", false))
            {
                e.Cancel = true;
                return;
            }

            IUrl targetFile = GetTargetFile();

            // Checked before saving, so SaveAs is never called over an existing movie file; focus
            // returns to the name box.
            if (targetFile.DoesFileExist())
            {
                UA.Format("The movie {0} exists. Please enter another file name", targetFile.GetFileNameAndExtension());
                UA.ReportException();
                
                ShowValidationError(mName);

                e.Cancel = true;
                return;
            }

            // Saving during validation means a failure cancels the close, and the user can retry
            // with another name.
            if (!TrySaveMovie(targetFile))
            {
                e.Cancel = true;
                return;
            }

            base.OnValidateInput(e);
        }

        protected override void OnUpdateUI(Control c)
        {
            base.OnUpdateUI(c);
        }

        /// <summary>
        /// Builds base/Name.&lt;Extension&gt;f/Name.&lt;Extension&gt;: for example, Demo gives
        /// folder Demo.&lt;Extension&gt;f holding file Demo.&lt;Extension&gt;. The base is My Mimic
        /// Movies under the documents path, or the project's BaseUrl when the project has a
        /// SourceUrl.
        /// </summary>
        protected IUrl GetTargetFile()
        {
            //Check the target file name
            string name = mName.Text;
            string movieFolderName = name + "." + MimicMovieFile.Extension + "f";

            IUrl targetFolder = Url.UserDocumentsPath.AddFolder("My Mimic Movies");

            if (mMovie.Project.SourceUrl != null)
                targetFolder = mMovie.Project.BaseUrl;

            Url targetFile = targetFolder.AddFolder(movieFolderName).AddFile(name).ToUrl();
            targetFile.Extension = MimicMovieFile.Extension;

            return targetFile;
        }

        protected bool TrySaveMovie(IUrl target)
        {
            try
            {
                mMovie.SaveAs(target);
                return true;
            }
            catch (Exception ex)
            {
                // Stored so that ReportLastException can show it; returning false makes
                // OnValidateInput cancel.
                ExecContext.LastException = ex;
                UA.ReportLastException("Failed to save movie", ExecContext);
                return false;
            }
        }
    }
}
