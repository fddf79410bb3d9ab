using System.Collections.Generic;
using System.Linq;
using System.Xml;
using TELTATRO.AppKit;
using TELTATRO.CoreKit;
using TELTATRO.MimicMovieEditorKit;
using TELTATRO.MimicMovieSyncExplorerKit;
using TELTATRO.MimicMovieSyncMdiEditorApi;
using TELTATRO.MimicMovieSyncMdiEditorKit;
using TELTATRO.MimicProjectKit;
using TELTATRO.XmlKit;
using Xunit;

namespace Tests
{
	public class MovieSyncTests
	{
		static MimicMovieFile Load(string file)
		{
			MimicMovieFile movie = new MimicMovieFile(MimicProject.SharedTemporaryProject);
			movie.Load(new Url(file));
			return movie;
		}

		// The frames' names, "-" for a pseudo frame; the list and the XML must agree.
		static string Order(MimicMovieFile movie)
		{
			string list = string.Join(",", movie.NormalFrames.Select(f => f.IsPseudo ? "-" : f.Name));
			XmlNode frames = XmlNodeWrapper.AquireChild(movie.Root, "Frames");
			string xml = string.Join(",", frames.ChildNodes.Cast<XmlNode>().Select(n => XmlNodeWrapper.GetAttributeString(n, "DiffMark", null) == "Pseudo" ? "-" : XmlNodeWrapper.GetAttributeString(n, "Name", "")));
			Assert.Equal(list, xml);
			return list;
		}

		static void Run(OperationManager manager, Change change, IOperationOriginator originator = null)
		{
			Operation op = manager.StartOperation("Test");
			op.Originator = originator;
			op.AddChange(change);
			op.Run();
		}

		[Fact]
		public void PseudoFramesComeOutAndGoBackInTheirPlaces()
		{
			using (MimicFolder dir = new MimicFolder())
			{
				MimicMovieFile movie = Load(dir.Movie("New", "a", "b", "c"));
				movie.InsertPseudoFrameAt(1);
				movie.InsertPseudoFrameAt(1);
				movie.CurrentFrame = 3;
				List<MimicFrameFile> run = movie.NormalFrames.Where(f => f.IsPseudo).ToList();
				OperationManager manager = new OperationManager();

				Run(manager, new RemovePseudoFrameMovieSyncEditorChange(run));
				Assert.Equal("a,b,c", Order(movie));
				Assert.Equal("a", movie.CurrentFrameElement.Name);
				manager.Undo();
				Assert.Equal("a,-,-,b,c", Order(movie));
				Assert.Same(run[0], movie.NormalFrames[1]);
				Assert.Same(run[1], movie.NormalFrames[2]);
				Assert.Same(run[1], movie.CurrentFrameElement);
				manager.Redo();
				Assert.Equal("a,b,c", Order(movie));

				// A run at the start goes back before the first frame left.
				movie.InsertPseudoFrameAt(0);
				List<MimicFrameFile> first = new List<MimicFrameFile> { movie.NormalFrames[0] };
				Run(manager, new RemovePseudoFrameMovieSyncEditorChange(first));
				Assert.Equal("a", movie.CurrentFrameElement.Name);
				manager.Undo();
				Assert.Equal("-,a,b,c", Order(movie));

				// The removed run goes in again as a block; undo takes it out and restores the
				// current frame.
				movie.CurrentFrameElement = movie.NormalFrames[3];
				Run(manager, new InsertPseudoFrameMovieSyncEditorChange(run, 2));
				Assert.Equal("-,a,-,-,b,c", Order(movie));
				Assert.Same(run[1], movie.CurrentFrameElement);
				manager.Undo();
				Assert.Equal("-,a,b,c", Order(movie));
				Assert.Equal("c", movie.CurrentFrameElement.Name);
			}
		}

