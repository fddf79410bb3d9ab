using System;
using TELTATRO.CoreKit;

namespace TELTATRO.AppKit
{
	/// <summary>
	/// A property path as dialog control names spell it, parts joined by '_':
	/// sync_attribute_Width binds to "attribute_Width", that is attribute/Width.
	/// </summary>
	public class DialogPropertyPath : PropertyPath, ICloneable
	{
		public new const char Delimiter = '_';

		public DialogPropertyPath()
			: base(new string[0], Delimiter)
		{
		}

		public DialogPropertyPath(string path)
			: base((path ?? "").Split(Delimiter), Delimiter)
		{
		}

		public DialogPropertyPath(string kind, string name, params string[] more)
			: base(Join(kind, name, more), Delimiter)
		{
		}

		private static string[] Join(string kind, string name, string[] more)
		{
			string[] parts = new string[2 + more.Length];
			parts[0] = kind;
			parts[1] = name;
			more.CopyTo(parts, 2);
			return parts;
		}

		/// <summary>The parts themselves: setting an element renames that part of the path.</summary>
		public string[] Tokens
		{
			get { return Parts; }
		}

		public void Add(string part)
		{
			string[] parts = new string[Parts.Length + 1];
			Parts.CopyTo(parts, 0);
			parts[parts.Length - 1] = part;
			Parts = parts;
		}

		public object Clone()
		{
			return new DialogPropertyPath((string[])Parts.Clone());
		}

		private DialogPropertyPath(string[] parts)
			: base(parts, Delimiter)
		{
		}
	}
}
