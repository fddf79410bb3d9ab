/*
 * Runs a hotfix installer stored in the same folder as this executable, and waits for it to
 * finish. It only does so when Windows reports major version 6, the file exists and its MD5 digest
 * matches a fixed value. Any exception is swallowed.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;

namespace InstallWMEVistaHotfix
{
    internal class Program
    {
        private static void Main(String[] args)
        {
            try
            {
                if (Environment.OSVersion.Version.Major != 6)
                    return;

                FileInfo bin = new FileInfo(Assembly.GetExecutingAssembly().Location);
                FileInfo hotfix = new FileInfo(bin.Directory.FullName + "\\windowsmedia9-kb929182-intl.exe");

                if (!hotfix.Exists)
                    return;

                using (Stream fs = File.OpenRead(hotfix.FullName))
                {
                    // If the digest does not match, the program ends without running the file. The
                    // stream is closed before the launch.
                    if (Convert.ToBase64String(MD5.Create().ComputeHash(fs)) != "jpbzTEL/SuCr9RbkX1o0nA==")
                        return;
                }

                ProcessStartInfo info = new ProcessStartInfo();
                info.FileName = hotfix.FullName;

                using (Process p = new Process())
                {
                    p.StartInfo = info;

                    p.Start();
                    // Blocks until the installer exits, so this program stays running for the
                    // whole install.
                    p.WaitForExit();
                    p.Close();
                }
            }
            catch { }
        }
    }
}
