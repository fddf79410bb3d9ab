using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace TELTATRO.CoreKit
{
	public static class StringHelpers
	{
		/// <summary>"Name(argument)" gives "Name" and the argument; "Name" gives "Name" and null; nothing gives null.</summary>
		public static string ExtractFunction(string call, out string argument)
		{
			argument = null;
			if (string.IsNullOrEmpty(call))
				return null;
			int open = call.IndexOf('(');
			if (open < 0)
				return call.Trim();
			int close = call.LastIndexOf(')');
			argument = call.Substring(open + 1, (close > open ? close : call.Length) - open - 1);
			return call.Substring(0, open).Trim();
		}

		/// <summary>The text as the inside of a javascript string literal (either quote).</summary>
		public static string EscapeToJavascriptString(string s)
		{
			if (s == null)
				return "";
			StringBuilder sb = new StringBuilder(s.Length);
			foreach (char c in s)
			{
				switch (c)
				{
					case '\\': sb.Append("\\\\"); break;
					case '"': sb.Append("\\\""); break;
					case '\'': sb.Append("\\'"); break;
					case '\n': sb.Append("\\n"); break;
					case '\r': sb.Append("\\r"); break;
					case '\t': sb.Append("\\t"); break;
					default:
						if (c < ' ' || c == '\u2028' || c == '\u2029' || c == '<')
							sb.AppendFormat("\\u{0:x4}", (int)c);
						else
							sb.Append(c);
						break;
				}
			}
			return sb.ToString();
		}

		/// <summary>"m:ss.ff", with hours in front ("h:mm:ss.ff") from one hour on.</summary>
		public static string TimeSpanToString(TimeSpan t)
		{
			string s = string.Format(CultureInfo.InvariantCulture, "{0:00}.{1:00}", t.Seconds, t.Milliseconds / 10);
			return t.TotalHours >= 1
				? string.Format("{0}:{1:00}:{2}", (int)t.TotalHours, t.Minutes, s)
				: string.Format("{0}:{1}", t.Minutes, s);
		}

		/// <summary>A byte count for people: "512 bytes", "12.3 KB", "4.5 MB".</summary>
		public static string FileSizeUIString(long bytes)
		{
			if (bytes < 1024)
				return bytes + " bytes";
			if (bytes < 1024 * 1024)
				return (bytes / 1024.0).ToString("0.#") + " KB";
			return (bytes / (1024.0 * 1024)).ToString("0.#") + " MB";
		}

		/// <summary>"BackgroundColor" becomes "background-color".</summary>
		public static string CamelToCssProperty(string name)
		{
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < name.Length; i++)
			{
				if (char.IsUpper(name[i]) && i > 0)
					sb.Append('-');
				sb.Append(char.ToLowerInvariant(name[i]));
			}
			return sb.ToString();
		}

		/// <summary>"backgroundColor" becomes "Background Color".</summary>
		public static string CamelToCaptilizedUIString(string name)
		{
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < name.Length; i++)
			{
				if (i == 0)
					sb.Append(char.ToUpperInvariant(name[i]));
				else
				{
					if (char.IsUpper(name[i]) && !char.IsUpper(name[i - 1]))
						sb.Append(' ');
					sb.Append(name[i]);
				}
			}
			return sb.ToString();
		}
	}

	/// <summary>Extension methods on strings and other values.</summary>
	public static class StringExtensions
	{
		public static bool IsNullOrWhiteSpace(this string s)
		{
			return string.IsNullOrWhiteSpace(s);
		}

		public static string GetStringValue(this object value)
		{
			return Value.GetStringValue(value, null);
		}

		/// <summary>The text without the characters that XML 1.0 can't hold.</summary>
		public static string ToValidXmlCharacters(this string s)
		{
			if (s == null)
				return null;
			StringBuilder sb = new StringBuilder(s.Length);
			for (int i = 0; i < s.Length; i++)
			{
				char c = s[i];
				if (char.IsHighSurrogate(c) && i + 1 < s.Length && char.IsLowSurrogate(s[i + 1]))
				{
					sb.Append(c).Append(s[++i]);
					continue;
				}
				if (c == '\t' || c == '\n' || c == '\r' || (c >= ' ' && c <= '\uD7FF') || (c >= '\uE000' && c <= '\uFFFD'))
					sb.Append(c);
			}
			return sb.ToString();
		}

		/// <summary>The arguments as an effect call: "Slide(Direction=TopToBottom;Duration=1)".</summary>
		public static string ToFunctionCall(this Dictionary<string, string> arguments, string name)
		{
			List<string> parts = new List<string>();
			foreach (KeyValuePair<string, string> a in arguments)
				parts.Add(a.Key + "=" + a.Value);
			return name + "(" + string.Join(";", parts.ToArray()) + ")";
		}
	}

	/// <summary>Extension methods on the System.Drawing geometry types.</summary>
	public static class GeometryExtensions
	{
		public static Point GetCenter(this Rectangle r)
		{
			return new Point(r.Left + r.Width / 2, r.Top + r.Height / 2);
		}

		/// <summary>The smallest whole-pixel rectangle around it.</summary>
		public static Rectangle ToRectangle(this RectangleF r)
		{
			return Rectangle.FromLTRB((int)Math.Floor(r.Left), (int)Math.Floor(r.Top), (int)Math.Ceiling(r.Right), (int)Math.Ceiling(r.Bottom));
		}

		public static double GetDistance(this Point a, Point b)
		{
			double dx = a.X - b.X, dy = a.Y - b.Y;
			return Math.Sqrt(dx * dx + dy * dy);
		}
	}

	/// <summary>
	/// Binary data (such as images) kept as text inside XML: gzip-compressed, then base64.
	/// </summary>
	public static class CompressionHelpers
	{
		public static string CompressToBase64(MemoryStream data)
		{
			using (MemoryStream packed = new MemoryStream())
			{
				using (GZipStream zip = new GZipStream(packed, CompressionMode.Compress, true))
					zip.Write(data.GetBuffer(), 0, (int)data.Length);
				return Convert.ToBase64String(packed.ToArray());
			}
		}

		public static MemoryStream DecompressToMemoryFromBase64(string text)
		{
			MemoryStream result = new MemoryStream();
			using (GZipStream zip = new GZipStream(new MemoryStream(Convert.FromBase64String(text)), CompressionMode.Decompress))
				zip.CopyTo(result);
			result.Position = 0;
			return result;
		}

		/// <summary>Like DecompressToMemoryFromBase64, but base64 data that isn't compressed is given as it is.</summary>
		public static MemoryStream SafeDecompressToMemoryFromBase64(string text)
		{
			byte[] data = Convert.FromBase64String(text);
			if (data.Length > 2 && data[0] == 0x1f && data[1] == 0x8b)
				return DecompressToMemoryFromBase64(text);
			return new MemoryStream(data);
		}
	}
}
