using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using TELTATRO.AppKit;
using TELTATRO.CoreKit;
using Xunit;

namespace Tests
{
	// Undo and redo of operations and property changes (AppKit's OperationManager).
	public class UndoTests
	{
		class AppendChange : Change
		{
			List<string> mList;
			string mItem;
			public AppendChange(List<string> list, string item) { mList = list; mItem = item; }
			public override void Do() { mList.Add(mItem); Operation.SelectionAfterDo = mItem; }
			public override void Undo() { mList.Remove(mItem); }
		}

		class FailingChange : Change
		{
			public override void Do() { throw new OperationAppKitException("no"); }
		}

		class Originator : IOperationOriginator
		{
			public List<string> Calls = new List<string>();
			public object Selection;
			public void OnBeforeDoOperation(Operation op) { Calls.Add("before do"); }
			public void OnAfterDoOperation(Operation op) { Calls.Add("after do"); Selection = op.SelectionAfterDo; }
			public void OnBeforeUndoOperation(Operation op) { Calls.Add("before undo"); }
			public void OnAfterUndoOperation(Operation op) { Calls.Add("after undo"); Selection = op.SelectionAfterUndo; }
		}

		class Holder : IPropertyHolder
		{
			public Dictionary<string, object> Values = new Dictionary<string, object>();
			public void SetProperty(PropertyPath path, object value) { Values[path.ToString()] = value; }
			public object TryGetProperty(PropertyPath path, object defValue)
			{
				object v;
				return Values.TryGetValue(path.ToString(), out v) ? v : defValue;
			}
		}

		[Fact]
		public void UndoTakesBackInReverseAndRedoDoesAgain()
		{
			OperationManager om = new OperationManager();
			List<string> list = new List<string>();
			Operation op = om.StartOperation("Add");
			op.AddChange(new AppendChange(list, "a"));
			op.AddChange(new AppendChange(list, "b"));
			op.Run();
			Assert.Equal(new[] { "a", "b" }, list);
			Assert.True(om.CanUndo);
			Assert.False(om.CanRedo);
			Assert.Same(op, om.FirstUndo);

			om.Undo();
			Assert.Empty(list);
			Assert.False(om.CanUndo);
			Assert.True(om.CanRedo);

			om.Redo();
			Assert.Equal(new[] { "a", "b" }, list);
			Assert.True(om.CanUndo);
			Assert.False(om.CanRedo);
		}

		[Fact]
		public void NewOperationDropsTheRedo()
		{
			OperationManager om = new OperationManager();
			List<string> list = new List<string>();
			Operation op = om.StartOperation("A");
			op.AddChange(new AppendChange(list, "a"));
			op.Run();
			om.Undo();
			op = om.StartOperation("B");
			op.AddChange(new AppendChange(list, "b"));
			op.Run();
			Assert.False(om.CanRedo);
			Assert.Equal("B", om.FirstUndo.Name);
			om.Undo();
			Assert.Empty(list);
			Assert.False(om.CanUndo);
		}

		[Fact]
		public void OriginatorGetsTheSelectionAfterDoAndUndo()
		{
			OperationManager om = new OperationManager();
			Originator view = new Originator();
			List<string> list = new List<string>();
			Operation op = om.StartOperation("Add");
			op.Originator = view;
			op.SelectionAfterUndo = "old";
			op.AddChange(new AppendChange(list, "x"));
			op.Run();
			Assert.Equal("x", view.Selection);
			om.Undo();
			Assert.Equal("old", view.Selection);
			om.Redo();
			Assert.Equal("x", view.Selection);
			Assert.Equal(new[] { "before do", "after do", "before undo", "after undo", "before do", "after do" }, view.Calls);
		}

		[Fact]
		public void AFailingChangeRollsBackAndIsNotRecorded()
		{
			OperationManager om = new OperationManager();
			List<string> list = new List<string>();
			Operation op = om.StartOperation("Bad");
			op.AddChange(new AppendChange(list, "a"));
			op.AddChange(new FailingChange());
			Assert.Throws<OperationAppKitException>(() => op.Run());
			Assert.Empty(list);
			Assert.False(om.CanUndo);
		}

