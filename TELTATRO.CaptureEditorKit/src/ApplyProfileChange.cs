namespace TELTATRO.CaptureEditorKit {
  using System.Xml;
  using TELTATRO.CaptureEditorApi;

  /// <summary>
  /// Apply a profile and remember the undo information.
  /// </summary>
  /// <remarks>
  /// <para>The primitive operation to apply a profile is to
  /// assign a profile reference to a profile and a hash of the
  /// profile's content.</para>
  /// </remarks>
  public class ApplyProfileChange : CaptureEditorChange {
    public ApplyProfileChange(XmlNode imageOverlay, ProfileFile profile, ProfileShapesApplicationMode mode) {
      mImageOverlay = imageOverlay;
      mProfileFile = profile;
      mShapesMode = mode;
    }

    public override void Do() {
      // Each Do starts with a fresh state, so a redo after an undo records only this application.
      mUndoState = new ProfileApplicationState();
      mProfileFile.ApplyTo(mImageOverlay, new ProfileApplicationSettings { ShapesMode = mShapesMode }, mUndoState);
      SetPendingReload();
    }

    public override void Undo() {
      // This reverts using the state recorded by the most recent Do.
      ProfileFile.UndoApplyTo(mImageOverlay, mUndoState);
      SetPendingReload();
    }

    /// <summary>
    /// The originator may be the pane view or a CaptureEditor that holds one. If it is neither, no
    /// reload is flagged.
    /// </summary>
    void SetPendingReload() {
      CaptureEditorPaneView paneView = this.Operation.Originator as CaptureEditorPaneView;

      if (paneView == null) {
        var captureEditor = this.Operation.Originator as CaptureEditor;
        if (captureEditor != null) {
          paneView = captureEditor.CaptureEditorPaneView;
        }
      }
      if (paneView != null) {
        // The counter is incremented rather than set, so several changes in one operation each add
        // a pending reload.
        paneView.PendingReload++;
      }
    }

    readonly XmlNode mImageOverlay;
    readonly ProfileFile mProfileFile;
    readonly ProfileShapesApplicationMode mShapesMode;
    ProfileApplicationState mUndoState;
  }
}
