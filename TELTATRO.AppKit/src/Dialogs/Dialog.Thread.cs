using System;
using System.Threading;
using System.Windows.Forms;
using TELTATRO.CoreKit;

namespace TELTATRO.AppKit
{
	/// <summary>
	/// The background job of a progress dialog or page: OnDoBackgroundThreadTask runs on a worker
	/// thread; status, progress and log lines it reports through ExecContext are shown in the
	/// boxes the dialog names (StatusBox, ProgressBar, OutputControl …). When the task returns,
	/// OnBackgroundThreadFinished runs on the dialog's thread; when it throws (the user's abort
	/// included), OnBackgroundThreadAborted.
	/// </summary>
	public partial class Dialog : IConsole
	{
		private bool mEnableBackgroundThread;
		private Thread mThread;
		private ExecContext mExecContext;
		private bool mUserAborted;
		private bool mThreadFailed;

		/// <summary>When set, the job starts as soon as the dialog is shown.</summary>
		public bool EnableBackgroundThread
		{
			get { return mEnableBackgroundThread; }
			set { mEnableBackgroundThread = value; }
		}

		public ExecContext ExecContext
		{
			get
			{
				if (mExecContext == null)
					mExecContext = new ExecContext(this);
				return mExecContext;
			}
		}

		/// <summary>Set when the user stops the job (Cancel), or by the job when it gives up.</summary>
		public bool UserAborted
		{
			get { return mUserAborted; }
			set { mUserAborted = value; }
		}

		/// <summary>The job was stopped or failed.</summary>
		public bool Aborted
		{
			get { return mUserAborted || mThreadFailed; }
		}

		public bool IsBackgroundThreadRunning
		{
			get { return mThread != null; }
		}

		public void StartBackgroundThread()
		{
			if (mThread != null)
				return;
			mUserAborted = false;
			mThreadFailed = false;
			mThread = new Thread(RunBackgroundThread);
			mThread.IsBackground = true;
			mThread.Start();
		}

		private void RunBackgroundThread()
		{
			Exception failure = null;
			try
			{
				OnDoBackgroundThreadTask(EventArgs.Empty);
			}
			catch (Exception ex)
			{
				failure = ex;
				ExecContext.LastException = ex;
			}
			try
			{
				BeginInvoke((MethodInvoker)delegate { BackgroundThreadDone(failure); });
			}
			catch (InvalidOperationException)
			{
				// The dialog is gone; there is no one left to tell.
				mThread = null;
			}
		}

		private void BackgroundThreadDone(Exception failure)
		{
			mThread = null;
			if (failure != null)
			{
				mThreadFailed = true;
				OnBackgroundThreadAborted(EventArgs.Empty);
			}
			else
			{
				OnBackgroundThreadFinished(EventArgs.Empty);
			}
			if (!IsDisposed)
				RootDialog.UpdateUITree(null);
		}

		protected virtual void OnDoBackgroundThreadTask(EventArgs e)
		{
		}

		protected virtual void OnBackgroundThreadFinished(EventArgs e)
		{
		}

		protected virtual void OnBackgroundThreadAborted(EventArgs e)
		{
		}

		#region Where progress is shown

		public virtual Control StatusBox
		{
			get { return null; }
		}

		public virtual Control StatusBox2
		{
			get { return null; }
		}

		public virtual Control StatusBoxOverall
		{
			get { return null; }
		}

		public virtual ProgressBar ProgressBar
		{
			get { return null; }
		}

		public virtual ProgressBar ProgressBar2
		{
			get { return null; }
		}

		public virtual ProgressBar ProgressBarOverall
		{
			get { return null; }
		}

		/// <summary>A text box that gets the log lines when there is no OutputControl.</summary>
		public virtual TextBox LogBox
		{
			get { return null; }
		}

		public virtual IOutputControl OutputControl
		{
			get { return null; }
		}

		/// <summary>The log category the status texts are copied to, or null.</summary>
		public virtual string CopyStatusMessagesToLog
		{
			get { return null; }
		}

		public virtual string CopyStatus2MessagesToLog
		{
			get { return null; }
		}

		#endregion

		#region Reporting (any thread)

		private void OnUIThread(MethodInvoker m)
		{
			if (IsDisposed)
				return;
			if (InvokeRequired)
				BeginInvoke(m);
			else
				m();
		}

		public void SetStatus(string text)
		{
			((IConsole)this).SetStatus(0, text);
		}

		public void SetProgress(long position, long maximum)
		{
			((IConsole)this).SetProgress(0, position, maximum);
		}

		public void SetProgress2(long position, long maximum)
		{
			((IConsole)this).SetProgress(1, position, maximum);
		}

		public void Log(string category, string message)
		{
			Log(category, new LogEntry(null, message));
		}

		public void Log(string category, LogEntry entry)
		{
			OnUIThread(delegate
			{
				if (OutputControl != null)
					OutputControl.Log(category, entry);
				else if (LogBox != null)
					LogBox.AppendText(entry + Environment.NewLine);
			});
		}

		void IConsole.SetStatus(int level, string message)
		{
			OnUIThread(delegate
			{
				Control box = level == 0 ? StatusBox : level == 1 ? StatusBox2 : StatusBoxOverall;
				if (box != null)
				{
					box.Text = message;
					box.Visible = true;
				}
			});
			string copy = level == 0 ? CopyStatusMessagesToLog : level == 1 ? CopyStatus2MessagesToLog : null;
			if (copy != null && !string.IsNullOrEmpty(message))
				Log(copy, message);
		}

		/// <summary>A negative maximum hides the bar; zero empties it.</summary>
		void IConsole.SetProgress(int level, long position, long maximum)
		{
			OnUIThread(delegate
			{
				ProgressBar bar = level == 0 ? ProgressBar : level == 1 ? ProgressBar2 : ProgressBarOverall;
				if (bar == null)
					return;
				if (maximum < 0)
				{
					bar.Visible = false;
					return;
				}
				bar.Visible = true;
				bar.Minimum = 0;
				bar.Maximum = (int)Math.Max(1, Math.Min(maximum, int.MaxValue));
				bar.Value = (int)Math.Max(0, Math.Min(position, bar.Maximum));
			});
		}

		void IConsole.Log(string category, LogEntry entry)
		{
			Log(category, entry);
		}

		bool IConsole.Aborted
		{
			get { return mUserAborted; }
		}

		/// <summary>Shows a busy note over a control while a job fills it.</summary>
		public void StartItemProgress(Control c, string text)
		{
			StopItemProgress(c);
			Label note = new Label();
			note.Text = text;
			note.AutoSize = false;
			note.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			note.Dock = DockStyle.Top;
			note.Height = 24;
			note.BackColor = System.Drawing.SystemColors.Info;
			c.Controls.Add(note);
			note.BringToFront();
			SetControlProperty(c, "itemprogress", note);
			c.Cursor = Cursors.AppStarting;
		}

		public void StopItemProgress(Control c)
		{
			Label note = GetControlProperty(c, "itemprogress") as Label;
			if (note == null)
				return;
			SetControlProperty(c, "itemprogress", null);
			c.Controls.Remove(note);
			note.Dispose();
			c.Cursor = Cursors.Default;
		}

		#endregion
	}
}
