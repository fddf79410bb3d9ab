/*
 * Reads, edits and writes RIFF wave audio held as a RIFF header, a format block, a data block and
 * any other chunks. Loading parses chunks from a stream and decodes IMA ADPCM data to PCM through
 * AudioCompressionManager, so the in-memory data ends up as the PCM that the format block
 * describes. Editing methods pass the format block to the data block so it can interpret frames
 * and samples. Saving writes the blocks back and patches the RIFF size. Resample, ADPCM export and
 * MP3 export convert through unmanaged format handles, and each of these handles is freed in a
 * finally block.
 */
using Dalretro.Audio;
using TELTATRO.CoreKit;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;

namespace TELTATRO.SoundKit
{
    /**
     * @brief       Represents a wave audio file.
     */
    public class WaveFile
    {
        #region Fields
        /// <summary>
        /// Sample rate taken straight from the format block, so it needs mFmtBlock to be set.
        /// </summary>
        internal uint SamplesPerSec
        {
            get { return mFmtBlock.SamplesPerSec; }
        }

        /// <summary>
        /// PCM sample data; it stays null after the parameterless constructor until Load finds a
        /// data chunk.
        /// </summary>
        DataBlock       mDataBlock;
        /// <summary>
        /// Format block used to interpret mDataBlock; after loading an IMA ADPCM file it describes
        /// the decoded PCM, not the file's original encoding.
        /// </summary>
        FmtBlock        mFmtBlock;
        RiffBlock       mRiffBlock;

        /// <summary>
        /// Chunks other than fmt and data, kept so that SaveToMemory can write them back; Load
        /// appends to this list and never clears it.
        /// </summary>
        List<OtherBlock> mOtherBlocks   = new List<OtherBlock>();
        #endregion Fields

        #region Properties
        
        /// <summary>
        /// True when the compression manager reports no MPEG Layer 3 formats at all; Mp3CodecExists
        /// checks for one specific sample rate instead.
        /// </summary>
        public static bool Mp3CodecMissing
        {
            get
            {
                FormatDetails[]         detailsList     = null;
                IntPtr                  handle          = IntPtr.Zero;

                try
                {
                    // Each returned FormatDetails carries an unmanaged FormatHandle that this code
                    // frees itself, so the list must be freed even after the return below.
                    detailsList                 = AudioCompressionManager.GetFormatList(WaveFormats.WAVE_FORMAT_MPEGLAYER3);
                    return        detailsList.Length == 0;
                }
                finally
                {
                    // The finally block runs after the return value is computed, so every handle
                    // is released whether the check succeeds or GetFormatList throws.
                    if (detailsList != null)
                    {
                        foreach (FormatDetails details in detailsList)
                        {
                            handle                  = details.FormatHandle;
                            if (handle      != IntPtr.Zero)
                            {
                                Marshal.FreeHGlobal(handle);
                            }
                        }
                    }
                }
            }
        }

        public DataBlock DataBlock
        { get { return mDataBlock; } }

        /// <summary>
        /// Converts the frame count to milliseconds by integer division, e.g. 4410 frames at 44100
        /// Hz gives 100 ms.
        /// </summary>
        public long DurationInMS
        { get { return GetTimeFromFrame(NumFrames); } }

        public FmtBlock FormatBlock
        { get { return mFmtBlock; } }

        public RiffBlock RiffBlock
        { get { return mRiffBlock; } }

        /// <summary>
        /// Frames are counted as data bytes divided by BlockAlign, the bytes per frame across all
        /// channels: 17640 bytes of 16-bit stereo (BlockAlign 4) gives 4410 frames. Returns 0 when
        /// there is no data block, but it still needs mFmtBlock once data exists.
        /// </summary>
        public int NumFrames
        {
            get
            {
                int     result          = 0;
                if (mDataBlock             != null)
                {
                    result                  = (int)(mDataBlock.BlockSize / mFmtBlock.BlockAlign);
                }
                return result;
            }
        }
        #endregion Properties
    
