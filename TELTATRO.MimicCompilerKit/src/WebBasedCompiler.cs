/*
 * Builds output meant to be viewed in a web browser. Startup creates a .mcmvf folder with a Data
 * subfolder and takes the html entry point from GetFinalUrl. InitializeSkinCompiler builds a skin
 * compiler from the movie or project settings. SaveMovie copies each normal frame into the player
 * movie and then calls the subclass's Generate with the path from GetOutputMovie.
 * GenerateMoviePage gives the shared skin compiler the movie, its file and, for a project, the
 * list of output movies. GenerateFinalTarget writes an XML index of Section elements, and Cleanup
 * releases the skin compiler after the base cleanup.
 */
using System.Xml;

using TELTATRO.CoreKit;
using TELTATRO.MimicProjectKit;
using TELTATRO.XmlKit;
using TELTATRO.XmlStylesKit;
using TELTATRO.AppKit;

namespace TELTATRO.MimicCompilerKit
{
    /// <summary>
    /// 출력물이 웹 브라우저에 최적화된 문서를 생성한다.
    /// </summary>
    public abstract class WebBasedCompiler : SingleTargetCompiler
    {
        #region Fields

        /// <summary>
        /// Startup sets this to the final url with an htm extension; outside code may replace it,
        /// and FinalUrlForLink returns it whenever no project movie is queued.
        /// </summary>
        private IUrl mFinalHtmlUrl = null;
        /// <summary>
        /// Stays null until InitializeSkinCompiler or SetSkinCompilerInsertMotwForMovie creates it;
        /// GenerateMoviePage and LoadLanguageToSkinCompiler use it without a null check.
        /// </summary>
        protected SkinCompiler mSkinCompiler = null;

        #endregion

        #region Instance Methods

        protected abstract void GenerateSkinPage(IUrl htm);

        protected abstract void Generate(TELTATRO.MoviePlayerKit.Movie outmovie, IUrl outurl);

        protected void GenerateMoviePage(TELTATRO.MoviePlayerKit.Movie movie, IUrl movieFile, IUrl htm)
        {
            mSkinCompiler.Movie = movie;
            mSkinCompiler.MovieFile = movieFile;
            // Sections is reset on every call because the skin compiler is shared, so in a movie
            // compile no list from an earlier page carries over.
            mSkinCompiler.Sections = null;

            if(CompilingMovie == false)
            {
                mSkinCompiler.Sections = mOutputMovies;
            }

            // The skin compiler reads all three properties set above when it writes the page to
            // htm.
            mSkinCompiler.GeneratePage(htm);
        }

