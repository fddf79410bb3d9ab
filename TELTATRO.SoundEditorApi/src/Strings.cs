/*
 * Static helpers that forward string lookups to StringManager, always passing typeof(Strings) so
 * that each lookup is tied to this type.
 */
using TELTATRO.CoreKit;

namespace TELTATRO.SoundEditorApi
{
	abstract class Strings : StringManager
	{
		public static string Get(int id, string s)
		{
			return StringManager.Get(typeof(Strings), id, s);
		}

		/// <summary>
		/// This is the same lookup, but it takes an explicit list of languages.
		/// </summary>
		public static string Get(StringList langs, int id, string s)
		{
			return StringManager.Get(langs, typeof(Strings), id, s);
		}

		public static string GetSL(int id, string s)
		{
			return StringManager.GetSL(typeof(Strings), id, s);
		}
	}
}
