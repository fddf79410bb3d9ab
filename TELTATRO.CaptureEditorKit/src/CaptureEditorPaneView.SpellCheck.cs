/*
 * Supplies the spell-check side of the pane view, along with a set of formatting, ordering and
 * input handlers. Spell checking reads the document language and ignored words from the root XML
 * and finds the error under the inline editor's text selection. It then steps from error to error
 * through the current shape, the following shapes, and then further spell parts via
 * GotoNextSpellPart and BeginSpellCheck. The color commands run a Color font operation on the
 * selection and record the chosen color in the shared registry, and the depth commands write a
 * zIndex derived from the shape's child index. ApplyGradient turns a gradient file's attributes
 * into one property change per target shape, and the key and message overrides implement space-bar
 * hand scrolling, context menus and type-to-edit.
 */
using System;
using System.Globalization;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Windows.Forms;
using System.Xml;

using TELTATRO.XmlKit;
using TELTATRO.CoreKit;
using TELTATRO.AppKit;
using TELTATRO.ControlsKit;
using TELTATRO.CaptureEditorApi;
using TELTATRO.MoviePlayerKit;
using TELTATRO.SpellCheckKit;
using TELTATRO.CommonInterfacesKit;

namespace TELTATRO.CaptureEditorKit
{
    public partial class CaptureEditorPaneView
    {
        /// <summary>
        /// Read from the xml:lang attribute of mRoot's OriginalImage child; "en" is returned both
        /// when that child is absent and when it has no such attribute.
        /// </summary>
        public virtual string Language
        {
            get
            {
                XmlNode root = XmlNodeWrapper.LookupChild(mRoot, "OriginalImage");
                if (root != null)
                {
                    return XmlNodeWrapper.GetAttributeString(root, "xml:lang", "en");
                }

                return "en";
            }
        }

        /// <summary>
        /// Built lazily on the first get from the root's ignoredWords attribute, or from an empty
        /// string when it is missing. Once a dictionary is held, later changes to the attribute are
        /// not read again unless the setter assigns null.
        /// </summary>
        public IgnoredWordsDictionary IgnoredWords
        {
            get
            {
                if (mIgnoredWords == null)
                {
                    string ignore = XmlNodeWrapper.GetAttributeString(mRoot, "ignoredWords", "");
                    mIgnoredWords = new IgnoredWordsDictionary(ignore);
                }
                return mIgnoredWords; 
            }

            set { mIgnoredWords = value; }
        }

        public SpellDictionary AutoChangeDictionary
        {
            get
            {
                return mAutoChangeDictionary;
            }
            set
            {
                mAutoChangeDictionary = value;
            }
        }

        public SpellDictionaryManager DictionaryManager
        {
            get { return mDictionaryManager; }
            set { mDictionaryManager = value; }
        }

        /// <summary>
        /// The inline editor's shape wins over SelectedShape when an editor is visible, and the
        /// plain editor is checked before the rich-text one.
        /// </summary>
        public Shape GetCurrentSpellShape()
        {
            Shape shape = SelectedShape;
            if (mInlineEditor.Visible)
            {
                shape = mInlineEditor.Shape;
            }
            else if (mInlineRichTextEditor.Visible)
            {
                shape = mInlineRichTextEditor.Shape;
            }
            return shape;
        }

