/*
 * Shows a project's current movie as a sequence of frames in a FrameListView, either regular
 * frames or master frames depending on the type given to the constructor. Init must run first,
 * because it creates the list view that Open, SelectFrame and NewPaneView use. Open(MimicProject)
 * picks the project's current movie, and Open(MimicMovieFile) swaps the shown movie. The explorer
 * disposes a movie only when it loaded that movie itself from a URL. InitiateUpdate polls the
 * project's current movie and the movie's frame change counter, reopens when either differs, and
 * then syncs the selection. Frame commands are forwarded to the project's current movie editor.
 */
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Design;

using TELTATRO;
using TELTATRO.CoreKit;
using TELTATRO.XmlKit;
using TELTATRO.AppKit;
using TELTATRO.MimicProjectKit;
using TELTATRO.MimicMdiEditorApi;

namespace TELTATRO.MimicMovieExplorerKit
{
	public class MimicMovieExplorer : Editor, IMimicProjectTool, IMimicMovieExplorer, IUIUpdateConsumer
	{
		/// <summary>
		/// A snapshot of the movie's FrameCollectionChangeCount taken at Open; InitiateUpdate
		/// compares it with the live count to notice a changed frame list.
		/// </summary>
		private int mFrameCollectionChangeCount;
		private FrameListView mFrameListView;
		private MimicMovieFile mMovie;
		/// <summary>
		/// Set only by Open1 after it loads a file; then this explorer disposes the movie when it
		/// is replaced or when the explorer is disposed.
		/// </summary>
		private bool mOwnsMovie;
		private MimicProject mProject;

		private readonly MimicFrameFileType mType;

		protected override void
		BuildStandardToolStripItems
		(
			ToolStrip strip
		)
		{
    		Command.AddSeparatorTo(strip);
			new EditFramePropertiesCommand().AddTo(this,strip);
			// Move up, move down and PowerPoint insert are offered only for regular frames; master
			// frames get properties, the two other inserts and remove.
			if (mType == MimicFrameFileType.Frame)
			{
    			Command.AddSeparatorTo(strip);
				new EditFrameMoveUpCommand().AddTo(this,strip);
				new EditFrameMoveDownCommand().AddTo(this,strip);
			}
    		Command.AddSeparatorTo(strip);
			new EditFrameInsertBlankCommand().AddTo(this,strip);
			new EditFrameInsertSameBitmapCommand().AddTo(this,strip);
			if (mType == MimicFrameFileType.Frame)
			{
				new EditFrameInsertFromPowerPointCommand().AddTo(this,strip);
			}
    		Command.AddSeparatorTo(strip);
			new EditFrameRemoveCommand().AddTo(this,strip);
		}

		protected override void 
		InitOpenFileDialog
		(
			OpenFileDialog	dlg
		)
		{
			dlg.Filter =  "" ;
			dlg.Filter += "Mimic Movie files (*.mimov)|*.mimov" ;
			dlg.Filter += "|All files (*.*)|*.*" ;
			dlg.FilterIndex = 1 ;
			dlg.RestoreDirectory = true ;	
		}

		public void
		Open(MimicProject doc)
		{
			mProject = doc;
			mMovie = null;
			MimicMovieFile movie = null;
			if (doc != null && doc.Movies.Count > 0)
			{
				movie = mProject.CurrentMovie;
				// A current movie without an editor counts as none, so the view opens empty.
				if (movie != null && movie.Editor == null)
				{
					movie = null;
				}
			}
			Open(movie);
		}

		public void
		Open(MimicMovieFile doc)
		{
			// A movie loaded here is disposed before it is replaced. Ownership is then cleared
			// because a passed-in movie belongs to the caller.
			if (mOwnsMovie && mMovie != null)
			{
				mMovie.Dispose();
			}
			mOwnsMovie = false;
			
			mMovie = doc;
			if (doc != null)
			{
				mProject = doc.Project;
				mFrameCollectionChangeCount = mMovie.FrameCollectionChangeCount;

				// The shown movie becomes the project's current one when the project has none.
				if (mProject.CurrentMovie == null)
				{
					mProject.CurrentMovie = mMovie;
				}
			}
			
			OpenInFrameListView(doc);
		}

		protected virtual void
		OpenInFrameListView(MimicMovieFile doc)
		{
			this.mFrameListView.Open(doc);
		}

		protected override void 
		Open1
		(
			IUrl url
		)
		{
			// With no project yet, the file loads into the shared temporary project.
			if (mProject == null)
			{
				mProject = MimicProject.SharedTemporaryProject;
			}
			
			MimicMovieFile file = new MimicMovieFile(mProject);
			{
				file.Load(url);
			}
			Open(file);
			
			// Set after Open because Open resets the flag to false.
			mOwnsMovie = true;
		}

		public virtual void
		InitiateUpdate()
		{
			// did current Movie change?
			if (   (Project != null && (this.mMovie != Project.CurrentMovie)) 
				|| (mMovie != null && (mMovie.FrameCollectionChangeCount != mFrameCollectionChangeCount))
			   )
			{
				// A null current movie clears the view. A current movie without an editor is not
				// opened, so the old one stays shown.
				if (Project.CurrentMovie == null)
				{
					this.Open((MimicMovieFile)null);
				}
				else if (Project.CurrentMovie.Editor != null)
				{ 
					Open(Project.CurrentMovie);
				}
			}
			
			// The selection is synced on every call, even when nothing was reopened.
			if (mMovie != null)
			{
				SelectFrame(mMovie.CurrentFrameElement);
			}
		}

		protected virtual void
		SelectFrame
		(
			MimicFrameFile frame
		)
		{
			this.mFrameListView.SelectFrame(frame);
		}

