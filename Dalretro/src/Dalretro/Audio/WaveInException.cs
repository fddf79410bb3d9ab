using System;
using System.Text;

namespace Dalretro.Audio
{
	/// <summary>
	/// The exception that is thrown when there is a Waveform-audio input error. 
	/// </summary>
	[Serializable]
	public class WaveInException : AudioException
	{
		private int _errorCode;

		/// <summary>
		/// Creates a new instance of WaveInException.
		/// </summary>
		/// <param name="errorCode">Exception error code</param>
		public WaveInException(int errorCode)
		{
			_errorCode = errorCode;
		}

		/// <summary>
		/// Gets the error code.
		/// </summary>
		public int ErrorCode
		{
			get { return _errorCode; }
		}

		/// <summary>
		/// Gets the message.
		/// </summary>
		public override string Message
		{
			// The text is looked up again from the error code on every read, and it is limited to
			// 256 characters.
			get
			{
				int size = 256;
				StringBuilder sb = new StringBuilder(size);
				WinApi.waveInGetErrorText(_errorCode, sb, size);
				return sb.ToString();
			}
		}
	}
}
