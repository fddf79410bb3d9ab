/*
 * Runs a LinkView subclass on movies built from frame XML by MovieExplorerTests.Movie, checking
 * the link arrows made from shape actions, undoable node moves and inserts, and drops carried out
 * through a MimicMovieEditor opened on the same movie. The Links subclass keeps its own
 * OperationManager and stamps each operation it starts with the view and a copy of the current
 * selection. Drop sets up, in order, the state OnDragDrop reads before calling it. Targets and
 * Names flatten nodes into comma-joined frame names so whole orders can be compared in one
 * assertion.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using TELTATRO.AppKit;
using TELTATRO.CoreKit;
using TELTATRO.MimicLinkBrowserKit;
using TELTATRO.MimicMovieEditorKit;
using TELTATRO.MimicProjectKit;
using TELTATRO.XmlKit;
using Xunit;

namespace Tests
{
	// The link browser's view (019) on a test-made movie: the arrows its shapes' actions make, the
	// node changes, and frames dropped on it going to 001's movie editor.
	public class LinkBrowserTests
	{
		class Links : LinkView
		{
			/// <summary>
			/// Operations started through this view are recorded here, so Manager.Undo reverts only
			/// those.
			/// </summary>
			public readonly OperationManager Manager = new OperationManager();

			public override Operation StartOperation(string name)
			{
				Operation op = Manager.StartOperation(name);
				// The selection is duplicated when the operation starts, so later selection
				// changes in a test don't alter what the operation restores after Do.
				op.Originator = this;
				op.SelectionAfterDo = Selection.Duplicate();
				return op;
			}

			// A drag of the node dropped after the target, as OnDragOver and OnDragDrop see it.
			public void Drop(FrameNode dragged, FrameNode target, DragDropEffects effect)
			{
				SetSelection(new Selection(dragged));
				// DraggedSelection is taken from the selection set just above, and CopyTo fills
				// the shared dragboard whose DataObject is handed to OnDragDrop below.
				DraggedSelection = Selection.Duplicate();
				CopyTo(Pasteboard.SharedDragboard);
				SetDropArrowAfter(target, Point.Empty);
				// mDropFormat is private to LinkView and is set by reflection to the target's
				// clipboard format; if the field were renamed, GetField would return null and
				// SetValue would throw.
				typeof(LinkView).GetField("mDropFormat", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(this, target.ClipboardFormat);
				// Only the last argument varies between calls, so Move or Copy decides what the
				// drop does.
				OnDragDrop(new DragEventArgs(Pasteboard.SharedDragboard.DataObject, 0, 0, 0, DragDropEffects.All, effect));
			}
		}

		static string Shape(string action, string value)
		{
			// The frame's inner shapes hold one rectangle whose action attribute (Action,
			// EndAction or FailureAction) carries the given value.
			return "<Shapes><Shapes><Shape Type=\"Rectangle\" Left=\"10\" Top=\"10\" Width=\"20\" Height=\"10\" " + action + "=\"" + value + "\"/></Shapes></Shapes>";
		}

		static Links Open(MimicFolder dir, out MimicMovieFile movie, params string[] frames)
		{
			// The movie is handed back through out so a test can check the very movie the view
			// opened.
			movie = MovieExplorerTests.Movie(dir, "<Frames>" + string.Concat(frames) + "</Frames>");
			Links view = new Links();
			view.Size = new Size(600, 400);
			view.Open(movie);
			return view;
		}

		static string Targets(FrameNode node)
		{
			// A link with no frame shows as "-".
			return string.Join(",", node.LinkedNodes.Select(l => l.LinkedFrame == null ? "-" : l.LinkedFrame.Source.Name));
		}

		static string Names(LinkView view)
		{
			return string.Join(",", view.Nodes.Cast<FrameNode>().Select(n => n.Source.Name));
		}

		[Fact]
		public void ActionsOfShapesBecomeArrowsToTheirFrames()
		{
			using (MimicFolder dir = new MimicFolder())
			{
				MimicMovieFile movie;
				Links view = Open(dir, out movie,
					"<Frame Name=\"Intro\">" + Shape("Action", "GotoFrame(3)") + "</Frame>",
					"<Frame Name=\"B\">" + Shape("EndAction", "GotoFrame(Intro)") + "</Frame>",
					"<Frame Name=\"C\">" + Shape("FailureAction", "GotoPrevious") + "</Frame>",
					"<Frame Name=\"D\">" + Shape("Action", "GotoFirst") + "</Frame>",
					"<Frame Name=\"E\">" + Shape("Action", "GotoFrame(9)") + "</Frame>");

				// The arrow to the next frame comes first, then one per action.
				Assert.Equal("B,C", Targets(view.Nodes[0]));
				// GotoFrame(3) reaches C, the third frame, so frame numbers count from 1;
				// GotoPrevious from C reaches B, and GotoFirst from D reaches Intro.
				Assert.Equal("C,Intro", Targets(view.Nodes[1]));
				Assert.Equal("D,B", Targets(view.Nodes[2]));
				Assert.Equal("E,Intro", Targets(view.Nodes[3]));
				Assert.Equal("-", Targets(view.Nodes[4]));
				// Index 1 is the action's link, after the next-frame arrow at index 0, and it
				// keeps the action text as written.
				Assert.Equal("GotoFrame(3)", view.Nodes[0].LinkedNodes[1].Action);
				// Every frame is reached from the first one and laid out.
				Assert.All(view.Nodes.Cast<FrameNode>(), n => Assert.False(n.Bounds.IsEmpty));
			}
		}

		[Fact]
		public void NodeChangesAreDoneAndUndone()
		{
			using (MimicFolder dir = new MimicFolder())
			{
				MimicMovieFile movie;
				Links view = Open(dir, out movie, "<Frame Name=\"A\"/>", "<Frame Name=\"B\"/>", "<Frame Name=\"C\"/>");

				Operation op = view.StartOperation("Move");
				op.AddChange(new MoveMimicLinkBrowserChange(view.Nodes[2], view.Nodes[0], InsertWhere.Before));
				op.Run();
				Assert.Equal("C,A,B", Names(view));
				view.Manager.Undo();
				Assert.Equal("A,B,C", Names(view));

				op = view.StartOperation("Paste");
				// Parse makes nodes from frame XML outside the view; both land after B in their
				// own order.
				op.AddChange(new InsertMimicLinkBrowserChange(view.Parse("<Frame Name=\"X\"/><Frame Name=\"Y\"/>"), view.Nodes[1], InsertWhere.After));
				op.Run();
				Assert.Equal("A,B,X,Y,C", Names(view));
				view.Manager.Undo();
				Assert.Equal("A,B,C", Names(view));
			}
		}

		[Fact]
		public void DroppedFramesAreMovedOrCopiedByTheMovieEditor()
		{
			using (MimicFolder dir = new MimicFolder())
			{
				MimicMovieFile movie;
				Links view = Open(dir, out movie, "<Frame Name=\"A\"/>", "<Frame Name=\"B\"/>", "<Frame Name=\"C\"/>", "<Frame Name=\"D\"/>");
				// The view's nodes are read again after each drop, so the indices follow the
				// reordered list: after B,C,A,D, node 3 is D and node 0 is B.
				using (MimicMovieEditor editor = new MimicMovieEditor(movie.Project))
				{
					editor.Open(movie);
					Func<string> frames = () => string.Join(",", movie.NormalFrames.Select(f => f.Name));

					// A frame dropped after another lands after it in the movie; a copy goes in after it.
					view.Drop(view.Nodes[0], view.Nodes[2], DragDropEffects.Move);
					Assert.Equal("B,C,A,D", frames());
					view.Drop(view.Nodes[3], view.Nodes[0], DragDropEffects.Move);
					Assert.Equal("B,D,C,A", frames());
					view.Drop(view.Nodes[1], view.Nodes[2], DragDropEffects.Copy);
					Assert.Equal("B,D,C,D,A", frames());
					Assert.Equal("B,D,C,D,A", Names(view));
					// The copy is undone through the editor's manager, not the view's, and only
					// the last drop is reverted.
					editor.OperationManager.Undo();
					Assert.Equal("B,D,C,A", frames());
				}
			}
		}
	}
}
