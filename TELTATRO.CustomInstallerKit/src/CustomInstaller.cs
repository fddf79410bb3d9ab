using System;
using System.Collections;
using System.Configuration.Install;
using System.IO;
using TELTATRO.CoreKit;

namespace TELTATRO.CustomInstallerKit
{
	/// <summary>
	/// Base of a product's installer custom action, run by installutil or an MSI. Each step runs
	/// the framework's own step first, then the product's Do* step; LogLine writes to the
	/// installer's log.
	/// </summary>
	public abstract class CustomInstaller : Installer
	{
		private bool mVerbose;

		/// <summary>The product's registry key, under which the product keeps its settings.</summary>
		public abstract string ProductRegistryRoot { get; }

		/// <summary>The installer's own registry key.</summary>
		public abstract string RegistryRoot { get; }

		/// <summary>The name the log lines start with.</summary>
		public abstract string Title { get; }

		/// <summary>The file name of the installed program, which sits beside the product's installer assembly.</summary>
		public abstract string ApplicationExecutable { get; }

		/// <summary>When set, the start and end of every step are logged as well.</summary>
		public bool Verbose
		{
			get { return mVerbose; }
			set { mVerbose = value; }
		}

		protected abstract void DoInstall(IDictionary savedState);
		protected abstract void DoCommit(IDictionary savedState);
		protected abstract void DoRollback(IDictionary savedState);
		protected abstract void DoUninstall(IDictionary savedState);

		public override void Install(IDictionary stateSaver)
		{
			base.Install(stateSaver);
			RunStep("Install", DoInstall, stateSaver);
		}

		public override void Commit(IDictionary savedState)
		{
			base.Commit(savedState);
			// The product's program is installed beside its installer assembly; the file types it registers open with it.
			Registry.ApplicationExecutable = Path.Combine(Path.GetDirectoryName(GetType().Assembly.Location), ApplicationExecutable);
			RunStep("Commit", DoCommit, savedState);
		}

		public override void Rollback(IDictionary savedState)
		{
			base.Rollback(savedState);
			RunStep("Rollback", DoRollback, savedState);
		}

		public override void Uninstall(IDictionary savedState)
		{
			base.Uninstall(savedState);
			RunStep("Uninstall", DoUninstall, savedState);
		}

		private void RunStep(string name, Action<IDictionary> step, IDictionary state)
		{
			if (Verbose)
			{
				LogLine(name + " started.");
			}
			step(state);
			if (Verbose)
			{
				LogLine(name + " finished.");
			}
		}

		/// <summary>Writes a line to the install log (the console when no installer context is set).</summary>
		protected void LogLine(string line)
		{
			string message = Title + ": " + line;
			if (Context != null)
			{
				Context.LogMessage(message);
			}
			else
			{
				Console.WriteLine(message);
			}
		}
	}
}
