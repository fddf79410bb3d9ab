using System;
using System.Collections.Generic;
using TELTATRO.CoreKit;
using StringList = B3.CoreKit.StringList;

namespace B3.ConsoleKit
{
	/// <summary>
	/// A console program: Run(args) reads "-name value" options (a name without a value is a
	/// switch), runs the program's Run() and gives its exit code; an exception is printed and
	/// gives exit code 1. Its ExecContext reports to the console.
	/// </summary>
	public abstract class ConsoleApplication : IConsole
	{
		Dictionary<string, List<string>> mArguments = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);
		bool mVerbose;
		ExecContext mExecContext;

		protected ConsoleApplication()
		{
			mExecContext = new ExecContext(this);
		}

		public bool Verbose
		{
			get { return mVerbose; }
			set { mVerbose = value; }
		}

		public ExecContext ExecContext
		{
			get { return mExecContext; }
		}

		public int Run(string[] args)
		{
			for (int i = 0; i < args.Length; i++)
			{
				if (!args[i].StartsWith("-") || args[i].Length < 2)
					continue;
				string name = args[i].Substring(1);
				string value = i + 1 < args.Length && !args[i + 1].StartsWith("-") ? args[++i] : null;
				List<string> values;
				if (!mArguments.TryGetValue(name, out values))
					mArguments[name] = values = new List<string>();
				values.Add(value);
			}
			mVerbose |= GetBoolArgument("verbose", false);
			try
			{
				return Run();
			}
			catch (Exception ex)
			{
				System.Console.Error.WriteLine(ex.Message);
				if (mVerbose)
					System.Console.Error.WriteLine(ex);
				return 1;
			}
		}

		protected abstract int Run();

		#region Arguments

		public bool HasArgument(string name)
		{
			return mArguments.ContainsKey(name);
		}

		/// <summary>The value of the last "-name value", or the default.</summary>
		public string GetStringArgument(string name, string defValue)
		{
			List<string> values;
			if (!mArguments.TryGetValue(name, out values) || values[values.Count - 1] == null)
				return defValue;
			return values[values.Count - 1];
		}

		/// <summary>A switch without a value is true; "-name false" (no, off, 0) is false.</summary>
		public bool GetBoolArgument(string name, bool defValue)
		{
			List<string> values;
			if (!mArguments.TryGetValue(name, out values))
				return defValue;
			string v = values[values.Count - 1];
			return v == null || Value.GetBooleanValue(v, defValue);
		}

		/// <summary>Every value of the option ("-name a,b -name c" gives a, b, c), or the default.</summary>
		public StringList GetStringListArgument(string name, StringList defValue)
		{
			List<string> values;
			if (!mArguments.TryGetValue(name, out values))
				return defValue;
			StringList list = new StringList();
			foreach (string v in values)
				list.Load(v);
			return list;
		}

		#endregion

		#region Output

		/// <summary>Ends the program with the message (exit code 1).</summary>
		public void RaiseException(string format, params object[] args)
		{
			throw new LogEntryException(new LogEntry(null, args.Length == 0 ? format : string.Format(format, args)));
		}

		/// <summary>A line that only a verbose run prints.</summary>
		public void TraceLine(string format, params object[] args)
		{
			if (mVerbose)
				System.Console.WriteLine(args.Length == 0 ? format : string.Format(format, args));
		}

		public void LogLine(string line)
		{
			System.Console.WriteLine(line);
		}

		void IConsole.SetStatus(int level, string message)
		{
			if (!string.IsNullOrEmpty(message))
				TraceLine("{0}", message);
		}

		void IConsole.SetProgress(int level, long position, long maximum)
		{
		}

		void IConsole.Log(string category, LogEntry entry)
		{
			if (category == "Output")
				LogLine(entry.Message);
			else
				System.Console.Error.WriteLine(category + ": " + entry);
		}

		bool IConsole.Aborted
		{
			get { return false; }
		}

		#endregion
	}
}
