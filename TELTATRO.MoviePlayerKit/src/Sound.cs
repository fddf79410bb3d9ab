using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using TELTATRO.AppKit;
using TELTATRO.CoreKit;

namespace TELTATRO.MoviePlayerKit
{
	/// <summary>A sound of a movie ("movie:name"): a file in the movie's Sounds folder, or data held in memory until saved.</summary>
	public class Sound
	{
		IUrl mFile;
		byte[] mData;

		public Sound(string name, IUrl file)
		{
			Name = name;
			mFile = file;
		}

		public Sound(string name, byte[] data)
		{
			Name = name;
			mData = data;
		}

		public string Name { get; private set; }
		public IUrl File { get { return mFile; } }

		/// <summary>The sound's bytes (read from its file when it has not been changed).</summary>
		public byte[] SoundData
		{
			get { return mData ?? (mFile != null && mFile.DoesFileExist() ? System.IO.File.ReadAllBytes(mFile.ToFileSystemPath()) : null); }
		}

		/// <summary>A copy that holds the data itself, for undo.</summary>
		public Sound ToMemorySound()
		{
			return new Sound(Name, SoundData);
		}

		public void SetSound(byte[] data)
		{
			mData = data;
		}

		public void SetSound(Sound other)
		{
			mData = other.SoundData;
		}

		/// <summary>A file that plays the sound: its own file, or a temporary copy of changed data.</summary>
		public IUrl GetPlayUrl()
		{
			if (mData == null)
				return mFile;
			string dir = Path.Combine(Path.GetTempPath(), "MimicSounds");
			Directory.CreateDirectory(dir);
			string path = Path.Combine(dir, Name);
			System.IO.File.WriteAllBytes(path, mData);
			return new Url(path);
		}

		internal void WriteTo(string path)
		{
			byte[] data = mData;
			if (data != null)
				System.IO.File.WriteAllBytes(path, data);
			else if (mFile != null && mFile.DoesFileExist() && !string.Equals(Path.GetFullPath(mFile.ToFileSystemPath()), Path.GetFullPath(path), StringComparison.OrdinalIgnoreCase))
				System.IO.File.Copy(mFile.ToFileSystemPath(), path, true);
			mFile = new Url(path);
			mData = null;
		}
	}

	/// <summary>The sounds of a movie, by name; kept in the Sounds folder beside the movie file.</summary>
	public class SoundManager
	{
		readonly List<Sound> mSounds = new List<Sound>();
		// The folder last read or written and the sound files this manager keeps there.
		string mFolder;
		List<string> mFiles = new List<string>();

		public List<Sound> Sounds { get { return mSounds; } }

		public void Load(IUrl folder)
		{
			mSounds.Clear();
			mFolder = FullPath(folder);
			mFiles = new List<string>();
			if (!folder.DoesDirectoryExist())
				return;
			foreach (string f in Directory.GetFiles(folder.ToFileSystemPath()))
			{
				mSounds.Add(new Sound(Path.GetFileName(f), new Url(f)));
				mFiles.Add(Path.GetFileName(f));
			}
		}

		/// <summary>
		/// Writes every sound into the folder; the files there of sounds removed or renamed since
		/// they were read or written are deleted (other files there, as the movie's soundtrack, stay).
		/// </summary>
		public void Unload(IUrl folder)
		{
			Unload(folder, null);
		}

		/// <summary>Writes the sounds into the folder, their names prefixed (for a movie saved under another name).</summary>
		public void Unload(IUrl folder, string prefix)
		{
			string dir = FullPath(folder);
			List<string> written = new List<string>();
			if (mSounds.Count > 0)
				Directory.CreateDirectory(dir);
			foreach (Sound s in mSounds)
			{
				written.Add((prefix ?? "") + s.Name);
				s.WriteTo(Path.Combine(dir, written[written.Count - 1]));
			}
			if (string.IsNullOrEmpty(prefix) && string.Equals(mFolder, dir, StringComparison.OrdinalIgnoreCase))
			{
				foreach (string f in mFiles)
				{
					if (!written.Exists(w => string.Equals(w, f, StringComparison.OrdinalIgnoreCase)) && System.IO.File.Exists(Path.Combine(dir, f)))
						System.IO.File.Delete(Path.Combine(dir, f));
				}
			}
			mFolder = dir;
			mFiles = written;
		}

		static string FullPath(IUrl folder)
		{
			return Path.GetFullPath(folder.ToFileSystemPath()).TrimEnd(Path.DirectorySeparatorChar);
		}

		public Sound FindSound(string name)
		{
			foreach (Sound s in mSounds)
			{
				if (string.Equals(s.Name, name, StringComparison.OrdinalIgnoreCase))
					return s;
			}
			return null;
		}

