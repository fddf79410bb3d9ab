using System;
using TELTATRO.AppKit;
using TELTATRO.CoreKit;

namespace TELTATRO.ControlsKit
{
	/// <summary>A gradient of a palette (the palette views hand their GradientFile as one).</summary>
	public interface IGradient
	{
	}

	/// <summary>A view that shows a gradient palette and has a selected gradient.</summary>
	public interface IGradientPaletteInterchange
	{
		IGradient SelectedGradient { get; }
	}

	/// <summary>A view that shows a texture palette and has a selected texture.</summary>
	public interface ITexturePaletteInterchange
	{
		FillStyle SelectedTexture { get; }
	}

	/// <summary>An editor view that a palette's gradient can be applied to.</summary>
	public interface IGradientConsumerView
	{
		bool CanApplyGradient { get; }
		void ApplyGradient(IGradient g);
	}

	/// <summary>An editor view that a palette's texture can be applied to.</summary>
	public interface ITextureConsumerView
	{
		bool CanApplyTexture { get; }
		void ApplyTexture(FillStyle fs);
	}

	/// <summary>
	/// Where the gradient palette views and the editors meet: the palette view last used, the
	/// editor view a gradient goes to, the clipboard format of a dragged gradient, and the palette
	/// files (the user's own, the factory ones, the ones opened before, the last one).
	/// </summary>
	public static class GradientPaletteInterchange
	{
		public const string ClipboardFormat = "TorbeTra.Gradient";

		// Gradient palette files (025's PaletteFile and NewPaletteDialog use the same).
		private const string Extension = "mcgradpal";

		public static IGradientConsumerView CurrentEditorView { get; set; }

		public static IGradientPaletteInterchange CurrentPaletteView { get; set; }

		public static IGradient SelectedGradient
		{
			get { return CurrentPaletteView == null ? null : CurrentPaletteView.SelectedGradient; }
		}

		private static IUrl UserFolder
		{
			get { return Url.UserDocumentsPath.AddFolder("My Palettes"); }
		}

		/// <summary>The palette the user adds to: My Palettes/MyGradients.mcgradpal in the documents.</summary>
		public static IUrl GetUserPalette()
		{
			return UserFolder.AddFile("MyGradients", Extension);
		}

		/// <summary>The palette opened last (the viewer's newest recent file), else the user's.</summary>
		public static IUrl GetLastPalette()
		{
			using (Registry r = new Registry(Registry.Shared, "GradientPaletteViewer/RecentFiles"))
				foreach (string s in r.GetStringList())
					if (new Url(s).DoesFileExist())
						return new Url(s);
			return GetUserPalette();
		}

		/// <summary>The palettes that come with the program.</summary>
		public static UrlList GetFactoryPalettes()
		{
			return Collect(new Url("resources:Gallery/Gradients"));
		}

		/// <summary>The user's palettes (those in My Palettes).</summary>
		public static UrlList GetUserPalettes()
		{
			return Collect(UserFolder);
		}

		private static UrlList Collect(IUrl folder)
		{
			if (!folder.DoesDirectoryExist())
				return new UrlList();
			return FileSystem.Shared.CollectFiles(folder, "*." + Extension, FileTreeOperation.Files);
		}
	}

	/// <summary>The same meeting point for textures (image fills).</summary>
	public static class TexturePaletteInterchange
	{
		public const string ClipboardFormat = "TorbeTra.Texture";

		public static ITextureConsumerView CurrentEditorView { get; set; }

		public static ITexturePaletteInterchange CurrentTextureView { get; set; }

		public static FillStyle SelectedTexture
		{
			get { return CurrentTextureView == null ? null : CurrentTextureView.SelectedTexture; }
		}

		/// <summary>The folder of the textures that come with the program.</summary>
		public static IUrl GetFactoryFolder()
		{
			return new Url("resources:Images/Texture/Basic");
		}
	}
}
