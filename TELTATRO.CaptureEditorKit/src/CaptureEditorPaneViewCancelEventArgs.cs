namespace TELTATRO.CaptureEditorKit {
  using System;
  using System.ComponentModel;
  using TELTATRO.AppKit;
  using TELTATRO.MoviePlayerKit;

  /// <summary>
  /// Extended <c>CancelEventArgs</c> class with slot for shape node.
  /// </summary>
  /// <remarks>
  /// <para>These arguments are used in context notifications from the Single View.
  /// The optional Node slot is for the CaptureEditorShape derived object associated
  /// with the context originator.</para>
  /// </remarks>
  public class CaptureEditorPaneViewCancelEventArgs : CancelEventArgs {
    /// <summary>
    /// This is optional and stays null unless a caller assigns a shape tied to the context
    /// originator.
    /// </summary>
    public Shape Node {
      get { return mNode; }
      set { mNode = value; }
    }

    /// <summary>
    /// The Node property is not set here; callers assign it after construction.
    /// </summary>
    public CaptureEditorPaneViewCancelEventArgs() {
    }

    Shape mNode;
  }
}
