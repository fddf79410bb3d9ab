/*
 * Offers the user Windows Media Encoder and its Vista hotfix, and converts a sound file to WMA
 * with that encoder. The install methods compare a Base64 hash of each bundled installer with a
 * fixed value. If a file is missing or does not match, they offer a download page; otherwise they
 * run the local installer and wait for it. They return true only when the user agreed to open a
 * download page. SaveSoundAsWma encodes on a separate thread and blocks until the encode ends.
 */
using System;
using System.Text;
using System.IO;
using System.Threading;
using TELTATRO.CoreKit;
using TELTATRO.AppKit;
using WMEncoderLib;
using System.Diagnostics;


namespace Audio.WindowsMediaEncoderKit
{
	public static class WindowsMediaEncoderWrapper
	{
		/// <summary>
		/// This method builds its own UserAssistent instead of taking one from the caller. download
		/// starts true and becomes false only when both the helper installer and the hotfix package
		/// exist and their hashes match.
		/// </summary>
		public static bool InstallWmeVistaHotfix(string reasonToInstall)
		{
			IUrl installerHotfixUrl = new Url("resources:Bin/WindowsMediaEncoder/InstallWMEVistaHotfix.exe");
			bool download = true;
			if (installerHotfixUrl.DoesFileExist())
			{
				download = Convert.ToBase64String(HashAlgorithmWrapper.ComputeHashInBytes(installerHotfixUrl)) != "TMQRE6//gcLIKLgGywt3UQ==";
				if (!download)
				{
					IUrl installerHotfixUrlUsed = new Url("resources:Bin/WindowsMediaEncoder/windowsmedia9-kb929182-intl.exe");
					if (!installerHotfixUrlUsed.DoesFileExist())
					{
						download = true;
					}
					else
					{
						download = Convert.ToBase64String(HashAlgorithmWrapper.ComputeHashInBytes(installerHotfixUrlUsed)) != "jpbzTEL/SuCr9RbkX1o0nA==";
					}
				}
			}

			// A null reason becomes empty, and any other reason gets one trailing space so it
			// reads as its own sentence before the prompt. For example, "Audio failed." becomes
			// "Audio failed. ".
			if (string.IsNullOrEmpty(reasonToInstall))
			{
				reasonToInstall = "";
			}
			else if (!reasonToInstall.EndsWith(" "))
			{
				reasonToInstall += " ";
			}
			UserAssistent ua = new UserAssistent();
			if (download)
			{
				bool ok = ua.ConfirmOKCancel(reasonToInstall + "Click OK to download the Windows Media Encoder Hotfix.");
				if (ok)
				{
					ua.TrySendFile("default", new Url("http://support.microsoft.com/kb/929182"));
					return true;
				}
			}
			else
			{
				// ConfirmYesNo takes no text, so the question is set through Format first.
				ua.Format(reasonToInstall + "Would you like to install the Windows Media Encoder Hotfix now?");
				bool yes = ua.ConfirmYesNo();
				if (yes)
				{
					// Runs the bundled hotfix helper with a hidden window and blocks until it
					// exits. Its exit code is not checked, and the method returns false.
					ProcessStartInfo process = new ProcessStartInfo();
					process.FileName = installerHotfixUrl.ToFileSystemPath();
					process.WindowStyle = ProcessWindowStyle.Hidden;
					using (Process p = new Process())
					{
						p.StartInfo = process;
						p.Start();
						p.WaitForExit();
						p.Close();
					}
				}
			}
			return false;
		}

