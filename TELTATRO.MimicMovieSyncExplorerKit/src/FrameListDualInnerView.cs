/*
 * Builds one half of a side-by-side frame comparison: a FrameListView filling the pane beneath a
 * toolbar whose commands depend on whether the pane shows the old or the new movie. Open stores
 * the movie and passes it to the list inside a BeginUpdate/EndUpdate pair. Commands the pane does
 * not handle itself go to that movie's editor. A nesting counter holds back layout and repaint
 * until the outermost EndUpdate.
 */
using System;
using System.Windows.Forms;
using TELTATRO.AppKit;
using TELTATRO.MimicMdiEditorApi;
using TELTATRO.MimicProjectKit;
using TELTATRO.XmlKit;

namespace TELTATRO.MimicMovieSyncExplorerKit {
	public class FrameListDualInnerView : PaneView {

		MimicMovieFile mMovie;
		int mInUpdate;
		readonly FrameListView mView;
		CustomToolStrip mToolStrip;

		readonly bool mOldVersion;
		internal bool OldVersion { get { return mOldVersion; } }

		public FrameListView View { get { return mView; } }

		public bool InUpdate { get { return mInUpdate > 0; } }


		public MimicMovieSyncExplorer MimicMovieSyncExplorer {
			// This is null when the pane is not inside a MimicMovieSyncExplorer, and
			// OperationManager below then throws a NullReferenceException.
			get { return CommandRouter.FindEditor(this) as MimicMovieSyncExplorer; }
		}

		public OperationManager OperationManager {
			get { return MimicMovieSyncExplorer.OperationManager; }
		}


		public FrameListDualInnerView( bool old ) {
			this.mOldVersion = old;

			mView = new FrameListView( );
			mView.Dock = DockStyle.Fill;
			// The list is added before the toolbar, so the Fill-docked list takes the space left
			// below the Top-docked strip.
			this.Controls.Add( mView );

			mToolStrip = new CustomToolStrip( );
			mToolStrip.Dock = DockStyle.Top;
			mToolStrip.AllowDrop = false;
			mToolStrip.AllowItemReorder = false;
			mToolStrip.AllowMerge = false;
			mToolStrip.GripStyle = ToolStripGripStyle.Hidden;
			CustomToolStripProfessionalRenderer renderer = new CustomToolStripProfessionalRenderer( );
			renderer.EnableRenderToolStripBorder = false;
			renderer.EnableRenderToolStripBackground = true;
			renderer.EnableRoundBorder = false;
			mToolStrip.Renderer = renderer;
			this.Controls.Add( mToolStrip );

			LoadToolStrip( mToolStrip );
		}


		protected override void Dispose( bool disposing ) {
			base.Dispose( disposing );
		}

		public void InitiateUpdate( ) {
			mView.InitiateUpdate( );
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
			// Calling EndUpdate more often than BeginUpdate throws, and the counter stays
			// negative, so a later BeginUpdate does not bring it back above zero.
			if (mInUpdate < 0) throw new Exception( S.Get( 3, "Unbalanced EndUpdate()" ) );
			if (mInUpdate == 0) {
				PerformLayout( );
				Invalidate( );
			}
		}

		public void Open( MimicMovieFile movie ) {
			mMovie = movie;
			this.BeginUpdate( );
			mView.Open( movie );
			this.ResumeLayout( true );
			this.EndUpdate( );
		}

		public void PerformUpdate( ) {
			// While an update is open this does nothing, and the final EndUpdate does the layout
			// and repaint instead.
			if (mInUpdate > 0) return;
			PerformLayout( );
			Invalidate( );
		}


		protected void LoadToolStrip( ToolStrip strip ) {
			// Old panes get commands for viewing, removing, reordering and inserting frames into
			// the new movie; new panes get syncing, mark-as-new and reordering commands.
			if (OldVersion) {
				Command.AddLabelTo( strip, "Old" );
				Command.AddSeparatorTo( strip );
				new ViewOldVersionFrameCommand( ).AddTo( this, strip );
				Command.AddSeparatorTo( strip );
				new EditFrameMarkAsRemovedCommand( ).AddTo( this, strip );
				new EditFrameMoveUpInOldMovieCommand( ).AddTo( this, strip );
				new EditFrameMoveDownInOldMovieCommand( ).AddTo( this, strip );
				new EditFrameInsertFromOldToNewMovieCommand( ).AddTo( this, strip );
			} else {
				Command.AddLabelTo( strip, "New" );
				Command.AddSeparatorTo( strip );
				new EditSyncWithOldFrameCommand( ).AddTo( this, strip );
				new EditSyncWithOldMovieCommand( ).AddTo( this, strip );
				Command.AddSeparatorTo( strip );
				new EditFrameMarkAsNewCommand( ).AddTo( this, strip );
				new EditFrameMoveUpInNewMovieCommand( ).AddTo( this, strip );
				new EditFrameMoveDownInNewMovieCommand( ).AddTo( this, strip );
			}
		}

		public override void UpdateUI( ) {
			base.UpdateUI( );
			mToolStrip.UpdateUI( );
		}

		// The toolbar's frame commands are the movie editor's, as they are for the list below it.
		public override bool OnCommand( CommandContext cc ) {
			return base.OnCommand( cc ) || (mMovie != null && mMovie.Editor != null && mMovie.Editor.OnCommand( cc ));
		}
	}

	public class FrameListViewCancelEventArgs : System.ComponentModel.CancelEventArgs {
		FrameNode mNode;
		public FrameNode Node {
			get { return mNode; }
			set { mNode = value; }
		}
	}

}
