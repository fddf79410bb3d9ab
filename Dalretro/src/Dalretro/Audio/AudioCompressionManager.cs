using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Collections;

namespace Dalretro.Audio
{
	/// <summary>
	/// The audio compression manager adds system-level support for the
	/// transparent run-time audio compression, decompression and waveform-audio
	/// data format selection
	/// </summary>
	[CLSCompliant(true), Description("The audio compression manager adds system-level support for the transparent run-time audio compression, decompression and waveform-audio data format selection"), ToolboxBitmap(typeof(AudioCompressionManager), "Bitmap.AudioCompressionManager.ico")]
	public class AudioCompressionManager : Component
	{
		/// <summary>
		/// ITU-T Recommendation G.711 A-law codec format tag.
		/// </summary>
		public const short ALawFormatTag	= 6;

		/// <summary>
		/// ITU-T Recommendation G.711 mu-law codec format tag.
		/// </summary>
		public const short MuLawFormatTag	= 7;

		/// <summary>
		/// European Telecommunications Standards Institute (ETSI) GSM 06.10 codec format tag.
		/// </summary>
		public const short Gsm610FormatTag	= 49;

		/// <summary>
		/// IMA (Interactive Multimedia Association) ADPCM codec format tag.
		/// </summary>
		public const short ImaAdpcmFormatTag = 17;

		/// <summary>
		/// ADPCM format tag.
		/// </summary>
		public const short AdpcmFormatTag	= 2;

		/// <summary>
		/// MPEG Layer-3 codec format tag.
		/// </summary>
		public const short MpegLayer3FormatTag = 85;

		/// <summary>
		/// Pulse Code Modulation (PCM) format tag.
		/// </summary>
		public const short PcmFormatTag		= 1;

		/// <summary>
		/// acmDriverEnum event.
		/// </summary>
		public delegate void DriverEventHandler(object sender, DriverEventArgs e);

		/// <summary>
		/// acmFormatEnum event.
		/// </summary>
		public delegate void FormatEventHandler(object sender, FormatEventArgs e);

		/// <summary>
		/// acmFormatTagEnum event.
		/// </summary>
		public delegate void FormatTagEventHandler(object sender, FormatTagEventArgs e);

		/// <summary>
		/// The delegate is kept in a field so the garbage collector cannot collect it while native
		/// code still calls it during the enumeration.
		/// </summary>
		private WinApi.acmDriverEnumCallback _callbackDriverEnum;
		private DriverEventHandler DriverHandler ;

		private FormatTagEventHandler FormatTagHandler ;

		private FormatEventHandler FormatHandler;

		/// <summary>
		/// Kept as fields for the same reason: native enumeration calls through these delegates.
		/// </summary>
		private WinApi.acmFormatEnumCallback _callbackFormatEnum;
		private WinApi.acmFormatTagEnumCallback _callbackFormatTagEnum;

		/// <summary>
		/// constructor
		/// </summary>
		public AudioCompressionManager()
		{}
		
		/// <summary>
		/// acmDriverEnum callback function
		/// </summary>
		private bool acmDriverEnumCallback(int hadid, IntPtr dwInstance, int fdwSupport)
		{
			// Each driver is queried for details before the event is raised, so even handlers that
			// stop the enumeration pay for one details call.
			DriverDetails ad = GetDriverDetails(hadid) ;
			bool proceed = true ;
			OnDriver(ad, ref proceed);
			// Returning false tells the native enumeration to stop.
			return proceed ;
		}

		/// <summary>
		/// enumerates all audio compression driver instances.
		/// </summary>
		public void EnumDrivers()
		{
			_callbackDriverEnum = new WinApi.acmDriverEnumCallback(acmDriverEnumCallback);
			WinApi.acmDriverEnum(_callbackDriverEnum, System.IntPtr.Zero, 0);
		}

