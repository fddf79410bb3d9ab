/*
 * Pixel effects on bitmaps, and a small RTF reader. Crop and Blur return new bitmaps that the
 * caller owns, while GrayScale and Shade change the given bitmap in place through per-pixel reads
 * and writes. RtfParser walks the RTF one character at a time. It keeps a stack of formatting per
 * group, skips destination groups, and cuts the text into runs wherever bold, italic, underline or
 * size change. ToPlain and HasLocalFormatting both build on Parse.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Text;

namespace TELTATRO.MoviePlayerKit
{
	/// <summary>Pixel effects on pictures under shapes: crop, blur, gray scale, shade.</summary>
	internal static class ImageEffects
	{
		public static Bitmap Crop(Image image, Rectangle r)
		{
			// Makes a bitmap at least one pixel each way, so an empty rectangle still yields one.
			Bitmap bm = new Bitmap(Math.Max(r.Width, 1), Math.Max(r.Height, 1), PixelFormat.Format32bppArgb);
			using (Graphics g = Graphics.FromImage(bm))
				g.DrawImage(image, new Rectangle(0, 0, bm.Width, bm.Height), r, GraphicsUnit.Pixel);
			return bm;
		}

		/// <summary>Blurs by scaling down by the factor and back up with smoothing.</summary>
		public static Bitmap Blur(Bitmap src, int factor)
		{
			// For a 200 by 100 source and factor 4, the reduced copy is 50 by 25. Each side is
			// kept at one pixel or more.
			int w = Math.Max(src.Width / factor, 1), h = Math.Max(src.Height / factor, 1);
			Bitmap result = new Bitmap(src.Width, src.Height, PixelFormat.Format32bppArgb);
			using (Bitmap small = new Bitmap(w, h, PixelFormat.Format32bppArgb))
			{
				using (Graphics g = Graphics.FromImage(small))
				{
					g.InterpolationMode = InterpolationMode.HighQualityBilinear;
					g.DrawImage(src, 0, 0, w, h);
				}
				using (Graphics g = Graphics.FromImage(result))
				{
					g.InterpolationMode = InterpolationMode.HighQualityBilinear;
					// Half-pixel offset samples pixel centres when enlarging, which keeps the
					// result from shifting by half a pixel.
					g.PixelOffsetMode = PixelOffsetMode.Half;
					g.DrawImage(small, new Rectangle(0, 0, src.Width, src.Height), 0, 0, w, h, GraphicsUnit.Pixel);
				}
			}
			return result;
		}

		static void Map(Bitmap bm, Func<Color, Color> f)
		{
			for (int y = 0; y < bm.Height; y++)
				for (int x = 0; x < bm.Width; x++)
					bm.SetPixel(x, y, f(bm.GetPixel(x, y)));
		}

		public static void GrayScale(Bitmap bm)
		{
			Map(bm, c =>
			{
				// Weighted luminance with alpha kept. Pure red (255, 0, 0) gives 76.
				int l = (int)(c.R * 0.3 + c.G * 0.59 + c.B * 0.11);
				return Color.FromArgb(c.A, l, l, l);
			});
		}

		/// <summary>Darkens by the factor (0 none, 1 black).</summary>
		public static void Shade(Bitmap bm, float factor)
		{
			// The factor is clamped to 0..1. A factor of 0.3 gives k = 0.7, so a channel of 200
			// becomes 140.
			float k = 1 - Math.Min(Math.Max(factor, 0), 1);
			Map(bm, c => Color.FromArgb(c.A, (int)(c.R * k), (int)(c.G * k), (int)(c.B * k)));
		}
	}

	/// <summary>Just enough of RTF for shapes: its plain text, its runs, and whether it formats inside.</summary>
	public class RtfParser
	{
		public class Run
		{
			public string Text;
			public bool Bold, Italic, Underline;
			/// <summary>
			/// Size is in points, and 0 means no \fs was seen. \fs24 is half-points and gives 12.
			/// </summary>
			public float Size;
		}

		public static List<Run> Parse(string rtf)
		{
			List<Run> runs = new List<Run>();
			if (string.IsNullOrEmpty(rtf))
				return runs;
			// Text that does not open with {\rtf is returned as a single unformatted run.
			if (!rtf.TrimStart().StartsWith("{\\rtf"))
			{
				runs.Add(new Run { Text = rtf });
				return runs;
			}
			Run cur = new Run();
			StringBuilder text = new StringBuilder();
			// skipDepth holds the depth of the group being skipped, or -1 when nothing is skipped.
			// Text and formatting inside that group are dropped.
			int depth = 0, skipDepth = -1;
			// A group's formatting ends with the group.
			Stack<Run> saved = new Stack<Run>();
			Action flush = () =>
			{
				if (text.Length > 0)
				{
					runs.Add(new Run { Text = text.ToString(), Bold = cur.Bold, Italic = cur.Italic, Underline = cur.Underline, Size = cur.Size });
					text.Clear();
				}
			};
			for (int i = 0; i < rtf.Length; i++)
			{
				char c = rtf[i];
				// Saves a copy of the current formatting, so changes inside the group end with it.
				if (c == '{') { depth++; saved.Push(new Run { Bold = cur.Bold, Italic = cur.Italic, Underline = cur.Underline, Size = cur.Size }); continue; }
				// Ends skipping when the skipped group closes, then flushes pending text in the
				// group's formatting before restoring the outer one.
				if (c == '}') { if (depth == skipDepth) skipDepth = -1; depth--; if (saved.Count > 0) { flush(); cur = saved.Pop(); } continue; }
				// Raw line breaks are not text in RTF; only \par and \line produce newlines.
				if (c == '\r' || c == '\n') continue;
				if (c != '\\')
				{
					if (skipDepth < 0)
						text.Append(c);
					continue;
				}
				// \\, \{ and \} stand for the literal character.
				if (i + 1 < rtf.Length && (rtf[i + 1] == '\\' || rtf[i + 1] == '{' || rtf[i + 1] == '}'))
				{
					if (skipDepth < 0) text.Append(rtf[i + 1]);
					i++;
					continue;
				}
				if (i + 1 < rtf.Length && rtf[i + 1] == '\'')
				{
					if (skipDepth < 0 && i + 3 < rtf.Length)
						text.Append((char)Convert.ToInt32(rtf.Substring(i + 2, 2), 16));
					i += 3;
					continue;
				}
				if (i + 1 < rtf.Length && rtf[i + 1] == '*')
				{
					// {\* …} holds a destination a reader may ignore (e.g. \generator).
					if (skipDepth < 0) skipDepth = depth;
					i++;
					continue;
				}
				int j = i + 1;
				while (j < rtf.Length && char.IsLetter(rtf[j])) j++;
				// A control word is letters, an optional signed number, then one space that is
				// consumed. "\fs24 Hi" yields word fs, arg 24, and continues at "Hi".
				string word = rtf.Substring(i + 1, j - i - 1);
				int k = j;
				if (k < rtf.Length && (rtf[k] == '-' || char.IsDigit(rtf[k]))) { k++; while (k < rtf.Length && char.IsDigit(rtf[k])) k++; }
				string arg = rtf.Substring(j, k - j);
				if (k < rtf.Length && rtf[k] == ' ') k++;
				i = k - 1;
				// Table and metadata groups are skipped entirely, so font names and colour values
				// never reach the text.
				if (word == "fonttbl" || word == "colortbl" || word == "stylesheet" || word == "info" || word == "pict")
				{
					if (skipDepth < 0) skipDepth = depth;
					continue;
				}
				if (skipDepth >= 0)
					continue;
				if (word == "par" || word == "line") { text.Append('\n'); continue; }
				if (word == "tab") { text.Append('\t'); continue; }
				if (word == "u" && arg.Length > 0) { text.Append((char)(short)int.Parse(arg)); if (i + 1 < rtf.Length && rtf[i + 1] == '?') i++; continue; }
				// A missing number means on and "0" means off, so \b starts bold and \b0 ends it.
				bool on = arg != "0";
				if (word == "b" || word == "i" || word == "ul" || word == "ulnone" || word == "fs" || word == "plain")
				{
					// Flushes first, so text before the change keeps the old formatting.
					flush();
					if (word == "b") cur.Bold = on;
					else if (word == "i") cur.Italic = on;
					else if (word == "ul") cur.Underline = on;
					else if (word == "ulnone") cur.Underline = false;
					else if (word == "fs") cur.Size = arg.Length > 0 ? int.Parse(arg) / 2f : 0;
					else { cur.Bold = cur.Italic = cur.Underline = false; }
				}
			}
			flush();
			return runs;
		}

		public static string ToPlain(string rtf)
		{
			StringBuilder sb = new StringBuilder();
			foreach (Run r in Parse(rtf))
				sb.Append(r.Text);
			// Trailing newlines from closing \par words are removed.
			return sb.ToString().TrimEnd('\n');
		}

		/// <summary>True when runs differ in bold, italic, underline or size.</summary>
		public bool HasLocalFormatting(string rtf)
		{
			List<Run> runs = Parse(rtf);
			for (int i = 1; i < runs.Count; i++)
			{
				// Every run is compared with the first. One run, or none, counts as unformatted.
				Run a = runs[0], b = runs[i];
				if (a.Bold != b.Bold || a.Italic != b.Italic || a.Underline != b.Underline || a.Size != b.Size)
					return true;
			}
			return false;
		}
	}
}
