using System;
using System.Xml;
using TELTATRO.CoreKit;
using TELTATRO.XmlKit;

namespace TELTATRO.XmlStylesKit
{
	/// <summary>Names a style: a class ("ToolbarItem") and, optionally, one item of it ("Play").</summary>
	public class XmlStyleSelector
	{
		private string mStyleClass;
		private string mItem;

		public XmlStyleSelector(string styleClass, string item)
		{
			mStyleClass = styleClass;
			mItem = item;
		}

		public string StyleClass
		{
			get { return mStyleClass; }
		}

		public string Item
		{
			get { return mItem; }
		}
	}

	/// <summary>
	/// A stylesheet: &lt;Style Name="class" prop="value"…&gt; elements, each with &lt;Class
	/// Name="item" prop="value"…/&gt; children for single items, and &lt;Resource Name="file"&gt;
	/// base64&lt;/Resource&gt; elements for the images that values refer to as resource:file.
	/// </summary>
	public class XmlStylesDocument
	{
		private XmlNode mRoot;
		private IUrl mSourceUrl;

		public XmlNode Root
		{
			get { return mRoot; }
		}

		/// <summary>The file the sheet was loaded from, or null for a sheet inside another document.</summary>
		public IUrl SourceUrl
		{
			get { return mSourceUrl; }
		}

		/// <summary>Uses the element in place: edits go to its document.</summary>
		public void Load(XmlNode root)
		{
			mRoot = root;
			mSourceUrl = null;
		}

		public void Load(IUrl url)
		{
			XmlDocument doc = new XmlDocument();
			XmlDocumentWrapper.Load(doc, url);
			mRoot = doc.DocumentElement;
			mSourceUrl = url;
		}

		public XmlNode LookupStyle(XmlStyleSelector selector)
		{
			XmlNode style = XmlNodeWrapper.LookupChildWithAttribute(mRoot, "Style", "Name", selector.StyleClass);
			return selector.Item == null ? style : XmlNodeWrapper.LookupChildWithAttribute(style, "Class", "Name", selector.Item);
		}

		public XmlNode AquireStyle(XmlStyleSelector selector)
		{
			XmlNode style = XmlNodeWrapper.AquireChildWithAttribute(mRoot, "Style", "Name", selector.StyleClass);
			return selector.Item == null ? style : XmlNodeWrapper.AquireChildWithAttribute(style, "Class", "Name", selector.Item);
		}

		/// <summary>The item's own value, else the class's; null when the sheet sets neither.</summary>
		public string LookupString(XmlStyleSelector selector, string property)
		{
			if (mRoot == null)
				return null;
			string value = selector.Item == null ? null : XmlNodeWrapper.GetAttributeString(LookupStyle(selector), property, null);
			return value ?? XmlNodeWrapper.GetAttributeString(LookupStyle(new XmlStyleSelector(selector.StyleClass, null)), property, null);
		}

		public void CollectClasses(string styleClass, StringList list)
		{
			if (mRoot == null)
				return;
			foreach (XmlNode node in XmlNodeWrapper.LookupChildren(LookupStyle(new XmlStyleSelector(styleClass, null)), "Class"))
				list.AddUnique(XmlNodeWrapper.GetAttributeString(node, "Name", ""));
		}

		/// <summary>The bytes of an embedded resource, or null.</summary>
		public byte[] LookupResource(string name)
		{
			XmlNode node = mRoot == null ? null : XmlNodeWrapper.LookupChildWithAttribute(mRoot, "Resource", "Name", name);
			return node == null ? null : Convert.FromBase64String(node.InnerText);
		}
	}
}
