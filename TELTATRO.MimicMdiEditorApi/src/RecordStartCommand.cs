/*
 * Describes a tools-group command for recording whose menu title and tooltip switch between start
 * and stop with its checked state, plus an icon.
 */
using System.Drawing;
using TELTATRO.AppKit;

namespace TELTATRO.MimicMdiEditorApi
{
	[ToolsCommandGroup]
	public class RecordStartCommand : Command
	{
		public override string MenuTitle
		{
			get { return "Record"; }
		}

		/// <summary>
		/// The checked titles and tooltip replace the normal ones while the command is checked.
		/// </summary>
		public override string CheckedMenuTitle
		{
			get { return "Stop"; }
		}

		public override string ToolTipText
		{
			get { return "Start recording"; }
		}
		
		public override string CheckedToolTipText
		{
			get { return "Stop recording"; }
		}

		/// <summary>
		/// Returning false turns off the checked-state highlight, so only the text changes.
		/// </summary>
		public override bool HighlightCheckedState
		{
			get { return false; }
		}

		public override Image Image
		{
			get
			{ 
				return LoadImage(typeof(Resources), "Mimic\\RecordStartCommand.Image"); 
			}
		}
	}
}
