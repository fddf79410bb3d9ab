using System.Xml;
using TELTATRO.CoreKit;

namespace TELTATRO.XmlKit
{
	/// <summary>
	/// A named variable set: &lt;Variable Name="…" Comment="…"&gt;value&lt;/Variable&gt; children
	/// of the root. Text refers to a variable as [%=SetName.VariableName%].
	/// </summary>
	public class VariablesFile : XmlFile
	{
		private string mName;

		public VariablesFile() : base("<Variables />")
		{
		}

		public string Name
		{
			get { return mName; }
			set { mName = value; }
		}

		public bool IsEmpty
		{
			get { return Root == null || XmlNodeWrapper.LookupChild(Root, "Variable") == null; }
		}

		public StringList Names
		{
			get
			{
				StringList names = new StringList();
				if (Root != null)
					foreach (XmlNode node in XmlNodeWrapper.LookupChildren(Root, "Variable"))
						names.AddUnique(XmlNodeWrapper.GetAttributeString(node, "Name", ""));
				return names;
			}
		}

		XmlNode LookupNode(string name)
		{
			return XmlNodeWrapper.LookupChildWithAttribute(Root, "Variable", "Name", name);
		}

		/// <summary>The value, or null when the set doesn't define the name.</summary>
		public string Lookup(string name)
		{
			XmlNode node = LookupNode(name);
			return node == null ? null : node.InnerText;
		}

		public string LookupComment(string name)
		{
			return XmlNodeWrapper.GetAttributeString(LookupNode(name), "Comment", null);
		}

		public void Define(string name, string value, string comment)
		{
			XmlNode node = LookupNode(name) ?? XmlNodeWrapper.AquireChildWithAttribute(Root, "Variable", "Name", name);
			node.InnerText = value ?? "";
			XmlNodeWrapper.SetAttributeString(node, "Comment", comment);
		}
	}
}
