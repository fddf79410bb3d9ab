/*
 * Passes each lookup on to the matching StringManager method, adding typeof(Strings) to the id and
 * text s so that this kit's strings are kept under one type.
 */
using TELTATRO.CoreKit;

namespace Audio.WindowsMediaEncoderKit
{
	abstract class Strings : StringManager
	{
		public new static string Get(int id, string s) { return StringManager.Get(typeof(Strings), id, s); }
		public new static string Get(StringList langs, int id, string s) { return StringManager.Get(langs, typeof(Strings), id, s); }
		public new static string GetSL(int id, string s) { return StringManager.GetSL(typeof(Strings), id, s); }
	}
}
