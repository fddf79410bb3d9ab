/*
 * Declares the master-frame display flags, the normal/master frame file kind, and the contract a
 * movie editor exposes: the open movie, its selection and timeline, frame add, move and remove
 * operations, copying to a pasteboard, and command handling.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using System.Windows.Forms;
using TELTATRO.CoreKit;
using TELTATRO.AppKit;
using TELTATRO.XmlKit;
using TELTATRO.PictureKit;


namespace TELTATRO.MimicProjectKit {
	/// <summary>
	/// Bottom and Top are separate bits, so they combine; All is short.MaxValue, which sets every
	/// non-sign bit and therefore contains both Bottom and Top.
	/// </summary>
	[Flags]
	public enum MasterFrameMode : short {
		None=0,
		Bottom=1 << 0,
		Top=1 << 1,
		All=short.MaxValue,
		/// <summary>
		/// These aliases share values with the members above, so ShowAll equals All, and
		/// HideMasterFrames equals None.
		/// </summary>
		ShowAll=All, BottomMaster=Bottom, TopMaster=Top, HideMasterFrames=None
	}
	public enum MimicFrameFileType {
		Normal,
		Master,
		/// <summary>
		/// The aliases reduce to two values: Frame, Movie and NormalFrame equal Normal, while
		/// MasterFrame and MasterMovie equal Master.
		/// </summary>
		NormalFrame=Normal, MasterFrame=Master, Frame=Normal, Movie=Normal, MasterMovie=Master
	}
	public interface IMimicMovieEditor {
		int Modified{ get; set; }
		OperationManager OperationManager{ get; }
		MimicMovieFile Movie{ get; }
		IMimicTimeLine CurrentTimeLine{ get; set; }
		XmlNode SelectedNode{ get; }
		IResponder EditorView{ get; }
		void SetSelection( CustomXmlNodeList xsel );
		CustomXmlNodeList GetSelection();
		void Open( MimicMovieFile doc );
		
		void PerformCloseWithoutPrompt();

		void RunAddFrameOperation( String xml, MimicFrameFileType destination );
		
		void RunMoveFrameOperation( MimicFrameFile file, int newIndex, bool alignWithOldMovie );
		void RunFramePropertiesDialog( IList<MimicFrameFile> files, Control refw );
		void RunRemoveFramesOperation( IList<MimicFrameFile> files );
        /// <summary>
        /// The realign flag is a second form of the removal call, next to the form that takes only
        /// the file list.
        /// </summary>
        void RunRemoveFramesOperation( IList<MimicFrameFile> files, bool realign );

		void CopyFrames( IList<MimicFrameFile> frames, Pasteboard pboard );
		bool OnCommand( CommandContext cc );
		void BringEditorToFront();
	}
}
