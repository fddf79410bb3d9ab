/*
 * Shows a MimicProject as a sequence of movie tiles in a MovieListView hosted by the editor
 * framework. The constructor only stores the project. Init builds the list view and then opens the
 * project, so Open must not run before Init, because it passes the project to mProjectListView.
 * Open records the project's ChangeCount. InitiateUpdate and outside file-system events compare
 * that count to the project's and reopen the project only when it has moved. Opening project files
 * through dialogs and every kind of saving are switched off, and SaveToMemory throws.
 */
using System.IO;
using System.Windows.Forms; using System.Windows.Forms.Design;
using System.Drawing;using System.Drawing.Text;
using System.ComponentModel;using System.ComponentModel.Design;
using Microsoft.Win32;

using TELTATRO;
using TELTATRO.XmlKit;
using TELTATRO.CoreKit;
using TELTATRO.AppKit;
using TELTATRO.MimicProjectKit;
using TELTATRO.MimicMdiEditorApi;

/*

MIME-HEAD: Separates project-level behavior from movie standard

*/

namespace TELTATRO.MimicProjectExplorerKit
{
	public class MimicProjectExplorer : Editor, IUIUpdateConsumer, IMimicProjectTool
	{

		public void InitiateUpdate()
		{
			// Reopening only on a changed count avoids rebuilding every tile on each UI update,
			// but the selection is synced to the project's current movie on every call.
			if (Project != null)
			{
				if (Project.ChangeCount != mProjectChangeCount)
				{
					Open(Project);
				}
				mProjectListView.SetSelection(Project.CurrentMovie);
			}
		}
		protected override void BuildDebugMenuItems (ToolStripMenuItem menu)
		{
			base.BuildDebugMenuItems (menu);
			Command.AddSeparatorTo (menu);
		}
		protected override void BuildViewMenuItems (ToolStripMenuItem menu)
		{
			base.BuildViewMenuItems (menu);
			Command.AddSeparatorTo (menu);
		}
		public override bool OnCommand (CommandContext cc)
		{
			return base.OnCommand (cc);
		}
		/// <summary>
		/// The pane named "_MainView" gets the shared list view, titled "Sequence"; every other
		/// pane comes from the base editor.
		/// </summary>
		protected override IPaneView NewPaneView (Pane pod)
		{
			if (pod.Name == "_MainView")
			{
				pod.Title = "Sequence";
				return mProjectListView;
			}
			return base.NewPaneView (pod);
		}

		protected override void InitOpenFileDialog (System.Windows.Forms.OpenFileDialog dlg) 
		{
			// The built filter is "Mimic Project files (*.miprj)|*.miprj|All files (*.*)|*.*", and
			// FilterIndex 1 (one-based) preselects the project entry.
			dlg.Filter = "";
			dlg.Filter += "Mimic Project files (*.miprj)|*.miprj";
			dlg.Filter += "|All files (*.*)|*.*";
			dlg.FilterIndex = 1;
			dlg.RestoreDirectory = true;
		}
		private int mProjectChangeCount;
		
		public void Open(MimicProject doc)
		{
			if (doc != null)
			{
				mProjectChangeCount = doc.ChangeCount;
			}
			mProject = doc;
			mProjectListView.Open (doc);
		}
		protected override void Open1(IUrl url)
		{
			MimicProject n = new MimicProject();
			n.Load(url);
			Open(n);
		}

