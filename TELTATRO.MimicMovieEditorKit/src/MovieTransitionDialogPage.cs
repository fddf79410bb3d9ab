/*
 * Dialog page that picks the movie's default transition effect and previews it. The list holds a
 * default entry plus four effects keyed by call text such as "Fade()". SetTransition selects an
 * item by the part of a stored value before "(" and keeps the full value, with arguments, on that
 * item. The properties button edits those arguments through TransitionEffectsDialog and writes
 * them back as a new call. The preview is a two-frame movie built from bundled bitmaps, and its
 * second frame uses the selected transition.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using TELTATRO.AppKit;
using TELTATRO.CoreKit;
using TELTATRO.XmlKit;

using TELTATRO.CaptureEditorKit;
using TELTATRO.MoviePlayerKit;
using System.Xml;


namespace TELTATRO.MimicMovieEditorKit
{
	public class MovieTransitionDialogPage : Dialog
	{
		/// <summary>
		/// Fixed at construction; when true, the transition controls are disabled and the
		/// properties button stays off.
		/// </summary>
		private readonly bool mSelectionContainsVideo;
		private IContainer components = null;
		private Label label7;
		private ListBox mTransition;
		private Button mProperties;
		private GroupBox groupBox4;
		private Button mStop;
		private Button mPlay;
		private MoviePreviewControl mPreview;
		private Label label1;

		private bool SelectionContainsVideo {
			get { return mSelectionContainsVideo; }
		}

		public MovieTransitionDialogPage(bool selectionContainsVideo)
		{
			mSelectionContainsVideo = selectionContainsVideo;
			InitializeComponent();
		}

		protected override void OnDialogInit(System.EventArgs e)
		{
			base.OnDialogInit(e);

			if (SelectionContainsVideo) {
				mProperties.Enabled = false;
				mTransition.Enabled = false;
				groupBox4.Enabled = false;
				label1.Enabled = false;
				label7.Enabled = false;
			}

			// The list is rebuilt on each init, so entries never accumulate.
			ClearList(mTransition);
			AddDefaultList(mTransition);
 
			AddList(mTransition, "none", "(no effect)");
			AddList(mTransition, "Fade()", "Fade");
			AddList(mTransition, "Slide()", "Slide");
			AddList(mTransition, "Push()", "Push");
		}

		protected override void OnDialogVisible(System.EventArgs e)
		{
			base.OnDialogVisible (e);
		}

		protected override void OnAcceptInput(System.EventArgs e)
		{
			base.OnAcceptInput(e);
		}

		protected override void OnValidateInput(System.ComponentModel.CancelEventArgs e)
		{
			base.OnValidateInput(e);
		}

		protected override bool OnControlClicked(System.Windows.Forms.Control c)
		{
			if (c == mProperties) {
				using (TransitionEffectsDialog dlg = new TransitionEffectsDialog()) {
					string transKey = GetControlString(mTransition);
					// No selection is treated as "none".
					if (transKey == null) transKey = "none";

					// When Create returns null, the dialog still runs but its result is not
					// applied.
					FrameTransition trans = FrameTransition.Create(null, transKey);
					if (trans != null) {
						dlg.Function = trans.Name;
						dlg.PropertyBag = new LazyPropertyBag(trans);
					}


					dlg.PreviewMovie = GetPreviewMovie();
					DialogResult r = dlg.Run(this);
					if (r == DialogResult.OK && trans != null) {
						// The edited bag becomes a call on the same function name and is stored on
						// the selected item. It is then applied, and the preview restarts only if
						// it is playing.
						SetTransition(dlg.NewPropertyBag.ToStringDictionary().ToFunctionCall(trans.Name));
						RunOperation(mTransition);
						Replay();
					}
				}
				return true;
			}
			else if (c == mPlay) {
				UpdatePreview();
				return true;
			}
			else if (c == mStop) {
				StopPreview();
				return true;
			}
			return base.OnControlClicked (c);
		}

		protected override void OnUpdateUI(System.Windows.Forms.Control c)
		{
			base.OnUpdateUI (c);


			string transKey = GetControlString(mTransition);
			// Only a real effect has properties to edit, so the button is disabled for no
			// selection and for "none"; with video it stays disabled as in OnDialogInit.
			mProperties.Enabled = (SelectionContainsVideo || transKey == null || transKey == "none") ? false : true;
		}

		protected override void LoadFromPropertyBag(PropertyBag bag)
		{
			base.LoadFromPropertyBag (bag);

			object transKey = bag["iattribute/Transition"];
			SetTransition(transKey);
		}

		/// <summary>
		/// Example: "Push(x)" is cut to "Push", and the first item whose StartsWith matches is
		/// selected and given the full "Push(x)" as its value. A value with no "(" or with "(" at
		/// index 0 is used whole. If no item matches, the selection is left unchanged.
		/// </summary>
		protected void SetTransition(object val) {
			if (val == null) {
				SetControl(mTransition, val);
			}
			else {
				string tr = val.ToString();
				if (tr.IndexOf("(") > 0) {
					tr = tr.Substring(0, tr.IndexOf("("));
				}

				foreach (DialogItem item in mTransition.Items) {
					if (item != null && item.StartsWith(tr)) {
						item.Value = val;
						mTransition.SelectedItem = item;
						break;
					}
				}

			}
		}

		public override void SaveToPropertyBag(PropertyBag bag)
		{
			base.SaveToPropertyBag (bag);

			// Nothing is saved while the control holds the as-is marker, so the existing attribute
			// stays untouched.
			if (!MultiplePropertyValue.IsAsIsValue(GetControl(mTransition))) {
				string transKey = GetControlString(mTransition);
				SaveToBag(mTransition, bag, new PropertyPath("iattribute/Transition"), transKey);
			}
		}

		/// <summary>
		/// Requires the caller to be a CaptureEditorPaneView. The first frame lasts 200 with no
		/// transition; the second carries the selected key, so playback shows the effect going from
		/// the first bitmap to the second.
		/// </summary>
		public Movie GetPreviewMovie() {
			string transKey = GetControlString(mTransition);

			CaptureEditorPaneView srcView = (CaptureEditorPaneView)RootDialog.Caller;
			Movie movie = new Movie();
			movie.InnerSize = new Size(88, 79);

			XmlNode frame = movie.Document.CreateElement("Frame");
			XmlNodeWrapper.SetAttribute(frame, "TimeSpan", "200");
			XmlNodeWrapper.SetAttribute(frame, "TimeSpanned", "True");
			XmlNodeWrapper.SetAttribute(frame, "Transition", null);
			XmlNodeWrapper.SetAttribute(frame, "Bitmap", new Url("resources:Images/CaptureEditor/PreviewSimonSad.bmp").ToString());
			movie.AddFrame(frame);

			XmlNode frame2 = movie.Document.CreateElement("Frame");
			XmlNodeWrapper.SetAttribute(frame2, "TimeSpanned", "True");
			XmlNodeWrapper.SetAttribute(frame2, "Transition", transKey);
			XmlNodeWrapper.SetAttribute(frame2, "Bitmap", new Url("resources:Images/CaptureEditor/PreviewSimon.bmp").ToString());
			movie.AddFrame(frame2);

			return movie;
		}

		protected void UpdatePreview() {
			Movie movie = GetPreviewMovie();
			mPreview.EnableAnimations = true;
			mPreview.ScaleToFit = false;
			mPreview.Load(movie);
		}

		/// <summary>
		/// Loads the same movie with animations off and the second frame's Animation set to "none".
		/// </summary>
		protected void StopPreview() {
			Movie movie = GetPreviewMovie();
			XmlNodeWrapper.SetAttribute(movie.Frames[1].Root, "Animation", "none");

			mPreview.EnableAnimations = false;
			mPreview.ScaleToFit = false;
			mPreview.Load(movie);
		}

		/// <summary>
		/// EnableAnimations serves as the playing flag: Play sets it and Stop clears it.
		/// </summary>
		protected void Replay() {
			if (mPreview.EnableAnimations) {
				UpdatePreview();
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		private void InitializeComponent()
		{
			this.label7 = new System.Windows.Forms.Label();
			this.mTransition = new System.Windows.Forms.ListBox();
			this.mProperties = new System.Windows.Forms.Button();
			this.groupBox4 = new System.Windows.Forms.GroupBox();
			this.mStop = new System.Windows.Forms.Button();
			this.mPlay = new System.Windows.Forms.Button();
			this.mPreview = new TELTATRO.MoviePlayerKit.MoviePreviewControl();
			this.label1 = new System.Windows.Forms.Label();
			this.groupBox4.SuspendLayout();
			this.SuspendLayout();
			// 
			// label7
			// 
			this.label7.AutoSize = true;
			this.label7.Location = new System.Drawing.Point(12, 9);
			this.label7.Name = "label7";
			this.label7.Size = new System.Drawing.Size(87, 13);
			this.label7.TabIndex = 35;
			this.label7.Text = "Transition Effect:";
			// 
			// mTransition
			// 
			this.mTransition.FormattingEnabled = true;
			this.mTransition.Location = new System.Drawing.Point(15, 25);
			this.mTransition.Name = "mTransition";
			this.mTransition.Size = new System.Drawing.Size(149, 82);
			this.mTransition.TabIndex = 36;
			// 
			// mProperties
			// 
			this.mProperties.Location = new System.Drawing.Point(170, 84);
			this.mProperties.Name = "mProperties";
			this.mProperties.Size = new System.Drawing.Size(129, 23);
			this.mProperties.TabIndex = 41;
			this.mProperties.Text = "Effect Properties...";
			this.mProperties.UseVisualStyleBackColor = true;
			// 
			// groupBox4
			// 
			this.groupBox4.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
						| System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.groupBox4.Controls.Add(this.mStop);
			this.groupBox4.Controls.Add(this.mPlay);
			this.groupBox4.Controls.Add(this.mPreview);
			this.groupBox4.Location = new System.Drawing.Point(15, 113);
			this.groupBox4.Name = "groupBox4";
			this.groupBox4.Size = new System.Drawing.Size(396, 207);
			this.groupBox4.TabIndex = 51;
			this.groupBox4.TabStop = false;
			this.groupBox4.Text = "Preview";
			// 
			// mStop
			// 
			this.mStop.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.mStop.Location = new System.Drawing.Point(88, 174);
			this.mStop.Name = "mStop";
			this.mStop.Size = new System.Drawing.Size(75, 23);
			this.mStop.TabIndex = 45;
			this.mStop.Text = "Stop";
			this.mStop.UseVisualStyleBackColor = true;
			// 
			// mPlay
			// 
			this.mPlay.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.mPlay.Location = new System.Drawing.Point(7, 174);
			this.mPlay.Name = "mPlay";
			this.mPlay.Size = new System.Drawing.Size(75, 23);
			this.mPlay.TabIndex = 44;
			this.mPlay.Text = "Play";
			this.mPlay.UseVisualStyleBackColor = true;
			// 
			// mPreview
			// 
			this.mPreview.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
						| System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.mPreview.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.mPreview.EnableAnimations = false;
			this.mPreview.Location = new System.Drawing.Point(6, 19);
			this.mPreview.MovieUrl = null;
			this.mPreview.Name = "mPreview";
			this.mPreview.ScaleToFit = false;
			this.mPreview.Size = new System.Drawing.Size(384, 148);
			this.mPreview.TabIndex = 43;
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(170, 25);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(235, 39);
			this.label1.TabIndex = 52;
			this.label1.Text = "The transition effect that is set in this dialog will\r\nbe used for any frames using the (default) setting\r\nin the Frame Properties dialog.";
			// 
			// MovieTransitionDialogPage
			// 
			this.ClientSize = new System.Drawing.Size(438, 353);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.groupBox4);
			this.Controls.Add(this.mProperties);
			this.Controls.Add(this.mTransition);
			this.Controls.Add(this.label7);
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(446, 387);
			this.Name = "MovieTransitionDialogPage";
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
			this.Text = "Transition";
			this.groupBox4.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion

	}
}
