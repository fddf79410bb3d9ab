using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using Win32 = Microsoft.Win32;

namespace TELTATRO.CoreKit
{
	/// <summary>How far a build is from the customer: test menus and the bug-report task depend on it.</summary>
	public enum ReleaseStatus
	{
		Release,
		Frozen,
		Customer
	}

	/// <summary>The editions that the program can be built as.</summary>
	public enum Brand
	{
		Mimic,
		AccessOne,
		B4Author,
		Avritix,
		B,
		BM,
		Bkmk,
		CaptivateBuilder,
		CaptureBuilder,
		CaptureEditor,
		CaptureSecureAuthor,
		EuroRough,
		FlareExternalResource,
		FlareProject,
		FlareTool,
		HEALTH,
		IDF,
		Intraware,
		Lanretor,
		MediaSite,
		PreparedWorks,
		Vball
	}

	/// <summary>The edition this program runs as.</summary>
	public static class Branding
	{
		static Brand smName = Brand.Mimic;

		public static Brand Name
		{
			get { return smName; }
			set { smName = value; }
		}
	}

	/// <summary>The project a main window works on.</summary>
	public interface IProject
	{
		IUrl SourceUrl { get; }
	}

	/// <summary>Facts about the program and the machine it runs on.</summary>
	public static class GlobalVariables
	{
		static string smProgramTitle = "Mimic";
		static string smProgramVersion = "";

		public static string ProgramTitle
		{
			get { return smProgramTitle; }
			set { smProgramTitle = value; }
		}

		public static string ProgramVersion
		{
			get { return smProgramVersion; }
			set { smProgramVersion = value; }
		}

		/// <summary>
		/// No licence can be had here (the licence server's stand-in refuses every activation), so
		/// the program always runs as a trial and its outputs carry the trial mark.
		/// </summary>
		public static bool InTrial
		{
			get { return true; }
		}

		/// <summary>A shipping build: test menus and the bug-report task stay hidden.</summary>
		public static ReleaseStatus ReleaseStatus
		{
			get { return ReleaseStatus.Frozen; }
		}

		public static bool DebugMode
		{
			get { return Debugger.IsAttached; }
		}

		static bool IsWindowsNT
		{
			get { return Environment.OSVersion.Platform == PlatformID.Win32NT; }
		}

		public static bool IsWindowsXp
		{
			get { return IsWindowsNT && Environment.OSVersion.Version.Major == 5 && Environment.OSVersion.Version.Minor >= 1; }
		}

		public static bool IsWindowsXpOrUp
		{
			get { return IsWindowsNT && Environment.OSVersion.Version >= new Version(5, 1); }
		}

		/// <summary>Windows Vista or a later Windows.</summary>
		public static bool IsWindowsVista
		{
			get { return IsWindowsNT && Environment.OSVersion.Version.Major >= 6; }
		}

		public static bool IsWow64
		{
			get { return Environment.Is64BitOperatingSystem && !Environment.Is64BitProcess; }
		}

		/// <summary>WPF (the .NET 3 libraries) can be loaded.</summary>
		public static bool IsDotNetThreeAvailable
		{
			get { return Type.GetType("System.Windows.Media.Imaging.BitmapSource, PresentationCore, Version=4.0.0.0, Culture=neutral, PublicKeyToken=31bf3856ad364e35", false) != null; }
		}

		/// <summary>A java program of at least this version (1.5, 1.8, 11 …) runs from JAVA_HOME or the path.</summary>
		public static bool IsJavaRuntimeAvailable(double version)
		{
			string home = Environment.GetEnvironmentVariable("JAVA_HOME");
			string java = string.IsNullOrEmpty(home) ? "java" : System.IO.Path.Combine(System.IO.Path.Combine(home, "bin"), "java");
			try
			{
				ProcessStartInfo info = new ProcessStartInfo(java, "-version");
				info.UseShellExecute = false;
				info.RedirectStandardError = true;
				info.RedirectStandardOutput = true;
				info.CreateNoWindow = true;
				using (Process p = Process.Start(info))
				{
					string text = p.StandardError.ReadToEnd() + p.StandardOutput.ReadToEnd();
					p.WaitForExit();
					Match m = Regex.Match(text, "version \"(\\d+)(?:\\.(\\d+))?");
					if (!m.Success)
						return false;
					double found = double.Parse(m.Groups[1].Value + "." + (m.Groups[2].Success ? m.Groups[2].Value : "0"), CultureInfo.InvariantCulture);
					return found >= version;
				}
			}
			catch (Exception)
			{
				return false;
			}
		}

		/// <summary>The Windows Media Encoder 9 COM server is registered.</summary>
		public static bool IsWindowsMediaEncoderPresent
		{
			get
			{
				if (!IsWindowsNT)
					return false;
				using (Win32.RegistryKey key = Win32.Registry.ClassesRoot.OpenSubKey(@"WMEncEng.WMEncoder\CLSID"))
					return key != null;
			}
		}

		/// <summary>On Vista and later the encoder needs its hotfix (KB929182) before it records.</summary>
		public static bool IsWindowsMediaEncoderVistaHotfixNeeded
		{
			get
			{
				if (!IsWindowsVista || !IsWindowsMediaEncoderPresent)
					return false;
				using (Win32.RegistryKey key = Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Updates\Windows Media Encoder 9 Series\KB929182"))
					return key == null;
			}
		}

		public static bool IsWindowsMediaEncoderWorking
		{
			get { return IsWindowsMediaEncoderPresent && !IsWindowsMediaEncoderVistaHotfixNeeded; }
		}
	}

	/// <summary>MD5 hashes of files and images, as bytes or as hex text (fit for a file name).</summary>
	public static class HashAlgorithmWrapper
	{
		public static byte[] ComputeHashInBytes(IUrl file)
		{
			using (MD5 md5 = MD5.Create())
			using (Stream s = File.OpenRead(file.ToFileSystemPath()))
				return md5.ComputeHash(s);
		}

		static string Hex(byte[] hash)
		{
			return BitConverter.ToString(hash).Replace("-", "").ToLowerInvariant();
		}

		public static string ComputeHash(IUrl file)
		{
			return Hex(ComputeHashInBytes(file));
		}

		/// <summary>The hash of the image's PNG form, so equal pictures give equal hashes.</summary>
		public static string ComputeHash(Image image)
		{
			using (MD5 md5 = MD5.Create())
			using (MemoryStream ms = new MemoryStream())
			{
				image.Save(ms, ImageFormat.Png);
				return Hex(md5.ComputeHash(ms.ToArray()));
			}
		}
	}
}
