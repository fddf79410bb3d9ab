/*
 * Forwards string lookups, by numeric id and caller-supplied text, to StringManager and scopes
 * each one to the MessageStrings type, so the console application's messages resolve against this
 * type.
 */
using System;
using B3.CoreKit;
namespace Console.MimicConsoleCompiler
{
	/// <summary>
	/// Base localized string resource container for <see cref="MimicCompilerConsoleApplication"/>.
	/// </summary>
	abstract class MessageStrings : StringManager
	{
		#region Access

		public static new string Get( Int32 id, string s )
		{
			return StringManager.Get( typeof( MessageStrings ), id, s );
		}
		/// <summary>
		/// This overload also passes a language list to the lookup.
		/// </summary>
		public static new string Get( StringList langs, Int32 id, string s )
		{
			return StringManager.Get( langs, typeof( MessageStrings ), id, s );
		}
		public static new string GetSL( Int32 id, string s )
		{
			return StringManager.GetSL( typeof( MessageStrings ), id, s );
		}


		#endregion Access

		#region Construction
		#endregion Construction
	}
}
