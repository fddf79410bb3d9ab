// Part of the PowerPoint stand-in (see PptApplication.cs): the text of a shape, its first run's
// font and colour, and the text as RTF with each run's own formatting. Theme fonts and colours are
// looked up in the theme of the slide's master.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Text;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;

namespace TELTATRO.MsPowerPointInteropKit
{
	public class PptTextRange
	{
		private readonly PptShape mShape;

		internal PptTextRange(PptShape shape)
		{
			mShape = shape;
		}

		private IEnumerable<OpenXmlElement> Paragraphs
		{
			get { return mShape.TextBody == null ? new OpenXmlElement[0] : mShape.TextBody.Elements().Where(e => e.LocalName == "p"); }
		}

		private static string RunText(OpenXmlElement run)
		{
			return run.LocalName == "br" ? "\v" : string.Concat(run.Elements().Where(e => e.LocalName == "t").Select(e => e.InnerText));
		}

		private static IEnumerable<OpenXmlElement> Runs(OpenXmlElement paragraph)
		{
			return paragraph.Elements().Where(e => e.LocalName == "r" || e.LocalName == "fld" || e.LocalName == "br");
		}

		/// <summary>Paragraphs are joined with "\r" and line breaks are "\v", as PowerPoint gives text.</summary>
		public string Text
		{
			get { return string.Join("\r", Paragraphs.Select(p => string.Concat(Runs(p).Select(RunText)))); }
		}

		/// <summary>The run properties that stand for the whole range: the first run's, else the first paragraph end's.</summary>
		private OpenXmlElement FirstProperties
		{
			get
			{
				OpenXmlElement run = Paragraphs.SelectMany(Runs).FirstOrDefault(r => r.LocalName != "br");
				return run != null ? PptShape.Child(run, "rPr") : PptShape.Child(Paragraphs.FirstOrDefault(), "endParaRPr");
			}
		}

		private string FontOf(OpenXmlElement properties)
		{
			return Theme.ResolveFont(mShape.Slide, PptShape.Attribute(PptShape.Child(properties, "latin"), "typeface"));
		}

		public string FontNameAscii
		{
			get { return FontOf(FirstProperties); }
		}

		/// <summary>The size in points, or 0 when the text takes it from its placeholder or master.</summary>
		public float FontSize
		{
			get { return PptShape.Number(FirstProperties, "sz", 0) / 100f; }
		}

		private Color ColorOf(OpenXmlElement properties)
		{
			OpenXmlElement fill = PptShape.Child(properties, "solidFill");
			return fill != null ? Theme.ResolveColor(mShape.Slide, fill) : Theme.SchemeColor(mShape.Slide, "tx1");
		}

		public Color Color
		{
			get { return ColorOf(FirstProperties); }
		}

		private static bool IsSet(OpenXmlElement properties, string name)
		{
			string value = PptShape.Attribute(properties, name);
			return value == "1" || value == "true";
		}

		public bool Bold
		{
			get { return IsSet(FirstProperties, "b"); }
		}

		public bool Italic
		{
			get { return IsSet(FirstProperties, "i"); }
		}

		public bool Underline
		{
			get
			{
				string value = PptShape.Attribute(FirstProperties, "u");
				return value != null && value != "none";
			}
		}

		/// <summary>The text as RTF: one \par per paragraph, each run with its font, size, colour and style.</summary>
		public string GetRtf()
		{
			List<string> fonts = new List<string>();
			List<Color> colors = new List<Color>();
			StringBuilder body = new StringBuilder();
			bool first = true;
			foreach (OpenXmlElement paragraph in Paragraphs)
			{
				if (!first)
				{
					body.Append("\\par ");
				}
				first = false;
				foreach (OpenXmlElement run in Runs(paragraph))
				{
					if (run.LocalName == "br")
					{
						body.Append("\\line ");
						continue;
					}
					OpenXmlElement properties = PptShape.Child(run, "rPr");
					string font = FontOf(properties);
					Color color = ColorOf(properties);
					if (!fonts.Contains(font))
					{
						fonts.Add(font);
					}
					if (!colors.Contains(color))
					{
						colors.Add(color);
					}
					body.Append("{\\f").Append(fonts.IndexOf(font)).Append("\\cf").Append(colors.IndexOf(color) + 1);
					long size = PptShape.Number(properties, "sz", 0);
					if (size > 0)
					{
						body.Append("\\fs").Append(size / 50);
					}
					body.Append(IsSet(properties, "b") ? "\\b" : "").Append(IsSet(properties, "i") ? "\\i" : "");
					string underline = PptShape.Attribute(properties, "u");
					body.Append(underline != null && underline != "none" ? "\\ul" : "").Append(' ');
					foreach (char c in RunText(run))
					{
						if (c == '\\' || c == '{' || c == '}')
						{
							body.Append('\\').Append(c);
						}
						else if (c > 127)
						{
							body.Append("\\u").Append((int)(short)c).Append('?');
						}
						else
						{
							body.Append(c);
						}
					}
					body.Append('}');
				}
			}
			StringBuilder rtf = new StringBuilder("{\\rtf1\\ansi\\deff0{\\fonttbl");
			for (int i = 0; i < fonts.Count; i++)
			{
				rtf.Append("{\\f").Append(i).Append(' ').Append(fonts[i]).Append(";}");
			}
			rtf.Append("}{\\colortbl;");
			foreach (Color color in colors)
			{
				rtf.Append("\\red").Append(color.R).Append("\\green").Append(color.G).Append("\\blue").Append(color.B).Append(';');
			}
			return rtf.Append('}').Append(body).Append('}').ToString();
		}
	}

