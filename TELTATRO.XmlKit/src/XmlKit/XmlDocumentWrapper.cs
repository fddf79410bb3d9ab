using System.IO;
using System.Text;
using System.Xml;
using TELTATRO.CoreKit;

namespace TELTATRO.XmlKit
{
	/// <summary>Loads and saves XML documents at urls, and keeps one document with the url it came from.</summary>
	public class XmlDocumentWrapper
	{
		public const string MarkOfTheWeb = " saved from url=(0014)about:internet ";

		// HTML elements that have no end tag; every other empty element is written <x></x>.
		static readonly string[] VoidElements = { "area", "base", "br", "col", "embed", "hr", "img", "input", "link", "meta", "param", "source" };

		private XmlDocument mDocument;
		private IUrl mSourceUrl;

		public XmlDocumentWrapper(XmlDocument document)
		{
			mDocument = document;
		}

		public XmlDocument Document
		{
			get { return mDocument; }
		}

		public IUrl SourceUrl
		{
			get { return mSourceUrl; }
			set { mSourceUrl = value; }
		}

		#region Load

		public static void Load(XmlDocument doc, IUrl url)
		{
			doc.Load(url.ToFileSystemPath());
		}

		/// <summary>Loads from a stream that holds the document at url.</summary>
		public static void Load(XmlDocument doc, IUrl url, Stream stream)
		{
			doc.Load(stream);
		}

		/// <summary>Loads from xml text that belongs to the document at url.</summary>
		public static void Load(XmlDocument doc, IUrl url, string xml)
		{
			doc.LoadXml(xml);
		}

		public static XmlDocumentFragment Parse(XmlDocument doc, string xml)
		{
			XmlDocumentFragment fragment = doc.CreateDocumentFragment();
			fragment.InnerXml = xml;
			return fragment;
		}

		public static XmlElement CreateElement(XmlDocument doc, string name, string namespaceUri)
		{
			return doc.CreateElement(name, namespaceUri);
		}

		#endregion

		#region Save

		static void CreateFolder(IUrl url)
		{
			string dir = Path.GetDirectoryName(url.ToFileSystemPath());
			if (!string.IsNullOrEmpty(dir))
				Directory.CreateDirectory(dir);
		}

		public static void Save(XmlDocument doc, IUrl url)
		{
			CreateFolder(url);
			using (FileStream stream = File.Create(url.ToFileSystemPath()))
				Save(doc, stream);
		}

		/// <summary>Indented UTF-8; the stream is left open.</summary>
		public static void Save(XmlDocument doc, Stream stream)
		{
			XmlWriterSettings settings = new XmlWriterSettings();
			settings.Indent = true;
			settings.Encoding = new UTF8Encoding(false);
			settings.CloseOutput = false;
			using (XmlWriter writer = XmlWriter.Create(stream, settings))
				doc.Save(writer);
		}

		public static MemoryStream SaveToMemory(XmlDocument doc)
		{
			MemoryStream stream = new MemoryStream();
			Save(doc, stream);
			stream.Position = 0;
			return stream;
		}

		public static void SaveWithoutIndents(XmlDocument doc, IUrl url, Encoding encoding)
		{
			CreateFolder(url);
			XmlWriterSettings settings = new XmlWriterSettings();
			settings.Encoding = encoding;
			using (XmlWriter writer = XmlWriter.Create(url.ToFileSystemPath(), settings))
				doc.Save(writer);
		}

		/// <summary>Adds the comment that lets a browser run a saved page's script in the internet zone.</summary>
		public static void InsertMarkOfTheWeb(XmlDocument doc)
		{
			foreach (XmlNode node in doc.ChildNodes)
				if (node.NodeType == XmlNodeType.Comment && node.Value == MarkOfTheWeb)
					return;
			doc.InsertBefore(doc.CreateComment(MarkOfTheWeb), doc.DocumentElement);
		}

		/// <summary>An HTML page as XHTML: no XML declaration, empty non-void elements with an end tag.</summary>
		public static void SaveAsXhtml(XmlDocument doc, IUrl url)
		{
			SaveWithoutXmlDeclaration(doc, url, null, new UTF8Encoding(false));
		}

		/// <summary>Like SaveAsXhtml, with docType (e.g. "&lt;!DOCTYPE html&gt;") as the first line.</summary>
		public static void SaveWithoutXmlDeclaration(XmlDocument doc, IUrl url, string docType, Encoding encoding)
		{
			CreateFolder(url);
			using (StreamWriter text = new StreamWriter(url.ToFileSystemPath(), false, encoding))
			{
				if (docType != null)
					text.WriteLine(docType);
				XmlWriterSettings settings = new XmlWriterSettings();
				settings.OmitXmlDeclaration = true;
				settings.Indent = true;
				settings.ConformanceLevel = ConformanceLevel.Fragment;
				using (XmlWriter writer = XmlWriter.Create(text, settings))
					foreach (XmlNode node in doc.ChildNodes)
						WriteHtmlNode(writer, node);
			}
		}

		static void WriteHtmlNode(XmlWriter writer, XmlNode node)
		{
			if (node.NodeType == XmlNodeType.CDATA)
			{
				// An HTML parser reads a script's CDATA markers as script: they go behind comments.
				writer.WriteRaw("/*<![CDATA[*/" + node.Value + "/*]]>*/");
				return;
			}
			if (node.NodeType != XmlNodeType.Element)
			{
				if (node.NodeType != XmlNodeType.XmlDeclaration && node.NodeType != XmlNodeType.DocumentType)
					node.WriteTo(writer);
				return;
			}
			writer.WriteStartElement(node.Prefix, node.LocalName, node.NamespaceURI);
			foreach (XmlAttribute attr in node.Attributes)
				attr.WriteTo(writer);
			foreach (XmlNode child in node.ChildNodes)
				WriteHtmlNode(writer, child);
			if (System.Array.IndexOf(VoidElements, node.LocalName.ToLowerInvariant()) >= 0)
				writer.WriteEndElement();
			else
				writer.WriteFullEndElement();
		}

		#endregion
	}
}
