using System;
using System.Runtime.InteropServices;

namespace Dalretro.Audio
{
	/// <summary>
	/// The Audio Compression Manager (msacm32) and the kernel32 copy, as the library calls them.
	/// </summary>
	internal partial class WinApi
	{
		#region Constants
		/// <summary>
		/// This is the acmMetrics index for the largest format structure any installed driver uses;
		/// size format buffers (pwfx, cbwfx) by it.
		/// </summary>
		public const int ACM_METRIC_MAX_SIZE_FORMAT = 50;
		public const int ACM_FORMATDETAILSF_FORMAT = 0x1;
		public const int ACM_FORMATTAGDETAILSF_FORMATTAG = 0x1;
		/// <summary>
		/// The ENUMF flags limit acmFormatEnum to formats matching the same field of the format at
		/// pafd.pwfx. CONVERT keeps only formats that one converts to.
		/// </summary>
		public const int ACM_FORMATENUMF_WFORMATTAG = 0x10000;
		public const int ACM_FORMATENUMF_NCHANNELS = 0x20000;
		public const int ACM_FORMATENUMF_NSAMPLESPERSEC = 0x40000;
		public const int ACM_FORMATENUMF_WBITSPERSAMPLE = 0x80000;
		public const int ACM_FORMATENUMF_CONVERT = 0x100000;
		public const int ACM_FORMATSUGGESTF_WFORMATTAG = 0x10000;
		public const int ACM_STREAMOPENF_NONREALTIME = 0x4;
		/// <summary>
		/// With this flag acmStreamSize takes a source byte count and returns the destination bytes
		/// it needs.
		/// </summary>
		public const int ACM_STREAMSIZEF_SOURCE = 0x0;
		/// <summary>
		/// BLOCKALIGN converts whole blocks only. The remainder is cbSrcLength minus
		/// cbSrcLengthUsed and must be passed again. START and END mark a stream's first and last
		/// call.
		/// </summary>
		public const int ACM_STREAMCONVERTF_BLOCKALIGN = 0x4;
		public const int ACM_STREAMCONVERTF_START = 0x10;
		public const int ACM_STREAMCONVERTF_END = 0x20;
		/// <summary>
		/// The driver sets this in AcmStreamHeader.fdwStatus once it has converted that header.
		/// </summary>
		public const int ACMSTREAMHEADER_STATUSF_DONE = 0x10000;
		#endregion

		#region struct
		/// <summary>
		/// Mirrors WAVEFORMATEX field for field; cbSize counts the format-specific bytes after the
		/// last field.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		public struct WaveFormatEx
		{
			public short wFormatTag;
			public short nChannels;
			public int nSamplesPerSec;
			public int nAvgBytesPerSec;
			public short nBlockAlign;
			public short wBitsPerSample;
			public short cbSize;
		}

		/// <summary>
		/// cbStruct must hold the struct size before acmStreamPrepareHeader. Between prepare and
		/// unprepare, the header and the pbSrc and pbDst buffers must stay at the same address.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		public unsafe struct AcmStreamHeader
		{
			public int cbStruct;
			public int fdwStatus;
			public IntPtr dwUser;
			public IntPtr pbSrc;
			public int cbSrcLength;
			/// <summary>
			/// acmStreamConvert sets this to the source bytes it consumed; cbDstLengthUsed gives
			/// the bytes it wrote.
			/// </summary>
			public int cbSrcLengthUsed;
			public IntPtr dwSrcUser;
			public IntPtr pbDst;
			public int cbDstLength;
			public int cbDstLengthUsed;
			public IntPtr dwDstUser;
			public fixed int dwReservedDriver[15];
		}

		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
		public struct AcmFormatDetails
		{
			public int cbStruct;
			public int dwFormatIndex;
			public int dwFormatTag;
			public int fdwSupport;
			public IntPtr pwfx;
			public int cbwfx;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
			public string szFormat;

