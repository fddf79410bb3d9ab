using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;

namespace TELTATRO.CoreKit
{
	/// <summary>
	/// A location: a file-system path, or a scheme URL such as resources:, applanguage:,
	/// embedded:, movie:, system: or file:. Folder locations end with a separator.
	/// </summary>
	public interface IUrl : IComparable
	{
		string Scheme { get; }
		string Name { get; }
		string NameWithoutExtension { get; }
		string Extension { get; }
		string Title { get; set; }
		string OpenAs { get; set; }
		object Tag { get; set; }
		bool IsEmpty { get; }
		string ToFileSystemPath();
		string ToUIString();
		Url ToUrl();
		IUrl ToFolder();
		IUrl AddFolder(string name);
		IUrl AddFile(string name);
		IUrl AddFile(string name, string extension);
		IUrl ToExtension(string extension);
		Url ToRelative(IUrl folder);
		bool HasExtensionIn(string extensions);
		bool IsPrefixOf(IUrl url);
		bool DoesFileExist();
		bool DoesDirectoryExist();
		string GetFileName();
		string GetFileNameAndExtension();
		DateTime GetLastWriteTime();
		long GetByteSize();
		DateTime TryGetLastWriteTime();
		bool OpenAsTemplate { get; set; }
		bool IsRelative { get; }
		bool EqualsPlain(IUrl url);
		IUrl AddExtension(string extension);
		Url ToRootFrom(IUrl folder);
		Url ToNoScheme();
		string ToRelativeFileName(IUrl folder);
		string ToRelativeFileNameAndExtension(IUrl folder);
		string ToFolderPath();
		string ToCssUrl();
	}

	public class Url : IUrl
	{
		string mUrl;
		string mTitle;
		string mOpenAs;
		object mTag;
		bool mOpenAsTemplate;

		/// <summary>A file: URI (such as an XML document's BaseURI) is kept as its local path.</summary>
		public Url(string url)
		{
			mUrl = url ?? "";
			Uri uri;
			if (SchemeLength(mUrl) == 4 && mUrl.StartsWith("file:", StringComparison.OrdinalIgnoreCase) && Uri.TryCreate(mUrl, UriKind.Absolute, out uri))
				mUrl = uri.LocalPath;
		}

		public Url(IUrl url)
		{
			mUrl = url == null ? "" : url.ToString();
		}

		public Url(IUrl folder, IUrl relative)
			: this(folder, relative == null ? null : relative.ToString())
		{
		}

		public Url(IUrl folder, string relative)
		{
			mUrl = Combine(folder, relative);
		}

		public Url(IUrl folder, string name, string extension)
			: this(folder, JoinExtension(name, extension))
		{
		}

		public Url(string folder, string name, string extension)
			: this(new Url(folder), name, extension)
		{
		}

		// A relative link keeps its own scheme or root; otherwise it is joined under the folder.
		static string Combine(IUrl folder, string relative)
		{
			relative = relative ?? "";
			if (folder == null || IsAbsolute(relative))
				return relative;
			string f = folder.ToString();
			if (f.Length > 0 && !IsSeparator(f[f.Length - 1]) && !f.EndsWith(":"))
				f += Separator(f);
			while (relative.StartsWith("./") || relative.StartsWith(".\\"))
				relative = relative.Substring(2);
			while (relative.StartsWith("../") || relative.StartsWith("..\\"))
			{
				relative = relative.Substring(3);
				f = new Url(f).ToFolder().ToString();
			}
			return f + relative;
		}

		static string JoinExtension(string name, string extension)
		{
			return string.IsNullOrEmpty(extension) ? name : name + "." + extension.TrimStart('.');
		}

		static bool IsSeparator(char c)
		{
			return c == '/' || c == '\\';
		}

		static string Separator(string s)
		{
			return s.IndexOf('\\') >= 0 && s.IndexOf('/') < 0 ? "\\" : "/";
		}

		static bool IsAbsolute(string s)
		{
			return s.Length > 0 && (IsSeparator(s[0]) || SchemeLength(s) > 0 || (s.Length > 1 && s[1] == ':'));
		}