		/// <summary>
		/// enumerates all formats for the specified format tag and driver.
		/// </summary>
		/// <param name="formatTag">format tag</param>
		/// <param name="driver">driver identifier</param>
		public void EnumFormats(int formatTag, int driver)
		{
			_callbackFormatEnum = new WinApi.acmFormatEnumCallback(acmFormatEnumCallback);
			// A buffer of the largest format size is needed because the driver writes formats of
			// any length into it.
			int maxsize = Helper.MaxSizeFormat;
			WinApi.AcmFormatDetails afd = new WinApi.AcmFormatDetails();
			try
			{
				System.IntPtr ptr = Marshal.AllocHGlobal(maxsize);
				WinApi.WaveFormatEx format = new WinApi.WaveFormatEx();
				// Only the tag is set; with ACM_FORMATENUMF_WFORMATTAG the enumeration is limited
				// to this tag.
				format.wFormatTag = (short)formatTag;

				afd.cbStruct = Helper.SizeOfAcmFormatDetails;
				// The last argument of StructureToPtr is true, which frees substructures at the
				// destination first; the memory is fresh from AllocHGlobal.
				Marshal.StructureToPtr(format, ptr, true);
				afd.pwfx = ptr;
				afd.cbwfx = maxsize;
				afd.dwFormatTag = formatTag;
				WinApi.acmFormatEnum(driver, ref afd, _callbackFormatEnum,
					System.IntPtr.Zero, WinApi.ACM_FORMATENUMF_WFORMATTAG);
			}
			finally
			{
				// release memory allocated
				System.IntPtr ptr = afd.pwfx;
				if (ptr != System.IntPtr.Zero)
				{
					Marshal.FreeHGlobal(ptr);
				}
			}
		}

		/// <summary>
		/// enumerates all formats for the specified format tag
		/// </summary>
		/// <param name="formatTag">format tag</param>
		public void EnumFormats(int formatTag)
		{
			// Driver 0 enumerates formats over all drivers.
			EnumFormats(formatTag, 0);
		}
		
		/// <summary>
		/// acmFormatEnum callback function
		/// </summary>
		private bool acmFormatEnumCallback(int hadid, ref WinApi.AcmFormatDetails pafd, IntPtr dwInstance, int fdwSupport)
		{
			// we alloc memory for each format received because the same pointer is
			// used to save all structures
			IntPtr ptr = Marshal.AllocHGlobal(Helper.MaxSizeFormat);
			// A copy of MaxSizeFormat bytes is made whatever the real size of the format, so the
			// source must be at least that large.
			WinApi.CopyMemory(ptr, pafd.pwfx, Helper.MaxSizeFormat);
			// The copy is reported in place of the enumeration buffer, which stays with the
			// manager and is freed by EnumFormats.
			WinApi.AcmFormatDetails details = pafd;
			details.pwfx = ptr;
			bool proceed = true ;
			OnFormat(details.GetFormatDetails ( hadid ), ref proceed ) ;
			return proceed;
		}

		/// <summary>
		/// Occurs when an audio compression manager driver instance is enumerated.
		/// </summary>
		public event DriverEventHandler Driver
		{
			add { DriverHandler = (DriverEventHandler) Delegate.Combine (DriverHandler, value) ; }
			remove { DriverHandler = (DriverEventHandler) Delegate.Remove (DriverHandler, value) ; }
		}
		
		/// <summary>
		/// Raises the Driver event.
		/// </summary>
		/// <param name="driverDetails">Driver details.</param>
		/// <param name="proceed">If true the enumeration will continue, otherwise the enumeration stops.</param>
		protected virtual void OnDriver(DriverDetails driverDetails, ref bool proceed)
		{
			// With no subscribers proceed keeps its incoming value, so the enumeration continues.
			if ( DriverHandler != null ) 
			{
				DriverEventArgs e = new DriverEventArgs( driverDetails, proceed ) ;
				DriverHandler(this, e) ;
				// A handler can stop the enumeration by clearing Proceed; the value is copied back
				// through ref.
				proceed = e.Proceed ;
			}
		}

		/// <summary>
		/// Occurs when an audio compression manager driver instance requests enumeration
		/// of all supported format tags.
		/// </summary>
		public event FormatTagEventHandler FormatTag
		{
			add { FormatTagHandler = (FormatTagEventHandler) Delegate.Combine (FormatTagHandler, value) ; }
			remove { FormatTagHandler = (FormatTagEventHandler) Delegate.Remove (FormatTagHandler, value) ; }
		}
		
		/// <summary>
		/// Raises the FormatTag event.
		/// </summary>
		/// <param name="formatTagDetails">Format tag details.</param>
		/// <param name="proceed">If true the enumeration will continue, otherwise the enumeration stops.</param>
		protected virtual void OnFormatTag(FormatTagDetails formatTagDetails, ref bool proceed)
		{
			if ( FormatTagHandler != null ) 
			{
				FormatTagEventArgs e = new FormatTagEventArgs( formatTagDetails, proceed ) ;
				FormatTagHandler(this, e) ;
				proceed = e.Proceed ;
			}
		}

		/// <summary>
		/// Occurs when an audio compression manager driver instance requests enumeration
		/// of all supported formats.
		/// </summary>
		public event FormatEventHandler Format
		{
			add { FormatHandler = (FormatEventHandler) Delegate.Combine (FormatHandler, value) ; }
			remove { FormatHandler = (FormatEventHandler) Delegate.Remove (FormatHandler, value) ; }
		}
		
