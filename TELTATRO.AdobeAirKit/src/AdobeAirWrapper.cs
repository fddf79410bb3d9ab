// Stand-in for the wrapper of Adobe's AIR packager (adt), a host program that can't be had here.
// It takes the package settings and checks for Java as the real one does, but it can't make a
// package: GenerateAirPackage fails and says so.
using TELTATRO.CoreKit;

namespace TELTATRO.AdobeAirKit
{
	public class AdobeAirWrapper : Controller
	{
		/// <summary>The packager runs on Java 1.5 or later, like the Flex compiler.</summary>
		public static bool IsRequiredJavaRuntimeInstalled()
		{
			return GlobalVariables.IsJavaRuntimeAvailable(1.5);
		}

		public IUrl DefaultFile { get; set; }
		public IUrl AirFile { get; set; }
		public IUrl CertificateFile { get; set; }
		public string Title { get; set; }
		public string ID { get; set; }
		public string Version { get; set; }
		public string ExeFilename { get; set; }
		public string Copyright { get; set; }
		public string ProgramMenuFolder { get; set; }
		public string InstallFolder { get; set; }
		public string Description { get; set; }

		/// <summary>Would package the folder into AirFile and return it; the packager isn't here.</summary>
		public IUrl GenerateAirPackage(IUrl folder)
		{
			throw new System.NotSupportedException("The AIR packager is not available in this build, so " + AirFile + " can't be made.");
		}
	}
}
