using System;
using System.Collections;
using System.Drawing;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace Dalretro.Audio
{
	/// <summary>
	/// PlayerEx is a component for playing sound in 
	/// PCM, IMA ADPCM, Microsoft ADPCM, CCITT A-Law, CCITT u-Law, GSM 6.10, 
	/// Windows Media Audio V2, MPEG Layer-3 (mp3) and other wave file format.
	/// </summary>
	[ToolboxBitmapAttribute(typeof(PlayerEx), "Bitmap.PlayerEx.ico")]
	[Description("PlayerEx is a component for playing sound in PCM, IMA ADPCM, Microsoft ADPCM, CCITT A-Law, CCITT u-Law, GSM 6.10, Windows Media Audio V2, MPEG Layer-3 (mp3) and other wave file format.")]
	[CLSCompliant(true)]
	public class PlayerEx : System.ComponentModel.Component
	{
		/// <summary>
		/// Gets one audio player name by index.
		/// </summary>
		/// <param name="index">Zero-based index of a audio player device. The index can range from zero to one less than the number returned by 'PlayerCount' property.</param>
		public static string GetPlayerName(int index)
		{
			WinApi.WaveOutCaps caps = new WinApi.WaveOutCaps();
			WinApi.waveOutGetDevCaps(index, ref caps, Helper.SizeOfWaveOutCaps);
			return caps.szPname;
		}

		/// <summary>
		/// Gets the number of audio players installed in system.
		/// </summary>
		[Description("Gets the number of audio players installed in system.")]
		public static int PlayerCount
		{
			get { return WinApi.waveOutGetNumDevs(); }
		}

		private DeviceState _state;
		/// <summary>
		/// -1 cast to uint becomes the wave-mapper device id, which lets Windows choose the output
		/// device.
		/// </summary>
		private int _PlayerID = -1;
		private bool _AutoSizeBuffer = true;
		private int _BufferSize = Helper.MinBuffer;
		private IntPtr _Format = IntPtr.Zero;

		private int hwo = 0;
		private PlayerWindow pw;
		private IntPtr _oldFormat;

		DateTime dt = DateTime.MinValue;
		byte[] pending = new byte[0];

		Queue _queue = new Queue();

		/// <summary>
		/// Three headers rotate, so some can be refilled while another is playing.
		/// </summary>
		WinApi.WaveHdr[] hdrArr = new WinApi.WaveHdr[3];
		GCHandle[] hdlArr = new GCHandle[3];
		GCHandle[] dataPtr = new GCHandle[3];

		/// <summary>
		/// Creates an instance of 'PlayerEx' with a default settings.
		/// </summary>
		public PlayerEx()
		{
			for (int i = 0; i < hdrArr.Length; i++)
			{
				hdrArr[i] = new WinApi.WaveHdr();
				hdlArr[i] = GCHandle.Alloc(hdrArr, GCHandleType.Pinned);
			}
			_state = DeviceState.Closed;
		}

		public DeviceState State
		{
			get { return _state; }
		}

		/// <summary>
		/// Gets or sets the current player. If -1 the system uses suitable player.
		/// </summary>
		[DefaultValue(-1)]
		[	Description("Gets or sets the current player. If -1 the system uses suitable player.")]
		public int PlayerID
		{
			set
			{
				_PlayerID = value;
			}
			get
			{
				return _PlayerID;
			}
		}

		
		/// <summary>
		/// Gets or sets a value that indicates whether the PlayerEx automatically selects the buffer size.
		/// </summary>
		[DefaultValue(true)]
		[	Description("Gets or sets a value that indicates whether the PlayerEx automatically selects the buffer size.")]
		public bool AutoSizeBuffer
		{
			set			{				  _AutoSizeBuffer = value;			}
			get			{				  return _AutoSizeBuffer;			}
		}
		
		/// <summary>
		/// Retrieves the current position of playback.
		/// </summary>
		/// <param name="time">TimeFormat</param>
		/// <returns>Position</returns>
		public long GetPosition(TimeFormat time)
		{
			// No device is open, so the position is 0.
			if (hwo == 0)
				return 0;

			WinApi.MmTime mmt = new WinApi.MmTime();
			mmt.wType = time;
			CheckOutError(WinApi.waveOutGetPosition(hwo, ref mmt, Helper.SizeOfMmTime));
			// The driver may answer in a different time format than requested. In that case the
			// value is treated as bytes and turned into milliseconds. For example, 88200 bytes at
			// 176400 bytes per second gives 500 ms.
			if (mmt.wType == time)
				return mmt.ms;

			WaveFormat wf = AudioCompressionManager.GetWaveFormat(_Format);
			return (mmt.ms * 1000L) / wf.nAvgBytesPerSec;
		}


		/// <summary>
		/// Gets or sets the recorder buffer size.
		/// </summary>
		[Description("Gets or sets the recorder buffer size.")]
		[DefaultValue(4000)]
		public int BufferSize
		{
			set
			{
				_BufferSize = value;
			}
			get
			{
				return _BufferSize;
			}
		}

		/// <summary>
		/// Gets pointer to audio format.
		/// </summary>
		[Description("Gets pointer to audio format.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public IntPtr Format
		{
			get
			{
				return _Format;
			}
		}


		/// <summary>
		/// Opens and initializes the audio device for playing.
		/// </summary>
		public void OpenPlayer(IntPtr format)
		{
			// The caller's format is kept so AddData can convert from it. Format becomes the
			// compatible playback format, and the previous one is freed first.
			_oldFormat = format;
			if (_Format != IntPtr.Zero)
				System.Runtime.InteropServices.Marshal.FreeHGlobal(_Format);
			_Format = AudioCompressionManager.GetCompatibleFormat(_oldFormat, AudioCompressionManager.PcmFormatTag);

			// 0x10000 is CALLBACK_WINDOW, so completion messages go to the PlayerWindow. 0x4 adds
			// WAVE_MAPPED, used when a specific device id is given.
			int fdwOpen = 0x10000;
			if (_PlayerID != -1)
				fdwOpen = 0x10004;

			// The window must exist before waveOutOpen, because its handle receives the done
			// messages.
			pw = new PlayerWindow();
			pw.Open += new EventHandler(pw_Open);
			pw.Done += new WinApi.HeaderEventHandler(pw_Done);
			pw.Close += new EventHandler(pw_Close);

			CheckOutError(WinApi.waveOutOpen(ref hwo, (uint)_PlayerID, _Format, pw.Handle, IntPtr.Zero, fdwOpen));

			_state = DeviceState.Opened;

			// The buffer size is fixed here from the playback format, and every header gets that
			// many pinned bytes.
			_BufferSize = Helper.GetBufferSize(_Format, _AutoSizeBuffer, _BufferSize);
			for (int i = 0; i < hdrArr.Length; i++)
			{
				byte[] b = new byte[_BufferSize];
				dataPtr[i] = GCHandle.Alloc(b, GCHandleType.Pinned);
				hdrArr[i].lpData = dataPtr[i].AddrOfPinnedObject();
				hdrArr[i].dwBufferLength = b.Length;
				// Each header is prepared once with the full length. WriteBuffer may later shorten
				// dwBufferLength for a final partial chunk.
				CheckOutError(WinApi.waveOutPrepareHeader(hwo, ref hdrArr[i], Helper.SizeOfWaveHdr));
			}
		}

		void pw_Open(object sender, EventArgs e)
		{
			OnOpen();
		}

		void pw_Done(object sender, IntPtr hdrPtr)
		{
			// The played bytes are copied out before AddBuffers, because refilling can overwrite
			// this header's buffer.
			WinApi.WaveHdr wave = (WinApi.WaveHdr)Marshal.PtrToStructure(hdrPtr, Helper.typeOfWaveHdr);
			byte[] buffer = new byte[wave.dwBufferLength];
			Marshal.Copy(wave.lpData, buffer, 0, wave.dwBufferLength);
			AddBuffers();
			OnDone(buffer);
		}

		void pw_Close(object sender, EventArgs e)
		{
			OnClose();
		}

		void AddBuffers()
		{
			for (int i = 0; i < hdrArr.Length; i++)
			{
				// 0x01 is WHDR_DONE and 0x02 is WHDR_PREPARED. A header is free when it has
				// finished playing, or when it is prepared but has never been written.
				if ((hdrArr[i].dwFlags & 0x01) == 0x01 || hdrArr[i].dwFlags == 0x02)
					WriteBuffer(i);
			}
		}

		/// <summary>
		/// Leftover bytes from the previous chunk are used first, then the next queued chunk. An
		/// empty queued chunk ends this refill.
		/// </summary>
		private void WriteBuffer(int i)
		{
			if (pending.Length == 0)
				if (_queue.Count > 0)
				{
					pending = (byte[])_queue.Dequeue();
					if (pending.Length == 0)
						return;
				}
				else
					return;
			if (pending.Length <= _BufferSize)
			{
				Marshal.Copy(pending, 0, hdrArr[i].lpData, pending.Length);
				hdrArr[i].dwBufferLength = pending.Length;
				pending = new byte[0];
			}
			else
			{
				// A chunk larger than the buffer is split, and the rest is kept in pending. For
				// example, with a 4000-byte buffer, a 10000-byte chunk plays as 4000, 4000 and
				// 2000 bytes.
				byte[] b = pending;
				Marshal.Copy(b, 0, hdrArr[i].lpData, _BufferSize);
				hdrArr[i].dwBufferLength = _BufferSize;
				byte[] ba = new byte[b.Length - _BufferSize];
				Buffer.BlockCopy(b, _BufferSize, ba, 0, b.Length - _BufferSize);
				pending = ba;
			}
			CheckOutError(WinApi.waveOutWrite(hwo, ref hdrArr[i], Helper.SizeOfWaveHdr));
		}
		

		/// <summary>
		/// Starts playing.
		/// </summary>
		public void StartPlay()
		{
			// Only submits queued data to free headers. It calls no restart and does not change
			// the state.
			AddBuffers();
		}
		
		/// <summary>
		/// Adds data for playing.
		/// </summary>
		/// <param name="data">Data</param>
		public void AddData(byte[] data)
		{
			// Data is converted from the caller's format to the playback format before it is
			// queued.
			byte[] pcm = AudioCompressionManager.Convert(_oldFormat, _Format, data, false);
			_queue.Enqueue(pcm);
			AddBuffers();
		}

		/// <summary>
		/// Occurs when playback starts. Open.
		/// </summary>
		public event EventHandler Open;

		/// <summary>
		/// Occurs when playback stops. Close.
		/// </summary>
		public event EventHandler Close;

		/// <summary>
		/// Occurs when extends the buffer queue for playing. Done.
		/// </summary>
		public event RecorderEx.DataEventHandler Done;

		/// <summary>
		/// Raises the Open event.
		/// </summary>
		protected virtual void OnOpen()
		{
			if (Open != null) Open(this, EventArgs.Empty);
		}


		/// <summary>
		/// Raises the Close event.
		/// </summary>
		protected virtual void OnClose()
		{
			if (Close != null) Close(this, EventArgs.Empty);
		}

		/// <summary>
		/// Raises the Done event.
		/// </summary>
		/// <param name="data">Data buffer.</param>
		protected virtual void OnDone(byte[] data)
		{
			if (Done != null) Done(this, new DataEventArgs(data));
		}


		/// <summary>
		/// Closes the audio player.
		/// </summary>
		public void ClosePlayer()
		{
			// Reset must come first so every header is returned. Unprepare and close fail while
			// buffers are still queued.
			CheckOutError(WinApi.waveOutReset(hwo));
			_state = DeviceState.Stopped;
			for (int i = 0; i < hdrArr.Length; i++)
			{
				CheckOutError(WinApi.waveOutUnprepareHeader(hwo, ref hdrArr[i], Helper.SizeOfWaveHdr));
				dataPtr[i].Free();
			}
			CheckOutError(WinApi.waveOutClose(hwo));
			_state = DeviceState.Closed;
			// Leftover bytes of a split chunk are dropped so a later open does not play them.
			pending = new byte[0];
			hwo = 0;
		}

		/// <summary>
		/// Pauses playing.
		/// </summary>
		public void PausePlay()
		{
			CheckOutError(WinApi.waveOutPause(hwo));
			_state = DeviceState.Paused;
		}

		/// <summary>
		/// Resumes playing.
		/// </summary>
		public void ResumePlay()
		{
			CheckOutError(WinApi.waveOutRestart(hwo));
			_state = DeviceState.InProgress;
		}

		/// <summary>
		/// Any nonzero winmm result is raised as a WaveOutException.
		/// </summary>
		private void CheckOutError(int err)
		{
			if (err == 0)
				return;
			throw new WaveOutException(err);
		}

		/// <summary>
		/// Releases the unmanaged resources used by the PlayerEx and optionally releases the managed resources. 
		/// </summary>
		/// <param name="disposing">If true, releases both managed and unmanaged resources;  false, releases only unmanaged resources.</param>
		protected override void Dispose( bool disposing )
		{
			base.Dispose (disposing);
			if (disposing)
			{
				if (_Format != IntPtr.Zero)
					System.Runtime.InteropServices.Marshal.FreeHGlobal(_Format);
				for (int i = 0; i < hdlArr.Length; i++)
					if (hdlArr[i].IsAllocated)
						hdlArr[i].Free();
			}
		}
	}
}
