using System;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using TELTATRO.CoreKit;

namespace TELTATRO.SwfKit
{
	public class SwfInfo
	{
		internal SwfInfo(double duration)
		{
			Duration = duration;
		}

		/// <summary>The movie's length in seconds: its frame count over its frame rate.</summary>
		public double Duration { get; private set; }
	}

	/// <summary>
	/// Reads the header of a Flash movie (.swf, plain "FWS" or zlib-compressed "CWS"): its size
	/// and its length.
	/// </summary>
	public class SwfScanner
	{
		private readonly IUrl mUrl;
		private Size mMovieSize;
		private SwfInfo mInfo;

		public SwfScanner(IUrl url)
		{
			mUrl = url;
		}

		public Size MovieSize
		{
			get { return mMovieSize; }
		}

		public SwfInfo Info
		{
			get { return mInfo; }
		}

		public bool TryParse()
		{
			try
			{
				Parse();
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}

		public void Parse()
		{
			using (FileStream file = File.OpenRead(mUrl.ToFileSystemPath()))
			{
				BinaryReader header = new BinaryReader(file);
				string signature = System.Text.Encoding.ASCII.GetString(header.ReadBytes(3));
				header.ReadByte(); // version
				uint length = header.ReadUInt32();
				if (signature != "FWS" && signature != "CWS")
				{
					throw new InvalidDataException("Not a Flash movie: " + mUrl);
				}
				Stream body = file;
				if (signature == "CWS")
				{
					file.ReadByte(); // the two bytes of the zlib header
					file.ReadByte();
					body = new DeflateStream(file, CompressionMode.Decompress);
				}
				// The frame rectangle: 5 bits give the field size, then xMin, xMax, yMin, yMax in twips.
				BitReader bits = new BitReader(body);
				int size = (int)bits.Read(5);
				int xMin = bits.ReadSigned(size), xMax = bits.ReadSigned(size);
				int yMin = bits.ReadSigned(size), yMax = bits.ReadSigned(size);
				BinaryReader reader = new BinaryReader(body);
				double frameRate = reader.ReadUInt16() / 256.0;
				int frameCount = reader.ReadUInt16();
				if (length < 8 + (5 + 4 * size + 7) / 8 + 4 || frameRate <= 0)
				{
					throw new InvalidDataException("Broken Flash movie header: " + mUrl);
				}
				mMovieSize = new Size((xMax - xMin) / 20, (yMax - yMin) / 20);
				mInfo = new SwfInfo(frameCount / frameRate);
			}
		}

		private class BitReader
		{
			private readonly Stream mStream;
			private int mByte;
			private int mLeft;

			public BitReader(Stream stream)
			{
				mStream = stream;
			}

			public uint Read(int count)
			{
				uint value = 0;
				for (int i = 0; i < count; i++)
				{
					if (mLeft == 0)
					{
						mByte = mStream.ReadByte();
						if (mByte < 0)
						{
							throw new EndOfStreamException();
						}
						mLeft = 8;
					}
					mLeft--;
					value = (value << 1) | (uint)((mByte >> mLeft) & 1);
				}
				return value;
			}

			public int ReadSigned(int count)
			{
				uint value = Read(count);
				return count > 0 && (value & (1u << (count - 1))) != 0 ? (int)(value | (~0u << count)) : (int)value;
			}
		}
	}
}
