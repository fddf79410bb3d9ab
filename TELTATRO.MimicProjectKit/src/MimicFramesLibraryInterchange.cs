/*
 * Keeps the current movie editor and the current frame library view in static fields that any
 * caller can read or replace. It also locates frame library files. User libraries are in a folder
 * under the user documents path and factory libraries under an applanguage: URL, and both are
 * listed by the *.miflib pattern. The last-library helpers read the recent-files list from the
 * registry and use its final entry if that file exists; otherwise they fall back to the default
 * user library.
 */
using System.ComponentModel;
using System.Xml;
using System.Windows.Forms;
using TELTATRO.CoreKit;
using TELTATRO.PictureKit;
using TELTATRO.XmlKit;
using TELTATRO.MoviePlayerKit;
using TELTATRO.XmlStylesKit;
using TELTATRO.XmlConditionsKit;
using TELTATRO.AppKit;

namespace TELTATRO.MimicProjectKit {
	public static class MimicFramesLibraryInterchange {
		private static IMimicFramesLibraryView mCurrentFramesLibraryView;
		private static IMimicMovieEditor mCurrentEditor;
		public static IMimicMovieEditor CurrentEditor { get { return mCurrentEditor; } set { mCurrentEditor = value; } }
		public static IMimicFramesLibraryView CurrentFramesLibraryView { get { return mCurrentFramesLibraryView; } set { mCurrentFramesLibraryView = value; } }

		public static IUrl LibrariesFolder{ get {
			IUrl url = new Url( Url.UserDocumentsPath );
			return url.AddFolder( "My Mimic Frame Libraries" );
		} }
		public static IUrl FactoryFolder{ get {
			return new Url( @"applanguage:FrameLibraries" );
		} }

		public static IUrl GetUserLibrary(){
			return LibrariesFolder.AddFile( "MyFrames.miflib" );
		}
		public static UrlList GetUserLibraries(){
			return TELTATRO.CoreKit.FileSystem.Shared.CollectFiles( LibrariesFolder, "*.miflib", FileTreeOperation.DocumentsOnly );
		}
		public static UrlList GetFactoryLibraries(){
			return TELTATRO.CoreKit.FileSystem.Shared.CollectFiles( FactoryFolder, "*.miflib", FileTreeOperation.DocumentsOnly );
		}

		/// <summary>
		/// Opens the most recent library in the root editor, writing an empty library file first
		/// when the chosen file is missing.
		/// </summary>
		public static void OpenLastLibrary( TELTATRO.AppKit.Editor refe ){
			using ( Registry registry = new Registry( Registry.Shared, "LibraryViewer/RecentFiles" ) ) {
				StringList fileStrings = registry.GetStringList();
				UrlList fileList = new UrlList( fileStrings );

				IUrl file = GetUserLibrary();
				// The last entry of the recent list is treated as the newest. If that entry is
				// missing on disk, the default MyFrames.miflib is used instead.
				if ( fileList.Count > 0 && fileList[fileList.Count - 1].DoesFileExist() ) {
					file = fileList[fileList.Count - 1];
				}
				// This is reached when even the default library is absent. A MimicMovie document
				// with a Frames child is saved, so the editor always has a file to open.
				if ( !file.DoesFileExist() ){
					XmlDocument projectFile = new XmlDocument();
					projectFile.InnerXml = "<MimicMovie/>";
					projectFile.DocumentElement.AquireChild( "Frames" );
					TELTATRO.XmlKit.XmlDocumentWrapper.Save( projectFile, file );
				}
				refe.RootEditor.OpenContainedEditor( file );
			}
		}
		/// <summary>
		/// Makes the same choice as OpenLastLibrary but writes nothing, so the returned default URL
		/// may name a file that does not exist yet.
		/// </summary>
		public static IUrl GetLastLibrary(){
			using ( Registry registry = new Registry( Registry.Shared, "LibraryViewer/RecentFiles" ) ) {
				StringList fileStrings = registry.GetStringList();
				UrlList fileList = new UrlList( fileStrings );

				IUrl file = GetUserLibrary();
				if ( fileList.Count > 0 && fileList[fileList.Count - 1].DoesFileExist() ) {
					file = fileList[fileList.Count - 1];
				}
				if ( !file.DoesFileExist() ){
					return GetUserLibrary();
				}
				return file;
			}
		}
	}
	
}
