/*
 * Registers eight file extensions, each with a type name and a second name, through
 * Registry.RegisterFileExtension, in a fixed order on every call.
 */
using TELTATRO.CoreKit;

namespace TELTATRO.InstallMimicKit {
  /// <available>1.0</available>	
  ///<exclude/>
  public abstract class MimicFileExtensions {

    /// <available>1.0</available>	
    ///<exclude/>
    public static void Install() {
      // mcmv and mcmovie share one type name, so both map to the same kind of file. mcmoviesys has
      // its own type name but the same third argument.
      Registry.RegisterFileExtension( "mcmv" , "TELTATRO.MadCapMovie" , "MadCapMovie" );
      Registry.RegisterFileExtension( "mcmovie" , "TELTATRO.MadCapMovie" , "MadCapMovie" );
      Registry.RegisterFileExtension( "mcmoviesys" , "TELTATRO.MadCapMovieSystem" , "MadCapMovie" );
      Registry.RegisterFileExtension( "miprj" , "TELTATRO.Mimic.ProjectFile" , "MimicProjectFile" );
      Registry.RegisterFileExtension( "mimov" , "TELTATRO.Mimic.MovieFile" , "MimicMovieFile" );
      Registry.RegisterFileExtension( "capal" , "TELTATRO.CapturePalette" , "CapturePalette" );
      Registry.RegisterFileExtension( "mcdic" , "TELTATRO.SpellDictionary" , "SpellDictionary" );
      Registry.RegisterFileExtension( "miflib" , "TELTATRO.Mimic.FrameLibrary" , "MimicFrameLibrary" );
    }
  }
}
