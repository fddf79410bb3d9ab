/*
 * Packages Flex output as an Adobe AIR application. After the base class builds the final target,
 * the linked file is copied to a name without spaces if needed. An AdobeAirWrapper is then filled
 * from the "AdobeAir" settings node of the movie or project and produces the .air package next to
 * the HTML output. Finally the collected subfolders and every other file in that folder are
 * deleted, so FinalHtmlUrl, which ViewFinalTarget sends to the user assistant, points at the
 * package.
 */
using TELTATRO.AdobeAirKit;
using TELTATRO.AppKit;
using TELTATRO.CoreKit;
using TELTATRO.MimicProjectKit;
using TELTATRO.XmlKit;

namespace TELTATRO.MimicCompilerKit
{
	public class AdobeAirCompiler : FlexCompiler
	{
		protected override bool SupportsEmbeddedSkin { get { return true; } }

		internal AdobeAirCompiler(MimicFile file) : base(file) { mOutputType = "adobeair"; }

		public override bool ViewFinalTarget(System.Windows.Forms.Control refControl, UserAssistent ua)
		{
			ua.TrySendFile("default", FinalHtmlUrl);

			return true;
		}

		protected override void GenerateFinalTarget()
		{
			base.GenerateFinalTarget();

			var file = FinalUrlForLink;
			IUrl renamed;
			// Spaces are replaced in a copy and the original file stays, so "My Demo.swf" is
			// copied to "My_Demo.swf" and the wrapper gets the copy.
			if (file.GetFileName().ToString().Contains(" "))
			{
				renamed = new Url(file.ToFolder(), file.GetFileName().Replace(' ', '_'), file.Extension);
				FileSystem.Shared.CopyFile(file, renamed);
			}
			else
				renamed = file;

			AdobeAirWrapper wrapper = new AdobeAirWrapper();
			wrapper.ExecContext = ExecContext;
			wrapper.DefaultFile = renamed;
			// The package name comes from FinalHtmlUrl before it is replaced below.
			wrapper.AirFile = FinalHtmlUrl.ToExtension("air");

			System.Xml.XmlNode node;

			if (CompilingMovie)
				node = Movie.Root.LookupChild("AdobeAir");
			else
				node = Project.Root.LookupChild("AdobeAir");
			wrapper.Title = node.GetAttributeString("Title");
			wrapper.ID = node.GetAttributeString("ID");
			wrapper.Version = node.GetAttributeString("Version");
			wrapper.ExeFilename = node.GetAttributeString("Filename");
			wrapper.Copyright = node.GetAttributeString("Copyright");
			wrapper.ProgramMenuFolder = node.GetAttributeString("ProgramMenuFolder");
			wrapper.InstallFolder = node.GetAttributeString("InstallFolder");
			wrapper.Description = node.GetAttributeString("Description");

			string cert = node.GetAttributeString("DigitalCertificate");
			if (!string.IsNullOrEmpty(cert))
				wrapper.CertificateFile = new Url(cert);

			// FinalHtmlUrl now holds the returned package URL, which the cleanup and
			// ViewFinalTarget rely on.
			FinalHtmlUrl = wrapper.GenerateAirPackage(FinalHtmlUrl.ToFolder());

			IUrl folder = FinalHtmlUrl.ToFolder();

			// clean up - remove the folders
			UrlList folders = FileSystem.Shared.CollectFolders(folder, "*", FileTreeOperation.FilesOnly);
			foreach (IUrl url in folders)
				FileSystem.Shared.DeleteFolder(url);

			// clean up - remove the files, but not the AIR file
			UrlList files = FileSystem.Shared.CollectFiles(folder, "*", FileTreeOperation.FilesOnly);
			foreach (IUrl url in files)
			{
				// Only the name and extension are compared, so any file in the folder matching the
				// package name is kept.
				if (url.GetFileNameAndExtension() == FinalHtmlUrl.GetFileNameAndExtension())
					continue;
				FileSystem.Shared.DeleteFile(url);
			}
		}
	}
}
