/*
 * Undoable change that appends a sound node to the frame's sound container and refreshes it. Undo
 * removes the node from the container recorded by Do, so Undo requires a prior Do.
 */
using TELTATRO.MimicProjectKit;
using System.Xml;

namespace TELTATRO.MimicMovieEditorKit
{
	public class InsertSoundObjectEditorChange : MimicMovieEditorChange
	{
		private readonly MimicFrameFile mFrame;
		private readonly XmlNode mSound;
		private XmlNode mParent;

		public InsertSoundObjectEditorChange(MimicFrameFile frame, XmlNode newSound) {
			mFrame = frame;
			mSound = newSound;
		}

		public override void Do() {
			mParent = mFrame.AquireSounds();
			mParent.AppendChild(mSound);
			mFrame.UpdateSounds();
		}

		public override void Undo() {
			mParent.RemoveChild(mSound);
			mFrame.UpdateSounds();
		}
	}
}
