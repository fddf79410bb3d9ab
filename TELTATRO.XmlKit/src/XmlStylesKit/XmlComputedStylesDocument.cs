using System.Collections.Generic;
using System.IO;
using TELTATRO.CoreKit;

namespace TELTATRO.XmlStylesKit
{
	/// <summary>
	/// The styles in force: the language sheet over the local sheet over the master sheet.
	/// Embedded resources are handed out as temporary files until CleanupTemporaryResources.
	/// </summary>
	public class XmlComputedStylesDocument
	{
		private XmlStylesDocument mMaster;
		private XmlStylesDocument mLocal;
		private XmlStylesDocument mLanguageDocument;
		private Dictionary<string, IUrl> mTemporaryResources = new Dictionary<string, IUrl>();
		private string mTemporaryFolder;

		public XmlComputedStylesDocument(XmlStylesDocument master, XmlStylesDocument local)
		{
			mMaster = master;
			mLocal = local;
		}

		public XmlStylesDocument Master
		{
			get { return mMaster; }
		}

		public XmlStylesDocument Local
		{
			get { return mLocal; }
		}

		public XmlStylesDocument LanguageDocument
		{
			get { return mLanguageDocument; }
			set { mLanguageDocument = value; }
		}

		IEnumerable<XmlStylesDocument> Sheets
		{
			get
			{
				foreach (XmlStylesDocument sheet in new XmlStylesDocument[] { mLanguageDocument, mLocal, mMaster })
					if (sheet != null)
						yield return sheet;
			}
		}

		public string LookupString(XmlStyleSelector selector, string property, string defValue)
		{
			foreach (XmlStylesDocument sheet in Sheets)
			{
				string value = sheet.LookupString(selector, property);
				if (value != null)
					return value;
			}
			return defValue;
		}

		/// <summary>Adds the item names that any sheet gives the class.</summary>
		public void CollectClasses(string styleClass, StringList list)
		{
			foreach (XmlStylesDocument sheet in Sheets)
				sheet.CollectClasses(styleClass, list);
		}

		/// <summary>
		/// A file holding the named resource: a temporary copy of the first sheet that embeds it,
		/// else the file of that name beside a sheet loaded from a file; null when there is none.
		/// </summary>
		public IUrl GetTemporaryResourceUrl(string name)
		{
			IUrl url;
			if (mTemporaryResources.TryGetValue(name, out url))
				return url;
			foreach (XmlStylesDocument sheet in Sheets)
			{
				byte[] bytes = sheet.LookupResource(name);
				if (bytes != null)
				{
					if (mTemporaryFolder == null)
						mTemporaryFolder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
					string path = Path.Combine(mTemporaryFolder, name);
					File.WriteAllBytes(path, bytes);
					url = new Url(path);
					mTemporaryResources[name] = url;
					return url;
				}
			}
			foreach (XmlStylesDocument sheet in Sheets)
				if (sheet.SourceUrl != null && sheet.SourceUrl.ToFolder().AddFile(name).DoesFileExist())
					return sheet.SourceUrl.ToFolder().AddFile(name);
			return null;
		}

		public void CleanupTemporaryResources()
		{
			mTemporaryResources.Clear();
			if (mTemporaryFolder != null && Directory.Exists(mTemporaryFolder))
				Directory.Delete(mTemporaryFolder, true);
			mTemporaryFolder = null;
		}
	}
}
