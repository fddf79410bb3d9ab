/*
 * Keeps the duration and sample rate of sound files in a process-wide cache keyed by URL, so
 * repeated queries avoid loading the whole file. Each lookup reads the file's last write time
 * first and reloads through SoundFile only when the URL is new to the cache or the file changed
 * since. The same file also defines RiffBlock, which reads and writes the RIFF header that opens a
 * WAVE file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using TELTATRO.CoreKit;

namespace TELTATRO.SoundKit
{
    public class SoundFileMetadata
    {
        #region Members

        DateTime mLastWriteTime;
        long mDurationInMS;
        uint mSamplesPerSec;

        #endregion

        #region Static Poperties

        /// <summary>
        /// Static and never cleared, so entries live as long as the process; lookups rely on IUrl's
        /// equality and hash code.
        /// </summary>
        private static Dictionary<IUrl, SoundFileMetadata> mCache = new Dictionary<IUrl, SoundFileMetadata>();
        private static Dictionary<IUrl, SoundFileMetadata> Cache
        {
            get { return mCache; }
        }

        #endregion

        #region Properties

        private DateTime LastWriteTime
        {
            get { return mLastWriteTime; }
        }

        public long DurationInMS
        {
            get { return mDurationInMS; }
        }

        public uint SamplesPerSec
        {
            get { return mSamplesPerSec; }
        }

        #endregion

        #region Constructors

        private SoundFileMetadata(DateTime lastWriteTime, long durationInMS, uint samplesPerSec)
        {
            mLastWriteTime = lastWriteTime;
            mDurationInMS = durationInMS;
            mSamplesPerSec = samplesPerSec;
        }

        #endregion Constructors

        public static SoundFileMetadata Get(TELTATRO.CoreKit.IUrl soundFileUrl)
        {
            DateTime llw = soundFileUrl.GetLastWriteTime();

            if (Cache.ContainsKey(soundFileUrl))
            {
                SoundFileMetadata sfm = Cache[soundFileUrl];
                // The comparison is strict, so a file whose write time is unchanged or earlier
                // than the cached one keeps its cached entry.
                if (sfm.LastWriteTime < llw)
                {
                    SoundFile sf = new SoundFile();
                    sf.Load(soundFileUrl);
                    // The new entry stores the write time that was read before loading.
                    SoundFileMetadata sfmBis = new SoundFileMetadata(llw, sf.DurationInMS, sf.SamplesPerSec);
                    Cache[soundFileUrl] = sfmBis;
                    return sfmBis;
                }
                else
                {
                    return sfm;
                }
            }
            else
            {
                SoundFile sf = new SoundFile();
                sf.Load(soundFileUrl);
                SoundFileMetadata sfm = new SoundFileMetadata(llw, sf.DurationInMS, sf.SamplesPerSec);
                Cache[soundFileUrl] = sfm;
                return sfm;
            }
        }
        
    }

    public class RiffBlock:Block
    {
        #region Members

        string mRiffFormat;

        #endregion Members

        #region Properties

        public string RiffFormat
        {
            get { return mRiffFormat; }
        }
        
        #endregion Properties

        #region Constructors

        public RiffBlock()
		{
            mBlockID = "RIFF";
        }

        public RiffBlock(string riffFormat)
		{
            mBlockID = "RIFF";
            mRiffFormat = riffFormat;
        }

        /// <summary>
        /// Only the format tag is copied; the block size is not.
        /// </summary>
        public RiffBlock Clone()
		{
            return new RiffBlock(mRiffFormat);
        }

        #endregion Constructors

        #region Methods

        public void Read(BinaryReader binRead)
        {
            // Reads the ID, the 32-bit size and the format in that order, and throws if the ID is
            // not RIFF or the format is not WAVE.
            mBlockID = GetNext4Chars(binRead);
            if (mBlockID != "RIFF")
                throw new Exception(S.Get(17, "Not a Riff file."));
            mBlockSize = binRead.ReadUInt32();
            mRiffFormat = GetNext4Chars(binRead);
            if (mRiffFormat != "WAVE")
                throw new Exception(S.Get(18, "Not a WAVE type RIFF file."));
        }

        public uint Write(BinaryWriter binWriter)
        {
            binWriter.Write(EncodeChars(mBlockID));
            binWriter.Write(mBlockSize);
            binWriter.Write(EncodeChars(mRiffFormat));
			// The returned count adds both tag lengths plus 4 for the size field; for RIFF and
			// WAVE this is 4 + 4 + 4 = 12.
			return Convert.ToUInt32(mBlockID.Length + mRiffFormat.Length) + 4;
        }

        #endregion Methods
        
    }
}
