/*
 * Edits a screen capture or image together with an XML overlay of annotation shapes, and saves the
 * result as a rendered bitmap, an XPS document, a web page or a native overlay file. Open1 chooses
 * where the picture and overlay come from: a fresh capture, the pasteboard, an in-memory
 * XmlDocument, an embedded document, or a file on disk with its sidecar property file or XPS
 * package entry. It sets mDocument and mOverlay, then hands the image and overlay to Open, which
 * loads them into the pane view. SaveTo does the reverse: it renders shapes onto the bitmap when
 * needed and merges the overlay, with the original image embedded as base64, into the property
 * file. mOverlay is shared by opening, saving and recapture, and Init must run first because
 * nearly every member goes through the pane view it creates.
 */
using System;
using System.IO;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Printing;
using System.IO.Compression;
using System.Text;
using System.Windows.Forms;
using System.Xml;

using TELTATRO.AppKit;
using TELTATRO.CoreKit;
using TELTATRO.MoviePlayerKit;
using TELTATRO.CommonDialogsKit;
using TELTATRO.CommonInterfacesKit;
using TELTATRO.CaptureControllerKit;
using TELTATRO.CaptureEditorApi;
using TELTATRO.CaptureCompilerKit;
using TELTATRO.SpellCheckKit;
using TELTATRO.XmlKit;

namespace TELTATRO.CaptureEditorKit
{
	/// <summary>
	/// The pane view owns the shapes, the image and the selection; this class chooses the sources,
	/// drives saving and routes commands.
	/// </summary>
	public class CaptureEditor : Editor
	{
		/// <summary>
		/// Created by InitCaptureEditorPaneView during Init and null before that, so Open, SaveTo
		/// and the properties that dereference it need Init to have run.
		/// </summary>
		private CaptureEditorPaneView mCaptureEditorPaneView = null;
		/// <summary>
		/// Root document whose DocumentElement holds the ImageOverlay element. Every Open1 branch
		/// except "embedded" replaces it; that branch relies on a document already set through the
		/// Document property.
		/// </summary>
		private XmlDocument mDocument = null;
		private IHyperlinkProvider mHyperlinkProvider = null;
		/// <summary>
		/// The ImageOverlay element inside mDocument. SaveTo copies its OuterXml into the property
		/// file, and recapture reads ScreenRectangle and CapturedWindow from it.
		/// </summary>
		private XmlNode mOverlay = null;

		/// <summary>
		/// Flags every shape whose spell-error list is non-empty and builds the summary texts. When
		/// no shape is flagged it returns early, so the values set by the base call stay in place.
		/// Example: 3 flagged shapes give ErrorCount 0, WarningCount 3, "3 Issue(s)" and a long
		/// warning listing "3 Spelling error(s)".
		/// </summary>
		public override void ComputeCurrentWarning ()
		{
			base.ComputeCurrentWarning ();
			int misspelledShapes = 0;

			foreach (Shape s in CaptureEditorPaneView.Shapes)
			{
				// The reset comes before the skip checks, so a shape whose errors are gone loses
				// its old warning state and text.
				s.ShapeState = ShapeState.Normal;
				s.ErrorText = "";
				if (s.SpellErrors == null)
					continue;
				// This explicit cast throws InvalidCastException if SpellErrors holds any type
				// other than SpellErrorList.
				var se = (SpellErrorList) s.SpellErrors;

				if (se.Count <= 0)
					continue;
				
				s.AddErrorText ("Warning: Text contains spelling errors");
				s.ShapeState = ShapeState.NewWarning;
				++misspelledShapes;
			}

			if (misspelledShapes == 0)
				return;
			
			// The counts describe spelling issues only. ErrorCount is set to zero, so the total
			// shown equals misspelledShapes.
			ErrorCount = 0;
			WarningCount = misspelledShapes;
			CurrentWarning = string.Format ("{0} Issue(s)", ErrorCount + WarningCount);

            var longWarning = new StringBuilder ();
			longWarning.AppendLine ("Current Issues:");
			longWarning.AppendLine (string.Format ("{0} Spelling error(s)", misspelledShapes));
			CurrentLongWarning = longWarning.ToString ();
		}

		/// <summary>
		/// FilterIndex is 1-based, so the bitmap filter, the first of the two, is preselected.
		/// </summary>
		protected override void InitOpenFileDialog (OpenFileDialog dlg)
		{
			dlg.Filter = "";
			dlg.Filter += "Bitmap files (*.bmp)|*.bmp";
			dlg.Filter += "|All files (*.*)|*.*";
			dlg.FilterIndex = 1;
			dlg.RestoreDirectory = true;
		}

		/// <summary>
		/// A top-level editor (no owner) whose URL names a file that does not exist yet, such as a
		/// new capture, is counted as modified so that it reads as unsaved.
		/// </summary>
		protected override void OnOpened ()
		{
			base.OnOpened ();

			if (CurrentUrl != null && !CurrentUrl.DoesFileExist () && (OwnerEditor == null))
				++Modified;
		}

		/// <summary>
		/// Loads the view settings and resolves the LinkedProject and AbsoluteLinkedProject URLs in
		/// the shape XML against BaseUrl. It then links the pane view back to this editor and
		/// replaces the old shapes and selection inside one BeginUpdate/EndUpdate pair. The image
		/// may be null with an empty Size when only XML is opened.
		/// </summary>
		public void Open (Image image, Size size, XmlNode shapes)
		{
			mCaptureEditorPaneView.Settings.Load (Registry);
			XmlNodeWrapper.LoadSafeUrls (shapes, null, "LinkedProject", "AbsoluteLinkedProject", BaseUrl);
			mCaptureEditorPaneView.CaptureEditor = this;
			mCaptureEditorPaneView.BeginUpdate ();
			
			// Shapes can still be null before the first load, so the clear is guarded.
			if (mCaptureEditorPaneView.Shapes != null)
				mCaptureEditorPaneView.Shapes.Clear ();
			mCaptureEditorPaneView.SetSelection ((Selection) null);
			mCaptureEditorPaneView.Load (image, size, true, shapes);
			mCaptureEditorPaneView.EndUpdate ();
		}

