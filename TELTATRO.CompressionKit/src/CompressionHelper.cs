using System.IO;
using System.IO.Compression;
using TELTATRO.CoreKit;

namespace TELTATRO.CompressionKit
{
	/// <summary>
	/// Packs a file into a zip archive that holds it as its one entry, under its own name.
	/// </summary>
	public class CompressionHelper
	{
		private int mCompressionLevel = 6;

		/// <summary>
		/// The zlib scale: 0 stores, 1 to 5 compress fast, 6 to 9 compress best.
		/// </summary>
		public int CompressionLevel
		{
			get { return mCompressionLevel; }
			set { mCompressionLevel = value; }
		}

		private System.IO.Compression.CompressionLevel Level
		{
			get
			{
				if (mCompressionLevel <= 0)
				{
					return System.IO.Compression.CompressionLevel.NoCompression;
				}
				return mCompressionLevel < 6 ? System.IO.Compression.CompressionLevel.Fastest : System.IO.Compression.CompressionLevel.Optimal;
			}
		}

		/// <summary>
		/// Writes target as a zip archive of source; an existing target is replaced. With
		/// deleteSource the source file is deleted once the archive is written.
		/// </summary>
		public void DoCompressFile(IUrl source, IUrl target, bool deleteSource)
		{
			string sourcePath = source.ToFileSystemPath();
			using (FileStream stream = new FileStream(target.ToFileSystemPath(), FileMode.Create))
			using (ZipArchive archive = new ZipArchive(stream, ZipArchiveMode.Create))
			{
				ZipArchiveEntry entry = archive.CreateEntry(Path.GetFileName(sourcePath), Level);
				using (Stream output = entry.Open())
				using (FileStream input = File.OpenRead(sourcePath))
				{
					input.CopyTo(output);
				}
			}
			if (deleteSource)
			{
				File.Delete(sourcePath);
			}
		}
	}
}
