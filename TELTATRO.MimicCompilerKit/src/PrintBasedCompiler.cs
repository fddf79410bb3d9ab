/*
 * Builds output laid out for printed pages rather than for a browser. A PageSettings is built
 * once, on first read, from the movie's or the project's properties. From it come the page size,
 * turned for landscape, and the margin-inset rectangle that subclasses draw into when they write
 * each movie through the abstract SaveMovie. Startup places the output under a folder named after
 * the source file with a .mcmvf suffix, with no data folder. GenerateFinalTarget then writes an
 * XML index with one Section per output movie, and viewing hands the link target to the user
 * assistant.
 */
using System.Drawing.Printing;

using TELTATRO.CoreKit;
using TELTATRO.MimicProjectKit;
using TELTATRO.AppKit;
using System.Xml;
using System.Drawing;
using System.Windows.Forms;
using TELTATRO.XmlKit;

namespace TELTATRO.MimicCompilerKit
{
    /// <summary>
    /// 출력물이 출력장치에 최적화된 페이지들을 생성한다.
    /// </summary>
    public abstract class PrintBasedCompiler : SingleTargetCompiler
    {
        #region Fields

        /// <summary>
        /// Filled on the first read of PageSettings and never reset in this class, so property
        /// changes made after that first read are not picked up.
        /// </summary>
        private PageSettings mPageSettings = null;

        #endregion

        #region Private Methods

        private PageSettings PageSettings
        {
            get
            {
                // The source is chosen by CompilingMovie at the moment of the first read: a movie
                // compile reads the movie's properties, any other compile reads the project's.
                if(mPageSettings == null)
                {
                    IPropertyHolder input;

                    if(CompilingMovie)
                    {
                        input = Movie;
                    }
                    else
                    {
                        input = Project;
                    }

                    mPageSettings = new PageSettings();

                    PageSettingsWrapper.LoadPageSettings(mPageSettings, input);
                }

                return mPageSettings;
            }
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Paper size is stored in portrait order, so landscape swaps the two sides, e.g. a paper
        /// size of 850 by 1100 gives a page of 1100 by 850.
        /// </summary>
        protected Size PageSize
        {
            get
            {
                if(PageSettings.Landscape)
                {
                    return new Size(PageSettings.PaperSize.Height, PageSettings.PaperSize.Width);
                }
                else
                {
                    return new Size(PageSettings.PaperSize.Width, PageSettings.PaperSize.Height);
                }
            }
        }

        /// <summary>
        /// Margins are taken off the oriented page size, e.g. an 850 by 1100 page with 100 on every
        /// side gives a rectangle at (100,100) that is 650 wide and 900 high; margins wider than
        /// the page would give a negative width or height.
        /// </summary>
        protected Rectangle PrintBounds
        {
            get
            {
                return new Rectangle(PageSettings.Margins.Left,
                                     PageSettings.Margins.Top,
                                     PageSize.Width - PageSettings.Margins.Left - PageSettings.Margins.Right,
                                     PageSize.Height - PageSettings.Margins.Top - PageSettings.Margins.Bottom);
            }
        }

        /// <summary>
        /// Subclasses write one movie in their own format here; the two-argument SaveMovie override
        /// below forwards to it and ignores the player movie.
        /// </summary>
        protected abstract void SaveMovie(MimicMovieFile movie);

        #endregion

        #region Public Methods

        /// <summary>
        /// For a project with movies queued, the link points to the first queued movie's output
        /// instead of to the index file.
        /// </summary>
        public override IUrl FinalUrlForLink
        {
            get
            {
                if((CompilingMovie == false) && (mMoviesToProcess.Count > 0))
                {
                    return GetOutputMovie(mMoviesToProcess[0]);
                }
                else
                {
                    return FinalUrl;
                }
            }
        }

        #endregion

        #region Constructors

        internal PrintBasedCompiler(MimicFile file)
            : base(file)
        {
        }
    
        #endregion
    
        #region Overriden Members

        /// <summary>
        /// In a movie compile the index takes the final url with its extension changed to mcmv,
        /// while for a project GetFinalUrl already ends in mcmv, so both cases write an mcmv file.
        /// </summary>
        protected override void GenerateFinalTarget()
        {
            // index.htm 또는 _index.htm의 경로
            IUrl homePageUrl = (CompilingMovie == true) ? mFinalUrl.ToExtension("mcmv") : mFinalUrl;

            // index.htm이 이미 존재한다면 삭제
            if(homePageUrl.DoesFileExist() == true)
            {
                FileSystem.Shared.DeleteFile(homePageUrl);
            }

            XmlDocument indexDoc = new XmlDocument();
            // Each Section carries the movie title and its path relative to the help system
            // folder, so the index stays valid if the whole folder is moved.
            indexDoc.InnerXml = "<TorbeTraMovieSystem/>";

            foreach(IUrl movieFolder in mOutputMovies)
            {
                XmlNode section = indexDoc.DocumentElement.AddChild("Section");
                IUrl relativeMovieFile = movieFolder.ToRelative(mOutputHelpSystemFolder);

                section.SetAttribute("Title", movieFolder.Title);
                section.SetAttribute("Link", relativeMovieFile.ToString());
            }

            indexDoc.Save(homePageUrl);
        }

        /// <summary>
        /// A movie compile uses the movie's own output path as the final url; a project gets an
        /// mcmv file inside the help system folder, named after that folder.
        /// </summary>
        protected override IUrl GetFinalUrl()
        {
            if(CompilingMovie == true)
            {
                return GetOutputMovie(mMovie);
            }
            else
            {
                return mOutputHelpSystemFolder.AddFile(mOutputHelpSystemFolder.GetFileName(), "mcmv");
            }
        }

        protected override void SaveMovie(MimicMovieFile movie, TELTATRO.MoviePlayerKit.Movie outmovie)
        {
            SaveMovie(movie);
        }

        /// <summary>
        /// Needs Movie or Project to be set, depending on CompilingMovie, because the output folder
        /// name comes from its source file name; the "Untitled" default is always replaced.
        /// </summary>
        protected override void Startup()
        {
            string homePageTitle = "Untitled";

            if(CompilingMovie == true)
            {
                homePageTitle = Movie.SourceUrl.GetFileName();
            }
            else
            {
                homePageTitle = Project.SourceUrl.GetFileName();
            }

            mOutputHelpSystemFolder = mOutputTypeFolder.AddFolder(homePageTitle + ".mcmvf");
            // Print output keeps everything in the help system folder, so the data folder is
            // cleared rather than created.
            mOutputDataFolder = null;
        }
    
        /// <summary>
        /// Returns true whatever TrySendFile does with the file.
        /// </summary>
        public override bool ViewFinalTarget(Control refControl, UserAssistent ua)
        {
            ua.TrySendFile("default", FinalUrlForLink);
            return true;
        }

        #endregion
    }
}