		/// <summary>
		/// The branches are tried in order, and each one that matches returns. Only the last branch
		/// reads from disk.
		/// </summary>
		protected override void Open1 (IUrl url)
		{
			// For a fresh screen capture, url.Tag carries the Capture. The screen rectangle and
			// window caption stored on the overlay are what OnFileRecaptureCommand later needs to
			// enable itself and repeat the capture.
			if (url.OpenAs == "screencapture") {
				mDocument = new XmlDocument ();
				mDocument.InnerXml = "<fileProperties/>";
				mOverlay = mDocument.DocumentElement.AquireChild ("ImageOverlay");

				var profile = CaptureProfileInterchange.GetCurrentProfile ();
				// The current capture profile's settings are written onto the new overlay, but
				// with DoNotApply its shapes are not added.
				profile.ApplyTo (mOverlay, new ProfileApplicationSettings {
					ShapesMode = ProfileShapesApplicationMode.DoNotApply
				});

				var c = (Capture) url.Tag;
				mOverlay.SetAttribute ("ScreenRectangle",
				                       GraphicsHelper.FormatRectangle (c.ScreenRectangle));
				mOverlay.SetAttribute ("CapturedWindow",
				                       c.WindowCaption);
				Open (c.CapturedBitmap, c.CapturedBitmap.Size, mOverlay);

				// A capture is saved at once only when the profile folder exists and both a file
				// name and an export format are set. GenerateUniqueUrl picks the name, and
				// OnSavedAs is called only when SaveTo reports that the file exists.
				if (profile.Folder.DoesDirectoryExist ()
				    && !string.IsNullOrEmpty (profile.FileName)
				    && !string.IsNullOrEmpty (profile.ExportFormat)) {

					IUrl u = ProfileFile.GenerateUniqueUrl (profile.Folder,
					                                        profile.FileName,
					                                        profile.ExportFormat,
					                                        shortForm: false);
					bool success = SaveTo (u);
					if (success)
						OnSavedAs (u.ToUrl ());
				}

				return;
			}

			// The Tag only selects this branch. The image that is opened is read from the shared
			// pasteboard's "image" entry, not from the Tag.
			if (url.Tag is Image)
			{
				mDocument = new XmlDocument ();
				mDocument.InnerXml = "<fileProperties/>";
				mOverlay = mDocument.DocumentElement.AquireChild ("ImageOverlay");
				
				var profile = CaptureProfileInterchange.GetCurrentProfile ();
				profile.ApplyTo (mOverlay, new ProfileApplicationSettings {
					ShapesMode = ProfileShapesApplicationMode.DoNotApply
				});

				var img = (Image) Pasteboard.Shared.GetData ("image");
				Open (img, img.Size, mOverlay);

				if (profile.Folder.DoesDirectoryExist ()
				    && !string.IsNullOrEmpty (profile.FileName)
				    && !string.IsNullOrEmpty (profile.ExportFormat)) {

					IUrl u = ProfileFile.GenerateUniqueUrl (profile.Folder,
					                                        profile.FileName,
					                                        profile.ExportFormat,
					                                        shortForm: false);
					bool success = SaveTo (u);
					if (success)
						OnSavedAs (u.ToUrl ());
				}

				return;
			}

			// An XmlDocument passed as Tag becomes the editor's document unchanged and is opened
			// without a background image.
			if (url.Tag is XmlDocument)
			{
				mDocument = url.Tag as XmlDocument;
				mOverlay = mDocument.DocumentElement.AquireChild ("ImageOverlay");
				Open (null, new Size (), mOverlay);
				return;
			}

			// Reuses the document already held in mDocument, which a caller must have set through
			// Document beforehand.
			if (url.Scheme == "embedded")
			{
				mOverlay = mDocument.DocumentElement.AquireChild ("ImageOverlay");
				Open (null, new Size (), mOverlay);
				return;
			}

			Image image = null;
			IFilePackage fp = null;
			Stream stream = null;
			// The overlay normally lives in a sidecar property file next to the image. The native
			// mcpic/mcpict/mcdraw/mcdrawt files are themselves the overlay XML, so for them urlFP
			// is the URL itself.
			IUrl urlFP = FileSystem.Shared.GetFilePropertyFile (url);
			if (url.HasExtensionIn ("mcpic;mcpict;mcdraw;mcdrawt"))
				urlFP = url;

			try {
				// There are three sources: a property file on disk, read fully into memory; an XPS
				// package entry; or, when neither applies, a new empty document.
				if (urlFP.DoesFileExist ()) {
					byte[] data = FileSystem.Shared.ReadBytesFromDisk (urlFP);
					stream = new MemoryStream (data);
				}
				else if (url.HasExtensionIn ("xps;exps")) {
					// The entry name inside the package is the property file's path relative to
					// its own folder.
					Url urlRel = urlFP.ToRelative (urlFP.ToFolder ());
					fp = FileSystem.Shared.OpenPackage (url);
					// An XPS package without this entry throws. The finally block below still
					// disposes the package.
					if (! fp.DoesFileExist (urlRel))
						throw new NotSupportedException ("XPS files not generated by Capture are currently unsupported.");

					stream = fp.GetStream (urlRel);
				}

				if (stream != null) {
					mDocument = new XmlDocument ();
					XmlDocumentWrapper.Load (mDocument, urlFP, stream);
					mOverlay = mDocument.DocumentElement.LookupChild ("ImageOverlay");
					if (mOverlay == null)
						mOverlay = mDocument.DocumentElement.AquireChild ("ImageOverlay");

					// OriginalImage holds the base64 bytes that SaveTo embeds. When present it is
					// decoded here, so the file at url is not read for the picture.
					XmlNode nodeImage = mOverlay.LookupChild ("OriginalImage");
					if (nodeImage != null && nodeImage.InnerText.Length > 0) {
						byte[] bytes = Convert.FromBase64String (nodeImage.InnerText);
						MemoryStream imageStream = new MemoryStream (bytes);
						image = Image.FromStream (imageStream);
					}
				}
				else
				{
					mDocument = new XmlDocument ();
					mDocument.InnerXml = "<fileProperties/>";
					mOverlay = mDocument.DocumentElement.AquireChild ("ImageOverlay");
				}
			}
			finally
			{
				// Both the stream and the package are released even when loading throws. The image
				// decoded from imageStream stays valid because imageStream is never disposed.
				if (null != stream) stream.Dispose ();
				if (null != fp) fp.Dispose ();
			}

			// Falls back to loading the picture from url itself only when nothing was embedded,
			// the overlay's HasImage is not false (it defaults to true), and url is not the
			// overlay file. If loading throws, HasImage is set to false, which SaveTo also checks
			// before reading the current file.
			if (image == null && mOverlay.GetAttributeBool ("HasImage", true) && ! urlFP.Equals (url)) {
				try {
					image = Net3BridgeClient.LoadImage (url);
				}
				catch {
					mOverlay.SetAttribute ("HasImage", false);
				}
			}
			
			// Without an image the editor opens with an empty Size.
			Size nSize = image != null ? image.Size : new Size ();
			Open (image, nSize, mOverlay);
		}

