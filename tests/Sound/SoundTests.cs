/*
 * Sound files are built in memory by a minimal 16-bit PCM WAV writer with sine or ramp samples.
 * They are loaded into SoundFile, edited, saved, exported or converted, and read back to compare
 * samples, frame counts and durations. Files that must exist on disk go to a folder made for each
 * test instance and removed on Dispose. MakeWav and Sine are also used by the sound editor tests.
 * The last tests cover ADPCM and MP3 conversion, metadata caching keyed on the write time, and the
 * errors of playing and recording.
 */
using System;
using System.IO;
using Dalretro.Audio;
using TELTATRO.CoreKit;
using TELTATRO.LibB3WaveUtilitiesKit;
using TELTATRO.SoundKit;
using Xunit;

namespace Tests
{
	// The sound model (037 TELTATRO.SoundKit), its conversions through the compression manager and
	// 003's MP3 decoding, on sounds the tests make.
	public class SoundTests : IDisposable
	{
		private readonly string mFolder = Path.Combine(Path.GetTempPath(), "sound-" + Guid.NewGuid().ToString("N"));

		public SoundTests()
		{
			Directory.CreateDirectory(mFolder);
		}

		public void Dispose()
		{
			Directory.Delete(mFolder, true);
		}

		// A 16-bit PCM WAV file of the interleaved samples, with an extra chunk after the data.
		internal static byte[] MakeWav(int rate, int channels, short[] samples, string extraChunk = null)
		{
			using (MemoryStream ms = new MemoryStream())
			using (BinaryWriter w = new BinaryWriter(ms))
			{
				// The RIFF header, a 16-byte fmt chunk and the data chunk header take 44 bytes.
				// For 100 mono samples the data is 200 bytes, the RIFF size field is 36 + 200 =
				// 236, and the file is 244 bytes; an extra chunk adds 8 header bytes plus its
				// text.
				int extra = extraChunk == null ? 0 : 8 + extraChunk.Length;
				w.Write("RIFF".ToCharArray());
				// 36 covers WAVE (4 bytes), the fmt chunk with its header (24) and the data chunk
				// header (8).
				w.Write(36 + samples.Length * 2 + extra);
				w.Write("WAVEfmt ".ToCharArray());
				w.Write(16);
				// Format tag 1, plain PCM, followed by the channel count and rate.
				w.Write((short)1);
				w.Write((short)channels);
				w.Write(rate);
				// Bytes per second, then bytes per frame, both from two bytes a sample.
				w.Write(rate * channels * 2);
				w.Write((short)(channels * 2));
				w.Write((short)16);
				w.Write("data".ToCharArray());
				w.Write(samples.Length * 2);
				foreach (short s in samples)
				{
					w.Write(s);
				}
				if (extraChunk != null)
				{
					w.Write("note".ToCharArray());
					w.Write(extraChunk.Length);
					// BinaryWriter's default UTF-8 writes each ASCII character as one byte, so the
					// written length matches the string's length.
					w.Write(extraChunk.ToCharArray());
				}
				w.Flush();
				return ms.ToArray();
			}
		}

		// frames of a sine at the frequency, with the amplitude, in every channel.
		internal static short[] Sine(int rate, int channels, int frames, double frequency, double amplitude)
		{
			short[] s = new short[frames * channels];
			for (int i = 0; i < frames; i++)
			{
				for (int c = 0; c < channels; c++)
				{
					// Frame i of channel c goes to index i * channels + c, so every channel of a
					// frame gets the same value.
					s[i * channels + c] = (short)Math.Round(amplitude * Math.Sin(2 * Math.PI * frequency * i / rate));
				}
			}
			return s;
		}

		private Url Write(string name, byte[] bytes)
		{
			string path = Path.Combine(mFolder, name);
			File.WriteAllBytes(path, bytes);
			return new Url(path);
		}

		private static SoundFile Sound(short[] samples, int channels = 1, int rate = 8000)
		{
			return new SoundFile(MakeWav(rate, channels, samples));
		}

		private static short[] Samples(SoundFile sound)
		{
			byte[] data = sound.WaveFile.DataBlock.Data;
			short[] s = new short[data.Length / 2];
			Buffer.BlockCopy(data, 0, s, 0, data.Length);
			return s;
		}

