/*
 * Builds the HTML page that hosts a movie inside a skinned player: a head, optional top and bottom
 * toolbars and a centered stage, plus a separate about page in a Data folder beside the output.
 * GeneratePage(IUrl) is the entry point; it fixes the output paths, finds the neighbouring
 * sections, writes the about page, then builds and saves the main page. Nearly every size, color,
 * label, icon and click script is looked up in the skin's computed stylesheet by item class and
 * item name, with a hard-coded default when the skin gives none. Images from the skin or from
 * built-in resources are copied into the Data folder and linked relatively. Output-specific parts
 * such as head scripts and the movie object are left to the subclasses that CreateSkinCompiler
 * picks.
 */
using System;
using System.Text;
using System.Xml;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Drawing.Imaging;

using TELTATRO;
using TELTATRO.CoreKit;
using TELTATRO.XmlKit;
using TELTATRO.MimicProjectKit;
using TELTATRO.XmlStylesKit;
using TELTATRO.CssKit;

namespace TELTATRO.MimicCompilerKit
{
    /// <summary>
    /// Base for the output-specific skin compilers; it holds the per-call state (output paths,
    /// section neighbours, generated documents) that GeneratePage sets and the generation methods
    /// read.
    /// </summary>
    public abstract class SkinCompiler : Controller
    {
        //---[ Properties ]-----------

        protected MimicProject mProject  = null;
        /// <summary>
        /// Skin whose computed stylesheet answers every GetStyleString lookup; the constructor puts
        /// a new skin here when it is given null.
        /// </summary>
        protected MimicSkinFile mSkinFile = null;

        /// <summary>
        /// Movie being wrapped; when null the page title stays empty, no movie object is written,
        /// and toolbars set to fit the movie width fall back to a fixed width.
        /// </summary>
        protected TELTATRO.MoviePlayerKit.Movie mMovie = null;
        /// <summary>
        /// Movie file location, made relative to mOutputFolder for the movie object; GenerateStage
        /// needs it whenever mMovie is set and preview is off.
        /// </summary>
        protected IUrl mMovieFile = null;


        /// <summary>
        /// Folder holding the generated page; links on the main page (sections, about page, icons)
        /// are made relative to it.
        /// </summary>
        protected IUrl mOutputFolder = null;
        /// <summary>
        /// Data subfolder of mOutputFolder, created by GeneratePage, into which icons and the
        /// about-box image are copied.
        /// </summary>
        protected IUrl mOutputDataFolder = null;
        /// <summary>
        /// Page being written; GeneratePage looks up its position in mSections and
        /// GenerateSectionList marks the option equal to it as selected.
        /// </summary>
        protected IUrl mOutputFile = null;

        /// <summary>
        /// About.htm inside the Data folder; the Logo toolbar cell links to it.
        /// </summary>
        protected IUrl mOutputAboutFile = null;
        /// <summary>
        /// Window feature string for the about page, filled by GenerateAboutPage from the about
        /// image size and written onto the Logo cell outside preview.
        /// </summary>
        protected string mAboutWindowCommands;

        /// <summary>
        /// Ordered section pages; null selects the default toolbar without section controls and,
        /// outside preview, leaves any section buttons disabled.
        /// </summary>
        protected UrlList mSections;
        /// <summary>
        /// Neighbours of mOutputFile in mSections, recomputed at the start of each GeneratePage;
        /// null at either end of the list or when there are no sections.
        /// </summary>
        protected IUrl mNextSection;
        protected IUrl mPreviousSection;

        /// <summary>
        /// Main and about documents; both are rebuilt from scratch by each GeneratePage call before
        /// being saved.
        /// </summary>
        protected System.Xml.XmlDocument mGeneratedPage = null;
        protected System.Xml.XmlDocument mGeneratedAboutPage = null;
        /// <summary>
        /// Half of the last generated toolbar's pixel height, truncated, written by
        /// GenerateToolbar; a 25px toolbar gives 12.
        /// </summary>
        protected int mCurrentHeight = 0;

        /// <summary>
        /// Target of the Home button, written to its mcHome attribute outside preview.
        /// </summary>
        private string mHomePageURL = "http://www.madcapsoftware.com";
        /// <summary>
        /// When above zero, toolbars are left out of the page and this height is added to the movie
        /// object's height instead.
        /// </summary>
        protected int mEmbeddedSkinToolbarHeight = 0;
        protected bool mGenerateProgressBars = true;
        /// <summary>
        /// Preview swaps the movie object for a preview object, adds gMCInPreview to the head,
        /// drops click scripts and navigation targets, and fills the progress bar and section list
        /// with sample content.
        /// </summary>
        protected bool mGeneratePreview = false;
        /// <summary>
        /// The debug pane is added only when this is set and the AddDebugInfoPane call is compiled
        /// in, which the Conditional attribute limits to DEBUG builds.
        /// </summary>
        private bool mGenerateDebugLog = false;
        private bool mGenerateFSCommandSupport = false;
        /// <summary>
        /// When set, both saved pages get a mark of the web inserted before saving.
        /// </summary>
        private bool mInsertMOTW = false;

        //---[ Abstract Methods ]-----------

        [Conditional("DEBUG")]
        protected abstract void AddDebugInfoPane(XmlNode body);

        /// <summary>
        /// Supplies the output-specific scripts; GenerateHead calls it last, after meta tags and
        /// stylesheets.
        /// </summary>
        protected abstract void AddHeadScripts(XmlNode headnode);

        //---[ Helper Methods ]-----------

        protected void GenerateImage(XmlNode td, string button, string itemClass, string item)
        {
            // Puts up to four icon states on a cell: the normal icon as a centered, non-repeating
            // CSS background, and the Pressed, Hover and Checked icons as backgroundImage
            // attributes holding CSS url values, each relative to mOutputFolder. A state the skin
            // sets to none, or that has neither a style nor a built-in resource, is left off.
            IUrl image = GetImage(button, itemClass, item, "Icon");
            if (image != null)
            {
                IUrl newImage = image.ToRelative(mOutputFolder);
                td.SetStyleProperty("background-image", newImage.ToCssUrl());
                td.SetStyleProperty("background-repeat", "no-repeat");
                td.SetStyleProperty("background-position", "center");
            }

            IUrl imagePressed = GetImage(button, itemClass, item, "IconPressed");
            if (imagePressed != null)
            {
                IUrl newImagePressed = imagePressed.ToRelative(mOutputFolder);
                td.SetAttribute("backgroundImagePressed", newImagePressed.ToCssUrl());
            }

            IUrl imageHover = GetImage(button, itemClass, item, "IconHover");
            if (imageHover != null)
            {                
                IUrl newImageHover = imageHover.ToRelative(mOutputFolder);
                td.SetAttribute("backgroundImageHover", newImageHover.ToCssUrl());
            }

            IUrl imageChecked = GetImage(button, itemClass, item, "IconChecked");
            if (imageChecked != null)
            {
                IUrl newImageChecked = imageChecked.ToRelative(mOutputFolder);
                td.SetAttribute("backgroundImageChecked", newImageChecked.ToCssUrl());
            }
        }

