namespace TELTATRO.CaptureEditorApi
{
	/// <summary>
	/// Marker type whose assembly holds the capture editor's command images, loaded with
	/// Command.LoadImage(typeof(Resources), "CaptureEditor/&lt;Command&gt;.Image").
	/// </summary>
	public class Resources
	{
	}

	/// <summary>
	/// Ids shared by the capture editor's commands; CursorDialogPage.cs names it through an alias.
	/// </summary>
	public static class SharedCommandIds
	{
	}
}
