/*
 * Implements the grid view commands, the embedded-shapes editor for the selected shape, the line
 * color and line width format commands, and a set of helpers that turn property edits into
 * Operations. Each command handler works in two phases: while cc.InUpdate is set it only reports
 * Enabled, Checked or Value for the menu or toolbar, and otherwise it performs the action. The
 * mutation helpers call StartOperation, add one PropertyChange per affected shape, and append
 * extra changes from SyncConnectors, SyncWithLastFrame and SyncWithNextFrame so that linked shapes
 * follow. Only then do they call Run. The fields declared at the top hold the mouse, drag, paste,
 * print and inline-editing state that the partial class shares.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml;

using TELTATRO.AppKit;
using TELTATRO.MoviePlayerKit;
using TELTATRO.CoreKit;
using TELTATRO.ControlsKit;
using TELTATRO.SpellCheckKit;
using TELTATRO.CommonInterfacesKit;
using TELTATRO.XmlKit;
using TELTATRO.XmlFormatKit;
using TELTATRO.CommonDialogsKit;
using TELTATRO.CaptureControllerKit;
using TELTATRO.CaptureEditorApi;
using TELTATRO.CaptureCompilerKit;

namespace TELTATRO.CaptureEditorKit {
	public partial class CaptureEditorPaneView : PaneView, IShapeView, IDialogService, ISpellCheckable, IFindAndReplaceable, ICaptureEditorView, IEditorClosedEventSink, IResponder, IPasteboardOwner, IOperationOriginator, IDrawContextRenderable, IVariableSource, IConditionTagProvider, IGradientConsumerView, ITextureConsumerView {
		private Knobbie mAnchorKnobbie;
		private Point mAnchorPoint;
		private Point mAutoScrollAnchorPoint;
		private Shape mAnchorShape;
		private Shape mHotShape;
		private Shape mHotTarget;
		private Knobbie mLastKnobbie;
		private bool mMouseIsDown;
		private bool mRubberbandSelecting;
		private bool mMoving;
		private bool mMovingAnchoredTip;
		private Point mMovingKnobbie;
		private Point mMovingTranslation;
		private int mNewKnobbieIndex;
		private Knobbie mNewKnobbie;
		private PropertyBag mTempBag;
		private Point mLastPoint;
		private Point mMouseDownShapePoint;
		private Point mGriddifiedMouseDownShapePoint;
		private Knobbie mMouseDownKnobbie;
		private TorbeTraInfoLabelForm mInfoLabel;
		private Point mLastMouseUpPoint;
		private Point mLastMouseOutOfBoundsPoint;
		private System.Windows.Forms.Timer mDropNodeTimer;
		private SpellDictionaryManager mDictionaryManager;
		private IgnoredWordsDictionary mIgnoredWords;
		private SpellDictionary mAutoChangeDictionary;
		private bool mAltHotState;
		private System.Windows.Forms.Timer mDraggedNodeTimer;
		private Selection mDraggedNodeTimerSelection;
		private Shape mDropNode;
		private InsertWhere mDropWhere;
		private Shape mDroppedNode;
		private string mLastToolTipText;
		private List<Rectangle> mPagesToPrint;
		private int mNextPageToPrint;
		private Selection mCutSelection;
		private object mCopyContext;
		private bool mPasteCommandIsFromContextMenu;
		private Bitmap mPasteboardData;
		private Selection mDraggedSelection;
		private bool mDragging;
		private string mDropFormat;
		private bool mDropIsLink;
		private bool mDroppingFiles;
		private System.Windows.Forms.Timer mCutNodeTimer;
		private Selection mCutNodeTimerSelection;
		private bool mReadOnly;
		private ScaleMode mScaleMode;
		private IPropertyHolder mDialogPropertyHolder;
		private Selection mDialogSelection;
		private Selection mImageSelection;
		private Selection mSelection;
		private int mInUpdate;
		protected Size mDrawingSize;
		protected Point mCenter;
		private int mPendingReload;
		private int mNewOriginalImageCount;
		private ShapeCollection mShapes;
		private LayerCollection mCollections;
		private int mChangeCount;
		private XmlNode mRoot;
		private XmlDocument mTempDocument;
		private Shape mBackgroundShape;
		private FileEditorImageShape mImageShape;
		private PolylinePolygonShape mTrajectoryShape;
		private BezierCurve mTrajectoryCurve;
		private Shape mTempShape;
		private ShapeCollection mTempShapes;
		private List<Shape> mModeShapes;
		private IList<IUrl> mLastSavedTargets;
		private InlineEditTextBox mInlineEditor;
		private InlineEditRichTextControl mInlineRichTextEditor;
		private AnchorTipControl mAnchorTipControl;
		private TrajectoryModeControl mTrajectoryModeControl;
		private CropControl mCropControl;
		private ToolTip mToolTip;
		private Point mLastAutoScrollPosition;
		private ICaptureEditorPaneViewLayer mBottomLayer;
		private ICaptureEditorPaneViewLayer mTopLayer;
		private CaptureEditor mCaptureEditor;

		#region protected bool OnViewEnableGridCommand(CommandContext cc)
		/// <summary>
		/// In the update phase the menu check mark mirrors the grid's Enabled flag. Executing the
		/// command flips that flag and saves the settings at once, so the choice persists without
		/// any separate save step.
		/// </summary>
		protected bool OnViewEnableGridCommand(CommandContext cc) {
			if (cc.InUpdate) {
				cc.Enabled = true;
				cc.Checked = mSettings.Grid.Enabled;
				return true;
			}
			mSettings.Grid.Enabled = !mSettings.Grid.Enabled;
			mSettings.Save();
			return true;
		}
		#endregion
		#region protected bool OnViewShowGridCommand(CommandContext cc)
		/// <summary>
		/// Works the same way as the enable-grid toggle, but also calls Invalidate because showing
		/// or hiding the grid changes what is painted.
		/// </summary>
		protected bool OnViewShowGridCommand(CommandContext cc) {
			if (cc.InUpdate) {
				cc.Enabled = true;
				cc.Checked = mSettings.Grid.Show;
				return true;
			}
			mSettings.Grid.Show = !mSettings.Grid.Show;
			mSettings.Save();
			Invalidate();
			return true;
		}
		#endregion
		#region protected bool OnViewEditGridCommand(CommandContext cc)
		protected bool OnViewEditGridCommand(CommandContext cc) {
			if (cc.InUpdate) {
				cc.Enabled = true;
				return true;
			}
			using (GridOptionsDialog dlg = new GridOptionsDialog()) {
				// The dialog edits a clone, so a cancelled dialog leaves mSettings.Grid untouched.
				// Only an OK result replaces the grid and saves it.
				dlg.Grid = mSettings.Grid.Clone();
				DialogResult res = dlg.Run(this);
				if (res == DialogResult.Cancel) {
					// Setting Aborted reports a cancelled command while still returning true,
					// because the command itself was handled.
					cc.Aborted = true;
					return true;
				}
				mSettings.Grid = dlg.Grid;
				mSettings.Save();
				Invalidate();
			}
			return true;
		}
		#endregion

		#region protected bool OnEditShapeEmbeddedShapesCommand(CommandContext cc)
		/// <summary>
		/// Enabled only when the view is writable and the selected shape says it supports embedded
		/// shapes. On execution the shape's ImageOverlay child is copied as text into a standalone
		/// document, and that document is shown in a contained editor keyed by the shape.
		/// </summary>
		protected bool OnEditShapeEmbeddedShapesCommand(CommandContext cc) {
			if (cc.InUpdate) {
				cc.Enabled = !ReadOnly && SelectedShape != null && SelectedShape.SupportsEmbeddedShapes;
				return true;
			}

			XmlNode shapeOverlay = XmlNodeWrapper.LookupChild(this.SelectedShape.XmlSource, "ImageOverlay");
			if (shapeOverlay == null) {
				// CreateElement returns an element that is not attached to any parent. A shape
				// without an overlay therefore starts with an empty ImageOverlay, and the shape's
				// own XML is left unchanged.
				shapeOverlay = this.Collections.XmlSource.OwnerDocument.CreateElement("ImageOverlay");
			}

			XmlDocument docOverlay = new XmlDocument();
			docOverlay.InnerXml = "<EmbeddedShapes/>";
			// The overlay is copied through OuterXml text into a separate XmlDocument under an
			// EmbeddedShapes root. Edits in the embedded editor therefore do not touch the shape's
			// node, and they reach the shape only through SaveOwnedEditor.
			docOverlay.DocumentElement.InnerXml = shapeOverlay.OuterXml;

			// Find existing editor
			EmbeddedShapesCaptureEditor ed = (EmbeddedShapesCaptureEditor)RootEditor.FindContainedEditorByTag(SelectedShape);
			if (ed != null) {
				ed.BringEditorToFront();
			} else {
				ed = new EmbeddedShapesCaptureEditor();
				ed.OwnerEditor = this.CaptureEditor;
				// Tag links the editor back to its shape, and SaveOwnedEditor reads it again to
				// know which shape to update.
				ed.Tag = SelectedShape;
				ed.PresetTitle = "Embedded (" + this.CaptureEditor.CurrentDisplayUrl.Name + ")";
				ed.Document = docOverlay;
				Url url = new Url("embedded:hack.mcdraw");
				// The editor instance travels on the Url's Tag when it is handed to
				// OpenContainedEditor.
				url.Tag = ed;

				RootEditor.OpenContainedEditor(url);
			}
			return true;
		}

		/// <summary>
		/// Expects e to be an EmbeddedShapesCaptureEditor whose Tag is the Shape set when it was
		/// opened. The editor document's root inner XML, which is the ImageOverlay element, is
		/// written into the shape's innerXml property as one operation named after the
		/// embedded-shapes command.
		/// </summary>
		public virtual void SaveOwnedEditor(TELTATRO.AppKit.Editor e) {
			EmbeddedShapesCaptureEditor ed = (EmbeddedShapesCaptureEditor)e;
			MoviePlayerKit.Shape shape = (MoviePlayerKit.Shape)e.Tag;
			RunSetShapeInnerXmlOperation(shape, ed.Document.DocumentElement.InnerXml, new EditShapeEmbeddedShapesCommand().OperationName);
		}
		#endregion

		#region operation utilities
		/// <summary>
		/// The insert and remove factories are virtual so that a derived view can return its own
		/// Change types. Every insert built through RunAddNodeOperation goes through this factory.
		/// </summary>
		protected virtual Change CreateInsertShapesChange(List<Shape> fragment, Shape target, InsertWhere where) {
			return new InsertCaptureEditorChange(fragment, target, where);
		}

		protected virtual Change CreateRemoveShapesChange(Shape src) {
			return new RemoveCaptureEditorChange(src.XmlSource);
		}

		public void RunToggleAnchorOperation(IAnchorableShape shape, string anchorName, string pretty) {
			Operation op = StartOperation(pretty);
			op.AddChange(new ToggleAnchorChange(shape, anchorName));
			op.Run();
		}

		/// <summary>
		/// Wraps the node in a one-shape fragment and inserts it with a null target and
		/// InsertWhere.AfterTarget.
		/// </summary>
		protected void RunAddNodeOperation(XmlNode node, string pretty) {
			Operation op = StartOperation(pretty);
			List<Shape> fragment = new List<Shape>();
			fragment.Add(Shape.CreateShape(node));
			Change change = CreateInsertShapesChange(fragment, null, InsertWhere.AfterTarget);
			op.AddChange(change);
			op.Run();
		}

		protected void RunAddResourceNodeOperation(XmlNode node, string pretty) {
			Operation op = StartOperation(pretty);
			// Builds the InsertCaptureEditorChange directly instead of calling
			// CreateInsertShapesChange, so an override of that factory does not apply here. This
			// is needed because IsResourceChange has to be set on this concrete type.
			InsertCaptureEditorChange change = new InsertCaptureEditorChange(new List<Shape>(){Shape.CreateShape(node)}, null, InsertWhere.AfterTarget);
			change.IsResourceChange = true;
			op.AddChange(change);
			op.Run();
		}


		protected void RunAddNewRectangleOperation(string type, Type t) {
			// Builds a Shape element whose Type and X, Y, Width and Height come from
			// mNewRectangle. For example, a rectangle at (10,20) of size 30x40 produces those four
			// attributes.
			XmlNode node = Shapes.XmlSource.OwnerDocument.CreateElement("Shape");
			XmlNodeWrapper.SetAttribute(node, "Type", type);
			XmlNodeWrapper.SetAttribute(node, "X", mNewRectangle.X);
			XmlNodeWrapper.SetAttribute(node, "Y", mNewRectangle.Y);
			XmlNodeWrapper.SetAttribute(node, "Width", mNewRectangle.Width);
			XmlNodeWrapper.SetAttribute(node, "Height", mNewRectangle.Height);

			// RunAddNodeOperation creates its own Shape from the same node. This instance is used
			// for Init, for SetInitialProperties on that node, and for the PrettyName in the
			// operation title.
			Shape shape = Shape.CreateShape(node);
			shape.Init();
			shape.SetInitialProperties();

			RunAddNodeOperation(node, "New " + shape.PrettyName);
			// CancelModes runs after the insert, which ends the shape-drawing mode once the new
			// shape is added.
			CancelModes();
		}

		/// <summary>
		/// Each selected shape gets its own bag, because Reshape writes that shape's own new
		/// position. For example, dx=5 and dy=-3 call Reshape(bag,5,-3,0,0) with no size change.
		/// Connectors and the shape in the previous frame are synced inside the same operation, and
		/// Refresh repaints at once instead of waiting for invalidation.
		/// </summary>
		protected void RunMoveSelectionOperation(int dx, int dy, string pretty) {
			Operation op = StartOperation(pretty);

			foreach (Shape shape in Selection) {
				PropertyBag bag = new PropertyBag();
				shape.Reshape(bag, dx, dy, 0, 0);
				PropertyChange pc = new PropertyChange(shape, bag);
				op.AddChange(pc);
				SyncConnectors(shape, bag, op);
				SyncWithLastFrame(shape, bag, op);
			}
			op.Run();
			Refresh();
		}

		public void RunSetShapePropertyOperation(Shape shape, string prop, int value, string pretty) {
			RunSetShapePropertyOperation(shape, prop, Value.GetStringValue(value), pretty);
		}

		public void RunSetShapePropertyOperation(Shape shape, PropertyPath path, string value, string pretty) {
			PropertyBag bag = new PropertyBag();
			bag[path] = value;
			RunSetShapePropertyOperation(shape, bag, pretty);
		}

		public void RunConnectShapesOperation(Shape source, Knobbie knobbie, Shape target, Knobbie targetknobbie
											, string pretty) {
			Operation op = StartOperation(pretty);
			PropertyBag sourceBag = new PropertyBag();
			PropertyBag targetBag = new PropertyBag();
			source.Connect(sourceBag, targetBag, knobbie, target, targetknobbie);
			PropertyChange pc = new PropertyChange(source, sourceBag);
			op.AddChange(pc);
			if (target != null) {
				pc = new PropertyChange(target, targetBag);
				op.AddChange(pc);
			}
			op.Run();

		}

		public void RunSetShapeInnerXmlOperation(Shape shape, string value,  string pretty) {
			PropertyBag bag = new PropertyBag();
			PropertyPath path = new PropertyPath("prop", "innerXml");
			bag[path] = value;
			RunSetShapePropertyOperation(shape, bag, pretty);
		}

		public void RunSetShapePropertyOperation(Shape shape, string prop, string value, string pretty) {
			PropertyBag bag = new PropertyBag();
			PropertyPath path = new PropertyPath("attribute", prop);
			bag[path] = value;
			RunSetShapePropertyOperation(shape, bag, pretty);
		}

		/// <summary>
		/// This overload is the one the other single-shape setters end in. The shape's own change
		/// is added first, and then any changes for connectors and for the linked previous and next
		/// frame shapes, so all of them run as a single operation.
		/// </summary>
		protected void RunSetShapePropertyOperation(Shape shape, PropertyBag setProps, string pretty) {
			Operation op = StartOperation(pretty);
			PropertyChange pc = new PropertyChange(shape, setProps);
			op.AddChange(pc);

			SyncConnectors(shape, setProps, op);
			SyncWithLastFrame(shape, setProps, op);
			SyncWithNextFrame(shape, setProps, op);

			op.Run();
		}

		/// <summary>
		/// Resizes the selection: Reshape receives zero position deltas and dx and dy as width and
		/// height deltas, and each shape gets its own bag.
		/// </summary>
		protected void RunShapeSelectionOperation(int dx, int dy, string pretty) {
			Operation op = StartOperation(pretty);
			foreach (Shape shape in Selection) {
				PropertyBag bag = new PropertyBag();
				shape.Reshape(bag, 0, 0, dx, dy);
				PropertyChange pc = new PropertyChange(shape, bag);
				op.AddChange(pc);
			}
			op.Run();
			Refresh();
		}
		protected void RunShapeSelectionOperation(PropertyBag setProps, string pretty) {
			RunShapeSelectionOperation(Selection, setProps, pretty);
		}

		/// <summary>
		/// One bag is shared by every shape in the selection, so every shape receives the same
		/// values.
		/// </summary>
		protected void RunShapeSelectionOperation(Selection selection, PropertyBag setProps, string pretty) {
			Operation op = StartOperation(pretty);
			foreach (Shape shape in selection) {
				PropertyChange pc = new PropertyChange(shape, setProps);
				op.AddChange(pc);
			}
			op.Run();
		}

		protected void RunShapeSelectionFontOperation(PropertyBag setProps, string pretty) {
			Operation op = StartOperation(pretty);
			foreach (Shape shape in Selection) {
				// Only shapes that can edit a rich label and already hold RTF have the font
				// properties applied into their RTF text. The text is written back only when
				// CustomRichTextBox.SetRtf actually changed it.
				if (shape.CanEditRichLabel && shape.HasRtf) {
					// The RTF is rewritten through RunSetShapePropertyOperation, whose operation
					// joins the font operation built here, so both undo as one step.
					string newRtf = CustomRichTextBox.SetRtf(shape.Text, setProps);
					if (newRtf != shape.Text) {
						RunSetShapePropertyOperation(shape, "innerRtf", newRtf, null);
					}
				}
				// Every selected shape, rich or not, also receives the font properties as plain
				// attributes.
				PropertyChange pc = new PropertyChange(shape, setProps);
				op.AddChange(pc);
			}
			op.Run();
		}

		protected void RunShapeSelectionOperation(string prop, string value, string pretty) {
			RunShapeSelectionOperation(Selection, prop, value, pretty);
		}
		internal void RunShapeSelectionOperation(Selection selection, string prop, string value, string pretty) {
			PropertyBag bag = new PropertyBag();
			PropertyPath path = new PropertyPath("attribute", prop);
			bag[path] = value;
			RunShapeSelectionOperation(selection, bag, pretty);
		}

		protected void RunShapeSelectionFontOperation(string prop, string value, string pretty) {
			PropertyBag bag = new PropertyBag();
			PropertyPath path = new PropertyPath("attribute", prop);
			bag[path] = value;
			RunShapeSelectionFontOperation(bag, pretty);
		}

		/// <summary>
		/// First counts the shapes that are connector source candidates, so nothing is cloned or
		/// computed when there are none.
		/// </summary>
		protected void SyncAllConnectors(Operation op, PropertyBag bag) {
			if (!SupportsConnectors) {
				return;
			}
			int sum = 0;
			foreach (Shape shape in AllShapes) {
				if (shape.IsConnectorSourceCandidate) {
					sum++;
				}
			}

			if (sum == 0) {
				return;
			}

			XmlNode oldBackgroundShapeXmlSource = BackgroundShape.XmlSource;
			// CloneNode(false) copies the background element and its attributes but none of its
			// children. The bag is read into this copy so connectors can be computed against the
			// new background values while the live node stays unchanged.
			XmlNode deepCloneSource = BackgroundShape.XmlSource.CloneNode(false);
			BackgroundShape.XmlSource = deepCloneSource;
			BackgroundShape.ReadBag(bag);

			foreach (Shape shape in AllShapes) {
				if (shape.IsConnectorSourceCandidate) {
					PropertyBag shapeBag = new PropertyBag();
					shape.UpdateOutgoingConnectors(shapeBag);
					// A change is added only for shapes whose outgoing connectors actually
					// produced properties.
					if (shapeBag.Count > 0) {
						PropertyChange pc = new PropertyChange(shape, shapeBag);
						op.AddChange(pc);
					}
				}
			}
			BackgroundShape.XmlSource = oldBackgroundShapeXmlSource;
			// After the original node is restored, Reinit rebuilds the background shape's state
			// from it, because ReadBag changed that state while the clone was attached.
			BackgroundShape.Reinit();
		}

		/// <summary>
		/// Runs setProps against a deep clone of the shape's XML, so the shape reports its new
		/// geometry without the live node being written before the operation runs.
		/// </summary>
		protected void SyncConnectors(Shape shape, PropertyBag setProps, Operation op) {
			if (!SupportsConnectors) {
				return;
			}
			XmlNode oldShapeSource = shape.XmlSource;
			XmlNode deepCloneSource = shape.XmlSource.CloneNode(true);
			shape.XmlSource = deepCloneSource;
			shape.ReadBag(setProps);

			foreach (Shape incomingShape in shape.GetIncomingConnectors()) {
				PropertyBag inShapeBag = new PropertyBag();
				// The PropertyChange for each incoming connector is added to the operation before
				// its bag is filled by UpdateOutgoingConnectors.
				PropertyChange pc = new PropertyChange(incomingShape, inShapeBag);
				op.AddChange(pc);
				incomingShape.UpdateOutgoingConnectors(inShapeBag);
			}
			if (shape.IsConnectorSourceCandidate) {
				// If the edited shape is itself a connector source, its outgoing connector values
				// are written into setProps. That is the same bag the caller built its own
				// PropertyChange from.
				shape.UpdateOutgoingConnectors(setProps);
			}
			shape.XmlSource = oldShapeSource;
		}

		/// <summary>
		/// Only X and Y values present in the bag are passed on. For example, X=100 with a hot spot
		/// offset X of 8 sets AnimationEndX=108 on the previous frame's shape, and Animation is set
		/// to Move. A bag without X or Y adds nothing.
		/// </summary>
		protected static void SyncWithLastFrame(Shape shapeBeingUpdated, PropertyBag propertiesBeingUpdated, Operation shapePropertiesUpdateOperation) {
			if (shapeBeingUpdated.ContinuesFromLastFrame) {
				PropertyBag bag = new PropertyBag();
				PropertyPath xPath = new PropertyPath("attribute", "X");
				PropertyPath yPath = new PropertyPath("attribute", "Y");
				if (propertiesBeingUpdated[xPath] != null) {
					bag["attribute", "AnimationEndX"] = propertiesBeingUpdated.GetInt(xPath, 0) + shapeBeingUpdated.GetHotSpotOffset().X;
				}
				if (propertiesBeingUpdated[yPath] != null) {
					bag["attribute", "AnimationEndY"] = propertiesBeingUpdated.GetInt(yPath, 0) + shapeBeingUpdated.GetHotSpotOffset().Y;
				}
				if (bag.Count > 0) {
					bag["attribute", "Animation"] = "Move";
					shapePropertiesUpdateOperation.AddChange(new PropertyChange(shapeBeingUpdated.ShapeToContinueFrom, bag));
				}
			}
		}

		/// <summary>
		/// This is the reverse of SyncWithLastFrame: an AnimationEndX or AnimationEndY in the bag
		/// becomes the next frame shape's X or Y minus the hot spot offset. For example,
		/// AnimationEndX=108 with an offset of 8 gives X=100. The Animation attribute is not set
		/// here.
		/// </summary>
		protected static void SyncWithNextFrame(Shape shapeBeingUpdated, PropertyBag propertiesBeingUpdated, Operation shapePropertiesUpdateOperation) {
			if (shapeBeingUpdated.ContinuesToNextFrame) {
				PropertyBag bag = new PropertyBag();
				PropertyPath endXPath = new PropertyPath("attribute", "AnimationEndX");
				PropertyPath endYPath = new PropertyPath("attribute", "AnimationEndY");
				if (propertiesBeingUpdated[endXPath] != null) {
					bag["attribute", "X"] = propertiesBeingUpdated.GetInt(endXPath, 0) - shapeBeingUpdated.GetHotSpotOffset().X;
				}
				if (propertiesBeingUpdated[endYPath] != null) {
					bag["attribute", "Y"] = propertiesBeingUpdated.GetInt(endYPath, 0) - shapeBeingUpdated.GetHotSpotOffset().Y;
				}
				if (bag.Count > 0) {
					shapePropertiesUpdateOperation.AddChange(new PropertyChange(shapeBeingUpdated.ShapeToContinueTo, bag));
				}
			}
		}
		#endregion
		#region protected bool OnFormatLineColorCommand(CommandContext cc)
		/// <summary>
		/// Returns false when the view is read-only, in both phases, so the command is reported as
		/// not handled at all. A string argument becomes the default LineColor and the shared
		/// LastColor. A non-string argument leaves the registry alone and passes null as the color.
		/// </summary>
		protected bool OnFormatLineColorCommand(CommandContext cc) {
			if (ReadOnly) {
				return false;
			}
			if (cc.InUpdate) {
				cc.Enabled = !Selection.IsEmpty && Selection.CanEditPathProperties;
				cc.Value = Selection.LineColor;
				return true;
			}
			string htmlColor = cc.Argument as string;
			if (htmlColor != null) {
				Registry.Shared.Set("Default/LineColor", htmlColor);
				Registry.SharedTorbeTra.Set("Default/LastColor", htmlColor);
			}
			RunShapeSelectionOperation("LineColor", htmlColor, cc.Command.OperationName);
			return true;
		}
		#endregion
		#region protected bool OnFormatLineWidthCommand(CommandContext cc)
		protected bool OnFormatLineWidthCommand(CommandContext cc) {
			if (ReadOnly) {
				return false;
			}
			if (cc.InUpdate) {
				cc.Enabled = !Selection.IsEmpty && Selection.CanEditPathProperties;
				cc.Value = Selection.LineWidth;
				return true;
			}
			// A null argument is passed to Value.GetStringValue with "1" as its default.
			string widthStr = Value.GetStringValue(cc.Argument != null ? cc.Argument.ToString() : null, "1");
			if (widthStr != null) {
				Registry.Shared.Set("Default/LineWidth", widthStr);
			}
			RunShapeSelectionOperation("LineWidth", widthStr, cc.Command.OperationName);
			return true;
		}
		#endregion

		#region protected bool OnFormatPickLineColorCommand(CommandContext cc)
		/// <summary>
		/// The picked color is formatted as an HTML color and stored as the default LineColor, but
		/// not as LastColor.
		/// </summary>
		protected bool OnFormatPickLineColorCommand(CommandContext cc) {
			if (ReadOnly) {
				return false;
			}
			if (cc.InUpdate) {
				cc.Enabled = !Selection.IsEmpty && Selection.CanEditPathProperties;
				return true;
			}
			using (PickColorDialog dlg = new PickColorDialog()) {
				DialogResult res = dlg.Run(this);
				if (res == DialogResult.Cancel) {
					cc.Aborted = true;
					return true;
				}
				string htmlColor = Dialog.FormatHtmlColor(dlg.Color);
				Registry.Shared.Set("Default/LineColor", htmlColor);
				RunShapeSelectionOperation("LineColor", htmlColor, cc.Command.OperationName);
			}
			return true;
		}
		#endregion
		#region protected bool OnFormatPickScreenLineColorCommand(CommandContext cc)
		protected bool OnFormatPickScreenLineColorCommand(CommandContext cc) {
			if (ReadOnly) {
				return false;
			}
			if (cc.InUpdate) {
				cc.Enabled = !Selection.IsEmpty && Selection.CanEditPathProperties;
				return true;
			}
			using (ColorDropperForm dlg = new ColorDropperForm()) {
				// The color dropper is run without an owner window, unlike the pick-color dialog.
				DialogResult res = dlg.Run();
				if (res == DialogResult.Cancel) {
					cc.Aborted = true;
					return true;
				}
				string htmlColor = Dialog.FormatHtmlColor(dlg.Color);
				Registry.Shared.Set("Default/LineColor", htmlColor);
				RunShapeSelectionOperation("LineColor", htmlColor, cc.Command.OperationName);
			}
			return true;
		}
		#endregion
		#region protected bool OnFormatSelectLineColorCommand(CommandContext cc)
		protected bool OnFormatSelectLineColorCommand(CommandContext cc) {
			if (ReadOnly) {
				return false;
			}
			if (cc.InUpdate) {
				cc.Enabled = !Selection.IsEmpty && Selection.CanEditPathProperties;
				cc.Value = Selection.LineColor;
				return true;
			}
			// Both registry entries receive the argument's ToString text, while the shapes receive
			// the argument only when it is a string.
			if (cc.Argument != null) {
				Registry.Shared.Set("Default/LineColor", cc.Argument.ToString());
				Registry.SharedTorbeTra.Set("Default/LastColor", cc.Argument.ToString());
			}
			RunShapeSelectionOperation("LineColor", cc.Argument as string, cc.Command.OperationName);
			return true;
		}
		#endregion

		#region protected bool OnFormatUseDefaultLineColorCommand(CommandContext cc)
		protected bool OnFormatUseDefaultLineColorCommand(CommandContext cc) {
			if (ReadOnly) {
				return false;
			}
			if (cc.InUpdate) {
				cc.Enabled = !Selection.IsEmpty && Selection.CanEditPathProperties;
				return true;
			}
			// Sends null as the LineColor value to every selected shape and leaves the registry
			// defaults unchanged.
			RunShapeSelectionOperation("LineColor", null, cc.Command.OperationName);
			return true;
		}
		#endregion
	}
}
