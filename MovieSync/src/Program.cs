using System;
using TELTATRO.AppKit;
using TELTATRO.CoreKit;
using TELTATRO.MimicMovieSyncMdiFullDependencyEditorKit;
using Application = TELTATRO.AppKit.Application;

namespace MovieSync
{
	// MovieSync's start (Mimic's Tools menu starts it as MovieSync.exe): its main window opens the
	// movies named on the command line, or hands them to the MovieSync already running.
	static class Program
	{
		[STAThread]
		static void Main()
		{
			GlobalVariables.ProgramTitle = "MovieSync";
			System.Windows.Forms.Application.EnableVisualStyles();
			Application.Shared.RunEditor(new MimicMovieSyncMdiFullDependencyEditor());
		}
	}
}
