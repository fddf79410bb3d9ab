/*
 * Turns a mimic movie into Silverlight output: a root XAML document, one XAML document per frame
 * wrapped in a JavaScript file, an HTML page, and Data subfolders for images, sounds, videos and
 * scripts. The root document holds the preload settings, an optional movie sound and a loading
 * animation. SaveMovie sets the output locations, the current movie and the download table, and
 * Generate depends on all three. Generate then walks the frames and fills each frame document with
 * sound, background, border, bitmaps or video, a storyboard and shapes. Every referenced file is
 * recorded in the download slot of whatever frame mCurrentFrame holds, and every path written into
 * XAML is relative to the root XAML file's folder.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using TELTATRO.AppKit;
using TELTATRO.CoreKit;
using TELTATRO.ControlsKit;
using TELTATRO.MimicProjectKit;
using TELTATRO.MoviePlayerKit;
using TELTATRO.SoundKit;
using TELTATRO.WindowsMediaFormatKit;
using TELTATRO.XmlKit;

namespace TELTATRO.MimicCompilerKit
{
    /// <summary>
    /// Keeps its working state in instance fields that one method sets and others read: the current
    /// movie, the current frame and the output folders. One instance therefore compiles one movie
    /// at a time, and the methods depend on being called in the order Generate uses.
    /// </summary>
    public class SilverlightCompiler : WebBasedCompiler
    {
        /// <summary>
        /// Location of the root XAML file. Its folder is the base for every relative Source path
        /// written into XAML, and Generate derives the HTML page path from it by swapping the
        /// extension.
        /// </summary>
        private IUrl mInitialXamlFileUrl;
        /// <summary>
        /// The sound, video, image and script folders all sit under the movie's Data folder. Sounds
        /// and scripts are created on first use, while the image folder receives files from
        /// DumpParts and from the image, text and cursor generators.
        /// </summary>
        private IUrl mSoundDataFolder;
        private IUrl mVideoDataFolder;
        private IUrl mImageDataFolder;
        private IUrl mJsDataFolder;
        /// <summary>
        /// Assigned in SaveMovie. Generate and the sizing, layout and preload code read it, so
        /// Generate hits a null reference if it runs before SaveMovie.
        /// </summary>
        private Movie mCurrentMovie;
        /// <summary>
        /// Frame whose XAML is being built, or null while root-level content is generated. It
        /// chooses the download slot used by AddFileForLoading and the frame prefix of shape names,
        /// so it must be set before any of a frame's content is generated.
        /// </summary>
        private MovieFrame mCurrentFrame;
        private int mTextBlockCount;

        /// <summary>
        /// Produces the frame's WMV at the target: a frame with its own video gets that file
        /// copied, while an animation frame without a video is encoded from its bitmaps. In both
        /// cases the file reported by GetVideoUrl must already exist, otherwise an
        /// ArgumentException naming it is raised.
        /// </summary>
        private void SaveAnimationVideo(MimicFrameFile frame, IUrl target)
        {
            // Only frames with an animation or a video can become a video; anything else is a
            // caller error.
            if (!frame.HasAnimation && !frame.HasVideo)
                throw new InvalidOperationException("This frame is NOT an animation frame.");
            // The encoder writes Windows Media video, so the target must carry the wmv extension.
            if (!target.HasExtensionIn("wmv"))
                throw new ArgumentException();
            IUrl frameUrl = frame.GetVideoUrl();
            // The video URL is checked for animation frames as well, so an animation frame also
            // needs that file on disk before it is re-encoded.
            if (!frameUrl.DoesFileExist())
                throw new ArgumentException("A frame's video file is missing:\n\n" + frameUrl.ToUIString());
            // A frame with its own video is copied to the target unchanged rather than re-encoded.
            if (frame.HasVideo && frameUrl.DoesFileExist())
            {
                // copy (project has not been modified since last build OR video file is externally created)
                FileSystem.Shared.TryCopyFile(frameUrl, target);
            } else
            {
                // recreate it from animation bitmaps
                bool needToUnload = false;
                // Bitmaps are loaded only if none are in memory, and only those loaded here are
                // released in the finally block. A caller that already loaded them keeps them, and
                // an exception during encoding still frees what this method loaded.
                try
                {
                    if (frame.AnimationBitmaps.Count == 0) // load
                    {
                        frame.LoadAnimationBitmaps();
                        needToUnload = true;
                    }

                    WriteAnimationBitmapsToVideo(frame, target);
                } finally
                {
                    if (needToUnload)
                        frame.ReleaseBitmaps();
                }
            }
        }

        /// <summary>
        /// Encodes the loaded animation bitmaps as WMV3 samples, each at its own time, using the
        /// frame's quality settings for bit rate, time per frame and buffer window. The writer is
        /// disposed when the using block ends.
        /// </summary>
        private void WriteAnimationBitmapsToVideo(MimicFrameFile frame, IUrl target)
        {
            // Throws unless the bitmaps are in memory, which is why SaveAnimationVideo loads them
            // first when needed.
            frame.AssertAnimationLoaded();
            using (Wmv3VideoWindowsMediaWriter writer = new Wmv3VideoWindowsMediaWriter(target))
            {
                writer.BitRate = frame.QualityBitRate;
                writer.AvgTimePerFrame = frame.QualityAvgTimePerFrame;
                writer.BufferWindow = frame.QualityBufferWindow;
                // Bitmap i is written at GetAnimationBitmapTime(i) milliseconds, so the spacing
                // between samples follows the frame's own timing rather than a fixed rate.
                for (int i = 0; i < frame.AnimationBitmaps.Count; i++)
                {
                    Bitmap bmp = frame.AnimationBitmaps[i];
                    double msTime = frame.GetAnimationBitmapTime(i);
                    writer.WriteSample(bmp, msTime);
                }
                // The last bitmap is written again at the frame's full length so the video runs to
                // the end of the frame. For example, bitmaps at 0, 500 and 1000 ms in a 2000 ms
                // frame give samples at 0, 500, 1000 and 2000, which holds the last picture for
                // the final second.
                writer.WriteSample(
                    frame.AnimationBitmaps[frame.AnimationBitmaps.Count - 1],
                    frame.TimeLength);
            }
        }

        /// <summary>
        /// Relies on mSkinCompiler being a SilverlightSkinCompiler. For any other type the as-cast
        /// yields null and the call throws a NullReferenceException.
        /// </summary>
        protected override void GenerateSkinPage(IUrl htm)
        {
            (mSkinCompiler as SilverlightSkinCompiler).GeneratePage(htm);
        }

        /// <summary>
        /// The download table lives on the skin compiler and has the same cast requirement as
        /// GenerateSkinPage. Slot 0 holds files for the root XAML and slot n holds files for the
        /// frame at index n-1; each slot is a StringList filled by AddFileForLoading.
        /// </summary>
        protected StringList[] FilesToDownload
        {
            get { return (mSkinCompiler as SilverlightSkinCompiler).FilesToDownload; }
            set { (mSkinCompiler as SilverlightSkinCompiler).FilesToDownload = value; }
        }

        /// <summary>
        /// Silverlight output can be opened in a browser, so browser view is always offered.
        /// </summary>
        public override bool AllowBrowserView
        {
            get { return true; }
        }

        /// <summary>
        /// Sets the base-class output options: the silverlight output type, animations emitted as
        /// bitmap sequences rather than video, and multi-file output, since each frame gets its own
        /// script file and assets.
        /// </summary>
        internal SilverlightCompiler(MimicFile file):base(file)
        {
            mOutputType = "silverlight";
            mOutputAnimationAsVideo = false;
            mSingleFileOutput = false;
        }

        /// <summary>
        /// Delegates splitting to the output movie's composite image manager with the requested
        /// quality.
        /// </summary>
        protected override CompositeImage SplitImage(Image imageToSplit, int quality, int compression, Movie outMovie)
        {
            return outMovie.CompositeImageManager.SplitImage(imageToSplit, quality, 1);
        }

        /// <summary>
        /// Sets the per-movie state Generate relies on, copies the loading image, writes the
        /// composite image parts, then hands the movie to the base class. For example, a movie URL
        /// of out/Intro.htm gives the root XAML out/Intro.xaml and data folders out/Data/Sounds,
        /// Videos, Images and Js.
        /// </summary>
        protected override void SaveMovie(MimicMovieFile movie, Movie outmovie)
        {
            IUrl movieUrl = GetOutputMovie(movie);
            IUrl dataFolder = movieUrl.ToFolder().AddFolder("Data");

            // One slot per normal frame plus slot 0 for the root. For example, 5 frames give slots
            // 0 to 5, and the frame at index 4 uses slot 5.
            FilesToDownload = new StringList[movie.NormalFrames.Count + 1];

            // From here on, sizes, frames and the composite image manager are read through this
            // field rather than through the parameter passed to Generate.
            mCurrentMovie = outmovie;
            mInitialXamlFileUrl = movieUrl.ToExtension("xaml");
            mSoundDataFolder = dataFolder.AddFolder("Sounds");
            mVideoDataFolder = dataFolder.AddFolder("Videos");
            mImageDataFolder = dataFolder.AddFolder("Images");
            mJsDataFolder = dataFolder.AddFolder("Js");

            #region copy loading gif
            // Copied to Data/loading.jpg, the same relative path AddLoadingAnimation writes as the
            // loading image Source, so the two paths must stay in step.
            IUrl loadingGifSource = new Url("resources:SkinCompiler/loading.jpg");
            IUrl loadingGif =
                dataFolder.AddFile("loading", "jpg");
            FileSystem.Shared.CopyFile(loadingGifSource, loadingGif);
            #endregion

            // Writes every composite image part into the image folder now.
            // GenerateFrameBackgroundBitmap later only references these files by part number and
            // extension; it never writes them.
            mCurrentMovie.CompositeImageManager.DumpParts(mImageDataFolder);

            base.SaveMovie(movie, outmovie);
        }

        /// <summary>
        /// Builds the root XAML document and one document per frame, writes each frame as a script
        /// file, saves the root XAML and generates the HTML page, which becomes the movie's
        /// SourceUrl. Depends on SaveMovie having set mCurrentMovie, the folder fields and
        /// FilesToDownload.
        /// </summary>
        protected override void Generate(Movie outmovie, IUrl final)
        {
            // Clearing the current frame sends root-level files, such as the movie sound, to
            // download slot 0. previousBitmapImage starts null and is carried by reference across
            // frames, so a first frame set to reuse the previous bitmap gets no background bitmap.
            mCurrentFrame = null;
            mTextBlockCount = 0;
            CompositeImage previousBitmapImage = null;
            bool insertMOTW = false;
            bool loadFullyBeforeStart = false;
            int framesToLoadBeforeStart;
            // Mark-of-the-web and preload settings come from the movie when a single movie is
            // compiled, and from the project otherwise.
            if (CompilingMovie)
            {
                insertMOTW = mMovie.InsertMOTW;
                loadFullyBeforeStart = mMovie.LoadFullyBeforeStart;
                framesToLoadBeforeStart = mMovie.FramesToLoadBeforeStart;
            } else
            {
                insertMOTW = mProject.InsertMOTW;
                loadFullyBeforeStart = mProject.LoadFullyBeforeStart;
                framesToLoadBeforeStart = mProject.FramesToLoadBeforeStart;
            }

            // Create document based on the XAML schema.
            XmlDocument xmlDoc = new XmlDocument();
            // Each document is a Canvas in the Silverlight client and XAML namespaces. Frame
            // documents use the same root element so each can be parsed on its own.
            xmlDoc.InnerXml =
                "<Canvas " +
                "xmlns=\"http://schemas.microsoft.com/client/2007\" " +
                "xmlns:x=\"http://schemas.microsoft.com/winfx/2006/xaml\" />";

            // Add a helper class to simplifier working with the Xaml xml document.
            XamlXmlNodeWrapper rootCanvas = new XamlXmlNodeWrapper(xmlDoc.DocumentElement);
            // The size must be set before AddLoadingAnimation runs, because it centres its graphic
            // using the root canvas Width and Height.
            rootCanvas.SetSize((double)mCurrentMovie.OuterWidth, (double)mCurrentMovie.OuterHeight);

            // Runs while mCurrentFrame is null, so the movie sound's file lands in download slot
            // 0.
            GenerateMovieSound(rootCanvas, outmovie);

            // Tag text for the player script, e.g. framesToPreload:3 or
            // framesToPreload:3,endAction:'GotoFrame',endActionArg:'2'.
            StringBuilder initParams = new StringBuilder("framesToPreload:");
            if (loadFullyBeforeStart)
            {
                framesToLoadBeforeStart = outmovie.Frames.Count;
            }
            else
            {
                // In project mode, an out-of-range value is re-read from the project root's
                // attributes, where LoadFullyBeforeStart wins. In movie mode the original value
                // goes straight to the clamps below.
                if (framesToLoadBeforeStart < 1 || framesToLoadBeforeStart > outmovie.Frames.Count)
                {
                    if (!CompilingMovie) {
                        if (XmlNodeWrapper.GetAttributeBool(mProject.Root, "LoadFullyBeforeStart", false))
                        {
                            framesToLoadBeforeStart = outmovie.Frames.Count;
                        }
                        else
                        {
                            framesToLoadBeforeStart = XmlNodeWrapper.GetAttributeInt(mProject.Root, "FramesToLoadBeforeStart", 0);
                        }
                    }
                }
                // Final clamp: a value below 1 uses the time-based default, and a value above the
                // frame count is cut to the count. For example, 0 with ten 3000 ms frames gives 3,
                // and 12 with 8 frames gives 8.
                if (framesToLoadBeforeStart < 1)
                {
                    framesToLoadBeforeStart = GetDefaultFramesToPreload();
                }
                else if (framesToLoadBeforeStart > outmovie.Frames.Count)
                {
                    framesToLoadBeforeStart = outmovie.Frames.Count;
                }
            }
            // The preload count always comes first, so the tag never starts with a comma.
            initParams.Append(framesToLoadBeforeStart);
            // A comma is appended before trying the action. When TryAddActionInfo rejects it
            // nothing else has been written, so removing the last character takes the comma back
            // off.
            string endAction = XmlNodeWrapper.GetAttributeString(outmovie.Root, "EndAction", null);
            bool endActionAdded = false;
            if (endAction != null)
            {
                initParams.Append(',');
                endActionAdded = TryAddActionInfo(initParams, endAction, "endAction");
                if (!endActionAdded)
                {
                    initParams.Remove(initParams.Length - 1, 1);
                }
            }
            rootCanvas.Tag = initParams.ToString();

            // Added after the preload tag and movie sound; the overlay's z-index is set above
            // every frame index.
            AddLoadingAnimation(rootCanvas);

            // Create the root canvas for all frames.
            XamlXmlNodeWrapper frameContainerCanvas = rootCanvas.AddChild("Canvas");
            // GetSilverlightName(null) yields Frame_0, which no frame uses because frame names
            // start at Frame_1. Frame documents go to their own script files and are not added
            // under this canvas here.
            frameContainerCanvas.Name = GetSilverlightName(null);

            foreach (MovieFrame frame in mCurrentMovie.Frames)
            {
                // Set before any of the frame's content so that shape names, download slots and
                // CurrentFrameName all refer to this frame.
                this.mCurrentFrame = frame;

                // Create the XAML xml document for each frame.
                XmlDocument frameDocument = new XmlDocument();
                // A fresh document per frame keeps each frame's XAML separate so it can be written
                // to its own script file.
                frameDocument.InnerXml =
                    "<Canvas " +
                    "xmlns=\"http://schemas.microsoft.com/client/2007\" " +
                    "xmlns:x=\"http://schemas.microsoft.com/winfx/2006/xaml\" />";

                // Add a helper class to simplifier working with the Xaml xml document.
                XamlXmlNodeWrapper frameCanvas = new XamlXmlNodeWrapper(frameDocument.DocumentElement);
                // Frames start hidden. The z-index equals the frame index, so later frames stack
                // above earlier ones, and the name is Frame_n with n one above the frame index.
                frameCanvas.Visible = false;
                frameCanvas.Name = GetSilverlightName(frame);
                frameCanvas.CanvasZIndex = frame.FrameIndex;
                // For example, StopPreviousSound true and TimeLength 5000 give stopprevsnd:true,
                // nearend:' followed by the time span for 4900 ms, a point 100 ms before the frame
                // ends.
                frameCanvas.Tag =
                    "stopprevsnd:" + (frame.StopPreviousSound).ToString().ToLower() +
                    ", nearend:'" + XamlXmlNodeWrapper.ToTimeSpan(frame.TimeLength - 100) + "'";
                // The size is needed before GenerateFrameBorder, which reads Width and Height and
                // throws an ArgumentException if either is not positive.
                frameCanvas.SetSize((double)mCurrentMovie.OuterWidth, (double)mCurrentMovie.OuterHeight);

                // Sound, background rectangle and border are added to the frame canvas before the
                // background canvas, so they lie beneath everything placed inside it.
                GenerateFrameSound(frameCanvas, frame);
                GenerateFrameBackgroundColors(frameCanvas, frame);
                GenerateFrameBorder(frameCanvas, frame);

                // The background canvas is offset by the movie's image offset and sized to the
                // inner area. Bitmaps, video and shapes all go inside it, so shape coordinates are
                // relative to the image area. The storyboard is created before sound objects and
                // shapes because both add animations to it.
                XamlXmlNodeWrapper backgroundCanvas = frameCanvas.AddChild("Canvas");
                XamlXmlNodeWrapper frameStoryboard = GenerateFrameAnimation(frameCanvas, frame);
                backgroundCanvas.SetSize((double)mCurrentMovie.InnerWidth, (double)mCurrentMovie.InnerHeight);
                backgroundCanvas.SetPosition(mCurrentMovie.ImageOffset.X, (double)mCurrentMovie.ImageOffset.Y);
                // previousBitmapImage is updated by reference when this frame has its own
                // composite image; later frames marked UsePreviousBitmap then reuse it.
                GenerateFrameBackgroundImagesAndVideo(backgroundCanvas, frame, ref previousBitmapImage);

                // Each sound object becomes a MediaElement on the frame canvas plus a timer
                // storyboard inside the frame storyboard.
                if (frame.Sounds != null && frame.Sounds.Count > 0)
                {
                    foreach (SoundObject sound in frame.Sounds)
                    {
                        GenerateSoundObjectStoryboard(frameCanvas, frameStoryboard, sound);
                    }
                }

                // Shapes are generated in frame order. Later Canvas children draw above earlier
                // ones, so this order decides stacking.
                foreach (MoviePlayerKit.Shape sourceShape in frame.Shapes)
                {
                    GenerateShape(backgroundCanvas, frameStoryboard, sourceShape);
                }

                // Create our js data folder if it's not there.
                if (!mJsDataFolder.DoesDirectoryExist())
                {
                    FileSystem.Shared.CreateDirectory(mJsDataFolder);
                }
                // For example, the frame at index 0 is written to Data/Js/Frame_1.js.
                IUrl frameJsFile = mJsDataFolder.AddFile(GetSilverlightName(frame) + ".js");

                if (insertMOTW)
                    XmlDocumentWrapper.InsertMarkOfTheWeb(frameDocument);

                // The script file is registered in the current frame's slot, so it is downloaded
                // together with that frame's other assets.
                SaveXamlFileAsJavaScript(frameDocument, frameJsFile);
                AddFileForLoading(frameJsFile.ToRelative(mInitialXamlFileUrl.ToFolder()).ToString());
            }

            // The root XAML is written in UTF-8 without indentation once every frame script file
            // exists.
            XmlDocumentWrapper.SaveWithoutIndents(xmlDoc, mInitialXamlFileUrl, Encoding.UTF8);
            
            // The page sits next to the root XAML with an htm extension, and the movie's SourceUrl
            // points to it afterwards.
            IUrl finalOut = mInitialXamlFileUrl.ToExtension("htm");
            GenerateMoviePage(mCurrentMovie, mInitialXamlFileUrl, finalOut);
            mCurrentMovie.SourceUrl = finalOut;
        }

        /// <summary>
        /// Registers a file for download in the slot of the frame being generated, or slot 0 when
        /// none is, creating the slot's list on first use. AddUnique lists a file shared by several
        /// elements of one frame only once. Paths are stored as given, so callers pass them
        /// relative to the root XAML folder.
        /// </summary>
        protected void AddFileForLoading(string fileDownloadLink)
        {
            if (FilesToDownload[SilverlightLoadingFrameIndex] == null)
                FilesToDownload[SilverlightLoadingFrameIndex] = new StringList();
            FilesToDownload[SilverlightLoadingFrameIndex].AddUnique(fileDownloadLink);
        }

        /// <summary>
        /// Adds a hidden overlay above all frames: a full-size rectangle, the loading image, and
        /// two strips that leave only a 32-pixel-tall window where the image shows. A storyboard
        /// then steps the image upward so successive 32-pixel bands of it appear in that window.
        /// </summary>
        protected void AddLoadingAnimation(XamlXmlNodeWrapper rootCanvas)
        {
            string loadingImageId = "Loading_Graphic";
            Color blackStripColor = Color.White;
            double totalHeight = 384;
            double imageHeight = 32;
            double stripsWidth = 32;

            // For example, a 640x480 root canvas gives left 304 and top 224.
            double left = (rootCanvas.Width - stripsWidth) / 2;
            double top = (rootCanvas.Height - imageHeight) / 2;

            XamlXmlNodeWrapper loadingCanvas = rootCanvas.AddChild("Canvas");
            loadingCanvas.Name = GetSilverlightLoadingCanvasName();
            loadingCanvas.Visible = false;
            // Frame z-indexes run from 0 to count-1, so count+1 keeps the overlay above every
            // frame.
            loadingCanvas.CanvasZIndex = mCurrentMovie.Frames.Count + 1;
            loadingCanvas.Opacity = 0.75;
            
            // Matches the root canvas size, so together with the canvas opacity it covers the
            // whole movie area.
            XamlXmlNodeWrapper background = loadingCanvas.AddChild("Rectangle");
            background.Fill = blackStripColor;
            background.Width = rootCanvas.Width;
            background.Height = rootCanvas.Height;

            XamlXmlNodeWrapper loadingImage = loadingCanvas.AddChild("Image");
            loadingImage.Name = loadingImageId;
            loadingImage.Source = "Data/loading.jpg";
            loadingImage.CanvasLeft = left;
            loadingImage.CanvasTop = top;

            // The two strips sit directly above and below the window, each 352 high (384 minus
            // 32). With top 224, the upper strip spans -128 to 224 and the lower one 256 to 608,
            // covering the image wherever it has been moved outside the window.
            XamlXmlNodeWrapper topBlack = loadingCanvas.AddChild("Rectangle");
            topBlack.Fill = blackStripColor;
            topBlack.Width = stripsWidth;
            topBlack.Height = totalHeight - imageHeight;
            topBlack.CanvasLeft = left;
            topBlack.CanvasTop = top - topBlack.Height;

            XamlXmlNodeWrapper bottomBlack = loadingCanvas.AddChild("Rectangle");
            bottomBlack.Fill = blackStripColor;
            bottomBlack.Width = stripsWidth;
            bottomBlack.Height = totalHeight - imageHeight;
            bottomBlack.CanvasLeft = left;
            bottomBlack.CanvasTop = top + imageHeight;
            
            // The storyboard is a resource named Loading_Animation that repeats forever; it is not
            // started here.
            XamlXmlNodeWrapper resources = loadingCanvas.AddChild("Canvas.Resources");
            XamlXmlNodeWrapper storyboard = resources.AddChild("Storyboard");
            storyboard.Name = GetSilverlightLoadingAnimationName();
            storyboard.RepeatBehavior = "Forever";
            XamlXmlNodeWrapper animation1 = storyboard.AddChild("DoubleAnimationUsingKeyFrames");
            animation1.StoryboardTargetName = loadingImageId;
            animation1.StoryboardTargetProperty = "(Canvas.Top)";

            XamlXmlNodeWrapper loadingImageKeyFrame;
            // Keyframes every 100 ms move the image up 32 pixels per step, from top-32 at 100 ms
            // to top-352 at 1100 ms. The keyframe at 1200 ms returns it to top, so twelve
            // positions covering 384 pixels cycle continuously.
            for (int i = 1; i < 12; i++)
            {
                loadingImageKeyFrame = animation1.AddChild("DiscreteDoubleKeyFrame");
                loadingImageKeyFrame.KeyTimeMS = 100 * i;
                loadingImageKeyFrame.SetValue(top - (imageHeight * i));
            }

            loadingImageKeyFrame = animation1.AddChild("DiscreteDoubleKeyFrame");
            loadingImageKeyFrame.KeyTimeMS = 1200;
            loadingImageKeyFrame.SetValue(top);
        }

        /// <summary>
        /// Picks a preload count from playing time: frames are counted until their total reaches 10
        /// seconds, with at least 2 frames when the movie has more than 2. Throws
        /// InvalidOperationException when no current movie is set.
        /// </summary>
        protected int GetDefaultFramesToPreload()
        {
            int defaultMinFrames = 2;
            int defaultMinLoadTimeInMS = 10000;

            // preload at least the minimum frames to load
            int framesToPreload;
            if (mCurrentMovie != null)
            {
                // Movies with 2 or fewer frames preload all of them.
                if (mCurrentMovie.Frames.Count <= defaultMinFrames)
                {
                    return mCurrentMovie.Frames.Count;
                }

                int preloadTime = 0;
                // The loop stops at the frame whose time makes the total reach 10000 ms, and that
                // frame's index is returned as the count. For example, 3000 ms frames give totals
                // 3000, 6000, 9000 and 12000, stopping at index 3, so 3 is returned. If the total
                // never reaches the limit, the loop ends at the frame count.
                for (framesToPreload = 0; framesToPreload < mCurrentMovie.Frames.Count; framesToPreload++)
                {
                    preloadTime += mCurrentMovie.Frames[framesToPreload].TimeLength;
                    if (preloadTime >= defaultMinLoadTimeInMS)
                    {
                        break;
                    }
                }
                // For example, a 15000 ms first frame stops the loop at 0, which this raises to 2.
                if (mCurrentMovie.Frames.Count > defaultMinFrames && framesToPreload < defaultMinFrames)
                {
                    framesToPreload = defaultMinFrames;
                }
                return framesToPreload;
            } else 
            {
                throw new InvalidOperationException();
            }
        }

        /// <summary>
        /// Sends the final link URL to the user-assistance default target and reports true whatever
        /// TrySendFile returns.
        /// </summary>
        public override bool ViewFinalTarget(System.Windows.Forms.Control refControl, UserAssistent ua)
        {
            ua.TrySendFile( "default", FinalUrlForLink);
            return true;
        }

        /// <summary>
        /// Pepares the specified XAML canvas to contain the specified shape.
        /// Then dispatches the canvas to the proper generator method.
        /// </summary>
        /// <param name="frameCanvas">The canvas containing the FrameBackgroundCanvas</param>
        /// <param name="sourceShape">The shape to generate code for.</param>
        protected void GenerateShape(XamlXmlNodeWrapper frameCanvas, XamlXmlNodeWrapper frameStoryboard, MoviePlayerKit.Shape sourceShape)
        {
            // Shapes that need a precompiled frame produce no XAML here.
            if (sourceShape.NeedsPrecompiledFrame())
            {
                return;
            }

            // A shape that is shown by default, time-spanned, and whose computed end is at or
            // before its start produces nothing. Shapes hidden by default are generated even with
            // such times.
            if (!sourceShape.HiddenByDefault && sourceShape.TimeSpanned && sourceShape.ComputedEndTime <= sourceShape.ComputedStartTime)
            {
                return;
            }

            XamlXmlNodeWrapper shapeContainer = null;
            XamlXmlNodeWrapper shapeForeground = null;

            // ImageShape is tested first because it is a RectangleShape (GenerateImageShape
            // assigns it to one) and would otherwise take the path-based branch. A shape that
            // matches no branch leaves both outputs null, so nothing more is done for it.
            if (sourceShape is ImageShape)
            {
                GenerateImageShape(frameCanvas, sourceShape as ImageShape, out shapeContainer, out shapeForeground);
            } else if (sourceShape is TypingBoxShape)
            {
                GenerateTypingBoxShape(frameCanvas, sourceShape as TypingBoxShape, out shapeContainer, out shapeForeground);
            } else if (sourceShape is InputBoxShape)
            {
                GenerateInputBoxShape(frameCanvas, sourceShape as InputBoxShape, out shapeContainer, out shapeForeground);
            } else if (sourceShape is RectangleShape || sourceShape is ArrowShape)
            {
                GeneratePathBasedShape(frameCanvas, sourceShape, out shapeContainer, out shapeForeground);
            } else if (sourceShape is PolygonShape)
            {
                GeneratePolygonShape(frameCanvas, sourceShape as PolygonShape, out shapeContainer, out shapeForeground);
            }

            // Generators that already set a name or tag keep them. Otherwise the name becomes the
            // frame name plus _Shape_ and the child index, and the tag becomes the shape info
            // text.
            if (shapeContainer != null)
            {
                if (string.IsNullOrEmpty(shapeContainer.Name))
                {
                    // For example, the frame at index 2 and child index 5 give Frame_3_Shape_5.
                    shapeContainer.Name = GetSilverlightName(sourceShape, CurrentFrameName);
                }

                if (string.IsNullOrEmpty(shapeContainer.Tag))
                {
                    shapeContainer.Tag = GetJsonShapeInfo(sourceShape);
                }

                // The sound element goes inside the container, and its name is derived from the
                // container name set above.
                GenerateShapeSound(shapeContainer, sourceShape);

                // The animator adds this shape's timing and effects to the frame storyboard.
                new SilverlightShapeAnimator(frameCanvas, frameStoryboard, shapeContainer, sourceShape).Animate();
            }

            // Rollover handlers are attached only when the shape has rollover shapes and no
            // generator has set either handler; input boxes with hints already have them.
            if (shapeForeground != null){
                if (string.IsNullOrEmpty(shapeForeground.MouseEnter) &&
                    string.IsNullOrEmpty(shapeForeground.MouseLeave) &&
                    sourceShape.GetRolloverShapes().Count > 0)
                {
                    shapeForeground.MouseEnter = "FMimicOnShapeForegroundMouseEnter";
                    shapeForeground.MouseLeave = "FMimicOnShapeForegroundMouseLeave";
                }

                // A shape with a non-empty Action gets a click handler unless it already has one.
                // Its cursor becomes Hand only while it is still Default, so the IBeam cursor set
                // for input boxes is kept.
                if (sourceShape.GetSourceAttributeString("Action", "") != "")
                {
                    if (string.IsNullOrEmpty(shapeForeground.MouseLeftButtonUp))
                    {
                        shapeForeground.MouseLeftButtonUp = "FMimicOnShapeForegroundMouseLeftUp";
                    }
                    if (shapeForeground.Cursor == "Default")
                    {
                        shapeForeground.Cursor = "Hand";
                    }
                }
            }
        }

        /// <summary>
        /// Writes the shape's picture into the image folder and builds a container canvas, a
        /// foreground canvas and an Image, all sized to the shape rectangle. The Image gets its
        /// opacity from the style's transparency and an optional rotation. Both out parameters are
        /// always assigned.
        /// </summary>
        protected void GenerateImageShape(XamlXmlNodeWrapper frameCanvas, ImageShape sourceShape, out XamlXmlNodeWrapper shapeContainer, out XamlXmlNodeWrapper shapeForeground)
        {
            // Output our images into the shapes folder.
            IUrl originalImage = new Url(sourceShape.GetSourceAttributeString("Source", null));
            IUrl outputImage = null;

            // AssureMemoryImage's result is disposed when the using block ends, after the hash has
            // been taken and the file written.
            using (Bitmap tempBitmap = CompositeImageManager.AssureMemoryImage(sourceShape.Image as Bitmap))
            {
                // Keeps the extension of the original Source, falling back to png when there is
                // none.
                string extension = originalImage.Extension;

                if (string.IsNullOrEmpty(extension))
                {
                    extension = "png";
                }

                // The file name comes from a hash of the bitmap, so identical pictures in
                // different shapes and frames share one file, which is written only if it is
                // absent.
                string fileName = "img" + GetHash(tempBitmap) + "." + extension;

                outputImage = new Url(mImageDataFolder, fileName);

                if (!outputImage.DoesFileExist())
                {
                    tempBitmap.Save(outputImage.ToFileSystemPath());
                }
            }

            // The container carries position, name, tag, sound and animation. The foreground
            // inside it is the element GenerateShape gives mouse handlers and a cursor.
            shapeContainer = frameCanvas.AddChild("Canvas");

            RectangleShape rectangleShape = sourceShape;
            {
                Rectangle bounds = rectangleShape.GetRectangle();
                shapeContainer.SetPosition(bounds.X, bounds.Y);
                shapeContainer.SetSize(bounds.Width, bounds.Height);

                shapeForeground = shapeContainer.AddChild("Canvas");
                {
                    XamlXmlNodeWrapper imageNode = shapeForeground.AddChild("Image");
                    {
                        // Relative to the root XAML folder, e.g. Data/Images/img plus the hash;
                        // the same string is registered for download.
                        IUrl relative = outputImage.ToRelative(this.mInitialXamlFileUrl.ToFolder());
                        imageNode.Source = relative.ToString();
                        AddFileForLoading(imageNode.Source);
                        // For example, transparency 0.3 gives opacity 0.7.
                        imageNode.Opacity = (1 - sourceShape.Style.Transparency);
                        imageNode.Stretch = "Fill";
                        imageNode.SetSize(bounds.Width, bounds.Height);

                        // The image rotates about its centre; for example, a 100x40 image turns
                        // about (50, 20).
                        if (sourceShape.SupportsRotation && sourceShape.Rotation != 0)
                        {
                            XamlXmlNodeWrapper renderTransform = imageNode.AddChild("Image.RenderTransform");
                            XamlXmlNodeWrapper rotateTransform = renderTransform.AddChild("RotateTransform");
                            rotateTransform.Angle = sourceShape.Rotation;
                            rotateTransform.CenterX = bounds.Width / 2;
                            rotateTransform.CenterY = bounds.Height / 2;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds container and foreground canvases at the shape rectangle, a rectangle with the
        /// style's corner radius, stroke and fill, and live text. The container name is set here,
        /// so GenerateShape keeps it.
        /// </summary>
        protected void GenerateTypingBoxShape(XamlXmlNodeWrapper frameCanvas, TypingBoxShape sourceShape, out XamlXmlNodeWrapper containerCanvas, out XamlXmlNodeWrapper foregroundCanvas)
        {
            Rectangle bounds = sourceShape.GetRectangle();
            containerCanvas = frameCanvas.AddChild("Canvas");
            containerCanvas.SetPosition(bounds.X, bounds.Y);
            containerCanvas.SetSize(bounds.Width, bounds.Height);
            containerCanvas.Name = GetSilverlightName(sourceShape, CurrentFrameName);
            foregroundCanvas = containerCanvas.AddChild("Canvas");

            XamlXmlNodeWrapper background = foregroundCanvas.AddChild("Rectangle");
            background.SetSize(bounds.Width, bounds.Height);
            background.CornerRadius = sourceShape.Style.CornerRadius;
            background.SetStroke(sourceShape.Style.LineWidth, sourceShape.Style.LineColor);
            // For gradient backgrounds this adds a Rectangle.Fill child element; solid backgrounds
            // set a colour.
            SetOpacityAndFill(background, sourceShape.Style);

			// The foreground sits at 0,0 inside the container, so subtracting the container's
			// position gives text bounds in foreground coordinates, inset by the line width.
			RectangleF textBounds =
			    GetRelativeTextBounds(sourceShape.TextBounds, containerCanvas.CanvasLeft, containerCanvas.CanvasTop, sourceShape.Style.LineWidth);
            GenerateText(foregroundCanvas, textBounds, sourceShape);            
        }

        /// <summary>
        /// Works like GenerateTypingBoxShape, but the foreground takes a left-button-down handler
        /// and an IBeam cursor, and hover handlers are attached when the box has hint shapes.
        /// </summary>
        protected void GenerateInputBoxShape(XamlXmlNodeWrapper frameCanvas, InputBoxShape sourceShape, out XamlXmlNodeWrapper containerCanvas, out XamlXmlNodeWrapper foregroundCanvas)
        {
            Rectangle bounds = sourceShape.GetRectangle();
            containerCanvas = frameCanvas.AddChild("Canvas");
            containerCanvas.SetPosition(bounds.X, bounds.Y);
            containerCanvas.SetSize(bounds.Width, bounds.Height);
            containerCanvas.Name = GetSilverlightName(sourceShape, CurrentFrameName);
            foregroundCanvas = containerCanvas.AddChild("Canvas");
            foregroundCanvas.MouseLeftButtonDown = "FMimicOnShapeForegroundMouseLeftDown";
            foregroundCanvas.Cursor = "IBeam";
            XamlXmlNodeWrapper background = foregroundCanvas.AddChild("Rectangle");
            background.SetSize(bounds.Width, bounds.Height);
            background.CornerRadius = sourceShape.Style.CornerRadius;
            background.SetStroke(sourceShape.Style.LineWidth, sourceShape.Style.LineColor);
            SetOpacityAndFill(background, sourceShape.Style);

           	RectangleF textBounds =
             	GetRelativeTextBounds(sourceShape.TextBounds, containerCanvas.CanvasLeft, containerCanvas.CanvasTop, sourceShape.Style.LineWidth);
            XamlXmlNodeWrapper inputContainer = GenerateText(foregroundCanvas, textBounds, sourceShape);
            if (sourceShape.GetHintShapes().Count > 0)
            {
                foregroundCanvas.MouseEnter = "FMimicOnShapeForegroundMouseEnter";
                foregroundCanvas.MouseLeave = "FMimicOnShapeForegroundMouseLeave";
            }
            // The input box text colour is appended to the tag of the input node for the script.
            // Rich-text boxes return no node, so no colour is appended for them.
            if (inputContainer != null)
                inputContainer.Tag += " " + Dialog.FormatColor(sourceShape.Style.Color);
        }

        /// <summary>
        /// Builds a rectangle or arrow shape from paths the shape supplies. It adds an optional
        /// shadow, then either button states or direct styling with text drawn as an image, and for
        /// cursor ovals a named ellipse and a cursor image.
        /// </summary>
        protected void GeneratePathBasedShape(XamlXmlNodeWrapper frameCanvas, MoviePlayerKit.Shape sourceShape, out XamlXmlNodeWrapper containerCanvas, out XamlXmlNodeWrapper foregroundCanvas)
        {
            containerCanvas = frameCanvas.AddChild("Canvas");
            // The foreground is created detached, in the frame document's namespace, so the shadow
            // can be cloned from it and appended to the container first. Later children draw on
            // top, so the shadow ends up beneath the foreground.
            foregroundCanvas = new XamlXmlNodeWrapper(XmlDocumentWrapper.CreateElement(frameCanvas.Node.OwnerDocument, "Canvas", frameCanvas.Node.NamespaceURI));

            // Paths are drawn relative to the corner of the path bounds, and those bounds also
            // size and place the container and foreground.
            RectangleF bounds = sourceShape.GetPathBounds();
            XamlXmlNodeWrapper backgroundOverlayPath = sourceShape.AddXamlPath(foregroundCanvas, bounds.Location);
            // The overlay path may be null; it is styled only when present.
            XamlXmlNodeWrapper backgroundOverlayPath2 = sourceShape.AddXamlOverlayPath(foregroundCanvas, bounds.Location);
            XamlXmlNodeWrapper shadow = CreateShadow(foregroundCanvas, sourceShape);

            if (shadow != null)
            {
                Point shadowOffset = new Point(sourceShape.Style.ShadowDX, sourceShape.Style.ShadowDY);
                PositionShape(containerCanvas, foregroundCanvas, bounds, shadow, shadowOffset);
                // Appended before the foreground, so the shadow draws beneath it.
                containerCanvas.AppendChild(shadow);
            } else
            {
                PositionShape(containerCanvas, foregroundCanvas, bounds);
            }

            // For buttons the normal path is taken out of the foreground. GenerateButtonStates
            // then places it, and restyled clones of it, into three state canvases, and the four
            // handlers let the player switch between them.
            if (sourceShape is ButtonShape)
            {
                containerCanvas.AppendChild(foregroundCanvas);
                foregroundCanvas.Node.RemoveChild(backgroundOverlayPath.Node);
                GenerateButtonStates(containerCanvas, foregroundCanvas, backgroundOverlayPath, sourceShape as ButtonShape);

                // Hook up event handlers.
                foregroundCanvas.MouseEnter = "FMimicOnShapeForegroundMouseEnter";
                foregroundCanvas.MouseLeave = "FMimicOnShapeForegroundMouseLeave";
                foregroundCanvas.MouseLeftButtonDown = "FMimicOnShapeForegroundMouseLeftDown";
                foregroundCanvas.MouseLeftButtonUp = "FMimicOnShapeForegroundMouseLeftUp";
            } else
            {
                // Non-button shapes get stroke and fill on both paths directly. This happens after
                // the shadow was cloned, so fill elements added here are not copied into the
                // shadow.
                backgroundOverlayPath.SetStroke(sourceShape.Style.LineWidth, sourceShape.Style.LineColor);
                SetOpacityAndFill(backgroundOverlayPath, sourceShape.Style);

                if (backgroundOverlayPath2 != null)
                {
                    backgroundOverlayPath2.SetStroke(sourceShape.Style.LineWidth, sourceShape.Style.LineColor);
                    SetOpacityAndFill(backgroundOverlayPath2, sourceShape.Style);
                }

                containerCanvas.AppendChild(foregroundCanvas);

                if (!String.IsNullOrEmpty(sourceShape.Text))
                {
                    // Container position plus the foreground's offset inside it gives the
                    // foreground's position in the background canvas. GetRelativeTextBounds
                    // subtracts this from the shape's absolute text bounds.
                    double offsetX = containerCanvas.CanvasLeft + foregroundCanvas.CanvasLeft;
                    double offsetY = containerCanvas.CanvasTop + foregroundCanvas.CanvasTop;
                    RectangleF textBounds =
                        GetRelativeTextBounds(sourceShape.TextBounds, offsetX, offsetY, sourceShape.Style.LineWidth);

                    GenerateTextAsImage(foregroundCanvas, textBounds, sourceShape);
                }
            }
            if (sourceShape is CursorOvalShape)
            {
                containerCanvas.Name = GetSilverlightName(sourceShape, CurrentFrameName);
                // For example, Frame_1_Shape_2 gives Frame_1_Shape_2_Ellipse for the path.
                backgroundOverlayPath.Name = GetSilverlightEllipseName(containerCanvas.Name);

                CreateCursorImage(foregroundCanvas, sourceShape as CursorOvalShape);
            }
       }

        /// <summary>
        /// Builds a polygon or polyline, with arrow heads for polylines, an optional shadow, stroke
        /// and fill, and text drawn as an image.
        /// </summary>
        protected void GeneratePolygonShape(XamlXmlNodeWrapper frameCanvas, PolygonShape sourceShape, out XamlXmlNodeWrapper containerCanvas, out XamlXmlNodeWrapper foregroundCanvas)
        {
            if (sourceShape is ArrowShape || sourceShape is TrajectoryPolylinePolygonShape)
            {
                // Null outputs make GenerateShape skip naming, tagging, sound and animation for
                // arrow and trajectory shapes.
                containerCanvas = foregroundCanvas = null;
                return;
            }

            string shapeName;
            // Polyline shapes become open Polyline elements; all others become closed Polygon
            // elements.
            if (sourceShape is PolylinePolygonShape)
            {
                shapeName = "Polyline";
            } else
            {
                shapeName = "Polygon";
            }

            // The bounds include the pen width and any arrow heads and tails, so the canvas is
            // large enough to hold them.
            RectangleF bounds = GetPolygonBounds(sourceShape);
            containerCanvas = frameCanvas.AddChild("Canvas");
            containerCanvas.Name = GetSilverlightName(sourceShape, CurrentFrameName);
            foregroundCanvas = new XamlXmlNodeWrapper(XmlDocumentWrapper.CreateElement(frameCanvas.Node.OwnerDocument, "Canvas", frameCanvas.Node.NamespaceURI));
            XamlXmlNodeWrapper polygon = foregroundCanvas.AddChild(shapeName);
            // Points are written relative to the bounds corner, because the foreground canvas is
            // later placed at that corner.
            polygon.Points = GetPolygonPoints(bounds, sourceShape.Points);
            if (sourceShape is PolylinePolygonShape)
            {
                // Arrow heads are added before the shadow is cloned, so the shadow copies them
                // too.
                GenerateArrowHeads(foregroundCanvas, bounds.X, bounds.Y, sourceShape as PolylinePolygonShape);
            }
            
            XamlXmlNodeWrapper shadow = CreateShadow(foregroundCanvas, sourceShape);

            if (shadow != null)
            {
                Point shadowOffset = new Point(sourceShape.Style.ShadowDX, sourceShape.Style.ShadowDY);
                PositionShape(containerCanvas, foregroundCanvas, bounds, shadow, shadowOffset);
                containerCanvas.AppendChild(shadow);
            } else
            {
                PositionShape(containerCanvas, foregroundCanvas, bounds);                
            }

            // Stroke and fill are applied after the clone, keeping this polygon's fill elements
            // out of the shadow.
            polygon.SetStroke(sourceShape.Style.LineWidth, sourceShape.Style.LineColor);
            SetOpacityAndFill(polygon, sourceShape.Style);

            containerCanvas.AppendChild(foregroundCanvas);
            if (!String.IsNullOrEmpty(sourceShape.Text))
            {
                double offsetX = containerCanvas.CanvasLeft + foregroundCanvas.CanvasLeft;
                double offsetY = containerCanvas.CanvasTop + foregroundCanvas.CanvasTop;
                RectangleF textBounds =
                    GetRelativeTextBounds(sourceShape.TextBounds, offsetX, offsetY, sourceShape.Style.LineWidth);

                GenerateTextAsImage(foregroundCanvas, textBounds, sourceShape);
            }
        }

        /// <summary>
        /// Fills three named state canvases inside the foreground. Hover and pressed hold restyled
        /// clones of the normal path; the normal canvas, added last and so drawn on top, receives
        /// the original path. Each state also gets its own text image.
        /// </summary>
        protected void GenerateButtonStates(XamlXmlNodeWrapper containerCanvas, XamlXmlNodeWrapper foregroundCanvas,
            XamlXmlNodeWrapper normalStateCanvas, ButtonShape sourceShape)
        {
            // State names are derived from the container name, e.g. Frame_1_Shape_4_Hover,
            // _Pressed and _Normal, so the container must have a name first.
            if (String.IsNullOrEmpty(containerCanvas.Name))
            {
                containerCanvas.Name = GetSilverlightName(sourceShape, CurrentFrameName);
            }

            XamlXmlNodeWrapper hoverStateCanvas = foregroundCanvas.AddChild("Canvas");
            hoverStateCanvas.Name = GetSilverlightHoverStateName(containerCanvas.Name);
            // Hover and pressed canvases start fully transparent; only the normal canvas shows.
            hoverStateCanvas.Opacity = 0;

            XamlXmlNodeWrapper pressedStateCanvas = foregroundCanvas.AddChild("Canvas");
            pressedStateCanvas.Name = GetSilverlightPressedStateName(containerCanvas.Name);
            pressedStateCanvas.Opacity = 0;

            XamlXmlNodeWrapper normalStateCanvas2 = foregroundCanvas.AddChild("Canvas"); 
            normalStateCanvas2.Name = GetSilverlightNormalStateName(containerCanvas.Name);

            // Clones are taken before the normal path gets its stroke and fill, so they don't
            // carry the normal fill element before their own is added.
            XamlXmlNodeWrapper hoverBackgroundOverlayPath = normalStateCanvas.Clone();
            hoverBackgroundOverlayPath.SetStroke(sourceShape.Style.HoverLineWidth, sourceShape.Style.HoverLineColor);
            SetHoverOpacityAndFill(hoverBackgroundOverlayPath, sourceShape.Style);
            hoverStateCanvas.AppendChild(hoverBackgroundOverlayPath);

            XamlXmlNodeWrapper pressedBackgroundOverlayPath = normalStateCanvas.Clone();
            pressedBackgroundOverlayPath.SetStroke(sourceShape.Style.PressedLineWidth, sourceShape.Style.PressedLineColor);
            SetPressedOpacityAndFill(pressedBackgroundOverlayPath, sourceShape.Style);
            pressedStateCanvas.AppendChild(pressedBackgroundOverlayPath);

            normalStateCanvas.SetStroke(sourceShape.Style.LineWidth, sourceShape.Style.LineColor);
            SetOpacityAndFill(normalStateCanvas, sourceShape.Style);
            // Moves the original path into the normal canvas; the caller already removed it from
            // the foreground.
            normalStateCanvas2.AppendChild(normalStateCanvas);

            if (!String.IsNullOrEmpty(sourceShape.Text))
            {
                double offsetX = containerCanvas.CanvasLeft + foregroundCanvas.CanvasLeft;
                double offsetY = containerCanvas.CanvasTop + foregroundCanvas.CanvasTop;

                // Each state's text bounds use that state's line width, so the text stays inside a
                // thicker hover or pressed border.
                RectangleF textBounds = GetRelativeTextBounds(sourceShape.TextBounds, offsetX, offsetY, sourceShape.Style.HoverLineWidth);
                GenerateTextAsImage(hoverStateCanvas, textBounds, sourceShape, CellState.Hover);

                textBounds = GetRelativeTextBounds(sourceShape.TextBounds, offsetX, offsetY, sourceShape.Style.PressedLineWidth);
                GenerateTextAsImage(pressedStateCanvas, textBounds, sourceShape, CellState.Pressed);

                textBounds = GetRelativeTextBounds(sourceShape.TextBounds, offsetX, offsetY, sourceShape.Style.LineWidth);
                GenerateTextAsImage(normalStateCanvas2, textBounds, sourceShape);
            }
        }

        /// <summary>
        /// Writes one transparent PNG per cursor name, e.g. arrow-cursor.png, and reuses an
        /// existing file for that name instead of redrawing it. Adds an Image placed so the
        /// cursor's hot spot sits at the canvas centre, rotated about the hot spot when the shape
        /// is rotated.
        /// </summary>
        protected XamlXmlNodeWrapper CreateCursorImage(XamlXmlNodeWrapper shapeContainerCanvas,
            CursorOvalShape sourceShape)
        {
            string cursorName = sourceShape.GetSourceAttributeString("Cursor", "arrow");
            // Lowercasing makes names that differ only in case share one file.
            cursorName = cursorName.ToLowerInvariant();

            IUrl cursorImage =
                mImageDataFolder.AddFile(cursorName + "-cursor.png");
            if (!cursorImage.DoesFileExist())
            {
                // The bitmap is drawn on this key colour, which MakeTransparent then clears,
                // leaving only the cursor opaque.
                Color magentaKey = Color.FromArgb(0xFF, 0xFF, 0xFE);

                using (Bitmap tempBitmap = sourceShape.CreateCursorBitmap(magentaKey))
                {
                    tempBitmap.MakeTransparent(magentaKey);
                    tempBitmap.Save(cursorImage.ToFileSystemPath(), ImageFormat.Png);
                }
            }
            
            XamlXmlNodeWrapper cursor = shapeContainerCanvas.AddChild("Image");
            {
                IUrl relative = cursorImage.ToRelative(this.mInitialXamlFileUrl.ToFolder());
                cursor.Source = relative.ToString();
                AddFileForLoading(cursor.Source);

                // For example, a 40x40 canvas and hot spot (3, 2) place the image at (17, 18).
                double left = shapeContainerCanvas.Width / 2 - sourceShape.Cursor.HotSpot.X;
                double top = shapeContainerCanvas.Height / 2 - sourceShape.Cursor.HotSpot.Y;
                cursor.SetPosition(left, top);

                if (sourceShape.SupportsRotation && sourceShape.Rotation != 0)
                {
                    XamlXmlNodeWrapper renderTransform = cursor.AddChild("Image.RenderTransform");
                    XamlXmlNodeWrapper rotateTransform = renderTransform.AddChild("RotateTransform");
                    rotateTransform.Angle = sourceShape.Rotation;
                    rotateTransform.CenterX = sourceShape.Cursor.HotSpot.X;
                    rotateTransform.CenterY = sourceShape.Cursor.HotSpot.Y;
                }
            }
            return cursor;
        }

        /// <summary>
        /// Returns a restyled clone of the foreground, or null when the style has no shadow. Every
        /// child of the clone gets the shadow opacity and stroke, and every shape except a polyline
        /// also gets the shadow fill. The clone is not attached, so callers position and append it.
        /// </summary>
        public static XamlXmlNodeWrapper CreateShadow(XamlXmlNodeWrapper foregroundCanvas, MoviePlayerKit.Shape sourceShape)
        {
            if (sourceShape.Style.EnableShadow)
            {
                bool isPolylinePolygon = sourceShape is PolylinePolygonShape;
                Color color = sourceShape.Style.ShadowColor;
                Color lineColor = sourceShape.Style.ShadowLineColor;
                // Combined opacity; for example, transparency 0.2 and shadow transparency 0.5 give
                // 0.8 × 0.5 = 0.4.
                double opacity = (1 - sourceShape.Style.Transparency) * (1 - sourceShape.Style.ShadowTransparency);
                float lineWidth;

                // Polylines use the shape's own line width for the shadow stroke and keep their
                // fill.
                if (isPolylinePolygon)
                {
                    lineWidth = sourceShape.Style.LineWidth;
                } else
                {
                    lineWidth = sourceShape.Style.ShadowLineWidth;
                }

                // Clones only the foreground's current children, so anything added to it
                // afterwards, such as text or button states, has no shadow.
                XamlXmlNodeWrapper shadow = foregroundCanvas.Clone();
                foreach (XamlXmlNodeWrapper shadowNode in shadow.ChildNodes)
                {
                    if (!isPolylinePolygon)
                    {
                        shadowNode.Fill = color;
                    }
                    shadowNode.Opacity = opacity;
                    shadowNode.SetStroke(lineWidth, lineColor);
                }
                return shadow;
            }
            return null;
        }

        /// <summary>
        /// Sizes foreground and shadow to the shape and grows the container by the shadow offset,
        /// placing whichever one is nearer the top-left at 0. For example, X 100, width 50, DX 5
        /// give container left 100, width 55, foreground at 0 and shadow at 5. DX -5 gives
        /// container left 95, width 55, shadow at 0 and foreground at 5. A zero offset takes the
        /// else branch, and both sit at 0.
        /// </summary>
        protected static void PositionShape(XamlXmlNodeWrapper container, XamlXmlNodeWrapper foreground, System.Drawing.RectangleF shapeBounds, XamlXmlNodeWrapper shadow, Point shadowOffset)
        {
            foreground.SetSize(shapeBounds.Width, shapeBounds.Height);
            shadow.SetSize(shapeBounds.Width, shapeBounds.Height);

            int absShadowOffset;

            if (shadowOffset.X > 0)
            {
                foreground.CanvasLeft = 0;
                shadow.CanvasLeft = shadowOffset.X;

                container.CanvasLeft = shapeBounds.X;
                container.Width = shapeBounds.Width + shadowOffset.X;
            } else
            {
                absShadowOffset = -shadowOffset.X;

                shadow.CanvasLeft = 0;
                foreground.CanvasLeft = absShadowOffset;

                container.CanvasLeft = shapeBounds.X - absShadowOffset;
                container.Width = shapeBounds.Width + absShadowOffset;
            }

            if (shadowOffset.Y > 0)
            {
                foreground.CanvasTop = 0;
                shadow.CanvasTop = shadowOffset.Y;

                container.CanvasTop = shapeBounds.Y;
                container.Height = shapeBounds.Height + shadowOffset.Y;
            } else
            {
                absShadowOffset = -shadowOffset.Y;

                shadow.CanvasTop = 0;
                foreground.CanvasTop = absShadowOffset;

                container.CanvasTop = shapeBounds.Y - absShadowOffset;
                container.Height = shapeBounds.Height + absShadowOffset;
            }
        }

        /// <summary>
        /// Without a shadow the container matches the shape bounds exactly and the foreground fills
        /// it from 0,0.
        /// </summary>
        protected static void PositionShape(XamlXmlNodeWrapper container, XamlXmlNodeWrapper foreground, System.Drawing.RectangleF shapeBounds)
        {
            container.SetPosition(shapeBounds.X, shapeBounds.Y);
            container.SetSize(shapeBounds.Width, shapeBounds.Height);

            foreground.SetPosition(0, 0);
            foreground.SetSize(shapeBounds.Width, shapeBounds.Height);
        }

        /// <summary>
        /// Formats the points as x,y pairs separated by spaces, relative to the truncated bounds
        /// corner; each coordinate is also truncated before subtracting. For example, bounds at
        /// (10.7, 20) and the point (15.2, 30.9) give offsets 10 and 20 and the text 5,10.
        /// </summary>
        protected static string GetPolygonPoints(System.Drawing.RectangleF bounds, IList<PointF> points)
        {
            int offsetX = (int)bounds.X;
            int offsetY = (int)bounds.Y;

            StringBuilder pointsStr = new StringBuilder();
            for (int i = 0; i < points.Count; i++)
            {
                if (i != 0)
                {
                    pointsStr.Append(' ');
                }
                // Casting to int truncates toward zero, so negative coordinates also move toward
                // zero.
                pointsStr.Append((int)points[i].X - offsetX);
                pointsStr.Append(',');
                pointsStr.Append((int) points[i].Y - offsetY);
            }

            return pointsStr.ToString();
        }

        /// <summary>
        /// Widens the path bounds by a pen of the style's line width so the stroke fits. For
        /// polylines it also merges in the bounds of every arrow head and tail.
        /// </summary>
        protected static RectangleF GetPolygonBounds(PolygonShape sourceShape)
        {
            System.Drawing.Drawing2D.Matrix matrix = new System.Drawing.Drawing2D.Matrix();
            // An identity matrix, so the bounds are taken in the shape's own coordinates.
            Pen pen = new Pen(Color.Black, sourceShape.Style.LineWidth);
            RectangleF bounds = sourceShape.GraphicsPath.GetBounds(matrix, pen);

            if (sourceShape is PolylinePolygonShape)
            {
                RectangleF tmpBounds;
                foreach (ArrowHead arrowHead in (sourceShape as PolylinePolygonShape).ArrowHeads)
                {
                    tmpBounds = arrowHead.GraphicsPath.GetBounds(matrix, pen);
                    bounds = GetMaxBounds(bounds, tmpBounds);
                }
                foreach (ArrowHead arrowHead in (sourceShape as PolylinePolygonShape).ArrowTails)
                {
                    tmpBounds = arrowHead.GraphicsPath.GetBounds(matrix, pen);
                    bounds = GetMaxBounds(bounds, tmpBounds);
                }

            }
            return bounds;
        }

        /// <summary>
        /// Smallest rectangle holding both; for example, (0,0,10,10) and (5,-2,10,4) give
        /// (0,-2,15,12).
        /// </summary>
        protected static RectangleF GetMaxBounds(RectangleF bounds1, RectangleF bounds2)
        {
            float minx = Math.Min(bounds1.X, bounds2.X);
            float miny = Math.Min(bounds1.Y, bounds2.Y);
            float maxx = Math.Max(bounds1.X + bounds1.Width, bounds2.X + bounds2.Width);
            float maxy = Math.Max(bounds1.Y + bounds1.Height, bounds2.Y + bounds2.Height);
            return new RectangleF(minx, miny, maxx - minx, maxy - miny);
        }

        /// <summary>
        /// Heads come first, then tails, all into the same canvas, which shares its offset with the
        /// polygon points.
        /// </summary>
        protected static void GenerateArrowHeads(XamlXmlNodeWrapper canvas, double offsetX, double offsetY, PolylinePolygonShape sourceShape)
        {
            foreach (ArrowHead sourceArrow in sourceShape.ArrowHeads)
            {
                GenerateArrowHead(canvas, offsetX, offsetY, sourceArrow, sourceShape.Style);
            }
            foreach (ArrowHead sourceArrow in sourceShape.ArrowTails)
            {
                GenerateArrowHead(canvas, offsetX, offsetY, sourceArrow, sourceShape.Style);
            }
        }

        /// <summary>
        /// Adds one closed, filled Path for an arrow head or tail, drawn around the origin, then
        /// rotated by the line slope and moved to the arrow's point relative to the given offset.
        /// The RotateTransform comes before the TranslateTransform in the group, so the shape turns
        /// about its origin before it is placed.
        /// </summary>
        protected static XamlXmlNodeWrapper GenerateArrowHead(XamlXmlNodeWrapper canvas, double offsetX, double offsetY, ArrowHead sourceArrow, Style shapeStyle)
        {
            XamlXmlNodeWrapper path = canvas.AddChild("Path");
            XamlXmlNodeWrapper figure = path.AddChild("Path.Data")
                  .AddChild("PathGeometry")
                  .AddChild("PathGeometry.Figures")
                  .AddChild("PathFigure");
            XamlXmlNodeWrapper segments = figure.AddChild("PathFigure.Segments");
            XamlXmlNodeWrapper transforms = path.RenderTransform.AddChild("TransformGroup");
            XamlXmlNodeWrapper rotationTransform = transforms.AddChild("RotateTransform");
            XamlXmlNodeWrapper translationTransform = transforms.AddChild("TranslateTransform");

            path.SetStroke(shapeStyle.LineWidth, shapeStyle.LineColor);
            path.Opacity = 1 - shapeStyle.Transparency;

            figure.IsClosed = true;
            figure.SetStartPoint(0, 0);

            // A head is a notched triangle with its tip at the origin, reaching back to -Length
            // with the notch at -CenterLength. For example, length 10, width 8 and centre length 7
            // give the points (0,0), (-10,-4), (-7,0), (-10,4).
            if (sourceArrow.IsHead)
            {
                path.Fill = shapeStyle.ArrowHeadColor;
                
                XamlXmlNodeWrapper segment = segments.AddChild("LineSegment");
                segment.SetPoint(-sourceArrow.Length, -(double)sourceArrow.Width / 2);
                segment = segments.AddChild("LineSegment");
                segment.SetPoint(-sourceArrow.CenterLength, 0);
                segment = segments.AddChild("LineSegment");
                segment.SetPoint(-sourceArrow.Length, (double)sourceArrow.Width / 2);

                // Heads and tails pass LineSlope's arguments in opposite orders for each position,
                // so they turn in opposite directions along the line.
                if (sourceArrow.Position == ArrowPosition.Start)
                {
                    rotationTransform.Angle = sourceArrow.LineSlope(sourceArrow.Start, sourceArrow.End);
                } else if (sourceArrow.Position == ArrowPosition.End) {
                    rotationTransform.Angle = sourceArrow.LineSlope(sourceArrow.End, sourceArrow.Start);
                }
            } else
            {
                // A tail is the same outline moved forward by CenterLength. For example, length
                // 10, width 8 and centre length 7 give (0,0), (-3,-4), (7,0), (-3,4).
                path.Fill = shapeStyle.ArrowTailColor;

                XamlXmlNodeWrapper segment = segments.AddChild("LineSegment");
                segment.SetPoint(sourceArrow.CenterLength - sourceArrow.Length, -(double)sourceArrow.Width / 2);
                segment = segments.AddChild("LineSegment");
                segment.SetPoint(sourceArrow.CenterLength, 0);
                segment = segments.AddChild("LineSegment");
                segment.SetPoint(sourceArrow.CenterLength - sourceArrow.Length, (double)sourceArrow.Width / 2);

                if (sourceArrow.Position == ArrowPosition.Start)
                {
                    rotationTransform.Angle = sourceArrow.LineSlope(sourceArrow.End, sourceArrow.Start);
                } else if (sourceArrow.Position == ArrowPosition.End) {
                    rotationTransform.Angle = sourceArrow.LineSlope(sourceArrow.Start, sourceArrow.End);
                }
            }

            // Start-position arrows are placed at the arrow's End point and end-position arrows at
            // its Start point, both relative to the canvas offset. Any other position leaves the
            // transforms at their defaults.
            if (sourceArrow.Position == ArrowPosition.Start)
            {
                translationTransform.X = sourceArrow.End.X - offsetX;
                translationTransform.Y = sourceArrow.End.Y - offsetY;
            } else if (sourceArrow.Position == ArrowPosition.End) {
                translationTransform.X = sourceArrow.Start.X - offsetX;
                translationTransform.Y = sourceArrow.Start.Y - offsetY;
            }

            return path;
        }

        // Gets the current movie frame name (or default).
        protected string CurrentFrameName
        {
            get
            {
                // A null current frame gives Frame_0, the same name as the frame container canvas.
                return GetSilverlightName(mCurrentFrame);
            }
        }

        /// <summary>
        /// Download slot for the frame being generated: 0 at root level, otherwise FrameIndex+1.
        /// For example, the frame at index 2 uses slot 3.
        /// </summary>
        protected int SilverlightLoadingFrameIndex
        {
            get
            {
                if (mCurrentFrame == null) {
                    return 0;
                }
                return GetOneBasedArrayIndex(mCurrentFrame.FrameIndex);
            }
        }

        protected static int GetOneBasedArrayIndex(int zeroBasedArrayIndex)
        {
            return zeroBasedArrayIndex + 1;
        }

        protected static string GetSilverlightLoadingCanvasName()
        {
            return "Loading";
        }

        protected static string GetSilverlightLoadingAnimationName()
        {
            return "Loading_Animation";
        }

        /// <summary>
        /// For example, index 0 gives Frame_1 and -1 gives Frame_0.
        /// </summary>
        protected static string GetSilverlightFrameName(int frameIndex)
        {
            return "Frame_" + (GetOneBasedArrayIndex(frameIndex));
        }

        protected static string GetSilverlightName(MovieFrame frame)
        {
            if (frame == null)
            {
                return GetSilverlightFrameName(-1);
            } else
            {
                return GetSilverlightFrameName(frame.FrameIndex);
            }
        }

        /// <summary>
        /// For example, Frame_2 and child index 7 give Frame_2_Shape_7.
        /// </summary>
        protected static string GetSilverlightName(MoviePlayerKit.Shape shape, string frameName)
        {
            return frameName + "_Shape_" + shape.ChildIndex;
        }

        /// <summary>
        /// For example, Frame_2_Background_0; the timer storyboard for the same frame is
        /// Frame_2_BackgroundTimer.
        /// </summary>
        protected static string GetSilverlightFrameBackgroundName(int backgroundIndex, string frameName)
        {
            return frameName + "_Background_" + backgroundIndex;
        }

        /// <summary>
        /// These helpers build element names by adding a suffix to a base name; for example,
        /// Frame_1_Shape_3 becomes Frame_1_Shape_3_Ellipse, _Animation, _In, _Out or _InOut. A name
        /// must be built from the same base when it is created and when it is looked up.
        /// </summary>
        public static string GetSilverlightEllipseName(string silverlightName)
        {
            return silverlightName + "_Ellipse";
        }

        public static string GetSilverlightTextName(int textIndex)
        {
            return "Text_" + textIndex;
        }

        protected static string GetSilverlightFrameBackgroundTimerName(string silverlightName)
        {
            return silverlightName + "_BackgroundTimer";
        }

        public static string GetSilverlightAnimationName(string silverlightName)
        {
            return silverlightName + "_Animation";
        }

        public static string GetSilverlightInEffectName(string silverlightName)
        {
            return silverlightName + "_In";
        }

        public static string GetSilverlightOutEffectName(string silverlightName)
        {
            return silverlightName + "_Out";
        }

        public static string GetSilverlightInOutEffectName(string silverlightName)
        {
            return silverlightName + "_InOut";
        }

        protected static string GetSilverlightHoverStateName(string silverlightName)
        {
            return silverlightName + "_Hover";
        }

        protected static string GetSilverlightPressedStateName(string silverlightName)
        {
            return silverlightName + "_Pressed";
        }

        protected static string GetSilverlightNormalStateName(string silverlightName)
        {
            return silverlightName + "_Normal";
        }

        protected static string GetSilverlightSoundObjectName(string frameName, int soundObjectIndex)
        {
            // For example, Frame_1 and index 2 give Frame_1_SoundObject_ followed by
            // Value.GetStringValue(2).
            return frameName + "_SoundObject_" + Value.GetStringValue(soundObjectIndex);
        }

        /// <summary>
        /// The movie-level sound on the root canvas is named Sound; frame and shape sounds add
        /// _Sound to their own names.
        /// </summary>
        protected static string GetSilverlightSoundName()
        {
            return "Sound";
        }

        protected static string GetSilverlightSoundName(string silverlightName)
        {
            return silverlightName + "_Sound";
        }

        protected static string GetSilverlightPooledSoundName(string silverlightName, int poolIndex)
        {
            return silverlightName + "_Sound_" + poolIndex;
        }

        protected static string GetSilverlightVideoName(string silverlightName)
        {
            return silverlightName + "_Video";
        }

        /// <summary>
        /// For example, the frame at index 0 gives Frame_1_Animation, the name of its storyboard.
        /// </summary>
        protected static string GetSilverlightAnimationName(MovieFrame frame)
        {
            return GetSilverlightAnimationName(GetSilverlightName(frame));
        }

        /// <summary>
        /// Gives image file names a content hash, so identical images map to the same file.
        /// </summary>
        protected static string GetHash(Image image)
        {
            return HashAlgorithmWrapper.ComputeHash(image);
        }

        /// <summary>
        /// Appends actionType:'func' and, when there is an argument, ,actionTypeArg:'arg'. Returns
        /// false without writing anything when the action resolves to no function. For example,
        /// endAction with GotoFrame to the frame at index 1 appends
        /// endAction:'GotoFrame',endActionArg:'2'.
        /// </summary>
        protected bool TryAddActionInfo(StringBuilder objectInfo, string unescapedActionString, string actionType)
        {
            string arg;
            // StringHelpers.ExtractFunction splits the name from the argument; the switch below
            // may rewrite either one.
            string func = ExtractFunction(unescapedActionString, out arg);
            if (!string.IsNullOrEmpty(func))
            {
                objectInfo.Append(actionType).Append(":'").Append(func).Append("'");
                if (!string.IsNullOrEmpty(arg))
                {
                    objectInfo.Append(",").Append(actionType).Append("Arg:'").Append(arg).Append("'");
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Splits an action into function and argument and rewrites frame and section navigation
        /// into forms the player uses. Both parts are then escaped for JavaScript. Functions not
        /// listed pass through with their argument unchanged, and any case that cannot be resolved
        /// yields null for both.
        /// </summary>
        protected string ExtractFunction(string str, out string arg)
        {
            string func = StringHelpers.ExtractFunction(str, out arg);
            switch (func)
            {
                // GotoFrame resolves its argument through the movie's frame links and replaces it
                // with the one-based frame number; for example, a link to the frame at index 4
                // becomes 5. An empty or unresolvable argument logs a warning and drops the
                // action.
                case "GotoFrame":

                    if (!string.IsNullOrEmpty(arg))
                    {
                        MovieFrame frame = mCurrentMovie.ResolveFrameLink(arg);
                        if (frame != null)
                        {
                            func = "GotoFrame";
                            int index = GetOneBasedArrayIndex(frame.FrameIndex);
                            arg = (index).ToString();
                            break;
                        }
                    }
                    LogWarning("GotoFrame action specified an invalid frame name.");
                    func = null;
                    arg = null;
                    break;
                // Section actions become Open with a path relative to the current output movie's
                // folder. GotoFirstSection takes its target from the skin compiler's first
                // section; the other section actions use the output movie list.
                case "GotoFirstSection":
                    if (mOutputMovies != null && mOutputMovies.Count > 0 &&
                        mSkinCompiler.Sections != null && mSkinCompiler.Sections.Count > 0) {
                        int currentIndex = mOutputMovies.IndexOf(mCurrentOutputMovie);
                        arg = (mSkinCompiler.Sections[0].ToRelative(mOutputMovies[currentIndex].ToFolder())).ToString();
                        func = "Open";
                        break;
                    }
                    func = null;
                    arg = null;
                    break;
                // On the last section there is no next one, so the action is dropped;
                // GotoPreviousSection does the same on the first section.
                case "GotoNextSection":
                    if (mOutputMovies != null)
                    {
                        int currentIndex = mOutputMovies.IndexOf(mCurrentOutputMovie);
                        if (currentIndex < mOutputMovies.Count - 1)
                        {
                            arg = (mOutputMovies[currentIndex + 1].ToRelative(mOutputMovies[currentIndex].ToFolder())).ToString();
                            func = "Open";
                            break;
                        }
                    }
                    func = null;
                    arg = null;
                    break;
                case "GotoPreviousSection":
                    if (mOutputMovies != null)
                    {
                        int currentIndex = mOutputMovies.IndexOf(mCurrentOutputMovie);
                        if (currentIndex > 0)
                        {
                            arg = (mOutputMovies[currentIndex - 1].ToRelative(mOutputMovies[currentIndex].ToFolder())).ToString();
                            func = "Open";
                            break;
                        }
                    }
                    func = null;
                    arg = null;
                    break;
                case "GotoLastSection":
                    if (mOutputMovies != null && mOutputMovies.Count > 0)
                    {
                        int currentIndex = mOutputMovies.IndexOf(mCurrentOutputMovie);
                        arg = (mOutputMovies[mOutputMovies.Count - 1].ToRelative(mOutputMovies[currentIndex].ToFolder())).ToString();
                        func = "Open";
                        break;
                    }
                    func = null;
                    arg = null;
                    break;
                // The section is found by name, and its child index among its XML siblings is used
                // as the index into the output movies. A missing section or an index past the end
                // of the list drops the action.
                case "GotoSection":
                    if (mProject != null)
                    {
                        XmlNode XmlSection = mProject.FindSection(arg);
                        if (XmlSection != null)
                        {
                            int targetSection = XmlNodeWrapper.GetChildIndex(XmlSection);
                            if (mOutputMovies != null && mOutputMovies.Count > 0 && targetSection < mOutputMovies.Count)
                            {
                                int currentIndex = mOutputMovies.IndexOf(mCurrentOutputMovie);
                                arg = (mOutputMovies[targetSection].ToRelative(mOutputMovies[currentIndex].ToFolder())).ToString();
                                func = "Open";
                                break;
                            }
                        }
                    }
                    func = null;
                    arg = null;
                    break;
                case "Invalid Action":
                    func = null;
                    arg = null;
                    break;
            }

            // Escaping happens after the switch, so rewritten paths and frame numbers are escaped
            // too.
            if (func != null)
            {
                func = StringHelpers.EscapeToJavascriptString(func);
            }
            if (arg != null)
            {
                arg = StringHelpers.EscapeToJavascriptString(arg);
            }

            return func;
        }

        /// <summary>
        /// Serialises the XAML without indentation into memory, then writes a script that calls
        /// CMCXmlParser._FilePathToXmlStringMap.Add. The key is the file name without extension,
        /// and the value is the XAML as a concatenation of quoted, escaped lines; for example,
        /// Frame_1.js holds Add( 'Frame_1', 'line1' + 'line2' ); with one quoted string per line
        /// read.
        /// </summary>
        private static void SaveXamlFileAsJavaScript(XmlDocument xmlDoc, IUrl javaScriptFile)
        {
            using (MemoryStream xmlStream = new MemoryStream())
            {
                using (StreamWriter sw = new StreamWriter(xmlStream, Encoding.UTF8))
                {
                    XmlWriterSettings settings = new XmlWriterSettings();
                    // Settings for the XmlWriter created around the custom writer: no indentation,
                    // no attribute line breaks, UTF-8.
                    settings.NewLineOnAttributes = false;
                    settings.Indent = false;
                    settings.Encoding = Encoding.UTF8;
                    using (CustomXmlWriter writer = new CustomXmlWriter(sw))
                    {
                        writer.Formatting = Formatting.None;
                        using (XmlWriter xw = XmlWriter.Create(writer, settings))
                        {
                            // Write everything to the stream
                            if (!(xmlDoc.FirstChild is XmlDeclaration))
                            {
                                xw.WriteStartDocument();
                            }
                            xmlDoc.WriteContentTo(xw);
                            // Flushing before rewinding is required; otherwise buffered XML would
                            // be missing from what the reader sees.
                            xw.Flush();

                            xmlStream.Seek(0, SeekOrigin.Begin);
                            using (StreamReader reader = new StreamReader(xmlStream))

                            using (StreamWriter javascriptWriter = new StreamWriter(javaScriptFile.ToFileSystemPath()))
                            {
                                // write js 
                                javascriptWriter.WriteLine("CMCXmlParser._FilePathToXmlStringMap.Add(");
                                // The key is the script file's name without extension, e.g.
                                // Frame_1.
                                javascriptWriter.WriteLine("\t'{0}',", javaScriptFile.NameWithoutExtension);

                                string lineRead = null;
                                // Every line except the last is followed by " +", so the strings
                                // join into one JavaScript expression. EndOfStream is checked
                                // after each read, so it is true only after the last line.
                                while ((lineRead = reader.ReadLine()) != null)
                                {
                                    javascriptWriter.Write("\t'{0}'", StringHelpers.EscapeToJavascriptString(lineRead));
                                    if (!reader.EndOfStream)
                                    {
                                        javascriptWriter.Write(" +");
                                    }
                                    javascriptWriter.WriteLine();
                                }
                                javascriptWriter.WriteLine(");");
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Copies or converts a sound into the sound folder and returns its path relative to the
        /// root XAML folder. Returns null when the source can't be resolved, doesn't exist, has an
        /// unsupported type, or fails to convert; callers then simply omit the sound.
        /// </summary>
        protected IUrl AddSound(string source)
        {
            IUrl resolvedSource = MoviePlayerKit.SoundPlayer.ResolveSoundUrl(source);

            if (resolvedSource == null)
            {
                return null;
            }

            if (resolvedSource.Scheme == "movie")
            {
                // movie: URLs are first mapped to a playable file by the movie's sound manager.
                resolvedSource = mMovie.SoundManager.GetPlayUrl(resolvedSource);
            }

            if (!resolvedSource.DoesFileExist())
            {
                LogWarning("Sound effect skipped: file not found: {0}", resolvedSource.ToUIString());
                return null;
            }

            // Create our sound folder if it's not there.
            if (!mSoundDataFolder.DoesDirectoryExist())
            {
                // Created on first use, so movies without sound get no Sounds folder.
                FileSystem.Shared.CreateDirectory(mSoundDataFolder);
            }

            if (resolvedSource.HasExtensionIn("wma"))
            {
                // WMA files are copied unchanged under a name built from the hash code of the
                // source path, so the same source is copied once and reused.
                string soundFileName = "sound" + resolvedSource.ToFileSystemPath().GetHashCode() + '.' + resolvedSource.Extension;
                IUrl soundFile = mSoundDataFolder.AddFile(soundFileName);
                if (!soundFile.DoesFileExist())
                {
                    FileSystem.Shared.CopyFile(resolvedSource, soundFile);
                }

                // return relative sound file path
                return soundFile.ToRelative(mInitialXamlFileUrl.ToFolder());
            }

            // Silverlight 2 accepts only 44100Hz MP3's
            if (resolvedSource.HasExtensionIn("mp3;wav"))
            {
                // MP3 and WAV sources both end up as .mp3 files named from the source path's hash
                // code. An existing file is reused without converting again.
                string soundFileName = "sound" + resolvedSource.ToFileSystemPath().GetHashCode() + ".mp3";
                IUrl soundFile = mSoundDataFolder.AddFile(soundFileName);

                if (!soundFile.DoesFileExist())
                {
                    if (SoundFile.Mp3CodecMissing)
                    {
                        LogWarning(SharedStrings.MP3CodecNeeded, "Silverlight", "http://www.vendor.example/downloads/mimiccodec.aspx");
                        return null;
                    }

                    bool success = false;
                    // Conversion loads the source and exports it at 44100 Hz, and counts as done
                    // only if the target file then exists. An AudioException skips the sound with
                    // a warning; any other exception falls back to copying the source under the
                    // .mp3 name.
                    try
                    {
                        SoundFile sound = new SoundFile();
                        sound.Load(resolvedSource);
                        sound.Export(soundFile, 44100, 10);
                        success = soundFile.DoesFileExist();
                    } catch (Dalretro.Audio.AudioException)
                    {
                        // probably Mp3Acm is not installed or we cant decode mp3 or need to be downsampled to 44.1BK
                        LogWarning("Sound skipped. Please convert sound to 44100Hz MP3 format: {0}", resolvedSource.ToUIString());
                        return null;
                    } catch
                    {
                        // otherwise, try to blindly copy file, if extension is mp3
                        success = FileSystem.Shared.TryCopyFile(resolvedSource, soundFile);
                    }

                    if (!success)
                    {
                        LogWarning("Sound skipped: WAV to MP3 conversion failed: {0}", resolvedSource.ToUIString());
                        return null;
                    }
                }

                // return relative xap sound file path
                return soundFile.ToRelative(mInitialXamlFileUrl.ToFolder());
            }

            // Any other extension gives null without a warning.
            return null;
        }

        /// <summary>
        /// Adds a non-autoplaying MediaElement named after the container plus _Sound when the
        /// shape's sound effect is enabled and resolves. Cursor ovals default to enabled with a
        /// built-in click sound; other shapes default to disabled and need an explicit SoundEffect.
        /// </summary>
        protected void GenerateShapeSound(XamlXmlNodeWrapper shapeCanvas, MoviePlayerKit.Shape sourceShape)
        {
            bool defaultValue;
            if (sourceShape is CursorOvalShape)
            {
                defaultValue = true;
            } else
            {
                defaultValue = false;
            }

            bool enabled = sourceShape.GetStylePropertyBool("EnableSoundEffect", defaultValue);
            IUrl sound = null;

            if (enabled)
            {
                if (sourceShape is CursorOvalShape)
                {
                    // Cursor ovals fall back to system:MiscSingleClick.mp3 when no SoundEffect is
                    // set.
                    sound = AddSound(sourceShape.GetStyleProperty("SoundEffect", "system:MiscSingleClick.mp3"));
                } else
                {
                    string soundToPlay = sourceShape.GetStyleProperty("SoundEffect", null);
                    if (!String.IsNullOrEmpty(soundToPlay))
                    {
                        sound = AddSound(soundToPlay);
                    }
                }
            }

            if (sound != null)
            {
                XamlXmlNodeWrapper soundNode = shapeCanvas.AddChild("MediaElement");
                // For example, Frame_1_Shape_3_Sound.
                soundNode.Name = GetSilverlightSoundName(shapeCanvas.Name);
                soundNode.AutoPlay = false;
                soundNode.Source = sound.ToString();
                AddFileForLoading(soundNode.Source);
                bool loopSoundEffect = sourceShape.GetStylePropertyBool("LoopSoundEffect", false);
                
                // Looping sounds restart through FMimicReplayMediaElement. Other non-cursor sounds
                // report their end through FMimicOnObjectSoundEnded, and non-looping cursor sounds
                // get no end handler.
                if (loopSoundEffect)
                {
                    soundNode.MediaEnded = "FMimicReplayMediaElement";
                }
                else if (!(sourceShape is CursorOvalShape))
                {
                    soundNode.MediaEnded = "FMimicOnObjectSoundEnded";
                }
            }
        }

        /// <summary>
        /// A sound object becomes a MediaElement on the frame canvas plus a zero-length storyboard
        /// in the frame storyboard. Its Completed handler, FMimicOnSoundObjectBegin, fires at the
        /// sound's start time, so the storyboard works as a timer. Sounds that can't be resolved
        /// add nothing.
        /// </summary>
        private void GenerateSoundObjectStoryboard(XamlXmlNodeWrapper frameContainerCanvas, XamlXmlNodeWrapper frameStoryboard, SoundObject sound)
        {
            IUrl resolvedSourceUrl = AddSound(sound.ShortPath);
            if (resolvedSourceUrl == null)
            {
                return;
            }
            
            XamlXmlNodeWrapper soundNode = frameContainerCanvas.AddChild("MediaElement");
            // Named from the frame canvas, not a shape, e.g. Frame_2_SoundObject_ followed by the
            // child index; the timer storyboard adds _Animation to that name.
            soundNode.Name = GetSilverlightSoundObjectName(frameContainerCanvas.Name, sound.GetChildIndex());
            soundNode.AutoPlay = false;
            soundNode.Source = resolvedSourceUrl.ToString();
            soundNode.MediaEnded = "FMimicOnObjectSoundEnded";
            AddFileForLoading(soundNode.Source);

            XamlXmlNodeWrapper soundStoryboard = frameStoryboard.AddChild("Storyboard");
            soundStoryboard.Name = GetSilverlightAnimationName(soundNode.Name);
            // Start times below 50 ms are raised to 50; for example, 0 becomes 50 while 1200 stays
            // 1200.
            soundStoryboard.BeginTimeMS = Math.Max(sound.StartTimeMS, 50);
            soundStoryboard.DurationMS = 0;
            soundStoryboard.Completed = "FMimicOnSoundObjectBegin";
        }

        /// <summary>
        /// When enabled and resolvable, the frame sound is a MediaElement named Frame_n_Sound on
        /// the frame canvas. It restarts itself only when the frame's LoopSoundEffect attribute is
        /// true.
        /// </summary>
        protected void GenerateFrameSound(XamlXmlNodeWrapper frameCanvas, MovieFrame frame)
        {
            if (frame.EnableSoundEffect)
            {
                IUrl resolvedSourceUrl = AddSound(frame.SoundEffect);

                if (resolvedSourceUrl != null)
                {
                    XamlXmlNodeWrapper soundNode = frameCanvas.AddChild("MediaElement");
                    soundNode.Name = GetSilverlightSoundName(CurrentFrameName);
                    soundNode.AutoPlay = false;
                    soundNode.Source = resolvedSourceUrl.ToString();
                    AddFileForLoading(soundNode.Source);
                    bool loopSoundEffect = XmlNodeWrapper.GetAttributeBool(frame.Root, "LoopSoundEffect", false);

                    if (loopSoundEffect)
                    {
                        soundNode.MediaEnded = "FMimicReplayMediaElement";
                    }
                }
            }
        }

        /// <summary>
        /// Follows the same pattern for the movie: attributes come from the movie root, and the
        /// element goes on the root canvas named Sound. Because mCurrentFrame is null at this
        /// point, its file goes into download slot 0.
        /// </summary>
        protected void GenerateMovieSound(XamlXmlNodeWrapper movieCanvas, Movie movie)
        {
            bool enabled = XmlNodeWrapper.GetAttributeBool(
                movie.Root, "EnableSoundEffect", false);

            if (enabled)
            {
                IUrl sourceValue = AddSound(
                    XmlNodeWrapper.GetAttributeString(movie.Root, "SoundEffect", null));

                if (sourceValue != null)
                {
                    XamlXmlNodeWrapper soundNode = movieCanvas.AddChild("MediaElement");
                    soundNode.Name = GetSilverlightSoundName();
                    soundNode.AutoPlay = false;
                    soundNode.Source = sourceValue.ToString();
                    AddFileForLoading(soundNode.Source);
                    bool loopSoundEffect = XmlNodeWrapper.GetAttributeBool(movie.Root, "LoopSoundEffect", false);

                    if (loopSoundEffect)
                    {
                        soundNode.MediaEnded = "FMimicReplayMediaElement";
                    }
                }
            }
        }

        /// <summary>
        /// Converts absolute text bounds into the coordinates of a canvas at (offsetX, offsetY) and
        /// shrinks them by the border on each side. For example, bounds (110, 60, 80, 20), offset
        /// (100, 50) and border 2 give (12, 12, 76, 16).
        /// </summary>
        public static RectangleF GetRelativeTextBounds(RectangleF absoluteTextBounds,
            double offsetX, double offsetY, float borderWidth)
        {            
            RectangleF textBounds = absoluteTextBounds;
            textBounds.X -= (float) (offsetX - borderWidth);
            textBounds.Y -= (float) (offsetY - borderWidth);
            textBounds.Width -= borderWidth * 2;
            textBounds.Height -= borderWidth * 2;

            return textBounds;
        }

        protected void GenerateTextAsImage(XamlXmlNodeWrapper parentCanvas, RectangleF textBounds, MoviePlayerKit.Shape sourceShape)
        {
            GenerateTextAsImage(parentCanvas, textBounds, sourceShape, CellState.Normal);
        }

        /// <summary>
        /// Renders the shape's text to a bitmap, clears the background colour, saves it as a PNG
        /// named by hash and adds an Image at the text bounds. Rotated shapes rotate the image
        /// about the centre of the bounds. Empty text adds nothing, and the bitmap is disposed even
        /// when rendering or saving throws.
        /// </summary>
        protected void GenerateTextAsImage(XamlXmlNodeWrapper parentCanvas, RectangleF textBounds,
            MoviePlayerKit.Shape sourceShape, CellState state)
        {
            if (string.IsNullOrEmpty(sourceShape.Text))
            {
                return;
            }

            Bitmap textImage = null;

            double left = textBounds.X;
            double top = textBounds.Y;
            // A transparent style background must be replaced, because the text is drawn on an
            // opaque colour that is keyed out afterwards.
            Color backgroundColor = sourceShape.Style.BackgroundColor;

            try
            {
                // Rich text with local formatting is drawn first by the shape's XAML renderer and,
                // if that gives no bitmap, by CustomRichTextBox at the bounds size. Only this
                // branch applies the style's vertical alignment.
                if (sourceShape.HasRtf && sourceShape.RtfHasLocalFormatting)
                {
                    if (backgroundColor.A == 0)
                    {
                        // use a unique background color not used in text
                        backgroundColor = Color.FromArgb(128, 128, 127);
                    }

                    Size textBoundsSize = new Size(
                        (int)Math.Round(textBounds.Width),
                        (int)Math.Round(textBounds.Height));

                    textImage = sourceShape.TryCreateXamlRenderedTextBitmap(state);

                    if (textImage == null)
                    {
                        textImage = CustomRichTextBox.CreateBitmap(
                            sourceShape.Text, textBoundsSize, backgroundColor);
                    }

                    // vertical align
                    if (sourceShape.Style.VerticalAlign == StringAlignment.Far)
                    {
                        // For example, bounds 40 high and an image 30 high move the image down 10
                        // for Far and 5 for Center.
                        top += textBounds.Height - textImage.Height;
                    }
                    else if (sourceShape.Style.VerticalAlign == StringAlignment.Center)
                    {
                        top += (textBounds.Height - textImage.Height) / 2;
                    }
                }
                else
                {
                    // The key colour must differ from the text: white normally, GhostWhite when
                    // the text itself is white, so clearing the background doesn't erase the text.
                    if (backgroundColor.A == 0)
                    {
                        Color textColor = sourceShape.Style.Color;
                        if (textColor.ToArgb() == Color.White.ToArgb())
                        {
                            backgroundColor = Color.GhostWhite;
                        }
                        else
                        {
                            backgroundColor = Color.White;
                        }
                    }

                    // SingleBitPerPixelGridFit draws without anti-aliasing, so every pixel is
                    // either the text colour or exactly the background, which MakeTransparent can
                    // then clear.
                    textImage = sourceShape.CreateTextBitmap
                        (
                            backgroundColor,
                            state,
                            false,
                            TextRenderingHint.SingleBitPerPixelGridFit
                        );
                }

                // Make the background color transparent.
                textImage.MakeTransparent(backgroundColor);

                // Save our text image to the data folder.
                IUrl textImageFile = mImageDataFolder.AddFile(
                    "text" + GetHash(textImage) + ".png");

                // Identical text images share one file, written only when it is absent.
                if (!textImageFile.DoesFileExist())
                {
                    textImage.Save(textImageFile.ToFileSystemPath(), ImageFormat.Png);
                }

                // Add our text to our Canvas.
                XamlXmlNodeWrapper textNode = parentCanvas.AddChild("Image");

                // Build our node for our image.
                if (sourceShape.SupportsRotation && sourceShape.Rotation != 0)
                {
                    XamlXmlNodeWrapper renderTransform = textNode.AddChild("Image.RenderTransform");
                    XamlXmlNodeWrapper rotateTransform = renderTransform.AddChild("RotateTransform");
                    rotateTransform.Angle = sourceShape.Rotation;
                    rotateTransform.CenterX = textBounds.Width / 2;
                    rotateTransform.CenterY = textBounds.Height / 2;
                }

                // Specify relative path to our current xaml file.
                IUrl relative = textImageFile.ToRelative(mInitialXamlFileUrl.ToFolder());

                textNode.Source = relative.ToString();
                AddFileForLoading(textNode.Source);

                // If our text is too big, make sure to center it.
                if (textBounds.Width < textImage.Width)
                {
                    // A bitmap larger than the bounds is centred on them; for example, bounds 80
                    // wide and an image 100 wide move it left by 10.
                    left -= (textImage.Width - textBounds.Width) / 2.0;
                }
                if (textBounds.Height < textImage.Height)
                {
                    top -= (textImage.Height - textBounds.Height) / 2.0;
                }

                // Set our text image's position.
                textNode.SetPosition(left, top);
            }
            finally
            {
                if (textImage != null)
                {
                    textImage.Dispose();
                }
            }
        }

        protected XamlXmlNodeWrapper GenerateText(XamlXmlNodeWrapper parentCanvas, RectangleF textBounds, MoviePlayerKit.Shape sourceShape)
        {
            return GenerateText(parentCanvas, textBounds, sourceShape, CellState.Normal);
        }

        /// <summary>
        /// Adds live text elements. Rich text with local formatting goes through TryAddRtfToXaml,
        /// is placed at the bounds, and the method returns null; plain text returns whatever
        /// TryAddTextToXaml gives back.
        /// </summary>
        protected XamlXmlNodeWrapper GenerateText(XamlXmlNodeWrapper parentCanvas, RectangleF textBounds,
            MoviePlayerKit.Shape sourceShape, CellState state)
        {
            if (sourceShape.HasRtf && sourceShape.RtfHasLocalFormatting)
            {
                XamlXmlNodeWrapper blockNode = sourceShape.TryAddRtfToXaml(parentCanvas);
                if (blockNode != null)
                {
                    blockNode.SetPosition(textBounds.X, textBounds.Y);
                    blockNode.SetSize(textBounds.Width, textBounds.Height);
                }
                return null;
            }
            
            return sourceShape.TryAddTextToXaml(parentCanvas, state);
        }

        /// <summary>
        /// Builds the comma-separated key:value text stored in a shape container's Tag for the
        /// player script, e.g. type:'ButtonShape',action:'GotoFrame',actionArg:'3',callouts:[4,5].
        /// The type is the shape's runtime class name; further keys appear only when they apply.
        /// </summary>
        protected string GetJsonShapeInfo(MoviePlayerKit.Shape shape)
        {
            StringBuilder shapeInfo = new StringBuilder();
            shapeInfo.Append("type:'").Append(shape.GetType().Name).Append("'");
            
            string action = shape.GetSourceAttributeString("Action", "");                
            if (!String.IsNullOrEmpty(action))
            {
                // The comma goes in first and is removed again if the action doesn't resolve, so
                // the text never ends with a dangling comma.
                shapeInfo.Append(',');
                if (!TryAddActionInfo(shapeInfo, action, "action"))
                {
                    shapeInfo.Remove(shapeInfo.Length - 1, 1);
                }
            }

            string endAction = shape.GetSourceAttributeString("EndAction", "");
            if (!String.IsNullOrEmpty(endAction))
            {
                shapeInfo.Append(',');
                if (!TryAddActionInfo(shapeInfo, endAction, "endAction"))
                {
                    shapeInfo.Remove(shapeInfo.Length - 1, 1);
                }
            }

            string failureAction = shape.GetSourceAttributeString("FailureAction", "");
            if (!String.IsNullOrEmpty(failureAction))
            {
                shapeInfo.Append(',');
                if (!TryAddActionInfo(shapeInfo, failureAction, "failureAction"))
                {
                    shapeInfo.Remove(shapeInfo.Length - 1, 1);
                }
            }

            bool actionOnDoubleClick = shape.GetSourceAttributeBool("ActionOnDoubleClick", false);
            if (actionOnDoubleClick)
            {
                shapeInfo.Append(",actOnDblClick:true");
            }

            // Cursor lists are added when any of the three actions is StartCursor. The comparison
            // uses the raw attribute text, not the resolved function.
            if (action == "StartCursor" || endAction == "StartCursor" || failureAction == "StartCursor")
            {
                AddAssociatedCursorsInfo(shapeInfo, shape);
            }

            // Input lists are added for Accept actions on shapes other than input boxes.
            if (!(shape is InputBoxShape))
            {
                if (action == "Accept" || endAction == "Accept")
                {
                    AddAssociatedInputsInfo(shapeInfo, shape);
                }
            }

            // Callouts are added for every shape that has rollover shapes.
            AddAssociatedCalloutsInfo(shapeInfo, shape);

            // If it's a Typing box, we need to grab some info for scripting
            if (shape is TypingBoxShape)
            {
                AddTypingBoxInfo(shapeInfo, shape as TypingBoxShape);
            } else if (shape is InputBoxShape)
            {
                AddInputBoxInfo(shapeInfo, shape as InputBoxShape);
            }

            return shapeInfo.ToString();
        }

        /// <summary>
        /// Appends the escaped typed text and its duration in ms, reading StartTime and EndTime as
        /// fractions of the frame length (defaults 0 and 1). For example, 0.25 and 0.75 in a 4000
        /// ms frame give 1000 and 3000, a duration of 2000. Nothing is added when TypedText is
        /// empty.
        /// </summary>
        protected void AddTypingBoxInfo(StringBuilder shapeInfo, TypingBoxShape shape)
        {
            string typedText = shape.GetSourceAttributeString("TypedText", "");
            if (!string.IsNullOrEmpty(typedText))
            {
                shapeInfo.Append(",typedText:'");
                shapeInfo.Append(StringHelpers.EscapeToJavascriptString(typedText));
                shapeInfo.Append("',duration:");
                double startTime = shape.GetSourceAttributeDouble("StartTime", 0);
                double endTime = shape.GetSourceAttributeDouble("EndTime", 1);
                // Casting truncates; for example, 0.3333 × 1000 gives 333.
                int startTicks = (int) (startTime * shape.FrameTimeLength);
                int endTicks =  (int) (endTime * shape.FrameTimeLength);
                shapeInfo.Append(endTicks - startTicks);
            }
        }

        /// <summary>
        /// Always appends attempts, as 'infinite' or the count. Then come entries as escaped,
        /// quoted strings when there are any, followed by the success, failure and hint shape
        /// indexes, e.g. attempts:3,entries:['yes','y'],hints:[6].
        /// </summary>
        protected void AddInputBoxInfo(StringBuilder shapeInfo, InputBoxShape shape)
        {
            shapeInfo.Append(",attempts:");
            if (shape.InputAttemptInfinite)
            {
                shapeInfo.Append("'infinite'");
            } else
            {
                shapeInfo.Append(shape.InputAttemptCount);
            }

            if (shape.Entries.Count > 0)
            {
                StringBuilder entries = new StringBuilder();
                for (int i = 0; i < shape.Entries.Count; i++)
                {
                    if (i != 0)
                    {
                        entries.Append(',');
                    }
                    entries.Append("'");
                    entries.Append(StringHelpers.EscapeToJavascriptString(shape.Entries[i]));
                    entries.Append("'");
                }
                shapeInfo.Append(",entries:[");
                shapeInfo.Append(entries);
                shapeInfo.Append("]");
            }

            AddAssociatedSuccessShapesInfo(shapeInfo, shape);
            AddAssociatedFailureShapesInfo(shapeInfo, shape);
            AddAssociatedHintsInfo(shapeInfo, shape);
        }

        /// <summary>
        /// Appends cursors:[...] with the child index of each cursor shape in the shape's
        /// collection, or nothing when there are none. The other AddAssociated methods below follow
        /// the same pattern with their own key.
        /// </summary>
        protected void AddAssociatedCursorsInfo(StringBuilder shapeInfo, MoviePlayerKit.Shape shape) {
            IList<CursorOvalShape> cursorShapes = shape.Shapes.CollectCursorShapes();

            if (cursorShapes.Count <= 0) {
                return;
            }
            
            StringBuilder cursors = new StringBuilder();
            for (int i = 0; i < cursorShapes.Count; i++)
            {
                if (i != 0)
                {
                    cursors.Append(',');
                }

                cursors.Append(cursorShapes[i].ChildIndex);
            }
            shapeInfo.Append(",cursors:[");
            shapeInfo.Append(cursors);
            shapeInfo.Append("]");
        }

        protected void AddAssociatedInputsInfo(StringBuilder shapeInfo, MoviePlayerKit.Shape shape) {
            IList<InputBoxShape> inputShapes = shape.Shapes.CollectInputBoxShapes();

            if (inputShapes.Count <= 0) {
                return;
            }
            
            StringBuilder inputs = new StringBuilder();
            for (int i = 0; i < inputShapes.Count; i++)
            {
                if (i != 0)
                {
                    inputs.Append(',');
                }

                inputs.Append(inputShapes[i].ChildIndex);
            }
            shapeInfo.Append(",inputs:[");
            shapeInfo.Append(inputs);
            shapeInfo.Append("]");
        }

        /// <summary>
        /// Callout indexes come from the shape's rollover shapes, the same list GenerateShape
        /// checks before attaching hover handlers.
        /// </summary>
        protected void AddAssociatedCalloutsInfo(StringBuilder shapeInfo, MoviePlayerKit.Shape shape)
        {
            IList<MoviePlayerKit.Shape> rolloverShapes = shape.GetRolloverShapes();
            
            if (rolloverShapes.Count <= 0) {
                return;
            }

            StringBuilder callOuts = new StringBuilder();
            for (int i = 0; i < rolloverShapes.Count; i++)
            {
                if (i != 0)
                {
                    callOuts.Append(',');
                }

                callOuts.Append(rolloverShapes[i].ChildIndex);
            }
            shapeInfo.Append(",callouts:[");
            shapeInfo.Append(callOuts);
            shapeInfo.Append("]");
        }

        protected void AddAssociatedSuccessShapesInfo(StringBuilder shapeInfo, InputBoxShape shape)
        {
            IList<InputSuccessCaptionBubbleShape> rolloverSuccessShapes = shape.GetSuccessShapes();

            if (rolloverSuccessShapes.Count <= 0) {
                return;
            }

            StringBuilder successes = new StringBuilder();
            for (int i = 0; i < rolloverSuccessShapes.Count; i++)
            {
                if (i != 0)
                {
                    successes.Append(',');
                }

                successes.Append(rolloverSuccessShapes[i].ChildIndex);
            }
            shapeInfo.Append(",successes:[");
            shapeInfo.Append(successes);
            shapeInfo.Append("]");
        }

        protected void AddAssociatedFailureShapesInfo(StringBuilder shapeInfo, InputBoxShape shape)
        {
            IList<InputFailureCaptionBubbleShape> rolloverFailureShapes = shape.GetFailureShapes();

            if (rolloverFailureShapes.Count <= 0) {
                return;
            }

            StringBuilder failures = new StringBuilder();
            for (int i = 0; i < rolloverFailureShapes.Count; i++)
            {
                if (i != 0)
                {
                    failures.Append(',');
                }

                failures.Append(rolloverFailureShapes[i].ChildIndex);
            }
            shapeInfo.Append(",failures:[");
            shapeInfo.Append(failures);
            shapeInfo.Append("]");
        }

        protected void AddAssociatedHintsInfo(StringBuilder shapeInfo, InputBoxShape shape)
        {
            IList<InputHintCaptionBubbleShape> rolloverHintShapes = shape.GetHintShapes();

            if (rolloverHintShapes.Count <= 0) {
                return;
            }

            StringBuilder hints = new StringBuilder();
            for (int i = 0; i < rolloverHintShapes.Count; i++)
            {
                if (i != 0)
                {
                    hints.Append(',');
                }

                hints.Append(rolloverHintShapes[i].ChildIndex);
            }
            shapeInfo.Append(",hints:[");
            shapeInfo.Append(hints);
            shapeInfo.Append("]");
        }

        /// <summary>
        /// Hover and pressed variants use that state's background type and colours, but the shape's
        /// normal transparency.
        /// </summary>
        public static void SetHoverOpacityAndFill(XamlXmlNodeWrapper xamlObject, Style shapeStyle)
        {
            SetOpacityAndFill(xamlObject, 
                              shapeStyle.Transparency,
                              shapeStyle.HoverBackgroundType,
                              shapeStyle.HoverBackgroundColor,
                              shapeStyle.HoverBackgroundColorAlt);
        }

        public static void SetPressedOpacityAndFill(XamlXmlNodeWrapper xamlObject, Style shapeStyle)
        {
            SetOpacityAndFill(xamlObject,
                              shapeStyle.Transparency,
                              shapeStyle.PressedBackgroundType,
                              shapeStyle.PressedBackgroundColor,
                              shapeStyle.PressedBackgroundColorAlt);
        }

        public static void SetOpacityAndFill(XamlXmlNodeWrapper xamlObject, Style shapeStyle)
        {
            SetOpacityAndFill(xamlObject,
                              shapeStyle.Transparency,
                              shapeStyle.BackgroundType,
                              shapeStyle.BackgroundColor,
                              shapeStyle.BackgroundColorAlt);
        }

        /// <summary>
        /// Solid backgrounds become a colour with opacity. The listed gradient types become a
        /// two-stop LinearGradientBrush from backgroundColor at 0 to backgroundColorAlt at 1, with
        /// start and end points in the element's 0-1 box. Vertical runs top to bottom, Vertical2
        /// bottom to top, Horizontal left to right, Horizontal2 right to left, Diagonal top-left to
        /// bottom-right, and Diagonal2 bottom-left to top-right.
        /// </summary>
        public static void SetOpacityAndFill(XamlXmlNodeWrapper xamlObject, float transparency, BackgroundType backgroundType, Color backgroundColor, Color backgroundColorAlt)
        {
            Point startPocks = new Point(0, 0);
            Point endPocks = new Point(0, 0);

            switch (backgroundType)
            {
                case BackgroundType.SolidColor:
                    xamlObject.SetOpacityAndColor((1 - transparency), backgroundColor);
                    return;

                case BackgroundType.Vertical:
                    endPocks.Y = 1;
                    break;

                case BackgroundType.Vertical2:
                    startPocks.Y = 1;
                    break;

                case BackgroundType.Horizontal:
                    endPocks.X = 1;
                    break;

                case BackgroundType.Horizontal2:
                    startPocks.X = 1;
                    break;

                case BackgroundType.Diagonal:
                    endPocks.X = 1;
                    endPocks.Y = 1;
                    break;

                case BackgroundType.Diagonal2:
                    startPocks.Y = 1;
                    endPocks.X = 1;
                    break;
            }

            // For gradients the opacity is set on the element itself, whereas solid colours go
            // through SetOpacityAndColor.
            xamlObject.Opacity = (1 - transparency);

            // The property element is named after the node, e.g. Rectangle.Fill or Polygon.Fill.
            XamlXmlNodeWrapper fill = xamlObject.AddChild(xamlObject.Node.LocalName + ".Fill");
            XamlXmlNodeWrapper gradient = fill.AddChild("LinearGradientBrush");
            gradient.StartPoint = startPocks;
            gradient.EndPoint = endPocks;
            XamlXmlNodeWrapper stop = gradient.AddChild("GradientStop");
            stop.Color = backgroundColor;
            stop.Offset = 0;
            stop = gradient.AddChild("GradientStop");
            stop.Color = backgroundColorAlt;
            stop.Offset = 1;
        }

        /// <summary>
        /// Unless the frame has both a composite image and an animation, the frame canvas gets a
        /// white background and a full-size rectangle filled from the frame's background shape
        /// style.
        /// </summary>
        protected void GenerateFrameBackgroundColors(XamlXmlNodeWrapper frameContainerCanvas, MovieFrame frame)
        {
            // The frame index doubles as the index into the source movie's normal frames.
            MimicFrameFile file = mMovie.NormalFrames[frame.FrameIndex];
            if (!mCompositeImageMap.ContainsKey(file) || !file.HasAnimation)
            {
                frameContainerCanvas.Background = Color.White;

                // we'll add frame background shape to the top-most container rather than background container
                // because a precomputed frame could change the colors of the shape, but NOT the colors of the
                // frame's background; like if you have a shape whose hover colors make it transparent:
                //
                // if we add the frame's background shape to the lower background canvas, then hover will affect the
                // frame background because hover colors were specified
                //                
                // if however, we add the frame's background shape to the top-most canvas, then a frame with a bitmap
                // overlay will NOT have its colors affected by user hover
                
                XamlXmlNodeWrapper background = frameContainerCanvas.AddChild("Rectangle");
                background.SetSize(mCurrentMovie.OuterWidth, mCurrentMovie.OuterHeight);
                SetOpacityAndFill(background, frame.BackgroundShape.Style);
            }
        }

        /// <summary>
        /// Draws the frame border inside the frame canvas, whose size must already be set. The
        /// width comes only from the movie's BorderWidth; style and colour come from the frame,
        /// falling back to the movie. A zero width, an empty style or none draws nothing, and an
        /// unlisted style is ignored.
        /// </summary>
        protected static void GenerateFrameBorder(
            XamlXmlNodeWrapper frameBorderCanvas, MovieFrame frame)
        {
            double frameWidth = frameBorderCanvas.Width;
            if (frameWidth <= 0)
                throw new ArgumentException(
                    "frameBorderCanvas must have a width");
            double frameHeight = frameBorderCanvas.Height;
            if (frameHeight <= 0)
                throw new ArgumentException(
                    "frameBorderCanvas must have a height");
            int borderSize = XmlNodeWrapper.GetAttributeInt(
                frame.Movie.Root, "BorderWidth", 0);
            if (borderSize <= 0)
                return;
            string border = XmlNodeWrapper.GetAttributeString(frame.Root, "Border", null)
                ?? XmlNodeWrapper.GetAttributeString(frame.Movie.Root, "Border", null);
            if (string.IsNullOrEmpty(border))
                return;
            string borderColor = XmlNodeWrapper.GetAttributeString(frame.Root, "BorderColor", null)
                ?? XmlNodeWrapper.GetAttributeString(frame.Movie.Root, "BorderColor", null);
            
            // A missing or unparsable colour becomes Color.Empty, which the drawing helpers
            // replace with black, or with fixed grays for 3D styles.
            Color color = Dialog.ParseColor(borderColor, Color.Empty);
            switch (border)
            {
                case "none":
                    break;
                case "solid":
                    GenerateFrameBorderSolid(frameBorderCanvas,
                        0, 0, frameWidth, frameHeight, borderSize, color);
                    break;
                case "dashed":
                    GenerateFrameBorderDashed(frameBorderCanvas,
                        frameWidth, frameHeight, borderSize, color, 3);
                    break;
                case "dotted":
                    GenerateFrameBorderDashed(frameBorderCanvas,
                        frameWidth, frameHeight, borderSize, color, 1);
                    break;
                case "groove":
                case "ridge":
                case "inset":
                case "outset":
                    // 3D styles split the width into two bands, so they need at least 2 pixels;
                    // thinner borders are drawn solid.
                    if (borderSize < 2)
                    {
                        GenerateFrameBorderSolid(frameBorderCanvas,
                            0, 0, frameWidth, frameHeight, borderSize, color);
                        break;
                    }
                    GenerateFrameBorder3D(frameBorderCanvas,
                        frameWidth, frameHeight, borderSize, color, border);
                    break;
                case "double":
                    // Double borders need at least 3 pixels, enough for two lines and a gap.
                    if (borderSize < 3)
                    {
                        GenerateFrameBorderSolid(frameBorderCanvas,
                            0, 0, frameWidth, frameHeight, borderSize, color);
                        break;
                    }
                    // Each line is a third of the width rounded up for widths over 4, otherwise 1.
                    // For example, width 9 gives 3-pixel lines at offsets 0 and 6 with a 3-pixel
                    // gap, and width 4 gives 1-pixel lines at offsets 0 and 3.
                    int borderSize2 = borderSize > 4 ? 
                        (int)Math.Ceiling((double)borderSize / 3) : 1;
                    GenerateFrameBorderSolid(frameBorderCanvas,
                        0, 0, frameWidth, frameHeight, borderSize2, color);
                    // The inner line is inset by borderSize - borderSize2 on every side, so its
                    // inner edge ends flush with the inner edge of the whole border.
                    GenerateFrameBorderSolid(frameBorderCanvas, borderSize - borderSize2, borderSize - borderSize2,
                        frameWidth - 2 * (borderSize - borderSize2),
                        frameHeight - 2 * (borderSize - borderSize2), borderSize2, color);
                    break;
            }
        }

        /// <summary>
        /// Four rectangles laid out like a pinwheel, so each corner is covered exactly once. For
        /// example, 100x50 with border 2 gives left (0,0,2,48), top (2,0,98,2), right (98,2,2,48)
        /// and bottom (0,48,98,2).
        /// </summary>
        protected static void GenerateFrameBorderSolid(XamlXmlNodeWrapper frameBorderCanvas,
            double frameLeft, double frameTop, double frameWidth, double frameHeight, int borderSize, Color borderColor)
        {
            if (borderColor.IsEmpty)
                borderColor = Color.Black;
            
            XamlXmlNodeWrapper left = frameBorderCanvas.AddChild("Rectangle");
            left.CanvasLeft = frameLeft;
            left.CanvasTop = frameTop;
            left.Width = borderSize;
            left.Height = frameHeight - borderSize;
            left.Fill = borderColor;
            
            XamlXmlNodeWrapper top = frameBorderCanvas.AddChild("Rectangle");
            top.CanvasLeft = frameLeft + borderSize;
            top.CanvasTop = frameTop;
            top.Width = frameWidth - borderSize;
            top.Height = borderSize; 
            top.Fill = borderColor;
            
            XamlXmlNodeWrapper right = frameBorderCanvas.AddChild("Rectangle");
            right.CanvasLeft = frameLeft + frameWidth - borderSize;
            right.CanvasTop = frameTop + borderSize;
            right.Width = borderSize;
            right.Height = frameHeight - borderSize;
            right.Fill = borderColor;
            
            XamlXmlNodeWrapper bottom = frameBorderCanvas.AddChild("Rectangle");
            bottom.CanvasLeft = frameLeft;
            bottom.CanvasTop = frameTop + frameHeight - borderSize;
            bottom.Width = frameWidth - borderSize;
            bottom.Height = borderSize;  
            bottom.Fill = borderColor;
        }

        /// <summary>
        /// Draws dashes borderSize × dashAspectRatio long, separated by gaps of borderSize; step i
        /// starts a dash when i is a multiple of ratio+1. The first loop draws the left and right
        /// edges down the height, the second the top and bottom edges along the width. The last
        /// dash is shortened so it ends at the frame edge. For example, border 2 and ratio 3 give
        /// dashes starting at 0, 8 and 16, each 6 long.
        /// </summary>
        protected static void GenerateFrameBorderDashed(XamlXmlNodeWrapper frameBorderCanvas,
            double frameWidth, double frameHeight, int borderSize, Color borderColor, int dashAspectRatio)
        {
            if (dashAspectRatio <= 0)
                throw new ArgumentOutOfRangeException(
                    "dashAspectRatio must be a positive number");
            if (borderColor.IsEmpty)
                borderColor = Color.Black;
            for (int i = 0; ; i++)
            {
                int pos = i * borderSize;
                if (pos > frameHeight)
                    break;
                // With ratio 3, steps 1 to 3 after each dash start are skipped; the dash covers
                // three steps and the fourth is the gap.
                if (i % (dashAspectRatio + 1) != 0)
                    continue;
                double len = pos + borderSize * dashAspectRatio > frameHeight ?
                    frameHeight - pos : borderSize * dashAspectRatio;
                XamlXmlNodeWrapper rect1 = frameBorderCanvas.AddChild("Rectangle");
                XamlXmlNodeWrapper rect2 = frameBorderCanvas.AddChild("Rectangle");
                // rect1 keeps the default left of 0 for the left edge, while rect2 sits against
                // the right edge.
                rect2.CanvasLeft = frameWidth - borderSize;
                rect1.CanvasTop = rect2.CanvasTop = pos;
                rect1.Width = rect2.Width = borderSize;
                rect1.Height = rect2.Height = len;
                rect1.Fill = rect2.Fill = borderColor;
            }
            for (int i = 0; ; i++)
            {
                int pos = i * borderSize;
                if (pos > frameWidth)
                    break;
                if (i % (dashAspectRatio + 1) != 0)
                    continue;
                double len = pos + borderSize * dashAspectRatio > frameWidth ?
                    frameWidth - pos : borderSize * dashAspectRatio;
                XamlXmlNodeWrapper rect1 = frameBorderCanvas.AddChild("Rectangle");
                XamlXmlNodeWrapper rect2 = frameBorderCanvas.AddChild("Rectangle");
                // rect1 stays at top 0 for the top edge, while rect2 sits against the bottom edge.
                rect2.CanvasTop = frameHeight - borderSize;
                rect1.CanvasLeft = rect2.CanvasLeft = pos;
                rect1.Width = rect2.Width = len;
                rect1.Height = rect2.Height = borderSize;
                rect1.Fill = rect2.Fill = borderColor;
            }
        }

        protected static void GenerateFrameBorder3D(XamlXmlNodeWrapper frameBorderCanvas,
            double frameWidth, double frameHeight, int borderSize, Color borderColor, string style)
        {
            // Factors passed to HLSColor.Darker for the three darker shades.
            const float lighterLowMul = 0.15f;
            const float lowMul = 0.2f;      // 20% darker
            const float lowestMul = 0.1f;   // 10% darker
            Color
                clrTop, clrRight, clrLeft, clrBottom;           
            // With no colour given, each style uses fixed system grays; otherwise the shades are
            // derived from the given colour.
            if (borderColor.IsEmpty)
            {
                switch (style)
                {
                    case "groove":
                        clrTop = Color.White;
                        clrRight = Color.DarkGray;
                        clrLeft = Color.DarkGray;
                        clrBottom = Color.White;
                        break;
                    case "ridge":
                        clrTop = Color.Gray;
                        clrRight = Color.LightGray;
                        clrLeft = Color.LightGray;
                        clrBottom = Color.Gray;
                        break;
                    case "inset":
                        clrTop = Color.Gray;
                        clrRight = Color.DarkGray;
                        clrLeft = Color.LightGray;
                        clrBottom = Color.White;
                        break;
                    case "outset":
                        clrTop = Color.LightGray;
                        clrRight = Color.White;
                        clrLeft = Color.DarkGray;
                        clrBottom = Color.Gray;
                        break;
                    default:
                        throw new ArgumentException("Unsupported border style");
                }
            }
            else
            {
                // Three darkened copies of the border colour: lowest at 0.1, lighter-low at 0.15
                // and low at 0.2.
                HLSColor hlsLowest = new HLSColor(borderColor);
                hlsLowest.Darker(lowestMul);
                Color clrLowest = hlsLowest.ToColor();
                HLSColor hlsLighterLow = new HLSColor(borderColor);
                hlsLighterLow.Darker(lighterLowMul);
                Color clrLighterLow = hlsLighterLow.ToColor();
                HLSColor hlsLow = new HLSColor(borderColor);
                hlsLow.Darker(lowMul);
                Color clrLow = hlsLow.ToColor();
                switch (style)
                {
                    case "groove":
                        clrTop = borderColor;
                        clrRight = clrLow;
                        clrLeft = clrLow;
                        clrBottom = borderColor;
                        break;
                    case "ridge":
                        clrTop = clrLighterLow;
                        clrRight = borderColor;
                        clrLeft = borderColor;
                        clrBottom = clrLow;
                        break;
                    case "inset":
                        clrTop = clrLighterLow;
                        clrRight = clrLow;
                        clrLeft = clrLowest;
                        clrBottom = borderColor;
                        break;
                    case "outset":
                        clrTop = borderColor;
                        clrRight = clrLowest;
                        clrLeft = clrLighterLow;
                        clrBottom = clrLow;
                        break;
                    default:
                        throw new ArgumentException("Unsupported border style");
                }
           }

            // Border widths also depend on style, but it is not significant
            // in Silverlight, because Silverlight uses sharp corners.

            int half = borderSize / 2;
            // The border is split into an outer band half wide and an inner band halfEx wide; for
            // example, 5 gives 2 and 3. By position, the first four rectangles form the inner
            // band: clrTop on the left and top edges, clrLeft on the right and bottom edges.
            int halfEx = borderSize - half;
            XamlXmlNodeWrapper top = frameBorderCanvas.AddChild("Rectangle");
            top.Fill = clrTop;
            top.CanvasLeft = half;
            top.CanvasTop = half;
            top.Width = halfEx;
            top.Height = frameHeight - half - borderSize;
            XamlXmlNodeWrapper right = frameBorderCanvas.AddChild("Rectangle");
            right.Fill = clrTop;
            right.CanvasLeft = borderSize;
            right.CanvasTop = half;
            right.Width = frameWidth - 2 * borderSize;
            right.Height = halfEx;
            XamlXmlNodeWrapper left = frameBorderCanvas.AddChild("Rectangle");
            left.Fill = clrLeft;
            left.CanvasLeft = frameWidth - borderSize;
            left.CanvasTop = half;
            left.Width = halfEx;
            left.Height = frameHeight - 2 * half;
            XamlXmlNodeWrapper bottom = frameBorderCanvas.AddChild("Rectangle");
            bottom.Fill = clrLeft;
            bottom.CanvasLeft = half;
            bottom.CanvasTop = frameHeight - borderSize;
            bottom.Width = frameWidth - half - borderSize;
            bottom.Height = halfEx;
            // By position, the last four rectangles form the outer band at the frame edge:
            // clrRight on the left and top edges, clrBottom on the right and bottom. They are
            // added after the inner band, so they draw over it where the two overlap.
            XamlXmlNodeWrapper topLow = frameBorderCanvas.AddChild("Rectangle");
            topLow.Fill = clrRight;
            topLow.Width = half;
            topLow.Height = frameHeight - half;
            XamlXmlNodeWrapper rightLow = frameBorderCanvas.AddChild("Rectangle");
            rightLow.Fill = clrRight;
            rightLow.CanvasLeft = half;
            rightLow.Width = frameWidth - 2 * half;
            rightLow.Height = half;
            XamlXmlNodeWrapper leftLow = frameBorderCanvas.AddChild("Rectangle");
            leftLow.Fill = clrBottom;
            leftLow.CanvasLeft = frameWidth - half;
            leftLow.Width = half;
            leftLow.Height = frameHeight;
            XamlXmlNodeWrapper bottomLow = frameBorderCanvas.AddChild("Rectangle");
            bottomLow.Fill = clrBottom;
            bottomLow.CanvasTop = frameHeight - half;
            bottomLow.Width = frameWidth - half;
            bottomLow.Height = half;
        }

        /// <summary>
        /// Adds a background canvas and fills it by priority. A video comes first, then an
        /// animation, as video or bitmap sequence depending on OutputAnimationAsVideo. Next comes
        /// the frame's own composite image, which is also stored in previousBitmapImage, and
        /// finally the previous frame's image when the frame asks to reuse it. Otherwise the canvas
        /// stays empty.
        /// </summary>
        protected void GenerateFrameBackgroundImagesAndVideo(XamlXmlNodeWrapper frameCanvas,
            MovieFrame frame, ref CompositeImage previousBitmapImage)
        {
            XamlXmlNodeWrapper backgroundCanvas = frameCanvas.AddChild("Canvas");
            MimicFrameFile frameFile = mMovie.NormalFrames[frame.FrameIndex];

            if (frameFile.HasVideo)
            {
                GenerateFrameBackgroundVideo(backgroundCanvas, CurrentFrameName, frameFile);
            }
            else if (frameFile.HasAnimation)
            {
                if (OutputAnimationAsVideo)
                {
                    GenerateFrameBackgroundVideo(backgroundCanvas, CurrentFrameName, frameFile);
                } else
                {
                    GenerateFrameBackgroundAnimationBitmaps(backgroundCanvas, CurrentFrameName, frameFile);
                }
            }
            else if (mCompositeImageMap.ContainsKey(frameFile))
            {
                // Recorded so that following frames with UsePreviousBitmap can show the same
                // image.
                previousBitmapImage = frame.CompositeImage;
                GenerateFrameBackgroundBitmap(backgroundCanvas, previousBitmapImage);
            }
            else if (frame.UsePreviousBitmap && previousBitmapImage != null)
            {
                GenerateFrameBackgroundBitmap(backgroundCanvas, previousBitmapImage);
            }
        }

        /// <summary>
        /// Writes the frame's video as Data/Videos/&lt;frame name&gt;.wmv and adds a
        /// non-autoplaying MediaElement at the inner size. It registers the file and picks Stretch
        /// from the video's nominal size.
        /// </summary>
        protected void GenerateFrameBackgroundVideo(XamlXmlNodeWrapper backgroundCanvas,
            string frameName, MimicFrameFile frameFile)
        {
            IUrl outputVideoFile = new Url(mVideoDataFolder, frameName, "wmv");
            // The video is produced before the element is built, so its size can be read below.
            SaveAnimationVideo(frameFile, outputVideoFile);
            
            XamlXmlNodeWrapper mediaNode = backgroundCanvas.AddChild("MediaElement");
            mediaNode.Name = GetSilverlightVideoName(frameName);
            mediaNode.AutoPlay = false;
            mediaNode.Width = Movie.InnerWidth;
            mediaNode.Height = Movie.InnerHeight;

            Size wmvSize = Size.Empty;

            // read wmv file to determine nominal video size
            using (WindowsMediaReader reader = new WindowsMediaReader())
            {
                // Polls the reader until it reports a video size.
                reader.Open(outputVideoFile);
                while (wmvSize.IsEmpty)
                {
                    if (reader.VideoSize.HasValue)
                    {
                        wmvSize = reader.VideoSize.Value;
                    }
                }
            }

            // set stretch attribute accordingly
            if (Movie.InnerWidth > wmvSize.Width || Movie.InnerWidth < wmvSize.Width - 5 ||
                Movie.InnerHeight > wmvSize.Height || Movie.InnerHeight < wmvSize.Height - 5)
            {
                // Stretch is None only when the video is at least the inner size and no more than
                // 5 pixels larger in each direction. For example, inner 800x600 with a 803x600
                // video gives None, while 810x600 or 790x600 gives Fill.
                mediaNode.Stretch = "Fill";
            } else
            {
                mediaNode.Stretch = "None";
            }

            {
                // Specify relative path to our current xaml file.
                IUrl relative = outputVideoFile.ToRelative(mInitialXamlFileUrl.ToFolder());
                
                mediaNode.Source = relative.ToString();
                AddFileForLoading(mediaNode.Source);
            }
        }
        /// <summary>
        /// Adds one named canvas per composite image, all hidden except the first, plus a timer
        /// storyboard whose duration is one image's share of the frame. Its Completed handler,
        /// FMimicOnFrameBackgroundUpdate, advances the images; for example, 3000 ms and 10 images
        /// give 300 ms.
        /// </summary>
        protected void GenerateFrameBackgroundAnimationBitmaps(XamlXmlNodeWrapper backgroundCanvas,
            string frameName, MimicFrameFile frameFile)
        {
            IList<CompositeImage> compositeImages = mCompositeAnimationImageMap[frameFile];
            int index = 0;

            foreach (CompositeImage image in compositeImages)
            {
                XamlXmlNodeWrapper canvas = backgroundCanvas.AddChild("Canvas");
                GenerateFrameBackgroundBitmap(canvas, image);
                // For example, Frame_2_Background_0, then _1 and so on, in image order.
                canvas.Name = GetSilverlightFrameBackgroundName(index, frameName);
                if (index != 0)
                {
                    canvas.Visible = false;
                }

                index++;
            }

            {
                XamlXmlNodeWrapper frameBackgroundResources = backgroundCanvas.Resources.AddChild("Storyboard");

                // Name our storyboard appropriately.
                frameBackgroundResources.Name = GetSilverlightFrameBackgroundTimerName(frameName);

                // Set our segment time for the storyboard to use.
                frameBackgroundResources.DurationMS = frameFile.TimeLength / (compositeImages.Count);

                // The storyboard is a resource and is not started here.
                frameBackgroundResources.Completed = "FMimicOnFrameBackgroundUpdate";
            }
        }

        /// <summary>
        /// Places the composite image's parts as Image elements in rows, left to right, wrapping
        /// when the next part would pass the inner width. On a wrap, y advances by maxHeight, which
        /// holds the height of the last part placed. For example, inner width 640 and parts 256
        /// wide give x 0 and 256, then 512+256 exceeds 640, so the third part starts a new row at x
        /// 0.
        /// </summary>
        protected void GenerateFrameBackgroundBitmap(XamlXmlNodeWrapper backgroundCanvas,
            CompositeImage compositeImage)
        {
            int currentX = 0;
            int currentY = 0;
            int maxHeight = 0;

            foreach (int part in compositeImage.Parts)
            {
                // Each part image is created only to read its size and is disposed right after.
                using (Image partImage = mCurrentMovie.CompositeImageManager.CreatePart(part))
                {
                    if (partImage.Width + currentX > mCurrentMovie.InnerWidth)
                    {
                        currentX = 0;
                        currentY = currentY + maxHeight;
                    }

                    // Append our image node.
                    XamlXmlNodeWrapper imageNode = backgroundCanvas.AddChild("Image");
                    {
                        // The file name is the part number with the composite image's extension,
                        // matching what DumpParts wrote during SaveMovie.
                        IUrl partImageFile = mImageDataFolder.AddFile(part.ToString(), compositeImage.OutputFileExtension);

                        // Specify relative path to our current xaml file.
                        IUrl relative = partImageFile.ToRelative(this.mInitialXamlFileUrl.ToFolder());
                    
                        imageNode.Source = relative.ToString();
                        AddFileForLoading(imageNode.Source);

                        // Set our image position.
                        imageNode.SetPosition(currentX, currentY);

                        currentX += partImage.Width;
                        maxHeight = partImage.Height;
                    }
                }
            }
        }

        /// <summary>
        /// Creates the frame's storyboard, named Frame_n_Animation, in the frame canvas resources
        /// and adds the entrance transition. A fade animates the frame's opacity from 0 to 1, a
        /// slide moves the frame in, and a push also slides the previous frame out. The storyboard
        /// is returned so sounds and shapes can add to it.
        /// </summary>
        protected XamlXmlNodeWrapper GenerateFrameAnimation(XamlXmlNodeWrapper frameCanvas, MovieFrame frame)
        {
            // Let's create a regular storyboard using elements from our frame.
            XamlXmlNodeWrapper resources = frameCanvas.Resources.AddChild("Storyboard");
            resources.Name = GetSilverlightAnimationName(frame);

            // Frames that aren't time-spanned are treated as if they had an input box, so they
            // also get no duration and no completion handler.
            bool hasInputBox = !frame.TimeSpanned;
            if (!hasInputBox)
            {
                foreach (MoviePlayerKit.Shape shape in frame.Shapes)
                {
                    if (shape is InputBoxShape)
                    {
                        hasInputBox = true;
                        break;
                    }
                }
            }

            // Set our time length. HOWEVER - NOTE - we can NOT call
            // sbAnimateCanvas.DurationMS when a frame has input boxes;
            // if we do, the InputBoxShape generated event handlers will
            // NOT get called properly; so, only call DurationMS when a
            // frame does NOT have an input box
            if (!hasInputBox)
            {
                // For example, a 5000 ms frame makes the storyboard end after 5000 ms and call
                // FMimicOnFrameCompleted.
                resources.DurationMS = frame.TimeLength;

                // Hook our animation completed method.
                resources.Completed = "FMimicOnFrameCompleted";
            }
            {
                // Determine our frame transition.
                FrameTransition frameTransition = frame.CreateTransition();
                {
                    if (frameTransition is FadeFrameTransition)
                    {
                        XamlXmlNodeWrapper doubleAnimation = resources.AddChild("DoubleAnimation");
                        doubleAnimation.StoryboardTargetName = GetSilverlightName(frame);
                        doubleAnimation.StoryboardTargetProperty = "Opacity";
                        doubleAnimation.DurationMS = frameTransition.DurationMS;

                        doubleAnimation.SetFromTo(0, 1);
                    }
                    else if (frameTransition is SlideFrameTransition)
                    {
                        GenerateSlideFrameTransition(resources, frame, frameTransition, false);
                    }
                    else if (frameTransition is PushFrameTransition)
                    {
                        GenerateSlideFrameTransition(resources, frame, frameTransition, false);
                        // The second call targets the previous frame with slideOut set, so that
                        // frame leaves in the same direction this frame enters from.
                        GenerateSlideFrameTransition(resources, frame.PreviousFrame, frameTransition, true);
                    }

                    return resources;
                }
            }
        }

        /// <summary>
        /// Adds one DoubleAnimation on the frame's Canvas.Left or Canvas.Top over the transition's
        /// duration. Sliding in moves from one inner width or height outside the view to 0; sliding
        /// out moves from 0 to the opposite side. For example, LeftToRight with inner width 640
        /// slides in from -640 to 0 and out from 0 to 640. An unlisted direction leaves the
        /// animation without a target property or values.
        /// </summary>
        protected void GenerateSlideFrameTransition(XamlXmlNodeWrapper frameStoryboard,
            MovieFrame frame, FrameTransition frameTransition, bool slideOut)
        {
            // Animate left and right
            XamlXmlNodeWrapper doubleAnimation = frameStoryboard.AddChild("DoubleAnimation");
            doubleAnimation.StoryboardTargetName = GetSilverlightName(frame);
            doubleAnimation.DurationMS = frameTransition.DurationMS;
            switch (frameTransition.Direction)
            {
                case "LeftToRight":
                    {
                        doubleAnimation.StoryboardTargetProperty = "(Canvas.Left)";

                        if (slideOut)
                        {
                            doubleAnimation.SetFromTo(0, mCurrentMovie.InnerWidth);
                        } else
                        {
                            doubleAnimation.SetFromTo(-mCurrentMovie.InnerWidth, 0);
                        }
                        break;
                    }
                case "RightToLeft":
                    {
                        doubleAnimation.StoryboardTargetProperty = "(Canvas.Left)";

                        if (slideOut)
                        {
                            doubleAnimation.SetFromTo(0, -mCurrentMovie.InnerWidth);
                        } else
                        {
                            doubleAnimation.SetFromTo(mCurrentMovie.InnerWidth, 0);
                        }
                        break;
                    }
                case "TopToBottom":
                    {
                        doubleAnimation.StoryboardTargetProperty = "(Canvas.Top)";

                        if (slideOut)
                        {
                            doubleAnimation.SetFromTo(0, mCurrentMovie.InnerHeight);
                        } else
                        {
                            doubleAnimation.SetFromTo(-mCurrentMovie.InnerHeight, 0);
                        }
                        break;
                    }
                case "BottomToTop":
                    {
                        doubleAnimation.StoryboardTargetProperty = "(Canvas.Top)";

                        if (slideOut)
                        {
                            doubleAnimation.SetFromTo(0, -mCurrentMovie.InnerHeight);
                        } else
                        {
                            doubleAnimation.SetFromTo(mCurrentMovie.InnerHeight, 0);
                        }
                        break;
                    }
                default:
                    {
                        break;
                    }
            }
        }
    }
}