		/// <summary>
		/// Raises the Format event.
		/// </summary>
		/// <param name="formatDetails">Format details.</param>
		/// <param name="proceed">If true the enumeration will continue, otherwise the enumeration stops.</param>
		protected virtual void OnFormat(FormatDetails formatDetails, ref bool proceed)
		{
			if ( FormatHandler != null ) 
			{
				FormatEventArgs e = new FormatEventArgs( formatDetails, proceed ) ;
				FormatHandler(this, e) ;
				proceed = e.Proceed ;
			}
		}

		/// <summary>
		/// enumerates all format tags for the specified driver.
		/// </summary>
		/// <param name="driver">driver identifier</param>
		public void EnumFormatTags(int driver)
		{
			_callbackFormatTagEnum = new WinApi.acmFormatTagEnumCallback(acmFormatTagEnumCallback);
			WinApi.AcmFormatTagDetails aftd = new WinApi.AcmFormatTagDetails();
			aftd.cbStruct = Helper.SizeOfAcmFormatTagDetails;
			WinApi.acmFormatTagEnum(driver, ref aftd, _callbackFormatTagEnum,
				System.IntPtr.Zero, 0);
		}

		/// <summary>
		/// enumerates all format tags.
		/// </summary>
		public void EnumFormatTags()
		{
			EnumFormatTags(0);
		}
		
		/// <summary>
		/// acmFormatTagEnum callback function
		/// </summary>
		private bool acmFormatTagEnumCallback(int hadid, ref WinApi.AcmFormatTagDetails paftd, IntPtr dwInstance, int fdwSupport)
		{
			bool proceed = true ;
			int tag = paftd.dwFormatTag ;
			// Only tags with at least one standard format are reported; four specific tags are
			// skipped and this list must match the one in _acmFormatTagEnumCallback.
			if (paftd.cStandardFormats > 0 && tag != 0x22 && tag != 0x160
				&& tag != 0x130 && tag != 0x42)
			{
				OnFormatTag(paftd.GetFormatTagDetails ( hadid ), ref proceed );
			}
			return proceed;
		}

		/// <summary>
		/// Converts audio data of the given format to an array of 16-bit samples
		/// </summary>
		/// <param name="format">An IntPtr to a format structure</param>
		/// <param name="data">Array to convert</param>
		/// <param name="length">number of samples to return, or -1 for all samples</param>
		/// <returns>an array of samples</returns>
		public static short[] RecalculateData(IntPtr format, byte[] data, int length)
		{
			// Empty input returns an empty array before any format is read or any conversion is
			// started.
			if (data.Length == 0)
			{
				return new short[0];
			}
			WaveFormat fmt = GetWaveFormat(format);
			byte[] buffer;
			// Format tag 1 is PCM, which is used as is; any other tag is first decompressed to PCM
			// and fmt becomes the PCM format.
			if (fmt.wFormatTag == PcmFormatTag)
			{
				buffer = data;
			}
			else
			{
				buffer = DecompressData(format, data, out fmt);
			}
			if (length == -1)
			{
				// With -1 every sample is returned: one per byte for 8-bit data, one per two bytes
				// otherwise. Channels are not separated, so stereo samples stay interleaved.
				length = (fmt.wBitsPerSample == 8) ? buffer.Length : buffer.Length/2;
			}

			short[] retVal = new short[length];
			if (fmt.wBitsPerSample == 8)
			{
				// Each output sample averages step input bytes. For 1000 bytes and length 100 the
				// step is 10. When length exceeds the buffer the step is forced to 1 and the
				// indexes past the end read as zero.
				int step = buffer.Length/length;
				step = (step == 0) ? 1 : step;
				for (int i=0; i<retVal.Length; i++)
				{
					// GetByte returns a centred value cast to byte, and scaling by 256 brings
					// 8-bit samples close to the 16-bit range.
					retVal[i] = (short) (256 * GetByte(buffer, step, i));
				}
			}
			else
			{
				// The step counts 16-bit samples: 4000 bytes and length 100 give 2000 samples and
				// a step of 20.
				int step = buffer.Length / (length*2);
				step = step == 0 ? 1 : step;
				for (int i=0; i<retVal.Length; i++)
				{
					// The whole buffer is converted to a short array once per output sample, so
					// the cost grows with length times buffer size.
					retVal[i] = GetShort(ByteToShortArray(buffer), step, i);
				}
			}

			return retVal;
		}
		
