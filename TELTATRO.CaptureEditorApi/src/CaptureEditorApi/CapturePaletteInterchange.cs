using TELTATRO.AppKit;
using TELTATRO.CoreKit;

namespace TELTATRO.CaptureEditorApi
{
	/// <summary>
	/// Shared state and locations for shape palettes (.capal), used by the palette viewer and the
	/// capture editor. User palettes live in a folder under the Documents folder; factory palettes
	/// are installed beside the program and open read-only.
	/// </summary>
	public static class CapturePaletteInterchange
	{
		private static ICaptureEditorView mCurrentEditorView;
		private static ICapturePaletteView mCurrentPaletteView;

		public static ICaptureEditorView CurrentEditorView { get { return mCurrentEditorView; } set { mCurrentEditorView = value; } }
		public static ICapturePaletteView CurrentPaletteView { get { return mCurrentPaletteView; } set { mCurrentPaletteView = value; } }

		public static IUrl GetPalettesFolder()
		{
			return Url.UserDocumentsPath.AddFolder("My Palettes");	// where NewPaletteDialog makes new palettes
		}

		public static IUrl GetUserPalette()
		{
			return GetPalettesFolder().AddFile("MyPalette.capal");
		}

		public static UrlList GetUserPalettes()
		{
			return FileSystem.Shared.CollectFiles(GetPalettesFolder(), "*.capal", FileTreeOperation.DontRecurseDir);
		}

		public static UrlList GetFactoryPalettes()
		{
			return FileSystem.Shared.CollectFiles(Url.StartupPath.AddFolder("Palettes"), "*.capal", FileTreeOperation.DontRecurseDir);
		}

		/// <summary>
		/// The palette opened last: the newest palette of the recent files (which the palette viewer
		/// adds to those of its root editor) that still exists; otherwise the user palette.
		/// </summary>
		public static IUrl GetLastPalette(Editor editor)
		{
			using (Registry registry = new Registry(editor.RootEditor.Registry, "RecentFiles"))
				foreach (string s in registry.GetStringList())
					if (new Url(s).HasExtensionIn("capal") && new Url(s).DoesFileExist())
						return new Url(s);
			return GetUserPalette();
		}

		/// <summary>
		/// Opens the palette viewer pane on the last palette; the pane sets CurrentPaletteView.
		/// </summary>
		public static void OpenLastPalette(Editor editor)
		{
			CommandRouter.TryInvoke(editor, editor, new ViewOpenPaletteViewerCommand(GetLastPalette(editor)));
		}
	}
}
