using System;
using TELTATRO.AppKit;
using TELTATRO.CoreKit;

namespace TELTATRO.HelpViewerKit
{
	// The help of a program: its manual (a file the system opens) and the places of the online
	// help (forums, video tutorials, PDF guides), which the installation records in the settings.
	public class HelpSystem
	{
		private IUrl mManualUrl;
		private IUrl mForumsUrl;
		private IUrl mVideoTutorialsUrl;
		private IUrl mPdfGuidesUrl;

		// False when the manual is not installed.
		public bool Load(IUrl url)
		{
			mManualUrl = url != null && url.DoesFileExist() ? url : null;
			return mManualUrl != null;
		}

		public bool IsLoaded
		{
			get { return mManualUrl != null; }
		}

		public IUrl ForumsUrl
		{
			get { return mForumsUrl; }
		}

		public IUrl VideoTutorialsUrl
		{
			get { return mVideoTutorialsUrl; }
		}

		public IUrl PdfGuidesUrl
		{
			get { return mPdfGuidesUrl; }
		}

		public void GetFeedbackSettings()
		{
			using (Registry registry = new Registry(Registry.Shared, "Help"))
			{
				mForumsUrl = ToUrl(registry.GetString("ForumsUrl", null));
				mVideoTutorialsUrl = ToUrl(registry.GetString("VideoTutorialsUrl", null));
				mPdfGuidesUrl = ToUrl(registry.GetString("PdfGuidesUrl", null));
			}
		}

		private static IUrl ToUrl(string s)
		{
			return string.IsNullOrEmpty(s) ? null : new Url(s);
		}

		// Opens the manual in the program the system gives it.
		public bool ShowManual(UserAssistent ua)
		{
			if (mManualUrl == null)
			{
				ua.ReportException("The help system is not installed.");
				return false;
			}
			return ua.TrySendFile("default", mManualUrl);
		}
	}
}
