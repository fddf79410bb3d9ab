/*
 * A WinForms dialog page that edits a frame's display time, its pause-at-end flag and its
 * transition effect, and previews the chosen transition. OnDialogInit fills the transition list.
 * LoadFromPropertyBag and SaveToPropertyBag move the "iattribute/Transition" value between that
 * list and a property bag. The Properties button opens TransitionEffectsDialog on the selected
 * effect and writes the edited parameters back as a function-call string. Play and Stop each
 * rebuild a two-frame sample movie from the current selection and reload the preview, with
 * animations on or off.
 */
#region using
using System;

using TELTATRO.CoreKit;
using TELTATRO.XmlKit;
using System.Windows.Forms;
using System.ComponentModel;
using TELTATRO.CaptureEditorKit;
using TELTATRO.MoviePlayerKit;
using TELTATRO.ControlsKit;
using TELTATRO.MimicProjectKit;
using TELTATRO.CaptureEditorApi;
using TELTATRO.MoviePlayerKit.UserInterface;
using TELTATRO.AppKit;
using TELTATRO.MoviePlayerKit.Providers.Gl;
using TELTATRO.XmlFormatKit;
using TELTATRO.MimicControlsKit;
#endregion 

namespace TELTATRO.MimicMovieEditorKit
{
	public class FrameTransitionDialogPage : TELTATRO.AppKit.Dialog
	{
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.ListBox mTransition;
		private System.Windows.Forms.Button mProperties;
		private System.Windows.Forms.Label label1;
		private CustomNumericUpDown sync_attribute_TimeSpanSeconds;
		private System.Windows.Forms.Label mLabel;
		private System.Windows.Forms.CheckBox sync_attribute_PauseAtEnd;
		private System.Windows.Forms.GroupBox groupBox4;
		private System.Windows.Forms.Button mStop;
		private System.Windows.Forms.Button mPlay;
		private TELTATRO.MoviePlayerKit.MoviePreviewControl mPreview;
		private System.Windows.Forms.Label label2;

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null )
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.label7 = new System.Windows.Forms.Label();
			this.mTransition = new System.Windows.Forms.ListBox();
			this.mProperties = new System.Windows.Forms.Button();
			this.label1 = new System.Windows.Forms.Label();
			this.sync_attribute_TimeSpanSeconds = new TELTATRO.AppKit.CustomNumericUpDown();
			this.mLabel = new System.Windows.Forms.Label();
			this.sync_attribute_PauseAtEnd = new System.Windows.Forms.CheckBox();
			this.groupBox4 = new System.Windows.Forms.GroupBox();
			this.mStop = new System.Windows.Forms.Button();
			this.mPlay = new System.Windows.Forms.Button();
			this.mPreview = new TELTATRO.MoviePlayerKit.MoviePreviewControl();
			this.label2 = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this.sync_attribute_TimeSpanSeconds)).BeginInit();
			this.groupBox4.SuspendLayout();
			this.SuspendLayout();
			// 
			// label7
			// 
			this.label7.AutoSize = true;
			this.label7.Location = new System.Drawing.Point(15, 106);
			this.label7.Name = "label7";
			this.label7.Size = new System.Drawing.Size(87, 13);
			this.label7.TabIndex = 4;
			this.label7.Text = "Transition Effect:";
			// 
			// mTransition
			// 
			this.mTransition.FormattingEnabled = true;
			this.mTransition.Location = new System.Drawing.Point(18, 122);
			this.mTransition.Name = "mTransition";
			this.mTransition.Size = new System.Drawing.Size(149, 82);
			this.mTransition.TabIndex = 5;
			// 
			// mProperties
			// 
			this.mProperties.Location = new System.Drawing.Point(173, 181);
			this.mProperties.Name = "mProperties";
			this.mProperties.Size = new System.Drawing.Size(129, 23);
			this.mProperties.TabIndex = 7;
			this.mProperties.Text = "Effect Properties...";
			this.mProperties.UseVisualStyleBackColor = true;
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(106, 37);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(47, 13);
			this.label1.TabIndex = 2;
			this.label1.Text = "seconds";
			// 
			// sync_attribute_TimeSpanSeconds
			// 
			this.sync_attribute_TimeSpanSeconds.DecimalPlaces = 1;
			this.sync_attribute_TimeSpanSeconds.DecimalValue = new decimal(new int[] {
            1,
            0,
            0,
            0});
			this.sync_attribute_TimeSpanSeconds.Location = new System.Drawing.Point(18, 35);
			this.sync_attribute_TimeSpanSeconds.Maximum = new decimal(new int[] {
            1000000,
            0,
            0,
            0});
			this.sync_attribute_TimeSpanSeconds.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            65536});
			this.sync_attribute_TimeSpanSeconds.MultiPropertyValue = new decimal(new int[] {
            1,
            0,
            0,
            0});
			this.sync_attribute_TimeSpanSeconds.Name = "sync_attribute_TimeSpanSeconds";
			this.sync_attribute_TimeSpanSeconds.Size = new System.Drawing.Size(82, 20);
			this.sync_attribute_TimeSpanSeconds.TabIndex = 1;
			this.sync_attribute_TimeSpanSeconds.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
			// 
			// mLabel
			// 
			this.mLabel.AutoSize = true;
			this.mLabel.Location = new System.Drawing.Point(15, 19);
			this.mLabel.Name = "mLabel";
			this.mLabel.Size = new System.Drawing.Size(183, 13);
			this.mLabel.TabIndex = 0;
			this.mLabel.Text = "Specify the display time for this frame:";
			// 
			// sync_attribute_PauseAtEnd
			// 
			this.sync_attribute_PauseAtEnd.AutoSize = true;
			this.sync_attribute_PauseAtEnd.CheckAlign = System.Drawing.ContentAlignment.TopLeft;
			this.sync_attribute_PauseAtEnd.Location = new System.Drawing.Point(18, 61);
			this.sync_attribute_PauseAtEnd.Name = "sync_attribute_PauseAtEnd";
			this.sync_attribute_PauseAtEnd.Size = new System.Drawing.Size(353, 30);
			this.sync_attribute_PauseAtEnd.TabIndex = 3;
			this.sync_attribute_PauseAtEnd.Text = "Pause movie at end of frame\r\n(for use with frames pending user action on buttons," +
    " input boxes, etc.)";
			this.sync_attribute_PauseAtEnd.ThreeState = true;
			this.sync_attribute_PauseAtEnd.UseVisualStyleBackColor = true;
			// 
			// groupBox4
			// 
			this.groupBox4.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.groupBox4.Controls.Add(this.mStop);
			this.groupBox4.Controls.Add(this.mPlay);
			this.groupBox4.Controls.Add(this.mPreview);
			this.groupBox4.Location = new System.Drawing.Point(18, 210);
			this.groupBox4.Name = "groupBox4";
			this.groupBox4.Size = new System.Drawing.Size(396, 207);
			this.groupBox4.TabIndex = 8;
			this.groupBox4.TabStop = false;
			this.groupBox4.Text = "Preview";
			// 
			// mStop
			// 
			this.mStop.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.mStop.Location = new System.Drawing.Point(88, 174);
			this.mStop.Name = "mStop";
			this.mStop.Size = new System.Drawing.Size(75, 23);
			this.mStop.TabIndex = 2;
			this.mStop.Text = "Stop";
			this.mStop.UseVisualStyleBackColor = true;
			// 
			// mPlay
			// 
			this.mPlay.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.mPlay.Location = new System.Drawing.Point(7, 174);
			this.mPlay.Name = "mPlay";
			this.mPlay.Size = new System.Drawing.Size(75, 23);
			this.mPlay.TabIndex = 1;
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
			this.mPreview.TabIndex = 0;
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(173, 122);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(246, 26);
			this.label2.TabIndex = 6;
			this.label2.Text = "If you select (default), the transition effect specified\r\nin the Movie Properties " +
    "dialog will be used.";
			// 
			// FrameTransitionDialogPage
			// 
			this.ClientSize = new System.Drawing.Size(438, 441);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.groupBox4);
			this.Controls.Add(this.sync_attribute_PauseAtEnd);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.sync_attribute_TimeSpanSeconds);
			this.Controls.Add(this.mLabel);
			this.Controls.Add(this.mProperties);
			this.Controls.Add(this.mTransition);
			this.Controls.Add(this.label7);
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(446, 475);
			this.Name = "FrameTransitionDialogPage";
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
			this.Text = "Transition";
			((System.ComponentModel.ISupportInitialize)(this.sync_attribute_TimeSpanSeconds)).EndInit();
			this.groupBox4.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion





		/// <summary>
		/// Set once in the constructor. When true, OnDialogInit disables the timing and transition
		/// controls, and OnUpdateUI keeps Properties disabled; sync_attribute_PauseAtEnd is never
		/// disabled, so pause-at-end stays editable.
		/// </summary>
		private readonly bool mSelectionContainsVideo;


		private bool SelectionContainsVideo
		{
			get { return mSelectionContainsVideo; }
		}


		/// <summary>
		/// The flag is stored before InitializeComponent and is read only in OnDialogInit and
		/// OnUpdateUI, so it cannot change while the page is open.
		/// </summary>
		public FrameTransitionDialogPage(bool selectionContainsVideo)
		{
			mSelectionContainsVideo = selectionContainsVideo;
			InitializeComponent();
		}

		protected override void OnDialogInit(EventArgs e)
		{
			base.OnDialogInit(e);
			if (SelectionContainsVideo)
			{
				mProperties.Enabled = false;
				mTransition.Enabled = false;
				groupBox4.Enabled = false;
				mLabel.Enabled = false;
				label1.Enabled = false;
				label2.Enabled = false;
				label7.Enabled = false;
				sync_attribute_TimeSpanSeconds.Enabled = false;			
			}
			// Clearing first keeps a repeated init from duplicating entries. Effect entries carry
			// values such as "none" or "Fade()", which SetTransition later matches by prefix and
			// OnUpdateUI compares against.
			ClearList( mTransition );
			AddDefaultList( mTransition );
			AddAsIsList( mTransition );
			AddList( mTransition, "none", "(no effect)" );
			AddList( mTransition, "Fade()", "Fade" );
			AddList( mTransition, "Slide()", "Slide" );
			AddList( mTransition, "Push()", "Push" );
		}

		protected override void OnDialogVisible(EventArgs e)
		{
			base.OnDialogVisible(e);
		}

		protected override void OnAcceptInput(EventArgs e)
		{
			base.OnAcceptInput(e);
		}

		protected override void OnValidateInput(System.ComponentModel.CancelEventArgs e)
		{
			base.OnValidateInput(e);
		}

		protected override bool OnControlClicked(Control c)
		{
			if( c == mProperties )
			{

				using( TransitionEffectsDialog dialog = new TransitionEffectsDialog() )
				{
					// An empty selection reads as null and is treated as "none". If
					// FrameTransition.Create returns null, the dialog still opens but without
					// Function or PropertyBag, and its result is ignored.
					string tname = GetControlString( mTransition );
					if( tname == null )
						tname = "none";
					FrameTransition transition = FrameTransition.Create( null, tname );
					if( transition != null )
					{
						dialog.Function = transition.Name;
						dialog.PropertyBag = new LazyPropertyBag( transition );
					}
					dialog.PreviewMovie = GetPreviewMovie();
					DialogResult result = dialog.Run( this );
					if( result == DialogResult.OK && transition != null )
					{
						// The original and newly edited bags are merged into one, then rendered as
						// a call named after the transition. SetTransition reselects the matching
						// list item and stores this full string as its value, and Replay restarts
						// the preview only if it is already animating.
						PropertyBag sum = new PropertyBag();
						sum.Include( dialog.PropertyBag );
						sum.Include( dialog.NewPropertyBag );
						string newstr = sum.ToStringDictionary().ToFunctionCall( transition.Name );
						SetTransition( newstr );
						RunOperation( mTransition );
						Replay();
					}
				}
				return true;
			}
			if( c == mPlay )
			{
				UpdatePreview();
				return true;
			}
			if( c == mStop )
			{
				StopPreview();
				return true;
			}
			return base.OnControlClicked( c );
		}


		protected override void OnUpdateUI(Control c)
		{
			base.OnUpdateUI(c);
			string transition = GetControlString( mTransition );
			// Enabled only for a real effect: not for null, "none" or "(as is)", and never when
			// the selection contains video.
			mProperties.Enabled = !SelectionContainsVideo && transition != null && transition != "none" && transition != "(as is)";
		}

		protected override void LoadFromPropertyBag(PropertyBag bag)
		{
			base.LoadFromPropertyBag(bag);
			SetTransition( bag[ "iattribute/Transition" ] );
		}

		protected void SetTransition( object val )
		{
			// Null skips prefix matching and goes straight to SetControl.
			if( val == null )
			{
				SetControl( mTransition, val );
				return;
			}
			string newvalstr = val.ToString();
			// Only text before the first "(" is matched, so "Fade(x)" selects the item starting
			// with "Fade". A "(" at index 0, as in "(as is)", keeps the whole string. The first
			// matching item gets the full value and is selected; with no match, the selection is
			// left unchanged.
			if( newvalstr.IndexOf( "(" ) > 0 )
				newvalstr = newvalstr.Substring( 0, newvalstr.IndexOf( "(" ) );
			foreach( DialogItem item in mTransition.Items )
			{
				if( item != null && item.StartsWith( newvalstr ) )
				{
					item.Value = val;
					mTransition.SelectedItem = item;
					break;
				}
			}
		}

		public override void SaveToPropertyBag(PropertyBag bag)
		{
			base.SaveToPropertyBag(bag);
			// When the list holds the as-is value, nothing is written for the transition.
			if( !MultiplePropertyValue.IsAsIsValue( GetControl( mTransition ) ) )
			{
				string newstr = GetControlString( mTransition );
				SaveToBag( mTransition, bag, new PropertyPath( "iattribute/Transition" ), newstr );
			}
		}

		public Movie GetPreviewMovie()
		{
			string newstr = GetControlString( mTransition );
			// "(as is)" becomes null, the same value the first frame uses for Transition.
			if( newstr == "(as is)" )
				newstr = null;
			CaptureEditorPaneView view = (CaptureEditorPaneView)RootDialog.Caller;
			Movie movie = new Movie();
			movie.InnerSize = new System.Drawing.Size(88, 79);
			// The first frame shows a fixed image with TimeSpan "200". The second frame shows
			// another image entered with the selected transition, so playing the movie shows the
			// effect between them.
			System.Xml.XmlNode firstFrame = movie.Document.CreateElement( "Frame" );
            TELTATRO.XmlKit.XmlNodeWrapper.SetAttribute(firstFrame, "TimeSpan", "200");
            TELTATRO.XmlKit.XmlNodeWrapper.SetAttribute(firstFrame, "TimeSpanned", "True");
            TELTATRO.XmlKit.XmlNodeWrapper.SetAttribute(firstFrame, "Transition", null);
            TELTATRO.XmlKit.XmlNodeWrapper.SetAttribute(firstFrame, "Bitmap", new Url("resources:Images/CaptureEditor/PreviewSimonSad.bmp").ToString());
			movie.AddFrame( firstFrame );
			System.Xml.XmlNode secondFrame = movie.Document.CreateElement( "Frame" );
            TELTATRO.XmlKit.XmlNodeWrapper.SetAttribute(secondFrame, "TimeSpanned", "True");
            TELTATRO.XmlKit.XmlNodeWrapper.SetAttribute(secondFrame, "Transition", newstr);
            TELTATRO.XmlKit.XmlNodeWrapper.SetAttribute(secondFrame, "Bitmap", new Url("resources:Images/CaptureEditor/PreviewSimon.bmp").ToString());
			movie.AddFrame(secondFrame);
			return movie;
		}

		protected void UpdatePreview()
		{
			Movie movie = GetPreviewMovie();
			mPreview.EnableAnimations = true;
			mPreview.ScaleToFit = false;
			mPreview.Load( movie );
		}

		protected void StopPreview()
		{
			Movie movie = GetPreviewMovie();
            // Frames[1] is the second frame built by GetPreviewMovie. Setting its Animation to
            // "none" and turning animations off loads a still copy of the movie in place of the
            // running one.
            TELTATRO.XmlKit.XmlNodeWrapper.SetAttribute(movie.Frames[1].Root, "Animation", "none");
			mPreview.EnableAnimations = false;
			mPreview.ScaleToFit = false;
			mPreview.Load( movie );
		}

		protected void Replay()
		{
			// EnableAnimations is set true only by UpdatePreview and false by StopPreview and the
			// designer, so Replay reloads only between Play and Stop.
			if( mPreview.EnableAnimations )
				UpdatePreview();
		}
	}
}
