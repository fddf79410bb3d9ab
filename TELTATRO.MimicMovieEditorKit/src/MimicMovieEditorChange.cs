using TELTATRO.AppKit;

namespace TELTATRO.MimicMovieEditorKit
{
	/// <summary>
	/// Base of the movie editor's undoable changes. SetCurrentFrame asks a change that inserts
	/// frames to make the inserted frame current (set by the frame libraries).
	/// </summary>
	public class MimicMovieEditorChange : Change
	{
		bool mSetCurrentFrame;

		public bool SetCurrentFrame
		{
			get { return mSetCurrentFrame; }
			set { mSetCurrentFrame = value; }
		}
	}
}
