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

		/// <summary>The file extension of gradient palettes.</summary>
		public const string PaletteExtension = "migradients";

		public static IGradientConsumerView CurrentEditorView { get; set; }

		public static IGradientPaletteInterchange CurrentPaletteView { get; set; }

		public static IGradient SelectedGradient
		{
			get { return CurrentPaletteView == null ? null : CurrentPaletteView.SelectedGradient; }
		}

		private static Registry Settings
		{
			get { return new Registry(Registry.Shared, "GradientPalettes"); }
		}

		/// <summary>The palette the user adds to, in the user's application data.</summary>
		public static IUrl GetUserPalette()
		{
			return Url.UserApplicationDataPath.AddFolder("Palettes").AddFile("User Gradients", PaletteExtension);
		}

		/// <summary>The palette open last time, else the user's.</summary>
		public static IUrl GetLastPalette()
		{
			using (Registry r = Settings)
			{
				string last = r.GetString("Last", null);
				return last != null && new Url(last).DoesFileExist() ? new Url(last) : GetUserPalette();
			}
		}

		public static void SetLastPalette(IUrl url)
		{
			using (Registry r = Settings)
				r.Set("Last", url.ToString());
		}

		/// <summary>The palettes that come with the program.</summary>
		public static UrlList GetFactoryPalettes()
		{
			IUrl folder = new Url("resources:Gallery/Gradients");
			if (!folder.DoesDirectoryExist())
				return new UrlList();
			return FileSystem.Shared.CollectFiles(folder, "*." + PaletteExtension, FileTreeOperation.Files);
		}

		/// <summary>The palettes the user opened before (that still exist).</summary>
		public static UrlList GetUserPalettes()
		{
			UrlList list = new UrlList();
			using (Registry r = Settings)
				foreach (string s in new Registry(r, "Opened").GetStringList())
					if (new Url(s).DoesFileExist())
						list.Add(new Url(s));
			return list;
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