        /// <summary>
        /// With a non-empty text selection in a visible inline editor, the error matching that
        /// start and length is looked up. With no selection, or with no editor open, the shape's
        /// first error is used. Only the returned error has its suggestions loaded.
        /// </summary>
        public SpellError GetCurrentSpellError()
        {
            SpellError error = null;
            Shape shape = SelectedShape;
            int p = 0;
            int l = 0;

            if (mInlineEditor.Visible)
            {
                p = mInlineEditor.SelectionStart;
                l = mInlineEditor.SelectionLength;
                shape = mInlineEditor.Shape;
            }
            else if (mInlineRichTextEditor.Visible)
            {
                p = mInlineRichTextEditor.RichTextBox.SelectionStart;
                l = mInlineRichTextEditor.RichTextBox.SelectionLength;
                shape = mInlineRichTextEditor.Shape;
            }
            
            if (shape != null)
            {
                SpellErrorList flat = (SpellErrorList)shape.SpellErrors;
                // When l is above zero the result is whatever FindError returns; there is no
                // fallback to the first error.
                if (flat != null && l > 0)
                {
                    error = flat.FindError(p, l);
                }
                else if (flat != null && flat.Count > 0)
                {
                    error = flat[0];
                }
            }

            if (error != null)
            {
                error.LoadSuggestions();
            }
            return error;
        }

        /// <summary>
        /// Moves to the next error, opens it in an inline editor and returns it, or returns null
        /// when no later error remains. The search runs in three stages: the rest of the current
        /// shape's list, a restart in the shape open in an inline editor, and then the following
        /// shapes and spell parts.
        /// </summary>
        public SpellError GotoNextSpellError(bool afterChange)
        {
            #region current shape, if any
            SpellError error = GetCurrentSpellError();
            SpellError originalerror = error;

            if (error != null)
            {
                Shape shape = GetCurrentSpellShape();
                SpellErrorList errors = (SpellErrorList)shape.SpellErrors;

                if (errors != null)
                {
                    // e is -1 when the current error is not in the list, which makes e + 1 the
                    // first entry.
                    int e = errors.IndexOf(error);
                    // After a change the current shape's list is read from its start rather than
                    // by position. Example: with three errors and the current one at index 1, a
                    // plain call goes to index 2, while afterChange goes to index 0.
                    if (afterChange && errors.Count > 0)
                    {
                        error = errors[0];
                        StartInline(GetCurrentSpellShape(), error.StartPosition, error.Length);
                        return error;
                    }
                    else if (e < errors.Count - 1)
                    {
                        error = errors[e + 1];
                        StartInline(GetCurrentSpellShape(), error.StartPosition, error.Length);
                        return error;
                    }
                }
            }
            // GotoFirstSpellError on the edited shape counts as progress only when it gives a
            // different error than the one started from, or when afterChange is set.
            if (mInlineEditor.Visible)
            {
                error = GotoFirstSpellError(mInlineEditor.Shape);
                if (error != null && error != originalerror)
                {
                    return error;
                }
                else if (afterChange && error != null)
                {
                    return error;
                }
            }

            if (mInlineRichTextEditor.Visible)
            {
                error = GotoFirstSpellError(mInlineRichTextEditor.Shape);
                if (error != null && error != originalerror)
                {
                    return error;
                }
                else if (afterChange && error != null)
                {
                    return error;
                }
            }
            #endregion

            #region other shapes, if any
            // The first pass over Shapes skips every shape up to and including SelectedShape and
            // takes the first later shape with errors. If SelectedShape is null or not in Shapes,
            // passed never becomes true and the first pass finds nothing.
            bool looped = false;
            while (true)
            {
                bool passed = false;

                foreach (Shape shape in this.Shapes)
                {
                    // Once looped is true, every shape is searched from the start, because a new
                    // spell part has been begun.
                    if (!looped)
                    {
                        if (shape == SelectedShape)
                        {
                            passed = true;
                            continue;
                        }
                        else if (!passed)
                        {
                            continue;
                        }
                    }
                    SpellErrorList errors = (SpellErrorList)shape.SpellErrors;
                    if (errors != null && errors.Count > 0)
                    {
                        error = errors[0];
                        StartInline(shape, error.StartPosition, error.Length);
                        return error;
                    }
                }

                // No later shape had errors, so inline editing is closed before changing part.
                EndEditing();

                // When GotoNextSpellPart returns false the search ends with null; when it returns
                // true, BeginSpellCheck(false) runs before the shapes are scanned again.
                looped = GotoNextSpellPart();
                if (!looped)
                {
                    return null;
                }

                BeginSpellCheck(false);
            }
            #endregion
        }

