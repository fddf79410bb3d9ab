using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using TELTATRO.CoreKit;
using TELTATRO.XmlKit;

namespace TELTATRO.AppKit
{
	public partial class Editor
	{
		private Command mSaveCommand;
		private FileSystemWatcher mWatcher;
		private Timer mFileSetTimer;
		private UrlList mChangedFiles = new UrlList();
		private XmlDocument mDocument;

		#region Open

		// Opens the document of the url into this editor; a failure is reported and the editor
		// keeps its old document.
		public bool Open(IUrl url)
		{
			// An MDI window opens a document in an editor of its own.
			if (IsMdiEditor)
			{
				return OpenContainedEditor(url);
			}
			IUrl old = mCurrentUrl;
			mCurrentUrl = url;
			try
			{
				Open1(url);
			}
			catch (Exception e)
			{
				mCurrentUrl = old;
				ExecContext.LastException = e;
				UA.ReportLastException(string.Format("Failed to open {0}", url.ToUIString()), ExecContext);
				return false;
			}
			mOpenTime = url.TryGetLastWriteTime();
			mModified = 0;
			OperationManager.Clear();
			WatchCurrentFile();
			OnOpened();
			UpdateTitle();
			return true;
		}

		// The XML document of editors that edit one (read by the base Open1, written by the base
		// SaveTo).
		public XmlDocument Document
		{
			get { return mDocument; }
			set { mDocument = value; }
		}

		// Reads the document; the base reads it as XML into Document.
		protected virtual void Open1(IUrl url)
		{
			XmlDocument doc = new XmlDocument();
			XmlDocumentWrapper.Load(doc, url);
			mDocument = doc;
		}

		protected virtual void OnOpened()
		{
		}

		// Asks whether to save the changes before the document is replaced: Yes, No or Cancel (No
		// when there is nothing to save).
		public DialogResult SaveBeforeOpen()
		{
			if (!HasChangesToSave())
			{
				return DialogResult.No;
			}
			UA.Format("Do you want to save the changes to {0}?", ComputeTitleFile());
			return UA.ConfirmYesNoCancel();
		}

		protected virtual void InitOpenFileDialog(OpenFileDialog dlg)
		{
			dlg.Filter = "All files (*.*)|*.*";
			dlg.RestoreDirectory = true;
		}

		protected virtual void InitSaveFileDialog(SaveFileDialog dlg)
		{
			string ext = mCurrentUrl != null ? mCurrentUrl.Extension : null;
			dlg.Filter = string.IsNullOrEmpty(ext) ? "All files (*.*)|*.*" : string.Format("{0} files (*.{0})|*.{0}|All files (*.*)|*.*", ext);
			dlg.RestoreDirectory = true;
		}

		// Lets the user pick a file; null when cancelled.
		protected IUrl AskOpenUrl()
		{
			using (OpenFileDialog dlg = new OpenFileDialog())
			{
				InitOpenFileDialog(dlg);
				if (dlg.ShowDialog(this) != DialogResult.OK)
				{
					return null;
				}
				return new Url(dlg.FileName);
			}
		}

		#endregion

		#region Save

		public virtual bool HasChangesToSave()
		{
			return mModified != 0;
		}

		public virtual bool EnableSaveCommand()
		{
			return CanSave && !mReadOnly && HasChangesToSave();
		}

		// Whether Save has to ask for a name (no file yet).
		protected virtual bool NeedsSaveAs()
		{
			return mCurrentUrl == null || mCurrentUrl.IsEmpty || !mCurrentUrl.DoesFileExist();
		}

		// Checks the document before it is written; false stops the save.
		protected virtual bool ValidateInput()
		{
			return true;
		}

