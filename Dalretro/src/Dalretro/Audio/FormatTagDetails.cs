using System;
using System.ComponentModel;

namespace Dalretro.Audio
{
	/// <summary>
	/// The FormatTagDetails structure details a waveform-audio format tag for an ACM driver.
	/// </summary>
	[Description("The FormatTagDetails structure details a waveform-audio format tag for an ACM driver.")]
	[CLSCompliant(true)]
	public struct FormatTagDetails : IComparable
	{
		/// <summary>
		/// Waveform-audio format tag.
		/// </summary>
		[Description("Waveform-audio format tag.")]
		public int FormatTag;

		/// <summary>
		/// String that describes the format tag.
		/// </summary>
		[Description("String that describes the format tag.")]
		public string FormatTagName;

		public override string ToString()
		{
			return FormatTagName;
		}

		/// <summary>
		/// Tags are ordered by number, so PCM (1) comes first.
		/// </summary>
		int IComparable.CompareTo(object obj)
		{
			if (obj is FormatTagDetails)
			{
				return FormatTag.CompareTo(((FormatTagDetails)obj).FormatTag);
			}
			return 0;
		}
	}
}
