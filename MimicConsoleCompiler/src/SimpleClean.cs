using System;

namespace Console.MimicConsoleCompiler
{
	class SimpleClean
	{
		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static Int32 Main( string[] args )
		{
			// The process exit code is whatever Run returns.
			MimicCompilerConsoleApplication application = new MimicCompilerConsoleApplication();
			return application.Run( args );
		}
	}
}
