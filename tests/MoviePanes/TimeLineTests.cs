/*
 * Runs a TimeLineView placed in a TimeLinePaneView inside a bare Editor subclass, on one frame of
 * 4000 ms holding a rectangle, a bubble, an input box and one sound. Changes run through the
 * test's own manager with the view as originator, and each test undoes them to check that rows,
 * times and the frame's XML come back. The tests cover row order and node kinds, bar widths, time
 * and length changes, shared values in a multi-selection, zIndex reordering of the shapes' XML and
 * collection, sound removal, and moved, removed and inserted rows. TimeLineTestAccess reads a
 * sound row's private XML node by reflection.
 */
using System.Linq;
using System.Xml;
using TELTATRO.AppKit;
using TELTATRO.CoreKit;
using TELTATRO.MimicMovieEditorKit;
using TELTATRO.MimicProjectKit;
using TELTATRO.MimicTimeLineKit;
using TELTATRO.MoviePlayerKit;
using TELTATRO.XmlKit;
using Xunit;

namespace Tests
{
	// The timeline (002) on a test-made frame. Its editor can't be made here (its commands carry
	// WPF images), so the view sits in its pane in a plain editor and the operations are run here,
	// with the view as their originator.
	public class TimeLineTests
	{
		class Host : Editor
		{
			/// <summary>
			/// Host overrides only RegistryRoot, giving a fixed key for this test editor.
			/// </summary>
			public override string RegistryRoot { get { return "MoviePanesTests"; } }
		}

		const string Frame = "<Frames><Frame Name=\"F\" TimeSpan=\"4000\"><Shapes><Shapes>" +
			"<Shape Type=\"Rectangle\" Name=\"R\" StartTime=\"0\" EndTime=\"0.5\"/>" +
			"<Shape Type=\"Bubble\" Name=\"B\"/>" +
			"<Shape Type=\"InputBox\" Name=\"I\"/>" +
			"</Shapes></Shapes><Sounds><Sound SoundEffect=\"movie:none.wav\" StartTimeMS=\"500\"/></Sounds></Frame></Frames>";

		/// <summary>
		/// xUnit makes a new test-class instance for each test, so every test starts with an empty
		/// undo stack.
		/// </summary>
		readonly OperationManager mManager = new OperationManager();

		static TimeLineView Open(MimicMovieFile movie)
		{
			// The view goes into a pane and the pane into the host's body before Open, so the view
			// opens inside an editor's control tree.
			Host host = new Host();
			TimeLinePaneView pane = new TimeLinePaneView();
			host.EditorBody.Controls.Add(pane);
			TimeLineView view = new TimeLineView();
			pane.Controls.Add(view);
			view.Open(movie);
			return view;
		}

		static string Rows(TimeLineView view)
		{
			// A shape without a Name attribute shows as an empty entry.
			return string.Join(",", view.ShapeNodes.Select(n => XmlNodeWrapper.GetAttributeString(n.Source, "Name", "")));
		}

		void Run(TimeLineView view, Change change)
		{
			Operation op = mManager.StartOperation("test");
			// The view is the originator; the depth test passes null because it runs on a bare
			// shape collection without a view.
			op.Originator = view;
			op.AddChange(change);
			op.Run();
		}

		[Fact]
		public void RowsShowTheShapesTopmostFirstThenTheSounds()
		{
			using (MimicFolder dir = new MimicFolder())
			{
				TimeLineView view = Open(MovieExplorerTests.Movie(dir, Frame));

				// The XML order is R,B,I, and the rows reverse it, so I, last in the XML, comes
				// first.
				Assert.Equal("I,B,R", Rows(view));
				Assert.Equal(new[] { 0, 1, 2 }, view.ShapeNodes.Select(n => n.NodeIndex));
				Assert.Equal(1, view.SoundNodes.Count);
				Assert.True(view.SoundNodes[0].Bounds.Top >= view.ShapeNodes[2].Bounds.Bottom);
				// The bar of R runs over the first half of the frame's 4 seconds.
				TimeLineNode r = view.ShapeNodes[2];
				// R runs from fraction 0 to 0.5, so its inner bar is half the width of its row.
				Assert.Equal(r.Bounds.Width / 2, r.Inner.Width);
				Assert.Equal(4000, view.TimeLength);

				// Each kind of shape gets its own row node, kinds before the kinds they derive from.
				Assert.IsType<InputBoxTimeLineNode>(view.ShapeNodes[0]);
				Assert.IsType<BubbleTimeLineNode>(view.ShapeNodes[1]);
				Assert.IsType<RectangleTimeLineNode>(r);
			}
		}

		[Fact]
		public void TimesFrameLengthAndSoundStartAreChangedAndUndone()
		{
			using (MimicFolder dir = new MimicFolder())
			{
				MimicMovieFile movie = MovieExplorerTests.Movie(dir, Frame);
				TimeLineView view = Open(movie);
				TimeLineNode r = view.ShapeNodes[2];

				// Three changes in order: EndTime 0.75 becomes EndTimePercent 0.75,
				// TimeSpanSeconds 2.5 becomes 2500 ms, and the sound's start moves to 1500 ms; the
				// three undos revert them in reverse order.
				Run(view, new PropertyChange(r, "attribute/EndTime", "0.75"));
				Assert.Equal(0.75f, r.EndTimePercent);
				Run(view, new PropertyChange(view, "attribute/TimeSpanSeconds", "2.5"));
				Assert.Equal(2500, movie.CurrentFrameElement.TimeLength);
				Run(view, new PropertyChange(view.SoundNodes[0], "attribute/StartTimeMS", 1500));
				Assert.Equal(1500, movie.CurrentFrameElement.SoundCollection.Single().StartTimeMS);

				mManager.Undo();
				mManager.Undo();
				mManager.Undo();
				Assert.Equal(0.5f, r.EndTimePercent);
				Assert.Equal(4000, movie.CurrentFrameElement.TimeLength);
				Assert.Equal(500, movie.CurrentFrameElement.SoundCollection.Single().StartTimeMS);
			}
		}

