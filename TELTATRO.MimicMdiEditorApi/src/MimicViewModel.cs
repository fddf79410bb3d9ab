using System.Windows.Forms;

using TELTATRO.AppKit;
using TELTATRO.RibbonKit;

namespace TELTATRO.MimicMdiEditorApi
{
    /// <summary>
    /// Ribbon model for the editor at design-time.
    /// </summary>
    public static class MimicViewModel
    {
        #region Getting Started Control

        /// <summary>
        /// Control data for getting started with Mimic.
        /// </summary>
        /// 
        public static ControlData GettingStarted
        {
            get
            {
                // Every property here defers to CommonViewModel.GetControlData. With two type
                // arguments it takes the command type and the ribbon data type; with one, only the
                // command type; with none, only a name for a group.
                return CommonViewModel.GetControlData
                            <MiscGettingStartedCommand, ButtonData>
                                ("GettingStarted");
            }
        }

        #endregion

        #region Collection Control

        /// <summary>
        /// Control data for creating a new movie.
        /// </summary>
        /// 
        public static ControlData NewMovie
        {
            get
            {
                // The first type argument picks the command the button runs, and ButtonData makes
                // it a plain button.
                return CommonViewModel.GetControlData
                            <MenuNewMovieCommand, ButtonData>
                                ("NewMovie");
            }
        }

        /// <summary>
        /// Control data for closing the open collection.
        /// </summary>
        /// 
        public static ControlData CloseCollection
        {
            get
            {
                // The command type and the name are each given separately, so renaming the name
                // string does not change which command runs.
                return CommonViewModel.GetControlData
                            <MenuCloseCollectionsCommand, ButtonData>
                                ("CloseCollection");
            }
        }

        /// <summary>
        /// Control data for set the options of recording frames.
        /// </summary>
        /// 
        public static ControlData RecordOptions
        {
            get
            {
                // The RecordOptionsCommand type is used here, with ButtonData making it a button.
                return CommonViewModel.GetControlData
                            <RecordOptionsCommand, ButtonData>
                                ("RecordOptions");
            }
        }

        /// <summary>
        /// Control data for change the old version.
        /// </summary>
        /// 
        public static ControlData ChangeOldVersion
        {
            get
            {
                // This name matches the FileChangeOldVersionCommand that the button runs.
                return CommonViewModel.GetControlData
                            <FileChangeOldVersionCommand, ButtonData>
                                ("ChangeOldVersion");
            }
        }

        #region Collection Control - RecentCollections Group

        /// <summary>
        /// Control data for recent collections group.
        /// </summary>
        /// 
        public static ControlData RecentCollections
        {
            // This group is built from a name alone; the name contains a space, unlike the names
            // passed to the command controls.
            get { return CommonViewModel.GetControlData("Recent Collections"); }
        }

        /// <summary>
        /// Control data for managing recent collections.
        /// </summary>
        /// 
        public static ControlData ManageRecentCollections
        {
            get
            {
                // MenuItemData is used here instead of ButtonData, so this control is a menu item,
                // not a button.
                return CommonViewModel.GetControlData
                            <MenuToolsManageRecentCollectionsCommand, MenuItemData>
                                ("ManageRecentCollections");
            }
        }

        #endregion

        /// <summary>
        /// Control data that call insert sound dialog
        /// </summary>
        /// 
        public static ControlData InsertSound
        {
            get
            {
                // This sits in the Collection Control region, though the command it runs inserts a
                // sound.
                return CommonViewModel.GetControlData
                    <EditNewSoundObjectCommand, ButtonData>
                        ("InsertSound");
            }
        }
        #endregion

        #region Language Control

        /// <summary>
        /// Control data for managing language.
        /// </summary>
        /// 
        public static ControlData Language
        {
            get
            {
                // This is a group-level control, built from a name with no command type.
                return CommonViewModel.GetControlData("Language");
            }
        }

        /// <summary>
        /// Control data for managing language skins.
        /// </summary>
        /// 
        public static ControlData ManageLanguageSkins
        {
            get
            {
                // The name passed here matches the property name; the command class name differs
                // from it.
                return CommonViewModel.GetControlData
                            <ToolsManageSkinLanguagesCommand, ButtonData>
                                ("ManageLanguageSkins");
            }
        }
        #endregion


