/*
 * Builds an HTML5 page for the movie: stylesheets, a compatibility meta tag and scripts in the
 * head, and a host div in the body. Script libraries are copied from resources into a "scripts"
 * folder when missing, then referenced in a fixed order, followed by the per-movie script and the
 * runtime. The body copies the player assets, imports the Player.htm template into a div tagged
 * with feature classes, and adds the markup held in MovieDiv, which the caller must set before
 * GenerateBody runs. The per-movie stylesheet and script share one naming rule: spaces in the
 * movie file name become hyphens, so "Intro Movie" gives "Intro-Movie.css" and "Intro-Movie.js".
 */
using System.Xml;

using TELTATRO.CoreKit;
using TELTATRO.CssKit;
using TELTATRO.MimicProjectKit;
using TELTATRO.MoviePlayerKit;
using TELTATRO.XmlKit;

namespace TELTATRO.MimicCompilerKit
{
	public class Html5SkinCompiler : SkinCompiler
	{
		#region Construction

		public Html5SkinCompiler ()
			: base ()
		{

		}

		public Html5SkinCompiler (MimicSkinFile file)
			: base(file)
		{

		}

		#endregion

		#region Public Methods

		public override void AddHeadStylesheets (XmlNode head)
		{
			// Create separate styles directory
			IUrl styleFolder = mOutputFolder.AddFolder ("css");

			// A fixed page-relative path to the player stylesheet inside the copied assets.
			AddStylesheet (head, "Data/Assets/css/Player.css");

			// Source style sheets are in the same location as our output file
			this.AddStylesheet(head, "css/" + mMovieFile.NameWithoutExtension.Replace(" ", "-") + ".css");
		}

		public override void AddHeadMeta (XmlNode head)
		{
			XmlNode xmlMeta = head.AddChild("meta");
			xmlMeta.SetAttributeString("http-equiv", "X-UA-Compatible");
			// The standard X-UA-Compatible header asks Internet Explorer to use its newest
			// document mode.
			xmlMeta.SetAttributeString("content", "IE=Edge;chrome=1");

		}

		#endregion

		#region Helper Methods

		/// <summary>
		/// No duplicate check is made: calling this twice with the same href adds two link
		/// elements.
		/// </summary>
		void AddStylesheet(XmlNode head, string href)
		{
			XmlNode link = head.AddChild("link");
			link.SetAttributeString("rel", "stylesheet");
			link.SetAttributeString("type", "text/css");
			link.SetAttributeString("href", href);
		}

		/// <summary>
		/// Override debug info pane for javascript debug pane
		/// </summary>
		/// <param name="body"></param>
		protected override void AddDebugInfoPane (XmlNode body)
		{
			// Time display
			XmlNode debugClockDiv = body.AddChild ("div");
			// InnerXml turns the markup into a real span, so the clock script can find it by its
			// id "debugClock".
			debugClockDiv.InnerXml = "Time: <span id='debugClock'>0</span>";

			// Javascript
			XmlNode debugClockJavascript = debugClockDiv.AddChild ("script");
			debugClockJavascript.SetAttributeString ("type", "text/javascript");
			// The counter rises every 100 ms and is shown divided by 10, giving elapsed seconds in
			// tenths: 37 ticks display 3.7.
			debugClockJavascript.InnerXml =
			"/*<![CDATA[*/\r\n" +
			"var debugElapsedTime = 0;\r\n" +
			"setTimeout('UpdateDebugTime()', 100);\r\n" +
			"function UpdateDebugTime()\r\n" +
			"{\r\n" +
			"var debugClock = document.getElementById('debugClock');\r\n" +
			"debugClock.innerHTML = (++debugElapsedTime)/10;\r\n" +
			"setTimeout('UpdateDebugTime()', 100);\r\n" +
			"}\r\n" +
			"/*]]>*/";

			CssRulesetItem.SetStyleProperty(debugClockDiv, "margin", "auto");
			CssRulesetItem.SetStyleProperty(debugClockDiv, "width", "100px");

			// Log File
			XmlNode debugLogDiv = body.AddChild ("div");

			// Label
			XmlNode debugLogDivLabel = debugLogDiv.AddChild ("div");
			debugLogDivLabel.InnerText = "Debug Message Log:";
			CssRulesetItem.SetStyleProperty(debugLogDivLabel, "margin-top", "20px");
			CssRulesetItem.SetStyleProperty(debugLogDivLabel, "font-weight", "bold");

			// Text Area
			XmlNode debugLogDivTextArea = debugLogDiv.AddChild ("div");
			// Left empty here; its fixed 300px height makes longer content scroll.
			debugLogDivTextArea.SetAttribute ("id", "log");
			CssRulesetItem.SetStyleProperty (debugLogDivTextArea, "width", "100%");
			CssRulesetItem.SetStyleProperty (debugLogDivTextArea, "height", "300px");
			CssRulesetItem.SetStyleProperty (debugLogDivTextArea, "overflow-y", "scroll");
			CssRulesetItem.SetStyleProperty (debugLogDivTextArea, "border", "solid 1px black");
			CssRulesetItem.SetStyleProperty (debugLogDivTextArea, "background-color", "lightgray");
		}

