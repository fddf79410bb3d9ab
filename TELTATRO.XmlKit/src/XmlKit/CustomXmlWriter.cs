using System.IO;
using System.Xml;

namespace TELTATRO.XmlKit
{
	// An XmlTextWriter over a TextWriter (the Silverlight compiler writes XAML through it).
	public class CustomXmlWriter : XmlTextWriter
	{
		public CustomXmlWriter(TextWriter writer)
			: base(writer)
		{
		}
	}
}
