/*
 * A rich text editor placed over the parent CaptureEditorPaneView to edit a shape's label in
 * place. Start records the shape, sizes the editor over the shape's text bounds, loads the text
 * and sets the selection. Escape hides the editor without writing anything back. Ctrl+Enter calls
 * Accept, which compares RTF and, if the text changed, sets the shape's font properties and
 * innerRtf between StartOperation and op.Run(). Start must run before Accept, because only Start
 * assigns mShape.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using TELTATRO.AppKit;
using TELTATRO.CoreKit;
using TELTATRO.ControlsKit;
using TELTATRO.MoviePlayerKit;

namespace TELTATRO.CaptureEditorKit
{
    public class InlineEditRichTextControl : RichTextControl
    {
        Shape mShape;

        public CaptureEditorPaneView PaneView
        {
            // A direct cast, so if Parent is not a CaptureEditorPaneView this throws
            // InvalidCastException.
            get { return (CaptureEditorPaneView)Parent; }
        }


        public Shape Shape
        {
            get { return mShape; }
        }


        public InlineEditRichTextControl()
        {
            // The editor stays hidden until Start makes it visible.
            base.Visible = false;

            base.RichTextBox.HideSelection = false; // This makes selections still show
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        public void Accept(bool hide)
        {
            if (hide) Hide();

            // The locals named length and pos hold RTF strings, not numbers: the editor's current
            // RTF and the shape's stored RTF.
            string length = RichTextBox.Rtf;
            string pos = mShape.Rtf;

            if (length == pos) return; // Nothing changed

            Operation op = PaneView.StartOperation("Edit Label");

            // SelectAll makes SelectionFont describe the whole text. A WinForms RichTextBox
            // returns null there when the text mixes fonts, so font properties are written only
            // for uniformly formatted text.
            base.RichTextBox.SelectAll();
            if (base.RichTextBox.SelectionFont != null)
            {
                float fontSize = 12;
                if (base.RichTextBox.SelectionFont != null)
                    fontSize = (float)Math.Round(base.RichTextBox.SelectionFont.SizeInPoints, MidpointRounding.AwayFromZero);

                PaneView.RunSetShapePropertyOperation(mShape, "FontSize", fontSize + "pt", null);
                PaneView.RunSetShapePropertyOperation(mShape, "FontFamily", RichTextBox.SelectionFont.Name, null);
                if (RichTextBox.SelectionFont.Bold) PaneView.RunSetShapePropertyOperation(mShape, "FontWeight", "bold", null);
                else PaneView.RunSetShapePropertyOperation(mShape, "FontWeight", "normal", null);

                if (RichTextBox.SelectionFont.Italic) PaneView.RunSetShapePropertyOperation(mShape, "FontStyle", "italic", null);
                else PaneView.RunSetShapePropertyOperation(mShape, "FontStyle", "normal", null);

                if (RichTextBox.SelectionFont.Underline) PaneView.RunSetShapePropertyOperation(mShape, "Underline", "true", null);
                else PaneView.RunSetShapePropertyOperation(mShape, "Underline", "false", null);

                PaneView.RunSetShapePropertyOperation(mShape, "Color", Dialog.FormatColor(RichTextBox.SelectionColor), null);
            }
            // innerRtf is written even when fonts are mixed and the font block above is skipped.
            PaneView.RunSetShapePropertyOperation(mShape, "innerRtf", RichTextBox.Rtf, null);

            op.Run();
        }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // Escape hides the editor without calling Accept, so the shape keeps its old RTF. It
            // then asks the router to refresh the pane's UI state.
            if (keyData == Keys.Escape)
            {
                Hide();
                CommandRouter.UpdateUI(PaneView);
                return true;
            }
            if (keyData == (Keys.Control | Keys.Enter))
            {
                Accept(true);
                return true;
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }

        /// <summary>
        /// This handles the same two keys as ProcessCmdKey, with the same results, on the rich text
        /// control's key path.
        /// </summary>
        public override bool ProcessCmdKeyInRtfControl(ref Message msg, Keys keyData)
        {
            if (keyData == Keys.Escape)
            {
                Hide();
                CommandRouter.UpdateUI(PaneView);
                return true;
            }
            if (keyData == (Keys.Control | Keys.Enter))
            {
                Accept(true);
                return true;
            }
            return base.ProcessCmdKeyInRtfControl(ref msg, keyData);
        }

        public void Start(Shape shape, string startText, int start, int len)
        {
            // The counter is raised for the whole setup and lowered at the end, so the two changes
            // balance.
            DisableUpdateUI++;

            mShape = shape;
            Bounds = PaneView.FromShapeRectangle(GraphicsHelper.ToRectangle(shape.TextBounds));
            // The shape's text bounds are only a starting size: a 300 by 50 area grows to 420 by
            // 200.
            if (Width < 420)
                Width = 420;
            if (Height < 200)
                Height = 200;
            Font = shape.Style.Font;
            Value = startText;
            Visible = true;

            // If the shape has never been edited set the default edit to
            // select all text.
            if (startText == shape.XmlSource.InnerText || len != -1)
            {
                RichTextBox.Select();
                // With len -1, the selection runs from start to the end of the text. For example,
                // start 5 in a 12-character text selects 7 characters.
                if (len == -1)
                {
                    base.RichTextBox.SelectionStart = start;
                    base.RichTextBox.SelectionLength = startText.Length - start;
                }
                else
                {
                    base.RichTextBox.SelectionStart = start;
                    base.RichTextBox.SelectionLength = len;
                }
            }
            else
            {
                RichTextBox.Select();
                // Otherwise the caret is placed after the last character and nothing is selected.
                base.RichTextBox.SelectionStart = base.RichTextBox.TextLength;
            }

            // If the shape has a background use that otherwise leave the user
            // selected background which is usually white
            if (shape.Style.BackgroundColor.A != 0)
                RichTextBox.BackColor = shape.Style.BackgroundColor;

            DisableUpdateUI--;
        }
    }
}
