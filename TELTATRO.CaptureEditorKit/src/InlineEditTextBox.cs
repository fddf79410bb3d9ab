/*
 * A hidden multiline text box laid over a capture editor pane to edit a shape's label in place.
 * Start binds it to a shape, sizes it over the shape's text bounds, shows it and sets the
 * selection. Accept commits only a changed text, through a set-property operation on the pane
 * view. Escape hides it without committing and Return commits and hides. PaneView casts Parent, so
 * the box must sit inside a CaptureEditorPaneView, and Start must run before Accept.
 */
using System;
using System.Drawing;
using System.Drawing.Text;
using System.IO;
using System.Windows.Forms;

using Path = System.IO.Path;

using TELTATRO.AppKit;
using TELTATRO.CoreKit;
using TELTATRO.ControlsKit;
using TELTATRO.MoviePlayerKit;
using TELTATRO.CaptureEditorApi;

using StringX = TELTATRO.CoreKit.StringExtensions;
using DirectoryX = TELTATRO.CoreKit.DirectoryExtensions;

namespace TELTATRO.CaptureEditorKit
{
	public class InlineEditTextBox : TextBox
	{
        /// <summary>
        /// Stays null until Start runs, so calling Accept before Start fails when it reads the
        /// shape's XML source.
        /// </summary>
        private Shape mShape;

        public CaptureEditorPaneView PaneView
        {
            get
            {
                return (CaptureEditorPaneView)this.Parent;
            }
        }

        public Shape Shape
        {
            get
            {
                return mShape;
            }
        }

		public InlineEditTextBox()
		{
            this.Visible = false;
            this.Multiline = true;
            // Return itself never reaches the text because ProcessCmdKey catches it, but modified
            // keys such as Shift+Return do not match Keys.Return and still insert a line break.
            this.AcceptsReturn = true;
		}

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        } 

        /// <summary>
        /// The box is hidden before the text check, so a hide request is honoured even when nothing
        /// changed.
        /// </summary>
        public void Accept(bool hide)
        {
            if (hide)
            {
                this.Hide();
            }

            String originalText = this.Text;            
            String sourceText = mShape.XmlSource.InnerText;
            // Unchanged text returns early, so no "Edit Label" operation runs for an edit that
            // changed nothing.
            if (originalText == sourceText)
            {
                return;
            }

            PaneView.RunSetShapePropertyOperation(mShape, "innerText", this.Text, "Edit Label");
        }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // Keys are matched exactly, so combinations with modifiers fall through to the base
            // handling.
            if (keyData == Keys.Escape) 
            {
                this.Hide();
                
                // Send updates to Edit commands as they may now be disabled.
                CommandRouter.UpdateUI(this.PaneView);

                return true;
            }
            else if (keyData == Keys.Return)
            {
                Accept(true);

                return true;
            }

			return base.ProcessCmdKey(ref msg, keyData);
        }

        public void Start(Shape shape, string startText, int start, int len)
        {
            // A null start text becomes empty so the Length and equality checks below work.
            if (startText == null)
            {
                startText = "";
            }

            mShape = shape;

            Rectangle r = PaneView.FromShapeRectangle(shape.TextBounds.ToRectangle());
            // Keeps the editor at least 50 pixels tall; a text box mapped to 18 pixels high
            // becomes 50.
            r.Height = Math.Max(50, r.Height);
            this.Bounds = r;

            this.Text = startText;
            this.Font = shape.Style.Font;
            this.Visible = true;

            // With len of -1 and the full editable text, the selection runs from start to the end:
            // "Hello" with start 2 selects "llo". A given len selects exactly len characters from
            // start.
            if ((startText == shape.PlainTextToEdit) || len != -1)
            {
                this.Select();
                if (len == -1)
                {
                    this.SelectionStart = start;
                    this.SelectionLength = startText.Length - start;
                }
                else
                {
                    this.SelectionStart = start;
                    this.SelectionLength = len;
                }
            }
            else
            {
                // If it is highlight only then start at the end
                this.Select();
                // Places the caret after the last character with nothing selected.
                this.SelectionStart = this.Text.Length;
            }
        }
    
	}
}
