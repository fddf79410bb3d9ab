using System;
using System.Drawing;
using System.Text;
using System.ComponentModel;

namespace Dalretro.Audio
{
	/// <summary>
	/// Media player (this version supports only mp3 files) 
	/// </summary>
	[System.Drawing.ToolboxBitmap(typeof(Player), "Bitmap.Player.ico")] //will be used when component is inserted into a toolbox
	[CLSCompliant(true)]
	public class Player : System.ComponentModel.Component
	{
		#region Private Fields

		/// <summary>
		/// Starts empty rather than null so the open command in Play always builds a string;
		/// nothing here checks that the name is set.
		/// </summary>
		private String _FileName = String.Empty;

		#endregion

		//Constructor
		public Player()
		{
		}
		
		#region Public Properties
		/// <summary>
		/// Gets or sets file name for playing
		/// </summary>
		[Description("Gets or sets file name for playing.")]
		public string FileName
		{
			get
			{
				return _FileName;
			}
			set
			{
				_FileName = value;
			}
		}
		#endregion

		#region Public Methods
		/// <summary>
		/// Pauses a song that was playing.
		/// </summary>
		/// <returns></returns>
		public int Pause()
		{
			// Every command targets the alias "song" opened by Play; before Play succeeds MCI
			// returns an error code instead of acting.
			return WinApi.mciSendString("pause song", null, 0, 0);
		}

		/// <summary>
		/// Plays a song
		/// </summary>
		/// <returns></returns>
		public int Play()
		{
			int err;
			// Close runs first so the alias "song" is free; opening an alias that is already open
			// fails. Its error is overwritten because closing when nothing is open is expected.
			err = Close();  //Close the song if was playing
			// The name is wrapped in quotes so paths with spaces reach MCI as one argument.
			err = WinApi.mciSendString("open \"" + _FileName + "\" alias song", null, 0, 0);
			// Only the result of play is returned; a failed open shows up here as the play error,
			// since "song" never opened.
			err = WinApi.mciSendString("play song", null, 0, 0);
			return err;
		}

		/// <summary>
		/// Stops the song
		/// </summary>
		/// <returns></returns>
		public int Stop()
		{
			return WinApi.mciSendString("stop song", null, 0, 0);
		}

		/// <summary>
		/// Close the current device
		/// </summary>
		/// <returns></returns>
		public int Close()
		{
			// Only the "song" alias is released; other MCI devices in the process stay open.
			int err;
			err = WinApi.mciSendString("close song", null, 0, 0);
			return err;
		}

