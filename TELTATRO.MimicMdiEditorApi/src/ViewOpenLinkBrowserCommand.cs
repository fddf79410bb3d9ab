/*
 * Sets a view-group command's icon, menu title, tooltip and keyboard shortcut for opening the Link
 * Browser window.
 */
using System.Drawing;
using System.Windows.Forms;
using TELTATRO.AppKit;

namespace TELTATRO.MimicMdiEditorApi
{
	[ViewCommandGroup]
	public class ViewOpenLinkBrowserCommand : Command
	{
		public override Image Image
		{
			get 
			{ 
				return LoadImage(typeof(Resources), "Mimic\\ViewOpenLinkBrowserCommand.Image"); 
			}
		}

		public override string MenuTitle
		{
			get { return "Link Browser"; }
		}

		/// <summary>
		/// The flags combine into Ctrl+Shift+J.
		/// </summary>
		public override Keys ShortcutKeys
		{
			get { return Keys.J | Keys.Shift | Keys.Control; }
		}

		public override string ToolTipText
		{
			get { return "Open the Link Browser window"; }
		}
	}
}
