/*
 * Finds, creates and edits XML elements by name through System.Xml, reading attributes with typed
 * parsing and defaults and writing values in culture-invariant text. Instance members forward to
 * the static helpers with the wrapped node. SetProperty and TryGetProperty map a property path
 * onto the tree: the first element picks attribute, inner text or inner XML, the names between are
 * walked as child elements, and the last names the attribute or child. Clone helpers import nodes
 * from other documents before inserting them. The url helpers store links relative to a base and
 * keep an absolute copy for files that move.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using TELTATRO.CoreKit;

namespace TELTATRO.XmlKit
{
	/// <summary>
	/// Reads and edits XML elements: attributes by type, children by name, paths, inserts and
	/// clones. The static members work on any node; an instance wraps one node and serves it as
	/// a property holder ("attribute" paths are its attributes).
	/// </summary>
	public class XmlNodeWrapper : IPropertyHolder
	{
		/// <summary>
		/// The node every instance member works on; it is set only by the constructor.
		/// </summary>
		private XmlNode mNode;

		public XmlNodeWrapper(XmlNode node)
		{
			mNode = node;
		}

		public XmlNode Node
		{
			get { return mNode; }
		}

		#region Instance forms

		public XmlNode AquireChild(string name) { return AquireChild(mNode, name); }
		public XmlNode AddChild(string name) { return AddChild(mNode, name); }
		public XmlNode LookupChild(string name) { return LookupChild(mNode, name); }
		public XmlNodeList LookupChildren(string name) { return LookupChildren(mNode, name); }
		public void SetAttribute(string name, object value) { SetAttribute(mNode, name, value); }
		public void RemoveAttribute(string name) { RemoveAttribute(mNode, name); }
		public string GetAttributeString(string name) { return GetAttributeString(mNode, name, null); }
		public string GetAttributeString(string name, string defValue) { return GetAttributeString(mNode, name, defValue); }
		public int GetAttributeInt(string name, int defValue) { return GetAttributeInt(mNode, name, defValue); }
		public bool GetAttributeBool(string name, bool defValue) { return GetAttributeBool(mNode, name, defValue); }

		public void ReadBag(PropertyBag bag)
		{
			// Entries are written one at a time through SetProperty, so an unsupported path type
			// throws ArgumentException after the entries before it have already been written.
			foreach (PropertyPath path in new List<PropertyPath>(bag.Keys))
				SetProperty(path, bag[path]);
		}

		static bool IsAttributePath(string type)
		{
			// SetProperty handles every name here as a plain attribute; only "pattribute" (the
			// parent's attribute) and, on reads, "iattribute" (inherited from ancestors) behave
			// differently.
			return type == "attribute" || type == "nattribute" || type == "ndattribute" || type == "iattribute" || type == "pattribute" || type == "prop";
		}

		public virtual void SetProperty(PropertyPath path, object value)
		{
			string type = path.TryGetAt(0);
			// Subpath(1, Count - 2) selects the names between the type and the last one. These
			// intermediate elements are created before the type is checked, so an unsupported type
			// still leaves them in the document.
			XmlNode node = CreateSimplePath(mNode, path.Subpath(1, path.Count - 2));
			if (IsAttributePath(type))
				SetAttribute(type == "pattribute" ? node.ParentNode : node, path.Last, value);
			else if (type == "innerText")
				AquireChild(node, path.Last).InnerText = Value.GetStringValue(value, "");
			else if (type == "innerXml")
				AquireChild(node, path.Last).InnerXml = Value.GetStringValue(value, "");
			else
				throw new ArgumentException("SetProperty: Unsupported property path type " + path);
		}

		public virtual object TryGetProperty(PropertyPath path, object defValue)
		{
			string type = path.TryGetAt(0);
			// Reading creates nothing: a missing intermediate element returns defValue.
			XmlNode node = LookupSimplePath(mNode, path.Subpath(1, path.Count - 2));
			if (node == null)
				return defValue;
			if (type == "iattribute")
				return GetInheritedAttributeString(node, path.Last, defValue as string);
			if (IsAttributePath(type))
				return GetAttributeString(type == "pattribute" ? node.ParentNode : node, path.Last, null) ?? defValue;
			XmlNode child = LookupChild(node, path.Last);
			if (type == "innerText")
				return child == null ? defValue : child.InnerText;
			if (type == "innerXml")
				return child == null ? defValue : child.InnerXml;
			return defValue;
		}

		#endregion

		#region Attributes

		// Attribute text of a value: booleans lower case, numbers in the invariant culture.
		public static string ToAttributeString(object value)
		{
			// Booleans are tested first so they come out as "true" or "false" rather than "True"
			// or "False". A double 1.5 gives "1.5" even where the current culture writes "1,5".
			if (value == null)
				return null;
			if (value is bool)
				return (bool)value ? "true" : "false";
			if (value is IFormattable)
				return ((IFormattable)value).ToString(null, CultureInfo.InvariantCulture);
			return value.ToString();
		}

		/// <summary>A null value removes the attribute.</summary>
		public static void SetAttributeString(XmlNode node, string name, string value)
		{
			if (value == null)
			{
				RemoveAttribute(node, name);
				return;
			}
			// An existing attribute is updated in place and keeps its position; a new one is
			// created through the owner document and appended last.
			XmlAttribute attr = node.Attributes[name];
			if (attr == null)
			{
				attr = node.OwnerDocument.CreateAttribute(name);
				node.Attributes.Append(attr);
			}
			attr.Value = value;
		}

		public static void SetAttribute(XmlNode node, string name, string value) { SetAttributeString(node, name, value); }
		public static void SetAttribute(XmlNode node, string name, object value) { SetAttributeString(node, name, ToAttributeString(value)); }
		public static void SetAttribute(XmlNode node, string name, int value) { SetAttributeString(node, name, ToAttributeString(value)); }
		public static void SetAttribute(XmlNode node, string name, long value) { SetAttributeString(node, name, ToAttributeString(value)); }
		public static void SetAttribute(XmlNode node, string name, bool value) { SetAttributeString(node, name, ToAttributeString(value)); }
		public static void SetAttribute(XmlNode node, string name, float value) { SetAttributeString(node, name, ToAttributeString(value)); }
		public static void SetAttribute(XmlNode node, string name, double value) { SetAttributeString(node, name, ToAttributeString(value)); }

		/// <summary>Stores the url relative to baseUrl (as it is when baseUrl is null).</summary>
		public static void SetAttribute(XmlNode node, string name, IUrl baseUrl, IUrl url)
		{
			// A null url removes the attribute instead of writing an empty one.
			if (url == null)
				RemoveAttribute(node, name);
			else
				SetAttributeString(node, name, (baseUrl == null ? url : url.ToRelative(baseUrl)).ToString());
		}

		public static void RemoveAttribute(XmlNode node, string name)
		{
			// A missing attribute, or a node with no attribute collection such as text, is left as
			// it is.
			if (node.Attributes != null && node.Attributes[name] != null)
				node.Attributes.Remove(node.Attributes[name]);
		}

		public static string GetAttributeString(XmlNode node, string name)
		{
			return GetAttributeString(node, name, null);
		}

		public static string GetAttributeString(XmlNode node, string name, string defValue)
		{
			// A null node gives defValue, so the result of a lookup that found nothing can be
			// passed straight in.
			if (node == null || node.Attributes == null)
				return defValue;
			XmlAttribute attr = node.Attributes[name];
			return attr == null ? defValue : attr.Value;
		}

		public static int GetAttributeInt(XmlNode node, string name, int defValue)
		{
			string s = GetAttributeString(node, name, null);
			double d;
			// The text is parsed as a double and truncated toward zero: "2.9" gives 2, "-2.9"
			// gives -2 and "1e3" gives 1000. Surrounding whitespace is ignored, and unparsable
			// text gives defValue.
			if (s != null && double.TryParse(s.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out d))
				return (int)d;
			return defValue;
		}

		public static bool GetAttributeBool(XmlNode node, string name, bool defValue)
		{
			string s = GetAttributeString(node, name, null);
			if (s == null)
				return defValue;
			// Case and surrounding spaces are ignored: " Yes " gives true, "OFF" gives false, and
			// any other word gives defValue.
			s = s.Trim().ToLowerInvariant();
			if (s == "true" || s == "1" || s == "yes" || s == "on")
				return true;
			if (s == "false" || s == "0" || s == "no" || s == "off")
				return false;
			return defValue;
		}

		public static double GetAttributeDouble(XmlNode node, string name, double defValue)
		{
			string s = GetAttributeString(node, name, null);
			double d;
			if (s != null && double.TryParse(s.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out d))
				return d;
			return defValue;
		}

		public static DateTime GetAttributeDateTime(XmlNode node, string name)
		{
			return GetAttributeDateTime(node, name, DateTime.MinValue);
		}

		public static DateTime GetAttributeDateTime(XmlNode node, string name, DateTime defValue)
		{
			string s = GetAttributeString(node, name, null);
			DateTime d;
			// RoundtripKind keeps the kind the text states: a trailing Z gives a UTC value, and no
			// zone gives an unspecified one.
			if (s != null && DateTime.TryParse(s, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out d))
				return d;
			return defValue;
		}

		/// <summary>The attribute as a url, resolved against baseUrl when it is relative.</summary>
		public static IUrl GetAttributeUrl(XmlNode node, string name, IUrl baseUrl, IUrl defValue)
		{
			string s = GetAttributeString(node, name, null);
			// An empty attribute counts as missing here, unlike in GetAttributeString.
			if (string.IsNullOrEmpty(s))
				return defValue;
			return baseUrl == null ? new Url(s) : new Url(baseUrl, s);
		}

		/// <summary>The attribute of the node or of its nearest ancestor that has it.</summary>
		public static string GetInheritedAttributeString(XmlNode node, string name, string defValue)
		{
			// The walk stops at the first non-element, so the document node is never consulted. An
			// empty value on a nearer element still wins over an outer one.
			for (XmlNode n = node; n != null && n.NodeType == XmlNodeType.Element; n = n.ParentNode)
			{
				string s = GetAttributeString(n, name, null);
				if (s != null)
					return s;
			}
			return defValue;
		}

		public static bool GetInheritedAttributeBool(XmlNode node, string name, bool defValue)
		{
			return Value.GetBooleanValue(GetInheritedAttributeString(node, name, null), defValue);
		}

		#endregion

		#region Children

		public static XmlNode LookupChild(XmlNode node, string name)
		{
			if (node == null)
				return null;
			// Name is the qualified name, so a prefixed element must be asked for with its prefix.
			// Non-elements are skipped, and the first match in document order wins.
			foreach (XmlNode child in node.ChildNodes)
				if (child.NodeType == XmlNodeType.Element && child.Name == name)
					return child;
			return null;
		}

		public static XmlNodeList LookupChildren(XmlNode node, string name)
		{
			// Matches are gathered into a new list rather than a live view, so RemoveChildren can
			// remove them while looping over it.
			CustomXmlNodeList list = new CustomXmlNodeList();
			if (node != null)
				foreach (XmlNode child in node.ChildNodes)
					if (child.NodeType == XmlNodeType.Element && child.Name == name)
						list.Add(child);
			return list;
		}

		public static XmlNode AddChild(XmlNode node, string name)
		{
			XmlDocument doc = node as XmlDocument ?? node.OwnerDocument;
			// A child of the document gets no namespace; any other child takes its parent's
			// namespace URI, so it stays in the parent's default namespace when saved.
			return node.AppendChild(doc.CreateElement(name, node is XmlDocument ? "" : node.NamespaceURI));
		}

		public static XmlNode AquireChild(XmlNode node, string name)
		{
			return LookupChild(node, name) ?? AddChild(node, name);
		}

		public static XmlNode LookupChildWithAttribute(XmlNode node, string name, string attribute, string value)
		{
			if (node == null)
				return null;
			foreach (XmlNode child in node.ChildNodes)
				if (child.NodeType == XmlNodeType.Element && (name == null || child.Name == name) && GetAttributeString(child, attribute, null) == value)
					return child;
			return null;
		}

		public static XmlNode AquireChildWithAttribute(XmlNode node, string name, string attribute, string value)
		{
			XmlNode child = LookupChildWithAttribute(node, name, attribute, value);
			if (child == null)
			{
				// With a null value the new child gets no attribute, because SetAttributeString
				// removes rather than sets.
				child = AddChild(node, name);
				SetAttributeString(child, attribute, value);
			}
			return child;
		}

		/// <summary>
		/// The first descendant (named name, or any element for null) that has the attribute, with
		/// the value given (any value when it is left out or null).
		/// </summary>
		public static XmlNode LookupDescendantWithAttribute(XmlNode node, string name, string attribute, string value = null)
		{
			XmlNodeList list = LookupDescendantsWithAttribute(node, name, attribute, value);
			return list.Count > 0 ? list[0] : null;
		}

		public static XmlNodeList LookupDescendantsWithAttribute(XmlNode node, string name, string attribute, string value)
		{
			CustomXmlNodeList list = new CustomXmlNodeList();
			CollectDescendants(node, name, attribute, value, list);
			return list;
		}

		static void CollectDescendants(XmlNode node, string name, string attribute, string value, CustomXmlNodeList list)
		{
			// The walk is pre-order and depth-first, so the list is in document order and a
			// match's own descendants are searched too. node itself is never tested and must not
			// be null.
			foreach (XmlNode child in node.ChildNodes)
			{
				if (child.NodeType != XmlNodeType.Element)
					continue;
				string s = GetAttributeString(child, attribute, null);
				if ((name == null || child.Name == name) && s != null && (value == null || s == value))
					list.Add(child);
				CollectDescendants(child, name, attribute, value, list);
			}
		}

		/// <summary>Walks a "a/b/c" path of child names, creating the missing ones.</summary>
		public static XmlNode AquirePath(XmlNode node, string path)
		{
			// Empty segments are dropped: "a//b/" walks a and then b, and an empty path returns
			// node itself.
			foreach (string name in path.Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
				node = AquireChild(node, name);
			return node;
		}

		public static XmlNode CreateSimplePath(XmlNode node, PropertyPath path)
		{
			for (int i = 0; i < path.Count; i++)
				node = AquireChild(node, path.TryGetAt(i));
			return node;
		}

		public static XmlNode LookupSimplePath(XmlNode node, PropertyPath path)
		{
			// Stops at the first missing name and returns null, creating nothing.
			for (int i = 0; i < path.Count && node != null; i++)
				node = LookupChild(node, path.TryGetAt(i));
			return node;
		}

		public static int GetChildIndex(XmlNode node)
		{
			int index = 0;
			// Counts only preceding element siblings, the same counting InsertChildAt uses, so the
			// two agree on indices.
			for (XmlNode n = node.PreviousSibling; n != null; n = n.PreviousSibling)
				if (n.NodeType == XmlNodeType.Element)
					index++;
			return index;
		}

		/// <summary>Inserts node before the index-th child element (appends past the end).</summary>
		public static XmlNode InsertChildAt(XmlNode parent, int index, XmlNode node)
		{
			XmlNode before = null;
			int i = 0;
			foreach (XmlNode child in parent.ChildNodes)
			{
				// Skipping node itself lets a child move within its own parent. With A, B, C,
				// moving A to index 1 skips A, counts B as 0 and C as 1, inserts before C and
				// gives B, A, C.
				if (child.NodeType != XmlNodeType.Element || child == node)
					continue;
				if (i++ == index)
				{
					before = child;
					break;
				}
			}
			// An index past the last element, or a negative one, finds no child, so node is
			// appended.
			return before == null ? parent.AppendChild(node) : parent.InsertBefore(node, before);
		}

		/// <summary>Moves node before or after target, or in as target's last child.</summary>
		public static XmlNode Insert(XmlNode target, InsertWhere where, XmlNode node)
		{
			switch (where)
			{
				case InsertWhere.Before:
					return target.ParentNode.InsertBefore(node, target);
				case InsertWhere.After:
					return target.ParentNode.InsertAfter(node, target);
				case InsertWhere.Root:
					// Root ignores where target is and appends node as the document element's last
					// child.
					XmlDocument doc = target as XmlDocument ?? target.OwnerDocument;
					return doc.DocumentElement.AppendChild(node);
				default:
					// Any other value appends node as target's last child.
					return target.AppendChild(node);
			}
		}

		public static XmlNode InsertWithClone(XmlNode target, InsertWhere where, XmlNode node)
		{
			return Insert(target, where, ImportClone(target, node));
		}

		public static XmlNode AppendChildWithClone(XmlNode parent, XmlNode node)
		{
			return parent.AppendChild(ImportClone(parent, node));
		}

		/// <summary>Puts a deep copy of source in the place of target.</summary>
		public static XmlNode ReplaceChildWithClone(XmlNode target, XmlNode source)
		{
			XmlNode clone = ImportClone(target, source);
			target.ParentNode.ReplaceChild(clone, target);
			return clone;
		}

		static XmlNode ImportClone(XmlNode owner, XmlNode node)
		{
			XmlDocument doc = owner as XmlDocument ?? owner.OwnerDocument;
			// A node from the same document is deep-cloned; one from another document is
			// deep-imported so that it belongs to the target document before it is inserted. The
			// source node stays where it is either way.
			return doc == node.OwnerDocument ? node.CloneNode(true) : doc.ImportNode(node, true);
		}

		/// <summary>Replaces the node with the nodes parsed from xml and returns them.</summary>
		public static XmlNode[] ReplaceWith(XmlNode node, string xml)
		{
			XmlDocumentFragment fragment = node.OwnerDocument.CreateDocumentFragment();
			fragment.InnerXml = xml ?? "";
			// The parsed nodes are listed before insertion, because inserting the fragment moves
			// its children out and leaves it empty.
			List<XmlNode> nodes = new List<XmlNode>();
			foreach (XmlNode n in fragment.ChildNodes)
				nodes.Add(n);
			// The node goes first, so a document's root element can be replaced too.
			XmlNode parent = node.ParentNode;
			XmlNode next = node.NextSibling;
			parent.RemoveChild(node);
			// When node was last, next is null and InsertBefore appends at the end. A null or
			// empty xml just removes node and returns an empty array.
			parent.InsertBefore(fragment, next);
			return nodes.ToArray();
		}

		/// <summary>Appends the nodes parsed from xml and returns them.</summary>
		public static CustomXmlNodeList AppendChildren(XmlNode node, string xml)
		{
			XmlDocumentFragment fragment = node.OwnerDocument.CreateDocumentFragment();
			fragment.InnerXml = xml;
			// The nodes are collected before the append, since appending empties the fragment.
			CustomXmlNodeList list = new CustomXmlNodeList();
			foreach (XmlNode n in fragment.ChildNodes)
				list.Add(n);
			node.AppendChild(fragment);
			return list;
		}

		public static void PrependChildren(XmlNode node, string xml)
		{
			XmlDocumentFragment fragment = node.OwnerDocument.CreateDocumentFragment();
			fragment.InnerXml = xml;
			// The parsed nodes go in front of the existing children and keep their own order.
			node.PrependChild(fragment);
		}

		public static void SetChildren(XmlNode node, string xml)
		{
			node.InnerXml = xml;
		}

		/// <summary>Removes the child elements with the name.</summary>
		public static void RemoveChildren(XmlNode node, string name)
		{
			foreach (XmlNode child in LookupChildren(node, name))
				node.RemoveChild(child);
		}

		#endregion

		#region Urls

		/// <summary>The Url children of the named list element, resolved against baseUrl.</summary>
		public static UrlList GetUrlList(XmlNode node, string name, IUrl baseUrl)
		{
			UrlList list = new UrlList();
			// With no list element, LookupChild gives null and LookupChildren an empty list, so
			// the result is empty.
			foreach (XmlNode child in LookupChildren(LookupChild(node, name), "Url"))
				list.Add(GetAttributeUrl(child, "Href", baseUrl, null).ToUrl());
			return list;
		}

		public static void SetUrlList(XmlNode node, UrlList list, string name, IUrl baseUrl)
		{
			// RemoveAll clears the list element's attributes as well as its Url children.
			// AddUrlList then re-finds the same element, whereas calling AddUrlList alone appends
			// to what is there.
			AquireChild(node, name).RemoveAll();
			AddUrlList(node, list, name, baseUrl);
		}

		public static void AddUrlList(XmlNode node, UrlList list, string name, IUrl baseUrl)
		{
			XmlNode listNode = AquireChild(node, name);
			foreach (IUrl url in list)
				SetAttribute(AddChild(listNode, "Url"), "Href", baseUrl, url);
		}

		/// <summary>
		/// Before a save: each element (the named descendants of root, or root itself for a null
		/// name) keeps its link relative to newBase in attribute and the absolute one in
		/// absAttribute, so that a moved file can still find what it links to.
		/// </summary>
		public static void MakeSafeUrls(IUrl oldBase, XmlNode root, string name, string attribute, string absAttribute, IUrl newBase)
		{
			// Each url is resolved against oldBase, its absolute form is saved, and then it is
			// rewritten relative to newBase. Nodes without the attribute are skipped.
			foreach (XmlNode node in SafeUrlNodes(root, name))
			{
				IUrl url = GetAttributeUrl(node, attribute, oldBase, null);
				if (url == null)
					continue;
				SetAttributeString(node, absAttribute, url.ToString());
				SetAttribute(node, attribute, newBase, url);
			}
		}

		/// <summary>After a load: a link whose relative target is gone falls back to the absolute one.</summary>
		public static void LoadSafeUrls(XmlNode root, string name, string attribute, string absAttribute, IUrl baseUrl)
		{
			foreach (XmlNode node in SafeUrlNodes(root, name))
			{
				IUrl url = GetAttributeUrl(node, attribute, baseUrl, null);
				string abs = GetAttributeString(node, absAttribute, null);
				// The absolute copy is used only when the relative target is neither an existing
				// file nor a folder and the absolute one is an existing file. It replaces the
				// attribute's text as written.
				if (url != null && !url.DoesFileExist() && !url.DoesDirectoryExist() && abs != null && new Url(abs).DoesFileExist())
					SetAttributeString(node, attribute, abs);
			}
		}

		static List<XmlNode> SafeUrlNodes(XmlNode root, string name)
		{
			List<XmlNode> nodes = new List<XmlNode>();
			if (root == null)
				return nodes;
			// A null name selects root alone. Otherwise a document is searched from its document
			// element, root itself is included when its qualified name matches, and any other node
			// type gives an empty list.
			if (name == null)
				nodes.Add(root);
			else if (root is XmlElement || root is XmlDocument)
				foreach (XmlNode n in ((root as XmlDocument)?.DocumentElement ?? root).SelectNodes("descendant-or-self::*[name()='" + name + "']"))
					nodes.Add(n);
			return nodes;
		}

		#endregion
	}
}
