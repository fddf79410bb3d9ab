/*
 * Declares the editor's recording, frame, insert, view and tool commands as Command subclasses
 * that mostly return fixed titles, tooltips, shortcuts and icons. Small icons come from LoadImage
 * with an anchor type and a path. Commands that also appear on the ribbon return a BitmapSource
 * LargeImage from the path-only overload. The two Insert commands do more: they create a drop-down
 * button for toolbars and, in PostInit, fill the drop-down of that button or menu item with shape
 * commands from CaptureEditorApi, bound to Router.FirstResponder.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Media.Imaging;
using System.Drawing;
using System.IO;
using TELTATRO.CaptureEditorApi;
using TELTATRO.AppKit;
using TELTATRO.CoreKit;
using TELTATRO.ControlsKit;


namespace TELTATRO.MimicMdiEditorApi
{
    // Frame and Select
    [FileCommandGroup]
    public class FileNewRecordFullScreenCommand : Command
    {
        public override string MenuTitle
        {
            get
            {
                return "Record Full Screen";
            }
        }

        public override string ToolTipText
        {
            get
            {
                return "Record Full Screen";
            }
        }

        public override System.Drawing.Image Image
        {
            get
            {
                return LoadImage(typeof(Resources), "Mimic/FileNewRecordFullScreenCommand.Image");
            }
        }

        public override System.Windows.Forms.Keys ShortcutKeys
        {
            get
            {
                // Ctrl+Shift+F. The three record commands all use Ctrl+Shift and differ only in
                // the letter: F, A or W.
                return System.Windows.Forms.Keys.F | System.Windows.Forms.Keys.Shift | System.Windows.Forms.Keys.Control;
            }
        }
    }

    [FileCommandGroup]
    public class FileNewRecordApplicationCommand : Command
    {
        public override string MenuTitle
        {
            get
            {
                return "Record Application";
            }
        }

        public override string ToolTipText
        {
            get
            {
                return "Record Application";
            }
        }

        public override System.Drawing.Image Image
        {
            get
            {
                return LoadImage(typeof(Resources), "Mimic/FileNewRecordApplicationCommand.Image");
            }
        }

        public override System.Windows.Forms.Keys ShortcutKeys
        {
            get
            {
                return System.Windows.Forms.Keys.A | System.Windows.Forms.Keys.Shift | System.Windows.Forms.Keys.Control;
            }
        }
    }

    [FileCommandGroup]
    public class FileNewRecordWindowCommand : Command
    {
        public override string MenuTitle
        {
            get
            {
                return "Record Window";
            }
        }

        public override string ToolTipText
        {
            get
            {
                return "Record Window";
            }
        }

        public override System.Drawing.Image Image
        {
            get
            {
                return LoadImage(typeof(Resources), "Mimic/FileNewRecordWindowCommand.Image");
            }
        }

        public override System.Windows.Forms.Keys ShortcutKeys
        {
            get
            {
                return System.Windows.Forms.Keys.W | System.Windows.Forms.Keys.Shift | System.Windows.Forms.Keys.Control;
            }
        }
    }

    /// <summary>
    /// Has no Image override, so the base Command's image applies.
    /// </summary>
    [FileCommandGroup]
    public class FileNewMovieFromFileCommand : Command
    {
        public override string MenuTitle
        {
            get
            {
                return "Create from File...";
            }
        }

        public override string ToolTipText
        {
            get
            {
                return "Create a new movie from an image file";
            }
        }
    }

    [FileCommandGroup]
    public class FileDeleteLibraryCommand : Command
    {
        public override string MenuTitle
        {
            get
            {
                return "Delete Library...";
            }
        }

        public override string ToolTipText
        {
            get
            {
                return "Delete this library";
            }
        }

        public override Image Image
        {
            get
            {
                return LoadImage(typeof(Resources), "Mimic/FileDeleteLibraryCommand.Image");
            }
        }
    }

    [FileCommandGroup]
    public class ViewFramesGotoPreviousCommand : Command
    {
        public override string MenuTitle
        {
            get
            {
                return "Previous Frame";
            }
        }

        /// <summary>
        /// RibbonTitle gives a shorter label for the ribbon than MenuTitle. The same pattern recurs
        /// in the other commands here that override both.
        /// </summary>
        public override string RibbonTitle
        {
            get
            {
                return "Previous";
            }
        }

        public override string ToolTipText
        {
            get
            {
                return "Go to previous frame";
            }
        }

        public override Image Image
        {
            get
            {
                return LoadImage(typeof(Resources), "Mimic\\ViewFramesGotoPreviousCommand.Image");
            }
        }

        /// <summary>
        /// The ribbon-size icon is a WPF BitmapSource loaded by path alone. Image, by contrast, is
        /// a System.Drawing image looked up relative to the Resources type.
        /// </summary>
        public override System.Windows.Media.Imaging.BitmapSource LargeImage
        {
            get
            {
                return LoadImage("Mimic/ViewFramesGotoPreviousCommand.LargeImage.png");
            }
        }
    }

    // Movie and Project Settings
    [ProjectCommandGroup]
    public class MovieEditSkinCommand : Command
    {
        public override string MenuTitle
        {
            get
            {
                return "Edit Skin...";
            }
        }

        public override string ToolTipText
        {
            get
            {
                return "Edit the skin";
            }
        }
    }

    // Frame and Select
    [FileCommandGroup]
    public class EditAddMasterFrameCommand : Command
    {
        public override string MenuTitle
        {
            get
            {
                return "Add Frame to Master Frames";
            }
        }

        public override string RibbonTitle
        {
            get
            {
                return "Add to Master Frames";
            }
        }

        public override string ToolTipText
        {
            get
            {
                return "Add this frame as a Master Frame to the current movie";
            }
        }

        public override System.Drawing.Image Image
        {
            get
            {
                // base.LoadImage resolves to the same inherited loader that the other commands
                // call without the base prefix.
                return base.LoadImage(typeof(Resources), "Mimic/EditAddMasterFrameCommand.Image");
            }
        }

        public override System.Windows.Media.Imaging.BitmapSource LargeImage
        {
            get
            {
                return base.LoadImage("Mimic/EditAddMasterFrameCommand.LargeImage.png");
            }
        }
    }

    // Move Frame
    [FileCommandGroup]
    public class EditFrameMoveDownCommand : Command
    {
        public override string MenuTitle
        {
            get
            {
                return "Move Frame Down";
            }
        }

        public override string ToolTipText
        {
            get
            {
                return "Move selected frame down";
            }
        }

        public override System.Drawing.Image Image
        {
            get
            {
                return LoadImage(typeof(Resources), "Mimic\\EditFrameMoveDownCommand.Image");
            }
        }
    }

    [FileCommandGroup]
    public class EditFrameCopyBackgroundCommand : Command
    {
        public override string MenuTitle
        {
            get
            {
                return "Copy Frame Background";
            }
        }

        public override string RibbonTitle
        {
            get
            {
                return "Copy Background";
            }
        }

        public override string ToolTipText
        {
            get
            {
                return "Copy background of selected frame";
            }
        }

        public override System.Drawing.Image Image
        {
            get
            {
                return LoadImage(typeof(Resources), "Mimic\\EditFrameCopyBackgroundCommand.Image");
            }
        }
    }

    [EditCommandGroup]
    public class EditFrameClearMastersCommand : Command
    {
        public override string MenuTitle
        {
            get
            {
                return "Remove Master Frames";
            }
        }

        public override string ToolTipText
        {
            get
            {
                return "Remove master frames from this frame";
            }
        }
    }

    [EditCommandGroup]
    public class EditFramePickMastersCommand : Command
    {
        public override string MenuTitle
        {
            get
            {
                return "Pick Master Frames";
            }
        }

        public override string ToolTipText
        {
            get
            {
                return "Pick top and bottom master frames for this frame";
            }
        }
    }

    [EditCommandGroup]
    public class EditFrameMoveUpInNewMovieCommand : Command
    {
        public override string MenuTitle
        {
            get
            {
                return "Move Frame Up";
            }
        }

        public override string ToolTipText
        {
            get
            {
                return "Move selected frame up";
            }
        }

        /// <summary>
        /// Uses the resource named for EditFrameMoveUpCommand, so this variant carries that icon.
        /// </summary>
        public override System.Drawing.Image Image
        {
            get
            {
                return LoadImage(typeof(Resources), "Mimic\\EditFrameMoveUpCommand.Image");
            }
        }
    }

    [EditCommandGroup]
    public class EditFrameMoveDownInOldMovieCommand : Command
    {
        public override string MenuTitle
        {
            get
            {
                return "Move Frame Down";
            }
        }

        public override string ToolTipText
        {
            get
            {
                return "Move selected frame down";
            }
        }

        /// <summary>
        /// Uses the same icon resource as EditFrameMoveDownCommand above. The two classes differ in
        /// command group and type, not in text or image.
        /// </summary>
        public override System.Drawing.Image Image
        {
            get
            {
                return LoadImage(typeof(Resources), "Mimic\\EditFrameMoveDownCommand.Image");
            }
        }
    }

    /// <summary>
    /// Overrides no ToolTipText, unlike its neighbours, so the base value applies.
    /// </summary>
    [EditCommandGroup]
    public class EditSyncWithOldMovieCommand : Command
    {
        public override string MenuTitle
        {
            get
            {
                return "Apply properties and shapes to whole movie";
            }
        }

        public override System.Drawing.Image Image
        {
            get
            {
                return LoadImage(typeof(Resources), "Mimic\\EditSyncWithOldMovieCommand.Image");
            }
        }
    }

    // Insert
    [FileCommandGroup]
    public class EditFrameInsertFromPowerPointCommand : Command
    {
        public override string MenuTitle
        {
            get
            {
                return "PowerPoint Slide(s)...";
            }
        }

        public override string RibbonTitle
        {
            get
            {
                return "PowerPoint";
            }
        }

        public override string ToolTipText
        {
            get
            {
                return "Insert PowerPoint slides after the selected frame.";
            }
        }

        public override Image Image
        {
            get
            {
                return LoadImage(typeof(Resources), "Mimic\\EditFrameInsertFromPowerPointCommand.Image");
            }
        }

        public override System.Windows.Media.Imaging.BitmapSource LargeImage
        {
            get
            {
                return LoadImage("Mimic/EditFrameInsertFromPowerPointCommand.LargeImage.png");
            }
        }
    }

    [EditCommandGroup]
    public class EditNewSoundObjectCommand : Command
    {
        public override string MenuTitle
        {
            get
            {
                return "Sound";
            }
        }

        public override string ToolTipText
        {
            get
            {
                return "Add a sound object to the current frame";
            }
        }

        public override string RibbonTitle
        {
            get
            {
                return "Insert Sound";
            }
        }

        public override System.Drawing.Image Image
        {
            get
            {
                return LoadImage(typeof(Resources), "Mimic/EditNewSoundObjectCommand.Image");
            }
        }

        public override System.Windows.Media.Imaging.BitmapSource LargeImage
        {
            get
            {
                return LoadImage("Mimic/EditNewSoundObjectCommand.LargeImage.png");
            }
        }
    }

    [EditCommandGroup]
    public class InsertNewActionShapeCommand : Command
    {
        public override string MenuTitle
        {
            get
            {
                return "Action Shape";
            }
        }

        public override string ToolTipText
        {
            get
            {
                return "Action Shape";
            }
        }

        public override Image Image
        {
            get
            {
                // Borrows the CaptureEditorApi button icon, which matches the default command that
                // PostInit assigns to the drop-down button.
                return LoadImage(typeof(TELTATRO.CaptureEditorApi.Resources), "CaptureEditor/EditNewButtonCommand.Image");
            }
        }

        /// <summary>
        /// Replaces the default toolbar item with a drop-down button. PostInit checks for this type
        /// to find the drop-down it fills.
        /// </summary>
        protected override ToolStripItem CreateToolStripItem(ToolStrip menu)
        {
            return new SelectCommandToolStripDropDownButton();
        }

        /// <summary>
        /// Fills a drop-down for two placements: a toolbar drop-down button or a menu item. Two
        /// independent type checks choose the drop-down, and an item of neither type leaves menu
        /// null and gets no children. The list holds three shape commands, a separator, then four
        /// input-box related commands, in that order.
        /// </summary>
        public override void PostInit(ToolStripItem item)
        {
            base.PostInit(item);

            // Read once, so every child added below is bound to the same responder.
            IResponder responder = Router.FirstResponder;
            ToolStripDropDown menu = null;

            if (item is SelectCommandToolStripDropDownButton)
            {
                SelectCommandToolStripDropDownButton button = item as SelectCommandToolStripDropDownButton;
                menu = button.DropDown;
                // Gives the button EditNewButtonCommand as its own command, in addition to its
                // drop-down list.
                button.Command = new EditNewButtonCommand();
            }
            if (item is ToolStripMenuItem)
            {
                ToolStripMenuItem tsMenu = item as ToolStripMenuItem;

                menu = tsMenu.DropDown;
            }

            // Skips item types that have no drop-down, so AddTo is never called with a null menu.
            if (null != menu)
            {
                new TELTATRO.CaptureEditorApi.EditNewButtonCommand().AddTo(responder, menu);
                new TELTATRO.CaptureEditorApi.EditNewRolloverCaptionCommand().AddTo(responder, menu);
                new TELTATRO.CaptureEditorApi.EditNewTypingBoxCommand().AddTo(responder, menu);
                Command.AddSeparatorTo(menu);
                new TELTATRO.CaptureEditorApi.EditNewInputBoxCommand().AddTo(responder, menu);
                new TELTATRO.CaptureEditorApi.EditNewInputSuccessCaptionCommand().AddTo(responder, menu);
                new TELTATRO.CaptureEditorApi.EditNewInputFailureCaptionCommand().AddTo(responder, menu);
                new TELTATRO.CaptureEditorApi.EditNewInputHintCaptionCommand().AddTo(responder, menu);
            }

        }
    }

    [EditCommandGroup]
    public class InsertNewBasicCommand : Command
    {
        public override string MenuTitle
        {
            get
            {
                return "Object";
            }
        }

        public override string ToolTipText
        {
            get
            {
                return "Object";
            }
        }

        public override Image Image
        {
            get
            {
                return LoadImage(typeof(TELTATRO.CaptureEditorApi.Resources), "CaptureEditor/EditNewRectangleCommand.Image");
            }
        }

        protected override ToolStripItem CreateToolStripItem(ToolStrip menu)
        {
            return new SelectCommandToolStripDropDownButton();
        }

        /// <summary>
        /// Same structure as InsertNewActionShapeCommand.PostInit. Here EditNewRectangleCommand is
        /// the button's command, and the list holds basic shapes followed by the cursor command.
        /// </summary>
        public override void PostInit(ToolStripItem item)
        {
            base.PostInit(item);

            IResponder responder = Router.FirstResponder;
            ToolStripDropDown menu = null;

            if (item is SelectCommandToolStripDropDownButton)
            {
                SelectCommandToolStripDropDownButton button = item as SelectCommandToolStripDropDownButton;
                menu = button.DropDown;
                button.Command = new EditNewRectangleCommand();
            }
            if (item is ToolStripMenuItem)
            {
                ToolStripMenuItem tsMenu = item as ToolStripMenuItem;

                menu = tsMenu.DropDown;
            }

            if (null != menu)
            {
                new TELTATRO.CaptureEditorApi.EditNewRectangleCommand().AddTo(responder, menu);
                new TELTATRO.CaptureEditorApi.EditNewOvalCommand().AddTo(responder, menu);
                new TELTATRO.CaptureEditorApi.EditNewPolygonCommand().AddTo(responder, menu);
                new TELTATRO.CaptureEditorApi.EditNewPolylineCommand().AddTo(responder, menu);
                // Only the Mimic brand gets the five extra line variants. Under Mimic the list
                // holds 4 + 5 = 9 shape commands, a separator and the cursor; under any other
                // brand it holds 4 shapes, the separator and the cursor.
                if (Branding.Name == Brand.Mimic)
                {
                    new TELTATRO.CaptureEditorApi.EditNewPolylineCurvedCommand().AddTo(responder, menu);
                    new TELTATRO.CaptureEditorApi.EditNewPolylineRightAngleCommand().AddTo(responder, menu);
                    new TELTATRO.CaptureEditorApi.EditNewPolylineWithSymbolsCommand().AddTo(responder, menu);
                    new TELTATRO.CaptureEditorApi.EditNewPolylineWithDashPatternCommand().AddTo(responder, menu);
                    new TELTATRO.CaptureEditorApi.EditNewLineCommand().AddTo(responder, menu);
                }
                Command.AddSeparatorTo(menu);
                new TELTATRO.CaptureEditorApi.EditNewCursorCommand().AddTo(responder, menu);
            }
        }
    }

    // View
    [ViewCommandGroup]
    public class ViewOpenFramesToolStripCommand : ViewOpenToolStripCommand
    {
        /// <summary>
        /// Passes MimicFrames to the base, the same string that MimicFramesCustomToolStrip assigns
        /// to its Name.
        /// </summary>
        public ViewOpenFramesToolStripCommand()
            : base("MimicFrames")
        {
        }

        /// <summary>
        /// Lets a caller pass a different name to the base.
        /// </summary>
        public ViewOpenFramesToolStripCommand(string name)
            : base(name)
        {
        }

        public override string MenuTitle
        {
            get
            {
                return "Shape Frames Toolbar";
            }
        }

        public override string ToolTipText
        {
            get
            {
                return "Open the Frames Toolbar";
            }
        }

        public override Image Image
        {
            get
            {
                // Anchored on the XmlTextApi Resources type rather than the Mimic Resources type
                // used elsewhere in this file.
                return LoadImage(typeof(TELTATRO.XmlTextApi.Resources), "Mimic/ViewOpenFramesToolStripCommand.Image");
            }
        }
    }

    // Tools
    [ToolsCommandGroup]
    public class RecordPauseCommand : Command
    {
        public override string MenuTitle
        {
            get
            {
                return "Pause";
            }
        }

        /// <summary>
        /// The Checked variants supply the text for the checked state. The same command therefore
        /// reads Pause or Resume, and Pause recording or Resume recording.
        /// </summary>
        public override string CheckedMenuTitle
        {
            get
            {
                return "Resume";
            }
        }

        public override string ToolTipText
        {
            get
            {
                return "Pause recording";
            }
        }

        public override string CheckedToolTipText
        {
            get
            {
                return "Resume recording";
            }
        }
        public override Image Image
        {
            get
            {
                return LoadImage(typeof(Resources), "Mimic\\RecordPauseCommand.Image");
            }
        }
    }
}
