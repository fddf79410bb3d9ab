/*
 * Empty class. The commands pass its type to LoadImage along with each image path.
 */
namespace TELTATRO.SoundEditorApi
{
	public class Resources
	{
		public Resources()
		{
		}
	}

}
