/*
 * Loads a capture document into the pane view and keeps the view in step with operations run
 * against it. Load takes an optional image, an original size and an XML root. From these it builds
 * one of two background shapes. A bitmap background is used when an image is given, and a canvas
 * otherwise. It also builds the temporary shapes, the layer collection, the file and project
 * variables and the condition tag sets, all read from that same root. Operation callbacks bump
 * ChangeCount, reroute shapes, recompute the drawing size, restore the selection stored in the
 * Operation and run a Reload when PendingReload was set. BeginUpdate and EndUpdate form a nesting
 * counter, and layout and repaint run only at the outermost end.
 */
using System;
using System.Collections.Generic;

using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;

using System.Windows.Forms;
using System.Xml;
using System.Collections;




using TELTATRO.AppKit;
using TELTATRO.CaptureControllerKit;
using TELTATRO.CaptureControllerKit.Filters;
using TELTATRO.CaptureEditorApi;
using TELTATRO.CommonDialogsKit;
using TELTATRO.ControlsKit;
using TELTATRO.CoreKit;
using TELTATRO.CssKit;
using TELTATRO.MoviePlayerKit;
using TELTATRO.MoviePlayerKit.Comments;
using TELTATRO.SpellCheckKit;
using TELTATRO.XmlConditionsKit;
using TELTATRO.XmlKit;









namespace TELTATRO.CaptureEditorKit {
	public partial class CaptureEditorPaneView : PaneView, IShapeView, IDialogService, ISpellCheckable, IFindAndReplaceable, ICaptureEditorView, IEditorClosedEventSink, IResponder, IPasteboardOwner, IOperationOriginator, IDrawContextRenderable, IVariableSource, IConditionTagProvider, IGradientConsumerView, ITextureConsumerView {

		private Command mBackgroundDoubleClickCommand = new FilePropertiesCommand();
		
		/// <summary>
		/// Its Tick handler is wired in the constructor with a 300 ms interval. On each tick it
		/// invokes EditRenameCommand through the CommandRouter.
		/// </summary>
		private Timer mPendingInlineTimer = new Timer();

		private MouseMode mRestoreMode = MouseMode.HandScroll;

		private List<Change> mAutoChanges = new List<Change>();

		//
		// Members used to capture mouse event
		//	Raw screen coordinates
		//
		private MouseMode mMode = MouseMode.None;
		
		private List<Point> mNewPoints = new List<Point>();
		Rectangle
			mNewRectangle = new Rectangle();		

		private float mScale = 1.0F;
		protected Size mImageSize = new Size();
		/// <summary>
		/// The constructor copies this offset into mImagePosition, so the image starts at (10, 10)
		/// in view coordinates.
		/// </summary>
		protected Point mImageOffset = new Point(10, 10);
		protected Point mImagePosition = new Point(0, 0);
		private bool mOwnsImage = true;
		private CaptureEditorPaneViewSettings mSettings = new CaptureEditorPaneViewSettings();
		private XmlKit.VariablesFile mVariables = new XmlKit.VariablesFile();
		private XmlKit.ConditionTagSetFile mConditionTags = new XmlKit.ConditionTagSetFile();
		/// <summary>
		/// This list is cleared and refilled on every LoadConditionTags call, so it only holds sets
		/// from the latest load.
		/// </summary>
		private List<XmlKit.ConditionTagSetFile> mLinkedProjectConditionTagSetFiles = new List<XmlKit.ConditionTagSetFile>(); // linked project condition tag sets
		
		
		#region Selection
	
		/// <summary>
		/// This runs only during the update pass. The command is enabled only when DefaultArgument
		/// is set. The first time it is enabled, the shape type names for that category are
		/// collected, sorted and cached in Router.Tag, and the drop-down is filled with one
		/// EditNewShapeCommand per name. Both branches return true, so the command counts as
		/// handled whether or not it is in update.
		/// </summary>
		protected bool OnMenuShapesInCategoryCommand(CommandContext cc) {

			if (cc.InUpdate) {
				cc.Enabled = cc.Command.DefaultArgument != null;
				if (cc.Command.Router.Tag == null && cc.Enabled) {
					
					// The cast requires DefaultArgument to be a string; any other type throws
					// InvalidCastException.
					StringList names = Shape.CollectShapeTypes((string) cc.Command.DefaultArgument);
					names.Sort();
					// A non-null Router.Tag acts as a built-once flag. Later update passes skip
					// the rebuild even if the category's shape types change.
					cc.Command.Router.Tag = names;
							
					ToolStripDropDown dd = cc.GetDropDown();
					// Clearing first keeps items from an earlier fill from being duplicated.
					dd.Items.Clear();
					foreach (string sn in names) {
						new EditNewShapeCommand(sn).AddTo(this, dd);
					}
				}



				return true;
			}

			return true;
		}




