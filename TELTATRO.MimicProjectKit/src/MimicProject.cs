/*
 * Models a mimic project as an XML document with a MimicProject root, and it owns the list of
 * movie files plus skin, variables, target set and condition tag set sub-files. Cache first syncs
 * the movie list with the *.mimovf folders on disk and upgrades old condition tag expressions in
 * place. It then binds each sub-file to a named child element of the root. The Sections element
 * lists movies by Link attributes relative to BaseUrl; AquireSections reconciles it with the
 * loaded movies, and FindSection resolves a section by index, title or URL. In temporary mode most
 * settings are read from the current or first movie, and static helpers locate language skins in
 * the user folder and in resources.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Xml;

using TELTATRO.AppKit;
using TELTATRO.CoreKit;
using TELTATRO.XmlKit;
using TELTATRO.XmlConditionsKit;
using TELTATRO.XmlStylesKit;

namespace TELTATRO.MimicProjectKit
{
    #region MimicProject
    public partial class MimicProject : MimicFile,
        IProject,
        IConditionTagProvider,
        IVariableSource
    {
        MimicMovieFile mCurrentEditableMovie;
        /// <summary>
        /// Set by AquireMovie to the first movie acquired while it is null, and cleared by
        /// ReleaseMovie. Temporary-mode properties such as OutputType, OutputFolder and Language
        /// read or write through it.
        /// </summary>
        MimicMovieFile mCurrentMovie;
        /// <summary>
        /// Cleared by ReleaseMovie when the released movie's editor is this one, so it does not
        /// outlive that movie.
        /// </summary>
        IMimicMovieEditor mCurrentMovieEditor;
        IMimicProjectEditor mCurrentEditor;
        /// <summary>
        /// Set through IsTemporaryProject or InitTemporaryProject. When true, ReadFileSystem
        /// returns at once, FindSection(IUrl) finds nothing, and several settings come from a movie
        /// instead of the project's attributes.
        /// </summary>
        bool mIsTemporaryProject;
        /// <summary>
        /// Kept sorted by Name through CompareMovies after AddMovie, after ReadFileSystem changes,
        /// and after AquireMovie in non-temporary projects. In temporary projects insertion order
        /// is kept, so index 0 is the first movie acquired.
        /// </summary>
        List<MimicMovieFile> mMovies = new List<MimicMovieFile>();
        /// <summary>
        /// Held only in this field; the shown code never writes it to the XML document.
        /// </summary>
        MasterFrameMode mMasterFrameMode = MasterFrameMode.All;
        MimicSkinFile mSkinFile;
        VariablesFile mVariablesFile;
        ConditionTagSetFile mConditionTagSetFile;
        XmlFile mTargetSetFile;

        public MimicProject()
            : base(null)
        {
            // Points the inherited mProject at this instance, because a project has no owning
            // project and passed null to the base.
            mProject = this;

            // Setup Document
            XmlDocument doc = new XmlDocument();
            // Cache later reads the Skin, Variables, TargetSet and ConditionTagSet children of
            // this root.
            doc.InnerXml = "<MimicProject/>";
            this.Document = doc;

            // Create the skin file
            mSkinFile = new MimicSkinFile(this);

            mTargetSetFile = new XmlFile();

            mVariablesFile = new VariablesFile();
            mVariablesFile.Name = "Collection";

            mConditionTagSetFile = new ConditionTagSetFile();
            // The set name "Collection" is what GetConditionTagBackgroundColor matches to this
            // project's own tags. Upgrade also renames "Project." tag references to "Collection."
            // to match it.
            mConditionTagSetFile.Name = "Collection";
        }

        #region Clear
        protected override void Clear()
        {
            // Each movie is disposed before the list is emptied, so no movie stays alive after the
            // project clears.
            foreach (MimicMovieFile file in mMovies)
                file.Dispose();
            mMovies.Clear();

            base.Clear();
        }
        #endregion
      
        #region Sections

        #region AquireSections
        /// <summary>
        /// Makes the Sections list match the loaded movies and returns the Sections node. The
        /// dictionary serves as a set of resolved links. An entry whose link matches no loaded
        /// movie is removed, and a movie with no entry gets a new Section appended with its link
        /// relative to BaseUrl. Example: entries a, b and movies b, c give entries b, c.
        /// </summary>
        public XmlNode AquireSections()
        {
            Dictionary<IUrl, IUrl> dict = new Dictionary<IUrl, IUrl>();
            XmlNode node = Root.AquirePath("Sections");
            CustomXmlNodeList extra = new CustomXmlNodeList();
            foreach (XmlNode child in node)
            {
                string link = child.GetAttributeString("Link", "");
                Url url = new Url(this.BaseUrl, link);
                dict[url] = url;
                if (FindMovie(url) == null)
                    extra.Add(child);
            }
            foreach (MimicMovieFile file in mMovies)
            {
                if (!dict.ContainsKey(file.SourceUrl))
                {
                    XmlNode child = node.AddChild("Section");
                    Url u = file.SourceUrl.ToRelative(BaseUrl);
                    child.SetAttribute("Link", u.ToString());
                }
            }
            foreach (XmlNode child in extra)
                child.ParentNode.RemoveChild(child);
            return node;
        }
        #endregion

        #region CollectSectionNames
        /// <summary>
        /// Returns the file name of each Link resolved against BaseUrl, in document order. Unlike
        /// AquireSections it does not reconcile the entries with the movies.
        /// </summary>
        public StringList CollectSectionNames()
        {
            StringList list = new StringList();
            XmlNode node = Root.AquirePath("Sections");
            foreach (XmlNode child in node)
            {
                string link = child.GetAttributeString("Link", "");
                Url url = new Url(this.BaseUrl, link);
                list.Add(url.GetFileName());
            }
            return list;
        }
        #endregion

        #region CollectSectionUrls
        /// <summary>
        /// Each URL carries the entry's Title attribute, which is "" when the attribute is missing.
        /// </summary>
        public UrlList CollectSectionUrls()
        {
            UrlList list = new UrlList();
            XmlNode node = Root.AquirePath("Sections");
            foreach (XmlNode child in node)
            {
                string link = child.GetAttributeString("Link", "");
                string title = child.GetAttributeString("Title", "");
                Url url = new Url(this.BaseUrl, link);
                url.Title = title;
                list.Add(url);
            }
            return list;
        }
        #endregion

        #region FindPreviousSection
        /// <summary>
        /// Returns the sibling before the movie's section entry. It returns null when the movie has
        /// no entry or its entry is first.
        /// </summary>
        public XmlNode FindPreviousSection(MimicMovieFile file)
        {
            XmlNode node = FindSection(file.SourceUrl);
            if (node == null)
                return null;
            return node.PreviousSibling;
        }
        #endregion

        #region FindNextSection
        /// <summary>
        /// Returns the sibling after the movie's section entry. It returns null when the movie has
        /// no entry or its entry is last.
        /// </summary>
        public XmlNode FindNextSection(MimicMovieFile file)
        {
            XmlNode node = FindSection(file.SourceUrl);
            if (node == null)
                return null;
            return node.NextSibling;
        }
        #endregion

        #region FindSection
        /// <summary>
        /// Tries three lookups in order: a 1-based number, a case-insensitive Title, then a URL.
        /// Example: "2" gives the second child, "-1" gives the last child, and "0" gives index -1
        /// and so null. A fraction is truncated by the int cast, so "2.7" also gives the second
        /// child.
        /// </summary>
        public XmlNode FindSection(string name)
        {
            XmlNode node = Root.AquirePath("Sections");

            // Kind of unit?
            Value number = new Value(name);
            if (number.Unit == Unit.Number)
            {
                if (node == null)
                    return null;

                // We allow -1 to end -> give last node
                if (number.NumberValue == -1)
                {
                    if (node.ChildNodes.Count == 0)
                        return null;
                    return node.ChildNodes[node.ChildNodes.Count - 1];
                }

                // find child with given index
                int index = (int)number.NumberValue - 1;
                if (index >= 0 && index < node.ChildNodes.Count)
                    return node.ChildNodes[index];
                return null;
            }

            // try title
            foreach (XmlNode child in node)
            {
                string title = child.GetAttributeString("Title", "");
                if (title.Equals(name, System.StringComparison.InvariantCultureIgnoreCase))
                    return child;
            }

            // try url
            {
                // First tries the name as given. It then tries again with the movie extension, so
                // a bare name such as "Intro" can match its movie file.
                Url url = new Url(name);
                XmlNode child = FindSection(url);
                if (child != null)
                    return child;

                url.Extension = MimicMovieFile.Extension;
                child = FindSection(url);
                if (child != null)
                    return child;
            }
            return null;
        }
        #endregion

        #region FindSection
        /// <summary>
        /// Resolves a URL to its section entry in two passes. Exact equality of the resolved Link
        /// is tried across all entries first. Only when from is relative are the Name parts
        /// compared ignoring case, and the first match wins.
        /// </summary>
        public XmlNode FindSection(IUrl from)
        {
            // Temporary projects cannot have sections
            if (IsTemporaryProject)
                return null;

            XmlNode node = Root.AquirePath("Sections");

            // looking for relatedness 
            foreach (XmlNode child in node)
            {
                string link = child.GetAttributeString("Link", "");
                Url url = new Url(this.BaseUrl, link);

                // exact match
                if (url.Equals(from))
                    return child;
            }

            // try with just the names
            if (from.IsRelative)
            {
                foreach (XmlNode child in node)
                {
                    string link = child.GetAttributeString("Link", "");
                    Url url = new Url(this.BaseUrl, link);

                    // name match
                    if (url.Name.Equals(from.Name, StringComparison.InvariantCultureIgnoreCase))
                        return child;

                }
            }

            return null;
        }
        #endregion

        #region RenameSection
        /// <summary>
        /// Rewrites every entry whose resolved Link equals from so that it points at to, stored
        /// relative to BaseUrl. ChangeCount rises by the number rewritten, and 0 is returned when
        /// nothing matched.
        /// </summary>
        public int RenameSection(IUrl from, IUrl to)
        {
            XmlNode node = Root.AquirePath("Sections");

            int count = 0;
            foreach (XmlNode child in node)
            {
                string link = child.GetAttributeString("Link", "");
                Url url = new Url(this.BaseUrl, link);
                if (url.Equals(from))
                {
                    // Found a section to rename

                    IUrl toValue = to.ToRelative(BaseUrl);

                    child.SetAttribute("Link", toValue.ToString());
                    count++;
                }
            }
            ChangeCount += count;
            return count;
        }
        #endregion

        #endregion

        #region IVariableSource Members

        /// <summary>
        /// Splits the long name into set and property parts through VariableFormatter and answers
        /// with LookupVariable.
        /// </summary>
        public string GetVariableValue(string longname)
        {
            string set;
            string prop;
            VariableFormatter.SplitLongVariable(longname, out set, out prop);
            return LookupVariable(set, prop);
        }

        /// <summary>
        /// Answers only System.SectionCount and returns null for any other name. A temporary
        /// project reports "1". Otherwise AquireSections reconciles the list first, so the count
        /// equals the entries left after reconciling.
        /// </summary>
        public string LookupVariable(string set, string prop)
        {
            if (set == "System" && prop == "SectionCount")
            {
                if (IsTemporaryProject)
                    return "1";
                return AquireSections().ChildNodes.Count.ToString();
            }
            return null;
        }
        #endregion

        #region GetCurrentUploadLog
        /// <summary>
        /// Builds the log path as Output/Temporary/&lt;OutputType&gt;.upload. Returns null when
        /// that file is missing; otherwise returns an empty log bound to that path after TryLoad.
        /// </summary>
        public MimicUploadLogFile GetCurrentUploadLog()
        {
            IUrl logUrl = OutputFolder.AddFolder("Temporary").AddFile(OutputType + ".upload");

            // Locate and load file
            if (!logUrl.DoesFileExist())
                return null;
            MimicUploadLogFile ret = GetEmptyUploadLog();
            if (logUrl.DoesFileExist())
                ret.TryLoad(logUrl);
            return ret;
        }
        #endregion

        #region GetEmptyUploadLog
        /// <summary>
        /// Builds a log whose SourceUrl is that same path, without loading anything from it.
        /// </summary>
        public MimicUploadLogFile GetEmptyUploadLog()
        {
            IUrl logUrl = OutputFolder.AddFolder("Temporary").AddFile(OutputType + ".upload");
            MimicUploadLogFile ret = new MimicUploadLogFile(this);
            ret.SourceUrl = logUrl;
            return ret;
        }
        #endregion

        #region IConditionTagProvider Members
        /// <summary>
        /// Merges the project's own tag long names with those of every linked set. AddUnique keeps
        /// one copy of any name found in more than one set.
        /// </summary>
        public StringList GetConditionTags()
        {
            StringList list = new StringList();
            list.AddUnique(ConditionTagSetFile.CollectLongNames());
            foreach (ConditionTagSetFile file in LinkedProjectConditionTagSetFiles)
                list.AddUnique(file.CollectLongNames());
            return list;
        }

        /// <summary>
        /// "Collection" looks up the project's own tag set. Any other set name is matched against
        /// linked sets by their Name. An unknown set leaves color null, which is handed to
        /// ParseColor with White as its fallback. A long name with no tag part gives White.
        /// </summary>
        public Color GetConditionTagBackgroundColor(string longname)
        {
            string color = null;
            string defColor = "White";
            string set = null;
            string name = null;
            ConditionTagSetFile.SplitLongConditionTag(longname, ref set, ref name);
            if (name == null)
                color = defColor;
            else if (set == "Collection")
                color = ConditionTagSetFile.LookupBackgroundColor(name, defColor);
            else
            {
                // Only the first linked set with a matching Name is consulted.
                foreach (ConditionTagSetFile file in LinkedProjectConditionTagSetFiles)
                {
                    if (set == file.Name)
                    {
                        color = file.LookupBackgroundColor(name, defColor);
                        break;
                    }
                }
            }
            return Dialog.ParseColor(color, Color.White);
        }

        /// <summary>
        /// Returns false for every tag, whatever the name.
        /// </summary>
        public bool GetConditionTagDefaultState(string longname)
        {
            return false;
        }
        #endregion

        #region SharedTemporaryProject
        private static MimicProject smSharedTemporaryProject;

        /// <summary>
        /// Created on the first read, then marked temporary. Later reads return the same instance.
        /// </summary>
        public static MimicProject SharedTemporaryProject
        {
            get
            {
                if (smSharedTemporaryProject == null)
                {
                    smSharedTemporaryProject = new MimicProject();
                    smSharedTemporaryProject.InitTemporaryProject();
                }
                return smSharedTemporaryProject;
            }
        }
        #endregion
     
        #region ---- Public --------------------------------
        #region FlushCaches
        /// <summary>
        /// Has no effect, and url is ignored.
        /// </summary>
        public void FlushCaches(IUrl url)
        {
        }
        #endregion

        #region UsedUserSoundsContainWav
        /// <summary>
        /// Returns true as soon as any movie reports a WAV user sound, and false when there are no
        /// movies.
        /// </summary>
        public bool UsedUserSoundsContainWav()
        {
            foreach (MimicMovieFile m in mMovies)
                if (m.UsedUserSoundsContainWav())
                    return true;
            return false;
        }
        #endregion

        #region AddMovie
        public void AddMovie(MimicMovieFile m)
        {
            // Sorting after each add keeps the list in name order.
            mMovies.Add(m);
            mMovies.Sort(CompareMovies);
            ChangeCount++;
        }

        /// <summary>
        /// Orders by Name with string.CompareTo, which compares using the current culture.
        /// </summary>
        protected int CompareMovies(MimicMovieFile a, MimicMovieFile b)
        {
            return a.Name.CompareTo(b.Name);
        }
        #endregion

        #region ReleaseMovie
        /// <summary>
        /// Closes the movie's editor before anything else. It then clears the current editor and
        /// current movie references that point at it, so they never refer to a disposed movie.
        /// Finally it disposes the movie, bumps ChangeCount and drops it from the list.
        /// </summary>
        public void ReleaseMovie(MimicMovieFile movie)
        {
            // If the movie is being edited, stop is
            if (movie.Editor != null)
                movie.Editor.PerformCloseWithoutPrompt();

            // Needed to enforce good state
            if (mCurrentMovieEditor != null)
            {
                if (movie.Editor == mCurrentMovieEditor)
                    mCurrentMovieEditor = null;
            }
            if (mCurrentMovie == movie)
                mCurrentMovie = null;

            movie.Dispose();
            ChangeCount++;
            mMovies.Remove(movie);
        }
        #endregion

        #region TryDeleteMovies
        /// <summary>
        /// A cancelled confirmation returns true, because it is not a failure. Only movies whose
        /// parent folder has the mimovf extension are released and sent to the recycle bin, and the
        /// others are passed over. The first failure is reported and returns false; movies before
        /// it stay deleted and later ones are left alone.
        /// </summary>
        public bool TryDeleteMovies(IList<MimicMovieFile> movies, UserAssistent ua)
        {
            if (ua == null)
                ua = new UserAssistent();

            // Confirm
            ua.Format("Confirm deleting the selected movie(s) from the collection");
            bool confirm = ua.ConfirmOKCancel();
            if (!confirm)
                return true;

            // Delete the files/directoris
            foreach (MimicMovieFile movie in movies)
            {
                Exception ex = null;
                IUrl folder = movie.SourceUrl.ToFolder();
                if (folder.Extension == "mimovf")
                {
                    try
                    {
                        ReleaseMovie(movie);
                        FileSystem.Shared.RecycleFolder(movie.SourceUrl.ToFolder());
                    }
                    catch (Exception e)
                    {
                        ex = e;
                    }
                }

                if (ex != null)
                {
                    ua.Format("Failed to delete movie folder {0} [{1}]", folder.ToFileSystemPath(), ex.Message);
                    ua.ReportException();
                    return false;
                }
            }

            return true;
        }
        #endregion

        #region AquireMovie
        /// <summary>
        /// Unless the URL opens as a template, an already loaded movie with that URL is returned. A
        /// template always yields a new instance. The first movie acquired becomes the current
        /// movie, and ChangeCount rises.
        /// </summary>
        public MimicMovieFile AquireMovie(IUrl url)
        {
            MimicMovieFile ret = null;
            if (!url.OpenAsTemplate)
            {
                // Already in use?
                ret = FindMovie(url);
                if (ret != null)
                    return ret;
            }

            // Create
            ret = new MimicMovieFile(this);
            // The new movie is in the list before Load runs.
            mMovies.Add(ret);

            // Load
            ret.Load(url);

            // Temporary projects keep insertion order, so mMovies[0] stays the first movie, which
            // ImageCompressionFactor, ImageQuality and SingleFileOutput read.
            if (!this.IsTemporaryProject)
            {
                // Reorder
                mMovies.Sort(CompareMovies);
            }

            if (mCurrentMovie == null)
                mCurrentMovie = ret;

            ChangeCount++;
            return ret;
        }
        #endregion
        #endregion

        #region ---- Protected -----------------------------

        #region Cache
        /// <summary>
        /// ReadFileSystem runs first so the movie list matches the disk. Upgrade then rewrites
        /// condition expressions across the whole tree before the sub-files load their elements, so
        /// they see the upgraded text. Each sub-file is bound to its own root child, and linked tag
        /// sets load last.
        /// </summary>
        protected override void Cache()
        {
            ReadFileSystem();

            Upgrade(Root);

            XmlNodeWrapper root = new XmlNodeWrapper(Root);

            XmlNode skin = root.AquireChild("Skin");
            mSkinFile.LoadNode(skin);

            XmlNode variables = root.AquireChild("Variables");
            mVariablesFile.LoadRoot(variables);

            XmlNode targetSet = root.AquireChild("TargetSet");
            mTargetSetFile.LoadRoot(targetSet);
          
            XmlNode conditionTagSet = root.AquireChild("ConditionTagSet");
            // An empty ConditionTagSet element is filled from the default attribute value before
            // loading, so a new project starts with default tags.
            if (string.IsNullOrEmpty(conditionTagSet.InnerXml))
                conditionTagSet.InnerXml = Value.GetStringValue(GetDefaultAttributeValue("ConditionTagSet", ""));
            mConditionTagSetFile.LoadRoot(conditionTagSet);

            LoadLinkedProjectConditionTagSetFiles();
            
		}
        #endregion

        #region FindMovie
        /// <summary>
        /// Matches Name exactly and with case sensitivity, and returns the first match or null.
        /// </summary>
        public MimicMovieFile FindMovie(string name)
        {
            foreach (MimicMovieFile m in mMovies)
                if (m.Name == name)
                    return m;
            return null;
        }

        public MimicMovieFile FindMovie(IUrl url)
        {
            // Skips movies that have no SourceUrl.
            foreach (MimicMovieFile m in mMovies)
                if (m.SourceUrl != null && m.SourceUrl.EqualsPlain(url))
                    return m;
            return null;
        }
        #endregion

        #region InitTemporaryProject
        /// <summary>
        /// Only sets the flag. SharedTemporaryProject calls it right after construction.
        /// </summary>
        public void InitTemporaryProject()
        {
            IsTemporaryProject = true;
        }
        #endregion

        #region ReadFileSystem
        /// <summary>
        /// Syncs mMovies with the movie folders under BaseUrl and returns the number of movies
        /// added plus released. Each *.mimovf folder is represented by the first *.mimov file found
        /// inside it, and a folder with none is skipped. When the project file does not exist
        /// nothing is scanned, so every loaded movie is released.
        /// </summary>
        public int ReadFileSystem()
        {
            if (mIsTemporaryProject)
                return 0;   // It will have no movies

            List<MimicMovieFile> seen = new List<MimicMovieFile>();
            int changeCount = 0;
            if (SourceUrl.DoesFileExist())
            {
                UrlList folders = new UrlList();
                FileSystem.Shared.CollectFolders(BaseUrl, folders, "*.mimovf", FileTreeOperation.RecusiveFirst);

                foreach (Url folder in folders)
                {
                    // Its considered valid to have zero files in a movie folder, but its invalid not to have a movie

                    // get and sort the xml files
                    UrlList files = new UrlList();
                    FileSystem.Shared.CollectFiles(folder, files, "*.mimov", FileTreeOperation.RecusiveFirst);

                    // It has at least *one* file inside 
                    if (files.Count > 0)
                    {
                        Url sourceUrl = files[0];

                        MimicMovieFile movie = FindMovie(sourceUrl);
                        if (movie == null)
                        {
                            movie = AquireMovie(sourceUrl);
                            changeCount++;
                        }
                        // Both existing and newly acquired movies are recorded, so only movies
                        // with no folder on disk are released below.
                        seen.Add(movie);
                    }
                }
            }

            // Make sure that we have no extra movies, remove the unseen...
            foreach (MimicMovieFile movie in mMovies.ToArray())
            {
                if (!seen.Contains(movie))
                {
                    ReleaseMovie(movie);
                    changeCount++;
                }
            }

            // ChangeCount rises by one however many movies changed, on top of the increments made
            // by AquireMovie and ReleaseMovie. Example: one folder added and one removed returns
            // 2.
            if (changeCount > 0)
            {
                ChangeCount++;
                mMovies.Sort(CompareMovies);
            }

            // Return
            return changeCount;

        }
        #endregion

        #region Uncache
        /// <summary>
        /// Has no effect.
        /// </summary>
        protected override void Uncache()
        {
        }
        #endregion

        #region Upgrade
        /// <summary>
        /// Walks the element tree recursively and rewrites each ConditionTagExpression whose
        /// include or exclude part changes when upgraded. Example: a tag Project.A in the include
        /// part becomes Collection.A, and the attribute is rewritten as "include[...]
        /// exclude[...]". An attribute that is unchanged or blank is left as it is.
        /// </summary>
        private void Upgrade(XmlNode node)
        {
            if (node.NodeType != XmlNodeType.Element)
                return;

            string expression = node.GetAttributeString("ConditionTagExpression", null);
            if (expression != null)
            {
                expression = expression.Trim();
                if (expression != "")
                {
                    string include = "";
                    string exclude = "";
                    ConditionApplyer.GetExpressions(expression, ref include, ref exclude);

                    string upgradedInclude = UpgradeConditionTagExpression(include);
                    string upgradedExclude = UpgradeConditionTagExpression(exclude);
                    if (upgradedInclude != include || upgradedExclude != exclude)
                        node.SetAttributeString("ConditionTagExpression", "include[" + upgradedInclude + "]" + " exclude[" + upgradedExclude + "]");
                }
            }

            foreach (XmlNode child in node.ChildNodes)
                Upgrade(child);
        }
        #endregion

        #region UpgradeConditionTagExpression
        /// <summary>
        /// Returns a null or blank expression unchanged. Otherwise it parses the expression,
        /// renames tag references in the tree and returns the tree's text. The parser is disposed
        /// when done.
        /// </summary>
        private string UpgradeConditionTagExpression(string expression)
        {
            if (String.IsNullOrEmpty(expression) || expression.Trim() == "")
                return expression;
  
            using (Parser parser = Parser.Create(expression))
            {
                parser.Parse();
                UpgradeConditionNode(parser.RootNode);
                return parser.RootNode.ToString();
            }
        }
        #endregion

        #region UpgradetConditionNode
        /// <summary>
        /// Renames tag references that start with "Project." to "Collection.". Replace changes
        /// every occurrence in the token text, not just the prefix.
        /// </summary>
        private void UpgradeConditionNode(Node node)
        {
            if (node == null)
                return;

            if (node is TagReferenceNode && node.Token.Text.StartsWith("Project."))
                node.Token.Text = node.Token.Text.Replace("Project.", "Collection.");

            // Only unary and binary operator nodes are descended into; other node kinds stop the
            // walk.
            UnaryOperatorNode un = node as UnaryOperatorNode;
            if (un != null)
            {
                UpgradeConditionNode(un.Operand);
                return;
            }

            BinaryOperatorNode bin = node as BinaryOperatorNode;
            if (bin != null)
            {
                UpgradeConditionNode(bin.Operand1);
                UpgradeConditionNode(bin.Operand2);
                return;
            }
        }
        #endregion

        #endregion

      
        #region LanguageSkins
        /// <summary>
        /// First tries "&lt;code&gt;.milng". If the code has a hyphen after its first character, it
        /// then tries the part before the hyphen. Example: "de-CH" tries de-CH.milng and then
        /// de.milng, while "de" tries only de.milng. p2 serves only as a flag that a hyphen was
        /// found.
        /// </summary>
        public static Url FindLanguageSkinFile(UrlList list, string code)
        {
            if (code == null)
                return null;
            int i = code.IndexOf('-');
            string p1 = code;
            string p2 = null;

            if (i > 0)
            {
                p1 = code.Substring(0, i);
                p2 = code.Substring(i);
            }

            Url ret = list.FindFileName(code + ".milng");
            if (ret != null)
                return ret;

            if (p2 == null)
                return null;

            ret = list.FindFileName(p1 + ".milng");
            return ret;
        }

        /// <summary>
        /// Adds a resources:LanguageSkins URL for each language other than "none" whose file name
        /// is not already listed, without checking that the file exists.
        /// </summary>
        public static UrlList GetAllLangaugeSkins()
        {
            UrlList ret = GetLangaugeSkins();

            Url resourceFolder = new Url("resources:LanguageSkins");
            foreach (XmlLanguage language in XmlLanguageManager.Shared)
                if (language.Code != "none")
                {
                    IUrl fileUrl = resourceFolder.AddFile(language.Code, "milng");
                    if (ret.FindFileName(fileUrl.Name) != null)
                        continue;   // already in the list
                    ret.Add(fileUrl.ToUrl());
                }

            return ret;
        }

        /// <summary>
        /// Builds &lt;user app data&gt;/Language Skins/&lt;code&gt;.milng without checking that it
        /// exists.
        /// </summary>
        public static IUrl GetCustomLanguageSkinUrl(string code)
        {
            IUrl userFolder = Url.UserApplicationDataPath.AddFolder("Language Skins");
            return userFolder.AddFile(code, "milng");
        }

        /// <summary>
        /// User skins come first, then standard resource skins whose file name is not already
        /// present. A user skin therefore overrides a standard one with the same file name.
        /// </summary>
        public static UrlList GetLangaugeSkins()
        {
            UrlList ret = new UrlList();
            Url resourceFolder = new Url("resources:LanguageSkins");
            string skinSpec = "*.milng";

            // Start with the user
            {
                UrlList list = new UrlList();
                IUrl userFolder = Url.UserApplicationDataPath.AddFolder("Language Skins");

                if (userFolder.DoesDirectoryExist())
                    list = FileSystem.Shared.CollectFiles(userFolder, skinSpec);

                ret = list;
            }

            // Add the standard ones
            {
                UrlList list = FileSystem.Shared.CollectFiles(resourceFolder, skinSpec);
                foreach (Url item in list)
                    if (ret.FindFileName(item.Name) == null)    // not already in the list
                        ret.Add(item);
            }

            return ret;
        }

        public static bool IsCustomLanguageSkin(IUrl url)
        {
            // A skin counts as custom when its URL lies under the user application data path.
            return Url.UserApplicationDataPath.IsPrefixOf(url);
        }
        #endregion

        #region GetLanguageSkinFile
        public static Url GetLanguageSkinFile(string code)
        {
            // Searches the combined user and standard list, so a user skin takes precedence.
            UrlList list = GetLangaugeSkins();
            Url ret = FindLanguageSkinFile(list, code);
            return ret;
        }
        #endregion

        #region GetDefaultAttributeValue
        public override object GetDefaultAttributeValue(string attribute, object defValue)
        {
            // Passes straight to the base implementation.
            return base.GetDefaultAttributeValue(attribute, defValue);
        }
        #endregion

        #region SetProperty
        public override void SetProperty(PropertyPath path, object value)
        {
            base.SetProperty(path, value);
        }
        #endregion

        #region TryGetProperty
        public override object TryGetProperty(PropertyPath path, object defValue)
        {
            return base.TryGetProperty(path, defValue);
        }
        #endregion

        #region GetCurrentOutputFile
        public MimicTargetOutputFile GetCurrentOutputFile(string type = null)
        {
            // Builds Output/Temporary/<type>.miout, using OutputType when type is null. Returns
            // null when the file is missing; otherwise returns a loaded output file.
            IUrl outputUrl = OutputFolder.AddFolder("Temporary").AddFile((type ?? OutputType) + ".miout");

            // Locate and load file
            if (!outputUrl.DoesFileExist())
                return null;
            MimicTargetOutputFile ret = GetEmptyOutputLog(type);
            if (outputUrl.DoesFileExist())
                ret.TryLoad(outputUrl);
            return ret;
        }
        #endregion

        #region GetEmptyOutputLog
        public MimicTargetOutputFile GetEmptyOutputLog(string type = null)
        {
            // Builds the same path as GetCurrentOutputFile, bound but not loaded.
            IUrl outputUrl = OutputFolder.AddFolder("Temporary").AddFile((type ?? OutputType) + ".miout");
            MimicTargetOutputFile ret = new MimicTargetOutputFile(this);
            ret.SourceUrl = outputUrl;
            return ret;
        }
        #endregion

        #region Attributes
        public MasterFrameMode MasterFrameMode
        {
            get { return mMasterFrameMode; }
            set { mMasterFrameMode = value; }
        }

        public bool CompressMovies
        {
            get
            {
                // A missing attribute, or a value that does not parse, gives true.
                string t = LookupAttributeString("CompressMovies", "true");
                return Value.GetBooleanValue(t, true);
            }
        }

        public IMimicProjectEditor CurrentEditor
        {
            get { return mCurrentEditor; }
            set { mCurrentEditor = value; }
        }

        public IUrl CurrentTypeOutputFolder
        {
            get
            {
                // A temporary project uses the current movie's folder, or null without one.
                // Otherwise the result is Output/<OutputType> under BaseUrl.
                if (IsTemporaryProject)
                {
                    if (mCurrentMovie != null)
                        return mCurrentMovie.CurrentTypeOutputFolder;
                    return null;
                }
                return OutputFolder.AddFolder(OutputType);
            }
        }

        public string HomePageURL
        {
            get { return LookupAttributeString("HomePageURL", ""); }
            // Writes the attribute directly on the root element.
            set { Root.SetAttribute("HomePageURL", value); }
        }
   
        public int ImageCompressionFactor
        {
            get 
            {
                // A temporary project reads this value from its first movie.
                if (IsTemporaryProject)
                    return mMovies[0].ImageCompressionFactor; 
                // Missing or unparsable values fall back to 16.
                string t = LookupAttributeString("ImageCompressionFactor", "16");
                return Value.GetIntValue(t, 16);
            }
        }

        public override int ImageQuality
        {
            get
            {
                // A temporary project reads quality from its first movie rather than from the
                // base.
                if (IsTemporaryProject)
                    return mMovies[0].ImageQuality;
                return base.ImageQuality;
            }
        }

        public bool MergeMovies
        {
            get
            {
                // These boolean and integer settings read a root attribute, using the stated
                // default when it is missing or does not parse.
                string t = LookupAttributeString("MergeMovies", "false");
                return Value.GetBooleanValue(t, false);
            }
        }

        public bool GenerateLoader
        {
            get
            {
                string t = LookupAttributeString("GenerateLoader", "false");
                return Value.GetBooleanValue(t, false);
            }
            set { Root.SetAttribute("GenerateLoader", value); }
        }

        public bool InsertMOTW
        {
            get
            {
                string t = LookupAttributeString("InsertMOTW", "true");
                return Value.GetBooleanValue(t, true);
            }
            set { Root.SetAttribute("InsertMOTW", value); }
        }

        public int FlashVideoFrameRate
        {
            get
            {
                string t = LookupAttributeString("FlashVideoFrameRate", "0");
                return Value.GetIntValue(t, 0);
            }
        }

        public bool LoadFullyBeforeStart
        {
            get
            {
                string t = LookupAttributeString("LoadFullyBeforeStart", "false");
                return Value.GetBooleanValue(t, false);
            }
        }

        public int FramesToLoadBeforeStart
        {
            get
            {
                string t = LookupAttributeString("FramesToLoadBeforeStart", "0");
                return Value.GetIntValue(t, 0);
            }
        }

        #region IsTemporaryProject
        public bool IsTemporaryProject
        {
            get { return mIsTemporaryProject; }
            set { mIsTemporaryProject = value; }
        }
        #endregion

        
        #region OutputFolder
        /// <summary>
        /// A temporary project uses the current movie's output folder, or null without one.
        /// Otherwise it is BaseUrl/Output, the base for the upload and output log paths.
        /// </summary>
        public IUrl OutputFolder
        {
            get
            {
                if (IsTemporaryProject)
                {
                    if (mCurrentMovie != null)
                        return mCurrentMovie.OutputFolder;
                    return null;
                }

                return BaseUrl.AddFolder("Output");
            }
        }
        #endregion

        #region TempFolder
        /// <summary>
        /// Returns BaseUrl/Temporary, or null without a BaseUrl. This is separate from the
        /// Output/Temporary folder used for logs.
        /// </summary>
        public IUrl TempFolder
        {
            get
            {
                if (BaseUrl == null)
                    return null;
                return BaseUrl.AddFolder("Temporary");
            }
        }
        #endregion

        #region OutputType
        public string OutputType
        {
            get
            {
                // A temporary project reads the type from the current movie, or "mcmovie" when
                // there is none.
                if (IsTemporaryProject)
                {
                    if (mCurrentMovie == null)
                        return "mcmovie";
                    return mCurrentMovie.OutputType;
                }

                string name = LookupAttributeString("OutputType", "mcmovie");
                return name;
            }
            set
            {
                // A temporary project stores the type on the current movie and throws when there
                // is none.
                if (IsTemporaryProject)
                {
                    if (mCurrentMovie == null)
                        throw new Exception("No movie");
                    mCurrentMovie.OutputType = value;
                    return;
                }
                Root.SetAttribute("OutputType", value);
            }
        }
        #endregion

        #region ReportsFolder
        public IUrl ReportsFolder
        {
            get
            {
                // A temporary project places reports under the current movie's BaseUrl.
                if (IsTemporaryProject)
                    return CurrentMovie.BaseUrl.AddFolder("Reports");

                return BaseUrl.AddFolder("Reports");
            }
        }
        #endregion
      
        #region SingleFileOutput
        public bool SingleFileOutput
        {
            get
            {
                // A temporary project reads this from its first movie. Otherwise it defaults to
                // true.
                if (IsTemporaryProject)
                    return mMovies[0].SingleFileOutput;

                string t = LookupAttributeString("SingleFileOutput", "true");
                return Value.GetBooleanValue(t, true);
            }
        }
        #endregion

        #region VariablesFile
        public VariablesFile VariablesFile
        {
            get { return mVariablesFile; }
        }
        #endregion

        #region ConditionTagSetFile
        public ConditionTagSetFile ConditionTagSetFile
        {
            get { return mConditionTagSetFile; }
        }
        #endregion

        #region TargetSetFile
        public XmlFile TargetSetFile
        {
            get { return mTargetSetFile; }
        }
        #endregion

        #region Skin
        public MimicSkinFile SkinFile
        {
            get { return mSkinFile; }
        }
        #endregion

        #region Language
        public string Language
        {
            get
            {
                // A temporary project reads the language from the current movie, or "en" without
                // one. Otherwise it uses the xml:lang attribute, defaulting to "en".
                if (IsTemporaryProject)
                {
                    if (mCurrentMovie == null)
                        return "en";
                    return mCurrentMovie.Language;
                }
                return LookupAttributeString("xml:lang", "en");
            }
            set
            {
                if (IsTemporaryProject)
                {
                    // As with OutputType, setting the language on a temporary project needs a
                    // current movie, or an exception is thrown.
                    if (mCurrentMovie == null)
                        throw new Exception("No movie");
                    mCurrentMovie.Language = value;
                    return;
                }
                Root.SetAttribute("xml:lang", value);
            }
        }
        #endregion


        #region CurrrentEditableMovie
        public MimicMovieFile CurrentEditableMovie
        {
            get { return mCurrentEditableMovie; }
            set { mCurrentEditableMovie = value; }
        }
        #endregion

        public MimicMovieFile CurrentMovie
        {
            get { return mCurrentMovie; }
            set { mCurrentMovie = value; }
        }

        public IMimicMovieEditor CurrentMovieEditor
        {
            get { return mCurrentMovieEditor; }
            set { mCurrentMovieEditor = value; }
        }

        #region Movies
        public IList<MimicMovieFile> Movies
        {
            // Returns the live list, so changes made through it skip the sorting and ChangeCount
            // updates that AddMovie and ReleaseMovie perform.
            get { return mMovies; }
        }
        #endregion

        #endregion

        #region Static
        public static string Extension { get { return "miprj"; } }
        #endregion
        #region MyProjects
        private static string MyProjectsFolder { get { return "My Mimic Projects"; } }
        /// <summary>
        /// Returns the "My Mimic Projects" folder under user documents when it exists, and
        /// otherwise falls back to the movies path.
        /// </summary>
        public static IUrl MyProjectsPath
        {
            get
            {
                IUrl path = Url.UserDocumentsPath.AddFolder(MyProjectsFolder);
                if (path.DoesDirectoryExist())
                    return path;
                return MimicMovieFile.MyMoviesPath;
            }
        }
        #endregion

    }
    #endregion
}