		[Fact]
		public void WavFileLoadsAndSavesUnchanged()
		{
			short[] samples = Sine(8000, 2, 1000, 440, 12000);
			byte[] original = MakeWav(8000, 2, samples, "kept");
			SoundFile sound = new SoundFile();
			sound.Load(Write("in.wav", original));

			// 1000 frames at 8000 Hz are 125 ms.
			Assert.Equal(1000, sound.WaveFile.NumFrames);
			Assert.Equal(125, sound.DurationInMS);
			Assert.Equal(8000u, sound.SamplesPerSec);
			// Channels count from 1 here: frame 10, channel 2 is interleaved index 10 * 2 + 1 =
			// 21.
			Assert.Equal(samples[21], sound.WaveFile.GetSampleValue(10, 2));

			Url saved = new Url(Path.Combine(mFolder, "out.wav"));
			sound.Save(saved);
			// Byte for byte, including the extra note chunk.
			Assert.Equal(original, File.ReadAllBytes(saved.ToFileSystemPath()));

			// A file that is no WAVE file fails to load (the editor reports it).
			Assert.ThrowsAny<Exception>(() => new SoundFile().Load(Write("text.wav", System.Text.Encoding.ASCII.GetBytes("no wave file"))));
		}

		[Fact]
		public void WavFileCutOffInItsDataBlockFailsToLoad()
		{
			// Cut within the size of the data block: no half-loaded sound without data.
			byte[] wav = MakeWav(8000, 1, Sine(8000, 1, 100, 440, 8000));
			// In MakeWav's layout the data chunk's size field takes bytes 40 to 43, so 42 bytes
			// end inside it.
			byte[] cut = new byte[42];
			Array.Copy(wav, cut, cut.Length);
			Assert.Throws<EndOfStreamException>(() => new SoundFile(cut));

			// A cut-off chunk after a whole data block is still ignored.
			byte[] junk = new byte[wav.Length + 6];
			wav.CopyTo(junk, 0);
			System.Text.Encoding.ASCII.GetBytes("note").CopyTo(junk, wav.Length);
			Assert.Equal(100, new SoundFile(junk).WaveFile.NumFrames);
		}

		[Fact]
		public void DeleteExtractAndInsertWorkOnInclusiveRanges()
		{
			short[] ramp = new short[100];
			for (int i = 0; i < ramp.Length; i++)
			{
				ramp[i] = (short)(i * 10);
			}
			SoundFile sound = Sound(ramp);

			SoundFile cut = sound.ExtractSelection(new Selection(20, 29));
			sound.DeleteSelection(new Selection(29, 20));
			// Extraction and deletion take both ends inclusive and accept them in either order: 20
			// to 29 and 29 to 20 are the same ten frames.
			Assert.Equal(new short[] { 200, 210, 220, 230, 240, 250, 260, 270, 280, 290 }, Samples(cut));
			Assert.Equal(90, sound.WaveFile.NumFrames);
			Assert.Equal(190, Samples(sound)[19]);
			// Frame 19 is untouched (190), and frame 20 now holds the old frame 30 (300).
			Assert.Equal(300, Samples(sound)[20]);

			sound.Insert(20, cut);
			Assert.Equal(ramp, Samples(sound));

			// A selection without ranges stands for the whole sound.
			Assert.Equal(100, sound.ExtractSelection(new Selection()).WaveFile.NumFrames);
		}

		[Fact]
		public void InsertedSoundIsConvertedToTheFileFormat()
		{
			SoundFile mono = Sound(new short[] { 1000, 2000, 3000, 4000 });
			SoundFile stereo = Sound(new short[] { 100, 300, 500, 700 }, 2);
			mono.Insert(2, stereo);
			// The stereo frames (100, 300) and (500, 700) become the mono values 200 and 600,
			// their averages, inserted before frame 2.
			Assert.Equal(new short[] { 1000, 2000, 200, 600, 3000, 4000 }, Samples(mono));
		}

		[Fact]
		public void InsertSilenceAddsZeroFramesForTheDuration()
		{
			SoundFile sound = Sound(Sine(8000, 1, 800, 440, 8000));
			int inserted = sound.WaveFile.InsertSilence(400, 250);
			// 250 ms at 8000 Hz is 2000 frames; the sound grows to 2800 frames, or 350 ms, with
			// zeros at frames 400 to 2399.
			Assert.Equal(2000, inserted);
			Assert.Equal(2800, sound.WaveFile.NumFrames);
			Assert.Equal(350, sound.DurationInMS);
			for (int i = 400; i < 2400; i++)
			{
				Assert.Equal(0, sound.WaveFile.GetSampleValue(i, 1));
			}
		}

