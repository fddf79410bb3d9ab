using System.Xml;
using TELTATRO.CoreKit;

namespace TELTATRO.XmlKit
{
	/// <summary>
	/// A named set of condition tags: &lt;ConditionTag Name="…" BackgroundColor="…"/&gt; children
	/// of the root. Elements name the tags they belong to as "SetName.TagName".
	/// </summary>
	public class ConditionTagSetFile : XmlFile
	{
		private string mName;

		public ConditionTagSetFile() : base("<ConditionTagSet />")
		{
		}

		public string Name
		{
			get { return mName; }
			set { mName = value; }
		}

		/// <summary>"SetName.TagName" for each tag of the set.</summary>
		public StringList CollectLongNames()
		{
			StringList names = new StringList();
			if (Root != null)
				foreach (XmlNode node in XmlNodeWrapper.LookupChildren(Root, "ConditionTag"))
					names.AddUnique(mName + "." + XmlNodeWrapper.GetAttributeString(node, "Name", ""));
			return names;
		}

		/// <summary>The tag's colour as written in the set (a name or #rrggbb).</summary>
		public string LookupBackgroundColor(string name, string defValue)
		{
			XmlNode node = XmlNodeWrapper.LookupChildWithAttribute(Root, "ConditionTag", "Name", name);
			return XmlNodeWrapper.GetAttributeString(node, "BackgroundColor", defValue);
		}

		/// <summary>"Set.Tag" into its set and tag; the set may itself hold dots, the tag is after the last one.</summary>
		public static void SplitLongConditionTag(string longname, ref string set, ref string name)
		{
			int i = longname == null ? -1 : longname.LastIndexOf('.');
			if (i < 0)
			{
				set = longname;
				name = null;
				return;
			}
			set = longname.Substring(0, i);
			name = longname.Substring(i + 1);
		}
	}
}