        /// <summary>
        /// Sets the text color of the selection from the command argument. Like the other color
        /// commands, it returns false in both passes when the view is read-only, before the update
        /// check is reached. Its update pass also reports the selection's current color as the
        /// command value.
        /// </summary>
        protected bool OnFormatForeColorCommand(CommandContext cc)
        {
            if (ReadOnly)
            {
                return false;
            }

            if (cc.InUpdate)
            {
                cc.Enabled = !Selection.IsEmpty && Selection.SupportsText;
                cc.Value = Selection.Color;
                return true;
            }

            // Only a string argument is remembered under "Default/Color"; a missing or non-string
            // argument is still passed on, as null.
            string color = cc.Argument as string;
            if (color != null)
            {
                TELTATRO.CoreKit.Registry.Shared.Set("Default/Color", color);
            }
           
            RunShapeSelectionFontOperation("Color", color, cc.Command.OperationName);

            return true;
        }
        
        #region colors
        protected bool OnFormatPickForeColorCommand(CommandContext cc)
        {
            if (ReadOnly)
            {
                return false;
            }

            if (cc.InUpdate)
            {
                cc.Enabled = !Selection.IsEmpty && Selection.SupportsText;
                return true;
            }

            // Cancel marks the command aborted but still returns true, so the command counts as
            // handled. On OK the color is formatted as an HTML color string, remembered as
            // "Default/ForeColor" and applied.
            using (PickColorDialog dialog = new PickColorDialog())
            {
                DialogResult result = dialog.Run(this);
                if (result == DialogResult.Cancel)
                {
                    cc.Aborted = true;
                    return true;
                }

                string color = Dialog.FormatHtmlColor(dialog.Color);
                TELTATRO.CoreKit.Registry.Shared.Set("Default/ForeColor", color);
                RunShapeSelectionFontOperation("Color", color, cc.Command.OperationName);
            }

            return true;
        }

        /// <summary>
        /// Same flow as the pick command, but the color comes from a screen color dropper instead
        /// of a dialog.
        /// </summary>
        protected bool OnFormatPickScreenForeColorCommand(CommandContext cc)
        {
            if (ReadOnly)
            {
                return false;
            }

            if (cc.InUpdate)
            {
                cc.Enabled = !Selection.IsEmpty && Selection.SupportsText;
                return true;
            }

            using (ColorDropperForm dropper = new ColorDropperForm())
            {
                DialogResult result = dropper.Run();
                if (result == DialogResult.Cancel)
                {
                    cc.Aborted = true;
                    return true;
                }

                string color = Dialog.FormatHtmlColor(dropper.Color);
                TELTATRO.CoreKit.Registry.Shared.Set("Default/ForeColor", color);
                RunShapeSelectionFontOperation("Color", color, cc.Command.OperationName);
            }
            return true;
        }

        protected bool OnFormatSelectForeColorCommand(CommandContext cc)
        {
            if (ReadOnly)
            {
                return false;
            }

            if (cc.InUpdate)
            {
                cc.Enabled = !Selection.IsEmpty && Selection.SupportsText;
                cc.Value = Selection.Color;
                return true;
            }

            // The argument is remembered in two registries: as ForeColor in Registry.Shared and as
            // LastColor in Registry.SharedTorbeTra.
            if (cc.Argument != null)
            {
                TELTATRO.CoreKit.Registry.Shared.Set("Default/ForeColor", cc.Argument.ToString());
                TELTATRO.CoreKit.Registry.SharedTorbeTra.Set("Default/LastColor", cc.Argument.ToString());
            }
            RunShapeSelectionFontOperation("Color", cc.Argument as string, cc.Command.OperationName);
            return true;
        }

