/*
 * Base class for link browser undo steps, giving them the LinkView that started the operation;
 * LinkView is null when the originator is not a LinkView.
 */
namespace TELTATRO.MimicLinkBrowserKit
{
	using Generic = System.Collections.Generic;
	using IO = System.IO;
	using Data = System.Data;
	using Drawing = System.Drawing;
	using Text = System.Text;
	using Forms = System.Windows.Forms;
	using AppKit = TELTATRO.AppKit;
	using CoreKit = TELTATRO.CoreKit;

	public class MimicLinkBrowserChange : AppKit.Change
	{
		public LinkView LinkView
		{
			get
			{
				return Operation.Originator as LinkView;
			}
		}
	}
}