	/// <summary>Theme colours and fonts of the master that a slide or notes page uses.</summary>
	internal static class Theme
	{
		private static OpenXmlElement ThemeElements(PptSlide slide)
		{
			SlidePart slidePart = slide.Part as SlidePart;
			NotesSlidePart notes = slide.Part as NotesSlidePart;
			ThemePart theme = slidePart != null && slidePart.SlideLayoutPart != null && slidePart.SlideLayoutPart.SlideMasterPart != null
				? slidePart.SlideLayoutPart.SlideMasterPart.ThemePart
				: notes != null && notes.NotesMasterPart != null ? notes.NotesMasterPart.ThemePart : null;
			return theme == null ? null : PptShape.Child(theme.RootElement, "themeElements");
		}

		/// <summary>"+mj-lt" and "+mn-lt" name the theme's heading and body fonts; no name means the body font.</summary>
		public static string ResolveFont(PptSlide slide, string typeface)
		{
			if (!string.IsNullOrEmpty(typeface) && !typeface.StartsWith("+"))
			{
				return typeface;
			}
			string scheme = typeface != null && typeface.StartsWith("+mj") ? "majorFont" : "minorFont";
			OpenXmlElement font = PptShape.Child(PptShape.Child(PptShape.Child(ThemeElements(slide), "fontScheme"), scheme), "latin");
			return PptShape.Attribute(font, "typeface") ?? "";
		}

		/// <summary>A colour of the theme's scheme; tx1, bg1, tx2 and bg2 stand for dk1, lt1, dk2 and lt2.</summary>
		public static Color SchemeColor(PptSlide slide, string name)
		{
			Dictionary<string, string> map = new Dictionary<string, string> { { "tx1", "dk1" }, { "bg1", "lt1" }, { "tx2", "dk2" }, { "bg2", "lt2" } };
			string key;
			OpenXmlElement entry = PptShape.Child(PptShape.Child(ThemeElements(slide), "clrScheme"), map.TryGetValue(name, out key) ? key : name);
			return entry == null ? Color.Black : ColorOf(slide, entry.FirstChild);
		}

		/// <summary>The colour held by a fill or style reference; black when there is none.</summary>
		public static Color ResolveColor(PptSlide slide, OpenXmlElement holder)
		{
			OpenXmlElement color = holder == null ? null : holder.Elements().FirstOrDefault(e => e.LocalName.EndsWith("Clr"));
			return color == null ? Color.Black : ColorOf(slide, color);
		}

		private static Color ColorOf(PptSlide slide, OpenXmlElement color)
		{
			Color result = Color.Black;
			if (color == null)
			{
				return result;
			}
			switch (color.LocalName)
			{
				case "srgbClr":
					result = Color.FromArgb(int.Parse(PptShape.Attribute(color, "val"), NumberStyles.HexNumber) | unchecked((int)0xFF000000));
					break;
				case "sysClr":
					result = Color.FromArgb(int.Parse(PptShape.Attribute(color, "lastClr") ?? "000000", NumberStyles.HexNumber) | unchecked((int)0xFF000000));
					break;
				case "schemeClr":
					result = SchemeColor(slide, PptShape.Attribute(color, "val"));
					break;
				case "prstClr":
					result = Color.FromName(PptShape.Attribute(color, "val"));
					break;
			}
			// alpha is given in thousandths of a percent.
			long alpha = PptShape.Number(PptShape.Child(color, "alpha"), "val", 100000);
			return Color.FromArgb((int)(255 * alpha / 100000), result);
		}
	}
}