        #region Public methods

        /**
         * @brief   Creates a new WaveFile.
         */
        public WaveFile()
        {}

        /**
        * @brief   Creates a new WaveFile.
        * @param[in]   fmtBlock    The Format Block to use
        * @note Prefer to use other constructors when possible
        */
        public WaveFile(FmtBlock fmtBlock)
        : this(fmtBlock, null)
        { }

        /**
        * @brief   Creates a new WaveFile.
        * @param[in]   fmtBlock    The Format Block to use
        * @param[in]   data        Byte array where: 
        *       data[0] is the first byte of the first sample of the first channel, 
        *       data[fmtBlock.BitsPerSample / 8] is the first byte of the second sample of the first channel
        */
        public WaveFile(FmtBlock fmtBlock, byte[] data)
        {
            // A new file always gets a fresh "WAVE" RIFF header and an empty data block, so the
            // editing methods have a non-null block to work on even when no bytes are given.
            mRiffBlock                      = new RiffBlock("WAVE");
            mFmtBlock                       = fmtBlock;
            mDataBlock                      = new DataBlock(0);

            // With bytes given, the empty block is replaced by one sized to the array and filled
            // from it; the bytes must already be in the layout fmtBlock describes.
            if (data != null)
            {
                mDataBlock                  = new DataBlock(data.Length);
                mDataBlock.ReadFromDataBytes(data);
            }

            mOtherBlocks                    = new List<OtherBlock>();
        }

        /**
         * @brief   Creates a new WaveFile
         * @param[in]   riffBlock       The Riff block to use
         * @param[in]   fmtBlock        The Fmt block to use
         * @param[in]   dataBlock       The Data block to use
         * @param[in]   otherBlocks     The Other block to use
         */
        public WaveFile(RiffBlock riffBlock, FmtBlock fmtBlock, DataBlock dataBlock, List<OtherBlock> otherBlocks)
        {
            // The blocks are stored as passed in, with no checks, so the caller must keep fmtBlock
            // consistent with dataBlock and pass a non-null list.
            mRiffBlock                      = riffBlock;
            mFmtBlock                       = fmtBlock;
            mDataBlock                      = dataBlock;
            mOtherBlocks                    = otherBlocks;
        }

        /// <summary>
        /// Parses a complete wave file image by wrapping the bytes in a stream and running Load on
        /// it.
        /// </summary>
        public WaveFile(byte[]  waveBytes)
        {
            using(MemoryStream      ms      = new MemoryStream(waveBytes))
            {
                Load(ms);
            }
        }

        /// <summary>
        /// Looks for an installed MPEG Layer 3 format whose sample rate equals samplesPerSec,
        /// reading each candidate's WaveFormat from its handle.
        /// </summary>
        public static bool Mp3CodecExists(int samplesPerSec)
        {
            FormatDetails[]         detailsList     = null;
            
            try
            {
                detailsList                 = AudioCompressionManager.GetFormatList(WaveFormats.WAVE_FORMAT_MPEGLAYER3);
                foreach (FormatDetails details in detailsList)
                {
                    WaveFormat              waveFormat      = AudioCompressionManager.GetWaveFormat(details.FormatHandle);
                    if (waveFormat.nSamplesPerSec           == samplesPerSec)
                    {
                        // Returning here still runs the finally block below, so the handles of all
                        // listed formats are freed before the result reaches the caller.
                        return true;
                    }
                }
            }
            finally
            {
                if (detailsList != null)
                {
                    foreach (FormatDetails details in detailsList)
                    {
                        IntPtr handle                   = details.FormatHandle;
                        if (handle                      != IntPtr.Zero)
                        {
                            Marshal.FreeHGlobal(handle);
                        }
                    }
                }
            }
            return false;
        }

        public long GetTimeFromFrame(int frame)
        {
            // Multiplying by 1000L does the math in long, so a large frame count times 1000 cannot
            // overflow int; the division truncates, e.g. 4409 frames at 44100 Hz gives 99 ms.
            return frame * 1000L / mFmtBlock.SamplesPerSec;
        }

