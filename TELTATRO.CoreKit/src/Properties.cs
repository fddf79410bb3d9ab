using System;
using System.Collections;
using System.Collections.Generic;

namespace TELTATRO.CoreKit
{
	/// <summary>What dialogs read and write through property paths such as attribute/FontSize.</summary>
	public interface IPropertyHolder
	{
		void SetProperty(PropertyPath path, object value);
		object TryGetProperty(PropertyPath path, object defValue);
	}

	/// <summary>
	/// A property name in parts: the kind first (prop, attribute, iattribute …), the name last,
	/// element names between. Its text form joins the parts with its delimiter ('/' by default).
	/// </summary>
	public class PropertyPath
	{
		string[] mParts;
		char mDelimiter = '/';

		public PropertyPath(string path)
			: this(path, '/')
		{
		}

		public PropertyPath(string path, char delimiter)
		{
			mDelimiter = delimiter;
			mParts = (path ?? "").Split(delimiter);
		}

		public PropertyPath(string kind, string name, params string[] more)
		{
			mParts = new string[2 + more.Length];
			mParts[0] = kind;
			mParts[1] = name;
			more.CopyTo(mParts, 2);
		}

		protected PropertyPath(string[] parts, char delimiter)
		{
			mParts = parts;
			mDelimiter = delimiter;
		}

		/// <summary>The live parts, for paths that edit themselves.</summary>
		protected string[] Parts
		{
			get { return mParts; }
			set { mParts = value; }
		}

		public int Count
		{
			get { return mParts.Length; }
		}

		public char Delimiter
		{
			get { return mDelimiter; }
		}

		public string this[int index]
		{
			get { return mParts[index]; }
		}

		/// <summary>The part at the index, or null past the end.</summary>
		public string TryGetAt(int index)
		{
			return index >= 0 && index < mParts.Length ? mParts[index] : null;
		}

		public string Last
		{
			get { return mParts.Length > 0 ? mParts[mParts.Length - 1] : null; }
		}

		/// <summary>count parts from start on (fewer at the end of the path).</summary>
		public PropertyPath Subpath(int start, int count)
		{
			count = Math.Max(0, Math.Min(count, mParts.Length - start));
			string[] parts = new string[count];
			Array.Copy(mParts, start, parts, 0, count);
			return new PropertyPath(parts, mDelimiter);
		}

		public override string ToString()
		{
			return string.Join(mDelimiter.ToString(), mParts);
		}

		public override bool Equals(object obj)
		{
			PropertyPath p = obj as PropertyPath;
			if (p == null || p.mParts.Length != mParts.Length)
				return false;
			for (int i = 0; i < mParts.Length; i++)
				if (mParts[i] != p.mParts[i])
					return false;
			return true;
		}

		public override int GetHashCode()
		{
			int h = 17;
			foreach (string s in mParts)
				h = h * 31 + (s == null ? 0 : s.GetHashCode());
			return h;
		}
	}

	/// <summary>
	/// Property values by path, in the order they were set. Text keys are split with the bag's
	/// delimiter; enumerating gives the paths.
	/// </summary>
	public class PropertyBag : IEnumerable, IPropertyHolder
	{
		Dictionary<PropertyPath, object> mValues = new Dictionary<PropertyPath, object>();
		List<PropertyPath> mOrder = new List<PropertyPath>();
		char mDelimiter = '/';

		public PropertyBag()
		{
		}

		public PropertyBag(char delimiter)
		{
			mDelimiter = delimiter;
		}

		public char Delimiter
		{
			get { return mDelimiter; }
		}

		/// <summary>Whatever the bag's maker keeps with it (such as the view that filled it).</summary>
		public object Tag { get; set; }

		public int Count
		{
			get { return mOrder.Count; }
		}

		public ICollection<PropertyPath> Keys
		{
			get { return mOrder.ToArray(); }
		}

		/// <summary>The value at the path, or null.</summary>
		public virtual object this[PropertyPath path]
		{
			get
			{
				object v;
				return mValues.TryGetValue(path, out v) ? v : null;
			}
			set
			{
				if (!mValues.ContainsKey(path))
					mOrder.Add(path);
				mValues[path] = value;
			}
		}

		public object this[string path]
		{
			get { return this[new PropertyPath(path, mDelimiter)]; }
			set { this[new PropertyPath(path, mDelimiter)] = value; }
		}

		public object this[string kind, string name]
		{
			get { return this[new PropertyPath(kind, name)]; }
			set { this[new PropertyPath(kind, name)] = value; }
		}

		public bool Contains(PropertyPath path)
		{
			return mValues.ContainsKey(path);
		}

		public bool TryRemove(PropertyPath path)
		{
			mOrder.Remove(path);
			return mValues.Remove(path);
		}

		public string GetString(PropertyPath path)
		{
			return Value.GetStringValue(this[path], null);
		}

		public string GetString(PropertyPath path, string defValue)
		{
			return Value.GetStringValue(this[path], defValue);
		}

		public string GetString(string path)
		{
			return Value.GetStringValue(this[path], null);
		}

		public int GetInt(PropertyPath path, int defValue)
		{
			return Value.GetIntValue(this[path], defValue);
		}

		public void SetProperty(PropertyPath path, object value)
		{
			this[path] = value;
		}

		public object TryGetProperty(PropertyPath path, object defValue)
		{
			return Contains(path) ? this[path] : defValue;
		}

		/// <summary>Sets every value of the bag on the holder.</summary>
		public void Set(IPropertyHolder holder)
		{
			foreach (PropertyPath p in Keys)
				holder.SetProperty(p, this[p]);
		}

		/// <summary>The values as text by property name (the last part of each path).</summary>
		public Dictionary<string, string> ToStringDictionary()
		{
			Dictionary<string, string> d = new Dictionary<string, string>();
			foreach (PropertyPath p in Keys)
				d[p.Last] = Value.GetStringValue(this[p], "");
			return d;
		}

		/// <summary>Copies every value of the other bag into this one.</summary>
		public void Include(PropertyBag other)
		{
			foreach (PropertyPath p in other.mOrder)
				this[p] = other[p];
		}

		public IEnumerator GetEnumerator()
		{
			return mOrder.ToArray().GetEnumerator();
		}
	}

	/// <summary>
	/// The value of a property that the selected objects don't share: the dialog shows it and
	/// leaves the property as it is.
	/// </summary>
	[Serializable]
	public class MultiplePropertyValue
	{
		public static readonly MultiplePropertyValue Shared = new MultiplePropertyValue();

		public static bool IsAsIsValue(object value)
		{
			return value is MultiplePropertyValue || (value is string && (string)value == Shared.ToString());
		}

		public override string ToString()
		{
			return "(as is)";
		}
	}
}

namespace TELTATRO.CoreKit
{
	/// <summary>Passed as the default value, it asks a holder for no built-in default.</summary>
	public class NoDefaultValue
	{
		public static bool IsNoDefaultValue(object value)
		{
			return value is NoDefaultValue;
		}
	}
}