        /// <summary>
        /// Resolves one icon state of a button to a file in the Data folder, or null when none is
        /// found. With no style value and class ToolbarItem it falls back to a built-in gif named
        /// after the button and state, e.g. button Pause with prop IconHover gives PauseHover.gif
        /// under resources:SkinCompiler, used only if that file exists. A style value of none means
        /// no image; any other value is read as a URL whose file name picks a temporary resource of
        /// the computed stylesheet.
        /// </summary>
        protected IUrl GetImage(string button, string itemClass, string item, string prop)
        {
            // first check to see if there is a styleselector.
            string styleSrc = GetStyleString(itemClass, button, prop, null);
            
            IUrl source = null;
            // if no style is defined, look in the resources
            if (styleSrc == null)
            {
                // check and see if there is a default value for the button
                if (itemClass == "ToolbarItem")
                {
                    Url defaultImage = new Url("resources:SkinCompiler");

                    // The normal Icon state adds no suffix, so its file is just the button name.
                    string imagefile = button;
                    if (prop == "IconHover") imagefile += "Hover";
                    else if (prop == "IconPressed") imagefile += "Pressed";
                    else if (prop == "IconChecked") imagefile += "Checked";

                    defaultImage.AppendFile(imagefile, "gif");
                    if (defaultImage.DoesFileExist())
                    {
                        source = defaultImage;
                    }
                }
            }
            // if the style is to none, we don't have an image.
            else if (styleSrc != "none")
            {
                // all references start with resource:
                string name = new Url(styleSrc).Name;
                // Only the file name of the styled URL is kept, so the resource is found by name
                // whatever path the style gives.
                source = mSkinFile.ComputedStylesheet.GetTemporaryResourceUrl(name);
            }

            if (source != null)
            {
                // all resources are copied into the resource folder
                IUrl destination = mOutputDataFolder.AddFile( source.Name );

                // An existing copy is reused rather than copied again, so repeated lookups of the
                // same icon, and pages sharing a Data folder, copy it once.
                if (!destination.DoesFileExist())
                {
                    FileSystem.Shared.CopyFile(source, destination);
                    FileSystem.Shared.SetReadOnly(destination, false);
                }

                // The caller gets the Data-folder copy, not the source, so links point into the
                // output tree.
                return destination;
            }

            return null;

        }

        /// <summary>
        /// Inlines a script file into the head as a CDATA section in a text/javascript element, so
        /// characters such as &lt; and &amp; in the script need no escaping in the XHTML output;
        /// the leading line break starts the code on its own line.
        /// </summary>
        protected void AddScript(XmlNode headnode, IUrl scriptSource)
        {
            XmlNode script = headnode.AddChild("script");
            script.SetAttributeString("type", "text/javascript");

            string text = FileSystem.Shared.ReadStringFromDisk(scriptSource);
            XmlNode cdata = headnode.OwnerDocument.CreateCDataSection("\r\n" + text);
            script.AppendChild(cdata);
        }

        //---[ Helper Methods ]-----------

        protected string GetDefaultScript( string button)
        {
            // Maps built-in button names to the click call used when the skin gives no OnClick;
            // Logo, Home and both section buttons pass the cell itself, which carries the
            // mcAboutPage, mcHome or mcSection attribute set by GenerateToolbarItem. Any other
            // name, including Separator, Filler and custom buttons, yields null, and the cell then
            // gets no onclick unless the skin provides one.
            if (button == "Pause")
                return "FMimicPause();"; 
            if (button == "First")
                return "FMimicGotoFirst();";
            if (button == "Forward")
                return "FMimicGotoNext();";
            if (button == "Back")
                return "FMimicGotoPrev();";
            if (button == "Last")
                return "FMimicGotoLast();";
            if (button == "Logo")
                return "FMimicAboutBox(this);";
            if (button == "Home")
                return "FMimicHomePage(this);";
            if (button == "PreviousSection")
                return "FMimicGotoSection(this);";
            if (button == "NextSection")
                return "FMimicGotoSection(this);";
            if (button == "Test")
            {
                string fscommand = "alert( testmovie.GetVariable('mCommand'));";
                return fscommand;
            }

            return null;
        }

        /// <summary>
        /// Fills the {0} slot of a property path template with the toolbar name, e.g.
        /// attribute/{0}/Buttons with ToolbarTop gives attribute/ToolbarTop/Buttons.
        /// </summary>
        protected PropertyPath GetBarPath(string path, string bar)
        {           
            string stringpath = String.Format(path, bar);
            return new PropertyPath(stringpath);
        }

        /// <summary>
        /// Single lookup point for skin values: builds a selector from item class and item and asks
        /// the computed stylesheet for the property, passing def as the fallback. The argument
        /// order here is class then item, unlike GetImage, which takes the button first.
        /// </summary>
        protected string GetStyleString(string itemclass, string item, string prop, string def)
        {
            XmlStyleSelector selector = new XmlStyleSelector(itemclass, item);
            string svalue = mSkinFile.ComputedStylesheet.LookupString(selector, prop, def);

            return svalue;
        }

        /// <summary>
        /// Virtual hook for the stage frame; by default it is styled as item class FlashPlayer.
        /// </summary>
        protected virtual void SetStageBorderAndBackground(XmlNode td, string item)
        {
            SetBorderAndBackground(td, "FlashPlayer", item);
        }

        /// <summary>
        /// Writes the background, four borders and four paddings as inline CSS, giving a white box
        /// with a 1px solid black border and no padding when the skin is silent.
        /// </summary>
        protected void SetBorderAndBackground(XmlNode td, string itemclass, string item)
        {
            SetCssProperty(td, itemclass, item, "BackgroundColor", "white");
            SetCssProperty(td, itemclass, item, "BorderLeft", "solid 1px black");
            SetCssProperty(td, itemclass, item, "BorderRight", "solid 1px black");
            SetCssProperty(td, itemclass, item, "BorderTop", "solid 1px black");
            SetCssProperty(td, itemclass, item, "BorderBottom", "solid 1px black");
            SetCssProperty(td, itemclass, item, "PaddingLeft", "0px");
            SetCssProperty(td, itemclass, item, "PaddingRight", "0px");
            SetCssProperty(td, itemclass, item, "PaddingTop", "0px");
            SetCssProperty(td, itemclass, item, "PaddingBottom", "0px");
        }

        /// <summary>
        /// Writes the four margins, each defaulting to 0px.
        /// </summary>
        protected void SetMargin(XmlNode td, string itemclass, string item)
        {
            SetCssProperty(td, itemclass, item, "MarginLeft", "0px");
            SetCssProperty(td, itemclass, item, "MarginRight", "0px");
            SetCssProperty(td, itemclass, item, "MarginTop", "0px");
            SetCssProperty(td, itemclass, item, "MarginBottom", "0px");
        }