        public int GetSampleValue(int frameIndex, int channel)
        {
            return mDataBlock.GetSampleValue(frameIndex, channel, mFmtBlock);
        }
        #endregion Public methods
  
        #region Dynamics
        /// <summary>
        /// The edit methods in these regions hand the format block to the data block so it can find
        /// frames, channels and sample widths in the raw bytes.
        /// </summary>
        public void AdjustVolume(Selection sel, int volumePercentage)
        {
            mDataBlock.AdjustVolume(sel, volumePercentage, mFmtBlock);
        }
        #endregion Dynamics
        #region Dynamics - Normalize
        public void Normalize(Selection sel)
        {
            mDataBlock.Normalize(sel, mFmtBlock);
        }
        #endregion Dynamics - Normalize
        #region Dynamics - Dynamics
        public void ApplyDynamics(Selection sel, float ratio, int threshold)
        {
            mDataBlock.ApplyDynamics(sel, ratio, threshold, mFmtBlock);
        }
        #endregion Dynamics - Dynamics
        #region Insert/Delete
        /**
         * @return The number of frames that were inserted.
         */
        public int InsertSilence(int startFrame, int duration)
        {
            // The duration is in milliseconds and becomes frames first, e.g. 500 ms at 22050 Hz
            // inserts 11025 frames; that frame count is returned.
            int     insertedFrames      = DurationInMSToFrames(duration);
            mDataBlock.InsertSilence(startFrame, insertedFrames, mFmtBlock);
            return insertedFrames;
        }

        private int DurationInMSToFrames(long durationInMS)
        {
            // Computed in double and truncated toward zero by the cast: 250 ms at 44100 Hz is 0.25
            // * 44100 = 11025 frames.
            int     numFrames       = (int)((durationInMS / 1000d) * mFmtBlock.SamplesPerSec);
            return  numFrames;
        }

        public long FramesToDurationInMS(int numFrames)
        {
            // Divides by frames per millisecond and truncates, e.g. 11025 frames at 44100 Hz is
            // 11025 / 44.1 = 250 ms.
            long    durationInMS    = (long)(numFrames / (mFmtBlock.SamplesPerSec / 1000d));
            return  durationInMS;
        }
        
        /// <summary>
        /// Builds a new WaveFile from Clone copies of the header, format and other blocks and from
        /// the frames the selection covers; this file's own format block is used to locate those
        /// frames.
        /// </summary>
        public WaveFile ExtractSelection(Selection sel)
        {
            RiffBlock               riffBlock       = mRiffBlock.Clone();
            FmtBlock                fmtBlock        = mFmtBlock.Clone();
            DataBlock               dataBlock       = mDataBlock.ExtractSelection(sel, mFmtBlock);
            List<OtherBlock>        otherBlocks     = new List<OtherBlock>();
            foreach (OtherBlock otherBlock in mOtherBlocks)
            {
                otherBlocks.Add(otherBlock.Clone());
            }

            WaveFile               waveFile        = new WaveFile(riffBlock,
            fmtBlock,
            dataBlock,
            otherBlocks);
            return         waveFile;
        }

        public void DeleteSelection(Selection sel)
        {
            // Each range in the selection is deleted separately, in the order the selection
            // enumerates them.
            foreach (Range range in sel)
            {
                mDataBlock.DeleteFrames(range, mFmtBlock);
            }
        }
        #endregion Insert/Delete

