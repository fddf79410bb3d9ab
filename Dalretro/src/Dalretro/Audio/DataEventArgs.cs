using System;

namespace Dalretro.Audio
{
	/// <summary>
	/// Provides the data of a recorded or played buffer.
	/// </summary>
	[CLSCompliant(true)]
	public class DataEventArgs : EventArgs
	{
		private byte[] _Data;

		public DataEventArgs(byte[] data)
		{
			_Data = data;
		}

		/// <summary>
		/// Gets the buffer's bytes, in the device's format.
		/// </summary>
		public byte[] Data
		{
			get { return _Data; }
		}
	}
}