        /// <summary>
        /// Writes one skin property as an inline style under its CSS name from CamelToCssProperty,
        /// then looks up the state variants with no default, e.g. BorderLeftHover,
        /// BorderLeftPressed and BorderLeftChecked, so a state attribute appears only when the skin
        /// defines it.
        /// </summary>
        protected void SetCssProperty(
            XmlNode td, 
            string itemclass, string item, 
            string prop, string def)
        {
            string sval = GetStyleString(itemclass, item, prop, def);
            string cssprop = StringHelpers.CamelToCssProperty(prop);
            td.SetStyleProperty(cssprop, sval);

            SetEventProperty(td, itemclass, item, prop + "Hover", null);
            SetEventProperty(td, itemclass, item, prop + "Pressed", null);
            SetEventProperty(td, itemclass, item, prop + "Checked", null);

        }

        /// <summary>
        /// Only non-empty values are written, as an attribute named after the property with its
        /// first letter lowered, e.g. BackgroundColorHover becomes backgroundColorHover; prop must
        /// be non-empty because its first character is read.
        /// </summary>
        protected void SetEventProperty(
            XmlNode td, 
            string itemclass, string item, 
            string prop, string def)
        {
            string sval = GetStyleString(itemclass, item, prop, def);
            if (!String.IsNullOrEmpty(sval))
            {
                string cssprop = Char.ToLower(prop[0]) + prop.Substring(1);
                td.SetAttribute(cssprop, sval);
            }

        }

        /// <summary>
        /// Writes font family, size, weight, style, color and text alignment, with Arial, 10px,
        /// normal and centered as fallbacks; Color falls back to the string normal.
        /// </summary>
        protected void SetFont(XmlNode td, string itemclass, string item)
        {
            SetCssProperty(td, itemclass, item, "FontFamily", "Arial");
            SetCssProperty(td, itemclass, item, "FontSize", "10px");
            SetCssProperty(td, itemclass, item, "FontWeight", "normal");
            SetCssProperty(td, itemclass, item, "FontStyle", "normal");
            SetCssProperty(td, itemclass, item, "Color", "normal");
            SetCssProperty(td, itemclass, item, "TextAlign", "center");
        }

        //---[Properties]-----------

        public MimicSkinFile SkinFile
        {
            get { return mSkinFile; }
            set { mSkinFile = value; }
        }

        /// <summary>
        /// Set before GeneratePage for section navigation; the list order is the order used by the
        /// previous and next buttons and by the section drop-down.
        /// </summary>
        public UrlList Sections
        {
            get { return mSections; }
            set { mSections = value; }
        }

        public string HomePageURL
        {
            get { return mHomePageURL; }
            set { mHomePageURL = value; }
        }

        public bool InsertMOTW
        {
            get { return mInsertMOTW; }
            set { mInsertMOTW = value; }
        }

        public bool GenerateDebugLog
        {
            get { return mGenerateDebugLog; }
            set { mGenerateDebugLog = value; }
        }
        
        public bool GenerateFSCommandSupport
        {
            get { return mGenerateFSCommandSupport; }
            set { mGenerateFSCommandSupport = value; }
        }

        public bool GeneratePreview
        {
            get { return mGeneratePreview; }
            set { mGeneratePreview = value; }
        }

        public TELTATRO.MoviePlayerKit.Movie Movie
        {
            get { return mMovie; }
            set { mMovie = value; }
        }

        public IUrl MovieFile
        {
            get { return mMovieFile; }
            set { mMovieFile = value; }
        }

        public IUrl OutputFolder
        {
            get { return mOutputFolder; }
            set { mOutputFolder = value; }
        }

        /// <summary>
        /// Read on every GenerateStage from the skin's CenterScreenProgressBar attribute;
        /// subclasses may override it.
        /// </summary>
        public virtual bool ShowCenterScreenProgressBar
        {
            get { return mSkinFile.LookupAttributeBool("CenterScreenProgressBar"); }
        }

        private string ProgressBarContainerName
        {
            get { return "progressBarContainer"; }
        }

        protected bool EnableEmbeddedSkin
        {
            // Derived only from the height, so setting EmbeddedSkinToolbarHeight to 0 turns the
            // embedded skin off.
            get { return EmbeddedSkinToolbarHeight > 0; }
        }

        public int EmbeddedSkinToolbarHeight
        {
            get
            {
                return this.mEmbeddedSkinToolbarHeight;
            }
            set
            {
                this.mEmbeddedSkinToolbarHeight = value;
            }
        }


        //---[ Constructors ]-----------

        public SkinCompiler() : this(null)
        {
        }

        /// <summary>
        /// A null skin is replaced with a new skin bound to the shared temporary project; either
        /// way the skin loads its own Document before any style lookup is made.
        /// </summary>
        public SkinCompiler(MimicSkinFile file)
        {
            if (file == null)
            {
                mSkinFile = new MimicSkinFile(MimicProject.SharedTemporaryProject);
            }
            else
            {
                mSkinFile = file;
            }

            mSkinFile.LoadDocument(mSkinFile.Document);
        }

        /// <summary>
        /// Same as the two-argument overload with no skin, so the chosen compiler builds its own
        /// skin.
        /// </summary>
        public static SkinCompiler CreateSkinCompiler(string outputType)
        {
            return CreateSkinCompiler(outputType, null);
        }

        /// <summary>
        /// Picks the compiler by output type: silverlight, adobeair and html5 each have their own,
        /// while embed, preview, flash and flex all share the Flex one. mcmovie throws because it
        /// needs no skin compiler, xps and pdf throw NotImplementedException, and any other value
        /// throws with that value in the message; null also lands in default. Matching is
        /// case-sensitive, so Flash counts as unknown.
        /// </summary>
        public static SkinCompiler CreateSkinCompiler(string outputType, MimicSkinFile skin)
        {
            switch (outputType)
            {            
                case "silverlight":
                    return new SilverlightSkinCompiler(skin);

                case "adobeair":
                    return new AdobeAirSkinCompiler(skin);

                case "embed":
                case "preview":
                case "flash":
                case "flex":
                    return new FlexSkinCompiler(skin);

                case "html5":
                    return new Html5SkinCompiler(skin);
                
                case "mcmovie":
                    throw new Exception("Skin compiler is not needed for mcmovie output.");

                case "xps":
                case "pdf":
                    throw new NotImplementedException();

                default:
                    throw new Exception("Unknown skin compiler type: " + outputType);
                    
            }
        }

        //---[ Methods ]-----------