		protected override void AddHeadScripts (XmlNode headnode)
		{
			// Copy mimic script files
			Url runtimeScript = new Url("resources:SkinCompiler/Html5MimicRuntime.js");

			// All library copies and every script src below use this folder.
			IUrl scriptFolder = mOutputFolder.AddFolder("scripts");

			// jQuery - google's one is on their server - use local version for offline mode
			Url jQueryLibrarySourceUrl = new Url("resources:SkinCompiler/Libraries/jquery-1.8.3.min.js");
			Url jQueryLibraryDestinationUrl = new Url(scriptFolder, jQueryLibrarySourceUrl.Name);

			// jQuery UI
			Url jQueryUILibrarySourceUrl = new Url("resources:SkinCompiler/Libraries/jquery-ui-1.9.2.custom.min.js");
			Url jQueryUILibraryDestinationUrl = new Url(scriptFolder, jQueryUILibrarySourceUrl.Name);

			// jQuery Touch Punch (touch events for mouse events)
			Url jQueryTouchPunchLibrarySourceUrl = new Url("resources:SkinCompiler/Libraries/jquery.ui.touch-punch.min.js");
			Url jQueryTouchPunchLibraryDestinationUrl = new Url(scriptFolder, jQueryTouchPunchLibrarySourceUrl.Name);

			// Kinetic
			Url kineticLibrarySourceUrl = new Url("resources:SkinCompiler/Libraries/kinetic-v4.4.0.torbetra.js");
			Url kineticLibraryDestinationUrl = new Url(scriptFolder, kineticLibrarySourceUrl.Name);

			// Modernizr for feature detection
			Url modernizrLibrarySourceUrl = new Url("resources:SkinCompiler/Libraries/modernizr.custom.js");
			Url modernizrLibraryDestinationUrl = new Url(scriptFolder, modernizrLibrarySourceUrl.Name);

			// The per-movie script is only referenced here, not copied, and its name follows the
			// same hyphen rule as the stylesheet.
			string libraryFileName = mMovieFile.NameWithoutExtension.Replace(" ", "-") + ".js";
			Url libraryDestinationUrl = new Url(scriptFolder, libraryFileName);

			// Copy each library that is not yet in the output
			if (!jQueryLibraryDestinationUrl.DoesFileExist())
			{
				FileSystem.Shared.CopyFile(jQueryLibrarySourceUrl, jQueryLibraryDestinationUrl);
			}

			if (!jQueryUILibraryDestinationUrl.DoesFileExist())
			{
				FileSystem.Shared.CopyFile(jQueryUILibrarySourceUrl, jQueryUILibraryDestinationUrl);
			}

			if (!jQueryTouchPunchLibraryDestinationUrl.DoesFileExist())
			{
				FileSystem.Shared.CopyFile(jQueryTouchPunchLibrarySourceUrl, jQueryTouchPunchLibraryDestinationUrl);
			}

			if (!kineticLibraryDestinationUrl.DoesFileExist())
			{
				FileSystem.Shared.CopyFile(kineticLibrarySourceUrl, kineticLibraryDestinationUrl);
			}

			if (!modernizrLibraryDestinationUrl.DoesFileExist())
			{
				FileSystem.Shared.CopyFile(modernizrLibrarySourceUrl, modernizrLibraryDestinationUrl);
			}

			// The tag order matters: jQuery comes before jQuery UI and Touch Punch, which extend
			// it, and the movie script and runtime come last.
			XmlNode jQueryLibraryScript = headnode.AddChild("script");
			jQueryLibraryScript.SetAttributeString("type", "text/javascript");
			// The src is the folder name plus file name, for example
			// "scripts/modernizr.custom.js", which is relative to the page's location.
			jQueryLibraryScript.SetAttributeString("src", scriptFolder.Name + "/" + jQueryLibraryDestinationUrl.Name);

			XmlNode jQueryUILibraryScript = headnode.AddChild("script");
			jQueryUILibraryScript.SetAttributeString("type", "text/javascript");
			jQueryUILibraryScript.SetAttributeString("src", scriptFolder.Name + "/" + jQueryUILibraryDestinationUrl.Name);

			XmlNode jQueryTouchPunchLibraryScript = headnode.AddChild("script");
			jQueryTouchPunchLibraryScript.SetAttributeString("type", "text/javascript");
			jQueryTouchPunchLibraryScript.SetAttributeString("src", scriptFolder.Name + "/" + jQueryTouchPunchLibraryDestinationUrl.Name);

			XmlNode kineticLibraryScript = headnode.AddChild("script");
			kineticLibraryScript.SetAttributeString("type", "text/javascript");
			kineticLibraryScript.SetAttributeString("src", scriptFolder.Name + "/" + kineticLibraryDestinationUrl.Name);

			XmlNode modernizrLibraryScript = headnode.AddChild("script");
			modernizrLibraryScript.SetAttributeString("type", "text/javascript");
			modernizrLibraryScript.SetAttributeString("src", scriptFolder.Name + "/" + modernizrLibraryDestinationUrl.Name);

			// Include the mimic movie script in the header so the skin can load it.
			XmlNode movieLibraryScript = headnode.AddChild("script");
			movieLibraryScript.SetAttributeString("type", "text/javascript");
			movieLibraryScript.SetAttributeString("src", scriptFolder.Name + "/" + libraryDestinationUrl.Name);

			// The runtime script is added after the movie script so it follows it in the head.
			AddScript(headnode, runtimeScript);
		}