		//
		//  IShapeView, Selection
		//
		#region Droppbart att sätta selection

		public virtual void AddPropertyBagChanges(Operation op, PropertyBag bag) {

			// A ShapeCollection holder gets the whole bag as one change. Otherwise each selected
			// shape goes through AddPropertyBagChange, which strips file-level paths out of the
			// shared bag. Only the first shape's call therefore carries those paths to the editor,
			// and later shapes get the remaining paths plus an empty file bag.
			if (mDialogPropertyHolder is ShapeCollection) {
				// complete set at once for primary textflow
				op.AddChange(new PropertyChange(mDialogPropertyHolder, bag));
			} else {
				foreach (Shape shape in mDialogSelection) {
					AddPropertyBagChange(shape, op, bag);
				}
			}
		}

		/// <summary>
		/// Splits the bag in two. Paths under "prop" whose second segment is one of the seven
		/// file-level fields go to the editor as a separate file property operation. The rest
		/// become a PropertyChange on the shape inside op. Example: a bag holding prop/name and
		/// prop/color sends prop/name to the editor and records prop/color on the shape.
		/// </summary>
		public virtual void AddPropertyBagChange(Shape shape, Operation op, PropertyBag bag) {
			// The new bag uses the same delimiter, so paths copied from bag keep their meaning.
			PropertyBag linkBag = new PropertyBag(bag.Delimiter);
			foreach (PropertyPath path in bag) {
				string cat   = path.TryGetAt(0);
				string field = path.TryGetAt(1);
				if (cat == "prop") {
					if (field == "name" || field == "type" || field == "location" || field == "modified" || field == "created" || field == "readonly" || field == "size") {
						linkBag[path] = bag[path];
					}
				}
			}
			// Removal happens in a second pass over linkBag, so bag is not changed while it is
			// being enumerated.
			foreach (PropertyPath path in linkBag) {
				bag.TryRemove(path);
			}
			// If no editor can be found, the file-level paths are not applied anywhere, since they
			// were already removed from bag.
			if (CaptureEditor != null) {
				CaptureEditor.RunApplyFilePropertyBagOperation(linkBag, "");
			}
			op.AddChange(new PropertyChange(shape, bag));
			// Connectors are synced in the same operation with the bag that remains after the
			// file-level paths are removed.
			if (shape is FileEditorImageShape) {
				SyncAllConnectors(op, bag);
			}
		}

		
		/// <summary>
		/// Steps run in a fixed order: bump ChangeCount, hide the anchor tip and trajectory
		/// controls, route, notify, repaint, resize, restore op.SelectionAfterDo, clear
		/// CutSelection and recompute the warning. CaptureEditor is dereferenced without a null
		/// check, so an editor must be reachable.
		/// </summary>
		public virtual void OnAfterDoOperation(Operation op) {
			ChangeCount++;
			mAnchorTipControl.DisplayShape(null);
			mTrajectoryModeControl.DisplayShape(null);

			Shapes.Route();
			OnShapesChanged(this);

			Invalidate();

			ComputeDrawingSize();
			SetSelection(op.SelectionAfterDo);
			CutSelection = null;
			CaptureEditor.ComputeCurrentWarning();
			// Reload sets mPendingReload back to 0, so a request raised during the operation is
			// honoured once, here.
			if (mPendingReload > 0) {
				Reload();
			}
		}

		/// <summary>
		/// Mirrors OnAfterDoOperation but restores SelectionAfterUndo and leaves the anchor tip and
		/// trajectory controls untouched. ChangeCount still increases, so an undo is counted as a
		/// change rather than reversing one.
		/// </summary>
		public virtual void OnAfterUndoOperation(Operation op) {
			ChangeCount++;
			Shapes.Route();
			OnShapesChanged(this);

			Invalidate();

			ComputeDrawingSize();
			SetSelection(op.SelectionAfterUndo);
			CutSelection = null;
			CaptureEditor.ComputeCurrentWarning();
			if (mPendingReload > 0) {
				Reload();
			}
		}

		public virtual void OnBeforeDoOperation(Operation op) {}

		public virtual void OnBeforeUndoOperation(Operation op) {}

		public IPropertyHolder SelectionAsPropertyHolder {get {return Selection;}}

		
		/// <summary>
		/// Builds, fills and runs one named operation, then refreshes the selection and repaints.
		/// </summary>
		public virtual void RunApplyPropertyBagOperation(PropertyBag bag, string pretty) {
			Operation op = StartOperation(pretty);
			AddPropertyBagChanges(op, bag);
			op.Run();
			UpdateSelection();
			Invalidate();
		
		}

