/*
 * Converts audio files with a native library entry point, either between two given paths or into a
 * temporary wav file whose bytes are read back. The UI variant stores its input in a field and
 * hands this controller to a progress dialog, whose threaded job fills the result field. Dispose
 * deletes the temporary file.
 */
using System;
using System.Runtime.InteropServices;

using TELTATRO.CoreKit;
using TELTATRO.AppKit;

namespace TELTATRO.LibB3WaveUtilitiesKit
{
	internal abstract class LocalizedStrings : TELTATRO.CoreKit.StringManager
	{
		public static string Get(int id,string s) { return Get(typeof(LocalizedStrings),id,s); }
		public static string Get(TELTATRO.CoreKit.StringList langs,int id,string s) { return Get(langs,typeof(LocalizedStrings),id,s); }
		public static string GetSL(int id,string s) { return GetSL(typeof(LocalizedStrings),id,s); }
	}

	public class Converter : TELTATRO.CoreKit.Controller,IDisposable
	{
		[DllImport("LibB3WaveUtilities",CharSet=CharSet.Ansi)]
		protected static extern int FConvert(string inFile,string outFile);

		public void Dispose()
		{
			// Each ConvertToBytes call overwrites mTemporaryUrl, so only the latest temporary file
			// is deleted here.
			if (mTemporaryUrl!=null) FileSystem.Shared.TryDeleteFile(mTemporaryUrl);
		}

		public int Convert(IUrl inFile,IUrl outFile) { return FConvert(inFile.ToFileSystemPath(),outFile.ToFileSystemPath()); }

		public byte[] ConvertToBytes(IUrl inFile)
		{
			mTemporaryUrl=Url.GenerateTemporary("wav");
			// A nonzero native result returns null.
			if (Convert(inFile,mTemporaryUrl)!=0) return null;
			return FileSystem.Shared.ReadBytesFromDisk(mTemporaryUrl);
		}

		/// <summary>
		/// Reads the input set by ConvertToBytesWithUI and stores the bytes for it to return.
		/// </summary>
		public override object DoThreadedJob(object arg) { mBytes=ConvertToBytes(mInFile); return mBytes; }

		public byte[] ConvertToBytesWithUI(IUrl inFile,System.Windows.Forms.Control refC)
		{
			mInFile=inFile;
			using (ThreadProgressDialog d=new ThreadProgressDialog())
			{
				d.Text=LocalizedStrings.Get(1,"Converting from MP3...");
				d.Controller=this;
				d.Run(refC);
				return mBytes;
			}
		}

		IUrl mInFile;
		IUrl mTemporaryUrl;
		byte[] mBytes;
	}
}