		/// <summary>
		/// Enabled whenever there is a CurrentUrl. It writes an .htm next to the current file, then
		/// passes that file to the "default" send target.
		/// </summary>
		protected virtual bool OnFileSendToWebPageCommand (CommandContext cc)
		{
			if (cc.InUpdate) {
				cc.Enabled = CurrentUrl != null;
				return true;
			}

			IUrl url = CurrentUrl.ToExtension ("htm");
			SaveAsWebPage (url);

			UA.TrySendFile ("default", url);
			return true;
		}

		/// <summary>
		/// Configures an HTML compiler with the destination folder, the base name, the pane view's
		/// layers and renderer, and the current profile. The files it will produce are checked out
		/// before compiling; if that is cancelled, nothing is written and false is returned.
		/// </summary>
		public virtual bool SaveAsWebPage (IUrl url)
		{
			CaptureCompiler cc = new HtmlCaptureCompiler ();
			cc.ExecContext = ExecContext;
			cc.TargetFolder = url.ToFolder ();
			cc.TargetName = url.NameWithoutExtension;
			cc.Layers = CaptureEditorPaneView.Collections;
			cc.Renderer = mCaptureEditorPaneView;
			cc.Profile = CaptureProfileInterchange.GetCurrentProfile ();

			UrlList lstDest = cc.ComputeFilesToGenerate ();
			if (TryCheckOut (lstDest, CheckOutAction.Save) == DialogAllResult.Cancel)
				return false;

			cc.Compile ();
			return true;
		}

		protected override void BuildSendToMenu (ToolStripDropDownItem ms)
		{
			// The Send To menu is rebuilt from scratch each time. A caption-only placeholder
			// appears when no send target was found, and the web-page entry is added only for the
			// CaptureSecureAuthor brand.
			ms.DropDownItems.Clear ();
			Command.AddSendToItems (CurrentUrl, this, ms.DropDownItems, true);
			Command.PatchSeparators (ms.DropDownItems);

			if (ms.DropDownItems.Count == 0)
				(new FileSendToCommand { Caption = "(found no program to send file to)" }).AddTo (this, ms);

			Command.AddSeparatorTo (ms);
			(new FileSendToClipboardCommand ()).AddTo (this, ms);
			if (Branding.Name == Brand.CaptureSecureAuthor)
				(new FileSendToWebPageCommand ()).AddTo (this, ms);

			Command.AddSeparatorTo (ms);
			(new FileOpenContainingFolderCommand ()).AddTo (this, ms);
		}

		/// <summary>
		/// Docks a stretched "Link" strip at the top; its Tag points back to this editor.
		/// </summary>
		protected void BuildLinkToolStrip ()
		{
			var pStrip = new CustomToolStrip ();
			pStrip.Name = "Link";
			pStrip.TabIndex = 0;
			pStrip.Text = "Link";
			pStrip.Tag = this;
			pStrip.Stretch = true;

			DockTool (pStrip, DockStyle.Top, new Point ());
			BuildLinkToolStripItems (pStrip);
		}

		protected void BuildAltToolStrip ()
		{
			var pStrip = new CustomToolStrip ();
			pStrip.Name = "Alt";
			pStrip.TabIndex = 0;
			pStrip.Text = "Alt";
			pStrip.Tag = this;
			pStrip.Stretch = true;

			DockTool (pStrip, DockStyle.Top, new Point ());
			BuildAltToolStripItems (pStrip);
		}

		protected virtual void BuildLinkToolStripItems (ToolStrip strip)
		{
			// AutoSize is turned off so the 40-pixel Width takes effect. The Alt strip's label
			// uses the same width.
			var i = Command.AddLabelTo (strip, "Href: ");
			i.AutoSize = false;
			i.Width = 40;
			i.TextAlign = ContentAlignment.MiddleLeft;

			(new EditHyperlinkLinkCommand ()).AddTo (this, strip);
		}

		protected virtual void BuildAltToolStripItems (ToolStrip strip)
		{
			var i = Command.AddLabelTo (strip, "Alt: ");
			i.AutoSize = false;
			i.Width = 40;
			i.TextAlign = ContentAlignment.MiddleLeft;

			(new EditHyperlinkAltCommand ()).AddTo (this, strip);
		}

		/// <summary>
		/// A modal editor also gets OK and Cancel at the front, and the CaptureSecureAuthor brand
		/// gets six extra shape tools.
		/// </summary>
		protected override void BuildStandardToolStripItems (ToolStrip strip)
		{
			if (! CanUseMenuStrip && TypeLabel != null)
				Command.AddLabelTo (strip, TypeLabel);
			if (Modal) {
				(new FileDialogOkCommand ()).AddTo (this, strip);
				(new FileDialogCancelCommand ()).AddTo (this, strip);
				Command.AddSeparatorTo (strip);
			}
			
			Command.AddSeparatorTo (strip);
			(new MiscCurrentWarningCommand ()).AddTo (this, strip);

			Command.AddSeparatorTo (strip);
			(new FilePropertiesCommand ()).AddTo (this, strip);
			(new EditShapePropertiesCommand ()).AddTo (this, strip);

			Command.AddSeparatorTo (strip);
			(new EditDeletePointCommand ()).AddTo (this, strip);

			Command.AddSeparatorTo (strip);
			(new FileCropModeCommand ()).AddTo (this, strip);
			(new EditToggleHandModeCommand ()).AddTo (this, strip);
			(new EditSelectModeCommand ()).AddTo (this, strip);

			Command.AddSeparatorTo (strip);
			(new EditNewBubbleCommand ()).AddTo (this, strip);
			(new EditNewLoopCommand ()).AddTo (this, strip);
			(new EditNewArrowCommand ()).AddTo (this, strip);
			(new EditNewPolylineCommand ()).AddTo (this, strip);
			(new EditNewPolygonCommand ()).AddTo (this, strip);
			(new EditNewOvalCommand ()).AddTo (this, strip);
			(new EditNewCursorCommand ()).AddTo (this, strip);

			Command.AddSeparatorTo (strip);
			(new EditNewRectangleCommand ()).AddTo (this, strip);
			(new EditNewRectangleTextCommand ()).AddTo (this, strip);
			(new EditNewWithEffectCommand ()).AddTo (this, strip);

			if (Branding.Name == Brand.CaptureSecureAuthor) {
				Command.AddSeparatorTo (strip);
				(new EditNewTriangleCommand ()).AddTo (this, strip);
				(new EditNewQuadrilateralCommand ()).AddTo (this, strip);
				(new EditNewXagonCommand ()).AddTo (this, strip);
				(new EditNewStarCommand ()).AddTo (this, strip);
				(new EditNewArrowBoxCommand ()).AddTo (this, strip);
				(new EditNewCloudCommand ()).AddTo (this, strip);
			}

			Command.AddSeparatorTo (strip);
			(new EditShapeMakeGroupCommand ()).AddTo (this, strip);

			Command.AddSeparatorTo (strip);
			(new EditMoveLeftCommand ()).AddTo (this, strip);
			(new EditMoveRightCommand ()).AddTo (this, strip);
			(new EditMoveUpCommand ()).AddTo (this, strip);
			(new EditMoveDownCommand ()).AddTo (this, strip);
		}

