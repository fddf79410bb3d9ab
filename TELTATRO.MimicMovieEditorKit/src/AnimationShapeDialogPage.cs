using TELTATRO.CaptureEditorKit;

namespace TELTATRO.MimicMovieEditorKit
{
	/// <summary>The page of an animation shape: its place and size on the frame.</summary>
	public class AnimationShapeDialogPage : RectangleShapeDialogPage
	{
		public AnimationShapeDialogPage() : base("Animation")
		{
		}
	}
}
