/*
 * Holds a capture editor pane's display and editing flags and a grid object, and saves part of
 * them under a child registry key named "View". Load must run before Save, because Load builds
 * that child key from the caller's registry and keeps it in mRegistry. Load then reads seven flags
 * and lets the grid read its own settings from the same key, and Save writes those seven flags and
 * the grid's settings back. Load and Save never touch AllowAutoGrowImageSize, DrawTrajectories,
 * DrawWarningIndicators or DrawPageBreaks, so these keep their initializer values unless a caller
 * sets them.
 */
namespace TELTATRO.CaptureEditorKit
{
	using CommonDialogsKit;
	using CoreKit;

	public class CaptureEditorPaneViewSettings
	{
		/// <summary>
		/// Only Load assigns this, and Save uses it without a null check, so Save depends on an
		/// earlier Load.
		/// </summary>
		private Registry mRegistry;
		private Griddifier mGrid = new Griddifier();
		private bool mFadeOutImage = true;
		private bool mShowShapes = true;
		private bool mFillShapes;
		private bool mAllowAutoGrowImageSize = true;
		private bool mDrawTrajectories = true;
		private bool mDrawWarningIndicators = true;
		private bool mDrawConditionIndicators = true;
		private bool mPreviewConditions;
		private bool mAutoConnect = true;
		private bool mDrawPageBreaks = true;
		private bool mShowAnchorIndicators;

		public CaptureEditorPaneViewSettings()
		{
		}

		public Griddifier Grid
		{
			get { return mGrid; }
			// If the grid is replaced after Load, Save writes the new grid's settings, not the
			// ones that were loaded.
			set { mGrid = value; }
		}

		public bool AutoConnect
		{
			get { return mAutoConnect; }
			set { mAutoConnect = value; }
		}


		public bool ShowAnchorIndicators
		{
			get { return mShowAnchorIndicators; }
			set { mShowAnchorIndicators = value; }
		}

		public bool DrawWarningIndicators
		{
			get { return mDrawWarningIndicators; }
			set { mDrawWarningIndicators = value; }
		}

		public bool DrawTrajectories
		{
			get { return mDrawTrajectories; }
			set { mDrawTrajectories = value; }
		}

		public bool DrawPageBreaks
		{
			get { return mDrawPageBreaks; }
			set { mDrawPageBreaks = value; }
		}

		public bool DrawConditionIndicators
		{
			get { return mDrawConditionIndicators; }
			set { mDrawConditionIndicators = value; }
		}

		public bool PreviewConditions
		{
			get { return mPreviewConditions; }
			set { mPreviewConditions = value; }
		}

		public bool AllowAutoGrowImageSize
		{
			get { return mAllowAutoGrowImageSize; }
			set { mAllowAutoGrowImageSize = value; }
		}

		public bool FadeOutImage
		{
			get { return mFadeOutImage; }
			set { mFadeOutImage = value; }
		}

		public bool FillShapes
		{
			get { return mFillShapes; }
			set { mFillShapes = value; }
		}

		public bool ShowShapes
		{
			get { return mShowShapes; }
			set { mShowShapes = value; }
		}

		public void Load(Registry parent)
		{
			// Each GetBool call passes the field's current value as its fallback, so the
			// initializers act as the defaults on a fresh key: true for FadeOutImage and false for
			// FillShapes.
			mRegistry = new Registry(parent, "View");

			// Editor
			mFadeOutImage = mRegistry.GetBool("FadeOutImage", mFadeOutImage);
			mShowShapes = mRegistry.GetBool("ShowShapes", mShowShapes);
			mFillShapes = mRegistry.GetBool("FillShapes", mFillShapes);
			mShowAnchorIndicators = mRegistry.GetBool("ShowAnchorIndicators", mShowAnchorIndicators);
			mDrawConditionIndicators = mRegistry.GetBool("DrawConditionIndicators", mDrawConditionIndicators);
			mPreviewConditions = mRegistry.GetBool("PreviewConditions", mPreviewConditions);
			mAutoConnect = mRegistry.GetBool("AutoConnect", mAutoConnect);

			// The grid reads from the same "View" key after the flags, and Save writes in the same
			// order.
			mGrid.LoadSettings(mRegistry);
		}

		public void Save()
		{
			// Editor
			mRegistry.Set("FadeOutImage", mFadeOutImage);
			// These property getters return the same fields that the neighbouring lines read
			// directly.
			mRegistry.Set("ShowShapes", this.ShowShapes);
			mRegistry.Set("FillShapes", this.FillShapes);
			mRegistry.Set("ShowAnchorIndicators", mShowAnchorIndicators);
			mRegistry.Set("DrawConditionIndicators", mDrawConditionIndicators);
			mRegistry.Set("PreviewConditions", mPreviewConditions);
			mRegistry.Set("AutoConnect", mAutoConnect);

			mGrid.SaveSettings(mRegistry);
		}
	}
}
