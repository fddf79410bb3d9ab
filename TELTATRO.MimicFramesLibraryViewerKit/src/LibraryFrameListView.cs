/*
 * Shows the frames of one frame-library document and lets the user copy, paste and remove them, or
 * add them to the current movie editor. ReadOnly and OperationManager are read through the hosting
 * LibraryViewer, found via CommandRouter.FindEditor, so these members need the view to sit inside
 * such a viewer. Each edit is built as one operation of insert or remove changes, run, and then
 * followed by Reload. Copy declares pasteboard formats with this view as their provider, and
 * ProvideData serializes the movie's current frame when asked. The static
 * MimicFramesLibraryInterchange.CurrentFramesLibraryView is set on open and on focus, and cleared
 * when the owning viewer closes.
 */
using TELTATRO.AppKit;
using TELTATRO.CoreKit;
using TELTATRO.MimicMdiEditorApi;
using TELTATRO.MimicMovieEditorKit;
using TELTATRO.MimicMovieExplorerKit;
using TELTATRO.MimicProjectKit;
using TELTATRO.XmlKit;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml;

namespace TELTATRO.MimicFramesLibraryViewerKit
{
    public class LibraryFrameListView : FrameListView, IMimicFramesLibraryView, IEditorClosedEventSink
    {
        public bool ReadOnly
        {
            get
            {
                return LibraryViewer.ReadOnly;
            }
        }
        public LibraryViewer LibraryViewer
        {
            get
            {
                // Resolved on every read; yields null when the editor found is not a
                // LibraryViewer, because of the as-cast.
                return CommandRouter.FindEditor(this) as LibraryViewer;
            }
        }
        public override OperationManager OperationManager
        {
            get
            {
                return LibraryViewer.OperationManager;
            }
        }
        /// <summary>
        /// Tells the base frame list that frames in a library may not be reordered.
        /// </summary>
        protected override bool CanReorderFrames
        {
            get
            {
                return false;
            }
        }

        public LibraryFrameListView()
            : base(MimicFrameFileType.Normal)
        {
        }
        /// <summary>
        /// Shared by the Add Normal and Add Master commands. It is enabled only when a movie editor
        /// is current, a library is open and a frame node is selected. On run, it hands the
        /// selected frame's XML to the current editor's add-frame operation. It returns true in
        /// every case, so the command counts as handled even when nothing is added.
        /// </summary>
        public bool HandleAddLibraryFrameToMovieCommand(CommandContext cc)
        {
            if (cc.InUpdate)
            {
                cc.Enabled = ((MimicFramesLibraryInterchange.CurrentEditor != null) && (Movie != null) && (SelectedNode != null));
            }
            else if ((MimicFramesLibraryInterchange.CurrentEditor != null) && (SelectedNode != null))
            {
                // Defaults to a normal frame; only EditAddMasterFrameCommand switches this to
                // Master.
                MimicFrameFileType addAs = MimicFrameFileType.Normal;
                if (cc.Command is EditAddMasterFrameCommand)
                {
                    addAs = MimicFrameFileType.Master;
                }
                // The absolute image paths are written into a deep clone, not into the library
                // frame's own Root node.
                XmlNode node = SelectedNode.Source.Root.CloneNode(true);
                SelectedNode.Source.StoreAbsoluteImagePaths(node);
                MimicFramesLibraryInterchange.CurrentEditor.RunAddFrameOperation(node.OuterXml, addAs);
            }
            return true;
        }
        protected override bool OnEditAddMasterFrameCommand(CommandContext cc)
        {
            return this.HandleAddLibraryFrameToMovieCommand(cc);
        }
        protected bool OnEditAddNormalFrameFromLibraryCommand(CommandContext cc)
        {
            return this.HandleAddLibraryFrameToMovieCommand(cc);
        }
        /// <summary>
        /// Paste is refused in read-only libraries: the update pass disables it, and a run that
        /// still arrives is marked failed.
        /// </summary>
        protected bool OnEditFramePasteCommand(CommandContext cc)
        {
            if (cc.InUpdate)
            {
                cc.Enabled = !ReadOnly && ((Movie != null) && Pasteboard.Shared.Contains("MimicFrame"));
                return true;
            }
            if (ReadOnly)
            {
                cc.Failed = true;
                return true;
            }
            // The pasteboard entry under "MimicFrame" is cast to a string of frame XML, as
            // produced by ProvideData.
            string xml = (string)Pasteboard.Shared.GetData("MimicFrame");
            this.RunPasteOperation(xml, cc.Command.OperationName);
            return true;
        }
        /// <summary>
        /// Opens the current movie again so the list reflects the changes an operation has just
        /// made.
        /// </summary>
        public void Reload()
        {
            this.Open(Movie);
        }
        /// <summary>
        /// Parses the XML as a fragment of the library document and keeps only top-level Frame
        /// elements. It adds one insert change per frame to a single operation, so the whole paste
        /// runs as one operation. Nothing happens when the library is read-only.
        /// </summary>
        public void RunPasteOperation(string xml, string operationName)
        {
            if (!ReadOnly)
            {
                XmlDocumentFragment fragment = XmlDocumentWrapper.Parse(Movie.Document, xml);
                Operation op = this.StartOperation(operationName);
                CustomXmlNodeList frameNodes = new CustomXmlNodeList();
                foreach (XmlNode node in fragment.ChildNodes)
                {
                    if (node.Name == "Frame")
                    {
                        frameNodes.Add(node);
                    }
                }
                // Every change is built before op.Run and anchored after the same last normal
                // frame. Pasting A, B, C therefore inserts C, then B, then A after that anchor,
                // which leaves A, B, C in their pasted order.
                frameNodes.Reverse();
                foreach (XmlNode frameNode in frameNodes)
                {
                    MimicFrameFile item = new MimicFrameFile(Movie);
                    item.LoadNode(frameNode);
                    List<MimicFrameFile> items = new List<MimicFrameFile>();
                    items.Add(item);
                    Movie.CurrentFrameListType = MimicFrameFileType.Normal;
                    // Selects the last normal frame so that inserts land at the end; with an empty
                    // list this sets CurrentFrame to 0 - 1 = -1.
                    Movie.CurrentFrame = Movie.CurrentFrameList.Count - 1;
                    InsertFrameMimicMovieEditorChange change = new InsertFrameMimicMovieEditorChange(items, Movie.CurrentFrameElement, InsertWhere.After);
                    change.SetCurrentFrame = true;
                    op.AddChange(change);
                }
                // Runs the whole batch once, then refreshes the list.
                op.Run();
                this.Reload();
            }
        }