		/// <summary>
		/// suggests an audio compression format explicitly specifying a format tag
		/// personalized for internal use in <see cref="RecalculateData"/>
		/// </summary>
		/// <param name="format">format</param>
		/// <param name="formatTag">format tag</param>
		/// <returns>the suggested format</returns>
		public static unsafe IntPtr GetCompatibleFormat(IntPtr format, short formatTag)
		{
			int maxsize = Helper.MaxSizeFormat;
			// The caller owns the returned buffer and must free it with Marshal.FreeHGlobal, as
			// DecompressData does.
			IntPtr ptr = Marshal.AllocHGlobal(maxsize);
			WinApi.WaveFormatEx* pFormat = (WinApi.WaveFormatEx*) ptr.ToPointer();
			// Only the tag is preset; with ACM_FORMATSUGGESTF_WFORMATTAG the manager fills in the
			// other fields to suit the source format.
			pFormat->wFormatTag = formatTag;
			// When the suggestion fails CheckError is expected to throw, and the buffer allocated
			// above is not freed here.
			Helper.CheckError(WinApi.acmFormatSuggest((System.IntPtr)0, format, ptr, 
				(System.IntPtr)maxsize, WinApi.ACM_FORMATSUGGESTF_WFORMATTAG), TELTATRO.SoundKit.S.Get(8, "Conversion was not successful"));
			return ptr;
		}
		
		/// <summary>
		/// gets the audio compression list of formats for the specified WaveFormat
		/// </summary>
		/// <param name="waveFormat">instance of a wave format</param>
		/// <returns>a FormatDetails array with the audio compression list of formats for the specified wave format</returns>
		public static FormatDetails[] GetFormatList(WaveFormat waveFormat)
		{
			WinApi._acmFormatEnumCallback callback = new WinApi._acmFormatEnumCallback(_acmFormatEnumCallback);
			WinApi.AcmFormatDetails afd = new WinApi.AcmFormatDetails();
			IntPtr ptr = IntPtr.Zero;
			try
			{
				ptr = System.Runtime.InteropServices.Marshal.AllocHGlobal(Helper.MaxSizeFormat);
				// The fields are read from uninitialised memory; only those assigned below carry
				// meaning.
				WinApi.WaveFormatEx fmt = (WinApi.WaveFormatEx) Marshal.PtrToStructure(ptr, Helper.typeOfWaveFormatEx);
				fmt.wFormatTag = waveFormat.wFormatTag;
				fmt.nChannels = waveFormat.nChannels;
				fmt.nSamplesPerSec = waveFormat.nSamplesPerSec;
				fmt.wBitsPerSample = waveFormat.wBitsPerSample;
				afd.cbStruct = Helper.SizeOfAcmFormatDetails;
				Marshal.StructureToPtr(fmt, ptr, true);
				afd.pwfx = ptr;
				afd.cbwfx = Helper.MaxSizeFormat;
				afd.dwFormatTag = waveFormat.wFormatTag;
				ArrayList formats = new ArrayList();
				// The handle lets the static callback reach this list through the instance
				// argument. It is never freed here.
				GCHandle h = GCHandle.Alloc(formats);
				// A zero field means no filter, so its flag is left out; a format with all four at
				// zero enumerates every format.
				int flags = ((waveFormat.wFormatTag == 0) ? 0 : WinApi.ACM_FORMATENUMF_WFORMATTAG) |
					((waveFormat.nChannels == 0) ? 0 : WinApi.ACM_FORMATENUMF_NCHANNELS) |
					((waveFormat.nSamplesPerSec == 0) ? 0 : WinApi.ACM_FORMATENUMF_NSAMPLESPERSEC) |
					((waveFormat.wBitsPerSample == 0) ? 0 : WinApi.ACM_FORMATENUMF_WBITSPERSAMPLE);
				WinApi.acmFormatEnum(0, ref afd, callback, h, flags);
				formats.Sort();
				// Sorting needs FormatDetails to be comparable; the callback gives each entry its
				// own format buffer.
				return ((FormatDetails[])(formats.ToArray(Helper.typeOfFormatDetails)));
			}
			finally
			{
				if (ptr != System.IntPtr.Zero)
				{
					Marshal.FreeHGlobal(ptr);
				}
			}
		}