		[Fact]
		public void CopyingPropertiesFromTheOldVersionIsOneUndoableOperation()
		{
			using (MimicFolder dir = new MimicFolder())
			{
				string oldFile = dir.Write("Old.mimov", "<MimicMovie Width=\"40\" Height=\"30\" Title=\"Old title\" X=\"5\"><Variables><Variable Name=\"v\">1</Variable></Variables><Frames><Frame Name=\"a\" TimeSpan=\"1500\" OldIndex=\"4\"/></Frames></MimicMovie>");
				string newFile = dir.Write("New.mimov", "<MimicMovie Width=\"40\" Height=\"30\" Title=\"New title\" Author=\"me\" X=\"9\" OldVersion=\"" + oldFile + "\"><Frames><Frame Name=\"a\" TimeSpan=\"3000\" OldIndex=\"0\"/></Frames></MimicMovie>");
				MimicMovieFile movie = Load(newFile);
				MimicMovieFile old = movie.AquireOldVersion();
				Assert.Equal("Old title", old.LookupAttributeString("Title", null));

				// What the properties pane offers: the syncable attributes of both versions (never
				// the pairing, position or frame identity) and the child-node properties.
				string[] movieNames = old.SyncableAttributes.Concat(movie.SyncableAttributes).Select(a => a.Name).Distinct().ToArray();
				string[] frameNames = old.CurrentFrameElement.SyncableAttributes.Concat(movie.CurrentFrameElement.SyncableAttributes).Select(a => a.Name).Distinct().ToArray();
				Assert.DoesNotContain("OldVersion", movieNames);
				Assert.DoesNotContain("X", movieNames);
				Assert.DoesNotContain("OldIndex", frameNames);
				Assert.Contains("Author", movieNames);

				// The pane's operation: the checked rows' old values, on the new movie's current
				// frame and on the new movie.
				PropertyBag frameBag = new PropertyBag();
				foreach (string name in frameNames)
					frameBag["attribute", name] = old.CurrentFrameElement.LookupAttributeString(name, null);
				PropertyBag movieBag = new PropertyBag();
				foreach (string name in movieNames.Concat(new[] { "Variables" }))
					movieBag["attribute", name] = old.TryGetProperty(new PropertyPath("attribute", name), null) as string;
				OperationManager manager = new OperationManager();
				Operation op = manager.StartOperation("Copy Properties");
				op.AddChange(new PropertyChange(movie.CurrentFrameElement, frameBag));
				op.AddChange(new PropertyChange(movie, movieBag));
				op.Run();

				Assert.Equal("1500", movie.CurrentFrameElement.LookupAttributeString("TimeSpan", null));
				Assert.Equal("0", movie.CurrentFrameElement.LookupAttributeString("OldIndex", null));
				Assert.Equal("Old title", movie.LookupAttributeString("Title", null));
				Assert.Null(movie.LookupAttributeString("Author", null));
				Assert.Equal(oldFile, movie.LookupAttributeString("OldVersion", null));
				Assert.Contains("<Variable Name=\"v\">1</Variable>", (string)movie.TryGetProperty(new PropertyPath("attribute", "Variables"), null));

				manager.Undo();
				Assert.Equal("3000", movie.CurrentFrameElement.LookupAttributeString("TimeSpan", null));
				Assert.Equal("New title", movie.LookupAttributeString("Title", null));
				Assert.Equal("me", movie.LookupAttributeString("Author", null));
				Assert.DoesNotContain("Variable ", movie.TryGetProperty(new PropertyPath("attribute", "Variables"), "") as string ?? "");
			}
		}

		// The new movie (its old version beside it) open in its editor, as MovieSync opens it.
		static MimicMovieEditor OpenPair(MimicFolder dir, string oldXml, string newXml)
		{
			string oldFile = dir.Write("Old.mimov", "<MimicMovie Width=\"40\" Height=\"30\"" + oldXml + "</MimicMovie>");
			MimicMovieEditor editor = new MimicMovieEditor(MimicProject.SharedTemporaryProject);
			editor.Open(Load(dir.Write("New.mimov", "<MimicMovie Width=\"40\" Height=\"30\" OldVersion=\"" + oldFile + "\"" + newXml + "</MimicMovie>")));
			return editor;
		}

