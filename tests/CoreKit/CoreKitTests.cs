/*
 * Checks, through xUnit facts, how CoreKit resolves and joins URLs, parses values with units,
 * collects and copies files, and stores settings in the registry. The URL facts compare results
 * with a folder worked out the way the tests expect the installation folder to be found.
 * FileSystemTests builds a temporary tree in its constructor and removes it in Dispose. Because
 * xUnit makes a new instance for each fact, every fact gets its own fresh tree. RegistryTests
 * writes under a key with a random name and deletes that key tree afterwards, whether the fact
 * passes or fails.
 */
using System;
using System.IO;
using System.Reflection;
using TELTATRO.CoreKit;
using Xunit;

namespace Tests
{
	public class UrlTests
	{
		/// <summary>
		/// This is the folder that resources: and applanguage: URLs are expected to resolve under.
		/// It is the entry assembly's folder, or the app domain's base folder when GetEntryAssembly
		/// returns null or the assembly's location is empty.
		/// </summary>
		static string Installation
		{
			get
			{
				Assembly a = Assembly.GetEntryAssembly();
				return a != null && !string.IsNullOrEmpty(a.Location) ? Path.GetDirectoryName(a.Location) : AppDomain.CurrentDomain.BaseDirectory;
			}
		}

		[Fact]
		public void ResourcesResolveUnderTheInstallationFolder()
		{
			string expected = Path.Combine(Installation, "SkinCompiler", "Libraries", "jquery-1.8.3.min.js");
			Assert.Equal(expected, new Url("resources:SkinCompiler/Libraries/jquery-1.8.3.min.js").ToFileSystemPath());
			// Backslashes after the scheme must give the same path as forward slashes.
			Assert.Equal(expected, new Url("resources:\\SkinCompiler\\Libraries\\jquery-1.8.3.min.js").ToFileSystemPath());
			// AddFile on a folder URL ending in a slash joins the file into that folder before the
			// path is resolved.
			Assert.Equal(Path.Combine(Installation, "Images", "x.bmp"), new Url("resources:Images/").AddFile("x.bmp").ToFileSystemPath());
			Assert.Equal("resources", new Url("resources:Images/x.bmp").Scheme);
		}

		[Fact]
		public void AppLanguageResolvesUnderTheLanguageFolder()
		{
			string path = new Url("applanguage:/QuickHelp/TargetType_NoTarget.htm").ToFileSystemPath();
			// The trailing separator makes StartsWith require Languages to be a whole folder name,
			// not just a prefix of a longer name.
			string languages = Path.Combine(Installation, "Languages") + Path.DirectorySeparatorChar;
			Assert.StartsWith(languages, path);
			Assert.EndsWith(Path.Combine("QuickHelp", "TargetType_NoTarget.htm"), path);
			// One language folder between Languages and the file.
			Assert.DoesNotContain(Path.DirectorySeparatorChar.ToString(), path.Substring(languages.Length, path.Length - languages.Length - "/QuickHelp/TargetType_NoTarget.htm".Length));
		}

		[Fact]
		public void OtherSchemesStayAsTheyAre()
		{
			Url movie = new Url("movie:Click.mp3");
			Assert.Equal("movie", movie.Scheme);
			Assert.Equal("Click.mp3", movie.Name);
			// A scheme with no folder mapping comes back unchanged, scheme included, rather than
			// as a disk path.
			Assert.Equal("movie:Click.mp3", movie.ToFileSystemPath());
			// A Windows drive path counts as the file scheme.
			Assert.Equal("file", new Url("C:\\Movies\\a.mimov").Scheme);
			// AbsoluteUri escapes the space as %20, so ToFileSystemPath must unescape it to match
			// the plain temp path.
			Assert.Equal(Path.Combine(Path.GetTempPath(), "a b.txt"), new Url(new Uri(Path.Combine(Path.GetTempPath(), "a b.txt")).AbsoluteUri).ToFileSystemPath());
		}