        /// <summary>
        /// Passes null for the Color property instead of a value.
        /// </summary>
        protected bool OnFormatUseDefaultForeColorCommand(CommandContext cc)
        {
            if (ReadOnly)
            {
                return false;
            }

            if (cc.InUpdate)
            {
                cc.Enabled = !Selection.IsEmpty && Selection.SupportsText;
                return true;
            }

            RunShapeSelectionFontOperation("Color", null, cc.Command.OperationName);

            return true;
        }
        #endregion
        #region arrange

        /// <summary>
        /// Raises the selected shape one step: its new zIndex is its current child index plus one.
        /// The command is enabled only when SelectedShape has a NextNode.
        /// </summary>
        protected bool OnEditDepthFloatCommand(CommandContext cc)
        {
            if (cc.InUpdate)
            {
                cc.Enabled =
                    (mMode == MouseMode.Standard) &&
                    Selection.CanSetAppearance &&
                    SelectedShape != null &&
                    SelectedShape.NextNode != null;

                return true;
            }

            int z = SelectedShape.ChildIndex;

            z++;

            RunSetShapePropertyOperation(SelectedShape, "zIndex", z.ToString(), cc.Command.OperationName);

            return true;
        }

        protected bool OnEditDepthFloatToTopCommand(CommandContext cc)
        {
            if (cc.InUpdate)
            {
                cc.Enabled =
                    (mMode == MouseMode.Standard) &&
                    Selection.CanSetAppearance &&
                    SelectedShape != null &&
                    SelectedShape.NextNode != null;

                return true;
            }

            // Shapes.Count lies beyond every current index; with five shapes the zIndex written is
            // "5".
            int z = Shapes.Count;

            RunSetShapePropertyOperation(SelectedShape, "zIndex", z.ToString(), cc.Command.OperationName);

            return true;
        }

        protected bool OnEditDepthSinkCommand(CommandContext cc)
        {
            if (cc.InUpdate)
            {
                cc.Enabled =
                    (mMode == MouseMode.Standard) &&
                    Selection.CanSetAppearance &&
                    SelectedShape != null &&
                    SelectedShape.PrevNode != null;
                    
                return true;
            }

            // The mirror of float: child index minus one, enabled only when SelectedShape has a
            // PrevNode.
            int z = SelectedShape.ChildIndex;

            z--;

            RunSetShapePropertyOperation(SelectedShape, "zIndex", z.ToString(), cc.Command.OperationName);

            return true;
        }

        protected bool OnEditDepthSinkToBottomCommand(CommandContext cc)
        {
            if (cc.InUpdate)
            {
                cc.Enabled =
                    (mMode == MouseMode.Standard) &&
                    Selection.CanSetAppearance &&
                    SelectedShape != null &&
                    SelectedShape.PrevNode != null;

                return true;
            }

            // A zIndex of zero sends the shape to the bottom of the stacking order.
            int z = 0;

            RunSetShapePropertyOperation(SelectedShape, "zIndex", z.ToString(), cc.Command.OperationName);

            return true;
        }

        #endregion
        /// <summary>
        /// True only when the view is editable, the selection is not empty and the selection can
        /// capture an area.
        /// </summary>
        public bool CanApplyGradient
        {
            get
            {
                if (ReadOnly)
                {
                    return false;
                }
                if (Selection.IsEmpty)
                {
                    return false;
                }
                if (!Selection.CanCaptureArea)
                {
                    return false;
                }
                return true;
            }
        }