		public override bool
		OnCommand
		(
			CommandContext cc
		)
		{
			if (cc.Command is FilePropertiesCommand
				|| cc.Command is EditFramePropertiesCommand
				|| cc.Command is EditFrameInsertBlankCommand
				|| cc.Command is EditFrameRemoveCommand
				|| cc.Command is EditFrameDuplicateCommand
				|| cc.Command is EditFramePasteCommand
				|| cc.Command is EditFrameCopyCommand
				|| cc.Command is EditFrameMoveUpCommand
				|| cc.Command is EditFrameMoveDownCommand
				|| cc.Command is ViewFramesGotoPreviousCommand
				|| cc.Command is ViewFramesGotoNextCommand
				|| cc.Command is ViewFramesGotoLastCommand
				|| cc.Command is ViewFramesGotoFirstCommand
			   )
			{
				// The listed frame commands are handled by the current movie editor. Without one,
				// they fall through to the base handling like any other command.
				if (this.mProject != null
					&& mProject.CurrentMovieEditor != null)
				{
					return ((Editor)mProject.CurrentMovieEditor).OnCommand(cc);
				}
			}
			return base.OnCommand (cc);
		}

		protected override void 
		InitSaveFileDialog
		(
			SaveFileDialog	dlg
		)
		{
			dlg.Filter =  "" ;
			dlg.Filter += "Mimic Movie files (*.mimov)|*.mimov" ;
			dlg.Filter += "|All files (*.*)|*.*" ;
			dlg.FilterIndex = 1 ;
			dlg.RestoreDirectory = true ;		
		}

		protected override void
		BuildDebugMenuItems
		(
			ToolStripMenuItem	menu
		)
		{
			base.BuildDebugMenuItems (menu);
			Command.AddSeparatorTo(menu);
		}

		protected override void
		BuildViewMenuItems
		(
			ToolStripMenuItem	menu
		)
		{
			base.BuildViewMenuItems (menu);
			Command.AddSeparatorTo(menu);
		}

		protected override IPaneView
		NewPaneView
		(
			Pane pod
		)
		{
			// Only the pane named _MainView gets the frame list, titled Sequence.
			if (pod.Name == "_MainView")
			{
				pod.Title = "Sequence";
				return this.mFrameListView;
			}
			
			return base.NewPaneView(pod);
		}

		public virtual string
		CreateNewItemSource()
		{
			// The source for a new item is an empty Frame element.
			return "<Frame/>";
		}

		public MimicMovieFile 
		Movie
		{
			get {return mMovie;}
		}

		public MimicProject
		Project
		{
			get {return mProject;}
		}

		public override string 
		RegistryRoot
		{
		    get { return "MimicMovieExplorer"; }
		}

		public
		MimicMovieExplorer()
		{
		}

		public
		MimicMovieExplorer
		(
			MimicProject 	project,
			MimicFrameFileType	type
		)
		{
			this.mProject = project;
			this.mType = type;
			
			switch (type)
			{
			case MimicFrameFileType.MasterFrame:
				this.SmallTypeImage = (new ViewOpenMovieMasterFramesExplorerCommand()).Image;
				break;
			default:
				this.SmallTypeImage = (new ViewOpenMovieExplorerCommand()).Image;
				break;
			}
		}

		protected override void
		Dispose
		(
			bool 	disposing
		)
		{
			if (disposing)
			{
				if (this.mFrameListView != null)
				{
					this.mFrameListView.Dispose();
				}
				// Only an owned movie is disposed; one passed in from outside is left to its
				// owner.
				if (this.mOwnsMovie && Movie != null)
				{
					Movie.Dispose();
				}
			}
			base.Dispose (disposing);
		}

		public override void
		Init()
		{
			base.Init ();

			this.InitFrameListView();

			// The help topic follows the frame type: regular frames get one, master frames
			// another.
			if (this.mType == MimicFrameFileType.Frame)
			{
				this.HelpSystemCSHID = "Frames_Window";
			}
			else
			{
				this.HelpSystemCSHID = "Master_Frames_Window_Pane";
			}
		}

		protected override void 
		InitEmbeddedCapabilities()
		{
			base.InitEmbeddedCapabilities();
			
			// Opening, reloading and all save paths are turned off for this embedded editor.
			this.CanOpenFiles = false;
			this.CanReload = false;
			this.CanSaveAs = false;
			this.CanSaveTo = false;
			this.CanSave = false;
		}

		public virtual void 
		InitFrameListView()
		{
			// initialize frame view
			this.mFrameListView = new FrameListView(mType);
			this.mFrameListView.Dock = DockStyle.Fill;
			this.mFrameListView.BackColor = Color.White;
			this.mFrameListView.AllowDrop = true;
			
			// Without panes the list view goes straight into the editor body. Child index 0 makes
			// Windows Forms dock it last, so Fill takes the space the other docked controls leave.
			if (!this.CanUsePanes)
			{
				this.EditorBody.Controls.Add(this.mFrameListView);
				this.EditorBody.Controls.SetChildIndex(this.mFrameListView,0);
			}
		}

		public override void
		SelectPrimary()
		{
			this.mFrameListView.Focus();
		}

		public virtual void 
		CurrentFrameWasChanged()
		{
			this.mFrameListView.CurrentFrameWasChanged();
		}

		/// <summary>
		/// The interface's Name reads and writes the control's own Name.
		/// </summary>
		string
		IMimicProjectTool.Name
		{
			get	
			{ 
				return this.Name;
			}
			set	
			{ 
				this.Name = value; 
			}
		}
	}
}