		[Fact]
		public void VolumeNormalizeAndDynamicsChangeOnlyTheSelection()
		{
			short[] samples = new short[] { 1000, -2000, 4000, -8000, 3000, 3000 };
			SoundFile sound = Sound(samples);
			sound.AdjustVolume(new Selection(1, 2), 50);
			// 50 halves only frames 1 and 2: -2000 becomes -1000 and 4000 becomes 2000.
			Assert.Equal(new short[] { 1000, -1000, 2000, -8000, 3000, 3000 }, Samples(sound));
			sound.AdjustVolume(new Selection(3, 3), 500);
			// 500 would turn -8000 into -40000, which is clipped to the 16-bit minimum.
			Assert.Equal(-32768, Samples(sound)[3]);

			sound = Sound(samples);
			sound.Normalize(null);
			// With no selection the peak, -8000, is scaled to -32767, a factor of about 4.096. So
			// 1000 becomes 4096, 4000 becomes 16384 and 3000 becomes 12288.
			Assert.Equal(new short[] { 4096, -8192, 16384, -32767, 12288, 12288 }, Samples(sound));

			// A loud burst after a quiet passage: dynamics lifts the quiet part more than the
			// loud one, and the loudest sample reaches full scale.
			short[] burst = new short[4000];
			for (int i = 0; i < burst.Length; i++)
			{
				// Even frames carry the signal, 1000 in the first half and 20000 in the second;
				// odd frames are zero.
				burst[i] = (short)(i % 2 == 0 ? (i < 2000 ? 1000 : 20000) : 0);
			}
			sound = Sound(burst);
			sound.ApplyDynamics(new Selection(0, 3999), 4f, 10);
			short[] after = Samples(sound);
			Assert.Equal(32767, after[3000]);
			// The quiet part's gain must exceed one and a half times the loud part's gain of 32767
			// / 20000, that is about 2.46.
			Assert.True(after[1000] / 1000.0 > 32767 / 20000.0 * 1.5);
		}

		[Fact]
		public void ReplacePutsBackWhatWasExtracted()
		{
			short[] samples = Sine(8000, 1, 200, 300, 9000);
			SoundFile sound = Sound(samples);
			Selection sel = new Selection(50, 149);
			SoundFile old = sound.ExtractSelection(sel);
			sound.Normalize(sel);
			Assert.NotEqual(samples, Samples(sound));
			// Replace writes the extracted frames back over the same range, undoing the normalize.
			sound.Replace(sel, old);
			Assert.Equal(samples, Samples(sound));
		}

		[Fact]
		public void ExportToWavResamplesKeepingTheDurationAndTheTone()
		{
			SoundFile sound = Sound(Sine(44100, 2, 44100, 1000, 10000), 2, 44100);
			Url url = new Url(Path.Combine(mFolder, "half.wav"));
			sound.Export(url, 22050);
			SoundFile exported = new SoundFile();
			exported.Load(url);
			WaveFile half = exported.WaveFile;
			Assert.Equal(22050u, half.FormatBlock.SamplesPerSec);
			Assert.Equal(2, half.FormatBlock.Channels);
			// One second of stereo at 44100 Hz comes out as about 22050 frames at 22050 Hz.
			Assert.InRange(half.NumFrames, 22040, 22060);
			Assert.InRange(half.DurationInMS, 998, 1001);
			// 1000 Hz at 22050 Hz: about 22 frames a period, so 2000 zero crossings a second.
			int crossings = 0;
			// Frames 1001 to 12025 are 11025 frames, half a second, so about 1000 crossings are
			// expected.
			for (int i = 1001; i < 12026; i++)
			{
				if ((half.GetSampleValue(i - 1, 1) < 0) != (half.GetSampleValue(i, 1) < 0))
				{
					crossings++;
				}
			}
			Assert.InRange(crossings, 995, 1005);
		}

