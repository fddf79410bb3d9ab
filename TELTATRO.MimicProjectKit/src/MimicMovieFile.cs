/*
 * Wraps a movie's XML document, keeping in-memory lists of normal and master frames bound to their
 * XML nodes and reading and writing the root attributes for size, output and compression. Cache
 * builds this state from the XML after rewriting old Project variable and condition names, and
 * Save and SaveAs write media, bitmaps and the document back. When an old version of the movie can
 * be loaded, both movies are aligned frame by frame, with pseudo frames filling the gaps; pseudo
 * frames are stripped before each write and rebuilt afterwards. Frame inserts and removals update
 * the XML, the lists and the master frame links together. The class also tracks which frame is
 * being viewed and the frame viewed before it, so the viewer can go back.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;
using TELTATRO.AppKit;
using TELTATRO.CoreKit;
using TELTATRO.XmlKit;
using TELTATRO.MoviePlayerKit;

namespace TELTATRO.MimicProjectKit {
    /// <summary>
    /// Sorts by SortIndex and serves as a condition tag provider and variable source for
    /// formatters; the tag selection members of the provider interface only throw
    /// NotSupportedException.
    /// </summary>
    public class MimicMovieFile : MimicFile, IComparable, IConditionTagProvider, IVariableSource {

        /// <summary>
        /// Temporary files that belong to the movie; Clear tries to delete each one and then
        /// empties the list.
        /// </summary>
        UrlList mTempUrlList = new UrlList ();
        public UrlList TempUrlList {
            get { return mTempUrlList; }
        }


        /// <summary>
        /// Nesting counter for updates in progress; while it is above zero, the MasterFrames getter
        /// does not insert the default navigation master frame.
        /// </summary>
        int mInUpdate;
        int InUpdate {
            get { return mInUpdate; }
            set { mInUpdate = value; }
        }


        /// <summary>
        /// Starts from an empty MimicMovie root and unloaded helper files; Cache later binds them
        /// to child nodes. The variables and condition tag sets are named "Movie", which is the set
        /// name GetConditionTagBackgroundColor accepts for movie tags when there is no real
        /// project.
        /// </summary>
        public MimicMovieFile (MimicProject proj) : base (proj) {
            XmlDocument doc = new XmlDocument ();
            doc.InnerXml = "<MimicMovie/>";
            Document = doc;
            mSkinFile = new MimicSkinFile (proj);
            mVariablesFile = new VariablesFile ();
            mVariablesFile.Name = "Movie";
            mConditionTagSetFile = new ConditionTagSetFile ();
            mConditionTagSetFile.Name = "Movie";
            mTargetSetFile = new XmlFile ();
        }


        protected override void Clear () {
            // The counter is raised around the whole body, so a read of MasterFrames during
            // clearing sees the list as it is instead of adding a navigation frame; the finally
            // block lowers it again even when a step throws.
            InUpdate ++;
            try {
                base.Clear ();
                foreach (IUrl url in mTempUrlList)
                    FileSystem.Shared.TryDeleteFile (url);
                mTempUrlList.Clear ();
                // Each frame is disposed before its list is emptied, so the lists never keep a
                // disposed frame after Clear returns.
                foreach (MimicFrameFile frame in mNormalFrames)
                    frame.Dispose ();
                mNormalFrames.Clear ();
                foreach (MimicFrameFile frame in mMasterFrames)
                    frame.Dispose ();
                mMasterFrames.Clear ();
            } finally { InUpdate --; }
        }


        /// <summary>
        /// Holds no cached state of its own; Save and SaveAs still call it before writing.
        /// </summary>
        protected override void Uncache () {
        }


        public void ReleaseBitmaps () {
            // AllFrames also walks the master frames, so on a movie without any this call can
            // first insert the navigation master frame.
            foreach (MimicFrameFile frame in AllFrames)
                frame.ReleaseBitmaps ();
        }


        /// <summary>
        /// Normal frames in playback order, bound to the Frame children of the Frames element;
        /// AddFrame, InsertFrameAt and RemoveFrame change this list and the XML together, and
        /// StoreFrameSequence rewrites the XML from this list's order.
        /// </summary>
        List<MimicFrameFile> mNormalFrames = new List<MimicFrameFile> ();


        /// <summary>
        /// Master frames loaded from the MasterFrames element; numeric links to them are one-based
        /// positions in this list, as ResolveMasterFrameLink shows.
        /// </summary>
        List<MimicFrameFile> mMasterFrames = new List<MimicFrameFile> ();

        public int CompareTo (object obj) {
            // Any object that is not a movie yields -1, so a movie sorts ahead of it.
            if (obj is MimicMovieFile)
                return mSortIndex.CompareTo ((obj as MimicMovieFile).SortIndex);
            return -1;
        }


        /// <summary>
        /// Loaded from the Sounds folder next to the movie file in Cache and unloaded into it by
        /// Save and SaveAs; the setter lets a caller replace the manager.
        /// </summary>
        MoviePlayerKit.SoundManager mSoundManager = new MoviePlayerKit.SoundManager ();
        /// <summary>
        /// Expose the sound manager, to extract individual sound files.
        /// </summary>
        public MoviePlayerKit.SoundManager SoundManager {
            get { return mSoundManager; }
            set { mSoundManager = value; }
        }

        /// <summary>
        /// Loaded from the Videos folder next to the movie file in Cache and unloaded into it by
        /// Save and SaveAs.
        /// </summary>
        MoviePlayerKit.VideoManager mVideoManager = new MoviePlayerKit.VideoManager ();
        /// <summary>
        /// Expose the video file manager, to extract individual video files.
        /// </summary>
        public MoviePlayerKit.VideoManager VideoManager {
            get { return mVideoManager; }
        }


        /// <summary>
        /// Tells whether the movie can be viewed backwards. This is the case when the
        /// current frame was referred to by another frame (either a bookmark or a
        /// hotspot). If the user has linked frames such that an infinite loop is
        /// entailed, repeatedly clicking view backwards will take the user out of that
        /// loop eventually.
        /// </summary>
        public bool CanGoBack {
            get {
                // Going back works only while the remembered frame's node is still attached to a
                // parent; RemoveFrame detaches the node, so deleting the remembered frame turns
                // CanGoBack off.
                if (mLastViewedFrameElement == null)
                    return false;
                return mLastViewedFrameElement.Root.ParentNode != null;
            }
        }


        /// <summary>
        /// Returns to the frame that was viewed before the current one.
        /// </summary>
        public void GoBack () {
            if (!CanGoBack)
                return;
            // The fields are set directly rather than through CurrentFrame, so the setters do not
            // overwrite the history; the current frame becomes the remembered one, which makes a
            // second call return to where the first started.
            MimicFrameFile oldCurrentlyViewed = CurrentFrameElement;
            mCurrentFrameListType = mLastViewedFrameElement.Type.Value;
            // The list index is the frame node's position among its XML siblings, so this relies
            // on the Frames element order matching the frame list order.
            mCurrentFrame = XmlNodeWrapper.GetChildIndex (mLastViewedFrameElement.Root);
            mLastViewedFrameElement = oldCurrentlyViewed;
        }


        /// <summary>
        /// Selects which list CurrentFrame indexes; the movie starts on normal frames.
        /// </summary>
        MimicFrameFileType mCurrentFrameListType = MimicFrameFileType.Normal;

        /// <summary>
        /// Index into CurrentFrameList; it can be out of range until CurrentFrameElement clamps it.
        /// </summary>
        int mCurrentFrame = 0;

        /// <summary>
        /// The frame shown before the current one, used by GoBack; updated only when the viewed
        /// frame actually changes.
        /// </summary>
        MimicFrameFile mLastViewedFrameElement = null;


        /// <summary>
        /// Enables compression of the exported movies.
        /// </summary>
        public bool CompressMovies {
            // A missing attribute reads as "true", and the fallback for the conversion is true as
            // well.
            get { return CoreKit.Value.GetBooleanValue (LookupAttributeString ("CompressMovies", "true"), true); }
            set { XmlNodeWrapper.SetAttribute (Root, "CompressMovies", value); }
        }

        /// <summary>
        /// Tells whether the movie frames, if CurrentFrameList is asked for its count,
        /// for its current frame, or for its set of frames.
        /// </summary>
        public MimicFrameFileType CurrentFrameListType {
            get { return mCurrentFrameListType; }
            set {
                // The frame seen before the switch is captured first so history can be recorded
                // against it once the new list is in place.
                MimicFrameFile oldCurrentlyViewed = CurrentFrameElement;
                mCurrentFrameListType = value;

                // The index is clamped into the new list: switching from ten normal frames at
                // index 7 to three master frames sets CurrentFrame to 2, and an empty list sets it
                // to 0.
                if (CurrentFrameList != null) {
                    if (CurrentFrameList.Count == 0)
                        CurrentFrame = 0;
                    else if (CurrentFrameList.Count > 0 && CurrentFrame >= CurrentFrameList.Count)
                        CurrentFrame = CurrentFrameList.Count - 1;
                }

                if (CurrentFrameElement != oldCurrentlyViewed)
                    mLastViewedFrameElement = oldCurrentlyViewed;
            }
        }

        /// <summary>
        /// Convenience method to access the MasterFrames and NormalFrames collections
        /// in a generic way.
        /// </summary>
        public IList<MimicFrameFile> CurrentFrameList {
            get {
                // Any other enum value throws NotSupportedException, so callers must keep the list
                // type to Master or Normal.
                switch (mCurrentFrameListType) {
                case MimicFrameFileType.Master:
                    return MasterFrames;
                case MimicFrameFileType.Normal:
                    return NormalFrames;
                default:
                    throw new NotSupportedException ();
                }
            }
        }

        /// <summary>
        /// Index of the frame in CurrentFrameList to make current.
        /// </summary>
        public int CurrentFrame {
            get { return mCurrentFrame; }
            set {
                // History is recorded only when the change shows a different frame; setting the
                // same index, or one that clamps to the same frame, leaves the remembered frame
                // alone. With three frames, moving from index 2 to 5 clamps back to 2 and records
                // nothing.
                MimicFrameFile oldCurrentlyViewed = CurrentFrameElement;
                mCurrentFrame = value;
                if (CurrentFrameElement != oldCurrentlyViewed)
                    mLastViewedFrameElement = oldCurrentlyViewed;
            }
        }

        /// <summary>
        /// The frame in CurrentFrameList at the index that is currently current.
        /// </summary>
        public MimicFrameFile CurrentFrameElement {
            get {
                // The getter clamps mCurrentFrame into range as a side effect: with three frames
                // and mCurrentFrame 7 it stores 2 and returns the last frame. An empty list
                // returns null and leaves the index untouched.
                if (CurrentFrameList.Count == 0)
                    return null;
                if (mCurrentFrame < 0)
                    mCurrentFrame = 0;
                if (mCurrentFrame >= CurrentFrameList.Count)
                    mCurrentFrame = CurrentFrameList.Count - 1;
                return CurrentFrameList [mCurrentFrame];
            }
            set {
                MimicFrameFile oldCurrentlyViewed = CurrentFrameElement;
                // Null resets the index to the first frame; a frame that is not in the list gives
                // IndexOf -1, which the next read clamps to 0.
                if (value == null)
                    mCurrentFrame = 0;
                else
                    CurrentFrame = CurrentFrameList.IndexOf (value);
                if (CurrentFrameElement != oldCurrentlyViewed)
                    mLastViewedFrameElement = oldCurrentlyViewed;
            }
        }


        /// <summary>
        /// The output folder plus a subfolder named by the currently active
        /// OutputType. The output type may be mcmovie, pocketpc, smartphone etc, and
        /// the output type folder may be the output folder. It may not be determined.
        /// </summary>
        public IUrl CurrentTypeOutputFolder {
            // With the default OutputType the result is the Output folder plus a subfolder named
            // mcmovie.
            get { return OutputFolder.AddFolder (OutputType); }
        }

        IMimicMovieEditor mEditor;
        public IMimicMovieEditor Editor {
            get { return mEditor; }
            // The old version's commands go to the same editor.
            set { mEditor = value; if (mOldVersion != null) mOldVersion.Editor = value; }
        }


        /// <summary>
        /// Raised by AddFrame, InsertFrameWithClone, RemoveFrame, InsertFrameAt and the navigation
        /// frame insert, so callers can compare values to see that the frame collection changed.
        /// </summary>
        int mFrameCollectionChangeCount = 0;
        public int FrameCollectionChangeCount {
            get { return mFrameCollectionChangeCount; }
            set { mFrameCollectionChangeCount = value; }
        }


        public IList<MimicFrameFile> NormalFrames {
            get { return mNormalFrames; }
        }


        public IList<MimicFrameFile> MasterFrames {
            get {
                // Reading this on a movie with no master frames, outside an update, creates and
                // appends the navigation master frame, which also changes the document and raises
                // ChangeCount.
                if (mMasterFrames.Count == 0 && InUpdate == 0)
                    TryInsertNavigationMasterFrame ();
                return mMasterFrames;
            }
        }


        public IEnumerable<MimicFrameFile> AllFrames {
            // Yields normal frames first and then master frames; enumerating it can add the
            // navigation master frame through the MasterFrames getter.
            get {
                foreach (MimicFrameFile frame in NormalFrames)
                    yield return frame;
                foreach (MimicFrameFile frame in MasterFrames)
                    yield return frame;
            }
        }


        public string HomePageURL {
            // A missing attribute reads as an empty string.
            get { return LookupAttributeString ("HomePageURL", ""); }
            set { XmlNodeWrapper.SetAttribute (Root, "HomePageURL", value); }
        }


        /// <summary>
        /// The factor by which to shrink the movie frames when the movie file is written.
        /// </summary>
        public int ImageCompressionFactor {
            // A missing attribute reads as "16", and 16 is also the fallback for the conversion.
            get { return CoreKit.Value.GetIntValue (LookupAttributeString ("ImageCompressionFactor", "16"), 16); }
            set { XmlNodeWrapper.SetAttribute (Root, "ImageCompressionFactor", value); }
        }


        /// <summary>
        /// Cached result of AquireOldVersion; it shares this movie's editor.
        /// </summary>
        MimicMovieFile mOldVersion;

        /// <summary>
        /// Set by TryInitializeFrameAlignment; TryRealignFrames does nothing until it is true.
        /// </summary>
        bool mFrameAlignmentInitialized = false;

        /// <summary>
        /// Loads the old version of this movie from the location specified by the
        /// movie's OldVersion attribute, so that it can be used as the source for
        /// movie updates. Returns the old movie if it exists; otherwise, recognized
        /// by the file at the OldVersion attribute location not existing, returns
        /// null.
        /// </summary>
        public MimicMovieFile AquireOldVersion () {
            // Loaded once and then cached, so a later change of the OldVersion attribute is not
            // picked up while the cached copy exists.
            if (mOldVersion == null) {
                string file = XmlNodeWrapper.GetAttributeString (Root, "OldVersion", null);
                IUrl url = new Url (file);
                // Only an existing file is loaded; it goes into the shared temporary project, and
                // the editor is passed on so commands for the old version reach the same editor.
                if (url != null && url.DoesFileExist()) {
                    mOldVersion = new MimicMovieFile (MimicProject.SharedTemporaryProject);
                    mOldVersion.Load (url);
                    mOldVersion.Editor = mEditor;
                }
            }
            return mOldVersion;
        }


        /// <summary>
        /// Gets the URL stored at the OldVersion attribute of the specified movie file.
        /// Does not digest the file further.
        /// </summary>
        public static IUrl AquireOldVersion (IUrl mimicMovieFile) {
            // Reads only the root attribute of the file on disk; with XmlResolver null the loader
            // does not fetch external resources. A missing or empty attribute returns null.
            if (mimicMovieFile == null)
                throw new ArgumentNullException ();
            if (!mimicMovieFile.DoesFileExist ())
                throw new ArgumentException ("File not found.");

            XmlDocument doc = new XmlDocument ();
            doc.XmlResolver = null;
            doc.Load (mimicMovieFile.ToFileSystemPath ());
            string oldVersion = XmlNodeWrapper.GetAttributeString (doc.DocumentElement, "OldVersion", null);
            if (string.IsNullOrEmpty (oldVersion))
                return null;
            return new Url (oldVersion);
        }


        public static void SetOldVersion (IUrl mimicMovieFile, string oldVersionPath) {
            // Works on the movie file on disk, not on this object's document. The movie file must
            // exist; an empty path then changes nothing, and a path to a missing file throws.
            if (mimicMovieFile == null)
                throw new ArgumentNullException ();
            string ErrFileNotFound = "File {0} not found.";
            if (!mimicMovieFile.DoesFileExist ())
                throw new ArgumentException (string.Format (ErrFileNotFound, mimicMovieFile.ToString()));
            if (string.IsNullOrEmpty (oldVersionPath))
                return;
            Url oldVersionUrl = new Url (oldVersionPath);
            if (!oldVersionUrl.DoesFileExist ())
                throw new ArgumentException (ErrFileNotFound, oldVersionPath);
            string fsp = mimicMovieFile.ToFileSystemPath ();
            XmlDocument doc = new XmlDocument ();
            doc.XmlResolver = null;
            doc.Load (fsp);
            string prevVersion = doc.DocumentElement.GetAttribute ("OldVersion");
            // When the file already points at a different old version, each frame's OldIndex and
            // DiffMark are removed, because they describe frame positions in the previous old
            // version; setting the same path keeps them.
            if (!string.IsNullOrEmpty (prevVersion) && prevVersion != oldVersionPath) {
                XmlNode frames = XmlNodeWrapper.AquireChild (doc.DocumentElement, "Frames");
                XmlNodeList framek = XmlNodeWrapper.LookupChildren (frames, "Frame");
                foreach (XmlNode frame in framek) {
                    XmlNodeWrapper.SetAttribute (frame, "OldIndex", null);
                    XmlNodeWrapper.SetAttribute (frame, "DiffMark", null);
                }
            }
            // The new path is stored and the file saved in place.
            doc.DocumentElement.SetAttribute ("OldVersion", oldVersionPath);
            doc.Save (fsp);
        }


        public int Duration {
            get {
                // Only normal frames count; master frames add nothing, and a movie without frames
                // lasts 0.
                int duration = 0;
                foreach (MimicFrameFile mf in NormalFrames)
                    duration += mf.TimeLength;
                return duration;
            }
        }


        Rectangle mRectangle = new Rectangle (0, 0, 400, 500);

        string mName = "";
        /// <summary>
        /// The name of the file.
        /// </summary>
        public string Name {
            get { return mName; }
            set { mName = value; }
        }
        /// <summary>
        /// The inner height of the movie file.
        /// </summary>
        public bool HasInnerHeight {
            // True only when the Height attribute is present; InnerHeight reads 200 without it.
            get { return (XmlNodeWrapper.GetAttributeString (Root, "Height", null) != null); }
        }
        public int InnerHeight {
            get {
                return XmlNodeWrapper.GetAttributeInt (Root, "Height", 200);
            }
            set {
                // The cached outer size and image offset depend on the height, so they are
                // recomputed right after the attribute changes.
                XmlNodeWrapper.SetAttribute (Root, "Height", value);
                CacheRootProperties ();
            }
        }

        public Rectangle InnerRectangle {
            get {
                return new Rectangle (X, Y, InnerWidth, InnerHeight);
            }
            set {
                // Each property setter recomputes the cached outer size and image offset, and the
                // last call recomputes them once the full rectangle is stored.
                X = value.X;
                Y = value.Y;
                InnerWidth = value.Width;
                InnerHeight = value.Height;
                CacheRootProperties ();
            }
        }

        public bool HasInnerSize {
            // True only when both Width and Height attributes are present.
            get { return (HasInnerWidth && HasInnerHeight); }
        }
        public Size InnerSize {
            get {
                return new Size (InnerWidth, InnerHeight);
            }
            set {
                InnerWidth = value.Width;
                InnerHeight = value.Height;
                CacheRootProperties ();
            }
        }

        public bool HasInnerWidth {
            // True only when the Width attribute is present; InnerWidth reads 200 without it.
            get { return (XmlNodeWrapper.GetAttributeString (Root, "Width", null) != null); }
        }
        public int InnerWidth {
            get {
                return XmlNodeWrapper.GetAttributeInt (Root, "Width", 200);
            }
            set {
                // The cached outer size depends on the width, so it is recomputed right after the
                // attribute changes.
                XmlNodeWrapper.SetAttribute (Root, "Width", value);
                CacheRootProperties ();
            }
        }

        public bool InsertMOTW {
            // A missing attribute reads as false.
            get { return Value.GetBooleanValue (LookupAttributeString ("InsertMOTW", "false"), false); }
            set { XmlNodeWrapper.SetAttribute (Root, "InsertMOTW", value); }
        }


        public int FlashVideoFrameRate {
            // A missing attribute reads as 0; there is no setter in this class.
            get { return Value.GetIntValue (LookupAttributeString ("FlashVideoFrameRate", "0"), 0); }
        }


        public bool LoadFullyBeforeStart {
            get { return Value.GetBooleanValue (LookupAttributeString ("LoadFullyBeforeStart", "false"), false); }
        }


        public int FramesToLoadBeforeStart {
            // A missing attribute reads as 0 frames.
            get { return Value.GetIntValue (LookupAttributeString ("FramesToLoadBeforeStart", "0"), 0); }
        }


        public bool GenerateLoader {
            // A missing attribute reads as false.
            get { return Value.GetBooleanValue (LookupAttributeString ("GenerateLoader", "false"), false); }
            set { XmlNodeWrapper.SetAttribute (Root, "GenerateLoader", value); }
        }


        /// <summary>
        /// The cached outer size of this movie. The inner size corresponds to the
        /// movie's Width and Height attributes, the outer size is the inner size
        /// plus/minus the borders, paddings and margins that apply to it. The outer
        /// size is what the viewer uses to position the movie in the viewport once
        /// the movie has been loaded.
        /// </summary>
        private Size mOuterSize;

        /// <summary>
        /// The cached outer height of this movie. The inner size corresponds to the
        /// movie's Width and Height attributes, the outer size is the inner size
        /// plus/minus the borders, paddings and margins that apply to it. The outer
        /// size is what the viewer uses to position the movie in the viewport once
        /// the movie has been loaded.
        /// </summary>
        public int OuterHeight {
            get { return mOuterSize.Height; }
        }
        /// <summary>
        /// The cached outer size of this movie. The inner size corresponds to the
        /// movie's Width and Height attributes, the outer size is the inner size
        /// plus/minus the borders, paddings and margins that apply to it. The outer
        /// size is what the viewer uses to position the movie in the viewport once
        /// the movie has been loaded.
        /// </summary>
        public Size OuterSize {
            get { return mOuterSize; }
        }
        /// <summary>
        /// The cached outer width of this movie. The inner size corresponds to the
        /// movie's Width and Height attributes, the outer size is the inner size
        /// plus/minus the borders, paddings and margins that apply to it. The outer
        /// size is what the viewer uses to position the movie in the viewport once
        /// the movie has been loaded.
        /// </summary>
        public int OuterWidth {
            get { return mOuterSize.Width; }
        }

        /// <summary>
        /// The final destination for this movie, that is the folder where the content
        /// compiler should place the movies output.
        /// </summary>
        public IUrl OutputFolder {
            get {
                // The folder is derived from BaseUrl, so it is null until the movie has a base
                // location.
                if (BaseUrl == null)
                    return null;
                return BaseUrl.AddFolder ("Output");
            }
        }

        /// <summary>
        /// A convenience method to the movie's temp folder.
        /// </summary>
        public IUrl TempFolder {
            get {
                // Like OutputFolder, this is null until BaseUrl is known; the Temporary folder
                // here sits directly under the base location, not under Output.
                if (BaseUrl == null)
                    return null;
                return BaseUrl.AddFolder ("Temporary");
            }
        }


        public string Language {
            get {
                // The default is "en", or the project's language when the movie belongs to a real,
                // non-temporary project; an xml:lang attribute overrides both.
                string deflang = "en";
                if (Project != null && !Project.IsTemporaryProject)
                    deflang = Project.Language;
                return XmlNodeWrapper.GetAttributeString (Root, "xml:lang", deflang);
            }
            set {
                XmlNodeWrapper.SetAttribute (Root, "xml:lang", value);
            }
        }


        /// <summary>
        /// Determines the output type of the movie's output, one max.
        /// </summary>
        public string OutputType {
            get {
                // Without the attribute the type is "mcmovie", which also names the output
                // subfolder and the .miout log file.
                return XmlNodeWrapper.GetAttributeString (Root, "OutputType", "mcmovie");
            }
            set {
                XmlNodeWrapper.SetAttribute (Root, "OutputType", value);
            }
        }


        int mShapeCollectionChangeCount = 0;
        public int ShapeCollectionChangeCount {
            get { return mShapeCollectionChangeCount; }
            set { mShapeCollectionChangeCount = value; }
        }


        int mShapesChangeCount = 0;
        public int ShapesChangeCount {
            get { return mShapesChangeCount; }
            set { mShapesChangeCount = value; }
        }


        int mAnyFrameChangeCount = 0;
        public int AnyFrameChangeCount {
            get { return mAnyFrameChangeCount; }
            set { mAnyFrameChangeCount = value; }
        }


        string BottomMasterFrameLink {
            // Raw link text from the root; it may be a one-based number or a master frame name,
            // and BottomMasterFrame resolves it.
            get { return XmlNodeWrapper.GetAttributeString (Root, "BottomMasterFrame", null); }
        }


        string TopMasterFrameLink {
            get { return XmlNodeWrapper.GetAttributeString (Root, "TopMasterFrame", null); }
        }


        public MimicFrameFile BottomMasterFrame {
            // Null when the link is missing, empty or matches no master frame.
            get { return ResolveMasterFrameLink (BottomMasterFrameLink); }
        }


        public MimicFrameFile TopMasterFrame {
            get { return ResolveMasterFrameLink (TopMasterFrameLink); }
        }


        public static string Extension {
            // Movie file extension, without the dot.
            get { return "mimov"; }
        }

        public static string FolderExtension {
            get { return "mimovf"; }
        }

        public static string MyMoviesFolder {
            get { return "My Mimic Movies"; }
        }

        public static IUrl MyMoviesPath {
            // The per-user documents folder plus "My Mimic Movies".
            get { return Url.UserDocumentsPath.AddFolder (MyMoviesFolder); }
        }


        public static string ProjectTypeFolder {
            get { return "Mimic Movies"; }
        }


        /// <summary>
        /// Used together with TELTATRO.WebKit's TemplateList to discover templates for the
        /// custom project wizard.
        /// </summary>
        public static string TypeFolder {
            get { return "Mimic Movies"; }
        }


        /// <summary>
        /// Used together with TELTATRO.WebKit's TemplateList to discover templates for the
        /// custom project wizard.
        /// </summary>
        public static string TypeName {
            get { return "Mimic Movie"; }
        }


        bool TryInsertNavigationMasterFrame () {
            // Returns false only when there is no document to build the frame in; otherwise the
            // new frame is appended to the MasterFrames element and the master list together and
            // both change counters rise.
            XmlNode navigationNode = TryCreateNavigationFrame ();
            if (navigationNode == null)
                return false;
            MimicFrameFile newMasterFrame = new MimicFrameFile (this);
            newMasterFrame.LoadNode (navigationNode);
            XmlNode insertPoint = XmlNodeWrapper.AquireChild (Root, "MasterFrames");
            // The field list is used instead of the MasterFrames property, so adding the frame
            // cannot trigger another insert.
            XmlNodeWrapper.Insert (insertPoint, InsertWhere.LastChild, newMasterFrame.Root);
            mMasterFrames.Add (newMasterFrame);
            FrameCollectionChangeCount ++;
            ChangeCount ++;
            return true;
        }


        public XmlNode TryCreateNavigationFrame () {
            if (Document == null)
                return null;
            // The element is created in this document but not attached; the caller decides where
            // it goes.
            XmlNode result = Document.CreateElement ("Frame");
            // Two buttons anchored to the bottom right: Back runs GotoPrevious at 75 from the
            // right edge and Next runs GotoNext at 10, each 60 by 30, so Next spans 10 to 70 and
            // Back 75 to 135, leaving a 5 gap between them.
            string innerXml = @"<Shapes><Shapes><Shape Type=""Button"" TimeSpanned=""false"" Width=""60"" Height=""30"" BackgroundColor=""#e0ffff"" Action=""GotoPrevious"" BackgroundType=""GradientSN"" Anchors=""Right,Bottom"" LineColor=""#a9a9a9"" Color=""#0000ff"" HoverBackgroundType=""GradientSN"" HoverBackgroundColor=""#e0ffff"" HoverBackgroundColorAlt=""#ffffff"" HoverLineColor=""#a9a9a9"" HoverLineWidth=""1"" HoverColor=""#0000ff"" HoverFontWeight=""Bold"" HoverUnderline=""true"" PressedBackgroundColor=""#e0ffff"" PressedLineColor=""#a9a9a9"" PressedLineWidth=""1"" PressedFontWeight=""Bold"" PressedUnderline=""true"" PressedColor=""#ff4500"" Right=""75"" Bottom=""10"" CornerRadius=""10"">Back</Shape><Shape Type=""Button"" TimeSpanned=""false"" Width=""60"" Height=""30"" BackgroundColor=""#e0ffff"" Action=""GotoNext"" BackgroundType=""GradientSN"" Anchors=""Right,Bottom"" LineColor=""#a9a9a9"" Color=""#0000ff"" HoverBackgroundType=""GradientSN"" HoverBackgroundColor=""#e0ffff"" HoverBackgroundColorAlt=""#ffffff"" HoverLineColor=""#a9a9a9"" HoverLineWidth=""1"" HoverColor=""#0000ff"" HoverFontWeight=""Bold"" HoverUnderline=""true"" PressedBackgroundColor=""#e0ffff"" PressedLineColor=""#a9a9a9"" PressedLineWidth=""1"" PressedFontWeight=""Bold"" PressedUnderline=""true"" PressedColor=""#ff4500"" Right=""10"" Bottom=""10"" CornerRadius=""10"">Next</Shape></Shapes><OriginalImage /></Shapes>";
            XmlNodeWrapper.SetAttributeString (result, "Name", "Navigation");
            result.InnerXml = innerXml;
            return result;
        }



        public void InsertPseudoFrameAt (int index) {
            // Builds a placeholder frame marked with DiffMark "Pseudo" and a silver background;
            // the alignment code uses it to stand opposite a frame that exists only in the other
            // version.
            XmlNodeWrapper frameNode = new XmlNodeWrapper (Document.CreateElement ("Frame"));
            frameNode.SetAttribute ("DiffMark", "Pseudo");
            frameNode.SetAttribute ("BackgroundColor", "Silver");
            MimicFrameFile pseudoFrame = new MimicFrameFile (this);
            pseudoFrame.LoadNode (frameNode.Node);
            // OriginalFrameIndex -1 marks that the placeholder maps to no frame of the old
            // version.
            pseudoFrame.OriginalFrameIndex = -1;
            InsertFrameAt (index, pseudoFrame);
        }


        public void RemovePseudoFrames () {
            // Walks backwards so that removing a frame does not shift the indices still to be
            // visited.
            for (int i = NormalFrames.Count - 1; i >= 0; i --) {
                if (NormalFrames [i].IsPseudo)
                    RemoveFrame (NormalFrames [i]);
            }
        }


        /// <summary>
        /// Marks the frames of this movie and of its old version as new or removed,
        /// based on the old frame indices stored in this movie, and aligns both
        /// movies. Only does so once.
        /// </summary>
        /// <returns>True if the alignment was initialized; false if it was already
        /// initialized or there is no old version.</returns>
        public bool TryInitializeFrameAlignment () {
            if (mFrameAlignmentInitialized)
                return false;
            // The flag is set before the old version is checked, so a movie without an old version
            // does not try again on later calls.
            mFrameAlignmentInitialized = true;
            MimicMovieFile oldMovieVersion = AquireOldVersion ();
            if (oldMovieVersion == null)
                return false;
            // Pseudo frames from an earlier alignment are dropped so the indices below refer to
            // real frames only.
            RemovePseudoFrames ();
            oldMovieVersion.RemovePseudoFrames ();
            int oldCount = oldMovieVersion.NormalFrames.Count;
            bool[] referenced = new bool [oldCount];
            // Example: with three old frames and new frames whose OldFrameIndex values are 0, 2
            // and 5, index 5 is out of range, so the third new frame is marked new; old frames 0
            // and 2 count as referenced.
            for (int i = 0; i < NormalFrames.Count; i ++) {
                MimicFrameFile newFrame = NormalFrames [i];
                if (!newFrame.IsNew) {
                    int oldIndex = newFrame.OldFrameIndex;
                    if (oldIndex < 0 || oldIndex >= oldCount)
                        newFrame.IsNew = true;
                    else
                        referenced [oldIndex] = true;
                }
            }
            for (int i = 0; i < oldCount; i ++) {
                // Each old frame records its own position before realignment inserts pseudo
                // frames, so links can still point at the original index afterwards; unreferenced
                // old frames, such as old frame 1 in the example, are marked removed.
                oldMovieVersion.NormalFrames [i].OriginalFrameIndex = i;
                if (!referenced [i])
                    oldMovieVersion.NormalFrames [i].IsRemoved = true;
            }
            // The first alignment always rebuilds the pseudo frames from scratch.
            TryRealignFrames (true);
            return true;
        }


        /// <summary>
        /// Realigns the movie frames, building a pseudo-frame separation between them,
        /// if necessary. Returns true if the alignment has changed since last time, or
        /// false if realignment was unnecessary because it has not changed.
        /// </summary>
        /// <param name="rebuildPseudoFrames">True if all pseudo frames should be
        /// discarded and rebuilt. Some navigational behavior in the player requires
        /// this.</param>
        /// <returns>True if changes occured that required rebuilding the alignment;
        /// false if the alignment was already represented by the movie.</returns>
        public bool TryRealignFrames (bool rebuildPseudoFrames) {
            // Does nothing before initialization or without an old version; otherwise it reports
            // true whether or not any frame moved.
            if (!mFrameAlignmentInitialized || AquireOldVersion () == null)
                return false;

            if (rebuildPseudoFrames) {
                RealignFramesByRebuildingPseudoFrames ();
            } else {
                RealignFramesPreservingPseudoFrames ();
            }
            return true;
        }


        /// <summary>
        /// Realigns pointers of the new and old movie through DiffMark and OldFrameIndex.
        /// Preserves as much as possible, not rebuilding the diff-path of the movies,
        /// but just re-wiring its frameindices. When the movie is saved, all history
        /// can be recovered through this mechanism.
        /// </summary>
        protected void RealignFramesPreservingPseudoFrames () {
            // Walks both frame lists position by position and pairs what it finds. Example: new
            // frames A and P, where P is a pseudo frame, against old frames A2 and B2; position 0
            // links A to A2's original index, and position 1 marks B2 removed.
            MimicMovieFile oldMovieVersion = AquireOldVersion ();
            int offset = 0;
            for (; offset < NormalFrames.Count; offset ++) {
                MimicFrameFile newFrame = NormalFrames [offset];
                if (offset < oldMovieVersion.NormalFrames.Count) {
                    MimicFrameFile origFrame = oldMovieVersion.NormalFrames [offset];
                    // Two pseudo frames at the same position already balance each other and need
                    // no change.
                    if (newFrame.IsPseudo && origFrame.IsPseudo) {
                        continue;
                    }
                    if (origFrame.IsPseudo) {
                        newFrame.IsNew = true;
                    } else if (newFrame.IsPseudo) {
                        origFrame.IsRemoved = true;
                    } else {
                        // Two real frames at the same position become a plain pair: their diff
                        // marks are cleared and the new frame points at the old frame's original
                        // index.
                        newFrame.DiffMark = origFrame.DiffMark = null;
                        newFrame.OldFrameIndex = origFrame.OriginalFrameIndex.Value;
                    }
                } else {
                    newFrame.IsNew = true;
                    // Each extra new frame gets a pseudo frame appended to the old movie, so both
                    // lists keep the same length.
                    oldMovieVersion.InsertPseudoFrameAt (oldMovieVersion.NormalFrames.Count);
                }
            }  
            // Old frames left over after the new frames run out have no counterpart; each is
            // marked removed and balanced by a pseudo frame appended to this movie.
            for (; offset < oldMovieVersion.NormalFrames.Count; offset ++) {
                oldMovieVersion.NormalFrames [offset].IsRemoved = true;
                InsertPseudoFrameAt (NormalFrames.Count);
            }
        }


        /// <summary>
        /// Realigns pointers of the new and old movie through DiffMark and OldFrameIndex.
        /// Builds true frame #-to-# level connection through the pseudo-path but
        /// destroys the true change history of the movie, because it may be necessary
        /// to do so for the movie to be correctly viewed by the target application.
        /// </summary>
        protected void RealignFramesByRebuildingPseudoFrames () {
            MimicMovieFile oldMovieVersion = AquireOldVersion ();
            // Trailing padding is cleared first, which also removes diff marks of trailing real
            // frames, and then every remaining pseudo frame in both movies is dropped, so
            // positions are rebuilt from real frames only.
            RemovePaddedness ();
            RemovePseudoFrames ();
            oldMovieVersion.RemovePseudoFrames ();
            int offset = 0;
            // The loop bound is read each pass, because inserting a pseudo frame lengthens the
            // list. Example: new A and B against old A2, X2 and B2 with X2 removed; position 0
            // links A to A2, position 1 inserts a pseudo frame before B, and position 2 then links
            // B to B2.
            for (; offset < NormalFrames.Count; offset ++) {
                MimicFrameFile newFrame = NormalFrames [offset];

                if (offset < oldMovieVersion.NormalFrames.Count) {
                    MimicFrameFile origFrame = oldMovieVersion.NormalFrames [offset];
                    // Inserting at offset pushes the current frame one place on, so the next pass
                    // compares it with the next old frame.
                    if (origFrame.IsRemoved) {
                        // There is a change here: origFrame got deleted
                        InsertPseudoFrameAt (offset);
                    } else if (newFrame.IsNew) {
                        // Different change in the same place: newFrame was inserted
                        oldMovieVersion.InsertPseudoFrameAt (offset);
                    } else {
                        // Both sides agree at this position, so the new frame points at the old
                        // frame's original index.
                        newFrame.OldFrameIndex = origFrame.OriginalFrameIndex.Value;
                    }
                } else {
                    newFrame.IsNew = true;
                    oldMovieVersion.InsertPseudoFrameAt (oldMovieVersion.NormalFrames.Count);
                }
            }  

            // Old frames beyond the end of this movie are marked removed and balanced by pseudo
            // frames appended here.
            for (; offset < oldMovieVersion.NormalFrames.Count; offset ++) {
                oldMovieVersion.NormalFrames [offset].IsRemoved = true;
                InsertPseudoFrameAt (NormalFrames.Count);
            }
        }


        /// <summary>
        /// Removes extra pseudo frames at the end of both movies where they are not
        /// needed.
        /// </summary>
        public void RemovePaddedness () {
            // Trims from the end of each movie until a position where the other movie has a real
            // frame. Example: new A, P, P against old A2, P2; the first loop removes both trailing
            // P and stops at A, the second removes P2 and stops at A2, leaving one frame on each
            // side.
            MimicMovieFile oldMovieVersion = AquireOldVersion ();
            for (int i = NormalFrames.Count - 1; i >= 0; i --) {
                if (i < oldMovieVersion.NormalFrames.Count && !oldMovieVersion.NormalFrames [i].IsPseudo)
                    break;
                if (NormalFrames [i].IsPseudo) {
                    RemoveFrame (NormalFrames [i]);
                } else {
                    // A real trailing frame with no real partner stays, but loses its diff mark.
                    NormalFrames [i].DiffMark = null;
                }
            }
            for (int i = oldMovieVersion.NormalFrames.Count - 1; i >= 0; i --) {
                if (i < NormalFrames.Count && !NormalFrames [i].IsPseudo)
                    break;
                if (oldMovieVersion.NormalFrames [i].IsPseudo) {
                    oldMovieVersion.RemoveFrame (oldMovieVersion.NormalFrames [i]);
                } else {
                    oldMovieVersion.NormalFrames [i].DiffMark = null;
                }
            }
        }


        public MimicTargetOutputFile GetCurrentOutputFile (string type = null) {
            // The log lives at Output/Temporary/<type>.miout, for example
            // Output/Temporary/mcmovie.miout when no type is given and OutputType has its default;
            // a missing log returns null rather than an empty one.
            IUrl logUrl = OutputFolder.AddFolder ("Temporary").AddFile ((type ?? OutputType) + ".miout");
            if (!logUrl.DoesFileExist ())
                return null;
            MimicTargetOutputFile log = GetEmptyOutputLog (type);
            if (logUrl.DoesFileExist ())
                log.TryLoad (logUrl);
            return log;
        }


        public MimicTargetOutputFile GetEmptyOutputLog (string type = null) {
            // Builds the same path as GetCurrentOutputFile and sets it as the log's source,
            // without reading the file.
            IUrl logUrl = OutputFolder.AddFolder ("Temporary").AddFile ((type ?? OutputType) + ".miout");
            MimicTargetOutputFile log = new MimicTargetOutputFile (mProject);
            log.SourceUrl = logUrl;
            return log;
        }


        MimicSkinFile mSkinFile = null;
        /// <summary>
        /// Gets the skin file containing various viewer settings.
        /// </summary>
        public MimicSkinFile SkinFile {
            get { return mSkinFile; }
        }


        VariablesFile mVariablesFile = null;
        /// <summary>
        /// Gets the variables that belong to this movie.
        /// </summary>
        public VariablesFile VariablesFile {
            get { return mVariablesFile; }
        }


        XmlFile mTargetSetFile = null;
        /// <summary>
        /// The set of targets defined for this movie.
        /// </summary>
        public XmlFile TargetSetFile {
            get {
                // The set is reloaded whenever the movie's root belongs to a different document
                // than the one the set was loaded from, such as after the movie document has been
                // replaced.
                if (Root != null && Root.OwnerDocument != mTargetSetFile.XmlDocument)
                    CacheTargetSet ();
                return mTargetSetFile;
            }
        }


        ConditionTagSetFile mConditionTagSetFile = null;
        /// <summary>
        /// The set of condition tags defined for this movie.
        /// </summary>
        public ConditionTagSetFile ConditionTagSetFile {
            get {
                // Reloaded under the same condition as TargetSetFile, so a replaced movie document
                // never serves stale tags.
                if (Root != null && Root.OwnerDocument != mConditionTagSetFile.XmlDocument)
                    CacheConditionTagSet ();
                return mConditionTagSetFile;
            }
        }


        void CacheTargetSet () {
            // The set is bound to the TargetSet child of the root, so edits through the set change
            // the movie's XML directly.
            XmlNode targets = XmlNodeWrapper.AquireChild (Root, "TargetSet");
            mTargetSetFile.LoadRoot (targets);
        }


        void CacheConditionTagSet () {
            XmlNode conditions = XmlNodeWrapper.AquireChild (Root, "ConditionTagSet");
            /// If the conditions node is empty, generate its content from a default
            /// attribute value, to allow for the default value to change in the skin
            if (string.IsNullOrEmpty (conditions.InnerXml))
                conditions.InnerXml = Value.GetStringValue (GetDefaultAttributeValue ("ConditionTagSet", ""));
            // The set is bound to the root's ConditionTagSet child, so its edits land in the movie
            // document.
            mConditionTagSetFile.LoadRoot (conditions);
        }


        int mSortIndex;
        /// <summary>
        /// Used by list framework to enable user-defined sorting via 'up' and 'down' buttons.
        /// </summary>
        public int SortIndex {
            get { return mSortIndex; }
            set { mSortIndex = value; }
        }


        public int X {
            // A missing attribute reads as 0; the setter recomputes the cached outer size and
            // image offset.
            get { return XmlNodeWrapper.GetAttributeInt (Root, "X", 0); }
            set {
                XmlNodeWrapper.SetAttribute (Root, "X", value);
                CacheRootProperties ();
            }
        }
        public int Y {
            // A missing attribute reads as 0; the setter recomputes the cached outer size and
            // image offset.
            get { return XmlNodeWrapper.GetAttributeInt (Root, "Y", 0); }
            set {
                XmlNodeWrapper.SetAttribute (Root, "Y", value);
                CacheRootProperties ();
            }
        }


        /// <summary>
        /// Refreshes the values OuterSize and ImageOffset return; the X, Y and inner size setters
        /// call it, but edits that set padding or border attributes directly leave those values
        /// stale until the next call or Cache.
        /// </summary>
        protected void CacheRootProperties () {
            mOuterSize = ComputeOuterSize ();
            mImageOffset = ComputeImageOffset ();
        }

        /// <summary>
        /// The border counts on both sides. Example: width 400, padding left and right 5 each and
        /// border 2 give 400 + 5 + 5 + 2 + 2 = 414; height 300, padding top 10, bottom 0 give 300 +
        /// 10 + 0 + 4 = 314.
        /// </summary>
        public Size ComputeOuterSize () {
            int w = InnerWidth;
            int l = XmlNodeWrapper.GetAttributeInt (Root, "PaddingLeft", 0);
            int r = XmlNodeWrapper.GetAttributeInt (Root, "PaddingRight", 0);
            int b = XmlNodeWrapper.GetAttributeInt (Root, "BorderWidth", 0);
            int h = InnerHeight;
            int t = XmlNodeWrapper.GetAttributeInt (Root, "PaddingTop", 0);
            int o = XmlNodeWrapper.GetAttributeInt (Root, "PaddingBottom", 0);
            w += l + r + b + b;
            h += t + o + b + b;
            return new Size (w, h);
        }


        Point mImageOffset;
        public Point ImageOffset {
            get { return mImageOffset; }
        }


        /// <summary>
        /// The image starts inside the left or top padding and one border width. With padding left
        /// 5, padding top 10 and border 2 the offset is (7, 12).
        /// </summary>
        public Point ComputeImageOffset () {
            int b = XmlNodeWrapper.GetAttributeInt (Root, "BorderWidth", 0);
            int l = XmlNodeWrapper.GetAttributeInt (Root, "PaddingLeft", 0);
            int t = XmlNodeWrapper.GetAttributeInt (Root, "PaddingTop", 0);
            int x = l + b;
            int y = t + b;
            return new Point (x, y);
        }


        public IEnumerable<XmlAttribute> SyncableAttributes {
            get {
                // Every root attribute is yielded except the four names in UnsyncableAttributes.
                foreach (XmlAttribute attr in Root.Attributes)
                    if (!UnsyncableAttributes.Contains (attr.Name))
                        yield return attr;
            }
        }


        static StringList smUnsyncableAttributes = null;

        public static StringList UnsyncableAttributes {
            get {
                // Created on first use and then shared by every movie.
                if (smUnsyncableAttributes == null)
                    smUnsyncableAttributes = new StringList (new string [] {
                        "OldVersion", "X", "Y", "xml:lang"
                    });
                return smUnsyncableAttributes;
            }
        }


        protected override void Cache () {
            // Upgrading runs first so everything loaded below already sees the Collection names.
            Upgrade (Root);
            CacheRootProperties ();
            // Media managers are loaded only for a movie file that exists on disk, from the Videos
            // and Sounds folders next to it.
            if (SourceUrl != null && SourceUrl.DoesFileExist ()) {
                IUrl videosFolder = SourceUrl.ToFolder ().AddFolder ("Videos");
                mVideoManager.Load (videosFolder);
                IUrl soundsFolder = SourceUrl.ToFolder ().AddFolder ("Sounds");
                mSoundManager.Load (soundsFolder);
            }
            XmlNodeWrapper movieNode = new XmlNodeWrapper (Root);
            XmlNode skinNode = movieNode.AquireChild ("Skin");
            mSkinFile.LoadNode (skinNode);
            XmlNode variablesNode = movieNode.AquireChild ("Variables");
            mVariablesFile.LoadRoot (variablesNode);
            CacheTargetSet ();
            CacheConditionTagSet ();
            LoadLinkedProjectConditionTagSetFiles ();

            // Tested before the Frames element is acquired below, so the result reflects the file
            // as it was loaded.
            bool oldFormat = movieNode.LookupChild ("Frames") == null;
            XmlNode framesNode = movieNode.AquireChild ("Frames");
            XmlNode frameNode = movieNode.LookupChild ("Frame");
            
            // Fallback to old Frame elements, only for a file without a Frames element. The old
            // elements stay; once Frames is saved they are not copied again.
            if (frameNode != null && oldFormat) {
                XmlNodeList framenodes = movieNode.LookupChildren ("Frame");
                foreach (XmlNode node in framenodes) {
                    XmlNodeWrapper.AppendChildren (framesNode, node.OuterXml);
                }
            }
            // Each Frame node becomes a MimicFrameFile bound to that node, in document order; the
            // lists are appended to and are not emptied here.
            XmlNodeList frames = XmlNodeWrapper.LookupChildren (framesNode, "Frame");
            foreach (XmlNode node in frames) {
                MimicFrameFile frame = new MimicFrameFile (this);
                frame.LoadNode (node);
                mNormalFrames.Add (frame);
            }
            XmlNode mastersNode = movieNode.AquireChild ("MasterFrames");
            XmlNodeList masters = XmlNodeWrapper.LookupChildren (mastersNode, "Frame");
            foreach (XmlNode node in masters) {
                MimicFrameFile frame = new MimicFrameFile (this);
                frame.LoadNode (node);
                mMasterFrames.Add (frame);
            }

            // Without a source the name keeps its previous value.
            if (SourceUrl != null)
                mName = SourceUrl.GetFileName ();
        }


        void Upgrade (XmlNode node) {
            // Visits the children backwards and recurses into each element, so every element and
            // text node below the root is checked once.
            for (int i = node.ChildNodes.Count - 1; i >= 0; i --) {
                XmlNode child = node.ChildNodes [i];
                if (child.NodeType == XmlNodeType.Element) {
                    string conditions = XmlNodeWrapper.GetAttributeString (child, "Conditions", null);
                    if (conditions != null) {
                        StringList expression = new StringList ();
                        // Each comma-separated condition that starts with "Project." is replaced
                        // by its "Collection." form, for example "Project.Beta" becomes
                        // "Collection.Beta"; the attribute is rewritten only when the joined
                        // result differs from the original text.
                        expression.Load (conditions, ",");
                        for (int j = expression.Count - 1; j >= 0; j --) {
                            string condition = expression [j];
                            if (condition.StartsWith ("Project.")) {
                                string transformed = condition.Replace ("Project.", "Collection.");
                                expression.Remove (condition);
                                expression.Add (transformed);
                            }
                        }
                        string newconds = expression.ToString (',');
                        if (newconds != conditions)
                            XmlNodeWrapper.SetAttribute (child, "Conditions", newconds);
                    }
                    Upgrade (child);
                } else if (child.NodeType == XmlNodeType.Text) {
                    // value collects the replacements while transformed is the rest of the text
                    // still to scan. Example: "Hi [%=Project.Title%] and [%=System.FileName%]"
                    // turns into "Hi [%=Collection.Title%] and [%=System.FileName%]", because only
                    // names starting with "Project." are changed.
                    string value = child.InnerText;
                    if (value != null && value != "") {
                        string transformed = value;
                        while (true) {
                            int startVarIndex = transformed.IndexOf ("[%=");
                            if (startVarIndex == -1) {
                                // The text node is written only when a replacement changed
                                // something.
                                if (value != null && value != child.InnerText)
                                    child.InnerText = value;
                                break;
                            }
                            // The end marker is searched after the opening marker, so a stray "%]"
                            // that comes before the next "[%=" is skipped.
                            int endVarIndex = transformed.IndexOf ("%]", startVarIndex + 3);
                            if (endVarIndex == -1) {
                                if (value != null && value != child.InnerText)
                                    child.InnerText = value;
                                break;
                            }
                            // The name sits between the three characters of the opening marker and
                            // the closing marker.
                            string longname = transformed.Substring (startVarIndex + 3, endVarIndex - startVarIndex - 3);
                            if (!string.IsNullOrEmpty (longname) && longname.StartsWith ("Project.")) {
                                string transformed2 = "[%=" + longname.Replace ("Project.", "Collection.") + "%]";
                                string replaceText = "[%=" + longname + "%]";
                                value = value.Replace (replaceText, transformed2);
                            }
                            // Moves past the closing marker so the next pass searches the
                            // remaining text; when nothing is left the loop ends after writing the
                            // result.
                            endVarIndex += 2;
                            if (transformed.Length - endVarIndex <= 0) {
                                if (value != null && value != child.InnerText)
                                    child.InnerText = value;
                                break;
                            }
                            transformed = transformed.Substring (endVarIndex, transformed.Length - endVarIndex);
                        }
                    }
                }
            }
        }


        public override void Save () {
            /// Unload media that depends on the movie filename. To correctly save
            /// this information in the movie file, do SaveAs instead.
            IUrl videosFolder = SourceUrl.ToFolder ().AddFolder ("Videos");
            // Media are unloaded into the folders next to the current source file, so SourceUrl
            // must be set before saving.
            mVideoManager.Unload (videosFolder);
            IUrl soundsFolder = SourceUrl.ToFolder ().AddFolder ("Sounds");
            mSoundManager.Unload (soundsFolder);

            // Animation bitmaps and the frame's own bitmap are written before the URLs are made
            // relative to the base folder.
            foreach (MimicFrameFile frame in mNormalFrames) {
                frame.SaveUnsavedAnimationBitmaps (BaseUrl);
                frame.AssureLocalBitmap (MimicFrameFileType.Normal);
            }

            XmlNodeWrapper.MakeSafeUrls (BaseUrl, Root, "Frame", "Bitmap", "AbsoluteBitmap", BaseUrl);

            Uncache ();

            // Pseudo frames are removed so they never reach the file, written, and then rebuilt in
            // memory by the realignment after the save.
            RemovePseudoFrames ();

            XmlDocumentWrapper.Save (Document, SourceUrl);
            TryRealignFrames (true);

            // Maps each bitmap and animation frame image in use, resolved against the base folder,
            // to its frame.
            Dictionary<IUrl, MimicFrameFile> uniqueUrlToFrame = new Dictionary<IUrl, MimicFrameFile> ();
            foreach (MimicFrameFile frame in NormalFrames) {
                if (frame.BitmapUrl != null) {
                    Url url = new Url (BaseUrl, frame.BitmapUrl);
                    uniqueUrlToFrame [url] = frame;
                }
                foreach (Url image in frame.GetAFrameUrls ()) {
                    Url full = new Url (BaseUrl, image);
                    uniqueUrlToFrame [full] = frame;
                }
            }
            UrlList outputFiles = FileSystem.Shared.CollectFiles (BaseUrl, "*.bmp;*.jpg;*.png", FileTreeOperation.SkipReadOnlyDirectories);
            foreach (IUrl outputFile in outputFiles) {
                // Only unreferenced images whose names start with "Frame" are recycled; an
                // orphaned Frame7.png goes, while images with other names stay.
                if (!uniqueUrlToFrame.ContainsKey (outputFile) && outputFile.Name.StartsWith ("Frame"))
                    // Moves frame bitmaps to the system recycle bin
                    FileSystem.Shared.TryRecycle (outputFile);
            }
        }


        public void SaveAs (IUrl file) {
            SaveAs (file, null);
        }

        public void SaveAs (IUrl file, string fileNamePrefix) {
            if (fileNamePrefix == null)
                fileNamePrefix = "";
            // The new location is set first, because the media folders and frame bitmap names
            // below are derived from it.
            SourceUrl = file;

            // Unload media that depends on the movie filename. To correctly save
            // this information in the movie file, do SaveAs instead.
            IUrl videosFolder = SourceUrl.ToFolder ().AddFolder ("Videos");
            mVideoManager.Unload (videosFolder, fileNamePrefix);
            IUrl soundsFolder = SourceUrl.ToFolder ().AddFolder ("Sounds");
            mSoundManager.Unload (soundsFolder, fileNamePrefix);
            // Adds the prefix into sound effect references in the movie XML, so they match the
            // prefixed files just unloaded.
            UpdateUsedUserSounds (fileNamePrefix);

            Uncache ();
            // Running number for generated bitmap names; it starts at 1 and is shared by all
            // frames.
            int ngen = 1;
            IUrl dir = file.ToFolder ();
            FileSystem.Shared.CreateDirectory (dir);

            string main_snd = XmlNodeWrapper.GetAttributeString (Root, "SoundEffect", null);
            if (!string.IsNullOrEmpty (main_snd)) {
                Url usnd = new Url (main_snd);
                // Only a sound that still lives under the user's temporary folder is moved into
                // the movie's Sounds folder under a unique AudioClip.mp3 name; the attribute then
                // refers to it as "movie:" plus that name.
                if (Url.UserTempPath.IsPrefixOf (usnd)) {
                    if (!soundsFolder.DoesDirectoryExist ())
                        FileSystem.Shared.CreateDirectory (soundsFolder);
                    IUrl newSnd = FileSystem.Shared.GenerateUniqueUrl (soundsFolder.AddFile ("AudioClip.mp3"));
                    FileSystem.Shared.MoveFile (usnd, newSnd);
                    XmlNodeWrapper.SetAttribute (Root, "SoundEffect", "movie:" + newSnd.Name);
                }
            }

            foreach (MimicFrameFile frame in mNormalFrames) {
                IUrl oldBitmapRelativeUrl = frame.BitmapUrl;
                frame.SaveAnimationBitmaps (dir, fileNamePrefix);

                string snd = XmlNodeWrapper.GetAttributeString (frame.Root, "Video", null);
                if (!string.IsNullOrEmpty (snd)) {
                    Url usnd = new Url (snd);
                    // A frame video still under the temporary folder is moved and renamed by frame
                    // position: a frame with FrameIndex 0, a video ending in mp4 and an empty
                    // prefix gives Frame1.mp4, stored as "movie:Frame1.mp4".
                    if (Url.UserTempPath.IsPrefixOf (usnd)) {
                        if (!videosFolder.DoesDirectoryExist ())
                            FileSystem.Shared.CreateDirectory (videosFolder);
                        IUrl newSnd = videosFolder.AddFile (fileNamePrefix + "Frame" + (frame.FrameIndex + 1) + "." + usnd.Extension);
                        FileSystem.Shared.MoveFile (usnd, newSnd);
                        XmlNodeWrapper.SetAttribute (frame.Root, "Video", "movie:" + newSnd.Name);
                    }
                }

                /// The new FrameName should /not/ be set here, despite that the save-as
                /// function changes the context in which the frames are located. It goes
                /// against usability.
                frame.SourceUrl = file;
                /// If the frame's bitmap is still under its initial file name, it is
                /// copied to the new location on disk, as such along with its initial
                /// file name.
                if (oldBitmapRelativeUrl != null && oldBitmapRelativeUrl.DoesFileExist () && !dir.IsPrefixOf (oldBitmapRelativeUrl)) {
                    IUrl oldBitmapFile = dir.AddFile (fileNamePrefix + oldBitmapRelativeUrl.Name);
                    FileSystem.Shared.CopyFile (oldBitmapRelativeUrl, oldBitmapFile, DeleteOldAction.MaintainFile, ReadOnlyAction.Disallow);
                    IUrl oldBitmapRelativeNewUrl = oldBitmapFile.ToRelative (dir);
                    frame.BitmapUrl = oldBitmapRelativeNewUrl;
                } else {
                    /// If the frame's bitmap is unsaved, or if it has been renamed, it is
                    /// to be saved under the new movie's frame name convention, which
                    /// uses generic names internally. New names are generated, and when
                    /// the movie has been saved as loaded into memory for the first time,
                    /// the frames should be renamed to their generic file names as well
                    /// (FrameFN.png, where FN is an arbitrary running number.)
                    if (frame.OrigBitmap != null || frame.TemporaryBackend != null) {
                        string ext = "png";
                        if (frame.TemporaryBackend != null)
                            ext = frame.TemporaryBackend.Extension;
                        // Names already on disk are skipped: with prefix "Intro_" and an existing
                        // Intro_Frame1.png, the frame is saved as Intro_Frame2.png; a temporary
                        // file keeps its extension, otherwise png is used.
                        IUrl newBitmapFile = dir.AddFile (fileNamePrefix + "Frame" + (ngen ++), ext);
                        while (newBitmapFile.DoesFileExist ()) {
                            newBitmapFile = dir.AddFile (fileNamePrefix + "Frame" + (ngen ++), ext);
                        }
                        if (frame.TemporaryBackend != null) {
                            FileSystem.Shared.CopyFile (frame.TemporaryBackend, newBitmapFile, DeleteOldAction.MaintainFile, ReadOnlyAction.Disallow);
                            IUrl newBitmapRelativeUrl = newBitmapFile.ToRelative (dir);
                            frame.BitmapUrl = newBitmapRelativeUrl;
                            // Once the file is copied into the movie folder, the frame no longer
                            // needs its temporary source.
                            frame.ReleaseTemporaryBackend ();
                        } else {
                            using (Bitmap bitmap = MimicFrameFile.AssureMemoryImage (frame.OrigBitmap)) {
                                bitmap.Save (newBitmapFile.ToFileSystemPath ());
                                IUrl newBitmapRelativeUrl = newBitmapFile.ToRelative (dir);
                                frame.BitmapUrl = newBitmapRelativeUrl;
                            }
                        }
                    }
                }
            }

            XmlNodeWrapper.MakeSafeUrls (BaseUrl, Root, "Frame", "Bitmap", "AbsoluteBitmap", BaseUrl);
            // As in Save, pseudo frames are kept out of the written file and rebuilt in memory
            // afterwards.
            RemovePseudoFrames ();
            XmlDocumentWrapper.Save (Document, file);
            TryRealignFrames (true);
        }


        public MimicFrameFile AddFrame (Bitmap bm) {
            // The frame is appended to both the list and the Frames element; its image is held in
            // memory until SaveAs writes it under a generated name.
            mFrameCollectionChangeCount ++;
            ChangeCount ++;
            XmlNode frames = XmlNodeWrapper.AquireChild (Root, "Frames");
            MimicFrameFile frameFile = new MimicFrameFile (this);
            NormalFrames.Add (frameFile);
            frameFile.LoadNode (XmlNodeWrapper.AddChild (frames, "Frame"));
            frameFile.OrigBitmap = bm;
            return frameFile;
        }


        public MimicFrameFile AddFrame (IUrl bitmapFilePath) {
            // The file path is kept as the frame's temporary source; SaveAs copies it into the
            // movie folder and then releases it.
            mFrameCollectionChangeCount ++;
            ChangeCount ++;
            XmlNode frames = XmlNodeWrapper.AquireChild (Root, "Frames");
            MimicFrameFile frameFile = new MimicFrameFile (this);
            NormalFrames.Add (frameFile);
            frameFile.LoadNode (XmlNodeWrapper.AddChild (frames, "Frame"));
            frameFile.TemporaryBackend = bitmapFilePath;
            return frameFile;
        }


        public void InsertFrame (MimicFrameFile target, InsertWhere where, MimicFrameFile node) {
            // A null target means the frame is appended to this movie, which then must own the
            // frame; otherwise the frame must belong to the target's movie, or ArgumentException
            // is thrown.
            MimicMovieFile targetMovieFile = (target == null) ? this : target.Movie;
            if (targetMovieFile != node.Movie)
                throw new ArgumentException ();
            InsertFrameWithClone (target, where, node);
        }


        public MimicFrameFile InsertFrameWithClone (MimicFrameFile target, InsertWhere where, MimicFrameFile node) {
            // Inserts a frame next to a target frame, or at the end of this movie when the target
            // is null, cloning it first when it comes from another document.
            mFrameCollectionChangeCount ++;
            ChangeCount ++;

            MimicMovieFile targetMovieFile;
            XmlNode targetNode;
            InsertWhere targetRel;
            if (target == null) {
                /// Normal frames cannot be sub frames, the movie node becomes the
                /// destination object for the insert as a side effect. 
                targetMovieFile = this;
                targetNode = XmlNodeWrapper.AquireChild (Root, "Frames");
                targetRel = InsertWhere.LastChild;
            } else {
                targetMovieFile = target.Movie;
                targetNode = target.Root;
                targetRel = where;
            }

            // Within one document the node is moved as it is; across documents it is cloned, and
            // the clone gets a new MimicFrameFile bound to the target movie.
            if (targetNode.OwnerDocument == node.Root.OwnerDocument) {
                XmlNodeWrapper.Insert (targetNode, targetRel, node.Root);
            } else {
                XmlNode newFrameNode = XmlNodeWrapper.InsertWithClone (targetNode, targetRel, node.Root);
                XmlAttribute bitmap = newFrameNode.Attributes ["Bitmap"];
                IUrl bitmapUrl = node.BitmapUrl;
                // The clone's relative Bitmap attribute is replaced by the image itself, read from
                // the source frame's bitmap file and stored inline in the node.
                if (bitmap != null && bitmapUrl != null) {
                    newFrameNode.Attributes.Remove (bitmap);
                    using (Bitmap bm = new Bitmap (bitmapUrl.ToFileSystemPath ()))
                        MimicFrameFile.StoreInlineImage (newFrameNode, bm);
                }
                node = new MimicFrameFile (targetMovieFile);
                node.LoadNode (newFrameNode);
            }

            // Without a target the node is added at the end of this movie's normal list.
            if (target == null) {
                mNormalFrames.Add (node);
                return node;
            }

            // A frame that is already in the list throws instead of being listed twice.
            int index = mNormalFrames.IndexOf (node);
            if (index >= 0)
                throw new Exception ("Insert: Frame already in movie");

            int tindex = target.FrameIndex;
            // Links to later frames are shifted before the insert, from one past the target's
            // index; master targets update master frame links, normal targets notify every normal
            // frame.
            if (where == InsertWhere.BeforeSibling) {
                if (target.Type == MimicFrameFileType.Master) {
                    MasterFrameIndexWillChangeAt (tindex + 1, 1);
                } else if (target.Type == MimicFrameFileType.Normal) {
                    foreach (MimicFrameFile frame in NormalFrames)
                        frame.FrameIndexWillChangeAt (tindex + 1, +1);
                }
                target.FrameList.Insert (tindex, node);
                return node;
            } else if (where == InsertWhere.AfterSibling) {
                if (target.Type == MimicFrameFileType.Master) {
                    MasterFrameIndexWillChangeAt (tindex + 1, 1);
                } else if (target.Type == MimicFrameFileType.Normal) {
                    foreach (MimicFrameFile frame in NormalFrames)
                        frame.FrameIndexWillChangeAt (tindex + 1, +1);
                }
                target.FrameList.Insert (tindex + 1, node);
                return node;
            } else
                throw new ArgumentException ("Unsupported insert frame: " + where);
        }


        public void RemoveFrame (MimicFrameFile frame) {
            // Links are shifted from the frame's current index before it leaves the list, since
            // FrameIndex is read while the frame is still there.
            mFrameCollectionChangeCount ++;
            ChangeCount ++;

            if (frame.Type == MimicFrameFileType.Master) {
                MasterFrameIndexWillChangeAt (frame.FrameIndex, -1);
            } else if (frame.Type == MimicFrameFileType.Normal) {
                foreach (MimicFrameFile f in NormalFrames)
                    f.FrameIndexWillChangeAt (frame.FrameIndex, -1);
            }

            // A frame whose node is already detached is skipped in the XML step but still removed
            // from its list.
            if (frame.Root != null && frame.Root.ParentNode != null)
                frame.Root.ParentNode.RemoveChild (frame.Root);
            frame.FrameList.Remove (frame);
        }


        public void InsertFrameAt (int index, MimicFrameFile node) {
            mFrameCollectionChangeCount ++;
            ChangeCount ++;

            XmlNode frames = XmlNodeWrapper.AquireChild (Root, "Frames");
            // An index at or past the end appends. Otherwise the node is placed at that child
            // position in the Frames element and each frame is told indices from there shift by
            // one: inserting at 1 into four frames makes the node the second frame.
            if (index >= mNormalFrames.Count) {
                XmlNodeWrapper.Insert (frames, InsertWhere.LastChild, node.Root);
                mNormalFrames.Add (node);
            } else {
                XmlNodeWrapper.InsertChildAt (frames, index, node.Root);
                foreach (MimicFrameFile frame in mNormalFrames)
                    frame.FrameIndexWillChangeAt (index, +1);
                mNormalFrames.Insert (index, node);
            }
        }


        public void MasterFrameIndexWillChangeAt (int index, int dx) {
            // Links stored as numbers at or after index move by dx, on the root and on each normal
            // frame; a missing link reads -1 and stays put. Example: with BottomMasterFrame 3,
            // index 2 and dx +1, the link becomes 4.
            int bi = XmlNodeWrapper.GetAttributeInt (Root, "BottomMasterFrame", -1);
            if (bi >= index) {
                bi += dx;
                XmlNodeWrapper.SetAttribute (Root, "BottomMasterFrame", bi);
            }

            int ti = XmlNodeWrapper.GetAttributeInt (Root, "TopMasterFrame", -1);
            if (ti >= index) {
                ti += dx;
                XmlNodeWrapper.SetAttribute (Root, "TopMasterFrame", ti);
            }

            foreach (MimicFrameFile n in NormalFrames) {
                int frame_bi = XmlNodeWrapper.GetAttributeInt (n.Root, "BottomMasterFrame", -1);
                if (frame_bi >= index) {
                    frame_bi += dx;
                    XmlNodeWrapper.SetAttribute (n.Root, "BottomMasterFrame", frame_bi);
                }

                int frame_ti = XmlNodeWrapper.GetAttributeInt (n.Root, "TopMasterFrame", -1);
                if (frame_ti >= index) {
                    frame_ti += dx;
                    XmlNodeWrapper.SetAttribute (n.Root, "TopMasterFrame", frame_ti);
                }
            }
        }


        /// <summary>
        /// Only links equal to the old name are renamed, on the root and on each normal frame;
        /// numeric links are left to MasterFrameIndexWillChangeAt.
        /// </summary>
        public void UpdateMasterFrameName (string oldName, string newName) {
            if (XmlNodeWrapper.GetAttributeString (Root, "BottomMasterFrame", null) == oldName)
                XmlNodeWrapper.SetAttributeString (Root, "BottomMasterFrame", newName);

            if (XmlNodeWrapper.GetAttributeString (Root, "TopMasterFrame", null) == oldName)
                XmlNodeWrapper.SetAttributeString (Root, "TopMasterFrame", newName);

            foreach (MimicFrameFile nframe in NormalFrames) {
                if (XmlNodeWrapper.GetAttributeString (nframe.Root, "BottomMasterFrame", null) == oldName)
                    XmlNodeWrapper.SetAttributeString (nframe.Root, "BottomMasterFrame", newName);

                if (XmlNodeWrapper.GetAttributeString (nframe.Root, "TopMasterFrame", null) == oldName)
                    XmlNodeWrapper.SetAttributeString (nframe.Root, "TopMasterFrame", newName);
            }
        }


        /// <summary>
        /// Used during upgrades to merge master frame changes down into the frames,
        /// because the upgraded system will have a blank sheet with a single active master
        /// frame at each time point. The merge routine is based on the logic that the
        /// shapes of the bottom master frame come first, then the shapes of the frame,
        /// and then the shapes of the top master frame.
        /// Shapes are merged thus that the shapes in the master frames are added around
        /// the shapes lists in the normal frames. Attributes like BackgroundColor and Border
        /// are evaluated for whether the style information is set in the top or bottom master 
        /// frames and if that is the case, preference is given to that over all the other settings.
        /// </summary>
        public static void MergeMasterFrames (XmlNode movie) {            
            XmlNodeWrapper eMovie = new XmlNodeWrapper (movie);
            // defTopMF holds the movie's BottomMasterFrame value and serves as the default bottom
            // link of each frame; defBottomMF holds TopMasterFrame and serves as the default top
            // link.
            string defTopMF = eMovie.GetAttributeString ("BottomMasterFrame");
            string defBottomMF = eMovie.GetAttributeString ("TopMasterFrame");
            XmlNode frames = eMovie.AquireChild ("Frames");
            XmlNode masterFrames = eMovie.AquireChild ("MasterFrames");
            foreach (XmlNode frameNode in frames.ChildNodes) {
                XmlNodeWrapper efn = new XmlNodeWrapper (frameNode);
                
                XmlNode bottomMasterFrame = null;
                string bottomMFName = efn.GetAttributeString ("BottomMasterFrame");
                // A frame without its own link uses the movie default, and "none" means the frame
                // has no bottom master frame at all.
                if (bottomMFName == null)
                    bottomMFName = defTopMF;
                else if (bottomMFName == "none")
                    bottomMFName = null;
                // A positive number picks the master by one-based position among the MasterFrames
                // element's child nodes, and is ignored when out of range; any other non-empty
                // text looks the master up by its Name attribute.
                int bottomMFIndex = Value.GetIntValue (bottomMFName, 0);
                if (bottomMFIndex > 0) {
                    if (bottomMFIndex <= masterFrames.ChildNodes.Count)
                        bottomMasterFrame = masterFrames.ChildNodes [bottomMFIndex - 1];
                } else if (!string.IsNullOrEmpty (bottomMFName))
                    bottomMasterFrame = XmlNodeWrapper.AquireChildWithAttribute (masterFrames, "Frame", "Name", bottomMFName);

                XmlNode topMasterFrame = null;
                string topMFName = efn.GetAttributeString ("TopMasterFrame");
                if (topMFName == null)
                    topMFName = defBottomMF;
                else if (topMFName == "none")
                    topMFName = null;
                int topMFIndex = Value.GetIntValue (topMFName, 0);
                if (topMFIndex > 0) {
                    if (topMFIndex <= masterFrames.ChildNodes.Count)
                        topMasterFrame = masterFrames.ChildNodes [topMFIndex - 1];
                } else if (!string.IsNullOrEmpty (topMFName))
                    topMasterFrame = XmlNodeWrapper.AquireChildWithAttribute (masterFrames, "Frame", "Name", topMFName);

                // Shapes are concatenated bottom master first, then the frame's own, then the top
                // master, so top master shapes end up last.
                StringBuilder mergeShapesSB = new StringBuilder ();
                List<XmlAttribute> mergeAttributes = new List<XmlAttribute> ();

                // These flags record which of the three frames set Border or BackgroundType; they
                // decide whose colors win.
                bool originalBottomBorder = (XmlNodeWrapper.GetAttributeString (bottomMasterFrame, "Border", null) != null);
                bool originalBottomBackgroundType = (XmlNodeWrapper.GetAttributeString (bottomMasterFrame, "BackgroundType", null) != null);
                bool frameDifBorder = (efn.GetAttributeString ("Border", null) != null);
                bool frameDifBackgroundType = (efn.GetAttributeString ("BackgroundType", null) != null);
                bool originalTopBorder = (XmlNodeWrapper.GetAttributeString (topMasterFrame, "Border", null) != null);
                bool originalTopBackgroundType = (XmlNodeWrapper.GetAttributeString (topMasterFrame, "BackgroundType", null) != null);
                if (bottomMasterFrame != null) {
                    XmlNode bottomShapes = XmlNodeWrapper.AquireChild (XmlNodeWrapper.AquireChild (bottomMasterFrame, "Shapes"), "Shapes");
                    mergeShapesSB.Append (bottomShapes.InnerXml);
                    foreach (XmlAttribute a in bottomMasterFrame.Attributes) {
                        if (a.Name == "TimeSpan" || a.Name == "TimeSpanned" || a.Name == "Name")
                            continue;
                        // Bottom colors apply only when the bottom master sets the style and
                        // neither the frame nor the top master does. Example: bottom sets Border,
                        // frame and top do not, so the bottom's BorderColor is used and the
                        // frame's own is skipped.
                        if (a.Name == "BorderColor" && !(originalBottomBorder && !frameDifBorder && !originalTopBorder))
                            continue;
                        if (a.Name == "BackgroundColor" && !(originalBottomBackgroundType && !frameDifBackgroundType && !originalTopBackgroundType))
                            continue;
                        if (a.Name == "BackgroundColorAlt" && !(originalBottomBackgroundType && !frameDifBackgroundType && !originalTopBackgroundType))
                            continue;

                        mergeAttributes.Add (a);
                    }
                }
                XmlNode frameShapes = XmlNodeWrapper.AquireChild (efn.AquireChild ("Shapes"), "Shapes");
                mergeShapesSB.Append (frameShapes.InnerXml);
                foreach (XmlAttribute a in frameNode.Attributes) {
                    // The frame's own colors give way when the bottom master sets the style and
                    // the frame does not, or when the top master sets it.
                    if (a.Name == "BorderColor" && ((originalBottomBorder && !frameDifBorder) || originalTopBorder))
                        continue;
                    if (a.Name == "BackgroundColor" && ((originalBottomBackgroundType && !frameDifBackgroundType) || originalTopBackgroundType))
                        continue;
                    if (a.Name == "BackgroundColorAlt" && ((originalBottomBackgroundType && !frameDifBackgroundType) || originalTopBackgroundType))
                        continue;

                    mergeAttributes.Add (a);
                }
                if (topMasterFrame != null) {
                    XmlNode topShapes = XmlNodeWrapper.AquireChild (XmlNodeWrapper.AquireChild (topMasterFrame, "Shapes"), "Shapes");
                    mergeShapesSB.Append (topShapes.InnerXml);
                    foreach (XmlAttribute a in topMasterFrame.Attributes) {
                        if (a.Name == "TimeSpan" || a.Name == "TimeSpanned" || a.Name == "Name")
                            continue;
                        // The top master's colors apply only when it sets the style itself;
                        // attributes are applied in collection order, so a top value overrides
                        // earlier ones.
                        if (a.Name == "BorderColor" && !originalTopBorder)
                            continue;
                        if (a.Name == "BackgroundColor" && !originalTopBackgroundType)
                            continue;
                        if (a.Name == "BackgroundColorAlt" && !originalTopBackgroundType)
                            continue;

                        mergeAttributes.Add (a);
                    }
                }
                // The merged shapes replace the frame's inner Shapes content, and each collected
                // attribute is written onto the frame.
                frameShapes.InnerXml = mergeShapesSB.ToString ();
                foreach (XmlAttribute a in mergeAttributes)
                    efn.SetAttribute (a.Name, a.Value);
            }
        }


        public void UpdateNormalFrameName (string oldName, string newName) {
            foreach (MimicFrameFile frame in NormalFrames)
                frame.UpdateNormalFrameName (oldName, newName);
        }


        /// <summary>
        /// Null or empty text, or no master frames, gives null.
        /// </summary>
        public MimicFrameFile ResolveMasterFrameLink (string src) {
            if (string.IsNullOrEmpty (src))
                return null;
            if (MasterFrames == null)
                return null;

            Value val = new Value (src);
            int index;
            // A number is a one-based position: "2" returns the second master frame when there are
            // at least two. A number out of range falls through to a name match, compared without
            // regard to case.
            if (val.Unit == CoreKit.Unit.Number) {
                index = (int)val.NumberValue - 1;
                if (index >= 0 && index < MasterFrames.Count) {
                    return MasterFrames [index];
                }
            }
            foreach (MimicFrameFile frame in MasterFrames) {
                if (string.Equals (frame.Name, src, StringComparison.InvariantCultureIgnoreCase)) {
                    return frame;
                }
            }
            return null;
        }


        /// <summary>
        /// Collects the bitmaps of all frames of the movie file at the specified
        /// location, including the bitmaps of their animation frames, resolved
        /// relative to the folder of the movie file.
        /// </summary>
        public static UrlList CollectFrameBitmaps (IUrl url) {
            UrlList result = new UrlList ();
            XmlDocument doc = new XmlDocument ();
            // Reads the movie file from disk, not this object's document; a file without a Frames
            // element gives an empty list.
            XmlDocumentWrapper.Load (doc, url);
            IUrl baseUrl = url.ToFolder ();
            XmlNode frames = XmlNodeWrapper.LookupChild (doc.DocumentElement, "Frames");
            if (frames == null)
                return result;
            foreach (XmlNode node in frames) {
                if (node.Name != "Frame")
                    continue;
                // Animation frame bitmaps are gathered only for frames that have a Bitmap
                // themselves; AddUnique keeps each resolved URL once.
                string name = XmlNodeWrapper.GetAttributeString (node, "Bitmap", null);
                if (name != null) {
                    Url tmp = new Url (baseUrl, name);
                    result.AddUnique (tmp);
                    XmlNode aframes = XmlNodeWrapper.LookupChild (node, "AFrames");
                    if (aframes != null) {
                        foreach (XmlNode aframe in aframes.ChildNodes) {
                            if (aframe.Name != "AFrame")
                                continue;
                            string aname = XmlNodeWrapper.GetAttributeString (aframe, "Bitmap", null);
                            if (aname != null) {
                                Url atmp = new Url (baseUrl, aname);
                                result.AddUnique (atmp);
                            }
                        }
                    }
                }
            }
            return result;
        }


        public StringList CollectFrameNames () {
            StringList result = new StringList ();
            // Unnamed frames are skipped and repeated names are kept once.
            foreach (MimicFrameFile frame in mNormalFrames) {
                if (frame.Name != null && frame.Name != "")
                    result.AddUnique (frame.Name);
            }
            return result;
        }


        /// <summary>
        /// Stores the frame sequencing in the xml tree, appending each frame node to the
        /// frames element in sequence.
        /// </summary>
        public void StoreFrameSequence () {
            // Empties the Frames element and appends each frame node again in list order, so the
            // XML order matches the list after reordering.
            XmlNode frames = XmlNodeWrapper.AquireChild (Root, "Frames");
            XmlNodeWrapper.SetChildren (frames, "");
            foreach (MimicFrameFile frameEntry in mNormalFrames) {
                frames.AppendChild (frameEntry.Root);
            }
        }


        /// <summary>
        /// Sets the file URL for the movie. The movie frames will later be resolved relative to this
        /// base URL when they are loaded (until they are loaded once, and then their original
        /// filename is preserved).
        /// </summary>
        public void SetSourceUrl (IUrl url) {
            SourceUrl = url;
            // Only normal frames take the new URL; master frames keep theirs.
            foreach (MimicFrameFile frame in mNormalFrames)
                frame.SourceUrl = url;
        }


        public MimicFrameFile LookupFrame (string arg) {
            // A number is a one-based position and returns null when out of range, without trying
            // a name; any other text must equal a frame name exactly, case included.
            Value val = new Value (arg);
            int index;
            if (val.Unit == CoreKit.Unit.Number) {
                index = (int)val.NumberValue - 1;
                if (index >= 0 && index < mNormalFrames.Count) {
                    return mNormalFrames [index];
                }
                return null;
            }
            foreach (MimicFrameFile mff in mNormalFrames) {
                string name = mff.Name;
                if (string.Equals (name, arg))
                    return mff;
            }
            return null;
        }


        /// <summary>
        /// Collects all the sounds that are used by the project, to enable copying only the ones
        /// that are needed, or to generate a list of the differences between compositions and such.
        /// </summary>
        /// <returns>A list of the file paths of the used sounds.</returns>
        public StringList CollectUsedUserSounds () {
            // Walks every normal and master frame, which can first add the navigation master
            // frame.
            StringList result = new StringList ();
            foreach (MimicFrameFile frame in AllFrames)
                CollectUsedUserSounds (frame.Root, result);
            return result;
        }


        public static void CollectUsedUserSounds (XmlNode root, StringList list) {
            // A sound counts when effects are enabled for the node, or the node is a Sound
            // element, and it is neither a "system" sound nor a file with the snd extension; names
            // are stored once, compared without case.
            string effect = XmlNodeWrapper.GetInheritedAttributeString (root, "SoundEffect", null);
            bool enable = XmlNodeWrapper.GetInheritedAttributeBool (root, "EnableSoundEffect", false);
            if (root.LocalName == "Sound")
                enable = true;
            if (enable && !string.IsNullOrEmpty (effect)) {
                Url effectUrl = new Url (effect);
                if (effectUrl.Scheme != "system" && ! effectUrl.HasExtensionIn ("snd"))
                    list.AddUniqueNoCase (effectUrl.ToNoScheme ().ToString ());
            }

            foreach (XmlNode child in root.ChildNodes) {
                if (child.NodeType == XmlNodeType.Element)
                    CollectUsedUserSounds (child, list);
            }
        }


        public bool UsedUserSoundsContainWav () {
            // The check is on the file name ending, compared without case.
            foreach (string sound in CollectUsedUserSounds ()) {
                if (sound.EndsWith (".wav", StringComparison.InvariantCultureIgnoreCase))
                    return true;
            }
            return false;
        }


        public void UpdateUsedUserSounds (string fileNamePrefix) {
            UpdateUsedUserSounds (Root, fileNamePrefix);
        }


        public static void UpdateUsedUserSounds (XmlNode root, string fileNamePrefix) {
            // The prefix is inserted right after the first colon: "movie:Click.wav" with prefix
            // "Intro_" becomes "movie:Intro_Click.wav"; text without a colon gets the prefix at
            // its start. System sounds and snd files keep their names.
            XmlNodeWrapper n = new XmlNodeWrapper (root);
            string effect = n.GetAttributeString ("SoundEffect", null);
            if (!string.IsNullOrEmpty (effect)) {
                Url effectUrl = new Url (effect);
                if (effectUrl.Scheme != "system" && !effectUrl.HasExtensionIn ("snd")) {
                    effect = effect.Insert (effect.IndexOf (':') + 1, fileNamePrefix);
                    n.SetAttribute ("SoundEffect", effect);
                }
            }
            foreach (XmlNode child in root.ChildNodes) {
                if (child.NodeType == XmlNodeType.Element)
                    UpdateUsedUserSounds (child, fileNamePrefix);
            }
        }


        public VariableFormatter GetFormatter (IVariableSource varSrc) {
            // Sets are searched in the order added: this movie's variables, then the project's for
            // a real project, then the linked project's sets.
            VariableFormatter result = new VariableFormatter ();
            result.SourceUrl = SourceUrl;
            result.TargetUrl = SourceUrl;
            result.VariableSets.Clear ();
            result.VariableSource = varSrc;
            result.VariableSets.Add (VariablesFile);
            if (Project != null) {
                if (!Project.IsTemporaryProject)
                    result.VariableSets.Add (Project.VariablesFile);
                string project = GetLinkedProject ();
                if (project != null)
                    result.AddProjectSets (project);
            }
            return result;
        }


        public string GetVariableValue (string longname) {
            string set, prop;
            // The long name is split into its set and property parts, which LookupVariable
            // resolves.
            VariableFormatter.SplitLongVariable (longname, out set, out prop);
            return LookupVariable (set, prop);
        }


        public string LookupVariable (string set, string prop) {
            if (set == "System") {
                // System properties are answered from this movie and its project; every other
                // name, and any System property not listed here, goes to the project lookup.
                if (prop == "FrameCount") {
                    int count = mNormalFrames.Count;
                    return count.ToString ();
                }
                if (prop == "FirstFrameName") {
                    if (mNormalFrames.Count == 0)
                        return null;
                    return mNormalFrames [0].Name;
                }
                if (prop == "LastFrameName") {
                    if (mNormalFrames.Count == 0)
                        return null;
                    return mNormalFrames [mNormalFrames.Count - 1].Name;
                }
                if (prop == "SectionIndex") {
                    // Section numbers are counted in the project's section list. For the third
                    // section, SectionIndex gives "3", NextSectionIndex "3" and
                    // PreviousSectionIndex "1"; a movie not in the list gives null.
                    if (mProject == null || mProject.IsTemporaryProject)
                        return null;
                    UrlList sections = mProject.CollectSectionUrls ();
                    int index = sections.IndexOf (SourceUrl) + 1;
                    if (index == 0)
                        return null;
                    return index.ToString ();
                }
                if (prop == "NextSectionIndex") {
                    if (mProject == null || mProject.IsTemporaryProject)
                        return null;
                    UrlList sections = mProject.CollectSectionUrls ();
                    int index = sections.IndexOf (SourceUrl);
                    if (index == -1)
                        return null;
                    return (index + 1).ToString ();
                }
                if (prop == "PreviousSectionIndex") {
                    if (mProject == null || mProject.IsTemporaryProject)
                        return null;
                    UrlList sections = mProject.CollectSectionUrls ();
                    int index = sections.IndexOf (SourceUrl);
                    if (index == -1)
                        return null;
                    return (index - 1).ToString ();
                }
                if (prop == "SectionTitle") {
                    if (mProject == null || mProject.IsTemporaryProject)
                        return null;
                    UrlList sections = mProject.CollectSectionUrls ();
                    int index = sections.IndexOf (SourceUrl);
                    if (index == -1)
                        return null;
                    return sections [index].Title;
                }
                if (prop == "NextSectionTitle") {
                    if (mProject == null || mProject.IsTemporaryProject)
                        return null;
                    UrlList sections = mProject.CollectSectionUrls ();
                    int index = sections.IndexOf (SourceUrl);
                    if (index == -1)
                        return null;
                    // The last section has no next title and the first has no previous one, so
                    // both return null.
                    if (index >= sections.Count - 1)
                        return null;
                    return sections [index + 1].Title;
                }
                if (prop == "PreviousSectionTitle") {
                    if (mProject == null || mProject.IsTemporaryProject)
                        return null;
                    UrlList sections = mProject.CollectSectionUrls ();
                    int index = sections.IndexOf (SourceUrl);
                    if (index == -1)
                        return null;
                    if (index < 1)
                        return null;
                    return sections [index - 1].Title;
                }
                if (prop == "FirstSectionTitle") {
                    if (mProject == null || mProject.IsTemporaryProject)
                        return null;
                    UrlList sections = mProject.CollectSectionUrls ();
                    if (sections.Count == 0)
                        return null;
                    return sections [0].Title;
                }
                if (prop == "LastSectionTitle") {
                    if (mProject == null || mProject.IsTemporaryProject)
                        return null;
                    UrlList sections = mProject.CollectSectionUrls ();
                    if (sections.Count == 0)
                        return null;
                    return sections [sections.Count - 1].Title;
                }
                if (prop == "FileName") {
                    return SourceUrl.GetFileName ();
                }
                if (prop == "SourceFile") {
                    return SourceUrl.GetFileNameAndExtension ();
                }
            }
            // Temporary or missing projects hold no variables, so the lookup ends with null.
            if (mProject == null || mProject.IsTemporaryProject)
                return null;
            return mProject.LookupVariable (set, prop);
        }


        /// <summary>
        /// Appends a movie's movie frames.
        /// </summary>
        public void Append (MimicMovieFile movieToAppend) {
            // Imports the other movie's Frames children into this document's Frames element; only
            // the XML tree changes, not mNormalFrames.
            XmlDocument doc = Root.OwnerDocument;
            XmlNode frames = XmlNodeWrapper.LookupChild (Root, "Frames");
            foreach (XmlNode frame in XmlNodeWrapper.LookupChild (movieToAppend.Root, "Frames")) {
                XmlNode imported = doc.ImportNode (frame, true);
                frames.AppendChild (imported);
            }
        }


        /// <summary>
        /// Gets or sets the flag that determines whether single file output
        /// is to be written for the movies.
        /// </summary>
        public bool SingleFileOutput {
            // A missing attribute reads as true.
            get { return Value.GetBooleanValue (LookupAttributeString ("SingleFileOutput", "true"), true); }
            set { XmlNodeWrapper.SetAttribute (Root, "SingleFileOutput", value); }
        }


        /// <summary>
        /// This provider offers no tag selection or file conditions; these members throw
        /// NotSupportedException.
        /// </summary>
        public TELTATRO.CoreKit.StringList SelectConditionTags (TELTATRO.CoreKit.StringList current, object refw, out bool success) {
            throw new NotSupportedException ();
        }


        public TELTATRO.CoreKit.StringList SelectConditionTags (TELTATRO.CoreKit.StringList current, object refw, ref string action, out bool success) {
            throw new NotSupportedException ();
        }


        public CoreKit.StringList GetConditionsForFile (CoreKit.IUrl url) {
            throw new NotSupportedException ();
        }


        public CoreKit.StringList GetAllConditionsForFile (CoreKit.IUrl url) {
            throw new NotSupportedException ();
        }


        public TELTATRO.CoreKit.StringList SelectConditionTags (TELTATRO.CoreKit.StringList current, object refw) {
            throw new NotSupportedException ();
        }


        public TELTATRO.CoreKit.StringList SelectConditionTags (TELTATRO.CoreKit.StringList current, object refw, ref string action) {
            throw new NotSupportedException ();
        }


        public TELTATRO.CoreKit.IUrl GetUserConditionTagExpressionsFile () {
            throw new NotSupportedException ();
        }


        public StringList GetConditionTags () {
            // Combines the long tag names of this movie, the project when it is real, and each
            // linked project's set, keeping each name once.
            StringList result = new StringList ();
            result.AddUnique (ConditionTagSetFile.CollectLongNames ());
            if (Project != null && !Project.IsTemporaryProject)
                result.AddUnique (Project.ConditionTagSetFile.CollectLongNames ());
            foreach (ConditionTagSetFile linkedSet in LinkedProjectConditionTagSetFiles)
                result.AddUnique (linkedSet.CollectLongNames ());
            return result;
        }

        public List<Color> GetConditionTagBackgroundColors (StringList longnames) {
            List<Color> result = new List<Color> ();
            foreach (string longname in longnames)
                result.Add (GetConditionTagBackgroundColor (longname));
            return result;
        }

        public Color GetConditionTagBackgroundColor (string longname) {
            string color = null;
            string defaultColor = "White";
            string project = null;
            string name = null;
            // The long name is split into a set name and a tag name. The movie's own set answers
            // for the movie's name, or for "Movie" when there is no real project; "Collection"
            // goes to the project; other names go to the matching linked set, and anything
            // unresolved falls back to white.
            ConditionTagSetFile.SplitLongConditionTag (longname, ref project, ref name);
            if (name == null) {
                color = defaultColor;
            } else if (project == Name || ((Project == null || Project.IsTemporaryProject) && project == "Movie")) {
                color = ConditionTagSetFile.LookupBackgroundColor (name, defaultColor);
            } else if (project == "Collection" && Project != null && !Project.IsTemporaryProject) {
                color = Project.ConditionTagSetFile.LookupBackgroundColor (name, defaultColor);
            } else {
                foreach (ConditionTagSetFile linkedSet in LinkedProjectConditionTagSetFiles) {
                    if (project == linkedSet.Name) {
                        color = linkedSet.LookupBackgroundColor (name, defaultColor);
                        break;
                    }
                }
            }
            return Dialog.ParseColor (color, Color.White);
        }

        public bool GetConditionTagDefaultState (string longname) {
            // Every tag starts out off.
            return false;
        }


        public override string ConditionTagExpression {
            get {
                // A real project's expression replaces the movie's own; otherwise the base value
                // is used.
                if (Project == null || Project.IsTemporaryProject)
                    return base.ConditionTagExpression;
                return Project.ConditionTagExpression;
            }
        }

    }
}