        /// <summary>
        /// Control data that displaying the customizing trajectory drawing dialog.
        /// </summary>
        /// 
        public static ControlData CustomizeTrajectoryDrawing
        {
            get
            {
                // This property lies outside every region, between Language Control and the
                // Collection group.
                return CommonViewModel.GetControlData
                    <ToolsCustomizeTrajectoryDrawingCommand, ButtonData>
                        ("CustomizeTrajectoryDrawing");
            }
        }

        #region Collection Control - Collection Group

        /// <summary>
        /// Control data for the movie collection group.
        /// </summary>
        /// 
        public static ControlData Collection
        {
            get
            {
                // This is a group-level control built from a name only.
                return CommonViewModel.GetControlData("Collection");
            }
        }

        /// <summary>
        /// New project model.
        /// </summary>
        /// 
        public static ControlData NewCollection
        {
            get
            {
                // The FileNewProjectCommand type is used, so the New Collection button runs the
                // project command.
                return CommonViewModel.GetControlData
                                <FileNewProjectCommand, ButtonData>
                                    ("NewCollection");
            }
        }

        /// <summary>
        /// Import movie model.
        /// </summary>
        /// 
        public static ControlData ImportMovie
        {
            get
            {
                // The ProjectImportMovieCommand type is used for the import button.
                return CommonViewModel.GetControlData
                                <ProjectImportMovieCommand, ButtonData>
                                    ("ImportMovie");
            }
        }

        #endregion

        #region Collection Control - Collection Output Group

        /// <summary>
        /// Control data for the collection output group.
        /// </summary>
        /// 
        public static ControlData CollectionOutput
        {
            get
            {
                // The group name contains a space, as the other group names do.
                return CommonViewModel.GetControlData("Collection Output");
            }
        }

        /// <summary>
        /// Build output collection model.
        /// </summary>
        /// 
        public static SplitButtonData BuildOutputCollection
        {
            get
            {
                // The property is declared as SplitButtonData to match the second type argument,
                // so the two must be changed together.
                return
                    CommonViewModel.GetControlData
                            <ProjectBuildPrimaryTargetCommand, SplitButtonData>
                                ("BuildOutputCollection");
            }
        }

        /// <summary>
        /// View generated collection model.
        /// </summary>
        /// 
        public static SplitButtonData ViewGeneratedCollection
        {
            get
            {
                // This is also a split button, so its declared type and its second type argument
                // must match.
                return CommonViewModel.GetControlData
                            <ProjectViewPrimaryTargetCommand, SplitButtonData>
                                ("ViewGeneratedCollection");
            }
        }

        /// <summary>
        /// Distribute generated collection model.
        /// </summary>
        /// 
        public static SplitButtonData PublishGeneratedCollection
        {
            get
            {
                // This name says "Publish", the command type says "Publish", and the summary says
                // "Distribute".
                return CommonViewModel.GetControlData
                            <ProjectPublishPrimaryTargetCommand, SplitButtonData>
                                ("PublishGeneratedCollection");
            }
        }

        /// <summary>
        /// Clean generated collection model.
        /// </summary>
        /// 
        public static ControlData CleanCollectionOutput
        {
            get
            {
                // ButtonData is used here, so this is a plain button, not a split button.
                return CommonViewModel.GetControlData
                                <ProjectCleanCommand, ButtonData>
                                    ("CleanCollectionOutput");
            }
        }

        /// <summary>
        /// Open collection output folder in explorer.
        /// </summary>
        /// 
        public static ControlData OpenCollectionOutputFolder
        {
            get
            {
                // The ProjectOpenOutputFolderCommand type is used for this button.
                return CommonViewModel.GetControlData
                                <ProjectOpenOutputFolderCommand, ButtonData>
                                    ("OpenCollectionOutputFolder");
            }
        }

        #endregion

        #region Collection Control - Properties Group

        /// <summary>
        /// Control data to open the collection properties dialog.
        /// </summary>
        /// 
        public static ControlData CollectionProperties
        {
            get
            {
                // The same "Properties" name is passed here, for MovieProperties and for
                // FrameProperties; only the command type tells the three apart.
                return CommonViewModel.GetControlData
                    <ProjectPropertiesCommand>
                        ("Properties");
            }
        }

        /// <summary>
        /// Control data to open the collection properties dialog.
        /// </summary>
        /// 
        public static ControlData EditCollectionProperties
        {
            get
            {
                // This button variant uses the distinct name "CollectionProperties", unlike the
                // plain "Properties" name above.
                return CommonViewModel.GetControlData
                        <ProjectPropertiesCommand, ButtonData>
                            ("CollectionProperties");
            }
        }