		public override void OnFileSystemChangedOutside (FileSystemEventArgs e)
		{
			base.OnFileSystemChangedOutside (e);
			// Only changes to a movie file or a movie folder trigger a rescan of the project, and
			// the view is reopened only if the rescan changed ChangeCount.
			if (mProject != null)
			{
				Url url = new Url(e.FullPath);
				if (url.HasExtensionIn(MimicMovieFile.Extension) || url.HasExtensionIn(MimicMovieFile.FolderExtension))
				{
					mProject.ReadFileSystem();
					if (mProjectChangeCount != mProject.ChangeCount)
					{
						Open(mProject);
					}
				}
			}
		}
		// -----------------------------------------------------------------
		protected override void InitSaveFileDialog (System.Windows.Forms.SaveFileDialog dlg) 
		{
			dlg.Filter = "";
			dlg.Filter += "Mimic Project files (*.miprj)|*.miprj";
			dlg.Filter += "|All files (*.*)|*.*";
			dlg.FilterIndex = 1;
			dlg.RestoreDirectory = true;
		}
		// -----------------------------------------------------------------
		public override MemoryStream SaveToMemory(IUrl url)
		{
			// Saving is also disabled in InitEmbeddedCapabilities, so this should not be reached
			// through the editor's save commands.
			throw new System.NotSupportedException ();
		}
		// -----------------------------------------------------------------
		public MimicProject Project 
		{
			get
			{
				return mProject;
			}
		}
		/// <summary>
		/// Explicit interface member that forwards to the control's own Name.
		/// </summary>
		string IMimicProjectTool.Name 
		{
			get
			{
				return Name;
			}
			set
			{
				Name = value;
			}
		}

		private MimicProject mProject;
		private MovieListView mProjectListView;

		// --------------------------------------------------------------------
		public override string RegistryRoot 
		{
			get
			{
				return "MimicProjectExplorer";
			}
		}
		public override string TypeLabel 
		{
			get
			{
				return "Collection";
			}
		}

		public MovieListView MovieListView
		{
			get 
			{
 				return mProjectListView;
			}
		}
		public MimicProjectExplorer(MimicProject proj)
		{
			mProject = proj;
			// The window's small icon is taken from the command that opens this explorer.
			SmallTypeImage = new ViewOpenProjectExplorerCommand().Image;
			HelpSystemCSHID = "Project_Movies_Window";
		}
		protected override void Dispose(bool disposing)
		{
			base.Dispose (disposing);
		}
		// ------------------------------------------------------------------------		
		protected override void InitEmbeddedCapabilities ()
		{
			base.InitEmbeddedCapabilities ();
			CanOpenFiles = false;
			CanReload = false;
			CanSaveAs = false;
			CanSaveTo = false;
			CanSave = false;
		}
		public override void Init()
		{
			base.Init();
			InitMovieListView();
			// Without panes the view is added straight to the body, and index 0 puts it at the
			// front of the z-order, so with Dock Fill it takes the space left by the other docked
			// controls.
			if(!CanUsePanes) {
				EditorBody.Controls.Add(mProjectListView);
				EditorBody.Controls.SetChildIndex(mProjectListView,0);
			}
			if (mProject != null)
			{
				Open(mProject);
			}
		}
		/// <summary>
		/// Virtual so a subclass can configure the view differently, but it must still assign
		/// mProjectListView, which Open, NewPaneView and SelectPrimary dereference.
		/// </summary>
		public virtual void InitMovieListView()
		{
			mProjectListView = new MovieListView();
			mProjectListView.Dock = DockStyle.Fill;
			mProjectListView.BackColor = Color.White;
			mProjectListView.AllowDrop = true;
			// The arrow a tile shows where a dragged tile will go (its lime is keyed out).
			mProjectListView.SetDropNodeImage(new Url("resources:Images/DropArrow.bmp"));
		}
		/// <summary>
		/// This is what goes into the standard tool bar.
		/// </summary>
		protected override void BuildStandardToolStripItems(System.Windows.Forms.ToolStrip strip)
		{
			// The toolbar gets the project properties command, then the new, import and PowerPoint
			// import movie commands, in that order between separators.
			Command.AddSeparatorTo (strip);
			new ProjectPropertiesCommand ().AddTo (this, strip);
			Command.AddSeparatorTo (strip);
			new ProjectNewMovieCommand ().AddTo (this, strip);
			new ProjectImportMovieCommand ().AddTo (this, strip);
			new ProjectImportPowerPointCommand ().AddTo (this, strip);
		}
		public override void SelectPrimary ()
		{
			mProjectListView.Focus();
		}
	}
} // end namespace TELTATRO.MimicProjectExplorerKit
