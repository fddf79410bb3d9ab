/*
 * Looks up localized strings for this assembly: each static helper passes an id and fallback text
 * to the inherited StringManager overloads, with typeof(S) as the key.
 */
namespace TELTATRO.SoundEditorKit
{
    abstract class S : TELTATRO.CoreKit.StringManager
    {
        public static string Get( int id, string s )
        {
            return Get( typeof( S ), id, s );
        }

        public static string Get( TELTATRO.CoreKit.StringList langs, int id, string s )
        {
            return Get( langs, typeof( S ), id, s );
        }

        public static string GetSL( int id, string s )
        {
            return GetSL( typeof( S ), id, s );
        }
    }
}
