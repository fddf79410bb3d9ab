/*
 * Defines a format-group toggle for adjusting shape timespans automatically when the frame
 * timespan changes, with a menu title, tooltip, icon and a check-box control type.
 */
using System;
using System.Drawing;
using TELTATRO.AppKit;

namespace TELTATRO.MimicMdiEditorApi
{
	[FormatCommandGroup]
	public class FormatToggleAutoChangeShapeTimeSpanCommand : Command
	{
		public override string MenuTitle
		{
			get 
			{ 
				return "Auto-adjust Object Timespan"; 
			}
		}

		public override string ToolTipText
		{
			get
			{
				return "Adjust shape timespans automatically when frame timespan changes";
			}
		}

		/// <summary>
		/// Returning CheckBox makes this command's primary control a check box rather than the base
		/// control type.
		/// </summary>
		public override CommandControlType PrimaryControlType
		{
			get
			{
				return CommandControlType.CheckBox;
			}
		}

		public override Image Image
		{
			get 
			{ 
				return LoadImage(typeof(Resources), "Mimic\\FormatToggleAutoChangeShapeTimeSpanCommand.Image"); 
			}
		}
	}
}