		[Fact]
		public void FoldersAndFilesJoin()
		{
			IUrl folder = new Url("/data/Project").AddFolder("Output").AddFolder("html5");
			// Each AddFolder leaves a trailing slash, which is what marks the URL as a folder.
			Assert.Equal("/data/Project/Output/html5/", folder.ToString());
			IUrl file = folder.AddFile("Movie 1", "htm");
			Assert.Equal("/data/Project/Output/html5/Movie 1.htm", file.ToString());
			Assert.Equal("Movie 1.htm", file.Name);
			Assert.Equal("Movie 1", file.NameWithoutExtension);
			Assert.Equal("htm", file.Extension);
			// HasExtensionIn takes a semicolon list and ignores case, so htm matches HTM but not
			// html.
			Assert.True(file.HasExtensionIn("mimov;HTM"));
			Assert.False(file.HasExtensionIn("html"));
			Assert.Equal("/data/Project/Output/html5/Movie 1.js", file.ToExtension("js").ToString());
			Assert.Equal(folder.ToString(), file.ToFolder().ToString());
			Assert.Equal("html5", folder.Name);
			// Relative text resolves against the folder: ../../ climbs from html5 past Output to
			// Project. Text with a scheme or a leading slash stands on its own.
			Assert.Equal("/data/Project/Images/a.png", new Url(folder, "../../Images/a.png").ToString());
			Assert.Equal("/data/Project/Output/html5/a.png", new Url(folder, "a.png").ToString());
			Assert.Equal("movie:a.wav", new Url(folder, "movie:a.wav").ToString());
			Assert.Equal("/abs/a.png", new Url(folder, "/abs/a.png").ToString());
		}

		[Fact]
		public void RelativeLinksClimbAndDescend()
		{
			IUrl target = new Url("/data/Project/Movies/Intro.mimovf/Intro.mimov");
			Assert.Equal("Intro.mimovf/Intro.mimov", target.ToRelative(new Url("/data/Project/Movies/")).ToString());
			// A base without a trailing slash is still treated as a folder here. One ../ climbs
			// out of Output; if Output were a file, the result would start at Movies.
			Assert.Equal("../Movies/Intro.mimovf/Intro.mimov", target.ToRelative(new Url("/data/Project/Output")).ToString());
			Assert.Equal("Intro.mimov", target.ToRelative(target.ToFolder()).ToString());
			Assert.Equal("Intro.mimovf/", target.ToFolder().ToRelative(new Url("/data/Project/Movies")).ToString());
			// A folder made relative to itself gives an empty string.
			Assert.Equal("", target.ToFolder().ToRelative(target.ToFolder()).ToString());
			// The prefix check passes for an ancestor folder and fails for a sibling folder.
			Assert.True(new Url("/data/Project/").IsPrefixOf(target));
			Assert.False(new Url("/data/Other/").IsPrefixOf(target));
		}

		[Fact]
		public void SafeFileNamesAndPatterns()
		{
			// Each of /, : and ? becomes one underscore.
			Assert.Equal("a_b_c_", Url.ToSafeFilename("a/b:c?"));
			// Extensions written with or without a leading dot each become a *.ext pattern.
			Assert.Equal("*.png;*.jpg", Url.ExtensionListToPatternList("png;.jpg"));
		}
	}

	public class ValueTests
	{
		[Fact]
		public void BooleansIntsAndStrings()
		{
			// True and yes read as true and 0 reads as false; unreadable text such as maybe
			// returns the given default.
			Assert.True(Value.GetBooleanValue("True", false));
			Assert.True(Value.GetBooleanValue("yes", false));
			Assert.False(Value.GetBooleanValue("0", true));
			Assert.True(Value.GetBooleanValue("maybe", true));
			// A null string also yields the default.
			Assert.False(Value.GetBooleanValue(null, false));
			Assert.Equal(12, Value.GetIntValue("12", 0));
			// A trailing unit is ignored, so 12px gives 12; text with no number returns the
			// default.
			Assert.Equal(12, Value.GetIntValue("12px", 0));
			Assert.Equal(7, Value.GetIntValue("seven", 7));
			Assert.Equal(2.5, Value.GetDoubleValue("2.5", 0));
			Assert.Equal("3", Value.GetStringValue(3));
			Assert.Equal("true", Value.GetStringValue(true));
			Assert.Equal("x", Value.GetStringValue(null, "x"));
			// The shared multiple-value marker is treated like null and gives the default.
			Assert.Equal("x", Value.GetStringValue(MultiplePropertyValue.Shared, "x"));
			Assert.True(Value.EqualNoCaseStringValue("Frame", "frame"));
			Assert.False(Value.EqualStringValue("Frame", "frame"));
		}