        #endregion

        #region Movie Control

        #region Movie Control - Movie Group

        /// <summary>
        /// Control data for the movie  group.
        /// </summary>
        /// 
        public static ControlData Movie
        {
            get
            {
                // This is a group-level control for the Movie group, built from a name only.
                return CommonViewModel.GetControlData("Movie");
            }
        }

        /// <summary>
        /// Control data that call the Record sub details.
        /// </summary>
        /// 
        public static ControlData Record
        {
            get
            {
                // This passes a single type argument with no ribbon data type. It shares
                // FileNewRecordMovieCommand with RecordMovie, which adds ButtonData.
                return CommonViewModel.GetControlData<FileNewRecordMovieCommand>("Record");
            }
        }

        /// <summary>
        /// Control data that call the Record details.
        /// </summary>
        /// 
        public static ControlData RecordMovie
        {
            get
            {
                // This uses the same command as Record, but as a ButtonData control with its own
                // name.
                return CommonViewModel.GetControlData
                    <FileNewRecordMovieCommand, ButtonData>
                        ("RecordMovie");
            }
        }

        #endregion

        #region Movie Control - Movie Output Group

        /// <summary>
        /// Control data for the movie output group.
        /// </summary>
        /// 
        public static ControlData MovieOutput
        {
            get
            {
                // This is a group-level control built from a name only.
                return CommonViewModel.GetControlData("Movie Output");
            }
        }

        /// <summary>
        /// Build output movie model.
        /// </summary>
        /// 
        public static SplitButtonData BuildOutputMovie
        {
            get
            {
                // This is declared as SplitButtonData, matching its second type argument, as the
                // collection build control is.
                return CommonViewModel.GetControlData
                        <MovieBuildPrimaryTargetCommand, SplitButtonData>
                            ("BuildOutputMovie");
            }
        }

        /// <summary>
        /// View generated movie model.
        /// </summary>
        /// 
        public static SplitButtonData ViewGeneratedMovie
        {
            get
            {
                // The declared type and the second type argument are both SplitButtonData and must
                // stay the same.
                return CommonViewModel.GetControlData
                        <MovieViewPrimaryTargetCommand, SplitButtonData>
                            ("ViewGeneratedMovie");
            }
        }

        /// <summary>
        /// Distribute generated movie model.
        /// </summary>
        /// 
        public static SplitButtonData PublishGeneratedMovie
        {
            get
            {
                // MoviePublishPrimaryTargetCommand, shown below, supplies the title, the icons and
                // the Ctrl+F6 shortcut for this control.
                return CommonViewModel.GetControlData
                    <MoviePublishPrimaryTargetCommand, SplitButtonData>
                        ("PublishGeneratedMovie");
            }
        }

        /// <summary>
        /// Build targets model.
        /// </summary>
        /// 
        public static ControlData BuildTargets
        {
            get
            {
                // This is the only control in the Movie Output group whose command type starts
                // with File rather than Movie.
                return CommonViewModel.GetControlData
                        <FileBuildTargetsCommand, ButtonData>
                            ("BuildTargets");
            }
        }

        /// <summary>
        /// Clean output from a single movie test.
        /// </summary>
        /// 
        public static ControlData CleanMovieOutput
        {
            get
            {
                // This cleans output for a single movie; CleanCollectionOutput covers the whole
                // collection.
                return CommonViewModel.GetControlData
                        <MovieCleanCommand, ButtonData>
                            ("CleanMovieOutput");
            }
        }

        /// <summary>
        /// Open movie output folder in explorer.
        /// </summary>
        /// 
        public static ControlData OpenMovieOutputFolder
        {
            get
            {
                // This pairs with OpenCollectionOutputFolder, but uses the movie command type.
                return CommonViewModel.GetControlData
                        <MovieOpenOutputFolderCommand, ButtonData>
                            ("OpenMovieOutputFolder");
            }
        }
        #endregion

        #region Movie Control - QuickTest Group

        /// <summary>
        /// Control data for the quick test movie group.
        /// </summary>
        /// 
        public static ControlData QuickPreview
        {
            get
            {
                // The group name is "Quick Preview", while the region heading says QuickTest.
                return CommonViewModel.GetControlData("Quick Preview");
            }
        }

        /// <summary>
        /// Open the movie and start running it.
        /// </summary>
        /// 
        public static ControlData QuickPreviewMovie
        {
            get
            {
                // This previews the whole movie from its start.
                return CommonViewModel.GetControlData
                    <FileQuickPreviewMovieCommand, ButtonData>
                        ("QuickPreviewMovie");
            }
        }

