using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using TELTATRO.AppKit;
using TELTATRO.CoreKit;

namespace TELTATRO.ControlsKit
{
	/// <summary>
	/// The rich text box of the text editors, and what the shapes do with their RTF: strip it to
	/// plain text, apply a font property to all of it, draw it into a bitmap.
	/// </summary>
	public class CustomRichTextBox : RichTextBox
	{
		private static CustomRichTextBox Load(string rtfOrText)
		{
			CustomRichTextBox box = new CustomRichTextBox();
			if (rtfOrText != null && rtfOrText.StartsWith("{\\rtf"))
				box.Rtf = rtfOrText;
			else
				box.Text = rtfOrText ?? "";
			return box;
		}

		/// <summary>The plain text of the RTF.</summary>
		public static string StripRtf(string rtf)
		{
			using (CustomRichTextBox box = Load(rtf))
				return box.Text;
		}

		/// <summary>
		/// The RTF (or text) with the bag's font properties applied to all of it: FontFamily,
		/// FontSize, FontWeight (bold/normal), FontStyle (italic/normal), Underline, Color.
		/// </summary>
		public static string SetRtf(string rtf, PropertyBag props)
		{
			using (CustomRichTextBox box = Load(rtf))
			{
				box.SelectAll();
				Font font = box.SelectionFont ?? box.Font;
				string family = font.FontFamily.Name;
				float size = font.SizeInPoints;
				FontStyle style = font.Style;
				foreach (PropertyPath path in props)
				{
					object v = props[path];
					switch (path.Last)
					{
						case "FontFamily":
							family = Value.GetStringValue(v, family);
							break;
						case "FontSize":
							size = new Value(Value.GetStringValue(v, "")).ToUnit(Unit.Point).NumberValue is float f && f > 0 ? f : size;
							break;
						case "FontWeight":
							style = Value.GetStringValue(v, "") == "bold" ? style | FontStyle.Bold : style & ~FontStyle.Bold;
							break;
						case "FontStyle":
							style = Value.GetStringValue(v, "") == "italic" ? style | FontStyle.Italic : style & ~FontStyle.Italic;
							break;
						case "Underline":
							style = Value.GetBooleanValue(v, false) ? style | FontStyle.Underline : style & ~FontStyle.Underline;
							break;
						case "Color":
							box.SelectionColor = Dialog.ParseColor(Value.GetStringValue(v, null), box.SelectionColor);
							break;
					}
				}
				box.SelectionFont = new Font(family, size, style, GraphicsUnit.Point);
				return box.Rtf;
			}
		}

		/// <summary>The text drawn, run by run in its own font and color and wrapped by words, on a bitmap of the size filled with the back color.</summary>
		public static Bitmap CreateBitmap(string rtfOrText, Size size, Color backColor)
		{
			Bitmap bitmap = new Bitmap(Math.Max(1, size.Width), Math.Max(1, size.Height));
			using (Graphics g = Graphics.FromImage(bitmap))
			using (CustomRichTextBox box = Load(rtfOrText))
			{
				g.Clear(backColor);
				g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.SingleBitPerPixelGridFit;
				float x = 0, y = 0, lineHeight = 0;
				string text = box.Text;
				int start = 0;
				while (start < text.Length)
				{
					// A word (or a line break) at a time, in the font of its first character.
					int end = start;
					if (text[end] == '\n')
						end++;
					else
					{
						while (end < text.Length && text[end] != '\n' && !char.IsWhiteSpace(text[end]))
							end++;
						while (end < text.Length && text[end] == ' ')
							end++;
					}
					string word = text.Substring(start, end - start);
					box.Select(start, 1);
					Font font = box.SelectionFont ?? box.Font;
					Size measured = TextRenderer.MeasureText(g, word.Replace("\n", " "), font, Size.Empty, TextFormatFlags.NoPadding);
					lineHeight = Math.Max(lineHeight, font.GetHeight(g));
					if (word == "\n" || (x > 0 && x + measured.Width > size.Width))
					{
						x = 0;
						y += lineHeight;
						lineHeight = font.GetHeight(g);
					}
					if (word != "\n")
					{
						TextRenderer.DrawText(g, word, font, new Point((int)x, (int)y), box.SelectionColor, backColor, TextFormatFlags.NoPadding);
						x += measured.Width;
					}
					start = end;
				}
			}
			return bitmap;
		}
	}
}