        #region Save/Load
        /// <summary>
        /// Returns a new WaveFile at samplesPerSec and leaves this one unchanged. Source and target
        /// formats are both found by querying the compression manager with a WaveFormat built from
        /// the current format block.
        /// </summary>
        public WaveFile Resample(int samplesPerSec)
        {
            IntPtr                  sourceFormatHandle      = IntPtr.Zero;
            IntPtr                  destFormatHandle        = IntPtr.Zero;
            try
            {
                WaveFormat              sourceWaveFormat        = new WaveFormat();

                // The WaveFormat fields are filled one by one from the format block, narrowing
                // each value to the field's short or int type.
                sourceWaveFormat.wFormatTag                     = (short)FormatBlock.FmtTag;
                sourceWaveFormat.nChannels                      = (short)FormatBlock.Channels;
                sourceWaveFormat.nAvgBytesPerSec                = (int)FormatBlock.AverageBytesPerSec;
                sourceWaveFormat.nBlockAlign                    = (short)FormatBlock.BlockAlign;
                sourceWaveFormat.wBitsPerSample                 = (short)FormatBlock.BitsPerSample;
                sourceWaveFormat.nSamplesPerSec                 = (int)FormatBlock.SamplesPerSec;

                WaveFormat              pcmWaveFormat           = sourceWaveFormat;
            
                FormatDetails[]         details     = null;
                try
                {
                    details                     = AudioCompressionManager.GetFormatList(sourceWaveFormat);
                    // Only the first matching format is kept; if the list is empty this indexing
                    // throws, and the outer finally still frees any handle already taken.
                    sourceFormatHandle          = details[0].FormatHandle;
                }
                finally
                {
                    if (details != null)
                    {
                        foreach (FormatDetails detail in details)
                        {
                            // Every listed handle except the kept one is freed here; the kept
                            // handle is freed in the outer finally after the conversion.
                            if (detail.FormatHandle != sourceFormatHandle)
                            {
                                Marshal.FreeHGlobal(detail.FormatHandle);
                            }
                        }
                    }
                    details                     = null;
                }
                // The target query uses the same format fields as the source, with only the sample
                // rate changed.
                pcmWaveFormat.nSamplesPerSec                    = samplesPerSec;
                try
                {
                    details                     = AudioCompressionManager.GetFormatList(pcmWaveFormat);
                    destFormatHandle            = details[0].FormatHandle;
                }
                finally
                {
                    if (details != null)
                    {
                        foreach (FormatDetails detail in details)
                        {
                            IntPtr      ptr         = detail.FormatHandle;
                            if (ptr != destFormatHandle)
                            {
                                Marshal.FreeHGlobal(ptr);
                            }
                        }
                    }
                    details = null;
                }

                FormatDetails[]         list    = AudioCompressionManager.GetFormatList(WaveFormats.WAVE_FORMAT_MPEGLAYER3);
            
                // The new file's format block is built from the target handle's bytes, so it
                // matches what the converted data actually holds.
                byte[]                  formatBytes     = AudioCompressionManager.FormatBytes(destFormatHandle);

                FmtBlock                fmtBlock        = new FmtBlock();
                fmtBlock.ReadFromFormatBytes(formatBytes);


                // Converts the whole data block in a single call; the result becomes the data of
                // the returned file.
                byte[]                  result          = AudioCompressionManager.Convert(sourceFormatHandle, destFormatHandle, mDataBlock.Data, false);
                return new WaveFile(fmtBlock, result);
            }
            finally
            {
                    
                if (sourceFormatHandle          != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(sourceFormatHandle);
                }
                if (destFormatHandle            != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(destFormatHandle);
                }
            }
        }

        
        /// <summary>
        /// Inserts another sound's audio at startFrame; the data block receives this file's format
        /// so it knows the target layout.
        /// </summary>
        public void Insert(int startFrame, SoundFile soundFile)
        {
            mDataBlock.InsertSoundFile(startFrame, soundFile, mFmtBlock);
        }
        
