/*
 * Two grid column types paint their own content. The scaled image column gives its cells Zoom
 * layout so images are scaled into the cell. Its cell formats only Image values and gives null for
 * anything else, then draws a string value as left-aligned, vertically centered text after base
 * painting. The color column is read-only. Its cell draws the formatted text after a run of
 * spaces, then paints a 20×12 swatch over that gap, colored from the cell's Tag when it is a Color
 * and otherwise parsed from the text.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace TELTATRO.AppKit
{
	/// <summary>An image column whose images are scaled into the cell; a text value (such as "(as is)") is shown as text.</summary>
	public class DataGridViewScaledImageColumn : DataGridViewImageColumn
	{
		public DataGridViewScaledImageColumn()
		{
			CellTemplate = new DataGridViewScaledImageCell();
			ImageLayout = DataGridViewImageCellLayout.Zoom;
		}
	}

	public class DataGridViewScaledImageCell : DataGridViewImageCell
	{
		public DataGridViewScaledImageCell()
		{
			ImageLayout = DataGridViewImageCellLayout.Zoom;
		}

		protected override object GetFormattedValue(object value, int rowIndex, ref DataGridViewCellStyle cellStyle, TypeConverter valueTypeConverter, TypeConverter formattedValueTypeConverter, DataGridViewDataErrorContexts context)
		{
			// Any value that is not an Image formats to null, so base painting shows no image for
			// it; Paint then draws a string value as text.
			return value is Image ? value : null;
		}

		protected override void Paint(Graphics graphics, Rectangle clipBounds, Rectangle cellBounds, int rowIndex, DataGridViewElementStates elementState, object value, object formattedValue, string errorText, DataGridViewCellStyle cellStyle, DataGridViewAdvancedBorderStyle advancedBorderStyle, DataGridViewPaintParts paintParts)
		{
			base.Paint(graphics, clipBounds, cellBounds, rowIndex, elementState, value, formattedValue, errorText, cellStyle, advancedBorderStyle, paintParts);
			if (value is string)
				TextRenderer.DrawText(graphics, (string)value, cellStyle.Font, cellBounds, cellStyle.ForeColor, TextFormatFlags.VerticalCenter | TextFormatFlags.Left);
		}
	}

	/// <summary>A column of colors: the cell's text (a color's name or #RRGGBB) after a swatch of it.</summary>
	public class DataGridViewColorColumn : DataGridViewColumn
	{
		public DataGridViewColorColumn()
			: base(new DataGridViewColorCell())
		{
			ReadOnly = true;
		}
	}

	public class DataGridViewColorCell : DataGridViewTextBoxCell
	{
		protected override void Paint(Graphics graphics, Rectangle clipBounds, Rectangle cellBounds, int rowIndex, DataGridViewElementStates elementState, object value, object formattedValue, string errorText, DataGridViewCellStyle cellStyle, DataGridViewAdvancedBorderStyle advancedBorderStyle, DataGridViewPaintParts paintParts)
		{
			// The six leading spaces keep the text clear of the swatch drawn afterwards at the
			// cell's left edge.
			base.Paint(graphics, clipBounds, cellBounds, rowIndex, elementState, value, "      " + formattedValue, errorText, cellStyle, advancedBorderStyle, paintParts);
			// A Color in Tag wins over the text. An empty or unparsable text gives Color.Empty,
			// and then no swatch is drawn.
			Color c = Tag is Color ? (Color)Tag : Dialog.ParseColor(value as string, Color.Empty);
			if (c.IsEmpty)
				return;
			// The swatch sits 3 pixels in from the left and is centered vertically: in a
			// 22-pixel-high cell its top is Y + (22 - 12) / 2 = Y + 5.
			Rectangle swatch = new Rectangle(cellBounds.X + 3, cellBounds.Y + (cellBounds.Height - 12) / 2, 20, 12);
			using (Brush b = new SolidBrush(c))
				graphics.FillRectangle(b, swatch);
			graphics.DrawRectangle(Pens.DimGray, swatch);
		}
	}
}
