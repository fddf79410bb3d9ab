using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using TELTATRO.CoreKit;
using WeCantSpell.Hunspell;

namespace TELTATRO.SpellCheckKit
{
	/// <summary>
	/// A word list of the user's (.mcdic, one word a line): words added to a language's dictionary,
	/// or, as an auto-change list, "wrong=right" pairs.
	/// </summary>
	public class SpellDictionary
	{
		readonly SortedDictionary<string, string> mWords = new SortedDictionary<string, string>(StringComparer.Ordinal);

		public SpellDictionary()
		{
		}

		public SpellDictionary(IUrl url)
		{
			SourceUrl = url;
			if (url.DoesFileExist())
				foreach (string line in File.ReadAllLines(url.ToFileSystemPath(), Encoding.UTF8))
				{
					string[] pair = line.Split(new[] { '=' }, 2);
					if (pair[0].Trim().Length > 0)
						mWords[pair[0].Trim()] = pair.Length > 1 ? pair[1].Trim() : null;
				}
		}

		public IUrl SourceUrl { get; set; }
		public ICollection<string> Words { get { return mWords.Keys; } }

		public bool Contains(string word)
		{
			return mWords.ContainsKey(word);
		}

		public void Add(string word)
		{
			mWords[word] = null;
		}

		/// <summary>An auto-change entry: the word is replaced by the replacement wherever it is checked.</summary>
		public void Add(string word, string replacement)
		{
			mWords[word] = replacement;
		}

		public void Remove(string word)
		{
			mWords.Remove(word);
		}

		public string GetReplacement(string word)
		{
			string r;
			return mWords.TryGetValue(word, out r) ? r : null;
		}

		/// <summary>Writes the list back to its file; a dictionary without a file stays in memory.</summary>
		public void Save()
		{
			if (SourceUrl == null)
				return;
			List<string> lines = new List<string>();
			foreach (KeyValuePair<string, string> p in mWords)
				lines.Add(p.Value == null ? p.Key : p.Key + "=" + p.Value);
			Directory.CreateDirectory(SourceUrl.ToFolder().ToFileSystemPath());
			File.WriteAllLines(SourceUrl.ToFileSystemPath(), lines.ToArray(), new UTF8Encoding(false));
		}
	}

	/// <summary>
	/// The dictionaries of the languages: the user's own words (UserApplicationDataPath/Dictionaries/
	/// &lt;language&gt;.mcdic) and the Hunspell dictionary that checks and suggests. Hunspell files
	/// are looked for under resources:Dictionaries, then in /usr/share/hunspell (Debian's
	/// hunspell-* packages); "en" takes en_US, "en-GB" en_GB.
	/// </summary>
	public class SpellDictionaryManager
	{
		static readonly Dictionary<string, WordList> smEngines = new Dictionary<string, WordList>();
		readonly Dictionary<string, SpellDictionary> mDictionaries = new Dictionary<string, SpellDictionary>();

		internal static IUrl GetUserDictionaryUrl(string language)
		{
			return Url.UserApplicationDataPath.AddFolder("Dictionaries").AddFile(language, "mcdic");
		}

		/// <summary>The user's word list of the language, loaded once.</summary>
		public SpellDictionary Get(string language)
		{
			SpellDictionary d;
			if (!mDictionaries.TryGetValue(language, out d))
				mDictionaries[language] = d = new SpellDictionary(GetUserDictionaryUrl(language));
			return d;
		}

		internal bool Check(string language, string word)
		{
			if (Get(language).Contains(word))
				return true;
			WordList engine = GetEngine(language);
			// A language without a dictionary marks nothing.
			return engine == null || engine.Check(word);
		}

		internal StringList Suggest(string language, string word)
		{
			WordList engine = GetEngine(language);
			return engine == null ? new StringList() : new StringList(engine.Suggest(word));
		}

		static WordList GetEngine(string language)
		{
			lock (smEngines)
			{
				WordList engine;
				if (smEngines.TryGetValue(language, out engine))
					return engine;
				string dic = FindHunspellDictionary(language);
				engine = dic != null ? WordList.CreateFromFiles(dic, Path.ChangeExtension(dic, "aff")) : null;
				smEngines[language] = engine;
				return engine;
			}
		}

		static string FindHunspellDictionary(string language)
		{
			string[] parts = language.Replace('-', '_').Split('_');
			string lang = parts[0].ToLowerInvariant();
			string exact = parts.Length > 1 ? lang + "_" + parts[1].ToUpperInvariant() : lang + "_" + lang.ToUpperInvariant();
			if (lang == "en" && parts.Length == 1)
				exact = "en_US";
			foreach (string folder in new[] { new Url("resources:Dictionaries").ToFileSystemPath(), "/usr/share/hunspell" })
			{
				if (!Directory.Exists(folder))
					continue;
				foreach (string name in new[] { exact, lang })
					if (File.Exists(Path.Combine(folder, name + ".dic")) && File.Exists(Path.Combine(folder, name + ".aff")))
						return Path.Combine(folder, name + ".dic");
				string[] any = Directory.GetFiles(folder, lang + "_*.dic");
				Array.Sort(any, StringComparer.Ordinal);
				foreach (string f in any)
					if (File.Exists(Path.ChangeExtension(f, "aff")))
						return f;
			}
			return null;
		}
	}

	/// <summary>
	/// Checks the words of a text in one language: a word is right when the document ignores it,
	/// the user's dictionary has it, it holds a digit, or Hunspell knows it. Words in the
	/// auto-change dictionary are replaced first.
	/// </summary>
	public class SpellChecker
	{
		readonly Stack<string> mLanguages = new Stack<string>();

		public IgnoredWordsDictionary IgnoredWords { get; set; }
		public SpellDictionaryManager DictionaryManager { get; set; }
		public SpellDictionary AutoChangeDictionary { get; set; }
		/// <summary>A tally the caller keeps of the errors its earlier results had.</summary>
		public int RemovedErrorCount { get; set; }

		string Language { get { return mLanguages.Count > 0 ? mLanguages.Peek() : "en"; } }

		public void PushLanguage(string language)
		{
			mLanguages.Push(language);
		}

		/// <summary>
		/// Adds an error for each misspelt word to errors and returns the text with the auto-change
		/// words replaced; the errors' positions are those in the returned text.
		/// </summary>
		public string SpellCheckWords(string text, SpellErrorList errors)
		{
			if (DictionaryManager == null)
				DictionaryManager = new SpellDictionaryManager();
			StringBuilder result = new StringBuilder();
			int i = 0;
			text = text ?? "";
			while (i < text.Length)
			{
				if (!char.IsLetterOrDigit(text[i]))
				{
					result.Append(text[i++]);
					continue;
				}
				int start = i;
				while (i < text.Length && (char.IsLetterOrDigit(text[i]) || (text[i] == '\'' && i + 1 < text.Length && char.IsLetter(text[i + 1]))))
					i++;
				string word = text.Substring(start, i - start);
				string replacement = AutoChangeDictionary != null ? AutoChangeDictionary.GetReplacement(word) : null;
				if (replacement != null)
					word = replacement;
				else if (!IsRight(word))
					errors.Add(new SpellError(word, result.Length, Language, DictionaryManager));
				result.Append(word);
			}
			return result.ToString();
		}

		bool IsRight(string word)
		{
			if (IgnoredWords != null && IgnoredWords.ContainsKey(word))
				return true;
			foreach (char c in word)
				if (char.IsDigit(c))
					return true;
			return DictionaryManager.Check(Language, word);
		}
	}
}