		protected override void BuildStandardBottomToolStripItems (ToolStrip strip)
		{
			// Bottom strip: scale controls, display toggles, grid, and the profile
			// import/detach/view commands.
			Command.AddLabelTo (strip, "Image Scale: ");
			(new ViewScaleSetCommand ()).AddTo (this, strip);
			(new ViewScaleDecreaseCommand ()).AddTo (this, strip);
			(new ViewScale100Command ()).AddTo (this, strip);
			(new ViewScaleIncreaseCommand ()).AddTo (this, strip);
			(new ViewScaleToFitWidthCommand ()).AddTo (this, strip);
			(new ViewScaleToFitHeightCommand ()).AddTo (this, strip);

			Command.AddSeparatorTo (strip);
			(new ViewToggleShowAnchorControlsCommand ()).AddTo (this, strip);
			(new ViewToggleShowConditionsCommand ()).AddTo (this, strip);
			(new ViewTogglePreviewConditionsCommand ()).AddTo (this, strip);

			Command.AddSeparatorTo (strip);
			(new MenuGridCommand ()).AddTo (this, strip);

			Command.AddSeparatorTo (strip);
			(new FileImportProfileCommand()).AddTo (this, strip);
			(new FileDetachProfileCommand()).AddTo (this, strip);
			(new ViewImageProfileCommand()).AddTo (this, strip);
		}

		/// <summary>
		/// The seven format filters are added in a fixed order, so their 1-based indices are bmp 1,
		/// gif 2, jpg 3, png 4, tif 5, hdp 6, xps 7. The profile's ExportFormat picks the index
		/// unless the background shape's ExportFormat style overrides it. Example: profile "png"
		/// with style "jpg" gives index 3. A value matching none of these, such as "jpeg", leaves
		/// index 1.
		/// </summary>
		protected override void InitSaveFileDialog (SaveFileDialog dlg)
		{
			Dialog.AddFilterExtensionList (dlg, "Bitmap", "bmp");
			Dialog.AddFilterExtensionList (dlg, "GIF Bitmap", "gif");
			Dialog.AddFilterExtensionList (dlg, "JPEG Bitmap", "jpg;jpeg");
			Dialog.AddFilterExtensionList (dlg, "PNG Bitmap", "png");
			Dialog.AddFilterExtensionList (dlg, "TIFF Bitmap", "tif");
			Dialog.AddFilterExtensionList (dlg, "HD Photo Bitmap", "hdp;wdp");
			Dialog.AddFilterExtensionList (dlg, "XPS Document", "xps");
			Dialog.AddFilterAll (dlg);
			dlg.FilterIndex = 1;
			
			var profile = CaptureProfileInterchange.GetCurrentProfile ();
			string fileFormat = profile.ExportFormat;
			string fileName = profile.FileName;
			IUrl folder = profile.Folder;

			var formatOverride = mCaptureEditorPaneView.BackgroundShape.GetStyleProperty ("ExportFormat", null);
			if (! string.IsNullOrEmpty (formatOverride))
				fileFormat = formatOverride;

			if (fileFormat == "bmp")
				dlg.FilterIndex = 1;
			else if (fileFormat == "gif")
				dlg.FilterIndex = 2;
			else if (fileFormat == "jpg")
				dlg.FilterIndex = 3;
			else if (fileFormat == "png")
				dlg.FilterIndex = 4;
			else if (fileFormat == "tif")
				dlg.FilterIndex = 5;
			else if (fileFormat == "hdp")
				dlg.FilterIndex = 6;
			else if (fileFormat == "xps")
				dlg.FilterIndex = 7;

			// The profile folder and a unique suggested name are used only when the document has
			// no file on disk yet and that folder exists.
			if (folder.DoesDirectoryExist ()) {
				if (CurrentUrl == null || ! CurrentUrl.DoesFileExist ()) {
					dlg.InitialDirectory = folder.ToFileSystemPath ();
					if (fileName != null) {
						IUrl u = ProfileFile.GenerateUniqueUrl (folder, fileName, fileFormat, shortForm: false);
						dlg.FileName = u.Name;
					}
				}
			}
			
			dlg.RestoreDirectory = true;
		}

		/// <summary>
		/// Merges extension synonyms for format comparisons. "a.jpeg" gives "jpg", "a.TIFF" gives
		/// "tif", "a.exps" gives "xps", and any other extension is just lowercased, for example
		/// "PNG" gives "png". hdp and wdp stay distinct.
		/// </summary>
		protected string CanonicalExtension (IUrl url)
		{
			if (url.HasExtensionIn ("jpeg;jpg"))
				return "jpg";
			if (url.HasExtensionIn ("tiff;tif"))
				return "tif";
			if (url.HasExtensionIn ("xps;exps"))
				return "xps";

			return url.Extension.ToLower ();
		}

		/// <summary>
		/// After the base checks pass, the current drawing size is written to the background
		/// shape's source as ComputedWidth and ComputedHeight.
		/// </summary>
		protected override bool ValidateInput ()
		{
			if (! base.ValidateInput ())
				return false;

			if (mCaptureEditorPaneView.BackgroundShape != null) {
				mCaptureEditorPaneView.BackgroundShape.SetSourceAttribute ("ComputedWidth",
				                     mCaptureEditorPaneView.DrawingSize.Width);
				mCaptureEditorPaneView.BackgroundShape.SetSourceAttribute ("ComputedHeight",
				                     mCaptureEditorPaneView.DrawingSize.Height);
			}

			return true;
		}

		/// <summary>
		/// Also requires Save As when the background shape's stored ExportFormat differs from the
		/// current file's canonical extension. The lookup defaults to that extension, so a missing
		/// attribute never triggers it. Example: "shot.jpeg" with ExportFormat "png" compares "png"
		/// against "jpg" and returns true.
		/// </summary>
		protected override bool NeedsSaveAs ()
		{
			if (base.NeedsSaveAs ())
				return true;

			if (mCaptureEditorPaneView.BackgroundShape == null)
				return false;

			string formatString = mCaptureEditorPaneView.BackgroundShape.GetSourceAttributeString ("ExportFormat", CanonicalExtension (CurrentUrl));
			if (formatString != CanonicalExtension (CurrentUrl))
				return true;

			return false;
		}

