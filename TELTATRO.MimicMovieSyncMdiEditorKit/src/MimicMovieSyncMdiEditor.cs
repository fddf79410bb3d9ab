/*
 * Hosts a multi-document editor that pairs a current movie with an older version of it, so shapes
 * from the old version's current frame can be copied into the new one. Opening a movie file first
 * checks that an old version exists and, when none is found, asks the user to pick one through a
 * file dialog before handing off to the base class, which gets a MimicMovieEditor from
 * NewContainedEditor. Two docked panes, a frame explorer and a properties view, are installed with
 * the default panes and can be reopened from View commands, while NewPaneView fills each one
 * according to its name. All project state comes from a shared temporary project, and its current
 * movie is the one the copy command writes to.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Linq;

using TELTATRO.AppKit;
using TELTATRO.CoreKit;
using TELTATRO.RibbonKit;
using TELTATRO.XmlKit;
using TELTATRO.MimicProjectKit;
using TELTATRO.MimicMdiEditorApi;
using TELTATRO.MimicMovieSyncMdiEditorApi;
using TELTATRO.MimicMovieEditorKit;
using TELTATRO.MimicMovieSyncExplorerKit;
using Application = TELTATRO.AppKit.Application;

#region class MimicMovieSyncMdiEditor
namespace TELTATRO.MimicMovieSyncMdiEditorKit
{
    /// <summary>
    /// Provides an MDI-style editor for Mimic's movie sync files.
    /// </summary>
    public class MimicMovieSyncMdiEditor : MdiEditor
    {
        #region overrides MdiEditor

        /// <overrides>
        /// See documentation on <see cref="MdiEditor.AddDefaultPanes()"/>
        /// </overrides>
        protected override void AddDefaultPanes(IPaneDock podDock)
        {
            // The base panes are installed first, then the properties pane and then the explorer
            // pane; their names must match the names that NewPaneView and the View commands look
            // up.
            base.AddDefaultPanes(podDock);
            InstallMovieSyncPropertiesPane(podDock);
            InstallMovieSyncExplorerPane(podDock);
        }

        #endregion

        #region methods

        /// <summary>
        /// Adds the movie sync frame explorer pane.
        /// </summary>
        protected Pane InstallMovieSyncExplorerPane(IPaneDock podDock)
        {
            // This name is the key shared with FindPane in OnViewOpenMovieSyncExplorerCommand and
            // with NewPaneView; renaming it in only one place would leave the pane without its
            // view, or make the command install a second copy.
            string paneName = "MovieSyncExplorer";
            Pane pane = new Pane();
            pane.Name = paneName;
            pane.PaneStyle = PaneStyle.FixedButMovable;
            pane.Dock = DockStyle.Left;
            // Width sizes this left-docked pane; the properties pane below sets Height instead
            // because it docks at the bottom.
            pane.Width = 500;
            // Callers use the pane returned by InstallPane, not the one built here, as the live
            // pane.
            return podDock.InstallPane(pane);
        }

        /// <summary>
        /// Adds the movie sync properties pane.
        /// </summary>
        protected Pane InstallMovieSyncPropertiesPane(IPaneDock podDock)
        {
            // Same key rule as the explorer pane: OnViewOpenMovieSyncPropertiesCommand and
            // NewPaneView both find this pane by this name.
            string paneName = "MovieSyncProperties";
            Pane pane = new Pane();
            pane.Name = paneName;
            pane.PaneStyle = PaneStyle.FixedButMovable;
            pane.Dock = DockStyle.Bottom;
            pane.Height = 200;
            return podDock.InstallPane(pane);
        }

        /// <summary>
        /// Shows the movie sync file explorer pane.
        /// </summary>
        protected bool OnViewOpenMovieSyncExplorerCommand(CommandContext cc)
        {
            // The lookup happens before the update check, so one result drives both the menu state
            // and the execution.
            Pane pane = PaneDock.FindPane("MovieSyncExplorer");
            // During an update pass the command stays enabled and shows a check mark only while
            // the pane exists; nothing is opened.
            if (cc.InUpdate)
            {
                cc.Enabled = true;
                cc.Checked = pane != null;
                return true;
            }
            // An existing pane is only brought forward, so using the command again never installs
            // a duplicate.
            if (pane != null)
            {
                pane.BringPaneToFrontAndFocus();
                return true;
            }
            // A closed pane is rebuilt: it is installed under the same name, filled by
            // LoadPaneView, and only then focused.
            pane = InstallMovieSyncExplorerPane(PaneDock);
            LoadPaneView(pane);
            pane.BringPaneToFrontAndFocus();
            return true;
        }

        /// <summary>
        /// Shows the movie sync properties pane.
        /// </summary>
        protected bool OnViewOpenMovieSyncPropertiesCommand(CommandContext cc)
        {
            // This works like the explorer command above, with the same update, bring-forward and
            // reinstall steps for the properties pane.
            Pane pane = PaneDock.FindPane("MovieSyncProperties");
            if (cc.InUpdate)
            {
                cc.Enabled = true;
                cc.Checked = pane != null;
                return true;
            }
            if (pane != null)
            {
                pane.BringPaneToFrontAndFocus();
                return true;
            }
            pane = InstallMovieSyncPropertiesPane(PaneDock);
            LoadPaneView(pane);
            pane.BringPaneToFrontAndFocus();
            return true;
        }

        #endregion

        #region document management

        /// <summary>
        /// Returns a new editor suitable for editing the file at the given url.
        /// </summary>
        protected override Editor NewContainedEditor(IUrl url)
        {
            // A file counts as a movie when OpenAs names the movie extension, or when OpenAs is
            // unset and the file's own extension matches; a non-null OpenAs of another kind
            // overrides the extension, so such a file falls through to the base editor.
            if ((url.OpenAs == MimicMovieFile.Extension) ||
                ((url.OpenAs == null) && (url.HasExtensionIn(MimicMovieFile.Extension))))
            {
                // The movie editor is given the shared temporary project that Project returns.
                return new MimicMovieEditor(Project);
            }
            return base.NewContainedEditor(url);
        }

        /// <summary>
        /// See documentation on <see cref="MdiEditor.OpenContainedEditor()"/>.
        /// </summary>
        public override bool OpenContainedEditor(IUrl url)
        {
            // This uses the same movie test as NewContainedEditor; only movie files need an old
            // version before they open.
            if ((url.OpenAs == MimicMovieFile.Extension) ||
                ((url.OpenAs == null) && (url.HasExtensionIn(MimicMovieFile.Extension))))
            {
                // Opening goes ahead without a prompt when an old version is recorded and its file
                // exists; a null result or a missing file both lead to the prompt.
                IUrl oldUrl = MimicMovieFile.AquireOldVersion(url);
                if ((oldUrl == null) || (!oldUrl.DoesFileExist()))
                {
                    // Cancelling here returns false, so the base open never runs.
                    bool confirm = UA.ConfirmOKCancel("Unable to find an old version of this movie. Please specify one now.");
                    if (!confirm)
                    {
                        return false;
                    }

                    using (OpenFileDialog dlog = new OpenFileDialog())
                    {
                        Dialog.AddFilterExtensionList(dlog, "Mimic Movie", "mimov");
                        dlog.RestoreDirectory = true;
                        // The movie's own path is kept so the loop can reject it as its own old
                        // version, using an exact string comparison with the dialog's file name.
                        string illegalName = url.ToFileSystemPath();
                        // The dialog repeats until a different file is chosen; Cancel in the
                        // dialog or in the retry prompt returns false.
                        while (true)
                        {
                            DialogResult dr = dlog.ShowDialog(this);
                            if (dr == DialogResult.Cancel)
                            {
                                return false;
                            }
                            if (dlog.FileName != illegalName)
                            {
                                break;
                            }
                            bool retry = UA.ConfirmOKCancel("The movie cannot serve as its own old version. Please specify a different file.");
                            if (!retry)
                            {
                                return false;
                            }
                        }
                        
                        // The old version is recorded only after a valid choice, and before the
                        // base open runs.
                        MimicMovieFile.SetOldVersion(url, dlog.FileName);
                    }
                }
            }
            // Non-movie files open here directly, as do movies whose old version was already in
            // place or has just been set.
            return base.OpenContainedEditor(url);
        }

       

        #endregion

        #region commands

        /// <overrides>
        /// See documentation on <see cref="MdiEditor.OnFileOpenCommand"/>.
        /// </overrides>
        protected override bool OnFileOpenCommand(CommandContext cc)
        {
            // When files cannot be opened, the handler reports the command as unhandled, in both
            // update and execution passes.
            if (!CanOpenFiles)
            {
                return false;
            }
            if (cc.InUpdate)
            {
                cc.Enabled = CanOpenFiles;
                return true;
            }

            // Opening goes through NewProjectDialog rather than a plain file picker; cancelling it
            // marks the command as aborted but still reports it as handled.
            ClearUI();
            Url newProjectUrl = null;
            using (NewProjectDialog dlog = new NewProjectDialog())
            {
                DialogResult dr = dlog.Run(this);
                if (dr == DialogResult.Cancel)
                {
                    cc.Aborted = true;
                    return true;
                }
                // The dialog's movie path is wrapped in a Url and passed as the command argument
                // to OnFileOpenThisFileCommand, which does the actual open.
                newProjectUrl = new Url(dlog.NewMovie);
            }
            cc.Argument = newProjectUrl;
            return OnFileOpenThisFileCommand(cc);
        }

        #endregion

        #region document management

        protected override void CloseProject()
        {
            // After the base close, the current url and the modified count are cleared, so
            // EnableSaveCommand and HasChangesToSave both report nothing to save.
            base.CloseProject();
            CurrentUrl = null;
            Modified = 0;
        }

        public override bool CloseAllContainedEditors(Editor except)
        {
            // The project is closed only when the base closed the contained editors; if the base
            // returns false, the project stays open and false is passed on.
            if (!base.CloseAllContainedEditors(except))
            {
                return false;
            }
            CloseProject();
            return true;
        }

        public override bool EnableSaveCommand()
        {
            // Save is offered only while a current url is set, and CloseProject clears that url.
            return (CurrentUrl != null);
        }

        public override bool HasChangesToSave()
        {
            // Modified is treated as a count: any positive value means unsaved changes, and zero
            // or a negative value means none.
            if (Modified > 0)
            {
                return true;
            }
            return false;
        }

        #endregion

        #region commands

        protected override void BuildDebugMenuItems(ToolStripMenuItem menu)
        {
            // A thread slow-down command is added after the base debug items, behind a separator.
            base.BuildDebugMenuItems(menu);
            Command.AddSeparatorTo(menu);
            new DebugSlowDownThreadsCommand().AddTo(this, menu);
        }

        /// <summary>
        /// The base file items are not called, so only the items listed here appear in the file
        /// menu.
        /// </summary>
        protected override void BuildFileMenuItems(ToolStripMenuItem menu)
        {
            Command.AddSeparatorTo(menu);
            new FileOpenCommand().AddTo(this, menu);
            new FileChangeOldVersionCommand().AddTo(this, menu);
            // The test folder entries are left out when the release status is Customer.
            if (Application.Shared.ReleaseStatus != ReleaseStatus.Customer)
            {
                BuildMainTestFoldersMenu(menu);
            }
            Command.AddSeparatorTo(menu);
            new FileSetStartUpFileCommand().AddTo(this, menu);
            Command.AddSeparatorTo(menu);
            new FileCloseCommand().AddTo(this, menu);
            Command.AddSeparatorTo(menu);
            new FileSaveCommand().AddTo(this, menu);
            new FileSaveAsCommand().AddTo(this, menu);
            new FileSaveToCommand().AddTo(this, menu);
            new FileSaveAllCommand().AddTo(this, menu);

            Command.AddSeparatorTo(menu);
            new MenuSendToCommand().AddTo(this, menu);
            new FilePrintCommand().AddTo(this, menu);
            new FilePropertiesCommand().AddTo(this, menu);
            Command.AddSeparatorTo(menu);
            // The recent files submenu gets a manage command, then a separator, then the recent
            // file list.
            ToolStripMenuItem recent = new MenuRecentFilesCommand().AddMenuTo(this, menu);
            new ToolsManageRecentFilesCommand().AddTo(this, recent);
            Command.AddSeparatorTo(recent);
            new FileOpenRecentFileCommand().AddTo(this, recent);
            Command.AddSeparatorTo(menu);
            new FileExitCommand().AddTo(this, menu);
        }

        protected override void BuildMainMenu(MenuStrip menu)
        {
            BuildFileMenu(menu);
            BuildEditMenu(menu);
            BuildViewMenu(menu);
            BuildToolsMenu(menu);
            BuildWindowMenu(menu);
            BuildDebugMenu(menu);
            BuildHelpMenu(menu);
        }

        /// <summary>
        /// The edit menu is also built without the base items; the copy-shapes command is named in
        /// full so it matches the type OnCommand tests for.
        /// </summary>
        protected override void BuildEditMenuItems(ToolStripMenuItem menu)
        {
            new EditUndoCommand().AddTo(this, menu);
            new EditRedoCommand().AddTo(this, menu);
            Command.AddSeparatorTo(menu);
            new EditCutCommand().AddTo(this, menu);
            new EditCopyCommand().AddTo(this, menu);
            new EditPasteCommand().AddTo(this, menu);
            new EditDeleteCommand().AddTo(this, menu);
            new TELTATRO.MimicMovieSyncMdiEditorApi.EditCopyShapesToNewCommand().AddTo(this, menu);
            Command.AddSeparatorTo(menu);
            new EditTextCommand().AddTo(this, menu);
            Command.AddSeparatorTo(menu);
            new EditSelectAllCommand().AddTo(this, menu);
            Command.AddSeparatorTo(menu);
            new EditPropertiesCommand().AddTo(this, menu);
        }

        protected override void BuildToolsMenuItems(ToolStripMenuItem menu)
        {
            base.BuildToolsMenuItems(menu);
        }

        protected override void BuildViewMenuItems(ToolStripMenuItem menu)
        {
            BuildToolbarsMenu(menu);
            Command.AddSeparatorTo(menu);
            new ViewOpenStartPageCommand().AddTo(this, menu);
            new ViewOpenOutputCommand().AddTo(this, menu);
            Command.AddSeparatorTo(menu);
            // OnCommand sends these two View items to the pane handlers above.
            new ViewOpenMovieSyncExplorerCommand().AddTo(this, menu);
            new ViewOpenMovieSyncPropertiesCommand().AddTo(this, menu);
            Command.AddSeparatorTo(menu);
            new ViewToggleShowStatusBarCommand().AddTo(this, menu);
        }

        #endregion

        #region undo

        /// <overrides>
        /// See documentation on <see cref="MdiEditor.OnAfterDoOperation()"/>.
        /// </overrides>
        public override void OnAfterDoOperation(Operation op)
        {
            // This passes the call straight to the base class, as do the other three undo hooks
            // below.
            base.OnAfterDoOperation(op);
        }

        /// <overrides>
        /// See documentation on <see cref="MdiEditor.OnAfterUndoOperation()"/>.
        /// </overrides>
        public override void OnAfterUndoOperation(Operation op)
        {
            base.OnAfterUndoOperation(op);
        }

        /// <overrides>
        /// See documentation on <see cref="MdiEditor.OnBeforeDoOperation()"/>.
        /// </overrides>
        public override void OnBeforeDoOperation(Operation op)
        {
            base.OnBeforeDoOperation(op);
        }

        /// <overrides>
        /// See documentation on <see cref="MdiEditor.OnBeforeUndoOperation()"/>.
        /// </overrides>
        public override void OnBeforeUndoOperation(Operation op)
        {
            base.OnBeforeUndoOperation(op);
        }

        #endregion

        #region project-specific elements

        /// <summary>
        /// Provides a <see cref="IPaneView"/> for Movie Frames pane.
        /// </summary>
        protected IPaneView NewMovieSyncExplorerPaneView(Pane pane)
        {
            // The title, icon and help id are set on the pane before the view is returned; the
            // icon comes from a new instance of the matching View command, so the menu, toolbar
            // and pane show the same image.
            pane.Title = "Frames";
            pane.Image = new ViewOpenMovieSyncExplorerCommand().Image;
            pane.HelpSystemCSHID = "Frames_Window_Pane";
            return new MimicMovieSyncExplorer();
        }

        /// <summary>
        /// Provides a <see cref="IPaneView"/> for Movie Sync Properties pane.
        /// </summary>
        protected IPaneView NewMovieSyncPropertiesPaneView(Pane pane)
        {
            // Unlike the explorer pane, this pane gets no help id.
            pane.Title = SharedStrings.DialogProperties;
            pane.Image = new ViewOpenMovieSyncPropertiesCommand().Image;
            return new PropertiesPaneView();
        }

        /// <overrides>
        /// See documentation on <see cref="MdiEditor.NewPaneView()"/>.
        /// </overrides>
        protected override IPaneView NewPaneView(Pane pane)
        {
            // Panes are matched by name, so these strings must equal the names used in the Install
            // methods; any other pane is passed to the base.
            if (pane.Name == "MovieSyncExplorer")
            {
                return NewMovieSyncExplorerPaneView(pane);
            }
            if (pane.Name == "MovieSyncProperties")
            {
                return NewMovieSyncPropertiesPaneView(pane);
            }

            return base.NewPaneView(pane);
        }

        #endregion

        #region overrides Editor

        /// <overrides>
        /// Executes a command handled by this editor.
        /// </overrides>
        public override bool OnCommand(CommandContext cc)
        {
            // Each check is a type test on the command, and the first match handles both update
            // and execution passes; unmatched commands go to the base.
            if (cc.Command is ViewOpenMovieSyncExplorerCommand)
            {
                return OnViewOpenMovieSyncExplorerCommand(cc);
            }
            if (cc.Command is ViewOpenMovieSyncPropertiesCommand)
            {
                return OnViewOpenMovieSyncPropertiesCommand(cc);
            }
            if (cc.Command is TELTATRO.MimicMovieSyncMdiEditorApi.EditCopyShapesToNewCommand)
            {
                return OnEditCopyShapesToNewCommand(cc);
            }

            return base.OnCommand(cc);
        }

        #endregion

        #region haut manage Toolstrips

        protected override void BuildToolStrips1()
        {
            base.BuildToolStrips1();
        }

        protected override void BuildStandardToolStripItems(ToolStrip strip)
        {
            // The standard toolbar is built without the base items and repeats the main file, edit
            // and pane commands.
            new ViewOpenStartPageCommand().AddTo(this, strip);
            Command.AddSeparatorTo(strip);
            new FileOpenCommand().AddTo(this, strip);
            Command.AddSeparatorTo(strip);
            new FileSaveCommand().AddTo(this, strip);
            new FileSaveAllCommand().AddTo(this, strip);
            new MenuSendToCommand().AddTo(this, strip);
            Command.AddSeparatorTo(strip);
            new EditCutCommand().AddTo(this, strip);
            new EditCopyCommand().AddTo(this, strip);
            new EditPasteCommand().AddTo(this, strip);
            new EditDeleteCommand().AddTo(this, strip);
            Command.AddSeparatorTo(strip);
            new EditUndoCommand().AddTo(this, strip);
            new EditRedoCommand().AddTo(this, strip);
            Command.AddSeparatorTo(strip);
            new EditPropertiesCommand().AddTo(this, strip);
            Command.AddSeparatorTo(strip);
            new ViewOpenMovieSyncExplorerCommand().AddTo(this, strip);
            new ViewOpenMovieSyncPropertiesCommand().AddTo(this, strip);
            Command.AddSeparatorTo(strip);
            // The user-count item is added last, and its text is shown in light gray.
            ToolStripItem item = new MiscDisplayUserCountCommand().AddTo(this, strip);
            item.ForeColor = Color.LightGray;
        }

        #endregion

        #region properties

        /// <summary>
        /// Accesses the current project.
        /// </summary>
        public MimicProject Project
        {
            get
            {
                // Every read returns the shared temporary project; the editor keeps no project of
                // its own, so CurrentVersion and OldVersion follow whatever movie that project
                // holds.
                return MimicProject.SharedTemporaryProject;
            }
        }

        /// <summary>
        /// Accesses the current version of the movie.
        /// </summary>
        public MimicMovieFile CurrentVersion
        {
            get
            {
                return Project.CurrentMovie;
            }
        }

        /// <summary>
        /// Accesses the old version of the movie.
        /// </summary>
        public MimicMovieFile OldVersion
        {
            get
            {
                // With no current movie there is no old version either; otherwise AquireOldVersion
                // is called again on each read, and callers test its result for null.
                if (CurrentVersion == null)
                {
                    return null;
                }
                return CurrentVersion.AquireOldVersion();
            }
        }

        /// <summary>
        /// See documentation on <see cref="RibbonEditor.RegistryRoot"/>.
        /// </summary>
        public override string RegistryRoot
        {
            get
            {
                return "MimicMovieSyncMdiEditor";
            }
        }

        #endregion

        #region construction and destruction

        /// <summary>
        /// Creates a new <see cref="MimicMovieSyncMdiEditor"/>.
        /// </summary>
        public MimicMovieSyncMdiEditor()
        {
            // The window identifier, main-tab hiding and ribbon use are set before the test folder
            // settings.
            Win32Identifier = "b3-is-torbetra-mimic-sync";
            AutoHideMainTabs = false;
            CanUseRibbons = true;

            // One test folder is registered, together with name patterns for test folders and for
            // movie sync files.
            TestFolders = new StringList();
            TestFolders.Add("R:/TELTATRO/Source.Net/ApplicationsTestMimic/App.MovieSyncEditorTester/TestFolder");
            TestFolderPattern = "*.test";
            TestFilePattern = "*.mimovsync";

            // The initial client area is 900 by 700 pixels.
            ClientSize = new Size(900, 700);
        }

        protected override void PostInitCapabilities()
        {
            // Every save and reload capability is switched off for this editor once capabilities
            // are initialised.
            CanSave = false;
            CanSaveAs = false;
            CanSaveTo = false;
            CanReload = false;
            CanAutoReload = false;
        }

        #endregion

        #region manage subeditors
        /// <overrides>
        /// See documentation on <see cref="MdiEditor.GetCurrentProject()"/>.
        /// </overrides>
        public override TELTATRO.CoreKit.IProject GetCurrentProject()
        {
            // Any code that asks this editor for its project gets the same shared temporary
            // project as Project.
            return Project;
        }
        #endregion

        #region command handling

        /// <summary>
        /// Copies shapes from the old version of the movie to the current movie, in the current frame.
        /// </summary>
        protected bool OnEditCopyShapesToNewCommand(CommandContext cc)
        {
            if (cc.InUpdate)
            {
                // The command is enabled only when an old version exists and its current frame has
                // at least one child node under Shapes; an old frame with no shapes disables it.
                cc.Enabled = (OldVersion != null) && (OldVersion.CurrentFrameElement.Shapes.ChildNodes.Count > 0);

                // A pseudo frame in the old version also disables the command, even when it has
                // shapes; the Enabled test first ensures OldVersion is not null.
                if (cc.Enabled && OldVersion.CurrentFrameElement.IsPseudo)
                {
                    cc.Enabled = false; 
                }
                return true;
            }

            // The copy runs inside an operation started on the movie's editor, so it lands on
            // that editor's undo stack as one step and marks the movie modified.
            Operation op = ((Editor)CurrentVersion.Editor).StartOperation(cc.Command.OperationName);

            // The old frame's shapes are taken as one XML string rather than as nodes.
            string copiedElements = OldVersion.CurrentFrameElement.Shapes.InnerXml;
            PropertyBag newVals = new PropertyBag();
            // The string is stored under the prop and shapes keys, and the PropertyChange applies
            // these values to the current frame of the current movie.
            newVals["prop", "shapes"] = copiedElements;

            PropertyChange change = new PropertyChange(CurrentVersion.CurrentFrameElement, newVals);
            op.AddChange(change);

            // Running the operation applies the queued change, and the handler reports the command
            // as handled.
            op.Run();
            return true;
        }
        #endregion
    }
}
#endregion
