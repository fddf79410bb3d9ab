/*
 * Runs a FrameListView subclass on movies written to a temporary folder and loaded into the shared
 * temporary project. Movie is internal so the other test classes build their movies the same way.
 * Explorer returns its own manager from OperationManager, so the Run helper's StartOperation and
 * the tests' Undo go through the same manager. The tests check that nodes follow the movie's
 * normal or master frames, that selection and current frame track each other, and that insert,
 * move and remove changes restore both order and selection on undo.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using TELTATRO.AppKit;
using TELTATRO.CoreKit;
using TELTATRO.MimicMovieExplorerKit;
using TELTATRO.MimicProjectKit;
using TELTATRO.XmlKit;
using Xunit;

namespace Tests
{
	// The movie explorer's frame list (023) on a test-made movie, with its operations kept here
	// instead of in an explorer editor's.
	public class MovieExplorerTests
	{
		class Explorer : FrameListView
		{
			/// <summary>
			/// Each Explorer has its own manager, so undo in one test touches only that view's
			/// operations.
			/// </summary>
			public readonly OperationManager Manager = new OperationManager();

			public Explorer(MimicFrameFileType type) : base(type)
			{
				Size = new Size(400, 3000);
			}

			public override OperationManager OperationManager
			{
				get { return Manager; }
			}
		}

		internal static MimicMovieFile Movie(MimicFolder dir, string frames)
		{
			MimicMovieFile movie = new MimicMovieFile(MimicProject.SharedTemporaryProject);
			// The file sits inside its .mimovf folder; the 80 by 60 movie size sets the shape of
			// the frames, and the given XML becomes the movie element's children.
			movie.Load(new Url(dir.Write("M.mimovf/M.mimov", "<MimicMovie Width=\"80\" Height=\"60\">" + frames + "</MimicMovie>")));
			return movie;
		}

		static string Names(FrameListView view)
		{
			return string.Join(",", view.Nodes.Cast<FrameNode>().Select(n => n.Source.Name));
		}

		static void Run(FrameListView view, Change change)
		{
			// StartOperation reaches the overridden OperationManager, which is why
			// view.Manager.Undo reverts what this runs.
			Operation op = view.StartOperation("test");
			op.AddChange(change);
			op.Run();
		}

		[Fact]
		public void NodesFollowTheListAndSelectionSetsTheCurrentFrame()
		{
			using (MimicFolder dir = new MimicFolder())
			{
				// Two explorers of different types open the same movie, each listing only its own
				// kind of frame.
				MimicMovieFile movie = Movie(dir, "<Frames><Frame Name=\"A\"/><Frame Name=\"B\"/><Frame Name=\"C\"/></Frames><MasterFrames><Frame Name=\"M\"/></MasterFrames>");
				Explorer frames = new Explorer(MimicFrameFileType.Normal);
				frames.Open(movie);
				Explorer masters = new Explorer(MimicFrameFileType.Master);
				masters.Open(movie);

				Assert.Equal("A,B,C", Names(frames));
				Assert.Equal("M", Names(masters));
				// Laid out as thumbnails of the movie's shape, one row each in a narrow pane.
				Assert.True(frames.Nodes[1].Bounds.Top >= frames.Nodes[0].Bounds.Bottom);
				Assert.Equal(new[] { 0, 1, 2 }, frames.Nodes.Cast<FrameNode>().Select(n => n.NodeIndex));

				// Selecting a frame selects its node and sets the movie's current frame to its
				// index; setting the selection directly does the same.
				frames.SelectFrame(movie.NormalFrames[2]);
				Assert.Same(frames.Nodes[2], frames.SelectedNode);
				Assert.Equal(2, movie.CurrentFrame);
				frames.SetSelection(new Selection(frames.Nodes[0]));
				Assert.Equal(0, movie.CurrentFrame);
			}
		}

		[Fact]
		public void PastedFramesAreInsertedAfterTheTargetAndUndone()
		{
			using (MimicFolder dir = new MimicFolder())
			{
				Explorer view = new Explorer(MimicFrameFileType.Normal);
				view.Open(Movie(dir, "<Frames><Frame Name=\"A\"/><Frame Name=\"B\"/></Frames>"));

				view.SetSelection(new Selection(view.Nodes[0]));
				// Parse keeps only Frame elements, so the Sound in between yields no node.
				List<FrameNode> nodes = view.Parse("<Frame Name=\"X\"/><Sound/><Frame Name=\"Y\"/>");
				Assert.Equal(new[] { "X", "Y" }, nodes.Select(n => n.Source.Name));
				Run(view, new InsertMimicMovieExplorerChange(nodes, view.Nodes[0], InsertWhere.After));
				Assert.Equal("A,X,Y,B", Names(view));
				// After an insert the last inserted node is selected; undo gives the earlier
				// selection back.
				Assert.Equal("Y", view.SelectedNode.Source.Name);

				view.Manager.Undo();
				Assert.Equal("A,B", Names(view));
				Assert.Equal("A", view.SelectedNode.Source.Name);
			}
		}

		[Fact]
		public void MovedAndRemovedNodesGoBackWhereTheyWere()
		{
			using (MimicFolder dir = new MimicFolder())
			{
				Explorer view = new Explorer(MimicFrameFileType.Normal);
				view.Open(Movie(dir, "<Frames><Frame Name=\"A\"/><Frame Name=\"B\"/><Frame Name=\"C\"/></Frames>"));

				Run(view, new MoveMimicMovieExplorerChange(view.Nodes[0], view.Nodes[2], InsertWhere.After));
				Assert.Equal("B,C,A", Names(view));
				view.Manager.Undo();
				Assert.Equal("A,B,C", Names(view));

				// Removing B selects the node that followed it; undo puts B back in its place and
				// selects it again.
				Run(view, new RemoveMimicMovieExplorerChange(view.Nodes[1]));
				Assert.Equal("A,C", Names(view));
				Assert.Equal("C", view.SelectedNode.Source.Name);
				view.Manager.Undo();
				Assert.Equal("A,B,C", Names(view));
				Assert.Equal("B", view.SelectedNode.Source.Name);
			}
		}
	}
}
