/*
 * Forwards string lookups to StringManager's static helpers, passing typeof(S) as the owning type
 * together with the id, text and optional language list.
 */
namespace TELTATRO.MimicCompilerKit
{
    using System;
    using TELTATRO.CoreKit;
    internal abstract class S : StringManager
    {
        public static String Get(int id, String s)
        {
            return S.Get(typeof(S), id, s);
        }

        public static String Get(StringList langs, int id, String s)
        {
            return S.Get(langs, typeof(S), id, s);
        }

        public static String GetSL(int id, String s)
        {
            return S.GetSL(typeof(S), id, s);
        }
    }
}
