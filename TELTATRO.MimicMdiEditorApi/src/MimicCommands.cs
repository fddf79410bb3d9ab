/*
 * Declares command classes for the top-level Collection menu and the view windows, each supplying
 * fixed titles, tooltips, icons and shortcut keys through overridden properties of Command. Most
 * classes only return constants. MenuCollectionCommand also builds a submenu: when its item is a
 * menu item, PostInit fills that item's drop-down with project commands bound to
 * Router.FirstResponder. The group attribute on each class places it in a command group. Icons
 * come from LoadImage, given an anchor type and a resource path.
 */
using System.Drawing;
using TELTATRO.AppKit;
using TELTATRO.CaptureEditorApi;
using TELTATRO.CoreKit;
using System.Windows.Forms;

namespace TELTATRO.MimicMdiEditorApi
{
    #region Menu Commands

    // Root Menu

    [MenuCommandGroup]
    public class MenuImportProjectCommand : Command
    {
        public override string MenuTitle
        {
            get
            {
                return "Import Project";
            }
        }

        public MenuImportProjectCommand()
        {

        }
        /// <summary>
        /// Lets the caller set Caption; MenuTitle stays fixed as Import Project whatever caption is
        /// passed.
        /// </summary>
        public MenuImportProjectCommand(string caption)
        {
            Caption = caption;
        }
    }

    [FileCommandGroupAttribute]
    public class MenuCollectionCommand : Command
    {
        public override string MenuTitle
        {
            get
            {
                return "Collection";
            }
        }

        public override string ToolTipText
        {
            get
            {
                return "Collection Options";
            }
        }

        /// <summary>
        /// Fills the Collection submenu only when initialized on a menu item; any other item type
        /// gets just the base setup. Children appear in call order, so this sequence is the
        /// on-screen order: the three primary-target commands, new project, then import movie,
        /// clean and open output folder, then properties, with separators between the groups.
        /// </summary>
        public override void PostInit(ToolStripItem item)
        {
            base.PostInit(item);
            if (item is ToolStripMenuItem)
            {
                // Clears the icon on the menu entry, so it shows no image even though the Image
                // property below still returns one.
                item.Image = null;
                ToolStripMenuItem tsMenu = item as ToolStripMenuItem;
                // Each child receives Router.FirstResponder as read at the moment PostInit runs.
                new ProjectBuildPrimaryTargetCommand().AddTo(Router.FirstResponder, tsMenu);
                new ProjectViewPrimaryTargetCommand().AddTo(Router.FirstResponder, tsMenu);
                new ProjectPublishPrimaryTargetCommand().AddTo(Router.FirstResponder, tsMenu);
                Command.AddSeparatorTo(tsMenu);
                new FileNewProjectCommand().AddTo(Router.FirstResponder, tsMenu);
                Command.AddSeparatorTo(tsMenu); 
                new ProjectImportMovieCommand().AddTo(Router.FirstResponder, tsMenu);
                new ProjectCleanCommand().AddTo(Router.FirstResponder, tsMenu);
                new ProjectOpenOutputFolderCommand().AddTo(Router.FirstResponder, tsMenu);
                Command.AddSeparatorTo(tsMenu);
                new ProjectPropertiesCommand().AddTo(Router.FirstResponder, tsMenu);
            }
        }

        public override System.Drawing.Image Image
        {
            get
            {
                return LoadImage(typeof(Resources), "Mimic/MenuCollectionCommand.Image");
            }
        }
    }

    // Project Views
    [ViewCommandGroupAttribute]
    public class ViewOpenProjectExplorerCommand : Command
    {
        public override System.Drawing.Image Image
        {
            get
            {
                return LoadImage(typeof(Resources), "Mimic\\ViewOpenProjectExplorerCommand.Image");
            }
        }

        public override string MenuTitle
        {
            get
            {
                return "Collection Movies";
            }
        }

        /// <summary>
        /// Ctrl+W. The record-window command in MimicEditorCommands uses Ctrl+Shift+W, so the two
        /// combinations differ only by Shift.
        /// </summary>
        public override System.Windows.Forms.Keys ShortcutKeys
        {
            get
            {
                return System.Windows.Forms.Keys.W | System.Windows.Forms.Keys.Control;
            }
        }

        public override string ToolTipText
        {
            get
            {
                return "Open the Collection Movies window";
            }
        }
    }

    // Project Views
    [ViewCommandGroupAttribute]
    public class ViewOpenMovieExplorerCommand : Command
    {
        public override System.Drawing.Image Image
        {
            get
            {
                return LoadImage(typeof(Resources), "Mimic\\ViewOpenMovieExplorerCommand.Image");
            }
        }

        public override string MenuTitle
        {
            get
            {
                return "Frames";
            }
        }

        public override System.Windows.Forms.Keys ShortcutKeys
        {
            get
            {
                return System.Windows.Forms.Keys.J | System.Windows.Forms.Keys.Control;
            }
        }

        public override string ToolTipText
        {
            get
            {
                return "Open the Frames Explorer window";
            }
        }
    }

    // Project Views
    [ViewCommandGroupAttribute]
    public class ViewOpenTimeLineCommand : Command
    {
        public override System.Drawing.Image Image
        {
            get
            {
                return LoadImage(typeof(Resources), "Mimic\\ViewOpenTimeLineCommand.Image");
            }
        }

        public override string MenuTitle
        {
            get
            {
                return "Timeline";
            }
        }

        public override System.Windows.Forms.Keys ShortcutKeys
        {
            get
            {
                return System.Windows.Forms.Keys.T | System.Windows.Forms.Keys.Control;
            }
        }

        public override string ToolTipText
        {
            get
            {
                return "Open the Timeline window";
            }
        }
    }

    [ViewCommandGroupAttribute]
    public class ViewTimeLineScaleIncreaseCommand : Command
    {
        public override string ToolTipText
        {
            get
            {
                return "Increase Timeline Scale";
            }
        }

        public override string MenuTitle
        {
            get
            {
                return "Increase Timeline Scale";
            }
        }

        public override System.Drawing.Image Image
        {
            get
            {
                // Anchored on TELTATRO.AppKit.Editor rather than on the Mimic Resources type that
                // the other commands in this file use.
                return LoadImage(typeof(TELTATRO.AppKit.Editor), "ViewScaleIncreaseCommand.Image");
            }
        }

        public override System.Windows.Forms.Keys ShortcutKeys
        {
            get
            {
                // Keys is a flags enum, so OR-ing Oemplus with Control yields Ctrl plus the
                // plus/equals key on the main keyboard.
                return System.Windows.Forms.Keys.Oemplus | System.Windows.Forms.Keys.Control;
            }
        }
    }

    #endregion
}
