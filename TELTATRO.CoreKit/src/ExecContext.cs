using System;
using System.Diagnostics;

namespace TELTATRO.CoreKit
{
	/// <summary>
	/// Where an ExecContext shows what a job does: a progress dialog or a console. Level 0 is the
	/// main status line and bar, 1 the second, 2 the overall one.
	/// </summary>
	public interface IConsole
	{
		void SetStatus(int level, string message);
		void SetProgress(int level, long position, long maximum);
		void Log(string category, LogEntry entry);
		bool Aborted { get; }
	}

	/// <summary>One message of a job's log: the subsystem that speaks and what it says.</summary>
	[Serializable]
	public class LogEntry
	{
		string mSubsystem;
		string mMessage;

		public LogEntry()
		{
		}

		public LogEntry(string subsystem, string message)
		{
			mSubsystem = subsystem;
			mMessage = message;
		}

		public string Subsystem
		{
			get { return mSubsystem; }
			set { mSubsystem = value; }
		}

		public string Message
		{
			get { return mMessage; }
			set { mMessage = value; }
		}

		public override string ToString()
		{
			return string.IsNullOrEmpty(mSubsystem) ? mMessage : mSubsystem + ": " + mMessage;
		}
	}

	/// <summary>An exception that carries its log entry.</summary>
	public class LogEntryException : Exception
	{
		LogEntry mLogEntry;

		public LogEntryException(LogEntry entry)
			: base(entry.Message)
		{
			mLogEntry = entry;
		}

		public LogEntry LogEntry
		{
			get { return mLogEntry; }
		}
	}

	/// <summary>Thrown by ThrowOnAborted once the user has stopped the job.</summary>
	public class ThreadUserAbortedException : Exception
	{
		public ThreadUserAbortedException()
			: base("Aborted by the user")
		{
		}
	}

	/// <summary>
	/// What a running job reports to: status texts and progress on three levels, the log, abort
	/// requests and the last exception. Without a console, reports go to the trace.
	/// </summary>
	public class ExecContext
	{
		IConsole mConsole;
		bool mAborted;
		Exception mLastException;
		bool mEnableTaskbarProgress;
		long[] mPosition = new long[3];
		long[] mMaximum = new long[3];

		public ExecContext()
		{
		}

		public ExecContext(IConsole console)
		{
			mConsole = console;
		}

		public IConsole Console
		{
			get { return mConsole; }
		}

		public bool Aborted
		{
			get { return mAborted || (mConsole != null && mConsole.Aborted); }
			set { mAborted = value; }
		}

		public Exception LastException
		{
			get { return mLastException; }
			set { mLastException = value; }
		}

		public string LastExceptionString
		{
			get { return mLastException == null ? "" : mLastException.Message; }
		}

		public bool EnableTaskbarProgress
		{
			get { return mEnableTaskbarProgress; }
			set { mEnableTaskbarProgress = value; }
		}

		public bool CheckAborted()
		{
			return Aborted;
		}

		public void ThrowOnAborted()
		{
			if (Aborted)
				throw new ThreadUserAbortedException();
		}

		static string Format(string format, object[] args)
		{
			return args == null || args.Length == 0 ? format : string.Format(format, args);
		}

		#region Status and progress

		void Status(int level, string message)
		{
			if (mConsole != null)
				mConsole.SetStatus(level, message);
			else if (!string.IsNullOrEmpty(message))
				Trace.WriteLine(message);
		}

		void Progress(int level, long position, long maximum)
		{
			mPosition[level] = position;
			mMaximum[level] = maximum;
			if (mConsole != null)
				mConsole.SetProgress(level, position, maximum);
		}

		public void SetStatus(string format, params object[] args)
		{
			Status(0, Format(format, args));
		}

		public void SetStatus2(string format, params object[] args)
		{
			Status(1, Format(format, args));
		}

		public void SetStatusOverall(string format, params object[] args)
		{
			Status(2, Format(format, args));
		}

		/// <summary>A negative maximum hides the bar.</summary>
		public void SetProgress(long position, long maximum)
		{
			Progress(0, position, maximum);
		}

		public void SetProgress2(long position, long maximum)
		{
			Progress(1, position, maximum);
		}

		public void SetProgressOverall(long position, long maximum)
		{
			Progress(2, position, maximum);
		}

		public void IncProgress(long step = 1)
		{
			Progress(0, mPosition[0] + step, mMaximum[0]);
		}

		public void IncProgress2(long step)
		{
			Progress(1, mPosition[1] + step, mMaximum[1]);
		}

		#endregion

		#region Log

		public void Log(string category, LogEntry entry)
		{
			if (mConsole != null)
				mConsole.Log(category, entry);
			else
				Trace.WriteLine(entry.ToString(), category);
		}

		public void LogLine(string category, string message)
		{
			Log(category, new LogEntry(null, message));
		}

		/// <summary>A plain line in the standard output log.</summary>
		public void LogStandard(string message)
		{
			LogLine("Output", message);
		}

		public void LogException(LogEntry entry)
		{
			Log("Errors", entry);
		}

		public void LogException(string format, params object[] args)
		{
			LogException(new LogEntry(null, Format(format, args)));
		}

		#endregion
	}

	public interface IController
	{
		ExecContext ExecContext { get; set; }
		Exception LastException { get; }
		string LastExceptionString { get; }
	}

	/// <summary>A job that reports through an ExecContext; DoThreadedJob is its work on a worker thread.</summary>
	public class Controller : IController
	{
		ExecContext mExecContext;

		public ExecContext ExecContext
		{
			get
			{
				if (mExecContext == null)
					mExecContext = new ExecContext();
				return mExecContext;
			}
			set { mExecContext = value; }
		}

		public Exception LastException
		{
			get { return ExecContext.LastException; }
			set { ExecContext.LastException = value; }
		}

		public string LastExceptionString
		{
			get { return ExecContext.LastExceptionString; }
		}

		public void ThrowOnAborted()
		{
			ExecContext.ThrowOnAborted();
		}

		public void SetProgress(long position, long maximum)
		{
			ExecContext.SetProgress(position, maximum);
		}

		public void SetProgress2(long position, long maximum)
		{
			ExecContext.SetProgress2(position, maximum);
		}

		public void IncProgress(long step)
		{
			ExecContext.IncProgress(step);
		}

		public void IncProgress2(long step)
		{
			ExecContext.IncProgress2(step);
		}

		public virtual object DoThreadedJob(object arg)
		{
			return null;
		}
	}
}
