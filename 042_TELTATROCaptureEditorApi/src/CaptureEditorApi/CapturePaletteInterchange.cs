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
		/// The last entry of the palette viewer's recent files when that file still exists;
		/// otherwise the user palette.
		/// </summary>
		public static IUrl GetLastPalette()
		{
			using (Registry registry = new Registry(Registry.Shared, "PaletteViewer/RecentFiles")) {
				StringList files = registry.GetStringList();
				if (files.Count > 0) {
					IUrl last = new Url(files[files.Count - 1]);
					if (last.DoesFileExist())
						return last;
				}
			}
			return GetUserPalette();
		}

		/// <summary>
		/// Opens the palette viewer pane on the last palette; the pane sets CurrentPaletteView.
		/// </summary>
		public static void OpenLastPalette(Editor editor)
		{
			CommandRouter.TryInvoke(editor, editor, new ViewOpenPaletteViewerCommand(GetLastPalette()));
		}
	}
}