		/// <summary>
		/// Marks this view as the originator and stores a duplicate of the current selection as
		/// SelectionAfterDo. OnAfterDoOperation therefore restores the pre-operation selection
		/// unless the caller replaces it. Duplicating keeps later changes to the live selection
		/// from altering the stored one.
		/// </summary>
		public virtual Operation StartOperation(string name) {
			Operation op = OperationManager.StartOperation(name);
			op.Originator = this;
			op.SelectionAfterDo = Selection.Duplicate();

			return op;
		}

		/// <summary>
		/// Connector and embedded-shape support both depend only on Branding.Name matching a single
		/// brand value.
		/// </summary>
		public virtual bool SupportsConnectors {
			get {
				return Branding.Name == Brand.B4Author;
			}
		}

		public virtual bool SupportsEmbeddedShapes {
			get {
				return Branding.Name == Brand.B4Author;
			}
		}
		#endregion

		#region Singan om gerna genom alla shapes


		// Link to other targets.
		private ICollection<IUrl> LastSavedTargets {
			get {
				return mLastSavedTargets;
			}
			// The incoming collection is copied into a new list. If it matches the current one
			// member by member, nothing is written; otherwise the copy is stored and written to
			// the XML root. A null value throws from the List constructor.
			set {
				IList<IUrl> copy = new List<IUrl>(value);

				if (ListHelper.MemberwiseEquals(mLastSavedTargets, copy)) {
					return;
				}

				mLastSavedTargets = copy;
				SaveLastSavedTargets();
			}
		}



		#endregion

		#region ChangeCount. Inc'ed in methods On*DoOperation, On*UndoOperation.

		/// <summary>
		/// Increased by one on every do and every undo, and never decreased.
		/// </summary>
		public int ChangeCount {
			get { return mChangeCount; }
			private set { mChangeCount = value; }
		}

		#endregion

		protected virtual List<XmlKit.ConditionTagSetFile> LinkedProjectConditionTagSetFiles {
			get { return mLinkedProjectConditionTagSetFiles; }
		}

		#region Attributes

		public XmlKit.VariablesFile VariablesFile {
			get { return mVariables; }
			set { mVariables = value;  }
		}

		public virtual XmlKit.ConditionTagSetFile ConditionTagSetFile {
			get { return mConditionTags; }
			set { mConditionTags = value; }
		}

		#endregion

		/// <summary>
		/// This is the XML element passed to the last Load. Reload reuses it, and the load helpers
		/// read and write their child elements under it.
		/// </summary>
		public XmlNode Root {	
			get {
				return mRoot;
			}
		}

		public MouseMode Mode {get {return mMode;}}

		/// <summary>
		/// This is the union of the two segment-mode properties with the trajectory and arrow
		/// modes. Several modes are listed both here and in those properties, which does not change
		/// the result.
		/// </summary>
		public bool InLineLikeMode {

			get {
				return
					InMultiLineSegmentMode || InSingleLineSegmentMode ||
					Mode == MouseMode.LinePathStart ||
					Mode == MouseMode.LinePathCorner ||
					Mode == MouseMode.LinePathAnchor ||

					Mode == MouseMode.EllipsePathStart ||
					Mode == MouseMode.RectanglePathStart ||

					Mode == MouseMode.StampPathStart ||

					Mode == MouseMode.StampPathAnchor ||
					Mode == MouseMode.StampPathCorner ||

					Mode == MouseMode.Stamp1PathStart ||
					Mode == MouseMode.Stamp2PathStart ||

					Mode == MouseMode.NewTrajectory ||
					Mode == MouseMode.NewArrow;
			}
		}

		/// <summary>
		/// Covers every polyline variant plus the three LinePath modes.
		/// </summary>
		public bool InMultiLineSegmentMode {
			get {
				return
					mMode == MouseMode.NewPolyline || mMode == MouseMode.NewPolylineCurved || mMode == MouseMode.NewPolylineWithSymbol || mMode == MouseMode.NewPolylineWithDashPattern ||
					mMode == MouseMode.NewPolylineZigZag || mMode == MouseMode.NewPolylineWave || mMode == MouseMode.NewPolylineSpiral || mMode == MouseMode.NewPolylineRightAngle ||
					mMode == MouseMode.LinePathStart ||
					mMode == MouseMode.LinePathCorner ||
					mMode == MouseMode.LinePathAnchor;
			}
		}

		/// <summary>
		/// Covers NewLine plus the ellipse, rectangle and stamp path modes.
		/// </summary>
		public bool InSingleLineSegmentMode {
			get {
				return
					Mode == MouseMode.NewLine ||
					Mode == MouseMode.EllipsePathStart ||
					Mode == MouseMode.RectanglePathStart ||
					Mode == MouseMode.StampPathStart ||
					Mode == MouseMode.StampPathAnchor ||
					Mode == MouseMode.StampPathCorner ||
					Mode == MouseMode.Stamp1PathStart ||
					Mode == MouseMode.Stamp2PathStart;
			}
		}