        /// <summary>
        /// Quick-preview the current frame.
        /// </summary>
        /// 
        public static ControlData QuickPreviewThisFrame
        {
            get
            {
                // This previews only the current frame.
                return CommonViewModel.GetControlData
                        <FileQuickPreviewMovieThisFrameCommand, ButtonData>
                            ("QuickPreviewThisFrame");

            }
        }

        /// <summary>
        /// Running a movie from the same frame as past time
        /// </summary>
        public static ControlData QuickPreviewStartAtThisFrame
        {
            get
            {
                // FileQuickPreviewMovieThisFrameAndRestCommand, shown above, previews from this
                // frame to the end of the movie.
                return CommonViewModel.GetControlData
                        <FileQuickPreviewMovieThisFrameAndRestCommand, ButtonData>
                            ("QuickPreviewStartAtThisFrame");

            }
        }

        /// <summary>
        /// Quick-preview the current frame and the next five frames.
        /// </summary>
        /// 
        public static ControlData QuickPreviewNext5Frames
        {
            get
            {
                // This previews the current frame plus the next five frames, six frames in all.
                return CommonViewModel.GetControlData
                        <FileQuickPreviewMovieThisFrameAndFiveMoreCommand, ButtonData>
                            ("QuickPreviewNext5Frames");

            }
        }

        /// <summary>
        /// Quick-preview the current frame and the next ten frames.
        /// </summary>
        /// 
        public static ControlData QuickPreviewNext10Frames
        {
            get
            {
                // This previews the current frame plus the next ten frames, eleven frames in all.
                return CommonViewModel.GetControlData
                        <FileQuickPreviewMovieThisFrameAndTenMoreCommand, ButtonData>
                            ("QuickPreviewNext10Frames");
            }
        }
        #endregion

        #region Movie Control - Properties Group

        /// <summary>
        /// Control data to open the movie properties dialog.
        /// </summary>
        /// 
        public static ControlData MovieProperties
        {
            get
            {
                // This is the third control built from the "Properties" name; the
                // MoviePropertiesCommand type is what sets it apart.
                return CommonViewModel.GetControlData
                    <MoviePropertiesCommand>
                        ("Properties");
            }
        }

        /// <summary>
        /// Control data to open the movie properties dialog.
        /// </summary>
        /// 
        public static ControlData EditMovieProperties
        {
            get
            {
                // This button variant uses the distinct name "MovieProperties".
                return CommonViewModel.GetControlData
                            <MoviePropertiesCommand, ButtonData>
                                ("MovieProperties");
            }
        }

        #endregion
        #endregion

        #region Frame Control

        #region Frame Control - Frame Group

        /// <summary>
        /// Control data for the frame group.
        /// </summary>
        /// 
        public static ControlData Frame
        {
            // This is a group-level control built from a name only.
            get { return CommonViewModel.GetControlData("Frame"); }
        }

        /// <summary>
        /// Control data for the copying frames command.
        /// </summary>
        /// 
        public static ControlData CopyFrame
        {
            get
            {
                // The name "CopyFrame" is passed separately from the EditFrameCopyCommand type.
                return CommonViewModel.GetControlData
                                <EditFrameCopyCommand, ButtonData>
                                    ("CopyFrame");
            }
        }

        /// <summary>
        /// Control data for the pasting frames command.
        /// </summary>
        /// 
        public static ControlData PasteFrame
        {
            get
            {
                // EditFramePasteCommand, shown above, supplies the "Paste" ribbon title and both
                // icons.
                return CommonViewModel.GetControlData
                                <EditFramePasteCommand, ButtonData>
                                    ("PasteFrame");
            }
        }

        /// <summary>
        /// Control data for the removing frames command.
        /// </summary>
        /// 
        public static ControlData RemoveFrame
        {
            get
            {
                // The EditFrameRemoveCommand type is used for the remove button.
                return CommonViewModel.GetControlData
                                <EditFrameRemoveCommand, ButtonData>
                                    ("RemoveFrame");
            }
        }

        #endregion

        #region Frame Control - Frame Reuse Group

        /// <summary>
        /// Control data for the frame reuse group.
        /// </summary>
        /// 
        public static ControlData FrameReuse
        {
            // The group name "Reuse" differs from the property name FrameReuse.
            get { return CommonViewModel.GetControlData("Reuse"); }
        }

