/*
 * Hosts a TimeLinePaneView that shows one movie of a MimicProject and keeps it in step by polling.
 * InitiateUpdate runs only while CanSave is false, which InitEmbeddedCapabilities sets. It
 * compares the project's current editable movie, its current frame and two change counters against
 * the snapshot that Open took, and reopens the view when any of them differ. When none differ, it
 * only copies the movie editor's selection into the view. Operations and the next responder come
 * from the project's current movie editor when there is one. The file also defines cancelable
 * event args that carry a TimeLineNode.
 */
using System;
using System.IO;
using System.Xml.XPath;
using System.Windows.Forms;

using TELTATRO.CoreKit;
using TELTATRO.AppKit;
using TELTATRO.XmlKit;
using TELTATRO.MimicProjectKit;
using TELTATRO.MimicMdiEditorApi;

namespace TELTATRO.MimicTimeLineKit
{
	public class MimicTimeLineEditor : Editor, IMimicProjectTool, IMimicTimeLine, IUIUpdateConsumer
	{
		/// <summary>
		/// Counter values copied by Open; InitiateUpdate compares them with the movie's live
		/// counters, so a change of 2 to 3 in either one reopens the view.
		/// </summary>
		Int32 mShapeCollectionChangeCount;
		Int32 mShapesChangeCount;

		public void InitiateUpdate()
		{
			if (!this.CanSave)
			{
				MimicMovieFile movie = null;
				// With no project the field is set directly, because Project has only a getter;
				// the shared temporary project stands in.
				if (this.Project == null)
				{
					mProject = MimicProject.SharedTemporaryProject;
				}
				if (this.Project != null)
				{
					movie = this.Project.CurrentEditableMovie;
				}
				// A disposed movie counts as no movie, so the view is reopened with null rather
				// than kept on disposed data.
				if (movie != null && movie.IsDisposed)
				{
					movie = null;
				}
				if (mMovie != movie
					|| (mMovie != null && mFrame != mMovie.CurrentFrameElement)
					|| (movie != null && movie.ShapeCollectionChangeCount != mShapeCollectionChangeCount)
					|| (movie != null && movie.ShapesChangeCount != mShapesChangeCount))
				{
					// The timeline registers itself with the movie editor before reopening, so
					// that editor refers to this instance.
					if (Project.CurrentMovieEditor != null)
					{
						Project.CurrentMovieEditor.CurrentTimeLine = this;
					}
					this.Open(movie);
					this.UpdateUI();
				}
				else
				{
					// Nothing structural changed, so only the selection is synced, and
					// SetSelection is called just when the view's selected node's Source differs
					// from the editor's selected node.
					if (mMovie != null && mMovie.Editor != null && mMovie.Editor.SelectedNode != null)
					{
						if (this.TimeLinePaneView.TimeLineView.SelectedNode == null
							|| this.TimeLinePaneView.TimeLineView.SelectedNode.Source != mMovie.Editor.SelectedNode)
						{
							this.TimeLinePaneView.TimeLineView.SetSelection(mMovie.Editor.GetSelection());
						}
					}
				}
			}
		}

		private MimicMovieFile mMovie;
		public MimicMovieFile Movie
		{
			get { return mMovie; }
		}

		private MimicFrameFile mFrame;
		public MimicFrameFile Frame
		{
			get { return mFrame; }
		}

		private MimicProject mProject;
		public MimicProject Project
		{
			get { return mProject; }
		}

		public override String RegistryRoot { get { return "MimicTimeLineEditor"; } }

		private TimeLinePaneView mTimeLinePaneView;
		public TimeLinePaneView TimeLinePaneView { get { return this.mTimeLinePaneView; } }

		/// <summary>
		/// Returns the current movie editor's manager when there is one, so operations issued from
		/// the timeline go to the same manager as the movie's. Otherwise it uses this editor's own.
		/// </summary>
		public OperationManager MovieOperationManager
		{
			get
			{
				if (this.Project != null && this.Project.CurrentMovieEditor != null)
				{
					return (this.Project.CurrentMovieEditor as Editor).OperationManager;
				}
				else
				{
					return base.OperationManager;
				}
			}
		}

		/// <summary>
		/// Every caller of OperationManager on this editor goes through the same routing as
		/// MovieOperationManager.
		/// </summary>
		public override OperationManager OperationManager
		{
			get
			{
				return this.MovieOperationManager;
			}
		}

		public MimicTimeLineEditor(MimicProject project) : base()
		{
			this.mProject = project;
			this.SupportsTopToolStrip = false;
			this.SupportsBottomToolStrip = true;
			this.SmallImage = new ViewOpenTimeLineCommand().Image;
		}

		protected override void Dispose(bool disposing)
		{			
			base.Dispose(disposing);
		}

		/// <summary>
		/// File open, reload and save are turned off because the timeline shows a project's movie
		/// rather than a file of its own; CanSave being false is also the gate in InitiateUpdate.
		/// </summary>
		protected override void InitEmbeddedCapabilities()
		{
			base.InitEmbeddedCapabilities();

			this.CanOpenFiles = false;
			this.CanReload = false;
			this.CanSaveAs = false;
			this.CanSaveTo = false;
			this.CanSave = false;
		}

		/// <summary>
		/// The pane view must exist before NewPaneView is asked for "_MainView"; without pane
		/// support it is docked straight into EditorBody at child index 0.
		/// </summary>
		public override void Init()
		{
			base.Init();
			InitTimeLinePaneView();
			if (!this.CanUsePanes)
			{
				this.EditorBody.Controls.Add(this.mTimeLinePaneView);
				this.EditorBody.Controls.SetChildIndex(this.mTimeLinePaneView, 0);
			}
			HelpSystemCSHID = "Timeline_Window";
		}

