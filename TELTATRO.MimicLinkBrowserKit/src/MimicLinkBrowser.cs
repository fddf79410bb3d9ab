/*
 * An AppKit editor window that shows the link view for a project's current movie. A project or
 * movie comes in through one of the Open overloads, which snapshot the movie's three change
 * counters. InitiateUpdate compares those counters and the project's current movie to decide
 * whether to reopen the view or only reload its links, and then selects the current frame. Frame
 * editing commands are passed on to the current movie editor, and the editor's file open and save
 * capabilities are switched off.
 */
namespace TELTATRO.MimicLinkBrowserKit
{
	using Generic = System.Collections.Generic;
	using IO = System.IO;
	using Data = System.Data;
	using Drawing = System.Drawing;
	using Text = System.Text;
	using Forms = System.Windows.Forms;
	using AppKit = TELTATRO.AppKit;
	using CoreKit = TELTATRO.CoreKit;
	using XmlKit = TELTATRO.XmlKit;
	using ProjectKit = TELTATRO.MimicProjectKit;
    using MimicMdiEditorApi;

    public class MimicLinkBrowser : AppKit.Editor, ProjectKit.IMimicProjectTool, 
		ProjectKit.IMimicMovieExplorer, AppKit.IUIUpdateConsumer
    {
        /// <summary>
        /// Change counters copied from the movie at Open; a difference seen in InitiateUpdate means
        /// the movie has changed since then.
        /// </summary>
        int mFrameCollectionChangeCount;
        int mShapeCollectionChangeCount;
        int mShapesChangeCount;
        LinkView mLinkView;
        ProjectKit.MimicMovieFile mMovie;
        ProjectKit.MimicProject mProject;

        public LinkView LinkView
        {
            get { return mLinkView; }
        }

		public ProjectKit.MimicMovieFile Movie
		{
			 get { return mMovie; }
		}

		public ProjectKit.MimicProject Project
		{
			get { return mProject; }
		}

        public override string RegistryRoot
        {
            get { return "MimicLinkBrowser"; }
        }

        public override string TypeLabel
        {
            get { return "Link Browser"; }
        }

        public MimicLinkBrowser(ProjectKit.MimicProject project)
		{
			mProject = project;
            SmallTypeImage = new ViewOpenLinkBrowserCommand().Image;
			HelpSystemCSHID = "Link_Browser_Window";
		}

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        public override void Init()
        {
            base.Init();
            
            InitLinkView();

			// Without panes, the view goes straight into the editor body. Index 0 puts it at the
			// front of the z-order, so as a Fill control it is docked last and takes the space its
			// siblings leave.
			if (! CanUsePanes)
			{
				EditorBody.Controls.Add(mLinkView);
				EditorBody.Controls.SetChildIndex(mLinkView, 0);
			}
        }

        protected override void InitEmbeddedCapabilities()
        {
            base.InitEmbeddedCapabilities();

            CanOpenFiles = false;
            CanReload = false;
            CanSaveAs = false;
            CanSaveTo = false;
            CanSave = false;
        }

        /// <summary>
        /// Open, SelectPrimary and NewPaneView all use mLinkView, so this must run first; Init
        /// calls it.
        /// </summary>
        public virtual void InitLinkView()
        {
            mLinkView = new LinkView();
            mLinkView.Dock = Forms.DockStyle.Fill;
            mLinkView.BackColor = Drawing.Color.White;
            mLinkView.AllowDrop = true;
        }
       
        public override void SelectPrimary()
        {
            mLinkView.Focus();
        }

        public void CurrentFrameWasChanged()
        {
            mLinkView.CurrentFrameWasChanged();
        }

        protected override void InitOpenFileDialog(Forms.OpenFileDialog dlg)
        {
            dlg.Filter =  "";
            dlg.Filter += "Mimic Movie files (*.mimov)|*.mimov";
            dlg.Filter += "|All files (*.*)|*.*";
            // FilterIndex is 1-based, so the movie file filter is preselected.
            dlg.FilterIndex = 1;
            dlg.RestoreDirectory = true;
        }

        /// <summary>
        /// Opens the project's current movie only if that movie has an editor. A project with no
        /// movies, or whose current movie has no editor, leaves the view with no movie.
        /// </summary>
        public void Open(ProjectKit.MimicProject doc)
        {
            mProject = doc;
            mMovie = null;

            ProjectKit.MimicMovieFile current = null;
            if (doc != null && doc.Movies.Count > 0)
            {
                current = mProject.CurrentMovie;
                if (current != null && current.Editor == null)
                {
                    current = null;
                }
            }

            Open(current);
        }

        public void Open(ProjectKit.MimicMovieFile doc)
        {
            mMovie = doc;

            // The project is taken from the movie itself, replacing any set earlier, and the movie
            // becomes the project's current movie if none is set yet. Passing null clears mMovie
            // but keeps mProject.
            if (doc != null)
            {
                mProject = Movie.Project;
                mFrameCollectionChangeCount = mMovie.FrameCollectionChangeCount;
                mShapeCollectionChangeCount = mMovie.ShapeCollectionChangeCount;
                mShapesChangeCount = mMovie.ShapesChangeCount;

                if (mProject.CurrentMovie == null)
                {
                    mProject.CurrentMovie = mMovie;
                }
            }

            mLinkView.Open(doc);
        }

        protected override void Open1(CoreKit.IUrl url)
        {
			// Creates an empty project when none is held, so the loaded movie has a project to
			// belong to.
			if (Project == null)
			{
                mProject = new ProjectKit.MimicProject();
			}

            ProjectKit.MimicMovieFile doc = new ProjectKit.MimicMovieFile(mProject);
            doc.Load(url);
            Open(doc);
        }

        public void InitiateUpdate()
        {
            // The title is assigned only when it differs from the pane's current title.
            if (Pane != null && Pane.Title != ComputeTitle())
            {
                Pane.Title = ComputeTitle();
            }

			// A different current movie or a changed frame count reopens the view. The movie is
			// reopened only if it has an editor, and the view is cleared when the project has no
			// current movie.
			if (Project != null && 
                mMovie != Project.CurrentMovie ||
                mMovie != null && mMovie.FrameCollectionChangeCount != mFrameCollectionChangeCount)
            {
                if (Project.CurrentMovie == null)
                {
                    Open((ProjectKit.MimicMovieFile) null);
                }
                else if (Project.CurrentMovie.Editor != null)
                {
                    Open(Project.CurrentMovie);
                }
            }
			else if (Project != null && 
				mMovie != Project.CurrentMovie ||
                mMovie != null && mMovie.ShapeCollectionChangeCount != mShapeCollectionChangeCount)
			{
			    // Reached only when the shape collection count differs from the snapshot, since
			    // the other test repeats the first branch; the links are reloaded without
			    // reopening the view.
			    this.LinkView.LoadLinks();
			}
            else if (Project != null && 
				    mMovie != Project.CurrentMovie ||
                    mMovie != null && mMovie.ShapesChangeCount != mShapesChangeCount)
            {
				// Likewise, this is reached only when the shapes change count differs.
				this.LinkView.LoadLinks();
            }

            if (mMovie != null)
            {
                // Runs on every update, so the view's selection follows the movie's current frame.
                mLinkView.SelectFrame(mMovie.CurrentFrameElement);
            }
        }

        protected override void BuildDebugMenuItems(Forms.ToolStripMenuItem menu)
        {
            base.BuildDebugMenuItems(menu);
            AppKit.Command.AddSeparatorTo(menu);
        }

        protected override void BuildViewMenuItems(Forms.ToolStripMenuItem menu)
        {
            base.BuildViewMenuItems(menu);
            AppKit.Command.AddSeparatorTo(menu);
        }

        public override bool OnCommand(AppKit.CommandContext cc)
        {
            // Frame editing and navigation commands act on the current movie editor, so they are
            // forwarded there; with no project or editor, they fall through to the base handling.
            if (cc.Command is AppKit.FilePropertiesCommand ||
                cc.Command is EditFramePropertiesCommand ||
                cc.Command is EditFrameInsertBlankCommand ||
                cc.Command is EditFrameRemoveCommand ||
                cc.Command is EditFrameDuplicateCommand ||
                cc.Command is EditFramePasteCommand ||
                cc.Command is EditFrameCopyCommand ||
                cc.Command is EditFrameMoveUpCommand ||
                cc.Command is EditFrameMoveDownCommand ||
                cc.Command is ViewFramesGotoPreviousCommand  ||
                cc.Command is ViewFramesGotoNextCommand ||
                cc.Command is ViewFramesGotoLastCommand ||
                cc.Command is ViewFramesGotoFirstCommand)
            {
                if (mProject != null && mProject.CurrentMovieEditor != null)
                {
                    return ((AppKit.Editor) mProject.CurrentMovieEditor).OnCommand(cc);
                }
            }
            return base.OnCommand(cc);
        }

        public override string ComputeTitle()
        {
            string title = TypeLabel;

            if (mMovie != null)
            {
                // For a movie named "Intro", the title reads "Link Browser (Intro)".
                title = string.Format("{0} ({1})", TypeLabel, mMovie.Name);
            }

            return title;
        }

        protected override AppKit.IPaneView NewPaneView(AppKit.Pane pod)
        {          
            // Only the pane named "_MainView" shows the link view, titled "Links"; every other
            // pane gets the base view.
            if (pod.Name == "_MainView")
            {
                pod.Title = "Links";                
                return mLinkView;
            }
            return base.NewPaneView(pod);
        }

        protected override void BuildStandardToolStripItems(Forms.ToolStrip strip)
        {
            // The standard strip holds only frame properties and frame remove, each after a
            // separator.
            AppKit.Command.AddSeparatorTo(strip);
            new EditFramePropertiesCommand().AddTo(this, strip);
            AppKit.Command.AddSeparatorTo(strip);
            new EditFrameRemoveCommand().AddTo(this, strip);
        }

        protected override void InitSaveFileDialog(Forms.SaveFileDialog dlg)
        {
            dlg.Filter =  "";
            dlg.Filter += "Mimic Movie files (*.mimov)|*.mimov";
            dlg.Filter += "|All files (*.*)|*.*";
            dlg.FilterIndex = 1;
            dlg.RestoreDirectory = true;
        }

        /// <summary>
        /// An explicit interface implementation that forwards the tool's Name to the editor's Name.
        /// </summary>
        string ProjectKit.IMimicProjectTool.Name
        {
            get { return base.Name; }
            set { base.Name = value; }
        }
    }
}
