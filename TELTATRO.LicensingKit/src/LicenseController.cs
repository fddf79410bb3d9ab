// Stand-in for the client of the maker's licence server, which can't be had. It always refuses:
// every request to the server fails, so no activation is ever made or released and no key is ever
// accepted here.
using System;

namespace TELTATRO.LicensingKit
{
	public class LicenseController
	{
		private readonly string mProductTitle;
		private readonly bool mSilent;
		private string mKeyVersion;

		public LicenseController(string productTitle, bool silent)
		{
			mProductTitle = productTitle;
			mSilent = silent;
		}

		public string KeyVersion
		{
			get { return mKeyVersion; }
			set { mKeyVersion = value; }
		}

		/// <summary>Asks the licence server to free this machine's activation; the stand-in refuses.</summary>
		public void ReleaseActivation()
		{
			throw new InvalidOperationException(string.Format(
				"The licence server refused to release the activation of {0} (key version {1}): this build has no licence server.",
				mProductTitle, mKeyVersion));
		}
	}
}
