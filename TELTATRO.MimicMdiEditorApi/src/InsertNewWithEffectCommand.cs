/*
 * Builds an Effect entry that opens a list of rectangle effect commands from CaptureEditorApi.
 * CreateToolStripItem returns a SelectCommandToolStripDropDownButton, and PostInit picks the
 * drop-down of either that button or a ToolStripMenuItem and fills it. The list holds four or five
 * entries depending on the branding.
 */
using System.Drawing;
using System.Windows.Forms;
using TELTATRO.CaptureEditorApi;
using TELTATRO.AppKit;

namespace TELTATRO.MimicMdiEditorApi
{
	[EditCommandGroup]
	public class InsertNewWithEffectCommand : Command
	{
		public override string MenuTitle
		{
			get { return "Effect"; }
		}

		public override string ToolTipText
		{
			get { return "Effect"; }
		}

		public override Image Image
		{
			get
			{
				// The icon is the shaded-rectangle image from CaptureEditorApi.Resources, matching
				// the command set on the button below.
				return LoadImage(typeof(CaptureEditorApi.Resources), "CaptureEditor/EditNewRectangleShadedCommand.Image");
			}
		}

		protected override ToolStripItem CreateToolStripItem(ToolStrip menu)
		{
			return new SelectCommandToolStripDropDownButton();
		}

		public override void PostInit(ToolStripItem item)
		{
			base.PostInit(item);
	// FirstResponder is read once and shared by every effect command added below.
	IResponder priority_responder = Router.FirstResponder;
	ToolStripDropDown ddroot = null;
	if (item is SelectCommandToolStripDropDownButton)
	{
		SelectCommandToolStripDropDownButton ddi = item as SelectCommandToolStripDropDownButton;
		ddroot = ddi.DropDown;
		// Only the drop-down button gets a Command, the shaded variant, separate from the shaded
		// instance added to the list.
		ddi.Command = new EditNewRectangleShadedCommand();
	}
	if (item is ToolStripMenuItem)
	{
		ToolStripMenuItem tsi = item as ToolStripMenuItem;
		ddroot = tsi.DropDown;
	}
	// ddroot stays null for any item that is neither type, and then no effects are added.
	if (ddroot != null)
	{
		new EditNewRectangleShadedCommand().AddTo(priority_responder, ddroot);
		new EditNewRectangleGrayScaledCommand().AddTo(priority_responder, ddroot);
		new EditNewRectangleBlurredCommand().AddTo(priority_responder, ddroot);
		// When CoreKit.Branding.Name equals CoreKit.Brand.IDF, the blurred-inside effect is
		// skipped, leaving four entries.
		if (CoreKit.Branding.Name != CoreKit.Brand.IDF)
		new EditNewRectangleBlurredInsideCommand().AddTo(priority_responder, ddroot);
		new EditNewRectangleZoomedCommand().AddTo(priority_responder, ddroot);
	}
		}

	}
}
