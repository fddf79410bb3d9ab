/*
 * Writes a RIFF WAVE file incrementally. The constructor writes the whole header at once, with
 * four-space placeholders where the two size fields go. Each non-empty WriteData appends at the
 * end and rewrites both size fields from the running total, so the output stream must support
 * seeking.
 */
using System;
using System.IO;
using System.Text;
using System.Security.Permissions;

namespace Dalretro.Audio
{
    /// <summary>
    /// Writes WAVE (waveform audio format) data to the stream.
    /// </summary>
    [System.ComponentModel.Description("Writes WAVE (waveform audio format) data to the stream.")]
    [CLSCompliant(true)]
    public class WaveWriter : BinaryWriter
    {
        private byte[] _FormatHeader;
        private int waveDataSize;

        public WaveWriter(Stream output, byte[] formatHeader)
        : base(output, ASCIIEncoding.ASCII)
        {
            _FormatHeader       = formatHeader;
            MakeWaveHeader();
        }
        private void MakeWaveHeader()
        {
            WriteHeader();
            WriteFormat();
            WriteEndHeader();
        }
        private void WriteHeader()
        {
            string hdr          = "RIFF    WAVEfmt ";
            WriteString(hdr);
        }
        private void WriteFormat()
        {
            int formatSize      = _FormatHeader.Length;

            Write(formatSize);

            Write(_FormatHeader, 0, formatSize);
        }
        private void WriteEndHeader()
        {
            string hdr = "data    ";
            WriteString(hdr);
        }
        private void WriteString(string header)
        {
            byte[] array        = Encoding.ASCII.GetBytes(header);
            int length          = array.Length;
            Write(array, 0, length);
        }
        private void UpdateHeader(int dataSize)
        {
            int formatSize      = _FormatHeader.Length;
            // The 20 counts the bytes after offset 8 that are not format or data: WAVEfmt, the
            // format size field, the data id and the data size field. With a 16-byte format and
            // 1000 data bytes, 1036 goes at offset 4 and 1000 at offset 40.
            int totalSize       = dataSize + formatSize + 20;
            Seek(4, SeekOrigin.Begin);
            Write(totalSize);

            Seek(formatSize + 24, SeekOrigin.Begin);
            Write(dataSize);
        }
        public void WriteData(byte[] buffer)
        {
            int bufferSize      = buffer.Length;
            // Empty buffers leave the header untouched; a null buffer throws at buffer.Length.
            if (bufferSize <= 0)
                return;

            Seek(0, SeekOrigin.End);
            Write(buffer);
            waveDataSize += bufferSize;
            UpdateHeader(waveDataSize);
        }
    }
}
