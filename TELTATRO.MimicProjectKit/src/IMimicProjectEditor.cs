/*
 * Contract for a project editor, which exposes only an integer Modified value.
 */
using System.Windows.Forms;
using TELTATRO.CoreKit;
using TELTATRO.AppKit;

namespace TELTATRO.MimicProjectKit {
	public interface IMimicProjectEditor {
		int Modified{ get; set; }
		
	}
}
