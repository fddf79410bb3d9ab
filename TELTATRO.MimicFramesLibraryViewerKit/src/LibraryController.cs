/*
 * Creates the docked pane named "LibraryViewer" and sends requests to open frame library files
 * into it. The view command looks that pane up by name, whether it arrives through OnCommand or
 * through a direct call from Open for a .miflib url. In an update pass it only reports the enabled
 * and checked state. Otherwise it reuses the existing pane, or installs a new left-docked one and
 * asks the editor to load its view. NewPaneView supplies a LibraryViewer only for that same name,
 * so the name string must match in all three places.
 */
using TELTATRO.AppKit;
using TELTATRO.CoreKit;
using TELTATRO.MimicMdiEditorApi;
using System.Windows.Forms;
namespace TELTATRO.MimicFramesLibraryViewerKit
{
    public class LibraryController : ResponderController, IResponderController
    {
        private Editor mEditor;

        public bool OnCommand(CommandContext cc)
        {
            // Returns false for any other command, leaving it unhandled here.
            return (cc.Command is ViewOpenLibraryViewerCommand) && (this.OnViewOpenLibraryViewerCommand(cc));
        }
        protected bool OnViewOpenLibraryViewerCommand(CommandContext cc)
        {
            Pane pane = this.mEditor.PaneDock.FindPane("LibraryViewer");
            if (cc.InUpdate)
            {
                cc.Enabled = true;
                // Checked shows whether the pane is already installed; the update pass returns
                // before any pane is created or shown.
                cc.Checked = pane != null;
                return true;
            }
            if (pane != null)
            {
                if (cc.Argument is IUrl)
                {
                    (pane.View as Editor).Open(cc.Argument as IUrl);
                }
                pane.BringPaneToFrontAndFocus();
                return true;
            }
            // No pane yet: install it, load its view, then focus it. The url is opened only after
            // LoadPaneView, because pane.View is read to reach the viewer.
            pane = this.InstallLibraryViewerPane(this.mEditor.PaneDock);
            this.mEditor.LoadPaneView(pane);
            pane.BringPaneToFrontAndFocus();
            if (cc.Argument is IUrl)
            {
                (pane.View as Editor).Open(cc.Argument as IUrl);
            }
            return true;
        }
        public Pane InstallLibraryViewerPane(IPaneDock podDock)
        {
            Pane pane = new Pane {
                Name = "LibraryViewer",
                PaneStyle = PaneStyle.Standard,
                Dock = DockStyle.Left,
                Width = 200
            };
            // The dock returns the installed pane, and the caller keeps using that return value
            // rather than the object built here.
            return podDock.InstallPane(pane);
        }
        public IPaneView NewPaneView(Pane pane)
        {
            if (pane.Name == "LibraryViewer")
            {
                return this.NewLibraryViewerPaneView(pane);
            }
            // Any other pane name is not provided by this controller.
            return null;
        }
        public IPaneView NewLibraryViewerPaneView(Pane pane)
        {
            pane.Title = "Frame Libraries";
            pane.HelpSystemCSHID = "Frame_Libraries_Window_Pane";
            return new LibraryViewer();
        }

        public LibraryController(Editor e) : base(e)
        {
            this.mEditor = e;
        }

        public bool Open(IUrl url)
        {
            // Claims only .miflib urls that are not explicitly asked to open as text or xml;
            // returning false means the url was not handled here.
            if (url.HasExtensionIn("miflib") && url.OpenAs != "text" && url.OpenAs != "xml")
            {
                // Run here, not through the editor, whose own handler of this command ignores the url.
                this.OnViewOpenLibraryViewerCommand(new CommandContext(new ViewOpenLibraryViewerCommand(url), mEditor, url, false));
                return true;
            }
            return false;
        }
    }
}
