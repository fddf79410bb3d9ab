/*
 * Caches interop struct sizes and Type objects as static fields, computed once when the class is
 * first used, and offers small helpers for native audio calls. CheckError turns a nonzero native
 * return code into an AudioException. GetBufferSize derives a buffer length from a format pointer.
 * MaxSizeFormat holds the largest ACM format size, raised to at least the managed WaveFormat size.
 */
using System;
using System.Runtime.InteropServices;

namespace Dalretro.Audio
{
	class Helper
	{

		#region Extern Winapi members
		internal static Type typeOfMIXERCONTROL = typeof(WinApi.MIXERCONTROL);
		internal static int SizeOfMIXERCONTROL = Marshal.SizeOf(typeof(WinApi.MIXERCONTROL));

		internal static int SizeOfMIXERLINECONTROLS = Marshal.SizeOf(typeof(WinApi.MIXERLINECONTROLS));
		internal static int SizeOfMIXERLINE = Marshal.SizeOf(typeof(WinApi.MIXERLINE));
		internal static int SizeOfMIXERCAPS = Marshal.SizeOf(typeof(WinApi.MIXERCAPS));
		internal static int SizeOfMIXERCONTROLDETAILS = Marshal.SizeOf(typeof(WinApi.MIXERCONTROLDETAILS));

		internal static int SizeOfMIXERCONTROLDETAILS_SIGNED = Marshal.SizeOf(typeof(WinApi.MIXERCONTROLDETAILS_SIGNED));
		internal static System.Type typeOfMIXERCONTROLDETAILS_LISTTEXT = typeof(WinApi.MIXERCONTROLDETAILS_LISTTEXT);
		internal static int SizeOfMIXERCONTROLDETAILS_LISTTEXT = Marshal.SizeOf(typeof(WinApi.MIXERCONTROLDETAILS_LISTTEXT));

		internal static int SizeOfAcmFormatChoose = Marshal.SizeOf(typeof(WinApi.AcmFormatChoose));
		internal static int SizeOfAcmStreamHeader = Marshal.SizeOf(typeof(WinApi.AcmStreamHeader));

		internal static int SizeOfWaveInCaps = Marshal.SizeOf(typeof(WinApi.WaveInCaps));
		internal static int SizeOfWaveOutCaps = Marshal.SizeOf(typeof(WinApi.WaveOutCaps));

		internal static int MinBuffer = 1000*4;
		internal static Type typeOfWaveFormatEx = typeof(WinApi.WaveFormatEx);

		internal static Type typeOfWaveHdr = typeof(WinApi.WaveHdr);
		internal static int SizeOfWaveHdr = Marshal.SizeOf(typeof(WinApi.WaveHdr));
		internal static int SizeOfMmTime = Marshal.SizeOf(typeof(WinApi.MmTime));

		#endregion

		#region Internal Methods
		/// <summary>
		/// Zero means success; any other code throws with errStr only, so the numeric code is not
		/// kept in the message.
		/// </summary>
		internal static void CheckError(int err,string errStr)
		{
			if(err==0)
			{
				return;
			}
			else
				throw new AudioException(errStr);
		}

		/// <summary>
		/// When autoSizeBuffer is false, bufferSize is returned as given. Otherwise the size is
		/// half of nAvgBytesPerSec: 16000 gives 8000, and 6000 gives 3000, which is raised to
		/// MinBuffer (4000). Tag 353 instead triples the half and skips that floor, so 16000 gives
		/// 24000.
		/// </summary>
		internal static int GetBufferSize(IntPtr format, bool autoSizeBuffer, int bufferSize)
		{
			int i;
			if(autoSizeBuffer == true)
			{
				WaveFormat formatStruct = AudioCompressionManager.GetWaveFormat(format);  
				i = formatStruct.nAvgBytesPerSec / 2;
				
				if(formatStruct.wFormatTag == 353)
				{
					i = i * 3;
				}
				else
				{
					if(i < MinBuffer)
						i = MinBuffer;
				}
			}
			else
				i = bufferSize;
			return i;
		}
		#endregion
		#region Internal Properties
		internal static System.Type typeOfFormatTagDetails = typeof(FormatTagDetails);
		internal static System.Type typeOfFormatDetails = typeof(FormatDetails);
		internal static System.Type typeOfDriverDetails = typeof(DriverDetails);

		internal static int SizeOfAcmFormatTagDetails = Marshal.SizeOf(typeof(WinApi.AcmFormatTagDetails));
		internal static int SizeOfAcmFormatDetails = Marshal.SizeOf(typeof(WinApi.AcmFormatDetails));
		internal static int SizeOfAcmDriverDetails = Marshal.SizeOf(typeof(WinApi.AcmDriverDetails));

		/// <summary>
		/// Filled by a native call during static initialization, so a failure there surfaces as a
		/// TypeInitializationException on first use of Helper.
		/// </summary>
		internal static int MaxSizeFormat = GetMaxSizeFormat();
		#endregion
		#region Internal Private methods
		private static int GetMaxSizeFormat()
		{
			int result = 0;
			// The acmMetrics return code is ignored; the floor below still keeps the result at
			// least the size of WaveFormat.
			WinApi.acmMetrics(0,WinApi.ACM_METRIC_MAX_SIZE_FORMAT,ref result);
			int waveFormatSize = Marshal.SizeOf(typeof(WaveFormat));
			if(result < waveFormatSize)
				result = waveFormatSize;
			return result;
		}
		#endregion
	}
}
