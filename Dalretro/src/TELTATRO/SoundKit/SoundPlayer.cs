/*
 * Plays a WAVE image held in a MemoryStream through PlayerEx, reports the sample position after
 * each finished buffer, and can close the device once playback reaches the file's duration.
 */
using System;
using A = Dalretro.Audio;
using System.IO;

namespace TELTATRO.SoundKit
{
	public class SoundPlayer
	{
		#region Members
		A.PlayerEx mPlayer;
		long mSoundDuration;
		#endregion Members

		#region Properties

		public bool IsPaused
		{
			get
			{
				return mPlayer.State == A.DeviceState.Paused;
			}
		}

		public bool IsPlaying
		{
			get
			{
				// Opened also counts as playing, so this reports true right after Play.
				return mPlayer.State == A.DeviceState.Opened || mPlayer.State == A.DeviceState.InProgress;
			}
		}

		#endregion Properties

		public event PlayedPortionDelegate PlayedPortionEvent;
		public event FinishedDelegate FinishedEvent;
		#region Constructors

		public SoundPlayer()
		{
			mPlayer = new A.PlayerEx();
			mPlayer.Done += new A.RecorderEx.DataEventHandler(mPlayer_Done);
		}

		#endregion Constructors

		#region Methods

		/// <summary>
		/// Runs once for each finished buffer. Playback is stopped here only when someone listens
		/// to FinishedEvent and the millisecond position has reached the duration read in Play.
		/// </summary>
		private void mPlayer_Done(object sender, A.DataEventArgs e)
		{
			long samples = mPlayer.GetPosition(A.TimeFormat.Samples);
			long ms = mPlayer.GetPosition(A.TimeFormat.Milliseconds);

			if (PlayedPortionEvent != null)
				PlayedPortionEvent(samples);
			if (FinishedEvent != null)
				if (ms >= mSoundDuration)
					Stop();
		}

		public void Pause()
		{
			mPlayer.PausePlay();
		}

		public void Play(MemoryStream ms)
		{
			A.WaveReader wr = new A.WaveReader(ms);
			IntPtr format = IntPtr.Zero;
			try
			{
				// All data is added in a single AddData call before the finally block frees the
				// format read from the stream.
				format = wr.ReadFormat();
				mSoundDuration = wr.GetDurationInMS();
				mPlayer.OpenPlayer(format);
				byte[] bytes = wr.ReadData();
				mPlayer.AddData(bytes);
				mPlayer.StartPlay();
			}
			finally
			{
				if (format != IntPtr.Zero)
					System.Runtime.InteropServices.Marshal.FreeHGlobal(format);
			}
		}

		public void Resume()
		{
			mPlayer.ResumePlay();
		}

		public void Stop()
		{
			// A closed player is skipped, so repeated Stop calls raise FinishedEvent only once,
			// and listeners run before the device is closed.
			if (mPlayer.State != A.DeviceState.Closed)
			{
				if (FinishedEvent != null)
					FinishedEvent();
				mPlayer.ClosePlayer();
			}
		}

		#endregion Methods

		#region Delegates

		public delegate void PlayedPortionDelegate(long pos);
		public delegate void FinishedDelegate();

		#endregion Delegates
	}
}
