// Stand-in for the native half of this C++/CLI class, and for the two Windows Media Encoder SDK
// interfaces (wmencode.h) it holds by pointer. That half drove the encoder through COM; it is not in
// the tree, and the encoder can't be had here. The constructor already refuses where Windows Media
// Encoder doesn't work; creating the encoder or its profile fails as it does where the encoder's COM
// classes are not registered, so no encoder ever runs.
using System.Runtime.InteropServices;

/// <summary>The native encoder interface, opaque, as C++/CLI emits a native type held by pointer.</summary>
internal struct IWMEncoder2
{
}

/// <summary>The native profile interface, opaque.</summary>
internal struct IWMEncProfile2
{
}

namespace TELTATRO.ScreenRecorderKit
{
	public partial class ScreenRecorder
	{
		private const int REGDB_E_CLASSNOTREG = unchecked((int)0x80040154);

		/// <summary>The encoder's run state: Stopped, since no encoder runs here.</summary>
		public ScreenRecorderState State
		{
			get { return ScreenRecorderState.Stopped; }
		}

		/// <summary>The encoded time in milliseconds; without an encoder, the last stored one.</summary>
		private int GetDuration()
		{
			return this.mDuration;
		}

		private void InitEncoder()
		{
			throw new COMException("The Windows Media Encoder (WMEncEng.WMEncoder) is not registered.", REGDB_E_CLASSNOTREG);
		}

		private void InitProfile()
		{
			throw new COMException("The Windows Media Encoder profile (WMEncEng.WMEncProfile2) is not registered.", REGDB_E_CLASSNOTREG);
		}

		/// <summary>Lets go of the encoder and its profile.</summary>
		private unsafe void Clear()
		{
			this.mEncoder = null;
			this.mProfile = null;
		}
	}
}