        /// <summary>
        /// Add to master frames command.
        /// </summary>
        /// 
        public static ControlData AddFrameToMasterFrames
        {
            get
            {
                // The EditAddMasterFrameCommand type is used for this button.
                return CommonViewModel.GetControlData
                                <EditAddMasterFrameCommand, ButtonData>
                                    ("AddFrameToMasterFrames");
            }
        }

        /// <summary>
        /// Add to library command.
        /// </summary>
        /// 
        public static ControlData AddFrameToLibrary
        {
            get
            {
                // The EditAddToLibraryCommand type is used for this button.
                return CommonViewModel.GetControlData
                                <EditAddToLibraryCommand, ButtonData>
                                    ("AddFrameToLibrary");
            }
        }

        /// <summary>
        /// Control Data for Copy Frame Background.
        /// </summary>
        public static ControlData CopyFrameBackground
        {
            get
            {
                // This is the copy half of the pair with PasteFrameBackground.
                return CommonViewModel.GetControlData
                                <EditFrameCopyBackgroundCommand, ButtonData>
                                    ("CopyFrameBackground");
            }
        }

        /// <summary>
        /// Control Data for Paste Frame Background.
        /// </summary>
        public static ControlData PasteFrameBackground
        {
            get
            {
                // EditFramePasteBackgroundCommand, shown above, supplies the "Paste Background"
                // ribbon title.
                return CommonViewModel.GetControlData
                                <EditFramePasteBackgroundCommand, ButtonData>
                                    ("PasteFrameBackground");
            }
        }

        #endregion

        #region Frame Control - Frame Navigation Group

        /// <summary>
        /// Control data for the frame navigation group.
        /// </summary>
        /// 
        public static ControlData FrameNavigation
        {
            // The group name "Navigate" differs from the property name FrameNavigation.
            get { return CommonViewModel.GetControlData("Navigate"); }
        }

        /// <summary>
        /// Go to previous frame.
        /// </summary>
        /// 
        public static ControlData GotoPreviousFrame
        {
            get
            {
                // The previous, next, first and last controls each take their own command type and
                // name.
                return CommonViewModel.GetControlData
                                <ViewFramesGotoPreviousCommand, ButtonData>
                                    ("GotoPreviousFrame");
            }
        }

        /// <summary>
        /// Go to next frame.
        /// </summary>
        /// 
        public static ControlData GotoNextFrame
        {
            get
            {
                // ViewFramesGotoNextCommand, shown below, supplies the "Next" ribbon title and
                // both icons.
                return CommonViewModel.GetControlData
                                <ViewFramesGotoNextCommand, ButtonData>
                                    ("GotoNextFrame");
            }
        }

        /// <summary>
        /// Go to first frame.
        /// </summary>
        /// 
        public static ControlData GotoFirstFrame
        {
            get
            {
                return CommonViewModel.GetControlData
                                <ViewFramesGotoFirstCommand, ButtonData>
                                    ("GotoFirstFrame");
            }
        }

        /// <summary>
        /// Go to last frame.
        /// </summary>
        /// 
        public static ControlData GotoLastFrame
        {
            get
            {
                return CommonViewModel.GetControlData
                                <ViewFramesGotoLastCommand, ButtonData>
                                    ("GotoLastFrame");
            }
        }

        /// <summary>
        /// Insert blank command.
        /// </summary>
        /// 
        public static ControlData InsertBlankFrame
        {
            get
            {
                // The insert controls sit in the navigation region alongside the goto controls.
                return CommonViewModel.GetControlData
                                <EditFrameInsertBlankCommand, ButtonData>
                                    ("InsertBlankFrame");
            }
        }

        /// <summary>
        /// Insert same frame command.
        /// </summary>
        /// 
        public static ControlData InsertSameBitmapFrame
        {
            get
            {
                // The EditFrameInsertSameBitmapCommand type is used for this button.
                return CommonViewModel.GetControlData
                                <EditFrameInsertSameBitmapCommand, ButtonData>
                                    ("InsertSameBitmapFrame");
            }
        }

        //Insert command from powerpoint
        public static ControlData InsertPowerPointSlide
        {
            get
            {
                // This inserts a slide from PowerPoint as a frame.
                return CommonViewModel.GetControlData
                                <EditFrameInsertFromPowerPointCommand, ButtonData>
                                    ("InsertPowerPointSlide");
            }
        }