		// Length of the scheme before ':' (more than one letter, so that a drive letter isn't one).
		static int SchemeLength(string s)
		{
			int i = s.IndexOf(':');
			if (i < 2)
				return 0;
			for (int k = 0; k < i; k++)
				if (!char.IsLetterOrDigit(s[k]) && s[k] != '+' && s[k] != '-' && s[k] != '.')
					return 0;
			return i;
		}

		#region Properties

		public string Scheme
		{
			get
			{
				int n = SchemeLength(mUrl);
				return n > 0 ? mUrl.Substring(0, n).ToLowerInvariant() : "file";
			}
		}

		public bool IsEmpty
		{
			get { return mUrl.Length == 0; }
		}

		public string Title
		{
			get { return mTitle ?? NameWithoutExtension; }
			set { mTitle = value; }
		}

		public string OpenAs
		{
			get { return mOpenAs; }
			set { mOpenAs = value; }
		}

		public object Tag
		{
			get { return mTag; }
			set { mTag = value; }
		}

		/// <summary>Open a copy of the file as a new document rather than the file itself.</summary>
		public bool OpenAsTemplate
		{
			get { return mOpenAsTemplate; }
			set { mOpenAsTemplate = value; }
		}

		/// <summary>No scheme, no root and no drive: a link to be read against a folder.</summary>
		public bool IsRelative
		{
			get { return !IsAbsolute(mUrl); }
		}

		/// <summary>The last part of the location, with its extension.</summary>
		public string Name
		{
			get
			{
				string s = mUrl.TrimEnd('/', '\\');
				int i = Math.Max(s.LastIndexOf('/'), s.LastIndexOf('\\'));
				if (i < 0)
					i = SchemeLength(s);
				return i >= 0 && i < s.Length && (IsSeparator(s[i]) || s[i] == ':') ? s.Substring(i + 1) : s;
			}
		}

		public string NameWithoutExtension
		{
			get
			{
				string n = Name;
				int i = n.LastIndexOf('.');
				return i > 0 ? n.Substring(0, i) : n;
			}
		}

		/// <summary>The extension without its dot; setting it replaces it.</summary>
		public string Extension
		{
			get
			{
				string n = Name;
				int i = n.LastIndexOf('.');
				return i >= 0 ? n.Substring(i + 1) : "";
			}
			set { mUrl = ToExtension(value).ToString(); }
		}

		#endregion

		#region Paths

		public string ToFileSystemPath()
		{
			int n = SchemeLength(mUrl);
			if (n == 0)
				return Native(mUrl);
			string scheme = mUrl.Substring(0, n).ToLowerInvariant();
			string rest = mUrl.Substring(n + 1);
			switch (scheme)
			{
				case "resources":
					return JoinNative(InstallationFolder, rest);
				case "applanguage":
					return JoinNative(LanguageFolder, rest);
			}
			return mUrl;
		}

		static string Native(string s)
		{
			char o = System.IO.Path.DirectorySeparatorChar == '/' ? '\\' : '/';
			return s.Replace(o, System.IO.Path.DirectorySeparatorChar);
		}

		static string JoinNative(string folder, string rest)
		{
			return System.IO.Path.Combine(folder, Native(rest).TrimStart(System.IO.Path.DirectorySeparatorChar));
		}

		/// <summary>The program's installation folder: that of the entry assembly, or the application base.</summary>
		static string InstallationFolder
		{
			get
			{
				Assembly a = Assembly.GetEntryAssembly();
				return a != null && !string.IsNullOrEmpty(a.Location) ? System.IO.Path.GetDirectoryName(a.Location) : AppDomain.CurrentDomain.BaseDirectory;
			}
		}

		/// <summary>The folder of the user interface language under Languages, English where it has none.</summary>
		static string LanguageFolder
		{
			get
			{
				string root = System.IO.Path.Combine(InstallationFolder, "Languages");
				string own = System.IO.Path.Combine(root, System.Globalization.CultureInfo.CurrentUICulture.TwoLetterISOLanguageName);
				return Directory.Exists(own) ? own : System.IO.Path.Combine(root, "en");
			}
		}

		public string ToUIString()
		{
			return Scheme == "file" || Scheme == "resources" || Scheme == "applanguage" ? ToFileSystemPath() : mUrl;
		}

