/*
 * Plain data holder for a video's descriptive metadata, duration, frame size and stream settings.
 * Most values are strings, while Duration is a TimeSpan and Width and Height are integers.
 */
using System;

namespace TELTATRO.MimicCompilerKit
{
	public class VideoInfo
	{
		public string Title { get; set; }
		public string Footage { get; set; }
		public string Producer { get; set; }
		public string Music { get; set; }
		public TimeSpan Duration { get; set; }
		public string Start { get; set; }

		public string VideoBitrate { get; set; }
		public string AudioBitrate { get; set; }

		public string InputType { get; set; }

		public int Width { get; set; }
		public int Height { get; set; }
		public string VideoCodec { get; set; }
		public string AudioCodec { get; set; }
		public string FrameRate { get; set; }
		public string SamplingRate { get; set; }
		public string Channel { get; set; }
	}
}
