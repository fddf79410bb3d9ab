/*
 * Event data that carries the MovieNode the event is about. The node is settable after
 * construction.
 */
using System;
using System.Drawing.Text;
using System.Drawing.Drawing2D;
using TELTATRO;

namespace TELTATRO.MimicProjectExplorerKit
{
	public class MovieListViewEventArgs : System.EventArgs
	{
		private MovieNode mNode;
		public MovieNode Node
		{
			get
			{
				return mNode;
			}
			set
			{
				mNode = value;
			}
		}
	}
} // end namespace TELTATRO.MimicProjectExplorerKit
