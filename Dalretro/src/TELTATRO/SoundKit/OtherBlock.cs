using System;
using System.IO;

namespace TELTATRO.SoundKit
{
	/// <summary>
	/// A miscellaneous Block or chunk within a wav file
	/// </summary>
	public class OtherBlock : Block
	{
		private	byte[]	mData; // the data in this block

		/// <summary>
		/// create a new block that only knows its id
		/// </summary>
		/// <param name="blockID"></param>
		public OtherBlock ( string blockID )
		{
			mBlockID = blockID;
		}
		/// <summary>
		/// create a new block with the given id, size and other data
		/// </summary>
		/// <param name="blockID"></param>
		/// <param name="blockSize"></param>
		/// <param name="data"></param>
		public OtherBlock ( string blockID, uint blockSize, byte[] data )
		{
			mBlockID	= blockID;
			mBlockSize	= blockSize;
			mData		= data;
		}
		/// <summary>
		/// return a copy of this block
		/// </summary>
		public OtherBlock Clone()
		{
			// The data array is copied so the clone and the original can be edited independently;
			// this throws when the block was built with only an ID and has no data.
			return new OtherBlock ( mBlockID, mBlockSize, (byte[])mData.Clone() );
		}
		/// <summary>
		/// Read a block from the file and update this object from its contents
		/// </summary>
		/// <param name="binRead">An open binary reader on the file</param>
		public void Read ( BinaryReader binRead )
		{
			// Read expects the four ID characters to have been consumed already, so the stream
			// must sit on the size field.
			mBlockSize	= binRead.ReadUInt32 ();
			// The cast to int turns sizes above int.MaxValue negative, and ReadBytes throws on a
			// negative count. A short read at end of stream returns fewer bytes than mBlockSize.
			mData		= binRead.ReadBytes ( (int) mBlockSize );
		}
		/// <summary>
		/// Write a block to the file
		/// </summary>
		/// <param name="binWriter">The binary writer to use to write</param>
		/// <returns>The size of the item written</returns>
		public uint Write ( BinaryWriter binWriter )
		{
			// The ID is written as ASCII with no padding; an ID that is not 4 characters shifts
			// every following field.
			binWriter.Write ( EncodeChars ( mBlockID ) );
			binWriter.Write ( mBlockSize );
			binWriter.Write ( mData );
			// The result is ID length plus 4 plus size, so a 4-character ID with 10 data bytes
			// gives 18. The size written is mBlockSize, not the data length, so the two must agree
			// for the file to stay consistent.
			return Convert.ToUInt32 ( mBlockID.Length )+4+mBlockSize;
		}
	} //class
} //namespace

//end of OtherBlock.cs
