using System;
using System.IO;
using TELTATRO.CoreKit;

namespace TELTATRO.ReplicatedFileSystemKit
{
	// The files of a project as the program changes them; a change is refused outside the root.
	public abstract class RfsFileSystem
	{
		// The files below the folder, deepest first.
		public abstract UrlList CollectFiles(IUrl folder);
		public abstract void DeleteFile(IUrl url);
		// Removes the folder and what is left in it.
		public abstract void DeleteFolder(IUrl folder);
	}

	// The files on the local disk.
	public class RfsNativeFileSystem : RfsFileSystem
	{
		private string mRoot;

		public RfsNativeFileSystem(IUrl root)
		{
			mRoot = Path.GetFullPath(root.ToFileSystemPath());
		}

		private string Check(IUrl url)
		{
			string path = Path.GetFullPath(url.ToFileSystemPath());
			if (!path.StartsWith(mRoot.TrimEnd('/', '\\'), StringComparison.OrdinalIgnoreCase))
			{
				throw new InvalidOperationException(string.Format("{0} is outside of {1}.", path, mRoot));
			}
			return path;
		}

		public override UrlList CollectFiles(IUrl folder)
		{
			UrlList urls = new UrlList();
			string path = Check(folder);
			if (Directory.Exists(path))
			{
				foreach (string file in Directory.GetFiles(path, "*", SearchOption.AllDirectories))
				{
					urls.Add(new Url(file));
				}
			}
			return urls;
		}

		public override void DeleteFile(IUrl url)
		{
			string path = Check(url);
			if (File.Exists(path))
			{
				File.SetAttributes(path, FileAttributes.Normal);
				File.Delete(path);
			}
		}

		public override void DeleteFolder(IUrl folder)
		{
			string path = Check(folder);
			if (Directory.Exists(path))
			{
				Directory.Delete(path, true);
			}
		}
	}
}
