/*
 * SoundView's editing commands and changes are driven against generated 8000 Hz mono sounds. Every
 * operation is started through a subclass of the view, so it lands in the one OperationManager the
 * test instance holds. Undo and redo on that manager are then checked to restore the exact
 * samples, frame counts and selections. The subclass also exposes the protected clipboard, wheel
 * and paint paths, so zoom and drawing can be checked on a bitmap. The last two tests start a
 * whole SoundEditor and route commands to it through CommandRouter.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using TELTATRO.AppKit;
using TELTATRO.CoreKit;
using TELTATRO.SoundEditorApi;
using TELTATRO.SoundEditorKit;
using TELTATRO.SoundKit;
using Xunit;

namespace Tests
{
	// The sound editor's changes (020), done, undone and redone through AppKit's operations with the
	// sound view as their originator.
	public class SoundEditorTests
	{
		/// <summary>
		/// Every view a test opens shares this manager, so one Undo can reverse a paste into
		/// another view, as in the cut-and-paste test.
		/// </summary>
		private readonly OperationManager mManager = new OperationManager();

		// The view as the editor has it, with the operations kept here instead of in an editor's,
		// and its clipboard commands' bodies in reach.
		private class View : SoundView
		{
			public OperationManager Manager;

			public override Operation StartOperation(string name)
			{
				// Stamps the operation with this view as originator and stores in
				// SelectionAfterUndo a clone of the selection as it stands before the change.
				Operation op = Manager.StartOperation(name);
				op.Originator = this;
				op.SelectionAfterUndo = Selection.Clone();
				return op;
			}

			public void CutToPasteboard()
			{
				Cut();
			}

			public void Paste()
			{
				PasteFromPasteboard();
			}

			public void Wheel(int delta)
			{
				// One wheel notch is a delta of 120; positive deltas zoom in, as the wheel test
				// shows.
				OnMouseWheel(new MouseEventArgs(MouseButtons.None, 0, 0, 0, delta));
			}

			public void PaintTo(Graphics g)
			{
				// Paints the whole client area onto the given Graphics, so drawing can be checked
				// on a bitmap.
				OnPaint(new PaintEventArgs(g, new Rectangle(Point.Empty, Size)));
			}
		}

		private static short[] Ramp(int frames)
		{
			short[] s = new short[frames];
			for (int i = 0; i < frames; i++)
			{
				// Sample i is i * 10 + 5, so each value shows where it came from: 205 is the
				// sample that started at index 20.
				s[i] = (short)(i * 10 + 5);
			}
			return s;
		}

		private View Open(short[] samples)
		{
			View view = new View();
			view.Manager = mManager;
			// 8000 Hz mono, which the frame counts and the one-second duration label rely on.
			view.Open(new SoundFile(SoundTests.MakeWav(8000, 1, samples)));
			return view;
		}

		private static short[] Samples(SoundView view)
		{
			byte[] data = view.SoundFile.WaveFile.DataBlock.Data;
			short[] s = new short[data.Length / 2];
			// The data block is copied raw into shorts, two bytes each.
			Buffer.BlockCopy(data, 0, s, 0, data.Length);
			return s;
		}

		private void Run(SoundView view, Change change)
		{
			// The change runs inside an operation started through the view, so it is recorded with
			// mManager and can be undone.
			Operation op = view.StartOperation("test");
			op.AddChange(change);
			op.Run();
		}

		[Fact]
		public void DeleteIsUndoneAndRedone()
		{
			short[] ramp = Ramp(100);
			View view = Open(ramp);
			// Start 19 and end 10 name the same ten frames as 10 to 19. After deleting them, index
			// 10 holds 205, the value from index 20, and the selection collapses to a point at 10.
			view.SetSelection(new Selection(19, 10));
			view.Delete();
			Assert.Equal(90, view.SoundFile.WaveFile.NumFrames);
			Assert.Equal(205, Samples(view)[10]);
			Assert.Equal(10, view.Selection.PrimaryRange.StartSample);
			Assert.False(view.Selection.HasPlayableRange);

			mManager.Undo();
			Assert.Equal(ramp, Samples(view));
			mManager.Redo();
			Assert.Equal(90, view.SoundFile.WaveFile.NumFrames);

			// The whole sound is never deleted.
			view.SetSelection(new Selection(0, 89));
			// 0 to 89 covers all 90 remaining frames, so the delete changes nothing.
			view.Delete();
			Assert.Equal(90, view.SoundFile.WaveFile.NumFrames);
		}

		[Fact]
		public void CutAudioIsPastedWhereTheOtherViewsSelectionIs()
		{
			short[] ramp = Ramp(50);
			View source = Open(ramp);
			source.SetSelection(new Selection(20, 22));
			// Frames 20 to 22 inclusive, three of 50, so 47 remain.
			source.CutToPasteboard();
			Assert.Equal(47, source.SoundFile.WaveFile.NumFrames);
			// Moving the source's selection after the cut does not change what is pasted.
			source.SetSelection(new Selection(3));

			View target = Open(new short[] { -1, -2, -3, -4 });
			target.SetSelection(new Selection(2));
			target.Paste();
			// Pasted before target frame 2, and the selection covers the three inserted frames, 2
			// to 4.
			Assert.Equal(new short[] { -1, -2, ramp[20], ramp[21], ramp[22], -3, -4 }, Samples(target));
			Assert.Equal(2, target.Selection.PrimaryRange.NormalizedStart);
			Assert.Equal(4, target.Selection.PrimaryRange.NormalizedEnd);

			mManager.Undo();
			Assert.Equal(new short[] { -1, -2, -3, -4 }, Samples(target));
			// The same copy pastes again.
			target.Paste();
			Assert.Equal(7, target.SoundFile.WaveFile.NumFrames);
		}

		[Fact]
		public void WheelZoomsInAndOutAcrossTheViewWidth()
		{
			View view = Open(new short[20000]);
			double full = view.FramesPerPixel;
			// Fully zoomed out, the 20000 frames spread over the client width.
			Assert.Equal(20000.0 / view.ClientRectangle.Width, full, 6);
			view.Wheel(120);
			view.Wheel(120);
			// Two notches in give a third of the frames per pixel, and one notch back out gives a
			// half: the zoom steps 1, 2, 3 and back to 2.
			Assert.Equal(full / 3, view.FramesPerPixel, 6);
			view.Wheel(-120);
			Assert.Equal(full / 2, view.FramesPerPixel, 6);
		}

		[Fact]
		public void InsertSilenceReplacesTheSelectionUntilUndone()
		{
			short[] ramp = Ramp(100);
			SoundView view = Open(ramp);
			Run(view, new InsertSilenceEditorChange(new Selection(40, 59), view.SoundFile, 40, 5));
			// The 100 frames lose the 20 selected from 40 to 59 and gain 40 silent frames at 40 to
			// 79, making 120. The old frame 60 now sits at 80, and the selection ends at 79.
			Assert.Equal(120, view.SoundFile.WaveFile.NumFrames);
			Assert.Equal(ramp[39], Samples(view)[39]);
			Assert.Equal(0, Samples(view)[40]);
			Assert.Equal(0, Samples(view)[79]);
			Assert.Equal(ramp[60], Samples(view)[80]);
			Assert.Equal(79, view.Selection.PrimaryRange.NormalizedEnd);

			mManager.Undo();
			Assert.Equal(ramp, Samples(view));
		}

		[Fact]
		public void AdjustVolumeWithoutSelectionChangesTheWholeSoundUntilUndone()
		{
			short[] ramp = Ramp(60);
			SoundView view = Open(ramp);
			// A point selection with no range applies the change to the whole sound, so both the
			// first and last frames double: 5 becomes 10 and 595 becomes 1190.
			Run(view, new AdjustVolumeSoundEditorChange(new Selection(7), view.SoundFile, 200, false, false, 2f, 10));
			Assert.Equal(ramp[0] * 2, Samples(view)[0]);
			Assert.Equal(ramp[59] * 2, Samples(view)[59]);

			mManager.Undo();
			Assert.Equal(ramp, Samples(view));
			mManager.Redo();
			// After the redo the whole sound is doubled again. This change touches only frames 0
			// to 9, so frame 9 reaches 32767 while frame 10 keeps the earlier doubling.
			Run(view, new AdjustVolumeSoundEditorChange(new Selection(0, 9), view.SoundFile, 100, true, false, 2f, 10));
			Assert.Equal(32767, Samples(view)[9]);
			Assert.Equal(ramp[10] * 2, Samples(view)[10]);
		}

		[Fact]
		public void ZoomedInViewDrawsTheFramesUnderEachPixel()
		{
			// Loud frames up to 430, silence after; at 4300 % a pixel holds 2.3 frames.
			short[] s = new short[20000];
			for (int i = 0; i < 430; i++)
			{
				s[i] = (short)(i % 2 == 0 ? 20000 : -20000);
			}
			View view = Open(s);
			for (int i = 0; i < 42; i++)
			{
				view.Wheel(120);
			}
			// The pixel column where the loud frames end; 20 pixels before it something is drawn,
			// 5 pixels after it the bitmap stays white.
			int edge = (int)(430 / view.FramesPerPixel);
			using (Bitmap b = new Bitmap(view.Width, view.Height))
			{
				using (Graphics g = Graphics.FromImage(b))
				{
					g.Clear(Color.White);
					view.PaintTo(g);
				}
				// A row in the lower half, which the loud frames' drawing reaches and the silent
				// part's does not.
				int y = b.Height * 5 / 8;
				Assert.NotEqual(Color.White.ToArgb(), b.GetPixel(edge - 20, y).ToArgb());
				Assert.Equal(Color.White.ToArgb(), b.GetPixel(edge + 5, y).ToArgb());
			}
		}

		[Fact]
		public void UndoAndRedoKeepTheirRangeWhenTheSelectionIsDraggedAfterwards()
		{
			// Dragging an edge of the selection changes its range in place.
			short[] ramp = Ramp(100);
			View view = Open(ramp);
			view.SetSelection(new Selection(10, 19));
			// The change is given the view's live Selection, whose end is then dragged to 49; undo
			// still restores exactly the ten frames 10 to 19.
			Run(view, new AdjustVolumeSoundEditorChange(view.Selection, view.SoundFile, 200, false, false, 2f, 10));
			view.Selection.PrimaryRange.EndSample = 49;
			mManager.Undo();
			Assert.Equal(ramp, Samples(view));

			view.SetSelection(new Selection(10, 19));
			view.Delete();
			mManager.Undo();
			// Dragging between undo and redo does not widen the redo: it deletes ten frames again,
			// leaving 90.
			view.Selection.PrimaryRange.EndSample = 49;
			mManager.Redo();
			Assert.Equal(90, view.SoundFile.WaveFile.NumFrames);
			mManager.Undo();
			Assert.Equal(ramp, Samples(view));
		}

		[Fact]
		public void PasteFromASoundOfAnotherFormatSelectsAndUndoesTheFramesInserted()
		{
			View source = new View();
			source.Manager = mManager;
			// The source is 16000 Hz stereo. Its first 200 frames, pasted into the 8000 Hz mono
			// target, come to about 100 frames, hence the range 99 to 101.
			source.Open(new SoundFile(SoundTests.MakeWav(16000, 2, SoundTests.Sine(16000, 2, 400, 500, 8000))));
			source.SetSelection(new Selection(0, 199));
			source.CutToPasteboard();

			short[] ramp = Ramp(100);
			View target = Open(ramp);
			target.SetSelection(new Selection(50));
			target.Paste();
			int inserted = target.SoundFile.WaveFile.NumFrames - 100;
			Assert.InRange(inserted, 99, 101);
			// The selection ends on the last inserted frame.
			Assert.Equal(50 + inserted - 1, target.Selection.PrimaryRange.NormalizedEnd);
			mManager.Undo();
			Assert.Equal(ramp, Samples(target));
		}

		[Fact]
		public void CommandsOfTheShownEditorReachItsSoundView()
		{
			string path = Path.Combine(Path.GetTempPath(), "sound-" + Guid.NewGuid().ToString("N") + ".wav");
			File.WriteAllBytes(path, SoundTests.MakeWav(8000, 1, Ramp(8000)));
			try
			{
				using (SoundEditor editor = new SoundEditor())
				{
					editor.StartUpUrl = new Url(path);
					editor.Init();
					editor.Run();
					editor.Show();
					System.Windows.Forms.Application.DoEvents();
					CommandContext cc = new CommandContext(new LabelDurationCommand(), null, null, true);
					// Route returns true and names the SoundView as handler, so the command passes
					// from the editor down to its view.
					Assert.True(CommandRouter.Route(editor, cc));
					Assert.IsType<SoundView>(cc.Handler);
					// Ramp(8000) at 8000 Hz is one second, shown as 0:01.00.
					Assert.Equal("Duration: 0:01.00", cc.Caption);
					editor.Close();
				}
			}
			finally
			{
				File.Delete(path);
			}
		}

		[Fact]
		public void CommandsThatNeedASoundAreDisabledWhileTheEditorHasNone()
		{
			// As when no url is given or it fails to open: the editor is shown with an empty view.
			using (SoundEditor editor = new SoundEditor())
			{
				editor.Init();
				editor.Run();
				editor.Show();
				System.Windows.Forms.Application.DoEvents();
				foreach (Command command in new Command[] { new EditSelectAllCommand(), new EditRecordCommand(), new EditInsertSilenceCommand() })
				{
					CommandContext cc = new CommandContext(command, null, null, true);
					Assert.True(CommandRouter.Route(editor, cc));
					Assert.IsType<SoundView>(cc.Handler);
					// Routing still reaches the view, and each of these commands comes back
					// disabled while the view has no sound.
					Assert.False(cc.Enabled);
				}
				editor.Close();
			}
		}
	}
}
