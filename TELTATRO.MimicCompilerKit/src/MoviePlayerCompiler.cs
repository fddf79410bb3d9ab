/*
 * Compiles mimic movies into two output forms: a movie player package and a PDF. For the player,
 * Startup builds a <name>.mcmoviesysf folder with a Data subfolder, and GetOutputMovie and
 * GetFinalUrl derive paths from it. SaveMovie then writes each movie's sounds, videos and frames,
 * can encode animated frames as WMV videos, and can compress the result in place. When a whole
 * project is compiled, GenerateFinalTarget writes an index listing every output movie. PdfCompiler
 * instead renders each normal frame as a preview bitmap on its own numbered PDF page.
 */
namespace TELTATRO.MimicCompilerKit
{
    using System;
    using System.Drawing;
    using System.IO;
    using System.Linq;
    using System.Xml;
    using TELTATRO.AppKit;
    using TELTATRO.CompressionKit;
    using TELTATRO.CoreKit;
    using TELTATRO.MimicProjectKit;
    using TELTATRO.MoviePlayerKit;
    using TELTATRO.WindowsMediaFormatKit;
    using TELTATRO.XmlKit;

    public class MoviePlayerCompiler : SingleTargetCompiler
    {
        internal MoviePlayerCompiler(MimicFile file)
            : base(file)
        {
            this.mOutputType = "mcmovie";
        }

        /// <summary>
        /// When compiling a project, writes an XML index with a TorbeTraMovieSystem root and one
        /// Section per entry in mOutputMovies, carrying its Title and Link, and replaces any file
        /// already at mFinalUrl.
        /// </summary>
        protected override void GenerateFinalTarget()
        {
            // This step is unused for movies
            if (CompilingMovie)
            {
                return;
            }

            XmlDocument file = new XmlDocument();
            file.InnerXml = "<TorbeTraMovieSystem/>";
            foreach (IUrl currentMovie in this.mOutputMovies)
            {
                XmlNode node = XmlNodeWrapper.AddChild(file.DocumentElement, "Section");
                // The link is made relative to the help system folder, which is the folder
                // GetFinalUrl places the index file in.
                IUrl url = currentMovie.ToRelative(this.mOutputHelpSystemFolder);
                XmlNodeWrapper.SetAttribute(node, "Title", currentMovie.Title);
                XmlNodeWrapper.SetAttribute(node, "Link", url.ToString());
            }

            if (this.mFinalUrl.DoesFileExist())
            {
                FileSystem.Shared.DeleteFile(this.mFinalUrl);
            }
            XmlDocumentWrapper.Save(file, this.mFinalUrl);
        }

        /// <summary>
        /// A single movie's final target is its own output movie file; a project's is an mcmoviesys
        /// file in the help system folder, named from that folder's file name.
        /// </summary>
        protected override IUrl GetFinalUrl()
        {
            if (CompilingMovie)
            {
                return this.GetOutputMovie(this.mMovie);
            }
            else
            {
                return this.mOutputHelpSystemFolder.AddFile(this.mOutputHelpSystemFolder.GetFileName(), "mcmoviesys");
            }
        }

        /// <summary>
        /// For a movie named Intro this gives Data/Intro.mcmovie in single-file mode. In multi-file
        /// mode it gives Data/Intro.mcmovief/Intro.mcmovie, so each movie gets its own folder.
        /// </summary>
        protected override IUrl GetOutputMovie(MimicMovieFile movie)
        {
            if (this.SingleFileOutput)
            {
                IUrl result = new Url(this.mOutputDataFolder, movie.SourceUrl.Name);
                result = result.ToExtension("mcmovie");
                return result;
            }
            else
            {
                IUrl result = new Url(this.mOutputDataFolder, movie.SourceUrl.Name);
                result = result.ToExtension("mcmovief");
                result = result.AddFile(movie.SourceUrl.Name);
                result = result.ToExtension("mcmovie");
                return result;
            }
        }

