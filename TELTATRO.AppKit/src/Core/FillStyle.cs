using System.Xml;
using TELTATRO.CoreKit;

namespace TELTATRO.AppKit
{
	// A texture to fill shapes with: an image of the program's texture folder (SystemImageUrl,
	// relative to it) and the image file itself.
	public class FillStyle
	{
		private IUrl mSystemImageUrl;
		private IUrl mImageUrl;

		public FillStyle(IUrl systemImageUrl, IUrl imageUrl)
		{
			mSystemImageUrl = systemImageUrl;
			mImageUrl = imageUrl;
		}

		public IUrl SystemImageUrl
		{
			get { return mSystemImageUrl; }
		}

		public IUrl ImageUrl
		{
			get { return mImageUrl; }
		}

		// <Texture SystemImageUrl="…" ImageUrl="…"/>, as it goes on the pasteboard.
		public XmlElement ToXml()
		{
			XmlDocument doc = new XmlDocument();
			XmlElement e = doc.CreateElement("Texture");
			if (mSystemImageUrl != null)
			{
				e.SetAttribute("SystemImageUrl", mSystemImageUrl.ToString());
			}
			if (mImageUrl != null)
			{
				e.SetAttribute("ImageUrl", mImageUrl.ToString());
			}
			doc.AppendChild(e);
			return e;
		}
	}
}
