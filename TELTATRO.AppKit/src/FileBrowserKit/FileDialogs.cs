/*
 * Two modal forms that work on lists of urls: one deletes them on a BackgroundWorker with a
 * progress bar and a Cancel that takes effect between a folder's files, the other lets the user
 * remove and reorder recent-file entries, copying the list box back into FileList only when OK is
 * clicked.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using TELTATRO.AppKit;
using TELTATRO.CoreKit;
using TELTATRO.ReplicatedFileSystemKit;

namespace TELTATRO.FileBrowserKit
{
	// Deletes files and folders with a progress bar; Cancel stops after the current file.
	public class DeleteProgressDialog : Form
	{
		private UrlList mSourceUrls = new UrlList();
		private RfsFileSystem mRfs;
		private ProgressBar mProgress = new ProgressBar();
		private Label mStatus = new Label();
		private Button mCancel = new Button();
		private BackgroundWorker mWorker = new BackgroundWorker();
		/// <summary>
		/// The worker's exception, stored when it completes; Run checks it after the form closes
		/// and reports it in place of the dialog result.
		/// </summary>
		private Exception mError;

		public DeleteProgressDialog()
		{
			Text = "Deleting";
			FormBorderStyle = FormBorderStyle.FixedDialog;
			StartPosition = FormStartPosition.CenterParent;
			MinimizeBox = false;
			MaximizeBox = false;
			ShowInTaskbar = false;
			ClientSize = new Size(420, 100);
			mStatus.SetBounds(12, 10, 396, 20);
			mStatus.AutoEllipsis = true;
			mProgress.SetBounds(12, 34, 396, 20);
			mCancel.Text = "Cancel";
			mCancel.SetBounds(333, 64, 75, 25);
			// Cancel has no DialogResult, so the form stays open until the worker completes;
			// DoDelete checks the request only before each file inside a folder, so a plain-file
			// url is still deleted.
			mCancel.Click += delegate { mWorker.CancelAsync(); };
			Controls.AddRange(new Control[] { mStatus, mProgress, mCancel });
			mWorker.WorkerReportsProgress = true;
			mWorker.WorkerSupportsCancellation = true;
			mWorker.DoWork += DoDelete;
			mWorker.ProgressChanged += delegate(object s, ProgressChangedEventArgs e)
			{
				// Clamped to 100, the ProgressBar's default Maximum.
				mProgress.Value = Math.Min(100, e.ProgressPercentage);
				mStatus.Text = (string)e.UserState;
			};
			mWorker.RunWorkerCompleted += delegate(object s, RunWorkerCompletedEventArgs e)
			{
				mError = e.Error;
				// Setting DialogResult closes the modal form once the worker has finished.
				DialogResult = e.Cancelled ? DialogResult.Cancel : DialogResult.OK;
			};
		}

		// The files and folders to delete.
		public UrlList SourceUrls
		{
			get { return mSourceUrls; }
			set { mSourceUrls = value; }
		}

		// The file system to delete through; without one each url is deleted on the disk.
		public RfsFileSystem Rfs
		{
			get { return mRfs; }
			set { mRfs = value; }
		}

		public DialogResult Run(IWin32Window owner)
		{
			// Started from Shown, so the worker's progress and completion handlers run against a
			// form that is already on screen.
			Shown += delegate { mWorker.RunWorkerAsync(); };
			DialogResult result = ShowDialog(owner);
			// An error takes precedence: it is shown to the user and Abort is returned instead of
			// OK or Cancel.
			if (mError != null)
			{
				new UserAssistent(owner).ReportException("Delete failed: " + mError.Message);
				return DialogResult.Abort;
			}
			return result;
		}

		private void DoDelete(object sender, DoWorkEventArgs e)
		{
			foreach (IUrl source in mSourceUrls)
			{
				// Without mRfs, each url gets its own native file system rooted at the url itself
				// when it is a folder, or at its containing folder when it is a file.
				RfsFileSystem rfs = mRfs ?? new RfsNativeFileSystem(source.DoesDirectoryExist() ? source : source.ToFolder());
				// Plain files are deleted directly, with no progress report or cancellation check.
				if (!source.DoesDirectoryExist())
				{
					rfs.DeleteFile(source);
					continue;
				}
				UrlList files = rfs.CollectFiles(source);
				for (int n = 0; n < files.Count; ++n)
				{
					if (mWorker.CancellationPending)
					{
						e.Cancel = true;
						return;
					}
					// The percentage uses the index before deleting, so four files report 0, 25,
					// 50 and 75, and the final report below brings it to 100.
					mWorker.ReportProgress(files.Count > 0 ? n * 100 / files.Count : 100, files[n].ToUIString());
					rfs.DeleteFile(files[n]);
				}
				// The folder goes after its files; a cancel returns before this, leaving the
				// folder with its undeleted files.
				rfs.DeleteFolder(source);
			}
			mWorker.ReportProgress(100, "");
		}
	}

	// Edits a list of recent files: remove entries, drop the missing ones, change the order.
	public class ManageRecentFilesDialog : Form
	{
		private ListBox mList = new ListBox();
		private Button mRemove = new Button();
		private Button mRemoveMissing = new Button();
		private Button mUp = new Button();
		private Button mDown = new Button();
		private Button mOk = new Button();
		private Button mCancel = new Button();
		private UrlList mFileList = new UrlList();
		private string mHelpSystemCSHID;

		public ManageRecentFilesDialog()
		{
			FormBorderStyle = FormBorderStyle.Sizable;
			StartPosition = FormStartPosition.CenterParent;
			MinimizeBox = false;
			ShowInTaskbar = false;
			ClientSize = new Size(520, 300);
			mList.SetBounds(12, 12, 380, 276);
			mList.Anchor = AnchorStyles.Left | AnchorStyles.Top | AnchorStyles.Right | AnchorStyles.Bottom;
			mList.SelectionMode = SelectionMode.MultiExtended;
			// Stacks the four side buttons 31 pixels apart, at y 12, 43, 74 and 105.
			int y = 12;
			foreach (Button b in new Button[] { mRemove, mRemoveMissing, mUp, mDown })
			{
				b.SetBounds(404, y, 104, 25);
				b.Anchor = AnchorStyles.Top | AnchorStyles.Right;
				y += 31;
			}
			mOk.SetBounds(404, 232, 104, 25);
			mCancel.SetBounds(404, 263, 104, 25);
			mOk.Anchor = mCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			mOk.DialogResult = DialogResult.OK;
			mCancel.DialogResult = DialogResult.Cancel;
			AcceptButton = mOk;
			CancelButton = mCancel;
			mRemove.Click += delegate
			{
				// Removes from the highest selected index down, so the lower selected indices
				// still point at the same items.
				for (int n = mList.SelectedIndices.Count - 1; n >= 0; --n)
				{
					mList.Items.RemoveAt(mList.SelectedIndices[n]);
				}
			};
			mRemoveMissing.Click += delegate
			{
				// Walks backwards so removals don't shift items not yet checked; an entry stays if
				// it exists as a file or as a folder.
				for (int n = mList.Items.Count - 1; n >= 0; --n)
				{
					IUrl url = (IUrl)mList.Items[n];
					if (!url.DoesFileExist() && !url.DoesDirectoryExist())
					{
						mList.Items.RemoveAt(n);
					}
				}
			};
			mUp.Click += delegate { Move(-1); };
			mDown.Click += delegate { Move(1); };
			mOk.Click += delegate
			{
				// FileList is rebuilt only here; after Cancel it still returns the list the caller
				// set.
				mFileList = new UrlList();
				foreach (IUrl url in mList.Items)
				{
					mFileList.Add(url);
				}
			};
			Controls.AddRange(new Control[] { mList, mRemove, mRemoveMissing, mUp, mDown, mOk, mCancel });
			AssureLocalizedStrings();
		}

		// Sets the texts of the dialog (again after the language changed).
		public void AssureLocalizedStrings()
		{
			// A title the caller already set is kept.
			if (string.IsNullOrEmpty(Text))
			{
				Text = "Recent Files";
			}
			mRemove.Text = "&Remove";
			mRemoveMissing.Text = "Remove &Missing";
			mUp.Text = "Move &Up";
			mDown.Text = "Move &Down";
			mOk.Text = "OK";
			mCancel.Text = "Cancel";
		}

		public UrlList FileList
		{
			get { return mFileList; }
			set
			{
				// Null is stored as an empty list, so FileList never returns null after a set.
				mFileList = value ?? new UrlList();
				mList.Items.Clear();
				foreach (IUrl url in mFileList)
				{
					mList.Items.Add(url);
				}
			}
		}

		public string HelpSystemCSHID
		{
			get { return mHelpSystemCSHID; }
			set { mHelpSystemCSHID = value; }
		}

		public DialogResult Run(IWin32Window owner)
		{
			return ShowDialog(owner);
		}

		private void Move(int step)
		{
			// Only SelectedIndex, the first selected item, moves; at index 0 a step of -1 (or at
			// the last index a step of +1) leaves the list unchanged.
			int n = mList.SelectedIndex;
			if (n < 0 || n + step < 0 || n + step >= mList.Items.Count)
			{
				return;
			}
			object item = mList.Items[n];
			mList.Items.RemoveAt(n);
			mList.Items.Insert(n + step, item);
			// Clears the other selections so only the moved item stays selected at its new index.
			mList.ClearSelected();
			mList.SelectedIndex = n + step;
		}
	}
}
