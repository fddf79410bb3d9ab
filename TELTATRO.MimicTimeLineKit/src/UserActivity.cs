/*
 * Names the user activity states: normal, moving a sound or a shape, resizing a shape's left or
 * right edge, or resizing a frame.
 */
using System.Drawing.Design;
using System.Windows.Forms;
using TELTATRO.AppKit;
using TELTATRO.CoreKit;
using TELTATRO.MoviePlayerKit;
using TELTATRO.XmlKit;

namespace TELTATRO.MimicTimeLineKit
{
	public enum UserActivity
	{
		Normal,
		MovingSound,
		MovingShape,
		ResizeShapeLeft,
		ResizeShapeRight,
		ResizeFrame
	}
}
