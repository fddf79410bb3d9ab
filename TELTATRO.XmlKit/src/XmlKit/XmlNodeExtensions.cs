/*
 * Exposes the XmlNodeWrapper, XmlDocumentWrapper and CssRulesetItem helpers as extension methods,
 * so calls read node.AddChild(...) or doc.Save(url). Each one-liner forwards its arguments
 * unchanged. Three helpers are written here: Merge overlays one element onto another, InsertAfter
 * parses xml into new siblings, and AddClass maintains a space-separated class attribute. None of
 * them keeps state; each works only on the node or document it is given.
 */
using System.IO;
using System.Text;
using System.Xml;
using TELTATRO.CoreKit;
using TELTATRO.CssKit;

namespace TELTATRO.XmlKit
{
	/// <summary>The XmlNodeWrapper and XmlDocumentWrapper helpers as extension methods.</summary>
	public static class XmlNodeExtensions
	{
		public static XmlNode AddChild(this XmlNode node, string name) { return XmlNodeWrapper.AddChild(node, name); }
		public static XmlNode AquireChild(this XmlNode node, string name) { return XmlNodeWrapper.AquireChild(node, name); }
		public static XmlNode LookupChild(this XmlNode node, string name) { return XmlNodeWrapper.LookupChild(node, name); }
		public static XmlNode AquirePath(this XmlNode node, string path) { return XmlNodeWrapper.AquirePath(node, path); }
		public static XmlNode LookupChildWithAttribute(this XmlNode node, string name, string attribute, string value) { return XmlNodeWrapper.LookupChildWithAttribute(node, name, attribute, value); }
		public static XmlNode InsertChildAt(this XmlNode parent, int index, XmlNode node) { return XmlNodeWrapper.InsertChildAt(parent, index, node); }
		public static int GetChildIndex(this XmlNode node) { return XmlNodeWrapper.GetChildIndex(node); }
		public static CustomXmlNodeList AppendChildren(this XmlNode node, string xml) { return XmlNodeWrapper.AppendChildren(node, xml); }

		public static void SetAttribute(this XmlNode node, string name, string value) { XmlNodeWrapper.SetAttributeString(node, name, value); }
		public static void SetAttribute(this XmlNode node, string name, object value) { XmlNodeWrapper.SetAttribute(node, name, value); }
		public static void SetAttribute(this XmlNode node, string name, int value) { XmlNodeWrapper.SetAttribute(node, name, value); }
		public static void SetAttribute(this XmlNode node, string name, bool value) { XmlNodeWrapper.SetAttribute(node, name, value); }
		public static void SetAttribute(this XmlNode node, string name, float value) { XmlNodeWrapper.SetAttribute(node, name, value); }
		public static void SetAttribute(this XmlNode node, string name, double value) { XmlNodeWrapper.SetAttribute(node, name, value); }
		public static void SetAttributeString(this XmlNode node, string name, string value) { XmlNodeWrapper.SetAttributeString(node, name, value); }
		/// <summary>
		/// The two-argument form passes null as the fallback value.
		/// </summary>
		public static string GetAttributeString(this XmlNode node, string name) { return XmlNodeWrapper.GetAttributeString(node, name, null); }
		public static string GetAttributeString(this XmlNode node, string name, string defValue) { return XmlNodeWrapper.GetAttributeString(node, name, defValue); }
		public static int GetAttributeInt(this XmlNode node, string name, int defValue) { return XmlNodeWrapper.GetAttributeInt(node, name, defValue); }
		public static bool GetAttributeBool(this XmlNode node, string name, bool defValue) { return XmlNodeWrapper.GetAttributeBool(node, name, defValue); }
		public static IUrl GetAttributeUrl(this XmlNode node, string name, IUrl baseUrl, IUrl defValue) { return XmlNodeWrapper.GetAttributeUrl(node, name, baseUrl, defValue); }
		public static UrlList GetUrlList(this XmlNode node, string name, IUrl baseUrl) { return XmlNodeWrapper.GetUrlList(node, name, baseUrl); }
		public static void AddUrlList(this XmlNode node, UrlList list, string name, IUrl baseUrl) { XmlNodeWrapper.AddUrlList(node, list, name, baseUrl); }