        public void Cleanup()
        {
            // Releases the computed stylesheet's temporary resources, which GetImage copies icons
            // from; call it only once generation is done. It does nothing when there is no skin or
            // no computed stylesheet.
            if (mSkinFile == null)
                return;

            XmlComputedStylesDocument cs = mSkinFile.ComputedStylesheet;
            if (cs == null)
                return;

            cs.CleanupTemporaryResources();
        }
        //---[ Generation ]-----------------

        public virtual void AddHeadStylesheets(XmlNode headnode)
        {

        }

        /// <summary>
        /// Empty hooks; GenerateHead calls AddHeadMeta, then AddHeadStylesheets, then
        /// AddHeadScripts, so overriding them controls the order of head content.
        /// </summary>
        public virtual void AddHeadMeta(XmlNode headnode)
        {

        }

        // Called to generate the skin compilation page
        public void GeneratePage(IUrl url)
        {
            // Paths are fixed first because everything after depends on them: images are copied
            // into the Data folder and the about page and section links are made relative to these
            // folders. For example writing Out/Intro.htm sets the Data folder to Out/Data and the
            // about page to Out/Data/About.htm.
            mOutputFile = url;
            mOutputFolder = url.ToFolder();
            mOutputDataFolder = mOutputFolder.AddFolder("Data");
            mOutputAboutFile = mOutputDataFolder.AddFile("About.htm");

            // The Data folder must exist before GetImage and GetAboutBoxImage copy files into it.
            if (!mOutputDataFolder.DoesDirectoryExist())
            {
                FileSystem.Shared.CreateDirectory(mOutputDataFolder);
            }            

            // Cleared on every call so neighbours from an earlier page cannot carry over into this
            // one.
            mPreviousSection = null;
            mNextSection = null;

            if (mSections != null)
            {
                // Example: with sections A, B, C and this page B, index is 1, so previous is A and
                // next is C; for A only next is set, and for C only previous.
                int index = mSections.IndexOf(this.mOutputFile);
                if (index >= 1)
                {
                    mPreviousSection = mSections[index - 1];
                }

                if (index < mSections.Count - 1)
                {
                    mNextSection = mSections[index + 1];
                }
            }

            // The about page is shared by every section written into the same folder. It is
            // rebuilt on every call, so mAboutWindowCommands is always set and the page follows
            // the current skin.
            GenerateAboutPage();

            // The about page must be built before the main page because the Logo cell reads
            // mAboutWindowCommands and mOutputAboutFile while the toolbar is generated.
            if (mGeneratedAboutPage != null)
            {
                if (mInsertMOTW)
                {
                    mGeneratedAboutPage.InsertMarkOfTheWeb();
                }

                mGeneratedAboutPage.SaveAsXhtml(mOutputAboutFile);
            }

            // Builds the main document into mGeneratedPage from the paths and section neighbours
            // set above.
            GeneratePage();

            if (mInsertMOTW)
            {
                mGeneratedPage.InsertMarkOfTheWeb();
            }

            mGeneratedPage.SaveAsXhtml(mOutputFile);

            // save so that the output can accept doctypes and entities
            mGeneratedPage.SaveWithoutXmlDeclaration(mOutputFile, "<!DOCTYPE html>", Encoding.UTF8);
        }

        /// <summary>
        /// Starts from a fresh html root marked data-mc-ignore and adds head before body, since
        /// GenerateHead and GenerateBody each append their element to the root.
        /// </summary>
        protected void GeneratePage()
        {
            mGeneratedPage = new XmlDocument();
            mGeneratedPage.InnerXml = "<html data-mc-ignore=\"true\"></html>";

            XmlNode html = mGeneratedPage.DocumentElement;

            GenerateHead(html);
            GenerateBody(html);
        }

        protected XmlNode GenerateHead(XmlNode root)
        {
            XmlNode head = root.AddChild("head");

            XmlNode title = head.AddChild("title");
            
            // Without a movie the title element is left empty.
            if (this.mMovie != null)
            {
                title.InnerText = this.mMovie.Title;
            }

            // In preview a gMCInPreview flag script goes first in the head, ahead of every script
            // the subclass adds.
            if (mGeneratePreview)
            {
                XmlNode script = head.AddChild("script");
                script.SetAttributeString("type", "text/javascript");

                string text = "var gMCInPreview = true;";
                XmlNode cdata = head.OwnerDocument.CreateCDataSection("\r\n" + text);
                script.AppendChild(cdata);
            }

            this.AddHeadMeta(head);
            this.AddHeadStylesheets(head);
            this.AddHeadScripts(head);

            return head;
        }

        /// <summary>
        /// Lays out the top toolbar, the optional debug pane, the stage and the bottom toolbar in
        /// that order; the skin's ToolbarAtTop and ToolbarAtBottom attributes choose the toolbars,
        /// and neither appears when the embedded skin is on.
        /// </summary>
        protected virtual XmlNode GenerateBody(XmlNode root)
        {
            XmlNode body = root.AddChild("body");

            // leftmargin and topmargin plus a CSS margin of 0 remove the body's default margin.
            body.SetAttribute("leftmargin", 0);
            body.SetAttribute("topmargin", 0);
            body.SetStyleProperty("margin", "0");

            if (!EnableEmbeddedSkin && mSkinFile.LookupAttributeBool("ToolbarAtTop"))
            {
                GenerateToolbar(body, "ToolbarTop");
            }

            // Without the DEBUG symbol this call is dropped at compile time because of the
            // Conditional attribute, so the flag then has no effect.
            if (mGenerateDebugLog)
                AddDebugInfoPane(body);

            GenerateStage(body);

            if (!EnableEmbeddedSkin && mSkinFile.LookupAttributeBool("ToolbarAtBottom"))
            {
                GenerateToolbar(body, "ToolbarBottom");
            }

            return body;
        }

        /// <summary>
        /// Builds a centered, border-collapsed table; when the center-screen bar is on, its row is
        /// added before the movie row and so sits above the movie.
        /// </summary>
        protected void GenerateStage(XmlNode body)
        {
            XmlNode stagecenter = body.AddChild("center");

            XmlNode table = stagecenter.AddChild("table");

            if (ShowCenterScreenProgressBar)
            {
                GenerateCenterScreenProgressBar(table);
            }

            // wrapper around color
            XmlNode tr = table.AddChild("tr");
            XmlNode td = tr.AddChild("td");

            table.SetAttributeString("cellpadding", "0");
            // Frame styling goes on the table, as item Default, rather than on the cell.
            SetStageBorderAndBackground(table, "Default");

            table.SetStyleProperty("border-collapse", "collapse");
            
            // Preview returns before the movie object, so Movie and MovieFile are not needed in
            // preview.
            if (mGeneratePreview)
            {
                GeneratePreviewMovieObject(td);
                return;
            }
            
            // The object gets the movie's outer size with the embedded toolbar height added, e.g.
            // an outer height of 400 and EmbeddedSkinToolbarHeight of 30 give 430; without an
            // embedded skin the height is unchanged.
            if (mMovie != null)
                GenerateMovieObject(td, this.mMovieFile.ToRelative(mOutputFolder), mMovie.OuterWidth, mMovie.OuterHeight + EmbeddedSkinToolbarHeight);
        }