        /// <summary>
        /// Converts the data by decompressing it or recompressing it as needed.
        /// </summary>
        public static byte[] Convert(IntPtr oldFormat, IntPtr newFormat, byte[] data, bool fastConversion)
        {
            IntPtr stream = IntPtr.Zero;
            // Without the fast flag the stream is opened as non-real-time, letting the driver take
            // more time for better quality.
            int flags = fastConversion ? 0 : WinApi.ACM_STREAMOPENF_NONREALTIME;
            Helper.CheckError(WinApi.acmStreamOpen(ref stream, 0, oldFormat, newFormat, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, flags), TELTATRO.SoundKit.S.Get(12, "Could not open the conversion stream."));
            WinApi.AcmStreamHeader ash = new WinApi.AcmStreamHeader();
            // The input array is pinned so its address stays valid for the native conversion.
            GCHandle inputHandle = GCHandle.Alloc(data, GCHandleType.Pinned);
            int dataLen = data.Length;
            try
            {
                ash.cbStruct = Helper.SizeOfAcmStreamHeader;
                int SrcLength = dataLen;
                int DstLength = 0;
                // The output buffer size is the driver's estimate for the whole input, and the
                // result is then cut to the bytes actually used.
                WinApi.acmStreamSize(stream, dataLen, ref DstLength,
                    WinApi.ACM_STREAMSIZEF_SOURCE);
                ash.pbSrc = inputHandle.AddrOfPinnedObject();
                IntPtr ptrDst = System.Runtime.InteropServices.Marshal.AllocHGlobal(DstLength);
                ash.pbDst = ptrDst;
                ash.cbSrcLength = SrcLength;
                ash.cbDstLength = DstLength;
                Helper.CheckError(WinApi.acmStreamPrepareHeader(stream, ref ash,
                    0), TELTATRO.SoundKit.S.Get(9, "Could not prepare stream header"));
                // The START and END flags turn the whole input into a single conversion, with no
                // state carried over from or to other calls.
                int convertFlags = WinApi.ACM_STREAMCONVERTF_BLOCKALIGN | WinApi.ACM_STREAMCONVERTF_START | WinApi.ACM_STREAMCONVERTF_END;
                Helper.CheckError(WinApi.acmStreamConvert(stream, ref ash,
                    convertFlags), TELTATRO.SoundKit.S.Get(10, "Conversion was not successful"));
                // A successful return code is not enough; the header must also report that the
                // conversion is done.
                if ((ash.fdwStatus & WinApi.ACMSTREAMHEADER_STATUSF_DONE) != WinApi.ACMSTREAMHEADER_STATUSF_DONE)
                {
                    throw new AudioException(TELTATRO.SoundKit.S.Get(11, "Conversion was not successful"));
                }
                byte[] res = new byte[ash.cbDstLengthUsed];
                System.Runtime.InteropServices.Marshal.Copy(ash.pbDst, res, 0, ash.cbDstLengthUsed);
                return res;
            }
            finally
            {
                // Cleanup runs in reverse order of setup; the header is unprepared before its
                // buffers are freed and the stream is closed last.
                WinApi.acmStreamUnprepareHeader(stream, ref ash, 0);
                if (ash.pbDst != System.IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(ash.pbDst);
                }
                inputHandle.Free();
                WinApi.acmStreamClose(stream, 0);
            }
        }

		/// <summary>
		/// decompress a WaveFormat returning also a decompressed WaveFormat instance
		/// </summary>
		/// <param name="format">WaveFormat to decompress</param>
		/// <param name="buffer">data in a buffer</param>
		/// <param name="fmt">resulting decompressed WaveFormat instance</param>
		/// <returns>the decompressed buffer</returns>
		private static byte[] DecompressData(IntPtr format, byte[] buffer, out WaveFormat fmt)
		{
			IntPtr ptr = System.IntPtr.Zero;
			try
			{
				// The PCM target format is allocated here and freed in finally, after Convert has
				// returned.
				ptr = GetCompatibleFormat(format, PcmFormatTag);
				// fmt describes the decompressed data, so the caller reads bit depth from the PCM
				// format, not from the source.
				fmt = GetWaveFormat(ptr);
				return Convert(format, ptr, buffer, true);
			}
			finally
			{
				if (ptr != System.IntPtr.Zero)
				{
					Marshal.FreeHGlobal(ptr);
				}
			}
		}

		/// <summary>
		/// Personalized for internal use in <see cref="RecalculateData"/>
		/// </summary>
		private static byte GetByte(byte[] data, int step, int ndx)
		{
			int retVal = 0;
			int length = data.Length;
			for (int i=0; i<step; i++)
			{
				int pos = step * ndx + i;
				// 8-bit PCM is unsigned around 128, so subtracting 128 centres it on zero before
				// averaging. Positions past the end count as silence.
				retVal += (pos >= length) ?	0 : data[pos] - 128;
			}
			// The cast to byte wraps negative averages; -1 becomes 255.
			return (byte) (retVal/step);
		}
		
