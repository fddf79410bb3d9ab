using TELTATRO.CoreKit;
using TELTATRO.CssKit;

namespace TELTATRO.PdfKit
{
    /// <summary>
    /// Binds StringManager lookups to this type, so each call passes typeof(StringResources) with a
    /// numeric id and a default string, as in Get(9, "Unrecognized Value").
    /// </summary>
    abstract class StringResources : StringManager
    {
        public static string Get(int id, string s)
        {
            return Get(typeof(StringResources), id, s);
        }

        /// <summary>
        /// Same lookup as Get(int, string) but also passes an explicit list of languages.
        /// </summary>
        public static string Get(StringList langs, int id, string s)
        {
            return Get(langs, typeof(StringResources), id, s);
        }

        public static string GetSL(int id, string s)
        {
            return GetSL(typeof(StringResources), id, s);
        }
    }
}