		/// <summary>
		/// Destinations are handled in order: XPS and HD Photo need the UA.CheckDotNetThree check
		/// to pass, .htm goes to SaveAsWebPage, native overlay extensions write XML only, and
		/// everything else writes a bitmap. The result is whether the destination file exists
		/// afterwards.
		/// </summary>
		public override bool SaveTo (IUrl url)
		{
			bool xpsSave = url.HasExtensionIn ("xps;exps");
			if (xpsSave && ! UA.CheckDotNetThree ("Save as XPS"))
				return false;

			if (url.HasExtensionIn ("hdp;wdp") && ! UA.CheckDotNetThree ("Save Microsoft HD Photo Image"))
				return false;

			object tag = url.Tag;
			// Only a Save or Save As command carried in url.Tag counts as saving. In that case an
			// existing ExportFormat is updated to the destination's format, for example "png"
			// becomes "jpg" when saving to "a.jpeg".
			bool saving = tag is FileSaveCommand || tag is FileSaveAsCommand;

			if (url.HasExtensionIn ("htm"))
				return SaveAsWebPage (url);

			string ext = mCaptureEditorPaneView.BackgroundShape.GetSourceAttributeString ("ExportFormat", null);
			var urlExt = CanonicalExtension (url);
			if (saving)
				if (ext != null && urlExt != ext)
					mCaptureEditorPaneView.BackgroundShape.SetSourceAttribute ("ExportFormat", urlExt);

			// rendersBitmap is false for the native overlay extensions. Those save
			// the XML document alone, with no bitmap rendered.
			bool rendersBitmap = ! url.HasExtensionIn ("mcpic;mcpict;mcdraw;mcdrawt");
            if (!rendersBitmap)
            {
                XmlDocument doc = mOverlay.OwnerDocument;
				// Linked project URLs are rewritten relative to the destination folder before the
				// document is written.
				XmlNodeWrapper.MakeSafeUrls (BaseUrl, mOverlay, null, "LinkedProject", "AbsoluteLinkedProject", url.ToFolder ());

                XmlDocumentWrapper.Save (doc, url);
                return url.DoesFileExist ();
            }

			Bitmap imageBitmap = null;
			var editorImage = (Bitmap) Image;
			MemoryStream ms = null;

			try {
				Bitmap image = editorImage;
				// Shapes are drawn onto a new bitmap only when there are shapes, a non-empty
				// variables file, or image properties on the image shape. Otherwise the editor's
				// image is written unchanged.
				if (mCaptureEditorPaneView.Shapes.Count > 0
				    || ! mCaptureEditorPaneView.VariablesFile.IsEmpty
				    || (mCaptureEditorPaneView.ImageShape != null && mCaptureEditorPaneView.ImageShape.HasImageProperties)) {

					// When saving elsewhere, CurrentUrl and the formatter's TargetUrl point at the
					// destination while each shape is reinitialised and the bitmap rendered, so
					// the rendering reflects the destination. The finally block restores both even
					// if rendering throws.
					if (! Equals (url, CurrentUrl))
					{
						var oldUrl = CurrentUrl;
						try {
							mCaptureEditorPaneView.Shapes.VariableFormatter.TargetUrl = url;
							CurrentUrl = url;
							foreach (Shape s in mCaptureEditorPaneView.Shapes)
								s.Reinit ();
							imageBitmap = mCaptureEditorPaneView.CreateBitmap ();
						}
						finally {
							mCaptureEditorPaneView.Shapes.VariableFormatter.TargetUrl = oldUrl;
							CurrentUrl = oldUrl;
						}
					}
					else
						imageBitmap = mCaptureEditorPaneView.CreateBitmap ();

					image = imageBitmap;
				}

				IUrl urlFP = null;
				// A property file is produced only if a bitmap was rendered or new original images
				// are pending.
				if (imageBitmap != null || mCaptureEditorPaneView.NewOriginalImageCount > 0) {
					urlFP = FileSystem.Shared.GetFilePropertyFile (url);

					XmlDocument doc;
					// An existing property file keeps its other content: only its ImageOverlay is
					// swapped for a copy of the current overlay.
					if (urlFP.DoesFileExist ()) {
						doc = new XmlDocument ();
						XmlDocumentWrapper.Load (doc, urlFP);
						XmlNode node = doc.DocumentElement.LookupChild ("ImageOverlay");
						if (node != null) {
							node.ParentNode.RemoveChild (node); // Remove the old one.
						}
					}
					else {
						doc = new XmlDocument ();
						doc.InnerXml = "<fileProperties/>";
					}
					// Replace the updated one.
					doc.DocumentElement.AppendChildren (mOverlay.OuterXml);
					XmlNode nodeOverlay = doc.DocumentElement.LookupChild ("ImageOverlay");
					XmlNode nodeImage = nodeOverlay.LookupChild ("OriginalImage");
					bool updateOriginalImage = false;
					// OriginalImage is refreshed when it is missing, empty, or superseded by new
					// originals. It takes the current file's raw bytes when that file exists,
					// nothing new is pending, HasImage holds and the format is not hdp/wdp.
					// Otherwise it takes a TIFF of the image shape's memory image, and failing
					// both, HasImage is set to false.
					if (nodeImage == null || nodeImage.InnerText.Length == 0
					    || mCaptureEditorPaneView.NewOriginalImageCount > 0) {

						updateOriginalImage = true;
						if (nodeImage == null)
							nodeImage = nodeOverlay.AddChild ("OriginalImage");

						if (CurrentUrl.DoesFileExist () && mCaptureEditorPaneView.NewOriginalImageCount == 0
						    && nodeOverlay.GetAttributeBool ("HasImage", true)
						    && ! CurrentUrl.HasExtensionIn ("wdp;hdp"))
						{
							// This read happens before the bitmap is written further down. When
							// saving over the current file, the embedded original is therefore the
							// file's previous content.
							byte[] bytes = FileSystem.Shared.ReadBytesFromDisk (CurrentUrl);
							string base64 = Convert.ToBase64String (bytes);
							nodeImage.InnerText = base64;
							nodeImage.SetAttribute ("Format", CurrentUrl.Extension);
						}
						else if (mCaptureEditorPaneView.ImageShape != null)
						{
							using (var imageStream = new MemoryStream ()) {
								var b = mCaptureEditorPaneView.ImageShape.AssureMemoryImage (editorImage);
	
								// We're always making a TIFF.
								b.Save (imageStream, System.Drawing.Imaging.ImageFormat.Tiff);
	
								// The stream is rewound after Save so the whole TIFF is read back
								// into the array.
								imageStream.Position = 0;
								byte[] bytes = new byte[imageStream.Length];
								imageStream.Read (bytes, 0, (int) imageStream.Length);
								string base64 = Convert.ToBase64String (bytes);
								nodeImage.InnerText = base64;
								nodeImage.SetAttribute ("Format", "tiff");
							}
						}
						else
							nodeOverlay.SetAttribute ("HasImage", false);
					}

					// The URL rewrite is applied to the copy in doc, so mOverlay keeps its own
					// URLs.
					XmlNodeWrapper.MakeSafeUrls (BaseUrl, nodeOverlay, null, "LinkedProject",
					                             "AbsoluteLinkedProject", url.ToFolder ());

					// The document is serialised now but written only after the bitmap or XPS
					// output, either to the sidecar file or into the package.
					ms = new MemoryStream ();
					XmlDocumentWrapper.Save (doc, ms);
					// The new OriginalImage is copied back into mOverlay. Later saves then find it
					// non-empty and re-embed only when NewOriginalImageCount is above zero.
					if (updateOriginalImage) {
						var backgroundShapeLocal = XmlNodeWrapper.AquireChild (mOverlay, "OriginalImage");
						backgroundShapeLocal.InnerXml = nodeImage.InnerXml;
					}
				}

				if (xpsSave) {
					// The XPS saver writes the pane view's content, then the serialised property
					// file is added into the same package, relative to the property file's folder.
					var saver = DrawContext.LoadXpsSaver ();
					saver.Save (mCaptureEditorPaneView, url);
                    if (urlFP != null && ms != null)
                    {
						var fp = FileSystem.Shared.OpenPackage (url);
						try {
							fp.ReferenceFolder = urlFP.ToFolder ();
							fp.AddFile (urlFP, ms);
						}
						finally {
							if (fp != null)
								fp.Dispose ();
						}
                    }
				}
				else {
					// Non-XPS formats: the bitmap is written first, then the sidecar property file
					// if one was built.
					PropertyBag properties = new PropertyBag ();
					CaptureControllerKit.Capture.SaveBitmap (mCaptureEditorPaneView.ImageShape, image, url, properties);
					if (urlFP != null && ms != null)
						FileSystem.Shared.WriteToDisk (ms, urlFP);
				}
			}
			finally {
				// The rendered bitmap is a temporary copy and is always disposed. editorImage is the
				// editor's own Image and is never disposed here.
				if (imageBitmap != null)
					imageBitmap.Dispose ();
				if (ms != null)
					ms.Dispose ();
			}

			return url.DoesFileExist ();
		}

