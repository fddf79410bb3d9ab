using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using Xunit;

namespace Tests
{
	public class InstallWMEVistaHotfixTests
	{
		// The program goes on past its OS check only where Environment.OSVersion.Version.Major is 6;
		// Mono takes that number from the Linux kernel (6.x on the machines this runs on). The program
		// joins its folder and the installer's name with a backslash: the run sets MONO_IOMAP=all, as
		// the README's start command does. The installer is a pipe, so the program's read (to hash
		// it) shows; while it reads, a script that leaves a marker takes the installer's name: with
		// another checksum, it must not be started.
		[Fact]
		public void InstallerWithAnotherHashIsReadAndNotStarted()
		{
			Assert.Equal(6, Environment.OSVersion.Version.Major);
			string folder = Path.Combine(Path.GetTempPath(), "hotfix-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			string exe = Path.Combine(folder, "InstallWMEVistaHotfix.exe");
			File.Copy(Path.Combine(Path.GetDirectoryName(typeof(InstallWMEVistaHotfixTests).Assembly.Location), "InstallWMEVistaHotfix.exe"), exe);
			string marker = Path.Combine(folder, "started");
			string installer = Path.Combine(folder, "windowsmedia9-kb929182-intl.exe");
			Process.Start("mkfifo", "'" + installer + "'").WaitForExit();

			ProcessStartInfo info = new ProcessStartInfo("mono", "'" + exe + "'");
			info.UseShellExecute = false;
			info.EnvironmentVariables["MONO_IOMAP"] = "all";
			using (Process p = Process.Start(info))
			{
				Task<FileStream> read = Task.Run(() => new FileStream(installer, FileMode.Open, FileAccess.Write));
				Assert.True(read.Wait(30000), "the program did not open the installer");
				File.Delete(installer);
				File.WriteAllText(installer, "#!/bin/sh\ntouch '" + marker + "'\n");
				Process.Start("chmod", "+x '" + installer + "'").WaitForExit();
				using (FileStream pipe = read.Result)
					pipe.Write(new byte[] { 1, 2, 3 }, 0, 3);
				Assert.True(p.WaitForExit(30000));
				Assert.Equal(0, p.ExitCode);
			}
			Assert.False(File.Exists(marker));
			Directory.Delete(folder, true);
		}
	}
}
