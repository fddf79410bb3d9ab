/*
 * Wraps a WaveFile with loading, saving, editing and export operations for a sound identified by
 * an IUrl. Loading picks a reader by file extension. WAV is read directly, while MP3 is first
 * converted to wave bytes, and the resulting WaveFile then serves later edits, duration queries
 * and saves. Saving goes through SaveToMemory, which picks PCM or MP3 output from a URL's
 * extension, and the stream is then written to disk through the shared file system. The
 * parameterless constructor leaves the WaveFile unset until Load is called.
 */
using System;
using System.IO;
using TELTATRO.CoreKit;
using TELTATRO.SoundKit;
using TELTATRO.LibB3WaveUtilitiesKit;

namespace TELTATRO.SoundKit
{
    public class SoundFile
        : Controller
    {
        public enum SoundFileType { Pcm, ImaAdpcm, Mp3 }

        #region Members

        IUrl mSourceUrl;
        WaveFile mWaveFile;

        #endregion Members

        #region Properties

		public static bool Mp3CodecMissing
		{
			get { return TELTATRO.SoundKit.WaveFile.Mp3CodecMissing; }
		}

		/// <summary>
		/// Folder of the source URL, or null while no source URL is set.
		/// </summary>
		public IUrl BaseUrl
		{
			get { return mSourceUrl == null ? null : mSourceUrl.ToFolder(); }
		}

		/// <summary>
		/// This and SamplesPerSec read the WaveFile, so they need a constructor given data or a
		/// prior Load.
		/// </summary>
		public long DurationInMS
		{
			get { return mWaveFile.DurationInMS; }
		}

		public IUrl SourceUrl
		{
			get { return mSourceUrl; }
			set { mSourceUrl = value; }
		}

		public WaveFile WaveFile
		{
			get { return mWaveFile; }
		}

        public uint SamplesPerSec
        {
            get
            {
                return WaveFile.SamplesPerSec;
            }
        }

        #endregion Properties

        #region Constructors

        public SoundFile()
        {
        }

		public SoundFile(WaveFile waveFile)
		{
			mWaveFile = waveFile;
		}

        public SoundFile(byte[] waveBytes)
        {
            mWaveFile = new WaveFile(waveBytes);
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// The copy is made by round-tripping through memory: SaveToMemory(null) picks PCM, and the
        /// new instance loads that stream, so it holds its own data in PCM form.
        /// </summary>
        public SoundFile Clone()
        {
            SoundFile soundFile = new SoundFile();
            using (MemoryStream ms = SaveToMemory(null))
            {
                soundFile.Load(ms);
            }
            return soundFile;
        }

        public void AdjustVolume(Selection sel, int volumePercentage)
        {
            mWaveFile.AdjustVolume(sel, volumePercentage);
        }

        public void Normalize(Selection sel)
        {
            mWaveFile.Normalize(sel);
        }

		public void ApplyDynamics(Selection sel, float ratio, int threshold)
		{
			mWaveFile.ApplyDynamics(sel, ratio, threshold);
		}

		private WaveFile ConvertMP3ToWav(IUrl url)
        {
			using (Converter converter = new Converter())
			{
				byte[] waveBytes = converter.ConvertToBytes(url);
				// A null result from the converter becomes an exception with a localized message.
				if (waveBytes == null)
					throw new Exception(S.Get(1, "Could not open MP3. Please see the help for more information."));
				WaveFile waveFile = new WaveFile(waveBytes);
				return waveFile;
			}
        }

        public long GetTimeFromFrame(int frame)
        {
            return mWaveFile.GetTimeFromFrame(frame);
        }

        public void DeleteSelection(Selection sel)
        {
            this.WaveFile.DeleteSelection(sel);
        }

        public SoundFile ExtractSelection(Selection sel)
        {
            WaveFile wf = mWaveFile.ExtractSelection(sel);
            SoundFile sf = new SoundFile(wf);
            return sf;
        }

        public long FramesToDurationInMS(int numFrames)
        {
            return mWaveFile.FramesToDurationInMS(numFrames);
        }

        public void Insert(int startFrame, SoundFile soundFile)
        {
            WaveFile.Insert(startFrame, soundFile);
        }

        public void Load(TELTATRO.CoreKit.IUrl url)
        {
            // The extension decides the reader; any other extension throws before the current
            // WaveFile is replaced, so it stays unchanged.
            if (url.HasExtensionIn("wav"))
            {
                mWaveFile = new WaveFile();
                mWaveFile.Load(url);
            }
            else if (url.HasExtensionIn("mp3"))
            {
                mWaveFile = ConvertMP3ToWav(url);
            }
            else
            {
                throw new Exception(S.Get(2, "Unsupported sound file type: ") + url.ToString());
            }
        }

        public void Load(Stream stream)
        {
			mWaveFile = new WaveFile();
			mWaveFile.Load(stream);
        }

        public void Replace(Selection sel, SoundFile soundFile)
        {
            mWaveFile.Replace(sel, soundFile);
        }

        /// <summary>
        /// Writes to the stored source URL, whose extension also picks PCM or MP3 output, so
        /// SourceUrl must be set first.
        /// </summary>
        public void Save()
		{
			using (MemoryStream ms = SaveToMemory(mSourceUrl))
			{
				TELTATRO.CoreKit.FileSystem.Shared.WriteToDisk(ms, mSourceUrl);
			}
        }

        public void Save(TELTATRO.CoreKit.IUrl url)
        {
			using (MemoryStream ms = SaveToMemory(url))
			{
				TELTATRO.CoreKit.FileSystem.Shared.WriteToDisk(ms, url);
			}
        }

        public MemoryStream ConvertToMp3()
        {
            return WaveFile.ConvertToMp3();
        }

        public void Export(TELTATRO.CoreKit.IUrl url, int samplesPerSec)
        {
            Export(url, samplesPerSec, 1);
        }

        public void Export(TELTATRO.CoreKit.IUrl url, int samplesPerSec, int retry)
        {
            // retry counts total attempts, not extra ones; these checks run once before the loop,
            // so bad arguments are never retried.
            if (retry < 1)
                throw new ArgumentOutOfRangeException();
            if (!url.HasExtensionIn("wav;mp3"))
                throw new ArgumentException();
            if (url.HasExtensionIn("mp3"))
            {
                if (Mp3CodecMissing)
                    throw new ArgumentException(S.Get(20, "Cannot generate MP3 file. Please install an MP3 codec."));
            }

            Exception lastOc = null;
            // Each attempt resamples afresh and returns on success; a failure is remembered and
            // followed by a 100 ms pause, even after the last attempt. With retry 3 and three
            // failures, this makes three attempts, waits about 300 ms in all and then throws the
            // third exception.
            for (int i = 0; i < retry; ++i)
            {
                try
                {
                    if (url.HasExtensionIn("mp3"))
                    {
                        using (MemoryStream ms = WaveFile.Resample(samplesPerSec).ConvertToMp3())
                        {
                            TELTATRO.CoreKit.FileSystem.Shared.WriteToDisk(ms, url);
                            return;
                        }
                    }
                    else
                    {
                        WaveFile.Resample(samplesPerSec).Save(url);
                        return;
                    }
                }
                catch (Exception oc)
                {
                    lastOc = oc;
                    System.Threading.Thread.Sleep(100);
                }
            }
            throw lastOc;
        }

        public MemoryStream SaveToMemory(IUrl url)
        {
            // A null URL or any extension other than MP3 gives PCM.
            if (url != null && url.HasExtensionIn("mp3"))
                return SaveToMemory(SoundFileType.Mp3);
            else
                return SaveToMemory(SoundFileType.Pcm);
        }

        public MemoryStream SaveToMemory(SoundFileType type)
        {
            MemoryStream ret = null;

            // PCM and IMA ADPCM are both handed to the WaveFile encoder with their type, while MP3
            // goes through ConvertToMp3; any other value leaves the result null.
            switch (type)
            {
                case SoundFileType.Pcm:
                    {
                        ret = mWaveFile.SaveToMemory(type);
                        break;
                    }
                case SoundFileType.ImaAdpcm:
                    {
                        ret = mWaveFile.SaveToMemory(type);
                        break;
                    }
                case SoundFileType.Mp3:
                    {
                        ret = ConvertToMp3();
                        break;
                    }
            }



            return ret;
        }


        #endregion Methods

    }

}