		[Fact]
		public void NumbersWithUnits()
		{
			Value v = new Value("2.5in");
			Assert.Equal(Unit.Inches, v.Unit);
			Assert.Equal(2.5f, v.NumberValue);
			// Worked ratios: 240 pixels for 2.5 in means 96 pixels per inch, and 180 points means
			// 72 points per inch.
			Assert.Equal(240f, v.ToUnit(Unit.Pixel).NumberValue);
			Assert.Equal(180f, v.ToUnit(Unit.Point).NumberValue);
			Assert.Equal("2.5in", v.ToString());
			Assert.Equal(Unit.Number, new Value("3").Unit);
			Assert.Equal(Unit.Percentage, new Value("50%").Unit);
			// Text that is not a number has no unit, unlike a bare number, which is Unit.Number.
			Assert.Equal(Unit.None, new Value("Intro").Unit);
			// 1500 ms divided by 1000 gives 1.5 s.
			Assert.Equal(1.5f, new Value(1500, Unit.ms).ToUnit(Unit.s).NumberValue);
		}
	}

	public class FileSystemTests : IDisposable
	{
		readonly string mRoot = Path.Combine(Path.GetTempPath(), "corekit-" + Guid.NewGuid().ToString("N"));

		public FileSystemTests()
		{
			// src holds Project.miprj and notes.scc at its top, and Movies/Intro.mimovf holds
			// Intro.mimov and an upper-case Frame1.PNG, so a *.png match must ignore case.
			Directory.CreateDirectory(Path.Combine(mRoot, "src", "Movies", "Intro.mimovf"));
			File.WriteAllText(Path.Combine(mRoot, "src", "Project.miprj"), "p");
			File.WriteAllText(Path.Combine(mRoot, "src", "notes.scc"), "s");
			File.WriteAllText(Path.Combine(mRoot, "src", "Movies", "Intro.mimovf", "Intro.mimov"), "m");
			File.WriteAllText(Path.Combine(mRoot, "src", "Movies", "Intro.mimovf", "Frame1.PNG"), "f");
		}

		public void Dispose()
		{
			// Files a fact left read-only are reset first, because a recursive delete can fail on
			// read-only files.
			foreach (string f in Directory.GetFiles(mRoot, "*", SearchOption.AllDirectories))
				File.SetAttributes(f, FileAttributes.Normal);
			Directory.Delete(mRoot, true);
		}

		IUrl Src
		{
			get { return new Url(Path.Combine(mRoot, "src")); }
		}

		[Fact]
		public void CollectWalksTheTreeUnlessFlat()
		{
			UrlList all = FileSystem.Shared.CollectFiles(Src, "*.mimov;*.png", FileTreeOperation.Default);
			string[] names = all.ConvertAll(u => u.Name).ToArray();
			// The names are sorted ordinally so the check does not depend on the order the walk
			// returns files.
			Array.Sort(names, StringComparer.Ordinal);
			Assert.Equal(new[] { "Frame1.PNG", "Intro.mimov" }, names);
			// DontRecurseDir looks only in src itself, where there is no .mimov file.
			Assert.Empty(FileSystem.Shared.CollectFiles(Src, "*.mimov", FileTreeOperation.DontRecurseDir));
			// Flat also stays at the top level, where the two files are Project.miprj and
			// notes.scc.
			Assert.Equal(2, FileSystem.Shared.CollectFiles(Src, "*", FileTreeOperation.Flat).Count);
			UrlList folders = new UrlList();
			// The pattern matches folder names, so only Intro.mimovf, two levels down, is found.
			FileSystem.Shared.CollectFolders(Src, folders, "*.mimovf", FileTreeOperation.RecusiveFirst);
			Assert.Single(folders);
			Assert.True(folders[0].DoesDirectoryExist());
			Assert.Equal("Intro.mimovf", folders[0].Name);
		}

