using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace TELTATRO.AppKit
{
	// Gives the data of a copy when the pasteboard asks for it.
	public interface IPasteboardOwner
	{
		object ProvideData(string format);
		void OnLostPasteboard(Pasteboard pb);
	}

	// Copy and paste (Shared) and drag and drop (SharedDragboard). An owner declares the formats it
	// can give; the data is asked from it only when someone reads it, or when the owner tells that
	// its data is about to change. The copy pasteboard stands on the system clipboard: other
	// programs get its text and image at once (as the owner shows them when copied), and a copy
	// made in another program replaces it.
	public class Pasteboard
	{
		private static Pasteboard smShared = new Pasteboard(true);
		private static Pasteboard smSharedDragboard = new Pasteboard(false);

		private bool mUsesClipboard;
		private IPasteboardOwner mOwner;
		private List<string> mFormats = new List<string>();
		private Dictionary<string, object> mData = new Dictionary<string, object>();
		private PasteboardDataObject mDataObject;
		private DataObject mClipboardData;
		private string mMark;
		private const string MarkFormat = "TELTATRO.Pasteboard";

		private Pasteboard(bool usesClipboard)
		{
			mUsesClipboard = usesClipboard;
			mDataObject = new PasteboardDataObject(this);
		}

		public static Pasteboard Shared
		{
			get { return smShared; }
		}

		public static Pasteboard SharedDragboard
		{
			get { return smSharedDragboard; }
		}

		public IPasteboardOwner Owner
		{
			get { return mOwner; }
		}

		// What DoDragDrop carries: reading it reads this pasteboard.
		public IDataObject DataObject
		{
			get { return mDataObject; }
		}

		public void Clear()
		{
			IPasteboardOwner old = mOwner;
			mOwner = null;
			mFormats.Clear();
			mData.Clear();
			mClipboardData = null;
			mMark = null;
			if (old != null)
			{
				old.OnLostPasteboard(this);
			}
		}

		public void Declare(IPasteboardOwner owner, string format)
		{
			if (owner != mOwner)
			{
				Clear();
				mOwner = owner;
			}
			if (!mFormats.Contains(format))
			{
				mFormats.Add(format);
			}
			if (mUsesClipboard)
			{
				Publish(owner, format);
			}
		}

		private void Publish(IPasteboardOwner owner, string format)
		{
			if (mClipboardData == null)
			{
				mClipboardData = new DataObject();
				mClipboardData.SetData(MarkFormat, Guid.NewGuid().ToString());
			}
			if (format == "text" || format == "image")
			{
				object data = owner.ProvideData(format);
				mData[format] = data is Image ? new Bitmap((Image)data) : data;
				if (data is string)
				{
					mClipboardData.SetData(DataFormats.UnicodeText, data);
				}
				else if (data is Image)
				{
					mClipboardData.SetData(DataFormats.Bitmap, new Bitmap((Image)data));
				}
			}
			try
			{
				Clipboard.SetDataObject(mClipboardData, true);
				mMark = (string)mClipboardData.GetData(MarkFormat);
			}
			catch (Exception)
			{
				// Without a system clipboard the copy stays within the program.
				mMark = null;
			}
		}

		// Drops the copy when another program has put its own on the system clipboard.
		private void DropIfReplaced()
		{
			if (mMark == null)
			{
				return;
			}
			try
			{
				if (mMark.Equals(Clipboard.GetData(MarkFormat)))
				{
					return;
				}
			}
			catch (Exception)
			{
				return;
			}
			Clear();
		}

		// The owner's data is about to change: take its data now and let the owner go.
		public void PasteboardOwnerWillChange(IPasteboardOwner owner)
		{
			if (owner == null || owner != mOwner)
			{
				return;
			}
			foreach (string format in mFormats)
			{
				if (!mData.ContainsKey(format))
				{
					mData[format] = owner.ProvideData(format);
				}
			}
			mOwner = null;
		}

		public bool Contains(string format)
		{
			DropIfReplaced();
			if (mFormats.Contains(format))
			{
				return true;
			}
			if (!mUsesClipboard || mFormats.Count > 0)
			{
				return false;
			}
			try
			{
				switch (format)
				{
					case "text": return Clipboard.ContainsText();
					case "image": return Clipboard.ContainsImage();
					default: return Clipboard.ContainsData(format);
				}
			}
			catch (Exception)
			{
				return false;
			}
		}

		// The declared data of the format, else (for the copy pasteboard) what another program put
		// on the system clipboard; null when there is none.
		public object GetData(string format)
		{
			DropIfReplaced();
			if (mFormats.Contains(format))
			{
				object data;
				if (mData.TryGetValue(format, out data))
				{
					// Each reader gets an image of its own (readers dispose theirs).
					return data is Image ? new Bitmap((Image)data) : data;
				}
				return mOwner != null ? mOwner.ProvideData(format) : null;
			}
			if (!mUsesClipboard || mFormats.Count > 0)
			{
				return null;
			}
			try
			{
				switch (format)
				{
					case "text": return Clipboard.ContainsText() ? Clipboard.GetText() : null;
					case "image": return Clipboard.GetImage();
					default: return Clipboard.GetData(format);
				}
			}
			catch (Exception)
			{
				return null;
			}
		}

		public Stream GetAudioStream()
		{
			object data = GetData("audio");
			Stream stream = data as Stream;
			if (stream == null && data is byte[])
			{
				stream = new MemoryStream((byte[])data);
			}
			if (stream != null && stream.CanSeek)
			{
				stream.Position = 0;
			}
			return stream;
		}

		internal string[] GetFormats()
		{
			return mFormats.ToArray();
		}

		private class PasteboardDataObject : IDataObject
		{
			private Pasteboard mPasteboard;

			public PasteboardDataObject(Pasteboard pasteboard)
			{
				mPasteboard = pasteboard;
			}

			public object GetData(string format, bool autoConvert) { return mPasteboard.GetData(format); }
			public object GetData(string format) { return mPasteboard.GetData(format); }
			public object GetData(Type format) { return mPasteboard.GetData(format.FullName); }
			public bool GetDataPresent(string format, bool autoConvert) { return mPasteboard.Contains(format); }
			public bool GetDataPresent(string format) { return mPasteboard.Contains(format); }
			public bool GetDataPresent(Type format) { return mPasteboard.Contains(format.FullName); }
			public string[] GetFormats(bool autoConvert) { return mPasteboard.GetFormats(); }
			public string[] GetFormats() { return mPasteboard.GetFormats(); }
			public void SetData(string format, bool autoConvert, object data) { throw new NotSupportedException(); }
			public void SetData(string format, object data) { throw new NotSupportedException(); }
			public void SetData(Type format, object data) { throw new NotSupportedException(); }
			public void SetData(object data) { throw new NotSupportedException(); }
		}
	}
}
