using System.Windows.Forms;
using TELTATRO.AppKit;

namespace TELTATRO.MimicMdiEditorApi
{
    #region class MenuFramesCommand
    /// <summary>
    /// Frame menu holding the frame related commands.
    /// </summary>
    [FileCommandGroupAttribute]
    public class MenuFramesCommand : Command
    {
        #region Event Handling and Overridden Methods
        /// <summary>
        /// Gets the text to display in a menu item
        /// </summary>
        public override string MenuTitle
        {
            get
            {
                return "Frame";
            }
        }

        /// <summary>
        /// Gets the text to display in a tip
        /// </summary>
        public override string ToolTipText
        {
            get
            {
                return "Frame options";
            }
        }
        /// <summary>
        /// Add a popup menu to the item
        /// </summary>
        /// <param name="item">The item the popup menu is added to</param>
        public override void PostInit(ToolStripItem item)
        {
            // Base initialization runs before the popup entries are added, so the item is set up
            // before it gains children.
            base.PostInit(item);

            // Only menu items get the popup. Toolbar buttons and other ToolStripItem kinds are
            // left without sub-commands. The type test also guarantees the cast below is never
            // null.
            if (item is ToolStripMenuItem)
            {
                ToolStripMenuItem menuItem = (item as ToolStripMenuItem);
                // Entries appear in the order of these calls. Each is routed to the current first
                // responder, which handles the command when chosen.
                new EditFrameCopyCommand().AddTo(Router.FirstResponder, menuItem) ;
                new EditFramePasteCommand().AddTo(Router.FirstResponder, menuItem) ;
                new EditFrameDuplicateCommand().AddTo(Router.FirstResponder, menuItem) ;
                new EditFrameRemoveCommand().AddTo(Router.FirstResponder, menuItem) ;
                // Separators split the popup into groups: clipboard and removal, library and
                // master, background copy and paste, navigation, insertion, capture and recording,
                // then properties. Moving a call across a separator moves the entry into another
                // group.
                AddSeparatorTo(menuItem) ;
                new EditAddToLibraryCommand().AddTo(Router.FirstResponder, menuItem);
                new EditAddMasterFrameCommand().AddTo(Router.FirstResponder, menuItem);
                AddSeparatorTo(menuItem) ;
                new EditFrameCopyBackgroundCommand().AddTo(Router.FirstResponder, menuItem);
                new EditFramePasteBackgroundCommand().AddTo(Router.FirstResponder, menuItem);
                AddSeparatorTo(menuItem) ;
                new ViewFramesGotoPreviousCommand().AddTo(Router.FirstResponder, menuItem);
                new ViewFramesGotoNextCommand().AddTo(Router.FirstResponder, menuItem);
                new ViewFramesGotoFirstCommand().AddTo(Router.FirstResponder, menuItem);
                new ViewFramesGotoLastCommand().AddTo(Router.FirstResponder, menuItem);
                AddSeparatorTo(menuItem) ;
                new EditFrameInsertBlankCommand().AddTo(Router.FirstResponder, menuItem) ;
                new EditFrameInsertSameBitmapCommand().AddTo(Router.FirstResponder, menuItem) ;
                new EditFrameInsertFromPowerPointCommand().AddTo(Router.FirstResponder, menuItem) ;
                AddSeparatorTo(menuItem) ;
                new EditFrameCaptureNewCommand().AddTo(Router.FirstResponder, menuItem)  ;
                new EditFrameRecordNewCommand().AddTo(Router.FirstResponder, menuItem)  ;
                AddSeparatorTo(menuItem) ;
                new EditFramePropertiesCommand().AddTo(Router.FirstResponder, menuItem) ;
            }
        }
        #endregion
    }
    #endregion
   
    #region class MenuCloseCollectionsCommand
      
    /// <summary>
    /// Close all the collections that are loaded in windows.
    /// </summary>
    [MenuCommandGroup]
    public class MenuCloseCollectionsCommand : Command
    {
        #region Event Handling and Overridden Methods
        /// <summary>
        /// Get the image to load for the small png representation
        /// </summary>
        public override System.Drawing.Image Image
        {
            get
            {
                // The small image is looked up through the Resources type with a
                // backslash-separated name. The large image uses a forward-slash path ending in
                // .png, so the two names are not interchangeable.
                return LoadImage(typeof(Resources), "Mimic\\MenuCloseCollectionsCommand.Image"); }
        }

        /// <summary>
        /// Get the image to load for the large png representation
        /// </summary>
        public override System.Windows.Media.Imaging.BitmapSource LargeImage
        {
            // Ribbon-style bars use this large BitmapSource. Menus and classic toolbars use the
            // small Image.
            get { return LoadImage("Mimic/MenuCloseCollectionsCommand.LargeImage.png"); }
        }

        /// <summary>
        /// Gets the text to display in a menu item
        /// </summary>
        public override string MenuTitle
        {
            get
            {
                // The menu title and the tip share the same text.
                return "Close Collection";
            }
        }

        /// <summary>
        /// Gets the text to display in a tip
        /// </summary>
        public override string ToolTipText
        {
            get
            {
                return "Close Collection";
            }
        }
        #endregion
    }

   #endregion
    #region class EditFrameMoveUpCommand
    /// <summary>
    /// Moves a frame up in the frame list.
    /// </summary>
    /// <remarks>
    /// The command can be shown in the menu and bars.
    /// </remarks>
    [FileCommandGroupAttribute]
    public class EditFrameMoveUpCommand : Command
    {
        #region Event Handling and Overridden Methods
        /// <summary>
        /// Gets the text to display in a menu item
        /// </summary>
        public override string MenuTitle
        {
            get
            {
                return "Move Frame Up";
            }
        }

        /// <summary>
        /// Gets the text to display in a tip
        /// </summary>
        public override string ToolTipText
        {
            get
            {
                return "Move selected frame up";
            }
        }

        /// <summary>
        /// Get the image to load when initializing the item
        /// </summary>
        public override System.Drawing.Image Image
        {
            get
            {
                // Only a small image is supplied for this command. No large image is overridden
                // here.
                return LoadImage(typeof(Resources), "Mimic\\EditFrameMoveUpCommand.Image");
            }
        }
        #endregion
    }
    #endregion
  
    #region  EditFrameEditTopMasterCommand
    /// <summary>
    /// Unlike the other commands in this file, this one overrides neither image, only its texts.
    /// </summary>
    [EditCommandGroup]
    public class EditFrameEditTopMasterCommand : Command
    {

        /// <summary>
        /// Gets the text to display in a menu item
        /// </summary>
        public override string MenuTitle
        {
            // The title names the top layer, not every master layer of the frame.
            get { return "Edit Top Layer Master Frame"; }
        }

        /// <summary>
        /// Gets the text to display in a tip
        /// </summary>
        public override string ToolTipText
        {
            get
            {
                return "Edit the top layer master frame of the current frame";
            }
        }
    }
    #endregion
}
