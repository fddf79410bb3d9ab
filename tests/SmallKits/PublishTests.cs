/*
 * Exercises publishing, where a file publisher copies a generated output folder to a directory
 * relative to the project, and a credential store keeps logins in the registry. Run configures a
 * publisher and publishes once, and the tests compare what each run uploaded and removed. Dispose
 * deletes the temporary folder; there is no constructor, so the files written by the first test or
 * an explicit call in the second test create it.
 */
using System;
using System.IO;
using TELTATRO.CoreKit;
using TELTATRO.PublishingKit;
using Xunit;

namespace Tests
{
	public class PublishTests : IDisposable
	{
		private readonly string mFolder = Path.Combine(Path.GetTempPath(), "publish-" + Guid.NewGuid().ToString("N"));

		public void Dispose()
		{
			Directory.Delete(mFolder, true);
		}

		private string Write(string relative, string text)
		{
			// Everything is written under Output, the publisher's SourceFolder, so relative paths
			// carry over into the published tree.
			string path = Path.Combine(mFolder, "Output", relative);
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			File.WriteAllText(path, text);
			return path;
		}

		private Publisher Run(bool changedOnly, bool removeStale, params string[] files)
		{
			Publisher publisher = Publisher.Create("file");
			publisher.LogFileName = "Mimic.log";
			// changedOnly clears OverwriteAllFiles, so the run copies only the files that changed.
			publisher.OverwriteAllFiles = !changedOnly;
			publisher.RemoveStaleFiles = removeStale;
			// Directory is resolved against ProjectFolder, so the files land in
			// <project>/Published.
			publisher.Directory = "Published";
			publisher.SourceFolder = new Url(Path.Combine(mFolder, "Output"));
			publisher.ProjectFolder = new Url(mFolder);
			publisher.Files = new UrlList(files);
			publisher.Publish(new ExecContext());
			return publisher;
		}

		/// <summary>
		/// A folder destination gets real copies below Directory (relative to the project folder);
		/// a second run copies only changed files and removes the ones that left the output.
		/// </summary>
		[Fact]
		public void FilePublishCopiesChangedFilesAndRemovesStaleOnes()
		{
			string page = Write("Movie.htm", "page");
			string image = Write(Path.Combine("Data", "Frame1.png"), "image");
			string old = Write(Path.Combine("Data", "Old.png"), "old");
			// All three files are new on the first run, so all three are uploaded.
			Publisher first = Run(true, true, page, image, old);
			string published = Path.Combine(mFolder, "Published");
			Assert.Equal("image", File.ReadAllText(Path.Combine(published, "Data", "Frame1.png")));
			Assert.Equal(3, first.UploadedFiles.Count);

			File.WriteAllText(page, "new page");
			// Moving the write time one minute ahead makes the page count as changed against its
			// published copy.
			File.SetLastWriteTimeUtc(page, DateTime.UtcNow.AddMinutes(1));
			// Old.png is no longer in the list, so with RemoveStaleFiles set it is deleted from
			// the destination and reported.
			Publisher second = Run(true, true, page, image);
			Assert.Equal(new[] { page }, second.UploadedFiles.ConvertAll(u => u.ToFileSystemPath()));
			Assert.Equal("new page", File.ReadAllText(Path.Combine(published, "Movie.htm")));
			Assert.False(File.Exists(Path.Combine(published, "Data", "Old.png")));
			Assert.Single(second.RemovedFiles);
			Assert.Equal(old, second.RemovedFiles[0].ToFileSystemPath());

			// Overwrite-all copies both files again, and with RemoveStaleFiles off nothing is
			// removed.
			Publisher third = Run(false, false, page, image);
			Assert.Equal(2, third.UploadedFiles.Count);
			Assert.Empty(third.RemovedFiles);
		}

		/// <summary>
		/// The login kept for a host and folder comes back from the registry for the FTP publisher;
		/// a new login replaces it, and the password is not kept as plain text.
		/// </summary>
		[Fact]
		public void PasswordSafeKeepsOneLoginPerHostAndFolder()
		{
			// No constructor creates the folder, and Dispose deletes it, so the folder has to
			// exist before this test ends.
			Directory.CreateDirectory(mFolder);
			// A uniquely named subkey keeps separate runs apart.
			using (Registry folder = Registry.SharedTorbeTra.GetSubRegistry("PublishingKitTests\\" + Guid.NewGuid().ToString("N")))
			{
				PasswordSafe safe = new PasswordSafe(folder);
				safe.Load();
				safe.AddCredential("ftp.example.com", "/site", "bob", "first");
				// A second login for the same host and folder replaces the first.
				safe.AddCredential("ftp.example.com", "/site", "ann", "s3cret!");
				safe.Save();

				// A new instance reads from the registry, so the checks cover the saved state
				// rather than the in-memory one.
				PasswordSafe loaded = new PasswordSafe(folder);
				loaded.Load();
				string user, password;
				Assert.True(loaded.TryGetCredential("ftp.example.com", "/site", out user, out password));
				Assert.Equal("ann", user);
				Assert.Equal("s3cret!", password);
				Assert.False(loaded.TryGetCredential("ftp.example.com", "/other", out user, out password));
				StringList kept = folder.GetStringList();
				Assert.Single(kept);
				// The stored string may contain neither the password nor its base64 form.
				Assert.DoesNotContain("s3cret!", kept[0]);
				Assert.DoesNotContain(Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes("s3cret!")), kept[0]);
			}
			// Removes the test key tree from the current user's registry hive.
			Microsoft.Win32.Registry.CurrentUser.DeleteSubKeyTree(@"Software\TorbeTra Software\PublishingKitTests");
		}
	}
}
