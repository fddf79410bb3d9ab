using System;
using TELTATRO.MimicMdiEditorKit;
using Application = TELTATRO.AppKit.Application;

namespace Mimic
{
	// Mimic's start: its main window opens the files named on the command line (collections,
	// movies, palettes, libraries ...), or hands them to the Mimic already running.
	static class Program
	{
		[STAThread]
		static void Main()
		{
			System.Windows.Forms.Application.EnableVisualStyles();
			Application.Shared.RunEditor(new MimicMdiEditor());
		}
	}
}
