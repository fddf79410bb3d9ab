using System;
using System.Collections.Generic;

namespace TELTATRO.CoreKit
{
	/// <summary>A list of strings that reads from and writes to one text with a separator (',' by default).</summary>
	public class StringList : List<string>
	{
		char mSeparator = ',';

		public StringList()
		{
		}

		public StringList(int capacity)
			: base(capacity)
		{
		}

		public StringList(char separator)
		{
			mSeparator = separator;
		}

		public StringList(string text, char separator)
		{
			mSeparator = separator;
			Load(text);
		}

		public StringList(IEnumerable<string> items)
			: base(items)
		{
		}

		public char Separator
		{
			get { return mSeparator; }
			set { mSeparator = value; }
		}

		/// <summary>Adds the parts of the text (empty parts left out) after what is there.</summary>
		public void Load(string text)
		{
			if (string.IsNullOrEmpty(text))
				return;
			foreach (string s in text.Split(mSeparator))
				if (s.Length > 0)
					Add(s);
		}

		/// <summary>Like Load(text), with the parts separated by the separator text.</summary>
		public void Load(string text, string separator)
		{
			if (string.IsNullOrEmpty(text))
				return;
			foreach (string s in text.Split(new string[] { separator }, StringSplitOptions.RemoveEmptyEntries))
				Add(s);
		}

		public string Save(string separator)
		{
			return string.Join(separator, ToArray());
		}

		public string ToString(char separator)
		{
			return Save(separator.ToString());
		}

		public override string ToString()
		{
			return ToString(mSeparator);
		}

		/// <summary>Adds the string unless it is there already; true where it was added.</summary>
		public bool AddUnique(string s)
		{
			if (Contains(s))
				return false;
			Add(s);
			return true;
		}

		public void AddUnique(StringList other)
		{
			foreach (string s in other)
				AddUnique(s);
		}

		public bool ContainsNoCase(string s)
		{
			return FindIndex(x => string.Equals(x, s, StringComparison.OrdinalIgnoreCase)) >= 0;
		}

		public bool AddUniqueNoCase(string s)
		{
			if (ContainsNoCase(s))
				return false;
			Add(s);
			return true;
		}

		/// <summary>The string at the index, or the default past the end.</summary>
		public string TryGetAt(int index, string defValue)
		{
			return index >= 0 && index < Count ? this[index] : defValue;
		}

		/// <summary>Drops the strings after the first count.</summary>
		public void TrimToCount(int count)
		{
			if (Count > count)
				RemoveRange(count, Count - count);
		}

		/// <summary>The strings of this list that the other list holds too.</summary>
		public StringList Intersect(StringList other)
		{
			StringList result = new StringList(mSeparator);
			foreach (string s in this)
				if (other != null && other.Contains(s))
					result.AddUnique(s);
			return result;
		}
	}
}
