using System;
using System.Runtime.InteropServices;

namespace Dalretro.Audio
{
	/// <summary>
	/// The fixed part of a waveform-audio format (PCMWAVEFORMAT, 16 bytes), without cbSize and extra
	/// bytes.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	[CLSCompliant(true)]
	public struct WaveFormat
	{
		public short wFormatTag;
		public short nChannels;
		public int nSamplesPerSec;
		public int nAvgBytesPerSec;
		public short nBlockAlign;
		public short wBitsPerSample;
	}

	/// <summary>
	/// Format tags of the formats the library names.
	/// </summary>
	public static class WaveFormats
	{
		public const short WAVE_FORMAT_IMA_ADPCM = 0x11;
		public const short WAVE_FORMAT_MPEGLAYER3 = 0x55;
	}

	public enum WaveFormatTag
	{
		PCM = 1
	}
}
