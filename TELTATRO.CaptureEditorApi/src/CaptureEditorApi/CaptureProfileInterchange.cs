using System.Drawing;
using System.Drawing.Drawing2D;
using TELTATRO.CoreKit;

namespace TELTATRO.CaptureEditorApi
{
	/// <summary>
	/// Where capture profiles live (.capro files in "My Profiles" under the Documents folder) and
	/// which one is current (the registry value "CaptureProfiles/Current", else Default.capro).
	/// </summary>
	public static class CaptureProfileInterchange
	{
		static IUrl GetProfilesFolder()
		{
			return Url.UserDocumentsPath.AddFolder("My Profiles");
		}

		public static UrlList GetUserProfiles()
		{
			return FileSystem.Shared.CollectFiles(GetProfilesFolder(), "*.capro", FileTreeOperation.DontRecurseDir);
		}

		public static IUrl GetCurrentProfileUrl()
		{
			using (Registry registry = new Registry(Registry.Shared, "CaptureProfiles")) {
				string current = registry.GetString("Current", null);
				if (!string.IsNullOrEmpty(current))
					return new Url(current);
			}
			return GetProfilesFolder().AddFile("Default.capro");
		}

		/// <summary>The current profile; an empty one (no settings, no shapes) when its file is missing.</summary>
		public static ProfileFile GetCurrentProfile()
		{
			ProfileFile profile = new ProfileFile();
			IUrl url = GetCurrentProfileUrl();
			if (url.DoesFileExist())
				profile.Load(url);
			else
				profile.SourceUrl = url;
			return profile;
		}

		/// <summary>
		/// The sample picture that profile and image-effect dialogs preview their settings on:
		/// resources:Images/CaptureEditor/ProfilePreview.png when installed, else a drawn one.
		/// </summary>
		public static Image GetPreviewImage()
		{
			IUrl url = new Url("resources:Images/CaptureEditor/ProfilePreview.png");
			if (url.DoesFileExist())
				return Image.FromFile(url.ToFileSystemPath());
			Bitmap b = new Bitmap(240, 160);
			using (Graphics g = Graphics.FromImage(b))
			using (Brush sky = new LinearGradientBrush(new Rectangle(0, 0, 240, 160), Color.SteelBlue, Color.White, 90f)) {
				g.FillRectangle(sky, 0, 0, 240, 160);
				g.FillRectangle(Brushes.WhiteSmoke, 30, 30, 180, 100);
				g.FillRectangle(Brushes.Navy, 30, 30, 180, 14);
				g.DrawRectangle(Pens.Gray, 30, 30, 179, 99);
				g.FillEllipse(Brushes.Orange, 120, 70, 50, 40);
			}
			return b;
		}
	}
}
