namespace TELTATRO.XmlTextApi
{
	/// <summary>Anchors the kit's embedded images: commands load them with typeof(Resources).</summary>
	public class Resources
	{
	}
}
