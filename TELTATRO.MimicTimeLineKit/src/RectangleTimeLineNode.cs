/*
 * A shape's timeline node that, after the base initialisation in Init1, takes its icon from the
 * new-rectangle editing command's image.
 */
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using TELTATRO.AppKit;
using TELTATRO.CaptureEditorApi;
using TELTATRO.CoreKit;
using TELTATRO.MoviePlayerKit;

namespace TELTATRO.MimicTimeLineKit
{
	public class RectangleTimeLineNode : TimeLineNode
	{
		public RectangleTimeLineNode(Shape s) : base(s)
		{
		}

		public override void Init1()
		{
			base.Init1();
			Image = new EditNewRectangleCommand().Image;
		}
	}
}