			/// <summary>
			/// FormatHandle gets the pwfx pointer itself, not the format bytes, so it refers to the
			/// caller's buffer. cbwfx is not carried over.
			/// </summary>
			public FormatDetails GetFormatDetails(int driver)
			{
				FormatDetails fd = new FormatDetails();
				fd.FormatIndex = dwFormatIndex;
				fd.FormatTag = dwFormatTag;
				fd.Support = fdwSupport;
				fd.FormatHandle = pwfx;
				fd.FormatName = szFormat;
				fd.Driver = driver;
				return fd;
			}
		}

		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
		public struct AcmFormatTagDetails
		{
			public int cbStruct;
			public int dwFormatTagIndex;
			public int dwFormatTag;
			public int cbFormatSize;
			public int fdwSupport;
			public int cStandardFormats;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 48)]
			public string szFormatTag;

			public FormatTagDetails GetFormatTagDetails(int driver)
			{
				FormatTagDetails ftd = new FormatTagDetails();
				ftd.FormatTag = dwFormatTag;
				ftd.FormatTagName = szFormatTag;
				return ftd;
			}
		}

		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
		public struct AcmDriverDetails
		{
			public int cbStruct;
			public int fccType;
			public int fccComp;
			public short wMid;
			public short wPid;
			public int vdwACM;
			public int vdwDriver;
			public int fdwSupport;
			public int cFormatTags;
			public int cFilterTags;
			public IntPtr hicon;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
			public string szShortName;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
			public string szLongName;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)]
			public string szCopyright;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
			public string szLicensing;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 512)]
			public string szFeatures;

			public DriverDetails GetDriverDetails(int driver)
			{
				DriverDetails dd = new DriverDetails();
				// Example for the version split below: vdwDriver 0x0302000A gives "3.02.10".
				dd.Acm = vdwACM;
				// Major.minor.build, as DriverDetails.Acm describes the version number.
				dd.DriverVersion = String.Format("{0}.{1:00}.{2}", (vdwDriver >> 24) & 0xFF, (vdwDriver >> 16) & 0xFF, vdwDriver & 0xFFFF);
				dd.Support = fdwSupport;
				dd.FormatTags = cFormatTags;
				dd.FilterTags = cFilterTags;
				dd.Icon = (int)hicon;
				dd.ShortName = szShortName;
				dd.LongName = szLongName;
				dd.Copyright = szCopyright;
				dd.Licensing = szLicensing;
				dd.Features = szFeatures;
				dd.Driver = driver;
				return dd;
			}
		}

		/// <summary>
		/// The field order and the inline ANSI strings of 48 and 128 chars must match
		/// ACMFORMATCHOOSE. pwfx and cbwfx describe the buffer that receives the chosen format.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
		public struct AcmFormatChoose
		{
			public int cbStruct;
			public int fdwStyle;
			public IntPtr hwndOwner;
			public IntPtr pwfx;
			public int cbwfx;
			public IntPtr pszTitle;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 48)]
			public string szFormatTag;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
			public string szFormat;
			public IntPtr pszName;
			public int cchName;
			public int fdwEnum;
			public IntPtr pwfxEnum;
			public IntPtr hInstance;
			public IntPtr pszTemplateName;
			public IntPtr lCustData;
			public IntPtr pfnHook;
		}
		#endregion

		#region Callbacks
		/// <summary>
		/// Returning false stops the enumeration. The underscore variants take a GCHandle as
		/// dwInstance so a managed object reaches the callback; the native side sees only a
		/// pointer-sized value.
		/// </summary>
		public delegate bool acmDriverEnumCallback(int hadid, IntPtr dwInstance, int fdwSupport);
		public delegate bool _acmDriverEnumCallback(int hadid, GCHandle dwInstance, int fdwSupport);
		/// <summary>
		/// The struct behind paftd, and pafd below, is valid only during the callback; copy out
		/// what is needed.
		/// </summary>
		public delegate bool acmFormatTagEnumCallback(int hadid, ref AcmFormatTagDetails paftd, IntPtr dwInstance, int fdwSupport);
		public delegate bool _acmFormatTagEnumCallback(int hadid, ref AcmFormatTagDetails paftd, GCHandle dwInstance, int fdwSupport);
		public delegate bool acmFormatEnumCallback(int hadid, ref AcmFormatDetails pafd, IntPtr dwInstance, int fdwSupport);
		public delegate bool _acmFormatEnumCallback(int hadid, ref AcmFormatDetails pafd, GCHandle dwInstance, int fdwSupport);
		#endregion

		#region DLL import
		[DllImport("msacm32.dll")]
		public static extern int acmMetrics(int hao, int uMetric, ref int pMetric);
		[DllImport("msacm32.dll")]
		public static extern int acmDriverEnum(acmDriverEnumCallback fnCallback, IntPtr dwInstance, int fdwEnum);
		[DllImport("msacm32.dll")]
		public static extern int acmDriverEnum(_acmDriverEnumCallback fnCallback, GCHandle dwInstance, int fdwEnum);
		[DllImport("msacm32.dll", CharSet = CharSet.Ansi)]
		public static extern int acmDriverDetails(int hadid, ref AcmDriverDetails padd, int fdwDetails);
		[DllImport("msacm32.dll", CharSet = CharSet.Ansi)]
		public static extern int acmFormatTagEnum(int had, ref AcmFormatTagDetails paftd, acmFormatTagEnumCallback fnCallback, IntPtr dwInstance, int fdwEnum);
		[DllImport("msacm32.dll", CharSet = CharSet.Ansi)]
		public static extern int acmFormatTagEnum(int had, ref AcmFormatTagDetails paftd, _acmFormatTagEnumCallback fnCallback, GCHandle dwInstance, int fdwEnum);
		[DllImport("msacm32.dll", CharSet = CharSet.Ansi)]
		public static extern int acmFormatTagDetails(int had, ref AcmFormatTagDetails paftd, int fdwDetails);
		[DllImport("msacm32.dll", CharSet = CharSet.Ansi)]
		public static extern int acmFormatEnum(int had, ref AcmFormatDetails pafd, acmFormatEnumCallback fnCallback, IntPtr dwInstance, int fdwEnum);
		[DllImport("msacm32.dll", CharSet = CharSet.Ansi)]
		public static extern int acmFormatEnum(int had, ref AcmFormatDetails pafd, _acmFormatEnumCallback fnCallback, GCHandle dwInstance, int fdwEnum);
		[DllImport("msacm32.dll", CharSet = CharSet.Ansi)]
		public static extern int acmFormatDetails(int had, ref AcmFormatDetails pafd, int fdwDetails);
		[DllImport("msacm32.dll")]
		public static extern int acmFormatSuggest(IntPtr had, IntPtr pwfxSrc, IntPtr pwfxDst, IntPtr cbwfxDst, int fdwSuggest);
		[DllImport("msacm32.dll")]
		public static extern int acmStreamOpen(ref IntPtr phas, int had, IntPtr pwfxSrc, IntPtr pwfxDst, IntPtr pwfltr, IntPtr dwCallback, IntPtr dwInstance, int fdwOpen);
		[DllImport("msacm32.dll")]
		public static extern int acmStreamSize(IntPtr has, int cbInput, ref int pdwOutputBytes, int fdwSize);
		/// <summary>
		/// Order per header: prepare, then convert once or more, then unprepare before the buffers
		/// are freed.
		/// </summary>
		[DllImport("msacm32.dll")]
		public static extern int acmStreamPrepareHeader(IntPtr has, ref AcmStreamHeader pash, int fdwPrepare);
		[DllImport("msacm32.dll")]
		public static extern int acmStreamConvert(IntPtr has, ref AcmStreamHeader pash, int fdwConvert);
		[DllImport("msacm32.dll")]
		public static extern int acmStreamUnprepareHeader(IntPtr has, ref AcmStreamHeader pash, int fdwUnprepare);
		[DllImport("msacm32.dll")]
		public static extern int acmStreamClose(IntPtr has, int fdwClose);

		// Mono maps kernel32's CopyMemory to its own memory copy.
		[DllImport("kernel32.dll")]
		public static extern void CopyMemory(IntPtr dest, IntPtr src, long length);
		#endregion
	}
}