		public System.Drawing.Size DrawingSize {get {return mDrawingSize;}}

		public Size ImageSize {get {return mImageSize;} set {mImageSize = value;}}

		public int NewOriginalImageCount {get {return mNewOriginalImageCount;} set {mNewOriginalImageCount = value;}}
	
		public Point ImagePosition {get {return mImagePosition;} set {mImagePosition = value;}}
		public Point ImageOffset  {get {return mImageOffset;} set {mImageOffset = value;}}

		public int PendingReload {get {return mPendingReload;} set { mPendingReload = value; }}

		public Selection DialogSelection {
			get {
				return mDialogSelection;
			}
			set {
				mDialogSelection = value;
			}
		}

		/// <summary>
		/// Without an assigned editor, the router lookup is repeated on every call and its result
		/// is not cached. It may be null, yet UA, Registry and OperationManager dereference it
		/// directly.
		/// </summary>
		public CaptureEditor CaptureEditor {
			get {
				if (mCaptureEditor == null) {
					return CommandRouter.FindEditor(this) as CaptureEditor;
				}
				return mCaptureEditor;
			}
			set { mCaptureEditor = value; }
		}

		
		public override UserAssistent UA {
			get {
				return CaptureEditor.UA;
			}
		}
		

		public ImageShape ImageShape { get { return mImageShape; } }



		public TELTATRO.MoviePlayerKit.ShapeCollection TempShapes {get { return mTempShapes; }}
		/// <summary>
		/// The getter prefers an explicit background shape and otherwise falls back to the image
		/// shape. The setter removes and disposes the old background only if it is among the
		/// temporary shapes; otherwise the old one is just replaced.
		/// </summary>
		public Shape BackgroundShape { 
			get {
				return mBackgroundShape != null ? mBackgroundShape : mImageShape; 
			}
			set {
				if (mBackgroundShape != null && mTempShapes != null && mTempShapes.IndexOf(mBackgroundShape) >= 0) {
					mTempShapes.Remove(mBackgroundShape);
					mBackgroundShape.Dispose();
				}
				mBackgroundShape = value;
			}
		}

		public Image Image {
			get {
				if (mImageShape == null) {
					return null;
				}
				return mImageShape.Image;
			}
			set {
				// Needs mImageShape to exist. After a Load without an image it is null and this
				// throws.
				mImageShape.Image = value;
			}
		}

		public OperationManager OperationManager {
			get { return CaptureEditor.OperationManager; }
		}
		
		public bool OwnsImage {
			get {
				return mOwnsImage;
			}
			set {
				mOwnsImage = value;
			}
		}
		
		public bool ReadOnly {
			get { return mReadOnly; }
			set { mReadOnly = value; }
		}
			
		public override Registry Registry {
			get {
				return CaptureEditor.Registry;
			}
		}
		
		
		public Shape SelectedShape {
			get { 
				return mSelection.PrimaryShape; 
			}
			set { 
				// Assigning a shape replaces the selection with a new single-shape Selection.
				SetSelection(new Selection(value));
			}
		}

		public Selection Selection { get { return mSelection; } }
		
		public CaptureEditorPaneViewSettings Settings {
			get {
				return mSettings;
			}
			set {
				mSettings = value;
			}
		}
		
		public bool ShowAnchorIndicators {
			get { return Settings.ShowAnchorIndicators; }
		}
		
		/// <summary>
		/// AllShapes spans every layer of the collection; Shapes returns only the current one.
		/// </summary>
		public IEnumerable<Shape> AllShapes { get { return mCollections.AllShapes; } }
		public ShapeCollection Shapes {
			get {
				return mCollections.CurrentShapes;
			}
		}

		/// <summary>
		/// This is an iterator, so the resource layers are walked each time it is enumerated, not
		/// when the property is read.
		/// </summary>
		public IEnumerable<Shape> AllResourceImages {
			get	{
				foreach (ShapeCollection sc in mCollections.ResourceLayers) {
					foreach (Shape s in sc) {
						yield return s;
					}
				}
			}
		}
		public ShapeCollection CurrentResourceCollection {
			get {
				return mCollections.CurrentResourceCollection; 
			}
		}


		public LayerCollection Collections {
			get { return mCollections; }
		}
		
		public virtual MoviePlayerKit.ICaptureEditorPaneViewLayer BottomLayer { get { return mBottomLayer; } set { mBottomLayer = value; } }
		public virtual MoviePlayerKit.ICaptureEditorPaneViewLayer TopLayer { get { return mTopLayer; } set { mTopLayer = value; } }