        protected override void BuildContextMenu(ContextMenuStrip menu)
        {
            new EditAddNormalFrameFromLibraryCommand().AddTo(this, menu);
            new EditAddMasterFrameCommand().AddTo(this, menu);
            Command.AddSeparatorTo(menu);
            new EditFrameCopyCommand().AddTo(this, menu);
            new EditFramePasteCommand().AddTo(this, menu);
            new EditFrameRemoveCommand().AddTo(this, menu);
        }
        /// <summary>
        /// Dispatches by command type. The generic EditCopyCommand and EditPasteCommand map to the
        /// frame copy and paste handlers, so standard copy and paste act on library frames too. Any
        /// other command goes to the base list view.
        /// </summary>
        public override bool OnCommand(CommandContext cc)
        {
            if (cc.Command is EditAddMasterFrameCommand)
            {
                return this.OnEditAddMasterFrameCommand(cc);
            }
            if (cc.Command is EditAddNormalFrameFromLibraryCommand)
            {
                return this.OnEditAddNormalFrameFromLibraryCommand(cc);
            }
            if (cc.Command is EditFrameRemoveCommand)
            {
                return this.OnEditFrameRemoveCommand(cc);
            }
            if ((cc.Command is EditFrameCopyCommand) || (cc.Command is EditCopyCommand))
            {
                return this.OnEditFrameCopyCommand(cc);
            }
            if ((cc.Command is EditFramePasteCommand) || (cc.Command is EditPasteCommand))
            {
                return this.OnEditFramePasteCommand(cc);
            }
            return base.OnCommand(cc);
        }
        /// <summary>
        /// Empty override: a double-click does nothing, and the base handler, which would raise the
        /// DoubleClick event, is not run.
        /// </summary>
        protected override void OnDoubleClick(EventArgs e)
        {
        }
        /// <summary>
        /// Enabled only for a writable library that has at least one frame and a non-empty
        /// selection. On run, all selected frames are removed by one change inside one operation,
        /// followed by a reload.
        /// </summary>
        protected override bool OnEditFrameRemoveCommand(CommandContext cc)
        {
            if (cc.InUpdate)
            {
                cc.Enabled = !ReadOnly && (((Movie != null) && (Movie.CurrentFrameList.Count > 0)) && (base.Selection.Count > 0));
                return true;
            }
            if (ReadOnly)
            {
                cc.Failed = true;
                return true;
            }
            List<MimicFrameFile> list = new List<MimicFrameFile>();
            foreach (FrameNode fn in base.Selection)
            {
                list.Add(fn.Source);
            }
            Operation operation = this.StartOperation(cc.Command.OperationName);
            RemoveFrameMimicMovieEditorChange change = new RemoveFrameMimicMovieEditorChange(list, false);
            operation.AddChange(change);
            operation.Run();
            this.Reload();
            return true;
        }
        /// <summary>
        /// Copy is allowed even in read-only libraries. It clears the pasteboard and declares the
        /// text and MimicFrame formats with this view as provider; the actual XML comes from
        /// ProvideData.
        /// </summary>
        protected override bool OnEditFrameCopyCommand(CommandContext cc)
        {
            if (cc.InUpdate)
            {
                cc.Enabled = (Movie != null) && (base.Selection.Count > 0);
            }
            else
            {
                List<MimicFrameFile> list = new List<MimicFrameFile>();
                foreach (FrameNode fn in base.Selection)
                {
                    list.Add(fn.Source);
                }
                // ProvideData gives the current frame's XML; it is asked at once, before a click
                // on another frame changes the current frame.
                list.Sort();
                Pasteboard.Shared.Clear();
                Pasteboard.Shared.Declare(this, "text");
                Pasteboard.Shared.Declare(this, "MimicFrame");
                this.BroadcastWillChange();
            }
            return true;
        }

