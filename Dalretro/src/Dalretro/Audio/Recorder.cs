using System;
using System.ComponentModel;
using System.Drawing;
using System.Text;

namespace Dalretro.Audio
{
	/// <summary>
	/// Provides methods for recording the audio file.
	/// </summary>
	[ToolboxBitmapAttribute(typeof(Recorder), "Bitmap.Recorder.ico")]
	[CLSCompliant(true)]
	public class Recorder : System.ComponentModel.Component
	{
		/// <summary>
		/// Indicates the supported bits per sample.
		/// </summary>
		public enum BitsPerSample : int
		{
			Bps8 = 8,//8 bits per sample
			Bps16 = 16,//16 bits per sample
		}

		/// <summary>
		/// Indicates the supported channels.
		/// </summary>
		public enum Channel : int
		{
			Mono = 1,//one channel
			Stereo = 2,//two channels
		}

		/// <summary>
		/// Indicates the supported samples per second.
		/// </summary>
		public enum SamplesPerSec : int
		{
			Sps8000 = 8000,//8000 samples per second
			Sps11025 = 11025,//11025 samples per second
			Sps22050 = 22050,//22050 samples per second
			Sps44100 = 44100,//44100 samples per second
		}

		/// <summary>
		/// Creates a new instance.
		/// </summary>
		public Recorder()
		{

		}

		/// <summary>
		/// Opens an audio device for recording.
		/// </summary>
		/// <returns>Zero on success.</returns>
		public int Open()
		{
			// Every instance uses the alias mywav, so two Recorder objects address the same MCI
			// device. The other commands work only after this succeeds.
			int er = WinApi.mciSendString("open new type waveaudio alias mywav", null, 0, 0);
			return er;
		}

		/// <summary>
		/// Configures the audio files with the parameters of audio recording. 
		/// </summary>
		/// <param name="channel">One of the enumerated constants from Channel enumeration.</param>
		/// <param name="bitsPerSample">One of the enumerated constants from BitsPerSample enumeration.</param>
		/// <param name="samplesPerSec">One of the enumerated constants from SamplesPerSec enumeration.</param>
		/// <returns>Zero on success.</returns>
		public int Configure(Channel channel, BitsPerSample bitsPerSample, SamplesPerSec samplesPerSec)
		{
			int channels = (int)channel;
			int bits = (int)bitsPerSample;
			int sps = (int)samplesPerSec;
			// Alignment is bytes per sample frame. For example, stereo 16-bit at 44100 gives an
			// alignment of 4 and 176400 bytes per second.
			int alignment = (channels * bits) / 8;
			int bytesperSec = sps * alignment;

			// The time format is set to milliseconds along with the PCM parameters. Values outside
			// the enums reach MCI unchecked.
			int er = WinApi.mciSendString(
				string.Format("set mywav time format ms format tag pcm channels {0} samplespersec {1} bytespersec {2} alignment {3} bitspersample {4}",
					channels, sps, bytesperSec, alignment, bits), null, 0, 0);
			return er;
		}

		/// <summary>
		/// Starts recording.
		/// </summary>
		/// <returns>Zero on success.</returns>
		public int Record()
		{
			int er = WinApi.mciSendString("record mywav", null, 0, 0);
			return er;
		}

		/// <summary>
		/// Stops recording.
		/// </summary>
		/// <returns>Zero on success.</returns>
		public int Stop()
		{
			int er = WinApi.mciSendString("stop mywav", null, 0, 0);
			return er;
		}

		/// <summary>
		/// Saves the recorded data to the audio file.
		/// </summary>
		/// <param name="fileName">The audio file name where the recorded data will be saved.</param>
		/// <returns>Zero on success.</returns>
		public int Save(string fileName)
		{
			// Quote characters are removed so the name cannot close the quoted argument early and
			// add further MCI words.
			string safeName = fileName == null ? null : fileName.Replace("\"", "");
			int er = WinApi.mciSendString("save mywav \"" + safeName + "\"", null, 0, 0);
			return er;
		}

		/// <summary>
		/// Closes all audio device.
		/// </summary>
		/// <returns>Zero on success.</returns>
		public int Close()
		{
			int er = WinApi.mciSendString("close mywav", null, 0, 0);
			return er;
		}

		/// <summary>
		/// Returns true if recording or false otherwise.
		/// </summary>
		[Description("Returns true if recording or false otherwise.")]
		public bool IsRecording
		{
			get
			{
				// Any other mode text, including an empty status, counts as not recording.
				return Status == "recording";
			}
		}

		/// <summary>
		/// Gets current device status.
		/// </summary>
		[Description("Gets current device status.")]
		public string Status
		{
			get
			{
				int er;
				int size = 128;
				StringBuilder sb = new StringBuilder(size);
				// The returned error code is not checked. The result is whatever text MCI placed
				// in the 128-character buffer.
				er = WinApi.mciSendString("status mywav mode", sb, size, 0);
				return sb.ToString();
			}
		}

		/// <summary>
		/// Returns the text descrition of a error.
		/// </summary>
		/// <param name="err">MCI error.</param>
		/// <returns></returns>
		public static string GetErrorString(int err)
		{
			int size = 256;
			StringBuilder sb = new StringBuilder(size);
			// Text longer than the 256-character buffer is cut off by the call.
			WinApi.mciGetErrorString(err, sb, size);
			return sb.ToString();
		}
	}
}