		protected override bool OnFileRenameCommand (CommandContext cc)
		{
			// During the update pass, renaming is disabled with an explanatory tooltip when
			// VariableFormatter finds an enclosing project for the current URL. In every other
			// case the base handler decides.
			if (cc.InUpdate) {
				var projectUrl = VariableFormatter.GetTorbeTraProject (CurrentUrl);
				if (projectUrl != null) {
					cc.ToolTipText = "This image is part of a TorbeTra Flare or Blaze project, and can only be renamed from within the project.";
					cc.Enabled = false;
					return true;
				}
			}

			return base.OnFileRenameCommand (cc);
		}

		/// <summary>
		/// Enabled only for a saved file whose background shape enables the "print" medium format.
		/// A separate ImageShape built on the same XML with Medium "print" renders into a
		/// PrintVersions subfolder under the same name, with the extension replaced by the print
		/// ExportFormat. Example: "shot.png" with print format "jpg" gives PrintVersions/shot.jpg.
		/// </summary>
		protected bool OnFileSavePrintFormatCommand (CommandContext cc)
		{
			if (cc.InUpdate) {
				cc.Enabled = CurrentUrl != null
				             && CurrentUrl.DoesFileExist ()
				             && CaptureEditorPaneView.BackgroundShape != null
				             && CaptureEditorPaneView.BackgroundShape.LookupMediumAttributeBool ("print", "EnableFormat", false);
				return true;
			}

			IUrl printFolder = CurrentUrl.ToFolder ().AddFolder ("PrintVersions");
			Url u = printFolder.AddFile (CurrentUrl.Name).ToUrl ();

			ImageShape imageShape = new ImageShape (CaptureEditorPaneView.BackgroundShape.XmlSource);
			imageShape.Medium = "print";
			imageShape.IsBackground = true;
			imageShape.Init ();

			if (imageShape.Image == null)
				imageShape.Image = CaptureEditorPaneView.Image;

			var ext = imageShape.LookupAttributeString ("ExportFormat", u.Extension);
			u.Extension = ext;
			imageShape.SaveBitmap (CaptureEditorPaneView, CurrentUrl, u);

			// UA.Format sets the message that ConfirmYesNo then asks about; answering yes opens
			// the generated file through RootEditor.
			UA.Format("Print version was generated:\n\n{0}\n\nDo you want to view it?", u.ToUIString ());
			if (UA.ConfirmYesNo ())
				RootEditor.OpenContainedEditor (u);

			return true;
		}

		protected override void OnRenamed ()
		{
			base.OnRenamed ();
			// After a rename, the sidecar property file belonging to the old URL is deleted, if
			// possible.
			FileSystem.Shared.TryDeleteFile (FileSystem.Shared.GetFilePropertyFile (OldCurrentUrl));
		}

		protected override void OnSavedAs ()
		{
			base.OnSavedAs ();
			// Keeps variable text resolving against the new file after a Save As.
			mCaptureEditorPaneView.Shapes.VariableFormatter.TargetUrl = CurrentUrl;
		}

		public override void SaveOwnedEditor (Editor e)
		{
			mCaptureEditorPaneView.SaveOwnedEditor (e);
		}

		public override bool OnCommand (CommandContext cc)
		{
			// These five commands are handled here; all others go to the base class.
			if (cc.Command is FileRenameCommand)
				return OnFileRenameCommand (cc);

			if (cc.Command is FileRecaptureCommand)
				return OnFileRecaptureCommand (cc);

			if (cc.Command is FileReplaceBackgroundCommand)
				return OnFileReplaceBackgroundCommand (cc);

			if (cc.Command is FileSavePrintFormatCommand)
				return OnFileSavePrintFormatCommand (cc);

			if (cc.Command is FileSendToWebPageCommand)
				return OnFileSendToWebPageCommand (cc);

			return base.OnCommand (cc);
		}

