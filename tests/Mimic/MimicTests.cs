using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Windows.Forms;
using TELTATRO.AppKit;
using TELTATRO.CoreKit;
using TELTATRO.MimicMdiEditorKit;
using TELTATRO.MimicProjectKit;
using Xunit;

namespace Tests
{
	// Mimic's main window (026): what stands apart from its commands and windows.
	public class MimicTests
	{
		static string NewFolder()
		{
			string folder = Path.Combine(Path.GetTempPath(), "mimic-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			return folder;
		}

		static void Touch(string folder, string file)
		{
			string path = Path.Combine(folder, file);
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			File.WriteAllText(path, "");
		}

		static string Names(string folder, UrlList urls)
		{
			List<string> names = new List<string>();
			foreach (IUrl url in urls)
				names.Add(url.ToFileSystemPath().Substring(folder.Length + 1).Replace('\\', '/'));
			names.Sort(StringComparer.Ordinal);
			return string.Join(",", names);
		}

		// The files a search looks in: the project's pages and movies (or the patterns asked for),
		// never what the builds put in Output/ and Temporary/.
		[Fact]
		public void SearchFilesFollowThePatternsAndSkipTheBuilds()
		{
			string folder = NewFolder();
			try
			{
				foreach (string file in new[] { "Intro.htm", "Demo.mimovf/Demo.mimov", "Styles.css", "Output/Intro.htm", "Temporary/Demo.mimov", "Output/Styles.css" })
					Touch(folder, file);
				// Mono can't compile the window's constructor (its recorder holds a WPF window),
				// so the window is taken without it: the search needs none of what it sets up.
				MimicMdiEditor editor = (MimicMdiEditor)FormatterServices.GetUninitializedObject(typeof(MimicMdiEditor));
				Assert.Equal("Demo.mimovf/Demo.mimov,Intro.htm", Names(folder, editor.CollectSearchFiles(null, new Url(folder))));
				Assert.Equal("Styles.css", Names(folder, editor.CollectSearchFiles(editor.GetStylesheetPatterns(), new Url(folder))));
			}
			finally
			{
				Directory.Delete(folder, true);
			}
		}

		// Runs Tools > Options of the window (taken without its constructor, as above): AppKit's
		// dialog with the pages 026's LoadOptionsDialog adds. Reads the option's state, then ticks
		// it and accepts, or cancels; the page must take input (Mono disables other forms while
		// one is modal).
		static bool Options(bool tick)
		{
			bool shown = false, enabled = false;
			using (Timer timer = new Timer())
			{
				timer.Interval = 50;
				timer.Tick += delegate
				{
					foreach (Form f in System.Windows.Forms.Application.OpenForms)
					{
						// Other tests' dialogs run on their own threads, or are not modal.
						PropertiesDialog dialog = f as PropertiesDialog;
						if (dialog == null || dialog.InvokeRequired || !dialog.Modal)
							continue;
						timer.Stop();
						CheckBox box = dialog.Controls.Find("sync_rootregistry_KeepShapeTimeSpanRatio", true).FirstOrDefault() as CheckBox;
						if (box != null)
						{
							shown = box.Checked;
							enabled = box.Enabled;
							box.Checked = tick;
						}
						if (box != null && tick && dialog.TryAcceptInput())
							dialog.CloseDialog(DialogResult.OK);
						else
							dialog.CloseDialog(DialogResult.Cancel);
						return;
					}
				};
				timer.Start();
				MimicMdiEditor editor = (MimicMdiEditor)FormatterServices.GetUninitializedObject(typeof(MimicMdiEditor));
				typeof(TELTATRO.AppKit.Editor).GetMethod("ShowOptionsDialog", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(editor, null);
			}
			Assert.True(enabled);
			return shown;
		}

		// The Mimic option is the setting the frames read when their time span changes.
		[Fact]
		public void OptionsKeepTheShapeTimeSpanSetting()
		{
			bool before = MimicFrameFile.KeepShapeTimeSpanRatio;
			try
			{
				MimicFrameFile.KeepShapeTimeSpanRatio = false;
				Assert.False(Options(true));
				Assert.True(MimicFrameFile.KeepShapeTimeSpanRatio);
				Assert.True(Options(false));
				Assert.True(MimicFrameFile.KeepShapeTimeSpanRatio);
			}
			finally
			{
				MimicFrameFile.KeepShapeTimeSpanRatio = before;
			}
		}
	}
}
