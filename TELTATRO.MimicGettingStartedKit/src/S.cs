/*
 * Static shortcuts that forward string lookups by id to StringManager, passing typeof(S) so every
 * lookup is keyed to this class.
 */
using TELTATRO.CoreKit;

namespace TELTATRO.MimicGettingStartedKit
{
	//--------------------------------------------------------------------------
	internal abstract class S : StringManager
	//--------------------------------------------------------------------------
	{
		//------------------------------------------------------------------------
		public static string Get( int id, string s )
		//------------------------------------------------------------------------
		{
			// Passes typeof(S) together with the id and the given text.
			return S.Get( typeof(S), id, s );
		}
		//------------------------------------------------------------------------
		public static string Get( StringList langs, int id, string s )
		//------------------------------------------------------------------------
		{
			// The same lookup, with a list of languages passed through.
			return S.Get( langs, typeof(S), id, s );
		}
		//------------------------------------------------------------------------
		public static string GetSL( int id, string s )
		//------------------------------------------------------------------------
		{
			// Forwards to StringManager's GetSL with the same type key.
			return S.GetSL( typeof(S), id, s );
		}
	}
}
