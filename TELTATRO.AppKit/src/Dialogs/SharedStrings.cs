/*
 * Holds fixed English captions as static read-only properties, each returning its literal text on
 * every read, so dialogs such as the properties dialog's buttons and title take their wording from
 * here.
 */
namespace TELTATRO.AppKit
{
	/// <summary>Texts that many dialogs, lists and commands show.</summary>
	public static class SharedStrings
	{
		public static string DefaultValue { get { return "(default)"; } }
		public static string AsIsCaption { get { return "(as is)"; } }
		public static string DialogOK { get { return "OK"; } }
		public static string DialogCancel { get { return "Cancel"; } }
		public static string DialogAbort { get { return "Abort"; } }
		public static string DialogYes { get { return "Yes"; } }
		public static string DialogCopy { get { return "Copy"; } }
		public static string DialogProperties { get { return "Properties"; } }
		public static string UserTemplates { get { return "User Templates"; } }
	}
}
