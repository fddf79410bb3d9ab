/*
 * Shows an old and a new version of a movie side by side, each in its own inner frame-list pane,
 * with a dividing line painted between them. Open first tries to set up frame alignment on the new
 * movie, then gives the old pane the older version it acquires and gives the new pane the movie
 * itself. The two lists are linked to each other through AlterEgo. Frame-change and update
 * requests are passed on to both panes.
 */
using System;
using System.Windows.Forms;
using TELTATRO.AppKit;
using TELTATRO.MimicMdiEditorApi;
using interf = TELTATRO.MimicProjectKit;
using TELTATRO.MimicProjectKit;
using System.Drawing;
using TELTATRO.XmlKit;

namespace TELTATRO.MimicMovieSyncExplorerKit {
	public class FrameListDualView : PaneView, interf.IMimicMovieExplorer {

		MimicMovieFile mNewMovie;
		int mInUpdate;
		FrameListDualInnerView mOldView;
		FrameListDualInnerView mNewView;

		public bool InUpdate { get { return mInUpdate > 0; } }

		public MimicMovieSyncExplorer MimicMovieSyncExplorer {
			get { return CommandRouter.FindEditor( this ) as MimicMovieSyncExplorer; }
		}

		public OperationManager OperationManager {
			get { return MimicMovieSyncExplorer.OperationManager; }
		}

		public FrameListDualView( ) {
			mOldView = new FrameListDualInnerView( true );
			this.Controls.Add( mOldView );

			mNewView = new FrameListDualInnerView( false );
			this.Controls.Add( mNewView );

			mOldView.View.AlterEgo = mNewView.View;
			mNewView.View.AlterEgo = mOldView.View;
		}


		protected override void Dispose( bool disposing ) {
			base.Dispose( disposing );
		}

		public void CurrentFrameWasChanged( ) {
			mOldView.View.CurrentFrameWasChanged( );
			mNewView.View.CurrentFrameWasChanged( );
		}

		public void InitiateUpdate( ) {
			mOldView.InitiateUpdate( );
			mNewView.InitiateUpdate( );
		}

		public void BeginUpdate( ) {
			++mInUpdate;
		}

		protected void ClearUI( ) {
			Editor editor = MimicMovieSyncExplorer;
			if (editor != null) editor.ClearUI( );
		}

		public void EndUpdate( ) {
			--mInUpdate;
			if (mInUpdate < 0) throw new Exception( S.Get( 6, "Unbalanced EndUpdate()" ) );
			if (mInUpdate == 0) {
				PerformLayout( );
				Invalidate( );
			}
		}

		public void Open( MimicMovieFile doc ) {
			mNewMovie = doc;
			this.BeginUpdate( );
			// A null document clears both panes and still goes through the BeginUpdate/EndUpdate
			// pair.
			if (doc == null) {
				mOldView.Open( null );
				mNewView.Open( null );
			} else {
				mNewMovie.TryInitializeFrameAlignment();
				mOldView.Open( mNewMovie.AquireOldVersion( ) );
				mNewView.Open( mNewMovie );
			}
			this.ResumeLayout( true );
			this.EndUpdate( );
		}

		public void SelectFrame( MimicFrameFile frame ) {
			this.InitiateUpdate( );
		}

		public void PerformUpdate( ) {
			if (mInUpdate > 0) return;
			PerformLayout( );
			Invalidate( );
		}

		protected override void OnLayout( LayoutEventArgs e ) {

			if (mOldView != null && mNewView != null) {

				// With a client width of 401, width is 400 and each pane is 200 wide. The old pane
				// sits at X 0 and the new pane at X 201, which leaves a one-pixel gap at X 200,
				// where OnPaint draws the divider (401 / 2 = 200).
				int width = ClientRectangle.Width - 1;

				Rectangle rect;

				rect = ClientRectangle;
				rect.Width = width / 2;
				mOldView.Bounds = rect;

				rect.X = ClientRectangle.Right - rect.Width;
				mNewView.Bounds = rect;
			}

			base.OnLayout( e );
		}

		protected override void OnPaint( PaintEventArgs e ) {
			base.OnPaint( e );

			if (mOldView != null && mNewView != null) {
				int x = ClientRectangle.Width / 2;

				e.Graphics.DrawLine( Pens.DarkGray, x, 0, x, ClientSize.Height );
			}
		}

		public override void UpdateUI( ) {
			base.UpdateUI( );
			if (!mOldView.ContainsFocus) mOldView.UpdateUI( );
			if (!mNewView.ContainsFocus) mNewView.UpdateUI( );
		}

	}

}
