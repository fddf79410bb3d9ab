using System;
using System.Xml;
using TELTATRO.CoreKit;

namespace TELTATRO.XmlKit
{
	/// <summary>
	/// An XML document, or one element of another document, read through its Root. Subclasses
	/// rebuild what they keep of it in Cache.
	/// </summary>
	public class XmlFile
	{
		private XmlDocument mXmlDocument;
		private XmlNode mRoot;
		private string mLastExceptionString;
		private IUrl mSourceUrl;

		public XmlFile()
		{
		}

		public XmlFile(string xml)
		{
			LoadRootContents(xml);
		}

		public XmlDocument XmlDocument
		{
			get { return mXmlDocument; }
			set
			{
				mXmlDocument = value;
				mRoot = value == null ? null : value.DocumentElement;
				Cache();
			}
		}

		public XmlNode Root
		{
			get { return mRoot; }
		}

		/// <summary>The file the document was loaded from, and where Save writes it.</summary>
		public IUrl SourceUrl
		{
			get { return mSourceUrl; }
			set { mSourceUrl = value; }
		}

		public string LastExceptionString
		{
			get { return mLastExceptionString; }
		}

		/// <summary>Uses an element of another document as the root; edits go to that document.</summary>
		public void LoadRoot(XmlNode root)
		{
			mXmlDocument = root.OwnerDocument;
			mRoot = root;
			Cache();
		}

		/// <summary>
		/// Replaces the root's attributes and children with those of xml: either the outer xml of
		/// an element named like the root, or a list of children. Null or "" empties the root.
		/// </summary>
		public void LoadRootContents(string xml)
		{
			XmlDocument doc = mXmlDocument ?? new XmlDocument();
			XmlDocumentFragment fragment = doc.CreateDocumentFragment();
			fragment.InnerXml = xml ?? "";
			XmlNode source = fragment;
			if (fragment.ChildNodes.Count == 1 && fragment.FirstChild.NodeType == XmlNodeType.Element && (mRoot == null || fragment.FirstChild.Name == mRoot.Name))
				source = fragment.FirstChild;
			if (mRoot == null)
			{
				if (source == fragment)
					throw new ArgumentException("LoadRootContents: no root element in " + xml);
				doc.AppendChild(source);
				XmlDocument = doc;
				return;
			}
			mRoot.RemoveAll();
			if (source.Attributes != null)
				foreach (XmlAttribute attr in source.Attributes)
					XmlNodeWrapper.SetAttributeString(mRoot, attr.Name, attr.Value);
			while (source.FirstChild != null)
				mRoot.AppendChild(source.FirstChild);
			Cache();
		}

		public void Load(IUrl url)
		{
			XmlDocument doc = new XmlDocument();
			XmlDocumentWrapper.Load(doc, url);
			mSourceUrl = url;
			XmlDocument = doc;
		}

		public void Save()
		{
			XmlDocumentWrapper.Save(mXmlDocument, mSourceUrl);
		}

		public System.IO.MemoryStream SaveToMemory()
		{
			return XmlDocumentWrapper.SaveToMemory(mXmlDocument);
		}

		/// <summary>Load that reports failure through LastExceptionString instead of throwing.</summary>
		public bool TryLoad(IUrl url)
		{
			try
			{
				Load(url);
				return true;
			}
			catch (Exception e)
			{
				mLastExceptionString = e.Message;
				return false;
			}
		}

		/// <summary>Lets go of the document (the XML itself is left as it is).</summary>
		public virtual void Clear()
		{
			mXmlDocument = null;
			mRoot = null;
		}

		protected virtual void Cache()
		{
		}
	}
}
