/*
 * Applies one volume operation to a range of a sound file as an undoable change: dynamics wins
 * over normalize, which wins over a plain percentage adjustment. Do copies the affected range
 * before changing it, and Undo writes that copy back over the same selection, so Do must run
 * before Undo.
 */
using System;
using TELTATRO.SoundKit;

namespace TELTATRO.SoundEditorKit
{
	public class AdjustVolumeSoundEditorChange : SoundEditorChange 
	{
		private SoundFile mSoundFile;
		private SoundFile mOldSoundFile;
		private int mVolumePercentage;
		private bool mNormalize;
		private bool mDynamics;
		private float mRatio;
		private int mThreshold;
	
		public AdjustVolumeSoundEditorChange( Selection sel, SoundFile f, int volumePercentage, bool normalize, bool dynamics, float ratio, int threshold ) : base( sel )
		{
			mSoundFile = f;
			mVolumePercentage = volumePercentage;
			mNormalize = normalize;
			mDynamics = dynamics;
			mRatio = ratio;
			mThreshold = threshold;
			
			// If the selection is empty, select the entire file.
			if( !mSelection.HasPlayableRange ) {
				// For a 1000-frame file this selects frames 0 through 999.
				mSelection = new Selection( 0, mSoundFile.WaveFile.NumFrames - 1 );
			}
		}

		public override void Do()
		{
			mOldSoundFile = mSoundFile.ExtractSelection( mSelection );
			if( mDynamics ) {
				mSoundFile.ApplyDynamics( mSelection, mRatio, mThreshold );
			}
			else if( mNormalize ) {
				mSoundFile.Normalize( mSelection );
			}
			else {
				mSoundFile.AdjustVolume( mSelection, mVolumePercentage );
			}
		}
			
		public override void Undo()
		{
			mSoundFile.Replace( mSelection, mOldSoundFile );
		}
	}
}
