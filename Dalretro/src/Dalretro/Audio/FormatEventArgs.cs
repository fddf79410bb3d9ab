using System;
using System.ComponentModel;

namespace Dalretro.Audio
{
	/// <summary>
	/// Provides data for the Format event.
	/// </summary>
	[Description("Provides data for the Format event.")]
	[CLSCompliant(true)]
	public class FormatEventArgs : EventArgs
	{
		private FormatDetails _FormatDetails;
		private bool _Proceed;

		/// <summary>
		/// The proceed value passed in is what the handler sees first. The handler may change it
		/// before the enumeration reads it back.
		/// </summary>
		public FormatEventArgs(FormatDetails formatDetails, bool proceed)
		{
			_FormatDetails = formatDetails;
			_Proceed = proceed;
		}

		/// <summary>
		/// Gets format details.
		/// </summary>
		[Description("Gets format details.")]
		public FormatDetails FormatDetails
		{
			get
			{
				return _FormatDetails;
			}
		}

		/// <summary>
		/// Sets true to continue enumeration or false to stop enumeration.
		/// </summary>
		[Description("Sets true to continue enumeration or false to stop enumeration.")]
		public bool Proceed
		{
			// Set to false to end the enumeration after this format. Leave it true to receive the
			// next one.
			set
			{
				_Proceed = value;
			}
			get
			{
				return _Proceed;
			}
		}
	}
}
