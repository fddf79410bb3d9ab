using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using TELTATRO.CoreKit;

namespace TELTATRO.XmlKit
{
	/// <summary>A language a document can be written in (its xml:lang code).</summary>
	public class XmlLanguage
	{
		private string mCode;
		private string mLanguage;
		private StringList mSSCEDictionaries;

		public XmlLanguage(string code, string language)
		{
			mCode = code;
			mLanguage = language;
		}

		public string Code
		{
			get { return mCode; }
		}

		/// <summary>The language's name as shown to the user.</summary>
		public string Language
		{
			get { return mLanguage; }
		}

		/// <summary>The spelling dictionary files installed for the language (resources:Dictionaries/&lt;code&gt;/).</summary>
		public StringList SSCEDictionaries
		{
			get
			{
				if (mSSCEDictionaries == null)
				{
					mSSCEDictionaries = new StringList();
					string folder = new Url("resources:Dictionaries").AddFolder(mCode).ToFileSystemPath();
					if (Directory.Exists(folder))
						foreach (string file in Directory.GetFiles(folder))
							mSSCEDictionaries.Add(Path.GetFileName(file));
				}
				return mSSCEDictionaries;
			}
		}
	}

	/// <summary>The languages known to the program: "none", then the neutral cultures by name.</summary>
	public class XmlLanguageManager : IEnumerable<XmlLanguage>
	{
		private static XmlLanguageManager smShared;
		private List<XmlLanguage> mLanguages = new List<XmlLanguage>();

		public static XmlLanguageManager Shared
		{
			get
			{
				if (smShared == null)
					smShared = new XmlLanguageManager();
				return smShared;
			}
		}

		XmlLanguageManager()
		{
			List<CultureInfo> cultures = new List<CultureInfo>(CultureInfo.GetCultures(CultureTypes.NeutralCultures));
			cultures.Sort((a, b) => string.Compare(a.EnglishName, b.EnglishName, StringComparison.OrdinalIgnoreCase));
			mLanguages.Add(new XmlLanguage("none", "(None)"));
			foreach (CultureInfo culture in cultures)
				if (culture.Name != "")
					mLanguages.Add(new XmlLanguage(culture.Name, culture.EnglishName));
		}

		/// <summary>The language name for a code or a file named after one ("de.milng"); the name itself when unknown.</summary>
		public string GetFullName(string fileName)
		{
			string code = Path.GetFileNameWithoutExtension(fileName);
			foreach (XmlLanguage language in mLanguages)
				if (string.Equals(language.Code, code, StringComparison.OrdinalIgnoreCase))
					return language.Language;
			return code;
		}

		public IEnumerator<XmlLanguage> GetEnumerator()
		{
			return mLanguages.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}
}
