/*
 * Stores a target's output settings in an XML document rooted at MimicTargetOutput. The file list
 * is copied into a field by Cache and written back by Uncache, while the other properties read and
 * write the root's XML on every access. URLs are stored relative to the project's base URL and
 * resolved against it when read.
 */
namespace TELTATRO.MimicProjectKit
{
	using System.Xml;
	using TELTATRO.CoreKit;
	using TELTATRO.XmlKit;
	
	/// <summary>
	/// Extends MimicFile; some extra Urls are added.
	/// </summary>
	public class MimicTargetOutputFile : MimicFile
	{
		private UrlList mFiles = new UrlList();

		public MimicTargetOutputFile(MimicProject proj)
			: base(proj)
		{
			Document = new XmlDocument();
			Document.InnerXml = "<MimicTargetOutput/>";
		}

		protected override void Cache()
		{
			base.Cache();
			if (Root != null)
			{
				// Runs only when a root exists; otherwise the list keeps its previous value, which
				// starts empty.
				mFiles = XmlNodeWrapper.GetUrlList(Root, "Files", Project.BaseUrl);
			}
		}

		protected override void Uncache()
		{
			// The list is written back before the base class runs, so changes made through Files
			// reach the XML.
			XmlNodeWrapper.SetUrlList(Root, mFiles, "Files", Project.BaseUrl);
			base.Uncache();
		}

		public UrlList Files
		{
			get { return mFiles; }
			set { mFiles = value; }
		}

		public IUrl GeneratedTarget
		{
			get
			{
				var url = XmlNodeWrapper.GetAttributeString(Root, "GeneratedTarget", null);

				// A missing or empty attribute yields null rather than the base URL.
				if (string.IsNullOrEmpty(url))
				{
					return null;
				}

				return new Url(Project.BaseUrl, url);
			}
			set
			{
				if (value == null)
				{
					XmlNodeWrapper.SetAttribute(Root, "GeneratedTarget", null);
					return;
				}

				XmlNodeWrapper.SetAttribute(Root, "GeneratedTarget", value.ToRootFrom(Project.BaseUrl).ToString());
			}
		}

		public bool InsertMOTW
		{
			get
			{
				var insertMOTW = XmlNodeWrapper.GetAttributeString(Root, "InsertMOTW", null);

				// Only the exact text "true" counts, so "True" or a missing attribute reads as
				// false.
				if (insertMOTW == "true")
				{
					return true;
				}

				return false;
			}
			set
			{
				if (value)
				{
					XmlNodeWrapper.SetAttribute(Root, "InsertMOTW", "true");
				}
				else
				{
					XmlNodeWrapper.SetAttribute(Root, "InsertMOTW", "false");
				}
			}
		}

		public XmlNode VariableSet
		{
			get { return XmlNodeWrapper.AquireChild(Root, "VariableSet"); }
			set
			{
				var variableSet = XmlNodeWrapper.AquireChild(Root, "VariableSet");
				// Clears the existing children first, so the new set replaces the old one instead
				// of merging with it.
				variableSet.RemoveAll();
				XmlNodeWrapper.AppendChildren(variableSet, value.InnerXml);
			}
		}
		
		public bool HasSameVariables(VariablesFile vf)
		{
			// Compares the raw inner XML text, so any difference in whitespace or attribute order
			// counts as a mismatch.
			return VariableSet.InnerXml == vf.Root.InnerXml;
		}
	}
}
