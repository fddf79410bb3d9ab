using System;
using System.Windows.Forms;

using TELTATRO.CoreKit;
using TELTATRO.AppKit;
using TELTATRO.AppKit.DesignPatterns;

namespace TELTATRO.MimicMdiEditorApi
{
    /// <summary>
    /// Export movie to other formats
    /// </summary>
    [FileCommandGroup]
    [Obsolete("Use the PDF/XPS Mimic compilers to generate print outputs.")]
    public class FileExportMovieCommand : Command
    {
        /// <summary>
        /// User-friendly name of the menu item,
        /// button, or whatever.
        /// </summary>
        /// 
        public override string MenuTitle
        {
            // The class is marked obsolete: new print output goes through the PDF/XPS Mimic
            // compilers, and any use of this class is flagged.
            get { return @"Export"; }
        }
        /// <summary>
        /// Description of the item for contextual help.
        /// </summary>
        /// 
        public override string ToolTipText
        {
            // The tooltip text is title-cased, unlike most tooltips in these commands.
            get { return @"Export Movie to External Formats"; }
        }
    }
}
