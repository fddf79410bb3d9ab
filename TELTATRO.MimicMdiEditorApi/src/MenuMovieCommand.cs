/*
 * Builds the Movie menu by adding commands directly to a ToolStripMenuItem in PostInit, grouped by
 * separators: build, view and publish, then record, quick preview, clean and output folder, then
 * properties.
 */
using System.Windows.Forms;
using TELTATRO.AppKit;

namespace TELTATRO.MimicMdiEditorApi
{
	[FileCommandGroup]
	public class MenuMovieCommand : Command
	{
		public override string MenuTitle
		{
			get { return "Movie"; }
		}

		public override void PostInit(ToolStripItem item)
		{
			base.PostInit(item);
			// Any item other than a ToolStripMenuItem is left with no children.
			if (item is ToolStripMenuItem) 
			{
				ToolStripMenuItem tsi = item as ToolStripMenuItem;
				// Every command added below is attached to this single responder captured at
				// PostInit time.
				IResponder priority_responder = Router.FirstResponder;
				new MovieBuildPrimaryTargetCommand().AddTo(priority_responder, tsi);
				new MovieViewPrimaryTargetCommand().AddTo(priority_responder, tsi);
				new MoviePublishPrimaryTargetCommand().AddTo(priority_responder, tsi);
				AddSeparatorTo(tsi);
				new FileNewRecordMovieCommand().AddTo(priority_responder, tsi);

				AddSeparatorTo(tsi);
				// The quick-preview entry fills its own five-item list in its own PostInit.
				new FileQuickPreviewMovieSelectCommand().AddTo(priority_responder, tsi);
				AddSeparatorTo(tsi);
				new MovieCleanCommand().AddTo(priority_responder, tsi);
				new MovieOpenOutputFolderCommand().AddTo(priority_responder, tsi);
				AddSeparatorTo(tsi);
				new MoviePropertiesCommand().AddTo(priority_responder, tsi);
			}
		}
	}
}