        #region gradients
        /// <summary>
        /// Applies a gradient to mDropNode, or to the background shape when no drop node is set;
        /// the selection is not used. Each target shape that can capture an area gets one
        /// PropertyChange in a single operation. Shapes that cannot are skipped, which can leave
        /// the operation with no changes.
        /// </summary>
        public void ApplyGradient(IGradient g)
        {
            Operation op = StartOperation("Apply Gradient");

            // g must be a GradientFile; any other IGradient makes this cast throw
            // InvalidCastException.
            GradientFile gf = (GradientFile)g;
            XmlNode root = gf.Root;

            List<Shape> shapes = new List<Shape>();
            if (mDropNode == null)
            {
                shapes.Add(BackgroundShape);
            }
            else
            {
                shapes.Add(mDropNode);
            }

            foreach (Shape shape in shapes)
            {
                if (!shape.CanCaptureArea)
                {
                    continue;
                }

                // The bag first sets every gradient property name, and every Gradient-prefixed
                // attribute the shape already has, to null. Values the new gradient does not
                // supply are therefore cleared rather than kept from the old one.
                PropertyBag props = new PropertyBag();
                foreach (string name in GradientFile.ShapeProperties)
                {
                    props["attribute", name] = null;
                }
                foreach (XmlAttribute attr in shape.XmlSource.Attributes)
                {
                    if (attr.Name.StartsWith("Gradient"))
                    {
                        props["attribute", attr.Name] = null;
                    }
                }
                foreach (string name in GradientFile.ShapeProperties)
                {
                    props["attribute", name] = null;
                }
                // Values from the gradient file's root then overwrite those entries, and
                // attributes missing from the root read as null. GradientMeta attributes are
                // excluded, so they are not copied onto the shape.
                foreach (string name in GradientFile.ShapeProperties)
                {
                    props["attribute", name] = XmlNodeWrapper.GetAttributeString(root, name, null);
                }
                foreach (XmlAttribute attr in root.Attributes)
                {
                    if (attr.Name.StartsWith("Gradient") && !attr.Name.StartsWith("GradientMeta"))
                    {
                        props["attribute", attr.Name] = XmlNodeWrapper.GetAttributeString(root, attr.Name, null);
                    }
                }

                // When the file supplies no BackgroundType, the gradient file's default is used,
                // so the shape always gets one.
                if (props["attribute", "BackgroundType"] == null)
                {
                    props["attribute", "BackgroundType"] = gf.GetDefaultValue("BackgroundType");
                }

                PropertyChange change = new PropertyChange(shape, props);
                op.AddChange(change);
            }

            // TryRunWithUI executes all the collected changes together.
            op.TryRunWithUI();
        }

        protected bool OnEditApplySelectedGradientCommand(CommandContext cc)
        {
            if (cc.InUpdate)
            {
                cc.Enabled = 
                    (GradientPaletteInterchange.SelectedGradient != null) && 
                    SelectedShape != null && 
                    SelectedShape.CanCaptureArea;
                
                return true;
            }

            ApplyGradient(GradientPaletteInterchange.SelectedGradient);

            return true;
        }
        #endregion
        /// <summary>
        /// The three connector commands share one enable rule: a primary PolylinePolygonShape in a
        /// single-type selection. Each shows as checked when the selection's LineType equals its
        /// own value ignoring case, so "Straight" checks the straight command.
        /// </summary>
        protected bool OnEditConnectorSetStraightTypeCommand(CommandContext cc)
        {
            if (cc.InUpdate)
            {
                cc.Enabled =
                    Selection != null &&
                    Selection.PrimaryShape != null &&
                    Selection.PrimaryShape is PolylinePolygonShape &&
                    Selection.IsSingleType;

                cc.Checked = CoreKit.Value.EqualNoCaseStringValue(Selection.LineType, "straight");

                return true;
            }

            RunShapeSelectionOperation("LineType", "straight", cc.OperationName);

            return true;
        }

        protected bool OnEditConnectorSetCurveTypeCommand(CommandContext cc)
        {
            if (cc.InUpdate)
            {
                cc.Enabled =
                    Selection != null &&
                    Selection.PrimaryShape != null &&
                    Selection.PrimaryShape is PolylinePolygonShape &&
                    Selection.IsSingleType;

                cc.Checked = CoreKit.Value.EqualNoCaseStringValue(Selection.LineType, "curve");

                return true;
            }

            RunShapeSelectionOperation("LineType", "curve", cc.OperationName);

            return true;
        }

