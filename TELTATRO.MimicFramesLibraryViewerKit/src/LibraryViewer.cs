/*
 * Hosts one frame library at a time in a LibraryFrameListView and handles the open, new and delete
 * library commands. Init builds the list view and creates the user library file if it is missing.
 * It then falls back to the last library as the start-up url and loads the factory and user
 * library lists. Opening goes through Open1, which marks libraries under the startup path
 * read-only and loads the file as a movie in the shared temporary project. Saving writes the list
 * view's movie.
 */
using TELTATRO.AppKit;
using TELTATRO.CoreKit;
using TELTATRO.MimicMdiEditorApi;
using TELTATRO.MimicMovieEditorKit;
using TELTATRO.MimicProjectKit;
using TELTATRO.XmlKit;
using System;
using System.IO;
using System.Windows.Forms;
using System.Xml;
namespace TELTATRO.MimicFramesLibraryViewerKit
{
    public class LibraryViewer : Editor
    {
        /// <summary>
        /// Replaced in Init; lists the factory libraries offered by the open command when their
        /// files exist.
        /// </summary>
        private UrlList mFactoryLibraries = new UrlList();
        private LibraryFrameListView mFrameListView;
        /// <summary>
        /// Seeded in Init from the stored user libraries and extended by every library opened here.
        /// </summary>
        private UrlList mOpenedLibraries = new UrlList();