        protected override void SaveMovie(MimicMovieFile movie, TELTATRO.MoviePlayerKit.Movie outmovie)
        {
            IUrl url = this.GetOutputMovie(movie);
            // Resources go into a Data folder beside the movie file; in multi-file mode that is
            // inside the movie's own .mcmovief folder.
            IUrl res = url.ToFolder().AddFolder("Data");
            // In single-file mode the folder is not created here, but res is still passed along
            // with the flag to every AppendXml and Save call.
            if (!this.SingleFileOutput)
            {
                FileSystem.Shared.CreateDirectory(res);
            }
            // Only the user sounds that CollectUsedUserSounds reports are appended.
            movie.SoundManager.AppendXml(outmovie.Root, movie.CollectUsedUserSounds(), this.SingleFileOutput, res);
            movie.VideoManager.AppendXml(outmovie.Root, this.SingleFileOutput, res);

            foreach (MimicFrameFile frame in movie.NormalFrames)
            {
                // Blur-inside shapes are stripped from the frame's shape XML before the frame is
                // added to the output movie.
                this.RemovePrecompiledShapes(frame.Shapes);

                MoviePlayerKit.MovieFrame outframe = outmovie.AddFrame(frame.Root);
                if (this.mCompositeImageMap.ContainsKey(frame))
                {
                    CompositeImage image = this.mCompositeImageMap[frame];
                    outframe.CompositeImage = image;
                }

                // In video mode, a frame with animation or video becomes a WMV entry under Videos,
                // and the frame refers to it by name. Otherwise, the composite animation images
                // built for the frame are listed as AFrame entries.
                if (this.OutputAnimationAsVideo)
                {
                    if (frame.HasAnimation || frame.HasVideo)
                    {
                        IUrl tempVideoFile = null;
                        try
                        {
                            // The name comes from the one-based frame index, so FrameIndex 2 gives
                            // Frame3.wmv. If that name is taken in the temp path (or, in
                            // multi-file mode, in res), Frame3_1, Frame3_2 and so on are tried;
                            // after 1000000 tries it throws.
                            String tempVideoName = "Frame" + (frame.FrameIndex + 1);
                            IUrl resFile = res.AddFile(tempVideoName, "wmv");
                            tempVideoFile = Url.UserTempPath.AddFile(tempVideoName, "wmv");
                            int i = 1;
                            while (tempVideoFile.DoesFileExist() || (!this.SingleFileOutput && resFile.DoesFileExist()))
                            {
                                if (i > 1000000)
                                {
                                    throw new Exception("Cannot generate temp video file.");
                                }
                                resFile = res.AddFile(tempVideoName + "_" + i, "wmv");
                                tempVideoFile = Url.UserTempPath.AddFile(tempVideoName + "_" + i, "wmv");
                                i++;
                            }

                            if (frame.HasAnimation)
                            {
                                // The animation must be loaded before AnimationBitmaps and its
                                // timings are read.
                                frame.AssertAnimationLoaded();

                                using (Mss2VideoWindowsMediaWriter writer = new Mss2VideoWindowsMediaWriter(tempVideoFile))
                                {
                                    writer.BitRate = frame.QualityBitRate;
                                    writer.AvgTimePerFrame = frame.QualityAvgTimePerFrame;
                                    writer.BufferWindow = frame.QualityBufferWindow;

                                    // Each bitmap is written at its own time. The last bitmap is
                                    // then written again at TimeLength, so the final image holds
                                    // until the frame's full length.
                                    for (int i2 = 0; i2 < frame.AnimationBitmaps.Count; i2++)
                                    {
                                        Bitmap b = frame.AnimationBitmaps[i2];
                                        double time = frame.GetAnimationBitmapTime(i2);
                                        writer.WriteSample(b, time);
                                    }

                                    writer.WriteSample(frame.AnimationBitmaps[frame.AnimationBitmaps.Count - 1], frame.TimeLength);
                                }
                            }
                            else if (frame.HasVideo)
                            {
                                // An existing video is copied to the temp path, so that both
                                // branches hand the same kind of file to Video below.
                                FileSystem.Shared.CopyFile(frame.GetVideoUrl(), tempVideoFile);
                            }

                            XmlNode videos = XmlNodeWrapper.AquireChild(outmovie.Root, "Videos");
                            // The video is appended with the same flag and resource folder as the
                            // sounds and videos above.
                            Video video = new Video(tempVideoFile);
                            video.AppendXml(videos, this.SingleFileOutput, res);
                        }
                        finally
                        {
                            // The temp file is removed even when encoding or appending throws.
                            if (tempVideoFile != null && tempVideoFile.DoesFileExist())
                            {
                                FileSystem.Shared.TryDeleteFile(tempVideoFile);
                            }
                        }

                        // The temp file is gone by now, but its Name still holds the unique name
                        // picked above, such as Frame3_1.wmv. AFrames is dropped because the frame
                        // now plays from the video.
                        XmlNodeWrapper.SetAttribute(outframe.Root, "Video", "movie:" + tempVideoFile.Name);
                        XmlNodeWrapper.RemoveChildren(outframe.Root, "AFrames");
                    }
                    else if (frame.HasVideo)
                    {
                        frame.GetVideoUrl();
                    }

                }
                else if (this.mCompositeAnimationImageMap.ContainsKey(frame))
                {
                    // Any existing AFrames content is cleared, then one AFrame is added per
                    // composite image, in list order, each pointing at that image's Index.
                    XmlNode node = XmlNodeWrapper.AquireChild(outframe.Root, "AFrames");
                    node.InnerXml = "";
                    foreach (CompositeImage image in this.mCompositeAnimationImageMap[frame])
                    {
                        XmlNode subnode = XmlNodeWrapper.AddChild(node, "AFrame");
                        XmlNodeWrapper.SetAttribute(subnode, "CompositeImage", image.Index);
                    }
                }

                outframe.Uncache();
            }

            // The movie must be saved before compression, because compression reads the file at
            // url.
            outmovie.Save(url, this.SingleFileOutput, res);

            // The movie is compressed at level 9 into a sibling .mcmoviez file, and that file is
            // then moved over the original, so the final path stays unchanged.
            if (this.ZipFiles)
            {
                this.ExecContext.SetStatus2("Compressing movie...");

                CompressionHelper compressHelper = new CompressionHelper();
                compressHelper.CompressionLevel = 9;

                IUrl zipedUrl = url.ToExtension("mcmoviez");
                compressHelper.DoCompressFile(url, zipedUrl, false);

                FileSystem.Shared.DeleteFile(url);
                FileSystem.Shared.MoveFile(zipedUrl, url);
            }
        }