		/// <summary>
		/// Builds the body itself without calling the base, copying assets first so the markup's
		/// asset paths exist in the output.
		/// </summary>
		protected override XmlNode GenerateBody(XmlNode root)
		{
			CopyAssets();

			XmlNode body = root.AddChild("body");


			bool debugMode = GenerateDebugLog;
			string outerDivId = "MimicMovieHost";

			XmlNode mmOuterDiv = body.AddChild("div");
			mmOuterDiv.SetAttribute("id", outerDivId);
			// Space-separated flags from GetConfigurationClasses, for example "hasFrames
			// hasNextMovie".
			mmOuterDiv.SetAttribute("class", GetConfigurationClasses());

			// Create player markup
			XmlDocument movieDocument = new XmlDocument();
			// The template is read from resources on every call; if it is not well-formed XML,
			// Load throws.
			movieDocument.Load(new Url("resources:SkinCompiler/Html5Player/Player.htm").ToFileSystemPath());

			// Nodes from another XmlDocument cannot be appended directly, so the template root is
			// deep-copied into the page's document first.
			mmOuterDiv.AppendChild(body.OwnerDocument.ImportNode(movieDocument.DocumentElement, true));
			// MovieDiv must be set by now; with a null value this line throws a
			// NullReferenceException.
			mmOuterDiv.LastChild.InsertAfter(mMovieDiv.InnerXml);

			return body;
		}

		/// <summary>
		/// Copy assets from Mimic app to output directory.  Assets are used from markup in this path
		/// </summary>
		void CopyAssets()
		{
			Url assetsSource = new Url("resources:SkinCompiler/Html5Player/");
			Url assetsDestination = new Url(mOutputDataFolder, "Assets");

			// The copy runs only when the Assets folder does not exist at all, so once it does, no
			// asset is refreshed.
			if (!assetsDestination.DoesDirectoryExist())
			{
				FileSystem.Shared.CopyContents(FileCopy.OnlyCopyIfNewer, assetsSource, assetsDestination,
				"*", "*.htm", FileTreeOperation.HideEmptyDirectories, FolderCopy.IncludeSubFolders, ReadOnlyAction.Ignore, PostCopyAction.None);
			}
		}

		string GetConfigurationClasses()
		{
			StringList classes = new StringList(' ');

			// A single-frame movie gets no "hasFrames" flag.
			if (mMovie.Frames.Count > 1)
			{
				classes.Add("hasFrames");
			}

			if (mPreviousSection != null)
			{
				classes.Add("hasPreviousMovie");
			}

			if (mNextSection != null)
			{
				classes.Add("hasNextMovie");
			}

			// static sound
			if (mMovie.SoundEnabled && mMovie.SoundUrl != null)
			{
				classes.Add("hasSound");

			}
			// Dynamic Sound
			else
			{


				// Stops at the first frame with a sound effect, a frame sound, or a shape with
				// sound enabled and a source, so "hasSound" is added at most once. For example, if
				// frame 1 has no sound and a shape in frame 2 does, the flag is added at frame 2
				// and the scan ends.
				foreach (MovieFrame frame in mMovie.Frames)
				{
					if (null != frame.SoundEffect || frame.Sounds.Count > 0)
					{
						classes.Add("hasSound");
						break;
					}

					// Reset for each frame; the inner break only leaves the shape loop, so this
					// flag carries the result out to the outer break.
					bool hasSoundFile = false;

					foreach (Shape shape in frame.Shapes)
					{
						if (shape.HasSoundEnabled && null != shape.SoundSource)
						{
							hasSoundFile = true;
							break;
						}
					}

					if (hasSoundFile)
					{
						classes.Add("hasSound");
						break;
					}
				}
			}
			// The flags are joined with the list's space separator.
			return classes.ToString ();
		}

		public override bool ShowCenterScreenProgressBar
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Mapping to the movie div.
		/// </summary>
		/// <value>
		/// The movie div.
		/// </value>
		public XmlNode MovieDiv
		{
			get
			{
				return mMovieDiv;
			}

			set
			{
				mMovieDiv = value;
			}
		}

		/// <summary>
		/// Not created or cleared by this class; it is set from outside through MovieDiv and read
		/// in GenerateBody.
		/// </summary>
		XmlNode mMovieDiv;

		protected override void GenerateToolbarItem (XmlNode tablerow, string bar, string item)
		{
			// A progress bar item gets no row cell; an item without a ControlType defaults to
			// "Button" and goes to the base.
			if (GetStyleString ("ToolbarItem", item, "ControlType", "Button") == "ProgressBar")
			{
				return;
			}

			base.GenerateToolbarItem (tablerow, bar, item);
		}

		#endregion
	}
}