        public LibraryViewer()
        {
            this.SmallTypeImage = new ViewOpenLibraryViewerCommand().Image;
            this.HelpSystemCSHID = "Frame_Libraries_Window_Pane";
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
        /// Only the "_MainView" pane gets the frame list view, which InitFrameListView must already
        /// have created.
        /// </summary>
        protected override IPaneView NewPaneView(Pane pod)
        {
            if (pod.Name == "_MainView")
            {
                pod.Title = "Library";
                return this.mFrameListView;
            }
            return base.NewPaneView(pod);
        }
        /// <summary>
        /// In the update pass it shows the current library's file name, marked when the viewer is
        /// read-only, and fills the drop-down items on request. On run, it opens the url in
        /// cc.Argument after the save prompt.
        /// </summary>
        protected bool OnFileOpenLibraryCommand(CommandContext cc)
        {
            IUrl argument = (IUrl)cc.Argument;
            if (cc.InUpdate)
            {
                cc.Enabled = true;
                string readOnlyMark = "Read-only";
                if (base.CurrentUrl != null)
                {
                    string text = base.CurrentUrl.GetFileName();
                    if (base.ReadOnly)
                    {
                        text = text + " (" + readOnlyMark + ")";
                    }
                    cc.Value = text;
                }
                if (cc.LoadNewItems)
                {
                    UrlList libraries = this.CollectLibraries();
                    if (base.CurrentUrl != null)
                    {
                        // The current library is added even when it is in none of the collected
                        // lists; AddUnique keeps it from appearing twice.
                        libraries.AddUnique(base.CurrentUrl.ToUrl());
                    }
                    DialogItemList items = new DialogItemList();
                    foreach (IUrl library in libraries)
                    {
                        string displayString = library.GetFileName();
                        // Uses the same startup-path rule that Open1 uses to set ReadOnly, so the
                        // mark matches how the library will open.
                        if (Url.StartupPath.IsPrefixOf(library))
                        {
                            displayString = displayString + " (" + readOnlyMark + ")";
                        }
                        items.Add(new DialogItem(library, displayString));
                    }
                    cc.Items = items;
                }
                return true;
            }
            // With unsaved changes, Cancel aborts the command, and Yes saves first and aborts if
            // saving fails. Any other answer continues without saving.
            DialogResult result = this.SaveBeforeOpen();
            if (result == DialogResult.Cancel)
            {
                cc.Aborted = true;
                return true;
            }
            if ((result == DialogResult.Yes) && !base.Save())
            {
                cc.Aborted = true;
                return true;
            }
            if (argument != null)
            {
                base.Open(argument);
            }
            return true;
        }
        /// <summary>
        /// Uses the same save prompt as opening. The dialog then yields a .miflib url, an empty
        /// movie file is saved there, and that file is opened.
        /// </summary>
        protected bool OnFileNewLibraryCommand(CommandContext cc)
        {
            IUrl url = (IUrl)cc.Argument;
            if (cc.InUpdate)
            {
                cc.Enabled = true;
                return true;
            }
            DialogResult yes = this.SaveBeforeOpen();
            if (yes == DialogResult.Cancel)
            {
                cc.Aborted = true;
                return true;
            }
            if ((yes == DialogResult.Yes) && !base.Save())
            {
                cc.Aborted = true;
                return true;
            }
            using (NewLibraryDialog dialog = new NewLibraryDialog())
            {
                yes = dialog.Run(this);
                if (yes == DialogResult.Cancel)
                {
                    cc.Aborted = true;
                    return true;
                }
                IUrl enteredUrl = dialog.EnteredUrl;
                MimicMovieFile file = new MimicMovieFile(MimicProject.SharedTemporaryProject) {
                    SourceUrl = enteredUrl
                };
                // Saved first, so that Open1 finds a file to load.
                file.Save();
                base.Open(enteredUrl);
            }
            return true;
        }
        /// <summary>
        /// Disabled for read-only libraries and for the user library. After confirmation the file
        /// is sent to the Recycle Bin and the user library is opened in its place; if
        /// TryRecycleFile returns false, the current library stays open.
        /// </summary>
        protected bool OnFileDeleteLibraryCommand(CommandContext cc)
        {
            IUrl url = (IUrl)cc.Argument;
            if (cc.InUpdate)
            {
                cc.Enabled = !base.ReadOnly && (((base.CurrentUrl != null) && !base.CurrentUrl.Equals(MimicFramesLibraryInterchange.GetUserLibrary())));
                return true;
            }
            if (base.ReadOnly)
            {
                cc.Failed = true;
                return true;
            }
            base.UA.Format("Are you sure you want to send {0} to the Recycle Bin?", new object[] { base.CurrentUrl.ToFileSystemPath() });
            if (!base.UA.ConfirmYesNo())
            {
                cc.Aborted = true;
                return true;
            }
            if (base.UA.TryRecycleFile(base.CurrentUrl))
            {
                base.Open(MimicFramesLibraryInterchange.GetUserLibrary());
            }
            return true;
        }
        protected override void BuildStandardToolStripItems(ToolStrip strip)
        {
            Command.AddSeparatorTo(strip);
            new FileOpenLibraryCommand().AddTo(this, strip);
            new FileNewLibraryCommand().AddTo(this, strip);
            new FileDeleteLibraryCommand().AddTo(this, strip);
            Command.AddSeparatorTo(strip);
            new EditAddNormalFrameFromLibraryCommand().AddTo(this, strip);
            new EditAddMasterFrameCommand().AddTo(this, strip);
        }
        /// <summary>
        /// Lists .miflib files first, with an all-files fallback. FilterIndex is 1-based in
        /// WinForms, so the library filter is preselected.
        /// </summary>
        protected override void InitSaveFileDialog(SaveFileDialog dlg)
        {
            dlg.Filter = "";
            Dialog.AddFilterExtensionList(dlg, "Mimic frame library files", "miflib");
            Dialog.AddFilterAll(dlg);
            dlg.FilterIndex = 1;
            dlg.RestoreDirectory = true;
        }
        /// <summary>
        /// The saved content is the list view's movie, which holds the open library.
        /// </summary>
        public override MemoryStream SaveToMemory(IUrl url)
        {
            return this.mFrameListView.Movie.SaveToMemory(url);
        }
        public override bool OnCommand(CommandContext cc)
        {
            if (cc.Command is FileOpenLibraryCommand)
            {
                return this.OnFileOpenLibraryCommand(cc);
            }
            if (cc.Command is FileNewLibraryCommand)
            {
                return this.OnFileNewLibraryCommand(cc);
            }
            if (cc.Command is FileDeleteLibraryCommand)
            {
                return this.OnFileDeleteLibraryCommand(cc);
            }
            return base.OnCommand(cc);
        }
        /// <summary>
        /// Same filter setup as the save dialog.
        /// </summary>
        protected override void InitOpenFileDialog(OpenFileDialog dlg)
        {
            dlg.Filter = "";
            Dialog.AddFilterExtensionList(dlg, "Mimic frame library files", "miflib");
            Dialog.AddFilterAll(dlg);
            dlg.FilterIndex = 1;
            dlg.RestoreDirectory = true;
        }
        /// <summary>
        /// Libraries under Url.StartupPath open read-only. Each library loads into the shared
        /// temporary project rather than a user project.
        /// </summary>
        protected override void Open1(IUrl url)
        {
            base.ReadOnly = Url.StartupPath.IsPrefixOf(url);
            MimicMovieFile file = new MimicMovieFile(MimicProject.SharedTemporaryProject);
            file.Load(url);
            this.Open(file);
        }
        protected void Open(MimicMovieFile file)
        {
            if (!base.CanOpenFiles)
            {
                base.AddRecentFile(file.SourceUrl);
            }
            // Remembered so that later open-library lists include it while its file exists.
            this.mOpenedLibraries.AddUnique(file.SourceUrl.ToUrl());
            this.mFrameListView.Open(file);
        }

        public override string RegistryRoot
        {
            get
            {
                return "LibraryViewer";
            }
        }
        public override string TypeLabel
        {
            get
            {
                return "Library";
            }
        }

        public LibraryFrameListView FrameListView
        {
            get
            {
                return this.mFrameListView;
            }
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }
        /// <summary>
        /// The list view must exist before anything opens a library, and the user library file is
        /// ensured before the start-up url is chosen. Without panes, the list view goes straight
        /// into the editor body at child index 0, the front of the z-order. WinForms docks controls
        /// in reverse z-order, so its Fill takes the space the other docked controls leave.
        /// </summary>
        public override void Init()
        {
            base.Init();
            this.InitFrameListView();
            this.TryInstallUserLibrary();
            if (base.StartUpUrl == null)
            {
                base.StartUpUrl = MimicFramesLibraryInterchange.GetLastLibrary();
            }
            this.mFactoryLibraries = MimicFramesLibraryInterchange.GetFactoryLibraries();
            this.mOpenedLibraries = MimicFramesLibraryInterchange.GetUserLibraries();
            if (!base.CanUsePanes)
            {
                base.EditorBody.Controls.Add(this.mFrameListView);
                base.EditorBody.Controls.SetChildIndex(this.mFrameListView, 0);
            }
        }
        protected override void InitEmbeddedCapabilities()
        {
            base.InitEmbeddedCapabilities();
        }
        public virtual void InitFrameListView()
        {
            this.mFrameListView = new LibraryFrameListView();
            this.mFrameListView.Dock = DockStyle.Fill;
            this.mFrameListView.BackColor = System.Drawing.Color.White;
            this.mFrameListView.AllowDrop = true;
        }
        public override void SelectPrimary()
        {
            this.mFrameListView.Focus();
        }
        /// <summary>
        /// Creates the user library file only when it does not exist. The file is an empty movie,
        /// with a Frames element holding a navigation frame when TryCreateNavigationFrame returns
        /// one. Save exceptions are swallowed, so a failed save does not stop Init.
        /// </summary>
        public void TryInstallUserLibrary()
        {
            IUrl userLibrary = MimicFramesLibraryInterchange.GetUserLibrary();
            if (!userLibrary.DoesFileExist())
            {
                MimicMovieFile file = new MimicMovieFile(MimicProject.SharedTemporaryProject) {
                    SourceUrl = userLibrary
                };
                XmlNode node = file.TryCreateNavigationFrame();
                if (node != null)
                {
                    XmlNode child = XmlNodeWrapper.AddChild(file.Root, "Frames");
                    child.AppendChild(node);
                }
                try
                {
                    file.Save();
                }
                catch
                {
                }
            }
        }
        /// <summary>
        /// Puts the user library first, added without an existence check, then the opened and
        /// factory libraries whose files exist. Each url appears once, and the result is sorted.
        /// </summary>
        protected UrlList CollectLibraries()
        {
            IUrl userLibrary = MimicFramesLibraryInterchange.GetUserLibrary();
            UrlList list = new UrlList();
            list.AddUnique(userLibrary.ToUrl());
            foreach (Url opened in this.mOpenedLibraries)
            {
                if (opened.DoesFileExist())
                {
                    list.AddUnique(opened);
                }
            }
            foreach (Url factory in this.mFactoryLibraries)
            {
                if (factory.DoesFileExist())
                {
                    list.AddUnique(factory);
                }
            }
            list.Sort();
            return list;
        }
    }
}