        /// <summary>
        /// Left empty here, so the base class writes no movie object.
        /// </summary>
        protected virtual void GenerateMovieObject(XmlNode parentNode, TELTATRO.CoreKit.Url relativeMovieFilePath, int objectWidth, int objectHeight)
        {
        }

        /// <summary>
        /// Left empty here, so the base class writes no preview object.
        /// </summary>
        protected virtual void GeneratePreviewMovieObject(XmlNode parentNode)
        {
        }

        /// <summary>
        /// Emits one toolbar as a single-row table with id toolbar: a col for each button first,
        /// then one td for each button in the same order, so widths and cells line up.
        /// </summary>
        protected virtual void GenerateToolbar(XmlNode body, string bar)
        {
            XmlNode center = body.AddChild("center");

            XmlNode table = center.AddChild("table");

            table.SetStyleProperty("border-collapse", "collapse");
            table.SetStyleProperty("border-spacing", "0px");
            table.SetAttribute("cellpadding", 0);
            table.SetAttribute("cellspacing", 0);

            table.SetAttribute("id", "toolbar");
            // FitToMovieWidth makes the table as wide as the movie, with a fixed fallback when no
            // movie is set; otherwise the table spans the full width.
            bool fitToMovieWidth = Value.GetBooleanValue(
                mSkinFile.TryGetProperty(GetBarPath("attribute/{0}/FitToMovieWidth", bar), false), false);

            if (fitToMovieWidth)
            {
                if (mMovie != null)
                {
                    table.SetStyleProperty("width", mMovie.OuterWidth);
                } 
                else
                {
                    table.SetStyleProperty("width", 392);
                }
                
            }
            else
            {
                table.SetStyleProperty("width", "100%");
            }

            // Skin styles name the bars UpperToolbar and LowerToolbar; any bar other than
            // ToolbarBottom is styled as the upper one.
            String barname = "UpperToolbar";
            if (bar == "ToolbarBottom")
            {
                barname = "LowerToolbar";
            }

            // border and background
            SetBorderAndBackground(table, "Toolbar", barname);

            // margin
            SetMargin(table, "Toolbar", barname);

            
            // Build the list of buttons
            bool custom = Value.GetBooleanValue(
                mSkinFile.TryGetProperty(GetBarPath("attribute/{0}/EnableCustomLayout", bar), false), false);

            // The skin's Buttons list is used only with custom layout enabled; otherwise a
            // built-in order replaces it, adding the section list and section buttons only when
            // there are sections.
            object buttonsobj = mSkinFile.TryGetProperty(GetBarPath("attribute/{0}/Buttons", bar), "");
            if (custom == false)
            {
                if (mSections == null)
                {
                    buttonsobj = "Home|Separator|First|Pause|Back|Forward|Filler|ProgressBar|Filler|Logo";
                }
                else
                {
                    buttonsobj = "Home|SectionList|PreviousSection|NextSection|Separator|First|Pause|Back|Forward|Filler|ProgressBar|Filler|Logo";
                }
            }

            // Button names are separated by |.
            StringList buttons = new StringList((string)buttonsobj, '|');
            // With no Filler in the list, a Filler is put before, between and after the buttons,
            // e.g. Home|Logo becomes Filler|Home|Filler|Logo|Filler.
            if (!buttons.Contains("Filler"))
            {                                
                StringList newbuttons = new StringList();
                newbuttons.Add("Filler");
                for (int index = 0; index < buttons.Count; index++)
                {
                    newbuttons.Add(buttons[index]);
                    newbuttons.Add("Filler");
                }

                buttons = newbuttons;
            }

            // create the columns
            foreach (string item in buttons)
            {
                GenerateToolbarItemColumns(table, bar, item);
            }

            // then generate the column contents
            XmlNode tablerow = table.AddChild("tr");
            foreach (string item in buttons)
            {
                this.GenerateToolbarItem(tablerow, bar, item);
            }
            // Toolbar height defaults to 25px and sets the row height; mCurrentHeight keeps half
            // of it in whole pixels.
            string sheight = GetStyleString("Toolbar", barname, "Height", "25px");
            tablerow.SetStyleProperty("height", sheight);
            Value height = new Value(sheight);
            mCurrentHeight = (int)(height.GetPixelValue() / 2.0f);
        }

        /// <summary>
        /// Chooses the col width by control type, which defaults to Button: Filler columns get auto
        /// width and share whatever the fixed columns leave, ProgressBar and Separator use the
        /// generic ProgressBar and Separator widths whatever the item name, and others use their
        /// own Width, default 25px.
        /// </summary>
        protected virtual void GenerateToolbarItemColumns(XmlNode table, string bar, string item)
        {
            string controlType = GetStyleString("ToolbarItem", item, "ControlType", "Button");

            XmlNode col = table.AddChild("col");
            string width = "";
            switch (controlType)
            {
                case "Filler":
                    width = "auto";
                    break;

                case "ProgressBar":
                    col.SetAttributeString("name", ProgressBarContainerName);
                    col.SetAttributeString("id", ProgressBarContainerName);
                    width = GetStyleString("ToolbarItem", "ProgressBar", "Width", "200px");
                    break;

                case "Separator":
                    width = GetStyleString("ToolbarItem", "Separator", "Width", "1px");
                    break;

                default:
                    width = GetStyleString("ToolbarItem", item, "Width", "25px");
                    break;
            }

            col.SetStyleProperty("width", width);
        }

