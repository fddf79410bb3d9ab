/*
 * Implements the capture editor pane's command handlers that insert content (rollover captions,
 * images, cursors, screen captures, text variables and new shapes), along with selection setters,
 * vertical alignment and point deletion commands, coordinate conversion, and focus, layout, wheel
 * and key handling. Most On...Command handlers follow one pattern: when the CommandContext is in
 * update they only set Enabled (and sometimes Checked, Caption or Image) and return; otherwise
 * they perform the action, often by building a Shape XML element and passing it to
 * RunAddNodeOperation or a property operation. Image insertion from a file dialog, a resource
 * request or a screen capture all end in RunAddImageFromFile, which embeds the bytes as base64
 * through CreateImageShapeXmlSource. The zoom factor mScale and the offset mImagePosition are
 * shared by OnLayout, the wheel zoom and the three conversion methods. The mode in mMode gates
 * several handlers and keys, and several actions call CancelModes first.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Xml;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.IO;
using TELTATRO;
using TELTATRO.XmlKit;
using TELTATRO.XmlFormatKit;
using TELTATRO.XmlConditionsKit;
using TELTATRO.XmlTextApi;
using TELTATRO.CoreKit;
using TELTATRO.AppKit;
using TELTATRO.ControlsKit;
using TELTATRO.ImageViewerKit;
using TELTATRO.GradientEditorKit;
using TELTATRO.CommonDialogsKit;
using TELTATRO.CommonInterfacesKit;
using TELTATRO.MoviePlayerKit;
using TELTATRO.SpellCheckKit;
using TELTATRO.CaptureEditorApi;
using TELTATRO.CapturePaletteViewerKit;
using TELTATRO.CaptureControllerKit;
using TELTATRO.CaptureCompilerKit;

namespace TELTATRO.CaptureEditorKit
{
    /// <summary>
    /// Summary description for CaptureEditorPaneView.
    /// </summary>
    public partial class CaptureEditorPaneView : PaneView, IShapeView, IDialogService, ISpellCheckable, IFindAndReplaceable, ICaptureEditorView, IEditorClosedEventSink, IResponder, IPasteboardOwner, IOperationOriginator, IDrawContextRenderable, IVariableSource, IConditionTagProvider, IGradientConsumerView, ITextureConsumerView
    {
        #region Provide Commands

        /// <summary>
        /// Adds a 150 by 100 rollover caption linked to the selected shape by the name from
        /// AquireName. It goes on whichever side of the shape has more room in the drawing, with
        /// its tip at the shape's horizontal centre.
        /// </summary>
        protected bool OnEditAddRolloverCaptionCommand(CommandContext cc)
        {
            if (cc.InUpdate)
            {
                cc.Enabled = (SelectedShape != null && Selection.CanSetAppearance);
                return true;
            }
            CancelModes();
            string target = SelectedShape.AquireName();
            mNewRectangle = new Rectangle(0, 0, 150, 100);
            Rectangle r = GraphicsHelper.ToRectangle(SelectedShape.DefiningRectangle);
            int disT = r.Y;
            int disB = this.mDrawingSize.Height - r.Bottom;
            int disMargine = 30;
            int tX = 0, tY = 0;
            // disT is the room above the shape and disB the room below it. Example: a shape with Y
            // 400 and Bottom 450 in a drawing 600 high gives disT 400 and disB 150. The caption
            // then goes above at Y 400 - (100 + 30) = 270, with the tip at Y 395. Equal room puts
            // it below.
            if (disT > disB)
            {
                mNewRectangle.X = r.X;
                mNewRectangle.Y = r.Y - (mNewRectangle.Height + disMargine);
                tX = r.X + r.Width / 2;
                tY = r.Y - 5;
            }
            else
            {
                mNewRectangle.X = r.X;
                // Below the shape, the caption starts 30 under the bottom edge and the tip sits 5
                // under that edge.
                mNewRectangle.Y = r.Bottom + disMargine;
                tX = r.X + r.Width / 2;
                tY = r.Bottom + 5;
            }
            // The element is created by the document but not inserted; RunAddNodeOperation adds it
            // under the given operation name.
            XmlNode newNode = Shapes.XmlSource.OwnerDocument.CreateElement("Shape");
            newNode.SetAttribute("Type", "RolloverCaption");
            newNode.SetAttribute("TipX", tX);
            newNode.SetAttribute("TipY", tY);
            newNode.SetAttribute("X", mNewRectangle.X);
            newNode.SetAttribute("Y", mNewRectangle.Y);
            newNode.SetAttribute("Width", mNewRectangle.Width);
            newNode.SetAttribute("Height", mNewRectangle.Height);
            newNode.SetAttribute("Target", target);
            // The rest of the caption's initial attributes are set on the same node before it is
            // added.
            RolloverCaptionBubbleShape.SetDefaults(newNode);
            RunAddNodeOperation(newNode, "Add Input Rollover Caption");
            return true;
        }

        /// <summary>
        /// Enters MouseMode.SelectForObjectProps with every rollover caption shape in the drawing
        /// as a candidate, and repaints so the mode can be drawn.
        /// </summary>
        protected bool OnEditPickRolloverCaptionCommand(CommandContext cc)
        {
            if (cc.InUpdate)
            {
                cc.Enabled = (SelectedShape != null&& Selection.CanSetAppearance);
                return true;
            }
            List<Shape> shapes = new List<Shape>();
            foreach(Shape shape in Shapes)
                if (shape is RolloverCaptionBubbleShape)
                    shapes.Add(shape);
            // With no candidates, the message goes to UA, the command is marked aborted and the
            // mode is left unchanged.
            if(shapes.Count == 0)
            {
                UA.Format("There are no rollover captions to pick");
                UA.ConfirmOK();
                cc.Aborted = true;
                return true;
            }
            mModeShapes = shapes;
            mMode = MouseMode.SelectForObjectProps;
            Invalidate();
            return true;
        }

                /// <summary>
                /// This handler and the cursor command share one handler, which tells them apart by
                /// command type when choosing the dialog filters.
                /// </summary>
                protected bool OnEditNewImageCommand(CommandContext cc)
        {
            return this.HandleInsertNewImageCommand(cc);
        }

        protected bool OnEditNewCursorFromFileCommand(CommandContext cc)
        {
            return this.HandleInsertNewImageCommand(cc);
        }

        /// <summary>
        /// Window and region capture share one handler, which picks the capture call by command
        /// type.
        /// </summary>
        protected bool OnInsertCaptureRegionCommand(CommandContext cc)
        {
            return this.HandleInsertCaptureCommand(cc);
        }

        protected bool OnInsertCaptureWindowCommand(CommandContext cc)
        {
            return this.HandleInsertCaptureCommand(cc);
        }

        protected bool HandleInsertNewImageCommand(CommandContext cc)
        {
            if (cc.InUpdate)
            {
                // Disabled while the AddImage mouse mode is active.
                cc.Enabled = !(mMode == MouseMode.AddImage);
                return true;
            }
            this.CancelModes();
            using (OpenFileDialog dlg = new OpenFileDialog())
            {
                dlg.RestoreDirectory = true;
                // Only the image command gets the image filter. The cursor filter is added for
                // both, so the cursor command's dialog lists cursor files alone.
                if (cc.Command is EditNewImageCommand)
                    Dialog.AddFilterExtensionList(dlg, "Image Files", "bmp;jpg;jpeg;gif;png;tif;tiff");
                Dialog.AddFilterExtensionList(dlg, "Cursor Files", "cur");
                // Restoring and then storing under the name AddImage shares the dialog's
                // remembered state with RunInsertNewImageResource. The store runs even when the
                // dialog is cancelled.
                Dialog.RestoreNamedFileDialog(dlg, "AddImage");
                DialogResult dResult = dlg.ShowDialog(this);
                Dialog.StoreNamedFileDialog(dlg, "AddImage");
                if (dResult != DialogResult.OK)
                {
                    cc.Aborted = true;
                    return true;
                }
                // An empty rectangle tells RunAddImageFromFile to size the shape from the file
                // itself. False adds the node as a drawing shape rather than a resource.
                this.RunAddImageFromFile(new Url(dlg.FileName), Rectangle.Empty, false);
            }
            return true;
        }

        /// <summary>
        /// Asks for an image file and adds it as a resource node, returning that node, or null when
        /// the dialog is not confirmed. Unlike the command path, it offers no cursor filter, does
        /// not cancel modes and reports through no CommandContext.
        /// </summary>
        public XmlNode RunInsertNewImageResource(Control refw)
        {
            using (OpenFileDialog dlg = new OpenFileDialog())
            {
                dlg.RestoreDirectory = true;
                Dialog.AddFilterExtensionList(dlg, "Image Files", "bmp;jpg;jpeg;gif;png;tif;tiff");
                Dialog.RestoreNamedFileDialog(dlg, "AddImage");
                DialogResult dResult = dlg.ShowDialog(this);
                Dialog.StoreNamedFileDialog(dlg, "AddImage");
                if (dResult != DialogResult.OK)
                {
                    return null;
                }
                return this.RunAddImageFromFile(new Url(dlg.FileName), Rectangle.Empty, true);
            }          
        }

        /// <summary>
        /// Captures a window or screen region and writes the bitmap to a temporary PNG file, so it
        /// takes the same path as file insertion. The bitmap and the file are cleaned up
        /// afterwards.
        /// </summary>
        protected bool HandleInsertCaptureCommand(CommandContext cc)
        {
            if (cc.InUpdate)
            {
                cc.Enabled = !(mMode == MouseMode.AddImage);
                return true;
            }
            this.CancelModes();

            CaptureController captur = new CaptureController(this.CaptureEditor);
            CaptureControllerKit.Capture capture = null;
            IUrl tempFile = null;
            try
            {
                // Any other command type throws. The finally block still runs and has nothing to
                // clean up, because capture and tempFile are still null.
                if (cc.Command is InsertCaptureWindowCommand)
                    capture = captur.CaptureWindowForInsert();
                else if (cc.Command is InsertCaptureRegionCommand)
                    capture = captur.CaptureRegionForInsert();
                else
                    throw new NotSupportedException("Supported commands are InsertCaptureWindowCommand and InsertCaptureRegionCommand.");
                // A null capture means nothing was taken, so the command is aborted. Since
                // tempFile is still null, the finally block only disposes nothing and deletes
                // nothing.
                if (capture == null)
                {
                    cc.Aborted = true;
                    return true;
                }
                // Store it in a file for reloading
                tempFile = Url.GenerateTemporary("png");
                capture.CapturedBitmap.Save(tempFile.ToFileSystemPath());

                // Passing the capture's screen rectangle gives the shape the captured size and
                // records where on screen it came from.
                this.RunAddImageFromFile(tempFile, capture.ScreenRectangle, false);
            }
            finally
            {
                // Runs on success, abort and exception alike. Disposal and deletion come after
                // RunAddImageFromFile, which has already copied the file's bytes into the node.
                if (capture != null && capture.CapturedBitmap != null)
                    capture.CapturedBitmap.Dispose();
                if (tempFile != null)
                    FileSystem.Shared.DeleteFile(tempFile);
            }
            return true;
        }

        /// <summary>
        /// Turns a file into an Image shape node whose content is the file's bytes in base64, then
        /// adds it as a shape or as a resource and returns the node. The hash is taken from the
        /// file as given, before any conversion.
        /// </summary>
        protected XmlNode RunAddImageFromFile(IUrl file, Rectangle screenRectangle, bool asResource)
        {
            XmlNode shape;
            string format = file.Extension;
            string hash = HashAlgorithmWrapper.ComputeHash(file);
            byte[] arr;
            // BMP files are stored re-encoded as PNG, and the Format attribute becomes png. Any
            // other extension keeps its raw bytes and uses the extension as the format. The test
            // ignores case, so BMP and bmp both convert.
            if (string.Equals(format, "bmp", StringComparison.OrdinalIgnoreCase))
            {
                using (Image img = Image.FromFile(file.ToFileSystemPath()))
                using (MemoryStream ms = new MemoryStream())
                {
                    //save to stream as PNG
                    img.Save(ms, System.Drawing.Imaging.ImageFormat.Png); 
                    arr = ms.ToArray();
                    format = "png";
                }
            }
            // read the file's bytes
            else 
            {
                arr = FileSystem.Shared.ReadBytesFromDisk(file);
            }
           

            // A non-empty screen rectangle comes only from capture insertion. It sets the shape's
            // size to the captured size at position 10,10 and is also stored in ScreenRectangle.
            if (!screenRectangle.IsEmpty)
            {
                Rectangle r = new Rectangle(10,10,screenRectangle.Width,screenRectangle.Height);
                shape = this.CreateImageShapeXmlSource(r, format, arr);
                shape.SetAttribute("ScreenRectangle", GraphicsHelper.FormatRectangle(screenRectangle));
            }
            else
            {
                Rectangle r;
                // Otherwise the size comes from the file itself. A cur file is opened as a Cursor
                // and its Size used; anything else is loaded as an Image for its pixel width and
                // height. Either object is disposed at once, since only the size is needed.
                if(file.HasExtensionIn("cur"))
                {
                    using (Cursor c = new Cursor(file.ToFileSystemPath()))
                        r = new Rectangle(10, 10, c.Size.Width, c.Size.Height);
                }
                else
                {
                    using(Image img = Image.FromFile(file.ToFileSystemPath()))
                        r = new Rectangle(10,10,img.Width,img.Height);
                }
                shape = this.CreateImageShapeXmlSource(r, format, arr);
            }
            // Source, Date and SourceHash record the file path, its last write time as formatted
            // by Value.GetStringValue, and the hash computed before reading.
            shape.SetAttribute("Source", file.ToString());
            shape.SetAttribute("Date", TELTATRO.CoreKit.Value.GetStringValue(file.TryGetLastWriteTime()));
            shape.SetAttribute("SourceHash", hash);
            // asResource is true only when called from RunInsertNewImageResource.
            if (asResource)
                this.RunAddResourceNodeOperation(shape, "Add Image Resource");
            else
                this.RunAddNodeOperation(shape, "Add Image");
            return shape;
        }

        /// <summary>
        /// Builds an unattached Shape element of Type Image with the given bounds, the bytes as
        /// base64 inner text and the format name. The caller adds it to the document.
        /// </summary>
        protected XmlNode CreateImageShapeXmlSource(Rectangle imageBounds, string imageFormat, byte[] imageBytes)
        {
            //Create shape xml node
            XmlNode shapeSource = Shapes.XmlSource.OwnerDocument.CreateElement("Shape");
            shapeSource.SetAttribute("Type", "Image");
            shapeSource.SetAttribute("X", imageBounds.X);
            shapeSource.SetAttribute("Y", imageBounds.Y);
            shapeSource.SetAttribute("Width", imageBounds.Width);
            shapeSource.SetAttribute("Height", imageBounds.Height);

            // Write image content
            string s = Convert.ToBase64String(imageBytes);
            // Base64 grows the data by a third: 300 bytes become a 400 character string.
            shapeSource.InnerText = s;

            // Write image format
            shapeSource.SetAttribute("Format", imageFormat);

            return shapeSource;
        }


        /// <summary>
        /// Inserts a formatted variable reference into whichever inline editor had focus when the
        /// command ran. Enabled only while the plain or rich text inline editor contains focus.
        /// </summary>
        protected bool OnTextInsertVariableCommand(CommandContext cc)
        {
            if (cc.InUpdate)
            {
                cc.Enabled = (mInlineEditor != null && mInlineEditor.ContainsFocus) || (mInlineRichTextEditor != null && mInlineRichTextEditor.ContainsFocus);
                return true;
            }

            // Focus is saved before the modal dialog takes it. It is restored before inserting, so
            // the ContainsFocus checks below find the editor that was active.
            CommandRouter.SaveFocus();

            using (SelectVariableDialog dialog = new SelectVariableDialog())
            {
                this.InitSelectVariableDialog(dialog.Files);
                DialogResult dResult = dialog.Run(this);
                // Only Cancel aborts; any other result goes on to insert the selected variable.
                if (dResult == DialogResult.Cancel)
                {
                    cc.Aborted = true;
                    return true;
                }
                string varName = VariableFormatter.FormatTextVariable(dialog.Selected);

                CommandRouter.RestoreFocus();

                // The rich text editor is checked first; if it does not hold focus, the plain
                // inline editor receives the text.
                if (mInlineRichTextEditor != null && mInlineRichTextEditor.ContainsFocus)
                {
                    mInlineRichTextEditor.RichTextBox.SelectedText = varName;
                }
                else
                {
                    mInlineEditor.SelectedText = varName;
                } 
            }
            return true;
        }

        /// <summary>
        /// Fills the dialog's file list with the variable sets from the shapes' formatter first,
        /// then a file named System loaded from the application's Capture.mcvar, so System comes
        /// last. The method is virtual, so a derived view can change the list.
        /// </summary>
        public virtual void InitSelectVariableDialog(List<VariablesFile> files)
        {
            // add all the variables collected from the source and history folders
            files.AddRange(this.Shapes.VariableFormatter.VariableSets);

            // add system file
            VariablesFile varFile = new VariablesFile();
            varFile.Load(new Url("applanguage:Misc/Capture.mcvar"));
            varFile.Name = "System";
            files.Add(varFile);
        }

        /// <summary>
        /// Dispatches on the runtime type, testing Selection before the other types. A null
        /// argument reapplies a duplicate of the current selection; any other type is ignored
        /// without error.
        /// </summary>
        public void SetSelection(object sel)
        {
            if (sel is Selection)
                this.SetSelection(sel as Selection);
            else if (sel is ShapeCollection)
                this.SetSelection((ShapeCollection)sel);
            else if (sel is CustomXmlNodeList)
                this.SetSelection(sel as CustomXmlNodeList);
            else if (sel == null)
                this.SetSelection(this.Selection.Duplicate());
        }
      
        /// <summary>
        /// A null persistent selection clears through the Selection overload. Otherwise each stored
        /// item is looked up through the Shapes indexer. The Select is lazy and is enumerated only
        /// inside the IEnumerable overload.
        /// </summary>
        public void SetSelection(PersistentSelection psel)
        {
            if (psel == null)
                this.SetSelection((Selection)null);
            else
                this.SetSelection(System.Linq.Enumerable.Select(psel.Items, i => this.Shapes[i]));
        }

        /// <summary>
        /// Replaces the selection with a new one holding just this shape.
        /// </summary>
        public void SetSelection(Shape shape)
        {
            TELTATRO.MoviePlayerKit.Selection selection = new TELTATRO.MoviePlayerKit.Selection();
            selection.Add(shape);
            this.SetSelection(selection);
        }


        /// <summary>
        /// Makes the collection current and then applies an empty selection, so switching
        /// collections leaves nothing selected.
        /// </summary>
        public void SetSelection(ShapeCollection shapes)
        {
            this.Collections.CurrentShapes = shapes;
            TELTATRO.MoviePlayerKit.Selection selection = new TELTATRO.MoviePlayerKit.Selection();
            this.SetSelection(selection);
        }

        public void SetSelection(IEnumerable<Shape> shapes)
        {
            TELTATRO.MoviePlayerKit.Selection selection = new TELTATRO.MoviePlayerKit.Selection();
            foreach (Shape shape in shapes)
                selection.Add(shape);
            this.SetSelection(selection);
        }

        /// <summary>
        /// Maps each XML node back to its shape with FindSource and adds whatever that returns, in
        /// list order.
        /// </summary>
        public void SetSelection(CustomXmlNodeList xsel)
        {
            TELTATRO.MoviePlayerKit.Selection selection = new TELTATRO.MoviePlayerKit.Selection();
            Shape shape;
            foreach (XmlNode node in xsel)
            {
                shape = this.Shapes.FindSource(node);
                selection.Add(shape);
            }
            this.SetSelection(selection);
        }
      
        /// <summary>
        /// Empty here; because it is virtual, a derived view may override it.
        /// </summary>
        protected virtual void SyncSelection()
        {

        }

        /// <summary>
        /// Removes shapes that are no longer selectable. Walking from the end keeps indexes valid
        /// while removing: with three items where item 1 is removed, the loop has already handled
        /// item 2 and next reads item 0.
        /// </summary>
        public void UpdateSelection()
        {
            if (Selection != null && Selection.Count > 0)
            {
                for (int i = Selection.Count - 1; i >= 0; i--)
                {
                    Shape s = Selection[i];
                    
                        if (!s.IsSelectable)
                            Selection.Remove(s);
                    
                }
            }
        }

        /// <summary>
        /// The three vertical alignment commands differ only in the value written and the
        /// StringAlignment shown as checked: bottom matches Far, center matches Center and top
        /// matches Near. In a read-only view they return false before update or execution.
        /// </summary>
        protected bool OnFormatVerticalAlignBottomCommand(CommandContext cc)
        {
            if (this.ReadOnly)
                return false;
            if (cc.InUpdate)
            {
                cc.Enabled = !Selection.IsEmpty && Selection.CanSetAppearance;
                // VerticalAlign is tested with is before the cast, so a null or
                // non-StringAlignment value leaves the item unchecked.
                if (Selection.VerticalAlign is StringAlignment && (StringAlignment)Selection.VerticalAlign == StringAlignment.Far)
                    cc.Checked = true;
                else
                    cc.Checked = false;
                return true;
            }
            // The value is written as a string and passed with the property name to
            // RunShapeSelectionOperation, under the command's operation name.
            string value = "bottom";
            string propName = "VerticalAlign";
            this.RunShapeSelectionOperation(propName, value, cc.Command.OperationName);         
            return true;
        }

        protected bool OnFormatVerticalAlignMiddleCommand(CommandContext cc)
        {
            if (this.ReadOnly)
                return false;
            if (cc.InUpdate)
            {
                cc.Enabled = !Selection.IsEmpty && Selection.CanSetAppearance;
                if (Selection.VerticalAlign is StringAlignment && (StringAlignment)Selection.VerticalAlign == StringAlignment.Center)
                    cc.Checked = true;
                else
                    cc.Checked = false;
                return true;
            }
            string value = "center";
            string propName = "VerticalAlign";
            this.RunShapeSelectionOperation(propName, value, cc.Command.OperationName);
            return true;
        }

        protected bool OnFormatVerticalAlignTopCommand(CommandContext cc)
        {
            if (this.ReadOnly)
                return false;
            if (cc.InUpdate)
            {
                cc.Enabled = !Selection.IsEmpty && Selection.CanSetAppearance;
                if (Selection.VerticalAlign is StringAlignment && (StringAlignment)Selection.VerticalAlign == StringAlignment.Near)
                    cc.Checked = true;
                else
                    cc.Checked = false;
                return true;
            }
            string value = "top";
            string propName = "VerticalAlign";
            this.RunShapeSelectionOperation(propName, value, cc.Command.OperationName);           
            return true;
        }

        /// <summary>
        /// Deletes the primary shape's selected knobbie. Enabled only when a selection with a
        /// primary shape has a selected knobbie that reports CanDelete.
        /// </summary>
        protected bool OnEditDeletePointCommand(CommandContext cc)
        {
            if (cc.InUpdate)
            {
                cc.Enabled = Selection != null 
                    && Selection.PrimaryShape != null 
                    && Selection.PrimaryShape.SelectedKnobbieObject != null 
                    && Selection.PrimaryShape.SelectedKnobbieObject.CanDelete;
                return true;
            }
            // DeleteKnobbie writes the resulting properties into the empty bag instead of changing
            // the shape directly. The bag is then applied to the primary shape as one operation.
            PropertyBag newShapeProperties = new PropertyBag();
            Selection.PrimaryShape.DeleteKnobbie(newShapeProperties, Selection.PrimaryShape.SelectedKnobbieObject);
            this.RunSetShapePropertyOperation(Selection.PrimaryShape, newShapeProperties, cc.Command.OperationName);
            this.Invalidate();
            return true;
        }
        /// <summary>
        /// Uses the same enabling test as the single point command, then lets DeleteExtraKnobbies
        /// fill the bag for the whole shape.
        /// </summary>
        protected bool OnEditDeleteExtraPointsCommand(CommandContext cc)
        {
            if (cc.InUpdate)
            {
                cc.Enabled = Selection != null
                    && Selection.PrimaryShape != null
                    && Selection.PrimaryShape.SelectedKnobbieObject != null
                    && Selection.PrimaryShape.SelectedKnobbieObject.CanDelete;
                return true;
            }
            PropertyBag newShapeProperties = new PropertyBag();
            Selection.PrimaryShape.DeleteExtraKnobbies(newShapeProperties);
            this.RunSetShapePropertyOperation(Selection.PrimaryShape, newShapeProperties, cc.Command.OperationName);
            this.Invalidate();
            return true;
        }

        /// <summary>
        /// Maps a rectangle from shape to control coordinates: add the image offset, scale and
        /// round, then add the DisplayRectangle origin, which carries the scroll offset. Example:
        /// offset 20, scale 0.5 and DisplayRectangle.X of -100 turn X 60 into 80, then 40, then
        /// -60.
        /// </summary>
        public Rectangle FromShapeRectangle(Rectangle r)
        {
            r.X += mImagePosition.X; r.Y += mImagePosition.Y;
            r.X = (int)Math.Round(r.X * mScale); r.Y = (int)Math.Round(r.Y * mScale); r.Width = (int)Math.Round(r.Width * mScale); r.Height = (int)Math.Round(r.Height * mScale);
            r.X = r.X + this.DisplayRectangle.X; r.Y = r.Y + this.DisplayRectangle.Y;
            return r;
        }

        /// <summary>
        /// Same mapping as FromShapeRectangle, for a single point.
        /// </summary>
        public Point FromShapePoint(Point r)
        {
            r.X += mImagePosition.X; r.Y += mImagePosition.Y;
            r.X = (int)Math.Round(r.X * mScale); r.Y = (int)Math.Round(r.Y * mScale);
            r.X = r.X + this.DisplayRectangle.X; r.Y = r.Y + this.DisplayRectangle.Y;
            return r;
        }

        /// <summary>
        /// Inverse of FromShapePoint, undoing its steps in reverse order. Each direction rounds, so
        /// a round trip can drift below scale 1. With offset 0 and scale 0.5, x 1 becomes 0.5,
        /// which Math.Round takes to 0, and maps back to 0.
        /// </summary>
        public Point PointToShape(Point p)
        {
            p.X = p.X - this.DisplayRectangle.X;
            p.Y = p.Y - this.DisplayRectangle.Y;
            p.X = (int)Math.Round(p.X / mScale); p.Y = (int)Math.Round(p.Y / mScale);
            p.X -= mImagePosition.X; p.Y -= mImagePosition.Y;
            return p;
        }

        protected override void OnLostFocus(EventArgs e)
        {
            base.OnLostFocus(e);
        }

       
        /// <summary>
        /// Registers this view as the current target of the capture, gradient and texture palettes
        /// and of the spell checker, so they act on the view that last got focus.
        /// </summary>
        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);
            TELTATRO.CaptureEditorApi.CapturePaletteInterchange.CurrentEditorView = this;
            TELTATRO.ControlsKit.GradientPaletteInterchange.CurrentEditorView = this;
            TELTATRO.ControlsKit.TexturePaletteInterchange.CurrentEditorView = this;
            TELTATRO.SpellCheckKit.SpellCheckEngineManager.CurrentSpellCheckable = this;
        }

        /// <summary>
        /// In crop mode, sizes the crop control. In the shrinking and cropping scale modes,
        /// computes a whole-percent scale that fits the padded drawing, and repaints and updates
        /// the owner's UI only when the scale changed.
        /// </summary>
        protected override void OnLayout(LayoutEventArgs e)
        {
            int paddingX = mImagePosition.X; int paddingY = mImagePosition.Y;
            if (mMode == MouseMode.Crop)
            {
                this.mCropControl.ImagePosition = mImagePosition;
                int w = this.ClientSize.Width;
                int h = this.ClientSize.Height;
                // Adding back the size of visible scrollbars makes the crop control cover the
                // client area plus the bars' space. The scroll position is reset so the control
                // sits at the origin.
                if (VerticalScroll.Visible)
                    w += SystemInformation.VerticalScrollBarWidth;
                if (this.HorizontalScroll.Visible)
                    h += SystemInformation.HorizontalScrollBarHeight;
                this.mCropControl.Size = new Size(w, h);
                this.AutoScrollMinSize = this.mCropControl.Size;
                this.AutoScrollPosition = Point.Empty;
                this.mCropControl.Location = Point.Empty;
            }
            else
            {
                float scaleX = mScale;
                float wf, hf;
                float wc, hc;
                double usedScale;
                switch (mScaleMode)
                {
                    // Shrinking fits the width. Example: drawing width 800 with padding 20 gives
                    // wf 840, and client width 630 gives floor(100 * 630 / 840) = 75, so scale
                    // 0.75. A width overflow takes a horizontal bar's height off hc. If the height
                    // then overflows, the vertical bar's width is removed and the scale
                    // recomputed.
                    case ScaleMode.Shrinking:
                        wf = paddingX * 2 + mDrawingSize.Width;
                        wc = this.ClientRectangle.Width;
                        usedScale = Math.Floor(100f * wc / wf);
                        scaleX = (float)(usedScale / 100f);
                        hf = paddingY * 2 + mDrawingSize.Height;
                        hc = this.ClientRectangle.Height;
                        if (!HorizontalScroll.Visible && wf * scaleX > wc)
                            hc -= SystemInformation.HorizontalScrollBarHeight;
                        if (!VerticalScroll.Visible && hf * scaleX > hc)
                        {
                            wc -= SystemInformation.VerticalScrollBarWidth;
                            usedScale = Math.Floor(100f * wc / wf);
                            scaleX = (float)(usedScale / 100f);
                        }
                        break;
                    // Cropping works the same way with the axes swapped. The scale fits the
                    // height, and when the width overflows, the horizontal bar's height is removed
                    // and the scale recomputed.
                    case ScaleMode.Cropping:
                        hf = paddingY * 2 + mDrawingSize.Height;
                        hc = this.ClientRectangle.Height;
                        usedScale = Math.Floor(100f * hc / hf);
                        scaleX = (float)(usedScale / 100f);
                        wf = paddingX * 2 + mDrawingSize.Width;
                        wc = this.ClientRectangle.Width;
                        if (!VerticalScroll.Visible && hf * scaleX > hc)
                            wc -= SystemInformation.VerticalScrollBarWidth;
                        if (!HorizontalScroll.Visible && wf * scaleX > wc)
                        {
                            hc -= SystemInformation.HorizontalScrollBarHeight;
                            usedScale = Math.Floor(100f * hc / hf);
                            scaleX = (float)(usedScale / 100f);
                        }
                        break;
                }
                // Other scale modes leave scaleX at mScale, so nothing changes. A changed scale
                // recomputes the drawing size before repainting.
                if (mScale != scaleX)
                {
                    mScale = scaleX;
                    this.ComputeDrawingSize(true);
                    this.Invalidate();
                    if (this.OwnerEditor != null)
                        this.OwnerEditor.UpdateUI();
                }
            }
            base.OnLayout(e);
        }

        /// <summary>
        /// With Ctrl held, wheel up zooms in while below MaxScale and wheel down zooms out while
        /// above MinScale. Refresh repaints at once instead of waiting.
        /// </summary>
        protected override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);
            // Zoom with mouse wheel if the ctrl key is down
            if ((Control.ModifierKeys & (Keys.Control)) > 0)
            {
                if (e.Delta > 0)
                {
                    if (this.mScale < this.MaxScale)
                        this.ZoomIn();
                }
                else if (e.Delta < 0)
                {
                    if (this.mScale > this.MinScale)
                        this.ZoomOut();
                }
                this.Refresh();
            }
        }

        /// <summary>
        /// Arrow keys are handled only outside crop mode and while no mouse button is down; Escape
        /// is handled always. The combined flags equal arrow key codes: LButton, MButton and Space
        /// have the value of Keys.Left; adding RButton gives Keys.Right; RButton, MButton and Space
        /// give Keys.Up; Back with Space gives Keys.Down.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if (mMode != MouseMode.Crop && !mMouseIsDown)
            {
                // So Ctrl+Left and Ctrl+Shift+Left rotate counterclockwise, and the next test
                // makes Ctrl+Right and Ctrl+Shift+Right rotate clockwise.
                if (keyData == (Keys.LButton | Keys.MButton | Keys.Space | Keys.Control) || keyData == (Keys.LButton | Keys.MButton | Keys.Space | Keys.Shift | Keys.Control))
                {
                    CommandRouter.TryInvoke(this, this, new FormatRotate1CounterClockwiseCommand());
                    return true;
                }
                if (keyData == (Keys.LButton | Keys.RButton | Keys.MButton | Keys.Space | Keys.Control) || keyData == (Keys.LButton | Keys.RButton | Keys.MButton | Keys.Space | Keys.Shift | Keys.Control))
                {
                    CommandRouter.TryInvoke(this, this, new FormatRotate1ClockwiseCommand());
                    return true;
                }
                // Plain and Shift arrow keys invoke the matching move command.
                if (keyData == Keys.Left || keyData == (Keys.LButton | Keys.MButton | Keys.Space | Keys.Shift))
                {
                    CommandRouter.TryInvoke(this, this, new EditMoveLeftCommand());
                    return true;
                }
                if (keyData == Keys.Right || keyData == (Keys.LButton | Keys.RButton | Keys.MButton | Keys.Space | Keys.Shift))
                {
                    CommandRouter.TryInvoke(this, this, new EditMoveRightCommand());
                    return true;
                }
                if (keyData == Keys.Up || keyData == (Keys.RButton | Keys.MButton | Keys.Space | Keys.Shift))
                {
                    CommandRouter.TryInvoke(this, this, new EditMoveUpCommand());
                    return true;
                }
                if (keyData == Keys.Down || keyData == (Keys.Back | Keys.Space | Keys.Shift))
                {
                    CommandRouter.TryInvoke(this, this, new EditMoveDownCommand());
                    return true;
                }
            }
            // Escape cancels any mode, refreshes command states and is consumed so it goes no
            // further.
            if (keyData == Keys.Escape)
            {
                this.CancelModes();
                CommandRouter.UpdateUI(this);
                return true;
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }

        /// <summary>
        /// cc.Argument carries the shape type name. In update, while the command's caption is
        /// unset, a throwaway shape of that type supplies its PrettyName and preview image. Caching
        /// the caption on the command makes later updates skip this work.
        /// </summary>
        protected bool OnEditNewShapeCommand(CommandContext cc)
        {
            if (cc.InUpdate)
            {
                cc.Enabled = cc.Argument != null;
                if (cc.Command.Caption == null && cc.Enabled)
                {
                    XmlNode shapeSource = Collections.XmlSource.OwnerDocument.CreateElement((string)cc.Argument);
                    shapeSource.SetAttribute("Type", cc.Argument);
                    Shape shape = Shape.AllocShape(shapeSource);
                    cc.Command.Caption = shape.PrettyName;
                    shape.Init(); shape.SetInitialProperties(); shape.Init();
                    cc.Image = shape.AquirePreviewBitmap();
                    cc.Caption = cc.Command.Caption;
                    ToolStripMenuItem menuItemSender = cc.Sender as ToolStripMenuItem;
                    if (menuItemSender != null)
                    {
                        // No image scaling keeps the preview at its own size in the menu.
                        menuItemSender.ImageScaling = ToolStripItemImageScaling.None;
                    }
                }
                return true;
            }
            // Execution builds a Shape element of the requested type, allocates a shape for it and
            // runs Init and SetInitialProperties. It then adds the node under the name New plus
            // the pretty name, and cancels modes only after the node is added.
            XmlNode newNode = Collections.XmlSource.OwnerDocument.CreateElement("Shape");
            newNode.SetAttribute("Type", cc.Argument);
            Shape s = Shape.AllocShape(newNode);
            s.Init(); s.SetInitialProperties();
            this.RunAddNodeOperation(newNode, "New " + s.PrettyName);
            this.CancelModes();
            return true;
        }

        /// <summary>
        /// Fills the categories drop-down once. The sorted category list is cached in the router's
        /// Tag, and while it is set, later updates leave the menu as built. Execution does nothing.
        /// </summary>
        protected bool OnMenuShapesCategoriesCommand(CommandContext cc)
        {
             if (cc.InUpdate)
            {
                cc.Enabled = true;
                if (cc.Command.Router.Tag == null)
                {
                    StringList categories = Shape.CollectShapeCategories();
                    categories.Sort();
                    cc.Command.Router.Tag = categories;
                    ToolStripDropDown popup = cc.GetDropDown();
                    popup.Items.Clear();
                    foreach (string category in categories)
                    {
                        new MenuShapesInCategoryCommand(category).AddTo(this, popup);
                    }
                }
                return true;
            }
            return true;
        }
        #endregion
    }
}
