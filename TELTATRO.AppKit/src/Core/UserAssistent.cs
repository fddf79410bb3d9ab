/*
 * Shows message boxes and performs file actions for the user. A message is either passed directly
 * or set by Format and then used by the next parameterless Report or Confirm call; Show and Prompt
 * clear it, so each formatted message serves one box. Boxes are owned by the given window when
 * there is one and carry the application's title unless Prompt gets its own caption. Each Try*
 * helper catches any exception, reports it with the path involved and the exception's message, and
 * returns false.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using TELTATRO.CoreKit;

namespace TELTATRO.AppKit
{
	// What code that asks the user needs of a UserAssistent.
	public interface IUserAssistant
	{
		void Format(string format, params object[] args);
		void ConfirmOK(string message);
		bool ConfirmOKCancel(string message);
		bool ConfirmYesNo();
		bool TrySendFile(string verb, IUrl url);
	}

	// Talks to the user: a message is formatted first (Format), then shown as an error, a warning
	// or a question. The Try* file helpers report their own failures and return false.
	public class UserAssistent : IUserAssistant
	{
		/// <summary>
		/// Pending text from Format; null once a box has been shown.
		/// </summary>
		private string mMessage;
		/// <summary>
		/// Null from the public constructor, which gives unowned message boxes; PaneView passes
		/// itself when it has no owning editor.
		/// </summary>
		private IWin32Window mOwner;

		public UserAssistent()
		{
		}

		internal UserAssistent(IWin32Window owner)
		{
			mOwner = owner;
		}

		public void Format(string format, params object[] args)
		{
			// Without arguments the text is kept verbatim and braces are not parsed: Format("{0}
			// left") stores "{0} left" unchanged.
			mMessage = args == null || args.Length == 0 ? format : string.Format(format, args);
		}

		private string Title
		{
			get { return Application.Shared != null ? Application.Shared.Title : "Application"; }
		}

		private DialogResult Show(string message, MessageBoxButtons buttons, MessageBoxIcon icon)
		{
			// Cleared before the box opens, so a later parameterless call with no new Format gets
			// null text, or the default text in ReportException.
			mMessage = null;
			if (mOwner != null)
			{
				return MessageBox.Show(mOwner, message, Title, buttons, icon);
			}
			return MessageBox.Show(message, Title, buttons, icon);
		}

		public void ReportException()
		{
			Show(mMessage ?? "The operation failed.", MessageBoxButtons.OK, MessageBoxIcon.Error);
		}

		public void ReportException(string message)
		{
			Show(message, MessageBoxButtons.OK, MessageBoxIcon.Error);
		}

		public void ReportLastException(string message, ExecContext context)
		{
			string text = message;
			if (context != null && context.LastException != null)
			{
				// The exception's message follows after a blank line, e.g. "Save failed" and an
				// exception saying "Disk full" give "Save failed\n\nDisk full".
				text += "\n\n" + context.LastException.Message;
			}
			ReportException(text);
		}

		public void ReportWarning(string message)
		{
			Show(message, MessageBoxButtons.OK, MessageBoxIcon.Warning);
		}

		public void ReportWarning(string message, string caption)
		{
			Prompt(message, caption, null, MessageBoxButtons.OK, MessageBoxIcon.Warning);
		}

		public void ConfirmOK()
		{
			Show(mMessage, MessageBoxButtons.OK, MessageBoxIcon.Information);
		}

		public void ConfirmOK(string message)
		{
			Show(message, MessageBoxButtons.OK, MessageBoxIcon.Information);
		}

		public bool ConfirmOKCancel()
		{
			return Show(mMessage, MessageBoxButtons.OKCancel, MessageBoxIcon.Question) == DialogResult.OK;
		}

		public bool ConfirmOKCancel(string message)
		{
			return Show(message, MessageBoxButtons.OKCancel, MessageBoxIcon.Question) == DialogResult.OK;
		}

		public bool ConfirmYesNo()
		{
			return Show(mMessage, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes;
		}

		public bool ConfirmYesNo(string message, string caption)
		{
			return Prompt(message, caption, null, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes;
		}

		public DialogResult ConfirmYesNoCancel()
		{
			return Show(mMessage, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
		}

		// A message with its own caption; the help id names the topic the help button would open.
		public DialogResult Prompt(string message, string caption, string helpSystemCSHID, MessageBoxButtons buttons, MessageBoxIcon icon)
		{
			mMessage = null;
			return mOwner != null ? MessageBox.Show(mOwner, message, caption, buttons, icon) : MessageBox.Show(message, caption, buttons, icon);
		}

		// The features that needed .NET 3.0 are always there on .NET 4.8.
		public bool CheckDotNetThree(string feature)
		{
			return true;
		}

		// Opens the file or folder with the program the system gives it ("default" verb).
		public bool TrySendFile(string verb, IUrl url)
		{
			try
			{
				// Shell execution lets the system pick the program; a null or "default" verb
				// leaves Verb empty, which runs the default action.
				ProcessStartInfo info = new ProcessStartInfo(url.ToFileSystemPath());
				info.UseShellExecute = true;
				if (verb != null && verb != "default")
				{
					info.Verb = verb;
				}
				Process.Start(info);
				return true;
			}
			catch (Exception e)
			{
				ReportException(string.Format("Cannot open \"{0}\": {1}", url.ToFileSystemPath(), e.Message));
				return false;
			}
		}

		public bool TryRecycleFile(IUrl url)
		{
			string path = url.ToFileSystemPath();
			try
			{
				try
				{
					// Sends the file to the recycle bin, and the library may show its own error
					// dialogs. Where the platform throws NotImplementedException, the file is
					// deleted permanently instead.
					Microsoft.VisualBasic.FileIO.FileSystem.DeleteFile(path, Microsoft.VisualBasic.FileIO.UIOption.OnlyErrorDialogs, Microsoft.VisualBasic.FileIO.RecycleOption.SendToRecycleBin);
				}
				catch (NotImplementedException)
				{
					File.Delete(path);
				}
				return true;
			}
			catch (Exception e)
			{
				ReportException(string.Format("Cannot delete \"{0}\": {1}", path, e.Message));
				return false;
			}
		}

		public bool TryCopyFile(IUrl source, IUrl target)
		{
			try
			{
				string to = target.ToFileSystemPath();
				// The target folder is created first, so copying into a new folder works; an
				// existing target file is overwritten.
				Directory.CreateDirectory(Path.GetDirectoryName(to));
				File.Copy(source.ToFileSystemPath(), to, true);
				return true;
			}
			catch (Exception e)
			{
				ReportException(string.Format("Cannot copy \"{0}\" to \"{1}\": {2}", source.ToFileSystemPath(), target.ToFileSystemPath(), e.Message));
				return false;
			}
		}

		public bool TryMakeWritable(IUrl url)
		{
			string path = url.ToFileSystemPath();
			try
			{
				// A file that does not exist counts as success.
				if (File.Exists(path))
				{
					// Only the read-only bit is cleared; the other attributes stay.
					File.SetAttributes(path, File.GetAttributes(path) & ~FileAttributes.ReadOnly);
				}
				return true;
			}
			catch (Exception e)
			{
				ReportException(string.Format("Cannot make \"{0}\" writable: {1}", path, e.Message));
				return false;
			}
		}

		public bool TryWriteToDisk(MemoryStream stream, IUrl url)
		{
			string path = url.ToFileSystemPath();
			try
			{
				Directory.CreateDirectory(Path.GetDirectoryName(path));
				// ToArray takes the whole stream whatever its Position, and WriteAllBytes replaces
				// any existing file.
				File.WriteAllBytes(path, stream.ToArray());
				return true;
			}
			catch (Exception e)
			{
				ReportException(string.Format("Cannot write \"{0}\": {1}", path, e.Message));
				return false;
			}
		}

		// Hands the file to the running program of that identifier, or starts the program
		// (appName.exe beside this one) with the file.
		public bool TryOpenRemoteTorbeTraFile(string win32Identifier, string appName, IUrl url)
		{
			string[] args = url != null ? new string[] { url.ToFileSystemPath() } : new string[0];
			// When the running instance of that identifier takes the arguments, no new process is
			// started.
			if (InstanceChannel.TrySend(win32Identifier, args))
			{
				return true;
			}
			try
			{
				string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, appName + ".exe");
				// The path is quoted so that spaces do not split it into several arguments; the
				// executable is looked up in this program's base folder.
				ProcessStartInfo info = new ProcessStartInfo(exe, url != null ? "\"" + url.ToFileSystemPath() + "\"" : "");
				// Started directly rather than through the shell, so exe must be an actual program
				// file.
				info.UseShellExecute = false;
				Process.Start(info);
				return true;
			}
			catch (Exception e)
			{
				ReportException(string.Format("Cannot start {0}: {1}", appName, e.Message));
				return false;
			}
		}
	}
}