		/// <summary>
		/// converts a byte array to short array
		/// </summary>
		/// <param name="buffer">data input in byte array</param>
		/// <returns>data converted to short array</returns>
		private static short[] ByteToShortArray(byte[] buffer)
		{
			// An odd byte count drops the last byte. BlockCopy is given the full length, so an odd
			// buffer goes one byte past the short array and throws.
			short[] retVal = new short[buffer.Length / 2];
			Buffer.BlockCopy(buffer, 0, retVal, 0, buffer.Length);
			return retVal;
		}

		/// <summary>
		/// Personalized for internal use in <see cref="RecalculateData"/>
		/// </summary>
		private static short GetShort(short[] data, int step, int ndx)
		{
			int retVal = 0;
			int length = data.Length;

			for (int i=0; i<step; i++)
			{
				int pos = step * ndx + i;
				// Sums are kept in an int, so averaging 16-bit values does not overflow the short
				// range for any practical step.
				retVal += (pos >= length) ?
					0 : data[pos];
			}
			return (short) (retVal/step);
		}
		
		/// <summary>
		/// converts a pointer to a WaveFormatEx structure
		/// </summary>
		/// <param name="format">pointer to a WaveFormatEx structure</param>
		/// <returns>a managed structure</returns>
		public static WaveFormat GetWaveFormat(IntPtr format)
		{
			WinApi.WaveFormatEx fmt = (WinApi.WaveFormatEx) Marshal.PtrToStructure(format, typeof(WinApi.WaveFormatEx));
			WaveFormat wf = new WaveFormat();
			wf.wFormatTag = fmt.wFormatTag;
			wf.nChannels = fmt.nChannels;
			wf.nSamplesPerSec = fmt.nSamplesPerSec;
			wf.nAvgBytesPerSec = fmt.nAvgBytesPerSec;
			wf.nBlockAlign = fmt.nBlockAlign;
			wf.wBitsPerSample = fmt.wBitsPerSample;
			return (wf);
		}
		
		/// <summary>
		/// converts a pointer to a WaveFormatEx structure
		/// </summary>
		/// <param name="format">pointer to a WaveFormatEx structure</param>
		/// <returns>an array of bytes</returns>
		public static byte[] FormatBytes(IntPtr format)
		{
			int size;
			WinApi.WaveFormatEx fmt = (WinApi.WaveFormatEx) Marshal.PtrToStructure(format, Helper.typeOfWaveFormatEx);
			if (PcmFormatTag == fmt.wFormatTag)
			{
				// PCM carries no extra bytes, so only the size of WaveFormat is copied.
				size = Marshal.SizeOf(typeof(WaveFormat));
			}
			else
			{
				// For other formats the header size drops its 2-byte cbSize field and adds cbSize
				// extra bytes; a 20-byte header with 32 extra bytes gives 50 bytes.
				size = Marshal.SizeOf(typeof(WinApi.WaveFormatEx)) - 2 + fmt.cbSize;
			}
			byte[] tempArray = new byte[size];
			Marshal.Copy(format, tempArray, 0, size);
			return tempArray;
		}

		/// <summary>
		/// Gets the audio compression manager list of format tags.
		/// </summary>
		/// <returns>a FormatTagDetails array with the audio compression manager list of format tags</returns>
		public static FormatTagDetails[] GetFormatTagList()
		{
			return GetFormatTagList(0);
		}

		private static bool _acmFormatTagEnumCallback(int hadid, ref WinApi.AcmFormatTagDetails paftd, GCHandle dwInstance, int fdwSupport)
		{
			bool proceed = true ;
			int tag = paftd.dwFormatTag ;
			// Same filter as in acmFormatTagEnumCallback; both lists must change together.
			if (paftd.cStandardFormats > 0 && tag != 0x22 && tag != 0x160
				&& tag != 0x130 && tag != 0x42)
			{
				((ArrayList) dwInstance.Target).Add(paftd.GetFormatTagDetails ( hadid )) ;
			}
			return proceed;
		}
		
		private static FormatTagDetails[] GetFormatTagList(int driver)
		{
			WinApi._acmFormatTagEnumCallback callback = new WinApi._acmFormatTagEnumCallback(_acmFormatTagEnumCallback);
			WinApi.AcmFormatTagDetails aftd = new WinApi.AcmFormatTagDetails();
			aftd.cbStruct = Helper.SizeOfAcmFormatTagDetails;
			ArrayList formatTags = new ArrayList();
			// The handle lets the static callback reach the list and is never freed here.
			GCHandle dwInstance = GCHandle.Alloc(formatTags);
			WinApi.acmFormatTagEnum(driver, ref aftd, callback, dwInstance, 0);
			// Sorting relies on FormatTagDetails being comparable.
			formatTags.Sort();
			return ((FormatTagDetails[])(formatTags.ToArray(Helper.typeOfFormatTagDetails)));
		}
		
