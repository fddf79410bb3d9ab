/*
 * Turns a single still image, either grabbed from a screen region or loaded from an image file,
 * into a one-frame movie and opens it in an editor. The command handlers follow the CommandContext
 * pattern: during an update pass they only set Enabled, otherwise they run and report cancellation
 * through Aborted. Region capture restores or defaults a rectangle, lets the user adjust it on a
 * screen region form while the recorder is hidden, stores it, captures the pixels and passes the
 * bitmap to CreateMovieFromImage. The snap command depends on mScreenRegionForm, which exists only
 * while CaptureRegion is picking.
 */
using System.Drawing;
using System.Windows.Forms;
using TELTATRO.AppKit;
using TELTATRO.CaptureControllerKit;
using TELTATRO.CoreKit;
using TELTATRO.MimicProjectKit;
using TELTATRO.ImageViewerKit;
using TELTATRO.XmlConditionsKit;
using TELTATRO.WindowsMediaFormatKit;
using TELTATRO.XmlKit;
using SD = System.Drawing;
using WMF = TELTATRO.WindowsMediaFormatKit.Configuration;
using Console = TELTATRO.CoreKit.Console;

namespace TELTATRO.MimicRecorderKit
{
    public partial class RecorderController : ResponderController, System.IDisposable, IPropertyHolder
    {
        public bool OnFileNewMovieFromCaptureRegionCommand(CommandContext cc)
        {
            if (cc.InUpdate)
            {
                cc.Enabled = State == RecorderControllerState.Idle;
                return true;
            }
            Rectangle rect = RestoreRectangle();
            // With no stored rectangle the default is 70% of the editor's screen, centred by size
            // only (not offset by the screen's position): on 1920x1080 it is 1344x756 at
            // (288,162).
            if (rect.IsEmpty)
            {
                Rectangle bounds = SD.Rectangle.Empty;
                bounds= Screen.FromControl(mEditor).Bounds;
                rect = new Rectangle(
                    0,
                    0,
                    (int)(bounds.Width  * 0.7),
                    (int)(bounds.Height  * 0.7));
                rect.X = bounds.Width/2 - rect.Width/2 ;
                rect.Y = bounds.Height/2 - rect.Height/2;
            }

            // Aborted is set when the user cancels the pick or the capture throws.
            bool ret = this.CaptureRegion(rect);
            cc.Aborted = !ret;
            return true;
        }

    

        public bool OnRecordSnapWindowToRectangleCommand(CommandContext cc)
        {
            if (cc.InUpdate)
            {
                // Enabled only while CaptureRegion's Pick is running, since that is the only time
                // mScreenRegionForm is non-null.
                cc.Enabled = mScreenRegionForm != null;
                return true;
            }
            using (TELTATRO.CaptureControllerKit.SelectTopLevelWindowsDialog dlg =
                       new TELTATRO.CaptureControllerKit.SelectTopLevelWindowsDialog())
            {
                dlg.AssureLocalizedStrings();
                dlg.Message = "Select a window to move into the screen rectangle";
                dlg.HelpSystemCSHID = "Select_Window";
                // The region form is passed as owner so the dialog sits above it.
                DialogResult res = dlg.Run(mScreenRegionForm);
                if (res == DialogResult.Cancel || dlg.SelectedWindow == null)
                {
                    cc.Aborted = true;
                    return true;
                }
                WindowProxy sw = dlg.SelectedWindow;
                sw.Activate();
                // Moves and resizes the chosen window to whatever rectangle the region form
                // currently shows, so the next capture frames it exactly.
                sw.SetRectangle(mScreenRegionForm.Rectangle);

            }

            return true;
        }

        

      
        #region RecordMovieFromCapture

