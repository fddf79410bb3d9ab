using System;
using System.IO;
using System.Runtime.InteropServices;
using Dalretro.Audio;

namespace TELTATRO.SoundKit
{
    /// <summary>
    /// The "data" chunk: the PCM frames, and the sample edits on them. A selection of null, or one
    /// without ranges, stands for all frames; ranges include both ends.
    /// </summary>
    public class DataBlock : Block
    {
        byte[] mData;

        public DataBlock(int size)
        {
            mBlockID = "data";
            mData = new byte[size];
        }

        public byte[] Data
        {
            get { return mData; }
        }

        public override uint BlockSize
        {
            get { return (uint)mData.Length; }
        }

        /// <summary>
        /// Reads the chunk after its ID, and the pad byte that follows an odd size.
        /// </summary>
        public void Read(BinaryReader reader)
        {
            uint size = reader.ReadUInt32();
            mData = reader.ReadBytes((int)size);
            if ((size & 1) == 1 && reader.PeekChar() == 0)
                reader.ReadByte();
        }

        public uint Write(BinaryWriter writer)
        {
            writer.Write(EncodeChars(mBlockID));
            writer.Write(BlockSize);
            writer.Write(mData);
            if ((mData.Length & 1) == 1)
                writer.Write((byte)0);
            return 8 + BlockSize + (BlockSize & 1);
        }

        public void ReadFromDataBytes(byte[] data)
        {
            mData = data;
        }

        /// <summary>
        /// The sample as stored: 0..255 for 8 bits, signed for 16 bits, other widths scaled to 16
        /// bits. Channels count from 1.
        /// </summary>
        public int GetSampleValue(int frameIndex, int channel, FmtBlock fmt)
        {
            int bytes = fmt.BitsPerSample / 8;
            channel = Math.Max(1, Math.Min(fmt.Channels, channel));
            int offset = frameIndex * fmt.BlockAlign + (channel - 1) * bytes;
            if (bytes == 1)
                return mData[offset];
            return (int)Math.Round(GetSample(offset, bytes) * 32768);
        }

        public void AdjustVolume(Selection sel, int volumePercentage, FmtBlock fmt)
        {
            Scale(sel, fmt, volumePercentage / 100.0);
        }

        /// <summary>
        /// Scales each range so that its loudest sample reaches full scale.
        /// </summary>
        public void Normalize(Selection sel, FmtBlock fmt)
        {
            foreach (Range range in Ranges(sel))
            {
                Selection one = new Selection(range);
                double peak = Peak(one, fmt);
                if (peak > 0)
                    Scale(one, fmt, MaxSample(fmt) / peak);
            }
        }

        /// <summary>
        /// Compresses the level above threshold (in % of full scale) by ratio, following each
        /// channel's envelope (peaks at once, releasing over 100 ms), then normalizes, which lifts
        /// the quiet sections.
        /// </summary>
        public void ApplyDynamics(Selection sel, float ratio, int threshold, FmtBlock fmt)
        {
            int bytes = fmt.BitsPerSample / 8;
            double limit = threshold / 100.0, release = Math.Exp(-1.0 / (0.1 * fmt.SamplesPerSec));
            ratio = Math.Max(ratio, 1);
            foreach (Range range in Ranges(sel))
            {
                int start, end;
                Frames(range, fmt, out start, out end);
                for (int c = 0; c < fmt.Channels; c++)
                {
                    double envelope = 0;
                    for (int f = start; f < end; f++)
                    {
                        int offset = f * fmt.BlockAlign + c * bytes;
                        double x = GetSample(offset, bytes);
                        envelope = Math.Max(Math.Abs(x), envelope * release);
                        if (envelope > limit)
                            SetSample(offset, bytes, x * (limit + (envelope - limit) / ratio) / envelope);
                    }
                }
            }
            Normalize(sel, fmt);
        }

        public void InsertSilence(int startFrame, int numFrames, FmtBlock fmt)
        {
            byte[] silence = new byte[Math.Max(0, numFrames) * fmt.BlockAlign];
            if (fmt.BitsPerSample == 8)
            {
                for (int i = 0; i < silence.Length; i++)
                    silence[i] = 128;
            }
            InsertBytes(startFrame, silence, fmt);
        }

        /// <summary>
        /// A copy of the primary range's frames.
        /// </summary>
        public DataBlock ExtractSelection(Selection sel, FmtBlock fmt)
        {
            int start, end;
            Frames(sel == null ? null : sel.PrimaryRange, fmt, out start, out end);
            DataBlock block = new DataBlock((end - start) * fmt.BlockAlign);
            Array.Copy(mData, start * fmt.BlockAlign, block.mData, 0, block.mData.Length);
            return block;
        }

        public void DeleteFrames(Range range, FmtBlock fmt)
        {
            int start, end;
            Frames(range, fmt, out start, out end);
            byte[] data = new byte[mData.Length - (end - start) * fmt.BlockAlign];
            Array.Copy(mData, 0, data, 0, start * fmt.BlockAlign);
            Array.Copy(mData, end * fmt.BlockAlign, data, start * fmt.BlockAlign, data.Length - start * fmt.BlockAlign);
            mData = data;
        }

        /// <summary>
        /// Inserts the frames of soundFile. One in another format (a paste from another sound, a
        /// stereo recording) is first converted to this one's in place, so that its frames are the
        /// ones inserted, which the callers select and undo.
        /// </summary>
        public void InsertSoundFile(int startFrame, SoundFile soundFile, FmtBlock fmt)
        {
            WaveFile waveFile = soundFile.WaveFile;
            byte[] data = ConvertFrom(waveFile, fmt);
            if (data != waveFile.DataBlock.Data)
            {
                waveFile.FormatBlock.ReadFromFormatBytes(FormatBytes(fmt));
                waveFile.DataBlock.ReadFromDataBytes(data);
            }
            InsertBytes(startFrame, data, fmt);
        }