		/// <summary>
		/// gets the audio compression manager list of formats for the specified Format Tag
		/// </summary>
		/// <param name="formatTag">int representing a format tag</param>
		/// <returns>a FormatDetails array with the audio compression manager list of formats for the specified format tag</returns>
		public static FormatDetails[] GetFormatList(int formatTag)
		{
			return GetFormatList(formatTag, 0);
		}

		private static FormatDetails[] GetFormatList(int formatTag, int driver)
		{
			WinApi._acmFormatEnumCallback callback = new WinApi._acmFormatEnumCallback(_acmFormatEnumCallback);
			WinApi.AcmFormatDetails afd = new WinApi.AcmFormatDetails();
			IntPtr ptr = IntPtr.Zero;
			try
			{
				ptr = System.Runtime.InteropServices.Marshal.AllocHGlobal(Helper.MaxSizeFormat);
				// The fields are read from uninitialised memory; only the tag is then set.
				WinApi.WaveFormatEx fmt = (WinApi.WaveFormatEx) Marshal.PtrToStructure(ptr, Helper.typeOfWaveFormatEx);
				fmt.wFormatTag = (short) formatTag;
				afd.cbStruct = Helper.SizeOfAcmFormatDetails;
				Marshal.StructureToPtr(fmt, ptr, true);
				afd.pwfx = ptr;
				afd.cbwfx = Helper.MaxSizeFormat;
				afd.dwFormatTag = formatTag;
				ArrayList formats = new ArrayList();
				GCHandle h = GCHandle.Alloc(formats);
				WinApi.acmFormatEnum(driver, ref afd, callback, h, WinApi.ACM_FORMATENUMF_WFORMATTAG);
				formats.Sort();
				return ((FormatDetails[])(formats.ToArray(Helper.typeOfFormatDetails)));
			}
			finally
			{
				if (ptr != System.IntPtr.Zero)
				{
					Marshal.FreeHGlobal(ptr);
				}
			}
			
		}

		private static bool _acmDriverEnumCallback(int hadid, GCHandle dwInstance, int fdwSupport)
		{
			DriverDetails ad = GetDriverDetails(hadid);
			bool proceed = true;
			((ArrayList) dwInstance.Target).Add(ad);
			return proceed;
		}
		
		/// <summary>
		/// gets the audio compression manager list of drivers
		/// </summary>
		/// <returns>
		/// <see cref="DriverDetails"/> array with the audio compression manager list of drivers
		/// </returns>
		public static DriverDetails[] GetDriverList()
		{
			WinApi._acmDriverEnumCallback callback = new WinApi._acmDriverEnumCallback(_acmDriverEnumCallback);
			ArrayList drivers = new ArrayList();
			GCHandle h = GCHandle.Alloc(drivers);
			WinApi.acmDriverEnum(callback, h, 0);
			drivers.Sort();
			return ((DriverDetails[])(drivers.ToArray ( Helper.typeOfDriverDetails )));
			
		}

		/// <summary>
		/// Gets an audio compression manager driver instance details.
		/// </summary>
		/// <param name="driver">driver identifier</param>
		/// <returns>a <see cref="DriverDetails"/> with details for the specified driver identifier</returns>
		public static DriverDetails GetDriverDetails(int driver)
		{
			WinApi.AcmDriverDetails add = new WinApi.AcmDriverDetails();
			add.cbStruct = Helper.SizeOfAcmDriverDetails;
			// The return code is ignored, so a failed query gives details built from the zeroed
			// structure.
			WinApi.acmDriverDetails(driver, ref add, 0);
			return add.GetDriverDetails(driver);
			
		}
		
		/// <summary>
		/// gets the audio compression format details specified by the
		/// WaveFormatEx structure or by the format
		/// </summary>
		/// <param name="format">format structure</param>
		/// <returns>
		/// a <see cref="FormatDetails"/> with details for the specified structure or format
		/// </returns>
		public static FormatDetails GetFormatDetails(IntPtr format)
		{
			return GetFormatDetails(format, 0);
		}