		public Shape TempShape { get { return mTempShape; } }
		public XmlDocument TempDocument { get { return mTempDocument; } }

		/// <summary>
		/// Client coordinates; a 800x600 client area at (0, 0) gives (400, 300).
		/// </summary>
		protected Point ClientRectangleCenter {
			get {
				return new Point(
					ClientRectangle.Width/2+ClientRectangle.X,
					ClientRectangle.Height/2+ClientRectangle.Y);
			}
		}

		/// <summary>
		/// Zoom stays between one eighth and sixteen times. The constructor passes the same limits
		/// to the crop control.
		/// </summary>
		protected float MinScale { get { return 0.125f; } }
		protected float MaxScale { get { return 16.0f; } }
		#endregion

		#region Instance creation, init, release

		/// <summary>
		/// Starts with one empty ShapeCollection in edit mode and a scratch XML document whose
		/// &lt;Shapes/&gt; root receives a new Shape element on every Load. It also creates the
		/// inline editors, the crop control and the anchor and trajectory controls as child
		/// controls.
		/// </summary>
		public CaptureEditorPaneView() {

			this.AutoScroll = true;

			this.BackColor = SystemColors.AppWorkspace;

			mImagePosition = new Point(mImageOffset.X, mImageOffset.Y);

			// mCollections
			mCollections = new LayerCollection(this);
			mCollections.Grid = mSettings.Grid;
			mCollections.Add(new ShapeCollection(this));
			mCollections.EditMode = true;
			

			mToolTip = new ToolTip();

			mTempDocument = new XmlDocument();
			// Load appends to DocumentElement, so this root must exist before the first Load.
			mTempDocument.InnerXml = "<Shapes/>";

			mSelection = new Selection();

			DoubleBuffered = true;
			mPendingInlineTimer.Tick += delegate {CommandRouter.TryInvoke(this, this, new EditRenameCommand());};
			mPendingInlineTimer.Interval = 300;//ms

			mAnchorTipControl = new AnchorTipControl();
			Controls.Add(mAnchorTipControl);

			mTrajectoryModeControl = new TrajectoryModeControl();
			Controls.Add(mTrajectoryModeControl);

			mInlineEditor = new InlineEditTextBox();
			Controls.Add(mInlineEditor);

			mInlineRichTextEditor = new InlineEditRichTextControl();
			mInlineRichTextEditor.SupportVariables = true;
			Controls.Add(mInlineRichTextEditor);

			mCropControl = new CropControl();
			mCropControl.BorderStyle = BorderStyle.None;
			mCropControl.Visible = false;
			// OwnerEditor is read once here; the crop control is not updated if it changes later.
			mCropControl.OwnerEditor = OwnerEditor;
			mCropControl.MinScale = MinScale;
			mCropControl.MaxScale = MaxScale;

			Controls.Add(mCropControl);

			mInfoLabel = new TorbeTraInfoLabelForm(TorbeTraInfoLabelForm.LabelType.Rectangular);
			mInfoLabel.Font = new Font ("Small Fonts", 7);


		}
		#region Dispose
		
		/// <summary>
		/// Child controls added to Controls are disposed by the base Control. The temporary shapes,
		/// layers, info label and pasteboard data are disposed explicitly here.
		/// </summary>
		protected override void Dispose(bool disposing) {
			if (disposing) {
				if (mTempShapes != null) {
					mTempShapes.Dispose();
				}
				if (mCollections != null) {
					mCollections.Dispose();
				}
				if (mInfoLabel != null) {
					mInfoLabel.Dispose();				
				}
				if (mPasteboardData != null) {
					mPasteboardData.Dispose();
				}
			}
			base.Dispose(disposing);
		}
		#endregion

		#endregion

		#region OnEditorClose
		
		/// <summary>
		/// Palette slots are released only when the closed editor is this view's editor and this
		/// view holds the slot. The spell-check slot is released whenever this view holds it,
		/// whichever editor closed.
		/// </summary>
		public virtual void OnEditorClosed(Editor e) {
			// Check if closed editor is the same as the spell checkables editor
			if (e == CaptureEditor && this == CapturePaletteInterchange.CurrentEditorView) {
				CapturePaletteInterchange.CurrentEditorView = null;
			}
			if (e == CaptureEditor && this == GradientPaletteInterchange.CurrentEditorView) {
				GradientPaletteInterchange.CurrentEditorView = null;
			}

			if (e == CaptureEditor && this == TexturePaletteInterchange.CurrentEditorView) {
				TexturePaletteInterchange.CurrentEditorView = null;
			}

			if (SpellCheckEngineManager.CurrentSpellCheckable == this) {
				SpellCheckEngineManager.CurrentSpellCheckable = null;
			}
		}
		
