/*
 * Text cell for a grid that keeps a normal text cell's display but turns off inline editing by
 * overriding the enter and click handlers with empty bodies.
 */
using TELTATRO.AppKit;
using System.Windows.Forms;
using TELTATRO.CoreKit;
using System.Drawing;
using TELTATRO.MimicProjectKit;

namespace TELTATRO.MimicMovieSyncMdiEditorKit
{
    public class PropertiesCell : DataGridViewTextBoxCell
    {
        public PropertiesCell()
            : base()
        {

        }
        /// <summary>
        /// Empty, so entering the cell by keyboard or mouse skips the base cell's enter handling.
        /// </summary>
        protected override void OnEnter(int rowIndex, bool throughMouseClick)
        {
        }
        protected override void OnMouseClick(DataGridViewCellMouseEventArgs e)
        {
            // Disable inline edit
        }
        protected override void Paint(Graphics graphics, Rectangle clipBounds, Rectangle cellBounds, int rowIndex, DataGridViewElementStates elementState, object val, object formattedVal, string errorText, DataGridViewCellStyle cellStyle, DataGridViewAdvancedBorderStyle advancedBorderStyle, DataGridViewPaintParts parts)
        {
            base.Paint(graphics, clipBounds, cellBounds, rowIndex, elementState, val, formattedVal, errorText, cellStyle, advancedBorderStyle, parts);
            return;
        }
    }
}
