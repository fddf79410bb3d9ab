/*
 * Contract for a movie timeline: the movie it shows, opening a movie, and setting its XML node
 * selection.
 */
using System.Windows.Forms;
using TELTATRO.CoreKit;
using TELTATRO.AppKit;
using TELTATRO.XmlKit;


namespace TELTATRO.MimicProjectKit {
	public interface IMimicTimeLine{
		MimicMovieFile Movie{ get; }
		void SetSelection( CustomXmlNodeList xsel );
		void Open( MimicMovieFile doc );
	}
}
