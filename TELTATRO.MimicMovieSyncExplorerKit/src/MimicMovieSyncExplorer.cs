/*
 * Shows a movie's frames in a FrameListDualView with open, reload, save and tool-strip
 * capabilities switched off. InitFrameListView creates that view. It is then either placed
 * straight into the editor body or handed out later as the "_MainView" pane titled "Sequence".
 * Focus, current-frame, open and select-frame calls are all passed to the view, so they assume
 * InitFrameListView has already run.
 */
using System.Windows.Forms;

using TELTATRO.AppKit;
using TELTATRO.MimicMovieExplorerKit;
using TELTATRO.MimicProjectKit;

namespace TELTATRO.MimicMovieSyncExplorerKit
{
  public class MimicMovieSyncExplorer : MimicMovieExplorer
  {
  #region Fields

    private FrameListDualView mFrameListView;

  #endregion

  #region Properties

    public override string RegistryRoot
    {
      get { return "MimicMovieSyncExplorer"; }
    }

    public override OperationManager OperationManager
    {
      get
      {
        // Both the movie and its editor must exist to use the movie editor's manager; otherwise
        // the root editor's manager is returned.
        if (Movie != null && Movie.Editor != null) {
          return Movie.Editor.OperationManager;
        }

        return RootEditor.OperationManager;
      }
    }

  #endregion

  #region Constructors

    public MimicMovieSyncExplorer()
    {
      HelpSystemCSHID = "Frames_Window_Pane";
    }

  #endregion

  #region Instance methods

    protected override void Dispose(bool disposing)
    {
      // The view is null if InitFrameListView never ran, and it is disposed only on the
      // managed-disposal path.
      if (disposing && mFrameListView != null) {
        mFrameListView.Dispose();
      }

      base.Dispose(disposing);
    }

    public override void Init()
    {
      base.Init();

      // Set after base.Init, so this replaces the constructor's help ID and anything base.Init
      // assigned.
      HelpSystemCSHID = "Diff_Window";
    }

    protected override void InitEmbeddedCapabilities()
    {
      base.InitEmbeddedCapabilities();

      CanOpenFiles = false;
      CanReload = false;
      CanSaveAs = false;
      CanSaveTo = false;
      CanSave = false;
      CanUseToolStrips = false;
    }

    public override void InitFrameListView()
    {
      mFrameListView = new FrameListDualView();
      mFrameListView.Dock = DockStyle.Fill;
      mFrameListView.BackColor = System.Drawing.Color.White;
      mFrameListView.AllowDrop = false;

      // With panes enabled, the view is not added here; NewPaneView returns it instead.
      if (!CanUsePanes) {
        EditorBody.Controls.Add(mFrameListView);
        // Index 0 is docked last, so the Fill view takes the space left by the other docked
        // controls.
        EditorBody.Controls.SetChildIndex(mFrameListView, 0);
      }
    }

    public override void SelectPrimary()
    {
      mFrameListView.Focus();
    }

    public override void CurrentFrameWasChanged()
    {
      mFrameListView.CurrentFrameWasChanged();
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

    protected override IPaneView NewPaneView(Pane pod)
    {
      if (pod.Name == "_MainView") {
        pod.Title = "Sequence";
        return mFrameListView;
      }

      return base.NewPaneView(pod);
    }

    protected override void OpenInFrameListView(MimicMovieFile doc)
    {
      mFrameListView.Open(doc);
    }

    public override void InitiateUpdate()
    {
      MimicProject rootProject = RootEditor.GetCurrentProject() as MimicProject;
      // A non-MimicProject root project becomes null here, so that case also reopens rather than
      // refreshes.
      if (rootProject != Project) {
        base.Open(rootProject);
      } else {
        base.InitiateUpdate();
      }
    }

    protected override void SelectFrame(MimicFrameFile frame)
    {
      mFrameListView.SelectFrame(frame);
    }
  #endregion
  }
}