        /// <summary>
        /// Creates the cell for one button, tagged with mcControlType, and fills it by control
        /// type. Separator, Filler, SectionList and ProgressBar return early, so they get no mouse
        /// handlers, no onclick and no inner div; every other type continues to the event and
        /// content code below.
        /// </summary>
        protected virtual void GenerateToolbarItem(XmlNode tablerow, string bar, string item)
        {

            string controlType = GetStyleString("ToolbarItem", item, "ControlType", "Button");

            XmlNode td = tablerow.AddChild("td");
            td.SetAttribute("mcControlType", controlType);
            SetBorderAndBackground(td, "ToolbarItem", item);
            SetFont(td, "ToolbarItem", item);

            bool addClickFunction = true;

            switch (controlType)
            {
                case "Separator":
                    td.SetStyleProperty("font-size", "1px");
                    return;

                case "Filler":
                    // A non-breaking space keeps the filler cell from being empty.
                    td.InnerXml = "&#160;";
                    return;

                case "SectionList":
                    // The section list is built straight into the cell, without the relative div
                    // used for buttons.
                    GenerateToolbarItemInner(controlType, td, bar, item);
                    return;

                case "ProgressBar":
                    td.SetAttributeString("name", ProgressBarContainerName);
                    td.SetAttributeString("id", ProgressBarContainerName);
                    GenerateProgressBarInner(td);
                    return;

                case "Logo":
                    // The about link is relative to the output folder; outside preview the cell
                    // also carries the window features computed by GenerateAboutPage.
                    td.SetAttribute("mcAboutPage", mOutputAboutFile.ToRelative(mOutputFolder).ToString());

                    if (!GeneratePreview)
                    {
                        td.SetAttribute("mcAboutWindowCommands", mAboutWindowCommands);
                    }
                    
                    break;

                case "Home":
                    if (!GeneratePreview)
                    {
                        td.SetAttribute("mcHome", mHomePageURL);
                    }
                    break;

                case "PreviousSection":
                    // Preview gives an empty target but keeps the button active.
                    if (mGeneratePreview)
                    {
                        td.SetAttribute("mcSection", "");
                        break;
                    }

                    // even a valid section might not be available if this is a single section.
                    if (mPreviousSection != null)
                    {
                        td.SetAttribute("mcSection", mPreviousSection.ToRelative(mOutputFolder).ToString());
                    }
                    else
                    {
                        // A page at the start of the list, or a page without sections, has no
                        // previous neighbour, so the button is marked disabled and gets no
                        // handlers.
                        addClickFunction = false;
                        td.SetAttribute("disabled", "true");                    
                    }
                    break;

                case "NextSection":
                    if (mGeneratePreview)
                    {
                        td.SetAttribute("mcSection", "");
                        break;
                    }

                    // Mirrors PreviousSection using the following section.
                    if (mNextSection != null)
                    {
                        td.SetAttribute("mcSection", mNextSection.ToRelative(mOutputFolder).ToString());
                    }
                    else
                    {
                        addClickFunction = false;
                        td.SetAttribute("disabled", "true");                    
                    }
                    break;
            }

            // if disabled, don't add the click functions
            if (addClickFunction)
            {
                // Events            
                td.SetAttribute("onmouseover", "FMimicOnMouseOver(this)");
                td.SetAttribute("onmouseout", "FMimicOnMouseOut(event, this)");
                td.SetAttribute("onmousedown", "FMimicOnMouseDown(this)");
                td.SetAttribute("onmouseup", "FMimicOnMouseUp(this)");
                // Click scripts are left out in preview; otherwise the skin's OnClick wins,
                // falling back to GetDefaultScript, and an item with neither gets no onclick.
                if (!GeneratePreview)
                {
                    string onclick = GetStyleString("ToolbarItem", item, "OnClick", GetDefaultScript(item));
                    if (!String.IsNullOrEmpty(onclick))
                    {
                        td.SetAttribute("onclick", onclick);
                    }
                }
            }

            // A relatively positioned div holds the content, so the absolutely placed inner table
            // is positioned against it.
            XmlNode div = td.AddChild("div");
            div.SetStyleProperty("position", "relative");

            GenerateToolbarItemInner(controlType, div, bar, item);
        }

        /// <summary>
        /// Builds the button body: a borderless, transparent button element (a div for the section
        /// list) as tall as the toolbar, holding a table whose rows place icon and label by
        /// LabelIconRelation, or by LabelDropDownRelation for the section list.
        /// </summary>
        protected void GenerateToolbarItemInner(string type, XmlNode td, string bar, string item)
        {
            string relation = GetStyleString("ToolbarItem", item, "LabelIconRelation", "IconOnly");
            string width = GetStyleString("ToolbarItem", item, "Width", "25px");
            
            // section list buttons get an overridden relation
            string nodetype = "button";
            if (item == "SectionList")
            {
                nodetype = "div";
                relation = GetStyleString("ToolbarItem", item, "LabelDropDownRelation", "DropDownAboveLabel");
            }

            XmlNode button = td.AddChild(nodetype);

            // the button is a wrapper around the image
            // the idea is to make the control very touchable

            // so reset all of the default button settings
            button.SetAttributeString("style", 
                "border: none; background-color: Transparent; cursor: default;");

            String barname = "UpperToolbar";
            if (bar == "ToolbarBottom")
            {
                barname = "LowerToolbar";
            }

            string barheight = GetStyleString("Toolbar", barname, "Height", "25px");
            button.SetStyleProperty("height", barheight);
            // The section list keeps its natural width; other items are fixed to their Width.
            if (item != "SectionList")
            {
                button.SetStyleProperty("width", width);
            }

            string tooltip = GetStyleString("ToolbarItem", item, "Tooltip", "");
            if (!String.IsNullOrEmpty(tooltip))
            {
                button.SetAttributeString("title", tooltip);
            }

            XmlNode table = button.AddChild("table");

            table.SetAttribute("cellpadding", 0);
            table.SetAttribute("cellspacing", 0);
            table.SetStyleProperty("width", width);
            // Tables of other items are pinned to the top-left of the relative div.
            if (item != "SectionList")
            {
                table.SetStyleProperty("position", "absolute");
                table.SetStyleProperty("left", "0px");
                table.SetStyleProperty("top", "0px");
            }

            XmlNode rowIcon = null;
            XmlNode rowLabel = null;
            // there are 3 main and then label above icon or one
            if (String.IsNullOrEmpty(relation) || relation == "IconAboveLabel" || relation == "DropDownAboveLabel")
            {
                // split up the rows equally
                rowIcon = table.AddChild("tr");
                // The two rows split the bar height with the upper row rounded up, e.g. 25px gives
                // a 13px icon row and a 12px label row.
                rowLabel = table.AddChild("tr");
                Value height = new Value(barheight);
                rowIcon.SetStyleProperty("height",  (int) Math.Ceiling(height.GetPixelValue() / 2.0));
                rowLabel.SetStyleProperty("height", (int) Math.Floor(height.GetPixelValue() / 2.0));
            }
            else if (relation == "LabelAboveIcon" || relation == "LabelAboveDropDown")
            {
                // split up the rows equally
                rowLabel = table.AddChild("tr");
                // Same split with the label on top: 25px gives a 13px label row and a 12px icon
                // row.
                rowIcon  = table.AddChild("tr");
                Value height = new Value(barheight);
                rowLabel.SetStyleProperty("height",(int) Math.Ceiling(height.GetPixelValue() / 2.0));
                rowIcon.SetStyleProperty("height", (int) Math.Floor(height.GetPixelValue() / 2.0));
            }
            else if (relation == "LabelOnly")
            {
                // label should take up the entire row
                rowLabel = table.AddChild("tr");
                rowLabel.SetStyleProperty("height", barheight);
            }
            else if (relation == "IconOnly" || relation == "DropDownOnly")
            {
                // icon should take up the entire row
                rowIcon  = table.AddChild("tr");
                rowIcon.SetStyleProperty("height", barheight);
            }

            // A relation value not listed above adds no rows, leaving the table empty.
            if (rowIcon != null)
            {
                XmlNode cellIcon = rowIcon.AddChild("td");

                XmlNode div = cellIcon.AddChild("div");
                div.SetStyleProperty("width", "100%");

                // figure out what the height should be 
                IUrl iconurl = GetImage(item, "ToolbarItem", null, "Icon");
                // The normal icon is copied into the Data folder and loaded from there only to
                // read its pixel height, which sizes the div; without an icon the div gets no
                // explicit height.
                if (iconurl != null)
                {
                    int height = 0;
                    // The image is disposed at once so the file is not kept open.
                    using (System.Drawing.Image img = System.Drawing.Image.FromFile(iconurl.ToFileSystemPath()))
                    {
                        height = img.Height;
                    }

                    div.SetStyleProperty("height", height + "px");
                }
                    
                // The section list puts a drop-down in the icon row; other types get the icon as
                // the div's background through GenerateImage, which finds the copy already in the
                // Data folder and does not copy it again.
                if (type == "SectionList")
                {
                    cellIcon.SetStyleProperty("text-align", "center");
                    GenerateSectionList(div, item);
                }
                else
                {
                    GenerateImage(div, item, "ToolbarItem", "Icon");
                }
            }

            if (rowLabel != null)
            {
                XmlNode cell = rowLabel.AddChild("td");
                SetFont(cell, "ToolbarItem", item);

                // Label has no default, so an item without a Label style gets an empty label row.
                string label = GetStyleString("ToolbarItem", item, "Label", null);
                cell.InnerText = label;
            }
        }

