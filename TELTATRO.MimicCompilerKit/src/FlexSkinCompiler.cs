/*
 * Builds an HTML page that hosts a compiled Flash movie, on top of the shared SkinCompiler page
 * generation. The head gets the AC_OETags.js library, plus runtime and toolbar scripts when the
 * skin is not embedded. The body is generated by the base class and then gets a patch script at
 * its end. The movie itself is written as a script that picks between the movie, an installer
 * movie and a text message by detected player version, with a static object tag as the noscript
 * fallback. Support files go into mOutputFolder or mOutputDataFolder; library copies are skipped
 * when a file of that name is already there, so later builds keep the first copy.
 */
using System.Xml;
using System.Text;

using TELTATRO.XmlKit;
using TELTATRO.CssKit;
using TELTATRO.CoreKit;
using TELTATRO.MimicProjectKit;
using TELTATRO.SwfKit;

namespace TELTATRO.MimicCompilerKit
{
	public class FlexSkinCompiler : SkinCompiler
	{

		#region Construction

		public FlexSkinCompiler ()
			: base ()
		{

		}

		public FlexSkinCompiler (MimicSkinFile file)
			: base (file)
		{

		}

		#endregion

		#region Helper Methods

		/// <summary>
		/// The base builds the whole body first, so the patch script is appended after all other
		/// content, including the object tags it rewrites.
		/// </summary>
		protected override XmlNode GenerateBody(XmlNode root)
		{
			XmlNode body = base.GenerateBody(root);

			AddFlashPatch(body);

			return body;
		}

		protected override void GenerateMovieObject (XmlNode parentNode, Url relativeMovieFilePath, int objectWidth, int objectHeight)
		{

			// The paragraph holds the script first and then the noscript element, so browsers with
			// scripting run the version check and others fall back to the static object tag.
			XmlNode swfWrapper = parentNode.AddChild ("p");
			XmlNode script = swfWrapper.AddChild ("script");
			script.SetAttributeString ("type", "text/javascript");
			XmlNode noScriptWrapper = swfWrapper.AddChild ("noscript");

			// build object
			XmlNode flashObject = FlashPlayerTag.CreateFlashPlayer (parentNode.OwnerDocument, relativeMovieFilePath.ToFileSystemPath (), objectWidth, objectHeight);
			// The id and name "mimicmovie" match the values passed in the script branch, so page
			// scripts find the movie by the same name whichever markup is used.
			flashObject.SetAttribute ("id", "mimicmovie");
			flashObject.SetAttribute ("allowScriptAccess", "always");

			// build embed
			XmlNode embedNode = flashObject.LookupChild ("embed");

			// If the created player markup has no embed child, only the object element gets the id
			// and script access attributes.
			if (embedNode != null)
			{
				embedNode.SetAttribute ("name", "mimicmovie");
				embedNode.SetAttribute ("allowScriptAccess", "always");
			}

			noScriptWrapper.AppendChild (flashObject);

			// The commented CDATA markers let InnerXml hold characters such as '&' in the
			// FlashVars line without escaping, while hiding the markers from JavaScript. Single
			// quotes in the movie name are escaped for the JS string, so "Bob's" becomes 'Bob\'s'.
			// Width and height are inserted as plain integers, for example '640'.
			script.InnerXml = "/*<![CDATA[*/\r\n" +
				"if (DetectFlashVer(10, 0, 0)) // the version meets the requirements for playback\r\n" +
				"{\r\n" +
				"	AC_FL_RunContent(\r\n" +
				"			'src', '" + relativeMovieFilePath.NameWithoutExtension.Replace ("'", "\\'") + "',\r\n" +
				"			'width', '" + objectWidth + "',\r\n" +
				"			'height', '" + objectHeight + "',\r\n" +
				"			'align', 'middle',\r\n" +
				"			'id', 'mimicmovie',\r\n" +
				"			'quality', 'high',\r\n" +
				"			'bgcolor', '#FFFFFF',\r\n" +
				"			'name', 'mimicmovie',\r\n" +
				"			'allowScriptAccess', 'always',\r\n" +
				"			'type', 'application/x-shockwave-flash',\r\n" +
				"			'pluginspage', 'http://www.adobe.com/go/getflashplayer'\r\n" +
				"	);\r\n" +
				"}\r\n" +
				"else if (DetectFlashVer(6, 0, 65)) // a player with Flash Product Install is available\r\n" +
				"{\r\n" +
				"	var MMPlayerType = (isIE == true) ? 'ActiveX' : 'PlugIn';\r\n" +
				"	var MMredirectURL = window.location;\r\n" +
				"	document.title = document.title.slice(0, 47) + ' - Flash Player Installation';\r\n" +
				"	var MMdoctitle = document.title;\r\n" +
				"\r\n" +
				"	AC_FL_RunContent(\r\n" +
				"		'src', 'playerProductInstall',\r\n" +
				"		'FlashVars', 'MMredirectURL='+MMredirectURL+'&MMplayerType='+MMPlayerType+'&MMdoctitle='+MMdoctitle+'',\r\n" +
				"		'width', '" + objectWidth + "',\r\n" +
				"		'height', '" + objectHeight + "',\r\n" +
				"		'align', 'middle',\r\n" +
				"		'id', 'playerProductInstall',\r\n" +
				"		'quality', 'high',\r\n" +
				"		'bgcolor', '#FFFFFF',\r\n" +
				"		'name', 'playerProductInstall',\r\n" +
				"		'allowScriptAccess','sameDomain',\r\n" +
				"		'type', 'application/x-shockwave-flash',\r\n" +
				"		'pluginspage', 'http://www.adobe.com/go/getflashplayer'\r\n" +
				"	);\r\n" +
				"}\r\n" +
				"else // flash is too old or we can't detect the plugin\r\n" +
				"{\r\n" +
				"	// insert non-flash content\r\n" +
				"	document.write('This content requires the Adobe Flash Player. <a href=http://www.adobe.com/go/getflash/>Get Flash</a>');\r\n" +
				"}\r\n" +
				"/*]]>*/";

			// copy playerProductInstall.swf
			Url swfSource = new Url ("resources:SkinCompiler/playerProductInstall.swf");
			// The second script branch loads 'playerProductInstall' by bare name, so the installer
			// movie is copied next to the page; an existing copy is never replaced.
			Url swfDestination = new Url (mOutputFolder, swfSource.Name);

			if (!swfDestination.DoesFileExist ())
			{
				FileSystem.Shared.CopyFile (swfSource, swfDestination);
			}
		}

