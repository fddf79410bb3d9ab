using System;
using System.Collections.Generic;
using System.IO;
using TELTATRO.CoreKit;
using TELTATRO.MimicMdiEditorKit;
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
				using (MimicMdiEditor editor = new MimicMdiEditor())
				{
					Assert.Equal("Demo.mimovf/Demo.mimov,Intro.htm", Names(folder, editor.CollectSearchFiles(null, new Url(folder))));
					Assert.Equal("Styles.css", Names(folder, editor.CollectSearchFiles(editor.GetStylesheetPatterns(), new Url(folder))));
				}
			}
			finally
			{
				Directory.Delete(folder, true);
			}
		}
	}
}