		public Url ToUrl()
		{
			return this;
		}

		public IUrl ToFolder()
		{
			string s = mUrl.TrimEnd('/', '\\');
			int i = Math.Max(s.LastIndexOf('/'), s.LastIndexOf('\\'));
			if (i < 0)
			{
				int n = SchemeLength(s);
				return new Url(n > 0 ? s.Substring(0, n + 1) : "");
			}
			return new Url(s.Substring(0, i + 1));
		}

		public IUrl AddFolder(string name)
		{
			string s = Combine(this, name);
			return new Url(s.Length > 0 && !IsSeparator(s[s.Length - 1]) ? s + Separator(s) : s);
		}

		public IUrl AddFile(string name)
		{
			return new Url(this, name);
		}

		public IUrl AddFile(string name, string extension)
		{
			return new Url(this, name, extension);
		}

		/// <summary>Joins in place: this location becomes the folder under it.</summary>
		public void AppendFolder(string name)
		{
			mUrl = AddFolder(name).ToString();
		}

		/// <summary>Joins in place: this location becomes the file under it.</summary>
		public void AppendFile(string name)
		{
			mUrl = Combine(this, name);
		}

		public void AppendFile(string name, string extension)
		{
			AppendFile(JoinExtension(name, extension));
		}

		/// <summary>The name with ".extension" added after it (a folder stays a folder).</summary>
		public IUrl AddExtension(string extension)
		{
			string trimmed = mUrl.TrimEnd('/', '\\');
			return new Url(trimmed + "." + extension.TrimStart('.') + mUrl.Substring(trimmed.Length));
		}

		public IUrl ToExtension(string extension)
		{
			string n = Name;
			string folder = mUrl.Substring(0, mUrl.TrimEnd('/', '\\').Length - n.Length);
			int i = n.LastIndexOf('.');
			return new Url(folder + JoinExtension(i > 0 ? n.Substring(0, i) : n, extension));
		}

		/// <summary>The relative link from the folder to this location, with '/' separators.</summary>
		public Url ToRelative(IUrl folder)
		{
			if (folder == null)
				return this;	// no folder (a temporary project's): the location stays whole
			string[] mine = Parts(ToFileSystemPath());
			string[] other = Parts(folder.ToFileSystemPath());
			// a folder keeps its trailing '/' (and is "" relative to itself); a file keeps its name
			bool folderItself = mUrl.Length > 0 && IsSeparator(mUrl[mUrl.Length - 1]);
			int common = 0;
			while (common < mine.Length - (folderItself ? 0 : 1) && common < other.Length && string.Equals(mine[common], other[common], StringComparison.OrdinalIgnoreCase))
				common++;
			if (common == 0)
				return this;
			StringBuilder sb = new StringBuilder();
			for (int k = common; k < other.Length; k++)
				sb.Append("../");
			sb.Append(string.Join("/", mine, common, mine.Length - common));
			if (folderItself && common < mine.Length)
				sb.Append('/');
			return new Url(sb.ToString());
		}

		/// <summary>The location as it is kept relative to a root folder (the same link as ToRelative).</summary>
		public Url ToRootFrom(IUrl folder)
		{
			return ToRelative(folder);
		}

		public string ToRelativeFileNameAndExtension(IUrl folder)
		{
			return ToRelative(folder).ToString();
		}

		public string ToRelativeFileName(IUrl folder)
		{
			string s = ToRelativeFileNameAndExtension(folder);
			string ext = Extension;
			return ext.Length > 0 ? s.Substring(0, s.Length - ext.Length - 1) : s;
		}

		/// <summary>The location without "scheme:".</summary>
		public Url ToNoScheme()
		{
			int n = SchemeLength(mUrl);
			return new Url(n > 0 ? mUrl.Substring(n + 1) : mUrl);
		}

		/// <summary>The file-system path of the folder that holds this location.</summary>
		public string ToFolderPath()
		{
			return ToFolder().ToFileSystemPath();
		}

		/// <summary>The link in CSS form: url('…').</summary>
		public string ToCssUrl()
		{
			return "url('" + mUrl.Replace('\\', '/').Replace("'", "\\'") + "')";
		}

