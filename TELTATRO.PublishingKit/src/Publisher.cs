using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using FluentFTP;
using TELTATRO.CoreKit;

namespace TELTATRO.PublishingKit
{
	/// <summary>
	/// Copies a set of files from a source folder to a destination, keeping their paths below it.
	/// A log at the destination (LogFileName) records each file's size and time as last copied,
	/// so that only changed files need copying and files that left the set can be removed there.
	/// </summary>
	public abstract class Publisher
	{
		private readonly UrlList mUploadedFiles = new UrlList();
		private readonly UrlList mRemovedFiles = new UrlList();

		/// <summary>"ftp" for an FTP server, "file" for a folder.</summary>
		public static Publisher Create(string type)
		{
			switch (type)
			{
				case "ftp": return new FtpPublisher();
				case "file": return new FilePublisher();
			}
			throw new ArgumentException("Unknown destination type: " + type, "type");
		}

		/// <summary>Where the password safe keeps the credentials of the destinations.</summary>
		public static Registry SafeRegistryFolder
		{
			get { return Registry.SharedTorbeTra.GetSubRegistry("PublishingKit\\PasswordSafe"); }
		}

		public string Host { get; set; }
		/// <summary>The destination folder; for a folder destination, relative to ProjectFolder unless rooted.</summary>
		public string Directory { get; set; }
		public int Port { get; set; }
		public bool AnonymousLogin { get; set; }
		public string User { get; set; }
		public string Password { get; set; }
		public string LogFileName { get; set; }
		/// <summary>When false, files whose size and time match the log are not copied again.</summary>
		public bool OverwriteAllFiles { get; set; }
		/// <summary>When true, files in the log that are no longer in Files are removed from the destination.</summary>
		public bool RemoveStaleFiles { get; set; }
		public IUrl SourceFolder { get; set; }
		public IUrl ProjectFolder { get; set; }
		public UrlList Files { get; set; }

		/// <summary>The source files copied by the last Publish.</summary>
		public UrlList UploadedFiles
		{
			get { return mUploadedFiles; }
		}

		/// <summary>The files removed by the last Publish, named by their place in the source folder.</summary>
		public UrlList RemovedFiles
		{
			get { return mRemovedFiles; }
		}

		protected abstract void Open();
		protected abstract void Close();
		protected abstract void Upload(IUrl file, string relative);
		protected abstract void Remove(string relative);
		/// <summary>The text of a destination file, or null when there is none.</summary>
		protected abstract string ReadText(string relative);
		protected abstract void WriteText(string relative, string text);

		private string Relative(IUrl file)
		{
			return file.ToRelative(SourceFolder).ToString().Replace('\\', '/');
		}

		private static string Stamp(IUrl file)
		{
			FileInfo info = new FileInfo(file.ToFileSystemPath());
			return info.Length + "\t" + info.LastWriteTimeUtc.Ticks;
		}

		public void Publish(ExecContext context)
		{
			mUploadedFiles.Clear();
			mRemovedFiles.Clear();
			Open();
			try
			{
				// Log lines are "size, tab, time, tab, path".
				Dictionary<string, string> log = new Dictionary<string, string>();
				string text = string.IsNullOrEmpty(LogFileName) ? null : ReadText(LogFileName);
				foreach (string line in (text ?? "").Split(new char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries))
				{
					int tab = line.LastIndexOf('\t');
					if (tab > 0)
					{
						log[line.Substring(tab + 1).TrimEnd('\r')] = line.Substring(0, tab);
					}
				}
				StringBuilder newLog = new StringBuilder();
				HashSet<string> kept = new HashSet<string>();
				for (int i = 0; i < Files.Count; i++)
				{
					context.ThrowOnAborted();
					IUrl file = Files[i];
					string relative = Relative(file);
					string stamp = Stamp(file);
					string logged;
					if (OverwriteAllFiles || !log.TryGetValue(relative, out logged) || logged != stamp)
					{
						context.SetStatus("Copying {0}", relative);
						Upload(file, relative);
						mUploadedFiles.Add(file);
					}
					kept.Add(relative);
					newLog.Append(stamp).Append('\t').Append(relative).Append('\n');
					context.SetProgress(i + 1, Files.Count);
				}
				if (RemoveStaleFiles)
				{
					foreach (string relative in log.Keys)
					{
						if (!kept.Contains(relative))
						{
							context.SetStatus("Removing {0}", relative);
							Remove(relative);
							mRemovedFiles.Add(new Url(SourceFolder, relative));
						}
					}
				}
				else
				{
					// Files not removed stay in the log, so a later run can still remove them.
					foreach (KeyValuePair<string, string> entry in log)
					{
						if (!kept.Contains(entry.Key))
						{
							newLog.Append(entry.Value).Append('\t').Append(entry.Key).Append('\n');
						}
					}
				}
				if (!string.IsNullOrEmpty(LogFileName))
				{
					WriteText(LogFileName, newLog.ToString());
				}
			}
			finally
			{
				Close();
			}
		}
	}

