using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace Tests
{
	public class InstallWMEVistaHotfixTests
	{
		// The program goes on past its OS check only where Environment.OSVersion.Version.Major is 6;
		// Mono takes that number from the Linux kernel (6.x on the machines this runs on), so the run
		// below reaches the hash check. The program joins its folder and the installer's name with a
		// backslash: the run sets MONO_IOMAP=all, as the README's start command does.
		[Fact]
		public void InstallerWithAnotherHashIsNotStarted()
		{
			Assert.Equal(6, Environment.OSVersion.Version.Major);
			string folder = Path.Combine(Path.GetTempPath(), "hotfix-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			string exe = Path.Combine(folder, "InstallWMEVistaHotfix.exe");
			File.Copy(Path.Combine(Path.GetDirectoryName(typeof(InstallWMEVistaHotfixTests).Assembly.Location), "InstallWMEVistaHotfix.exe"), exe);
			string marker = Path.Combine(folder, "started");
			string installer = Path.Combine(folder, "windowsmedia9-kb929182-intl.exe");
			File.WriteAllText(installer, "#!/bin/sh\ntouch '" + marker + "'\n");
			Process.Start("chmod", "+x '" + installer + "'").WaitForExit();

			ProcessStartInfo info = new ProcessStartInfo("mono", "'" + exe + "'");
			info.UseShellExecute = false;
			info.EnvironmentVariables["MONO_IOMAP"] = "all";
			using (Process p = Process.Start(info))
				p.WaitForExit();

			Assert.False(File.Exists(marker));
			Directory.Delete(folder, true);
		}
	}
}
