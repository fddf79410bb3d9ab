/*
 * Builds a quick-preview entry that opens a list of five preview commands. CreateToolStripItem
 * makes the control a SelectCommandToolStripDropDownButton, and PostInit then fills the drop-down
 * of either that button or an ordinary ToolStripMenuItem. Each sub-command is attached to
 * Router.FirstResponder as it stands when PostInit runs, and the entries appear in the order
 * added: whole movie, this frame, this frame and the rest, plus five, plus ten.
 */
using System.Drawing;
using TELTATRO.AppKit;
using System.Windows.Forms;

namespace TELTATRO.MimicMdiEditorApi
{
	[ProjectCommandGroup]
	public class FileQuickPreviewMovieSelectCommand : Command
	{
		public override Image Image
		{
			get 
			{ 
				return LoadImage(typeof(Resources), "Mimic\\FileQuickPreviewMovieCommand.Image"); 
			}
		}

		public override string MenuTitle
		{
			get { return "Quick-preview Movie"; }
		}

		public override string ToolTipText
		{
			get { return "Quick-Preview Movie"; }
		}

		/// <summary>
		/// The control is always the drop-down button type, whatever ToolStrip is passed in.
		/// </summary>
		protected override ToolStripItem CreateToolStripItem(ToolStrip menu)
		{
			return new SelectCommandToolStripDropDownButton();
		}

		public override void PostInit(ToolStripItem item)
		{
			base.PostInit(item);
			// Only the drop-down button branch also sets a Command on the item itself.
			if (item is SelectCommandToolStripDropDownButton)
			{
				SelectCommandToolStripDropDownButton ddi = item as SelectCommandToolStripDropDownButton;
				// The button's Command is a separate FileQuickPreviewMovieCommand instance from
				// the one added to the list below.
				ddi.Command = new FileQuickPreviewMovieCommand();
				new FileQuickPreviewMovieCommand().AddTo(Router.FirstResponder, ddi.DropDown);
				new FileQuickPreviewMovieThisFrameCommand().AddTo(Router.FirstResponder, ddi.DropDown);
				new FileQuickPreviewMovieThisFrameAndRestCommand().AddTo(Router.FirstResponder, ddi.DropDown);
				new FileQuickPreviewMovieThisFrameAndFiveMoreCommand().AddTo(Router.FirstResponder, ddi.DropDown);
				new FileQuickPreviewMovieThisFrameAndTenMoreCommand().AddTo(Router.FirstResponder, ddi.DropDown);
				// Ending here keeps the button from also going through the menu-item branch.
				return;
			}
			// A menu item gets the same five entries but no Command of its own; any other item
			// type is left without sub-commands.
			if (item is ToolStripMenuItem)
			{
				ToolStripMenuItem tsi = item as ToolStripMenuItem;
				new FileQuickPreviewMovieCommand().AddTo(Router.FirstResponder, tsi.DropDown);
				new FileQuickPreviewMovieThisFrameCommand().AddTo(Router.FirstResponder, tsi.DropDown);
				new FileQuickPreviewMovieThisFrameAndRestCommand().AddTo(Router.FirstResponder, tsi.DropDown);
				new FileQuickPreviewMovieThisFrameAndFiveMoreCommand().AddTo(Router.FirstResponder, tsi.DropDown);
				new FileQuickPreviewMovieThisFrameAndTenMoreCommand().AddTo(Router.FirstResponder, tsi.DropDown);
			}
		}
	}
}
