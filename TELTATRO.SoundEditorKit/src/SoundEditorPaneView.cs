/*
 * Hosts a sound view and a time-line bar in one pane, and Open hands both the same sound file. The
 * owning editor is not stored but looked up through the command router each time it is read.
 */
using System.Windows.Forms;
using TELTATRO.AppKit;
using TELTATRO.SoundKit;

namespace TELTATRO.SoundEditorKit
{
	public class SoundEditorPaneView : PaneView
	{
		private SoundView mSoundView;
		private SoundViewTimeLineBar mBar;
		
		public SoundViewTimeLineBar SoundViewTimeLineBar { get { return mBar; } }
		
		public SoundView SoundView { get { return mSoundView; } }
		public SoundEditor SoundEditor {
			get {
				return CommandRouter.FindEditor( this ) as SoundEditor;
			}
		}
		public SoundEditorPaneView()
		{
			SuspendLayout();
			mSoundView = new SoundView();
			Controls.Add( mSoundView );
			
			mBar = new SoundViewTimeLineBar();
			Controls.Add( mBar );

			ResumeLayout();
		}
		
		protected override void Dispose (bool disposing)
		{
			base.Dispose (disposing);
		}

		public void Open( SoundFile doc )
		{
			mBar.Open( doc );
			mSoundView.Open( doc );
		}
						
		public override void SelectPrimary() {
			// A missing selection or missing primary range is replaced by a selection at 0 before
			// focusing, while an existing one is kept.
			if( mSoundView.Selection == null || mSoundView.Selection.PrimaryRange == null ) {
				mSoundView.SetSelection( new Selection( 0 ) );
			}
			mSoundView.Focus();
		}
	}
}
