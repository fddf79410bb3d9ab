/*
 * Declares project-level commands, each returning fixed titles, tooltips and icons: new movie,
 * clean output, build and view of the primary or a given target, a five-frame quick preview and a
 * project import. The ThisTarget commands store a constructor argument in DefaultArgument and use
 * Caption as their ribbon label, so several instances of one class can differ only by argument and
 * caption. MenuCollectionCommand places the primary build, clean and related commands into the
 * Collection menu.
 */
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using TELTATRO.AppKit;
using TELTATRO.CaptureEditorApi;
using TELTATRO.ControlsKit;
using TELTATRO.RibbonKit;
using TELTATRO.CoreKit;

namespace TELTATRO.MimicMdiEditorApi
{
	// File Commands
    [ProjectCommandGroup]
    public class ProjectNewMovieCommand : Command
    {
        public override string MenuTitle
        {
            get
            {
                return "Create Blank Movie...";
            }
        }

        public override string ToolTipText
        {
            get
            {
                return "Create a new movie from a template";
            }
        }

        public override Image Image
        {
            get
            {
                return LoadImage(typeof(Resources), "Mimic\\ProjectNewMovieCommand.Image");
            }
        }
    }

    [ProjectCommandGroup]
    public class ProjectCleanCommand : Command
    {
        public override string MenuTitle
        {
            get
            {
                return "Clean Output";
            }
        }

        public override string ToolTipText
        {
            get
            {
                return "Delete all generated output files";
            }
        }

        public override Image Image
        {
            get
            {
                return LoadImage(typeof(Resources), "Mimic\\ProjectCleanCommand.Image");
            }
        }
    }

    [ProjectCommandGroup]
    public class ProjectBuildPrimaryTargetCommand : Command
    {
        public override System.Drawing.Image Image
        {
            get
            {
                return LoadImage(typeof(Resources), "Mimic\\ProjectBuildPrimaryTargetCommand.Image");
            }
        }

        public override System.Windows.Media.Imaging.BitmapSource LargeImage
        {
            get
            {
                return LoadImage("Mimic\\MovieBuildPrimaryTargetCommand.LargeImage.png");
            }
        }

        public override string MenuTitle
        {
            get
            {
                return "Build";
            }
        }

        public override string ToolTipText
        {
            get
            {
                return "Build the Movie Collection";
            }
        }

        public override void PostInit(ToolStripItem item)
        {
            base.PostInit(item);
        }
    }

    [ProjectCommandGroup]
    public class ProjectBuildThisTargetCommand : Command
    {
        public override System.Drawing.Image Image
        {
            get
            {
                // Uses the same icon resource as ProjectBuildPrimaryTargetCommand.
                return LoadImage(typeof(Resources), "Mimic\\ProjectBuildPrimaryTargetCommand.Image");
            }
        }

        /// <summary>
        /// The ribbon label is whatever Caption holds, while the menu title is always Build.
        /// </summary>
        public override string RibbonTitle
        {
            get
            {
                return Caption;
            }
        }

        public override string MenuTitle
        {
            get
            {
                return "Build";
            }
        }

        public override string ToolTipText
        {
            get
            {
                return "Build the Movie Collection as the target type";
            }
        }

        public ProjectBuildThisTargetCommand()
        {

        }
        /// <summary>
        /// Stores arg as DefaultArgument; the parameterless constructor leaves it at the base
        /// default.
        /// </summary>
        public ProjectBuildThisTargetCommand(object arg)
        {
            DefaultArgument = arg;
        }
    }

    [ProjectCommandGroup]
    public class ProjectViewThisTargetCommand : Command
    {
        public override string MenuTitle
        {
            get
            {
                return "View";
            }
        }

        public override string RibbonTitle
        {
            get
            {
                // As with the build variant, the ribbon label comes from Caption and the menu
                // title stays View.
                return Caption;
            }
        }

        public override string ToolTipText
        {
            get
            {
                return "View the Generated Movie Collection as the target type";
            }
        }

        public override Image Image
        {
            get
            {
                // Uses the icon resource named for the primary view command.
                return LoadImage(typeof(Resources), "Mimic\\ProjectViewPrimaryTargetCommand.Image");
            }
        }

        public ProjectViewThisTargetCommand()
        {

        }
        public ProjectViewThisTargetCommand(object arg)
        {
            // Stores arg as DefaultArgument, mirroring ProjectBuildThisTargetCommand.
            DefaultArgument = arg;
        }
    }

    [ProjectCommandGroupAttribute]
    public class FileQuickPreviewMovieThisFrameAndFiveMoreCommand : Command
    {
        public override System.Drawing.Image Image
        {
            get
            {
                return LoadImage(typeof(Resources), "Mimic\\FileQuickPreviewMovieThisFrameAndFiveMoreCommand.Image");
            }
        }

        public override string MenuTitle
        {
            get
            {
                return "Next 5 Frames";
            }
        }

        public override string ToolTipText
        {
            get
            {
                return "Preview the next five frames";
            }
        }

        public override void PostInit(ToolStripItem item)
        {
            base.PostInit(item);
        }
    }
    [FileCommandGroup]
    public class FileImportProjectCommand : Command
    {
        public override string MenuTitle
        {
            get
            {
                return "Import RoboHelp Project...";
            }
        }

        public override string ToolTipText
        {
            get
            {
                return "Starts the Import Project Wizard";
            }
        }
    }
}
