/*
 * Drives the Mimic custom installer's Install, Commit and Uninstall steps directly, against the
 * current user's registry and the console. The commit test first records which extension and
 * program ID keys were missing, then checks the command and icon each extension's program ID
 * points at, and deletes only the keys it recorded. The uninstall test redirects console output to
 * read the logged steps.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TELTATRO.CoreKit;
using TELTATRO.InstallMimicKit;
using Xunit;
using Win32 = Microsoft.Win32;

namespace Tests
{
	// 011's installer custom action, driven as installutil drives it (no install context: the log
	// goes to the console). The registry is the user's (Mono keeps it under ~/.mono/registry), so
	// the keys the commit makes are deleted again.
	public class InstallerTests
	{
		const string Classes = @"Software\Classes";

		static readonly string[] Extensions = { "mcmv", "mcmovie", "mcmoviesys", "miprj", "mimov", "capal", "mcdic", "miflib" };

		static string Default(string key)
		{
			using (Win32.RegistryKey k = Win32.Registry.CurrentUser.OpenSubKey(Classes + "\\" + key))
				return k == null ? null : k.GetValue("") as string;
		}

		[Fact]
		public void CommitRegistersTheFileTypesToOpenWithTheInstalledProgram()
		{
			// Lists the extension keys under Software\Classes that do not exist yet, so the
			// cleanup deletes only these and the program IDs recorded below, and leaves keys the
			// user already had.
			List<string> made = new List<string>();
			Win32.RegistryKey before = Win32.Registry.CurrentUser.OpenSubKey(Classes);
			foreach (string extension in Extensions)
				if (before == null || before.OpenSubKey("." + extension) == null)
					made.Add("." + extension);
			try
			{
				MimicCustomInstaller installer = new MimicCustomInstaller();
				Hashtable state = new Hashtable();
				installer.Install(state);
				installer.Commit(state);

				// The command and icon checked below name Mimic.exe in the folder of the
				// installer's assembly.
				string exe = Path.Combine(Path.GetDirectoryName(typeof(MimicCustomInstaller).Assembly.Location), "Mimic.exe");
				foreach (string extension in Extensions)
				{
					string progId = Default("." + extension);
					Assert.NotNull(progId);
					// A program ID is recorded for deletion only if its key was missing before the
					// commit; Distinct in the cleanup drops repeats when extensions share an ID.
					if (before == null || before.OpenSubKey(progId) == null)
						made.Add(progId);
					Assert.False(string.IsNullOrEmpty(Default(progId)));
					Assert.Equal("\"" + exe + "\" \"%1\"", Default(progId + @"\shell\open\command"));
					Assert.Equal(exe + ",0", Default(progId + @"\DefaultIcon"));
				}
			}
			finally
			{
				// CoreKit's Registry.ApplicationExecutable is cleared whatever the outcome.
				Registry.ApplicationExecutable = null;
				// With no Classes key before the run, the whole tree the commit made is deleted;
				// otherwise only each recorded key is deleted.
				if (before == null)
					Win32.Registry.CurrentUser.DeleteSubKeyTree(Classes, false);
				else
				{
					before.Close();
					using (Win32.RegistryKey classes = Win32.Registry.CurrentUser.OpenSubKey(Classes, true))
						foreach (string key in made.Distinct())
							classes.DeleteSubKeyTree(key, false);
				}
			}
		}

		[Fact]
		public void UninstallLogsTheRefusedReleaseAndPutsTheTitleBack()
		{
			string title = GlobalVariables.ProgramTitle;
			string version = GlobalVariables.ProgramVersion;
			TextWriter console = System.Console.Out;
			StringWriter log = new StringWriter();
			System.Console.SetOut(log);
			try
			{
				new MimicCustomInstaller().Uninstall(new Hashtable());
			}
			finally
			{
				System.Console.SetOut(console);
				// Only the version is restored here, not the title, so the title check below shows
				// that Uninstall itself put the title back.
				GlobalVariables.ProgramVersion = version;
			}
			Assert.Equal(title, GlobalVariables.ProgramTitle);
			string text = log.ToString();
			// The licence server's refusal is logged after the step, not thrown.
			Assert.Matches("Mimic Installer: Deactivating product\\s+Mimic Installer: \\S*Exception", text);
		}
	}
}
