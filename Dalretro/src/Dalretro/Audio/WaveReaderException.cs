using System;

namespace Dalretro.Audio
{
	/// <summary>
	/// The exception that is thrown when there is a WaveReader error. 
	/// </summary>
	[Serializable]
	public class WaveReaderException : AudioException
	{
		/// <summary>
		/// Message is overridden, so only this field is reported. The parameterless constructor
		/// leaves it empty.
		/// </summary>
		private string _message = "";

		/// <summary>
		/// Creates a new instance of WaveReaderException.
		/// </summary>
		/// <param name="message">Exception message</param>
		public WaveReaderException(string message)
		{
			// The message is not passed to the base class, so only this override returns it.
			_message = message;
		}

		/// <summary>
		/// Creates a new instance of WaveReaderException.
		/// </summary>
		public WaveReaderException()
			: this("")
		{
		}

		/// <summary>
		/// Gets the message.
		/// </summary>
		public override string Message
		{
			get { return _message; }
		}
	}
}