        protected bool OnEditConnectorSetRightAngleTypeCommand(CommandContext cc)
        {
            if (cc.InUpdate)
            {
                cc.Enabled =
                    Selection != null &&
                    Selection.PrimaryShape != null &&
                    Selection.PrimaryShape is PolylinePolygonShape &&
                    Selection.IsSingleType;

                cc.Checked = CoreKit.Value.EqualNoCaseStringValue(Selection.LineType, "right-angle");

                return true;
            }

            RunShapeSelectionOperation("LineType", "right-angle", cc.OperationName);

            return true;
        }

        /// <summary>
        /// Holding Space switches to hand scrolling and saves the previous mode. The mode test
        /// keeps key auto-repeat from doing harm: repeated KeyDown events arrive while already in
        /// HandScroll and so do not overwrite mRestoreMode with HandScroll.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Space && mMode != MouseMode.HandScroll)
            {
                mRestoreMode = mMode;
                mMode = MouseMode.HandScroll;
                SetCursor();
            }

            base.OnKeyDown(e);
        }

        /// <summary>
        /// mRestoreMode equal to HandScroll means nothing is saved. After restoring, it is reset to
        /// that value so that a second KeyUp does nothing.
        /// </summary>
        protected override void OnKeyUp(KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Space && mRestoreMode != MouseMode.HandScroll)
            {
                mMode = mRestoreMode;
                mRestoreMode = MouseMode.HandScroll;
                SetCursor();
            }

            base.OnKeyUp(e);
        }

        protected override void WndProc(ref Message m)
        {
            // The application-level filter sees each message first and consumes it when it returns
            // true.
            if (TELTATRO.AppKit.Application.Shared != null && TELTATRO.AppKit.Application.Shared.PreFilterMessage(this, ref m))
            {
                return;
            }

            // The context menu is rebuilt on each WM_CONTEXTMENU, and the message then continues
            // to the base handler. One brand suppresses context menus altogether and swallows the
            // message.
            if (m.Msg == CaptureEditorPaneView.WM_CONTEXTMENU)
            {
                if (Branding.Name == Brand.EuroRough)
                {
                    return; // no context menus
                }
                BuildContextMenu();
                ContextMenuStrip = ContextMenuStrip;
            }
            else if (m.Msg == CaptureEditorPaneView.WM_CHAR)
            {
                // WM_CHAR is never passed to base.WndProc. It is dropped when there are no shapes
                // or for control characters, and otherwise used only to start inline editing.
                if (Shapes == null)
                {
                    return;
                }

                // WParam holds the character code; the cast keeps its low 16 bits.
                char ch = (char)(int)m.WParam;
                #region only auto-begin editing on letters and greater, not on <backspace> and other control keys
                UnicodeCategory category = Char.GetUnicodeCategory(ch);
                if (category == UnicodeCategory.Control)
                {
                    return;
                }
                #endregion

                // A typed character on an editable text shape starts inline editing with that
                // character as the initial text, after the anchor tip and trajectory overlays are
                // hidden. The rich editor is used when the shape allows rich labels.
                if (Selection.PrimaryShape != null && Selection.PrimaryShape.CanEditLabel && Selection.PrimaryShape.SupportsText)
                {
                    mAnchorTipControl.DisplayShape(null);
                    mTrajectoryModeControl.DisplayShape(null);

                    if (Selection.PrimaryShape.CanEditRichLabel)
                    {
                        mInlineRichTextEditor.Start(Selection.PrimaryShape, ch.ToString(), 0, -1);
                    }
                    else
                    {
                        mInlineEditor.Start(Selection.PrimaryShape, ch.ToString(), 0, -1);
                    }
                }
                return;
            }

            base.WndProc(ref m);
        }
    }
}