		public static bool InstallWme(IUserAssistant ua, string reasonToInstall)
		{
			IUrl installerUrl = new Url("resources:Bin/WindowsMediaEncoder/WMEncoder9.exe");
			IUrl installerHotfixUrl = new Url("resources:Bin/WindowsMediaEncoder/InstallWMEVistaHotfix.exe");
			bool download = true;
			if (installerUrl.DoesFileExist())
			{
				download = Convert.ToBase64String(HashAlgorithmWrapper.ComputeHashInBytes(installerUrl)) != "iKXWjRtm/nNqLoy5/zo50g==";
			}
			// The hotfix files are checked only on Vista and only when the main installer matched,
			// so a bad main installer alone is enough to lead to a download.
			if (!download && GlobalVariables.IsWindowsVista)
			{
				if (!installerHotfixUrl.DoesFileExist())
				{
					download = true;
				}
				else
				{
					download = Convert.ToBase64String(HashAlgorithmWrapper.ComputeHashInBytes(installerHotfixUrl)) != "TMQRE6//gcLIKLgGywt3UQ==";
					if (!download)
					{
						IUrl installerHotfixUrlUsed = new Url("resources:Bin/WindowsMediaEncoder/windowsmedia9-kb929182-intl.exe");
						if (!installerHotfixUrlUsed.DoesFileExist())
						{
							download = true;
						}
						else
						{
							download = Convert.ToBase64String(HashAlgorithmWrapper.ComputeHashInBytes(installerHotfixUrlUsed)) != "jpbzTEL/SuCr9RbkX1o0nA==";
						}
					}
				}
			}

			if (string.IsNullOrEmpty(reasonToInstall))
			{
				reasonToInstall = "";
			}
			else if (!reasonToInstall.EndsWith(" "))
			{
				reasonToInstall += " ";
			}
			if (download)
			{
				// On Vista the user is only shown the two pages to follow, and the method returns
				// false. Elsewhere, OK opens the encoder download page and the method returns
				// true.
				if (GlobalVariables.IsWindowsVista)
				{
					ua.ConfirmOK(reasonToInstall + Strings.Get(20, @"If you would like to install Windows Media Encoder and its Hotfix, please follow instructions on these webpages: http://www.microsoft.com/downloads/details.aspx?FamilyID=5691ba02-e496-465a-bba9-b2f1182cdf24, http://support.microsoft.com/kb/929182."));
				}
				else
				{
					bool ok = ua.ConfirmOKCancel(reasonToInstall + "Click OK to download Windows Media Encoder, or click Cancel to continue without WAV sound support.");
					if (ok)
					{
						ua.TrySendFile("default", new Url("http://www.microsoft.com/downloads/details.aspx?FamilyID=5691ba02-e496-465a-bba9-b2f1182cdf24"));
						return true;
					}
				}
			}
			else
			{
				if (GlobalVariables.IsWindowsVista)
				{
					ua.Format(reasonToInstall + "Would you like to install Windows Media Encoder and its Hotfix now?");
				}
				else
				{
					ua.Format(reasonToInstall + "Would you like to install Windows Media Encoder now?");
				}
				bool yes = ua.ConfirmYesNo();
				if (yes)
				{
					// The encoder installer runs with a visible window. The same ProcessStartInfo
					// is reused for the hotfix below, with only FileName and WindowStyle changed.
					ProcessStartInfo process = new ProcessStartInfo();
					process.FileName = installerUrl.ToFileSystemPath();
					using (Process p = new Process())
					{
						p.StartInfo = process;
						p.Start();
						p.WaitForExit();
						p.Close();
					}
					if (GlobalVariables.IsWindowsVista)
					{
						// This is read after the encoder installer has exited, so if the encoder
						// is still not reported present, the hotfix is skipped and a message is
						// shown.
						if (GlobalVariables.IsWindowsMediaEncoderPresent)
						{
							process.FileName = installerHotfixUrl.ToFileSystemPath();
							process.WindowStyle = ProcessWindowStyle.Hidden;
							using (Process p = new Process())
							{
								p.StartInfo = process;
								p.Start();
								p.WaitForExit();
								p.Close();
							}
						}
						else
						{
							ua.ConfirmOK("Windows Media Encoder is not installed; Hotfix installation skipped.");
						}
					}
				}
			}
			return false;
		}

		// http://support.microsoft.com/kb/838000
		// http://msdn.microsoft.com/en-us/library/bb263910.aspx [unfortunately does not describe all 'Data type: Long (Int32)' flags]
		public static void SaveSoundAsWma(IUrl source, IUrl destination, ExecContext executionContext)
		{
			// The caller blocks on Join until the worker finishes. The worker handles its own
			// failures with catch blocks that delete the destination, so a failed or aborted
			// encode shows up as a missing output file.
			Thread t = new Thread(() =>
			{
				SaveSoundAsWmaOnlyWorksIfCalledInANewThreadButWhy(source, destination, executionContext);
			});
			t.Start();
			t.Join();
		}

		private static void SaveSoundAsWmaOnlyWorksIfCalledInANewThreadButWhy(IUrl source, IUrl destination, ExecContext executionContext)
		{
			try
			{
				// https://msdn2.microsoft.com/en-us/library/windows/desktop/dd742914(v=vs.85).aspx
				WMENC_SOURCE_TYPE wmeAudio = WMENC_SOURCE_TYPE.WMENC_AUDIO;
				WMEncoder encoder = new WMEncoder();
				// https://learn.microsoft.com/en-us/windows/win32/wmformat/com-source-group-collection
				IWMEncSourceGroupCollection sourceGroupCollection = encoder.SourceGroupCollection;
				// One source group named "temp" holds a single audio source read from the source
				// file's path. Empty strings are passed for the other two SetInput arguments.
				IWMEncSourceGroup sourceGroup = sourceGroupCollection.Add("temp");
				// https://msdn.microsoft.com/en-us/library/windows/desktop/dd742917(v=vs.85).aspx
				IWMEncSource source1 = sourceGroup.AddSource(wmeAudio);
				source1.SetInput(source.ToFileSystemPath(), "", "");

				encoder.File.LocalFileName = destination.ToFileSystemPath();
				// The profile is chosen by an exact name match. If no name matches, no profile is
				// assigned to the group here.
				foreach (IWMEncProfile value in encoder.ProfileCollection)
				{
					if (value.Name == "Windows Media Audio 8 for Dial-up Modem (CD quality, 64 Kbps)")
					{
						sourceGroup.Profile = value;
						break;
					}
				}

				try
				{
					// https://msdn2.microsoft.com/en-us/library/windows/desktop/dd686392.aspx
					encoder.PrepareToEncode(true);
					encoder.Start();
					// Polls the run state once a second. ThrowOnAborted lets a cancel leave the
					// loop by an exception, and the catch below then deletes the partial output.
					while (encoder.RunState != WMENC_ENCODER_STATE.WMENC_ENCODER_STOPPED)
					{
						Thread.Sleep(1000);
						executionContext.ThrowOnAborted();
					}
				}
				catch
				{
					FileSystem.Shared.TryDeleteFile(destination);
				}
				finally
				{
					// Flush and Stop run after success, failure or abort. If either one throws,
					// the outer catch deletes the destination, even after a finished encode.
					encoder.Flush();
					encoder.Stop();
				}
			}
			catch
			{
				// Handles failures while setting up the encoder, source or output path, and any
				// failure thrown from the finally block above.
				FileSystem.Shared.TryDeleteFile(destination);
			}
		}
	}
}
