using System.Collections.Generic;
using TELTATRO.CoreKit;

namespace TELTATRO.SpellCheckKit
{
	/// <summary>A misspelt word in a text: where it is, and the words it might have been.</summary>
	public class SpellError
	{
		readonly SpellDictionaryManager mManager;
		StringList mSuggestions;

		public SpellError(string word, int startPosition, string language, SpellDictionaryManager manager)
		{
			Word = word;
			StartPosition = startPosition;
			Language = language;
			mManager = manager;
		}

		public string Word { get; private set; }
		public int StartPosition { get; private set; }
		public int Length { get { return Word.Length; } }
		public string Language { get; private set; }

		/// <summary>The suggestions; empty until LoadSuggestions.</summary>
		public StringList Suggestions { get { return mSuggestions ?? new StringList(); } }

		/// <summary>Asks the language's dictionary for replacements, once.</summary>
		public void LoadSuggestions()
		{
			if (mSuggestions == null)
				mSuggestions = mManager != null ? mManager.Suggest(Language, Word) : new StringList();
		}
	}

	/// <summary>The spelling errors of one text, in text order.</summary>
	public class SpellErrorList : List<SpellError>
	{
		/// <summary>The error that the range selects (the first one it overlaps), or null.</summary>
		public SpellError FindError(int position, int length)
		{
			foreach (SpellError e in this)
				if (e.StartPosition < position + length && position < e.StartPosition + e.Length)
					return e;
			return null;
		}

		/// <summary>Drops every error of the word (after it was ignored or added to a dictionary).</summary>
		public void Remove(string word)
		{
			RemoveAll(e => e.Word == word);
		}
	}

	/// <summary>
	/// The words a document ignores; its text form ("word;word;…") is kept in the document's
	/// ignoredWords attribute.
	/// </summary>
	public class IgnoredWordsDictionary : SortedDictionary<string, string>
	{
		public IgnoredWordsDictionary()
		{
		}

		public IgnoredWordsDictionary(string words)
		{
			foreach (string w in (words ?? "").Split(';'))
				if (w.Length > 0)
					this[w] = w;
		}

		public override string ToString()
		{
			return string.Join(";", Keys);
		}
	}

	/// <summary>
	/// The view whose texts the spelling pane works on; the capture editor's pane implements it.
	/// </summary>
	public interface ISpellCheckable
	{
		/// <summary>The language of the texts ("en", "de-CH", "none" for no checking).</summary>
		string Language { get; }
		/// <summary>Checks every text and goes to the first error; null when there is none.</summary>
		SpellError SpellCheck(SpellDictionary autoChange, IgnoredWordsDictionary autoIgnore);
		SpellError GetCurrentSpellError();
		SpellError GotoNextSpellError(bool afterChange);
		void ChangeCurrent(string newText);
		void DeleteCurrent();
		void AddCurrentToIgnoreList();
		void AddCurrentToDictionary();
	}

	/// <summary>Which view the spelling pane works on: the view that last had the focus.</summary>
	public static class SpellCheckEngineManager
	{
		public static ISpellCheckable CurrentSpellCheckable { get; set; }
	}
}