        /// <summary>
        /// Adds a row named and identified progressBarContainer, holding a centered caption div
        /// above the bar; the caption uses the ProgressBar item's font and Label styles, with black
        /// text by default.
        /// </summary>
        protected void GenerateCenterScreenProgressBar(XmlNode table)
        {
            XmlNode pbTr = table.AddChild("tr");

            pbTr.SetAttributeString("name", ProgressBarContainerName);
            pbTr.SetAttributeString("id", ProgressBarContainerName);

            XmlNode pbTd = pbTr.AddChild("td");

            pbTd.SetStyleProperty("text-align", "center");

            XmlNode pbText = pbTd.AddChild("div");

            string fontFamily = GetStyleString("ToolbarItem", "ProgressBar", "FontFamily", "Arial");
            string fontSize = GetStyleString("ToolbarItem", "ProgressBar", "FontSize", "10px");
            string fontWeight = GetStyleString("ToolbarItem", "ProgressBar", "FontWeight", "normal");
            string fontStyle = GetStyleString("ToolbarItem", "ProgressBar", "FontStyle", "normal");
            string color = GetStyleString("ToolbarItem", "ProgressBar", "Color", "black");
            string label = GetStyleString("ToolbarItem", "ProgressBar", "Label", "");

            pbText.SetStyleProperty("font-family", fontFamily);
            pbText.SetStyleProperty("font-size", fontSize);
            pbText.SetStyleProperty("font-weight", fontWeight);
            pbText.SetStyleProperty("font-style", fontStyle);
            pbText.SetStyleProperty("color", color);

            pbText.InnerText = label;

            GenerateProgressBarInner(pbTd);
        }

        /// <summary>
        /// Draws a two-tone bar: a relative container of the styled width and height holds top and
        /// bottom background halves, an absolutely placed progressLoaded layer with its own two
        /// colored halves whose width starts at 0%, and a progressText overlay across the whole
        /// bar.
        /// </summary>
        protected void GenerateProgressBarInner(XmlNode container)
        {
            string tooltip  = GetStyleString("ToolbarItem", "ProgressBar", "Tooltip", "");
            string width    = GetStyleString("ToolbarItem", "ProgressBar", "Width", "200px");
            string height   = GetStyleString("ToolbarItem", "ProgressBar", "Height", "14px");
            string bkgtop   = GetStyleString("ToolbarItem", "ProgressBar", "BackgroundColorTop", "#E2E2E2");
            string bkgbot   = GetStyleString("ToolbarItem", "ProgressBar", "BackgroundColorBottom", "#C9C9C9");
            string progtop  = GetStyleString("ToolbarItem", "ProgressBar", "ProgressColorTop", "#72F777");
            string progbot  = GetStyleString("ToolbarItem", "ProgressBar", "ProgressColorBottom", "#40C945");
            string fontFamily = GetStyleString("ToolbarItem", "ProgressBar", "ProgressFontFamily", "Arial");
            string fontSize = GetStyleString("ToolbarItem", "ProgressBar", "ProgressFontSize", "10px");
            string fontWeight = GetStyleString("ToolbarItem", "ProgressBar", "ProgressFontWeight", "normal");
            string fontStyle = GetStyleString("ToolbarItem", "ProgressBar", "ProgressFontStyle", "normal");
            string color = GetStyleString("ToolbarItem", "ProgressBar", "ProgressTextColor", "black");

            string width2 = "0%";
            string prog   = " ";
            // if preview then show the progress bar at 40%.
            if (GeneratePreview)
            {
                // Preview shows a sample 40% fill with the text 40%; otherwise the fill is empty
                // and the text a single space.
                width2 = "40%";
                prog          = "40%";
            }

            // build the progress bar
            
            // container around the progress bar for resize
            XmlNode pbDivContainer = container.AddChild("div");            
            pbDivContainer.SetAttributeString("title", tooltip);
            pbDivContainer.SetStyleProperty("width", width);
            pbDivContainer.SetStyleProperty("height", height);
            pbDivContainer.SetStyleProperty("position", "relative");
            pbDivContainer.SetStyleProperty("margin", "auto");
            
            XmlNode pbDivTop = pbDivContainer.AddChild("div");
            pbDivTop.SetStyleProperty("width", "100%");
            pbDivTop.SetStyleProperty("height", "50%");
            pbDivTop.SetStyleProperty("background-color", bkgtop);
            // A 1px font with a single space as content keeps each half at 50% of a short bar
            // instead of growing to a normal text line's height.
            pbDivTop.SetStyleProperty("font-size", "1px");
            pbDivTop.InnerXml = " ";
            
            XmlNode pbDivBot = pbDivContainer.AddChild("div");
            pbDivBot.SetStyleProperty("width", "100%");
            pbDivBot.SetStyleProperty("height", "50%");
            pbDivBot.SetStyleProperty("background-color", bkgbot);
            pbDivBot.SetStyleProperty("font-size", "1px");
            pbDivBot.InnerXml = " ";

            // Added after both background halves and absolutely placed at 0,0, so it paints over
            // them from the left edge.
            XmlNode pbDivProg = pbDivContainer.AddChild("div");
            pbDivProg.SetAttributeString("name", "progressLoaded");
            pbDivProg.SetAttributeString("id", "progressLoaded");
            pbDivProg.SetStyleProperty("position", "absolute");
            pbDivProg.SetStyleProperty("left", "0");
            pbDivProg.SetStyleProperty("top", "0");
            pbDivProg.SetStyleProperty("width", width2);
            pbDivProg.SetStyleProperty("height", "100%");
            pbDivProg.SetStyleProperty("font-size", "1px");

            XmlNode pbInnerDiv1 = pbDivProg.AddChild("div");
            pbInnerDiv1.SetStyleProperty("width", "100%");
            pbInnerDiv1.SetStyleProperty("height", "50%");
            pbInnerDiv1.SetStyleProperty("background-color", progtop);
            pbInnerDiv1.InnerXml = " ";

            XmlNode pbInnerDiv2 = pbDivProg.AddChild("div");
            pbInnerDiv2.SetStyleProperty("width", "100%");
            pbInnerDiv2.SetStyleProperty("height", "50%");
            pbInnerDiv2.SetStyleProperty("background-color", progbot);
            pbInnerDiv2.InnerXml = " ";

            // Added last, so the text sits above the fill layer.
            XmlNode pbDivText = pbDivContainer.AddChild("div");
            pbDivText.SetAttributeString("name", "progressText");
            pbDivText.SetAttributeString("id", "progressText");
            pbDivText.SetStyleProperty("position", "absolute");
            pbDivText.SetStyleProperty("left", "0");
            pbDivText.SetStyleProperty("top", "0");
            pbDivText.SetStyleProperty("width", "100%");
            pbDivText.SetStyleProperty("height", "100%");
            pbDivText.SetStyleProperty("text-align", "center");

            pbDivText.SetStyleProperty("font-family", fontFamily);
            pbDivText.SetStyleProperty("font-size", fontSize);
            pbDivText.SetStyleProperty("font-weight", fontWeight);
            pbDivText.SetStyleProperty("font-style", fontStyle);
            pbDivText.SetStyleProperty("color", color);

            
            pbDivText.InnerXml = prog;
        }