		/// <summary>
		/// Enabled only when the overlay carries a ScreenRectangle, which the screencapture branch
		/// of Open1 stores. The editor hides, the window with the stored caption is moved back to
		/// the old rectangle and activated, and the user picks a region starting from it.
		/// </summary>
		protected bool OnFileRecaptureCommand (CommandContext cc)
		{
			string screenRect = null;
			if (mOverlay != null)
				screenRect = mOverlay.GetAttributeString ("ScreenRectangle");

			if (cc.InUpdate) {
				cc.Enabled = screenRect != null;
				return true;
			}

			var capturedWindow = mOverlay.GetAttributeString ("CapturedWindow");

			var capt = new CaptureControllerKit.CaptureController (this);
			capt.HideOnCapture ();
			Rectangle r = GraphicsHelper.ParseRectangle (screenRect);
			
			if (! String.IsNullOrEmpty (capturedWindow)) {
				var collection = new WindowProxyCollection (false, false, false);
				WindowProxy windowProxy = collection.FindMatchingWindow (capturedWindow);

				if (windowProxy != null) {
					windowProxy.SetRectangle (r);
					windowProxy.Activate ();
				}
			}

			Rectangle r2;
			using (ScreenRegionForm f = new ScreenRegionForm ()) {
				bool sel = f.Pick (r);
				// Cancelling the region picker unhides the editor and marks the command aborted
				// without changing the image.
				if (! sel) {
					cc.Aborted = true;
					capt.UnhideAfterCapture ();
					return true;
				}

				// r2 keeps the old rectangle so the change record has both the previous and the
				// new area.
				r2 = r;
				r = f.Rectangle;
			}

			capt.StoreRectangle (r);
			Bitmap imageBitmapNew = new Bitmap (r.Width, r.Height);
			Graphics g = Graphics.FromImage (imageBitmapNew);
			// The screen is copied while the editor is still hidden, so it does not appear in the
			// new image.
			g.CopyFromScreen (r.X, r.Y, 0, 0, r.Size);
			capt.UnhideAfterCapture ();

			// The change runs as a pane view operation carrying the old image and rectangle along
			// with the new ones.
			var op = CaptureEditorPaneView.StartOperation (cc.Command.OperationName);
			var ch = new RecaptureCaptureEditorChange (Image, r2, imageBitmapNew, r);
			op.AddChange (ch);
			op.Run ();
			return true;
		}

		/// <summary>
		/// Reuses the recapture change with full-image rectangles to swap the background. Crop is
		/// disabled in the same operation, since the old crop rectangle belongs to the previous
		/// image.
		/// </summary>
		protected bool OnFileReplaceBackgroundCommand (CommandContext cc)
		{
			if (cc.InUpdate) {
				cc.Enabled = Image != null;
				return true;
			}

			string path = null;
			using (var d = new OpenFileDialog()) {
				d.Title = "Select New Background Image";
				Dialog.RestoreNamedFileDialog (d, "ReplaceBackground");
				Dialog.AddFilterExtensionList (d, "Image Files", "png; bmp; jpg; jpeg; tif; tiff; gif; hdp; wdp");
				d.FilterIndex = 1;
				d.RestoreDirectory = true;
				var result = d.ShowDialog (this);
				// Cancelling the file dialog aborts the command and leaves the image unchanged.
				if (result == DialogResult.Cancel) {
					cc.Aborted = true;
					return true;
				}

				path = d.FileName;
			}

			var image = Image.FromFile (path);
			var op = CaptureEditorPaneView.StartOperation (cc.Command.OperationName);
			var ch = new RecaptureCaptureEditorChange (Image,
			                                           new Rectangle (Point.Empty, Image.Size),
			                                           image,
			                                           new Rectangle (Point.Empty, image.Size));
			op.AddChange (ch);

			if (CaptureEditorPaneView != null && CaptureEditorPaneView.ImageShape != null) {
				var withBag = new PropertyBag ();
				withBag ["attribute", "EnableCropRectangle"] = false;
				op.AddChange (new PropertyChange (CaptureEditorPaneView.ImageShape, withBag));
			}

			op.Run ();
			return true;
		}

		protected override bool OnFileSendToCommand (CommandContext cc)
		{
			// With no URL argument, the current document is sent. Any existing file goes to the
			// base handler.
			var pSendU = cc.Argument as IUrl;
			var pU = CurrentUrl;
			
			if (pSendU == null)
				pSendU = pU;
			
			if (pSendU != null && pSendU.DoesFileExist ())
				return base.OnFileSendToCommand (cc);

			if (cc.InUpdate) {
				cc.Enabled = true;
				return true;
			}

			// Only "openwith:email" is handled for unsaved documents. "openwith:" is 9 characters
			// long, so Substring(9) gives the target type, for example "email".
			if (! pSendU.OpenAs.StartsWith ("openwith:"))
				return false;

			string appType = pSendU.OpenAs.Substring (9, pSendU.OpenAs.Length - 9);
			if (appType != "email")
				return false;

			// The dialog supplies a format and a name. The document is saved to a temporary file
			// of that format and mailed as name plus "." plus format. A failed save marks the
			// command failed and sends nothing.
			using (var d = new EmailUnsavedDialog ()) {
				var r = d.Run (this);
				if (r == DialogResult.Cancel) {
					cc.Aborted = true;
					return true;
				}

				var u = Url.GenerateTemporary (d.FileFormat);
				bool success = SaveTo (u);

				if (! success) {
					cc.Failed = true;
					return true;
				}

				var mapi = new MapiWrapper ();
				mapi.EmailFile (u, d.FileName + "." + d.FileFormat);
			}
			
			return true;
		}

		protected override void BuildDebugMenuItems (ToolStripMenuItem menu)
		{
			base.BuildDebugMenuItems (menu);
			Command.AddSeparatorTo (menu);
		}
		
		/// <summary>
		/// A modal editor gets a reduced Edit menu. Non-modal editors use the base menu.
		/// </summary>
		protected override void BuildEditMenuItems (ToolStripMenuItem menu)
		{
			if (Modal) {
				(new EditUndoCommand ()).AddTo (this, menu);
				(new EditRedoCommand ()).AddTo (this, menu);

				Command.AddSeparatorTo (menu);
				(new EditCutCommand ()).AddTo (this, menu);
				(new EditCopyCommand ()).AddTo (this, menu);
				(new EditPasteCommand ()).AddTo (this, menu);
				(new EditDeleteCommand ()).AddTo (this, menu);
				
				Command.AddSeparatorTo (menu);
				(new EditSelectAllCommand ()).AddTo (this, menu);

				Command.AddSeparatorTo (menu);
				(new EditPropertiesCommand ()).AddTo (this, menu);
				return;
			}

			base.BuildEditMenuItems (menu);
		}

