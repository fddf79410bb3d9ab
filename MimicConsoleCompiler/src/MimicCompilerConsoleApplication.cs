/*
 * Compiles a Mimic project (.miprj) or a single movie (.mimov) named on the command line. Run
 * reads the arguments, resolves the input, variables and conditions paths to absolute local files
 * and checks that they exist, then picks a compiler by extension: a TargetSetCompiler when -target
 * is given, otherwise a single-target compiler for the requested output type, which afterwards
 * logs its output folder and final link.
 */
using System;
using B3.CoreKit;
using B3.ConsoleKit;
using Trace = System.Diagnostics.Trace;

using TELTATRO.MimicProjectKit;
using TELTATRO.MimicCompilerKit;

namespace Console.MimicConsoleCompiler
{
	public class MimicCompilerConsoleApplication : ConsoleApplication
	{
		public MimicCompilerConsoleApplication()
		{
		}

		protected override Int32 Run()
		{
			string url = GetStringArgument( "file", null );
			string outputType = GetStringArgument( "output-type", null );
			string variables = GetStringArgument( "variables", null );
			string conditions = GetStringArgument( "conditions", null );
			string motw = GetStringArgument( "motw", null );
			bool lazy = GetBoolArgument("lazy", true);
			// The recompile switch overrides lazy: with neither flag, lazy is true and recompile
			// defaults to false, so lazy stays true; -recompile alone makes lazy false; -lazy
			// false alone makes recompile default to true, so lazy is false.
			lazy = !GetBoolArgument("recompile", !lazy);
			StringList targetList = GetStringListArgument( "target", null );

			// The test switch turns on verbose output and replaces the input file and output type
			// with fixed values.
			if( GetBoolArgument( "test", false ) )
			{
				Verbose = true;
				url = @"R:\B3\Source.Net\ApplicationsTestMimic\App.MimicCompilerTester\TestFolder\Basic.test\Basic.miprj";
				outputType = "flash";
				url = @"C:\Documents and Settings\jdoe.EXAMPLE\My Documents\My Mimic Movies\Test21.mimovf\Test21.mimov";
			};

			// STEP: Normalize the input file url
			// Make sure it is an absolute local file path
			Url projectUrl = new Url( url );
			// Relative paths are resolved to absolute local paths here, so the existence check and
			// the compilers below work on a full path.
			url = FileSystem.MakeAbsoluteLocalPath( projectUrl.ToFileSystemPath() );

			// STEP: Check existence of input file
			Url inputUrl = new Url( url );
			if( !FileSystem.DoesFileExist( inputUrl ) )
			{
				RaiseException( MessageStrings.Get( 2, "Input file {0} does not exist" ), inputUrl.ToFileSystemPath() );
			}
			TraceLine( MessageStrings.Get( 1, "* Input file is {0}..." ), inputUrl.ToFileSystemPath() );

			// setup variables file url
			IUrl variablesUrl = null;
			// Variables and conditions snapshots are resolved and checked only when no target list
			// is given; with -target they stay null.
			if( variables != null && targetList == null )
			{
				variables =
					FileSystem.MakeAbsoluteLocalPath( new Url( variables ).ToFileSystemPath() );
				variablesUrl = new Url( variables );
				if( !FileSystem.DoesFileExist( variablesUrl ) )
				{
					RaiseException( MessageStrings.Get( 4, "Variables file {0} does not exist" ), variablesUrl.ToFileSystemPath() );
				}
			}

			// setup conditions file url
			IUrl conditionsUrl = null;
			if( conditions != null && targetList == null )
			{
				conditions =
					FileSystem.MakeAbsoluteLocalPath( new Url( conditions ).ToFileSystemPath() );
				conditionsUrl = new Url( conditions );
				if( !FileSystem.DoesFileExist( conditionsUrl ) )
				{
					RaiseException( MessageStrings.Get( 5, "Conditions file {0} does not exist" ), conditionsUrl.ToFileSystemPath() );
				}
			}

			if( inputUrl.HasExtensionIn( "miprj" ) )
			{
				using( MimicProject project = new MimicProject() )
				{
					project.Load( inputUrl );

					// A target list compiles the listed targets through TargetSetCompiler;
					// output-type, variables, conditions, motw and lazy are not passed to it.
					if( targetList != null )
					{
						TargetSetCompiler compiler = new TargetSetCompiler( project, targetList );
						compiler.ExecContext = ExecContext;
						compiler.Compile();
					}
					else
					{
						if( motw != null )
						{
							// motw is applied only when given, parsed with a default of false.
							project.InsertMOTW = Value.GetBooleanValue( motw, false );
						}
						using( SingleTargetCompiler compiler = SingleTargetCompiler.CreateCompiler( project, outputType ) )
						{
							compiler.ExecContext = ExecContext;
							compiler.VariablesSnapshot = variablesUrl;
							compiler.ConditionTagExpressionSnapshot = conditionsUrl;
							compiler.DontCompileIfUpToDate = lazy;
							compiler.Compile();

							// Results are logged as prefixed folder: and final: lines after
							// Compile.
							string folder = string.Format( "folder:{0}", compiler.FinalFolder);
							LogLine( folder );

							string final = string.Format("final:{0}", compiler.FinalUrlForLink.ToString());
							LogLine(final);
						}
					}
				}
			}
			else if( inputUrl.HasExtensionIn( "mimov" ) )
			{
				// Movies are loaded into the shared temporary project, so no project is created or
				// disposed here.
				MimicProject project = MimicProject.SharedTemporaryProject;
				MimicMovieFile movieFile = project.AquireMovie( inputUrl );

				if( targetList != null )
				{
					TargetSetCompiler compiler = new TargetSetCompiler( project, targetList );
					compiler.ExecContext = ExecContext;
					compiler.Compile();
				}
				else
				{
					if( motw != null )
					{
						movieFile.InsertMOTW = Value.GetBooleanValue( motw, false );
					}
					using( SingleTargetCompiler compiler = SingleTargetCompiler.CreateCompiler( movieFile, outputType ) )
					{
						compiler.ExecContext = ExecContext;
						compiler.VariablesSnapshot = variablesUrl;
						compiler.ConditionTagExpressionSnapshot = conditionsUrl;
						compiler.DontCompileIfUpToDate = lazy;

                        // Up-to-date status is taken before Compile, so the closing message
                        // reflects the state before this run; it is checked only when lazy
                        // compilation is on.
                        bool wasUp2Date = compiler.DontCompileIfUpToDate && compiler.IsUpToDate();

						compiler.Compile();

						string folder = string.Format( "folder:{0}", compiler.FinalFolder);
						LogLine( folder );

						string final = string.Format("final:{0}", compiler.FinalUrlForLink.ToString());
						LogLine(final);

                        if (wasUp2Date)
                        {
                            LogLine(MessageStrings.Get( 6, "Movie is up-to-date. Compile not needed. Use -recompile flag to force a new compile." ));
                        }
					}
				}
			}
			else
			{
				// Input with neither extension is rejected.
				RaiseException( MessageStrings.Get( 3, "Unsupported file type: {0}" ), inputUrl.ToFileSystemPath() );
			}

			return 0;
		}
	}
}