		/// <summary>
		/// Recommences playing of a song paused
		/// </summary>
		/// <returns></returns>
		public int Resume()
		{
			return WinApi.mciSendString("resume song", null, 0, 0);
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// Gets the current device name being used to play
		/// </summary>
		[Description("Gets the current device name being used to play.")]
		public string DeviceName
		{
			get
			{
				// A 128-character buffer is passed with its length so MCI cannot write past it;
				// longer replies come back truncated or fail.
				int cch=128;
				System.Text.StringBuilder sb;
				sb = new System.Text.StringBuilder(cch);
				WinApi.mciSendString("sysinfo song installname", sb, cch, 0);
				return sb.ToString();
			}
		}
		/// <summary>
		/// Gets or Sets the current speed of the device in frames per second 
		/// </summary>
		[Description("Gets or Sets the current speed of the device in frames per second.")]
		[System.ComponentModel.DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[System.ComponentModel.Browsable(false)]
		public int Speed
		{
			get
			{
				try
				{
					int cch=128;
					System.Text.StringBuilder sb;
					sb = new System.Text.StringBuilder(cch);
					WinApi.mciSendString("status song speed", sb, cch, 0);
					// An empty or non-numeric reply, such as when no song is open, makes Parse
					// throw, so the getter returns -1.
					return Int32.Parse(sb.ToString());
				}
				catch
				{
					return -1;
				}
			}
			set
			{
				// The value is appended as text with no range check; MCI rejects what the device
				// does not support.
				WinApi.mciSendString("set song speed " + value, null, 0, 0);
			}
		}
		/// <summary>
		/// Gets or sets the average volume to the left and right speaker
		/// </summary>
		[System.ComponentModel.Browsable(false)]
		[System.ComponentModel.DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("Gets or sets the average volume to the left and right speaker.")]
		public int Volume
		{
			get
			{
				try
				{
					int cch=128;
					System.Text.StringBuilder sb;
					sb = new System.Text.StringBuilder(cch);
					WinApi.mciSendString("status song volume", sb, cch, 0);
					return Int32.Parse(sb.ToString());
				}
				catch
				{
					return -1;
				}
			}
			set
			{
				// Sets left and right together; the getter reads the same value back, or -1 when
				// the reply cannot be parsed.
				WinApi.mciSendString("setaudio song volume to " + value,null, 0, 0);
			}
		}
		/// <summary>
		/// Gets or Sets the current volume of the left speaker
		/// </summary>
		[Description("Gets or sets the average volume to the left speaker.")]
		[System.ComponentModel.DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[System.ComponentModel.Browsable(false)]
		public int LeftVolume
		{
			get
			{
				try
				{
					int cch=128;
					System.Text.StringBuilder sb;
					sb = new System.Text.StringBuilder(cch);
					WinApi.mciSendString("status song left volume", sb, cch, 0);
					return Int32.Parse(sb.ToString());
				}
				catch
				{
					return -1;
				}
			}
			set
			{
				WinApi.mciSendString("setaudio song left volume to " + value, null, 0, 0);
			}
		}
		/// <summary>
		/// Gets or Sets the current volume of the right speaker
		/// </summary>
		/// <value></value>
		[System.ComponentModel.Browsable(false)]
		[System.ComponentModel.DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("Gets or sets the average volume to the right speaker.")]
		public int RightVolume
		{
			get
			{
				try
				{
					int cch=128;
					System.Text.StringBuilder sb;
					sb = new System.Text.StringBuilder(cch);
					WinApi.mciSendString("status song right volume", sb, cch, 0);
					return Int32.Parse(sb.ToString());
				}
				catch
				{
					return -1;
				}
			}
			set
			{
				WinApi.mciSendString("setaudio song right volume to " + value, null, 0, 0);
			}
		}
		/// <summary>
		/// Gets the current position in milliseconds 
		/// </summary>
		[Description("Gets the current position in milliseconds.")]
		public int PositionInMS
		{
			get
			{
				try
				{
					int cch=128;
					System.Text.StringBuilder sb;
					sb = new System.Text.StringBuilder(cch);
					// The time format is set on each read so the reply is always in milliseconds,
					// whatever format was set earlier.
					WinApi.mciSendString("set song time format milliseconds", null, 0, 0);
					WinApi.mciSendString("status song position", sb, cch, 0);
					return Int32.Parse(sb.ToString());
				}
				catch
				{
					return -1;
				}
			}
		}
		/// <summary>
		/// Change the current position, in milliseconds
		/// </summary>
		/// <param name="mS"></param>
		/// <returns></returns>
		public int ChangePosition(int mS)
		{
			//------------------------------------------------------------------------------
			// If playing - play continues at the specified position.
			// If not playing - device seeks to the specified position, this is cued
			//------------------------------------------------------------------------------
			if (IsPlaying == true)
			{
				// mS is sent without setting the time format; it is read as milliseconds only if
				// PositionInMS or other code set that format before.
				return WinApi.mciSendString("play song from " + mS, null, 0, 0);
			}
			else
			{
				return WinApi.mciSendString("seek song to " + mS, null, 0, 0);
			}
		}
		/// <summary>
		/// Returns true if playing or false otherwise
		/// </summary>
		[Description("Returns true if playing or false otherwise.")]
		public bool IsPlaying 
		{
			get
			{ 
				// Compares with the exact text MCI reports for the mode; any other state, or an
				// empty reply when nothing is open, gives false.
				return (Status == "playing");
			}
		}
		/// <summary>
		/// Gets current device status
		/// </summary>
		[Description("Gets current device status.")]
		public string Status
		{
			get
			{
				int cch=128;
				System.Text.StringBuilder sb;
				sb = new System.Text.StringBuilder(cch);
				WinApi.mciSendString("status song mode", sb, cch, 0);
				return sb.ToString();
			}
		}
		/// <summary>
		/// Close all audio devices
		/// </summary>
		/// <returns></returns>
		public int CloseAudioDevices()
		{
			// Closes every MCI device opened by this process, not only the "song" alias of this
			// instance.
			return WinApi.mciSendString("close all", null, 0, 0);
		}
		/// <summary>
		/// Gets audio file duration in milliseconds 
		/// </summary>
		[Description("Gets audio file duration in milliseconds.")]
		public int DurationInMS 
		{
			get
			{ // Returns the length of the file in milliseconds 
				try
				{
					int cch=128;
					System.Text.StringBuilder sb;
					sb = new System.Text.StringBuilder(cch);
					// The length comes in the current time format, which is milliseconds only
					// after PositionInMS has set it.
					WinApi.mciSendString("status song length", sb, cch, 0);
					return Int32.Parse(sb.ToString());
				}
				catch
				{
					return -1;
				}
			}
		}
		#endregion

		#region Public Static Methods
		/// <summary>
		/// Provides a standardized way to obtain the description of MCI error codes.
		/// </summary>
		/// <param name="err">Error code.</param>
		/// <returns>Error description.</returns>
		public static string GetErrorString(int err)
		{
			int size=256;
			System.Text.StringBuilder sb;
			sb=new System.Text.StringBuilder(size);
			// The return value is ignored; for an unknown code the buffer stays empty and an empty
			// string is returned.
			WinApi.mciGetErrorString(err, sb, size);
			return sb.ToString();
		}
		#endregion
	}
}