		public void RemoveSound(string name)
		{
			Sound s = FindSound(name);
			if (s != null)
				mSounds.Remove(s);
		}

		/// <summary>Adds (or replaces) the sound named like the url's name.</summary>
		public void AddSound(byte[] data, IUrl name)
		{
			RemoveSound(name.Name);
			mSounds.Add(new Sound(name.Name, data));
		}

		public void AddSound(IUrl file, IUrl name)
		{
			AddSound(System.IO.File.ReadAllBytes(file.ToFileSystemPath()), name);
		}

		public void RestoreSound(Sound sound)
		{
			RemoveSound(sound.Name);
			mSounds.Add(sound);
		}

		/// <summary>The sound takes the new name (its data goes with it).</summary>
		public void RenameSound(string oldName, string newName)
		{
			Sound s = FindSound(oldName);
			if (s == null)
				return;
			mSounds.Remove(s);
			RemoveSound(newName);
			mSounds.Add(new Sound(newName, s.SoundData));
		}

		/// <summary>"movie:name" urls play from the sound's file (a sound the movie lacks stays a url of no file); others are files already.</summary>
		public IUrl GetPlayUrl(IUrl url)
		{
			if (url == null || url.Scheme != "movie")
				return url;
			Sound s = FindSound(url.Name);
			return s == null ? url : s.GetPlayUrl();
		}

		/// <summary>
		/// Copies the movie sound the node refers to (SoundEffect="movie:…") from another movie's
		/// manager when this one lacks it. Returns the name added, or null.
		/// </summary>
		public string CopySoundFrom(XmlNode node, SoundManager source)
		{
			string effect = Shape.GetAttr(node, "SoundEffect", null);
			if (string.IsNullOrEmpty(effect) || source == null || source == this)
				return null;
			IUrl url = new Url(effect);
			if (url.Scheme != "movie" || FindSound(url.Name) != null)
				return null;
			Sound s = source.FindSound(url.Name);
			if (s == null)
				return null;
			mSounds.Add(new Sound(s.Name, s.SoundData));
			return s.Name;
		}

		/// <summary>
		/// Lists the used movie sounds under &lt;Sounds&gt; of the output movie: as base64 data
		/// (single file) or as files copied into the resource folder.
		/// </summary>
		public void AppendXml(XmlNode root, StringList used, bool singleFile, IUrl resourceFolder)
		{
			XmlNode sounds = root.SelectSingleNode("Sounds") ?? root.AppendChild(root.OwnerDocument.CreateElement("Sounds"));
			foreach (Sound s in mSounds)
			{
				if (used != null && !used.Exists(u => string.Equals(new Url(u).Name, s.Name, StringComparison.OrdinalIgnoreCase)))
					continue;
				XmlElement el = root.OwnerDocument.CreateElement("Sound");
				el.SetAttribute("Name", s.Name);
				if (singleFile)
					el.InnerText = Convert.ToBase64String(s.SoundData ?? new byte[0]);
				else
				{
					string path = Path.Combine(resourceFolder.ToFileSystemPath(), s.Name);
					Directory.CreateDirectory(resourceFolder.ToFileSystemPath());
					System.IO.File.WriteAllBytes(path, s.SoundData ?? new byte[0]);
					el.SetAttribute("Source", "Data/" + s.Name);
				}
				sounds.AppendChild(el);
			}
		}
	}

	/// <summary>A sound placed in a frame: a &lt;Sound SoundEffect="…" StartTimeMS="…"/&gt; element.</summary>
	public class SoundObject
	{
		readonly XmlNode mSource;

		public SoundObject(XmlNode source)
		{
			mSource = source;
		}

		public XmlNode Source { get { return mSource; } }
		public string ShortPath { get { return Shape.GetAttr(mSource, "SoundEffect", null); } }

		public int StartTimeMS
		{
			get { return (int)Math.Round(Shape.GetFloat(mSource, "StartTimeMS", 0)); }
			set { Shape.SetAttr(mSource, "StartTimeMS", value.ToString()); }
		}

		public int GetChildIndex()
		{
			int i = 0;
			for (XmlNode n = mSource.PreviousSibling; n != null; n = n.PreviousSibling)
			{
				if (n.NodeType == XmlNodeType.Element)
					i++;
			}
			return i;
		}
	}

	/// <summary>
	/// Plays sound effects for previews on the sound device, through 037's player; a device error
	/// (as with no sound device) is reported and the sound is stopped.
	/// </summary>
	public class SoundPlayer
	{
		static readonly SoundPlayer sShared = new SoundPlayer();
		SoundKit.SoundPlayer mDevice;

		public static SoundPlayer Shared { get { return sShared; } }

		public event Action Finished;

		public bool Stopped { get; private set; } = true;

