using TELTATRO.CoreKit;

namespace TELTATRO.MimicMovieEditorKit
{
	/// <summary>
	/// The settings of a shape's in or out animation (Fade, Reveal, Move); the preview sets the
	/// animation (PropertyPath, e.g. attribute/InAnimation) on the first shape of PreviewMovie.
	/// </summary>
	public class InOutAnimationEffectsDialog : TransitionEffectsDialog
	{
		PropertyPath mPropertyPath;

		public PropertyPath PropertyPath
		{
			get { return mPropertyPath; }
			set { mPropertyPath = value; }
		}

		protected override void ShowEffect(string call, bool play)
		{
			if (PreviewMovie == null || PreviewMovie.Frames.Count == 0 || PreviewMovie.Frames[0].Shapes.Count == 0)
				return;
			TELTATRO.MoviePlayerKit.Shape shape = PreviewMovie.Frames[0].Shapes[0];
			shape.SetProperty(mPropertyPath, call);
			// The shape shows for two seconds, so the effect has time to run (times are fractions of the frame).
			shape.SetSourceAttribute("StartTime", play ? "0" : null);
			shape.SetSourceAttribute("EndTime", play ? (2000f / shape.FrameTimeLength).ToString(System.Globalization.CultureInfo.InvariantCulture) : null);
			PreviewMovie.Frames[0].ReloadNow();
			Play(play);
		}
	}
}
