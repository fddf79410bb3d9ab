/*
 * Declares three vertical text alignment commands (top, middle and bottom), each giving only a
 * menu title and a tooltip, and the shared attribute puts each one in the format command group.
 */
using TELTATRO.AppKit;

namespace TELTATRO.XmlTextApi
{
	// The text-formatting commands of the kit; the text views handle them.
	[FormatCommandGroup]
	public class FormatVerticalAlignTopCommand : Command
	{
		public override string MenuTitle => "Align Text Top";
		public override string ToolTipText => "Align the text to the top";
	}

	[FormatCommandGroup]
	public class FormatVerticalAlignMiddleCommand : Command
	{
		/// <summary>
		/// Only this command's tooltip differs in wording from its menu title, describing vertical
		/// centring rather than a middle edge.
		/// </summary>
		public override string MenuTitle => "Align Text Middle";
		public override string ToolTipText => "Center the text vertically";
	}

	[FormatCommandGroup]
	public class FormatVerticalAlignBottomCommand : Command
	{
		public override string MenuTitle => "Align Text Bottom";
		public override string ToolTipText => "Align the text to the bottom";
	}
}
