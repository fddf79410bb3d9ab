using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.IO.Compression;
using System.Runtime.InteropServices;
using TELTATRO.CoreKit;

namespace TELTATRO.SwfKit
{
	/// <summary>
	/// Writes a Flash movie (.swf, version 8) that shows a video as a sequence of bitmaps: each
	/// sample is a lossless bitmap on a rectangle shape that replaces the one before it on the
	/// stage, shown from the frame of its time on. Samples closer together than the bitmap rate
	/// allows are left out.
	/// </summary>
	public class SwfVideoWriter : IDisposable
	{
		private readonly FileStream mStream;
		private readonly Size mSize;
		private readonly byte mFrameRate;
		private readonly byte mBitmapRate;
		private int mFrames;
		private ushort mNextId = 1;
		private double mLastBitmapTime = double.NegativeInfinity;
		private bool mEnded;

		public SwfVideoWriter(IUrl file, Size size, byte frameRate, byte bitmapRate)
		{
			mStream = new FileStream(file.ToFileSystemPath(), FileMode.Create);
			mSize = size;
			mFrameRate = frameRate;
			mBitmapRate = bitmapRate;
			BitWriter header = new BitWriter();
			header.Bytes((byte)'F', (byte)'W', (byte)'S', 8);
			header.UInt32(0); // file length, written by WriteEnd
			header.Rectangle(mSize.Width * 20, mSize.Height * 20);
			header.UInt16((ushort)(frameRate << 8));
			header.UInt16(0); // frame count, written by WriteEnd
			header.Write(mStream);
			WriteTag(9, new byte[] { 0, 0, 0 }); // black background
		}

		/// <summary>The bytes written so far.</summary>
		public long Length
		{
			get { return mStream.Length; }
		}

		/// <summary>Shows the bitmap from the frame of the given time (in milliseconds) on.</summary>
		public void WriteSample(Bitmap bitmap, double timeMS)
		{
			if (mFrames > 0 && timeMS - mLastBitmapTime < 1000.0 / mBitmapRate)
			{
				return;
			}
			int frame = (int)(timeMS * mFrameRate / 1000.0);
			while (mFrames < frame)
			{
				ShowFrame();
			}
			mLastBitmapTime = timeMS;
			ushort bitmapId = mNextId++;
			ushort shapeId = mNextId++;
			WriteTag(36, DefineBitmap(bitmapId, bitmap));
			WriteTag(2, DefineShape(shapeId, bitmapId, bitmap.Width, bitmap.Height));
			BitWriter place = new BitWriter();
			place.Bytes((byte)(bitmapId == 1 ? 0x02 : 0x03)); // place a character; later ones replace it
			place.UInt16(1); // depth
			place.UInt16(shapeId);
			WriteTag(26, place.ToArray());
		}

		/// <summary>Shows the last frame, ends the movie and writes its length and frame count.</summary>
		public void WriteEnd()
		{
			if (mEnded)
			{
				return;
			}
			ShowFrame();
			WriteTag(0, new byte[0]);
			mStream.Position = 4;
			mStream.Write(BitConverter.GetBytes((uint)mStream.Length), 0, 4);
			mStream.Position = 8 + (5 + 4 * BitWriter.SignedBits(Math.Max(mSize.Width, mSize.Height) * 20) + 7) / 8 + 2;
			mStream.Write(BitConverter.GetBytes((ushort)mFrames), 0, 2);
			mEnded = true;
			mStream.Close();
		}

		public void Dispose()
		{
			mEnded = true;
			mStream.Dispose();
		}

		private void ShowFrame()
		{
			WriteTag(1, new byte[0]);
			mFrames++;
		}

		private void WriteTag(int code, byte[] data)
		{
			BitWriter tag = new BitWriter();
			if (data.Length < 63)
			{
				tag.UInt16((ushort)(code << 6 | data.Length));
			}
			else
			{
				tag.UInt16((ushort)(code << 6 | 0x3F));
				tag.UInt32((uint)data.Length);
			}
			tag.Write(mStream);
			mStream.Write(data, 0, data.Length);
		}

		/// <summary>DefineBitsLossless2: premultiplied ARGB pixels, zlib-compressed.</summary>
		private static byte[] DefineBitmap(ushort id, Bitmap bitmap)
		{
			int width = bitmap.Width, height = bitmap.Height;
			byte[] pixels = new byte[width * height * 4];
			BitmapData data = bitmap.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
			try
			{
				for (int y = 0; y < height; y++)
				{
					Marshal.Copy(new IntPtr(data.Scan0.ToInt64() + (long)y * data.Stride), pixels, y * width * 4, width * 4);
				}
			}
			finally
			{
				bitmap.UnlockBits(data);
			}
			for (int i = 0; i < pixels.Length; i += 4)
			{
				// In memory a pixel is B, G, R, A; Flash wants A, R, G, B with the colour premultiplied.
				byte b = pixels[i], g = pixels[i + 1], r = pixels[i + 2], a = pixels[i + 3];
				pixels[i] = a;
				pixels[i + 1] = (byte)(r * a / 255);
				pixels[i + 2] = (byte)(g * a / 255);
				pixels[i + 3] = (byte)(b * a / 255);
			}
			BitWriter tag = new BitWriter();
			tag.UInt16(id);
			tag.Bytes(5);
			tag.UInt16((ushort)width);
			tag.UInt16((ushort)height);
			tag.Bytes(Zlib(pixels));
			return tag.ToArray();
		}

