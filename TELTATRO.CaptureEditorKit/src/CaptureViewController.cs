/*
 * Opens and tracks two dockable panes, Shapes and Layers, for one editor, and builds their views.
 * A command reaches OnCommand, which sends it by type to its handler. In the update pass the
 * handler only sets Enabled and Checked. Otherwise it brings an existing pane to the front, or
 * installs a new one and has the editor load its view. NewPaneView picks a view by the pane's
 * Name, so the names set in the install methods must match the names it tests and the names the
 * handlers look up.
 */
using System.ComponentModel;
using System.Windows.Forms;
using TELTATRO.AppKit;
using TELTATRO.AppKit.Modifications;
using TELTATRO.CaptureEditorApi;
using TELTATRO.CaptureControllerKit;
using TELTATRO.CommonDialogsKit;
using TELTATRO.ControlsKit;
using TELTATRO.ImageViewerKit;
using TELTATRO.MoviePlayerKit;
using TELTATRO.XmlKit;
using TELTATRO.StringAlgorithms;
using TELTATRO.CommonInterfacesKit;

namespace TELTATRO.CaptureEditorKit
{
    /// <summary>
    /// There is a CaptureViewController per Editor and thus there can be more
    /// than one CaptureViewController for a given Capture
    /// </summary>
    public class CaptureViewController : ResponderController, IResponderController, IPaneLoader
    {
        #region OnCommand handlers
        //----------------------------------------------------------------------
        #region ViewOpenShapesPaneCommand
        protected bool OnViewOpenShapesPaneCommand(CommandContext cc)
        {
            // The pane is looked up before the update check so both passes share the result; a
            // non-null pane means it is already installed in this editor's dock.
            Pane palettePane = Editor.PaneDock.FindPane("Shapes");

            // In the update pass nothing is opened: the item shows checked while the pane exists,
            // and true is returned here as in the execute pass.
            if (cc.InUpdate)
            {
                cc.Enabled = Editor.CanChangeUI;
                cc.Checked = (palettePane != null);
                return true;
            }

            // An installed pane is reused rather than installed again, so repeating the command
            // only brings it to the front.
            if (palettePane != null)
            {
                palettePane.BringPaneToFrontAndFocus();
                return true;
            }

            palettePane = InstallShapesPane(Editor.PaneDock);
            Editor.LoadPaneView(palettePane);
            palettePane.BringPaneToFrontAndFocus();

            return true;
        }
        //----------------------------------------------------------------------
        //----------------------------------------------------------------------
        public Pane InstallShapesPane(IPaneDock podDock)
        {
            // This literal is the key for every later lookup: FindPane in the handler and the Name
            // test in NewPaneView both compare against it.
            string name = "Shapes";
            Pane paletteViewerPane = new Pane();
            paletteViewerPane.Name = name;
            paletteViewerPane.PaneStyle = PaneStyle.None;
            // The Shapes pane docks along the bottom, while the Layers pane docks on the right;
            // both are given a width of 200.
            paletteViewerPane.Dock = DockStyle.Bottom;
            paletteViewerPane.Width = 200;
            // The pane returned by InstallPane is what the handler loads and focuses, not the
            // local object built above.
            return podDock.InstallPane(paletteViewerPane);
        }
        //----------------------------------------------------------------------
        #endregion
        //----------------------------------------------------------------------
        #region ViewOpenLayersPaneCommand
        protected bool OnViewOpenLayersPaneCommand(CommandContext cc)
        {
            Pane layerPane = Editor.PaneDock.FindPane("Layers");

            if (cc.InUpdate)
            {
                cc.Enabled = Editor.CanChangeUI;
                cc.Checked = (layerPane != null);
                return true;
            }

            if (layerPane != null)
            {
                layerPane.BringPaneToFrontAndFocus();
                return true;
            }

            // These are the same steps as the Shapes handler; only the name, the installer and the
            // dock side differ.
            layerPane = InstallLayersPane(Editor.PaneDock);
            Editor.LoadPaneView(layerPane);
            layerPane.BringPaneToFrontAndFocus();

            return true;
        }
        //----------------------------------------------------------------------
        //----------------------------------------------------------------------
        public Pane InstallLayersPane(IPaneDock podDock)
        {
            string name = "Layers";
            Pane paletteViewerPane = new Pane();
            paletteViewerPane.Name = name;
            paletteViewerPane.PaneStyle = PaneStyle.None;
            paletteViewerPane.Dock = DockStyle.Right;
            paletteViewerPane.Width = 200;
            return podDock.InstallPane(paletteViewerPane);
        }
        //----------------------------------------------------------------------
        #endregion
        //----------------------------------------------------------------------
        #endregion
        //----------------------------------------------------------------------
        #region IPaneLoader Members
        //-----------------------------------------------------------------------
        public IPaneView NewPaneView(Pane pane)
        {
            // The == comparison is exact and case-sensitive, so a pane with any other name, even
            // "shapes", gets null.
            if (pane.Name == "Shapes")
            {
                return NewShapesPaneView(pane);
            }
            if (pane.Name == "Layers")
            {
                return NewLayersPaneView(pane);
            }
            return null;
        }
        //-----------------------------------------------------------------------
        //-----------------------------------------------------------------------
        public IPaneView NewShapesPaneView(Pane pane)
        {
            // The pane is set up from a new ViewOpenShapesPaneCommand, the same command type that
            // OnCommand routes to OnViewOpenShapesPaneCommand.
            pane.InitFromCommand(new ViewOpenShapesPaneCommand());
            return new ShapeLayersPaneView();
        }
        //-----------------------------------------------------------------------
        //-----------------------------------------------------------------------
        public IPaneView NewLayersPaneView(Pane pane)
        {
            pane.InitFromCommand(new ViewOpenLayersPaneCommand());
            return new FileLayersPaneView();
        }
        #endregion
        //----------------------------------------------------------------------
        #region IResponder Members
        public bool OnCommand(CommandContext cc)
        {
            // Dispatch is by the command's runtime type, and the is test also matches subclasses
            // of these command types.
            if (cc.Command is ViewOpenShapesPaneCommand)
            {
                return OnViewOpenShapesPaneCommand(cc);
            }
            if (cc.Command is ViewOpenLayersPaneCommand)
            {
                return OnViewOpenLayersPaneCommand(cc);
            }
            // Any command other than the two pane commands is left unhandled, and false is
            // returned.
            return false;
        }
        //----------------------------------------------------------------------
        #endregion
        //----------------------------------------------------------------------
        #region Constructors
        //----------------------------------------------------------------------
        public CaptureViewController(Editor e)
            : base(e)
        {
        }
        //----------------------------------------------------------------------
        #endregion
        //----------------------------------------------------------------------
    }
}
