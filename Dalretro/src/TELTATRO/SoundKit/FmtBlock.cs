using System;
using System.IO;

namespace TELTATRO.SoundKit
{
    /// <summary>
    /// The "fmt " chunk: the fixed format fields and the extra bytes (cbSize and what follows) as
    /// they came.
    /// </summary>
    public class FmtBlock : Block
    {
        ushort mFmtTag;
        ushort mChannels;
        uint mSamplesPerSec;
        uint mAverageBytesPerSec;
        ushort mBlockAlign;
        ushort mBitsPerSample;
        byte[] mExtra = new byte[0];

        public FmtBlock()
        {
            mBlockID = "fmt ";
            mBlockSize = 16;
        }

        public ushort FmtTag { get { return mFmtTag; } }
        public ushort Channels { get { return mChannels; } }
        public uint SamplesPerSec { get { return mSamplesPerSec; } }
        public uint AverageBytesPerSec { get { return mAverageBytesPerSec; } }
        public ushort BlockAlign { get { return mBlockAlign; } }
        public ushort BitsPerSample { get { return mBitsPerSample; } }

        public FmtBlock Clone()
        {
            FmtBlock clone = (FmtBlock)MemberwiseClone();
            clone.mExtra = (byte[])mExtra.Clone();
            return clone;
        }

        /// <summary>
        /// Reads the chunk after its ID: the size, then exactly that many bytes.
        /// </summary>
        public void Read(BinaryReader reader)
        {
            uint size = reader.ReadUInt32();
            ReadFromFormatBytes(reader.ReadBytes((int)size));
        }

        /// <summary>
        /// Takes a WAVEFORMATEX (16 bytes, or more with cbSize and extra bytes).
        /// </summary>
        public void ReadFromFormatBytes(byte[] bytes)
        {
            mFmtTag = BitConverter.ToUInt16(bytes, 0);
            mChannels = BitConverter.ToUInt16(bytes, 2);
            mSamplesPerSec = BitConverter.ToUInt32(bytes, 4);
            mAverageBytesPerSec = BitConverter.ToUInt32(bytes, 8);
            mBlockAlign = BitConverter.ToUInt16(bytes, 12);
            mBitsPerSample = BitConverter.ToUInt16(bytes, 14);
            mExtra = new byte[bytes.Length - 16];
            Array.Copy(bytes, 16, mExtra, 0, mExtra.Length);
            mBlockSize = (uint)bytes.Length;
        }

        public uint Write(BinaryWriter writer)
        {
            writer.Write(EncodeChars(mBlockID));
            writer.Write(mBlockSize);
            writer.Write(mFmtTag);
            writer.Write(mChannels);
            writer.Write(mSamplesPerSec);
            writer.Write(mAverageBytesPerSec);
            writer.Write(mBlockAlign);
            writer.Write(mBitsPerSample);
            writer.Write(mExtra);
            return 8 + mBlockSize;
        }
    }
}