        /// <summary>
        /// Recurses from a Shapes node into its children. Any Shape whose EnableBlurInsideEffect is
        /// true is removed; a missing attribute counts as false. A Shape's own children are not
        /// searched, and nodes with other names are left alone.
        /// </summary>
        private void RemovePrecompiledShapes(XmlNode node)
        {
            if (node.Name.Equals("Shapes", StringComparison.InvariantCultureIgnoreCase))
            {
                // The children are copied to a list first, because removing a node while walking
                // the live ChildNodes collection would change it mid-loop.
                foreach (XmlNode shape in node.ChildNodes.Cast<XmlNode>().ToList())
                {
                    this.RemovePrecompiledShapes(shape);
                }

            }
            else if (node.Name.Equals("Shape", StringComparison.InvariantCultureIgnoreCase)
                && XmlNodeWrapper.GetAttributeBool(node, "EnableBlurInsideEffect", false))
            {
                node.ParentNode.RemoveChild(node);
            }
        }

        /// <summary>
        /// Names the output folders after the movie or project, so a project Demo gives &lt;type
        /// folder&gt;/Demo.mcmoviesysf/Data. GetFinalUrl and GetOutputMovie build on these folders
        /// and so rely on Startup having run.
        /// </summary>
        protected override void Startup()
        {
            String name = "Untitled";
            if (this.CompilingMovie)
            {
                name = this.Movie.SourceUrl.GetFileName();
            }
            else
            {
                name = this.Project.SourceUrl.GetFileName();
            }

            this.mOutputHelpSystemFolder = this.mOutputTypeFolder.AddFolder(name + ".mcmoviesysf");
            this.mOutputDataFolder = this.mOutputHelpSystemFolder.AddFolder("Data");
        }