		// A setter run inside a gesture starts and runs its own operation: it joins the open one,
		// and the outermost Run does all the changes as one undo step.
		[Fact]
		public void ANestedGestureIsOneUndoStep()
		{
			OperationManager om = new OperationManager();
			List<string> list = new List<string>();
			Operation op = om.StartOperation("Edit Label");
			Operation inner = om.StartOperation(null);
			Assert.Same(op, inner);
			inner.AddChange(new AppendChange(list, "a"));
			inner.Run();
			Assert.Empty(list);
			om.StartOperation(null).AddChange(new AppendChange(list, "b"));
			om.CurrentOperation.Run();
			op.Run();
			Assert.Equal(new[] { "a", "b" }, list);
			Assert.Equal("Edit Label", om.FirstUndo.Name);
			om.Undo();
			Assert.Empty(list);
			Assert.False(om.CanUndo);
		}

		// A gesture whose run fails, or that is left unrun when the program waits for input
		// again, takes in no later edit.
		[Fact]
		public void AFailedOrAbandonedOperationTakesInNoLaterEdit()
		{
			OperationManager om = new OperationManager();
			List<string> list = new List<string>();
			Operation op = om.StartOperation("Bad");
			om.StartOperation(null).AddChange(new FailingChange());
			om.CurrentOperation.Run();
			Assert.Throws<OperationAppKitException>(() => op.Run());
			Assert.Null(om.CurrentOperation);

			om.StartOperation("Left").AddChange(new AppendChange(list, "x"));
			System.Windows.Forms.Application.RaiseIdle(EventArgs.Empty);
			op = om.StartOperation("Add");
			op.AddChange(new AppendChange(list, "a"));
			op.Run();
			Assert.Equal(new[] { "a" }, list);
			Assert.Equal("Add", om.FirstUndo.Name);
			om.Undo();
			Assert.False(om.CanUndo);
		}

		[Fact]
		public void PropertyChangeUndoPutsBackTheOldValues()
		{
			OperationManager om = new OperationManager();
			Holder holder = new Holder();
			holder.Values["attribute/Color"] = "red";
			PropertyBag bag = new PropertyBag();
			bag["attribute", "Color"] = "blue";
			bag["attribute", "Width"] = 3;
			Operation op = om.StartOperation("Format");
			op.AddChange(new PropertyChange(holder, bag));
			op.Run();
			Assert.Equal("blue", holder.Values["attribute/Color"]);
			Assert.Equal(3, holder.Values["attribute/Width"]);
			Assert.Same(bag, ((PropertyChange)om.FirstUndo.Changes[0]).PropertyBag);

			om.Undo();
			Assert.Equal("red", holder.Values["attribute/Color"]);
			Assert.Null(holder.Values["attribute/Width"]);

			om.Redo();
			Assert.Equal("blue", holder.Values["attribute/Color"]);
		}
	}

	// The pasteboard asks its owner for the data only when it is read.
	public class PasteboardTests
	{
		class Owner : IPasteboardOwner
		{
			public string Data = "one";
			public int Asked;
			public bool Lost;
			public object ProvideData(string format) { Asked++; return format == "text" ? Data : null; }
			public void OnLostPasteboard(Pasteboard pb) { Lost = true; }
		}

		[Fact]
		public void DeclaredDataIsAskedWhenRead()
		{
			Pasteboard pb = Pasteboard.SharedDragboard;
			Owner owner = new Owner();
			pb.Clear();
			pb.Declare(owner, "text");
			Assert.Equal(0, owner.Asked);
			Assert.True(pb.Contains("text"));
			Assert.False(pb.Contains("image"));
			owner.Data = "two";
			Assert.Equal("two", pb.GetData("text"));
			Assert.Equal("two", pb.DataObject.GetData("text"));
			Assert.True(pb.DataObject.GetDataPresent("text"));
			Assert.Same(owner, pb.Owner);
		}

		[Fact]
		public void OwnerWillChangeKeepsTheDataOfTheCopy()
		{
			Pasteboard pb = Pasteboard.SharedDragboard;
			Owner owner = new Owner();
			pb.Clear();
			pb.Declare(owner, "text");
			pb.PasteboardOwnerWillChange(owner);
			owner.Data = "changed";
			Assert.Equal("one", pb.GetData("text"));
			Assert.Null(pb.Owner);
		}

