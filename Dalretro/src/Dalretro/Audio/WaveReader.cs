/*
 * Parses RIFF WAVE data from a seekable stream. ReadFormat returns the format chunk copied into
 * unmanaged memory, ReadData returns the data chunk bytes, and GetDurationInMS combines the
 * format's average byte rate with the data chunk size. Each of these seeks back to the start
 * first, so they can be called in any order, and every pointer from ReadFormat must be released
 * with Marshal.FreeHGlobal. MakeMP3 takes data whose format tag is MPEG Layer-3, prefixes it with
 * a four-byte header built from lookup tables and writes both to another stream.
 */
using System;
using System.Runtime.InteropServices;
using System.IO;
using System.Text;
using System.Collections;

namespace Dalretro.Audio
{
    /// <summary>
    /// Reads WAVE (waveform audio format) data from the stream.
    /// </summary>
    
    public class WaveReader : BinaryReader
    {
        /// <summary>
        /// Converts the PCM wave to MP3 wave and writes to the stream.
        /// </summary>
        /// <param name="stream">The System.IO.Stream to write the converted data.</param>
        public void MakeMP3(Stream stream)
        {
            // Reading the data before the format is harmless because ReadFormat seeks back to the
            // start on its own.
            byte[] data = this.ReadData();
            WaveFormat Format;
            IntPtr handle = IntPtr.Zero;
            try
            {
                handle = this.ReadFormat();
                Format = AudioCompressionManager.GetWaveFormat(handle);
            }
            finally
            {
                if (handle != IntPtr.Zero)
                    Marshal.FreeHGlobal(handle);
            }
            if (Format.wFormatTag != WaveFormats.WAVE_FORMAT_MPEGLAYER3)
                throw new AudioException(TELTATRO.SoundKit.S.Get(3, "Data format is not 'MPEG Layer-3'"));

            Hashtable SamplingRates = new Hashtable();
            SamplingRates.Add(44100, 0);
            SamplingRates.Add(48000, 4);
            SamplingRates.Add(32000, 8);

            Hashtable SamplingRatesV2 = new Hashtable();
            SamplingRatesV2.Add(22050, 0);
            SamplingRatesV2.Add(24000, 4);
            SamplingRatesV2.Add(16000, 8);

            Hashtable SamplingRatesV25 = new Hashtable();
            SamplingRatesV25.Add(11025, 0);
            SamplingRatesV25.Add(12000, 4);
            SamplingRatesV25.Add(8000, 8);

            Hashtable MPEG1BitRates = new Hashtable();
            MPEG1BitRates.Add(8, 16);
            MPEG1BitRates.Add(16, 32);
            MPEG1BitRates.Add(24, 48);
            MPEG1BitRates.Add(32, 64);
            MPEG1BitRates.Add(40, 80);
            MPEG1BitRates.Add(48, 96);
            MPEG1BitRates.Add(56, 112);
            MPEG1BitRates.Add(64, 128);
            MPEG1BitRates.Add(80, 144);
            MPEG1BitRates.Add(96, 160);
            MPEG1BitRates.Add(112, 176);
            MPEG1BitRates.Add(128, 192);
            MPEG1BitRates.Add(144, 208);
            MPEG1BitRates.Add(160, 224);

            Hashtable MPEG2BitRates = new Hashtable();
            MPEG2BitRates.Add(32, 16);
            MPEG2BitRates.Add(40, 32);
            MPEG2BitRates.Add(48, 48);
            MPEG2BitRates.Add(56, 64);
            MPEG2BitRates.Add(64, 80);
            MPEG2BitRates.Add(80, 96);
            MPEG2BitRates.Add(96, 112);
            MPEG2BitRates.Add(112, 128);
            MPEG2BitRates.Add(128, 144);
            MPEG2BitRates.Add(160, 160);
            MPEG2BitRates.Add(192, 176);
            MPEG2BitRates.Add(224, 192);
            MPEG2BitRates.Add(256, 208);
            MPEG2BitRates.Add(320, 224);
            try
            {
                byte[] head = new byte[4];
                head[0] = 0xFF;
                byte bitRate = 2;
                // Integer division truncates: 16000 bytes per second gives 128, and the result
                // must match a table key exactly.
                int kbps = Format.nAvgBytesPerSec * 8 / 1000;
                try
                {
                    // A key missing from a Hashtable yields null, and unboxing that null to int
                    // throws, which sends control to the fallback below. Example: 22050 Hz at 128
                    // kbps gives flag 2 + 0 + 192 = 194 with head[1] 0xF3.
                    byte flag = (byte)(bitRate + (int)(SamplingRatesV2.ContainsKey(Format.nSamplesPerSec) ? SamplingRatesV2[Format.nSamplesPerSec] : SamplingRatesV25[Format.nSamplesPerSec]) + (int)MPEG1BitRates[kbps]);

                    head[1] = 0xF3;
                    head[2] = flag;
                }
                catch
                {
                    // Fallback: 44100 Hz at 128 kbps gives 2 + 0 + 144 = 146 with head[1] 0xFB. If
                    // this lookup misses too, the outer catch turns the failure into an
                    // AudioException, as it does for stream write errors.
                    byte flag = (byte)(bitRate + (int)SamplingRates[Format.nSamplesPerSec] + (int)MPEG2BitRates[kbps]);

                    head[1] = 0xFB;
                    head[2] = flag;
                }

                // Mono input puts 0xC0 in the last byte; any other channel count leaves it 0.
                head[3] = (byte)(Format.nChannels == 1 ? 0xC0 : 0x00);

                BinaryWriter binaryWriter = new BinaryWriter(stream);
                binaryWriter.Write(head);
                binaryWriter.Write(data);
            }
            catch
            {
                throw new AudioException(TELTATRO.SoundKit.S.Get(4, "Conversion was not successful"));
            }
        }
        public WaveReader(Stream input)
        : base(input, ASCIIEncoding.ASCII)
        { }
        private bool ReadString(string header)
        {
            byte[] hdr = Encoding.ASCII.GetBytes(header);
            int size = hdr.Length;
            byte[] result = new byte[size];
            // A short read near the end of the stream leaves unfilled bytes in result, so the
            // comparison fails instead of throwing.
            this.Read(result, 0, size);
            return EqualArrays(hdr, result);
        }
        static private bool EqualArrays(byte[] hdr, byte[] result)
        {
            int hdrLength = hdr.Length;
            if (hdrLength != result.Length)
                return false;
            for (int i = 0; i < hdrLength; i++)
            {
                if (hdr[i] != result[i])
                    return false;
            }
            return true;
        }
        /// <summary>
        /// Reads data format.
        /// </summary>
        /// <returns>Handle of data format.</returns>
        /// <remarks>WARNING: You are must free the buffer in the caller.</remarks>
        public IntPtr ReadFormat()
        {
            BaseStream.Seek(0, SeekOrigin.Begin);

            if (ReadString("RIFF"))
            {
                // Skips the four-byte RIFF size field; the tag and the fmt chunk id are then
                // expected as one contiguous eight-byte run.
                this.ReadBytes(4);
                if (ReadString("WAVEfmt "))
                {
                    int formatSize = ReadInt32();
                    // Rejects a negative size or one larger than what is left in the stream,
                    // before any buffer is allocated.
                    if (formatSize < 0 || formatSize > BaseStream.Length - BaseStream.Position)
                        throw new WaveReaderException(TELTATRO.SoundKit.S.Get(7, "Invalid format"));
                    byte[] formatBuffer = new byte[formatSize];
                    this.Read(formatBuffer, 0, formatSize);
                    // The unmanaged copy outlives this call; the caller owns it.
                    IntPtr pFormat = Marshal.AllocHGlobal(formatSize);
                    Marshal.Copy(formatBuffer, 0, pFormat, formatSize);

                    return pFormat;
                }
                else
                    throw new WaveReaderException(TELTATRO.SoundKit.S.Get(7, "Invalid format"));
            }
            else
                throw new WaveReaderException(TELTATRO.SoundKit.S.Get(6, "Invalid header"));
        }
        public int GetDurationInMS()
        {
            IntPtr pFormat = IntPtr.Zero;
            try
            {
                pFormat = this.ReadFormat();
                WaveFormat fmt = AudioCompressionManager.GetWaveFormat(pFormat);
                int lengthBytes = this.ReadDataSize();
                int durationMS = lengthBytes * 1000 / fmt.nAvgBytesPerSec;

                // Multiplying as long avoids int overflow: 3,000,000 bytes times 1000 exceeds the
                // int range. At 176400 bytes per second, 1,764,000 bytes gives 10000 ms. A zero
                // nAvgBytesPerSec throws DivideByZeroException.
                long durationMSLong     = lengthBytes * 1000L / fmt.nAvgBytesPerSec;
                durationMS                              = (int)durationMSLong;

                return durationMS;
            }
            finally
            {
                if (pFormat != IntPtr.Zero)
                    Marshal.FreeHGlobal(pFormat);
            }
        }
        private int ReadDataSize()
        {
            // Scanning starts at offset 0, so the first four bytes anywhere in the stream that
            // spell the data id are taken as the chunk header. The reader is left just after the
            // size field, at the first data byte.
            BaseStream.Seek(0, SeekOrigin.Begin);
            string header = "data";
            byte[] hdr = Encoding.ASCII.GetBytes(header);
            int size = hdr.Length;
            byte[] result = new byte[size];
            if (SeekChunk(hdr, size, result))
            {
                return this.ReadInt32();
            }
            return -1;
        }
        /// <summary>
        /// Reads data.
        /// </summary>
        /// <returns>Handle of data.</returns>
        public byte[] ReadData()
        {
            int dataLen = ReadDataSize();
            if (dataLen < 0)
                throw new WaveReaderException(TELTATRO.SoundKit.S.Get(5, "Can not find data"));

            long remaining = BaseStream.Length - BaseStream.Position;
            // A size field larger than the remaining bytes is clamped, so a truncated file yields
            // only the bytes actually present.
            if (dataLen > remaining)
                dataLen = (int)remaining;

            byte[] buff = new byte[dataLen];
            this.Read(buff, 0, dataLen);

            return buff;
        }
        private bool SeekChunk(byte[] hdr, int len, byte[] result)
        {
            // result works as a sliding window: each pass shifts it left by one and appends the
            // next byte, until the last four bytes read equal hdr.
            while (!EqualArrays(result, hdr))
            {
                for (int j = 0; j < len - 1; j++)
                    result[j] = result[j + 1];
                try
                {
                    result[len - 1] = this.ReadByte();
                }
                catch (EndOfStreamException)
                {
                    // Running out of stream ends the search without a match; ReadDataSize then
                    // returns -1.
                    return false;
                }
            };
            return true;
        }
    }
}
