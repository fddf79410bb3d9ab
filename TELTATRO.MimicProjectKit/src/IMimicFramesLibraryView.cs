/*
 * Contract for a frame library view: whether it is read-only, and adding a frame to the library
 * from an XML string.
 */
using System;
using System.Windows.Forms;
using TELTATRO.CoreKit;

namespace TELTATRO.MimicProjectKit {
	public interface IMimicFramesLibraryView {
		bool ReadOnly { get; }
		void AddToLibrary( String xml );
	}
}
