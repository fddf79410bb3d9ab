/*
 * Builds a movie or a whole project into one output format. A factory picks the concrete compiler
 * subclass from an output type string, and Compile runs a fixed pipeline. The pipeline first runs
 * the up-to-date check, then conditions cloned documents and sets the output and temporary
 * folders. It deletes stale output and can merge all sections into one movie. For each movie to
 * process it then resolves a skin and title, preprocesses a clone, collects and splits its images
 * and saves it, before generating the final target and writing an output log. mMoviesToProcess and
 * mOutputMovies are parallel lists matched by index, and mMovie is replaced by conditioned, merged
 * and preprocessed copies as the pipeline advances.
 */
using System;
using TELTATRO.CoreKit;
using System.Collections.Generic;
using System.Diagnostics;
using TELTATRO.FlexSdkKit;
using TELTATRO.MoviePlayerKit;
using TELTATRO.MimicProjectKit;
using TELTATRO.XmlKit;
using System.Xml;
using System.Drawing;
using TELTATRO.XmlConditionsKit;
using System.Windows.Forms;
using TELTATRO.AppKit;

namespace TELTATRO.MimicCompilerKit {
    public abstract partial class SingleTargetCompiler
        : Controller, ICompiler, IDisposable {
        #region Fields

        /// <summary>
        /// Null whenever a single movie is compiled, which is exactly what CompilingMovie tests;
        /// MergeMovies also sets it to null so later steps treat the merged result as one movie.
        /// </summary>
        protected MimicProject mProject;
        protected MimicMovieFile mMovie;
        /// <summary>
        /// Set when ConditionalizeAndMergeMasterFrames created the project or movie copy itself;
        /// Clear disposes only objects flagged here, leaving caller-supplied files alone.
        /// </summary>
        private bool mOwnsProject;
        private bool mOwnsMovie;
        /// <summary>
        /// Filled from the composite image manager at the end of CompressImages and written to the
        /// output log there.
        /// </summary>
        protected float mCompressionRatio;
        protected bool mMergeMovies;
        protected IUrl mVariablesSnapshot;
        protected IUrl mConditionTagExpressionSnapshot;
        /// <summary>
        /// Output URL of the movie being preprocessed, taken from mOutputMovies at the index the
        /// movie has in mMoviesToProcess.
        /// </summary>
        protected IUrl mCurrentOutputMovie;
        /// <summary>
        /// Computed by GetFinalUrl in CommonStartup, recomputed after merging, and replaced by the
        /// logged target when IsUpToDate finds a merged build current.
        /// </summary>
        protected IUrl mFinalUrl;
        protected IUrl mOutputTypeFolder;
        protected IUrl mOutputDataFolder;
        protected IUrl mOutputHelpSystemFolder;
        protected IUrl mOutputTempFolder;
        protected IUrl mTempImageFolder;
        protected string mOutputType;
        protected bool mRecompile;
        protected bool mGenerateDebugStuff;
        protected bool mDontCompileIfUpToDate;
        /// <summary>
        /// Rebuilt per movie by CollectImages and consumed by CompressImages; frames with a
        /// background bitmap or a pre-rendered background go here, animated frames go to the next
        /// list, and a frame can be in both.
        /// </summary>
        protected List<MimicFrameFile> mFramesWithImages = new List<MimicFrameFile>();
        protected List<MimicFrameFile> mFramesWithAnimations = new List<MimicFrameFile>();
        protected List<MimicMovieFile> mMoviesToProcess = new List<MimicMovieFile>();
        /// <summary>
        /// Copied from the movie or project; CompressImages reads its value and clamps it to 1
        /// through 100.
        /// </summary>
        protected int? mImageQuality = null;
        /// <summary>
        /// Downscale divisor for split images, 16 by default, replaced in the constructor by the
        /// file's image compression factor, or by 1 when movie compression is off.
        /// </summary>
        protected int mCompression = 16;
        protected bool mZipFiles = true;
        protected bool mSingleFileOutput = true;
        protected bool mOutputAnimationAsVideo;
        /// <summary>
        /// One URL per entry of mMoviesToProcess at the same index, built by PreprocessMovieSkins;
        /// each Title carries the display name CompileMovie gives the output movie.
        /// </summary>
        protected UrlList mOutputMovies = new UrlList();
        protected UrlList mSingleFileOutputUrls = new UrlList();
        protected string mTargetLanguage;
        protected VariablesFile mExternalVariables;
        protected string mExternalConditionTagExpression;
        /// <summary>
        /// Split-image results per frame, refilled for each movie by CompressImages; the animation
        /// map holds one composite per animation bitmap, in bitmap order.
        /// </summary>
        protected Dictionary<MimicFrameFile, CompositeImage> mCompositeImageMap = new Dictionary<MimicFrameFile, CompositeImage>();
        protected Dictionary<MimicFrameFile, List<CompositeImage>> mCompositeAnimationImageMap = new Dictionary<MimicFrameFile, List<CompositeImage>>();
        /// <summary>
        /// Paths of backgrounds rendered to disk by CollectImages; CompressImages loads from these
        /// instead of the frame's original image, and Cleanup empties the map.
        /// </summary>
        protected Dictionary<MimicFrameFile, IUrl> mPreCompiledBackgroundImages = new Dictionary<MimicFrameFile, IUrl>();
        private bool mDisposed;
        #endregion
        #region Initialization

        /// <summary>
        /// Accepts only a movie or a non-temporary project, and anything else, null included,
        /// throws. A movie never merges. The divisor falls back to 1 when the file does not
        /// compress movies, so CompressMovies false with a factor of 8 gives mCompression 1.
        /// </summary>
        protected SingleTargetCompiler(MimicFile file) {
            var project = file as MimicProject;
            var movie = file as MimicMovieFile;
            if (movie != null) {
                mProject = null;
                mMovie = movie;
                mZipFiles = mMovie.CompressMovies;
                mSingleFileOutput = mMovie.SingleFileOutput;
                mImageQuality = mMovie.ImageQuality;
                mMergeMovies = false;
                mCompression = mMovie.CompressMovies ? mMovie.ImageCompressionFactor : 1;
            }
            else if (project != null) {
                if (project.IsTemporaryProject) {
                    throw new Exception("Cannot compile temporary project.");
                }
                mProject = project;
                mZipFiles = mProject.CompressMovies;
                mSingleFileOutput = mProject.SingleFileOutput;
                mImageQuality = mProject.ImageQuality;
                mMergeMovies = mProject.MergeMovies;
                mCompression = mProject.CompressMovies ? mProject.ImageCompressionFactor : 1;
            }
            else {
                throw new Exception("Unsupported file type.");
            }
        }

        #endregion

        #region Object Creation

        /// <summary>
        /// Passes a null type, so the output type stored on the movie or project chooses the
        /// subclass.
        /// </summary>
        public static SingleTargetCompiler CreateCompiler(MimicFile file) {
            return CreateCompiler(file, null);
        }

        /// <summary>
        /// Maps an output type string to a concrete compiler. A null type is read from the file's
        /// OutputType. A type that matches no case, including a null OutputType on the file, leaves
        /// compiler null and ends in the unknown-type exception.
        /// </summary>
        public static SingleTargetCompiler CreateCompiler(MimicFile file, string type) {
            if (type == null) {
                var movie = file as MimicMovieFile;
                var project = file as MimicProject;
                if (movie != null) {
                    type = movie.OutputType;
                }
                else if (project != null) {
                    type = project.OutputType;
                }
                else {
                    throw new Exception("Unsupported file type.");
                }
            }
            SingleTargetCompiler compiler = null;
            switch (type) {
                case "mcmovie":
                    compiler = new MoviePlayerCompiler(file);
                    break;
                case "flash":
                case "flex":
                    // The Flex-based types refuse to build unless FlexWrapper's runtime check
                    // passes, throwing MissingJreMimicCompilerException before any compiler is
                    // constructed.
                    if (!FlexSdkKit.FlexWrapper.IsRequiredJavaRuntimeInstalled()) {
                        throw new MissingJreMimicCompilerException("The latest Java Runtime Environment is required to generate Flash. You can get the latest JRE from www.java.com or from TorbeTra's redistributables page.");
                    }
                    compiler = new FlexCompiler(file);
                    break;
                case "embed":
                    if (!FlexSdkKit.FlexWrapper.IsRequiredJavaRuntimeInstalled()) {
                        // Same check as above, but the message comes from S.Get, with the literal
                        // as fallback text.
                        throw new MissingJreMimicCompilerException(S.Get(KnownLanguageItems.JreMessage, "The latest Java Runtime Environment is required to generate Flash. You can get the latest JRE from www.java.com or from TorbeTra's redistributables page."));
                    }
                    compiler = new FlexCompiler(file);
                    // Reuses FlexCompiler and overrides OutputType after construction;
                    // CommonStartup names the output type folder from this value unless
                    // OutputTypeFolder was preset.
                    compiler.OutputType = "embed";
                    break;
                case "adobeair":
                    // This type needs both wrappers' runtime checks to pass.
                    if (!FlexSdkKit.FlexWrapper.IsRequiredJavaRuntimeInstalled() || !AdobeAirKit.AdobeAirWrapper.IsRequiredJavaRuntimeInstalled()) {
                        throw new MissingJreMimicCompilerException("The latest Java Runtime Environment is required to generate AIR. You can get the latest JRE from www.java.com or from TorbeTra's redistributables page.");
                    }
                    compiler = new AdobeAirCompiler(file);
                    break;
                case "html5":
                    compiler = new Html5Compiler(file);
                    break;
                case "silverlight":
                    compiler = new SilverlightCompiler(file);
                    break;
                case "pdf":
                    compiler = new PdfCompiler(file);
                    break;
                case "xps":
                    // Two separate platform checks give distinct messages: the first rejects an
                    // older Windows, the second a missing framework.
                    if (!GlobalVariables.IsWindowsXpOrUp) {
                        throw new MimicCompilerException("Cannot generate XPS on Windows 2000. (The Microsoft .Net 3 Framework is required to generate XPS.)");
                    }
                    if (!GlobalVariables.IsDotNetThreeAvailable) {
                        throw new MimicCompilerException("The Microsoft .Net 3 Framework is required to generate XPS.");
                    }
                    compiler = new XpsCompiler(file);
                    break;
            }
            if (compiler == null) {
                throw new Exception("Unknown compiler type: " + type);
            }
            return compiler;
        }

        /// <summary>
        /// Must run before anything reads the folders, mFinalUrl or mMoviesToProcess; both Compile
        /// and IsUpToDate call it. A preset mOutputTypeFolder is kept, but the temp folder is
        /// always rebuilt as Temporary/&lt;output type&gt; under the file's output folder. Startup
        /// runs after the folders are set and before the final URL and the movie list are computed.
        /// </summary>
        protected void CommonStartup() {
            if (CompilingMovie) {
                if (mOutputTypeFolder == null) {
                    mOutputTypeFolder = Movie.OutputFolder.AddFolder(mOutputType);
                }
                mOutputTempFolder = Movie.OutputFolder.AddFolder("Temporary").AddFolder(mOutputType);
            }
            else {
                if (mOutputTypeFolder == null) {
                    mOutputTypeFolder = Project.OutputFolder.AddFolder(mOutputType);
                }
                mOutputTempFolder = Project.OutputFolder.AddFolder("Temporary").AddFolder(mOutputType);
            }
            Startup();
            mFinalUrl = GetFinalUrl();
            InitializeMoviesToProcess();
        }

        #endregion

        #region Specific Compilation

        /// <summary>
        /// Returns null when no snapshot is set or its file is missing, and callers then fall back
        /// to the file's own expression. Otherwise the text is read on the first call and cached;
        /// later calls still check that the file exists but do not read it again.
        /// </summary>
        private string ExternalConditionTagExpression {
            get {
                if ((ConditionTagExpressionSnapshot == null) || (!ConditionTagExpressionSnapshot.DoesFileExist())) {
                    return null;
                }
                if (mExternalConditionTagExpression == null) {
                    ExecContext.SetStatus("Loading condition tag expression...");
                    mExternalConditionTagExpression = FileSystem.Shared.ReadStringFromDisk(ConditionTagExpressionSnapshot);
                }
                return mExternalConditionTagExpression;
            }
        }

        /// <summary>
        /// Builds conditioned working copies. The condition expression comes from the snapshot file
        /// first, then from the movie or the project. For a single movie, a deep clone has
        /// conditions applied and master frames merged, then is loaded into a new owned
        /// MimicMovieFile that replaces mMovie.
        /// </summary>
        private void ConditionalizeAndMergeMasterFrames() {
            ConditionApplyer conditionApplyer;
            if (ExternalConditionTagExpression != null) {
                conditionApplyer = new ConditionApplyer(ExternalConditionTagExpression);
            }
            else if (CompilingMovie) {
                conditionApplyer = new ConditionApplyer(mMovie.ConditionTagExpression);
            }
            else {
                conditionApplyer = new ConditionApplyer(mProject.ConditionTagExpression);
            }
            if (CompilingMovie) {
                var document = new XmlDocumentWrapper((XmlDocument)Movie.Document.CloneNode(true));
                conditionApplyer.ApplyConditions(document.Document);
                MimicMovieFile.MergeMasterFrames(document.Document.DocumentElement);
                mOwnsMovie = true;
                MimicMovieFile oldMovie = mMovie;
                mMovie = new MimicMovieFile(oldMovie.Project);
                mMovie.SourceUrl = oldMovie.SourceUrl;
                mMovie.LoadDocument(document.Document);
                return;
            }
            // For a project, a new owned MimicProject is loaded from the original's document, and
            // conditions are then applied movie by movie below.
            mOwnsProject = true;
            MimicProject oldProject = mProject;
            mProject = new MimicProject();
            mProject.SourceUrl = oldProject.SourceUrl;
            mProject.LoadDocument(oldProject.Document);
            // Walks backwards so removing an excluded movie does not shift indexes still to be
            // visited; removed movies are disposed at once.
            for (int i = mProject.Movies.Count - 1; i >= 0; i--) {
                MimicMovieFile movie = mProject.Movies[i];
                if (conditionApplyer.Exclude(movie.Root)) {
                    mProject.Movies.Remove(movie);
                    movie.Dispose();
                }
            }
            // Reorders movies to section order by moving each linked movie to the end: with Movies
            // [A,B,C] and Sections [C,A], moving C gives [A,B,C] and moving A gives [B,C,A].
            // Matching compares file names only, so the first movie with that file name wins.
            var sections = mProject.Document.DocumentElement.AquireChild("Sections");
            foreach (XmlNode sectionNode in sections.ChildNodes) {
                MimicMovieFile sectionMovie = null;
                var sectionUrl = sectionNode.GetAttributeUrl("Link", mProject.BaseUrl, null);
                if (sectionUrl != null) {
                    foreach (MimicMovieFile movie in mProject.Movies) {
                        if (movie.SourceUrl.GetFileName() == sectionUrl.GetFileName()) {
                            sectionMovie = movie;
                            break;
                        }
                    }
                }
                if (sectionMovie != null) {
                    mProject.Movies.Remove(sectionMovie);
                    mProject.Movies.Add(sectionMovie);
                }
            }
            // Each remaining movie is conditioned on a deep clone and reloaded from it, so the
            // document being read is not the one being modified.
            foreach (MimicMovieFile movie in mProject.Movies) {
                var document = new XmlDocumentWrapper((XmlDocument)movie.Document.CloneNode(true));
                conditionApplyer.ApplyConditions(document.Document);
                MimicMovieFile.MergeMasterFrames(document.Document.DocumentElement);
                movie.LoadDocument(document.Document);
            }
        }

        /// <summary>
        /// For a single movie, including a merged one, the list holds just that movie. For a
        /// project it follows Sections order and holds only movies a section links by file name, so
        /// a movie no section links is not compiled.
        /// </summary>
        private void InitializeMoviesToProcess() {
            mMoviesToProcess.Clear();
            if (mMovie != null) {
                mMoviesToProcess.Add(mMovie);
                return;
            }
            var sections = mProject.Document.DocumentElement.AquireChild("Sections");
            foreach (XmlNode sectionNode in sections.ChildNodes) {
                MimicMovieFile sectionMovie = null;
                var sectionUrl = sectionNode.GetAttributeUrl("Link", Project.BaseUrl, null);
                if (sectionUrl != null) {
                    foreach (MimicMovieFile movie in mProject.Movies) {
                        if (movie.SourceUrl.GetFileName() == sectionUrl.GetFileName()) {
                            sectionMovie = movie;
                            break;
                        }
                    }
                }
                if (sectionMovie != null) {
                    mMoviesToProcess.Add(sectionMovie);
                }
            }
        }

        /// <summary>
        /// Runs only when merging is on, and then needs a project with at least two movies or it
        /// throws. Each section is copied into the shared temporary project, saved to tempmovie
        /// under its index, and rewritten by PrepareMovieForMerging so its frame names and
        /// navigation fit the combined movie.
        /// </summary>
        protected void MergeMovies() {
            if (!mMergeMovies) {
                return;
            }
            if (CompilingMovie || Project.Movies.Count <= 1) {
                throw new InvalidOperationException("Merging can only be performed when compiling multiple movies.");
            }
            // Indices are 1-based and keyed by movie Name, so a repeated name keeps the later
            // index; GotoSection actions resolve against this map.
            var movieIndices = new Dictionary<string, int>();
            int index = 1;
            foreach (MimicMovieFile movie in Project.Movies) {
                movieIndices[movie.Name] = index++;
            }
            IUrl tempMovieUrl = mOutputTempFolder.AddFile("tempmovie", "mimov");
            IUrl mergedMovieUrl = mOutputTempFolder.AddFile(Project.SourceUrl.GetFileName(), "mimov");
            MimicProject tempProject = MimicProject.SharedTemporaryProject;
            tempProject.ExecContext = mProject.ExecContext;
            var mergedMovie = new MimicMovieFile(tempProject);
            MimicMovieFile sectionMovie = null;
            index = 1;
            foreach (MimicMovieFile movie in Project.Movies) {
                try {
                    sectionMovie = new MimicMovieFile(tempProject);
                    sectionMovie.SourceUrl = movie.SourceUrl;
                    sectionMovie.LoadDocument(movie.Document);
                    sectionMovie.SaveAs(tempMovieUrl, index.ToString());
                    PrepareMovieForMerging(sectionMovie, index, movieIndices);
                    // The first section is saved, loaded as the merged movie, saved under the
                    // project's file name and registered with the temporary project; later
                    // sections are appended to it in memory.
                    if (index == 1) {
                        sectionMovie.Save();
                        mergedMovie.Load(tempMovieUrl);
                        mergedMovie.SaveAs(mergedMovieUrl);
                        tempProject.AquireMovie(mergedMovieUrl);
                    }
                    else {
                        mergedMovie.Append(sectionMovie);
                    }
                }
                finally {
                    sectionMovie.Dispose();
                }
                // Abort is checked after each section, once its temporary copy has been disposed.
                ExecContext.ThrowOnAborted();
                index++;
            }
            // After saving and reloading, the project is released and mProject cleared, so
            // CompilingMovie becomes true and the rest of Compile handles one merged movie.
            mergedMovie.Save();
            mergedMovie.ReloadDocument();
            if (mOwnsProject && mProject != null) {
                mProject.Dispose();
            }
            mOwnsProject = false;
            mProject = null;
            mMovie = mergedMovie;
            // The final target is now the merged movie's output.
            mFinalUrl = GetFinalUrl();
            InitializeMoviesToProcess();
        }

        /// <summary>
        /// Deletes the whole output type folder and temporary folder when present, checking for
        /// abort after each, so nothing from a previous build survives into this one.
        /// </summary>
        protected virtual void RemoveStaleOutputAndTempFiles() {
            if (mOutputTypeFolder.DoesDirectoryExist()) {
                ExecContext.SetStatus("Removing stale output...");
                FileSystem.Shared.DeleteFolder(mOutputTypeFolder);
            }
            ExecContext.ThrowOnAborted();
            if (mOutputTempFolder.DoesDirectoryExist()) {
                ExecContext.SetStatus("Removing stale temporary files...");
                FileSystem.Shared.DeleteFolder(mOutputTempFolder);
            }
            ExecContext.ThrowOnAborted();
        }

        /// <summary>
        /// Fills mOutputMovies in the same order as mMoviesToProcess, which later steps rely on by
        /// index. The inheritable xml:lang attribute picks a language skin, and no language or
        /// "none" passes null. A missing skin file only logs a warning, and the URL is still handed
        /// to the skin compiler.
        /// </summary>
        private void PreprocessMovieSkins() {
            mOutputMovies = new UrlList();
            foreach (MimicMovieFile movie in mMoviesToProcess) {
                string language = movie.LookupInheritableAttributeString("xml:lang", null);
                IUrl languageSkin = null;
                if (language != null && language != "none") {
                    languageSkin = MimicProject.GetLanguageSkinFile(language);
                    if (languageSkin == null || !languageSkin.DoesFileExist()) {
                        var e = new LogEntry();
                        e.Subsystem = "Compiler";
                        e.Message = string.Format("No language skin file available for language '{0}'", language);
                        LogWarning(e);
                    }
                }
                LoadLanguageToSkinCompiler(languageSkin);
                // The display title defaults to the source file name; for a project, a Title
                // attribute on the matching section overrides it.
                Url outputUrl = GetOutputMovie(movie).ToUrl();
                outputUrl.Title = movie.SourceUrl.GetFileName();
                if (!CompilingMovie) {
                    XmlNode section = mProject.FindSection(movie.SourceUrl);
                    if (section != null) {
                        string title = XmlNodeWrapper.GetAttributeString(section, "Title", null);
                        if (title != null) {
                            outputUrl.Title = title;
                        }
                    }
                }
                mOutputMovies.Add(outputUrl);
            }
        }

        /// <summary>
        /// Works on a deep clone. Frames are visited from last to first, and each has its shape
        /// positions made absolute, its shapes flattened and its variables filled in, with external
        /// variables overriding the movie's own. The clone then replaces mMovie, which CompileMovie
        /// reads.
        /// </summary>
        private void PreprocessMovie(MimicMovieFile movie) {
            var preprocessedMovie = new MimicMovieFile(movie.Project);
            preprocessedMovie.SourceUrl = movie.SourceUrl;
            preprocessedMovie.LoadDocument((XmlDocument)movie.Document.CloneNode(true));
            for (int i = preprocessedMovie.NormalFrames.Count - 1; i >= 0; i--) {
                MimicFrameFile frame = preprocessedMovie.NormalFrames[i];
                frame.ShapesCollection.AbsolutizeShapesPositions();
                frame.ShapesCollection.FlattenShapes();
                VariableFormatter formatter = preprocessedMovie.GetFormatter(frame);
                if (mExternalVariables != null) {
                    formatter.Overrides = mExternalVariables;
                }
                formatter.SetVariables(frame.Root);
                // In trial mode a half-transparent rectangle the size of the movie's inner area is
                // put first among each frame's inner shapes, and the shape change count is bumped.
                if (GlobalVariables.InTrial) {
                    XmlNode innerShapes = frame.AquireInnerShapes();
                    XmlNodeWrapper.PrependChildren(innerShapes, "<Shape Type=\"Rectangle\" X=\"0\" Y=\"0\" Width=\"" + Value.GetStringValue(movie.InnerWidth) + "\" Height=\"" + Value.GetStringValue(movie.InnerHeight) + "\" LineWidth=\"0\" Transparency=\"0.5\" FontSize=\"32\" FontWeight=\"Bold\" Color=\"#1e90ff\">Generated by TorbeTra Mimic</Shape>");
                    frame.ShapeCollectionChangeCount += 1;
                }
            }
            mMovie = preprocessedMovie;
            // Looked up with the original movie's index, because mOutputMovies is parallel to
            // mMoviesToProcess and the clone is not in that list.
            mCurrentOutputMovie = mOutputMovies[mMoviesToProcess.IndexOf(movie)];
            SetSkinCompilerInsertMotwForMovie(movie.InsertMOTW);
        }

        /// <summary>
        /// Here movie is the original entry, used for the index, name and title, while mMovie is
        /// its preprocessed clone, whose content is collected, compressed and saved. Print-based
        /// compilers skip the image work and only save. The output Movie object is disposed when
        /// the block ends.
        /// </summary>
        private void CompileMovie(MimicMovieFile movie) {
            using (var outMovie = new Movie()) {
                if (!(this is PrintBasedCompiler)) {
                    outMovie.CompositeImageManager.ExecContext = ExecContext;
                    outMovie.SetRootProperties(mMovie.Root);
                    var outUrl = mOutputMovies[mMoviesToProcess.IndexOf(movie)];
                    outMovie.Title = outUrl.Title;
                    var safeFilename = Url.ToSafeFilename(outMovie.Title);
                    // Each movie gets its own Background/<safe title> folder in the temp folder,
                    // so pre-rendered backgrounds of different movies with equal frame indexes get
                    // separate files; it must be set before CollectImages runs.
                    mTempImageFolder = mOutputTempFolder.AddFolder("Background").AddFolder(safeFilename);
                    outMovie.CompositeImageManager.TempImageFolder = mTempImageFolder;
                    ExecContext.SetStatus("Collecting images for {0}...", movie.Name);
                    CollectImages(mMovie, outMovie);
                    ExecContext.ThrowOnAborted();
                    CompressImages(mMovie, outMovie);
                    ExecContext.ThrowOnAborted();
                }
                ExecContext.SetStatus("Saving {0}...", movie.Name);
                SaveMovie(mMovie, outMovie);
                ExecContext.ThrowOnAborted();
            }
        }

        /// <summary>
        /// Throws if no temp image folder is set, and creates it on first use. Writes
        /// precomp&lt;FrameIndex&gt;.bmp and maps the frame to that path, so another frame with the
        /// same index overwrites the same file.
        /// </summary>
        protected void AddToPreCompiledBackgroundImages(MimicFrameFile frame, Bitmap bitmap) {
            if (mTempImageFolder == null) {
                throw new InvalidOperationException("mTempImageFolder must be initialized before calling AddToPreCompiledBackgroundImages.");
            }
            if (!mTempImageFolder.DoesDirectoryExist()) {
                FileSystem.Shared.CreateDirectory(mTempImageFolder);
            }
            IUrl imageUrl = mTempImageFolder.AddFile("precomp" + frame.FrameIndex, "bmp");
            bitmap.Save(imageUrl.ToFileSystemPath());
            mPreCompiledBackgroundImages[frame] = imageUrl;
        }

        /// <summary>
        /// Sorts frames into those with images and those with animations. A frame that needs a
        /// pre-compiled background is rendered and saved to disk now; otherwise a frame with a
        /// BitmapUrl is queued so its original can be loaded during compression.
        /// </summary>
        protected void CollectImages(MimicMovieFile movie, Movie outmovie) {
            mFramesWithImages.Clear();
            mFramesWithAnimations.Clear();
            ExecContext.SetProgress2(0, movie.NormalFrames.Count);
            foreach (MimicFrameFile frame in movie.NormalFrames) {
                if (frame.GetNeedsPreCompiledBackgroundImage()) {
                    mFramesWithImages.Add(frame);
                    using (Bitmap bitmap = frame.CreatePreCachedEffectsBitmap()) {
                        AddToPreCompiledBackgroundImages(frame, bitmap);
                    }
                }
                else if (frame.BitmapUrl != null) {
                    mFramesWithImages.Add(frame);
                }
                if (frame.HasAnimation) {
                    mFramesWithAnimations.Add(frame);
                }
                // The frame's and its master frames' bitmaps are released after each frame, so
                // bitmaps of all frames are not held at once.
                frame.ReleaseBitmaps();
                if (frame.TopMasterFrame != null) {
                    frame.TopMasterFrame.ReleaseBitmaps();
                }
                if (frame.BottomMasterFrame != null) {
                    frame.BottomMasterFrame.ReleaseBitmaps();
                }
                ExecContext.IncProgress2(1);
            }
        }

        protected void CompressImages(MimicMovieFile movie, Movie outmovie) {
            int quality = mImageQuality.Value;
            // Subclasses that turn SplitImages off always get a divisor of 1; quality and divisor
            // are then clamped, quality to 1 through 100 and the divisor to at least 1.
            int compression = SplitImages ? mCompression : 1;
            if (quality < 1) {
                quality = 1;
            }
            else if (quality > 100) {
                quality = 100;
            }
            if (compression < 1) {
                compression = 1;
            }
            ExecContext.SetStatus2("Compressing images...");
            int scaledWidth = movie.InnerWidth / compression;
            int scaledHeight = movie.InnerHeight / compression;
            // If the divisor would shrink either inner side below 100 pixels, it is recomputed
            // from the smaller side: 800x600 with 16 gives 50x37, so compression becomes 600 / 100
            // = 6, or 133x100. A side under 100 gives 0, which is raised to 1.
            if (scaledWidth < 100 || scaledHeight < 100) {
                compression = Math.Min(movie.InnerWidth, movie.InnerHeight) / 100;
                if (compression < 1) {
                    compression = 1;
                }
            }
            mCompositeImageMap.Clear();
            ExecContext.SetProgress2(0, mFramesWithImages.Count);
            foreach (MimicFrameFile frame in mFramesWithImages) {
                Bitmap image = null;
                bool isPreCompiled = mPreCompiledBackgroundImages.ContainsKey(frame);
                try {
                    // Pre-rendered backgrounds are loaded from disk and disposed here, while
                    // original images belong to the frame and are freed through ReleaseBitmaps;
                    // both happen in finally, so a failing SplitImage still frees them.
                    if (isPreCompiled) {
                        image = new Bitmap(mPreCompiledBackgroundImages[frame].ToFileSystemPath());
                    }
                    else {
                        image = frame.AquireOriginalImage();
                    }
                    CompositeImage compositeImage = SplitImage(image, quality, compression, outmovie);
                    mCompositeImageMap[frame] = compositeImage;
                }
                finally {
                    if (isPreCompiled) {
                        if (image != null) {
                            image.Dispose();
                        }
                    }
                    else {
                        frame.ReleaseBitmaps();
                    }
                }
                ExecContext.IncProgress2(1);
                ThrowOnAborted();
            }
            // When animation goes out as video, animated frames are not split and get no entries
            // in mCompositeAnimationImageMap.
            if (!OutputAnimationAsVideo) {
                ExecContext.SetProgress2(0, mFramesWithAnimations.Count);
                foreach (MimicFrameFile frame in mFramesWithAnimations) {
                    var animationImages = new List<CompositeImage>();
                    mCompositeAnimationImageMap[frame] = animationImages;
                    frame.LoadAnimationBitmaps();
                    foreach (Bitmap bitmap in frame.AnimationBitmaps) {
                        CompositeImage compositeImage = SplitImage(bitmap, quality, compression, outmovie);
                        animationImages.Add(compositeImage);
                    }
                    frame.ReleaseBitmaps();
                    ExecContext.IncProgress2(1);
                }
            }
            // Another release pass covers image and animation frames; frames of a movie that has
            // an editor are skipped.
            foreach (MimicFrameFile frame in mFramesWithImages) {
                if (frame.Movie.Editor == null) {
                    frame.ReleaseBitmaps();
                }
            }
            foreach (MimicFrameFile frame in mFramesWithAnimations) {
                if (frame.Movie.Editor == null) {
                    frame.ReleaseBitmaps();
                }
            }
            mCompressionRatio = outmovie.CompositeImageManager.ComputeCompression();
            string message = string.Format("Image Compression = {0}", mCompressionRatio);
            LogLine(message);
        }

        /// <summary>
        /// Subclasses can override how an image becomes a composite; the default hands the clamped
        /// quality and divisor to the movie's composite image manager.
        /// </summary>
        protected virtual CompositeImage SplitImage(Image imageToSplit, int quality, int compression, Movie outMovie) {
            return outMovie.CompositeImageManager.SplitImage(imageToSplit, quality, compression);
        }

        /// <summary>
        /// Clears only the map of pre-rendered paths; the files stay in the temp folder until
        /// RemoveStaleOutputAndTempFiles deletes it on a later build.
        /// </summary>
        protected virtual void Cleanup() {
            mPreCompiledBackgroundImages.Clear();
        }

        /// <summary>
        /// Because of the &amp;&amp; order, IsUpToDate runs on every call even when
        /// DontCompileIfUpToDate is false. Besides its verdict, it runs CommonStartup and loads
        /// mExternalVariables, which preprocessing and the output log later use.
        /// </summary>
        public void Compile() {
            var start = DateTime.Now;
            if (IsUpToDate() && DontCompileIfUpToDate) {
                return;
            }
            // Conditioning runs before CommonStartup so the movie list and final URL come from the
            // conditioned copies.
            ConditionalizeAndMergeMasterFrames();
            CommonStartup();
            InitializeSkinCompiler();
            ExecContext.EnableTaskbarProgress = true;
            // Five fixed steps plus two per movie, doubled because each step advances by 2; with 3
            // movies the bar spans 22.
            int progressTotal = 5;
            progressTotal += mMoviesToProcess.Count * 2;
            SetProgress(1, progressTotal * 2);
            ExecContext.SetStatus("Removing stale output and temporary files...");
            ExecContext.SetStatus2(string.Empty);
            SetProgress2(0, 1);
            ExecContext.ThrowOnAborted();
            RemoveStaleOutputAndTempFiles();
            // The log is taken before merging, so a merged build keeps the project's log, which
            // IsUpToDate reads.
            MimicTargetOutputFile file;
            if (CompilingMovie) {
                file = mMovie.GetEmptyOutputLog(mOutputType);
                file.InsertMOTW = mMovie.InsertMOTW;
            }
            else {
                file = mProject.GetEmptyOutputLog(mOutputType);
                file.InsertMOTW = mProject.InsertMOTW;
            }
            ExecContext.SetStatus("Merging movies...");
            ExecContext.SetStatus2(string.Empty);
            IncProgress(2);
            SetProgress2(0, 1);
            ExecContext.ThrowOnAborted();
            // Does nothing unless merging is on; when it runs, mMoviesToProcess shrinks to the
            // merged movie before skins are resolved.
            MergeMovies();
            ExecContext.SetStatus("Preprocessing movie skins...");
            ExecContext.SetStatus2(string.Empty);
            IncProgress(2);
            SetProgress2(0, 1);
            ExecContext.ThrowOnAborted();
            PreprocessMovieSkins();
            // Each movie takes two progress steps: preprocessing its clone, then compiling that
            // clone.
            foreach (MimicMovieFile movie in mMoviesToProcess) {
                ExecContext.SetStatus("Preprocessing {0}...", movie.Name);
                ExecContext.SetStatus2(string.Empty);
                IncProgress(2);
                SetProgress2(0, 1);
                ExecContext.ThrowOnAborted();
                PreprocessMovie(movie);
                ExecContext.SetStatus("Compiling {0}...", movie.Name);
                ExecContext.SetStatus2(string.Empty);
                IncProgress(2);
                SetProgress2(0, 1);
                ExecContext.ThrowOnAborted();
                CompileMovie(movie);
            }
            ExecContext.SetStatus("Generating final output...");
            ExecContext.SetStatus2(string.Empty);
            IncProgress(2);
            SetProgress2(0, 1);
            ExecContext.ThrowOnAborted();
            GenerateFinalTarget();
            ExecContext.SetStatus("Cleaning up...");
            ExecContext.SetStatus2(string.Empty);
            IncProgress(2);
            SetProgress2(0, 1);
            ExecContext.ThrowOnAborted();
            Cleanup();
            IncProgress(2);
            // The log records the external variables and condition expression in use, which
            // IsUpToDate compares on the next run, plus the output movies and the final target.
            if (mExternalVariables != null) {
                file.VariableSet = mExternalVariables.Root;
            }
            if (ExternalConditionTagExpression != null) {
                XmlNodeWrapper.SetAttribute(file.Root, "ConditionTagExpression", ExternalConditionTagExpression);
            }
            file.Files = mOutputMovies;
            file.GeneratedTarget = mFinalUrl;
            file.Save();
            // Seconds are rounded up by adding 1: 2 minutes 59.5 seconds gives sec 60, which
            // carries into "3 minute(s) and 0 second(s)". Under a minute only seconds show, so 0.2
            // seconds reads "1 second(s)". From an hour up only hours and minutes show.
            var end = DateTime.Now;
            var diff = end - start;
            string message = "Output generated in ";
            string formattedTime = "";
            int hour = (int)diff.TotalHours;
            int min = diff.Minutes;
            int sec = diff.Seconds + 1;
            if (hour > 0) {
                if (min == 60) {
                    hour++;
                    min = 0;
                }
                formattedTime = String.Format("{0} hour(s) and {1} minute(s).", hour, min);
            }
            else if (min > 0) {
                if (sec == 60) {
                    min++;
                    sec = 0;
                }
                formattedTime = String.Format("{0} minute(s) and {1} second(s).", min, sec);
            }
            else {
                formattedTime = String.Format("{0} second(s).", sec);
            }
            ExecContext.SetStatus(message + formattedTime);
            ExecContext.SetStatus2(String.Empty);
        }

        /// <summary>
        /// Empty hooks that subclasses with a skin compiler override: this one runs once in Compile
        /// after CommonStartup, the next once per movie with its language skin, the third once per
        /// movie with its InsertMOTW flag.
        /// </summary>
        protected virtual void InitializeSkinCompiler() {
        }

        protected virtual void LoadLanguageToSkinCompiler(IUrl languageSkin) {
        }

        protected virtual void SetSkinCompilerInsertMotwForMovie(bool insertMOTW) {
        }

        /// <summary>
        /// Calls CommonStartup itself, so it works alone and also prepares state for Compile. The
        /// build is stale if the logged InsertMOTW differs, or if the external variables or
        /// condition expression differ from the logged ones; with no log on disk these checks are
        /// skipped and only file times decide.
        /// </summary>
        public bool IsUpToDate() {
            CommonStartup();
            if (mVariablesSnapshot != null) {
                ExecContext.SetStatus("Loading variables...");
                ExecContext.ThrowOnAborted();
                mExternalVariables = new VariablesFile();
                mExternalVariables.Load(mVariablesSnapshot);
            }
            MimicTargetOutputFile file = null;
            bool insertMOTW = false;
            if (CompilingMovie) {
                file = mMovie.GetEmptyOutputLog(mOutputType);
                insertMOTW = mMovie.InsertMOTW;
            }
            else {
                file = mProject.GetEmptyOutputLog(mOutputType);
                insertMOTW = mProject.InsertMOTW;
            }
            if (file != null && file.SourceUrl.DoesFileExist()) {
                file.Load(file.SourceUrl);
                if (file.InsertMOTW != insertMOTW) {
                    return false;
                }
                if (mExternalVariables != null) {
                    if (!file.HasSameVariables(mExternalVariables)) {
                        return false;
                    }
                }
                if (ExternalConditionTagExpression != null) {
                    if (ExternalConditionTagExpression != file.ConditionTagExpression) {
                        return false;
                    }
                }
            }
            var isUpToDate = true;
            // A missing output, or a source written later than its output, makes the whole build
            // stale, and the loop stops at the first such movie.
            foreach (MimicMovieFile movie in mMoviesToProcess) {
                // A merged build writes one movie in place of the sections' own; its log names it.
                IUrl outputMovie = mMergeMovies && !CompilingMovie ? file.GeneratedTarget : GetOutputMovie(movie);
                if (outputMovie == null || !outputMovie.DoesFileExist()) {
                    isUpToDate = false;
                    break;
                }
                if (movie.SourceUrl.TryGetLastWriteTime() > outputMovie.TryGetLastWriteTime()) {
                    isUpToDate = false;
                    break;
                }
            }
            // A current merged build takes its final URL from the log, since no merge ran to
            // recompute it.
            if (isUpToDate && mMergeMovies && !CompilingMovie) {
                mFinalUrl = file.GeneratedTarget;
            }
            return isUpToDate;
        }

        /// <summary>
        /// True whenever no project is held, which covers single-movie compiles and every step
        /// after MergeMovies.
        /// </summary>
        protected bool CompilingMovie {
            get { return mProject == null; }
        }

        protected bool OutputAnimationAsVideo {
            get { return mOutputAnimationAsVideo; }
            set { mOutputAnimationAsVideo = value; }
        }

        #endregion

        /// <summary>
        /// Turns any exception from Compile into false and stores it in ExecContext.LastException,
        /// which is cleared first so an exception from an earlier run is not reported again.
        /// </summary>
        public bool TryCompile() {
            ExecContext.LastException = null;
            try {
                Compile();
                return true;
            }
            catch (Exception ex) {
                ExecContext.LastException = ex;
            }
            return false;
        }

        #region Viewing

        public bool ViewFinalTarget(Control refControl, IUrl openWithPath, UserAssistent ua) {
            return ViewFinalTargetWithUrl(refControl, openWithPath, ua);
        }

        /// <summary>
        /// With no open-with program, falls back to the two-argument ViewFinalTarget. Otherwise the
        /// target is FinalUrlForLink, or the Url stored in openWithPath.Tag. A "%1" in the command
        /// is replaced by the unquoted target, and the whole string becomes the file name; without
        /// it, the quoted target is passed as the argument. The process starts without the shell
        /// and is not waited for, and the result is true.
        /// </summary>
        protected virtual bool ViewFinalTargetWithUrl(Control refControl, IUrl openWithPath, UserAssistent ua) {
            if (openWithPath == null) {
                return ViewFinalTarget(refControl, ua);
            }
            using (var process = new Process()) {
                string command = openWithPath.ToFileSystemPath();
                ProcessStartInfo startInfo = null;
                string target = FinalUrlForLink.ToFileSystemPath();
                if (openWithPath.Tag is Url) {
                    target = ((Url)openWithPath.Tag).ToFileSystemPath();
                }
                if (command.Contains("%1")) {
                    startInfo = new ProcessStartInfo(command.Replace("%1", target));
                }
                else {
                    startInfo = new ProcessStartInfo(command, string.Format("\"{0}\"", target));
                }
                startInfo.UseShellExecute = false;
                process.StartInfo = startInfo;
                process.Start();
            }
            return true;
        }

        /// <summary>
        /// Both views are off by default; subclasses can override them.
        /// </summary>
        public virtual bool AllowBrowserView {
            get { return false; }
        }

        public virtual bool AllowMediaPlayerView {
            get { return false; }
        }

        #endregion

        #region Helpers

        /// <summary>
        /// The format is applied only when arguments are passed, so a message with literal braces
        /// and no arguments is logged unchanged; lines go to the "Output" log.
        /// </summary>
        protected void LogLine(string format, params object[] args) {
            string message = format;
            if ((args != null) && (args.Length > 0)) {
                message = string.Format(format, args);
            }
            ExecContext.LogLine("Output", message);
        }

        /// <summary>
        /// Same formatting rule; the message is wrapped in a LogEntry under "Mimic Compiler" and
        /// logged to "Warnings".
        /// </summary>
        protected void LogWarning(string format, params object[] args) {
            string message = format;
            if ((args != null) && (args.Length > 0)) {
                message = string.Format(format, args);
            }
            var e = new LogEntry();
            e.Subsystem = "Mimic Compiler";
            e.Message = message;
            LogWarning(e);
        }

        protected void LogWarning(LogEntry e) {
            ExecContext.Log("Warnings", e);
        }

        /// <summary>
        /// Always throws, formatting the message the same way as the log helpers.
        /// </summary>
        protected void RaiseException(string format, params object[] args) {
            string message = format;
            if ((args != null) && (args.Length > 0)) {
                message = string.Format(format, args);
            }
            throw new MimicCompilerException(message);
        }
        #endregion
        #region Compiler Settings and Merging

        #region Inherited members that we need to published

        /// <summary>
        /// Subclasses can point viewer links somewhere other than FinalUrl; ViewFinalTargetWithUrl
        /// opens this value.
        /// </summary>
        public virtual IUrl FinalUrlForLink {
            get { return FinalUrl; }
        }

        public int Compression {
            get { return mCompression; }
            set { mCompression = value; }
        }

        public bool GenerateDebugStuff {
            get { return mGenerateDebugStuff; }
            set { mGenerateDebugStuff = value; }
        }

        public MimicMovieFile Movie {
            get { return mMovie; }
            set { mMovie = value; }
        }

        public UrlList OutputMovies {
            get { return mOutputMovies; }
        }

        public string OutputType {
            get { return mOutputType; }
            set { mOutputType = value; }
        }

        public MimicProject Project {
            get { return mProject; }
            set { mProject = value; }
        }

        public bool Recompile {
            get { return mRecompile; }
            set { mRecompile = value; }
        }

        public bool SingleFileOutput {
            get { return mSingleFileOutput; }
            set { mSingleFileOutput = value; }
        }

        public bool ZipFiles {
            get { return mZipFiles; }
            set { mZipFiles = value; }
        }

        public IUrl VariablesSnapshot {
            get { return mVariablesSnapshot; }            
            set { mVariablesSnapshot = value; }
        }

        public IUrl ConditionTagExpressionSnapshot {
            get { return mConditionTagExpressionSnapshot; }
            set { mConditionTagExpressionSnapshot = value; }
        }

        /// <summary>
        /// When set before compiling, CommonStartup keeps it instead of deriving one, and
        /// RemoveStaleOutputAndTempFiles deletes this folder when it exists.
        /// </summary>
        public IUrl OutputTypeFolder {
            get { return mOutputTypeFolder; }
            set { mOutputTypeFolder = value; }
        }

        public IUrl FinalFolder {
            get { return mOutputHelpSystemFolder; }
        }

        public IUrl FinalUrl {
            get { return mFinalUrl; }
        }
        #endregion

        public bool DontCompileIfUpToDate {
            get { return mDontCompileIfUpToDate; }
            set { mDontCompileIfUpToDate = value; }
        }

        /// <summary>
        /// Only available with a project; single-movie compiles, including everything after
        /// merging, throw NotSupportedException.
        /// </summary>
        public IUrl ReportsFolder {
            get {
                if (Project != null) {
                    return Project.ReportsFolder;
                }
                throw new NotSupportedException();
            }
        }

        /// <summary>
        /// When a subclass returns false, CompressImages passes a divisor of 1 to SplitImage
        /// regardless of mCompression.
        /// </summary>
        protected virtual bool SplitImages {
            get { return true; }
        }

        public UrlList SingleFileOutputUrls {
            get { return mSingleFileOutputUrls; }
        }

        /// <summary>
        /// Rewrites one section's movie XML so its frame names do not clash with other sections'.
        /// Every frame name gets the prefix "_&lt;index&gt;": in section 2 the first frame becomes
        /// exactly "_2", a frame named "Intro" becomes "_2Intro", and an unnamed frame at position
        /// 3 becomes "_23". Movie-level blur and shade factors fill frames that have none.
        /// </summary>
        protected static void PrepareMovieForMerging(MimicMovieFile movie, int currentMovieIndex,
            Dictionary<string, int> movieIndices) {
            var root = new XmlNodeWrapper(movie.Root);
            var frames = root.LookupChild("Frames");
            var firstFrame = new XmlNodeWrapper(frames.FirstChild);
            var lastFrame = new XmlNodeWrapper(frames.LastChild);
            int imageBlurFactor = root.GetAttributeInt("ImageBlurFactor", 0);
            int imageShadeFactor = root.GetAttributeInt("ImageShadeFactor", 0);
            string soundEffect = root.GetAttributeString("SoundEffect", "");
            string prefix = "_" + currentMovieIndex;
            string oldFirstFrameName = firstFrame.GetAttributeString("Name", null);
            string newFirstFrameName = prefix;
            firstFrame.SetAttribute("Name", newFirstFrameName);
            // A custom first-frame sound that was disabled is cleared, then sound and
            // StopPreviousSound are forced on; a movie-level sound, if any, replaces it and is
            // removed from the root.
            bool firstFrameHasNoSoundEffect = !firstFrame.GetAttributeBool("EnableSoundEffect", false);
            bool firstFrameHasCustomSoundEffect = firstFrame.GetAttributeString("SoundEffect", "") != "";
            if (firstFrameHasNoSoundEffect && firstFrameHasCustomSoundEffect) {
                firstFrame.SetAttribute("SoundEffect", "");
            }
            firstFrame.SetAttribute("EnableSoundEffect", true);
            firstFrame.SetAttribute("StopPreviousSound", true);
            if (!string.IsNullOrEmpty(soundEffect)) {
                firstFrame.SetAttribute("SoundEffect", soundEffect);
                root.RemoveAttribute("SoundEffect");
            }
            int j = 1;
            foreach (XmlNode n in frames.ChildNodes) {
                var frame = new XmlNodeWrapper(n);
                // Only when a movie-level sound moved to the first frame do the other frames get
                // StopPreviousSound set to false.
                if (!string.IsNullOrEmpty(soundEffect) && frame.Node != firstFrame.Node) {
                    frame.SetAttribute("StopPreviousSound", false);
                }
                int fileBlurFactor = frame.GetAttributeInt("ImageBlurFactor", 0);
                if ((fileBlurFactor == 0) && (imageBlurFactor > 0)) {
                    frame.SetAttribute("ImageBlurFactor", imageBlurFactor);
                }
                int fileShadeFactor = frame.GetAttributeInt("ImageShadeFactor", 0);
                if ((fileShadeFactor == 0) && (imageShadeFactor > 0)) {
                    frame.SetAttribute("ImageShadeFactor", imageShadeFactor);
                }
                if (frame.Node != firstFrame.Node) {
                    var name = frame.GetAttributeString("Name", null);
                    if (string.IsNullOrEmpty(name)) {
                        frame.SetAttribute("Name", prefix + j);
                    }
                    else {
                        frame.SetAttribute("Name", prefix + name);
                    }
                }
                string frameEndAction = frame.GetAttributeString("EndAction", "");
                // The movie's EndAction moves onto the last frame, replacing that frame's own, and
                // is then rewritten like any other end action.
                if (frame.Node == lastFrame.Node) {
                    var lastEndAction = root.GetAttributeString("EndAction", "");
                    if (!string.IsNullOrEmpty(lastEndAction)) {
                        frameEndAction = lastEndAction;
                        frame.SetAttribute("EndAction", lastEndAction);
                        root.RemoveAttribute("EndAction");
                    }
                }
                if (!string.IsNullOrEmpty(frameEndAction)) {
                    PrepareActionForMerging(frame, "EndAction", frameEndAction, oldFirstFrameName, newFirstFrameName, currentMovieIndex, movieIndices);
                }
                // Only shapes under Shapes/Shapes are visited; their Action and FailureAction go
                // through the same rewrite as end actions.
                var shapes = new XmlNodeWrapper(frame.LookupChild("Shapes")).LookupChild("Shapes");
                foreach (XmlNode shapeNode in shapes.ChildNodes) {
                    var shape = new XmlNodeWrapper(shapeNode);
                    string shapeAction = shape.GetAttributeString("Action", "");
                    if (!string.IsNullOrEmpty(shapeAction)) {
                        PrepareActionForMerging(shape, "Action", shapeAction, oldFirstFrameName, newFirstFrameName, currentMovieIndex, movieIndices);
                    }
                    string shapeFailureAction = shape.GetAttributeString("FailureAction", "");
                    if (!string.IsNullOrEmpty(shapeFailureAction)) {
                        PrepareActionForMerging(shape, "FailureAction", shapeFailureAction, oldFirstFrameName, newFirstFrameName, currentMovieIndex, movieIndices);
                    }
                }
                j++;
            }
        }

        /// <summary>
        /// Rewrites a navigation action into a GotoFrame on the names PrepareMovieForMerging
        /// assigns; functions not listed keep their text. For section 2 of 3, GotoNextSection
        /// becomes GotoFrame(_3) and GotoPreviousSection becomes GotoFrame(_1).
        /// </summary>
        private static void PrepareActionForMerging(XmlNodeWrapper node, string actionName, 
            string action, string oldFirstFrameName, string newFirstFrameName, 
            int currentSectionIndex, Dictionary<string, int> sectionIndices) {
            string target;
            string function = StringHelpers.ExtractFunction(action, out target);
            switch (function) {
                case "GotoFrame": {
                        int frameNumber;
                        // A target equal to the old first-frame name, or the number 1, maps to the
                        // renamed first frame; any other target is prefixed, so "3" in section 2
                        // becomes "_23", the name an unnamed third frame receives.
                        if ((target == oldFirstFrameName) || (int.TryParse(target, out frameNumber) && (frameNumber == 1))) {
                            target = newFirstFrameName;
                        }
                        else {
                            target = "_" + currentSectionIndex + target;
                        }
                        node.SetAttribute(actionName, "GotoFrame(" + target + ")");
                    }
                    break;
                case "GotoFirst":
                    node.SetAttribute(actionName, "GotoFrame(" + newFirstFrameName + ")");
                    break;
                case "GotoFirstSection":
                    node.SetAttribute(actionName, "GotoFrame(_1)");
                    break;
                case "GotoNextSection":
                    node.SetAttribute(actionName, "GotoFrame(_" + (currentSectionIndex + 1) + ")");
                    break;
                // Section 1 has no previous section, so the action is removed.
                case "GotoPreviousSection": {
                        int prevSectionIndex = currentSectionIndex - 1;
                        if (prevSectionIndex > 0) {
                            node.SetAttribute(actionName, "GotoFrame(_" + prevSectionIndex + ")");
                        }
                        else {
                            node.RemoveAttribute(actionName);
                        }
                    }
                    break;
                // Targets are looked up by movie Name in the index map, and an unknown name
                // removes the action.
                case "GotoSection":
                    if (sectionIndices.ContainsKey(target)) {
                        node.SetAttribute(actionName, "GotoFrame(_" + sectionIndices[target] + ")");
                    }
                    else {
                        node.RemoveAttribute(actionName);
                    }
                    break;
            }
        }
        #endregion

        #region Disposal

        /// <summary>
        /// Disposes only the copies this compiler created; a project already released by
        /// MergeMovies is null here.
        /// </summary>
        protected virtual void Clear() {
            if (mOwnsMovie && mMovie != null) {
                mMovie.Dispose();
            }
            if (mOwnsProject && mProject != null) {
                mProject.Dispose();
            }
        }

        /// <summary>
        /// mDisposed makes a second call a no-op, and Clear runs only on the disposing path.
        /// </summary>
        private void Dispose(bool disposing) {
            if (mDisposed) {
                return;
            }
            mDisposed = true;
            if (disposing) {
                Clear();
            }
        }

        public void Dispose() {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