		/// <summary>
		/// gets the audio compression format details specified by the
		/// WaveFormatEx structure or by the format
		/// </summary>
		/// <param name="format">format structure</param>
		/// <param name="driver">driver identifier</param>
		/// <returns>
		/// a <see cref="FormatDetails"/> with details for the specified structure or format
		/// </returns>
		private static FormatDetails GetFormatDetails(IntPtr format, int driver)
		{
			WinApi.AcmFormatDetails afd = new WinApi.AcmFormatDetails();
			afd.cbStruct = Helper.SizeOfAcmFormatDetails;
			afd.pwfx = format;
			WaveFormat fmt = GetWaveFormat(format);
			afd.dwFormatTag = fmt.wFormatTag;
			// The full buffer size is passed, whatever the real format size, so the format must be
			// readable for that many bytes.
			afd.cbwfx = Helper.MaxSizeFormat;

			WinApi.acmFormatDetails(driver, ref afd, WinApi.ACM_FORMATDETAILSF_FORMAT);
			return afd.GetFormatDetails(driver);
		}

		/// <summary>
		/// gets the audio compression format tag details.
		/// </summary>
		/// <param name="formatTag">format tag</param>
		/// <returns>a <see cref="FormatTagDetails"/> with details for specified format tag</returns>
		public static FormatTagDetails GetFormatTagDetails(int formatTag)
		{
			return GetFormatTagDetails(formatTag, 0);
		}

		/// <summary>
		/// gets the audio compression format tag details.
		/// </summary>
		/// <param name="formatTag">format tag</param>
		/// <param name="driver">driver instance</param>
		/// <returns>a <see cref="FormatTagDetails"/> with details for specified format tag</returns>
		public static FormatTagDetails GetFormatTagDetails(int formatTag, int driver)
		{
			WinApi.AcmFormatTagDetails aftd = new WinApi.AcmFormatTagDetails();
			aftd.cbStruct = Helper.SizeOfAcmFormatTagDetails;
			aftd.dwFormatTag = formatTag;

			WinApi.acmFormatTagDetails(driver, ref aftd, WinApi.ACM_FORMATTAGDETAILSF_FORMATTAG);
			return aftd.GetFormatTagDetails(driver);
		}
		
		/// <summary>
		/// gets the compatible format list for the specified WaveFormatEx structure or format
		/// </summary>
		/// <param name="format">pointer to a format structure</param>
		/// <returns>a FormatDetails array with the format list</returns>
		public static FormatDetails[] GetCompatibleFormatList(IntPtr format)
		{
			WinApi._acmFormatEnumCallback callback = new WinApi._acmFormatEnumCallback(_acmFormatEnumCallback);
			int maxsize = Helper.MaxSizeFormat;
			WinApi.AcmFormatDetails afd = new WinApi.AcmFormatDetails();
			IntPtr ptr = IntPtr.Zero;
			try
			{
				ptr = System.Runtime.InteropServices.Marshal.AllocHGlobal(maxsize);
				byte[] tempArray = new byte[maxsize];
				// MaxSizeFormat bytes are read from the caller's format, so the caller's buffer
				// must be at least that large.
				Marshal.Copy(format, tempArray, 0, tempArray.Length);
				Marshal.Copy(tempArray, 0, ptr, tempArray.Length);

				afd.cbStruct = Helper.SizeOfAcmFormatDetails;
				afd.pwfx = ptr;
				afd.cbwfx = maxsize;
				ArrayList formats = new ArrayList();
				GCHandle h = GCHandle.Alloc(formats);
				WinApi.acmFormatEnum(0, ref afd, callback, h,
					WinApi.ACM_FORMATENUMF_CONVERT);
				formats.Sort();
				return (FormatDetails[])(formats.ToArray(typeof(FormatDetails)));
			}
			finally
			{
				// release memory allocated
				if (ptr != System.IntPtr.Zero)
				{
					Marshal.FreeHGlobal(ptr);
				}
			}
		}

		private static bool _acmFormatEnumCallback(int hadid, ref WinApi.AcmFormatDetails pafd, GCHandle dwInstance, int fdwSupport)
		{
			IntPtr ptr = Marshal.AllocHGlobal(Helper.MaxSizeFormat);
			// Each reported format gets its own buffer because the manager reuses the one in pafd.
			// These copies are not freed here, and the one in the loop must stay alive while it is
			// used.
			WinApi.CopyMemory(ptr, pafd.pwfx, Helper.MaxSizeFormat);
			pafd.pwfx = ptr;
			bool proceed = true;
			FormatDetails fd = pafd.GetFormatDetails ( hadid ) ;
			((ArrayList) dwInstance.Target).Add ( fd ) ;
			return proceed;
		}
	} //class
} //namespace

//end of AudioCompressionManager.cs
