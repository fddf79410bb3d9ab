/*
 * Empty class with only a public parameterless constructor and no members.
 */
using TELTATRO.CoreKit;

namespace TELTATRO.MimicProjectKit {
	public class Resources {
		public Resources() {
		}
	}
}
