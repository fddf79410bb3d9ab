/*
 * Models one movie frame that is stored as an XML node. The frame holds a background image,
 * shapes, sounds, animation frames and an optional video. The original image is loaded on demand
 * from one of three sources: a temporary PNG file, the "Bitmap" URL, or a compressed base64
 * InlineImage read by LoadNode. MoveToBackendStorage, AssureLocalBitmap and StoreInlineImage move
 * that image between memory, temporary files, the movie folder and inline XML. Frames marked
 * UsePreviousBitmap resolve their image by walking back through the frame list. Normal frames are
 * layered between bottom and top master frames when drawing or building pre-cached bitmaps, and
 * the shape collection is cached and rebuilt whenever the movie's change counters move on.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Xml;

using TELTATRO.AppKit;
using TELTATRO.CoreKit;
using TELTATRO.MoviePlayerKit;
using TELTATRO.XmlConditionsKit;
using TELTATRO.XmlKit;

namespace TELTATRO.MimicProjectKit
{
	public class MimicFrameFile : MimicFile, IVariableSource, System.IComparable, ICaptureEditorPaneViewLayer
	{
		/// <summary>
		/// Attribute names that SyncableAttributes filters out; the list is built the first time
		/// UnsyncableAttributes is read.
		/// </summary>
		private static StringList smUnsyncableAttributes;
		
		/// <summary>
		/// Cached result of Type. It stays null while the root has no parent or the parent is
		/// neither Frames nor MasterFrames, so Type is looked up again on each read.
		/// </summary>
		private System.Nullable<MimicFrameFileType>			mType;
		/// <summary>
		/// Each entry is scaled to the movie's inner size when LoadAnimationBitmaps runs.
		/// SaveAnimationBitmaps and StoreInlineAFrames dispose the entries and empty the list.
		/// </summary>
		private List<System.Drawing.Bitmap>						mAnimationBitmaps = new List<Bitmap>();
		private MimicMovieFile									mMovie;
		/// <summary>
		/// Image returned by the Bitmap property. When UsePreviousBitmap is set it is built from
		/// the previous frame's original image rather than this frame's own.
		/// </summary>
		private CustomBitmap									mBitmap;
		/// <summary>
		/// FlushBitmap and ReleaseBitmaps dispose mBitmap only when this is true; when false, both
		/// leave mBitmap in place.
		/// </summary>
		private bool 											mDisposeBitmap;
		/// <summary>
		/// Temporary PNG written by MoveToBackendStorage. Image loads check it before BitmapUrl,
		/// and ReleaseTemporaryBackend deletes it.
		/// </summary>
		private IUrl 											mTemporaryBackend;
		/// <summary>
		/// Decoded original image of this frame. It is null until it is read from the temporary
		/// backend, the bitmap URL or an inline image.
		/// </summary>
		private CustomBitmap 									mOrigBitmap;
		private string 											mLabel;
		private XmlNode											mAFrames;
		private XmlNode											mShapes;
		private XmlNode											mSounds;
		/// <summary>
		/// Copies of the movie's ShapeCollectionChangeCount and ShapesChangeCount taken when
		/// mShapesCollection was built; HasDirtyShapesCollection compares them with the movie's
		/// current values.
		/// </summary>
		private int 											mShapeCollectionChangeCount;
		private int 											mShapesChangeCount;
		private TELTATRO.MoviePlayerKit.ShapeCollection 				mShapesCollection;
		private ICollection<MimicSoundObject> 					mSoundCollection;
		private ImageShape 										mImageShape;
		private Shape											mBackgroundShape;
		private System.Nullable<int> 							mOriginalFrameIndex;
		

		
		/// <summary>
		/// The original image is disposed only when forceFlush is set or when it can be reloaded
		/// from a bitmap URL or the temporary backend. An image that exists only in memory, such as
		/// one decoded from InlineImage with no URL, survives a non-forced flush.
		/// </summary>
		public void FlushBitmap(bool forceFlush)
		{
			if(mBitmap != null)
			{
				if(mDisposeBitmap)
				{
					mBitmap.Dispose();
					mBitmap = null;
				}
			}
			if(mOrigBitmap != null)
			{
				if(forceFlush || this.BitmapUrl != null || mTemporaryBackend != null)
				{
					mOrigBitmap.Dispose();
					mOrigBitmap = null;
				}
			}
		}
		
		/// <summary>
		/// Returns the cached image while it is still alive. Otherwise the source is chosen again:
		/// with UsePreviousBitmap, a new CustomBitmap is made from the previous frame's original
		/// image; without it, mOrigBitmap is loaded when missing, from the temporary backend first
		/// and then from BitmapUrl.
		/// </summary>
		public System.Drawing.Bitmap AquireImage()
		{
			if(mBitmap != null && (mBitmap.IsDisposed == false))
				return this.Bitmap;

			// Drops a disposed reference before a new image is chosen.
			mBitmap = null;
			CustomBitmap bm = mOrigBitmap;
			if(this.UsePreviousBitmap)
			{
				if(this.PreviousFrame != null)
				{
					// If there is no previous frame, bm keeps the value of mOrigBitmap set above.
					bm = new CustomBitmap(this.PreviousFrame.AquireOriginalImage());
				}
			}
			else
			{
				if(mOrigBitmap == null)
				{
					// The temporary backend is checked first because MoveToBackendStorage moved
					// the in-memory image there, and that image may have no URL at all.
					if(mTemporaryBackend != null)
					{
						using(System.IO.MemoryStream ms = FileSystem.Shared.MapFile(mTemporaryBackend))
						{
							mOrigBitmap = CustomBitmap.FromStream(ms);
						}
					}
					else
					{
						using(System.IO.MemoryStream ms = FileSystem.Shared.MapFile(this.BitmapUrl))
						{
							mOrigBitmap = CustomBitmap.FromStream(ms);
						}
					}
				}

				bm = mOrigBitmap;
			}
			mBitmap = bm;
			return this.Bitmap;
		}

		/// <summary>
		/// Follows the UsePreviousBitmap chain back through earlier frames. For example, if frame 1
		/// has Bitmap="a.png" and frames 2 and 3 both use the previous bitmap, frame 3 returns
		/// frame 1's URL. If the chain reaches the first frame while still using the previous
		/// bitmap, the result is null.
		/// </summary>
		public IUrl GetBitmapUrl()
		{
			if(this.UsePreviousBitmap)
			{
				if(this.PreviousFrame == null)
					return null;
				else
					return this.PreviousFrame.GetBitmapUrl();
			}
			else if(mTemporaryBackend != null)
				return mTemporaryBackend;
			else
				return this.BitmapUrl;
		}

		/// <summary>
		/// Walks the same chain as GetBitmapUrl but returns the image; the last frame in the chain
		/// answers through GetOriginalImage.
		/// </summary>
		public System.Drawing.Bitmap GetInheritedBitmap()
		{
			if(this.UsePreviousBitmap)
			{
				if(this.PreviousFrame == null)
					return null;
				else
					return this.PreviousFrame.GetInheritedBitmap();
			}
			else
				return this.GetOriginalImage();
		}

		/// <summary>
		/// The HasBitmap check means a URL whose file does not exist returns null instead of being
		/// mapped.
		/// </summary>
		public System.Drawing.Bitmap GetOriginalImage()
		{
			if(this.HasBitmap)
				return AquireOriginalImage();
			return null;
		}
		
		/// <summary>
		/// Reloads the original when it is missing or disposed, trying the temporary backend first
		/// and then BitmapUrl. With neither source, OrigBitmap yields null.
		/// </summary>
		public System.Drawing.Bitmap AquireOriginalImage()
		{
			if(this.UsePreviousBitmap)
			{
				if(this.PreviousFrame == null)
					return null;
				else
					return this.PreviousFrame.AquireOriginalImage();
			}

			if(mOrigBitmap == null || mOrigBitmap.IsDisposed)
			{
				if(mTemporaryBackend != null)
				{
					using(System.IO.MemoryStream ms = FileSystem.Shared.MapFile(mTemporaryBackend))
					{
						mOrigBitmap = CustomBitmap.FromStream(ms);
					}
				}
				else if(this.BitmapUrl != null)
				{
					using(System.IO.MemoryStream ms = FileSystem.Shared.MapFile(this.BitmapUrl))
					{
						mOrigBitmap = CustomBitmap.FromStream(ms);
					}
				}
			}

			return this.OrigBitmap;
		}
		
		/// <summary>
		/// Unlike FlushBitmap, this disposes the original image unconditionally, along with every
		/// animation bitmap, and then deletes the temporary file. An image kept only in memory is
		/// lost afterwards.
		/// </summary>
		public void ReleaseBitmaps()
		{
			if(mDisposeBitmap)
			{
				if(mBitmap != null)
				{
					mBitmap.Dispose();
					mBitmap = null;
				}
			}

			if(mOrigBitmap != null)
			{
				mOrigBitmap.Dispose();
				mOrigBitmap = null;
			}

			foreach(System.Drawing.Bitmap bm in mAnimationBitmaps)
				bm.Dispose();
			mAnimationBitmaps.Clear();
			// The temporary PNG is deleted here as well.
			this.ReleaseTemporaryBackend();
		}
		
		/// <summary>
		/// Makes every image this frame uses live inside the movie folder, in three passes. First,
		/// an existing bitmap file outside the folder is copied in. Second, an image held only in
		/// memory or in the temporary backend is written out as a PNG. Third, each AFrame bitmap
		/// outside the folder is copied in. Nothing happens when the movie has no BaseUrl.
		/// </summary>
		public void AssureLocalBitmap(MimicFrameFileType failsafeType)
		{
			if(this.Movie.BaseUrl == null)
				return;

			IUrl bitmapUrl = this.BitmapUrl;

			if(bitmapUrl != null && bitmapUrl.DoesFileExist())
			{
				if(this.Movie.BaseUrl != null && !this.Movie.BaseUrl.IsPrefixOf(bitmapUrl))
				{
					// Copies keep the source file name; GenerateUniqueUrl picks a free name when
					// that name is already taken in the movie folder.
					IUrl localUrl = this.Movie.BaseUrl.AddFile(bitmapUrl.Name);
					localUrl = FileSystem.Shared.GenerateUniqueUrl(localUrl);
					FileSystem.Shared.CopyFile(bitmapUrl, localUrl, DeleteOldAction.DontDelete, ReadOnlyAction.DontReset);
					IUrl rel = localUrl.ToRelative(this.Movie.BaseUrl);
					this.BitmapUrl = rel;
					// Once the copy exists, the stored relative URL supplies the image, so the
					// temporary PNG is no longer needed.
					this.ReleaseTemporaryBackend();
				}
			}

			// This pass runs only for images that have no URL yet.
			if((mOrigBitmap != null || mTemporaryBackend != null) && this.BitmapUrl == null)
			{
				IUrl imgUrl = null;
				// failsafeType applies while the frame is not yet attached under Frames or
				// MasterFrames, because Type is null then.
				MimicFrameFileType type = (this.Type != null) ? ((MimicFrameFileType)this.Type) : failsafeType;

				switch(type)
				{
					case MimicFrameFileType.Normal:
					{
						// An attached frame uses its 1-based position, so the frame at index 2
						// writes Frame3.png. An unattached frame uses the current count of normal
						// frames, so with 4 normal frames it writes Frame4.png.
						int num;
						if(this.Type != null)
							num = this.FrameIndex+1;
						else
							num = this.Movie.NormalFrames.Count;
						imgUrl = Movie.BaseUrl.AddFile("Frame"+num, "png");
						break;
					}
					case MimicFrameFileType.Master:
					{
						int num;
						if(this.Type != null)
							num = this.FrameIndex+1;
						else
							num = this.Movie.MasterFrames.Count;
						imgUrl = Movie.BaseUrl.AddFile("MasterFrame"+num, "png");
						break;
					}
				}
				// If the derived name already exists, GenerateUniqueUrl supplies a free variant.
				imgUrl = FileSystem.Shared.GenerateUniqueUrl(imgUrl);
				
				// Reloads the image from the temporary PNG so there is something to save.
				if(this.OrigBitmap == null && mTemporaryBackend != null)
				{
					using(System.IO.MemoryStream ms = FileSystem.Shared.MapFile(mTemporaryBackend))
					{
						mOrigBitmap = CustomBitmap.FromStream(ms);
					}
				}
				// The image returned by AssureMemoryImage is disposed by the using block once the
				// PNG is written.
				using(Bitmap bm = AssureMemoryImage(this.OrigBitmap))
				{
					bm.Save(imgUrl.ToFileSystemPath(), System.Drawing.Imaging.ImageFormat.Png);
				}

				IUrl rel = imgUrl.ToRelative(this.Movie.BaseUrl);

				this.BitmapUrl = rel;
			}
			
			// AFrame Bitmap attributes are resolved against this frame's BaseUrl and rewritten
			// relative to the movie's BaseUrl after copying.
			if(mAFrames != null)
			{
				foreach(XmlNode aframe in mAFrames)
				{
					string bmurl = XmlNodeWrapper.GetAttributeString(aframe, "Bitmap", null);
					if(bmurl != null)
					{
						Url url = new Url(this.BaseUrl, bmurl);
						if(url.DoesFileExist() && this.Movie.BaseUrl != null && !this.Movie.BaseUrl.IsPrefixOf(url))
						{
							IUrl localUrl = this.Movie.BaseUrl.AddFile(url.Name);
							localUrl = FileSystem.Shared.GenerateUniqueUrl(localUrl);
							FileSystem.Shared.CopyFile(url, localUrl, DeleteOldAction.DontDelete, ReadOnlyAction.DontReset);
							IUrl rel = localUrl.ToRelative(this.Movie.BaseUrl);
							XmlNodeWrapper.SetAttributeString(aframe, "Bitmap", rel.ToString());
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Deletes the temporary PNG through TryDeleteFile and forgets its URL.
		/// </summary>
		public void ReleaseTemporaryBackend()
		{
			if(mTemporaryBackend != null)
			{
				FileSystem.Shared.TryDeleteFile(mTemporaryBackend);
				mTemporaryBackend = null;
			}
		}
		
		/// <summary>
		/// Frees memory by saving the original image to a new temporary PNG and disposing it. Later
		/// calls to AquireOriginalImage or AquireImage read it back. Nothing happens when no image
		/// is loaded or when a backend already exists.
		/// </summary>
		public void MoveToBackendStorage()
		{
			if(mOrigBitmap == null)
				return;

			if(mTemporaryBackend != null)
				return;

			mTemporaryBackend = Url.GenerateTemporary("png");
			mOrigBitmap.Save(mTemporaryBackend.ToFileSystemPath(), System.Drawing.Imaging.ImageFormat.Png);

			mOrigBitmap.Dispose();
			mOrigBitmap = null;
		}
		
		public bool GetNeedsPreCompiledBackgroundImage()
		{
			// Any master frame layer with a bitmap forces a pre-compiled background.
			if(this.BottomMasterFrame != null && this.BottomMasterFrame.GetBitmapUrl() != null
					|| this.TopMasterFrame != null && this.TopMasterFrame.GetBitmapUrl() != null)
			{
				return true;
			}
			// Temporary projects take the output type from the movie; other projects take it from
			// the project.
			string mimicTargetType = this.Project.IsTemporaryProject ? this.Movie.OutputType : this.Project.OutputType;
			if(this.GetBitmapUrl() == null)
			{
				string attr = XmlNodeWrapper.GetAttributeString(this.Root, "BackgroundType");
				if(attr != null && mimicTargetType.Equals("flash", System.StringComparison.InvariantCultureIgnoreCase) && attr.StartsWith("Gradient", System.StringComparison.InvariantCultureIgnoreCase))
				{
					// Flash doesn't support gradient backgrounds
					return true;
				}
				return false;
			}
			
			if(this.PreviousFrame != null && this.PreviousFrame.GetNeedsPreCompiledBackgroundImage())
			{
				// if the previous frame is a pre-compiled frame
				// then this frame is also a pre-compiled frame...
				return true;
			}
			
			bool isMcTarget = mimicTargetType.Equals("mcmovie", System.StringComparison.InvariantCultureIgnoreCase);
			//if not MCMovie
			//if the background must be resized but shapes inside do not support .Resize
			float scaleX = (float)this.Movie.InnerWidth/(float)this.AquireImage().Width;
			float scaleY = (float)this.Movie.InnerHeight/(float)this.AquireImage().Height;
			if(isMcTarget == false && (scaleX != 1 || scaleY != 1))
				return true;
			
			ShapeCollection shapes = this.AquireShapesCollection();
			// check if there is at least 1 going-to-cache shape
			foreach(Shape sh in shapes)
			{
				// For mcmovie targets only the blur-inside effect counts; every other target asks
				// each shape through both precompile checks.
				if(isMcTarget)
				{
					if(sh.Style.EnableBlurInsideEffect)
						return true;
					continue;
				}
				else if(sh.NeedsPrecompile())
					return true;
				else if(sh.NeedsPrecompiledFrame())
					return true;
			}
			return false;
		}
		
		/// <summary>
		/// Draws a preview that can only shrink. A movie of 800x600 with bounds of 400x400 gives
		/// zoom factors 0.5 and 0.667, so the smaller one, 0.5, produces a 400x300 bitmap. Larger
		/// bounds keep the size at 800x600. The caller owns the returned bitmap; if drawing fails,
		/// the bitmap is disposed and the exception is rethrown.
		/// </summary>
		public System.Drawing.Bitmap CreatePreviewBitmap(Rectangle bounds)
		{
			// this function draws the image for Captureeditor....
			int sw = this.Movie.InnerWidth;
			int sh = this.Movie.InnerHeight;
			float ratioX = (float)bounds.Width/(float)sw;
			float ratioY = (float)bounds.Height/(float)sh;
			float zoomFactor = System.Math.Min(ratioX, ratioY);
			if(zoomFactor < 1)
			{
				sw = (int)(sw * zoomFactor);
				sh = (int)(sh * zoomFactor);
			}
			
			System.Drawing.Bitmap bm = null;
			try
			{
				bm = new System.Drawing.Bitmap(sw, sh);
				using(System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(bm))
				{
					this.Draw(new DrawContext(g), new Rectangle(0, 0, bm.Width, bm.Height));
				}
				return bm;
			}
			catch
			{
				if(bm != null)
					bm.Dispose();
				throw;
			}
		}
		
		/// <summary>
		/// Builds one layer: a background ImageShape made from the frame root, plus this frame's
		/// shape effects rendered over it at the movie's inner size.
		/// </summary>
		private System.Drawing.Bitmap CreatePreCachedEffectsBitmap(bool includeMasterFrames)
		{
			if(includeMasterFrames)
				CreatePreCachedEffectsBitmap();
			ShapeCollection shapes = this.AquireShapesCollection();
			Bitmap bm;
			using(ImageShape img = new ImageShape(this.Root))
			{
				img.IsBackground = true;
				img.Init();
				// A frame with no bitmap URL gets its style background painted into a new bitmap
				// of the inner size, and that bitmap serves as the image.
				if(this.GetBitmapUrl() == null)
				{
					// PreparedBackground
					Rectangle bounds = new Rectangle(0, 0, this.Movie.InnerWidth, this.Movie.InnerHeight);
					bm = new System.Drawing.Bitmap(bounds.Width, bounds.Height);
					using(System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(bm))
					{
						DrawContext cont = new DrawContext(g);
						img.Style.DrawBackground(cont, bounds, 0);
					}
					img.Image = bm;
				}
				else
				{
					img.Image = this.AquireOriginalImage();
				}
				bm = shapes.CreatePreCachedEffectsBitmap(img, this.Movie.InnerWidth, this.Movie.InnerHeight);
			}
			
			return bm;
		}
		
		/// <summary>
		/// Composites up to three layers in order: the bottom master, this frame, and the top
		/// master. When neither master has a bitmap, this frame's single layer is returned
		/// directly.
		/// </summary>
		public System.Drawing.Bitmap CreatePreCachedEffectsBitmap()
		{
			bool bot = this.BottomMasterFrame != null && this.BottomMasterFrame.GetBitmapUrl() != null;
			bool mid = (this.GetBitmapUrl() != null);
			bool top = this.TopMasterFrame != null && this.TopMasterFrame.GetBitmapUrl() != null;
			if(!bot && !top)
			{
				return this.CreatePreCachedEffectsBitmap(false);
			}
			
			Bitmap bm = new Bitmap(this.Movie.InnerWidth, this.Movie.InnerHeight);
			using(System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(bm))
			{
				if(bot)
				{
					using(Bitmap b = this.BottomMasterFrame.CreatePreCachedEffectsBitmap(false))
						g.DrawImage(b, System.Drawing.Point.Empty);
				}
				// This frame's own layer is drawn when there is no bottom master or when the frame
				// has its own bitmap URL. A frame with a bottom master but no bitmap of its own
				// therefore contributes no layer.
				if(!bot || mid)
				{
					using(Bitmap b = CreatePreCachedEffectsBitmap(false))
						g.DrawImage(b, System.Drawing.Point.Empty);
				}
				if(top)
				{
					using(Bitmap b = this.TopMasterFrame.CreatePreCachedEffectsBitmap(false))
						g.DrawImage(b, System.Drawing.Point.Empty);
				}
			}
			return bm;
		}
		
		/// <summary>
		/// Splits a long variable name into its set and key, then resolves them through
		/// LookupVariable.
		/// </summary>
		public string GetVariableValue(string longname)
		{
			string set, key;
			VariableFormatter.SplitLongVariable(longname, out set, out key);
			
			return this.LookupVariable(set, key);
		}
		
		/// <summary>
		/// Frames with no Type return null. In the "System" set, FrameIndex is 1-based, so index 0
		/// yields "1", and next or previous names are "" at the ends of the list. Every other set
		/// or property, and any unknown System property, is passed to the movie.
		/// </summary>
		public string LookupVariable(string set, string prop)
		{
			if(this.Type == null)
				return null;
			if(set == "System")
			{
				if(prop == "FrameIndex")
					return (this.FrameIndex+1).ToString();
				else if(prop == "FrameName")
					return this.Name;
				else if(prop == "NextFrameName")
				{
					if(this.NextFrame == null)
						return "";
					return this.NextFrame.Name;
				}
				else if(prop == "PreviousFrameName")
				{
					if(this.PreviousFrame == null)
						return "";
					return this.PreviousFrame.Name;
				}
			}
			// Unmatched System properties also reach the movie lookup.
			return this.Movie.LookupVariable(set, prop);
		}

		/// <summary>
		/// Every property set on a frame increments the movie's AnyFrameChangeCount, when a movie
		/// is present, before any delegation.
		/// </summary>
		public override void SetProperty(PropertyPath path, object value)
		{
			string subpath = path.TryGetAt(0);
			if(this.Movie != null)
				this.Movie.AnyFrameChangeCount ++;
			if(subpath == "prop")
			{
				string prop = path.Last;
				if(prop == "shapes")
				{
					Shapes.InnerXml = Value.GetStringValue( value, "" );
					// A new node in its place, so a view showing the old one (the movie editor's
					// CheckCurrentFrame compares it) loads the new shapes.
					mShapes = XmlNodeWrapper.ReplaceChildWithClone( mShapes, mShapes );
					// Both per-frame counters are incremented so they no longer equal the movie's.
					// HasDirtyShapesCollection then reports true, and the next
					// AquireShapesCollection rebuilds the collection from the new XML.
					mShapeCollectionChangeCount ++;
					mShapesChangeCount ++;
					return;
				}
			}
			base.SetProperty(path, value);
		}
		
		/// <summary>
		/// Reads the "shapes" property back as the Shapes node's inner XML, the same form that
		/// SetProperty accepts.
		/// </summary>
		public override object TryGetProperty(PropertyPath path, object defValue)
		{
			string subpath = path.TryGetAt(0);
			if(subpath == "prop")
			{
				string prop = path.TryGetAt(1);
				if(prop == "shapes")
				{
					return Shapes.InnerXml;
				}
			}
			return base.TryGetProperty(path, defValue);
		}
		
		/// <summary>
		/// Checks that a shape's action string refers to a target that exists. A failed check adds
		/// error text to the shape and sets it to the Error state. Master frames pass every check,
		/// and any action not listed returns true.
		/// </summary>
		public bool CheckAction(Shape shape, string action)
		{
			if(this.Type == MimicFrameFileType.Master && this.Type != null)
				return true;
			string arg;
			// Splits the action into a function name and its argument. When no function can be
			// extracted, the check passes.
			string func = StringHelpers.ExtractFunction(action, out arg);
			if(func == null)
				return true;
			// Some branches compare the function name and others compare the whole action string.
			// The whole-string branches match only the exact argument-free text, for example
			// "GotoNext", and all comparisons are case-sensitive.
			if(func.Equals("GotoFrame"))
			{
				MimicFrameFile frm = null;
				if(arg != null)
					frm = this.Movie.LookupFrame(arg);
				if(frm == null)
				{
					shape.AddErrorText("Error: GotoFrame used with an invalid frame name or index");
					shape.ShapeState = ShapeState.Error;
				}
				return (frm != null);
			}
			else if(action.Equals("GotoNext"))
			{
				if(this.NextFrame == null)
				{
					shape.AddErrorText("Error: GotoNext is used but there is no next frame");
					shape.ShapeState = ShapeState.Error;
				}
				return (this.NextFrame != null);
			}
			else if(action.Equals("GotoPrevious"))
			{
				if(this.PreviousFrame == null)
				{
					shape.AddErrorText("Error: GotoPrevious is used but there is no previous frame");
					shape.ShapeState = ShapeState.Error;
				}
				return (this.PreviousFrame != null);
			}
			else if(action.Equals("GotoFirst"))
			{
				if(this.PreviousFrame == null)
				{
					shape.AddErrorText("Error: GotoFirst is used but this frame is the first frame");
					shape.ShapeState = ShapeState.Error;
				}
				return (this != this.Movie.NormalFrames[0]);
			}
			else if(action.Equals("GotoLast"))
			{
				if(this.NextFrame == null)
				{
					shape.AddErrorText("Error: GotoLast is used but this frame is the last frame");
					shape.ShapeState = ShapeState.Error;
				}
				return (this != this.Movie.NormalFrames[this.Movie.NormalFrames.Count-1]);
			}
			else if(func.Equals("GotoSection"))
			{
				XmlNode section = this.Movie.Project.FindSection(arg);
				if(section == null)
				{
					shape.AddErrorText("Error: GotoSection is used with an invalid section name or index");
					shape.ShapeState = ShapeState.Error;
				}
				return (section != null);
			}
			else if(func.Equals("GotoFirstSection"))
			{
				XmlNode section = this.Movie.Project.FindSection("1");
				if(section == null)
				{
					shape.AddErrorText("Error: GotoFirstSection is used but there is no first section");
					shape.ShapeState = ShapeState.Error;
				}
				return (section != null);
			}
			else if(action.Equals("GotoNextSection"))
			{
				XmlNode section = this.Movie.Project.FindNextSection(this.Movie);
				if(section == null)
				{
					shape.AddErrorText("Error: GotoNextSection is used but there is no next section");
					shape.ShapeState = ShapeState.Error;
				}
				return (section != null);
			}
			else if(action.Equals("GotoPreviousSection"))
			{
				XmlNode prevSection = this.Movie.Project.FindPreviousSection(this.Movie);
				if(prevSection == null)
				{
					shape.AddErrorText("Error: GotoPreviousSection is used but there is no previous section");
					shape.ShapeState = ShapeState.Error;
				}
				return (prevSection != null);
			}
			else if(action.Equals("Accept"))
			{
				IList<InputBoxShape> inputs = shape.Shapes.CollectInputBoxShapes();
				if(inputs.Count == 0)
				{
					shape.AddErrorText("Error: Accept action is used but there are no input boxes");
					shape.ShapeState = ShapeState.Error;
				}
				return (inputs.Count > 0);
			}
			else if(func.Equals("Open"))
			{
				if(String.IsNullOrEmpty(arg))
				{
					shape.AddErrorText("Error: 'Open' action without argument");
					shape.ShapeState = ShapeState.Error;
					return false;
				}
				return true;
			}
			else if(func.Equals("OpenWithDefault"))
			{
				if(String.IsNullOrEmpty(arg))
				{
					shape.AddErrorText("Error: 'OpenWithDefault' action without argument");
					shape.ShapeState = ShapeState.Error;
					return false;
				}
				return true;
			}
			else if(action.Equals("StartCursor"))
			{
				IList<CursorOvalShape> cursors = shape.Shapes.CollectCursorShapes();
				if(cursors.Count == 0)
				{
					shape.AddErrorText("Error: StartCursor is used but there are no cursor objects");
					shape.ShapeState = ShapeState.Error;
				}
				return (cursors.Count > 0);
			}
			return true;
		}
		
		/// <summary>
		/// Only answers for a master frame that is the bottom or top master of the current normal
		/// frame. Bit 1 of MasterFrameMode shows the bottom master and bit 2 shows the top, so mode
		/// 3 shows both and mode 2 shows only the top.
		/// </summary>
		public bool Visible
		{
			get
			{
				MimicFrameFile current = this.Movie.CurrentFrameElement;
				if(current != null && current.Type == MimicFrameFileType.Normal && current.Type != null)
				{
					if(this == current.BottomMasterFrame)
						return (((int)this.Project.MasterFrameMode) & 1) == 1;
					if(this == current.TopMasterFrame)
						return (((int)this.Project.MasterFrameMode) & 2) == 2;
				}
				// Any other frame, or having no current normal frame, raises
				// InvalidOperationException.
				throw new System.InvalidOperationException();
			}
		}
		
		/// <summary>
		/// Compares the TimeSpanSeconds value in the bag with the stored TimeSpan. When they
		/// differ, shape time-span changes are added to the operation. The method returns false
		/// when nothing changed, when there are no shapes, when the bag holds no value, or when any
		/// exception is thrown.
		/// </summary>
		public bool TryAddShapeTimeSpansChanges(TELTATRO.AppKit.Operation op, PropertyBag bag)
		{
			try
			{
				if(this.ShapesCollection == null || this.ShapesCollection.Count == 0)
					return false;
				object val = bag [new PropertyPath("attribute", "TimeSpanSeconds")];
				if(val == null)
					return false;
				// TimeSpan is stored in milliseconds, so 10000 becomes 10 seconds here.
				double ots = XmlNodeWrapper.GetAttributeDouble(this.Root, "TimeSpan", 0) / 1000.0;
				double nts;
				try
				{
					// The value is unboxed as decimal first. If that fails, a general conversion
					// is tried, with double.MinValue marking an unreadable value.
					nts = (double)(decimal)val;
				}
				catch
				{
					nts = Value.GetDoubleValue(val, double.MinValue);
					if(nts == double.MinValue)
						return false;
				}
				if(nts == ots)
					return false;
				
				bool keepRatio;
				// A KeepShapeTimeSpanRatio entry in the bag overrides the registry setting; the
				// collection receives the negation of the chosen value.
				object ratioVal = bag [new PropertyPath ("rootregistry", "KeepShapeTimeSpanRatio")];
				if(ratioVal != null)
					keepRatio = (bool)ratioVal;
				else
					keepRatio = KeepShapeTimeSpanRatio;
				
				this.ShapesCollection.AddShapeTimeSpansChanges(op, nts, !keepRatio);
				
				return true;
			}
			catch
			{
				return false;
			}
		}
		
		/// <summary>
		/// Registry-backed setting that defaults to false.
		/// </summary>
		public static bool KeepShapeTimeSpanRatio
		{
			get
			{
				return Registry.Shared.GetBool("KeepShapeTimeSpanRatio", false);
			}
			set
			{
				Registry.Shared.Set("KeepShapeTimeSpanRatio", value);
			}
		}
		
		public void MakeMasterFrame()
		{
			foreach(TELTATRO.MoviePlayerKit.Shape shape in this.ShapesCollection)
			{
				shape.MakeMasterFrameShape();
			}
		}
		
		/// <summary>
		/// Creates the Sounds child when it is missing and caches it. A sound collection that is
		/// already loaded is not rebuilt here.
		/// </summary>
		public XmlNode AquireSounds()
		{
			if(this.Sounds == null)
			{
				this.Sounds = XmlNodeWrapper.AquireChild(this.Root, "Sounds");
			}
			return this.Sounds;
		}
		
		/// <summary>
		/// Returns the first Shapes child of mShapes that is not marked IsResourceLayer. When there
		/// is no such child, it falls back to AquireChild.
		/// </summary>
		public XmlNode AquireInnerShapes()
		{
			XmlNodeList nl = XmlNodeWrapper.LookupChildren(this.mShapes, "Shapes");
			if(nl != null && nl.Count > 0)
			{
				foreach(XmlNode n in nl)
				{
					if(!XmlNodeWrapper.GetAttributeBool(n, "IsResourceLayer", false))
						return n;
				}
			}
			
			return XmlNodeWrapper.AquireChild(mShapes, "Shapes");
		}
		
		
		/// <summary>
		/// Calls the base clear first, then releases bitmaps and the temporary file and disposes
		/// the cached shape, image and background shapes.
		/// </summary>
		protected override void Clear()
		{
			base.Clear();
			this.ReleaseBitmaps();
			if(mShapesCollection != null)
			{
				mShapesCollection.Dispose();
				mShapesCollection = null;
			}
			
			if(mImageShape != null)
			{
				mImageShape.Dispose();
				mImageShape = null;
			}
			if(mBackgroundShape != null)
			{
				mBackgroundShape.Dispose();
				mBackgroundShape = null;
			}
		}
		
		/// <summary>
		/// Builds one MimicSoundObject per child of Sounds. When there is no Sounds node, the
		/// collection is empty.
		/// </summary>
		private void LoadSoundCollection()
		{
			List<MimicSoundObject> sounds;
			XmlNode snds = this.Sounds;
			if(snds == null)
			{
				sounds = new List<MimicSoundObject>();
			}
			else
			{
				sounds = new List<MimicSoundObject>(snds.ChildNodes.Count);
				foreach(XmlNode n in snds)
				{
					sounds.Add(new MimicSoundObject(n, this.Movie.SoundManager));
				}
			}

			mSoundCollection = sounds;
		}
		
		/// <summary>
		/// Rebuilds only a collection that was already loaded; otherwise SoundCollection loads it
		/// lazily on first access.
		/// </summary>
		public void UpdateSounds()
		{
			if(mSoundCollection == null)
				return;
			
			LoadSoundCollection();
		}
		
		public static Bitmap AssureMemoryImage(Bitmap b)
		{
			return CompositeImageManager.AssureMemoryImage(b);
		}
			
		public void Reload()
		{
			this.LoadNode(this.Root);
		}
		
		/// <summary>
		/// Rebinds the frame to a node. The Shapes child is created if missing, Sounds is only
		/// looked up, and AFrames is acquired by path.
		/// </summary>
		public void LoadNode(XmlNode node)
		{
			// A non-forced flush keeps an original image that exists only in memory; an inline
			// image found below replaces it.
			FlushBitmap(false);

			XmlNodeWrapper wrap = new XmlNodeWrapper(node);
			mLabel = wrap.GetAttributeString("Title");
			
			this.Root = node;
			
			mShapes = wrap.AquireChild("Shapes");
			mSounds = wrap.LookupChild("Sounds");
			mAFrames = XmlNodeWrapper.AquirePath(node, "AFrames");

			XmlNode inlineImage = wrap.LookupChild("InlineImage");
			
			if(inlineImage != null && !String.IsNullOrEmpty(inlineImage.InnerText))
			{
				using(MemoryStream ms = CompressionHelpers.DecompressToMemoryFromBase64(inlineImage.InnerText))
				{
					mOrigBitmap = CustomBitmap.FromStream(ms);
				}
				
				// When a bitmap URL is also present, the inline copy is removed from the XML; the
				// decoded image stays in mOrigBitmap.
				if(this.BitmapUrl != null)
					node.RemoveChild(inlineImage);
			}
		}

		/// <summary>
		/// Always stores the AFrames first. The image is embedded only when the frame holds one in
		/// memory or in the temporary backend and has no bitmap URL; the method returns true when
		/// it embeds.
		/// </summary>
		public bool StoreInlineImage(XmlNode root)
		{
			this.StoreInlineAFrames(root);
			if(mOrigBitmap == null && mTemporaryBackend == null)
				return false;

			if(this.BitmapUrl != null)
				return false;

			// An image moved to the temporary backend has no OrigBitmap, so AquireImage is used to
			// load it.
			Bitmap srcbm = this.OrigBitmap;
			if(srcbm == null)
				srcbm = this.AquireImage();
			StoreInlineImage(root, srcbm);
			
			return true;
		}
		
		/// <summary>
		/// Encodes the bitmap as PNG, compresses it to base64 in the InlineImage child, and records
		/// the format. This is the encoding that LoadNode decodes.
		/// </summary>
		public static void StoreInlineImage(XmlNode root, Bitmap bm)
		{
			XmlNode bmps = XmlNodeWrapper.AquireChild(root, "InlineImage");
			
			using(System.IO.MemoryStream ms = new System.IO.MemoryStream())
			{
				using(Bitmap nbm = AssureMemoryImage(bm))
				{
					nbm.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
					bmps.InnerText = CompressionHelpers.CompressToBase64(ms);
					XmlNodeWrapper.SetAttribute(bmps, "Format", "png");
				}
			}
		}
		
		/// <summary>
		/// Writes the resolved bitmap URL, and each AFrame bitmap resolved against this frame's
		/// BaseUrl, into the given root.
		/// </summary>
		public void StoreAbsoluteImagePaths(XmlNode root)
		{
			if(this.BitmapUrl != null)
			{
				IUrl bmUrl = this.BitmapUrl;
				XmlNodeWrapper.SetAttribute(root, "Bitmap", bmUrl.ToString());
			}
			if(mAFrames != null)
			{
				// Iterates the AFrames element under the given root, although the check above
				// tests this frame's own mAFrames.
				XmlNode aframes = XmlNodeWrapper.AquirePath(root, "AFrames");
				foreach(XmlNode aframe in aframes)
				{
					string bmurl = XmlNodeWrapper.GetAttributeString(aframe, "Bitmap", null);
					if(bmurl != null)
					{
						Url url = new Url(this.BaseUrl, bmurl);
						XmlNodeWrapper.SetAttribute(aframe, "Bitmap", url.ToString());
					}
				}
			}
		}
		
		/// <summary>
		/// Sums the counts that each shape reports for a frame-index shift of dx at index.
		/// </summary>
		public int FrameIndexWillChangeAt(int index, int dx)
		{
			int x = 0;
			foreach(TELTATRO.MoviePlayerKit.Shape shape in this.ShapesCollection)
				x += shape.FrameIndexWillChangeAt(index, dx);
			return x;
		}

		public void UpdateNormalFrameName(string oldName, string newName)
		{
			foreach(TELTATRO.MoviePlayerKit.Shape shape in this.ShapesCollection)
				shape.UpdateFrameName(oldName, newName);
		}
		
		/// <summary>
		/// Derived from the parent element's name: Frames gives Normal and MasterFrames gives
		/// Master. The result is cached once found.
		/// </summary>
		public System.Nullable<MimicFrameFileType> Type
		{
			get
			{
				if(mType == null && this.Root.ParentNode != null)
				{
					switch(this.Root.ParentNode.Name)
					{
						case "Frames": mType = MimicFrameFileType.Normal; break;
						case "MasterFrames": mType = MimicFrameFileType.Master; break;
					}
				}
				return mType;
			}
		}
		/// <summary>
		/// Reading Type.Value throws when Type is null. As a result, FrameIndex, NextFrame and
		/// PreviousFrame also throw for a frame that is not attached under Frames or MasterFrames.
		/// </summary>
		public System.Collections.Generic.IList<MimicFrameFile> FrameList
		{
			get
			{
				switch(this.Type.Value)
				{
					case MimicFrameFileType.Normal: return this.Movie.NormalFrames;
					case MimicFrameFileType.Master: return this.Movie.MasterFrames;
					default:
						throw new NotSupportedException();
				}
			}
		}
		/// <summary>
		/// Duration in milliseconds, read from the TimeSpan attribute, with a default of 10000.
		/// </summary>
		public int TimeLength
		{
			get {return XmlNodeWrapper.GetAttributeInt(this.Root, "TimeSpan", 10000); }
		}
		public bool UsePreviousBitmap
		{
			get { return XmlNodeWrapper.GetAttributeBool(this.Root, "UsePreviousBitmap", false); }
		}
		
		/// <summary>
		/// The setter creates a new CustomBitmap from the value and leaves the previous one
		/// undisposed.
		/// </summary>
		public System.Drawing.Bitmap Bitmap
		{
			get
			{
				if(mBitmap == null || mBitmap.IsDisposed)
					return null;
				else
					return mBitmap.Bitmap;
			}
			set
			{
				if(value == null)
					mBitmap = null;
				else
					mBitmap = new CustomBitmap(value);
			}
		}
		/// <summary>
		/// An empty attribute counts as no URL. A non-empty one is resolved through ResolveUrl.
		/// </summary>
		public IUrl BitmapUrl
		{
			get
			{
				string b = XmlNodeWrapper.GetAttributeString(this.Root, "Bitmap");
				if(!String.IsNullOrEmpty(b))
					return ResolveUrl(b);
				else return null;
			}
			set
			{
				XmlNodeWrapper.SetAttribute(this.Root, "Bitmap", value);
			}
		}
		
		/// <summary>
		/// Position that ignores pseudo frames earlier in the list. For [A, P (pseudo), B], B has
		/// FrameIndex 2 and gets 1 here.
		/// </summary>
		public int NonPseudoFrameIndex
		{
			get
			{
				int l = this.FrameIndex;
				foreach(MimicFrameFile m in this.FrameList)
				{
					if(m == this)
						break;
					if(m.IsPseudo)
						l--;
				}
				return l;
			}
		}
		public System.Nullable<int> OriginalFrameIndex
		{
			get {return mOriginalFrameIndex; }
			set {mOriginalFrameIndex = value; }
		}

		/// <summary>
		/// Returns -1 when the frame is not in its list, which makes PreviousFrame return null.
		/// </summary>
		public int FrameIndex
		{
			get {return this.FrameList.IndexOf(this); }
		}
		
		/// <summary>
		/// New frames report -1. When the OldIndex attribute is absent, the value is one more than
		/// the previous frame's old index, recursively, and 0 for the first frame. For example, if
		/// the first frame has OldIndex 4 and the second has none, the second reports 5.
		/// </summary>
		public int OldFrameIndex
		{
			get
			{
				if(this.IsNew) return -1;
				
				int val = XmlNodeWrapper.GetAttributeInt(this.Root, "OldIndex", int.MinValue);
				if(val == int.MinValue)
				{
					if(this.PreviousFrame != null)
						val = this.PreviousFrame.OldFrameIndex+1;
					else
						val = 0;
				}
				return val;
			}
			set
			{
				// A negative value marks the frame as New instead of storing an index.
				if(value < 0) { this.IsNew = true; return; }
				XmlNodeWrapper.SetAttribute(this.Root, "OldIndex", value);
			}
		}
		
		/// <summary>
		/// New, Removed and Pseudo all share this one attribute, so setting one of them overwrites
		/// the others.
		/// </summary>
		public string DiffMark
		{
			get
			{
				return XmlNodeWrapper.GetAttributeString(this.Root, "DiffMark");
			}
			set
			{
				XmlNodeWrapper.SetAttribute(this.Root, "DiffMark", value);
			}
		}
		
		/// <summary>
		/// Setting false throws because the state to return to would be ambiguous; only true can be
		/// set.
		/// </summary>
		public bool IsNew
		{
			get { return this.DiffMark == "New"; }
			set
			{
				if(value) { this.DiffMark = "New"; return; }
				throw new System.ArgumentException("Ambiguous! Is the frame normal, removed or extra?");
			}
		}
		
		public bool IsRemoved
		{
			get { return this.DiffMark == "Removed"; }
			set
			{
				if(value) { this.DiffMark = "Removed"; return; }
				throw new System.ArgumentException("Ambiguous! Is the frame normal, new or extra?");
			}
		}
		
		public bool IsPseudo
		{
			get { return this.DiffMark == "Pseudo"; }
			set
			{
				if(value) { this.DiffMark = "Pseudo"; return; }
				throw new System.ArgumentException("Ambiguous! Is the frame normal, new or removed?");
			}
		}
		
		/// <summary>
		/// True when animation bitmaps are loaded in memory or when AFrames has at least one AFrame
		/// child.
		/// </summary>
		public bool HasAnimation
		{
			get
			{
				if(mAnimationBitmaps != null && mAnimationBitmaps.Count > 0)
					return true;
				XmlNode aframes = XmlNodeWrapper.AquirePath(this.Root, "AFrames");
				foreach(XmlNode n in aframes.ChildNodes)
				{
					if(n.Name == "AFrame") return true;
				}
				return false;
			}
		}
		
		public bool HasVideo
		{
			get
			{
				return !String.IsNullOrEmpty(XmlNodeWrapper.GetAttributeString(this.Root, "Video"));
			}
		}

		/// <summary>
		/// True when there is an inherited bitmap URL or when a Border or BackgroundColor attribute
		/// is present.
		/// </summary>
		public bool HasBackgroundProperties
		{
			get
			{
				if(this.GetBitmapUrl() != null) return true;
				string b = XmlNodeWrapper.GetAttributeString(this.Root, "Border");
				if(b != null) return true;
				string c = XmlNodeWrapper.GetAttributeString(this.Root, "BackgroundColor");
				if(c != null) return true;
				return false;
			}
		}
		/// <summary>
		/// The URL check goes through GetBitmapUrl, so a UsePreviousBitmap frame counts the file of
		/// the earlier frame it resolves to.
		/// </summary>
		public bool HasBitmap
		{
			get
			{
				if(mOrigBitmap != null)
					return true;
				if(mTemporaryBackend != null)
					return true;
				IUrl bmUrl = this.GetBitmapUrl();
				return (bmUrl != null && bmUrl.DoesFileExist());
			}
		}

		public static string Extension
		{
			get {return "mifrm"; }
		}
		public string Label
		{
			get {return mLabel; }
			set { mLabel = value; }
		}
		public MimicMovieFile Movie
		{
			get { return mMovie; }
		}
		public string Name
		{
			get
			{
				return XmlNodeWrapper.GetAttributeString(this.Root, "Name");
			}
			set
			{
				XmlNodeWrapper.SetAttribute(this.Root, "Name", value);
			}
		}
		
		/// <summary>
		/// Returns null for the last frame in the list.
		/// </summary>
		public MimicFrameFile NextFrame
		{
			get
			{
				int i = this.FrameIndex;
				if(i == this.FrameList.Count-1)
					return null;
				return this.FrameList[i+1];
			}
		}
		public System.Drawing.Bitmap OrigBitmap
		{
			get
			{
				if(mOrigBitmap == null || mOrigBitmap.IsDisposed)
					return null;
				else
					return mOrigBitmap.Bitmap;
			}
			set
			{
				if(value == null)
					mOrigBitmap = null;
				else
					mOrigBitmap = new CustomBitmap(value);
			}
		}
		/// <summary>
		/// Returns null for the first frame and for a frame that is not found in the list.
		/// </summary>
		public MimicFrameFile PreviousFrame
		{
			get
			{
				int ind = this.FrameIndex;
				if(ind <= 0)
					return null;
				return this.FrameList[ind-1];
			}
		}
		
		/// <summary>
		/// Link values for master frames: null falls back to the movie's default, "none" means no
		/// master, and any other value is resolved by the movie.
		/// </summary>
		private string BottomMasterFrameLink
		{
			get
			{
				return XmlNodeWrapper.GetAttributeString(this.Root, "BottomMasterFrame");
			}
			set
			{
				XmlNodeWrapper.SetAttributeString(this.Root, "BottomMasterFrame", value);
			}
		}
		private string TopMasterFrameLink
		{
			get
			{
				return XmlNodeWrapper.GetAttributeString(this.Root, "TopMasterFrame");
			}
			set
			{
				XmlNodeWrapper.SetAttributeString(this.Root, "TopMasterFrame", value);
			}
		}
		/// <summary>
		/// Only normal frames have master frames.
		/// </summary>
		public MimicFrameFile BottomMasterFrame
		{
			get
			{
				MimicFrameFile mfrm = null;
				if(this.Type == MimicFrameFileType.Normal && this.Type != null)
				{
					switch(this.BottomMasterFrameLink)
					{
						case null:
							mfrm = this.Movie.BottomMasterFrame;
							break;
						case "none":
							mfrm = null;
							break;
						default:
							mfrm = this.Movie.ResolveMasterFrameLink(this.BottomMasterFrameLink);
							break;
					}
				}
				// Each read copies this frame's VariableFormatter onto the master's shapes, so
				// master shapes resolve variables as this frame does.
				if(mfrm != null)
					mfrm.ShapesCollection.VariableFormatter = this.ShapesCollection.VariableFormatter;
				return mfrm;
			}
		}
		public MimicFrameFile TopMasterFrame
		{
			get
			{
				MimicFrameFile mfrm = null;
				if(this.Type == MimicFrameFileType.Normal && this.Type != null)
				{
					switch(this.TopMasterFrameLink)
					{
						case null:
							mfrm = this.Movie.TopMasterFrame;
							break;
						case "none":
							mfrm = null;
							break;
						default:
							mfrm = this.Movie.ResolveMasterFrameLink(this.TopMasterFrameLink);
							break;
					}
				}
				if(mfrm != null)
					mfrm.ShapesCollection.VariableFormatter = this.ShapesCollection.VariableFormatter;
				return mfrm;
			}
		}
		
		public XmlNode Shapes
		{
			get { return mShapes; }
		}
		public XmlNode Sounds
		{
			get { return mSounds; }
			private set { mSounds = value; }
		}
		
		/// <summary>
		/// Returns the cached collection, which is rebuilt when it has become dirty.
		/// </summary>
		public ShapeCollection ShapesCollection
		{
			get { return this.AquireShapesCollection(); }
		}
		
		public ICollection<MimicSoundObject> SoundCollection
		{
			get
			{
				if(mSoundCollection == null)
					LoadSoundCollection();
				return mSoundCollection;
			}
		}
		/// <summary>
		/// The setter throws while a backend is already set; ReleaseTemporaryBackend clears it
		/// first.
		/// </summary>
		public IUrl TemporaryBackend
		{
			get { return mTemporaryBackend; }
			internal set
			{
				if(mTemporaryBackend != null)
					throw new System.InvalidOperationException();
				mTemporaryBackend = value;
			}
		}

		/// <summary>
		/// Yields the root's attributes lazily, skipping any name in UnsyncableAttributes.
		/// </summary>
		public IEnumerable<XmlAttribute> SyncableAttributes
		{
			get
			{
				foreach(XmlAttribute attribute in Root.Attributes)
				{
					if(!UnsyncableAttributes.Contains(attribute.Name))
						yield return attribute;
				}
			}
		}

		public static StringList UnsyncableAttributes
		{
			get
			{
				if(smUnsyncableAttributes == null)
				{
					smUnsyncableAttributes = new StringList(new string[]
					{
						"Bitmap",
						"DiffMark",
						"OldIndex",
						"UsePreviousBitmap",
						"Video",
						"xml:lang",
					});
				}
				return smUnsyncableAttributes;
			}
		}

		public int ShapesChangeCount
		{
			get { return mShapesChangeCount; }
			set { mShapesChangeCount = value; }
		}

		public int ShapeCollectionChangeCount
		{
			get { return mShapeCollectionChangeCount; }
			set { mShapeCollectionChangeCount = value; }
		}
		
		public XmlNode AFrames
		{
			get { return mAFrames; }
		}
		
		/// <summary>
		/// Each read disposes the previously returned shape and creates a new one, so an older
		/// result must not be used after a later read.
		/// </summary>
		public Shape BackgroundShape
		{
			get
			{
				if(mBackgroundShape != null)
					mBackgroundShape.Dispose();
				mBackgroundShape = new MovieAlterEgoShape(this.Root);
				mBackgroundShape.Inherits = true;
				mBackgroundShape.Init();
				return mBackgroundShape;
			}
		}
		
		/// <summary>
		/// Like BackgroundShape, each read disposes the previous instance. It builds the new one
		/// from the OriginalImage child of Shapes and the inherited bitmap.
		/// </summary>
		public ImageShape ImageShape
		{
			get
			{
				if(mImageShape != null)
					mImageShape.Dispose();
				XmlNode src = XmlNodeWrapper.AquireChild(this.Shapes, "OriginalImage");
				System.Drawing.Bitmap bm = this.GetInheritedBitmap();
				mImageShape = new ImageShape(src, bm, false);
				mImageShape.IsBackground = true;
				mImageShape.Init();
				return mImageShape;
			}
		}
		
		/// <summary>
		/// The project comes from the movie, and the source URL is copied from the movie.
		/// </summary>
		public MimicFrameFile( MimicMovieFile m ) : base(m.Project)
		{
			mMovie = m;
			this.SourceUrl = mMovie.SourceUrl;
		}
		public void LoadAnimationBitmaps()
		{
			// Nothing happens when any animation bitmap is already loaded.
			if(mAnimationBitmaps.Count > 0)
			{
				// bitmaps already loaded
				return;
			}
			
			foreach(Bitmap bm in mAnimationBitmaps)
				bm.Dispose();
			mAnimationBitmaps.Clear();

			XmlNode aframes = XmlNodeWrapper.AquirePath(this.Root, "AFrames");
			
			foreach(XmlNode n in aframes.ChildNodes)
			{
				if(n.Name != "AFrame")
					continue;
				// An AFrame without a Bitmap attribute holds compressed base64 image data in its
				// text; an AFrame with one points to a file relative to BaseUrl.
				string fl = XmlNodeWrapper.GetAttributeString(n, "Bitmap", null);
				if(fl == null)
				{
					if(!String.IsNullOrEmpty(n.InnerText))
					{
						using(MemoryStream ms = CompressionHelpers.DecompressToMemoryFromBase64(n.InnerText))
						{
							Bitmap b = new Bitmap(this.Movie.InnerWidth, this.Movie.InnerHeight);
							using(Bitmap b2 = (Bitmap)Bitmap.FromStream(ms))
							{
								using(Graphics g = Graphics.FromImage(b))
								{
									// Stretches the source to the movie's inner size. A 400x300
									// image in an 800x600 movie is scaled by 2 on both axes.
									g.ScaleTransform((float)this.Movie.InnerWidth/b2.Width, (float)this.Movie.InnerHeight/b2.Height);
									g.DrawImage(b2, Point.Empty);
								}
							}
							mAnimationBitmaps.Add(b);
						}
					}
				}
				else
				{
					IUrl bmUrl = new Url(this.BaseUrl, fl);
					using(System.IO.MemoryStream ms = FileSystem.Shared.MapFile(bmUrl))
					{
						Bitmap b = new Bitmap(this.Movie.InnerWidth, this.Movie.InnerHeight);
						using(Bitmap b2 = (Bitmap)Bitmap.FromStream(ms))
						{
							using(Graphics g = Graphics.FromImage(b))
							{
								g.ScaleTransform((float)this.Movie.InnerWidth/b2.Width, (float)this.Movie.InnerHeight/b2.Height);
								g.DrawImage(b2, Point.Empty);
							}
						}
						// Bitmaps loaded from files carry their source URL in Tag.
						b.Tag = bmUrl;
						mAnimationBitmaps.Add(b);
					}
				}
			}
			
		}
		
		public void SaveAnimationBitmaps(IUrl folder)
		{
			this.SaveAnimationBitmaps(folder, "");
		}
		/// <summary>
		/// Writes each loaded animation bitmap as a file named prefix + "Frame" + (index + 1) +
		/// "_Anim1_" + j + ".bmp" and rebuilds AFrames with paths relative to the folder.
		/// </summary>
		public void SaveAnimationBitmaps(IUrl folder, string fileNamePrefix)
		{
			if(fileNamePrefix == null)
				fileNamePrefix = "";
			
			int i = 1;
			
			XmlNode aframes = XmlNodeWrapper.AquirePath(this.Root, "AFrames");
			this.LoadAnimationBitmaps();
			aframes.InnerXml = "";
			
			int index = this.FrameIndex;
			// For the frame at index 2 with no prefix, the first name tried is Frame3_Anim1_1.bmp.
			string frmName = fileNamePrefix + "Frame" + (index+1);
			int j = 1;
			foreach(Bitmap b in mAnimationBitmaps)
			{
				// j advances past existing files and keeps counting for the following bitmaps. If
				// Frame3_Anim1_1.bmp exists, the first bitmap becomes _2 and the next one tries
				// _3.
				IUrl bmUrl = folder.AddFile(frmName + "_Anim" + i + "_" + j++ + ".bmp");
				while(bmUrl.DoesFileExist())
				{
					bmUrl = folder.AddFile(frmName + "_Anim" + i + "_" + j++ + ".bmp");
				}
				b.Save(bmUrl.ToFileSystemPath());
				IUrl bmUrl2 = bmUrl.ToRelative(folder);
				XmlNode item = XmlNodeWrapper.AddChild(aframes, "AFrame");
				XmlNodeWrapper.SetAttribute( item, "Bitmap", bmUrl2.ToString() );
				// Saved bitmaps are disposed and the list is cleared, so LoadAnimationBitmaps must
				// run again before they are used.
				b.Dispose();
			}
			mAnimationBitmaps.Clear();
		}
		
		/// <summary>
		/// Moves inline AFrame image data out to .bmp files in the folder, sets their Bitmap
		/// attributes and clears the inline text. AFrames that are already file-based are skipped.
		/// </summary>
		public void SaveUnsavedAnimationBitmaps(IUrl folder)
		{
			int i = 1;
			
			XmlNode aframes = XmlNodeWrapper.LookupChild(this.Root, "AFrames");
			if(aframes == null)
				return;
			int index = 1;
			string frmName = "Frame" + index;
			int j = 1;
			foreach(XmlNode node in aframes.ChildNodes)
			{
				if((node.LocalName == "AFrame") == false)
					continue;
				// An AFrame with no inline text already points to a file.
				if(String.IsNullOrEmpty(node.InnerText))
					continue;
				
				IUrl bmUrl = folder.AddFile(frmName + "_Anim" + i + "_" + j++ + ".bmp");
				if(j == 1)
				{
					while(bmUrl.DoesFileExist())
					{
						frmName = "Frame" + (index++);
						bmUrl = folder.AddFile(frmName + "_Anim" + i + "_" + j + ".bmp");
					}
				}
				else
				{
					while(bmUrl.DoesFileExist())
					{
						bmUrl = folder.AddFile(frmName + "_Anim" + i + "_" + j++ + ".bmp");
					}
				}
				
				using(MemoryStream ms = CompressionHelpers.DecompressToMemoryFromBase64(node.InnerText))
				{
					using(Bitmap b = (Bitmap)Bitmap.FromStream(ms))
					{
						b.Save(bmUrl.ToFileSystemPath());
						IUrl bmUrl2 = bmUrl.ToRelative(folder);
						// The path is stored relative to the folder, and the text is cleared so
						// that LoadAnimationBitmaps reads the file instead.
						XmlNodeWrapper.SetAttribute(node, "Bitmap", bmUrl2.ToString());
						node.InnerText = "";
						b.Dispose();
					}
				}
			}
		}

		/// <summary>
		/// Disposes the loaded animation bitmaps and rebuilds AFrames from the given URLs. This
		/// relies on mAFrames having been set by LoadNode.
		/// </summary>
		public void SetAFrameUrls(UrlList urls)
		{
			foreach(Bitmap b in mAnimationBitmaps)
				b.Dispose();
			mAnimationBitmaps.Clear();

			mAFrames.InnerXml = "";
			foreach(Url url in urls)
			{
				XmlNode node = XmlNodeWrapper.AddChild(mAFrames, "AFrame");
				IUrl innerUrl = url;
				// Files outside the movie folder are copied in under a unique name before their
				// path is recorded.
				if(mMovie.BaseUrl != null && !mMovie.BaseUrl.IsPrefixOf(innerUrl))
				{
					IUrl localUrl = mMovie.BaseUrl.AddFile(innerUrl.Name);
					localUrl = FileSystem.Shared.GenerateUniqueUrl(localUrl);
					FileSystem.Shared.CopyFile(innerUrl, localUrl, DeleteOldAction.DontDelete, ReadOnlyAction.DontReset);
					innerUrl = localUrl;
				}
				// Paths are stored relative to the movie's BaseUrl when it exists, and absolute
				// otherwise.
				IUrl innerUrl2 = (mMovie.BaseUrl != null) ? innerUrl.ToRelative(mMovie.BaseUrl) : innerUrl;
				XmlNodeWrapper.SetAttribute(node, "Bitmap", innerUrl2.ToString());
			}
		}
		
		/// <summary>
		/// Embeds each loaded animation bitmap as compressed base64 BMP data under root's AFrames,
		/// then disposes the bitmaps.
		/// </summary>
		public void StoreInlineAFrames(XmlNode root)
		{
			XmlNode aframes = XmlNodeWrapper.AquirePath(root, "AFrames");
			
			// Existing children are removed first, so with no bitmaps loaded the AFrames element
			// in root ends up empty.
			aframes.InnerXml = "";
			foreach(Bitmap b in mAnimationBitmaps)
			{

				XmlNode node = XmlNodeWrapper.AddChild(aframes, "AFrame");

				using(MemoryStream ms = new MemoryStream())
				{
					using(Bitmap nbm = AssureMemoryImage(b))
					{
						nbm.Save(ms, System.Drawing.Imaging.ImageFormat.Bmp);
						node.InnerText = CompressionHelpers.CompressToBase64(ms);
						// The format is recorded on the AFrames container, not on each AFrame.
						XmlNodeWrapper.SetAttribute(aframes, "Format", "bmp");
					}
				}
				b.Dispose();
			}
			mAnimationBitmaps.Clear();
		}

		/// <summary>
		/// Start time in milliseconds for evenly spaced bitmaps. With a TimeLength of 10000 and 4
		/// bitmaps, index 1 starts at 2500.
		/// </summary>
		public double GetAnimationBitmapTime(int bitmapIndex)
		{
			this.AssertAnimationLoaded();
			return bitmapIndex * (double) (this.TimeLength) / mAnimationBitmaps.Count;
		}
		
		/// <summary>
		/// Uses 10000 units per millisecond, which is 100-nanosecond units. A TimeLength of 10000
		/// over 4 bitmaps gives 25,000,000.
		/// </summary>
		public long QualityAvgTimePerFrame
		{
			get
			{
				AssertAnimationLoaded();
				return (10000 * this.TimeLength) / this.AnimationBitmaps.Count;
			}
		}
		/// <summary>
		/// 32 bits multiplied by the pixel count of the first bitmap and by the bitmaps per
		/// millisecond rounded up. For 800x600 with 4 bitmaps over 10000, this is 32 × 480000 × 1 =
		/// 15,360,000.
		/// </summary>
		public int QualityBitRate
		{
			get
			{
				AssertAnimationLoaded();
				int bitDepth = 32;
				int res = this.AnimationBitmaps[0].Width * this.AnimationBitmaps[0].Height;
				int fac = (int)Math.Ceiling((double) this.AnimationBitmaps.Count / this.TimeLength);
				return bitDepth * res * fac;
			}
		}
		public int QualityBufferWindow
		{
			get
			{
				AssertAnimationLoaded();
				return this.TimeLength;
			}
		}
		
		/// <summary>
		/// Resolves the Video attribute against BaseUrl. A "movie" scheme is mapped to the same
		/// file name in a Videos folder next to the source file.
		/// </summary>
		public IUrl GetVideoUrl()
		{
			string vid = XmlNodeWrapper.GetAttributeString(this.Root, "Video");
			if(vid == null)
				return null;
			
			Url vidUrl = new Url(this.BaseUrl, vid);
			if(vidUrl.Scheme == "movie")
			{
				IUrl folder = this.SourceUrl.ToFolder().AddFolder("Videos");
				vidUrl = new Url(folder, vidUrl.Name);
			}
			return vidUrl;
		}
		
		/// <summary>
		/// Throws when the frame has no animation or when its bitmaps have not been loaded.
		/// </summary>
		public void AssertAnimationLoaded()
		{
			if(!this.HasAnimation)
				throw new System.InvalidOperationException("This frame is NOT an animation frame.");
			if(this.AnimationBitmaps == null || this.AnimationBitmaps.Count == 0)
				throw new System.InvalidOperationException("The animation bitmaps for this frame have NOT been loaded.");
		}

		/// <summary>
		/// Only file-based AFrames are listed; inline ones have no Bitmap attribute and are
		/// skipped.
		/// </summary>
		public UrlList GetAFrameUrls()
		{
			UrlList urls = new UrlList();
			XmlNode aframes = XmlNodeWrapper.AquirePath(this.Root, "AFrames");
			
			foreach(XmlNode n in aframes.ChildNodes)
			{
				if(n.Name != "AFrame")
					continue;

				string fl = XmlNodeWrapper.GetAttributeString(n, "Bitmap", null);
				if(fl == null)
					continue;
					
				Url url = new Url(this.BaseUrl, fl);
				urls.Add(url);
			}
			return urls;
		}

		/// <summary>
		/// A non-frame object sorts as -1. Frames are ordered by FrameIndex, each taken within its
		/// own frame list.
		/// </summary>
		public int CompareTo(Object x)
		{
			if(!(x is MimicFrameFile))
				return -1;
			
			MimicFrameFile fx = x as MimicFrameFile;
			return this.FrameIndex.CompareTo(fx.FrameIndex);
		}
		
		public List<System.Drawing.Bitmap> AnimationBitmaps
		{
			get {return mAnimationBitmaps; }
			set{ mAnimationBitmaps = value; }
		}
		
		/// <summary>
		/// Draws the frame into rect. The background and border come first and yield the inner
		/// rectangle. Then the bottom master, this frame and the top master bitmaps are stretched
		/// to fill that rectangle, an icon is added for animation or video, and the shapes are
		/// drawn scaled to fit.
		/// </summary>
		public void Draw(DrawContext g, Rectangle rect)
		{
			var dsave = g.Save();
			g.IntersectClip(rect);
			g.TranslateTransform(rect.X, rect.Y);
			
			Rectangle newtrans = new Rectangle(0, 0, rect.Width, rect.Height);
			DrawBackground(g, rect.Size, ref newtrans);
			
			Bitmap dbm = this.GetInheritedBitmap();
			SizeF movieSize = new SizeF();
			// The logical movie size used for scaling falls back in order: the movie's inner size,
			// the inherited bitmap's size, the union of the shapes' display rectangles, and
			// finally InnerWidth and InnerHeight.
			if(this.Movie.HasInnerSize)
			{
				movieSize.Width = this.Movie.InnerWidth;
				movieSize.Height = this.Movie.InnerHeight;
			}
			else if(dbm != null)
			{
				movieSize.Width = dbm.Width;
				movieSize.Height = dbm.Height;
			}
			else
			{
				ShapeCollection shapes = this.AquireShapesCollection();
				if(shapes != null && shapes.Count > 0)
				{
					RectangleF union = new RectangleF();
					foreach(Shape sh in shapes)
					{
						var shRect = (RectangleF)sh.GetDisplayRect();
						if(union.IsEmpty)
						{
							union = shRect;
						}
						else
						{
							union = RectangleF.Union(shRect, union);
						}
					}
					// Right and Bottom are used so the union reaches from the origin; a shape
					// ending at (640, 480) gives a size of 640x480.
					movieSize.Width = union.Right;
					movieSize.Height = union.Bottom;
				}
				else
				{
					movieSize.Width = this.Movie.InnerWidth;
					movieSize.Height = this.Movie.InnerHeight;
				}
			}
			
			// The smaller ratio keeps the whole movie visible. An inner rectangle of 400x300 with
			// an 800x600 movie gives 0.5.
			float scaleXFit = (float)newtrans.Width/movieSize.Width;
			float scaleYFit = (float)newtrans.Height/movieSize.Height;
			float scaleFit = Math.Min(scaleXFit, scaleYFit);
			// Clamped so a tiny target never scales the shapes below 10 percent.
			scaleFit = Math.Max(0.1f, scaleFit);
			
			g.TranslateTransform (newtrans.X, newtrans.Y);
			using(var atts = new System.Drawing.Imaging.ImageAttributes())
			{
				Rectangle imgrect = new Rectangle(0, 0, newtrans.Width, newtrans.Height);
				// Stretches a bitmap to the full inner rectangle and skips missing layers.
				Action<Bitmap> drawImage = (bitmap) =>
				{
					if(bitmap == null)
						return;
					g.DrawImage(bitmap, imgrect,
						0, 0, bitmap.Width, bitmap.Height,
						GraphicsUnit.Pixel, atts);
				};
				drawImage(this.BottomMasterFrame != null ? this.BottomMasterFrame.GetInheritedBitmap() : null);
				drawImage(dbm);
				drawImage(this.TopMasterFrame != null ? this.TopMasterFrame.GetInheritedBitmap() : null);
			}

			if(this.HasAnimation || this.HasVideo)
			{
				// Draw icon
				var gsav = g.Save();

				var url = new Url (@"resources:Images/CaptureEditor/AnimationShapeImage.bmp");
				var image = TELTATRO.AppKit.ExternalImageManager.Shared.GetImage (url);
				// Centers the icon. A 32-pixel icon in a 400-pixel width is placed at x = 184.
				int iconX = (newtrans.Width/2)-(image.Width/2);
				int iconY = (newtrans.Height/2)-(image.Height/2);
				TELTATRO.AppKit.GraphicsHelper.DrawTransparentImage (g, image, iconX, iconY);
				
				g.Restore(gsav);
			}

			// The scale is applied only after the bitmaps and the icon are drawn, so only the
			// shapes are scaled to the movie size.
			g.ScaleTransform(scaleFit, scaleFit);
			DrawShapes(g, movieSize);
			g.Restore(dsave);
		}
		/// <summary>
		/// Paints the background and border across the whole size, and returns through newInnerRect
		/// the area inside the border.
		/// </summary>
		public void DrawBackground(DrawContext g, Size size, ref Rectangle newInnerRect)
		{

			Rectangle r = new Rectangle(0, 0, size.Width, size.Height);
			MovieAlterEgoShape img = new MovieAlterEgoShape(this.Root);
			img.Init();

			MovieAlterEgoShape imgBottomMaster = null;
			if(this.BottomMasterFrame != null)
			{
				imgBottomMaster = new MovieAlterEgoShape(this.BottomMasterFrame.Root);
				imgBottomMaster.Init();
			}

			MovieAlterEgoShape imgTopMaster = null;
			if(this.TopMasterFrame != null)
			{
				imgTopMaster = new MovieAlterEgoShape(this.TopMasterFrame.Root);
				imgTopMaster.Init();
			}

			Style sty = img.Style;
			// A top master that sets BackgroundType overrides this frame. A bottom master's
			// background applies only when this frame sets none.
			if(imgTopMaster != null && (XmlNodeWrapper.GetAttributeString(imgTopMaster.XmlSource, "BackgroundType") != null))
				sty = imgTopMaster.Style;
			else if(imgBottomMaster != null && (XmlNodeWrapper.GetAttributeString(imgBottomMaster.XmlSource, "BackgroundType") != null) && (XmlNodeWrapper.GetAttributeString(img.XmlSource, "BackgroundType") == null))
				sty = imgBottomMaster.Style;
			
			sty.DrawBackground(g, r, 0);

			Border border = img.Style.ComputedBorder;
			// The border follows the same precedence, using a set Left edge to detect whether a
			// border is defined.
			if(imgTopMaster != null && imgTopMaster.Style.ComputedBorder.Left != null)
				border = imgTopMaster.Style.ComputedBorder;
			else if(imgBottomMaster != null && imgBottomMaster.Style.ComputedBorder.Left != null && img.Style.ComputedBorder.Left == null)
				border = imgBottomMaster.Style.ComputedBorder;
			
			border.Draw(g, r, (TELTATRO.CssKit.CssColor)System.Drawing.Color.Black);
			newInnerRect = border.ComputeInnerRectangle(r);
		}
		
		/// <summary>
		/// Draws the shape layers in order: bottom master, this frame, top master. A layer is
		/// skipped when its inner Shapes node has no children.
		/// </summary>
		public void DrawShapes(DrawContext g, SizeF movieSize)
		{
			// All three layers share one condition applier and one variable formatter whose source
			// is this frame, so System variables in master shapes show this frame's values.
			ConditionApplyer appl = new ConditionApplyer(this.Movie.ConditionTagExpression);
			VariableFormatter vf = new VariableFormatter();
			vf.VariableSource = this;
			
			if(this.BottomMasterFrame != null && this.BottomMasterFrame.Shapes != null && this.BottomMasterFrame.AquireInnerShapes().HasChildNodes)
			{
				ShapeCollection shapes = this.BottomMasterFrame.AquireShapesCollection();
				shapes.ConditionApplyer = appl;
				shapes.VariableFormatter = vf;
				shapes.Draw(g, movieSize, this.BottomMasterFrame.GetOriginalImage());
			}

			if(mShapes != null && this.AquireInnerShapes().HasChildNodes)
			{
				ShapeCollection shapes = this.AquireShapesCollection();
				shapes.ConditionApplyer = appl;
				shapes.VariableFormatter = vf;
				shapes.Draw(g, movieSize, this.GetOriginalImage());
			}

			if(this.TopMasterFrame != null && this.TopMasterFrame.Shapes != null && this.TopMasterFrame.AquireInnerShapes().HasChildNodes)
			{
				ShapeCollection shapes = this.TopMasterFrame.AquireShapesCollection();
				shapes.ConditionApplyer = appl;
				shapes.VariableFormatter = vf;
				shapes.Draw(g, movieSize, this.TopMasterFrame.GetOriginalImage());
			}
		}
		
		/// <summary>
		/// Dirty when either stored counter differs from the movie's counters or when SetProperty
		/// has incremented it.
		/// </summary>
		public bool HasDirtyShapesCollection()
		{
			if (mShapeCollectionChangeCount != this.Movie.ShapeCollectionChangeCount || mShapesChangeCount != this.Movie.ShapesChangeCount)
				return true;
			return false;
		}
		
		/// <summary>
		/// Rebuilds the collection from AquireInnerShapes when the counters disagree. For example,
		/// if the movie's ShapesChangeCount moves from 5 to 6, the old collection is disposed and a
		/// new one records 6.
		/// </summary>
		public ShapeCollection AquireShapesCollection()
		{
			// NOTE: let the collection get invalidated using all the processing that 
			// can trigger a shape change
			if(this.HasDirtyShapesCollection() && mShapesCollection != null)
			{
				mShapesCollection.Dispose();
				mShapesCollection = null;
			}
			
			if(mShapesCollection == null)
			{
				// The counters are recorded before the collection is built, so later edits that
				// increment them mark this collection dirty.
				mShapeCollectionChangeCount = this.Movie.ShapeCollectionChangeCount;
				mShapesChangeCount = this.Movie.ShapesChangeCount;
				mShapesCollection = new ShapeCollection(
					this.Movie.GetFormatter(this),
					new Rectangle(Point.Empty, this.Movie.InnerSize),
					this.AquireInnerShapes(),
					true);
			}

			return mShapesCollection;
		}
	}
}