		// Edit > Copy Objects To New: the old frame's shapes replace the new frame's as a step of
		// the movie's editor, in a new Shapes node (which the editor's view loads); undo there
		// gives the new frame its own shapes back.
		[Fact]
		public void OldFramesObjectsAreCopiedToTheNewFrameAndUndone()
		{
			using (MimicFolder dir = new MimicFolder())
			using (MimicMovieSyncMdiEditor mdi = new MimicMovieSyncMdiEditor())
			using (MimicMovieEditor editor = OpenPair(dir, "><Frames><Frame Name=\"a\"><Shapes><Shapes><Shape Type=\"Rectangle\">Old</Shape></Shapes></Shapes></Frame></Frames>", "><Frames><Frame Name=\"a\"><Shapes><Shapes><Shape Type=\"Ellipse\">New</Shape></Shapes></Shapes></Frame></Frames>"))
			{
				MimicFrameFile frame = editor.Movie.CurrentFrameElement;
				XmlNode shown = frame.Shapes;
				object collection = frame.AquireShapesCollection();
				Assert.True(CommandRouter.TryInvoke(mdi, null, new EditCopyShapesToNewCommand()));
				Assert.Contains(">Old<", frame.Shapes.InnerXml);
				Assert.DoesNotContain(">New<", frame.Shapes.InnerXml);
				Assert.NotSame(shown, frame.Shapes);
				Assert.NotSame(collection, frame.AquireShapesCollection());
				Assert.Equal(1, editor.Modified);
				editor.OperationManager.Undo();
				Assert.Contains(">New<", frame.Shapes.InnerXml);
				Assert.DoesNotContain(">Old<", frame.Shapes.InnerXml);
				Assert.Equal(0, editor.Modified);
			}
		}

		// With frame rows shown, the Properties pane reloads on a movie-level copy too: no row
		// then differs, so Copy To New has nothing left to copy.
		[Fact]
		public void ThePropertiesPaneReloadsAfterACopyOfMovieRows()
		{
			using (MimicFolder dir = new MimicFolder())
			using (MimicMovieSyncMdiEditor mdi = new MimicMovieSyncMdiEditor())
			using (MimicMovieEditor editor = OpenPair(dir, " Title=\"Old\"><Frames><Frame Name=\"a\"/></Frames>", " Title=\"New\"><Frames><Frame Name=\"a\"/></Frames>"))
			{
				mdi.Init();
				mdi.Run();
				PropertiesPaneView view = (PropertiesPaneView)mdi.PaneDock.FindPane("MovieSyncProperties").View;
				view.InitiateUpdate();
				Assert.Equal(1, view.GetSelectedDifferentCount());
				Assert.True(CommandRouter.TryInvoke(view, null, new EditCopyToNewCommand()));
				Assert.Equal("Old", editor.Movie.LookupAttributeString("Title", null));
				view.InitiateUpdate();
				Assert.Equal(0, view.GetSelectedDifferentCount());
			}
		}

		// A movie closed and opened again: its old version's commands go to the new editor.
		[Fact]
		public void AReopenedMoviesOldVersionGoesToItsNewEditor()
		{
			using (MimicFolder dir = new MimicFolder())
			using (MimicMovieEditor first = OpenPair(dir, "><Frames><Frame Name=\"a\"/></Frames>", "><Frames><Frame Name=\"a\"/></Frames>"))
			using (MimicMovieEditor second = new MimicMovieEditor(MimicProject.SharedTemporaryProject))
			{
				MimicMovieFile old = first.Movie.AquireOldVersion();
				Assert.Same(first, old.Editor);
				first.PerformCloseWithoutPrompt();
				second.Open(first.Movie);
				Assert.Same(second, old.Editor);
			}
		}