		/// <summary>
		/// A modal editor's File menu holds only OK and Cancel.
		/// </summary>
		protected override void BuildFileMenuItems (ToolStripMenuItem menu)
		{
			if (Modal) {
				(new FileDialogOkCommand ()).AddTo (this, menu);
				(new FileDialogCancelCommand ()).AddTo (this, menu);
				return;
			}

			base.BuildFileMenuItems (menu);
			Command.AddSeparatorTo (menu);
		}

		protected override void BuildMainMenu (MenuStrip menu)
		{
			// A modal editor shows only the View menu.
			if (Modal) {
				BuildViewMenu (menu);
				return;
			}

			base.BuildMainMenu (menu);
		}

		protected override void BuildViewMenuItems (ToolStripMenuItem menu)
		{
			// The page-break toggle is added only for the CaptureSecureAuthor brand.
			base.BuildViewMenuItems (menu);
			Command.AddSeparatorTo (menu);

			(new ViewToggleDrawTrajectoriesCommand ()).AddTo (this, menu);

			if (Branding.Name == Brand.CaptureSecureAuthor) {
				(new ViewToggleDrawPageBreaksCommand ()).AddTo (this, menu);
			}
		}

		/// <summary>
		/// The base class handles the operation first, then the pane view is notified.
		/// </summary>
		public override void OnAfterDoOperation (Operation op)
		{
			base.OnAfterDoOperation (op);
			CaptureEditorPaneView.OnAfterDoOperation (op);
		}

		public override void OnAfterUndoOperation (Operation op)
		{
			base.OnAfterUndoOperation (op);
			CaptureEditorPaneView.OnAfterUndoOperation (op);
		}

		/// <summary>
		/// XML source of the selected shape, or null when nothing is selected.
		/// </summary>
		public XmlNode SelectedNode {
			get {
				if (CaptureEditorPaneView.SelectedShape == null)
					return null;
				return CaptureEditorPaneView.SelectedShape.XmlSource;
			}
		}

		public CaptureEditorPaneView CaptureEditorPaneView {
			get { return mCaptureEditorPaneView; }
		}

		public XmlDocument Document {
			get { return mDocument; }
			set { mDocument = value; }
		}

		public IHyperlinkProvider HyperlinkProvider {
			get { return mHyperlinkProvider; }
			set { mHyperlinkProvider = value; }
		}

		/// <summary>
		/// Read from the pane view, so it is valid only after Init.
		/// </summary>
		public Image Image {
			get { return mCaptureEditorPaneView.Image; }
		}

		public override string RegistryRoot {
			get { return "CaptureEditor"; }
		}

		public XmlNode Overlay {
			get { return mOverlay; }
			set { mOverlay = value; }
		}
		
		public override string TypeLabel {
			get { return "Capture Editor"; }
		}

		/// <summary>
		/// Sets the test-folder patterns and the editor's capabilities: printing, page setup,
		/// preview and a bottom tool strip, with no backups folder.
		/// </summary>
		public CaptureEditor ()
		{
			TestFolders = new StringList ();
			TestFolders.Add ("R:/TELTATRO/Source.Net/ApplicationsTest/App.CaptureEditorTester/TestFolder");

			TestFolderPattern = "*.test";
			TestFilePattern = "*.bmp;*.jpg;*.png;*.gif";

			CanPrint = true;
			CanPrintPageSetup = true;
			CanPrintPreview = true;
			SupportsBottomToolStrip = true;
			SupportsBackupsFolder = false;
			HelpSystemCSHID = "Capture_Editor";
		}

		protected override void Dispose (bool disposing)
		{
			base.Dispose (disposing);
		}

		public override void EndEditing ()
		{
			if (mCaptureEditorPaneView != null)
				mCaptureEditorPaneView.EndEditing ();
		}

		/// <summary>
		/// The pane view is created after base.Init. Without panes it is added directly to
		/// EditorBody at child index 0. View settings are loaded here and again in each Open.
		/// </summary>
		public override void Init ()
		{
			base.Init ();
			InitCaptureEditorPaneView ();

			if (! CanUsePanes) {
				EditorBody.Controls.Add (mCaptureEditorPaneView);
				EditorBody.Controls.SetChildIndex (mCaptureEditorPaneView, 0);
			}

			mCaptureEditorPaneView.Settings.Load (Registry);
		}

		/// <summary>
		/// Overridable factory through which a derived editor can supply its own pane view type.
		/// </summary>
		public virtual CaptureEditorPaneView CreateCaptureEditorPaneView ()
		{
			return new CaptureEditorPaneView ();
		}

		public virtual void InitCaptureEditorPaneView ()
		{
			mCaptureEditorPaneView = CreateCaptureEditorPaneView ();
			mCaptureEditorPaneView.Dock = DockStyle.Fill;
			// ReadOnly is copied from the editor at the moment the pane view is created.
			mCaptureEditorPaneView.ReadOnly = ReadOnly;
			mCaptureEditorPaneView.AllowDrop = true;
		}

		public override IFindAndReplaceable GetFindAndReplaceable ()
		{
			return mCaptureEditorPaneView;
		}

		public override void SelectPrimary ()
		{
			if (mCaptureEditorPaneView != null && ! mCaptureEditorPaneView.ContainsFocus)
				mCaptureEditorPaneView.Focus ();
		}

		public void SetSelection (CustomXmlNodeList sel)
		{
			CaptureEditorPaneView.SetSelection (sel);
		}

		/// <summary>
		/// Builds a new list of the selected shapes' XML nodes on each call.
		/// </summary>
		public CustomXmlNodeList GetSelection ()
		{
			var sel = new CustomXmlNodeList();
			foreach (Shape shape in CaptureEditorPaneView.Selection)
				sel.Add (shape.XmlSource);
			return sel;
		}
		
		protected override void OnPrintPage (object sender, PrintPageEventArgs e)
		{
			mCaptureEditorPaneView.OnPrintPage (sender, e);
		}

		protected override void OnBeginPrint (object sender, PrintEventArgs e)
		{
			mCaptureEditorPaneView.OnBeginPrint (sender, e);
		}

		/// <summary>
		/// The "_MainView" pane reuses the single pane view and is titled "Sequence"; other panes
		/// come from the base class.
		/// </summary>
		protected override IPaneView NewPaneView (Pane pod)
		{
			if (pod.Name == "_MainView") {
				pod.Title = "Sequence";
				return mCaptureEditorPaneView;
			}
			
			return base.NewPaneView (pod);
		}

		/// <summary>
		/// Commands are routed first to the pane view.
		/// </summary>
		public override IResponder GetFirstResponder ()
		{
			return mCaptureEditorPaneView;
		}
	}
}
