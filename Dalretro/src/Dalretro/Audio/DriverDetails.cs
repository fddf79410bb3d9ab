using System;
using System.ComponentModel;

namespace Dalretro.Audio
{
	/// <summary>
	/// The DriverDetails structure describes the features of an ACM driver.
	/// </summary>
	[Description("The DriverDetails structure describes the features of an ACM driver.")]
	[CLSCompliant(true)]
	public struct DriverDetails:System.IComparable
	{
		/// <summary>
		/// Version of the ACM for which this driver was compiled. 
		/// The version number is a hexadecimal number in the format 0xAABBCCCC, where AA is the major version number, 
		/// BB is the minor version number, and CCCC is the build number. 
		/// The version parts (major, minor, and build) should be displayed as decimal numbers.
		/// </summary>
		[Description("Version of the ACM for which this driver was compiled. The version number is a hexadecimal number in the format 0xAABBCCCC, where AA is the major version number, BB is the minor version number, and CCCC is the build number. The version parts (major, minor, and build) should be displayed as decimal numbers.")]
		public int Acm;
		
		/// <summary>
		/// Version of the driver.
		/// </summary>
		[Description("Version of the driver.")]
		public string DriverVersion;
		/// <summary>
		/// Support flags for the driver.
		/// </summary>
		[Description("Support flags for the driver.")]
		public int Support;
		
		/// <summary>
		/// Number of unique format tags supported by this driver.
		/// </summary>
		[Description("Number of unique format tags supported by this driver.")]
		public int FormatTags;
		
		/// <summary>
		/// Number of unique filter tags supported by this driver.
		/// </summary>
		[Description("Number of unique filter tags supported by this driver.")]
		public int FilterTags;
		
		/// <summary>
		/// Handle to a custom icon for this driver. This member can be 0.
		/// </summary>
		[Description("Handle to a custom icon for this driver. This member can be 0.")]
		public int Icon;
		
		/// <summary>
		/// string that describes the short name of the driver.
		/// </summary>
		[Description("String that describes the short name of the driver.")]
		public string ShortName;
		
		
		/// <summary>
		/// string that describes the full name of the driver.
		/// </summary>
		[Description("String that describes the full name of the driver.")]
		public string LongName;
		
		
		/// <summary>
		/// string that provides copyright information for the driver.
		/// </summary>
		[Description("String that provides copyright information for the driver.")]
		public string Copyright;
		
		/// <summary>
		/// string that provides special licensing information for the driver.
		/// </summary>
		[Description("String that provides special licensing information for the driver.")]
		public string Licensing;
		
		/// <summary>
		/// string that provides special feature information for the driver.
		/// </summary>
		[Description("String that provides special feature information for the driver.")]
		public string Features;

		/// <summary>
		/// Returns the current instance in a printable format
		/// </summary>
		/// <returns>A string describing the current instance's value</returns>
		public override string ToString() 
		{
			// Returns ShortName so lists and combo boxes show the short name. A null ShortName
			// gives null.
			return this.ShortName;
		}

		public int Driver;


		/// <summary>
		/// Orders drivers by ShortName, so sorting a list of them sorts by short name. Any
		/// non-DriverDetails object compares as equal. A null ShortName on this instance throws
		/// NullReferenceException.
		/// </summary>
		int System.IComparable.CompareTo(object obj)
		{
			if(obj is DriverDetails)
			{
				DriverDetails d2 =(DriverDetails) obj;
				// String.CompareTo follows the current culture, so the order can change with the
				// locale.
				return this.ShortName.CompareTo(d2.ShortName);
			}
			else
			{
				return 0;
			}
		}
	}
}