		public virtual void InitTimeLinePaneView()
		{
			this.mTimeLinePaneView = new TimeLinePaneView();
			this.mTimeLinePaneView.Dock = DockStyle.Fill;
		}

		public override void SelectPrimary()
		{
			this.mTimeLinePaneView.SelectPrimary();
		}

		public void SetSelection(CustomXmlNodeList sel)
		{
			this.mTimeLinePaneView.TimeLineView.SetSelection(sel);
		}

		public override IResponder GetFirstResponder()
		{
			if (this.mTimeLinePaneView != null)
			{
				return this.mTimeLinePaneView.TimeLineView;
			}
			else
			{
				return null;
			}
		}

		/// <summary>
		/// The responder chain runs from the timeline view to the current movie editor's view when
		/// that exists, and otherwise to the base chain.
		/// </summary>
		public override IResponder GetNextResponder()
		{
			if (Project != null && Project.CurrentMovieEditor != null && Project.CurrentMovieEditor.EditorView != null)
			{
				return Project.CurrentMovieEditor.EditorView;
			}
			else
			{
				return base.GetNextResponder();
			}
		}

		public virtual String CreateNewItemSource()
		{
			return "<Frame/>";
		}

		protected override void InitSaveFileDialog(SaveFileDialog dlg)
		{
			dlg.Filter = "";
			dlg.Filter += "Mimic Movie files (*.mimov)|*.mimov";
			dlg.Filter += "|All files (*.*)|*.*";
			dlg.FilterIndex = 1;
			dlg.RestoreDirectory = true;
		}

		public override MemoryStream SaveToMemory(IUrl url)
		{
			return this.mMovie.SaveToMemory(url);
		}

		public override bool OnCommand(CommandContext cc)
		{
			return base.OnCommand(cc);
		}

		protected override void BuildDebugMenuItems(ToolStripMenuItem menu)
		{
			base.BuildDebugMenuItems(menu);
			Command.AddSeparatorTo(menu);
		}

		protected override void BuildViewMenuItems(ToolStripMenuItem menu)
		{
			base.BuildViewMenuItems(menu);
			Command.AddSeparatorTo(menu);
		}

		/// <summary>
		/// Only the pane named "_MainView" receives the timeline pane view built in
		/// InitTimeLinePaneView; other panes fall through to the base.
		/// </summary>
		protected override IPaneView NewPaneView(Pane pod)
		{
			if(pod.Name == "_MainView")
			{
				pod.Title = "TimeLine";
				return mTimeLinePaneView;
			}
			else
			{
				return base.NewPaneView(pod);
			}
		}

		protected override void BuildStandardBottomToolStripItems(ToolStrip strip)
		{
			new ViewTimeLineScale100Command().AddTo(this, strip);
			new ViewTimeLineScaleDecreaseCommand().AddTo(this, strip);
			new TimeLineScaleTrackBarCommand().AddTo(this, strip);
			new ViewTimeLineScaleIncreaseCommand().AddTo(this, strip);
			Command.AddSeparatorTo(strip);
			new MovieShowLengthCommand().AddTo(this, strip);
			strip.Renderer = new ToolStripSystemRenderer();			
		}

		protected override void InitOpenFileDialog(OpenFileDialog dlg)
		{
			dlg.Filter = "";
			dlg.Filter += "Mimic Movie files (*.mimov)|*.mimov";
			dlg.Filter += "|All files (*.*)|*.*";
			dlg.FilterIndex = 1;
			dlg.RestoreDirectory = true;
		}

		/// <summary>
		/// Takes the project's first movie and snapshots its counters and frame; with no movies the
		/// view is opened with null, and mFrame keeps its old value.
		/// </summary>
		public void Open(MimicProject doc)
		{
			mProject = doc;
			mMovie = null;
			if (doc != null && doc.Movies.Count > 0)
			{
				mMovie = doc.Movies[0];
				mShapeCollectionChangeCount = mMovie.ShapeCollectionChangeCount;
				mShapesChangeCount = mMovie.ShapesChangeCount;
				mFrame = mMovie.CurrentFrameElement;
			}
			mTimeLinePaneView.Open(mMovie);
		}

		/// <summary>
		/// A null movie clears the view but leaves the previous project, frame and counters in
		/// place.
		/// </summary>
		public void Open(MimicMovieFile doc)
		{
			mMovie = doc;
			if (doc != null)
			{
				mShapesChangeCount = mMovie.ShapesChangeCount;
				mShapeCollectionChangeCount = mMovie.ShapeCollectionChangeCount;
				mProject = doc.Project;
				mFrame = mMovie.CurrentFrameElement;
			}
			mTimeLinePaneView.Open(doc);
		}

		/// <summary>
		/// A url whose Tag already holds a movie is opened as is; otherwise the movie is loaded
		/// from the url into the current project, or into a new one if there is none.
		/// </summary>
		protected override void Open1(IUrl url)
		{
			if (url.Tag is MimicMovieFile)
			{
				this.Open(url.Tag as MimicMovieFile);
			}
			else
			{
				if (mProject == null)
				{
					mProject = new MimicProject();
				}

				MimicMovieFile movie = new MimicMovieFile(mProject);
				movie.Load(url);
				this.Open(movie);
			}
		}

		#region IMimicProjectTool Members

		String IMimicProjectTool.Name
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

		#endregion
	}


	public class TimeLineViewCancelEventArgs : System.ComponentModel.CancelEventArgs
	{
		private TimeLineNode mNode = null;
		public TimeLineNode Node { get { return mNode; } set { mNode = value; } }

		public TimeLineViewCancelEventArgs()
			: base()
		{
		}
	}

}
