/*
 * Fills the parts of a generated HTML page that host a Silverlight movie, as overrides of
 * SkinCompiler. The head gets Silverlight.js copied next to the output, the Silverlight runtime
 * script and a generated script listing FilesToDownload. The body gets a sized div whose inline
 * script creates the Silverlight object, plus a hidden text form laid over the movie for input.
 * When the debug pane is added, the body also gets an elapsed-time clock and a scrolling log box.
 * FilesToDownload has to be assigned before the head scripts are added, because AddFileLoadScript
 * iterates it.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using TELTATRO.CoreKit;
using TELTATRO.MimicProjectKit;
using TELTATRO.AppKit;
using System.Windows.Forms;
using TELTATRO.XmlKit;
using TELTATRO.CssKit;

namespace TELTATRO.MimicCompilerKit
{
    public class SilverlightSkinCompiler : SkinCompiler
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public SilverlightSkinCompiler ()
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public SilverlightSkinCompiler (MimicSkinFile file)
            : base (file)
        {
        }

        /// <summary>
        /// Used as the id of the overlay input form in GenerateMovieObject.
        /// </summary>
        public string OverlayInputId
        {
            get
            {
                return "MimicInputForm";
            }
        }

        protected override void AddDebugInfoPane (XmlNode body)
        {
            XmlNode td = XmlNodeWrapper.AddChild (body, "div");
            td.InnerXml = "Time: <span id='debugClock'>0</span>";
            XmlNode script = XmlNodeWrapper.AddChild (td, "script");
            XmlNodeWrapper.SetAttributeString (script, "type", "text/javascript");
            // The clock ticks every 100 ms and shows the tick count divided by ten, so after 25
            // ticks it reads 2.5. The CDATA markers sit inside JavaScript comments, so the text is
            // valid XML and the browser ignores the markers.
            script.InnerXml =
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

            CssRulesetItem.SetStyleProperty (td, "margin", "auto");
            CssRulesetItem.SetStyleProperty (td, "width", "100px");

            XmlNode content = XmlNodeWrapper.AddChild (body, "div");
            XmlNode label = XmlNodeWrapper.AddChild (content, "div");
            label.InnerText = "Debug Message Log:";
            CssRulesetItem.SetStyleProperty (label, "margin-top", "20px");
            CssRulesetItem.SetStyleProperty (label, "font-weight", "bold");

            XmlNode log = XmlNodeWrapper.AddChild (content, "div");
            // The log box gets the id "log"; its height is fixed at 300 px and any further entries
            // scroll.
            XmlNodeWrapper.SetAttribute (log, "id", "log");
            CssRulesetItem.SetStyleProperty (log, "width", "100%");
            CssRulesetItem.SetStyleProperty (log, "height", "300px");
            CssRulesetItem.SetStyleProperty (log, "overflow-y", "scroll");
            CssRulesetItem.SetStyleProperty (log, "border", "solid 1px black");
            CssRulesetItem.SetStyleProperty (log, "background-color", "lightgray");
        }

        protected override void AddHeadScripts (XmlNode headnode)
        {
            // copy the 3rd party source file(s) to the output folder
            Url silverlightUrl = new Url ("resources:Silverlight/Silverlight.js");
            // The copy goes into mOutputFolder under the resource's own file name; an existing
            // file there is kept, not overwritten.
            Url copyUrl = new Url (mOutputFolder, silverlightUrl.Name);
            if (!copyUrl.DoesFileExist ())
            {
                FileSystem.Shared.CopyFile (silverlightUrl, copyUrl);
            }

            XmlNode node = XmlNodeWrapper.AddChild (headnode, "script");
            XmlNodeWrapper.SetAttributeString (node, "type", "text/javascript");
            // Referenced by bare file name, which a browser resolves relative to the page.
            XmlNodeWrapper.SetAttributeString (node, "src", copyUrl.Name);

            // Scripts run in the order they are appended, so Silverlight.js comes first, then the
            // runtime, and the generated download list comes last.
            AddScript (headnode, new Url ("resources:SkinCompiler/SilverlightMimicRuntime.js"));
            AddFileLoadScript (headnode);
        }

        protected void AddFileLoadScript (XmlNode headnode)
        {
            bool isFirst1, isFirst2;
            // Builds one JavaScript statement that defines Movie.InitFilesToDownload, so Movie has
            // to be defined by an earlier script. Example: [["a.png", "b's.mp3"], null] becomes
            // Movie.filesToDownload=[['a.png','b\'s.mp3'],'frame loaded'] inside that function.
            StringBuilder filesToDownload = new StringBuilder ("Movie.InitFilesToDownload=function(){Movie.filesToDownload=[");

            isFirst1 = true;
            // isFirst1 and isFirst2 put commas only between entries, so an empty array or an empty
            // sub-list gives [].
            foreach (StringList subList in FilesToDownload)
            {
                if (isFirst1)
                {
                    isFirst1 = false;
                }
                else
                {
                    filesToDownload.Append (",");
                }

                if (subList == null)
                {
                    // A null entry becomes the string 'frame loaded' instead of a nested list.
                    filesToDownload.Append ("'frame loaded'");
                }
                else
                {
                    filesToDownload.Append ("[");

                    isFirst2 = true;
                    foreach (string file in (List<String>)subList)
                    {
                        if (isFirst2)
                        {
                            isFirst2 = false;
                        }
                        else
                        {
                            filesToDownload.Append (",");
                        }
                        // File names are inserted between single quotes, with backslashes and
                        // quotes escaped so the literal stays intact.
                        filesToDownload.Append ("'").Append (file.Replace ("\\", "\\\\").Replace ("'", "\\'")).Append ("'");
                    }

                    filesToDownload.Append ("]");
                }
            }

            filesToDownload.Append ("];};");

            XmlNode node = XmlNodeWrapper.AddChild (headnode, "script");
            XmlNodeWrapper.SetAttributeString (node, "type", "text/javascript");
            // Wrapped in CDATA so that quotes and brackets in the script are not escaped as XML.
            XmlNode cdataNode = headnode.OwnerDocument.CreateCDataSection ("\r\n" + filesToDownload.ToString ());
            node.AppendChild (cdataNode);
        }

        protected override void GenerateMovieObject (XmlNode parentNode, Url relativeMovieFilePath, int objectWidth, int objectHeight)
        {
            XmlNodeWrapper div = new XmlNodeWrapper (XmlNodeWrapper.AddChild (parentNode, "div"));
            // The outer div is positioned relative and sized to the movie, so the absolutely
            // positioned input form below is placed within the movie area.
            CssRulesetItem.SetStyleProperty (div.Node, "position", "relative");
            CssRulesetItem.SetStyleProperty (div.Node, "width", objectWidth);
            CssRulesetItem.SetStyleProperty (div.Node, "height", objectHeight);

            string flashOrPlaceholderDiv = "MimicMovieHost";
            XmlNodeWrapper previewDiv = new XmlNodeWrapper (div.AddChild ("div"));
            // The script sits inside the host div, so document.getElementById finds that div when
            // the browser runs the script during parsing.
            previewDiv.SetAttribute ("id", flashOrPlaceholderDiv);

            XmlNodeWrapper script = new XmlNodeWrapper (previewDiv.AddChild ("script"));
            script.SetAttribute ("type", "text/javascript");
            StringBuilder scriptText = new StringBuilder ();
            // The movie path is written as a JavaScript string with backslashes doubled and quotes
            // escaped, so media\clip.xap becomes 'media\\clip.xap'. Movie.Start and
            // Movie.OnSilverlightError have to be defined by an earlier script.
            scriptText.Append ("Silverlight.createObjectEx(")
                .Append ("{")
                .Append ("source: '").Append (relativeMovieFilePath.ToFileSystemPath ().Replace ("\\", "\\\\").Replace ("'", "\\'")).Append ("', ")
                .Append ("parentElement: document.getElementById('").Append (flashOrPlaceholderDiv).Append ("'), ")
                .Append ("properties: {")
                    .Append ("width: '").Append (objectWidth).Append ("', ")
                    .Append ("height: '").Append (objectHeight).Append ("', ")
                    .Append ("isWindowless: 'true', ")
                    .Append ("version: '2.0'")
                .Append ("}, ")
                .Append ("events: { onLoad: Movie.Start, onError: Movie.OnSilverlightError }")
                .Append ("});");
            XmlNode cdataNode = parentNode.OwnerDocument.CreateCDataSection (scriptText.ToString ());
            script.Node.AppendChild (cdataNode);

            XmlNodeWrapper inputForm = new XmlNodeWrapper (div.AddChild ("form"));
            inputForm.SetAttribute ("id", OverlayInputId);
            // The form starts hidden and submitting it calls Movie.OnInputFormSubmit instead of
            // navigating. The field's keydown handler returns the result of
            // Movie.OnInputFieldKeyDown, and a false result cancels the key.
            inputForm.SetAttribute ("action", "javascript:Movie.OnInputFormSubmit();");
            CssRulesetItem.SetStyleProperty (inputForm.Node, "display", "none");
            CssRulesetItem.SetStyleProperty (inputForm.Node, "position", "absolute");
            XmlNodeWrapper inputField = new XmlNodeWrapper (inputForm.AddChild ("input"));
            inputField.SetAttribute ("type", "text");
            inputField.SetAttribute ("onkeydown", "return Movie.OnInputFieldKeyDown();");
            CssRulesetItem.SetStyleProperty (inputField.Node, "border", "0px");
            CssRulesetItem.SetStyleProperty (inputField.Node, "background", "transparent");
            CssRulesetItem.SetStyleProperty (inputField.Node, "position", "absolute");
        }

        public StringList[] FilesToDownload
        {
            get
            {
                return mFilesToDownload;
            }
            set
            {
                mFilesToDownload = value;
            }
        }

        protected override void SetStageBorderAndBackground (XmlNode td, string item)
        {
            // Delegates to the base helper with "Silverlight" as its second argument.
            SetBorderAndBackground (td, "Silverlight", item);
        }

        #region Fields
        private StringList[] mFilesToDownload;
        #endregion Fields
    }
}