		#endregion
		
		#region BeginUpdate, EndUpdate, Reload

		/// <summary>
		/// Pairs with EndUpdate; while the count is above zero, PerformUpdate does nothing.
		/// </summary>
		public void BeginUpdate() {
			mInUpdate++;
		}
		
		protected void ClearUI() {
			Editor ed = CaptureEditor;
			if (ed != null) {
				ed.ClearUI();
			}
		}

		protected void ShowCoordinates(string x) {
			SetStatus(x);
		}
		
		protected void SetStatus(string x) {
			Editor ed = CaptureEditor;
			if (ed != null) {
				ed.SetStatus(x);
			}
		}

		public void EndEditing() {

			if (mInlineEditor.Visible) {
				mInlineEditor.Accept(true);
			}
			if (mInlineRichTextEditor.Visible) {
				mInlineRichTextEditor.Accept(true);
			}
		}
		public void EndUpdate() {
			mInUpdate--;
			// More EndUpdate calls than BeginUpdate calls raise an exception.
			if (mInUpdate < 0) {
				throw new Exception("Unbalanced EndUpdate()");
			}
			if (mInUpdate == 0) {
				PerformLayout();
				Invalidate();
			}
		}

		/// <summary>
		/// Clears the pending flag first, then reloads from the same root and original size. If an
		/// image exists, its Image and the image shape's ownership flag are reused; otherwise the
		/// view loads as a canvas.
		/// </summary>
		protected virtual void Reload() {
			Invalidate();
			mPendingReload = 0;
			if (mImageShape != null && mImageShape.Image != null) {
				Load(mImageShape.Image, mImageSize, mImageShape.OwnsImage, mRoot);
			} else {
				Load(null, mImageSize, false, mRoot);
			}
			Invalidate();
		}
		#endregion

		#region Load

		/// <summary>
		/// Resets variables and condition tags and replaces the temporary shape collection. It then
		/// builds the background shape. With an image it sits on the OriginalImage child; without
		/// one, a canvas shape uses OriginalImage if present or else the root itself. After that
		/// come the trajectory shape, the layers, variables, condition tags and size, and each
		/// palette slot is claimed if still free.
		/// </summary>
		public virtual void Load(
			Image image,
			Size size, bool ownImage, XmlNode el) {

			SuspendLayout();
			mVariables = new VariablesFile();
			mConditionTags = new XmlKit.ConditionTagSetFile();
			if (mTempShapes != null) {
				mTempShapes.Dispose();
				mTempShapes = null;
			}
			mTempShapes = new ShapeCollection(this);
			// Lets the temporary shapes refer back to the layer collection.
			mTempShapes.OriginalLayers = mCollections;

			mImageSize = size; // Orginal image size

			mImageShape = null;
			mBackgroundShape = null;
			if (image != null) {
				XmlNode orig = XmlNodeWrapper.AquireChild(el, "OriginalImage");
				mImageShape = new FileEditorImageShape(orig, image, false);
				mImageShape.IsBackground = true;
				mTempShapes.Add(mImageShape);
			} else {
				XmlNode orig = XmlNodeWrapper.LookupChild(el, "OriginalImage");
				if (orig == null) {
					orig = el;
				}
				FileEditorImageShape shape = new FileEditorImageShape(orig);
				shape.IsCanvas = true;
				mBackgroundShape = shape;
				mTempShapes.Add(mBackgroundShape);

			}

			// Create Temporary shape
			XmlNode tempNode = XmlNodeWrapper.AddChild(mTempDocument.DocumentElement, "Shape");
			mTrajectoryShape = new PolylinePolygonShape(tempNode);

			// mRoot must be set before the helpers below, because LoadExtraShapes,
			// LoadLastSavedTargets, LoadVariables and LoadConditionTags all read it.
			mRoot = el;

			LoadExtraShapes();
			LoadLastSavedTargets();

			// Fill rest of the collection
			mCollections.Load(el);

			mCollections.VariableFormatter.VariableSets.Clear();
			LoadVariables();
			LoadConditionTags();

			// When preview is off, the existing ConditionApplyer on the collection is left as it
			// was.
			if (Settings.PreviewConditions) {
				mCollections.ConditionApplyer = CreateConditionApplyer();
			}
					
			
			
			ComputeDrawingSize();
			// The first load leaves the no-mode state, in which OnPaint draws only the page.
			if (mMode == MouseMode.None) {
				// On later loads the active mode is kept unchanged.
				mMode = MouseMode.Select;
			}

			ResumeLayout(true);

			// Only the first view to load claims each free palette slot; OnEditorClosed releases
			// it again.
			if (CapturePaletteInterchange.CurrentEditorView == null) {
				CapturePaletteInterchange.CurrentEditorView = this;
			}
			if (TexturePaletteInterchange.CurrentEditorView == null) {
				TexturePaletteInterchange.CurrentEditorView = this;
			}

			if (GradientPaletteInterchange.CurrentEditorView == null) {
				GradientPaletteInterchange.CurrentEditorView = this;
			}
		}