		public virtual bool Save()
		{
			// An embedded object's editor (its document is no file) hands its content to its owner.
			if (mOwnerEditor != null && mCurrentUrl != null && mCurrentUrl.Scheme == "embedded")
			{
				if (!ValidateInput())
				{
					return false;
				}
				Saved(mCurrentUrl);
				return true;
			}
			if (NeedsSaveAs() || mReadOnly)
			{
				return SaveAs();
			}
			if (!ValidateInput() || !TryBackup(mCurrentUrl) || !SaveTo(TaggedUrl(mCurrentUrl)))
			{
				return false;
			}
			Saved(mCurrentUrl);
			return true;
		}

		internal bool SaveAs()
		{
			IUrl url = AskSaveUrl();
			if (url == null || !ValidateInput() || !SaveTo(TaggedUrl(url)))
			{
				return false;
			}
			mOldCurrentUrl = mCurrentUrl;
			mCurrentUrl = url;
			mReadOnly = false;
			Saved(url);
			AddRecentFile(url);
			OnSavedAs();
			return true;
		}

		// Writes a copy to another file; the editor keeps its own.
		internal bool SaveToCopy()
		{
			IUrl url = AskSaveUrl();
			return url != null && ValidateInput() && SaveTo(TaggedUrl(url));
		}

		private IUrl AskSaveUrl()
		{
			using (SaveFileDialog dlg = new SaveFileDialog())
			{
				InitSaveFileDialog(dlg);
				if (mCurrentUrl != null && !mCurrentUrl.IsEmpty)
				{
					dlg.FileName = mCurrentUrl.Name;
					if (mCurrentUrl.ToFolder().DoesDirectoryExist())
					{
						dlg.InitialDirectory = mCurrentUrl.ToFolder().ToFileSystemPath();
					}
				}
				if (dlg.ShowDialog(this) != DialogResult.OK)
				{
					return null;
				}
				Url url = new Url(dlg.FileName);
				if (mCurrentUrl != null)
				{
					url.Tag = mCurrentUrl.Tag;
				}
				return url;
			}
		}

		// The url handed to SaveTo carries the save command that asked for it (as its Tag); a copy,
		// so the document's own url keeps its Tag.
		private IUrl TaggedUrl(IUrl url)
		{
			if (mSaveCommand == null)
			{
				return url;
			}
			Url tagged = new Url(url);
			tagged.Tag = mSaveCommand;
			return tagged;
		}

		private void Saved(IUrl url)
		{
			mModified = 0;
			mOpenTime = url.TryGetLastWriteTime();
			WatchCurrentFile();
			UpdateTitle();
			if (mOwnerEditor != null)
			{
				mOwnerEditor.SaveOwnedEditor(this);
			}
		}

		// Writes the document to the url; the base writes what SaveToMemory gives, else Document.
		public virtual bool SaveTo(IUrl url)
		{
			MemoryStream ms = SaveToMemory(url);
			if (ms == null && mDocument != null)
			{
				ms = XmlDocumentWrapper.SaveToMemory(mDocument);
			}
			if (ms == null)
			{
				return false;
			}
			return UA.TryWriteToDisk(ms, url);
		}

		public virtual MemoryStream SaveToMemory(IUrl url)
		{
			return null;
		}

		// Keeps the file as it was before the first save of the session in the program's Backups
		// folder (not beside it, where the lists of a folder's skins or palettes would find it).
		private bool TryBackup(IUrl url)
		{
			if (!mSupportsBackupsFolder || !url.DoesFileExist() || mBackedUp.Contains(url.ToString()))
			{
				return true;
			}
			mBackedUp.Add(url.ToString());
			return UA.TryCopyFile(url, Url.UserApplicationDataPath.AddFolder("Backups").AddFile(url.Name));
		}

		private List<string> mBackedUp = new List<string>();

		protected virtual void OnSavedAs()
		{
		}

		// The document was written to the url by the editor itself (e.g. a new capture saved at
		// once): the url becomes the editor's file.
		protected void OnSavedAs(IUrl url)
		{
			mOldCurrentUrl = mCurrentUrl;
			mCurrentUrl = url;
			Saved(url);
			AddRecentFile(url);
			OnSavedAs();
		}

