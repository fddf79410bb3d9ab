// Stand-in for WMEncoderLib, the interop assembly of the Windows Media Encoder 9 COM server, with
// the members that 033 uses. The encoder can't be had here: creating a WMEncoder fails as it does
// on a machine where the COM class is not registered.
using System.Collections;
using System.Runtime.InteropServices;

namespace WMEncoderLib
{
	public enum WMENC_SOURCE_TYPE
	{
		WMENC_AUDIO = 1
	}

	public enum WMENC_ENCODER_STATE
	{
		WMENC_ENCODER_STOPPED = 5
	}

	public interface IWMEncProfile
	{
		string Name { get; }
	}

	public interface IWMEncSource
	{
		void SetInput(string input, string scheme, string initData);
	}

	public interface IWMEncSourceGroup
	{
		IWMEncProfile Profile { get; set; }
		IWMEncSource AddSource(WMENC_SOURCE_TYPE type);
	}

	public interface IWMEncSourceGroupCollection
	{
		IWMEncSourceGroup Add(string name);
	}

	public interface IWMEncFile
	{
		string LocalFileName { get; set; }
	}

	public class WMEncoder
	{
		public WMEncoder()
		{
			// REGDB_E_CLASSNOTREG: what creating the COM object gives where the encoder is not installed.
			throw new COMException("Windows Media Encoder is not installed (class not registered).", unchecked((int)0x80040154));
		}

		public IWMEncSourceGroupCollection SourceGroupCollection { get; private set; }
		public IWMEncFile File { get; private set; }
		public IEnumerable ProfileCollection { get; private set; }
		public WMENC_ENCODER_STATE RunState { get; private set; }

		public void PrepareToEncode(bool prepare)
		{
		}

		public void Start()
		{
		}

		public void Flush()
		{
		}

		public void Stop()
		{
		}
	}
}
