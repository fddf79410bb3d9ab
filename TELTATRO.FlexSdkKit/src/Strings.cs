/*
 * Ties StringManager lookups to this assembly by passing typeof(Strings). Each call takes a
 * numeric id and a fallback text, as Compile does for its status message.
 */
using System.Diagnostics.CodeAnalysis;

using TELTATRO.CoreKit;

namespace TELTATRO.FlexSdkKit
{
    internal abstract class Strings : StringManager
    {
        public static string Get(int id, string s)
        {
            return StringManager.Get(typeof(Strings), id, s);
        }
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
