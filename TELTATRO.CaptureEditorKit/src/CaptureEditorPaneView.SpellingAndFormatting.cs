/*
 * Runs spell checking, drag-and-drop feedback, hyperlink and capture context commands,
 * drawing-size layout and text and color formatting for the capture editor pane. Spell checking
 * fills each text shape's SpellErrors list, and the navigation methods then open the inline editor
 * on the first error found, part by part. Drag feedback keeps the drop target node and side in
 * mDropNode and mDropWhere and repaints the affected shapes. ComputeDrawingSize derives the canvas
 * size, the image position and the scroll extent from the image, border, padding, shadow and
 * shapes. The command handlers share one pattern: during an update pass they set Enabled, Checked
 * or Value and return true; otherwise they run an operation on the selection.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Xml;
using TELTATRO.AppKit;
using TELTATRO.CaptureCompilerKit;
using TELTATRO.CaptureControllerKit;
using TELTATRO.CaptureEditorApi;
using TELTATRO.CommonDialogsKit;
using TELTATRO.ControlsKit;
using TELTATRO.CoreKit;
using TELTATRO.ImageViewerKit;
using TELTATRO.MoviePlayerKit;
using TELTATRO.SpellCheckKit;
using TELTATRO.XmlFormatKit;
using TELTATRO.XmlKit;

namespace TELTATRO.CaptureEditorKit
{
    public partial class CaptureEditorPaneView : PaneView, IShapeView, IDialogService, ISpellCheckable, IFindAndReplaceable,
        ICaptureEditorView, IEditorClosedEventSink, IResponder, IPasteboardOwner, IOperationOriginator,
        IDrawContextRenderable, IVariableSource, IConditionTagProvider, IGradientConsumerView, ITextureConsumerView
    {
        #region Spell check/dictionaries

        /// <summary>
        /// Opens the inline editor on the first recorded error of the given shape, selecting its
        /// range, and returns that error, or null when the shape has no error list or an empty one.
        /// </summary>
        public SpellError GotoFirstSpellError(Shape shape)
        {
            SpellErrorList errs = shape.SpellErrors as SpellErrorList;
            if (errs != null && errs.Count > 0)
            {
                SpellError err = errs[0];
                StartInline(shape, err.StartPosition, err.Length);
                return err;
            }
            return null;
        }

        /// <summary>
        /// Hook for editors whose content has several spell-check parts; the default does nothing,
        /// so the view is treated as a single part.
        /// </summary>
        protected virtual void GotoFirstSpellPart()
        {
        }

        /// <summary>
        /// Advances to the next spell-check part and returns true if there is one; the default
        /// returns false, so GotoFirstSpellError makes only one pass over the shapes.
        /// </summary>
        protected virtual bool GotoNextSpellPart()
        {
            return false;
        }

        public SpellError GotoFirstSpellError()
        {
            // Ends any open edit first so its text is committed before the shapes' error lists are
            // searched.
            EndEditing();
            GotoFirstSpellPart();
            while (true)
            {
                // Shapes are searched in collection order and the first shape with a non-empty
                // error list wins; its first error is opened inline.
                foreach (Shape shape in Shapes)
                {
                    SpellErrorList errs = shape.SpellErrors as SpellErrorList;
                    if (errs != null && errs.Count > 0)
                    {
                        SpellError err = errs[0];
                        StartInline(shape, err.StartPosition, err.Length);
                        return err;
                    }
                }

                bool found = GotoNextSpellPart();
                if (!found)
                    break;

                // re-spellcheck(only did first shape previously if there were multiple conditions)
                BeginSpellCheck(false);
            }
            return null;
        }

        /// <summary>
        /// Routes an ignore-all command for the word of the current error through the command
        /// router, with this view as both source and target.
        /// </summary>
        public void AddCurrentToIgnoreList()
        {
            SpellError err = GetCurrentSpellError();
            ToolsSpellCheckIgnoreAllCommand cmd = new ToolsSpellCheckIgnoreAllCommand(err.Word);
            CommandRouter.TryInvoke(this, this, cmd);
        }

        /// <summary>
        /// Routes an add-to-dictionary command built from the current error, so the dictionary
        /// handler receives the whole error rather than just the word.
        /// </summary>
        public void AddCurrentToDictionary()
        {
            SpellError err = GetCurrentSpellError();
            ToolsSpellCheckAddToDictionaryCommand cmd = new ToolsSpellCheckAddToDictionaryCommand(err);
            CommandRouter.TryInvoke(this, this, cmd);
        }

        /// <summary>
        /// Replaces the selected error text in whichever inline editor is visible, the plain editor
        /// being tried first; if neither is visible nothing changes.
        /// </summary>
        public void ChangeCurrent(string newtext)
        {
            SpellError err = GetCurrentSpellError();
            if (mInlineEditor.Visible)
            {
                mInlineEditor.SelectedText = newtext;
                // Accepting commits the edited text to the shape before it is checked again, so
                // the new error list reflects the replacement.
                mInlineEditor.Accept(false);
                SpellCheckShape(mInlineEditor.Shape);
                // Collapsing the selection to the start keeps a later replacement from acting on
                // the old error range.
                mInlineEditor.SelectionStart = 0;
                mInlineEditor.SelectionLength = 0;
            }
            else if (mInlineRichTextEditor.Visible)
            {
                mInlineRichTextEditor.RichTextBox.SelectedText = newtext;
                mInlineRichTextEditor.Accept(false);
                SpellCheckShape(mInlineRichTextEditor.Shape);
                mInlineRichTextEditor.RichTextBox.SelectionStart = 0;
                mInlineRichTextEditor.RichTextBox.SelectionLength = 0;
            }
        }

        /// <summary>
        /// Removes the selected error text the same way ChangeCurrent replaces it, by substituting
        /// an empty string, committing and checking the shape again.
        /// </summary>
        public void DeleteCurrent()
        {
            SpellError err = GetCurrentSpellError();
            if (mInlineEditor.Visible)
            {
                mInlineEditor.SelectedText = "";
                mInlineEditor.Accept(false);
                SpellCheckShape(mInlineEditor.Shape);
                mInlineEditor.SelectionStart = 0;
                mInlineEditor.SelectionLength = 0;
            }
            else if (mInlineRichTextEditor.Visible)
            {
                mInlineRichTextEditor.RichTextBox.SelectedText = "";
                mInlineRichTextEditor.Accept(false);
                SpellCheckShape(mInlineRichTextEditor.Shape);
                mInlineRichTextEditor.RichTextBox.SelectionStart = 0;
                mInlineRichTextEditor.RichTextBox.SelectionLength = 0;
            }
        }

        /// <summary>
        /// Checks the whole view with the given auto-change and auto-ignore dictionaries and
        /// returns the first remaining error, or null when the view's language is "none" or no
        /// error is left.
        /// </summary>
        public SpellError SpellCheck(SpellDictionary autoChange, IgnoredWordsDictionary autoIgnore)
        {
            if (Language == "none")
                return null;

            GotoFirstSpellPart();
            // The auto-change dictionary and a fresh change list are stored in fields because
            // SpellCheckShape reads the dictionary and appends to the list for every shape it
            // checks.
            mAutoChangeDictionary = autoChange;
            mAutoChanges = new List<Change>();

            IgnoreWordTextChange change;
            // Each auto-ignore word not yet in IgnoredWords becomes an IgnoreWordTextChange in one
            // "Auto-change" operation, so duplicates already ignored add no change.
            Operation op = StartOperation("Auto-change");
            foreach (string word in autoIgnore.Keys)
            {
                if (!IgnoredWords.ContainsKey(word))
                {
                    change = new IgnoreWordTextChange(word);
                    op.AddChange(change);
                }
            }

            // Text corrections made by the auto-change dictionary are collected during this pass
            // and, when there are any, added to the operation manager's current operation before
            // op.Run().
            BeginSpellCheck(false);
            if (mAutoChanges.Count > 0)
                OperationManager.CurrentOperation.AddChanges(mAutoChanges);

            op.Run();

            // Navigation restarts from the first part, so the error returned is the first one in
            // the view, not the next one after the caret.
            return GotoFirstSpellError();
        }

        public void OnSpellChecked()
        {
        }

        /// <summary>
        /// Checks every shape that supports text; the dictionary manager is created on first use
        /// and then kept, so later checks share its loaded dictionaries.
        /// </summary>
        public void BeginSpellCheck(bool threaded)
        {
            if (mDictionaryManager == null)
            {
                mDictionaryManager = new SpellDictionaryManager();
            }
            foreach (Shape shape in Shapes)
            {
                if (shape.SupportsText)
                {
                    SpellCheckShape(shape);
                }
            }
        }

        /// <summary>
        /// Checks one shape's plain text and stores its errors on the shape; a text change is
        /// queued in mAutoChanges when auto-change altered the text, so that list must already
        /// exist, as SpellCheck ensures.
        /// </summary>
        protected void SpellCheckShape(Shape shape)
        {
            // A shape's own xml:lang style overrides the view language, and "none" at either level
            // skips the shape and leaves its previous errors as they were.
            string lang = shape.GetStyleProperty("xml:lang", Language);
            if (lang == "none")
                return;

            // A new checker per shape takes the shared ignored words, dictionary manager and
            // auto-change dictionary, so words ignored or added during the session apply to all
            // shapes.
            SpellChecker spell = new SpellChecker();
            spell.IgnoredWords = IgnoredWords;
            spell.DictionaryManager = mDictionaryManager;
            spell.AutoChangeDictionary = mAutoChangeDictionary;
            spell.PushLanguage(lang);
            shape.SpellChecked = true;
            SpellErrorList err = new SpellErrorList();
            string text = shape.PlainTextToEdit;
            string result = spell.SpellCheckWords(text, err);
            // The shape's previous errors are counted as removed before they are replaced by the
            // new list.
            if (shape.SpellErrors != null)
                spell.RemovedErrorCount += ((SpellErrorList) shape.SpellErrors).Count;
            // An empty list is stored as null, so callers that test for null or for a zero count
            // both skip the shape.
            if (err.Count == 0)
                err = null;
            shape.SpellErrors = err;
            // The checker returns the text with auto-changes applied; any difference is recorded
            // as a change of the innerText attribute so it can be undone with the operation.
            if (result != text)
            {
                PropertyBag pchanges = new PropertyBag();
                PropertyPath p = new PropertyPath("attribute", "innerText");
                pchanges[p] = result;
                PropertyChange change = new PropertyChange(shape, pchanges);
                mAutoChanges.Add(change);
            }
        }

        #endregion

        #region Dragged node highlighting

        /// <summary>
        /// Each tick flips mAltHotState and notifies every shape in the dragged selection so they
        /// can redraw in the alternate state, giving a blinking look while dragging.
        /// </summary>
        protected void OnDraggedNodeTimer(object sender, EventArgs e)
        {
            if (mDraggedNodeTimerSelection != null)
            {
                mAltHotState = !mAltHotState;
                foreach (Shape shape in mDraggedNodeTimerSelection)
                {
                    shape.OnDraggedNodeTimerChange();
                }
            }
        }

        /// <summary>
        /// Stops and disposes the blink timer before clearing the dragged status, so no tick can
        /// reach the shapes after they have lost it.
        /// </summary>
        protected void ResetDraggedLook(Selection sel)
        {
            if (mDraggedNodeTimer != null)
            {
                mDraggedNodeTimer.Stop();
                mDraggedNodeTimer.Dispose();
                mDraggedNodeTimer = null;
            }

            foreach (Shape shape in sel)
            {
                shape.OnLostDraggedNodeStatus();
            }
        }

        /// <summary>
        /// Only marks the shapes as dragged; it neither creates nor starts mDraggedNodeTimer.
        /// </summary>
        protected void SetDraggedLook(Selection sel)
        {
            foreach (Shape shape in sel)
            {
                shape.OnGotDraggedNodeStatus();
            }
        }

        #endregion

        #region Drag arrows

        /// <summary>
        /// Shape currently marked as the drop target; setting it invalidates and resets the old
        /// target before invalidating and marking the new one, and setting the same shape again
        /// does nothing.
        /// </summary>
        public Shape DropNode
        {
            get { return mDropNode; }
            set
            {
                if (mDropNode == value)
                    return;

                if (mDropNode != null)
                {
                    mDropNode.InvalidateForDrop();
                    ResetDropLook(mDropNode);
                }

                mDropNode = value;

                if (mDropNode != null)
                {
                    mDropNode.InvalidateForDrop();
                    SetDropLook(mDropNode);
                }
            }
        }

        /// <summary>
        /// Side of DropNode where a drop will insert, set together with the node by the
        /// SetDropArrow methods.
        /// </summary>
        public InsertWhere DropWhere
        {
            get { return mDropWhere; }
        }

        /// <summary>
        /// Clearing DropNode through the property resets the old target's look; the side then
        /// returns to the enum's default value.
        /// </summary>
        protected void ResetDropArrow()
        {
            DropNode = null;
            mDropWhere = default(InsertWhere);
        }

        /// <summary>
        /// Marks node as the drop target with the insert side After; when only the side changes on
        /// the same node the DropNode setter returns early, so the explicit InvalidateForDrop calls
        /// are what repaint the arrow.
        /// </summary>
        protected void SetDropArrowAfter(Shape node, Point mp)
        {
            if (mDropNode == node && mDropWhere == InsertWhere.After)
                return;

            if (mDropNode != null)
                mDropNode.InvalidateForDrop();

            DropNode = node;
            mDropWhere = InsertWhere.After;
            node.InvalidateForDrop();
        }

        /// <summary>
        /// Same as SetDropArrowAfter with the insert side Before.
        /// </summary>
        protected void SetDropArrowBefore(Shape node, Point mp)
        {
            if (mDropNode == node && mDropWhere == InsertWhere.Before)
                return;

            if (mDropNode != null)
                mDropNode.InvalidateForDrop();

            DropNode = node;
            mDropWhere = InsertWhere.Before;
            node.InvalidateForDrop();
        }

        #endregion

        #region Alt text link commands

        /// <summary>
        /// Edits the selected shape's alt text; the update pass fills the drop-down from the
        /// "AltTextList" registry list and shows the shape's current alt attribute.
        /// </summary>
        protected bool OnEditHyperlinkAltCommand(CommandContext cc)
        {
            if (cc.InUpdate)
            {
                cc.Enabled = true;
                cc.Checked = SelectedShape != null && Selection.CanSetAppearance;
                if (cc.LoadNewItems)
                {
                    using (Registry reg = new Registry(Registry, "AltTextList"))
                    {
                        StringList sl = reg.GetStringList();
                        cc.Items = sl;
                    }
                }

                if (SelectedShape != null)
                    cc.Value = SelectedShape.GetSourceAttributeString("alt", "");

                return true;
            }

            // The chosen text moves to the front of the recent list, which is trimmed to ten
            // entries; for example choosing "c" from [a, b, c] saves [c, a, b].
            string text = cc.Argument as string;
            using (Registry reg = new Registry(Registry, "AltTextList"))
            {
                StringList sl = reg.GetStringList();
                sl.Remove(text);
                sl.Insert(0, text);
                sl.TrimToCount(10);
                reg.SetList(sl);
            }
            RunSetShapePropertyOperation(SelectedShape, "HyperlinkAlt", text, cc.Command.OperationName);
            return true;
        }

        /// <summary>
        /// Same pattern as the alt text command, using the "Hyperlinks" registry list and the
        /// shape's Hyperlink attribute.
        /// </summary>
        protected bool OnEditHyperlinkLinkCommand(CommandContext cc)
        {
            if (cc.InUpdate)
            {
                cc.Enabled = true;
                cc.Checked = SelectedShape != null && Selection.CanSetAppearance;
                if (cc.LoadNewItems)
                {
                    using (Registry reg = new Registry(Registry, "Hyperlinks"))
                    {
                        StringList sl = reg.GetStringList();
                        cc.Items = sl;
                    }
                }

                if (SelectedShape != null)
                    cc.Value = SelectedShape.GetSourceAttributeString("Hyperlink", "");

                return true;
            }

            string text = cc.Argument as string;
            using (Registry reg = new Registry(Registry, "Hyperlinks"))
            {
                StringList sl = reg.GetStringList();
                sl.Remove(text);
                sl.Insert(0, text);
                sl.TrimToCount(10);
                reg.SetList(sl);
            }
            RunSetShapePropertyOperation(SelectedShape, "Hyperlink", text, cc.Command.OperationName);
            return true;
        }

        #endregion

        #region Context menu commands

        /// <summary>
        /// Opens a new capture editor holding the part of the image under the selected shape; it is
        /// enabled only outside capture mode, when the selection allows capturing an area and an
        /// image is loaded.
        /// </summary>
        protected bool OnFileNewCaptureSelectedShapeCommand(CommandContext cc)
        {
            if (cc.InUpdate)
            {
                cc.Enabled = mMode != MouseMode.Capture && Selection.CanCaptureArea && mImageShape != null &&
                             mImageShape.Image != null;
                return true;
            }

            // The bitmap has the size of the shape's bounding box; for bounds at (50, 30) of size
            // 100 by 80 the bitmap is 100 by 80 and the source rectangle starts at (50, 30).
            GraphicsPath gp = SelectedShape.GraphicsPath;
            RectangleF rf = gp.GetBounds();
            Rectangle r = GraphicsHelper.ToRectangle(rf);
            Bitmap bmp = new Bitmap(r.Width, r.Height);
            Rectangle rbmp = new Rectangle(0, 0, bmp.Width, bmp.Height);
            using (Graphics dc = Graphics.FromImage(bmp))
            {
                DrawContext ds = new DrawContext(dc);
                // The background is painted over the whole bitmap before clipping, so areas
                // outside a non-rectangular shape show the background rather than being left
                // empty.
                BackgroundShape.Style.DrawBackground(ds, rbmp, 0);

                using (GraphicsPath gp2 = (GraphicsPath) gp.Clone())
                {
                    // Translating a copy of the path by minus the bounds origin moves it into
                    // bitmap coordinates, so in the example it is shifted by (-50, -30) before it
                    // becomes the clip.
                    using (Matrix mat = new Matrix(1, 0, 0, 1, -rf.X, -rf.Y))
                    {
                        gp2.Transform(mat);
                        ds.IntersectClip(gp2);
                    }
                }

                if (mImageShape != null)
                    ds.DrawImage(mImageShape.ProcessedImage, rbmp, r, GraphicsUnit.Pixel);
            }

            // The bitmap is wrapped in a Capture passed through the Url's Tag, and OpenAs
            // "screencapture" tells the root editor how to open the untitled file.
            Capture capture = new Capture(bmp);
            Url url = new Url("Untitled.bmp");
            url.OpenAs = "screencapture";
            url.Tag = capture;

            CaptureEditor.RootEditor.OpenContainedEditor(url);
            return true;
        }

        /// <summary>
        /// Variable lookup hook; the default resolves no variable and returns null.
        /// </summary>
        public virtual string LookupVariable(string set, string name)
        {
            return null;
        }

        /// <summary>
        /// Splits a long variable name into its set and name parts with VariableFormatter and
        /// resolves them through LookupVariable.
        /// </summary>
        public string GetVariableValue(string longname)
        {
            string set, name;
            VariableFormatter.SplitLongVariable(longname, out set, out name);
            return LookupVariable(set, name);
        }

        public override void UpdateUI()
        {
            base.UpdateUI();
        }

        #endregion

        #region Formatting command handlers

        /// <summary>
        /// The shapes OnPaint draws itself, bottom first: those of a visible bottom layer (a master
        /// frame), of the current layer unless it is hidden, then of a visible top layer. The other
        /// layers of the collection are drawn behind and above them by the collection.
        /// </summary>
        private IEnumerable<Shape> VisibleShapes
        {
            get
            {
                for (int i = 0; i < 3; i++)
                {
                    // The layer is null for the middle pass, so the second expression picks the
                    // current collection for i == 1 and a layer's collection otherwise.
                    ICaptureEditorPaneViewLayer layer = i == 0 ? BottomLayer : i == 2 ? TopLayer : null;
                    ShapeCollection shapes = i == 1 ? (Shapes != null && !Shapes.IsHidden ? Shapes : null) : layer != null && layer.Visible ? layer.ShapesCollection : null;
                    if (shapes == null)
                        continue;
                    foreach (Shape shape in shapes)
                        yield return shape;
                }
            }
        }

        /// <summary>
        /// Background shape that is visible and paints a background, looked up in the order top
        /// layer, this view, bottom layer; null if none qualifies.
        /// </summary>
        private Shape VisibleBackgroundShape
        {
            get
            {
                if (TopLayer != null && TopLayer.Visible && TopLayer.BackgroundShape != null && TopLayer.BackgroundShape.Style.PaintsBackground)
                    return TopLayer.BackgroundShape;
                if (BackgroundShape != null && BackgroundShape.Style.PaintsBackground)
                    return BackgroundShape;
                if (BottomLayer != null && BottomLayer.Visible && BottomLayer.BackgroundShape != null && BottomLayer.BackgroundShape.Style.PaintsBackground)
                    return BottomLayer.BackgroundShape;
                return null;
            }
        }

        /// <summary>
        /// Border used for layout, taken in the order top layer, this view, bottom layer; a layer's
        /// image shape is preferred over its background shape, and a style counts only if its left
        /// border is set.
        /// </summary>
        private Border VisibleComputedBorder
        {
            get
            {
                if (TopLayer != null && TopLayer.Visible)
                {
                    Shape bgshp = TopLayer.ImageShape ?? TopLayer.BackgroundShape;
                    if (bgshp != null && bgshp.Style.ComputedBorder.Left != null)
                        return bgshp.Style.ComputedBorder;
                }
                if (BackgroundShape != null && BackgroundShape.Style.ComputedBorder.Left != null)
                    return BackgroundShape.Style.ComputedBorder;
                if (BottomLayer != null && BottomLayer.Visible)
                {
                    Shape bgshp = BottomLayer.ImageShape ?? BottomLayer.BackgroundShape;
                    if (bgshp != null && bgshp.Style.ComputedBorder.Left != null)
                        return bgshp.Style.ComputedBorder;
                }
                return null;
            }
        }

        /// <summary>
        /// Padding of the view's background shape, or zero padding when there is none.
        /// </summary>
        protected Padding GetPadding()
        {
            if (BackgroundShape != null)
                return BackgroundShape.Style.Padding;
            return new Padding();
        }

        /// <summary>
        /// Gives the current shapes and both layer collections the same container rectangle so
        /// shapes on every layer are laid out in one coordinate space.
        /// </summary>
        private void UpdateShapesContainerRectangle(int x, int y, int w, int h)
        {
            Rectangle r = new Rectangle(x, y, w, h);
            Shapes.ContainerRectangle = r;
            if (TopLayer != null)
                TopLayer.ShapesCollection.ContainerRectangle = r;
            if (BottomLayer != null)
                BottomLayer.ShapesCollection.ContainerRectangle = r;
        }

        protected void ComputeDrawingSize()
        {
            ComputeDrawingSize(false);
        }

        /// <summary>
        /// Derives mDrawingSize, mImagePosition and the shapes' container rectangle, and updates
        /// AutoScrollMinSize when the position or size changed or the caller forces it.
        /// </summary>
        protected void ComputeDrawingSize(bool forceAutoScrollMinSizeUpdate)
        {
            Size oldSize = mDrawingSize;
            Point oldPos = mImagePosition;
            Size imgSize = Size.Empty;
            Size cbSize = Size.Empty;
            Point imgDiff = Point.Empty;
            Point shadowShift = Point.Empty;
            // Only the left border width is read and it is used for all four sides.
            int borderWidth = (VisibleComputedBorder != null && VisibleComputedBorder.Left != null) ? (int) VisibleComputedBorder.Left.Width : 0;
            // With an image shape and no mBackgroundShape the image size drives the layout; for a
            // 400 by 300 image and a border of 2 the content box is 404 by 304.
            if (mImageShape != null && mBackgroundShape == null)
            {
                imgSize.Width = mImageShape.ProcessedImage.Width;
                imgSize.Height = mImageShape.ProcessedImage.Height;
                cbSize.Width = borderWidth + imgSize.Width + borderWidth;
                cbSize.Height = borderWidth + imgSize.Height + borderWidth;

                // Compute minimum size
                Size minSize = new Size(BackgroundShape.GetSourceAttributeInt("MinWidth", cbSize.Width),
                                        BackgroundShape.GetSourceAttributeInt("MinHeight", cbSize.Height));

                // A larger MinWidth centers the image; with MinWidth 500 and a box width of 404,
                // imgDiff.X is (500 - 404) / 2 = 48 and the width becomes 500.
                if (minSize.Width > cbSize.Width)
                {
                    imgDiff.X = (minSize.Width - cbSize.Width) / 2;
                    cbSize.Width = minSize.Width;
                }

                if (minSize.Height > cbSize.Height)
                {
                    imgDiff.Y = (minSize.Height - cbSize.Height) / 2;
                    cbSize.Height = minSize.Height;
                }

                // A shadow adds space only when its offset exceeds the centering margin; a
                // negative offset also shifts the content by that amount, so with no margin and
                // ShadowDX -5 the width grows by 5 and the image moves 5 right.
                if (BackgroundShape.Style.EnableShadow)
                {
                    int dx = BackgroundShape.Style.ShadowDX;
                    int dy = BackgroundShape.Style.ShadowDY;
                    if (Math.Abs(dx) > imgDiff.X)
                    {
                        if (dx < 0)
                        {
                            dx = -dx;
                            shadowShift.X = dx;
                        }
                        cbSize.Width += dx;
                    }
                    if (Math.Abs(dy) > imgDiff.Y)
                    {
                        if (dy < 0)
                        {
                            dy = -dy;
                            shadowShift.Y = dy;
                        }
                        cbSize.Height += dy;
                    }
                }
            }
            else
            {
                // Without an image shape, the stored image size and the minimum attributes are
                // used, and a size of zero in both directions falls back to 600 by 600.
                imgSize.Width = Math.Max(mImageSize.Width, BackgroundShape.GetSourceAttributeInt("MinWidth", 0));
                imgSize.Height = Math.Max(mImageSize.Height, BackgroundShape.GetSourceAttributeInt("MinHeight", 0));
                if (imgSize == Size.Empty)
                    imgSize = new Size(600, 600);
                cbSize.Width = borderWidth + imgSize.Width + borderWidth;
                cbSize.Height = borderWidth + imgSize.Height + borderWidth;
            }

            Padding padding = GetPadding();
            cbSize.Width += padding.Left;
            cbSize.Width += padding.Right;
            cbSize.Height += padding.Top;
            cbSize.Height += padding.Bottom;

            // Grow the drawing size if the image does not fit
            int szt = 0, szl = 0, szb = 0, szr = 0;
            // When auto-grow is on, the area covered by the shapes is compared with the content
            // box and each overflowing side grows by the overflow plus 10 pixels; left and top
            // grow only while an image shape exists.
            if (Settings.AllowAutoGrowImageSize)
            {
                RectangleF imgbounds = ComputeCoveredRectangle(new Rectangle(0, 0, imgSize.Width, imgSize.Height));
                // posx and posy are where the image origin sits inside the content box, so shape
                // bounds in image coordinates are shifted by them before testing overflow.
                int posx = borderWidth + imgDiff.X + shadowShift.X + padding.Left;
                int posy = borderWidth + imgDiff.Y + shadowShift.Y + padding.Top;

                if (ImageShape != null)
                {
                    if (imgbounds.X + posx < 0)
                    {
                        szl = (int) (-imgbounds.X - posx);
                        szl += 10;
                    }
                    if (imgbounds.Y + posy < 0)
                    {
                        szt = (int) (-imgbounds.Y - posy);
                        szt += 10;
                    }
                }

                // For example a right edge at 520 with posx 2 in a 404 wide box gives szr = 520 +
                // 2 - 404 + 10 = 128.
                if (imgbounds.Right + posx > cbSize.Width)
                {
                    szr = (int) (imgbounds.Right + posx - cbSize.Width);
                    szr += 10;
                }
                if (imgbounds.Bottom + posy > cbSize.Height)
                {
                    szb = (int) (imgbounds.Bottom + posy - cbSize.Height);
                    szb += 10;
                }
            }

            // The image position adds the left and top growth and mImageOffset to the border,
            // centering, shadow and padding offsets.
            mImagePosition.X = szl + mImageOffset.X + borderWidth + imgDiff.X + shadowShift.X + padding.Left;
            mImagePosition.Y = szt + mImageOffset.Y + borderWidth + imgDiff.Y + shadowShift.Y + padding.Top;
            mDrawingSize.Width = szl + szr + cbSize.Width;
            mDrawingSize.Height = szt + szb + cbSize.Height;

            UpdateShapesContainerRectangle(imgDiff.X + szl, imgDiff.Y + szt, imgSize.Width + imgDiff.X + szr,
                                           imgSize.Height + imgDiff.Y + szb);

            if (forceAutoScrollMinSizeUpdate || !oldPos.Equals(mImagePosition) || !mDrawingSize.Equals(oldSize))
            {
                int imgPosX = mImagePosition.X;
                int imgPosY = mImagePosition.Y;
                // The scroll extent counts the image position twice, leaving the same margin after
                // the drawing as before it, then applies the zoom; position 12, width 424 and
                // scale 1.5 give ceil((24 + 424) * 1.5) = 672.
                int scrollMinWidth = (int) Math.Ceiling((imgPosX*2 + mDrawingSize.Width)*mScale);
                int scrollMinHeight = (int) Math.Ceiling((imgPosY*2 + mDrawingSize.Height)*mScale);
                AutoScrollMinSize = new Size(scrollMinWidth, scrollMinHeight);
            }
        }

        /// <summary>
        /// Toggles bold on the selection; returning false when read-only leaves the command
        /// unhandled in both the update and the run pass.
        /// </summary>
        protected bool OnFormatTextBoldCommand(CommandContext cc)
        {
            if (ReadOnly)
                return false;

            if (cc.InUpdate)
            {
                // Font commands are disabled while the selected shape's RTF has local formatting;
                // the unformat command is enabled in that case instead.
                cc.Enabled = !Selection.IsEmpty && Selection.SupportsText && !SelectedShape.RtfHasLocalFormatting;
                cc.Checked = Value.EqualNoCaseStringValue(Selection.FontWeight, ("bold"));
                return true;
            }

            // Checked holds the state shown when the command was invoked, so a bold selection is
            // set to normal and anything else to bold.
            if (cc.Checked)
            {
                RunShapeSelectionFontOperation("FontWeight", "normal", cc.Command.OperationName);
            }
            else
            {
                RunShapeSelectionFontOperation("FontWeight", "bold", cc.Command.OperationName);
            }
            return true;
        }

        /// <summary>
        /// Replaces the RTF of each selected shape that has any with its stripped plain text, all
        /// inside one operation; shapes without RTF are left as they are.
        /// </summary>
        protected bool OnFormatTextUnformatCommand(CommandContext cc)
        {
            if (ReadOnly)
                return false;

            if (cc.InUpdate)
            {
                cc.Enabled = !Selection.IsEmpty && SelectedShape.RtfHasLocalFormatting && Selection.SupportsText;
                return true;
            }

            Operation op = StartOperation(cc.Command.OperationName);
            foreach (Shape shape in Selection)
            {
                if (shape.HasRtf)
                {
                    string text = CustomRichTextBox.StripRtf(shape.Rtf);
                    RunSetShapePropertyOperation(shape, "innerRawText", text, null);
                }
            }
            op.Run();
            return true;
        }

        /// <summary>
        /// Toggles underline the same way bold is toggled, writing "true" or "false" as the
        /// Underline value.
        /// </summary>
        protected bool OnFormatTextUnderlineCommand(CommandContext cc)
        {
            if (ReadOnly)
                return false;

            if (cc.InUpdate)
            {
                cc.Enabled = !Selection.IsEmpty && Selection.SupportsText && !SelectedShape.RtfHasLocalFormatting;
                cc.Checked = Value.GetBooleanValue(Selection.Underline, false);
                return true;
            }

            if (cc.Checked)
            {
                RunShapeSelectionFontOperation("Underline", "false", cc.Command.OperationName);
            }
            else
            {
                RunShapeSelectionFontOperation("Underline", "true", cc.Command.OperationName);
            }
            return true;
        }

        /// <summary>
        /// Sets the font family from the command argument, which may be a WPF TextBlock whose Text
        /// is the family name or a plain string.
        /// </summary>
        protected bool OnFormatTextFontFamilyCommand(CommandContext cc)
        {
            if (ReadOnly)
                return false;

            if (cc.InUpdate)
            {
                cc.Enabled = !Selection.IsEmpty && Selection.SupportsText && !SelectedShape.RtfHasLocalFormatting;
                cc.Value = Selection.FontFamily;
                return true;
            }

            string text;
            if (cc.Argument != null && cc.Argument is System.Windows.Controls.TextBlock)
            {
                text = (cc.Argument as System.Windows.Controls.TextBlock).Text;
            }
            else
            {
                text = cc.Argument as string;
            }
            RunShapeSelectionFontOperation("FontFamily", text, cc.Command.OperationName);
            return true;
        }

        /// <summary>
        /// Sets the font size from a string argument; the update pass shows the selection's current
        /// size.
        /// </summary>
        protected bool OnFormatTextFontSizeCommand(CommandContext cc)
        {
            if (ReadOnly)
                return false;

            if (cc.InUpdate)
            {
                cc.Enabled = !Selection.IsEmpty && Selection.SupportsText && !SelectedShape.RtfHasLocalFormatting;
                cc.Value = Selection.FontSize;
                return true;
            }

            string text = cc.Argument as string;
            RunShapeSelectionFontOperation("FontSize", text, cc.Command.OperationName);
            return true;
        }

        /// <summary>
        /// Toggles italic through the FontStyle value, switching between "italic" and "normal".
        /// </summary>
        protected bool OnFormatTextItalicCommand(CommandContext cc)
        {
            if (ReadOnly)
                return false;

            if (cc.InUpdate)
            {
                cc.Enabled = !Selection.IsEmpty && Selection.SupportsText && !SelectedShape.RtfHasLocalFormatting;
                cc.Checked = Value.EqualNoCaseStringValue(Selection.FontStyle, ("italic"));
                return true;
            }

            if (cc.Checked)
            {
                RunShapeSelectionFontOperation("FontStyle", "normal", cc.Command.OperationName);
            }
            else
            {
                RunShapeSelectionFontOperation("FontStyle", "italic", cc.Command.OperationName);
            }
            return true;
        }

        /// <summary>
        /// Sets the background color from an HTML color string; a non-null color is also saved as
        /// the default back color and as the last used color.
        /// </summary>
        protected bool OnFormatBackColorCommand(CommandContext cc)
        {
            if (ReadOnly)
                return false;

            if (cc.InUpdate)
            {
                cc.Enabled = !Selection.IsEmpty && Selection.CanSetAppearance;
                cc.Value = Selection.BackgroundColor;
                return true;
            }

            string htmlcolor = cc.Argument as string;
            if (htmlcolor != null)
            {
                Registry.Shared.Set("Default/BackColor", htmlcolor);
                Registry.SharedTorbeTra.Set("Default/LastColor", htmlcolor);
            }
            RunShapeSelectionOperation("BackgroundColor", htmlcolor, cc.Command.OperationName);
            return true;
        }

        /// <summary>
        /// Lets the user pick a color in a dialog; cancelling marks the command as aborted and
        /// still returns true, so the command counts as handled but nothing changes.
        /// </summary>
        protected bool OnFormatPickBackColorCommand(CommandContext cc)
        {
            if (ReadOnly)
                return false;

            if (cc.InUpdate)
            {
                cc.Enabled = !Selection.IsEmpty && Selection.CanSetAppearance;
                return true;
            }

            using (PickColorDialog dlg = new PickColorDialog())
            {
                DialogResult result = dlg.Run(this);
                if (result == DialogResult.Cancel)
                {
                    cc.Aborted = true;
                    return true;
                }

                // Only the default back color is stored here, not the last used color.
                string s = Dialog.FormatHtmlColor(dlg.Color);
                Registry.Shared.Set("Default/BackColor", s);
                RunShapeSelectionOperation("BackgroundColor", s, cc.Command.OperationName);
            }

            return true;
        }

        /// <summary>
        /// Same as the pick dialog, but the color is sampled from the screen with a dropper form.
        /// </summary>
        protected bool OnFormatPickScreenBackColorCommand(CommandContext cc)
        {
            if (ReadOnly)
                return false;

            if (cc.InUpdate)
            {
                cc.Enabled = !Selection.IsEmpty && Selection.CanSetAppearance;
                return true;
            }

            using (ColorDropperForm form = new ColorDropperForm())
            {
                DialogResult result = form.Run();
                if (result == DialogResult.Cancel)
                {
                    cc.Aborted = true;
                    return true;
                }

                string s = Dialog.FormatHtmlColor(form.Color);
                Registry.Shared.Set("Default/BackColor", s);
                RunShapeSelectionOperation("BackgroundColor", s, cc.Command.OperationName);
            }

            return true;
        }

        /// <summary>
        /// Sets the background color from a selection list; the argument's string form is saved as
        /// the default and last color when it is not null.
        /// </summary>
        protected bool OnFormatSelectBackColorCommand(CommandContext cc)
        {
            if (ReadOnly)
                return false;

            if (cc.InUpdate)
            {
                cc.Enabled = !Selection.IsEmpty && Selection.CanSetAppearance;
                cc.Value = Selection.BackgroundColor;
                return true;
            }

            if (cc.Argument != null)
            {
                Registry.Shared.Set("Default/BackColor", cc.Argument.ToString());
                Registry.SharedTorbeTra.Set("Default/LastColor", cc.Argument.ToString());
            }
            RunShapeSelectionOperation("BackgroundColor", cc.Argument as string, cc.Command.OperationName);
            return true;
        }

        /// <summary>
        /// The UI shows transparency as a whole percent while the selection stores a fraction, so
        /// 0.35 is shown as 35 and an argument of 35 is stored as 0.35.
        /// </summary>
        protected bool OnFormatTransparencyCommand(CommandContext cc)
        {
            if (ReadOnly)
                return false;

            if (cc.InUpdate)
            {
                cc.Enabled = !Selection.IsEmpty && SelectedShape.SupportsTransparency && Selection.CanSetAppearance;
                cc.Value =
                    (int) Math.Round((Value.GetFloatValue(Selection.Transparency, 0) * 100));
                return true;
            }

            // A missing or non-numeric argument reads as 0, which sets full opacity and also saves
            // 0 as the default transparency.
            int x = Value.GetIntValue(cc.Argument, 0);
            float t = (float) (x/(double) 100);
            Registry.Shared.Set("Default/Transparency", t);
            RunShapeSelectionOperation("Transparency", t.ToString(), cc.Command.OperationName);
            return true;
        }

        /// <summary>
        /// Sets the selection's background color to null, clearing the color the shapes had set.
        /// </summary>
        protected bool OnFormatUseDefaultBackColorCommand(CommandContext cc)
        {
            if (ReadOnly)
                return false;

            if (cc.InUpdate)
            {
                cc.Enabled = !Selection.IsEmpty && Selection.CanSetAppearance;
                return true;
            }

            RunShapeSelectionOperation("BackgroundColor", null, cc.Command.OperationName);
            return true;
        }

        #endregion
    }
}