        protected override void Cleanup()
        {
            base.Cleanup();

            if(mSkinCompiler != null)
            {
                mSkinCompiler.Cleanup();
            }
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Each branch takes the skin file, the MOTW flag and the home page URL from the same
        /// source, the movie or the project, so the three always stay consistent.
        /// </summary>
        protected override void InitializeSkinCompiler()
        {
            if(CompilingMovie == true)
            {
                mSkinCompiler = SkinCompiler.CreateSkinCompiler(mOutputType, mMovie.SkinFile);
                mSkinCompiler.InsertMOTW = mMovie.InsertMOTW;
                mSkinCompiler.HomePageURL = mMovie.HomePageURL;
            }
            else
            {
                mSkinCompiler = SkinCompiler.CreateSkinCompiler(mOutputType, mProject.SkinFile);
                mSkinCompiler.InsertMOTW = mProject.InsertMOTW;
                mSkinCompiler.HomePageURL = mProject.HomePageURL;
            }
        }

        /// <summary>
        /// A null languageSkin leaves the skin's current language document in place, and the new
        /// stylesheet is attached only after Load returns.
        /// </summary>
        protected override void LoadLanguageToSkinCompiler(IUrl languageSkin)
        {
            XmlStylesDocument tempLanguageStyleSheet = new XmlStylesDocument();

            if(languageSkin != null)
            {
                tempLanguageStyleSheet.Load(languageSkin);
                mSkinCompiler.SkinFile.ComputedStylesheet.LanguageDocument = tempLanguageStyleSheet;
            }
        }

        /// <summary>
        /// Does nothing for a project compile. For a movie it creates the skin compiler from the
        /// movie's skin file if none exists yet, then overrides InsertMOTW. A later
        /// InitializeSkinCompiler call replaces that instance and sets InsertMOTW again from the
        /// movie.
        /// </summary>
        protected override void SetSkinCompilerInsertMotwForMovie(bool movieInsertMOTW)
        {
            if(CompilingMovie == true)
            {
                if(mSkinCompiler == null)
                {
                    mSkinCompiler = SkinCompiler.CreateSkinCompiler(mOutputType, mMovie.SkinFile);
                }

                mSkinCompiler.InsertMOTW = movieInsertMOTW;
            }
        }

        #endregion

        #region Public Methods

        public IUrl FinalHtmlUrl
        {
            get
            {
                return mFinalHtmlUrl;
            }
            set
            {
                mFinalHtmlUrl = value;
            }
        }

        public override IUrl FinalUrlForLink
        {
            get
            {
                // For a project with queued movies, the link goes to the first movie's page, with
                // the extension of its output path changed to htm.
                if((CompilingMovie == false) && (mMoviesToProcess.Count > 0))
                {
                    return GetOutputMovie(mMoviesToProcess[0]).ToUrl().ToExtension("htm");
                }
                else
                {
                    return mFinalHtmlUrl;
                }
            }
        }

        /// <summary>
        /// Browser preview is always allowed for web output.
        /// </summary>
        public override bool AllowBrowserView
        {
            get
            {
                return true;
            }
        }

        #endregion

        #region Constructors

        internal WebBasedCompiler(MimicFile file)
            : base(file)
        {
        }

        #endregion

        #region Overridden Members

        protected override void GenerateFinalTarget()
        {
            // index.htm 또는 _index.htm의 경로
            IUrl homePageUrl = (CompilingMovie == true) ? mFinalUrl.ToExtension("mcmv") : mFinalUrl;

            // movie인 경우는 싱글 파일 출력, project인 경우는 index.mcmv
            // 예전에는 movie인 경우도 index.htm을 만들었는데,
            // 이렇게 하면 baseurl을 파싱해서 옆에 있는 폴더를 재귀적으로 조사함으로,
            // 이를 피하기 위해 index.htm에서 index.mcmv로 변경함. (웹2.5.8 부터)
            if(CompilingMovie == true)
            {
                // Only the project branch below deletes an existing file before saving; this
                // branch saves over the path without a delete step.
                XmlDocument indexDoc = new XmlDocument();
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
            else
            {
                // index.htm이 이미 존재한다면 삭제
                if(mFinalUrl.DoesFileExist() == true)
                {
                    FileSystem.Shared.DeleteFile(mFinalUrl);
                }

                XmlDocument indexDoc = new XmlDocument();
                indexDoc.InnerXml = "<TorbeTraMovieSystem/>";

                foreach(IUrl movieFolder in mOutputMovies)
                {
                    XmlNode section = indexDoc.DocumentElement.AddChild("Section");
                    IUrl relativeMovieFile = movieFolder.ToRelative(mOutputHelpSystemFolder);

                    section.SetAttribute("Title", movieFolder.Title);
                    section.SetAttribute("Link", relativeMovieFile.ToString());
                }

                indexDoc.Save(mFinalUrl);
            }
        }

        /// <summary>
        /// Startup calls this to derive mFinalHtmlUrl, so mOutputHelpSystemFolder must already be
        /// set when it runs.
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

        protected override IUrl GetOutputMovie(MimicMovieFile movie)
        {
            // Starts from the help system folder plus the movie's source name; single-file output,
            // a movie compile and html5 output all keep this flat path.
            Url url = new Url(mOutputHelpSystemFolder, movie.SourceUrl.Name);

            // single인 경우 폴더를 만들지 않고 movie 파일명으로 바로 출력하지만,
            // project에서 호출될 때는 single이 아니더라도 하부폴더 없이 바로 출력한다.
            // html5 출력은 예외
            if(SingleFileOutput == false && CompilingMovie == false
                && mOutputType != "html5")
            {
                // In every other case the name gets a movief extension and the movie name is
                // appended again below it.
                url.Extension = "movief";
                url.AppendFile(movie.SourceUrl.Name);
            }

            // Whichever path was built, the extension is set to htm last.
            url.Extension = "htm";

            return url;
        }

        protected override void SaveMovie(MimicMovieFile movie, TELTATRO.MoviePlayerKit.Movie outmovie)
        {
            // 일반 프레임 복제 (미리 캐시해 두지 않으면 레이어 누수가 발생함)
            foreach(MimicFrameFile normalFrame in movie.NormalFrames)
            {
                // Each normal frame is added to the player movie and given any composite image and
                // precompiled background image stored for it; frames missing from either map keep
                // neither value. Uncache is then called on the copied frame.
                TELTATRO.MoviePlayerKit.MovieFrame outframe = outmovie.AddFrame(normalFrame.Root);

                TELTATRO.MoviePlayerKit.CompositeImage compimg;
                if(mCompositeImageMap.TryGetValue(normalFrame, out compimg))
                {
                    outframe.CompositeImage = compimg;
                }

                // HTML5를 위해 추가한 속성
                IUrl imageUrl;
                if(mPreCompiledBackgroundImages.TryGetValue(normalFrame, out imageUrl))
                {
                    outframe.ImageUrl = imageUrl;
                }

                outframe.Uncache();
            }

            // 무비를 파일로 저장
            IUrl movieUrl = GetOutputMovie(movie);

            // Frames are all added before Generate runs, so the subclass gets a complete movie
            // together with the path chosen by GetOutputMovie.
            Generate(outmovie, movieUrl);
        }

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
            // Unlike print output, web output keeps its data in a Data subfolder of the help
            // system folder.
            mOutputDataFolder = mOutputHelpSystemFolder.AddFolder("Data");
            // Must come after mOutputHelpSystemFolder is assigned, because GetFinalUrl builds on
            // it.
            IUrl url = GetFinalUrl();

            mFinalHtmlUrl = url.ToExtension("htm");
        }

        public override bool ViewFinalTarget(System.Windows.Forms.Control refControl, UserAssistent ua)
        {
            // Opens FinalUrlForLink in a modal editor and returns true whatever the editor does.
            Application.Shared.RunModalEditor(FinalUrlForLink, refControl);

            return true;
        }

        #endregion
    }
}