        /// <summary>
        /// Builds a select whose options are the sections in list order, labelled by title or, when
        /// the title is empty, by file name, valued by their path relative to the output folder,
        /// with the current page selected.
        /// </summary>
        protected void GenerateSectionList(XmlNode div, string item)
        {
            XmlNode select = div.AddChild("select");

            SetFont(select, "ToolbarItem", item);
            // Clears the centered text alignment that SetFont just applied.
            select.SetStyleProperty("text-align", null);

            if (mSections != null)
            {
                // Preview leaves out the change handler.
                if (!mGeneratePreview)
                {
                    select.SetAttribute("onchange", "FMimicOnSelectSection(this)");
                }

                foreach (Url section in mSections)
                {
                    XmlNode option = select.AddChild("option");
                    option.InnerText = section.Title;
                    if (String.IsNullOrEmpty(section.Title))
                    {
                        option.InnerText = section.GetFileName();
                    }

                    option.SetAttribute("value", section.ToRelative(mOutputFolder).ToString());
                    if (section.Equals(mOutputFile))
                    {
                        option.SetAttributeString("selected", "selected");
                    }
                }
            }
            else if (mGeneratePreview)
            {
                // Preview without sections shows ten sample options, Section 1 to Section 10 with
                // values 1 to 10; outside preview with no sections the select stays empty.
                for (int index = 0; index < 10; index++)
                {
                    XmlNode option = select.AddChild("option");
                    option.InnerText = "Section " + (index + 1);
                    option.SetAttribute("value", index + 1);
                }
            }
        }

        /// <summary>
        /// Builds a bare page showing the about-box image, with title and alt text from the Logo
        /// item's styles. The image size sets mAboutWindowCommands, e.g. a 300 by 200 image gives
        /// status=0,menubar=0,resizable=0,scrollbars=0,width=300,height=200.
        /// </summary>
        public void GenerateAboutPage()
        {
            mGeneratedAboutPage = new System.Xml.XmlDocument();
            mGeneratedAboutPage.InnerXml = "<html/>";

            XmlNode html = mGeneratedAboutPage.DocumentElement;
            XmlNode head = html.AddChild("head");
            XmlNode title = head.AddChild("title");
            title.InnerText = GetStyleString("ToolbarItem", "Logo", "Title", "About TorbeTra Mimic");            

            XmlNode body = html.AddChild("body");
            body.SetAttribute("leftmargin", 0);
            body.SetAttribute("topmargin", 0);
            body.SetStyleProperty("margin", "0");

            IUrl aboutBoxUrl = GetAboutBoxImage();
            // Relative to the Data folder because About.htm sits there next to AboutBox.png.
            IUrl newAboutBoxUrl = aboutBoxUrl.ToRelative(mOutputDataFolder);

            XmlNode img = body.AddChild("img");
            img.SetAttribute("src", newAboutBoxUrl.ToString());

            string altText = GetStyleString("ToolbarItem", "Logo", "AlternateText", "About TorbeTra Mimic");
            img.SetAttribute("alt", altText);

            // The image is read only for its size and disposed afterwards.
            using (System.Drawing.Bitmap aboutBoxImage = (System.Drawing.Bitmap)System.Drawing.Image.FromFile(aboutBoxUrl.ToFileSystemPath() ) )
            {
                int width = aboutBoxImage.Width;
                int height = aboutBoxImage.Height;
                
                mAboutWindowCommands = String.Format("status=0,menubar=0,resizable=0,scrollbars=0,width={0},height={1}", width, height);
            }
        }

        /// <summary>
        /// Writes AboutBox.png into the Data folder and returns it. Without an AboutBox element in
        /// the skin the built-in image is copied once and then reused; with one, its text goes
        /// through SafeDecompressToMemoryFromBase64 and the resulting stream is decoded as a bitmap
        /// and saved as PNG on every call.
        /// </summary>
        protected IUrl GetAboutBoxImage()
        {
            IUrl destination = mOutputDataFolder.AddFile("AboutBox.png");            
            XmlNode aboutBoxImage = mSkinFile.Root.LookupChild("AboutBox");

            if (aboutBoxImage == null)
            {
                Url source = new Url("resources:SkinCompiler/AboutBox.png");

                if (!destination.DoesFileExist())
                {   
                    FileSystem.Shared.CopyFile(source, destination);
                    FileSystem.Shared.SetReadOnly(destination, false);
                }

                return destination;
            }
            else
            {
                // The old file is removed first so the skin's current image replaces it.
                if (destination.DoesFileExist())
                {
                    FileSystem.Shared.TryDeleteFile(destination);
                }

                FileSystem.Shared.CreateDirectory(mOutputFolder);

                using (MemoryStream imgms = TELTATRO.CoreKit.CompressionHelpers.SafeDecompressToMemoryFromBase64(aboutBoxImage.InnerText))
                {
                    using (Bitmap img = new Bitmap(imgms))
                    {
                        img.Save(destination.ToFileSystemPath(), ImageFormat.Png);
                    }
                }

                return destination;
            }
        }
  }
}
