/*
 * Reuses the print page-setup command under export menu and tooltip text. The class is marked
 * obsolete, so any use of it raises a compiler warning.
 */
namespace TELTATRO.MimicMdiEditorApi
{
    using System;
    using TELTATRO.AppKit;

    [FileCommandGroup]
    [Obsolete("Use the Movie/Project properties dialog to configure page setup.")]
    public class FileExportPageSetupCommand : FilePrintPageSetupCommand
    {
        public override string MenuTitle => "Export Page Setup...";

        public override string ToolTipText => "Set Export Layout Settings";
    }
}
