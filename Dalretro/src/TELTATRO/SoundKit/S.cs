/*
 * Static wrappers that forward to StringManager's Get and GetSL overloads, always passing
 * typeof(S) as the type argument.
 */
using System;
using TELTATRO.CoreKit;

namespace TELTATRO.SoundKit
{
	internal abstract class S : StringManager
	{
		#region Constructor

		protected S() { }
		#endregion

		public static String Get(int id, String s)
		{
			return Get(typeof(S), id, s);
		}

		public static String Get(StringList langs, int id, String s)
		{
			return Get(langs, typeof(S), id, s);
		}

		public static String GetSL(int id, String s)
		{
			return GetSL(typeof(S), id, s);
		}
	}
}
