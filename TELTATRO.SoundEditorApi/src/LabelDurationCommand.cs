/*
 * View-group label for the duration, shown as a text control, whose menu title pairs the localized
 * word with a zero time.
 */
using System;
using TELTATRO.AppKit;
using TELTATRO.CoreKit;

namespace TELTATRO.SoundEditorApi
{
	[ViewCommandGroup]
	public class LabelDurationCommand : TELTATRO.AppKit.Command
	{
		public override string MenuTitle
		{
			get
			{
				// new TimeSpan() is zero, so the title always shows the label followed by zero
				// time.
				return string.Format("{0}: {1:t2}", Strings.Get(3, "Duration"), StringHelpers.TimeSpanToString(new TimeSpan()));
			}
		}

		public override string ToolTipText
		{
			get
			{
				return Strings.Get(4, "Duration");
			}
		}

		public override CommandControlType PrimaryControlType
		{
			get
			{
				return CommandControlType.Text;
			}
		}
	}
}
