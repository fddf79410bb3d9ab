/*
 * Contract for a project tool: a settable name, opening a project, and reacting to file-system
 * changes made outside.
 */
using System.IO;
using System.Windows.Forms;
using TELTATRO.CoreKit;
using TELTATRO.XmlKit;


namespace TELTATRO.MimicProjectKit {
	public interface IMimicProjectTool {
		string Name { get; set; }
		
		void Open( MimicProject proj );
		
		void OnFileSystemChangedOutside( System.IO.FileSystemEventArgs e );
	}
}