		[Fact]
		public void ANewOwnerTakesThePasteboard()
		{
			Pasteboard pb = Pasteboard.SharedDragboard;
			Owner first = new Owner();
			Owner second = new Owner { Data = "second" };
			pb.Clear();
			pb.Declare(first, "text");
			pb.Declare(first, "MimicFrame");
			pb.Declare(second, "text");
			Assert.True(first.Lost);
			Assert.False(pb.Contains("MimicFrame"));
			Assert.Equal("second", pb.GetData("text"));
			pb.Clear();
			Assert.True(second.Lost);
			Assert.Null(pb.GetData("text"));
		}

		[Fact]
		public void TheCopyPasteboardStandsOnTheSystemClipboard()
		{
			Pasteboard pb = Pasteboard.Shared;
			Owner owner = new Owner();
			pb.Clear();
			pb.Declare(owner, "text");
			pb.Declare(owner, "MimicFrame");
			// Other programs get the text at once, as it was when copied.
			owner.Data = "two";
			Assert.Equal("one", System.Windows.Forms.Clipboard.GetText());
			Assert.Equal("one", pb.GetData("text"));
			Assert.True(pb.Contains("MimicFrame"));

			// A copy made in another program replaces this one.
			System.Windows.Forms.Clipboard.SetText("other");
			Assert.False(pb.Contains("MimicFrame"));
			Assert.True(owner.Lost);
			Assert.Equal("other", pb.GetData("text"));
		}
	}

	// Drawing through a DrawContext into a bitmap.
	public class DrawContextTests
	{
		[Fact]
		public void FillsAndTransformsLikeTheGraphics()
		{
			using (Bitmap bm = new Bitmap(40, 40))
			using (Graphics g = Graphics.FromImage(bm))
			{
				g.Clear(Color.White);
				DrawContext dc = new DrawContext(g);
				Assert.Same(g, dc.InnerGraphics);
				IDrawContextState state = dc.Save();
				dc.TranslateTransform(20, 20);
				dc.FillRectangle(Brushes.Red, new Rectangle(0, 0, 10, 10));
				dc.Restore(state);
				dc.FillRectangle(Brushes.Blue, new Rectangle(0, 0, 10, 10));
				dc.Commit();
				Assert.Equal(Color.Blue.ToArgb(), bm.GetPixel(5, 5).ToArgb());
				Assert.Equal(Color.Red.ToArgb(), bm.GetPixel(25, 25).ToArgb());
				Assert.Equal(Color.White.ToArgb(), bm.GetPixel(15, 15).ToArgb());
			}
		}

		[Fact]
		public void ClipAndImageReachTheBitmap()
		{
			using (Bitmap image = new Bitmap(4, 4))
			using (Bitmap bm = new Bitmap(40, 40))
			using (Graphics g = Graphics.FromImage(bm))
			{
				using (Graphics ig = Graphics.FromImage(image))
				{
					ig.Clear(Color.Lime);
				}
				g.Clear(Color.White);
				DrawContext dc = new DrawContext(g);
				dc.DrawImage(image, 30, 30);
				IDrawContextState state = dc.Save();
				dc.IntersectClip(new Rectangle(0, 0, 10, 40));
				dc.FillEllipse(Brushes.Black, 0, 0, 40, 40);
				dc.Restore(state);
				Assert.Equal(Color.Lime.ToArgb(), bm.GetPixel(31, 31).ToArgb());
				Assert.Equal(Color.Black.ToArgb(), bm.GetPixel(5, 20).ToArgb());
				Assert.Equal(Color.White.ToArgb(), bm.GetPixel(20, 20).ToArgb());
			}
		}

		[Fact]
		public void RoundRectAndRectangleText()
		{
			using (Bitmap bm = new Bitmap(40, 40))
			using (Graphics g = Graphics.FromImage(bm))
			{
				g.Clear(Color.White);
				GraphicsHelper.FillRoundRect(new DrawContext(g), Brushes.Green, new Rectangle(0, 0, 40, 40), 10);
				Assert.Equal(Color.White.ToArgb(), bm.GetPixel(0, 0).ToArgb());
				Assert.Equal(Color.Green.ToArgb(), bm.GetPixel(20, 20).ToArgb());
			}
			Rectangle r = new Rectangle(3, -4, 50, 60);
			Assert.Equal("3,-4,50,60", GraphicsHelper.FormatRectangle(r));
			Assert.Equal(r, GraphicsHelper.ParseRectangle(GraphicsHelper.FormatRectangle(r)));
		}
	}
}