		[Fact]
		public void CopyContentsKeepsPlacesAndSkipsExcluded()
		{
			IUrl dst = new Url(Path.Combine(mRoot, "dst"));
			File.WriteAllText(Path.Combine(mRoot, "keep.txt"), "x");
			// With include * and exclude *.scc;*.miprj, files below src keep their relative
			// folders under dst, and excluded files are left out.
			FileSystem.Shared.CopyContents(FileCopy.IgnoreExisting, Src, dst, "*", "*.scc;*.miprj", FileTreeOperation.Recursive, FolderCopy.Create, ReadOnlyAction.Leave, PostCopyAction.None);
			Assert.Equal("m", File.ReadAllText(Path.Combine(mRoot, "dst", "Movies", "Intro.mimovf", "Intro.mimov")));
			Assert.False(File.Exists(Path.Combine(mRoot, "dst", "notes.scc")));
			Assert.False(File.Exists(Path.Combine(mRoot, "dst", "Project.miprj")));

			// An existing file is kept with IgnoreExisting and replaced otherwise.
			string intro = Path.Combine(mRoot, "dst", "Movies", "Intro.mimovf", "Intro.mimov");
			File.WriteAllText(intro, "changed");
			// A null exclude list excludes nothing, so only the IgnoreExisting mode decides
			// whether the changed file survives.
			FileSystem.Shared.CopyContents(FileCopy.IgnoreExisting, Src, dst, "*", null, FileTreeOperation.Recursive, FolderCopy.Create, ReadOnlyAction.Leave, PostCopyAction.None);
			Assert.Equal("changed", File.ReadAllText(intro));
			FileSystem.Shared.CopyContents(FileCopy.Always, Src, dst, "*", null, FileTreeOperation.Recursive, FolderCopy.Create, ReadOnlyAction.Leave, PostCopyAction.None);
			Assert.Equal("m", File.ReadAllText(intro));
		}

		[Fact]
		public void CopyFileMakesFoldersAndRespectsReadOnly()
		{
			IUrl source = Src.AddFile("Project.miprj");
			IUrl target = new Url(Path.Combine(mRoot, "out", "deep", "Copy.miprj"));
			FileSystem.Shared.CopyFile(source, target);
			Assert.Equal("p", File.ReadAllText(target.ToFileSystemPath()));

			FileSystem.Shared.SetReadOnly(target, true);
			Assert.True(FileSystem.Shared.IsReadOnly(target));
			// With MaintainFile and Disallow, a read-only target makes the copy throw IOException.
			Assert.Throws<IOException>(() => FileSystem.Shared.CopyFile(source, target, DeleteOldAction.MaintainFile, ReadOnlyAction.Disallow));
			// TryCopyFile returns false instead of throwing and keeps the message in
			// LastExceptionString.
			Assert.False(FileSystem.Shared.TryCopyFile(Src.AddFile("missing.txt"), target));
			Assert.NotEqual("", FileSystem.Shared.LastExceptionString);
			// ClearReadOnly lets the copy replace the read-only file and leaves it writable.
			FileSystem.Shared.CopyFile(source, target, DeleteOldAction.DontDelete, ReadOnlyAction.ClearReadOnly);
			Assert.False(FileSystem.Shared.IsReadOnly(target));
		}

		[Fact]
		public void UniqueUrlsAndTextRoundTrip()
		{
			IUrl file = Src.AddFile("Project.miprj");
			// Project.miprj already exists, so the unique name puts 2 before the extension.
			Assert.Equal("Project2.miprj", FileSystem.Shared.GenerateUniqueUrl(file).Name);
			IUrl text = Src.AddFolder("new").AddFile("a.txt");
			// The non-ASCII character checks that writing and reading use matching encodings. The
			// write must also create the missing new folder.
			FileSystem.Shared.WriteToDisk("äb", text);
			Assert.Equal("äb", FileSystem.Shared.ReadStringFromDisk(text));
		}
	}

	public class RegistryTests
	{
		[Fact]
		public void ValuesAndListsRoundTrip()
		{
			// A random key name keeps test runs from sharing or overwriting each other's values.
			string name = "CoreKitTest" + Guid.NewGuid().ToString("N");
			try
			{
				using (Registry reg = new Registry(Registry.Shared, name + "/Sub"))
				{
					reg.Set("Text", "hello");
					reg.Set("Flag", true);
					reg.Set("Count", 42);
					StringList list = new StringList();
					list.Add("b");
					list.Add("a");
					reg.SetList(list);
				}
				// The values are read back through a second registry opened after the first was
				// disposed.
				using (Registry reg = Registry.Shared.GetSubRegistry(name + "/Sub"))
				{
					Assert.Equal("hello", reg.GetString("Text", null));
					Assert.True(reg.GetBool("Flag", false));
					Assert.Equal(42, reg.GetInt("Count", 0));
					Assert.Equal("none", reg.GetString("Missing", "none"));
					// The list comes back in the order it was added, not sorted.
					Assert.Equal(new[] { "b", "a" }, reg.GetStringList().ToArray());
				}
			}
			finally
			{
				// (opening the program's own key and closing it would, under Mono, close Registry.Shared's handle too)
				Microsoft.Win32.Registry.CurrentUser.DeleteSubKeyTree("Software\\TorbeTra Software\\" + GlobalVariables.ProgramTitle + "\\" + name);
			}
		}
	}
}