		[Fact]
		public void ImaAdpcmSaveAndLoadStayCloseToTheSamples()
		{
			short[] samples = Sine(22050, 1, 5000, 500, 12000);
			SoundFile sound = Sound(samples, 1, 22050);
			byte[] adpcm;
			using (MemoryStream ms = sound.SaveToMemory(SoundFile.SoundFileType.ImaAdpcm))
			{
				adpcm = ms.ToArray();
			}
			// Reads the fmt chunk's format tag, at byte 20 of a canonical header.
			Assert.Equal(0x11, BitConverter.ToUInt16(adpcm, 20));
			// Fewer bytes than samples, whereas 16-bit PCM takes two bytes for each.
			Assert.True(adpcm.Length < samples.Length);

			// Only whole blocks of 1017 samples are encoded; loading decodes them to 16-bit PCM.
			SoundFile loaded = new SoundFile(adpcm);
			Assert.Equal(1, loaded.WaveFile.FormatBlock.FmtTag);
			Assert.Equal(16, loaded.WaveFile.FormatBlock.BitsPerSample);
			// Four whole blocks, 4068 of the 5000 frames; the other 932 are dropped, and the error
			// is measured over the decoded frames only.
			Assert.Equal(4 * 1017, loaded.WaveFile.NumFrames);
			short[] decoded = Samples(loaded);
			double error = 0;
			for (int i = 0; i < decoded.Length; i++)
			{
				error = Math.Max(error, Math.Abs(decoded[i] - samples[i]));
			}
			Assert.InRange(error, 0, 600);
		}

		[Fact]
		public void ExportToMp3DecodesBackToTheSound()
		{
			Assert.False(SoundFile.Mp3CodecMissing);
			Assert.True(WaveFile.Mp3CodecExists(44100));
			// Two seconds of a 440 Hz tone at 22050 Hz, exported at 44100 Hz.
			SoundFile sound = Sound(Sine(22050, 1, 22050 * 2, 440, 10000), 1, 22050);
			Url mp3 = new Url(Path.Combine(mFolder, "export.mp3"));
			sound.Export(mp3, 44100);
			byte[] bytes = File.ReadAllBytes(mp3.ToFileSystemPath());
			Assert.Equal(0xFF, bytes[0]);
			Assert.Equal(0xFB, bytes[1]);

			// SoundFile reads MP3 through 003's converter.
			SoundFile decoded = new SoundFile();
			decoded.Load(mp3);
			Assert.Equal(44100u, decoded.SamplesPerSec);
			Assert.InRange(decoded.DurationInMS, 1990, 2150);
			int peak = 0;
			// Frames 20000 to 59999, away from both ends, should peak near the 10000 amplitude.
			for (int i = 20000; i < 60000; i++)
			{
				peak = Math.Max(peak, Math.Abs(decoded.WaveFile.GetSampleValue(i, 1)));
			}
			Assert.InRange(peak, 8500, 11500);
		}

		[Fact]
		public void MetadataIsReadAgainWhenTheFileChanges()
		{
			Url url = Write("meta.wav", MakeWav(8000, 1, new short[4000]));
			// Both writes get the same time five minutes back, so the second file looks unchanged
			// to the cache.
			DateTime before = DateTime.Now.AddMinutes(-5);
			File.SetLastWriteTime(url.ToFileSystemPath(), before);
			SoundFileMetadata first = SoundFileMetadata.Get(url);
			Assert.Equal(500, first.DurationInMS);
			Assert.Equal(8000u, first.SamplesPerSec);

			File.WriteAllBytes(url.ToFileSystemPath(), MakeWav(16000, 1, new short[4000]));
			File.SetLastWriteTime(url.ToFileSystemPath(), before);
			// The same cached object, still holding the 8000 Hz values, even for a new Url of the
			// same path.
			Assert.Same(first, SoundFileMetadata.Get(new Url(url.ToFileSystemPath())));
			File.SetLastWriteTime(url.ToFileSystemPath(), DateTime.Now);
			// With a new write time the file is read again: 4000 frames at 16000 Hz are 250 ms.
			Assert.Equal(250, SoundFileMetadata.Get(url).DurationInMS);
		}

		[Fact]
		public void PlayingAndRecordingEndInTheDeviceError()
		{
			SoundPlayer player = new SoundPlayer();
			using (MemoryStream ms = Sound(new short[800]).SaveToMemory(null))
			{
				// Playing a saved sound ends in WaveOutException.
				Assert.Throws<WaveOutException>(() => player.Play(ms));
			}

			using (RecorderEx recorder = new RecorderEx())
			{
				recorder.Format = AudioCompressionManager.GetFormatList(1)[0].FormatHandle;
				Assert.Throws<WaveInException>(() => recorder.StartRecord());
				// A failed start leaves the recorder Closed.
				Assert.Equal(DeviceState.Closed, recorder.State);
				System.Runtime.InteropServices.Marshal.FreeHGlobal(recorder.Format);
			}
		}
	}
}