		static string[] Parts(string path)
		{
			List<string> parts = new List<string>(path.Split('/', '\\'));
			// the folder's own trailing separator leaves an empty last part
			if (parts.Count > 0 && parts[parts.Count - 1].Length == 0)
				parts.RemoveAt(parts.Count - 1);
			return parts.ToArray();
		}

		/// <summary>True where the extension is one of a ';' or ',' separated list (dots allowed).</summary>
		public bool HasExtensionIn(string extensions)
		{
			if (string.IsNullOrEmpty(extensions))
				return false;
			string ext = Extension;
			foreach (string e in extensions.Split(';', ',', ' ', '|'))
			{
				string x = e.Trim().TrimStart('*').TrimStart('.');
				if (x.Length > 0 && string.Equals(x, ext, StringComparison.OrdinalIgnoreCase))
					return true;
			}
			return false;
		}

		public bool IsPrefixOf(IUrl url)
		{
			if (url == null)
				return false;
			string me = ToFileSystemPath();
			return url.ToFileSystemPath().StartsWith(me, StringComparison.OrdinalIgnoreCase);
		}

		public bool DoesFileExist()
		{
			return File.Exists(ToFileSystemPath());
		}

		public bool DoesDirectoryExist()
		{
			return Directory.Exists(ToFileSystemPath());
		}

		/// <summary>The name without its extension.</summary>
		public string GetFileName()
		{
			return NameWithoutExtension;
		}

		public string GetFileNameAndExtension()
		{
			return Name;
		}

		public DateTime GetLastWriteTime()
		{
			return File.GetLastWriteTime(ToFileSystemPath());
		}

		public long GetByteSize()
		{
			return new FileInfo(ToFileSystemPath()).Length;
		}

		/// <summary>The time the file (or folder) was last written, DateTime.MinValue where there is none.</summary>
		public DateTime TryGetLastWriteTime()
		{
			string path = ToFileSystemPath();
			return File.Exists(path) ? File.GetLastWriteTime(path) : Directory.Exists(path) ? Directory.GetLastWriteTime(path) : DateTime.MinValue;
		}

		#endregion

		#region Statics

		public static IUrl StartupPath
		{
			get { return new Url(InstallationFolder).AddFolder(""); }
		}

		public static IUrl UserDocumentsPath
		{
			get { return new Url(Environment.GetFolderPath(Environment.SpecialFolder.Personal)).AddFolder(""); }
		}

		public static IUrl UserApplicationDataPath
		{
			get { return new Url(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData)).AddFolder(GlobalVariables.ProgramTitle); }
		}

		public static IUrl UserTempPath
		{
			get { return new Url(System.IO.Path.GetTempPath()).AddFolder(""); }
		}

		/// <summary>A temporary folder of this program, made on first use.</summary>
		public static IUrl ApplicationTempPath
		{
			get
			{
				IUrl u = UserTempPath.AddFolder(GlobalVariables.ProgramTitle);
				Directory.CreateDirectory(u.ToFileSystemPath());
				return u;
			}
		}

		/// <summary>The image file extensions that the program reads.</summary>
		public static StringList KnownImageFileExtensions
		{
			get { return new StringList("bmp;gif;jpg;jpeg;png;tif;tiff;emf;wmf;ico", ';'); }
		}

		public static Url GenerateTemporary(string extension)
		{
			return GenerateTemporary(ApplicationTempPath, null, extension);
		}

		/// <summary>A not yet existing file name in the folder, starting with the prefix.</summary>
		public static Url GenerateTemporary(IUrl folder, string prefix, string extension)
		{
			while (true)
			{
				Url u = new Url(folder, JoinExtension((prefix ?? "tmp") + Guid.NewGuid().ToString("N").Substring(0, 8), extension));
				if (!u.DoesFileExist() && !u.DoesDirectoryExist())
					return u;
			}
		}

		public static Url GenerateTemporaryDirectory(string prefix)
		{
			Url u = GenerateTemporary(ApplicationTempPath, prefix, null).AddFolder("").ToUrl();
			Directory.CreateDirectory(u.ToFileSystemPath());
			return u;
		}

