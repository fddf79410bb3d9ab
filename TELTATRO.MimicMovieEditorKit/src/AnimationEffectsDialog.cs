using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.ComponentModel;
using TELTATRO.XmlKit;
using TELTATRO.AppKit;
using TELTATRO.MimicControlsKit;
using TELTATRO.MoviePlayerKit;
using TELTATRO.CssKit;
using TELTATRO.CoreKit;

namespace TELTATRO.MimicMovieEditorKit
{
	/// <summary>
	/// Animation Effects Dialog Window.
	/// </summary>
	/// <remarks>
	/// <para>
	/// This dialog window is used to display properties for animation effects 
	/// in the Movie editor
	/// </para>
	/// </remarks>
	/// 
	public partial class AnimationEffectsDialog : Dialog
	{

		/// <summary>
		/// Preview movie is read and changed in place by UpdatePreview and StopPreview, which both
		/// use only frame 0, shape 0; it must be set before Play or Stop is clicked.
		/// </summary>
		private Movie mPreviewMovie;
		private PropertyPath mPropertyPath;
		private string mFunction;


		// PUBLIC PROPERTIES


		/// <summary>
		/// Movie to preview the animation effect on.
		/// </summary>
		/// <remarks>
		/// This movie should contain a frame with one shape with an image as the
		/// source attribute.
		/// </remarks>
		/// 
		public Movie PreviewMovie
		{
			get { return mPreviewMovie; }
			set { mPreviewMovie = value; }
		}


		/// <summary>
		/// Name of the animation function we are editing.
		/// </summary>
		public string Function
		{
			get { return mFunction; }
			set { mFunction = value; }
		}


		/// <summary>
		/// Path of the property we are targeting with this animation effect.
		/// </summary>
		public PropertyPath PropertyPath
		{
			get { return mPropertyPath; }
			set { mPropertyPath = value; }
		}



		/// <summary>
		/// Dialog Constructor.
		/// </summary>
		///
		public AnimationEffectsDialog()
		{
			InitializeComponent();
			HelpSystemCSHID = "Effect_Properties_Dialog";
			
		}




		/// <summary>
		/// Called if/when the user accepts input via the dialog
		/// </summary>
		/// <param name="e">Passes the arguments for the event</param>
		/// 
		protected override void OnAcceptInput(EventArgs e)
		{
			base.OnAcceptInput( e );
		}


		/// <summary>
		/// Called when the dialog is initialized.
		/// </summary>
		/// <param name="e">Passes the arguments for the event.</param>
		/// 
		protected override void OnDialogInit(EventArgs e)
		{
			base.OnDialogInit(e);
			// Animations start off so the preview shows a still frame until Play is clicked.
			mPreview.EnableAnimations = false;

			// In preview mode the input fields keep their designer state and are not enabled or
			// disabled by function name.
			if ( PreviewMode ) return;

			// Function must be set before the dialog initializes, or Equals throws on null; the
			// comparison ignores case, so "shake" also enables the fields.
			bool shakeFunction = mFunction.Equals( "Shake", StringComparison.InvariantCultureIgnoreCase );
			sync_attribute_DeltaX.Enabled = shakeFunction;
			sync_attribute_DeltaY.Enabled = shakeFunction;
			sync_attribute_Duration.Enabled = shakeFunction;

		}


		/// <summary>
		/// Called when dialog becomes visible.
		/// </summary>
		/// <param name="e">Passes the arguments for the event</param>
		/// 
		protected override void OnDialogVisible(EventArgs e)
		{
			base.OnDialogVisible(e);
		}


		/// <summary>
		///  Called whenever we need to update our UI.
		/// </summary>
		/// <param name="c">The control to update</param>
		/// 
		protected override void OnUpdateUI(Control c)
		{
			base.OnUpdateUI(c);
		}


		/// <summary>
		/// Called during input validation.
		/// </summary>
		/// <param name="e">Passes the arguments for the event</param>
		/// 
		protected override void OnValidateInput( CancelEventArgs e )
		{
			base.OnValidateInput(e);
		}


		/// <summary>
		/// Called when a controls value changes.
		/// </summary>
		/// <param name="c">The control that has fired the event</param>
		/// 
		protected override void OnValueChanged(Control c)
		{
			base.OnValueChanged(c);
			// Each value change rebuilds the preview, but only while it is already playing.
			Replay();
		}


		/// <summary>
		/// Called when a control is clicked in the dialog.
		/// </summary>
		/// <param name="c">The control how fired the event</param>
		/// 
		protected override bool OnControlClicked(Control c)
		{
			if ( c == mPlay )
			{
				UpdatePreview();
				return true;
			}
			else if ( c == mStop )
			{
				StopPreview();
				return true;
			}
			return base.OnControlClicked( c );
		}


		// PROTECTED MEMBERS...


		/// <summary>
		/// Update the preview
		/// </summary>
		/// 
		protected void UpdatePreview()
		{
			// The function call text is built from the current property bag, so the preview
			// reflects unsaved edits.
			Dictionary<string, string> dict = NewPropertyBag.ToStringDictionary();
			string call = dict.ToFunctionCall( mFunction );
			mPreviewMovie.Frames[ 0 ].Shapes[ 0 ].SetProperty( mPropertyPath, call );
			// The shape is shown from 0 to 2000 so the effect has a window to run in; StopPreview
			// clears these again.
			mPreviewMovie.Frames[ 0 ].Shapes[ 0 ].SetSourceAttribute( "StartTime", "0" );
			mPreviewMovie.Frames[ 0 ].Shapes[ 0 ].SetSourceAttribute( "EndTime",  "2000" );
			// The frame is reloaded after the attributes change and before Load so the player
			// picks up the new source.
			mPreviewMovie.Frames[ 0 ].ReloadNow();
			mPreview.EnableAnimations = true;
			mPreview.ScaleToFit = false;
			mPreview.Load( mPreviewMovie );
		}


		/// <summary>
		/// Stop the preview
		/// </summary>
		/// 
		protected void StopPreview()
		{
			Movie movie = mPreviewMovie;

			// All timing and animation attributes are cleared so the stopped preview shows the
			// plain shape.
			movie.Frames[ 0 ].Shapes[ 0 ].SetSourceAttribute( "StartTime", null );
			movie.Frames[ 0 ].Shapes[ 0 ].SetSourceAttribute( "EndTime",   null );
			movie.Frames[ 0 ].Shapes[ 0 ].SetSourceAttribute( "InAnimation", null );
			movie.Frames[ 0 ].Shapes[ 0 ].SetSourceAttribute( "OutAnimation", null );
			movie.Frames[ 0 ].Shapes[ 0 ].SetSourceAttribute( "Animation", null );

			movie.Frames[ 0 ].ReloadNow();
			mPreview.EnableAnimations = false;
			mPreview.ScaleToFit = false;
			mPreview.Load( movie );
		}


		/// <summary>
		/// Replay the last action if possible.
		/// </summary>
		/// 
		protected void Replay()
		{
			// EnableAnimations is true only between Play and Stop, so this tells whether a preview
			// is running.
			if ( mPreview.EnableAnimations )
			{
				UpdatePreview();
			}
		}

	}

}
#pragma warning restore 1591
