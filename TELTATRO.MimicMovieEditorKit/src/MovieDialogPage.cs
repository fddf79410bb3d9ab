/*
 * Shows a summary of the movie open in the calling editor (its location, frame count and length)
 * above a multiline comment box. The summary is filled in during dialog initialization, after the
 * base step runs. It is filled only when the caller's editor is a MimicMovieEditor with a movie
 * loaded.
 */
using System;
using System.Windows.Forms;
using TELTATRO.AppKit;
using TELTATRO.MimicProjectKit;

namespace TELTATRO.MimicMovieEditorKit
{
	/// <summary>
	/// The movie's "Basic" properties page: its file, frame count and length, and a comment.
	/// </summary>
	public class MovieDialogPage : Dialog
	{
		Label mInfo = new Label();
		TextBox sync_attribute_Comment = new TextBox();

		public MovieDialogPage()
		{
			Text = "Basic";
			Name = "Basic";
			ClientSize = new System.Drawing.Size(480, 260);
			mInfo.SetBounds(12, 12, 456, 48);
			Label comment = new Label();
			comment.Text = "Comment:";
			comment.SetBounds(12, 68, 456, 16);
			sync_attribute_Comment.Name = "sync_attribute_Comment";
			sync_attribute_Comment.Multiline = true;
			sync_attribute_Comment.ScrollBars = ScrollBars.Vertical;
			sync_attribute_Comment.SetBounds(12, 88, 456, 160);
			// Anchored on all four sides, the comment box grows with the page while the summary
			// label keeps its fixed size.
			sync_attribute_Comment.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			Controls.AddRange(new Control[] { mInfo, comment, sync_attribute_Comment });
		}

		protected override void OnDialogInit(EventArgs e)
		{
			base.OnDialogInit(e);
			MimicMovieEditor editor = CommandRouter.FindEditor(Caller) as MimicMovieEditor;
			// With no movie editor or no movie, the summary label stays empty.
			if (editor == null || editor.Movie == null)
				return;
			MimicMovieFile movie = editor.Movie;
			// Duration is read as milliseconds. For example, 125000 ms gives TotalMinutes 2.083,
			// which is floored to 2, and Seconds 5, so the label shows "2:05".
			TimeSpan length = TimeSpan.FromMilliseconds(movie.Duration);
			mInfo.Text = string.Format("File: {0}\nFrames: {1}    Length: {2:0}:{3:00}",
				movie.SourceUrl != null ? movie.SourceUrl.ToUIString() : "(not saved)",
				movie.NormalFrames.Count, Math.Floor(length.TotalMinutes), length.Seconds);
		}
	}
}