		/// <summary>
		/// Hook for subclasses. It runs after mRoot is set and before the layers are loaded.
		/// </summary>
		protected virtual void LoadExtraShapes() {
		}

		#region Linked source

		/// <summary>
		/// Each child's Link attribute becomes one URL, and children without a usable Link are
		/// skipped. When the node is absent the list is empty, so mLastSavedTargets is never null
		/// after Load.
		/// </summary>
		private void LoadLastSavedTargets() {
			XmlNode node = XmlNodeWrapper.LookupChild(mRoot, "LastSavedTargets");
			if (node != null) {
				IList<IUrl> urls = new List<IUrl>(node.ChildNodes.Count);

				foreach (XmlNode targetNode in node.ChildNodes) {
					IUrl targetUrl = XmlNodeWrapper.GetAttributeUrl(targetNode, "Link", null, null);
					if (targetUrl != null) {
						urls.Add(targetUrl);
					}
				}
				mLastSavedTargets = urls;
			} else {
				mLastSavedTargets = new List<IUrl>();
			}
		}

		/// <summary>
		/// Rewrites the node from scratch so removed targets disappear. The editor is saved here
		/// only when it has no other unsaved changes.
		/// </summary>
		private void SaveLastSavedTargets() {
			XmlNode node = XmlNodeWrapper.AquireChild(mRoot, "LastSavedTargets");
			node.RemoveAll();
			// Skriv om länkarna
			foreach (IUrl url in mLastSavedTargets) {
				XmlNode linkNode = XmlNodeWrapper.AddChild(node, "Target");
				XmlNodeWrapper.SetAttribute(linkNode, "Link", null, url);
			}

			if (CaptureEditor != null && !CaptureEditor.HasChangesToSave()) {
				CaptureEditor.Save();
			}
		}


		#endregion

		#region Variables

		/// <summary>
		/// Source and target URL both point to the current document. The sets are rebuilt with the
		/// file's own Variables set first, then the sets from the linked project path.
		/// </summary>
		public virtual void LoadVariables() {
			if (CaptureEditor != null) {
				mCollections.VariableFormatter.SourceUrl = CaptureEditor.CurrentUrl;
				mCollections.VariableFormatter.TargetUrl = CaptureEditor.CurrentUrl;
			}
			mCollections.VariableFormatter.VariableSets.Clear();
			mCollections.VariableFormatter.VariableSource = this;
			XmlNode el = XmlNodeWrapper.AquireChild(mRoot, "Variables");
			mVariables.LoadRoot(el);
			mVariables.Name = "File";
			mCollections.VariableFormatter.VariableSets.Add(mVariables);



			if (CaptureEditor != null) {
				string path = GetLinkedProject();
				mCollections.VariableFormatter.AddProjectSets(path);
			}
		}

		#endregion

		#region ConditionTags

		/// <summary>
		/// Loads the file's own tags, then rebuilds the linked list from up to two project files.
		/// The first is found implicitly from the current URL, and the second comes explicitly from
		/// LinkedProject relative to the document folder. Missing project files and set files that
		/// fail to load are logged and skipped.
		/// </summary>
		protected virtual void LoadConditionTags() {
			XmlNode el = XmlNodeWrapper.AquireChild(mRoot, "ConditionTagSet");
			mConditionTags.LoadRoot(el);
			mConditionTags.Name = "File";
			mLinkedProjectConditionTagSetFiles.Clear();

			if (CaptureEditor != null) {
				List<IUrl> files = new List<IUrl>(2);
				IUrl projectUrl = VariableFormatter.GetTorbeTraProject(CaptureEditor.CurrentUrl);
				if (projectUrl != null) {
					files.Add(projectUrl); // add implicit '[..]\[ProjectName].flpro'
				}

				// get links from topic
				string path = GetLinkedProject();
				if (!String.IsNullOrEmpty(path)) {
					files.Add(new Url(CaptureEditor.CurrentUrl.ToFolder(), path)); // add explicit BackgroundShape.LinkedProject
				}
							
				foreach (IUrl possibleProjectFile in files) {
					if (!possibleProjectFile.DoesFileExist()) {
						string msg = String.Format("Missing linked project: {0}", path); // could also be implicit ([..]\[ProjectName].flpro) but we do not use implicit here.
						CaptureEditor.ExecContext.LogException(msg);
						continue;
					}

					// Project Folder/Project/ConditionTagSets
					IUrl projectSetFolder = possibleProjectFile.ToFolder().AddFolder("Project").AddFolder("ConditionTagSets");
					// Both .flcts and .blcts files under Project/ConditionTagSets of the project
					// folder are collected.
					UrlList projectSetFiles = FileSystem.Shared.CollectFiles(projectSetFolder, "*.flcts;*.blcts", FileTreeOperation.Default);
					foreach (Url setFile in projectSetFiles) {
						XmlKit.ConditionTagSetFile refTags = new XmlKit.ConditionTagSetFile();
						if (!refTags.TryLoad(setFile)) {
							string msg = String.Format("Failed to load linked condition tag set file: {0} [{1}]", setFile, refTags.LastExceptionString);
							CaptureEditor.ExecContext.LogException(msg);
							continue;
						}
						refTags.Name = setFile.ToRelativeFileName(projectSetFolder); // "Link 'ProjectName\Condition Tag Set File.flcts|blcts'"
						mLinkedProjectConditionTagSetFiles.Add(refTags);
					}
				}
			}
		}