		/// <summary>Copies the node's attributes onto target and puts clones of its child elements in place of target's children of the same name.</summary>
		public static void Merge(this XmlNode node, XmlNode target)
		{
			// Attributes are copied one at a time, so same-named ones on target are overwritten
			// and target's other attributes stay.
			foreach (XmlAttribute attr in node.Attributes)
				XmlNodeWrapper.SetAttributeString(target, attr.Name, attr.Value);
			foreach (XmlNode child in node.ChildNodes)
			{
				// Only element children take part, so the node's text, comments and CDATA are not
				// carried over.
				if (child.NodeType != XmlNodeType.Element)
					continue;
				// Children are matched by qualified name. With node <a><b/><d/></a> and a target
				// holding <b/> and <c/>, b takes the replace branch, d takes the append branch,
				// and c is left alone.
				XmlNode old = XmlNodeWrapper.LookupChild(target, child.Name);
				if (old != null)
					XmlNodeWrapper.ReplaceChildWithClone(old, child);
				else
					XmlNodeWrapper.AppendChildWithClone(target, child);
			}
		}

		/// <summary>Puts the nodes parsed from xml after the node, as its next siblings.</summary>
		public static void InsertAfter(this XmlNode node, string xml)
		{
			// The fragment is created in the node's own document, so the parsed nodes can be
			// inserted without importing them. The xml must be well-formed content, or setting
			// InnerXml throws an XmlException.
			XmlDocumentFragment fragment = node.OwnerDocument.CreateDocumentFragment();
			fragment.InnerXml = xml;
			// Inserting a fragment moves all of its children, in order, to just after node, so
			// node must have a parent.
			node.ParentNode.InsertAfter(fragment, node);
		}

		public static void SetStyleProperty(this XmlNode node, string name, object value) { CssRulesetItem.SetStyleProperty(node, name, value); }

		/// <summary>Adds a name to the class attribute, once.</summary>
		public static void AddClass(this XmlNode node, string name)
		{
			string classes = XmlNodeWrapper.GetAttributeString(node, "class", "");
			// Padding both sides with spaces makes the match whole-word. With classes
			// "button-big", adding "button" finds no " button " and gives "button-big button";
			// adding "big" to "a big" finds " big " and changes nothing. On an empty attribute,
			// Trim leaves just the name.
			if ((" " + classes + " ").IndexOf(" " + name + " ") < 0)
				XmlNodeWrapper.SetAttributeString(node, "class", (classes + " " + name).Trim());
		}

		/// <summary>
		/// Save creates the target folder first, and SaveToMemory returns an indented UTF-8 copy
		/// rewound to position 0.
		/// </summary>
		public static void Load(this XmlDocument doc, IUrl url) { XmlDocumentWrapper.Load(doc, url); }
		public static void Save(this XmlDocument doc, IUrl url) { XmlDocumentWrapper.Save(doc, url); }
		public static void InsertMarkOfTheWeb(this XmlDocument doc) { XmlDocumentWrapper.InsertMarkOfTheWeb(doc); }
		public static MemoryStream SaveToMemory(this XmlDocument doc) { return XmlDocumentWrapper.SaveToMemory(doc); }
		/// <summary>
		/// Writes UTF-8 with no XML declaration, and empty non-void elements get a full end tag.
		/// </summary>
		public static void SaveAsXhtml(this XmlDocument doc, IUrl url) { XmlDocumentWrapper.SaveAsXhtml(doc, url); }
		public static void SaveWithoutXmlDeclaration(this XmlDocument doc, IUrl url, string docType, Encoding encoding) { XmlDocumentWrapper.SaveWithoutXmlDeclaration(doc, url, docType, encoding); }
	}
}