        /// <summary>
        /// Opens the file read-only and shares it for reading, then parses it with the stream
        /// overload.
        /// </summary>
        public void Load(IUrl inFilepath)
        {
            using(FileStream            fs      = new FileStream(inFilepath.ToFileSystemPath(), FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                Load(fs);
            }
        }

        /// <summary>
        /// Reads the RIFF header, then walks the chunks: a 4-character id picks how each chunk is
        /// parsed. Disposing the BinaryReader also closes the stream passed in.
        /// </summary>
        public void Load(Stream fs)
        {
            using(BinaryReader reader = new BinaryReader(fs))
            {
                try
                {
                    mRiffBlock                      = new RiffBlock();
                    mRiffBlock.Read(reader);

                    bool compressed = false;
                    IntPtr sourceFormatHandle = IntPtr.Zero;
                    IntPtr destFormatHandle = IntPtr.Zero;
                    try
                    {
                        // The loop runs while PeekChar returns a positive value; it stops at the
                        // end of the stream (-1) and also when the next byte reads as zero.
                        while (reader.PeekChar() > 0)
                        {
                            string          id              = Block.GetNext4Chars(reader);
                            switch(id)
                            {
                            case "fmt ":
                                mFmtBlock               = new FmtBlock();
                                mFmtBlock.Read(reader);
                                // IMA ADPCM input is decoded during loading: the format found here
                                // is swapped for a compatible PCM format, and the data chunk is
                                // converted later using both handles.
                                if (mFmtBlock.FmtTag    == WaveFormats.WAVE_FORMAT_IMA_ADPCM)
                                {
                                    compressed  = true;

                                    long            pos         = fs.Position;
                                    // Steps back over the fmt payload just read to get its raw
                                    // bytes. This assumes FmtBlock.Read leaves the stream right
                                    // after BlockSize bytes of payload.
                                    fs.Position                 -= mFmtBlock.BlockSize;
                                    int              size        = (int)mFmtBlock.BlockSize;
                                    byte[]          bytes       = new byte[size];
                                    fs.Read(bytes, 0, size);

                                    // If a second fmt chunk appears, the handles made for the
                                    // first one are freed before they are replaced.
                                    if (sourceFormatHandle != IntPtr.Zero)
                                    {
                                        Marshal.FreeHGlobal(sourceFormatHandle);
                                    }

                                    sourceFormatHandle          = Marshal.AllocHGlobal(size);
                                    Marshal.Copy(bytes, 0, sourceFormatHandle, size);

                                    if (destFormatHandle        != IntPtr.Zero)
                                    {
                                        Marshal.FreeHGlobal(destFormatHandle);
                                    }
                                    // Asks the compression manager for a PCM format compatible
                                    // with the ADPCM source; mFmtBlock is then rebuilt from that
                                    // format, so the loaded file is described as PCM.
                                    destFormatHandle            = AudioCompressionManager.GetCompatibleFormat(sourceFormatHandle, AudioCompressionManager.PcmFormatTag);
                                    byte[] convertedBytes       = AudioCompressionManager.FormatBytes(destFormatHandle);
                                    mFmtBlock                  = new FmtBlock();
                                    mFmtBlock.ReadFromFormatBytes(convertedBytes);

                                    // Restores the position saved before the rewind, so the chunk
                                    // loop goes on from the end of the fmt chunk.
                                    fs.Position                 = pos;
                                }
                                break;

                            case "data":
                                // The data chunk can only be decoded with a format already known,
                                // so a data chunk that comes before any fmt chunk raises an error
                                // whose message comes from S.Get.
                                if (mFmtBlock                   == null)
                                    throw new System.Exception(S.Get(19, "Found data block before fmt block."));

                                DataBlock       dataBlock       = new DataBlock(0);
                                dataBlock.Read(reader);
                                // Compressed data is converted right away with the handles from
                                // the fmt chunk; both handles are freed in the finally block once
                                // the loop ends.
                                if (compressed)
                                {
                                    byte[]  data                = AudioCompressionManager.Convert(sourceFormatHandle, destFormatHandle, dataBlock.Data, false);
                                    dataBlock.ReadFromDataBytes(data);
                                }
                                mDataBlock                      = dataBlock;
                                break;

                            default:
                                // Any unrecognised chunk is kept whole as an OtherBlock, so
                                // SaveToMemory can write it back.
                                OtherBlock          otherBlock      = new OtherBlock(id);
                                otherBlock.Read(reader);
                                mOtherBlocks.Add(otherBlock);
                                break;
                            }
                        }
                    }
                    finally
                    {
                        if (sourceFormatHandle != IntPtr.Zero)
                        {
                            Marshal.FreeHGlobal(sourceFormatHandle);
                        }
                        if (destFormatHandle != IntPtr.Zero)
                        {
                            Marshal.FreeHGlobal(destFormatHandle);
                        }
                    }
                }
                catch
                {
                    // mDataBlock is set only once the data block is read and decoded, so a file
                    // fails to load unless that succeeded; trailing junk after it is ignored.
                    if (mDataBlock == null)
                        throw;
                }
            }
        }


        /// <summary>
        /// Replaces the selected frames with another sound's audio, using this file's format.
        /// </summary>
        public void Replace(Selection sel, SoundFile soundFile)
        {
            mDataBlock.Replace(sel, soundFile, mFmtBlock);
        }

        /// <summary>
        /// Builds the full file image in memory and then writes it to the URL in one step.
        /// </summary>
        public void Save(IUrl url)
        {
            using (MemoryStream        ms      = SaveToMemory())
            {
                FileSystem.Shared.WriteToDisk(ms, url);
            }
        }

        /// <summary>
        /// Writes the header and then the fmt, data and other chunks in that order, summing the
        /// sizes each Write returns. The BinaryWriter is not disposed, so the returned stream stays
        /// open for the caller.
        /// </summary>
        public MemoryStream SaveToMemory()
        {
            MemoryStream        ms              = new MemoryStream();
            BinaryWriter        w               = new BinaryWriter(ms);

            //  Wave header
            uint                totalWaveSize   = 0;
            // The RIFF header is written before the total size is known, and its size field is
            // patched after all chunks are written.
            totalWaveSize                      += mRiffBlock.Write(w);

            //  Write format block
            totalWaveSize                      += mFmtBlock.Write(w);

            //  Write data
            totalWaveSize                      += mDataBlock.Write(w);

            foreach (OtherBlock otherBlock in mOtherBlocks)
            {
                totalWaveSize                  += otherBlock.Write(w);
            }
            //  Fix header
            ms.Seek(4L, SeekOrigin.Begin);
            // The RIFF size at offset 4 excludes the 8 bytes of the "RIFF" id and the size field
            // itself: if the blocks report 44 + 17640 bytes in all, 17676 is stored.
            w.Write(totalWaveSize - 8);

            // Rewound so callers can read or copy the image from the start.
            ms.Position                     = 0;
            return ms;
        }
        
        #region Save/Load - Save/Load AudioType
        /// <summary>
        /// Writes PCM directly, or for ImaAdpcm encodes the data into a temporary ADPCM WaveFile
        /// and saves that. Any other type leaves the result null.
        /// </summary>
        public MemoryStream SaveToMemory(SoundFile.SoundFileType type)
        {
            MemoryStream ISavedStream = null;
            switch (type)
            {
            case SoundFile.SoundFileType.Pcm:
                ISavedStream = SaveToMemory();
                break;
            case SoundFile.SoundFileType.ImaAdpcm:
                FmtBlock adpcmFmt = new FmtBlock();
                using (MemoryStream fmtStream = new MemoryStream())
                using (BinaryWriter fmtwriter = new BinaryWriter(fmtStream))
                {
                    // The fmt block is written to a scratch stream and its last BlockSize bytes
                    // are read back, giving the raw format bytes in the same way Load gets them.
                    mFmtBlock.Write(fmtwriter);
                    fmtStream.Position -= mFmtBlock.BlockSize;
                    int srcSize = (int)mFmtBlock.BlockSize;
                    byte[] srcFormatBytes = new byte[srcSize];
                    fmtStream.Read(srcFormatBytes, 0, srcSize);
                    byte[] convertedData = null;
                    IntPtr srcHandle = IntPtr.Zero;
                    IntPtr destHandle = IntPtr.Zero;
                    try
                    {
                        srcHandle = Marshal.AllocHGlobal(srcSize);
                        Marshal.Copy(srcFormatBytes, 0, srcHandle, srcSize);
                        // The compression manager picks an IMA ADPCM format compatible with the
                        // current PCM format; that format's bytes become the new file's format
                        // block.
                        destHandle
                            = AudioCompressionManager.GetCompatibleFormat(srcHandle, WaveFormats.WAVE_FORMAT_IMA_ADPCM);
                        byte[] destFormatBytes
                            = AudioCompressionManager.FormatBytes(destHandle);
                        adpcmFmt.ReadFromFormatBytes(destFormatBytes);
                        convertedData
                            = AudioCompressionManager.Convert(srcHandle, destHandle, mDataBlock.Data, false);
                    }
                    finally
                    {
                        if (srcHandle != IntPtr.Zero)
                        {
                            Marshal.FreeHGlobal(srcHandle);
                        }
                        if (destHandle != IntPtr.Zero)
                        {
                            Marshal.FreeHGlobal(destHandle);
                        }
                    }
                    // The encoded bytes and the ADPCM format block make a separate WaveFile, so
                    // this file's PCM data and format are left unchanged.
                    WaveFile adpcmWaveFile
                        = new WaveFile(adpcmFmt, convertedData);
                    ISavedStream = adpcmWaveFile.SaveToMemory();
                }
                break;
            }
            return ISavedStream;
        }
        
        /// <summary>
        /// Encodes the current audio as MP3 in four steps: save as PCM wave, read its format and
        /// data back, convert to a compatible MPEG Layer 3 format, and wrap the result in a wave
        /// container that WaveReader.MakeMP3 turns into the MP3 stream.
        /// </summary>
        public MemoryStream ConvertToMp3()
        {
            MemoryStream memoryStream = null;
            using (MemoryStream waveMemoryStream = SaveToMemory())
            {
                byte[]  mp3Data;
                IntPtr  soundFilePtr = IntPtr.Zero;
                IntPtr WaveFormat = IntPtr.Zero;

                try
                {
                    using (WaveReader reader = new WaveReader(waveMemoryStream))
                    {
                        soundFilePtr = reader.ReadFormat();
                        byte[]              byteData = reader.ReadData();
                        // The MPEG Layer 3 target is derived from the PCM source format, so the
                        // sample rate and channels come from this file.
                        WaveFormat = AudioCompressionManager.GetCompatibleFormat(soundFilePtr, WaveFormats.WAVE_FORMAT_MPEGLAYER3);
                        mp3Data = AudioCompressionManager.Convert(soundFilePtr, WaveFormat, byteData, false);
                    }
                    using (MemoryStream ms = new MemoryStream())
                    {
                        // The MP3 bytes go into an in-memory wave container with the MP3 format's
                        // bytes, and that container is then read back to make the MP3 output.
                        using(WaveWriter writer = new WaveWriter(ms, AudioCompressionManager.FormatBytes(WaveFormat)))
                        {
                            writer.WriteData(mp3Data);

                            using (WaveReader mp3WaveReader = new WaveReader(ms))
                            {
                                memoryStream = new MemoryStream();
                                mp3WaveReader.MakeMP3(memoryStream);
                            }
                        }
                    }
                }
                finally
                {
                    // Both the source format pointer from ReadFormat and the target format handle
                    // are unmanaged memory freed here, even if the conversion throws.
                    if (soundFilePtr                    != IntPtr.Zero)
                    {
                        Marshal.FreeHGlobal(soundFilePtr);
                    }
                    if (WaveFormat                      != IntPtr.Zero)
                    {
                        Marshal.FreeHGlobal(WaveFormat);
                    }
                }
            }
       
            // Rewound so the caller reads the MP3 data from its first byte.
            memoryStream.Position     = 0;
            return memoryStream;
        }
        #endregion Save/Load - Save/Load AudioTyp
        #endregion Save/Load
    }
}
