/*
 * Timeline node for an input-failure caption shape. After the base Init1 runs, it sets its icon to
 * the image of an EditNewInputFailureCaptionCommand.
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
	public class InputFailureCaptionTimeLineNode : TimeLineNode
	{
		public InputFailureCaptionTimeLineNode(Shape s) : base(s)
		{
		}

		public override void Init1()
		{
			base.Init1();
			Image = new EditNewInputFailureCaptionCommand().Image;
		}
	}
}
