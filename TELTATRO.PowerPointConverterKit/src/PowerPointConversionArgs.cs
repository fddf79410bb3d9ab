/*
 * Holds the settings for one PowerPoint conversion. The target is either a new movie, given by
 * TargetFolder and MovieName, or an existing TargetMovie XML node. The setters throw
 * ArgumentException when both kinds would be non-null, so one side must be cleared before the
 * other is set. InsertIndex, Width, Height and Overwrite throw InvalidOperationException when used
 * with the wrong kind of target. Setting TargetMovie reloads Width and Height from the node's
 * attributes.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using TELTATRO.CoreKit;
using TELTATRO.XmlKit;

namespace TELTATRO.PowerPointConverterKit
{
#region Public

	public class PowerPointConversionArgs
	{

	#region Private

		private IUrl
			mSource;

		private IUrl
			mTargetFolder;

		private XmlNode
			mTargetMovie;

		private string
			mMovieName;

		/// <summary>
		/// Zero-based slide indexes, as the Slides page fills them; the setter rejects null, so the
		/// getter never returns null.
		/// </summary>
		private List<int>
			mIncludeSlides = new List<int>();

		private int
			mInsertIndex,
			mWidth,
			mHeight,
			mVerbosity = 1;

		private bool
			mOverwrite,
			mConvertSlidesAsStaticImages;

	#endregion

	#region Public

		public IUrl Source
		{
			get { return mSource;  }
			set { mSource = value; }
		}

		public IUrl TargetFolder
		{
			get { return mTargetFolder; }
			set
			{
				if ((value != null) && (mTargetMovie != null))
				{
					throw new ArgumentException("Since target movie is not null, target folder must be null");
				}
				mTargetFolder = value;
			}
		}

		public string MovieName
		{
			get { return mMovieName;  }
			set
			{
				if ((value != null) && (mTargetMovie != null))
				{
					throw new ArgumentException("Since target movie is not null, movie name must be null");
				}
				mMovieName = value;
			}
		}

		public XmlNode TargetMovie
		{
			get { return mTargetMovie; }
			set
			{
				if ((value != null) && (mTargetFolder != null))
				{
					throw new ArgumentException("Since target folder is not null, target movie must be null");
				}
				
				mTargetMovie = value;

				// Runs on every set, including null, and overwrites any earlier Width and Height;
				// a missing attribute gives 0.
				mWidth = XmlNodeWrapper.GetAttributeInt(mTargetMovie, "Width", 0);
                mHeight = XmlNodeWrapper.GetAttributeInt(mTargetMovie, "Height", 0);
			}
		}

		public int InsertIndex
		{
			get	
			{
				// Reading also throws, so InsertIndex can be used only while TargetFolder is null,
				// that is, when inserting into an existing movie.
				if (mTargetFolder != null)
				{
					throw new InvalidOperationException("Target folder is not null; insert index is meaningless since a new movie will be created.");
				}
				return mInsertIndex; 
			}
			set
			{
				if (mTargetFolder != null)
				{
					throw new InvalidOperationException("Target folder is not null; insert index is meaningless since a new movie will be created.");
				}
				mInsertIndex = value;
			}
		}

		public int Width
		{
			get { return mWidth; }
			set
			{
				if (mTargetMovie != null)
				{
					throw new InvalidOperationException("Target movie is not null; its width will be used.");
				}
				mWidth = value;
			}
		}

		public int Height
		{
            get { return mHeight; }
            set
            {
                if (mTargetMovie != null)
                {
                    throw new InvalidOperationException("Target movie is not null; its height will be used.");
                }
                mHeight = value;
            }
		}

		public List<int> IncludeSlides
		{
			get { return mIncludeSlides;  }
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException();
				}
				mIncludeSlides = value;
			}
		}

		public bool Overwrite
		{
			// Both get and set throw while TargetMovie is set, so Overwrite can be used only when
			// a new movie is created.
			get
			{
				if (mTargetMovie != null)
				{
					throw new InvalidOperationException("Target movie is not null; there's nothing to overwrite.");
				}
				return mOverwrite;
			}
			set
			{
				if (mTargetMovie != null)
				{
					throw new InvalidOperationException("Target movie is not null; there's nothing to overwrite.");
				}
				mOverwrite = value;
			}
		}

		public bool ConvertSlidesAsStaticImages
		{
			get { return mConvertSlidesAsStaticImages; }
			set { mConvertSlidesAsStaticImages = value; }
		}

		public int Verbosity
		{
			set { mVerbosity = value; }
			get { return mVerbosity; }
		}

	#endregion

	}

#endregion

}
