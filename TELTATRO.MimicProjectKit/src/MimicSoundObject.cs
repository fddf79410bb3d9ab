namespace TELTATRO.MimicProjectKit
{
	using System.Linq;
	using System.Xml;
	using TELTATRO.CoreKit;
	using TELTATRO.MoviePlayerKit;
	using TELTATRO.XmlKit;

	/// <summary>
	/// Wraps a SoundObject from MoviePlayerKit.
	/// Resolves the full path to the sound file instead of the relative one
	/// and exposes the start time as a property.
	/// Is mainly used for building/showing project files.  
	/// </summary>
	public class MimicSoundObject : IPropertyHolder
	{
		private readonly SoundObject mInner;
		private readonly IUrl mFilePath;
		
		private SoundObject Inner
		{
			get { return mInner; }
		}
		
		public IUrl FilePath
		{
			get { return mFilePath; }
		}

		public string DisplayPath
		{
			get { return new Url(Inner.ShortPath).Name; }
		}

		public int StartTimeMS
		{
			get { return Inner.StartTimeMS; }
			private set { Inner.StartTimeMS = value; }
		}

		public System.Xml.XmlNode Source
		{
			get { return Inner.Source; }
		}

		public MimicSoundObject(System.Xml.XmlNode source, SoundManager manager)
		{
			mInner = new SoundObject(source);
			// The relative path is resolved first; only "movie" scheme urls are then mapped
			// through the manager to a playable url, other schemes are kept as resolved.
			var shortPath = SoundPlayer.ResolveSoundUrl(mInner.ShortPath);
			if (shortPath.Scheme == "movie")
			{
				shortPath = manager.GetPlayUrl(shortPath);
			}

			mFilePath = shortPath;
		}

		public void SetProperty(PropertyPath path, object value)
		{
			// Only the "attribute/StartTimeMS" path is handled; any other path is ignored without
			// error.
			if (path.TryGetAt(0) == "attribute" && path.TryGetAt(1) == "StartTimeMS")
			{
				StartTimeMS = (int)value;
			}
		}

		public object TryGetProperty(PropertyPath path, object defValue)
		{
			// Returns null rather than defValue for any path other than StartTimeMS.
			if (path.TryGetAt(0) == "attribute" && path.TryGetAt(1) == "StartTimeMS")
			{
				return StartTimeMS;
			}

			return null;
		}
	}
}
