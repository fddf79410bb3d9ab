/*
 * Edits a transition's duration and direction and previews it on a sample movie. On init, the four
 * direction choices are listed before the base initialization runs. The direction box is enabled
 * only for Slide, Push and Reveal, and preview animation starts off. Play writes the current
 * settings as a function call into the Transition attribute of the preview movie's second frame,
 * reloads that frame and loads the movie with animation on. Stop passes no call and loads the
 * movie with animation off. While animation is on, each value change rebuilds the preview.
 */
using System;
using System.Windows.Forms;
using TELTATRO.AppKit;
using TELTATRO.CoreKit;
using TELTATRO.CssKit;
using TELTATRO.MoviePlayerKit;
using TELTATRO.XmlKit;

namespace TELTATRO.MimicMovieEditorKit
{
	/// <summary>
	/// The settings of a frame transition (Fade, Slide, Push): its duration in seconds and, for
	/// the moving ones, its direction. The preview plays PreviewMovie, whose second frame gets
	/// the transition.
	/// </summary>
	public class TransitionEffectsDialog : Dialog
	{
		Movie mPreviewMovie;
		string mFunction;
		protected MoviePreviewControl mPreview = new MoviePreviewControl();
		CustomNumericUpDown sync_attribute_Duration = new CustomNumericUpDown();
		ComboBox sync_attribute_Direction = new ComboBox();
		Button mPlay = new Button();
		Button mStop = new Button();
		Button mOK = new Button();
		Button mCancel = new Button();

		public TransitionEffectsDialog()
		{
			Text = "Effect Properties";
			HelpSystemCSHID = "Effect_Properties_Dialog";
			ClientSize = new System.Drawing.Size(537, 294);
			MinimizeBox = false;
			Label duration = new Label();
			duration.Text = "Duration (seconds):";
			duration.SetBounds(12, 20, 110, 20);
			sync_attribute_Duration.Name = "sync_attribute_Duration";
			sync_attribute_Duration.DecimalPlaces = 2;
			sync_attribute_Duration.Increment = 0.1m;
			sync_attribute_Duration.Maximum = 60;
			sync_attribute_Duration.SetBounds(130, 18, 64, 20);
			Label direction = new Label();
			direction.Text = "Direction:";
			direction.SetBounds(12, 52, 110, 20);
			sync_attribute_Direction.Name = "sync_attribute_Direction";
			sync_attribute_Direction.DropDownStyle = ComboBoxStyle.DropDownList;
			sync_attribute_Direction.SetBounds(130, 50, 120, 21);
			mPreview.Name = "mPreview";
			mPreview.BorderStyle = BorderStyle.FixedSingle;
			mPreview.SetBounds(272, 12, 253, 200);
			mPlay.Text = "Play";
			mPlay.SetBounds(272, 218, 75, 23);
			mStop.Text = "Stop";
			mStop.SetBounds(353, 218, 75, 23);
			mOK.Name = "mOK";
			mOK.Text = "OK";
			mOK.SetBounds(369, 259, 75, 23);
			mCancel.Name = "mCancel";
			mCancel.Text = "Cancel";
			mCancel.SetBounds(450, 259, 75, 23);
			Controls.AddRange(new Control[] { duration, sync_attribute_Duration, direction, sync_attribute_Direction, mPreview, mPlay, mStop, mOK, mCancel });
			AcceptButton = mOK;
			CancelButton = mCancel;
		}

		/// <summary>The sample movie the preview plays.</summary>
		public Movie PreviewMovie
		{
			get { return mPreviewMovie; }
			set { mPreviewMovie = value; }
		}

		/// <summary>Name of the effect being edited (e.g. "Slide").</summary>
		public string Function
		{
			get { return mFunction; }
			set { mFunction = value; }
		}

		protected override void OnDialogInit(EventArgs e)
		{
			DialogItemList items = new DialogItemList();
			foreach (string d in new string[] { "LeftToRight", "RightToLeft", "TopToBottom", "BottomToTop" })
				items.Add(d, d);
			AddList(sync_attribute_Direction, items, true);
			base.OnDialogInit(e);
			// The preview starts still; only Play turns animation on, and OnValueChanged checks
			// this flag before refreshing.
			mPreview.EnableAnimations = false;
			// Only the effects that move in from a side have a direction.
			sync_attribute_Direction.Enabled = mFunction == "Slide" || mFunction == "Push" || mFunction == "Reveal";
		}

		protected override void OnValueChanged(Control c)
		{
			base.OnValueChanged(c);
			// EnableAnimations doubles as the "playing" flag, so after Stop, edits no longer rerun
			// the preview.
			if (mPreview.EnableAnimations)
				UpdatePreview();
		}

		protected override bool OnControlClicked(Control c)
		{
			if (c == mPlay)
			{
				UpdatePreview();
				return true;
			}
			if (c == mStop)
			{
				StopPreview();
				return true;
			}
			return base.OnControlClicked(c);
		}

		/// <summary>The effect as a call with the settings shown, e.g. "Slide(Duration=0.5,…)".</summary>
		public string EffectCall
		{
			get
			{
				// A fresh bag takes the dialog's original values, when there are any, then
				// NewPropertyBag's. It is turned into a call named by Function, which is null
				// unless a caller sets it.
				PropertyBag bag = new PropertyBag();
				if (PropertyBag != null)
					bag.Include(PropertyBag);
				bag.Include(NewPropertyBag);
				return bag.ToStringDictionary().ToFunctionCall(mFunction);
			}
		}

		protected virtual void UpdatePreview()
		{
			ShowEffect(EffectCall, true);
		}

		protected virtual void StopPreview()
		{
			ShowEffect(null, false);
		}

		protected virtual void ShowEffect(string call, bool play)
		{
			// The transition goes on the second frame (index 1), so a preview needs at least two
			// frames. With fewer frames, or no PreviewMovie, Play and Stop do nothing.
			if (mPreviewMovie == null || mPreviewMovie.Frames.Count < 2)
				return;
			XmlNodeWrapper.SetAttribute(mPreviewMovie.Frames[1].Root, "Transition", call);
			// The frame is reloaded so the new Transition attribute takes effect before the movie
			// is loaded into the preview.
			mPreviewMovie.Frames[1].ReloadNow();
			Play(play);
		}

		protected void Play(bool play)
		{
			// The flag is set before Load, so the reload either plays the movie or shows it still.
			mPreview.EnableAnimations = play;
			mPreview.ScaleToFit = false;
			mPreview.Load(mPreviewMovie);
		}
	}
}