		public virtual IConditionTagProvider GetConditionTagProvider() {
			return this;
		}


		#endregion

		protected virtual ConditionApplyer CreateConditionApplyer() {
			// Returns null when preview is off or there is no background shape. Otherwise the
			// expression comes from the background shape's ConditionTagExpression attribute.
			if (!Settings.PreviewConditions || BackgroundShape == null) {
				return null;
			}
			return new ConditionApplyer(BackgroundShape.GetSourceAttributeString("ConditionTagExpression", null));
		}

		/// <summary>
		/// Tries LinkedProject relative to the document folder. If that file is missing, it falls
		/// back to AbsoluteLinkedProject, and when that exists it rewrites LinkedProject as a
		/// relative path and returns it. Otherwise it returns null. Without a current URL the raw
		/// LinkedProject value is returned unchecked.
		/// </summary>
		public virtual string GetLinkedProject() {
			if (BackgroundShape == null) {
				return null;
			}
			string path = (string) BackgroundShape.TryGetProperty(new PropertyPath("prop", "LinkedProject"), null);

			if (CaptureEditor == null || CaptureEditor.CurrentUrl == null) {
				return path;
			}

			IUrl url = new Url(CaptureEditor.CurrentUrl.ToFolder(), path);
			if (url.DoesFileExist()) {
				return path;
			}

			string oldPath = (string) BackgroundShape.TryGetProperty(new PropertyPath("prop", "AbsoluteLinkedProject"), null);

			url = new Url(oldPath);
			if (!url.DoesFileExist()) {
				return null;
			}
			path = url.ToRelative(CaptureEditor.CurrentUrl.ToFolder()).ToFileSystemPath();
			// The rewritten path is set directly on the shape, outside any Operation.
			BackgroundShape.SetProperty(new PropertyPath("prop", "LinkedProject"), path);
			return path;
		}

		// Automatiskt projekt
		public IUrl GetAutoLinkedProject() {
			// Found from the current URL alone, independent of the LinkedProject property.
			if (CaptureEditor == null) {
				return null;
			}

			return VariableFormatter.GetTorbeTraProject(CaptureEditor.CurrentUrl);
		}

		#region Parse
		public List<Shape> Parse(string xml) {
			// The fragment is created by the editor's document, so the parsed nodes belong to that
			// document. Malformed XML throws when InnerXml is set.
			XmlDocumentFragment fragment = CaptureEditor.Document.CreateDocumentFragment();
			fragment.InnerXml = xml;

			List<Shape> shapes = new List<Shape>();

			foreach (XmlNode child in fragment.ChildNodes) {
				// Only element nodes become shapes; text, whitespace and comment nodes are
				// ignored.
				if (child.NodeType == XmlNodeType.Element) {
					Shape shape = Shape.CreateShape(child);

					shapes.Add(shape);

					// Init runs after the shape is added, so the list holds every created shape
					// even if a later Init throws.
					shape.Init();
				}
			}
			return shapes;
		}

		#endregion
		#endregion

		#region Misc
		public void PerformUpdate() {
			// Does nothing inside a BeginUpdate/EndUpdate pair; the outermost EndUpdate does the
			// layout and repaint instead.
			if (mInUpdate > 0) {
				return;
			}

			PerformLayout();
			Invalidate();
		}

		#region OnShapeCollectionChanged, OnShapesChanged
	
		public virtual void OnShapeCollectionChanged(Object sender) {
			
		}
		
		/// <summary>
		/// Hook called after every do and undo, right after routing and before the repaint.
		/// </summary>
		public virtual void OnShapesChanged(Object sender) {
			
		}

		#endregion
		#endregion

	}
}
