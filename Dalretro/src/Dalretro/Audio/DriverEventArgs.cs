using System;
using System.ComponentModel;

namespace Dalretro.Audio
{
	/// <summary>
	/// Provides data for the Driver event.
	/// </summary>
	[Description ( "Provides data for the Driver event." )] 
	[CLSCompliant(true)]
	public class DriverEventArgs : EventArgs
	{
		private DriverDetails _DriverDetails;	// Driver details.

		/// <summary>
		/// Handlers read and change this value; the enumeration stops after the handler when it is
		/// false.
		/// </summary>
		private bool _Proceed;	// Sets true to continue enumeration or false to stop enumeration.

		/// <summary>
		/// The proceed value passed in is the starting value a handler sees, and OnDriver passes
		/// true.
		/// </summary>
		public DriverEventArgs ( DriverDetails driverDetails, bool proceed )
		{
			this._DriverDetails = driverDetails;
			this._Proceed = proceed;
		}

		/// <summary>
		/// Gets driver details.
		/// </summary>
		[Description ( "Gets driver details." )] 
		public DriverDetails DriverDetails 
		{
			get
			{
				return _DriverDetails ;
			}
		}

		/// <summary>
		/// Sets true to continue enumeration or false to stop enumeration.
		/// </summary>
		[Description ( "Sets true to continue enumeration or false to stop enumeration." )] 
		public bool Proceed 
		{
			get
			{
				return _Proceed ;
			}
			// Setting false makes the callback return false, which ends the driver enumeration
			// after this entry.
			set
			{
				_Proceed = value ;
			}
		}
	} //class
} //namespace

//end of DriverEventArgs.cs