		/// <summary>"system:name" sounds are the factory sounds (resources:Sounds/MoviePlayer); other paths are urls as they are.</summary>
		public static IUrl ResolveSoundUrl(string shortPath)
		{
			if (string.IsNullOrEmpty(shortPath))
				return null;
			IUrl url = new Url(shortPath);
			if (url.Scheme == "system")
				return new Url("resources:Sounds/MoviePlayer/" + url.Name);
			return url;
		}

		public void Play(IUrl url, UserAssistent ua)
		{
			Play(url, false, ua);
		}

		public void Play(IUrl url, bool loop, UserAssistent ua)
		{
			Stop();
			IUrl file = url != null && url.Scheme == "system" ? ResolveSoundUrl(url.ToString()) : url;
			if (file == null || !file.DoesFileExist())
			{
				if (ua != null)
					ua.ReportException("The sound file could not be found: " + (url == null ? "" : url.ToString()));
				return;
			}
			Stopped = false;
			try
			{
				PlayOnDevice(file, loop);
			}
			catch (Exception e)
			{
				Stop();
				if (ua != null)
					ua.ReportException(e.Message);
			}
		}

		// The device's player ends with Finished: a looped sound starts again on a new one.
		void PlayOnDevice(IUrl file, bool loop)
		{
			SoundKit.SoundFile sound = new SoundKit.SoundFile();
			sound.Load(file);
			SoundKit.SoundPlayer device = new SoundKit.SoundPlayer();
			mDevice = device;
			device.FinishedEvent += delegate
			{
				if (device != mDevice)
					return;
				mDevice = null;
				if (loop)
					PlayOnDevice(file, loop);
				else
					Stop();
			};
			using (MemoryStream ms = sound.WaveFile.SaveToMemory())
				device.Play(ms);
		}

		public void Stop()
		{
			if (Stopped)
				return;
			Stopped = true;
			SoundKit.SoundPlayer device = mDevice;
			mDevice = null;
			if (device != null)
				device.Stop();
			if (Finished != null)
				Finished();
		}
	}

	/// <summary>A video file of a movie.</summary>
	public class Video
	{
		readonly IUrl mFile;

		public Video(IUrl file)
		{
			mFile = file;
		}

		public IUrl File { get { return mFile; } }
		public string Name { get { return mFile.Name; } }

		/// <summary>A &lt;Video&gt; entry: base64 (single file) or a file copied into the resource folder.</summary>
		public void AppendXml(XmlNode videos, bool singleFile, IUrl resourceFolder)
		{
			XmlElement el = videos.OwnerDocument.CreateElement("Video");
			el.SetAttribute("Name", Name);
			if (singleFile)
				el.InnerText = Convert.ToBase64String(System.IO.File.ReadAllBytes(mFile.ToFileSystemPath()));
			else
			{
				Directory.CreateDirectory(resourceFolder.ToFileSystemPath());
				System.IO.File.Copy(mFile.ToFileSystemPath(), Path.Combine(resourceFolder.ToFileSystemPath(), Name), true);
				el.SetAttribute("Source", "Data/" + Name);
			}
			videos.AppendChild(el);
		}
	}

	/// <summary>The videos of a movie, kept in the Videos folder beside the movie file.</summary>
	public class VideoManager
	{
		readonly List<Video> mVideos = new List<Video>();

		public void Load(IUrl folder)
		{
			mVideos.Clear();
			if (!folder.DoesDirectoryExist())
				return;
			foreach (string f in Directory.GetFiles(folder.ToFileSystemPath()))
				mVideos.Add(new Video(new Url(f)));
		}

		public void Unload(IUrl folder)
		{
			Unload(folder, null);
		}

		public void Unload(IUrl folder, string prefix)
		{
			if (mVideos.Count == 0)
				return;
			Directory.CreateDirectory(folder.ToFileSystemPath());
			for (int i = 0; i < mVideos.Count; i++)
			{
				string target = Path.Combine(folder.ToFileSystemPath(), (prefix ?? "") + mVideos[i].Name);
				if (!string.Equals(Path.GetFullPath(mVideos[i].File.ToFileSystemPath()), Path.GetFullPath(target), StringComparison.OrdinalIgnoreCase))
				{
					System.IO.File.Copy(mVideos[i].File.ToFileSystemPath(), target, true);
					mVideos[i] = new Video(new Url(target));
				}
			}
		}

		public void AppendXml(XmlNode root, bool singleFile, IUrl resourceFolder)
		{
			if (mVideos.Count == 0)
				return;
			XmlNode videos = root.SelectSingleNode("Videos") ?? root.AppendChild(root.OwnerDocument.CreateElement("Videos"));
			foreach (Video v in mVideos)
				v.AppendXml(videos, singleFile, resourceFolder);
		}
	}
}
