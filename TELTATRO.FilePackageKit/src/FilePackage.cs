using System;
using System.IO;
using System.IO.Compression;
using TELTATRO.CoreKit;

namespace TELTATRO.FilePackageKit
{
	/// <summary>
	/// A zip package (such as an Open XML file) read from disk, whose files can be unpacked into a
	/// folder with their paths kept.
	/// </summary>
	public class FilePackage : IDisposable
	{
		private ZipArchive mArchive;

		public void Load(IUrl package)
		{
			Dispose();
			mArchive = ZipFile.OpenRead(package.ToFileSystemPath());
		}

		/// <summary>
		/// Writes every file of the package under the folder, creating the folders on the way.
		/// Without overwrite an existing file stops the unpacking with an IOException.
		/// </summary>
		public void Unpack(IUrl folder, bool overwrite)
		{
			string root = Path.GetFullPath(folder.ToFileSystemPath());
			Directory.CreateDirectory(root);
			foreach (ZipArchiveEntry entry in mArchive.Entries)
			{
				string path = Path.Combine(root, Uri.UnescapeDataString(entry.FullName));
				if (entry.FullName.EndsWith("/"))
				{
					Directory.CreateDirectory(path);
					continue;
				}
				Directory.CreateDirectory(Path.GetDirectoryName(path));
				entry.ExtractToFile(path, overwrite);
			}
		}

		public void Dispose()
		{
			if (mArchive != null)
			{
				mArchive.Dispose();
				mArchive = null;
			}
		}
	}
}
