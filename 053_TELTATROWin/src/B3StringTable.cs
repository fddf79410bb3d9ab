using TELTATRO.CoreKit;

namespace TELTATRO.Win
{
	/// <summary>
	/// Looks up interface strings by id under this type; s is the text used when the id has no
	/// entry.
	/// </summary>
	public abstract class B3StringTable : StringManager
	{
		public static string Get(int id, string s)
		{
			return Get(typeof(B3StringTable), id, s);
		}
	}
}
