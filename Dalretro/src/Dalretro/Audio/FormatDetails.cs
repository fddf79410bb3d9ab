using System;
using System.ComponentModel;

namespace Dalretro.Audio
{
	/// <summary>
	/// The FormatDetails structure details a waveform-audio format
	/// for a specific format tag for an ACM (AudioCompressionManager) driver.
	/// </summary>
	[Description("The FormatDetails structure details a waveform-audio format for a specific format tag for an ACM (AudioCompressionManager) driver.")]
	[CLSCompliant(true)]
	public struct FormatDetails : IComparable
	{
		/// <summary>
		/// When true, ToString puts the format tag's name in front of FormatName.
		/// </summary>
		private bool _showFormatTag;
		/// <summary>
		/// Holds the tag name after the first lookup in ToString. Because this is a struct, the
		/// cached name stays only in the copy that did the lookup.
		/// </summary>
		private string _formatTagName;

		/// <summary>
		/// Index of the format to retrieve details for.
		/// The index ranges from zero to one less than the number of standard
		/// formats supported by an ACM driver for a format tag.
		/// </summary>
		[Description("Index of the format to retrieve details for. The index ranges from zero to one less than the number of standard formats supported by an ACM driver for a format tag.")]
		public int FormatIndex;

		/// <summary>
		/// Waveform-audio format tag that the FormatDetails structure describes.
		/// </summary>
		[Description("Waveform-audio format tag that the FormatDetails structure describes.")]
		public int FormatTag;

		/// <summary>
		/// Driver-support flags specific to the specified format.
		/// </summary>
		[Description("Driver-support flags specific to the specified format.")]
		public int Support;

		/// <summary>
		/// Handle of the format structure that will receive the format details.
		/// </summary>
		[Description("Handle of the format structure that will receive the format details.")]
		public IntPtr FormatHandle;

		/// <summary>
		/// String that describes the format for the FormatTag type.
		/// </summary>
		[Description("String that describes the format for the FormatTag type.")]
		public string FormatName;

		public int Driver;

		/// <summary>
		/// Formats are ordered by format tag, then sample rate, then bits per sample, then
		/// channels, then average bytes per second. Both handles must point to valid format
		/// structures.
		/// </summary>
		int IComparable.CompareTo(object obj)
		{
			if (obj is FormatDetails)
			{
				FormatDetails f = (FormatDetails)obj;
				WaveFormat wf1 = AudioCompressionManager.GetWaveFormat(FormatHandle);
				WaveFormat wf2 = AudioCompressionManager.GetWaveFormat(f.FormatHandle);

				int ret = wf1.wFormatTag.CompareTo(wf2.wFormatTag);
				if (ret == 0)
				{
					ret = wf1.nSamplesPerSec.CompareTo(wf2.nSamplesPerSec);
					if (ret == 0)
					{
						ret = wf1.wBitsPerSample.CompareTo(wf2.wBitsPerSample);
						if (ret == 0)
						{
							ret = wf1.nChannels.CompareTo(wf2.nChannels);
							if (ret == 0)
							{
								ret = wf1.nAvgBytesPerSec.CompareTo(wf2.nAvgBytesPerSec);
							}
						}
					}
				}
				return ret;
			}
			// Any object that is not a FormatDetails compares as equal instead of throwing.
			return 0;
		}

		public bool ShowFormatTag
		{
			set
			{
				_showFormatTag = value;
			}
			get
			{
				return _showFormatTag;
			}
		}

		public override string ToString()
		{
			if (!_showFormatTag)
			{
				return FormatName;
			}
			if (_formatTagName == null)
			{
				FormatTagDetails ftd = AudioCompressionManager.GetFormatTagDetails(FormatTag, Driver); 
				_formatTagName = ftd.FormatTagName;
			}
			// The result is the tag name and the format name, separated by one space.
			return String.Format("{0} {1}", _formatTagName, FormatName);
		}
	}
}