        protected void CreateMovieFromImage(Bitmap image)
        {
            TELTATRO.MimicProjectKit.MimicProject project = mProject;
            // Without an open project the movie belongs to the shared temporary project.
            if (project == null)
                project = TELTATRO.MimicProjectKit.MimicProject.SharedTemporaryProject;
            MimicMovieFile movie = new MimicMovieFile(project);
            int width = image.Width;
            int height = image.Height;
            // Only the movie's inner rectangle is rounded up to even sizes, so an 801x601 capture
            // gives an 802x602 rectangle; the bitmap itself is not resized.
            if (image.Width % 2 != 0)
            {
                width ++;
            }

            if (image.Height % 2 != 0)
            {
                height ++;
            }

            movie.InnerRectangle = new Rectangle(0, 0, width, height );
            movie.AddFrame(image);
            IUrl url = null;

            // The recorder UI is restored before any save or dialog is shown.
            UnhideAfterRecord();
            // For no project or a temporary one, the movie gets default skins and html5 output and
            // is saved directly; a null url from Save disposes the movie and nothing opens.
            if (mProject == null || mProject.IsTemporaryProject)
            {
                // Hardcode HTML to avoid going through windows media movie plyer.
                // It's a much better user experience 
                AddDefaultSkin(movie.Root);
                AddDefaultEmbeddedSkin(movie.Root);
                AddDefaultEmbeddedSkin(movie.Root);
                XmlNodeWrapper.SetAttribute(movie.Root, "OutputType", "html5");
                url = Save(movie);

                if (url == null)
                    movie.Dispose();
            }
            else{
                
                // In a real project the user reviews the capture; any result other than Cancel
                // tags the movie on its url for the editor and adds it to the project.
                using (AcceptCapturedBitmapDialog dlg = new AcceptCapturedBitmapDialog())
                {
                    url = null;
                    dlg.Movie = movie;
                    DialogResult res = dlg.Run(mEditor);

                    if (res != DialogResult.Cancel)
                    {
                        Url movieUrl = movie.SourceUrl.ToUrl();
                        movieUrl.Tag = movie;
                        url = movieUrl;
                        mProject.AddMovie(movie);
                    }
                }
            }
                
            if (url != null)
            {
                mEditor.RootEditor.OpenContainedEditor(url);
            }
        }

   

        #endregion

        protected bool CaptureRegion(Rectangle rect)
        {
            // These bounds are used only as the fallback position below.
            Rectangle bounds = Screen.GetBounds(mEditor);
            bool captredWindowInAnyScreen = false;
            foreach (Screen screen in Screen.AllScreens)
            {
                Rectangle scrBounds = screen.Bounds;
                if (scrBounds.Contains(rect))
                {
                    captredWindowInAnyScreen = true;
                }
            }

            // A rectangle not wholly inside one screen keeps its size but is moved to the top-left
            // of the editor's screen.
            if (!captredWindowInAnyScreen)
            {
                rect.X = bounds.X;
                rect.Y = bounds.Y;
            }
            // Hiding comes before the form and the capture so the recorder is not in the image;
            // each failure path unhides, and the success path unhides inside CreateMovieFromImage.
            HideOnRecord();
            try
            {
                if (mScreenRegionForm != null)
                {
                    mScreenRegionForm.Dispose();
                }
                mScreenRegionForm = CreateScreenRegionForm(false);
                mScreenRegionForm.OptionsClicked += new System.Action(OnOptionsMenu);
                bool ret = mScreenRegionForm.Pick(rect);
                // Read back after Pick because the user may have moved or resized the region.
                rect = mScreenRegionForm.Rectangle;
                mScreenRegionForm.Dispose();
                mScreenRegionForm = null;
                if (ret == false)
                {
                    UnhideAfterRecord();
                    return false;
                }
                // Saved so the next capture starts from this rectangle through RestoreRectangle.
                StoreRectangle(rect);
                Bitmap image = TELTATRO.CaptureControllerKit.CaptureController.CaptureScreenRectangle(rect);
                CreateMovieFromImage(image);
                return true;
            }
            catch (System.Exception ex)
            {
                UnhideAfterRecord();
                // Errors from the form, the capture or movie creation are shown by message only,
                // and false lets the caller mark the command aborted.
                mEditor.UA.ReportException(ex.Message);
                return false;
            }
        }
        
        public bool OnFileNewMovieFromFileCommand(CommandContext cc)
        {
            if (cc.InUpdate)
            {
                cc.Enabled = State == RecorderControllerState.Idle;
                return true;
            }
            IUrl fullPath;
			
            using (OpenFileDialog ofd = new OpenFileDialog())
            {
                // The same pattern list, built from the frame background extensions, serves as
                // both label text and filter.
                ofd.Filter = System.String.Format("Image Files ({0})|{0}", Url.ExtensionListToPatternList(TELTATRO.MimicProjectKit.MimicSupportedFileExtensions.FrameBackgroundImage));
                
                DialogResult res = ofd.ShowDialog(this.Editor);
                if (res == DialogResult.Cancel)
                {
                    cc.Aborted = true;
                    return true;
                }
                fullPath =  new Url(ofd.FileName);
            } // using (OpenFileDialog ofd ...
   
            // When the file is missing no movie is created, yet the command still returns true
            // without being aborted.
            if (fullPath.DoesFileExist())
            {
                Bitmap image = new Bitmap(fullPath.ToFileSystemPath());
                CreateMovieFromImage(image);
            }
            return true;
        }
    }
}
