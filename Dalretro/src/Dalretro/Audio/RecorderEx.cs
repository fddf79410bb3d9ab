using System;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace Dalretro.Audio
{
	/// <summary>
	/// RecorderEx is a component for recording sound from an audio input device in a chosen format;
	/// each filled buffer is handed out through the Data event.
	/// </summary>
	[Description("RecorderEx is a component for recording sound from an audio input device in a chosen format.")]
	[CLSCompliant(true)]
	public class RecorderEx : Component
	{
		public delegate void DataEventHandler(object sender, DataEventArgs e);

		/// <summary>
		/// Gets one audio recorder name by index; -1 is the wave mapper.
		/// </summary>
		public static string GetRecorderName(int index)
		{
			WinApi.WaveInCaps caps = new WinApi.WaveInCaps();
			WinApi.waveInGetDevCaps(index, ref caps, Helper.SizeOfWaveInCaps);
			return caps.szPname;
		}

		/// <summary>
		/// Gets the number of audio recorders installed in system.
		/// </summary>
		[Description("Gets the number of audio recorders installed in system.")]
		public static int RecorderCount
		{
			get { return WinApi.waveInGetNumDevs(); }
		}

		private DeviceState _state = DeviceState.Closed;
		private int _RecorderID = -1;
		private IntPtr _Format = IntPtr.Zero;
		private int _BufferSize;
		private int hwi = 0;
		private RecorderWindow rw;

		/// <summary>
		/// Three headers rotate, as in PlayerEx; the array is pinned while the device holds them.
		/// </summary>
		WinApi.WaveHdr[] hdrArr = new WinApi.WaveHdr[3];
		GCHandle hdrHandle;
		GCHandle[] dataPtr = new GCHandle[3];

		public DeviceState State
		{
			get { return _state; }
		}

		/// <summary>
		/// Gets or sets the current recorder. If -1 the system uses suitable recorder.
		/// </summary>
		[DefaultValue(-1)]
		[Description("Gets or sets the current recorder. If -1 the system uses suitable recorder.")]
		public int RecorderID
		{
			get { return _RecorderID; }
			set { _RecorderID = value; }
		}

		/// <summary>
		/// Gets or sets the pointer to the recording format; the caller keeps ownership.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public IntPtr Format
		{
			get { return _Format; }
			set { _Format = value; }
		}

		/// <summary>
		/// Gets the recording format as bytes.
		/// </summary>
		public byte[] FormatBytes()
		{
			return AudioCompressionManager.FormatBytes(_Format);
		}

		/// <summary>
		/// Retrieves the current position of recording, in milliseconds when the device answers in
		/// another format (as PlayerEx.GetPosition).
		/// </summary>
		public long GetPosition(TimeFormat time)
		{
			if (hwi == 0)
				return 0;
			WinApi.MmTime mmt = new WinApi.MmTime();
			mmt.wType = time;
			CheckInError(WinApi.waveInGetPosition(hwi, ref mmt, Helper.SizeOfMmTime));
			if (mmt.wType == time)
				return mmt.ms;
			WaveFormat wf = AudioCompressionManager.GetWaveFormat(_Format);
			return (mmt.ms * 1000L) / wf.nAvgBytesPerSec;
		}

		/// <summary>
		/// Opens the device and starts recording, or resumes a paused recording.
		/// </summary>
		public void StartRecord()
		{
			if (_state == DeviceState.Paused)
			{
				CheckInError(WinApi.waveInStart(hwi));
				_state = DeviceState.InProgress;
				return;
			}
			// The window receives the device's messages; it is kept for the next start when opening
			// fails, and closed with the device.
			if (rw == null)
			{
				rw = new RecorderWindow();
				rw.Open += new EventHandler(rw_Open);
				rw.Data += new WinApi.HeaderEventHandler(rw_Data);
				rw.Close += new EventHandler(rw_Close);
			}
			// 0x10000 is CALLBACK_WINDOW; 0x4 adds WAVE_MAPPED for a specific device id.
			int fdwOpen = _RecorderID == -1 ? 0x10000 : 0x10004;
			CheckInError(WinApi.waveInOpen(ref hwi, (uint)_RecorderID, _Format, rw.Handle, IntPtr.Zero, fdwOpen));
			_state = DeviceState.Opened;
			_BufferSize = Helper.GetBufferSize(_Format, true, Helper.MinBuffer);
			hdrHandle = GCHandle.Alloc(hdrArr, GCHandleType.Pinned);
			for (int i = 0; i < hdrArr.Length; i++)
			{
				byte[] b = new byte[_BufferSize];
				dataPtr[i] = GCHandle.Alloc(b, GCHandleType.Pinned);
				hdrArr[i] = new WinApi.WaveHdr();
				hdrArr[i].lpData = dataPtr[i].AddrOfPinnedObject();
				hdrArr[i].dwBufferLength = b.Length;
				CheckInError(WinApi.waveInPrepareHeader(hwi, ref hdrArr[i], Helper.SizeOfWaveHdr));
				CheckInError(WinApi.waveInAddBuffer(hwi, ref hdrArr[i], Helper.SizeOfWaveHdr));
			}
			CheckInError(WinApi.waveInStart(hwi));
			_state = DeviceState.InProgress;
		}

		/// <summary>
		/// Pauses recording; StartRecord resumes it.
		/// </summary>
		public void PauseRecord()
		{
			if (_state != DeviceState.InProgress)
				return;
			CheckInError(WinApi.waveInStop(hwi));
			_state = DeviceState.Paused;
		}

		/// <summary>
		/// Stops recording and closes the device; the buffers the device returns on reset are handed
		/// out through Data first. Does nothing when no device is open.
		/// </summary>
		public void StopRecord()
		{
			if (hwi == 0)
				return;
			_state = DeviceState.Stopped;
			CheckInError(WinApi.waveInReset(hwi));
			for (int i = 0; i < hdrArr.Length; i++)
			{
				// 0x01 is WHDR_DONE.
				if ((hdrArr[i].dwFlags & 0x01) == 0x01)
					Deliver(i);
				WinApi.waveInUnprepareHeader(hwi, ref hdrArr[i], Helper.SizeOfWaveHdr);
				dataPtr[i].Free();
			}
			hdrHandle.Free();
			int h = hwi;
			hwi = 0;
			CheckInError(WinApi.waveInClose(h));
		}

		void rw_Open(object sender, EventArgs e)
		{
			OnOpen();
		}

		/// <summary>
		/// Hands out a filled buffer and gives its header back to the device while recording goes
		/// on. After StopRecord the message is late and its buffer already handed out.
		/// </summary>
		void rw_Data(object sender, IntPtr hdrPtr)
		{
			if (hwi == 0)
				return;
			for (int i = 0; i < hdrArr.Length; i++)
			{
				if (Marshal.UnsafeAddrOfPinnedArrayElement(hdrArr, i) != hdrPtr)
					continue;
				Deliver(i);
				CheckInError(WinApi.waveInAddBuffer(hwi, ref hdrArr[i], Helper.SizeOfWaveHdr));
			}
		}

		private void Deliver(int i)
		{
			byte[] data = new byte[hdrArr[i].dwBytesRecorded];
			Marshal.Copy(hdrArr[i].lpData, data, 0, data.Length);
			if (data.Length > 0)
				OnData(data);
		}

		void rw_Close(object sender, EventArgs e)
		{
			OnClose();
			if (rw != null)
			{
				rw.Dispose();
				rw = null;
			}
		}

		/// <summary>
		/// Occurs when the device opens.
		/// </summary>
		public event EventHandler Open;

		/// <summary>
		/// Occurs when the device closes.
		/// </summary>
		public event EventHandler Close;

		/// <summary>
		/// Occurs when a buffer has been recorded.
		/// </summary>
		public event DataEventHandler Data;

		protected virtual void OnOpen()
		{
			if (Open != null) Open(this, EventArgs.Empty);
		}

		protected virtual void OnClose()
		{
			if (Close != null) Close(this, EventArgs.Empty);
		}

		protected virtual void OnData(byte[] data)
		{
			if (Data != null) Data(this, new DataEventArgs(data));
		}

		private void CheckInError(int err)
		{
			if (err != 0)
				throw new WaveInException(err);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
				StopRecord();
			base.Dispose(disposing);
		}
	}
}
