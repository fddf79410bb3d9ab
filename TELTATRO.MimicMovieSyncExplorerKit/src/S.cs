/*
 * Supplies localized strings: each Get variant passes typeof(S) to StringManager, so lookups are
 * scoped to this kit, while _ returns text unchanged.
 */
using TELTATRO.CoreKit;

namespace TELTATRO.MimicMovieSyncExplorerKit
{
  abstract class S : StringManager
  {
    public static string Get(int id, string s) { return StringManager.Get(typeof(S), id, s); }
    public static string Get(StringList langs, int id, string s) { return StringManager.Get(langs, typeof(S), id, s); }
    public static string GetSL(int id, string s) { return StringManager.GetSL(typeof(S), id, s); }
    public static string _(string s) { return s; } // a text without a number: nothing to look up
  }
}