		[Fact]
		public void RowsThatStartAtTheSameTimeShowThatTime()
		{
			using (MimicFolder dir = new MimicFolder())
			{
				TimeLineView view = Open(MovieExplorerTests.Movie(dir, Frame));
				// I and B both start at the frame's start.
				view.SelectedNode = view.ShapeNodes[0];
				view.Selection.Add(view.ShapeNodes[1]);
				// With two rows selected, the selection reports a value when both rows agree on
				// it, here a start of 0 seconds.
				Assert.Equal(0.0, view.Selection.LookupAttribute("StartTimeSeconds"));
			}
		}

		[Fact]
		public void DepthIsTheShapesPlaceAndIsUndone()
		{
			using (MimicFolder dir = new MimicFolder())
			{
				MimicMovieFile movie = MovieExplorerTests.Movie(dir, Frame);
				// R is first in the XML, so it is collection[0]; the collection is loaded straight
				// from the frame's inner shapes node.
				XmlNode shapes = movie.CurrentFrameElement.AquireInnerShapes();
				ShapeCollection collection = new ShapeCollection(null);
				collection.Load(shapes);
				Shape r = collection[0];

				// Dropping R on the top row gives it the highest zIndex: it is drawn last.
				Assert.Equal(0, r.TryGetProperty(new PropertyPath("attribute", "zIndex"), null));
				Run(null, new PropertyChange(r, "attribute/zIndex", "2"));
				Assert.Equal("B,I,R", string.Join(",", shapes.ChildNodes.Cast<XmlNode>().Select(n => XmlNodeWrapper.GetAttributeString(n, "Name", ""))));
				Assert.Same(r, collection[2]);
				mManager.Undo();
				Assert.Equal("R,B,I", string.Join(",", shapes.ChildNodes.Cast<XmlNode>().Select(n => XmlNodeWrapper.GetAttributeString(n, "Name", ""))));
				Assert.Same(r, collection[0]);
			}
		}

		[Fact]
		public void RemovedSoundComesBackOnUndo()
		{
			using (MimicFolder dir = new MimicFolder())
			{
				MimicMovieFile movie = MovieExplorerTests.Movie(dir, Frame);
				MimicFrameFile frame = movie.CurrentFrameElement;
				TimeLineView view = Open(movie);

				// Source reads the sound row's XML node, which the removal takes out of the
				// frame's sound collection.
				Run(view, new RemoveSoundObjectEditorChange(frame, view.SoundNodes[0].Source()));
				Assert.Empty(frame.SoundCollection);
				mManager.Undo();
				Assert.Equal(500, frame.SoundCollection.Single().StartTimeMS);
			}
		}

		[Fact]
		public void NodeChangesAreDoneAndUndone()
		{
			using (MimicFolder dir = new MimicFolder())
			{
				TimeLineView view = Open(MovieExplorerTests.Movie(dir, Frame));
				TimeLineNode i = view.ShapeNodes[0], b = view.ShapeNodes[1], r = view.ShapeNodes[2];

				// Undo puts a moved row back at its own place.
				Run(view, new MoveMimicTimeLineEditorChange(b, r, InsertWhere.After));
				Assert.Equal("I,R,B", Rows(view));
				mManager.Undo();
				Assert.Equal("I,B,R", Rows(view));

				Run(view, new RemoveMimicTimeLineEditorChange(i));
				Assert.Equal("B,R", Rows(view));
				mManager.Undo();
				Assert.Equal("I,B,R", Rows(view));

				// The new element is made in R's own document and has no Type, and the inserted
				// node becomes the selection until undo removes it.
				XmlElement x = r.Source.OwnerDocument.CreateElement("Shape");
				x.SetAttribute("Name", "N");
				TimeLineNode n = new GenericTimeLineNode(TELTATRO.MoviePlayerKit.Shape.CreateShape(x));
				Run(view, new InsertMimicTimeLineEditorChange(new System.Collections.Generic.List<TimeLineNode> { n }, b, InsertWhere.After));
				Assert.Equal("I,B,N,R", Rows(view));
				Assert.Same(n, view.SelectedNode);
				mManager.Undo();
				Assert.Equal("I,B,R", Rows(view));
			}
		}
	}

	static class TimeLineTestAccess
	{
		// A sound row's node, which the kit keeps to itself.
		public static XmlNode Source(this SoundTimeLineNode node)
		{
			// GetProperty with NonPublic and Instance finds the private Source property; if it
			// were renamed the lookup would return null and GetValue would throw.
			return (XmlNode)typeof(SoundTimeLineNode).GetProperty("Source", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(node);
		}
	}
}
