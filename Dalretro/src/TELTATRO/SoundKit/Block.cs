using System.IO;
using System.Text;
using System.Resources;
using System.Windows.Forms;

namespace TELTATRO.SoundKit
{
	/// <summary>
	/// base type for a block of chunk; name-length-data
	/// </summary>
	public abstract class Block
	{
		/// <summary>
		/// Never assigned in the code shown; subclasses set it if they need the owning file.
		/// </summary>
		protected WaveFile	mWaveFile;		// the current WaveFile in memory
		protected	string	mBlockID;			// the 4-character block ID
		/// <summary>
		/// Excludes the 4-byte ID and the 4-byte size field, so a block with 10 data bytes occupies
		/// 18 bytes in the file.
		/// </summary>
		protected uint			mBlockSize;		// the length of the block minus the 8 bytes for ID and size

		/// <summary>
		/// the 4-character block ID
		/// </summary>
		public string BlockID
		{
			get { return mBlockID; }
		}
		/// <summary>
		/// the length of the block minus the 8 bytes for ID and size
		/// </summary>
		public virtual uint BlockSize
		{
			get{ return mBlockSize; }
		}
		/// <summary>
		/// Subclasses set the ID and size themselves; this constructor leaves both at their
		/// defaults.
		/// </summary>
		public Block() {}

		public static string GetNext4Chars(BinaryReader reader)
		{
			byte[]  data = new byte[4];
			// The return value of Read is ignored, so at end of stream the missing bytes stay zero
			// and the ID is still four characters long.
			reader.Read(data, 0, data.Length);
			return Encoding.ASCII.GetString(data, 0, data.Length);
		}

	public static byte[] EncodeChars(string str)
	{
		// This array is replaced on the next line; the result length comes from GetBytes, one byte
		// per character for ASCII.
		byte[]  output = new byte[str.Length];

		output = Encoding.ASCII.GetBytes (str);
		return (output);
	}
} //class
} //namespace

//end of Block.cs