		// The two frame lists of the frames pane, each the other's twin.
		static FrameListView[] Pane(MimicMovieFile oldMovie, MimicMovieFile newMovie)
		{
			FrameListView oldList = new FrameListView();
			FrameListView newList = new FrameListView();
			oldList.AlterEgo = newList;
			newList.AlterEgo = oldList;
			oldList.Open(oldMovie);
			newList.Open(newMovie);
			return new[] { oldList, newList };
		}

		static string Nodes(FrameListView view)
		{
			return string.Join(",", view.Nodes.Cast<FrameNode>().Select(n => n.Source.Name));
		}

		[Fact]
		public void FrameListChangesDoAndUndo()
		{
			using (MimicFolder dir = new MimicFolder())
			{
				MimicMovieFile oldMovie = Load(dir.Movie("Old", "a", "b", "c"));
				MimicMovieFile newMovie = Load(dir.Movie("New", "a", "b", "c", "d"));
				FrameListView[] pane = Pane(oldMovie, newMovie);
				FrameListView view = pane[1];
				OperationManager manager = new OperationManager();
				Assert.Equal("a,b,c,d", Nodes(view));

				// Move: the node leaves its place and goes next to the target; undo puts it back.
				FrameNode a = view.Nodes[0];
				Run(manager, new MoveMimicMovieSyncExplorerChange(a, view.Nodes[2], InsertWhere.After), view);
				Assert.Equal("b,c,a,d", Nodes(view));
				Assert.Same(a, view.SelectedNode);
				manager.Undo();
				Assert.Equal("a,b,c,d", Nodes(view));
				Run(manager, new MoveMimicMovieSyncExplorerChange(view.Nodes[3], view.Nodes[0], InsertWhere.Before), view);
				Assert.Equal("d,a,b,c", Nodes(view));
				manager.Undo();
				Assert.Equal("a,b,c,d", Nodes(view));

				// Insert: the fragment goes in after the target in its order; undo takes it out and
				// restores the selection.
				view.SelectedNode = view.Nodes[3];
				List<FrameNode> fragment = new List<FrameNode> { view.CreateFrameNode(newMovie.NormalFrames[1]), view.CreateFrameNode(newMovie.NormalFrames[2]) };
				Run(manager, new InsertMimicMovieSyncExplorerChange(fragment, view.Nodes[0], InsertWhere.After), view);
				Assert.Equal("a,b,c,b,c,d", Nodes(view));
				Assert.Same(fragment[1], view.SelectedNode);
				manager.Undo();
				Assert.Equal("a,b,c,d", Nodes(view));
				Assert.Equal("d", view.SelectedNode.Source.Name);

				// Remove: the next node is selected; undo puts the node back where it was.
				FrameNode b = view.Nodes[1];
				Run(manager, new RemoveMimicMovieSyncExplorerChange(b), view);
				Assert.Equal("a,c,d", Nodes(view));
				Assert.Equal("c", view.SelectedNode.Source.Name);
				manager.Undo();
				Assert.Equal("a,b,c,d", Nodes(view));
				Assert.Same(b, view.SelectedNode);
				Assert.Equal("b", pane[0].SelectedNode.Source.Name);
			}
		}

		[Fact]
		public void ShiftClickingBackOverSelectedFramesSelectsEachOnce()
		{
			using (MimicFolder dir = new MimicFolder())
			{
				FrameListView view = Pane(Load(dir.Movie("Old", "a", "b", "c")), Load(dir.Movie("New", "a", "b", "c", "d")))[1];

				// b, then Shift+d gives b..d; Shift+a then runs back over c and b.
				Selection sel = new Selection(view.Nodes[1]);
				sel.AddUpTo(view.Nodes[3]);
				sel.AddUpTo(view.Nodes[0]);
				Assert.Equal(4, sel.Count);
				Assert.Same(view.Nodes[0], sel.PrimaryNode);
			}
		}
	}
}
