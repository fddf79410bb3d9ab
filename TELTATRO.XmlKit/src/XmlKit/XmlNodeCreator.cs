using System.Xml;

namespace TELTATRO.XmlKit
{
	/// <summary>One element in a document of its own, for building nodes apart from any file.</summary>
	public class XmlNodeCreator
	{
		private XmlDocument mDocument = new XmlDocument();

		public XmlNodeCreator(string name)
		{
			mDocument.AppendChild(mDocument.CreateElement(name));
		}

		public XmlNode Node
		{
			get { return mDocument.DocumentElement; }
		}

		/// <summary>Replaces the element with the one parsed from the xml.</summary>
		public string OuterXml
		{
			get { return Node.OuterXml; }
			set { mDocument.LoadXml(value); }
		}

		public void SetAttribute(string name, string value)
		{
			XmlNodeWrapper.SetAttributeString(Node, name, value);
		}
	}
}