        /// <summary>
        /// Opens the final target in a modal movie player, disposes the player afterwards, and
        /// returns true in every case.
        /// </summary>
        public override bool ViewFinalTarget(System.Windows.Forms.Control refControl, UserAssistent ua)
        {
            using (TELTATRO.MoviePlayerKit.MoviePlayer player = new TELTATRO.MoviePlayerKit.MoviePlayer())
            {
                player.HelpSystemCSHID = "TorbeTra_Movie_Player";
                Application.Shared.RunModalEditor(player, this.mFinalUrl, refControl);
            }
            return true;
        }
    }

    public class PdfCompiler : PrintBasedCompiler
    {
        /// <summary>
        /// The instance owns this font; Clear disposes it and ignores any exception from doing so.
        /// </summary>
        readonly private System.Drawing.Font mPageNumberFont = new System.Drawing.Font("Arial", 10f, FontStyle.Regular);

        private System.Drawing.Font PageNumberFont
        {
            get
            {
                return this.mPageNumberFont;
            }
        }

        internal PdfCompiler(MimicFile file)
            : base(file)
        {
            this.mOutputType = "pdf";
        }

        protected override void Clear()
        {
            try
            {
                this.mPageNumberFont.Dispose();
            }
            catch
            {
            }

            base.Clear();
        }

        /// <summary>
        /// The PDF sits directly in the help system folder, named after the movie with a pdf
        /// extension, for example Intro.pdf.
        /// </summary>
        protected override IUrl GetOutputMovie(MimicMovieFile movie)
        {
            IUrl root = this.mOutputHelpSystemFolder.ToFolder();
            return new Url(root, movie.SourceUrl.Name) { Extension = "pdf" };
        }

        protected override void SaveMovie(MimicMovieFile movie)
        {
            // Each preview bitmap is kept here and disposed only in the finally block, after the
            // PDF writer has been disposed.
            System.Collections.Generic.IList<System.Drawing.Bitmap> bitmaps = new System.Collections.Generic.List<System.Drawing.Bitmap>(movie.NormalFrames.Count);
            try
            {
                IUrl url = this.GetOutputMovie(movie);
                IUrl folder = url.ToFolder();
                if (!folder.DoesDirectoryExist())
                {
                    FileSystem.Shared.CreateDirectory(folder);
                }

                using (TELTATRO.PdfKit.PdfDocumentWriterWrapper pdf = new TELTATRO.PdfKit.PdfDocumentWriterWrapper(url))
                {
                    // The package and document are opened in this order and closed in reverse
                    // after the last page.
                    pdf.OpenPackage();
                    pdf.OpenDocument();

                    for (int i = 0; i < movie.NormalFrames.Count; i++)
                    {
                        // An abort is checked once per page; the bitmaps made so far are still
                        // disposed by the finally block.
                        this.ExecContext.ThrowOnAborted();

                        pdf.AddPage(PageSize.Width, PageSize.Height);
                        DrawContext dc = pdf.OpenPage(i);

                        // Each frame is rendered into PrintBounds and drawn at that rectangle's
                        // top-left corner.
                        Bitmap bitmap = movie.NormalFrames[i].CreatePreviewBitmap(this.PrintBounds);
                        bitmaps.Add(bitmap);
                        dc.DrawImage(bitmap, this.PrintBounds.X, this.PrintBounds.Y);

                        // Page numbers are one-based (i = 0 prints 1) and are drawn 20 units in
                        // from the bottom-right of PrintBounds.
                        String txt = (i + 1).ToString();
                        dc.DrawString(txt, this.PageNumberFont, System.Drawing.Brushes.Black, this.PrintBounds.Right - 20, this.PrintBounds.Bottom - 20);

                        dc.Commit();

                        this.ExecContext.SetProgress(i, movie.NormalFrames.Count);
                    }
                    this.ExecContext.SetProgress(-1, -1);

                    pdf.CloseDocument();
                    pdf.ClosePackage();
                }
            }
            finally
            {
                foreach (Bitmap b in bitmaps)
                {
                    b.Dispose();
                }
            }
        }
    }
}
