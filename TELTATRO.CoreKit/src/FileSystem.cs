using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace TELTATRO.CoreKit
{
	/// <summary>
	/// How CollectFiles/CollectFolders and CopyContents walk a folder tree. They descend into
	/// subfolders unless DontRecurseDir (Flat) is given; the other names ask for that default walk.
	/// </summary>
	[Flags]
	public enum FileTreeOperation
	{
		None = 0,
		Default = None,
		All = None,
		Files = None,
		FilesOnly = None,
		DocumentsOnly = None,
		Relative = None,
		Recursive = None,
		InitialFolder = None,
		DontRecurseDir = 1,
		Flat = DontRecurseDir,
		/// <summary>The subfolders' entries come before the folder's own.</summary>
		RecusiveFirst = 2,
		/// <summary>CollectFolders lists the top folder itself too.</summary>
		IncludeTopFolder = 4,
		/// <summary>Read-only subfolders are left out.</summary>
		SkipReadOnlyDirectories = 8,
		/// <summary>CopyContents makes no folder that receives no file.</summary>
		HideEmptyDirectories = 16
	}

	/// <summary>Which files CopyContents copies where the destination file exists already.</summary>
	public enum FileCopy
	{
		Always,
		IgnoreExisting,
		OnlyCopyIfNewer,
		If_Newer = OnlyCopyIfNewer
	}

	/// <summary>Whether CopyContents copies the subfolders of the source folder.</summary>
	public enum FolderCopy
	{
		Always,
		Create = Always,
		IncludeSubFolders = Always,
		TopFolderOnly
	}

	/// <summary>What becomes of a read-only destination, and of the copy's read-only flag.</summary>
	public enum ReadOnlyAction
	{
		/// <summary>The copy keeps the source's flags; a read-only destination makes the copy fail.</summary>
		DontReset,
		Leave = DontReset,
		Ignore = DontReset,
		/// <summary>A read-only destination is refused before anything is written.</summary>
		Disallow,
		/// <summary>The read-only flag is cleared on the destination before and on the copy after.</summary>
		ClearReadOnly,
		Remove = ClearReadOnly
	}

	/// <summary>What CopyFile does with a destination file that exists already.</summary>
	public enum DeleteOldAction
	{
		/// <summary>It is overwritten.</summary>
		DontDelete,
		MaintainFile = DontDelete,
		/// <summary>The user is asked first; no leaves it as it is.</summary>
		Prompt
	}

	/// <summary>What CopyContents does to each copied file afterwards.</summary>
	public enum PostCopyAction
	{
		None,
		/// <summary>Its read-only flag is cleared.</summary>
		Unprotect
	}

	/// <summary>File and folder jobs on IUrl locations. Try* methods keep their exception in LastException.</summary>
	public class FileSystem
	{
		public static readonly FileSystem Shared = new FileSystem();

		Exception mLastException;

		public FileSystem()
		{
		}

		public Exception LastException
		{
			get { return mLastException; }
		}

		public string LastExceptionString
		{
			get { return mLastException == null ? "" : mLastException.Message; }
		}

		bool Try(Action job)
		{
			try
			{
				job();
				mLastException = null;
				return true;
			}
			catch (Exception ex)
			{
				mLastException = ex;
				return false;
			}
		}

		static string P(IUrl url)
		{
			return url.ToFileSystemPath();
		}

		#region Folders

		public bool DoesDirectoryExist(IUrl url)
		{
			return Directory.Exists(P(url));
		}

		public bool DoesFileExist(IUrl url)
		{
			return File.Exists(P(url));
		}

		public void CreateDirectory(IUrl url)
		{
			Directory.CreateDirectory(P(url));
		}

		public bool TryCreateDirectory(IUrl url)
		{
			return Try(() => CreateDirectory(url));
		}

		/// <summary>Deletes the folder with all it holds; a folder that isn't there is no error.</summary>
		public void DeleteFolder(IUrl url)
		{
			string path = P(url);
			if (!Directory.Exists(path))
				return;
			foreach (string f in Directory.GetFiles(path, "*", SearchOption.AllDirectories))
				File.SetAttributes(f, FileAttributes.Normal);
			Directory.Delete(path, true);
		}

		public bool TryDeleteFolder(IUrl url)
		{
			return Try(() => DeleteFolder(url));
		}

		#endregion

		#region Collect

		// "*.bmp;*.jpg" as one regular expression over file names, case-insensitive.
		static Regex PatternRegex(string patterns)
		{
			List<string> parts = new List<string>();
			foreach (string p in (patterns ?? "*").Split(';', ','))
			{
				string t = p.Trim();
				if (t.Length == 0)
					continue;
				if (t == "*.*")
					t = "*";
				parts.Add("^" + Regex.Escape(t).Replace("\\*", ".*").Replace("\\?", ".") + "$");
			}
			return new Regex(parts.Count == 0 ? "^$" : string.Join("|", parts.ToArray()), RegexOptions.IgnoreCase);
		}

		void Walk(string folder, Regex match, FileTreeOperation op, bool files, UrlList list, bool top)
		{
			if (!Directory.Exists(folder))
				return;
			bool recurse = (op & FileTreeOperation.DontRecurseDir) == 0;
			string[] subs = Directory.GetDirectories(folder);
			Array.Sort(subs, StringComparer.OrdinalIgnoreCase);
			List<Url> own = new List<Url>();
			if (files)
			{
				string[] names = Directory.GetFiles(folder);
				Array.Sort(names, StringComparer.OrdinalIgnoreCase);
				foreach (string f in names)
					if (match.IsMatch(System.IO.Path.GetFileName(f)))
						own.Add(new Url(f));
			}
			else
			{
				if (top && (op & FileTreeOperation.IncludeTopFolder) != 0)
					own.Add(new Url(folder).AddFolder("").ToUrl());
				foreach (string d in subs)
					if (match.IsMatch(System.IO.Path.GetFileName(d)))
						own.Add(new Url(d).AddFolder("").ToUrl());
			}
			bool first = (op & FileTreeOperation.RecusiveFirst) != 0;
			if (!first)
				list.AddRange(own);
			if (recurse)
			{
				foreach (string d in subs)
				{
					if ((op & FileTreeOperation.SkipReadOnlyDirectories) != 0 && (File.GetAttributes(d) & FileAttributes.ReadOnly) != 0)
						continue;
					Walk(d, match, op, files, list, false);
				}
			}
			if (first)
				list.AddRange(own);
		}

		public UrlList CollectFiles(IUrl folder)
		{
			return CollectFiles(folder, "*", FileTreeOperation.Default);
		}

		public UrlList CollectFiles(IUrl folder, string patterns)
		{
			return CollectFiles(folder, patterns, FileTreeOperation.Default);
		}

		public UrlList CollectFiles(IUrl folder, string patterns, FileTreeOperation op)
		{
			UrlList list = new UrlList();
			CollectFiles(folder, list, patterns, op);
			return list;
		}

		/// <summary>Adds the files under the folder whose names match one of the ';' separated patterns.</summary>
		public void CollectFiles(IUrl folder, UrlList list, string patterns, FileTreeOperation op)
		{
			Walk(P(folder), PatternRegex(patterns), op, true, list, true);
		}

		public UrlList CollectFolders(IUrl folder, string patterns, FileTreeOperation op)
		{
			UrlList list = new UrlList();
			CollectFolders(folder, list, patterns, op);
			return list;
		}

		/// <summary>Adds the folders under the folder (as folder locations) whose names match a pattern.</summary>
		public void CollectFolders(IUrl folder, UrlList list, string patterns, FileTreeOperation op)
		{
			Walk(P(folder), PatternRegex(patterns), op, false, list, true);
		}

		#endregion

		#region Copy, move, delete

		public void CopyFile(IUrl source, IUrl destination)
		{
			CopyFile(source, destination, DeleteOldAction.DontDelete, ReadOnlyAction.DontReset);
		}

		/// <summary>Copies the file, making the destination's folder where needed.</summary>
		public void CopyFile(IUrl source, IUrl destination, DeleteOldAction deleteOld, ReadOnlyAction readOnly)
		{
			string src = P(source), dst = P(destination);
			if (File.Exists(dst))
			{
				if (deleteOld == DeleteOldAction.Prompt && MessageBox.Show(string.Format("Replace {0}?", destination.ToUIString()), GlobalVariables.ProgramTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
					return;
				bool locked = (File.GetAttributes(dst) & FileAttributes.ReadOnly) != 0;
				if (locked && readOnly == ReadOnlyAction.Disallow)
					throw new IOException(string.Format("The file {0} is read-only", destination.ToUIString()));
				if (locked && readOnly == ReadOnlyAction.ClearReadOnly)
					File.SetAttributes(dst, File.GetAttributes(dst) & ~FileAttributes.ReadOnly);
			}
			string dir = System.IO.Path.GetDirectoryName(dst);
			if (!string.IsNullOrEmpty(dir))
				Directory.CreateDirectory(dir);
			File.Copy(src, dst, true);
			if (readOnly == ReadOnlyAction.ClearReadOnly)
				File.SetAttributes(dst, File.GetAttributes(dst) & ~FileAttributes.ReadOnly);
		}

		public bool TryCopyFile(IUrl source, IUrl destination)
		{
			return Try(() => CopyFile(source, destination));
		}

		/// <summary>
		/// Copies the files of the source folder that match the include patterns and none of the
		/// exclude patterns into the destination folder, keeping their relative places.
		/// </summary>
		public void CopyContents(FileCopy copy, IUrl source, IUrl destination, string include, string exclude,
			FileTreeOperation op, FolderCopy folders, ReadOnlyAction readOnly, PostCopyAction post)
		{
			if (folders == FolderCopy.TopFolderOnly)
				op |= FileTreeOperation.DontRecurseDir;
			string root = P(source.AddFolder(""));
			Regex skip = string.IsNullOrEmpty(exclude) ? null : PatternRegex(exclude);
			if ((op & FileTreeOperation.HideEmptyDirectories) == 0)
			{
				CreateDirectory(destination);
				if ((op & FileTreeOperation.DontRecurseDir) == 0)
					foreach (string d in Directory.GetDirectories(root, "*", SearchOption.AllDirectories))
						Directory.CreateDirectory(System.IO.Path.Combine(P(destination), d.Substring(root.Length)));
			}
			foreach (IUrl file in CollectFiles(source, include, op))
			{
				if (skip != null && skip.IsMatch(file.Name))
					continue;
				string from = P(file);
				IUrl target = new Url(System.IO.Path.Combine(P(destination), from.Substring(root.Length)));
				string to = P(target);
				if (File.Exists(to))
				{
					if (copy == FileCopy.IgnoreExisting)
						continue;
					if (copy == FileCopy.OnlyCopyIfNewer && File.GetLastWriteTimeUtc(to) >= File.GetLastWriteTimeUtc(from))
						continue;
				}
				CopyFile(file, target, DeleteOldAction.DontDelete, readOnly);
				if (post == PostCopyAction.Unprotect)
					File.SetAttributes(to, File.GetAttributes(to) & ~FileAttributes.ReadOnly);
			}
		}

		/// <summary>Moves a file or a folder, replacing a destination file.</summary>
		public void MoveFile(IUrl source, IUrl destination)
		{
			string src = P(source).TrimEnd(System.IO.Path.DirectorySeparatorChar), dst = P(destination).TrimEnd(System.IO.Path.DirectorySeparatorChar);
			if (Directory.Exists(src))
			{
				Directory.Move(src, dst);
				return;
			}
			string dir = System.IO.Path.GetDirectoryName(dst);
			if (!string.IsNullOrEmpty(dir))
				Directory.CreateDirectory(dir);
			if (File.Exists(dst))
				File.Delete(dst);
			File.Move(src, dst);
		}

		/// <summary>Deletes the file; a file that isn't there is no error.</summary>
		public void DeleteFile(IUrl url)
		{
			string path = P(url);
			if (!File.Exists(path))
				return;
			File.SetAttributes(path, FileAttributes.Normal);
			File.Delete(path);
		}

		public bool TryDeleteFile(IUrl url)
		{
			return Try(() => DeleteFile(url));
		}

		/// <summary>
		/// Moves the file or folder to the recycle bin (on Windows), or to the desktop trash
		/// (~/.local/share/Trash) elsewhere.
		/// </summary>
		public void Recycle(IUrl url)
		{
			string path = P(url).TrimEnd(System.IO.Path.DirectorySeparatorChar);
			bool folder = Directory.Exists(path);
			if (!folder && !File.Exists(path))
				return;
			if (Environment.OSVersion.Platform == PlatformID.Win32NT)
			{
				if (folder)
					Microsoft.VisualBasic.FileIO.FileSystem.DeleteDirectory(path, Microsoft.VisualBasic.FileIO.UIOption.OnlyErrorDialogs, Microsoft.VisualBasic.FileIO.RecycleOption.SendToRecycleBin);
				else
					Microsoft.VisualBasic.FileIO.FileSystem.DeleteFile(path, Microsoft.VisualBasic.FileIO.UIOption.OnlyErrorDialogs, Microsoft.VisualBasic.FileIO.RecycleOption.SendToRecycleBin);
				return;
			}
			string trash = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Trash");
			Directory.CreateDirectory(System.IO.Path.Combine(trash, "files"));
			Directory.CreateDirectory(System.IO.Path.Combine(trash, "info"));
			string name = System.IO.Path.GetFileName(path);
			string target = System.IO.Path.Combine(trash, "files", name);
			for (int i = 2; File.Exists(target) || Directory.Exists(target); i++)
				target = System.IO.Path.Combine(trash, "files", name + "." + i);
			File.WriteAllText(System.IO.Path.Combine(trash, "info", System.IO.Path.GetFileName(target) + ".trashinfo"),
				"[Trash Info]\nPath=" + Uri.EscapeUriString(path) + "\nDeletionDate=" + DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss") + "\n");
			if (folder)
				Directory.Move(path, target);
			else
				File.Move(path, target);
		}

		public void RecycleFolder(IUrl url)
		{
			Recycle(url);
		}

		public bool TryRecycle(IUrl url)
		{
			return Try(() => Recycle(url));
		}

		#endregion

		#region Read and write

		public byte[] ReadBytesFromDisk(IUrl url)
		{
			return File.ReadAllBytes(P(url));
		}

		public string ReadStringFromDisk(IUrl url)
		{
			return File.ReadAllText(P(url));
		}

		/// <summary>The file's bytes in a memory stream, so that the file itself stays free.</summary>
		public MemoryStream MapFile(IUrl url)
		{
			return new MemoryStream(ReadBytesFromDisk(url));
		}

		public void WriteToDisk(byte[] data, IUrl url)
		{
			string dir = System.IO.Path.GetDirectoryName(P(url));
			if (!string.IsNullOrEmpty(dir))
				Directory.CreateDirectory(dir);
			File.WriteAllBytes(P(url), data);
		}

		/// <summary>Writes the whole stream (from its start).</summary>
		public void WriteToDisk(Stream stream, IUrl url)
		{
			MemoryStream ms = stream as MemoryStream;
			if (ms == null)
			{
				ms = new MemoryStream();
				stream.Position = 0;
				stream.CopyTo(ms);
			}
			WriteToDisk(ms.ToArray(), url);
		}

		/// <summary>Writes the text as UTF-8.</summary>
		public void WriteToDisk(string text, IUrl url)
		{
			WriteToDisk(Encoding.UTF8.GetBytes(text), url);
		}

		#endregion

		#region Names and flags

		public bool IsReadOnly(IUrl url)
		{
			string path = P(url);
			return File.Exists(path) && (File.GetAttributes(path) & FileAttributes.ReadOnly) != 0;
		}

		public void SetReadOnly(IUrl url, bool readOnly)
		{
			string path = P(url);
			FileAttributes a = File.GetAttributes(path);
			File.SetAttributes(path, readOnly ? a | FileAttributes.ReadOnly : a & ~FileAttributes.ReadOnly);
		}

		/// <summary>The location itself when nothing is there, else the first free "name2.ext", "name3.ext" ….</summary>
		public IUrl GenerateUniqueUrl(IUrl url)
		{
			IUrl folder = url.ToFolder();
			string name = url.NameWithoutExtension, ext = url.Extension;
			IUrl u = url;
			for (int i = 2; u.DoesFileExist() || u.DoesDirectoryExist(); i++)
				u = folder.AddFile(name + i, ext);
			return u;
		}

		/// <summary>Opens the package file (an XPS or other Open Packaging file) to read and add files.</summary>
		public IFilePackage OpenPackage(IUrl url)
		{
			return new FilePackageFile(url);
		}

		/// <summary>The side file that keeps a file's properties: "name.ext.mcprop" beside it.</summary>
		public IUrl GetFilePropertyFile(IUrl url)
		{
			return url.ToFolder().AddFile(url.Name + ".mcprop");
		}

		#endregion
	}
}

namespace TELTATRO.CoreKit
{
	/// <summary>Files kept inside a package file, named by paths relative to the package's root.</summary>
	public interface IFilePackage : IDisposable
	{
		/// <summary>The folder that AddFile names its files against.</summary>
		IUrl ReferenceFolder { get; set; }
		bool DoesFileExist(IUrl relative);
		Stream GetStream(IUrl relative);
		void AddFile(IUrl file, Stream data);
	}

	/// <summary>An Open Packaging (zip) file through System.IO.Packaging; added files are XML parts.</summary>
	class FilePackageFile : IFilePackage
	{
		System.IO.Packaging.Package mPackage;
		IUrl mReferenceFolder;

		public FilePackageFile(IUrl url)
		{
			string path = url.ToFileSystemPath();
			bool writable = !File.Exists(path) || (File.GetAttributes(path) & FileAttributes.ReadOnly) == 0;
			mPackage = System.IO.Packaging.Package.Open(path, FileMode.OpenOrCreate, writable ? FileAccess.ReadWrite : FileAccess.Read);
		}

		public IUrl ReferenceFolder
		{
			get { return mReferenceFolder; }
			set { mReferenceFolder = value; }
		}

		static Uri PartUri(string relative)
		{
			return System.IO.Packaging.PackUriHelper.CreatePartUri(new Uri(relative.Replace('\\', '/').TrimStart('/'), UriKind.Relative));
		}

		public bool DoesFileExist(IUrl relative)
		{
			return mPackage.PartExists(PartUri(relative.ToString()));
		}

		/// <summary>A copy of the file's bytes.</summary>
		public Stream GetStream(IUrl relative)
		{
			MemoryStream ms = new MemoryStream();
			using (Stream s = mPackage.GetPart(PartUri(relative.ToString())).GetStream(FileMode.Open, FileAccess.Read))
				s.CopyTo(ms);
			ms.Position = 0;
			return ms;
		}

		/// <summary>Adds (or replaces) the file under its path relative to ReferenceFolder.</summary>
		public void AddFile(IUrl file, Stream data)
		{
			Uri uri = PartUri(mReferenceFolder == null ? file.Name : file.ToRelative(mReferenceFolder).ToString());
			if (mPackage.PartExists(uri))
				mPackage.DeletePart(uri);
			System.IO.Packaging.PackagePart part = mPackage.CreatePart(uri, "text/xml", System.IO.Packaging.CompressionOption.Normal);
			using (Stream s = part.GetStream(FileMode.Create, FileAccess.Write))
			{
				data.Position = 0;
				data.CopyTo(s);
			}
		}

		public void Dispose()
		{
			if (mPackage != null)
				mPackage.Close();
			mPackage = null;
		}
	}
}
