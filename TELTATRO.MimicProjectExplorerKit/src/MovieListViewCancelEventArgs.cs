/*
 * Event data naming the MovieNode involved, with the Cancel flag inherited from CancelEventArgs.
 */
using System.ComponentModel; 
using System.Drawing.Text;
using System.Drawing.Drawing2D;
using TELTATRO;

namespace TELTATRO.MimicProjectExplorerKit
{
	public class MovieListViewCancelEventArgs : CancelEventArgs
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
