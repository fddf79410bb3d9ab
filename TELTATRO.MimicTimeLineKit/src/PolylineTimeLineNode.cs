/*
 * Timeline node for a polyline shape; after base Init1 it sets its icon to the image of an
 * EditNewPolylineCommand.
 */
using System.Drawing;
using System.Windows.Forms;

using TELTATRO.CoreKit;
using TELTATRO.AppKit;
using TELTATRO.XmlKit;
using TELTATRO.MoviePlayerKit;
using TELTATRO.MimicProjectKit;
using TELTATRO.MimicMovieEditorKit;
using TELTATRO.CaptureEditorApi;

namespace TELTATRO.MimicTimeLineKit
{
	public class PolylineTimeLineNode : TimeLineNode
	{
		public PolylineTimeLineNode(Shape s) : base(s)
		{
		}

		public override void Init1()
		{
			base.Init1();
			Image = new EditNewPolylineCommand().Image;
		}
	}
}