       //Screenshot capture
        public static ControlData CaptureNewFrame   
        {
            get
            {
                // EditFrameCaptureNewCommand, shown above, supplies the "Screenshot" ribbon title
                // and large icon.
                return CommonViewModel.GetControlData
                                <EditFrameCaptureNewCommand, ButtonData>
                                    ("CaptureNewFrame");
            }
        }
        // Screencast record 
        public static ControlData RecordNewFrames
        {
            get
            {
                // This records new frames, unlike CaptureNewFrame, which takes a single
                // screenshot.
                return CommonViewModel.GetControlData
                                <EditFrameRecordNewCommand, ButtonData>
                                    ("RecordNewFrames");
            }
        }

        #endregion

        #region Frame Control - Properties Group

        /// <summary>
        /// Control data to open the frame properties dialog.
        /// </summary>
        /// 
        public static ControlData FrameProperties
        {
            get
            {
                // This is the frame-level use of the shared "Properties" name.
                return CommonViewModel.GetControlData
                            <EditFramePropertiesCommand>
                                ("Properties");
            }
        }

        /// <summary>
        /// Control data to open the frame properties dialog.
        /// </summary>
        /// 
        public static ControlData EditFrameProperties
        {
            get
            {
                // This button variant uses the distinct name "FrameProperties".
                return CommonViewModel.GetControlData
                        <EditFramePropertiesCommand, ButtonData>
                            ("FrameProperties");
            }
        }

        #endregion
        #endregion

        #region Tool Windows Control

        /// <summary>
        /// Control data for the tool windows group.
        /// </summary>
        /// 
        public static ControlData ToolWindows
        {
            // This is a group-level control built from a name only.
            get { return CommonViewModel.GetControlData("Tool Windows"); }
        }

        /// <summary>
        /// Control data to open the Collection explorer.
        /// </summary>
        /// 
        public static ControlData CollectionMovies
        {
            get
            {
                // The ViewOpenProjectExplorerCommand type is used, so the Collection Movies button
                // opens the project explorer.
                return CommonViewModel.GetControlData
                        <ViewOpenProjectExplorerCommand, ButtonData>
                            ("CollectionMovies");
            }
        }

        /// <summary>
        /// Control data to open the frame explorer.
        /// </summary>
        /// 
        public static ControlData FramesPane
        {
            get
            {
                // The ViewOpenMovieExplorerCommand type is used, so the Frames Pane button opens
                // the movie explorer.
                return CommonViewModel.GetControlData
                        <ViewOpenMovieExplorerCommand, ButtonData>
                            ("FramesPane");
            }
        }

        /// <summary>
        /// Control data to open the master frames explorer.
        /// </summary>
        /// 
        public static ControlData MasterFramesPane
        {
            get
            {
                // ViewSetMasterFrameModeCommand also adds this same command to its drop-down.
                return CommonViewModel.GetControlData
                        <ViewOpenMovieMasterFramesExplorerCommand, ButtonData>
                            ("MasterFramesPane");
            }
        }

        /// <summary>
        /// Control data to open the link browser.
        /// </summary>
        /// 
        public static ControlData LinkBrowser
        {
            get
            {
                // The ViewOpenLibraryViewerCommand type is not used here; this button runs
                // ViewOpenLinkBrowserCommand.
                return CommonViewModel.GetControlData
                        <ViewOpenLinkBrowserCommand, ButtonData>
                            ("LinkBrowser");
            }
        }

        /// <summary>
        /// Control data to open the timeline window.
        /// </summary>
        /// 
        public static ControlData Timeline
        {
            get
            {
                // The command type is spelled TimeLine, while the name passed is "Timeline".
                return CommonViewModel.GetControlData
                        <ViewOpenTimeLineCommand, ButtonData>
                            ("Timeline");
            }
        }

        /// <summary>
        /// Control data to open the library viewer window.
        /// </summary>
        /// 
        public static ControlData FrameLibraries
        {
            get
            {
                // This control is built through the parameterless ViewOpenLibraryViewerCommand, so
                // no default argument is set.
                return CommonViewModel.GetControlData
                        <ViewOpenLibraryViewerCommand, ButtonData>
                            ("FrameLibraries");
            }
        }

        #endregion

        #region Synchronization Control

        /// <summary>
        /// Control data for the synchronization group.
        /// </summary>
        /// 
        public static ControlData Synchronization
        {
            // This is a group-level control with no command controls of its own in this class.
            get { return CommonViewModel.GetControlData("Synchronization"); }
        }

        #endregion
    }
}