        /// <summary>
        /// Focus makes this view the shared current library view, but only when a LibraryViewer
        /// hosts it.
        /// </summary>
        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);
            if (this.LibraryViewer != null)
            {
                MimicFramesLibraryInterchange.CurrentFramesLibraryView = this;
            }
        }

        /// <summary>
        /// Opening registers this view only when no view is registered yet, so an already current
        /// view is not displaced.
        /// </summary>
        public override void Open(MimicMovieFile doc)
        {
            base.Open(doc);
            if (MimicFramesLibraryInterchange.CurrentFramesLibraryView == null)
            {
                MimicFramesLibraryInterchange.CurrentFramesLibraryView = this;
            }
        }
        /// <summary>
        /// Returns a plain message string instead of XML when no library is loaded or no frame is
        /// current. For "MimicFrame" it returns a deep clone carrying absolute image paths. Any
        /// other format, such as "text", gets the frame's XML as stored.
        /// </summary>
        public override object ProvideData(string format)
        {
            if (Movie == null)
            {
                return "No frame library loaded";
            }
            if (Movie.CurrentFrameElement == null)
            {
                return "No frame selected";
            }
            MimicFrameFile currentFrameElement = Movie.CurrentFrameElement;
            if (format == "MimicFrame")
            {
                XmlNode localSource = currentFrameElement.Root.CloneNode(true);
                currentFrameElement.StoreAbsoluteImagePaths(localSource);
                return localSource.OuterXml;
            }
            return currentFrameElement.Root.OuterXml;
        }

        /// <summary>
        /// Brings the viewer forward and focuses this view, which through OnGotFocus can make it
        /// the current library view. It then pastes the XML under the operation name "Add To
        /// Library". Nothing happens when the library is read-only.
        /// </summary>
        public void AddToLibrary(string xml)
        {
            if (!ReadOnly)
            {
                Editor editor = this.LibraryViewer;
                if (editor != null)
                {
                    editor.BringEditorToFront();
                }
                this.Focus();
                this.RunPasteOperation(xml, "Add To Library");
            }
        }

        // IEditorClosedEventSink Members
        public virtual void OnEditorClosed(Editor e)
        {
            // Clears the shared view only when the closing editor is this view's own viewer and
            // this view is still the registered one; closing any other editor leaves the
            // registration alone.
            if ((e == this.LibraryViewer) && (this == MimicFramesLibraryInterchange.CurrentFramesLibraryView))
            {
                MimicFramesLibraryInterchange.CurrentFramesLibraryView = null;
            }
        }
    }
}