	/// <summary>Publishes into a folder.</summary>
	internal class FilePublisher : Publisher
	{
		private string mRoot;

		protected override void Open()
		{
			mRoot = Path.IsPathRooted(Directory) || ProjectFolder == null ? Directory : Path.Combine(ProjectFolder.ToFileSystemPath(), Directory);
			System.IO.Directory.CreateDirectory(mRoot);
		}

		protected override void Close()
		{
		}

		private string PathOf(string relative)
		{
			return Path.Combine(mRoot, relative.Replace('/', Path.DirectorySeparatorChar));
		}

		protected override void Upload(IUrl file, string relative)
		{
			string target = PathOf(relative);
			System.IO.Directory.CreateDirectory(Path.GetDirectoryName(target));
			File.Copy(file.ToFileSystemPath(), target, true);
		}

		protected override void Remove(string relative)
		{
			File.Delete(PathOf(relative));
		}

		protected override string ReadText(string relative)
		{
			string path = PathOf(relative);
			return File.Exists(path) ? File.ReadAllText(path) : null;
		}

		protected override void WriteText(string relative, string text)
		{
			File.WriteAllText(PathOf(relative), text);
		}
	}

	/// <summary>
	/// Publishes to an FTP server through FluentFTP. Without a user of its own and without
	/// anonymous login it takes the credentials that the password safe keeps for the host and
	/// folder.
	/// </summary>
	internal class FtpPublisher : Publisher
	{
		private FtpClient mClient;

		protected override void Open()
		{
			string user = User;
			string password = Password;
			if (AnonymousLogin)
			{
				user = "anonymous";
				password = "anonymous@";
			}
			else if (string.IsNullOrEmpty(user))
			{
				PasswordSafe safe = new PasswordSafe(SafeRegistryFolder);
				safe.Load();
				safe.TryGetCredential(Host, Directory, out user, out password);
			}
			mClient = new FtpClient(Host, user ?? "", password ?? "", Port);
			mClient.Connect();
		}

		protected override void Close()
		{
			if (mClient != null)
			{
				mClient.Dispose();
				mClient = null;
			}
		}

		private string PathOf(string relative)
		{
			return (Directory ?? "").Replace('\\', '/').TrimEnd('/') + "/" + relative;
		}

		protected override void Upload(IUrl file, string relative)
		{
			mClient.UploadFile(file.ToFileSystemPath(), PathOf(relative), FtpRemoteExists.Overwrite, true);
		}

		protected override void Remove(string relative)
		{
			if (mClient.FileExists(PathOf(relative)))
			{
				mClient.DeleteFile(PathOf(relative));
			}
		}

		protected override string ReadText(string relative)
		{
			byte[] bytes;
			return mClient.FileExists(PathOf(relative)) && mClient.DownloadBytes(out bytes, PathOf(relative)) ? Encoding.UTF8.GetString(bytes) : null;
		}

		protected override void WriteText(string relative, string text)
		{
			mClient.UploadBytes(Encoding.UTF8.GetBytes(text), PathOf(relative), FtpRemoteExists.Overwrite, true);
		}
	}
}
