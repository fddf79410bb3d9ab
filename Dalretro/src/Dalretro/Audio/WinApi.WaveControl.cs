using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Dalretro.Audio
{
	/// <summary>
	/// Waveform-audio input and output, MCI and the mixer structures (winmm), as the library calls them.
	/// </summary>
	internal partial class WinApi
	{
		#region Constants
		/// <summary>
		/// These are posted to the callback window given to waveOutOpen; PlayerWindow turns them
		/// into its Open, Close and Done events.
		/// </summary>
		public const int MM_WOM_OPEN = 0x3BB;
		public const int MM_WOM_CLOSE = 0x3BC;
		public const int MM_WOM_DONE = 0x3BD;
		#endregion

		#region struct
		/// <summary>
		/// From waveOutPrepareHeader to waveOutUnprepareHeader the driver uses this header and
		/// lpData, so neither may move or be freed. Unprepare only after MM_WOM_DONE.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		public struct WaveHdr
		{
			public IntPtr lpData;
			public int dwBufferLength;
			/// <summary>
			/// Filled on input only, with the bytes actually recorded into lpData.
			/// </summary>
			public int dwBytesRecorded;
			public IntPtr dwUser;
			public int dwFlags;
			public int dwLoops;
			public IntPtr lpNext;
			public IntPtr reserved;
		}

		/// <summary>
		/// wType takes TimeFormat's values (TIME_MS, TIME_SAMPLES, TIME_BYTES); the union reads as ms.
		/// </summary>
		[StructLayout(LayoutKind.Explicit, Size = 12)]
		public struct MmTime
		{
			[FieldOffset(0)] public TimeFormat wType;
			/// <summary>
			/// Holds milliseconds, samples or bytes, according to wType after the call; the driver
			/// may change wType when it cannot give the format asked for.
			/// </summary>
			[FieldOffset(4)] public int ms;
		}

		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
		public struct WaveOutCaps
		{
			public short wMid;
			public short wPid;
			public int vDriverVersion;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
			public string szPname;
			public int dwFormats;
			public short wChannels;
			public short wReserved1;
			public int dwSupport;
		}

		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
		public struct WaveInCaps
		{
			public short wMid;
			public short wPid;
			public int vDriverVersion;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
			public string szPname;
			public int dwFormats;
			public short wChannels;
			public short wReserved1;
		}

		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
		public struct MIXERCAPS
		{
			public short wMid;
			public short wPid;
			public int vDriverVersion;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
			public string szPname;
			public int fdwSupport;
			public int cDestinations;
		}

		/// <summary>
		/// The Target member's fields follow the line's own.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
		public struct MIXERLINE
		{
			public int cbStruct;
			public int dwDestination;
			public int dwSource;
			public int dwLineID;
			public int fdwLine;
			public IntPtr dwUser;
			public int dwComponentType;
			public int cChannels;
			public int cConnections;
			public int cControls;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
			public string szShortName;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
			public string szName;
			public int dwType;
			public int dwDeviceID;
			public short wMid;
			public short wPid;
			public int vDriverVersion;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
			public string szPname;
		}

		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
		public struct MIXERCONTROL
		{
			public int cbStruct;
			public int dwControlID;
			public int dwControlType;
			public int fdwControl;
			public int cMultipleItems;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
			public string szShortName;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
			public string szName;
			/// <summary>
			/// Six ints each, matching the native unions. Bounds starts with minimum and maximum,
			/// Metrics with the step count.
			/// </summary>
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
			public int[] Bounds;
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
			public int[] Metrics;
		}

		[StructLayout(LayoutKind.Sequential)]
		public struct MIXERLINECONTROLS
		{
			public int cbStruct;
			public int dwLineID;
			public int dwControl;
			public int cControls;
			public int cbmxctrl;
			/// <summary>
			/// Points at cControls MIXERCONTROL items of cbmxctrl bytes each.
			/// </summary>
			public IntPtr pamxctrl;
		}

		[StructLayout(LayoutKind.Sequential)]
		public struct MIXERCONTROLDETAILS
		{
			public int cbStruct;
			public int dwControlID;
			public int cChannels;
			public IntPtr item;
			public int cbDetails;
			/// <summary>
			/// Points at items of cbDetails bytes each: one per channel, and per item for
			/// multiple-item controls.
			/// </summary>
			public IntPtr paDetails;
		}

		[StructLayout(LayoutKind.Sequential)]
		public struct MIXERCONTROLDETAILS_SIGNED
		{
			public int lValue;
		}

		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
		public struct MIXERCONTROLDETAILS_LISTTEXT
		{
			public int dwParam1;
			public int dwParam2;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
			public string szName;
		}
		#endregion

		#region DLL import
		[DllImport("winmm.dll")]
		public static extern int waveOutGetNumDevs();
		[DllImport("winmm.dll", CharSet = CharSet.Ansi)]
		public static extern int waveOutGetDevCaps(int uDeviceID, ref WaveOutCaps pwoc, int cbwoc);
		/// <summary>
		/// hWaveOut receives the device handle that every later waveOut call takes.
		/// </summary>
		[DllImport("winmm.dll")]
		public static extern int waveOutOpen(ref int hWaveOut, uint uDeviceID, IntPtr lpFormat, IntPtr dwCallback, IntPtr dwInstance, int dwFlags);
		[DllImport("winmm.dll")]
		public static extern int waveOutPrepareHeader(int hWaveOut, ref WaveHdr lpWaveOutHdr, int uSize);
		[DllImport("winmm.dll")]
		public static extern int waveOutUnprepareHeader(int hWaveOut, ref WaveHdr lpWaveOutHdr, int uSize);
		[DllImport("winmm.dll")]
		public static extern int waveOutWrite(int hWaveOut, ref WaveHdr lpWaveOutHdr, int uSize);
		/// <summary>
		/// Stops playback and returns every queued buffer with MM_WOM_DONE, after which the buffers
		/// can be unprepared.
		/// </summary>
		[DllImport("winmm.dll")]
		public static extern int waveOutReset(int hWaveOut);
		[DllImport("winmm.dll")]
		public static extern int waveOutClose(int hWaveOut);
		[DllImport("winmm.dll")]
		public static extern int waveOutPause(int hWaveOut);
		[DllImport("winmm.dll")]
		public static extern int waveOutRestart(int hWaveOut);
		/// <summary>
		/// uSize is the MmTime size, 12 bytes.
		/// </summary>
		[DllImport("winmm.dll")]
		public static extern int waveOutGetPosition(int hWaveOut, ref MmTime lpInfo, int uSize);

		[DllImport("winmm.dll")]
		public static extern int waveInGetNumDevs();
		[DllImport("winmm.dll", CharSet = CharSet.Ansi)]
		public static extern int waveInGetDevCaps(int uDeviceID, ref WaveInCaps pwic, int cbwic);
		[DllImport("winmm.dll")]
		public static extern int waveInOpen(ref int hWaveIn, uint uDeviceID, IntPtr lpFormat, IntPtr dwCallback, IntPtr dwInstance, int dwFlags);
		[DllImport("winmm.dll")]
		public static extern int waveInPrepareHeader(int hWaveIn, ref WaveHdr lpWaveInHdr, int uSize);
		[DllImport("winmm.dll")]
		public static extern int waveInUnprepareHeader(int hWaveIn, ref WaveHdr lpWaveInHdr, int uSize);
		[DllImport("winmm.dll")]
		public static extern int waveInAddBuffer(int hWaveIn, ref WaveHdr lpWaveInHdr, int uSize);
		[DllImport("winmm.dll")]
		public static extern int waveInStart(int hWaveIn);
		[DllImport("winmm.dll")]
		public static extern int waveInStop(int hWaveIn);
		[DllImport("winmm.dll")]
		public static extern int waveInReset(int hWaveIn);
		[DllImport("winmm.dll")]
		public static extern int waveInClose(int hWaveIn);
		[DllImport("winmm.dll")]
		public static extern int waveInGetPosition(int hWaveIn, ref MmTime lpInfo, int uSize);
		/// <summary>
		/// cchErrorText is the StringBuilder capacity in characters.
		/// </summary>
		[DllImport("winmm.dll")]
		public static extern int waveInGetErrorText(int errvalue, StringBuilder lpErrorText, int cchErrorText);

		/// <summary>
		/// Returns 0 on success; otherwise an MCI error code that mciGetErrorString turns into
		/// text.
		/// </summary>
		[DllImport("winmm.dll")]
		public static extern int mciSendString(string lpstrCommand, StringBuilder lpstrReturnString, int uReturnLength, int hwndCallback);
		[DllImport("winmm.dll")]
		public static extern bool mciGetErrorString(int fdwError, StringBuilder lpszErrorText, int cchErrorText);
		#endregion
	}
}
