/*
 * Cancelable event data naming the FrameNode an action applies to; a handler can set the inherited
 * Cancel flag.
 */
namespace TELTATRO.MimicLinkBrowserKit
{
	using Generic = System.Collections.Generic;
	using IO = System.IO;
	using Data = System.Data;
	using Drawing = System.Drawing;
	using Text = System.Text;
	using Forms = System.Windows.Forms;
    using System.ComponentModel;
	
	/// <summary>
    /// Summary description for LinkViewCancelEventArgs.
	/// </summary>
	public class LinkViewCancelEventArgs : CancelEventArgs
	{
        private FrameNode mNode;

        public FrameNode Node
        {
            get { return mNode; }
            set { mNode = value; }
        }
	}
}
