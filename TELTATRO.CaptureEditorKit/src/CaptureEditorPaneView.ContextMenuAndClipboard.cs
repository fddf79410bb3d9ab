/*
 * Gives the capture editor pane its condition-tag lookups, context menus, hover tooltips,
 * spell-check commands, texture fill, printing and clipboard cut, copy and paste. Each
 * On...Command handler runs in two passes: when cc.InUpdate is set it only fills in Enabled or
 * Checked and returns, and otherwise it does the work, usually by starting an Operation, adding
 * changes to it and running it. Copy declares formats on the shared Pasteboard, and paste reads
 * either shape XML in ClipboardFormat or a bare "image". A pending CutSelection turns the next
 * paste into a move of that shape. Printing is split across OnBeginPrint, which tiles the drawing
 * into mPagesToPrint, and OnPrintPage, which takes those tiles in order unless ScaleToPage puts
 * the whole drawing on one page.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Printing;
using System.Drawing.Imaging;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using TELTATRO.AppKit;
using TELTATRO.CaptureEditorApi;
using TELTATRO.CommonDialogsKit;
using TELTATRO.ControlsKit;
using TELTATRO.CoreKit;
using TELTATRO.ImageViewerKit;
using TELTATRO.MoviePlayerKit;
using TELTATRO.SpellCheckKit;
using TELTATRO.XmlKit;
using Diagnostics = System.Diagnostics.Debug;
using Windows = System.Windows;


namespace TELTATRO.CaptureEditorKit {
    public partial class CaptureEditorPaneView : PaneView, IShapeView, IDialogService, ISpellCheckable, IFindAndReplaceable,
        ICaptureEditorView,IEditorClosedEventSink,IConditionTagProvider,IGradientConsumerView,ITextureConsumerView {

        /// <summary>
        /// Names from the pane's own tag set file come first, then those from each linked project
        /// file; AddUnique keeps a single entry when several files give the same long name.
        /// </summary>
        public StringList GetConditionTags ( ) {
            StringList res = new StringList ();
            res.AddUnique (ConditionTagSetFile.CollectLongNames ( ));
            foreach (ConditionTagSetFile tsf in LinkedProjectConditionTagSetFiles) {
                res.AddUnique (tsf.CollectLongNames ( ));
            }
            return (res);
        }

        public Color GetConditionTagBackgroundColor (string longname) {
            string colname = null;
            string defcol = "White";
            string fname = null;
            string query = null;
            // The long name is split into a file part and a query. A null query gives the default
            // white, "File" means the pane's own tag set, and any other file part is matched
            // against the Name of the linked files.
            XmlKit.ConditionTagSetFile.SplitLongConditionTag (longname, ref fname, ref query);
            if (query == null)
                colname = defcol;
            else if (fname == "File") {
                colname = ConditionTagSetFile.LookupBackgroundColor (query, defcol);
            }
            else {
                foreach (ConditionTagSetFile tsf in LinkedProjectConditionTagSetFiles) {
                    if (fname == tsf.Name) {
                        colname = tsf.LookupBackgroundColor (query, defcol);
                        break;
                    }
                }
            }
            // If no linked file has a matching name, colname is still null when it reaches
            // ParseColor, which is given White as its fallback.
            return (Dialog.ParseColor (colname, Color.White));
        }

        /// <summary>
        /// Returns false for every tag name; the argument is not read.
        /// </summary>
        public bool GetConditionTagDefaultState (string longname) {
            return (false);
        }

        /// <summary>
        /// When read-only this returns false in both passes. In the update pass the item is enabled
        /// only for a non-empty selection whose path properties can be edited, and it is checked
        /// from the current EnableShadow value, which defaults to false.
        /// </summary>
        protected bool OnFormatEnableShadowCommand (CommandContext cc) {
            if (ReadOnly)
                return (false);
            if (cc.InUpdate) {
                cc.Enabled = !Selection.IsEmpty && Selection.CanEditPathProperties;
                cc.Checked = Value.GetBooleanValue (Selection.EnableShadow, false);
                return (true);
            }
            string svalue;
            // The new value is the opposite of the current check mark. It is saved as the shared
            // default for new shapes and applied to the selection.
            svalue = (!cc.Checked).ToString ( );
            if (svalue != null)
                Registry.Shared.Set ("Default/EnableShadow", svalue);
            RunShapeSelectionOperation ("EnableShadow", svalue, cc.Command.OperationName);
            return (true);
        }

        protected void BuildContextMenu ( ) {
            // A new strip is built each time, so the items always match the selection state at
            // that moment.
            ContextMenuStrip = Command.NewContextMenuStrip (this);
            BuildContextMenu (ContextMenuStrip);
        }

        protected virtual void BuildContextMenu (ContextMenuStrip menu) {
            // The order of these checks matters. A deletable anchor knobbie that is also the
            // selected shape's selected knobbie gets the point menu even though a shape is
            // selected. After that, one shape gives the single-object menu and several give the
            // multiple-object menu. A null or empty selection falls through to the image menu.
            if (mAnchorKnobbie != null && SelectedShape != null
                && SelectedShape.SelectedKnobbieObject == mAnchorKnobbie && mAnchorKnobbie.CanDelete)
                BuildKnobbieContextMenu (menu);
            else if (mSelection != null && mSelection.Count == 1)
                BuildSingleObjectContextMenu (menu);
            else if (mSelection != null && mSelection.Count > 1)
                BuildMultipleObjectsContextMenu (menu);
            else
                BuildImageContextMenu (menu);
        }

        protected virtual void BuildImageContextMenu (ContextMenuStrip menu) {
            new EditCopyCommand ( ).AddTo (this, menu);
            new EditPasteCommand ( ).AddTo (this, menu);
            new EditSelectAllCommand ( ).AddTo (this, menu);
            Command.AddSeparatorTo (menu);
            new EditToggleHandModeCommand ( ).AddTo (this, menu);
            new EditNewCursorCommand ( ).AddTo (this, menu);
            new EditNewRectangleTextCommand ( ).AddTo (this, menu);
            new EditNewBubbleCommand ( ).AddTo (this, menu);
            new EditNewArrowCommand ( ).AddTo (this, menu);
            new EditNewRectangleCommand ( ).AddTo (this, menu);
            new EditNewLoopCommand ( ).AddTo (this, menu);
            new EditNewPolylineCommand ( ).AddTo (this, menu);
            new EditNewPolygonCommand ( ).AddTo (this, menu);
            new EditNewOvalCommand ( ).AddTo (this, menu);
            Command.AddSeparatorTo (menu);
            new ViewToggleShowConditionsCommand ( ).AddTo (this, menu);
            new ViewTogglePreviewConditionsCommand ( ).AddTo (this, menu);
            Command.AddSeparatorTo (menu);
            new ViewShowGridCommand ( ).AddTo (this, menu);
            new ViewEditGridCommand ( ).AddTo (this, menu);
            new ViewEnableGridCommand ( ).AddTo (this, menu);
            Command.AddSeparatorTo (menu);

            // File Properties is offered only when the editor is not running as a component, and
            // it uses the command's alternate title in this menu.
            if (CaptureEditor.IsComponent == false) {
                FilePropertiesCommand cmd = new FilePropertiesCommand ();
                cmd.Caption = cmd.AlternateMenuTitle;
                cmd.AddTo (this, menu);
            }
        }

        /// <summary>
        /// Unlike the single-object menu, this one offers Align and Make Group and leaves out
        /// Order, Ungroup and the look and style commands.
        /// </summary>
        protected virtual void BuildMultipleObjectsContextMenu (ContextMenuStrip menu) {
            new EditCutCommand ( ).AddTo (this, menu);
            new EditCopyCommand ( ).AddTo (this, menu);
            new EditPasteCommand ( ).AddTo (this, menu);
            new EditDeleteCommand ( ).AddTo (this, menu);
            Command.AddSeparatorTo (menu);
            new EditSelectAllCommand ( ).AddTo (this, menu);
            Command.AddSeparatorTo (menu);
            new MenuAlignCommand ( ).AddTo (this, menu);
            new MenuCenterCommand ( ).AddTo (this, menu);
            new MenuRotateCommand ( ).AddTo (this, menu);
            Command.AddSeparatorTo (menu);
            new EditShapeMakeGroupCommand ( ).AddTo (this, menu);
            Command.AddSeparatorTo (menu);
            new EditPropertiesCommand ( ).AddTo (this, menu);
        }

        protected virtual void BuildSingleObjectContextMenu (ContextMenuStrip menu) {
            new EditCutCommand ( ).AddTo (this, menu);
            new EditCopyCommand ( ).AddTo (this, menu);
            new EditPasteCommand ( ).AddTo (this, menu);
            new EditDeleteCommand ( ).AddTo (this, menu);
            Command.AddSeparatorTo (menu);
            new EditSelectAllCommand ( ).AddTo (this, menu);
            Command.AddSeparatorTo (menu);
            new MenuOrderCommand ( ).AddTo (this, menu);
            new MenuCenterCommand ( ).AddTo (this, menu);
            new MenuRotateCommand ( ).AddTo (this, menu);
            Command.AddSeparatorTo (menu);
            new EditShapeUngroupCommand ( ).AddTo (this, menu);
            new EditAddToPaletteCommand ( ).AddTo (this, menu);
            // A new capture can be made from the selected shape only when the pane has an
            // ImageShape.
            if (ImageShape != null)
                new FileNewCaptureSelectedShapeCommand ( ).AddTo (this, menu);
            Command.AddSeparatorTo (menu);
            new EditShapeUseDefaultLookCommand ( ).AddTo (this, menu);
            new EditShapeSetDefaultLookCommand ( ).AddTo (this, menu);
            new EditShapeMakeAllLookTheSameCommand ( ).AddTo (this, menu);
            new EditShapePickStyleCommand ( ).AddTo (this, menu);
            Command.AddSeparatorTo (menu);
            new EditTextCommand ( ).AddTo (this, menu);
            Command.AddSeparatorTo (menu);
            new EditPropertiesCommand ( ).AddTo (this, menu);
        }

        /// <summary>
        /// Shown only when a deletable anchor point is selected (see BuildContextMenu), so both
        /// entries act on points.
        /// </summary>
        protected virtual void BuildKnobbieContextMenu (ContextMenuStrip menu) {
            new EditDeletePointCommand ( ).AddTo (this, menu);
            new EditDeleteExtraPointsCommand ( ).AddTo (this, menu);
        }

        /// <summary>
        /// Returns null when no shape is under the mouse. Otherwise each section that has content
        /// follows a blank line: the shape's pretty name, its known conditions, its profile, its
        /// actions and its error text.
        /// </summary>
        protected string ComputeToolTip ( ) {
            if (HotShape == null)
                return (null);
            StringBuilder sb = new StringBuilder ( );
            sb.Append (HotShape.PrettyName);
            StringList tags = GetConditionTagProvider ( ).GetConditionTags ( );
            StringList scond = HotShape.GetConditions ( );
            // Only conditions that appear both on the shape and in the provider's tag list are
            // shown, joined with ", ".
            StringList seen = tags.Intersect (scond);
            if (seen != null && seen.Count > 0) {
                sb.AppendLine ( );
                sb.AppendLine ( );
                sb.Append ("Conditions").Append (": ").Append (seen.Save (", "));
            }
            IUrl profile = HotShape.Profile;
            if (!profile.IsEmpty) {
                sb.AppendLine ( );
                sb.AppendLine ( );
                sb.Append ("Profile").Append (": ").Append (profile.NameWithoutExtension);
            }
            // The action lines are skipped for the two listed brands. Each action line is added
            // only when that source attribute exists.
            if (Branding.Name != Brand.BM && Branding.Name != Brand.HEALTH) {
                string saction = HotShape.GetSourceAttributeString ("Action", null);
                string seaction = HotShape.GetSourceAttributeString ("EndAction", null);
                string sfaction = HotShape.GetSourceAttributeString ("FailureAction", null);
                if (saction != null || seaction != null || sfaction != null) {
                    sb.AppendLine ( );
                    sb.AppendLine ( );
                    if (saction != null)
                        sb.AppendLine (String.Format ("Success Action = {0}", saction));
                    if (seaction != null)
                        sb.AppendLine (String.Format ("End Action = {0}", seaction));
                    if (sfaction != null)
                        sb.AppendLine (String.Format ("Failure Action = {0}", sfaction));
                }
            }
            if (!String.IsNullOrEmpty (HotShape.ErrorText)) {
                sb.AppendLine ( );
                sb.AppendLine ( );
                sb.Append (HotShape.ErrorText);
            }
            // TrimEnd removes the line break that AppendLine leaves after the last action line.
            // For example, "Arrow" with only Success Action "Next" becomes "Arrow", a blank line,
            // then "Success Action = Next".
            return (sb.ToString ( ).TrimEnd ( ));
        }

        protected void SetToolTip (string x) {
            // The last text is cached, so moving over the same shape does not set the tooltip
            // again.
            if (x != mLastToolTipText) {
                mToolTip.SetToolTip (this, x);
                mLastToolTipText = x;
            }
        }


        protected bool OnToolsSpellCheckIgnoredWordsDialogCommand (CommandContext cc) {
            if (cc.InUpdate) {
                cc.Enabled = !ReadOnly;
                return (true);
            }
            // The dictionary is loaded from the root's "ignoredWords" attribute, using an empty
            // string when the attribute is absent. The dialog edits that dictionary object
            // directly, and only OK records it as an undoable change, so Cancel leaves the
            // document unchanged.
            using (IgnoredWordsDialog dlg = new IgnoredWordsDialog ( )) {
                string saved = XmlNodeWrapper.GetAttributeString (Root, "ignoredWords", "");
                IgnoredWordsDictionary iwd = new IgnoredWordsDictionary (saved);
                dlg.IgnoredWordsDictionary = iwd;
                DialogResult dr = dlg.Run (this);
                if (dr == DialogResult.OK) {
                    Operation op = StartOperation (cc.Command.OperationName);
                    IgnoreWordsTextChange ch = new IgnoreWordsTextChange (iwd);
                    op.AddChange (ch);
                    op.Run ( );
                }
            }
            return (true);
        }

        public bool OnToolsSpellCheckAddToDictionaryCommand (CommandContext cc) {
            if (cc.InUpdate) {
                // Enabled only when the command argument is a SpellError. Execution casts the
                // argument the same way.
                cc.Enabled = cc.Argument is SpellError;
                cc.Checked = false;
                return (true);
            }
            SpellError serr = cc.Argument as SpellError;
            string lang = serr.Language;
            // An error without its own language falls back to the pane's Language.
            if (string.IsNullOrEmpty (lang))
                lang = Language;
            Operation op = StartOperation (cc.Command.OperationName);
            AddToDictionaryTextChange ch = new AddToDictionaryTextChange (serr.Word, lang);
            op.AddChange (ch);
            op.Run ( );
            return (true);
        }

        /// <summary>
        /// The word is enabled only if it is non-empty. It is stored as both key and value, so
        /// ignoring the same word twice overwrites one entry instead of adding another.
        /// </summary>
        public bool OnToolsSpellCheckIgnoreAllCommand (CommandContext cc) {
            string sword = cc.Argument as string;
            if (cc.InUpdate) {
                cc.Enabled = !String.IsNullOrEmpty (sword);
                cc.Checked = false;
                return (true);
            }
            IgnoredWordsDictionary iwd = IgnoredWords;
            if (iwd == null)
                iwd = new IgnoredWordsDictionary ( );
            iwd[sword] = sword;
            // The in-memory dictionary is updated and assigned back before the change is recorded
            // as an operation.
            IgnoredWords = iwd;
            Operation op = StartOperation (cc.Command.OperationName);
            IgnoreWordTextChange ch = new IgnoreWordTextChange (sword);
            op.AddChange (ch);
            op.Run ( );
            return (true);
        }


        /// <summary>
        /// Texture can be applied only when the pane is editable, something is selected, and the
        /// selection can capture an area.
        /// </summary>
        public bool CanApplyTexture {
            get {
                if (ReadOnly)
                    return (false);
                if (Selection.IsEmpty)
                    return (false);
                if (!Selection.CanCaptureArea)
                    return (false);
                return (true);
            }
        }

        public void ApplyTexture (FillStyle fs) {
            ApplyTexture (fs, Selection);
        }

        /// <summary>
        /// For a file texture the image is first added to the document, and its Name attribute is
        /// then used as the texture reference. A system texture is referenced by its URL string
        /// instead.
        /// </summary>
        public void ApplyTexture (FillStyle fs, Selection sel) {
            Operation op = StartOperation ("Apply Texture");
            string name = null;
            if (fs.SystemImageUrl == null) {
                XmlNode node = RunAddImageFromFile (fs.ImageUrl, Rectangle.Empty, true);
                name = XmlNodeWrapper.GetAttributeString (node, "Name", null);
            }
            List<Shape> shapes = new List<Shape> ( );
            // Targets are chosen in this order: the given selection, then the background shape
            // when nothing was dropped on, then the drop node.
            if (sel != null)
                shapes.AddRange (sel);
            else if (mDropNode == null)
                shapes.Add (BackgroundShape);
            else
                shapes.Add (mDropNode);
            foreach (Shape s in shapes) {
                // Shapes that cannot capture an area are skipped instead of failing the whole
                // operation.
                if (!s.CanCaptureArea)
                    continue;
                PropertyBag bag = new PropertyBag ( );
                // Both texture attributes are written on every shape, with the unused one set to
                // null. Switching between a system texture and a file texture therefore leaves no
                // stale reference behind.
                if (bag["attribute", "BackgroundSystemTextureStyle"] == null)
                    bag["attribute", "BackgroundSystemTextureStyle"] = null;
                if (bag["attribute", "BackgroundTextureStyle"] == null)
                    bag["attribute", "BackgroundTextureStyle"] = null;
                if (fs.SystemImageUrl != null)
                    bag["attribute", "BackgroundSystemTextureStyle"] = fs.SystemImageUrl.ToString ( );
                else
                    bag["attribute", "BackgroundTextureStyle"] = name;
                bag["attribute", "BackgroundType"] = fs.SystemImageUrl != null ? "SystemTexture" : "Texture";
                op.AddChange (new PropertyChange (s, bag));
            }
            // All shapes change in one operation, with one PropertyChange per shape, run with UI
            // so errors reach the user.
            op.TryRunWithUI ( );
        }

        public override void OnBeginPrint (object sender, PrintEventArgs e) {
            // Scale-to-page prints a single page, so no tiles are built.
            if (CaptureEditor.ScaleToPage)
                return;
            mPagesToPrint = new List<Rectangle> ( );
            mNextPageToPrint = 0;
            Rectangle paper = CaptureEditor.GetInnerPrintPage ( );
            paper.X = 0;
            paper.Y = 0;
            // Tiles the drawing row by row with page-sized rectangles placed at the origin. For
            // example, a 1500x1000 drawing on 800x600 paper gives tiles at (0,0), (800,0), (0,600)
            // and (800,600). Rectangle is a struct, so each Add stores its own copy of p.
            for (Rectangle p = paper; p.Y < DrawingSize.Height; p.Y += paper.Height) {
                for (p.X = 0; p.X < DrawingSize.Width; p.X += paper.Width)
                    mPagesToPrint.Add (p);
            }
        }

        public override void OnPrintPage (object sender, PrintPageEventArgs e) {
            if (CaptureEditor.ScaleToPage) {
                int dw = mDrawingSize.Width;
                int dh = mDrawingSize.Height;
                int pw = e.MarginBounds.Width;
                int ph = e.MarginBounds.Height;
                // The smaller of the two ratios keeps the whole drawing inside the margins. For
                // example, a 2000x1000 drawing in a 1000x800 area gives 0.5 and 0.8, so the scale
                // is 0.5. The drawing is only shrunk, never enlarged.
                float sw = (float)pw / (float)dw;
                float sh = (float)ph / (float)dh;
                float s = Math.Min (sw, sh);
                if (s < 1.0f)
                    e.Graphics.ScaleTransform (s, s);
                DrawContext dc = new DrawContext (e.Graphics);
                dc.Printing = true;
                DrawInto (dc);
                return;
            }
            // Tiles are used in the order OnBeginPrint built them. Each call moves to the next
            // one.
            Rectangle paper = mPagesToPrint[mNextPageToPrint];
            mNextPageToPrint++;
            DrawContext xdc = new DrawContext (e.Graphics);
            xdc.Printing = true;
            // The first translation puts the origin at the margin corner, and the second shifts
            // the drawing so that this tile's top-left lands there. The clip is given in drawing
            // coordinates, so only this tile's content is painted.
            xdc.TranslateTransform (e.MarginBounds.X, e.MarginBounds.Y);
            xdc.TranslateTransform (-paper.X, -paper.Y);
            xdc.IntersectClip (paper);
            // HasMorePages stays true until the last tile has been taken.
            e.HasMorePages = mNextPageToPrint < mPagesToPrint.Count;
            DrawInto (xdc);
        }


        public virtual string ClipboardFormat {
            get {
                // Format name used both to declare shape XML on copy and to read it back on paste.
                return "CapturePalette";
            }
        }
        public Selection CutSelection {
            get {
                return mCutSelection;
            }
            set {
                // Setting the same value does nothing. Otherwise the old cut selection gets its
                // normal look back before the new one is marked, and null simply clears the mark.
                if (mCutSelection == value)
                    return;
                if (mCutSelection != null)
                    ResetCutLook (mCutSelection);
                mCutSelection = value;
                if (mCutSelection != null)
                    SetCutLook (mCutSelection);
            }
        }


        public virtual void BroadcastWillChange ( ) {
            Pasteboard.Shared.PasteboardOwnerWillChange (this);
        }

        protected void SendToClipboard ( ) {
            // The selection is cleared while "image" is declared with this pane as owner, then
            // restored.
            Selection sel = mSelection;
            SetSelection ((Selection)null);
            Pasteboard.Shared.Clear ( );
            Pasteboard.Shared.Declare (this, "image");
            SetSelection (sel);
        }

        protected virtual void CopyTo (Pasteboard pboard) {
            pboard.Clear ( );
            // With Control held and a shape that has a Url, only the drag-file format is declared.
            // Otherwise both the image and the shape's own format are declared. SelectedShape is
            // read without a null check, so a selection is expected.
            if ((ModifierKeys & Keys.Control) == Keys.Control && SelectedShape.Url != null) {
                pboard.Declare (this, SelectedShape.DragFileClipboardFormat);
                return;
            }
            pboard.Declare (this, "image");
            pboard.Declare (this, SelectedShape.ClipboardFormat);
        }

        protected virtual void Cut ( ) {
            // Copying must come before Delete, which removes the selected shapes.
            CopyTo (Pasteboard.Shared);
            Delete ( );
        }

        protected virtual void Delete ( ) {
            Delete (Selection);
        }

        internal void Delete (Selection selection) {
            Operation op = StartOperation ("Delete");
            // The loop works on a copy of the selection because removing shapes can change it.
            // Each removal goes into one operation, and any contained editor tagged with that
            // shape is closed.
            Selection sum = selection.Duplicate ( );
            foreach (Shape s in sum) {
                op.AddChange (CreateRemoveShapesChange (s));
                RootEditor.CloseContainedEditorWithTag (s);
            }
            op.Run ( );
        }

        protected void MoveDraggedNodeWithUI ( ) {
            // A failure is reported to the user instead of being thrown, and the UI is refreshed
            // only after a successful move.
            try {
                MoveNode (mDraggedSelection, mDroppedNode, mDropWhere);
                CommandRouter.UpdateUI (this);
            } catch (Exception ex) {
                new UserAssistent ( ).ReportException (ex.Message);
            }
        }

        protected void MoveNode (Selection sel, Shape target, InsertWhere where) {
            Operation op = StartOperation ("Move");
            // Only the selection's primary shape is moved, relative to the target.
            op.AddChange (new MoveCaptureEditorChange (sel.PrimaryShape, target, where));
            op.Run ( );
        }

        protected virtual void Paste (InsertWhere where) {
            // A pending cut takes priority over the pasteboard, so the cut shape is moved instead
            // of a copy being inserted.
            if (CutSelection != null)
                PasteCutNode (where);
            else
                PasteFromPasteboard (where);
        }

        protected void PasteCutNode (InsertWhere where) {
            Selection cutsel = CutSelection;
            // Clearing CutSelection first restores the shape's normal look before it is moved next
            // to the selected shape.
            CutSelection = null;
            MoveNode (cutsel, SelectedShape, where);
        }

        protected void PasteFromDraggedPasteboardWithUI (IDataObject idata) {
            string xml = (string)idata.GetData (mDropFormat);
            if (xml == null)
                throw new OperationAppKitException ("No drop data in clipboard");
            // The mouse position is converted from screen to client to shape coordinates, so the
            // drop lands under the cursor.
            Point mp = System.Windows.Forms.Control.MousePosition;
            mp = PointToClient (mp);
            mp = PointToShape (mp);
            PasteAt (xml, mp, "Drop", true);
        }

        protected void PasteAt (string xml, Point p, string pretty, bool withUI) {
            List<Shape> shapes = Parse (xml);
            // Each shape is first shifted so the top-left of its path bounds is at the origin,
            // then shifted to p. For example, bounds at (30,40) with p at (100,100) move by
            // (-30,-40) and then by (100,100). Each shape is handled separately, so several
            // dropped shapes all have their corners at p.
            foreach (Shape s in shapes) {
                s.UnloadEmbeddedResources (Collections);
                RectangleF r = s.GraphicsPath.GetBounds ( );
                PropertyBag pbX = new PropertyBag ( );
                s.Reshape (pbX, (int)-r.X, (int)-r.Y, 0, 0);
                s.ReadBag (pbX);
                PropertyBag pb = new PropertyBag ( );
                s.Reshape (pb, p.X, p.Y, 0, 0);
                s.ReadBag (pb);
            }
            Operation op = StartOperation (pretty);
            // Insertion is placed relative to mDroppedNode and mDropWhere, not the where of a
            // paste command.
            op.AddChange (CreateInsertShapesChange (shapes, mDroppedNode, mDropWhere));
            if (withUI)
                op.TryRunWithUI ( );
            else
                op.Run ( );
        }

        protected void PasteFromPasteboard (InsertWhere where) {
            List<Shape> shapes;
            string xml = (string)Pasteboard.Shared.GetData (ClipboardFormat);
            if (xml != null) {
                shapes = Parse (xml);
                int offx = 0;
                int offy = 0;
                // From the context menu, the shapes are offset together so the smallest X and Y of
                // their defining rectangles land at the last mouse-up point. For example, a
                // minimum of (20,30) and a mouse-up at (200,150) give an offset of (180,120).
                if (mPasteCommandIsFromContextMenu) {
                    if (shapes.Count > 0) {
                        double minx = shapes[0].DefiningRectangle.X;
                        double miny = shapes[0].DefiningRectangle.Y;
                        for (int i = 1; i < shapes.Count; ++i) {
                            if (minx > shapes[i].DefiningRectangle.X)
                                minx = shapes[i].DefiningRectangle.X;
                            if (miny > shapes[i].DefiningRectangle.Y)
                                miny = shapes[i].DefiningRectangle.Y;
                        }
                        offx = mLastMouseUpPoint.X - (int)Math.Round (minx);
                        offy = mLastMouseUpPoint.Y - (int)Math.Round (miny);
                    }
                }
                else if (Pasteboard.Shared.Owner == this && mCopyContext == Root) {
                    offx = offy = 5;
                }
                foreach (Shape s in shapes) {
                    PropertyBag pb = new PropertyBag ( );
                    s.UnloadEmbeddedResources (Collections);
                    s.RemoveUncopyableProperties ( );
                    s.Reshape (pb, offx, offy, 0, 0);
                    s.ReadBag (pb);
                }
            }
            else if (Pasteboard.Shared.Contains ("image")) {
                ImageShape shape = CreateImageShapeFromPasteboard ( );
                shapes = new List<Shape> (1);
                shapes.Add (shape);
            }
            else
                throw new OperationAppKitException ("No paste data in clipboard");
            Operation op = StartOperation ("Paste");
            op.AddChange (CreateInsertShapesChange (shapes, null, where));
            op.Run ( );
        }

        protected ImageShape CreateImageShapeFromPasteboard ( ) {
            byte[] buf;
            Rectangle r;
            using (Image img = Pasteboard.Shared.GetData ("image") as Image) {
                if (img == null)
                    throw new OperationAppKitException ("No paste data in clipboard");
                // The image is placed at the last mouse-up point when pasted from the context
                // menu, and otherwise at (10,10), at its own pixel size.
                if (mPasteCommandIsFromContextMenu)
                    r = new Rectangle (mLastMouseUpPoint.X, mLastMouseUpPoint.Y, img.Width, img.Height);
                else
                    r = new Rectangle (10, 10, img.Width, img.Height);
                using (MemoryStream ms = new MemoryStream ( )) {
                    // The pasted bitmap is re-encoded as PNG so the new shape's source holds PNG
                    // bytes.
                    img.Save (ms, System.Drawing.Imaging.ImageFormat.Png);
                    buf = ms.GetBuffer ( );
                }
            }
            return new ImageShape (CreateImageShapeXmlSource (r, "png", buf));
        }

        protected bool OnFileSendToClipboardCommand (CommandContext cc) {
            if (cc.InUpdate) {
                cc.Enabled = true;
                return (true);
            }
            ClearUI ( );
            SendToClipboard ( );
            return (true);
        }

        protected bool OnEditCopyCommand (CommandContext cc) {
            if (cc.InUpdate) {
                // Disabled while doodling. With nothing selected, copy is allowed and copies the
                // whole image.
                cc.Enabled = (mMode != MouseMode.Doodling) && (Selection.Count == 0 || Selection.CanCopy);
                return (true);
            }
            ClearUI ( );
            if (Selection.Count == 0)
                SendToClipboard ( );
            else {
                // Recording the root as the copy context makes a later paste in this pane shift by
                // 5 pixels. Clearing CutSelection cancels any pending move, so the next paste
                // inserts a copy.
                mCopyContext = Root;
                CopyTo (Pasteboard.Shared);
                CutSelection = null;
            }
            return (true);
        }

        protected bool OnEditCutCommand (CommandContext cc) {
            if (cc.InUpdate) {
                // Disabled while doodling or when the selection cannot be cut.
                cc.Enabled = (mMode != MouseMode.Doodling) && Selection.CanCut;
                return (true);
            }
            ClearUI ( );
            Cut ( );
            return (true);
        }
    }
}
