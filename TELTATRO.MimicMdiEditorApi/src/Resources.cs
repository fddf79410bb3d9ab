namespace TELTATRO.MimicMdiEditorApi
{
    /// <summary>
    /// Type used to locate the embedded image resources.
    /// </summary>
    public class Resources
    {
    }
}
