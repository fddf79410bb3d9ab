/*
 * Adds palette and texture viewer panes to an editor and routes their commands. Open claims URLs
 * with the palette extension, unless they are opened as text or xml, and turns them into a
 * ViewOpenPaletteViewerCommand. OnCommand sends both view commands to handlers. During an update,
 * a handler only reports the command enabled, and checked when the pane exists. Otherwise it
 * focuses the existing pane, or installs a new left-docked pane 200 wide, loads its view and
 * focuses it. NewPaneView picks the view by pane name.
 */
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using TELTATRO.AppKit;
using TELTATRO.ControlsKit;
using TELTATRO.CoreKit;
using TELTATRO.XmlKit;
using TELTATRO.CssKit.Properties;

namespace TELTATRO.GradientEditorKit
{
  public class PaletteController : ResponderController, IResponderController, IPaneLoader
  {
    /// <summary>
    /// The name "TextureViewer" must match both the FindPane lookup and the check in NewPaneView.
    /// </summary>
    public Pane InstallTextureViewerPane(IPaneDock podDock)
    {
      string name = "TextureViewer";
      Pane pane = new Pane();
      pane.Name = name;
      pane.PaneStyle = PaneStyle.Normal;
      pane.Dock = DockStyle.Left;
      pane.Width = 200;
      return podDock.InstallPane(pane);
    }

    public IPaneView NewTextureViewerPaneView(Pane pane)
    {
      pane.Title = "Textures";
      pane.Image = new ViewOpenTextureViewerCommand().Image;

      IPaneView pv = null;

      // pv is still null here, so each call creates a new TextureView.
      if (pv == null) pv = new TextureView();

      return pv;
    }

    protected bool OnViewOpenTextureViewerCommand(CommandContext cc)
    {
      // One lookup serves both the update query (Checked is true when the pane exists) and the
      // execution path.
      Pane pane = Editor.PaneDock.FindPane("TextureViewer");
      if (cc.InUpdate)
      {
        cc.Enabled = true;
        cc.Checked = (pane != null);
        return true;
      }

      if (pane != null)
      {
        pane.BringPaneToFrontAndFocus();
        return true;
      }

      // This path runs only when no texture pane exists yet, so the pane is installed before its
      // view is loaded and focused.
      pane = InstallTextureViewerPane(Editor.PaneDock);
      Editor.LoadPaneView(pane);
      pane.BringPaneToFrontAndFocus();
      return true;
    }

    public Pane InstallPaletteViewerPane(IPaneDock podDock)
    {
      // Same pattern as the texture pane. "GradientPaletteViewer" must match FindPane and
      // NewPaneView.
      string name = "GradientPaletteViewer";
      Pane pane = new Pane();
      pane.Name = name;
      pane.PaneStyle = PaneStyle.Normal;
      pane.Dock = DockStyle.Left;
      pane.Width = 200;
      return podDock.InstallPane(pane);
    }

    public IPaneView NewPaletteViewerPaneView(Pane pane)
    {
      pane.Title = "Gradients";
      pane.Image = new ViewOpenPaletteViewerCommand().Image;

      Editor pv = null;

      if (pv == null) pv = new PaletteViewer();

      return pv;
    }

    /// <summary>
    /// Dispatches on the pane name. Any other name gets null.
    /// </summary>
    public IPaneView NewPaneView(Pane pane)
    {
      if (pane.Name == "GradientPaletteViewer") return NewPaletteViewerPaneView(pane);
      if (pane.Name == "TextureViewer") return NewTextureViewerPaneView(pane);

      return null;
    }

    protected bool OnViewOpenPaletteViewerCommand(CommandContext cc)
    {
      Pane pane = Editor.PaneDock.FindPane("GradientPaletteViewer");
      if (cc.InUpdate)
      {
        cc.Enabled = true;
        cc.Checked = (pane != null);
        return true;
      }

      if (pane != null)
      {
        // An existing viewer reopens with the URL argument, if there is one, before it is brought
        // forward.
        if (cc.Argument is IUrl)
          ((Editor)pane.View).Open(cc.Argument as IUrl);

        pane.BringPaneToFrontAndFocus();
        return true;
      }

      // On a fresh install, the URL is opened only after LoadPaneView, because pane.View is cast
      // and used right after that call.
      pane = InstallPaletteViewerPane(Editor.PaneDock);
      Editor.LoadPaneView(pane);
      pane.BringPaneToFrontAndFocus();

      if (cc.Argument is IUrl)
        ((Editor)pane.View).Open(cc.Argument as IUrl);

      return true;
    }

    public PaletteController(Editor e) : base(e)
    {
    }

    /// <summary>
    /// For example, a palette-extension URL with no OpenAs value invokes the viewer command and
    /// returns true. The same URL with OpenAs "xml", or any other extension, returns false.
    /// </summary>
    public bool Open(IUrl url)
    {
      string openAs = url.OpenAs;

      if (url.HasExtensionIn(PaletteFile.Extension) && openAs != "text" && openAs != "xml")
      {
        CommandRouter.TryInvoke(Editor, Editor, new ViewOpenPaletteViewerCommand(url));
        return true;
      }

      return false;
    }

    /// <summary>
    /// Returns false for all other commands, so they fall through to other handlers.
    /// </summary>
    public bool OnCommand(CommandContext cc)
    {
      if (cc.Command is ViewOpenPaletteViewerCommand) return OnViewOpenPaletteViewerCommand(cc);
      if (cc.Command is ViewOpenTextureViewerCommand) return OnViewOpenTextureViewerCommand(cc);

      return false;
    }
  }

  [FileCommandGroup]
  public class FileNewPaletteCommand : Command
  {
    public override string MenuTitle => S.Get(12, "New Palette...");
    public override string ToolTipText => S.Get(13, "Create a new palette");
    public override Image Image => LoadImage(typeof(Resources), "GradientEditor/FileNewPaletteCommand.Image");
  }

  abstract class S : StringManager
  {
    /// <summary>
    /// Passing typeof(S) ties each id, such as 12 and 13 above, to this class's string table. The
    /// fallback text is given with each id.
    /// </summary>
    public static new string Get(int id, string s) => StringManager.Get(typeof(S), id, s);
    public static new string Get(StringList langs, int id, string s) => StringManager.Get(langs, typeof(S), id, s);
    public static new string GetSL(int id, string s) => StringManager.GetSL(typeof(S), id, s);
  }
}