		protected virtual void OnRenamed()
		{
		}

		// Renames the file of the document.
		internal bool Rename(IUrl url)
		{
			try
			{
				File.Move(mCurrentUrl.ToFileSystemPath(), url.ToFileSystemPath());
			}
			catch (Exception e)
			{
				UA.ReportException(string.Format("Cannot rename {0}: {1}", mCurrentUrl.ToUIString(), e.Message));
				return false;
			}
			mOldCurrentUrl = mCurrentUrl;
			Url renamed = url.ToUrl();
			renamed.Tag = mCurrentUrl.Tag;
			CurrentUrl = renamed;
			WatchCurrentFile();
			OnRenamed();
			return true;
		}

		// Reads the document again from its file.
		internal bool Reload()
		{
			if (mCurrentUrl == null)
			{
				return false;
			}
			return Open(mCurrentUrl);
		}

		// Makes the files writable before they are written: read-only files are made writable
		// after the user agreed; Cancel when the user refused.
		public DialogAllResult TryCheckOut(UrlList urls, CheckOutAction action)
		{
			List<IUrl> readOnly = new List<IUrl>();
			foreach (IUrl url in urls)
			{
				if (url.DoesFileExist() && (File.GetAttributes(url.ToFileSystemPath()) & FileAttributes.ReadOnly) != 0)
				{
					readOnly.Add(url);
				}
			}
			if (readOnly.Count == 0)
			{
				return DialogAllResult.Yes;
			}
			UA.Format("{0} file(s) to {1} are read-only, e.g. {2}.\n\nMake them writable?", readOnly.Count, action.ToString().ToLower(), readOnly[0].ToUIString());
			if (!UA.ConfirmOKCancel())
			{
				return DialogAllResult.Cancel;
			}
			foreach (IUrl url in readOnly)
			{
				if (!UA.TryMakeWritable(url))
				{
					return DialogAllResult.Cancel;
				}
			}
			return DialogAllResult.Yes;
		}

		#endregion

		#region Recent files

		// The recent files of the root editor, newest first.
		protected virtual Registry GetRecentFilesRegistry()
		{
			return new Registry(RootEditor.Registry, "RecentFiles");
		}

		public virtual void AddRecentFile(IUrl url)
		{
			if (url == null || url.IsEmpty || url.Scheme != null && url.Scheme.Length > 1 && url.Scheme != "file")
			{
				return;
			}
			Editor root = RootEditor;
			if (root != this)
			{
				root.AddRecentFile(url);
				return;
			}
			using (Registry registry = GetRecentFilesRegistry())
			{
				registry.SetList(AddToRecentList(registry.GetStringList(), url));
			}
		}

		internal static StringList AddToRecentList(StringList list, IUrl url)
		{
			string path = url.ToString();
			StringList result = new StringList();
			result.Add(path);
			foreach (string s in list)
			{
				if (!string.Equals(s, path, StringComparison.OrdinalIgnoreCase) && result.Count < 10)
				{
					result.Add(s);
				}
			}
			return result;
		}

		internal static UrlList ToUrlList(StringList list)
		{
			UrlList urls = new UrlList();
			foreach (string s in list)
			{
				urls.Add(new Url(s));
			}
			return urls;
		}

		internal static StringList ToStringList(UrlList urls)
		{
			StringList list = new StringList();
			foreach (IUrl url in urls)
			{
				list.Add(url.ToString());
			}
			return list;
		}

		internal UrlList GetRecentFiles()
		{
			using (Registry registry = GetRecentFilesRegistry())
			{
				return ToUrlList(registry.GetStringList());
			}
		}

		internal void SetRecentFiles(UrlList urls)
		{
			using (Registry registry = GetRecentFilesRegistry())
			{
				registry.SetList(ToStringList(urls));
			}
		}

		#endregion

		#region Changes outside