		/// <summary>DefineShape: a rectangle of the bitmap's size filled with the bitmap (20 twips to a pixel).</summary>
		private static byte[] DefineShape(ushort id, ushort bitmapId, int width, int height)
		{
			int w = width * 20, h = height * 20;
			BitWriter shape = new BitWriter();
			shape.UInt16(id);
			shape.Rectangle(w, h);
			shape.Bytes(1, 0x41); // one fill style: a clipped bitmap
			shape.UInt16(bitmapId);
			int scaleBits = BitWriter.SignedBits(20 << 16);
			shape.Bits(1, 1).Bits(scaleBits, 5).Bits(20 << 16, scaleBits).Bits(20 << 16, scaleBits).Bits(0, 1).Bits(0, 5).Align();
			shape.Bytes(0); // no line styles
			shape.Bits(1, 4).Bits(0, 4); // one bit for fill style indexes, none for line styles
			shape.Bits(0, 1).Bits(0x03, 5).Bits(1, 5).Bits(0, 1).Bits(0, 1).Bits(1, 1); // move to (0, 0) with fill style 1
			int bits = Math.Max(BitWriter.SignedBits(w), BitWriter.SignedBits(h));
			foreach (int[] edge in new int[][] { new int[] { 0, w }, new int[] { 1, h }, new int[] { 0, -w }, new int[] { 1, -h } })
			{
				// A straight edge along one axis: flag bits, the size, then the delta.
				shape.Bits(1, 1).Bits(1, 1).Bits(bits - 2, 4).Bits(0, 1).Bits(edge[0], 1).Bits(edge[1], bits);
			}
			shape.Bits(0, 6).Align();
			return shape.ToArray();
		}

		private static byte[] Zlib(byte[] data)
		{
			MemoryStream output = new MemoryStream();
			output.WriteByte(0x78);
			output.WriteByte(0x9C);
			using (DeflateStream deflate = new DeflateStream(output, CompressionMode.Compress, true))
			{
				deflate.Write(data, 0, data.Length);
			}
			uint a = 1, b = 0;
			foreach (byte x in data)
			{
				a = (a + x) % 65521;
				b = (b + a) % 65521;
			}
			uint adler = b << 16 | a;
			output.Write(new byte[] { (byte)(adler >> 24), (byte)(adler >> 16), (byte)(adler >> 8), (byte)adler }, 0, 4);
			return output.ToArray();
		}

		/// <summary>Little-endian numbers and the big-endian bit fields of the SWF format.</summary>
		private class BitWriter
		{
			private readonly MemoryStream mBytes = new MemoryStream();
			private int mByte;
			private int mUsed;

			public static int SignedBits(int value)
			{
				int bits = 1;
				while (value >= (1 << (bits - 1)) || value < -(1 << (bits - 1)))
				{
					bits++;
				}
				return bits;
			}

			public BitWriter Bits(int value, int count)
			{
				for (int i = count - 1; i >= 0; i--)
				{
					mByte = mByte << 1 | (value >> i & 1);
					if (++mUsed == 8)
					{
						mBytes.WriteByte((byte)mByte);
						mByte = 0;
						mUsed = 0;
					}
				}
				return this;
			}

			public BitWriter Align()
			{
				return mUsed == 0 ? this : Bits(0, 8 - mUsed);
			}

			public void Bytes(params byte[] values)
			{
				Align();
				mBytes.Write(values, 0, values.Length);
			}

			public void UInt16(ushort value)
			{
				Bytes(BitConverter.GetBytes(value));
			}

			public void UInt32(uint value)
			{
				Bytes(BitConverter.GetBytes(value));
			}

			/// <summary>A RECT from (0, 0) to (width, height) in twips.</summary>
			public void Rectangle(int width, int height)
			{
				int bits = SignedBits(Math.Max(width, height));
				Bits(bits, 5).Bits(0, bits).Bits(width, bits).Bits(0, bits).Bits(height, bits).Align();
			}

			public byte[] ToArray()
			{
				Align();
				return mBytes.ToArray();
			}

			public void Write(Stream stream)
			{
				byte[] bytes = ToArray();
				stream.Write(bytes, 0, bytes.Length);
			}
		}
	}
}