        /// <summary>
        /// Puts soundFile's frames in place of the primary range's.
        /// </summary>
        public void Replace(Selection sel, SoundFile soundFile, FmtBlock fmt)
        {
            int start, end;
            Range range = sel == null ? null : sel.PrimaryRange;
            Frames(range, fmt, out start, out end);
            if (end > start)
                DeleteFrames(new Range(start, end - 1), fmt);
            InsertSoundFile(start, soundFile, fmt);
        }

        #region Helpers
        static readonly Range[] sAll = new Range[] { null };

        static System.Collections.IEnumerable Ranges(Selection sel)
        {
            return sel == null || sel.PrimaryRange == null ? (System.Collections.IEnumerable)sAll : sel;
        }

        /// <summary>
        /// The range's frames as start and end (excluded), within the data; all frames for null.
        /// </summary>
        void Frames(Range range, FmtBlock fmt, out int start, out int end)
        {
            int frames = mData.Length / fmt.BlockAlign;
            start = range == null ? 0 : Math.Max(0, Math.Min(frames, range.NormalizedStart));
            end = range == null ? frames : Math.Max(start, Math.Min(frames, range.NormalizedEnd + 1));
        }

        void InsertBytes(int startFrame, byte[] bytes, FmtBlock fmt)
        {
            int at = Math.Max(0, Math.Min(mData.Length / fmt.BlockAlign, startFrame)) * fmt.BlockAlign;
            byte[] data = new byte[mData.Length + bytes.Length];
            Array.Copy(mData, 0, data, 0, at);
            Array.Copy(bytes, 0, data, at, bytes.Length);
            Array.Copy(mData, at, data, at + bytes.Length, mData.Length - at);
            mData = data;
        }

        static double MaxSample(FmtBlock fmt)
        {
            double full = 1L << (fmt.BitsPerSample - 1);
            return (full - 1) / full;
        }

        double Peak(Selection sel, FmtBlock fmt)
        {
            double peak = 0;
            ForEachSample(sel, fmt, delegate (int offset, int bytes) { peak = Math.Max(peak, Math.Abs(GetSample(offset, bytes))); });
            return peak;
        }

        void Scale(Selection sel, FmtBlock fmt, double factor)
        {
            ForEachSample(sel, fmt, delegate (int offset, int bytes) { SetSample(offset, bytes, GetSample(offset, bytes) * factor); });
        }

        void ForEachSample(Selection sel, FmtBlock fmt, Action<int, int> action)
        {
            int bytes = fmt.BitsPerSample / 8;
            foreach (Range range in Ranges(sel))
            {
                int start, end;
                Frames(range, fmt, out start, out end);
                for (int offset = start * fmt.BlockAlign; offset + bytes <= end * fmt.BlockAlign; offset += bytes)
                    action(offset, bytes);
            }
        }

        /// <summary>
        /// A sample as -1..1: 8-bit samples are unsigned, wider ones signed little-endian.
        /// </summary>
        double GetSample(int offset, int bytes)
        {
            if (bytes == 1)
                return (mData[offset] - 128) / 128.0;
            long full = 1L << (8 * bytes - 1), v = 0;
            for (int i = 0; i < bytes; i++)
                v |= (long)mData[offset + i] << (8 * i);
            return (v >= full ? v - 2 * full : v) / (double)full;
        }

        void SetSample(int offset, int bytes, double x)
        {
            long full = 1L << (8 * bytes - 1);
            long v = Math.Max(-full, Math.Min(full - 1, (long)Math.Round(x * full)));
            if (bytes == 1)
                v += 128;
            for (int i = 0; i < bytes; i++)
                mData[offset + i] = (byte)(v >> (8 * i));
        }

        /// <summary>
        /// The frames of waveFile in the format fmt, converted by the compression manager when the
        /// rate, channels or sample size differ (else its own data).
        /// </summary>
        static byte[] ConvertFrom(WaveFile waveFile, FmtBlock fmt)
        {
            FmtBlock from = waveFile.FormatBlock;
            byte[] data = waveFile.DataBlock.Data;
            if (from.SamplesPerSec == fmt.SamplesPerSec && from.Channels == fmt.Channels && from.BitsPerSample == fmt.BitsPerSample)
                return data;
            IntPtr src = FormatHandle(from), dst = FormatHandle(fmt);
            try
            {
                return AudioCompressionManager.Convert(src, dst, data, false);
            }
            finally
            {
                Marshal.FreeHGlobal(src);
                Marshal.FreeHGlobal(dst);
            }
        }

        static IntPtr FormatHandle(FmtBlock fmt)
        {
            byte[] bytes = FormatBytes(fmt);
            IntPtr handle = Marshal.AllocHGlobal(bytes.Length);
            Marshal.Copy(bytes, 0, handle, bytes.Length);
            return handle;
        }

        // The WAVEFORMATEX of the chunk (its bytes after ID and size).
        static byte[] FormatBytes(FmtBlock fmt)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                fmt.Write(new BinaryWriter(ms));
                byte[] bytes = ms.ToArray();
                byte[] format = new byte[bytes.Length - 8];
                Array.Copy(bytes, 8, format, 0, format.Length);
                return format;
            }
        }
        #endregion
    }
}
