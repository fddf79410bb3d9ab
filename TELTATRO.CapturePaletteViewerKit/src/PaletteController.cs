/*
 * Routes palette files to a docked palette viewer pane. Open accepts URLs with the "capal"
 * extension unless they are asked to open as text or xml, and dispatches a view command through
 * the command router. OnCommand hands that command to its handler. The handler reuses the pane it
 * finds by name, or installs, loads and focuses a new one, then passes any URL to that pane's
 * view. NewPaneView builds the viewer only for the pane carrying that name.
 */
using System.Runtime.Serialization.Formatters.Binary;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;
using System.IO.Compression;
using TELTATRO.AppKit;
using TELTATRO.CoreKit;
using TELTATRO.XmlKit;
using TELTATRO.CaptureEditorApi;

namespace TELTATRO.CapturePaletteViewerKit
{
  public class PaletteController : ResponderController, IPaneLoader
  {
    private const string kPaletteViewerPaneName = "PaletteViewer";

    private Editor mEditor;

    public PaletteController( Editor e )
    : base( e )
    {
      mEditor = e;
    }

    /// <summary>
    /// Test url and open if able thru ViewOpenPaletteViewer command.
    /// </summary>
    public bool Open( IUrl url )
    {
	  if ( url.HasExtensionIn("capal") && url.OpenAs != "text" && url.OpenAs != "xml" )
	  {
	    CommandRouter.TryInvoke( mEditor, mEditor, new ViewOpenPaletteViewerCommand( url ) );

		return true;
	  }
	  else
	  {
	    return false;
	  }
    }


    /// <summary>
    /// Invoke Open Palette Viewer command.
    /// </summary>
    protected bool OnViewOpenPaletteViewerCommand( CommandContext cc )
    {
      Pane pane = mEditor.PaneDock.FindPane( kPaletteViewerPaneName );

      if ( cc.InUpdate )
      {
		cc.Enabled = true;
		// Checked shows whether the viewer pane is already installed in the dock.
		cc.Checked = pane != null;

        return true;
      }
      else if ( pane != null )
      {
        // The argument can be absent, and only an IUrl argument is forwarded to the viewer.
        if ( cc.Argument is IUrl )
	  	{
          ((Editor)pane.View).Open( cc.Argument as IUrl );
	    }

        pane.BringPaneToFrontAndFocus();

	    return true;
      }

      pane = InstallPaletteViewerPane( mEditor.PaneDock );
      // The view is loaded before the URL is opened, because Open is called on pane.View.
      mEditor.LoadPaneView( pane );
      pane.BringPaneToFrontAndFocus();

	  if ( cc.Argument is IUrl )
	  {
        ((Editor)pane.View).Open( cc.Argument as IUrl );
	  }

      return true;
    }


    public Pane InstallPaletteViewerPane( IPaneDock podDock )
    {
      /// Install PaletteViewer pane.

      string name = kPaletteViewerPaneName;

      Pane pane = new Pane();
      pane.Name = name;
      pane.PaneStyle = PaneStyle.Browser;
      pane.Dock = DockStyle.Left;
      pane.Width = 200;

      return podDock.InstallPane( pane );
    }

    public IPaneView NewPaneView( Pane pane )
    {
      // Any other pane name yields null, so other panes get no view from this controller.
      if ( pane.Name == kPaletteViewerPaneName )
      {
        return NewPaletteViewerPaneView( pane );
      }

      return null;
    }

    public IPaneView NewPaletteViewerPaneView( Pane pane )
    {
      pane.Title = "Palettes";
      pane.Image = new ViewOpenPaletteViewerCommand().Image;

      Editor result = null;

      if ( result == null )
      {
        result = new PaletteViewer();
      }

      return result;
    }

  	public bool OnCommand( CommandContext cc )
	{
      if ( cc.Command is ViewOpenPaletteViewerCommand )
      {
        return OnViewOpenPaletteViewerCommand( cc );
      }

      // Returning false leaves every other command unhandled here.
      return false;
	}
  }
}