		protected override void GeneratePreviewMovieObject (XmlNode parentNode)
		{
			XmlNode pNode = parentNode.AddChild ("p");
			// The preview shows a fixed placeholder movie at 392 by 297 with id "testmovie", so it
			// is never confused with the compiled "mimicmovie".
			XmlNode objectNode = FlashPlayerTag.CreateFlashPlayer (parentNode.OwnerDocument, new Url ("resources:SkinCompiler/FlashMoviePlaceHolder.swf").ToFileSystemPath (), 392, 297);
			objectNode.SetAttribute ("id", "testmovie");

			pNode.AppendChild (objectNode);
		}

		/// <summary>
		/// Override generate toolbar for the progress bar - we want to skip it
		/// 
		/// </summary>
		/// <param name="tablerow"></param>
		/// <param name="bar"></param>
		/// <param name="item"></param>
		protected override void GenerateToolbarItem (XmlNode tablerow, string bar, string item)
		{

			// Skip the progress bar item - is handled differently than other toolbar buttons
			if (GetStyleString ("ToolbarItem", item, "ControlType", "Button") == "ProgressBar")
			{
				// GetStyleString falls back to "Button", so an item without a ControlType is
				// treated as a button and passed on to the base.
				return;
			}

			base.GenerateToolbarItem (tablerow, bar, item);
		}

		/// <summary>
		/// Override generate toolbar for the progress bar - we want to skip it
		/// 
		/// </summary>
		/// <param name="table"></param>
		/// <param name="bar"></param>
		/// <param name="item"></param>
		protected override void GenerateToolbarItemColumns (XmlNode table, string bar, string item)
		{

			// Skip the progress bar item - is handled differently than other toolbar buttons
			if (GetStyleString ("ToolbarItem", item, "ControlType", "Button") == "ProgressBar")
			{
				// Uses the same test as GenerateToolbarItem, so a progress bar item gets neither a
				// column nor a row cell.
				return;
			}

			base.GenerateToolbarItemColumns (table, bar, item);
		}

