/*
 * Checks two archive helpers against System.IO.Compression: FilePackage unpacks a zip into a
 * folder tree, and CompressionHelper compresses a single file into a zip. Each test works in its
 * own temporary folder, which Dispose deletes with its contents.
 */
using System;
using System.IO;
using System.IO.Compression;
using TELTATRO.CompressionKit;
using TELTATRO.CoreKit;
using TELTATRO.FilePackageKit;
using Xunit;

namespace Tests
{
	public class PackageTests : IDisposable
	{
		private readonly string mFolder = Path.Combine(Path.GetTempPath(), "package-" + Guid.NewGuid().ToString("N"));

		public PackageTests()
		{
			Directory.CreateDirectory(mFolder);
		}

		public void Dispose()
		{
			Directory.Delete(mFolder, true);
		}

		[Fact]
		public void ZipPackageIsUnpackedWithItsFolders()
		{
			string zip = Path.Combine(mFolder, "in.zip");
			using (ZipArchive archive = ZipFile.Open(zip, ZipArchiveMode.Create))
			{
				// The names include a bracketed root entry, a nested path and an escaped space, as
				// found in Office packages.
				foreach (string name in new[] { "[Content_Types].xml", "ppt/slides/slide1.xml", "ppt/media/image%201.png" })
				{
					using (StreamWriter writer = new StreamWriter(archive.CreateEntry(name).Open()))
					{
						writer.Write("content of " + name);
					}
				}
			}
			string target = Path.Combine(mFolder, "out");
			using (FilePackage package = new FilePackage())
			{
				package.Load(new Url(zip));
				package.Unpack(new Url(target), false);
				Assert.Equal("content of ppt/slides/slide1.xml", File.ReadAllText(Path.Combine(target, "ppt", "slides", "slide1.xml")));
				Assert.Equal("content of [Content_Types].xml", File.ReadAllText(Path.Combine(target, "[Content_Types].xml")));
				// Part names are URIs: an escaped space is a space in the file name.
				Assert.True(File.Exists(Path.Combine(target, "ppt", "media", "image 1.png")));
				// Without overwrite, files already there are left alone and stop the unpacking.
				Assert.Throws<IOException>(() => package.Unpack(new Url(target), false));
				package.Unpack(new Url(target), true);
			}
		}

		[Fact]
		public void CompressedMovieIsAZipOfTheFile()
		{
			string movie = Path.Combine(mFolder, "Movie.mcmovie");
			// 10000 identical characters compress far below the 1000-byte bound checked below.
			File.WriteAllText(movie, new string('x', 10000));
			string zipped = Path.Combine(mFolder, "Movie.mcmoviez");
			CompressionHelper helper = new CompressionHelper();
			helper.CompressionLevel = 9;
			// 9 is the highest compression level, and the source file is expected to stay in place
			// afterwards.
			helper.DoCompressFile(new Url(movie), new Url(zipped), false);

			Assert.True(File.Exists(movie));
			Assert.True(new FileInfo(zipped).Length < 1000);
			using (ZipArchive archive = ZipFile.OpenRead(zipped))
			{
				Assert.Single(archive.Entries);
				// The single entry is named after the source file alone, without its folder.
				Assert.Equal("Movie.mcmovie", archive.Entries[0].FullName);
				using (StreamReader reader = new StreamReader(archive.Entries[0].Open()))
				{
					Assert.Equal(new string('x', 10000), reader.ReadToEnd());
				}
			}
		}
	}
}
