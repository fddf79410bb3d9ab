using TELTATRO.AppKit;

namespace TELTATRO.CaptureEditorApi
{
	/// <summary>
	/// The Align toolbar of the shape editors (opened by ViewOpenShapeAlignToolStripCommand): align,
	/// size, center and order the selected shapes; every command goes to the responder given.
	/// </summary>
	public class CaptureAlignCustomToolStrip : CustomToolStrip
	{
		public CaptureAlignCustomToolStrip(IResponder r)
		{
			Name = "CaptureAlign";
			Text = "Align";
			Tag = r;
			new EditRectangleSameLeftCommand().AddTo(r, this);
			new EditRectangleSameHorizontalCenterCommand().AddTo(r, this);
			new EditRectangleSameRightCommand().AddTo(r, this);
			new EditRectangleSameTopCommand().AddTo(r, this);
			new EditRectangleSameVerticalCenterCommand().AddTo(r, this);
			new EditRectangleSameBottomCommand().AddTo(r, this);
			Command.AddSeparatorTo(this);
			new EditRectangleSameWidthCommand().AddTo(r, this);
			new EditRectangleSameHeightCommand().AddTo(r, this);
			new EditRectangleSameSizeCommand().AddTo(r, this);
			Command.AddSeparatorTo(this);
			new MenuCenterCommand().AddTo(r, this);
			new MenuOrderCommand().AddTo(r, this);
			Stretch = true;
		}
	}
}
