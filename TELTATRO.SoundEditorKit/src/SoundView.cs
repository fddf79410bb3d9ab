/*
 * Shows a sound file as a scrollable waveform, lets the user pick a frame range with the mouse,
 * plays it, and carries out edit commands on it. Commands reach OnCommand, which hands each known
 * command type to a handler. During the update pass (cc.InUpdate) a handler only sets enabled,
 * checked or caption state; otherwise it acts. Edits go through StartOperation, which snapshots
 * the selection for undo, then add a change and run it. The operation manager then calls
 * OnAfterDoOperation or OnAfterUndoOperation, which restore a selection and repaint. Painting, hit
 * tests and invalidation all convert between pixels and frames through mFramesPerPixel, which
 * OnLayout derives from the zoom factor and the client width.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;

using TELTATRO.AppKit;
using TELTATRO.CoreKit;
using TELTATRO.SoundKit;
using TELTATRO.SoundEditorApi;

namespace TELTATRO.SoundEditorKit
{
    /// <summary>
    /// Acts as its own command responder and as the pasteboard owner for copied audio, and
    /// originates the operations it starts, so operation callbacks come back to it.
    /// </summary>
    public class SoundView : Panel, IEditorClosedEventSink, IResponder, IPasteboardOwner, IOperationOriginator
    {
        // Fields
        Selection mSelection;
        /// <summary>
        /// The document on screen; null until Open is called. Most handlers check it during the
        /// update pass and rely on that check when they execute.
        /// </summary>
        SoundFile mSoundFile;

        /// <summary>
        /// Nesting depth of BeginUpdate/EndUpdate pairs. PerformUpdate does nothing while it is
        /// above zero, and EndUpdate lays out and repaints once when it returns to zero.
        /// </summary>
        int mInUpdate = 0;
        /// <summary>
        /// When set, Delete returns at once without starting an operation.
        /// </summary>
        bool mNoEditor = false;
        bool mReadOnly = false;
        /// <summary>
        /// mStartX, mEndX and mPrevX hold content x coordinates taken from mouse events;
        /// ZoomToRegion reads mStartX and mEndX as the ends of a pixel region.
        /// </summary>
        int mEndX;
        int mPrevX;
        int mStartX;
        /// <summary>
        /// Frame offset that DrawSound adds to its stop bound and that ZoomToRegion advances;
        /// ZoomOutFull resets it to 0.
        /// </summary>
        int mOffsetInSamples = 0;
        /// <summary>
        /// Playhead frame, or -1 for no playhead; Draw skips the red line and OnFinishedEvent
        /// resets it to -1.
        /// </summary>
        int mCurrentFrame = -1;
        /// <summary>
        /// Frames of audio per horizontal pixel of the full scrolled content. OnLayout recomputes
        /// it and the FramesPerPixel setter clamps it to at least 1, so one pixel never stands for
        /// less than a frame.
        /// </summary>
        double mFramesPerPixel = 25;
        /// <summary>
        /// Content width as a multiple of the client width; 1 fits the whole file in view. Example:
        /// client 800 px at zoom 3 gives 2400 px of content.
        /// </summary>
        double mZoomFactor = 1;
        /// <summary>
        /// True between a press that passed OnMouseDown's guards and the next OnMouseUp;
        /// OnMouseMove uses it to choose between hover feedback and dragging.
        /// </summary>
        bool mMouseIsDown = false;

        /// <summary>
        /// Set when a left press lands within 5 pixels inside a selection edge; a drag then moves
        /// only that edge.
        /// </summary>
        bool mExtendStart = false;
        bool mExtendEnd = false;

        /// <summary>
        /// Created on first play and reused afterwards; its events move the playhead.
        /// </summary>
        SoundPlayer mSoundPlayer = null;

        /// <summary>
        /// Nothing to release: the audio bytes are only built when ProvideData is asked for them.
        /// </summary>
        public virtual void OnLostPasteboard
            (
            Pasteboard pb
            )
        {
        }

        /// <summary>
        /// Called back by the pasteboard for a format this view declared in CopyTo; only "audio" is
        /// declared.
        /// </summary>
        public virtual object ProvideData
            (
            String format
            )
        {
            if (format == "audio")
            {
                // Built from the selection when the pasteboard asks for it; CopyTo has it asked at
                // once, before clicks and edits change the selection. As bytes, so each paste reads
                // a stream of its own.
                return SoundFile.WaveFile.ExtractSelection(mSelection).SaveToMemory().ToArray();
            }
            // Any other format gets a placeholder string instead of null.
            return "<nothing to copy>";
        }

        /// <summary>
        /// Gives other callers the same notification CopyTo sends, aimed at the shared pasteboard.
        /// </summary>
        public virtual void BroadcastWillChange()
        {
            Pasteboard.Shared.PasteboardOwnerWillChange(this);
        }

        /// <summary>
        /// Order matters: the pasteboard is cleared, then this view is declared as owner of
        /// "audio", and only then is the owner-change call made, so the declared format exists when
        /// the data is asked for.
        /// </summary>
        protected virtual void CopyTo
            (
            Pasteboard pboard
            )
        {
            pboard.Clear();
            pboard.Declare(this, "audio");
            pboard.PasteboardOwnerWillChange(this);
        }

        /// <summary>
        /// Copy runs before Delete so the pasteboard is filled from the selection as it stands; the
        /// removal change would otherwise run first and the copy would see the selection left after
        /// the deletion.
        /// </summary>
        protected virtual void Cut()
        {
            CopyTo(Pasteboard.Shared);
            Delete();
        }

        public virtual void Delete()
        {
            if (mNoEditor)
            {
                return;
            }
            // Refuses to delete a range that covers the whole file: with 1000 frames, a range of
            // length 1000 returns here, while a range of length 999 goes on to be removed.
            if (Selection != null && Selection.PrimaryRange != null && SoundFile != null && SoundFile.WaveFile != null
                && Selection.PrimaryRange.Length >= SoundFile.WaveFile.NumFrames) return;
            // StartOperation clones the selection before the change is added, so undo can restore
            // the selection as it was before the removal.
            Operation op = this.StartOperation(S.Get(42, "Delete"));
            op.AddChange(new RemoveSoundEditorChange(mSelection));
            op.Run();
        }

        /// <summary>
        /// Loads the pasted audio into a fresh SoundFile and inserts it at the current selection as
        /// one undoable operation; with no audio stream on the pasteboard it throws an
        /// OperationAppKitException carrying a message for the user instead.
        /// </summary>
        protected void PasteFromPasteboard()
        {
            Stream str = Pasteboard.Shared.GetAudioStream();
            if (str == null)
            {
                throw new OperationAppKitException(S.Get(43, "No paste data in clipboard"));
            }
            SoundFile sdoc = new SoundFile();
            sdoc.Load(str);

            Operation op = this.StartOperation(S.Get(44, "Paste"));
            op.AddChange(new InsertSoundEditorChange(mSelection, sdoc));
            op.Run();
        }

        /// <summary>
        /// Same two-pass shape as the other command handlers: during the update pass it only
        /// enables the command, and it acts only on the later call, which happens only when it was
        /// enabled.
        /// </summary>
        protected bool OnEditSelectAllCommand
            (
            CommandContext cc
            )
        {
            if (cc.InUpdate)
            {
                cc.Enabled = mSoundFile != null && mSoundFile.WaveFile.NumFrames > 0;
                return true;
            }
            // The end is inclusive: a 500-frame file gives the range 0 to 499.
            Selection s = new Selection(0, mSoundFile.WaveFile.NumFrames - 1);
            SetSelection(s);
            return true;
        }

        protected bool OnEditCopyCommand
            (
            CommandContext cc
            )
        {
            if (cc.InUpdate)
            {
                // Copy is allowed only when the view is writable, the selection says it can be
                // copied, and the file has at least one frame.
                cc.Enabled = !mReadOnly && this.Selection.CanCopy && mSoundFile != null && mSoundFile.WaveFile.NumFrames > 0;
                return true;
            }
            // The editor's ClearUI runs before the pasteboard is touched.
            ClearUI();
            CopyTo(Pasteboard.Shared);
            return true;
        }

        protected bool OnEditCutCommand
            (
            CommandContext cc
            )
        {
            if (cc.InUpdate)
            {
                cc.Enabled = !mReadOnly && this.Selection.CanCut && mSoundFile != null && mSoundFile.WaveFile.NumFrames > 0;
                return true;
            }
            ClearUI();
            Cut();
            return true;
        }

        protected bool OnEditDeleteCommand
            (
            CommandContext cc
            )
        {
            if (cc.InUpdate)
            {
                cc.Enabled = !mReadOnly && this.Selection.CanDelete && mSoundFile != null && mSoundFile.WaveFile.NumFrames > 0;
                return true;
            }
            ClearUI();
            Delete();
            return true;
        }

        protected bool OnEditPasteCommand
            (
            CommandContext cc
            )
        {
            if (cc.InUpdate)
            {
                // Read-only is checked first; the pasteboard is asked about "audio" only when the
                // view is writable.
                cc.Enabled = !mReadOnly;
                if (cc.Enabled)
                {
                    cc.Enabled = Pasteboard.Shared.Contains("audio");
                }
                return true;
            }
            ClearUI();
            PasteFromPasteboard();
            return true;
        }

        /// <summary>
        /// This view answers its own commands first.
        /// </summary>
        public IResponder GetFirstResponder()
        {
            return this;
        }

        /// <summary>
        /// Passes unhandled commands on to whatever responder CommandRouter finds from the parent;
        /// with no parent the chain ends here.
        /// </summary>
        public IResponder GetNextResponder()
        {
            if (Parent == null)
            {
                return null;
            }
            return CommandRouter.FindResponder(Parent);
        }

        public void UpdateUI()
        {
        }

        protected override void OnDragDrop
            (
            DragEventArgs e
            )
        {
            base.OnDragDrop(e);
        }

        protected override void OnDragEnter
            (
            DragEventArgs e
            )
        {
            base.OnDragEnter(e);
        }

        protected override void OnDragLeave
            (
            EventArgs e
            )
        {
            base.OnDragLeave(e);
        }

        /// <summary>
        /// Sets the effect to None before the base runs, so the view shows no drop target for
        /// anything dragged over it.
        /// </summary>
        protected override void OnDragOver
            (
            DragEventArgs e
            )
        {
            e.Effect = DragDropEffects.None;
            base.OnDragOver(e);
        }

        protected override void OnGiveFeedback
            (
            GiveFeedbackEventArgs e
            )
        {
            base.OnGiveFeedback(e);
        }

        /// <summary>
        /// Replaces the context menu strip with a new one each time and fills it from the
        /// overridable overload below.
        /// </summary>
        protected void BuildContextMenu()
        {
            ContextMenuStrip = Command.NewContextMenuStrip(this);

            BuildContextMenu(ContextMenuStrip);
        }

        /// <summary>
        /// Adds cut, copy, paste and delete in that order; a subclass can override this to change
        /// the items.
        /// </summary>
        protected virtual void BuildContextMenu
            (
            ContextMenuStrip menu
            )
        {
            new EditCutCommand().AddTo(this, menu);
            new EditCopyCommand().AddTo(this, menu);
            new EditPasteCommand().AddTo(this, menu);
            new EditDeleteCommand().AddTo(this, menu);
        }

        protected override void WndProc(
            ref Message m
            )
        {
            // The menu is rebuilt before the base handles the message, so the strip it shows has
            // items made for the current state.
            if (m.Msg == WM_CONTEXTMENU)
            {
                BuildContextMenu();
                ContextMenuStrip = ContextMenuStrip;
            }
            base.WndProc(ref m);
        }

        /// <summary>
        /// Exposes the selection through the property-holder interface that PropertyChange works
        /// on.
        /// </summary>
        public IPropertyHolder SelectionAsPropertyHolder
        {
            get { return Selection; }
        }

        public virtual void
        OnAfterDoOperation
            (
            Operation op
            )
        {
            if (op.SelectionAfterDo != null)
            {
                // A SelectionAfterDo that is not a Selection becomes null here, and SetSelection
                // turns null into an empty selection.
                SetSelection(op.SelectionAfterDo as Selection);
            }
            // Repaints only when no BeginUpdate is open.
            PerformUpdate();
        }

        public virtual void
        OnAfterUndoOperation
            (
            Operation op
            )
        {
            if (op.SelectionAfterUndo != null)
            {
                // SelectionAfterUndo was set by StartOperation to a clone of the selection taken
                // before the edit, so undo puts back that range.
                SetSelection(op.SelectionAfterUndo as Selection);
            }
            PerformUpdate();
        }

        public virtual void
        OnBeforeDoOperation
            (
            Operation op
            )
        {
        }

        public virtual void
        OnBeforeUndoOperation
            (
            Operation op
            )
        {
        }

        /// <summary>
        /// Applies a property bag to the selection as one named undoable operation.
        /// </summary>
        public virtual void
        RunApplyPropertyBagOperation
            (
            PropertyBag bag,
            String pretty
            )
        {
            Operation op = StartOperation(pretty);
            op.AddChange(new PropertyChange(SelectionAsPropertyHolder, bag));
            op.Run();
        }

        public virtual Operation StartOperation
            (
            string name
            )
        {
            Operation op = OperationManager.StartOperation(name);
            op.Originator = this;
            // A clone is kept because mouse drags change StartSample and EndSample of the live
            // range in place; storing the live object would let later drags alter what undo
            // restores.
            op.SelectionAfterUndo = Selection.Clone();
            return op;
        }

        // ----------------------------------------------------------
        // Control
        // ----------------------------------------------------------

        protected override void OnGotFocus
            (
                EventArgs e
            )
        {
            base.OnGotFocus(e);
        }

        protected override void OnScroll
            (
                ScrollEventArgs e
            )
        {
            base.OnScroll(e);
            // The timeline bar is repainted at once rather than queued, so it keeps up with the
            // scroll.
            InvalidateTimeline(true);
        }

        protected override void
        OnLayout
            (
            LayoutEventArgs e
            )
        {
            if (mSoundFile == null || mSoundFile.WaveFile == null)
            {
                // With no document the content has zero width, so OnPaint draws nothing and no
                // horizontal scrollbar appears.
                AutoScrollMinSize = new Size(0, ClientRectangle.Height);
            }
            else
            {
                int width = 0;
                if (mZoomFactor < 1)
                {
                    // A zoom factor below 1 is raised to 1, so the content is never narrower than
                    // the client area.
                    mZoomFactor = 1;
                }
                width = (int)(ClientRectangle.Width * mZoomFactor);
                // Example: client 800 px at zoom 2 gives 1600 px; 48000 frames / 1600 = 30 frames
                // per pixel. Math.Max(1, width) avoids dividing by zero when the client width is
                // 0.
                mFramesPerPixel = (double)mSoundFile.WaveFile.NumFrames / Math.Max(1, width);
                // A short file would give less than one frame per pixel (1000 frames over 1600 px
                // is 0.625); it is raised to 1, so such a file occupies fewer pixels than the
                // content width.
                mFramesPerPixel = Math.Max(mFramesPerPixel, 1);
                // Height 0 means only horizontal scrolling is asked for.
                AutoScrollMinSize = new Size(width, 0);
            }
            base.OnLayout(e);
        }

        // Mouse wheel zooms in / out.
        protected override void OnMouseWheel
            (
            MouseEventArgs mea
            )
        {
            int wheelclicksx = mea.Delta;
            // The sign of the delta picks the direction: delta 120 with 3 scroll lines gives 3,
            // zoom in; delta -120 gives -3, zoom out.
            if ((wheelclicksx * SystemInformation.MouseWheelScrollLines) / 120 > 0)
            {
                // Same limit as the scale-increase command: zooming in is allowed up to 42, so the
                // factor can reach 43.
                if (mZoomFactor <= 42)
                {
                    ZoomIn();
                }
            }
            else
            {
                // Zooming out is allowed only from 2 upward, so the factor stays at least 1.
                if (mZoomFactor >= 2)
                {
                    ZoomOut();
                }
            }
            Refresh();
        }


        protected void OnPlayedPortionEvent
            (
                long pos
            )
        {
            // The position reported is a frame within the stream being played.
            SetCurrentFrame((int)pos);
            if (Selection.HasPlayableRange)
            {
                // When a selection is played, the stream starts at the selection's first frame, so
                // that start is added back: a selection from frame 1000 with position 250 puts the
                // playhead at frame 1250.
                SetCurrentFrame(mCurrentFrame + Selection.PrimaryRange.NormalizedStart);
            }
            int px = FrameToPoint(mCurrentFrame);
            // DisplayRectangle.X is the negated scroll offset, so -X + width is the content x of
            // the right edge of the view. Once the playhead passes it, the view scrolls so the
            // playhead sits a third of the way in: px 1000 in a 900 px view scrolls to 700.
            if (px > DisplayRectangle.X * -1 + ClientRectangle.Width)
            {
                AutoScrollPosition = new Point(px - ClientRectangle.Width / 3, 0);
                InvalidateTimeline(false);
            }
            // Refreshes command state such as the playhead label on each reported position.
            CommandRouter.UpdateUI(this);
        }

        protected void OnFinishedEvent()
        {
            // -1 hides the playhead once playback finishes.
            SetCurrentFrame(-1);
            CommandRouter.UpdateUI(this);
        }

        /// <summary>
        /// The old area is invalidated before the swap and the new one after it, so both the old
        /// and the new highlight are repainted. Null becomes an empty Selection, so mSelection is
        /// not left null by this method.
        /// </summary>
        public void SetSelection
        (
        Selection sel
        )
        {
            InvalidateSelection();
            if (sel == null)
            {
                mSelection = new Selection();
            }
            else
            {
                mSelection = sel;
            }
            InvalidateSelection();
            CommandRouter.UpdateUI(this);
        }

        public void SetCurrentFrame
            (
            int frame
            )
        {
            // Invalidates the old column and then the new one, so the old red line is erased and
            // the new one drawn.
            InvalidateCurrentFrame();
            mCurrentFrame = frame;
            InvalidateCurrentFrame();
        }

        /// <summary>
        /// Chooses a handler by the command's runtime type; false tells the caller this view did
        /// not handle the command.
        /// </summary>
        public bool OnCommand
            (
            CommandContext cc
            )
        {
            if (cc.Command is EditSelectAllCommand)
            {
                return OnEditSelectAllCommand(cc);
            }
            if (cc.Command is EditCopyCommand)
            {
                return OnEditCopyCommand(cc);
            }
            if (cc.Command is EditCutCommand)
            {
                return OnEditCutCommand(cc);
            }
            if (cc.Command is EditDeleteCommand)
            {
                return OnEditDeleteCommand(cc);
            }
            if (cc.Command is EditPasteCommand)
            {
                return OnEditPasteCommand(cc);
            }
            if (cc.Command is ViewPlayCommand)
            {
                return OnViewPlayCommand(cc);
            }
            if (cc.Command is ViewStopPlayingCommand)
            {
                return OnViewStopPlayingCommand(cc);
            }
            if (cc.Command is ViewScaleIncreaseCommand)
            {
                return OnViewScaleIncreaseCommand(cc);
            }
            if (cc.Command is ViewScaleDecreaseCommand)
            {
                return OnViewScaleDecreaseCommand(cc);
            }
            if (cc.Command is LabelZoomFactorCommand)
            {
                return OnLabelZoomFactorCommand(cc);
            }
            if (cc.Command is LabelPlayheadCommand)
            {
                return OnLabelPlayheadCommand(cc);
            }
            if (cc.Command is LabelSelectedCommand)
            {
                return OnLabelSelectedCommand(cc);
            }
            if (cc.Command is LabelDurationCommand)
            {
                return OnLabelDurationCommand(cc);
            }
            if (cc.Command is EditInsertSilenceCommand)
            {
                return OnEditInsertSilenceCommand(cc);
            }
            if (cc.Command is EditRecordCommand)
            {
                return OnEditRecordCommand(cc);
            }
            if (cc.Command is EditAdjustVolumeCommand)
            {
                return OnEditAdjustVolumeCommand(cc);
            }

            return false;
        }

        public bool InUpdate
        {
            // True while at least one BeginUpdate has not been matched by EndUpdate.
            get { return mInUpdate > 0; }
        }

        public bool NoEditor
        {
            get { return mNoEditor; }
            set { mNoEditor = value; }
        }

        public OperationManager OperationManager
        {
            // Taken from the editor that CommandRouter finds for this view each time it is read.
            get { return SoundEditor.OperationManager; }
        }

        public bool ReadOnly
        {
            get { return mReadOnly; }
            set { mReadOnly = value; }
        }

        public double FramesPerPixel
        {
            get { return mFramesPerPixel; }
            set
            {
                // The value is clamped to at least 1, and the zoom factor is set to the value
                // divided by 25, so 50 frames per pixel sets zoom 2. OnLayout later recomputes
                // frames per pixel from that zoom factor.
                mFramesPerPixel = Math.Max(value, 1);
                mZoomFactor = mFramesPerPixel / 25.0;
            }
        }

        public Selection Selection
        {
            get { return mSelection; }
        }

        public SoundEditor SoundEditor
        {
            // Null when the editor found is not a SoundEditor.
            get { return CommandRouter.FindEditor(this) as SoundEditor; }
        }

        public SoundFile SoundFile
        {
            get { return mSoundFile; }
        }

        public float PixelPerSecond
        {
            get
            {
                // Content width divided by the duration in seconds: 1600 px over 8000 ms gives 200
                // pixels per second. Needs a loaded document.
                return (float)((DisplayRectangle.Width) / (mSoundFile.DurationInMS / 1000.0f));
            }
        }

        public SoundViewTimeLineBar SoundViewTimeLineBar
        {
            get
            {
                // The timeline bar is only reachable through a SoundEditorPaneView parent; any
                // other parent yields null, which InvalidateTimeline skips.
                if (Parent is SoundEditorPaneView)
                {
                    return (Parent as SoundEditorPaneView).SoundViewTimeLineBar;
                }
                return null;
            }
        }

        // Methods ========================================================

        public SoundView()
        {
            // Auto-scroll lets the content width that OnLayout sets drive a horizontal scrollbar.
            AutoScroll = true;
            Dock = DockStyle.Fill;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            // An empty selection from the start lets handlers read Selection before any document
            // is opened.
            mSelection = new Selection();
            // Double buffering lets the many small invalidations during drags and playback repaint
            // without flicker.
            DoubleBuffered = true;
        }

        protected override void
        Dispose
            (
            bool disposing
            )
        {
            base.Dispose(disposing);
        }

        public virtual void OnEditorClosed(Editor e)
        {
        }

        public void
        BeginUpdate()
        {
            mInUpdate++;
        }

        protected void ClearUI()
        {
            // Nothing happens when no editor is found for this view.
            Editor editor = this.SoundEditor;
            if (editor != null)
            {
                editor.ClearUI();
            }
        }

        public void
        EndUpdate()
        {
            mInUpdate--;

            if (mInUpdate < 0)
            {
                // Throws when EndUpdate is called more times than BeginUpdate.
                throw new Exception(S.Get(41, "Unbalanced EndUpdate()"));
            }
            if (mInUpdate == 0)
            {
                // Layout and repaint run once, when the outermost update ends.
                PerformLayout();
                Invalidate();
            }
        }

        public void
        Open
        (
        SoundFile doc
        )
        {
            // The update bracket keeps the selection reset and the document swap from each laying
            // out and repainting on their own.
            BeginUpdate();
            SetSelection(null);
            SuspendLayout();
            // The document must have a WaveFile, since its frame count is read on the next lines.
            mSoundFile = doc;
            int viewWidth = ClientRectangle.Width;
            int numsamples = mSoundFile.WaveFile.NumFrames / Math.Max(1, viewWidth);
            // Zoom 1 fits the whole new file in view; ResumeLayout(true) then runs OnLayout, which
            // recomputes frames per pixel for it.
            mZoomFactor = 1;
            ResumeLayout(true);
            EndUpdate();
        }

        public void
        PerformUpdate()
        {
            // Skipped inside a BeginUpdate bracket; EndUpdate does the same layout and repaint
            // when the bracket closes.
            if (mInUpdate > 0)
            {
                return;
            }
            PerformLayout();
            Invalidate();
            InvalidateTimeline(false);
        }

        protected override void OnDoubleClick
            (
                EventArgs e
            )
        {
            // Nothing to select in a missing or empty file.
            if (mSoundFile == null || mSoundFile.WaveFile == null || mSoundFile.WaveFile.NumFrames == 0)
            {
                return;
            }
            // Selecting is blocked while playing, as in OnMouseDown.
            if (mSoundPlayer != null && mSoundPlayer.IsPlaying)
            {
                return;
            }
            // Double-click selects every frame and moves the playhead to the start.
            SetCurrentFrame(0);
            Selection s = new Selection(0, mSoundFile.WaveFile.NumFrames - 1);
            SetSelection(s);
            base.OnDoubleClick(e);
        }

        protected override void
        OnMouseDown
            (
            MouseEventArgs e
            )
        {
            if (Enabled == false)
            {
                return;
            }
            // Clicks are ignored while playing, so the played range is not changed under the
            // player.
            if (mSoundPlayer != null && mSoundPlayer.IsPlaying)
            {
                return;
            }
            if (mSoundFile == null)
            {
                return;
            }
            if (mSoundFile.WaveFile.NumFrames == 0)
            {
                return;
            }
            Focus();
            base.OnMouseDown(e);
            // Converts the click to content coordinates, so the frame comes out right when the
            // view is scrolled.
            Point p = WindowToView(e.Location);
            int frame = PointToFrame(p.X);
            int start = 0, end = 0;

            if (Selection.PrimaryRange != null)
            {
                // The frame is clamped to 0 to NumFrames - 1 only when a primary range exists.
                frame = Math.Max(0, frame);
                frame = Math.Min(mSoundFile.WaveFile.NumFrames - 1, frame);

                // Pixel positions of the range's two ends, used below for the 5-pixel edge zones.
                start = FrameToPoint(Selection.PrimaryRange.StartSample);
                end = FrameToPoint(Selection.PrimaryRange.EndSample);
            }

            mMouseIsDown = true;
            Cursor = Cursors.SizeWE;

            bool flgPressed = (Control.ModifierKeys & Keys.Control) == Keys.Control;
            if (e.Button == MouseButtons.Left)
            {
                // Only the left button selects; a press with any other button still sets the drag
                // state and cursor and then does nothing more.
                mPrevX = p.X;

                mExtendStart = false;
                mExtendEnd = false;
                if (Selection.PrimaryRange != null)
                {
                    // Ctrl+click moves the selection end to the clicked frame, clamped above.
                    if (flgPressed)
                    {
                        InvalidateSelection();
                        Selection.PrimaryRange.EndSample = frame;
                        InvalidateSelection();
                        return;
                    }
                }
                // Start edge zone: with the start at px 200, clicks at 200 to 204 grab it. It is
                // tested before the end zone, so in a narrow range where the zones overlap the
                // start edge wins.
                if ((Selection.PrimaryRange != null) && p.X >= start && p.X < start + 5)
                {
                    mExtendStart = true;
                    return;
                }
                // End edge zone: with the end at px 300, clicks at 296 to 300 grab it.
                if ((Selection.PrimaryRange != null) && p.X <= end && p.X > end - 5)
                {
                    mExtendEnd = true;
                    return;
                }
                // Any other click starts a new zero-length selection at the clicked frame and
                // moves the playhead there; dragging then moves its end.
                mStartX = p.X;
                SetSelection(new Selection(new Range(frame, frame)));
                SetCurrentFrame(frame);
            }
        }

        protected override void
        OnMouseMove
            (
            MouseEventArgs e
            )
        {
            if (Enabled == false)
            {
                return;
            }

            base.OnMouseMove(e);
            if (mSoundFile == null)
            {
                return;
            }
            if (mSoundFile.WaveFile.NumFrames == 0)
            {
                return;
            }
            Point p = WindowToView(e.Location);
            int frame = 0;
            if (Selection.PrimaryRange != null)
            {
                // The hovered or dragged frame is clamped to the file's frames; it stays 0 when no
                // primary range exists.
                frame = PointToFrame(p.X);
                frame = Math.Max(0, frame);
                frame = Math.Min(mSoundFile.WaveFile.NumFrames - 1, frame);
            }


            // Without a press, only the cursor changes, using the same 5-pixel edge zones as
            // OnMouseDown.
            if (mMouseIsDown == false)
            {
                if (Selection.PrimaryRange != null)
                {
                    int start = FrameToPoint(Selection.PrimaryRange.StartSample);
                    int end = FrameToPoint(Selection.PrimaryRange.EndSample);
                    if (p.X >= start && p.X < start + 5)
                    {
                        Cursor = Cursors.SizeWE;
                    }
                    else if (p.X <= end && p.X > end - 5)
                    {
                        Cursor = Cursors.SizeWE;
                    }
                    else
                    {
                        Cursor = Cursors.Default;
                    }
                    CommandRouter.UpdateUI(this);
                }
            }
            else
            {
                if (e.Button == MouseButtons.Left)
                {
                    // The edge grabbed in OnMouseDown is the only one that moves during this drag.
                    if (mExtendStart)
                    {
                        if (Selection.PrimaryRange != null)
                        {
                            InvalidateSelection();
                            Selection.PrimaryRange.StartSample = frame;
                            InvalidateSelection();
                            CommandRouter.UpdateUI(this);
                        }
                    }
                    else
                        if (mExtendEnd)
                        {
                            if (Selection.PrimaryRange != null)
                            {
                                InvalidateSelection();
                                Selection.PrimaryRange.EndSample = frame;
                                InvalidateSelection();
                                CommandRouter.UpdateUI(this);
                            }
                        }
                        else
                        {
                            // A plain drag moves the end, so dragging left of the anchor leaves
                            // the end before the start until OnMouseUp calls Normalize.
                            mEndX = p.X;
                            if (Selection.PrimaryRange != null)
                            {
                                InvalidateSelection();
                                Selection.PrimaryRange.EndSample = frame;
                                InvalidateSelection();
                                CommandRouter.UpdateUI(this);
                            }
                            mPrevX = p.X;
                        }
                }
            }
        }

        protected override void
        OnMouseUp
            (
            MouseEventArgs e
            )
        {
            if (Enabled == false)
            {
                return;
            }

            if (Selection.PrimaryRange != null)
            {
                // The range is normalized on release, after any drag that may have left its end
                // before its start.
                Selection.PrimaryRange.Normalize();
            }

            mMouseIsDown = false;
            Cursor = DefaultCursor;
        }

        private int PointToFrame
        (
            int x
        )
        {
            // Truncates: x 10 at 30 frames per pixel gives frame 300.
            return (int)(x * mFramesPerPixel);
        }

        private int FrameToPoint
        (
            int frame
        )
        {
            // Frame 300 and frame 310 both map to px 10 at 30 frames per pixel; a factor of 0
            // returns 0 instead of dividing.
            double fpp = mFramesPerPixel;
            if (fpp == 0)
            {
                return 0;
            }
            return (int)(frame / fpp);
        }

        private Point WindowToView(Point p)
        {
            // DisplayRectangle.X and Y are zero or negative when scrolled, so subtracting them
            // adds the scroll offset: scrolled 500 px, a click at 20 becomes content x 520.
            p.X = p.X - DisplayRectangle.X;
            p.Y = p.Y - DisplayRectangle.Y;
            return p;
        }

        /// <summary>
        /// Windows message id that WndProc compares incoming messages with.
        /// </summary>
        private static int WM_CONTEXTMENU = 123;

        protected bool OnEditPropertiesCommand
            (
            CommandContext cc
            )
        {
            if (cc.InUpdate)
            {
                cc.Enabled = !mReadOnly;
                return true;
            }

            PropertiesDialog dialog = new PropertiesDialog();
            // The dialog edits the selection through a LazyPropertyBag; SetupPropertiesDialog lets
            // a subclass adjust the dialog before it runs.
            dialog.PropertyBag = new LazyPropertyBag(Selection);
            SetupPropertiesDialog(dialog, Selection);
            // The using block disposes the dialog after Run returns.
            using (dialog)
            {
                dialog.Run(this);
            }
            return true;
        }

        protected bool OnViewPlayCommand
            (
            CommandContext cc
            )
        {
            if (cc.InUpdate)
            {
                cc.Enabled = mSoundFile != null && mSoundFile.WaveFile.NumFrames > 0;
                // Checked marks that playback is running; the execute call below reads it to
                // choose pause.
                cc.Checked = mSoundPlayer != null && mSoundPlayer.IsPlaying && mSoundFile.WaveFile.NumFrames > 0;
                return true;
            }
            // Play toggles: when the context is checked, the same command pauses.
            if (cc.Checked)
            {
                // Pause
                mSoundPlayer.Pause();
                return true;
            }
            if (mSoundFile.WaveFile.NumFrames == 0)
            {
                return true;
            }
            // A paused player resumes from where it stopped rather than restarting.
            if (mSoundPlayer != null && mSoundPlayer.IsPaused)
            {
                // Resume
                mSoundPlayer.Resume();
                return true;
            }

            // Play
            Selection sel = mSelection;
            // Without a playable selection the whole file is played, frames 0 to NumFrames - 1.
            if (sel.HasPlayableRange == false)
            {
                sel = new Selection(0, mSoundFile.WaveFile.NumFrames - 1);
            }
            // The player is made once and its two events are subscribed once, so later plays reuse
            // the same handlers.
            if (mSoundPlayer == null)
            {
                mSoundPlayer = new SoundPlayer();
                mSoundPlayer.PlayedPortionEvent += new SoundPlayer.PlayedPortionDelegate(OnPlayedPortionEvent);
                mSoundPlayer.FinishedEvent += new SoundPlayer.FinishedDelegate(OnFinishedEvent);
            }
            // The selection is extracted and saved to memory; the using block disposes that stream
            // once Play returns.
            using (MemoryStream ms = mSoundFile.WaveFile.ExtractSelection(sel).SaveToMemory())
            {
                mSoundPlayer.Play(ms);
            }
            return true;
        }

        protected bool OnViewStopPlayingCommand
            (
            CommandContext cc
            )
        {
            if (cc.InUpdate)
            {
                // Stop is enabled while playing or paused.
                cc.Enabled = mSoundPlayer != null && (mSoundPlayer.IsPlaying || mSoundPlayer.IsPaused); ;
                return true;
            }

            if (mSoundPlayer != null)
            {
                mSoundPlayer.Stop();
            }

            return true;
        }

        protected bool OnViewScaleIncreaseCommand
            (
            CommandContext cc
            )
        {
            if (cc.InUpdate)
            {
                // Starting from 1 and stepping by one, the last enabled step takes the factor from
                // 42 to 43.
                cc.Enabled = mZoomFactor <= 42;
                return true;
            }
            ZoomIn();
            return true;
        }

        protected bool OnViewScaleDecreaseCommand
            (
            CommandContext cc
            )
        {
            if (cc.InUpdate)
            {
                // Enabled only while the factor is at least 2, so one step down never goes below
                // 1.
                cc.Enabled = mZoomFactor >= 2; ;
                return true;
            }
            ZoomOut();
            return true;
        }

        protected bool OnLabelZoomFactorCommand
            (
            CommandContext cc
            )
        {
            if (cc.InUpdate)
            {
                cc.Enabled = true;
                // Example: zoom 3 reads "Zoom: 300 %".
                cc.Caption = String.Format("{0}: {1} %", S.Get(66, "Zoom"), mZoomFactor * 100);
                return true;
            }
            return true;
        }

        protected bool OnLabelPlayheadCommand
            (
            CommandContext cc
            )
        {
            if (cc.InUpdate)
            {
                cc.Enabled = mSoundFile != null;
                if (cc.Enabled)
                {
                    // The current frame is converted to milliseconds by GetTimeFromFrame and then
                    // to a TimeSpan for display.
                    TimeSpan timeSpan = new TimeSpan(0, 0, 0, 0, (int)mSoundFile.GetTimeFromFrame(mCurrentFrame));
                    string timeFormated = StringHelpers.TimeSpanToString(timeSpan);
                    cc.Caption = String.Format("{0}: {1:t2}", S.Get(67, "Playhead"), timeFormated);
                }
                return true;
            }
            return true;
        }

        protected bool OnLabelSelectedCommand
            (
            CommandContext cc
            )
        {
            if (cc.InUpdate)
            {
                cc.Enabled = true;
                TimeSpan timeSpan = new TimeSpan();
                // The label shows zero time when no playable range is selected.
                if (mSelection.HasPlayableRange)
                {
                    timeSpan = new TimeSpan(0, 0, 0, 0, (int)mSoundFile.GetTimeFromFrame(mSelection.PrimaryRange.Length));
                }
                string timeFormated = StringHelpers.TimeSpanToString(timeSpan);
                cc.Caption = String.Format("{0}: {1}", S.Get(68, "Selected"), timeFormated);
                return true;
            }
            return true;
        }

        protected bool OnLabelDurationCommand
            (
            CommandContext cc
            )
        {
            if (cc.InUpdate)
            {
                cc.Enabled = mSoundFile != null;
                if (cc.Enabled)
                {
                    // The document's duration in milliseconds becomes a TimeSpan for display.
                    TimeSpan timeSpan = new TimeSpan(0, 0, 0, 0, (int)mSoundFile.DurationInMS);
                    string timeFormated = StringHelpers.TimeSpanToString(timeSpan);
                    cc.Caption = String.Format("{0}: {1}", S.Get(69, "Duration"), timeFormated);
                }
                return true;
            }
            return true;
        }

        protected bool OnEditInsertSilenceCommand
            (
            CommandContext cc
            )
        {
            if (cc.InUpdate)
            {
                cc.Enabled = mSoundFile != null;
                return true;
            }

            using (InsertSilenceDialog dialog = new InsertSilenceDialog())
            {
                // The dialog starts at 2 seconds, or at the selection's length in seconds with the
                // current-selection position preset.
                decimal iniDuration = 2;
                if (mSelection.HasPlayableRange)
                {
                    // Milliseconds divided by 1000 give seconds: a selection lasting 500 ms opens
                    // the dialog at 0.5.
                    iniDuration = (decimal)mSoundFile.FramesToDurationInMS(mSelection.PrimaryRange.Length) / 1000;
                    dialog.InsertionPosition = InsertSilenceDialog.InsertionPositions.CurrentSelection;
                }
                dialog.Duration = iniDuration;
                DialogResult rc = dialog.Run(this);
                if (rc == DialogResult.OK)
                {
                    int insertPos = 0;
                    // Seconds from the dialog times 1000: 2.5 becomes 2500.
                    int insertLen = (int)(dialog.Duration * 1000);
                    // Stays empty unless the silence is placed at a playable selection, in which
                    // case the live selection is passed to the change.
                    Selection insertSel = new Selection();
                    switch (dialog.InsertionPosition)
                    {
                        case InsertSilenceDialog.InsertionPositions.CurrentSelection:
                            if (mSelection.HasPlayableRange)
                            {
                                insertPos = mSelection.PrimaryRange.NormalizedStart;
                                insertSel = mSelection;
                            }
                            else
                            {
                                // With no selection, mCurrentFrame may be -1 (no playhead), which
                                // inserts at the start, as in the Playhead case.
                                insertPos = Math.Max(mCurrentFrame, 0);
                            }
                            break;
                        case InsertSilenceDialog.InsertionPositions.Playhead:
                            insertPos = Math.Max(mCurrentFrame, 0);
                            break;
                        case InsertSilenceDialog.InsertionPositions.Start:
                            insertPos = 0;
                            break;
                        case InsertSilenceDialog.InsertionPositions.End:
                            // NumFrames is one past the last frame, so the silence is appended
                            // after the audio.
                            insertPos = mSoundFile.WaveFile.NumFrames;
                            break;
                        default:
                            break;
                    }
                    Operation op = StartOperation(S.Get(45, "Insert silence"));
                    op.AddChange(new InsertSilenceEditorChange(insertSel, mSoundFile, insertPos, insertLen));
                    op.Run();
                }
            }
            return true;
        }

        protected bool OnEditRecordCommand
            (
            CommandContext cc
            )
        {
            if (cc.InUpdate)
            {
                cc.Enabled = mSoundFile != null;
                return true;
            }

            using (RecordingDialog dialog = new RecordingDialog())
            {
                // The recording dialog starts at the document's sample rate and bit depth.
                dialog.SamplesPerSecond = mSoundFile.WaveFile.FormatBlock.SamplesPerSec;
                dialog.BitsPerSample = mSoundFile.WaveFile.FormatBlock.BitsPerSample;
                DialogResult rc = dialog.Run(this);
                if (rc == DialogResult.OK)
                {
                    Operation op = StartOperation(S.Get(46, "Record"));
                    // The recorded sound is inserted at the selection the same way a paste is.
                    op.AddChange(new InsertSoundEditorChange(mSelection, dialog.SoundFile));
                    op.Run();
                }
            }
            return true;
        }

        protected bool OnEditAdjustVolumeCommand
            (
            CommandContext cc
            )
        {
            if (cc.InUpdate)
            {
                cc.Enabled = mSoundFile != null && mSoundFile.WaveFile.NumFrames > 0;
                return true;
            }

            // The dialog gets the selected part when a playable range exists, else the whole
            // document; the change below is built on mSelection in both cases.
            using (AdjustVolumeDialog dialog = new AdjustVolumeDialog(mSelection.HasPlayableRange ? mSoundFile.ExtractSelection(mSelection) : mSoundFile))
            {
                DialogResult rc = dialog.Run(this);
                if (rc == DialogResult.OK)
                {
                    Operation op = StartOperation(S.Get(47, "Adjust volume"));
                    op.AddChange(new AdjustVolumeSoundEditorChange(mSelection, mSoundFile,
                        dialog.VolumePercentage, dialog.Normalize,
                        dialog.Dynamics, dialog.Ratio, dialog.Threshold));
                    op.Run();
                }
            }
            return true;
        }

        /// <summary>
        /// Empty hook, called by OnEditPropertiesCommand before the properties dialog runs.
        /// </summary>
        public virtual void
        SetupPropertiesDialog
        (
        PropertiesDialog dialog,
        Selection sel
        )
        {
        }

        // Private methods ======================================


        protected void InvalidateCurrentFrame()
        {
            // Content x plus DisplayRectangle.X gives client x, the reverse of WindowToView; only
            // a 1-pixel column is repainted.
            int px = FrameToPoint(mCurrentFrame)
                + DisplayRectangle.X;
            Rectangle r = new Rectangle(px, 0, 1, Height);
            Invalidate(r);
        }

        protected void InvalidateSelection()
        {
            // Nothing is highlighted without a primary range, so nothing needs repainting.
            if ((mSelection == null) || (mSelection.PrimaryRange == null))
            {
                return;
            }
            int startpx = FrameToPoint(mSelection.PrimaryRange.NormalizedStart)
                + DisplayRectangle.X;
            int endpx = FrameToPoint(mSelection.PrimaryRange.NormalizedEnd)
                + DisplayRectangle.X;
            // Start and end pixels are both included: px 100 to 140 gives a 41-pixel-wide
            // rectangle of full height.
            Rectangle r = new Rectangle(startpx, 0, endpx - startpx + 1, Height);
            Invalidate(r);
        }
        protected void InvalidateTimeline
        (
        bool refresh
        )
        {
            SoundViewTimeLineBar sbar = SoundViewTimeLineBar;
            if (sbar != null)
            {
                // Refresh repaints the bar now; Invalidate only queues a repaint.
                if (refresh)
                {
                    sbar.Refresh();
                }
                else
                {
                    sbar.Invalidate();
                }
            }
        }

        // Painting...... ======================================

        private void Draw(PaintEventArgs pea, Pen pen)
        {
            Graphics grfx = pea.Graphics;

            Size vsize = AutoScrollMinSize;
            // With frames per pixel at 0, it is set again from the content width; the setter also
            // changes the zoom factor.
            if (mFramesPerPixel == 0)
            {
                FramesPerPixel = mSoundFile.WaveFile.NumFrames / vsize.Width;
            }
            // Guide lines at a quarter, half and three quarters of the height, drawn before the
            // flip below.
            grfx.DrawLine(pen, 0, Height / 2, Width, Height / 2);
            grfx.DrawLine(pen, 0, Height / 4, Width, Height / 4);
            grfx.DrawLine(pen, 0, Height / 4 * 3, Width, Height / 4 * 3);

            grfx.TranslateTransform(0, Height); // put +'s up, and -'s down
            grfx.ScaleTransform(1, -1);

            DrawSound(grfx, pen);

            // The playhead is drawn in red over the waveform, and the pen's color is put back
            // because the caller's pen is shared.
            if (mCurrentFrame != -1)
            {
                int px = FrameToPoint(mCurrentFrame) + DisplayRectangle.X;
                Color c = pen.Color;
                pen.Color = Color.Red;
                grfx.DrawLine(pen, px, 0, px, Height);
                pen.Color = c;
            }
        }

        private void DrawSound
            (
                Graphics grfx, Pen pen
            )
        {
            int prevLinePointX = 0;
            int prevLinePointY = 0;
            Size psize = Size;

            // i is the first content column inside the clip region: scrolled 500 px with clip X 0
            // gives 500; stopPoint adds the clip width.
            int i = DisplayRectangle.X * -1 + (int)grfx.VisibleClipBounds.X;
            int stopPoint = DisplayRectangle.X * -1
                + (int)grfx.VisibleClipBounds.X + (int)grfx.VisibleClipBounds.Width;

            // Pixel i starts at frame i * fpp, as PointToFrame maps it. Leaves out
            // mOffsetInSamples, which stopSamples adds.
            int framesPos = (int)(i * mFramesPerPixel);
            int stopSamples = (int)(stopPoint * (mFramesPerPixel) + mOffsetInSamples);
            // Reading stops at the last frame even when the clip region reaches past the end of
            // the audio.
            stopSamples = Math.Min(stopSamples, mSoundFile.WaveFile.NumFrames);
            // i minus the scroll offset is the column in client coordinates, where drawing
            // happens.
            int clientRectX = i - DisplayRectangle.X * -1;

            int min = 0;
            int max = 0;
            int range = 0;
            int zeroPos = 0;

            // Step 1.
            // Transform the Value into a y coordinate. The Value is the sound sample amplitude.
            // To convert the value into a y coordinate you need to know the range of legal values.
            // Range depends on the Sample Resolution:
            // 8-bit PCM uses an unsigned byte from 0 to 255.
            // For 16-bit PCM the value is two byte signed integer range from -32768 to +32767.
            if (mSoundFile.WaveFile.FormatBlock.BitsPerSample == 16)
            {
                // Signed 16-bit values are shifted by zeroPos 32768 into 0 to 65535, with range
                // 65536.
                min = -32768;
                max = 32767;
                range = max - min + 1;
                zeroPos = max + 1;
            }
            else
                if (mSoundFile.WaveFile.FormatBlock.BitsPerSample == 8)
                {
                    // Unsigned 8-bit values are already zero-based, so zeroPos is 0.
                    min = 0;
                    max = 255;
                    range = max - min + 1;
                    zeroPos = 0;
                }
                else
                    if (mSoundFile.WaveFile.FormatBlock.BitsPerSample == 4)
                    {
                        min = 0;
                        max = 15;
                        range = max - min + 1;
                        zeroPos = 0;
                    }
                    else
                    {
                        // Any other sample size is drawn as if it were 16-bit.
                        min = -32768;
                        max = 32767;
                        range = max - min + 1;
                        zeroPos = max + 1;
                    }

            while (framesPos < stopSamples)
            {
                // Step 2.
                // Find min, max in a block of samples. This is for moving the length of miltiple samples in
                // the array (=fpp) to one point, i.e. there are more samples in the array than on the
                // screen. So we need to compress the samples.
                int runningMin = min;
                int runningMax = max;
                // Reads up to one pixel's worth of frames, never past stopSamples.
                for (int j = 0; j < mFramesPerPixel && j + framesPos < stopSamples; j++)
                {
                    int v = mSoundFile.WaveFile.GetSampleValue(j + framesPos, 1);
                    runningMin = Math.Max(runningMin, v);
                    runningMax = Math.Min(runningMax, v);
                }

                // Step 3.
                // Transform the min and max amplitudes (they're also called 'values') into a y coordinates,
                // that can be used for drawing.
                int positiveY = (runningMax + zeroPos) * psize.Height / range;
                int negativeY = (runningMin + zeroPos) * psize.Height / range;

                // Step 4.
                // Put a line between these two points.
                if (mFramesPerPixel > 0.0000000001)
                {
                    // A flat column is drawn as a line joined to the previous column's point,
                    // which is skipped while the previous y is still 0, as on the first column.
                    if (positiveY == negativeY)
                    {
                        if (prevLinePointY != 0)
                        {
                            grfx.DrawLine(pen, prevLinePointX, prevLinePointY, clientRectX, negativeY);
                        }
                    }
                    else
                    {
                        // Otherwise the column gets a vertical line between its two y values.
                        grfx.DrawLine(pen, clientRectX, positiveY, clientRectX, negativeY);
                    }
                }
                else
                {
                    return;
                }

                // Step 5
                // Prepare the graphics state for the next loop
                prevLinePointX = clientRectX;
                prevLinePointY = negativeY;
                clientRectX++;
                // The next column starts at its own first frame, at least one frame on.
                framesPos = Math.Max(framesPos + 1, (int)(++i * mFramesPerPixel));
            }
        }

        protected override void
        OnPaint
        (
        PaintEventArgs e
        )
        {
            Graphics grfx = e.Graphics;
            base.OnPaint(e);
            if (mSoundFile != null)
            {
                // A content width of 0 means OnLayout found no wave data, so there is nothing to
                // draw.
                if (this.AutoScrollMinSize.Width > 0)
                {
                    using (Pen pen = new Pen(ForeColor))
                    {
                        // The state is saved and restored so the flip that Draw applies does not
                        // affect the selection overlay drawn next.
                        System.Drawing.Drawing2D.GraphicsState state = grfx.Save();
                        Draw(e, pen);
                        grfx.Restore(state);

                        // Each range in the selection gets a half-transparent black rectangle of
                        // full height.
                        foreach (Range range in mSelection)
                        {
                            int startpx = FrameToPoint(range.NormalizedStart + 1)
                                + DisplayRectangle.X;
                            int endpx = FrameToPoint(range.NormalizedEnd + 1)
                                + DisplayRectangle.X;
                            using (SolidBrush fillbrush = new SolidBrush(Color.FromArgb(128, 0x00, 0x00, 0x00)))
                            {
                                e.Graphics.FillRectangle(fillbrush,
                                                     startpx, 0, endpx - startpx, ClientRectangle.Height);
                            }
                        }
                    }
                }
            }
        }

        private void ZoomIn()
        {
            // Zoom steps by whole units; PerformLayout then recomputes frames per pixel and the
            // content width for the new factor.
            mZoomFactor++;
            PerformLayout();
            Invalidate();
            InvalidateTimeline(false);
            Point p = AutoScrollPosition;
            // This is to reset the auto scroll position. Otherwise it seems to settle 2 pixels to the left.
            AutoScroll = false;
            AutoScroll = true;
            // AutoScrollPosition reads back negative offsets but takes positive ones, hence
            // Math.Abs. The view keeps the same pixel offset, not the same frame.
            AutoScrollPosition = new Point(Math.Abs(p.X), Math.Abs(p.Y));
            // Refreshes the zoom label and the enabled state of the scale commands.
            CommandRouter.UpdateUI(this);
        }

        private void ZoomOut()
        {
            // Callers keep the factor at least 1 by zooming out only from 2 upward.
            mZoomFactor--;
            PerformLayout();
            Invalidate();
            InvalidateTimeline(false);
            Point p = AutoScrollPosition;
            // This is to reset the auto scroll position. Otherwise it seems to settle 2 pixels to the left.
            AutoScroll = false;
            AutoScroll = true;
            AutoScrollPosition = new Point(Math.Abs(p.X), Math.Abs(p.Y));
            CommandRouter.UpdateUI(this);
        }

        private void ZoomOutFull()
        {
            // Integer frames divided by the view width: 48000 frames over 800 px gives 60; the
            // setter then sets zoom 60 / 25 = 2.4.
            FramesPerPixel = mSoundFile.WaveFile.NumFrames / Width;
            mOffsetInSamples = 0;
        }

        private void ZoomToRegion()
        {
            // Orders the ends so a right-to-left drag gives the same region as a left-to-right
            // one.
            int startX = Math.Min(mStartX, mEndX);
            int endX = Math.Max(mStartX, mEndX);

            startX = Math.Max(0, startX);
            endX = Math.Max(0, endX);

            // Example: pixels 100 to 300 at 10 frames per pixel move the offset by 1000 frames and
            // span 2000 frames.
            mOffsetInSamples += (int)(startX * FramesPerPixel);
            int frameCount = ((int)((endX - startX) * (FramesPerPixel)));
            if (frameCount > 0)
            {
                // The span is spread over the view width: 2000 frames over 800 px gives 2.5, which
                // the setter raises to no less than 1; a zero-width region leaves the scale
                // unchanged.
                FramesPerPixel = (double)frameCount / Width;
            }
        }
    }
}
