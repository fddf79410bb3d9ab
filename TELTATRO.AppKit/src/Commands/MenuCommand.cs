using TELTATRO.AppKit;

namespace TELTATRO.AppControls
{
	/// <summary>
	/// A command that stands for a submenu: a menu item whose drop-down its PostInit fills, or a
	/// drop-down button on a tool strip.
	/// </summary>
	public class MenuCommand : Command
	{
		public override CommandControlType PrimaryControlType => CommandControlType.DropDownButton;
	}
}
