// Part of the dbAutoTrack.PDFWriter stand-in: PDFsharp needs the font files it embeds. On Windows
// they come from PDFsharp's own platform resolver; elsewhere fontconfig (fc-match) names the file
// that the system would use for the family and style, and a TrueType file from the usual font
// folders is the last resort.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using PdfSharp.Fonts;

namespace dbAutoTrack.PDFWriter
{
	internal class FontResolver : IFontResolver
	{
		public static readonly FontResolver Shared = new FontResolver();

		private readonly Dictionary<string, string> mFiles = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
		private readonly Dictionary<string, FontResolverInfo> mResolved = new Dictionary<string, FontResolverInfo>();

		public static void Install()
		{
			lock (Shared)
			{
				if (GlobalFontSettings.FontResolver != Shared)
				{
					GlobalFontSettings.UseWindowsFontsUnderWindows = true;
					GlobalFontSettings.FontResolver = Shared;
				}
			}
		}

		public static void AddFile(string family, string path)
		{
			lock (Shared)
			{
				Shared.mFiles[family] = path;
			}
		}

		public FontResolverInfo ResolveTypeface(string familyName, bool bold, bool italic)
		{
			lock (this)
			{
				string key = familyName + (bold ? "|b" : "|") + (italic ? "i" : "");
				FontResolverInfo info;
				if (!mResolved.TryGetValue(key, out info))
				{
					info = Resolve(familyName, bold, italic);
					mResolved[key] = info;
				}
				return info;
			}
		}

		private FontResolverInfo Resolve(string familyName, bool bold, bool italic)
		{
			string file;
			if (mFiles.TryGetValue(familyName, out file) && File.Exists(file))
			{
				return new FontResolverInfo(file, bold, italic);
			}
			if (Environment.OSVersion.Platform == PlatformID.Win32NT)
			{
				return PlatformFontResolver.ResolveTypeface(familyName, bold, italic);
			}
			FontResolverInfo info = FcMatch(familyName, bold, italic);
			if (info != null)
			{
				return info;
			}
			file = FindFontFile(familyName);
			return file == null ? null : new FontResolverInfo(file, bold, italic);
		}

		/// <summary>Asks fontconfig for a TrueType file (PDFsharp embeds no CFF outlines); styles that the file lacks are simulated.</summary>
		private static FontResolverInfo FcMatch(string familyName, bool bold, bool italic)
		{
			try
			{
				ProcessStartInfo start = new ProcessStartInfo("fc-match");
				start.Arguments = "-f \"%{file}|%{weight}|%{slant}\" \"" + familyName.Replace("\"", "") + (bold ? ":bold" : "") + (italic ? ":italic" : "") + ":fontformat=TrueType\"";
				start.UseShellExecute = false;
				start.RedirectStandardOutput = true;
				start.CreateNoWindow = true;
				using (Process process = Process.Start(start))
				{
					string[] parts = process.StandardOutput.ReadToEnd().Split('|');
					process.WaitForExit();
					if (parts.Length < 3 || !File.Exists(parts[0]))
					{
						return null;
					}
					// fontconfig weights: 80 regular, 200 bold; slants: 0 roman, 100 italic.
					bool fileBold = int.Parse(parts[1].Trim('[').Split(' ')[0]) >= 200;
					bool fileItalic = int.Parse(parts[2].Trim('[').Split(' ')[0]) > 0;
					return new FontResolverInfo(parts[0], bold && !fileBold, italic && !fileItalic);
				}
			}
			catch (Exception)
			{
				return null;
			}
		}

		private static string FindFontFile(string familyName)
		{
			string[] folders = { "/usr/share/fonts", "/usr/local/share/fonts", Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), ".fonts") };
			List<string> files = folders.Where(Directory.Exists)
				.SelectMany(folder => Directory.GetFiles(folder, "*.ttf", SearchOption.AllDirectories)).ToList();
			string name = familyName.Replace(" ", "");
			return files.FirstOrDefault(f => Path.GetFileNameWithoutExtension(f).Equals(name, StringComparison.OrdinalIgnoreCase))
				?? files.FirstOrDefault(f => Path.GetFileName(f).Equals("DejaVuSans.ttf", StringComparison.OrdinalIgnoreCase))
				?? files.FirstOrDefault();
		}

		/// <summary>The face name is the file path.</summary>
		public byte[] GetFont(string faceName)
		{
			return File.ReadAllBytes(faceName);
		}
	}
}
