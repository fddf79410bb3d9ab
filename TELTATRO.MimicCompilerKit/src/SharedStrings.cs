/*
 * Holds shared user-facing text as format strings.
 */
namespace TELTATRO.MimicCompilerKit
{
	public abstract class SharedStrings
	{
		#region === self ===
		/// <summary>
		/// {0} receives the output type and {1} the redistributables page link.
		/// </summary>
		public static string MP3CodecNeeded { get { return "Sound effect skipped: An MP3 codec is needed to transcode sound file for {0} output. Visit TorbeTra's redistributables page for suggested codecs: {1}"; } }
		#endregion
	} 
}
