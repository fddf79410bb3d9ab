/*
 * Collects the log of a root editor's jobs as text and sends top-level status to the editor's
 * status bar. Log may run on worker threads: it appends under a lock, then raises Changed on the
 * editor's UI thread through Run. OutputPaneView reloads the whole text on each Changed,
 * subscribing when built and unsubscribing when its pane closes.
 */
using System;
using System.Text;
using System.Windows.Forms;
using TELTATRO.CoreKit;

namespace TELTATRO.AppKit
{
	// Where the jobs of a root editor report: the status goes to the status bar, the log to the
	// Output pane.
	internal class OutputConsole : IConsole
	{
		private Editor mEditor;
		private StringBuilder mText = new StringBuilder();

		public OutputConsole(Editor editor)
		{
			mEditor = editor;
		}

		public event EventHandler Changed;

		public string Text
		{
			get { return mText.ToString(); }
		}

		public bool Aborted
		{
			get { return false; }
		}

		public void SetStatus(int level, string message)
		{
			// Only level 0 reaches the status bar; nested levels are ignored.
			if (level == 0)
			{
				Run(delegate { mEditor.SetStatus(message); });
			}
		}

		public void SetProgress(int level, long position, long maximum)
		{
		}

		public void Log(string category, LogEntry entry)
		{
			lock (mText)
			{
				// Entries of category "Output" appear bare; any other category prefixes them, as
				// in "Build: " followed by the entry.
				mText.Append(category == "Output" ? "" : category + ": ").AppendLine(entry.ToString());
			}
			Run(delegate
			{
				if (Changed != null)
				{
					Changed(this, EventArgs.Empty);
				}
			});
		}

		private void Run(MethodInvoker action)
		{
			// Once the editor is disposed, updates are dropped, since BeginInvoke on a disposed
			// control throws.
			if (mEditor.IsDisposed)
			{
				return;
			}
			// Off the UI thread the action is queued and Run returns at once.
			if (mEditor.InvokeRequired)
			{
				mEditor.BeginInvoke(action);
			}
			else
			{
				action();
			}
		}
	}

	// The Output pane: the log of the root editor's jobs.
	internal class OutputPaneView : PaneView
	{
		private TextBox mText = new TextBox();
		private OutputConsole mConsole;

		public OutputPaneView(OutputConsole console)
		{
			mConsole = console;
			mText.Multiline = true;
			mText.ReadOnly = true;
			mText.ScrollBars = ScrollBars.Both;
			mText.WordWrap = false;
			mText.Dock = DockStyle.Fill;
			Controls.Add(mText);
			if (console != null)
			{
				mText.Text = console.Text;
				console.Changed += OnChanged;
			}
		}

		private void OnChanged(object sender, EventArgs e)
		{
			mText.Text = mConsole.Text;
			mText.SelectionStart = mText.TextLength;
			mText.ScrollToCaret();
		}

		public override bool PerformClose()
		{
			if (mConsole != null)
			{
				mConsole.Changed -= OnChanged;
			}
			return true;
		}
	}
}