		protected override void AddDebugInfoPane (XmlNode body)
		{
			// Time display
			XmlNode debugClockDiv = body.AddChild ("div");
			// InnerXml parses the markup, so the span becomes a real element whose id the clock
			// script looks up.
			debugClockDiv.InnerXml = "Time: <span id='debugClock'>0</span>";

			// Javascript
			XmlNode debugClockJavascript = debugClockDiv.AddChild ("script");
			debugClockJavascript.SetAttributeString ("type", "text/javascript");
			// The counter goes up every 100 ms and is shown divided by 10, so after 25 ticks the
			// display reads 2.5 seconds.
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
			// This div is left empty here; once its content is taller than 300px it scrolls
			// vertically.
			debugLogDivTextArea.SetAttribute ("id", "log");
			CssRulesetItem.SetStyleProperty (debugLogDivTextArea, "width", "100%");
			CssRulesetItem.SetStyleProperty (debugLogDivTextArea, "height", "300px");
			CssRulesetItem.SetStyleProperty (debugLogDivTextArea, "overflow-y", "scroll");
			CssRulesetItem.SetStyleProperty (debugLogDivTextArea, "border", "solid 1px black");
			CssRulesetItem.SetStyleProperty (debugLogDivTextArea, "background-color", "lightgray");
		}

		protected override void AddHeadScripts (XmlNode headnode)
		{
			// The body's movie script calls DetectFlashVer and AC_FL_RunContent, so this library
			// is referenced in the head before that script runs.
			Url aC_OEScript = new Url ("resources:SkinCompiler/AC_OETags.js");
			Url libraryDestinationUrl = new Url (mOutputFolder, aC_OEScript.Name);

			// Copy the AC_OETags library
			if (!libraryDestinationUrl.DoesFileExist ())
			{
				FileSystem.Shared.CopyFile (aC_OEScript, libraryDestinationUrl);
			}

			XmlNode moveElement = headnode.AddChild ("script");
			moveElement.SetAttributeString ("type", "text/javascript");
			// The src is only the file name, so it resolves only when the page is written into
			// mOutputFolder.
			moveElement.SetAttributeString ("src", libraryDestinationUrl.Name);

			// When the skin is embedded, the runtime and toolbar scripts are not referenced from
			// the head.
			if (!EnableEmbeddedSkin)
			{
				AddScript (headnode, new Url ("resources:SkinCompiler/FlexMimicRuntime.js"));

				AddScript (headnode, new Url ("resources:SkinCompiler/FlashMimicToolbar.js"));
			}
		}


		protected void AddFlashPatch (XmlNode body)
		{
			StringBuilder builder = new StringBuilder ();

			// Assigning each object element's outerHTML to itself makes the browser replace the
			// element with a freshly parsed copy of the same markup.
			builder.AppendLine ("var objectNodes = document.getElementsByTagName( \"object\" );");
			builder.AppendLine ("");
			builder.AppendLine ("for ( var i = 0; i < objectNodes.length; i++)");
			builder.AppendLine ("{");
			builder.AppendLine ("	objectNodes[i].outerHTML = objectNodes[i].outerHTML;");
			builder.AppendLine ("}");

			// The patch file is rewritten on every build, unlike the library copies, and the page
			// refers to it by a path relative to the output file's folder.
			IUrl flashPatchSource = mOutputDataFolder.AddFile ("FlashPatch.js");

			FileSystem.Shared.WriteToDisk (builder.ToString (), flashPatchSource);

			XmlNode script = body.AddChild ("script");

			script.SetAttributeString ("type", "text/javascript");
			script.SetAttribute ("src", flashPatchSource.ToRelative (mOutputFile.ToFolder ()));
		}

		protected override void SetStageBorderAndBackground (XmlNode td, string item)
		{
			SetBorderAndBackground (td, "FlashPlayer", item);
		}

		/// <summary>
		/// Always false for this skin, whatever the base class would return.
		/// </summary>
		public override bool ShowCenterScreenProgressBar
		{
			get
			{
				return false;
			}
		}

		#endregion
	}
}