		/// <summary>"png;jpg" becomes "*.png;*.jpg", as file dialogs and CollectFiles take it.</summary>
		public static string ExtensionListToPatternList(string extensions)
		{
			List<string> patterns = new List<string>();
			foreach (string e in (extensions ?? "").Split(';', ','))
				if (e.Trim().Length > 0)
					patterns.Add("*." + e.Trim().TrimStart('*').TrimStart('.'));
			return string.Join(";", patterns.ToArray());
		}

		/// <summary>The text with every character that a file name can't hold replaced by '_'.</summary>
		public static string ToSafeFilename(string name)
		{
			StringBuilder sb = new StringBuilder(name ?? "");
			char[] bad = System.IO.Path.GetInvalidFileNameChars();
			for (int i = 0; i < sb.Length; i++)
				if (Array.IndexOf(bad, sb[i]) >= 0 || sb[i] == '\\' || sb[i] == '/' || sb[i] == ':' || sb[i] == '*' || sb[i] == '?' || sb[i] == '"' || sb[i] == '<' || sb[i] == '>' || sb[i] == '|')
					sb[i] = '_';
			return sb.ToString();
		}

		#endregion

		#region Object

		public override string ToString()
		{
			return mUrl;
		}

		public override bool Equals(object obj)
		{
			IUrl u = obj as IUrl;
			return u != null && string.Equals(Native(mUrl), Native(u.ToString()), StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>Equal as locations, whatever the separators or letter case.</summary>
		public bool EqualsPlain(IUrl url)
		{
			return url != null && string.Equals(Native(ToFileSystemPath()).TrimEnd(System.IO.Path.DirectorySeparatorChar), Native(url.ToFileSystemPath()).TrimEnd(System.IO.Path.DirectorySeparatorChar), StringComparison.OrdinalIgnoreCase);
		}

		public override int GetHashCode()
		{
			return Native(mUrl).ToLowerInvariant().GetHashCode();
		}

		public int CompareTo(object obj)
		{
			return string.Compare(mUrl, obj == null ? "" : obj.ToString(), StringComparison.OrdinalIgnoreCase);
		}

		#endregion
	}

	public class UrlList : List<Url>
	{
		public UrlList()
		{
		}

		public UrlList(IEnumerable<Url> urls)
			: base(urls)
		{
		}

		public UrlList(IEnumerable<string> urls)
		{
			foreach (string u in urls)
				Add(new Url(u));
		}

		public UrlList(IUrl url)
		{
			Add(url.ToUrl());
		}

		public void Add(IUrl url)
		{
			base.Add(url.ToUrl());
		}

		public int IndexOf(IUrl url)
		{
			return url == null ? -1 : base.IndexOf(url.ToUrl());
		}

		public bool Contains(IUrl url)
		{
			return IndexOf(url) >= 0;
		}

		public bool AddUnique(Url url)
		{
			if (Contains(url))
				return false;
			Add(url);
			return true;
		}

		public UrlList Duplicate()
		{
			return new UrlList(this);
		}

		/// <summary>The first location with this name (and extension), or null.</summary>
		public Url FindFileName(string name)
		{
			return Find(u => string.Equals(u.Name, name, StringComparison.OrdinalIgnoreCase));
		}

		/// <summary>The first location that the url lies under, or null.</summary>
		public Url FindPrefixer(IUrl url)
		{
			return Find(u => u.IsPrefixOf(url));
		}

		public void RemoveFileWithExtensions(string extensions)
		{
			RemoveAll(u => u.HasExtensionIn(extensions));
		}

		/// <summary>Makes every location relative to the root folder.</summary>
		public void MakeRootFrom(IUrl root)
		{
			for (int i = 0; i < Count; i++)
				this[i] = this[i].ToRootFrom(root);
		}

		public void SortOnName()
		{
			Sort((a, b) => string.Compare(a.Name, b.Name, StringComparison.OrdinalIgnoreCase));
		}

		public void SortOnTitle()
		{
			Sort((a, b) => string.Compare(a.Title, b.Title, StringComparison.CurrentCultureIgnoreCase));
		}

		/// <summary>Newest first.</summary>
		public void SortOnDescendingWriteTime()
		{
			Sort((a, b) => b.TryGetLastWriteTime().CompareTo(a.TryGetLastWriteTime()));
		}
	}
}
