/*
 * Hosts the MDI main window that holds one current MimicProject at a time: nothing, the shared
 * temporary project for loose movie files, or a loaded collection. It builds the menus, panes and
 * tool strips around that project. OnCommand hands the project to three of the six controllers
 * created in the constructor, then dispatches each command by type to a handler here or to the
 * base editor. OpenContainedEditor uses a URL's extension and Tag to decide whether to reuse the
 * current project, move to the temporary project or load a collection. After a switch, every tool
 * in mTools is reopened on the new project. Pane views are built on demand in NewPaneView and
 * reuse an existing tool where possible, and CloseProject disposes a loaded project and resets the
 * tools and controllers.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using System.IO;

using TELTATRO.CoreKit;
using TELTATRO.AppKit;
using TELTATRO.RibbonKit;
using TELTATRO.ControlsKit;
using TELTATRO.CommonDialogsKit;

using TELTATRO.ReplicatedFileSystemKit;

using TELTATRO.SpellCheckKit;
using TELTATRO.SpellDictionaryEditorKit;

using TELTATRO.HelpViewerKit;
using TELTATRO.StartPageKit;

using TELTATRO.MoviePlayerKit;
using TELTATRO.MimicProjectKit;
using TELTATRO.MimicMovieEditorKit;
using TELTATRO.MimicMovieExplorerKit;
using TELTATRO.MimicProjectEditorKit;
using TELTATRO.MimicProjectExplorerKit;
using TELTATRO.MimicCompilerKit;
using TELTATRO.MimicRecorderKit;

using TELTATRO.CaptureEditorKit;

using TELTATRO.CapturePaletteViewerKit;

using TELTATRO.MimicFramesLibraryViewerKit;

using TELTATRO.MimicGettingStartedKit;

using TELTATRO.MimicLinkBrowserKit;

using TELTATRO.MimicTimeLineKit;

using TELTATRO.MimicMdiEditorApi;

using TELTATRO.MimicLanguageSkinKit;
using TELTATRO.FileBrowserKit;

using TELTATRO.CaptureEditorApi;

namespace TELTATRO.MimicMdiEditorKit
{
  public partial class MimicMdiEditor : MdiEditor,IFilePatternProvider,IFileSearchProvider
  {
    /// <summary>
    /// Extension list passed to HasExtensionIn in OpenContainedEditor to recognise collection
    /// files; it is set once in the constructor from MimicProject.Extension.
    /// </summary>
    private string mProjectFileExtensions;
    /// <summary>
    /// Current project: null when nothing is open, MimicProject.SharedTemporaryProject while loose
    /// movies are edited, or a loaded collection. GetCurrentProject, EnableSaveCommand, Save and
    /// HasChangesToSave all treat the temporary project as if no collection were open.
    /// </summary>
    private MimicProject mProject;
    /// <summary>
    /// Handed to the delete dialog in OnProjectCleanCommand, so collection output folders are
    /// removed through this file system rather than a native one.
    /// </summary>
    private RfsFileSystem mRfs;
    /// <summary>
    /// Controllers created in the constructor and registered as responders. The recorder, compiler
    /// and import controllers also receive the current project at the start of every OnCommand, and
    /// the shared temporary project after CloseProject.
    /// </summary>
    private RecorderController mRecorderController;
    private CompilerController mCompilerController;
    private PaletteController mPaletteController;
    private LibraryController mLibraryController;
    private ImportMovieController mImportController;
    private CaptureViewController mCaptureViewController;

    /// <summary>
    /// Sets window behaviour and the icon, registers test folders and patterns, then creates the
    /// six controllers before adding them to ResponderControllers.
    /// </summary>
    public MimicMdiEditor()
      {
      this.Win32Identifier = "b3-is-torbetra-mimic";

      this.AutoHideMainTabs = false;
      this.NotifyIconVisibleOnStartup = true;
      this.CanUseRibbons = true;
 
      mProjectFileExtensions = MimicProject.Extension;

      this.Icon = ApplicationResources.Shared.GetSharedIcon(typeof(MimicMdiEditorApi.Resources),"Application.Icon");

      // Three test folders are registered together with a folder pattern and a file pattern. The
      // file pattern is built from MimicProject.Extension, so it matches collection files.
      this.TestFolders = new TELTATRO.CoreKit.StringList();
      this.TestFolders.Add("R:/TELTATRO/Source.Net/Applications/App.Mimic/TestFolder");
      this.TestFolders.Add("R:/TELTATRO/Source.Net/ApplicationsTestMimic/App.MimicProjectExplorerTester/TestFolder");
      this.TestFolders.Add("R:/GlobalMimicTestFolder");

      this.TestFolderPattern = "*.test";
      this.TestFilePattern = "*." + MimicProject.Extension;

      // Each controller is given this editor as its owner. They must exist before any command or
      // pane request arrives, because OnCommand and NewPaneView call them without null checks.
      mRecorderController = new RecorderController(this);
      mCompilerController = new CompilerController(this);
      mPaletteController = new PaletteController(this);
      mLibraryController = new LibraryController(this);
      mImportController = new ImportMovieController(this);
      mCaptureViewController = new CaptureViewController(this);
 
      this.ResponderControllers.Add(mRecorderController);
      this.ResponderControllers.Add(mCompilerController);
      this.ResponderControllers.Add(mPaletteController);
      this.ResponderControllers.Add(mLibraryController);
      this.ResponderControllers.Add(mImportController);
      this.ResponderControllers.Add(mCaptureViewController);

      this.ClientSize = new Size(900,700);

      }


    /// <summary>
    /// Adds nothing to the base disposal. The current project is disposed in CloseProject, not
    /// here.
    /// </summary>
    protected override void Dispose(bool disposing)
      {
      base.Dispose(disposing);
      }
  #region Menu Building

    #region Notify Icon Menu

    /// <summary>
    /// While a recording runs or is paused, the tray menu shows only the recording controls and
    /// returns early, so none of the normal entries appear.
    /// </summary>
    public override void BuildNotifyIconMenu(ContextMenuStrip strip)
      {
      // Guards the state check against a controller that has not been created yet. Any state other
      // than Recording or Paused falls through to the normal tray menu below.
      if (mRecorderController != null)
        {
        if (mRecorderController.State == RecorderControllerState.Recording || mRecorderController.State == RecorderControllerState.Paused)
          {
          new MimicMdiEditorApi.RecordStartCommand().AddTo(this,strip);
          new MimicMdiEditorApi.RecordPauseCommand().AddTo(this,strip);
          new MimicMdiEditorApi.RecordAnimationStartCommand().AddTo(this,strip);
          new MimicMdiEditorApi.RecordAbortCommand().AddTo(this,strip);
          return;
          }
        }
      // Restore is offered only while the window is minimized, and gets its own separator so it
      // stays apart from the record entries.
      if (this.WindowState == FormWindowState.Minimized)
        {
        new TELTATRO.AppKit.WindowRestoreCommand().AddTo(this,strip);
        Command.AddSeparatorTo(strip);
        }

      // Normal tray entries: record a region, hide-on-record and record options, then About and
      // Exit, each group divided by a separator.
      new FileNewRecordRegionCommand().AddTo(this,strip);
      Command.AddSeparatorTo(strip);
      new ViewHideOnRecordCommand().AddTo(this,strip);
      new RecordOptionsCommand().AddTo(this,strip);

      Command.AddSeparatorTo(strip);
      new TELTATRO.AppKit.HelpAboutCommand().AddTo(this,strip);

      Command.AddSeparatorTo(strip);

      new TELTATRO.AppKit.FileExitCommand().AddTo(this,strip);
      }

    #endregion

    #region Build Menu

    /// <summary>
    /// Creates the Build top-level item and hands it to BuildBuildMenuItems, which fills it.
    /// </summary>
    protected void BuildBuildMenu(MenuStrip menu)
      {
      ToolStripMenuItem menuMenu;

      menuMenu = new TELTATRO.AppKit.MenuBuildCommand().AddTo(this,menu);
      this.BuildBuildMenuItems(menuMenu);
      }

    /// <summary>
    /// Primary-target build, view and publish commands come first. Clean and open-output-folder
    /// follow, and OnCommand routes those two to OnProjectCleanCommand and
    /// OnProjectOpenOutputFolderCommand.
    /// </summary>
    protected void BuildBuildMenuItems(ToolStripMenuItem menu)
      {
      new ProjectBuildPrimaryTargetCommand().AddTo(this,menu);
      new ProjectViewPrimaryTargetCommand().AddTo(this,menu);
      new ProjectPublishPrimaryTargetCommand().AddTo(this,menu);

      Command.AddSeparatorTo(menu);
      new ProjectCleanCommand().AddTo(this,menu);
      new ProjectOpenOutputFolderCommand().AddTo(this,menu);

      }
    #endregion

    #region Debug Menu

    /// <summary>
    /// Keeps every base debug item and appends the thread slow-down command after a separator.
    /// </summary>
    protected override void BuildDebugMenuItems(ToolStripMenuItem menu)
      {
      base.BuildDebugMenuItems(menu);

      Command.AddSeparatorTo(menu);

      new TELTATRO.AppKit.DebugSlowDownThreadsCommand().AddTo(this,menu);
      }
    #endregion

    #region File Menu

    /// <summary>
    /// Builds the File menu from scratch without calling the base item builder. The test-folders
    /// submenu appears only when the application's release status is not Frozen.
    /// </summary>
    protected override void BuildFileMenuItems(ToolStripMenuItem menu)
      {
      new MiscGettingStartedCommand().AddTo(this,menu);

      new MimicMdiEditorApi.MenuNewMovieCommand().AddTo(this,menu);
      Command.AddSeparatorTo(menu);
      new TELTATRO.AppKit.FileOpenCommand().AddTo(this,menu);
      if (TELTATRO.AppKit.Application.Shared.ReleaseStatus != ReleaseStatus.Frozen)
        {
        BuildMainTestFoldersMenu(menu);
        }
      Command.AddSeparatorTo(menu);
      new TELTATRO.AppKit.FileSaveCommand().AddTo(this,menu);
      new TELTATRO.AppKit.FileSaveAsCommand().AddTo(this,menu);
      new TELTATRO.AppKit.FileSaveAllCommand().AddTo(this,menu);
      Command.AddSeparatorTo(menu);
      new TELTATRO.AppKit.FileCloseCommand().AddTo(this,menu);
      new MimicMdiEditorApi.MenuCloseCollectionsCommand().AddTo(this,menu);
      Command.AddSeparatorTo(menu);
      new TELTATRO.AppKit.MenuSendToCommand().AddTo(this,menu);

      Command.AddSeparatorTo(menu);
      new TELTATRO.AppKit.FilePrintCommand().AddTo(this,menu);

      Command.AddSeparatorTo(menu);

      // Recent files and recent collections each get a submenu holding a manage command, a
      // separator, and the open-recent command that lists the entries.
      ToolStripMenuItem menuRecentFiles;

      menuRecentFiles = new TELTATRO.AppKit.MenuRecentFilesCommand().AddMenuTo(this,menu);
      new TELTATRO.AppKit.ToolsManageRecentFilesCommand().AddTo(this,menuRecentFiles);
      Command.AddSeparatorTo(menuRecentFiles);
      new TELTATRO.AppKit.FileOpenRecentFileCommand().AddTo(this,menuRecentFiles);

      ToolStripMenuItem menuRecentProjects;

      menuRecentProjects = new MimicMdiEditorApi.MenuRecentCollectionsCommand().AddMenuTo(this, menu);
      new MimicMdiEditorApi.MenuToolsManageRecentCollectionsCommand().AddTo(this,menuRecentProjects);
      Command.AddSeparatorTo(menuRecentProjects);
      new TELTATRO.AppKit.FileOpenRecentProjectCommand().AddTo(this,menuRecentProjects);

      Command.AddSeparatorTo(menu);
      new TELTATRO.AppKit.FileExitCommand().AddTo(this,menu);
      }

    #endregion
    #region Object Menu

    /// <summary>
    /// Adds the Object menu and fills it through the virtual BuildObjectMenuItems, so a subclass
    /// can change the items without replacing this method.
    /// </summary>
    protected virtual void BuildObjectMenu(MenuStrip menu)
      {
      ToolStripMenuItem menuObject;

      menuObject = new MenuObjectCommand().AddTo(this, menu);
      this.BuildObjectMenuItems(menuObject);
      }

    #endregion
    #region Insert Menu

    /// <summary>
    /// The Insert menu is added as a single command item.
    /// </summary>
    protected virtual void BuildInsertMenu(MenuStrip menu)
      {
      new MenuInsertMimicCommand().AddTo(this, menu);
      }

    #endregion

    #region Main Menu

    /// <summary>
    /// Fixes the order of the top-level menus from File to Help. Moving a call here moves that menu
    /// on the bar.
    /// </summary>
    protected override void BuildMainMenu(MenuStrip menu)
      {
      this.BuildFileMenu(menu);
      this.BuildEditMenu(menu);
      this.BuildViewMenu(menu);
      this.BuildProjectMenu(menu);
      this.BuildMovieMenu(menu);
      this.BuildInsertMenu(menu);
      this.BuildObjectMenu(menu);
      this.BuildFramesMenu(menu);
      this.BuildToolsMenu(menu);
      this.BuildWindowMenu(menu);
      this.BuildDebugMenu(menu);
      this.BuildHelpMenu(menu);

      }
    #endregion

    #region Frames Menu
    /// <summary>
    /// Frames, Movie and Collection menus are each a single command item.
    /// </summary>
    protected void BuildFramesMenu(MenuStrip menu)
      {
      new MenuFramesCommand().AddTo(this,menu);
      }
    #endregion
    #region Movie Menu

    /// <summary>
    /// OnCommand answers MenuMovieCommand with Enabled set to true and no action, so this menu is
    /// always enabled.
    /// </summary>
    protected void BuildMovieMenu(MenuStrip menu)
      {
      new MenuMovieCommand().AddTo(this,menu);
      }

    #endregion
    #region Project Menu

    protected void BuildProjectMenu(MenuStrip menu)
      {
      new MenuCollectionCommand().AddTo(this,menu);
      }

    #endregion
    #region Edit Menu

    /// <summary>
    /// Replaces the base Edit items with undo/redo, the clipboard group, select-all and edit-text,
    /// divided by separators.
    /// </summary>
    protected override void BuildEditMenuItems(ToolStripMenuItem menu)
      {
      new EditUndoCommand().AddTo(this,menu);
      new EditRedoCommand().AddTo(this,menu);
      Command.AddSeparatorTo(menu);
      new EditCutCommand().AddTo(this,menu);
      new EditCopyCommand().AddTo(this,menu);
      new EditPasteCommand().AddTo(this,menu);
      new EditDeleteCommand().AddTo(this,menu);
      Command.AddSeparatorTo(menu);
      new EditSelectAllCommand().AddTo(this,menu);
      Command.AddSeparatorTo(menu);
      new EditTextCommand().AddTo(this,menu);

      }

    #endregion

    #region Tools Menu

    /// <summary>
    /// Mimic tools come first (spell check, skin languages, trajectory drawing, movie sync). The
    /// base tool items follow the last separator, and the record options are appended after them.
    /// </summary>
    protected override void BuildToolsMenuItems(ToolStripMenuItem menu)
      {
      new ToolsSpellCheckPaneCommand().AddTo(this,menu);
      new ToolsSpellCheckIgnoredWordsDialogCommand().AddTo(this,menu);
      new ToolsSpellCheckEditDictionaryCommand().AddTo(this,menu);
      Command.AddSeparatorTo(menu);
      new ToolsManageSkinLanguagesCommand().AddTo(this,menu);

      Command.AddSeparatorTo(menu);
      new ToolsCustomizeTrajectoryDrawingCommand().AddTo(this,menu);

      Command.AddSeparatorTo(menu);
      new ToolsLaunchMovieSyncCommand().AddTo(this,menu);

      Command.AddSeparatorTo(menu);
      base.BuildToolsMenuItems(menu);



      new RecordOptionsCommand().AddTo(this,menu);
      }

    #endregion
    #region View Menu

    /// <summary>
    /// Replaces the base View items with toolbars, display toggles, zoom, master-frame mode, the
    /// pane openers, the start page, output and the status bar toggle.
    /// </summary>
    protected override void BuildViewMenuItems(ToolStripMenuItem menu)
      {
      this.BuildToolbarsMenu(menu);
      Command.AddSeparatorTo(menu);

      new MenuGridCommand().AddTo(this,menu);
      new ViewToggleShowAnchorControlsCommand().AddTo(this,menu);
      new ViewToggleDrawTrajectoriesCommand().AddTo(this,menu);
      new ViewToggleShowConditionsCommand().AddTo(this,menu);
      new ViewTogglePreviewConditionsCommand().AddTo(this,menu);
      Command.AddSeparatorTo(menu);

      new ViewScaleIncreaseCommand().AddTo(this,menu);
      new ViewScale100Command().AddTo(this,menu);
      new ViewScaleDecreaseCommand().AddTo(this,menu);
      Command.AddSeparatorTo(menu);

      new ViewSetMasterFrameModeCommand().AddTo(this,menu);
      Command.AddSeparatorTo(menu);

      new ViewOpenProjectExplorerCommand().AddTo(this,menu);
      new ViewOpenMovieExplorerCommand().AddTo(this,menu);
      new ViewOpenLinkBrowserCommand().AddTo(this,menu);
      new ViewOpenTimeLineCommand().AddTo(this,menu);
      Command.AddSeparatorTo(menu);
      new ViewOpenPaletteViewerCommand().AddTo(this,menu);
      new ViewOpenLibraryViewerCommand().AddTo(this,menu);
      Command.AddSeparatorTo(menu);

      new ViewOpenStartPageCommand().AddTo(this,menu);
      new ViewOpenOutputCommand().AddTo(this,menu);
      Command.AddSeparatorTo(menu);

      new ViewToggleShowStatusBarCommand().AddTo(this,menu);
      }

    #endregion

    #region Object Menu Items

    /// <summary>
    /// Alignment, shadow, text style, colour, shape look, trajectory and properties groups, added
    /// in that order and divided by separators.
    /// </summary>
    protected virtual void BuildObjectMenuItems(ToolStripMenuItem menu)
      {

      new MenuFormatAlignCommand().AddTo(this,menu);
      new MenuFormatOrderCommand().AddTo(this,menu);
      new MenuFormatMakeSameCommand().AddTo(this,menu);
      new MenuFormatAlignInCanvasCommand().AddTo(this,menu);
      new MenuRotateCommand().AddTo(this,menu);
      Command.AddSeparatorTo(menu);
      new FormatEnableShadowCommand().AddTo(this,menu);
      Command.AddSeparatorTo(menu);

      new FormatTextBoldCommand().AddTo(this,menu);
      new FormatTextItalicCommand().AddTo(this,menu);
      new FormatTextUnderlineCommand().AddTo(this,menu);
      Command.AddSeparatorTo(menu);

      new FormatForeColorCommand().AddTo(this,menu);
      new FormatBackColorCommand().AddTo(this,menu);
      Command.AddSeparatorTo(menu);

      new EditShapeUseDefaultLookCommand().AddTo(this,menu);
      new EditShapeSetDefaultLookCommand().AddTo(this,menu);
      new EditShapeMakeAllLookTheSameCommand().AddTo(this,menu);
      new EditShapePickStyleCommand().AddTo(this,menu);
      Command.AddSeparatorTo(menu);

      new EditAnimationTrajectoryModeCommand().AddTo(this,menu);
      new EditShapeResetTrajectoryCommand().AddTo(this,menu);
      Command.AddSeparatorTo(menu);

      new EditPropertiesCommand().AddTo(this,menu);
      }


    #endregion

    #endregion


      #region IEditor
      /// <summary>
      /// Builds a new start page with a fixed set of task links. An extra bug-report link is added
      /// when the release status is not Frozen. The recent list merges recent collections with
      /// start-page URLs.
      /// </summary>
      protected override IPaneView NewStartPaneView(Pane pane)
        {
        pane.Title = "Start Page";
        StartPage startPage = new StartPage();
        startPage.SmallTypeImage = new ViewOpenStartPageCommand().Image;
        startPage.StartPageView.RecentListControl.Text = "Open an Existing File";
        startPage.StartPageView.DownloadUrl = TELTATRO.AppKit.Application.Shared.StartPageUrl;

        ControlCell control;

        control = startPage.StartPageView.AddTask(new MimicMdiEditorApi.MiscGettingStartedCommand());
        control.Text = "Launch the Getting Started Wizard";
        control.ToolTipText = "Launch the Getting Started Wizard";

        control = startPage.StartPageView.AddTask(new MimicMdiEditorApi.FileNewRecordMovieCommand());
        control.Text = "Record a New Movie";
        control.ToolTipText = "Create a movie by recording a region on the screen";

        control = startPage.StartPageView.AddTask(new MimicMdiEditorApi.FileNewProjectCommand());
        control.Text = "Create a New Collection";
        control.ToolTipText = "Start the Create New Collection Wizard";

        control = startPage.StartPageView.AddTask(new HelpContentsCommand());
        control.Text = "Browse the Help System";
        control.ToolTipText = "Open the Help System TOC Pane";

        control = startPage.StartPageView.AddTask(new MenuPdfGuidesCommand());
        control.Text = "Browse PDF Guides";
        control.ToolTipText = "Browse available PDF manuals";

        control = startPage.StartPageView.AddTask(new HelpBrowseVideoTutorialsCommand());
        control.Text = "Browse Video Tutorials";
        control.ToolTipText = "Browse available video tutorials";

        control = startPage.StartPageView.AddTask(new HelpGotoUserForumsCommand());
        control.Text = "Visit the Help Community";
        control.ToolTipText = "Point the web browser to the TorbeTra Help Community";

        
        // The bug-report task is shown in dark red with its menu title wrapped in asterisks, only
        // while the release status is not Frozen.
        if (GlobalVariables.ReleaseStatus != ReleaseStatus.Frozen)
          {
          DebugReportBugCommand cmd = new DebugReportBugCommand();
          control = startPage.StartPageView.AddTask(cmd);
          control.Text = "*** " + cmd.MenuTitle + " ***";
          control.ToolTipText = new DebugReportBugCommand().ToolTipText;
          control.ForeColor = Color.DarkRed;
          }
        // Recent collections and start-page URLs are merged, then sorted so the most recently
        // written file comes first. UpdateStartPage and OnMiscGettingStartedCommand build the same
        // list the same way.
        UrlList urlList = new UrlList(GetRecentProjects());
        urlList.AddRange(GetStartPageUrls());
        urlList.SortOnDescendingWriteTime();
        startPage.StartPageView.LoadRecentList(urlList);

        return startPage;
        }

      /// <summary>
      /// Refreshes an existing start page instead of building a new one: it plays the loaded
      /// animation for the current collection and reloads the recent list. Nothing happens when no
      /// view found as StartPage implements IStartPage.
      /// </summary>
      protected override void UpdateStartPage()
        {
        IPaneView view = FindPaneView("StartPage");

        if (view is IStartPage)
          {
          // GetCurrentProject returns null for the temporary project, so loose movies never start
          // the loaded animation.
          if (GetCurrentProject() != null && GetCurrentProject().SourceUrl != null)
            {
            (view as IStartPage).StartPageView.StartLoadedAnimation(GetCurrentProject().SourceUrl);
            }
          UrlList urlList = new UrlList(GetRecentProjects());
          urlList.AddRange(GetStartPageUrls());
          urlList.SortOnDescendingWriteTime();
          (view as IStartPage).StartPageView.LoadRecentList(urlList);
          }
        }

      /// <summary>
      /// Looks the tool up by pane name rather than by type. Both explorers are MimicMovieExplorer
      /// instances, and a type lookup would return whichever one was added first. A missing tool is
      /// created and added to mTools; an existing one is reopened on the current project.
      /// </summary>
      protected IPaneView NewMovieExplorerPaneView(Pane pane)
        {
        pane.Title = "Frames";
        pane.Image = new ViewOpenMovieExplorerCommand().Image;

        IMimicProjectTool tool = this.FindTool(pane.Name);

        if (tool == null)
          {
          // The second argument sets the explorer's frame file type: Movie here, MasterMovie for
          // the master-frames pane.
          tool = new MimicMovieExplorer(this.Project,MimicFrameFileType.Movie);
          mTools.Add(tool);
          }
        else
          {
          tool.Open(this.Project);
          }
        return tool as IPaneView;
        }
      /// <summary>
      /// Same create-or-reopen path as the Frames pane, with the MasterMovie frame file type and a
      /// help topic in place of an image.
      /// </summary>
      protected IPaneView NewMovieMasterFramesExplorerPaneView(Pane pane)
        {
        pane.Title = "Master Frames";
        pane.HelpSystemCSHID = "Master_Frames_Window_Pane";


        IMimicProjectTool tool = this.FindTool(pane.Name);

        if (tool == null)
          {
          tool = new MimicMovieExplorer(this.Project,MimicFrameFileType.MasterMovie);
          mTools.Add(tool);
          }
        else
          {
          tool.Open(this.Project);
          }
        return tool as IPaneView;

        }

      /// <summary>
      /// Keyed by type, so this path keeps at most one link browser in mTools. Later requests
      /// reopen it on the current project.
      /// </summary>
      protected IPaneView NewLinkBrowserPaneView(Pane pane)
        {
        pane.Title = "Link Browser";
        pane.Image = new ViewOpenLinkBrowserCommand().Image;


        IMimicProjectTool tool = FindTool(typeof(MimicLinkBrowser));

        if (tool == null)
          {
          tool = new MimicLinkBrowser(this.Project);
          mTools.Add(tool);
          }
        else
          {
          tool.Open(this.Project);
          }
        return tool as IPaneView;
        }

      /// <summary>
      /// Same create-or-reopen path keyed by type, for the timeline editor.
      /// </summary>
      protected IPaneView NewTimeLinePaneView(Pane pane)
        {
        pane.Title = "Timeline";
        pane.Image = new ViewOpenTimeLineCommand().Image;


        IMimicProjectTool tool = this.FindTool(typeof(MimicTimeLineEditor));

        if (tool == null)
          {
          tool = new MimicTimeLineEditor(this.Project);
          mTools.Add(tool);
          }
        else
          {
          tool.Open(this.Project);
          }
        return tool as IPaneView;
        }
      /// <summary>
      /// Offers the pane to each factory in turn and returns the first non-null view. The order is
      /// spell-check panes, then the palette and library controllers, then the five named Mimic
      /// panes, then the base editor. A name claimed by an earlier factory never reaches the later
      /// checks.
      /// </summary>
      protected override IPaneView NewPaneView(Pane pane)
        {
        IPaneView view;

        view = SpellCheckPaneViews.CreatePaneView(pane);
        if (view != null) 
          {
          return view;
          }
        view = mPaletteController.NewPaneView(pane);
        if (view != null)
          {
        return view;
          }

        view= mLibraryController.NewPaneView(pane);
        if (view != null)
          {
          return view;
          }


        if (pane.Name == "ProjectExplorer")
          {
          return this.NewProjectExplorerPaneView(pane);
          }
        if (pane.Name == "MovieExplorer")
          {
          return this.NewMovieExplorerPaneView(pane);
          }
        if (pane.Name == "MovieMasterFramesExplorer")
          {
          return this.NewMovieMasterFramesExplorerPaneView(pane);
          }
        if (pane.Name == "TimeLine")
          {
          return this.NewTimeLinePaneView(pane);
          }
        if (pane.Name == "LinkBrowser")
          {
          return this.NewLinkBrowserPaneView(pane);
          }
        // Any other pane name goes to the base editor.
        return base.NewPaneView(pane);
        }

      /// <summary>
      /// The collection's movie list pane, titled "Movies". It uses the same create-or-reopen path
      /// keyed by the MimicProjectExplorer type.
      /// </summary>
      protected IPaneView NewProjectExplorerPaneView(Pane pane)
        {
        pane.Title = "Movies";
        pane.Image = new ViewOpenProjectExplorerCommand().Image;

        IMimicProjectTool tool = FindTool(typeof(MimicProjectExplorer));

        if (tool == null)
          {
          tool = new MimicProjectExplorer(this.Project);
          mTools.Add(tool);
          }
        else
          {
          tool.Open(this.Project);
          }
        return tool as IPaneView;
        }
      /// <summary>
      /// After the base removal, drops the first tool that is the same object as the removed
      /// editor. This keeps a closed pane's tool out of later project switches and file
      /// notifications. Editors that are not tools leave mTools unchanged.
      /// </summary>
      public override void RemoveSubEditor(Editor editor)
        {
        base.RemoveSubEditor(editor);

        for(int n=0;n<mTools.Count;++n)
          {
          IMimicProjectTool tool=this.mTools[n];

          // Casting to object makes this a reference comparison between the tool and the editor.
          if (tool == (object)editor)
            {
            this.mTools.RemoveAt(n);
            // Stops at the first match, so the loop never continues over indices shifted by
            // RemoveAt.
            return;
            }
          }
        }

      /// <summary>
      /// Claims some URLs before the base sees them. Palette and library files go to their
      /// controllers. mcmovie and mcmoviesys files launch a separate MoviePlayer editor unless the
      /// URL asks to be opened as text or xml. Each claimed case returns null; all other URLs go to
      /// the base.
      /// </summary>
      protected override IUrl OpenConvertedUrl(IUrl url)
        {
        if (mPaletteController.Open(url))
          {
          return null;
          }
        
        if (mLibraryController.Open(url))
          {
          return null;
          }

        // For example, a .mcmovie URL with OpenAs "xml" skips the player and is passed to the base
        // instead.
        if (url.HasExtensionIn("mcmovie;mcmoviesys") && url.OpenAs != "text" && url.OpenAs != "xml")
          {
          MoviePlayer player = new MoviePlayer();
          player.StartUpUrl = url;
          player.HelpSystemCSHID = "TorbeTra_Movie_Player";
          TELTATRO.AppKit.Application.Shared.RunEditor(player);
          return null;
          }

        return base.OpenConvertedUrl (url);
        }
      /// <summary>
      /// Chooses an editor in priority order: spell dictionary, language skin, movie editor,
      /// project editor, then the base. Movie editors use the current project, except when the
      /// URL's Tag carries a movie file, whose own project is used.
      /// </summary>
      protected override Editor NewContainedEditor(IUrl url)
        {
        Editor editor;

        editor = SpellDictionaryEditor.CreateEditor(url);
        if (editor != null)
          {
          return editor;
          }
        editor= MimicLanguageSkinEditor.CreateEditor(url);
        if (editor != null)
          {
          return editor;
          }

        // Matches an explicit OpenAs equal to the movie extension, or no OpenAs with a movie
        // extension on the name. A movie URL opened as something else falls through to the checks
        // below.
        if (url.OpenAs == MimicMovieFile.Extension || (url.OpenAs == null && url.HasExtensionIn(MimicMovieFile.Extension)))
          {
          return new MimicMovieEditor(mProject);
          }
        
        if (url.Tag is MimicMovieFile)
          {
          MimicMovieFile movieFile=url.Tag as MimicMovieFile;
          return new MimicMovieEditor(movieFile.Project);
          }

        // A project Tag alone is not enough; the URL must also carry the project extension.
        if (url.Tag is MimicProject && url.HasExtensionIn(MimicProject.Extension))
          {
          return new MimicProjectEditor(mProject);
          }
        
        // Reopening the loaded collection's own URL without a Tag still yields a project editor.
        // The temporary project is never matched here.
        if (mProject != null && !mProject.IsTemporaryProject && mProject.SourceUrl.Equals(url))
          {
          return new MimicProjectEditor(mProject);
          }

        return base.NewContainedEditor (url);
        }

      /// <summary>
      /// Checks the URL against these cases in order: the loaded collection's own URL, a bare movie
      /// URL without Tag, a URL tagged with a movie file, a collection URL tagged with its project,
      /// and an untagged collection URL. Anything else goes to the base. False comes back when a
      /// close or save step is refused, when the lock cannot be taken, or in the last tagged-movie
      /// case.
      /// </summary>
      public override bool OpenContainedEditor(IUrl url)
        {
        // Remembered so that, after moving to the temporary project, the tools and OnOpened are
        // touched only if the project object actually changed.
        MimicProject oldProject = mProject;

        // Reopening the loaded collection's URL only activates it through the base, with no reload
        // or relock.
        if (mProject != null && !mProject.IsTemporaryProject && mProject.SourceUrl.Equals(url))
          {
          return base.OpenContainedEditor(url);
          }


        if (url.HasExtensionIn(MimicMovieFile.Extension) && url.Tag == null)
          {
          // actual MimicMovieFile not provided, a url alone is provided ...

          if (mProject == null || mProject.IsTemporaryProject)
            {
            // a click in a movie file tree view

            if (mProject != null && mProject.FindMovie(url) != null)
              {
              // editor frame provides no url.tag we have to find the movie by url
              return base.OpenContainedEditor(url);
              }

            // The movie is acquired into the shared temporary project and made current before that
            // project replaces mProject.
            MimicProject newProject = MimicProject.SharedTemporaryProject;
            newProject.ExecContext = this.ExecContext;
            newProject.CurrentMovie = newProject.AquireMovie(url);
            bool result;

            if (mProject != null && !mProject.IsTemporaryProject)
              {
              result = CommandRouter.TryInvoke(this, this, new TELTATRO.AppKit.FileCloseProjectCommand());
              if (result == false)
                {
                return result;
                }
              }
            mProject = newProject;
            if (mProject != null && !mProject.IsTemporaryProject)
              {
              AttachRfs();
              }

            // When mProject was already this same temporary project object, the tools and OnOpened
            // are skipped and only the movie is opened.
            if (mProject != oldProject)
              {
              foreach (IMimicProjectTool tool in this.mTools)
                {
                tool.Open(this.mProject);
                }
              this.OnOpened();
              }
            // OpenFirstMovie calls back into OpenContainedEditor. A saved movie returns with its
            // SourceUrl and is then found in the temporary project and passed to the base; an
            // unsaved one returns as an untitled URL tagged with the movie.
            this.OpenFirstMovie();
            return true;
            }
          else
            {
            // A collection is open, so its file list is reread before the lookup. A movie file
            // added on disk after loading can then still be matched.
            if (mProject != null) mProject.ReadFileSystem();

            if (mProject != null && mProject.FindMovie(url) != null)
              {
              // The found movie is set as Tag on the URL returned by ToUrl, so the editor opens
              // the collection's own movie object.
              Url newUrl = url.ToUrl();
              newUrl.Tag = mProject.FindMovie(url);
              return base.OpenContainedEditor(newUrl);
              }
            // The movie is outside the open collection, so the collection is first closed through
            // the close-project command. If that command reports false, the open stops there.
            bool result;
            result = CommandRouter.TryInvoke(this, this, new TELTATRO.AppKit.FileCloseProjectCommand());
            if (result == false)
              {
              return result;
              }
            // After a successful close, the movie is opened in the temporary project and the tools
            // are reopened. Unlike the path above, OnOpened is not raised here. If a project is
            // still set, the URL is simply passed to the base.
            if (mProject == null)
              {
              MimicProject newProject = MimicProject.SharedTemporaryProject;
              newProject.ExecContext = this.ExecContext;

              newProject.CurrentMovie = newProject.AquireMovie(url);
              mProject = newProject;

              foreach (IMimicProjectTool tool in this.mTools)
                {
                tool.Open(this.mProject);
                }
              OpenFirstMovie();
              return true;
              }
            return base.OpenContainedEditor(url);
            }

          }

        // The URL carries the movie object itself, so its project is known without a lookup.
        if (url.Tag is MimicMovieFile)
          {
          // we have an actual movie file
          MimicMovieFile movieFile=url.Tag as MimicMovieFile;

          if (mProject != null && mProject == movieFile.Project)
            {
            // same project
            if (url.IsEmpty)
              {
              Url newUrl;

              newUrl=GetNextUntitledContainedUrl("mimov").ToUrl();
              newUrl.Tag=url.Tag;
              return base.OpenContainedEditor(newUrl);
              }
            else
              {
              return base.OpenContainedEditor(url);
              }
            }
          
          // A movie from another project: the current one is closed directly through CloseProject
          // rather than the close command, which leaves a temporary project in place. The movie's
          // project then becomes current, with this movie as CurrentMovie.
          if (mProject != movieFile.Project)
            {
            CloseProject(); 
            
            // new project
            mProject = movieFile.Project;
            mProject.CurrentMovie = movieFile;
            // The movie is added to its project's list if missing, so the list and CurrentMovie
            // agree before the tools are reopened.
            if (!mProject.Movies.Contains(movieFile))
              {
              mProject.Movies.Add(movieFile);
              }
              
            AttachRfs();

            foreach (IMimicProjectTool tool in this.mTools)
              {
              tool.Open(this.mProject);
              }
            this.OnOpened();
            this.OpenFirstMovie();

            return true;
            }
         
          // Reached only when the current project and the movie file's project are both null,
          // since every other combination returns above.
          return false;
          }

        if (url.HasExtensionIn(mProjectFileExtensions) && url.Tag is MimicProject)
          {
          // this happens when we open the project for the first time
          return base.OpenContainedEditor (url);
          }

        // First open of a collection file. The steps run in order: save the dirty editors, close
        // the editors, take the lock, load, attach the Rfs, then notify the tools. Any earlier
        // step that fails returns false before the current project is touched.
        if (url.HasExtensionIn(mProjectFileExtensions))
          {
          // Opening the collection that is already current succeeds without doing anything.
          if (url.Equals(this.CurrentUrl))
            {
            return true;
            }

          // Short-circuit order matters: editors are closed only after every dirty one was saved,
          // and a refusal at either step leaves the project as it was.
          if (!SaveDirtyContainedEditors() || !this.CloseAllContainedEditors(null))
            {
            return false;
            }

          // The message reports the collection as open in another instance. mProject stays
          // unchanged, although its contained editors were already closed above.
          if (!LockProject(url))
            {
            UA.Format("The project {0} is already open in another instance of {1}",url.ToUIString(),TELTATRO.AppKit.Application.Shared.Title);
            UA.ReportException();
            return false;
            }

          // A fresh project gets the execution context before Load. If the loaded project has
          // movies, the first becomes current.
          MimicProject newProject=new MimicProject();

          newProject.ExecContext=this.ExecContext;

          newProject.Load(url);
          if (newProject.Movies.Count > 0)
            {
            newProject.CurrentMovie = newProject.Movies[0];
            }
          // Only after loading is mProject replaced and the Rfs attached for the new collection.
          mProject=newProject;
          AttachRfs();

          // The URL is recorded as recent and as CurrentUrl, which the equality check above uses
          // to detect a repeat open.
          this.AddRecentProject(url);
          this.CurrentUrl=url;

          foreach (IMimicProjectTool tool in this.mTools)
            {
            tool.Open(this.mProject);
            }
          this.OnOpened();

          // A new URL with the project in its Tag goes to the base. NewContainedEditor maps such a
          // URL to a MimicProjectEditor.
          Url projectUrl=new TELTATRO.CoreKit.Url(url);

          projectUrl.Tag=this.mProject;
          base.OpenContainedEditor(projectUrl);
          return true;
          }

        return base.OpenContainedEditor (url);
        }

      /// <summary>
      /// Exposes only a loaded collection. The temporary project of loose movies reads as null
      /// here.
      /// </summary>
      public override IProject GetCurrentProject()
        {
        if (mProject == null)
          {
          return null;
          }
        if (mProject.IsTemporaryProject)
          {
          return null;
          }
        return mProject;
        }

      /// <summary>
      /// Returns true with nothing to do when no project or only the temporary project is open.
      /// Otherwise it saves dirty editors and closes all of them before CloseProject, returning
      /// false if either step is refused.
      /// </summary>
      public override bool CloseCurrentProject()
        {
        if (mProject == null)
          {
          return true;
          }
        else if (mProject.IsTemporaryProject)
          {
          return true;
          }
        else if (!SaveDirtyContainedEditors() || !this.CloseAllContainedEditors(null))
          {
          return false;
          }
        CloseProject();
        return true;
        }

      protected override void OnOpened()
        {
        base.OnOpened();
        }

      /// <summary>
      /// Replaces any existing filter. FilterIndex is one-based, so 1 selects the combined
      /// project-and-movie entry.
      /// </summary>
      protected override void InitOpenFileDialog(OpenFileDialog dlg)
        {
        dlg.Filter = "";
        dlg.Filter += "Mimic Files (*.miprj;*.mimov)|*.miprj;*.mimov";
        dlg.Filter += "|Mimic Project (*.miprj)|*.miprj";
        dlg.Filter += "|Mimic Movie (*.mimov)|*.mimov";
        dlg.Filter += "|All files (*.*)|*.*";
        dlg.FilterIndex=1;
        dlg.RestoreDirectory = true;
        }

      /// <summary>
      /// When no project is open and the command line has nothing beyond the program path, opens
      /// the start page and, if the registry flag is set, the getting-started wizard. The ribbon
      /// target commands are set in every case.
      /// </summary>
      protected override void OnAfterRootEditorLaunched()
        {
        base.OnAfterRootEditorLaunched ();

        if (Project==null && Environment.GetCommandLineArgs().Length<2)
          {
          ViewOpenStartPageCommand command=new ViewOpenStartPageCommand();

          CommandRouter.TryInvoke(this,this,command);

        // LoadSettings seeds this flag to true the first time, so the wizard shows on first launch
        // until the flag is turned off.
        if (this.Registry.GetBool("ShowStartupWizard",false))
          {
          MiscGettingStartedCommand gettingStartedCommand = new MiscGettingStartedCommand();
          CommandRouter.TryInvoke(this,this,gettingStartedCommand);
          }
        }
        SetTargetCommands();
        }


      /// <summary>
      /// Opens the current movie through OpenContainedEditor. When none is current, the last movie
      /// in the list becomes current: with three movies, Movies[2] is opened. Does nothing with an
      /// empty list, but mProject must not be null.
      /// </summary>
      protected void OpenFirstMovie()
        {
        if (mProject.Movies.Count > 0)
          {
          if (mProject.CurrentMovie == null)
            {
            mProject.CurrentMovie = mProject.Movies[mProject.Movies.Count - 1];
            }
          // A movie that was never saved has no SourceUrl, so it is opened under a generated
          // untitled name with the movie object in the Tag.
          if (mProject.CurrentMovie.SourceUrl == null)
            {
            Url newUrl;

            newUrl=GetNextUntitledContainedUrl("mimov").ToUrl();
            newUrl.Tag=mProject.CurrentMovie;
            OpenContainedEditor(newUrl); // this will set the new movie into active mode
            }
          else
            {
            OpenContainedEditor(mProject.CurrentMovie.SourceUrl); // this will set the new movie into active mode
            }
          }
        }
      /// <summary>
      /// Movies that belong to a loaded collection stay out of the recent-files list, while loose
      /// movies and other files are recorded.
      /// </summary>
      public override void AddRecentFile(IUrl url)
        {
        if (mProject != null && !mProject.IsTemporaryProject && url.HasExtensionIn(MimicMovieFile.Extension))
          {
          return;
          }

        base.AddRecentFile (url);
        }

      protected override Registry GetRecentFilesRegistry()
        {
        return base.GetRecentFilesRegistry ();
        }
        
      /// <summary>
      /// GetString returns null only if the key was never written. The wizard flag is therefore
      /// seeded once, and later user changes are kept.
      /// </summary>
      protected override void LoadSettings()
        {
        base.LoadSettings();

        if (this.Registry.GetString("ShowStartupWizard",null) == null)
          {
          this.Registry.Set("ShowStartupWizard",true); // show the wizard first time opened by default.
          }

        }
      /// <summary>
      /// Appends the Mimic options page after the base pages.
      /// </summary>
      protected override void LoadOptionsDialog(PropertiesDialog dialog)
        {
        base.LoadOptionsDialog (dialog);

        dialog.AddPage(new MimicOptionsDialogPage(),"Mimic");
        }
      #endregion
    #region Mimic
    /// <summary>
    /// The handlers here share one protocol: in an update pass they only set Enabled or Checked and
    /// return; otherwise they act and set Aborted on failure or cancel. This one saves dirty
    /// editors first, then passes the active movie editor's URL, or null if there is none, to the
    /// remote open.
    /// </summary>
    protected bool OnToolsLaunchMovieSyncCommand(CommandContext cc)
      {
      if (cc.InUpdate)
        {
        cc.Enabled = true;
        return true;
        }

      if (!SaveDirtyContainedEditors())
        {
        cc.Aborted = true;
        return true;
        }

      Editor editor = this.FindActiveContainedEditor(typeof(MimicMovieEditor));

      UA.TryOpenRemoteTorbeTraFile("b3-is-torbetra-mimic-sync","MovieSync",editor != null ? editor.CurrentUrl : null);

      return true;
      }

    protected bool OnToolsManageSkinLanguagesCommand(CommandContext cc)
      {
      if (cc.InUpdate)
        {
        cc.Enabled = true;
        return true;
        }

      ManageLangaugeSkinsDialog dlg=new ManageLangaugeSkinsDialog();
      
      using (dlg)
        {
        dlg.Run(this);
        }
      return true;
      }

    /// <summary>
    /// Flips a static setting on MimicFrameFile, so the change applies to every frame file, not
    /// just the active editor. The update pass shows it as the check state.
    /// </summary>
    protected bool OnFormatToggleAutoChangeShapeTimeSpanCommand(CommandContext cc)
      {
      if (cc.InUpdate)
        {
        cc.Enabled = true;
        cc.Checked = MimicFrameFile.KeepShapeTimeSpanRatio;
        return true;
        }

      MimicFrameFile.KeepShapeTimeSpanRatio = !MimicFrameFile.KeepShapeTimeSpanRatio;
      return true;
      }

  #region Project
    /// <summary>
    /// The dialog receives mProject, which may be null or the temporary project. A result other
    /// than OK marks the command aborted.
    /// </summary>
    protected bool OnProjectNewMovieCommand(CommandContext cc)
      {
      if (cc.InUpdate)
        {
        cc.Enabled = true;
        return true;
        }

      NewMovieDialog dlg=new NewMovieDialog();

      dlg.Project=this.mProject;

      DialogResult result;

      using (dlg)
        {
        result=dlg.Run(this);
        if (result != DialogResult.OK)
          {
          cc.Aborted=true;
          }
        }
      return true;
      }

    /// <summary>
    /// OnCommand also routes the AppKit new-project and File New commands here, so each of them
    /// starts this wizard.
    /// </summary>
    protected bool OnFileNewProjectCommand(CommandContext cc)
      {
      if (cc.InUpdate)
        {
        cc.Enabled = true;
        return true;
        }

      NewProjectWizardDialog dlg=new NewProjectWizardDialog();

      DialogResult result;

      using (dlg)
        {
        result=dlg.Run(this);
        if (result != DialogResult.OK)
          {
          cc.Aborted=true;
          }
        }
      return true;
      }

    /// <summary>
    /// The wizard gets the same merged, newest-first recent list that the start page shows.
    /// </summary>
    protected bool OnMiscGettingStartedCommand(CommandContext cc)
      {
      if (cc.InUpdate)
        {
        cc.Enabled = true;
        return true;
        }

      UrlList urls=new UrlList(this.GetRecentProjects());

      urls.AddRange(GetStartPageUrls());
      urls.SortOnDescendingWriteTime();

      GettingStartedWizardDialog dlg=new GettingStartedWizardDialog(urls);

      using(dlg)
        {
        dlg.Run(this);
        }

      return true;
      }
    protected bool OnMenuNewMovieCommand(CommandContext cc)
      {
      if (cc.InUpdate)
        {
        cc.Enabled = true;
        return true;
        }

      MimicNewMovieWizardDialog dlg=new MimicNewMovieWizardDialog();

      DialogResult result;

      using (dlg)
        {
        result=dlg.Run(this);
        if (result != DialogResult.OK)
          {
          cc.Aborted=true;
          }
        }
      return true;
      }

    /// <summary>
    /// Returns false before the update check when the editor cannot open files or is not an MDI
    /// editor, so the command is neither enabled nor run here. The edited recent list is stored
    /// only on OK.
    /// </summary>
    protected bool OnToolsManageRecentCollectionsCommand(CommandContext cc)
      {
      if (!this.CanOpenFiles)
        {
        return false;
        }
      if (!this.IsMdiEditor)
        {
        return false;
        }

      if (cc.InUpdate)
        {
        cc.Enabled = this.CanOpenFiles;
        return true;
        }

      ManageRecentFilesDialog dlg=new ManageRecentFilesDialog();

      dlg.AssureLocalizedStrings();
      dlg.FileList=this.GetRecentProjects();
      dlg.Text="Recent Collections";
      dlg.HelpSystemCSHID="Recent_Projects_Dialog";

      DialogResult result;

      using (dlg)
        {
        result=dlg.Run(this);
        if (result == DialogResult.OK)
          {
          this.SetRecentProjects(dlg.FileList);
          }
        }
      return true;

      }


    #endregion
    
    /// <summary>
    /// Enabled only for a loaded collection. Opens the collection's file URL, with the project set
    /// as Tag, by routing FileOpenThisFileCommand from RootEditor.
    /// </summary>
    protected bool OnProjectPropertiesCommand(CommandContext cc)
      {
      if (cc.InUpdate)
        {
        cc.Enabled = mProject!= null && !mProject.IsTemporaryProject;
        return true;
        }

      Url mimicFileUrl=mProject.SourceUrl.ToUrl();

      mimicFileUrl.Tag=mProject;

      FileOpenThisFileCommand command=new FileOpenThisFileCommand(mimicFileUrl);

      CommandRouter.TryInvoke(RootEditor, this, command);
      return true;
      }

  /// <summary>
  /// Enabled only for a loaded collection. A missing output folder is reported and the command
  /// aborted; otherwise the folder is sent to the "default" target.
  /// </summary>
  protected bool OnProjectOpenOutputFolderCommand(CommandContext cc)
    {
    if (cc.InUpdate)
      {
      cc.Enabled = this.Project != null && !Project.IsTemporaryProject;
      return true;
      }

    IUrl outputFolder = Project.OutputFolder;

    if (Project.IsTemporaryProject)
      {
      outputFolder = Project.CurrentMovie.OutputFolder;
      }

    if (!outputFolder.DoesDirectoryExist())
      {
      this.UA.Format("The output folder \"{0}\" has not been created yet!",outputFolder.ToFileSystemPath());
      this.UA.ReportException();
      cc.Aborted = true;
      return true;
      }
    this.UA.TrySendFile("default", outputFolder);

    return true;
    }

  /// <summary>
  /// Enabled only for a loaded collection. After the folder check and confirmation, deletes the
  /// collection's output folder and each movie's own output folder through a progress dialog that
  /// uses mRfs.
  /// </summary>
  protected bool OnProjectCleanCommand(CommandContext cc)
    {
    if (cc.InUpdate)
      {
      cc.Enabled = this.Project != null && !Project.IsTemporaryProject;
      return true;
      }

    IUrl outputFolder = Project.OutputFolder;

    if (Project.IsTemporaryProject)
      {
      outputFolder = Project.CurrentMovie.OutputFolder;
      }

    if (!outputFolder.DoesDirectoryExist())
      {
      this.UA.Format("The output folder \"{0}\" has not been created yet!",outputFolder.ToFileSystemPath());
      this.UA.ReportException();
      cc.Aborted = true;
      return true;
      }


    this.UA.Format("Confirm deleting the project/movie output folder \"{0}\"",outputFolder.ToFileSystemPath());
    bool ok=this.UA.ConfirmOKCancel();

    if (!ok)
      {
      cc.Aborted=true;
      return true;
      }

    // build a collection of output folders we want to delete

    UrlList urlList = new UrlList();

    // The list starts with the collection folder and gains one entry per movie: a collection with
    // two movies gives three URLs.
    urlList.Add(outputFolder.ToUrl());

    if (!Project.IsTemporaryProject)
      {
      foreach (MimicMovieFile movie in Project.Movies)
        {
        urlList.Add(movie.OutputFolder.ToUrl());
        }
      }

    TELTATRO.FileBrowserKit.DeleteProgressDialog dlg = new TELTATRO.FileBrowserKit.DeleteProgressDialog();

    using (dlg)
      {
      dlg.SourceUrls = urlList;
      dlg.Rfs = this.mRfs;
      dlg.Run(this);
      }

    return true;
    }
    #endregion    

    #region Tool strips
    /// <summary>
    /// After the base strips, adds the format, frames and align strips, undocked at point (0,0).
    /// </summary>
    protected override void BuildToolStrips1()
      {
      base.BuildToolStrips1();

      MimicFormatCustomToolStrip formatToolStrip = new MimicFormatCustomToolStrip(this);

      this.DockTool(formatToolStrip, DockStyle.None, new Point());

      MimicFramesCustomToolStrip framesToolStrip = new MimicFramesCustomToolStrip(this);

      this.DockTool(framesToolStrip, DockStyle.None, new Point());

      CaptureAlignCustomToolStrip alignToolStrip = new CaptureAlignCustomToolStrip(this);

      this.DockTool(alignToolStrip, DockStyle.None, new Point());
      }
    /// <summary>
    /// Standard strip groups: start page and properties, file commands, recording, clipboard,
    /// undo/redo, properties, the pane openers, palette and library, build targets, and the user
    /// count.
    /// </summary>
    protected override void BuildStandardToolStripItems(ToolStrip strip)
      {
      new ViewOpenStartPageCommand().AddTo(this,strip);
      new ProjectPropertiesCommand().AddTo(this,strip);

      Command.AddSeparatorTo(strip);

      new MenuNewMovieCommand().AddTo(this,strip);
      new TELTATRO.AppKit.FileOpenCommand().AddTo(this,strip);
      new TELTATRO.AppKit.FileSaveCommand().AddTo(this,strip);
      new TELTATRO.AppKit.FileSaveAllCommand().AddTo(this,strip);
      new MenuSendToCommand().AddTo(this,strip);

      Command.AddSeparatorTo(strip);
      new FileNewRecordMovieCommand().AddTo(this,strip);

      Command.AddSeparatorTo(strip);

      new TELTATRO.AppKit.EditCutCommand().AddTo(this,strip);
      new TELTATRO.AppKit.EditCopyCommand().AddTo(this,strip);
      new TELTATRO.AppKit.EditPasteCommand().AddTo(this,strip);

      new TELTATRO.AppKit.EditDeleteCommand().AddTo(this,strip);

      Command.AddSeparatorTo(strip);

      new TELTATRO.AppKit.EditUndoCommand().AddTo(this,strip);
      new TELTATRO.AppKit.EditRedoCommand().AddTo(this,strip);

      Command.AddSeparatorTo(strip);

      new TELTATRO.AppKit.EditPropertiesCommand().AddTo(this,strip);
      
      Command.AddSeparatorTo(strip);
      new ViewOpenProjectExplorerCommand().AddTo(this,strip);
      new ViewOpenMovieExplorerCommand().AddTo(this,strip);
      new ViewOpenMovieMasterFramesExplorerCommand().AddTo(this,strip);
      new ViewOpenLinkBrowserCommand().AddTo(this,strip);
      new ViewOpenTimeLineCommand().AddTo(this,strip);

      Command.AddSeparatorTo(strip);
      new ViewOpenPaletteViewerCommand().AddTo(this,strip);
      new ViewOpenLibraryViewerCommand().AddTo(this,strip);

      Command.AddSeparatorTo(strip);
      new FileBuildTargetsCommand().AddTo(this,strip);
      new CurrentBuildPrimaryTargetCommand().AddTo(this,strip);
      new CurrentViewPrimaryTargetCommand().AddTo(this,strip);

      Command.AddSeparatorTo(strip);
      
      ToolStripItem item;

      // The item returned by AddTo is recoloured light gray.
      item = new MiscDisplayUserCountCommand().AddTo(this,strip);

      item.ForeColor = Color.LightGray;

      }
    #endregion

    #region Commands

    /// <summary>
    /// Each call takes one MimicViewModel menu button's control data and passes it the matching
    /// target command list and a group name. Build, view and publish are covered for both movies
    /// and collections.
    /// </summary>
    private void SetTargetCommands()
      {
      // now set the 6 pseudo commands that provide their own content, especially useful in the ribbon main tabs:
      TELTATRO.AppKit.CommonViewModel.UpdateControlDataCollection(((TELTATRO.RibbonKit.MenuButtonData)TELTATRO.MimicMdiEditorApi.MimicViewModel.BuildOutputMovie).ControlDataCollection, GetBuildMovieTargetCommands(), "Build");
      TELTATRO.AppKit.CommonViewModel.UpdateControlDataCollection(((TELTATRO.RibbonKit.MenuButtonData)TELTATRO.MimicMdiEditorApi.MimicViewModel.ViewGeneratedMovie).ControlDataCollection, GetViewMovieTargetCommands(), "View");
      TELTATRO.AppKit.CommonViewModel.UpdateControlDataCollection(((TELTATRO.RibbonKit.MenuButtonData)TELTATRO.MimicMdiEditorApi.MimicViewModel.PublishGeneratedMovie).ControlDataCollection, GetPublishMovieTargetCommands(), "Publish");

      TELTATRO.AppKit.CommonViewModel.UpdateControlDataCollection(((TELTATRO.RibbonKit.MenuButtonData)TELTATRO.MimicMdiEditorApi.MimicViewModel.BuildOutputCollection).ControlDataCollection, GetBuildProjectTargetCommands(), "BuildCollection");
      TELTATRO.AppKit.CommonViewModel.UpdateControlDataCollection(((TELTATRO.RibbonKit.MenuButtonData)TELTATRO.MimicMdiEditorApi.MimicViewModel.ViewGeneratedCollection).ControlDataCollection, GetViewProjectTargetCommands(), "ViewCollection");
      TELTATRO.AppKit.CommonViewModel.UpdateControlDataCollection(((TELTATRO.RibbonKit.MenuButtonData)TELTATRO.MimicMdiEditorApi.MimicViewModel.PublishGeneratedCollection).ControlDataCollection, GetPublishProjectTargetCommands(), "PublishCollection");
      }

    /// <summary>
    /// Save is enabled only for a loaded collection.
    /// </summary>
    public override bool EnableSaveCommand()
      {
      return (mProject != null && !mProject.IsTemporaryProject);
      }

    /// <summary>
    /// Clears the modified count and refreshes OpenTime from the file's write time. Writes the
    /// project only when it has pending changes. Returns true in every case, including with no
    /// project or the temporary one.
    /// </summary>
    public override bool Save()
      {
      Modified=0;

      if (this.CurrentUrl != null)
        {
        this.OpenTime=this.CurrentUrl.GetLastWriteTime();
        }
      
      if (mProject!=null && !mProject.IsTemporaryProject)
        {
        if (mProject.ChangeCount>0)
          {
          mProject.Save();
          }
        return true;
        }
        
      return true;
      }

    /// <summary>
    /// The editor's own modified count is checked first. For a loaded collection with a current
    /// child editor, false is returned and the change count is not consulted. Otherwise a non-zero
    /// ChangeCount means there is something to save.
    /// </summary>
    public override bool HasChangesToSave()
      {
      if (this.Modified > 0)
        {
        return true;
        }
      if (mProject!=null && !mProject.IsTemporaryProject)
        {
        if (this.mProject.CurrentEditor != null)
          {
          return false; // a child movie editor is active
          }
        return (mProject.ChangeCount > 0);
        }
      return false;
      }

    #region Movies
    /// <summary>
    /// Counterpart of the collection handler for loose movies: enabled only for the temporary
    /// project with a current movie. It also reports a null output folder.
    /// </summary>
    protected bool OnMovieOpenOutputFolderCommand(CommandContext cc)
      {
      if (cc.InUpdate)
        {
        cc.Enabled = this.mProject!=null && mProject.IsTemporaryProject &&  this.mProject.CurrentMovie != null;
        return true;
        }

      IUrl outputFolder=mProject.CurrentMovie.OutputFolder;

      if (outputFolder==null)
        {
        this.UA.Format("The output folder has not been created yet!");
        this.UA.ReportException();
        cc.Aborted = true;
        return true;
        }

      if (!outputFolder.DoesDirectoryExist())
        {
        this.UA.Format("The output folder \"{0}\" has not been created yet!",outputFolder.ToFileSystemPath());
        this.UA.ReportException();
        cc.Aborted = true;
        return true;
        }
      this.UA.TrySendFile("default", outputFolder);

      return true;
      }

    /// <summary>
    /// Deletes only the current movie's output folder. The delete runs through a native file system
    /// rooted at that folder rather than mRfs.
    /// </summary>
    protected bool OnMovieCleanCommand(CommandContext cc)
      {
      if (cc.InUpdate)
        {
        cc.Enabled = this.mProject!=null && mProject.IsTemporaryProject && this.mProject.CurrentMovie != null;
        return true;
        }

      IUrl outputFolder = mProject.CurrentMovie.OutputFolder;

      if (outputFolder==null)
        {
        this.UA.Format("The output folder has not been created yet!");
        this.UA.ReportException();
        cc.Aborted = true;
        return true;
        }

      if (!outputFolder.DoesDirectoryExist())
        {
        this.UA.Format("The output folder \"{0}\" has not been created yet!",outputFolder.ToFileSystemPath());
        this.UA.ReportException();
        cc.Aborted = true;
        return true;
        }

      this.UA.Format("Confirm deleting the movie output folder \"{0}\"",outputFolder.ToFileSystemPath());
      bool ok=this.UA.ConfirmOKCancel();

      if (!ok)
        {
        cc.Aborted=true;
        return true;
        }

      TELTATRO.FileBrowserKit.DeleteProgressDialog dlg = new TELTATRO.FileBrowserKit.DeleteProgressDialog();

      using (dlg)
        {
        dlg.SourceUrls = new UrlList(outputFolder);
        dlg.Rfs = new RfsNativeFileSystem(outputFolder);
        dlg.Run(this);
        }

      return true;
      }
    #endregion

    #region Build

  /// <summary>
  /// Makes one command of type T per entry in MimicTargetTypes.TargetTypes. Item1 fills the {0} of
  /// the caption and Item2 becomes DefaultArgument. For example, caption Build "{0}" with an entry
  /// whose Item1 is X gives the caption Build "X".
  /// </summary>
  private List<Command> GetMovieTargetCommands<T>(string caption) where T : Command, new()
    {
    List<Command> lst=new List<Command>();

    foreach (Tuple<string,string> tuple in MimicTargetTypes.TargetTypes)
      {
      T cmd=new T();

      cmd.Caption=string.Format(caption,tuple.Item1);
      cmd.DefaultArgument=tuple.Item2;

      lst.Add(cmd);
      }
    return lst;
    }
  private List<Command> GetBuildMovieTargetCommands() 
    { 
    return GetMovieTargetCommands<MovieBuildThisTargetCommand>("Build \"{0}\"");
    }
  private List<Command> GetPublishMovieTargetCommands() 
    { 
    return GetMovieTargetCommands<MoviePublishThisTargetCommand>("Publish \"{0}\"");
    }
  private List<Command> GetViewMovieTargetCommands() 
    { 
    return GetMovieTargetCommands<MovieViewThisTargetCommand>("View \"{0}\"");
    }

  /// <summary>
  /// The collection variants reuse the same target list and caption patterns, with collection
  /// command types in place of movie ones.
  /// </summary>
  private List<Command> GetBuildProjectTargetCommands()
    {
    return GetMovieTargetCommands<ProjectBuildThisTargetCommand>("Build \"{0}\"");
    }
  private List<Command> GetPublishProjectTargetCommands()
    {
    return GetMovieTargetCommands<ProjectPublishThisTargetCommand>("Publish \"{0}\"");
    }
  private List<Command> GetViewProjectTargetCommands()
    {
    return GetMovieTargetCommands<ProjectViewThisTargetCommand>("View \"{0}\"");
    }

    #endregion

    /// <summary>
    /// Spell-check commands are offered first. Before any other dispatch, the recorder, compiler
    /// and import controllers get the current project, so they follow project switches even when
    /// the command is for another handler. The remaining commands are matched by type in order, and
    /// unmatched ones go to the base.
    /// </summary>
    public override bool OnCommand(CommandContext cc)
      {
      bool result=SpellCheckPaneViews.OnCommand(this,cc);

      if (result)
        {
        return result;
        }

      mRecorderController.Project=mProject;
      mCompilerController.Project=mProject;
      mImportController.Project=mProject;

      if (cc.Command is MimicMdiEditorApi.MenuNewMovieCommand)
        {
        return OnMenuNewMovieCommand(cc);
        }

     else if (cc.Command is MimicMdiEditorApi.MenuMovieCommand)
        {
        // The Movie menu container is always enabled and has no action of its own.
        cc.Enabled=true;
        return true;
        }
      else if (cc.Command is MimicMdiEditorApi.MenuCloseCollectionsCommand)
        {
        // Closing collections reuses the base close-project handler.
        return base.OnFileCloseProjectCommand(cc);
        }
      else if (cc.Command is MimicMdiEditorApi.MenuRecentCollectionsCommand)
        {
        return OnMenuRecentProjectsCommand(cc);
        }
      else if (cc.Command is MimicMdiEditorApi.MenuToolsManageRecentCollectionsCommand)
        {
        return OnToolsManageRecentCollectionsCommand(cc);
        }
      else if (cc.Command is ToolsLaunchMovieSyncCommand)
        {
        return OnToolsLaunchMovieSyncCommand(cc);
        }
      else if (cc.Command is MimicMdiEditorApi.ToolsManageSkinLanguagesCommand)
        {
        return OnToolsManageSkinLanguagesCommand(cc);
        }

      else if (cc.Command is MimicMdiEditorApi.FormatToggleAutoChangeShapeTimeSpanCommand)
        {
        return OnFormatToggleAutoChangeShapeTimeSpanCommand(cc);
        }
      else if (cc.Command is MimicMdiEditorApi.FileNewProjectCommand || cc.Command is TELTATRO.AppKit.FileNewProjectCommand || cc.Command is TELTATRO.AppKit.FileNewCommand)
        {
        return OnFileNewProjectCommand(cc);
        }
      else if (cc.Command is MimicMdiEditorApi.MiscGettingStartedCommand)
        {
        return OnMiscGettingStartedCommand(cc); 
        }
      else if (cc.Command is ProjectNewMovieCommand)
        {
        return OnProjectNewMovieCommand(cc); 
        }
      else if (cc.Command is MimicMdiEditorApi.MovieOpenOutputFolderCommand)
        {
        return OnMovieOpenOutputFolderCommand(cc); 
        }
      else if (cc.Command is MimicMdiEditorApi.MovieCleanCommand)
        {
        return OnMovieCleanCommand(cc); 
        }
      else if (cc.Command is MimicMdiEditorApi.ProjectOpenOutputFolderCommand)
        {
        return OnProjectOpenOutputFolderCommand(cc);
        }
      else if (cc.Command is MimicMdiEditorApi.ProjectCleanCommand)
        {
        return OnProjectCleanCommand(cc);
        }
      else if (cc.Command is ProjectPropertiesCommand)
        {
        return OnProjectPropertiesCommand(cc);
        }
      else if (cc.Command is ViewOpenProjectExplorerCommand)
        {
        return this.OnViewOpenProjectExplorerCommand(cc);
        }
      else if (cc.Command is ViewOpenMovieExplorerCommand)
        {
        return this.OnViewOpenMovieExplorerCommand(cc);
        }
      else if (cc.Command is ViewOpenMovieMasterFramesExplorerCommand)
        {
        return this.OnViewOpenMovieMasterFramesExplorerCommand(cc);
        }
      else if (cc.Command is ViewOpenLibraryViewerCommand)
        {
        return this.OnViewOpenFramesLibraryCommand(cc);
        }
      else if (cc.Command is ViewOpenLinkBrowserCommand)
        {
        return this.OnViewOpenLinkBrowserCommand(cc);
        }
      else if (cc.Command is ViewOpenTimeLineCommand)
        {
        return this.OnViewOpenTimeLineCommand(cc);
        }

      else if (cc.Command is DebugReportBugCommand)
        {
        return this.OnDebugReportBugCommand(cc);
        }
      return base.OnCommand(cc);
      }
    
    #endregion
    #region Renamed outside / modified

    /// <summary>
    /// Ignored when no project is open. The base handles the rename first, then the project flushes
    /// caches held for the old path.
    /// </summary>
    public override void OnFileRenamedOutside(RenamedEventArgs e)
      {
      if (mProject==null)
        {
        return;
        }

      base.OnFileRenamedOutside(e);

      Url old=new Url(e.OldFullPath);
      Url neu=new Url(e.FullPath);

      this.Project.FlushCaches(old);
      }

    /// <summary>
    /// Ignored when no project is open. The project and the base editor are updated before each
    /// tool is notified, so tools see current state.
    /// </summary>
    public override void OnFileSystemChangedOutside(FileSystemEventArgs e)
      {
      if (mProject==null)
        {
        return;
        }

      Url url=new Url(e.FullPath);

      // A movie file changing on disk rereads the project's file list before the caches are
      // flushed and the documents (the collection editor's Sections page) and tools are told, so
      // they see the current movie set.
      if (url.HasExtensionIn(MimicMovieFile.Extension))
        {
        mProject.ReadFileSystem();
        }

      this.Project.FlushCaches(url);
      base.OnFileSystemChangedOutside(e);

      foreach (IMimicProjectTool tool in this.mTools)
        {
        tool.OnFileSystemChangedOutside(e);
        }
      }

    /// <summary>
    /// Asks the base to forward every outside rename, with no filtering.
    /// </summary>
    protected override bool ShouldForwardFileRenamedOutside(RenamedEventArgs e)
      {
      return true;
      }

    #endregion


    #region Misc.


    protected override UrlList GetStartPageUrls()
      {
      return base.GetStartPageUrls ();
      }
    #endregion

    #region IFilePatternProvider Members


    /// <summary>
    /// Exact type match, so a subclass of t is not found. Returns the first match or null.
    /// </summary>
    protected TELTATRO.MimicProjectKit.IMimicProjectTool FindTool(Type t)
      {
      foreach(TELTATRO.MimicProjectKit.IMimicProjectTool tool in mTools)
        {
        if (tool.GetType()==t)
          {
          return tool;
          }
        }
      return null;
      }
    /// <summary>
    /// Compares each tool's Name with the given name and returns the first match or null.
    /// </summary>
    protected TELTATRO.MimicProjectKit.IMimicProjectTool FindTool(string name)
      {
      foreach (TELTATRO.MimicProjectKit.IMimicProjectTool tool in mTools)
        {
        if (tool.Name==name)
          {
          return tool;
          }
        }
      return null;
      }

    /// <summary>
    /// Tools shown in panes. The pane factories add them on demand, RemoveSubEditor trims them, and
    /// every project switch reopens them.
    /// </summary>
    List<TELTATRO.MimicProjectKit.IMimicProjectTool> mTools=new List<TELTATRO.MimicProjectKit.IMimicProjectTool>();
    /// <summary>
    /// Returns the live list itself, so changes made through it affect this editor.
    /// </summary>
    public IList<TELTATRO.MimicProjectKit.IMimicProjectTool> Tools 
      {
      get 
        {
        return mTools;
        }
      }

    public MimicProject Project
      {
      get
        {
        return mProject;
        }
      }

    /// <summary>
    /// Loads the help manual from the application resources and installs it as HelpViewer before
    /// base initialisation.
    /// </summary>
    public override void Init()
      {
      IUrl url;

      url=new Url("resources:Mimic.mchelpf/Manual.mchelp");

      HelpSystem helpSystem=new HelpSystem();

      helpSystem.Load(url);
      helpSystem.GetFeedbackSettings();

      HelpViewer=helpSystem;

      base.Init();
      }


    public override string RegistryRoot
      {
      get
        {
        return "MimicMdiEditor";
        }
      }

    /// <summary>
    /// Resources resolve against the folder that holds the project file, and are null while no
    /// collection is open (the temporary project of loose movies has no file).
    /// </summary>
    public override IUrl ResourcesRoot
      {
      get
        {
        if (mProject == null)
          {
          return null;
          }
        return mProject.BaseUrl;
        }
      }
    #endregion

    /// <summary>
    /// Only plain Save is offered; save-as, save-to, reload and auto-reload are switched off.
    /// </summary>
    protected override void PostInitCapabilities()
      {
      CanSave=true;
      CanSaveAs=false;
      CanSaveTo=false;

      CanReload=false;
      CanAutoReload=false;
      }
    #region panes
    /// <summary>
    /// Palette viewer, movie explorer and timeline are installed by default. The other panes are
    /// installed on demand by their View commands.
    /// </summary>
    protected override void AddDefaultPanes(IPaneDock podDock)
      {
      base.AddDefaultPanes(podDock);

      InstallPaletteViewerPane(podDock);
      InstallMovieExplorerPane(podDock);
      InstallTimeLinePane(podDock);
      }

    /// <summary>
    /// Each Install method only describes a pane by name, dock side and size. The name must match
    /// one that NewPaneView or a controller recognises, or no Mimic view is built for it.
    /// </summary>
    public Pane InstallPaletteViewerPane(IPaneDock podDock)
      {
      string paneName;
      Pane pane;

      paneName="PaletteViewer";

      pane = new Pane();
      pane.Name = paneName;
      pane.PaneStyle=PaneStyle.AutoVScroll;
      pane.Dock=DockStyle.Left;
      pane.Width=200;

      return podDock.InstallPane(pane);
      }

    protected Pane InstallProjectExplorerPane(IPaneDock podDock)
      {
      string paneName;
      Pane pane;

      paneName="ProjectExplorer";

      pane = new Pane();
      pane.Name = paneName;
      pane.PaneStyle=PaneStyle.AutoVScroll;
      pane.Dock=DockStyle.Left;
      pane.Width=200;

      return podDock.InstallPane(pane);
      }

    protected Pane InstallMovieExplorerPane(IPaneDock podDock)
      {
      string paneName;
      Pane pane;

      paneName="MovieExplorer";

      pane = new Pane();
      pane.Name = paneName;
      pane.PaneStyle=PaneStyle.AutoVScroll;
      pane.Dock=DockStyle.Right;
      pane.Width=200;
      pane.AutoFocusView=true; // auto focus on the tree view inside the movie explorer

      return podDock.InstallPane(pane);
      }

    protected Pane InstallMovieMasterFramesExplorerPane(IPaneDock podDock)
      {
      string paneName;
      Pane pane;

      paneName="MovieMasterFramesExplorer";

      pane = new Pane();
      pane.Name = paneName;
      pane.PaneStyle=PaneStyle.AutoVScroll;
      pane.Dock=DockStyle.Left;
      pane.Width=200;
      pane.AutoFocusView=true; // auto focus on the tree view inside the movie explorer

      return podDock.InstallPane(pane);
      }

    protected Pane InstallFramesLibraryPane(IPaneDock podDock)
      {
      string paneName;
      Pane pane;

      paneName="LibraryViewer";

      pane = new Pane();
      pane.Name = paneName;
      pane.PaneStyle=PaneStyle.AutoVScroll;
      pane.Dock=DockStyle.Left;
      pane.Width=225;

      return podDock.InstallPane(pane);
      }


    protected Pane InstallTimeLinePane(IPaneDock podDock)
      {
      string paneName;
      Pane pane;

      paneName="TimeLine";

      pane = new Pane();
      pane.Name = paneName;
      pane.PaneStyle=PaneStyle.AutoVScroll;
      pane.Dock=DockStyle.Bottom;
      pane.Height=200;

      return podDock.InstallPane(pane);
      }


    protected Pane InstallLinkBrowserPane(IPaneDock podDock)
      {
      string paneName;
      Pane pane;

      paneName="LinkBrowser";

      pane = new Pane();
      pane.Name = paneName;
      pane.PaneStyle=PaneStyle.AutoVScroll;
      pane.Dock=DockStyle.Fill;
      pane.Height=200;

      return podDock.InstallPane(pane);
      }


    /// <summary>
    /// The update pass checks the item while the pane exists. Running the command brings an
    /// existing pane forward; otherwise it installs the pane, loads its view and focuses it. It
    /// never closes the pane.
    /// </summary>
    protected bool OnViewOpenProjectExplorerCommand(CommandContext cc)
      {
      Pane pane;

      pane = this.PaneDock.FindPane("ProjectExplorer");

      if (cc.InUpdate)
        {
        cc.Enabled = true;
        cc.Checked = (pane != null);
        return true;
        }

      if (pane != null)
        {
        pane.BringPaneToFrontAndFocus();
        return true;
        }
      pane = InstallProjectExplorerPane(PaneDock);
      this.LoadPaneView(pane);
      pane.BringPaneToFrontAndFocus();
      return true;
      }

    /// <summary>
    /// Same open-or-focus pattern for the Frames pane.
    /// </summary>
    protected bool OnViewOpenMovieExplorerCommand(CommandContext cc)
      {
      Pane pane;

      pane = this.PaneDock.FindPane("MovieExplorer");

      if (cc.InUpdate)
        {
        cc.Enabled = true;
        cc.Checked = (pane != null);
        return true;
        }

      if (pane != null)
        {
        pane.BringPaneToFrontAndFocus();
   
        return true;
        }
      pane = InstallMovieExplorerPane(PaneDock);
      this.LoadPaneView(pane);
      pane.BringPaneToFrontAndFocus();

      return true;
      }

    /// <summary>
    /// Same pattern for the Master Frames pane, which is not installed by default.
    /// </summary>
    protected bool OnViewOpenMovieMasterFramesExplorerCommand(CommandContext cc)
      {
      Pane pane;

      pane = this.PaneDock.FindPane("MovieMasterFramesExplorer");

      if (cc.InUpdate)
        {
        cc.Enabled = true;
        cc.Checked = (pane != null);
        return true;
        }

      if (pane != null)
        {
        pane.BringPaneToFrontAndFocus();
        return true;
        }
      pane = InstallMovieMasterFramesExplorerPane(PaneDock);
      this.LoadPaneView(pane);
      pane.BringPaneToFrontAndFocus();

      return true;
      }

    /// <summary>
    /// Same pattern for the frames library pane, which a controller's NewPaneView serves.
    /// </summary>
    protected bool OnViewOpenFramesLibraryCommand(CommandContext cc)
      {
      Pane pane;

      pane = this.PaneDock.FindPane("LibraryViewer");

      if (cc.InUpdate)
        {
        cc.Enabled = true;
        cc.Checked = (pane != null);
        return true;
        }

      if (pane != null)
        {
        pane.BringPaneToFrontAndFocus();
        return true;
        }
      pane = InstallFramesLibraryPane(PaneDock);
      this.LoadPaneView(pane);
      pane.BringPaneToFrontAndFocus();

      return true;
      }
    /// <summary>
    /// Same pattern for the link browser.
    /// </summary>
    protected bool OnViewOpenLinkBrowserCommand(CommandContext cc)
      {
      Pane pane;

      pane = this.PaneDock.FindPane("LinkBrowser");

      if (cc.InUpdate)
        {
        cc.Enabled = true;
        cc.Checked = (pane != null);
        return true;
        }

      if (pane != null)
        {
        pane.BringPaneToFrontAndFocus();
        return true;
        }
      pane = InstallLinkBrowserPane(PaneDock);
      this.LoadPaneView(pane);
      pane.BringPaneToFrontAndFocus();

      return true;
      }

    /// <summary>
    /// Same pattern for the timeline, which is already installed by default.
    /// </summary>
    protected bool OnViewOpenTimeLineCommand(CommandContext cc)
      {
      Pane pane;

      pane = this.PaneDock.FindPane("TimeLine");

      if (cc.InUpdate)
        {
        cc.Enabled = true;
        cc.Checked = (pane != null);
        return true;
        }

      if (pane != null)
        {
        pane.BringPaneToFrontAndFocus();
        return true;
        }
      pane = InstallTimeLinePane(PaneDock);
      this.LoadPaneView(pane);
      pane.BringPaneToFrontAndFocus();

      return true;
      }
    #endregion

    #region IFileSearchProvider Members

    /// <summary>
    /// Search is rooted at the collection folder. It returns null when no project or only the
    /// temporary project is open.
    /// </summary>
    public IUrl GetSearchRoot()
      {
      if (Project==null)
        {
        return null;
        }
      if (Project.IsTemporaryProject)
        {
        return null;
        }
      return Project.BaseUrl;
      }

    /// <summary>
    /// Collects files under baseFolder or the search root that match the given patterns, or the
    /// searchable topic patterns when none are given. Files for which FindPrefixer finds the root's
    /// Output or Temporary folder are dropped: root/Output/a.htm is excluded and root/a.htm kept.
    /// The root must not be null.
    /// </summary>
    public UrlList CollectSearchFiles(string patterns=null,IUrl baseFolder=null,FileTreeOperation fileOp=FileTreeOperation.FilesOnly)
      {
      IUrl root=baseFolder ?? GetSearchRoot();
      UrlList urls = FileSystem.Shared.CollectFiles(root,patterns ?? GetSearchableTopicPatterns(),fileOp);
      UrlList filteredUrls=new UrlList();
      UrlList excludedFolders=new UrlList();

      excludedFolders.Add(root.AddFolder("Output").ToUrl());
      excludedFolders.Add(root.AddFolder("Temporary").ToUrl());

      foreach(Url url in urls)
        {
        if (excludedFolders.FindPrefixer(url) == null)
          {
          filteredUrls.Add(url);
          }
        }
      return filteredUrls;
      }

    /// <summary>
    /// Linkable topics are .htm files plus the movie extension turned into a pattern list, and
    /// searchable topics use the same set.
    /// </summary>
    public string GetLinkableTopicPatterns()
      {
      return "*.htm;" + TELTATRO.CoreKit.Url.ExtensionListToPatternList(TELTATRO.MimicProjectKit.MimicMovieFile.Extension);
      }
    public string GetSearchableTopicPatterns()
      {
      return GetLinkableTopicPatterns();
      }
    public string GetStylesheetPatterns() 
      {
      return "*.css";
      }
    public string GetScriptPatterns() 
      {
      return "*.js";
      }
    #endregion

    /// <summary>
    /// Does nothing while the temporary project is current, so loose movies stay open. Otherwise
    /// the base closes and the Rfs is detached, then the project is disposed and cleared.
    /// CurrentUrl is reset and every tool is reopened with null.
    /// </summary>
    protected override void CloseProject()
      {
      if (mProject != null && mProject.IsTemporaryProject)
        {
        return;
        }
      base.CloseProject();
      DetachRfs();
      if (mProject != null)
        {
        mProject.Dispose();
        mProject = null;
        }
      this.CurrentUrl=null;

      foreach (IMimicProjectTool tool in this.mTools)
        {
        tool.Open(null);
        }
      // Unlike the tools, which get null, these controllers keep a project object when nothing is
      // open.
      mRecorderController.Project=MimicProject.SharedTemporaryProject;
      mCompilerController.Project=MimicProject.SharedTemporaryProject;
      mImportController.Project=MimicProject.SharedTemporaryProject;
      }
  }
}