		// A root editor watches the folder of its document (an MDI editor: its resources root) for
		// changes made by other programs.
		internal void WatchCurrentFile()
		{
			if (mOwnerEditor != null || mIsComponent)
			{
				return;
			}
			IUrl folder = ResourcesRoot ?? (mCurrentUrl != null && !mCurrentUrl.IsEmpty ? mCurrentUrl.ToFolder() : null);
			string path = folder != null ? folder.ToFileSystemPath() : null;
			if (mWatcher != null && path != null && mWatcher.Path.TrimEnd('/', '\\') == path.TrimEnd('/', '\\'))
			{
				return;
			}
			if (mWatcher != null)
			{
				mWatcher.Dispose();
				mWatcher = null;
			}
			if (path == null || !Directory.Exists(path) || (!CanAutoReload && !IsMdiEditor))
			{
				return;
			}
			try
			{
				mWatcher = new FileSystemWatcher(path);
				mWatcher.IncludeSubdirectories = IsMdiEditor;
				mWatcher.SynchronizingObject = this;
				mWatcher.Changed += OnWatcherChanged;
				mWatcher.Created += OnWatcherChanged;
				mWatcher.Deleted += OnWatcherChanged;
				mWatcher.Renamed += OnWatcherRenamed;
				mWatcher.EnableRaisingEvents = true;
			}
			catch (Exception)
			{
				mWatcher = null;
			}
		}

		private void OnWatcherChanged(object sender, FileSystemEventArgs e)
		{
			OnFileSystemChangedOutside(e);
			mChangedFiles.Add(new Url(e.FullPath));
			if (mFileSetTimer == null)
			{
				mFileSetTimer = new Timer();
				mFileSetTimer.Interval = 500;
				mFileSetTimer.Tick += delegate
				{
					mFileSetTimer.Stop();
					FileSetEventArgs args = new FileSetEventArgs(mChangedFiles);
					mChangedFiles = new UrlList();
					OnMainThreadFileSetEvent(args);
				};
			}
			mFileSetTimer.Stop();
			mFileSetTimer.Start();
		}

		private void OnWatcherRenamed(object sender, RenamedEventArgs e)
		{
			if (ShouldForwardFileRenamedOutside(e))
			{
				OnFileRenamedOutside(e);
			}
		}

		// A file below the watched folder changed.
		public virtual void OnFileSystemChangedOutside(FileSystemEventArgs e)
		{
		}

		protected virtual bool ShouldForwardFileRenamedOutside(RenamedEventArgs e)
		{
			return true;
		}

		// A file was renamed by another program: an editor of that file follows the new name.
		public virtual void OnFileRenamedOutside(RenamedEventArgs e)
		{
			if (mCurrentUrl != null && string.Equals(mCurrentUrl.ToFileSystemPath(), e.OldFullPath, StringComparison.OrdinalIgnoreCase))
			{
				mOldCurrentUrl = mCurrentUrl;
				Url renamed = new Url(e.FullPath);
				renamed.Tag = mCurrentUrl.Tag;
				CurrentUrl = renamed;
			}
		}

		// The changes of a short while, on the main thread: an unchanged document whose file was
		// written by another program is read again.
		public virtual void OnMainThreadFileSetEvent(FileSetEventArgs e)
		{
			if (mCurrentUrl != null && CanAutoReload && mModified == 0 && mCurrentUrl.DoesFileExist())
			{
				foreach (IUrl url in e.Urls)
				{
					if (url.EqualsPlain(mCurrentUrl) && mCurrentUrl.GetLastWriteTime() != mOpenTime)
					{
						Reload();
						break;
					}
				}
			}
		}

		#endregion
	}

	// The files that changed on disk within a short while.
	public class FileSetEventArgs : EventArgs
	{
		private UrlList mUrls;

		public FileSetEventArgs(UrlList urls)
		{
			mUrls = urls;
		}

		public UrlList Urls
		{
			get { return mUrls; }
		}
	}

	public enum CheckOutAction
	{
		Save
	}

	public enum DialogAllResult
	{
		Yes,
		Cancel
	}
}
