/*
 * Wraps a byte array as one frame; Clone copies the struct, but both copies share the same array.
 */
namespace TELTATRO.SoundKit
{
    public struct Frame
    {
		#region Members

		byte[] mData;

		#endregion

		#region Constructors

		public Frame(byte[] data)
        {
            mData = data;
        }

		#endregion

		#region Properties

		public byte[] Data
		{
			get { return mData; }
		}

		#endregion

		#region Methods

		public Frame Clone()
        {
            return (Frame)MemberwiseClone();
        }

		#endregion

	}
}
