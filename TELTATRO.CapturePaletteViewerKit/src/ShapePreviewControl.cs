/*
 * Panel that draws a small ShapeCollection, usually one main shape plus optional helper
 * rectangles. The main shape is built from a type name or from XML text through a reusable Shape
 * node factory, then initialised and added to the collection. Prepended shapes and preview targets
 * are made as new elements in the factory's document. Painting shifts the graphics by the display
 * rectangle origin, may scale for an image shape's output factor or for print DPI, and lets the
 * collection draw; layout sizes the scroll area around the main shape.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using TELTATRO.CoreKit;
using TELTATRO.MoviePlayerKit;
using TELTATRO.XmlKit;
using System.Xml;

namespace TELTATRO.CapturePaletteViewerKit
{
    public class ShapePreviewControl : Panel
    {
        /// <summary>
        /// One reusable Shape element that SetShapeType and SetShape rewrite; its owner document
        /// also creates the elements made by PrependShape and the preview target methods.
        /// </summary>
        XmlNodeCreator mNodeFactory = new XmlNodeCreator("Shape");
        #region Fields

        Shape mShape;
        /// <summary>
        /// Helper rectangles made once each by SetPreviewTargets; later calls keep the existing
        /// ones and ignore new names.
        /// </summary>
        Shape mTailTarget, mHeadTarget;
        /// <summary>
        /// Second pair of helper rectangles, made once each by SetPreviewTargets2 with lighter
        /// colours and other anchors.
        /// </summary>
        Shape mTailTarget2, mHeadTarget2;

        ShapeCollection mShapes;
        bool mSimulatePrint;
        #endregion



        #region Constructor and Destructor

        public ShapePreviewControl()
        {
            DoubleBuffered = true;
            BorderStyle = BorderStyle.FixedSingle;

            ResizeRedraw = true;

            mShapes = new ShapeCollection(this);
            // Starts with the panel's bounds; OnLayout updates them on every layout pass.
            mShapes.ContainerRectangle = Bounds;
        }
        #endregion

        #region Properties

        public Shape  Shape
        {
	        get { return mShape; }
        }

        public ShapeCollection  Shapes
        {
	        get { return mShapes; }
        }

        public bool  SimulatePrint
        {
	        get { return mSimulatePrint; }
	        set { mSimulatePrint = value; }
        }

        #endregion

        #region Methods

        protected override void  Dispose(bool disposing)
        {
            if (disposing)
            {
                if (mShapes != null)
                    mShapes.Dispose();
            }
            base.Dispose(disposing);
        }

        public void SetShapeType(string type)
        {
            // The old collection is disposed and a fresh one built, so shapes added earlier,
            // helper rectangles included, are no longer drawn.
            if (mShapes != null)
                mShapes.Dispose();
            mShapes = new ShapeCollection(this);

            mShape = null;
            // A null type leaves the preview without a main shape.
            if (type != null)
            {
                mNodeFactory.SetAttribute("Type", type);
                mShape = Shape.CreateShape(mNodeFactory.Node);
                mShape.Init();

                mShapes.Add(mShape);
            }
        }

        public Shape PrependShape(string type)
        {
            XmlNode node = mNodeFactory.Node.OwnerDocument.CreateElement("Shape");
            node.SetAttribute("Type", type);
            Shape shape = Shape.CreateShape(node);
            shape.Init();
            // Unlike SetShapeType, this also sets the shape's initial properties, and the shape
            // goes through the collection's Prepend rather than Add.
            shape.SetInitialProperties();

            mShapes.Prepend(shape);
            return shape;
        }

        public void SetPreviewTargets(string tail, string head)
        {
            // Each target is created only on the first call; its name, size and colours come from
            // the attributes set below.
            if (mHeadTarget == null)
            {
                XmlNode node = mNodeFactory.Node.OwnerDocument.CreateElement("Shape");
                node.SetAttribute("Name", head);
                node.SetAttribute("Anchors", "Right,Bottom");
                node.SetAttribute("Type", "Rectangle");
                node.SetAttribute("X", "5");
                node.SetAttribute("Y", "5");
                node.SetAttribute("Bottom", "5");
                node.SetAttribute("Right", "5");
                node.SetAttribute("Width", "20");
                node.SetAttribute("Height", "20");
                node.SetAttribute("BackgroundColor", "Gray");
                node.SetAttribute("LineColor", "Black");
                node.SetAttribute("LineWidth", "1");
                mHeadTarget = Shape.CreateShape(node);

                mShapes.Add(mHeadTarget);
            }
            if (mTailTarget == null)
            {
                XmlNode node = mNodeFactory.Node.OwnerDocument.CreateElement("Shape");
                node.SetAttribute("Name", tail);
                node.SetAttribute("Type", "Rectangle");
                node.SetAttribute("X", "5");
                node.SetAttribute("Y", "5");
                node.SetAttribute("Width", "20");
                node.SetAttribute("Height", "20");
                node.SetAttribute("BackgroundColor", "Gray");
                node.SetAttribute("LineColor", "Black");
                node.SetAttribute("LineWidth", "1");
                mTailTarget = Shape.CreateShape(node);

                mShapes.Add(mTailTarget);
            }
        }

        public void SetPreviewTargets2(string tail, string head)
        {
            if (mHeadTarget2 == null)
            {
                XmlNode node = mNodeFactory.Node.OwnerDocument.CreateElement("Shape");
                node.SetAttribute("Name", head);
                node.SetAttribute("Anchors", "Top, Right");
                node.SetAttribute("Type", "Rectangle");
                node.SetAttribute("X", "5");
                node.SetAttribute("Y", "5");
                node.SetAttribute("Bottom", "5");
                node.SetAttribute("Right", "5");
                node.SetAttribute("Width", "20");
                node.SetAttribute("Height", "20");
                node.SetAttribute("BackgroundColor", "Lightgray");
                node.SetAttribute("LineColor", "Gray");
                node.SetAttribute("LineWidth", "1");
                mHeadTarget2 = Shape.CreateShape(node);

                mShapes.Add(mHeadTarget2);
            }
            if (mTailTarget2 == null)
            {
                XmlNode node = mNodeFactory.Node.OwnerDocument.CreateElement("Shape");
                node.SetAttribute("Name", tail);
                node.SetAttribute("Anchors", "Bottom,Left");
                node.SetAttribute("Type", "Rectangle");
                node.SetAttribute("X", "5");
                node.SetAttribute("Y", "5");
                node.SetAttribute("Right", "5");
                node.SetAttribute("Bottom", "5");
                node.SetAttribute("Width", "20");
                node.SetAttribute("Height", "20");
                node.SetAttribute("BackgroundColor", "Lightgray");
                node.SetAttribute("LineColor", "Gray");
                node.SetAttribute("LineWidth", "1");
                mTailTarget2 = Shape.CreateShape(node);

                mShapes.Add(mTailTarget2);
            }
        }

        public void SetShape(string xml)
        {
            // A new collection is made on every call, so helper shapes added earlier are not part
            // of the new preview.
            mShapes = new ShapeCollection(this);
            mShape = null;
            if (xml != null)
            {
                mNodeFactory.OuterXml = xml;
                mShape = Shape.CreateShape(mNodeFactory.Node);
                mShape.Init();
                mShape.Normalize(20, 20);

                mShapes.Add(mShape);
            }
        }

        public Point PointToShape(Point p)
        {
            // Subtracts the display rectangle origin, which undoes the shift OnPaint applies but
            // not its scaling. Example: with the origin at -30,-10 after scrolling, point 50,40
            // maps to 80,50.
            p.X = p.X - this.DisplayRectangle.X;
            p.Y = p.Y - this.DisplayRectangle.Y;
            return p;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            Graphics gfx = e.Graphics;

            // Shifting by the display rectangle origin makes the drawing follow the scroll
            // position.
            gfx.TranslateTransform(DisplayRectangle.X, DisplayRectangle.Y);
            if (mShape != null)
            {
                ImageShape imageShape = mShape as ImageShape;
                if (imageShape != null)
                {
                    // An image shape without OutputScaleFactor defaults to 1 here and is drawn
                    // unscaled. Example: a factor of 0.5 on a 200 by 100 image gives 100 by 50,
                    // both positive, so the drawing is halved; a factor so small that either size
                    // rounds down to zero leaves the scale unchanged.
                    float sf = Value.GetFloatValue(((Shape)imageShape).LookupAttribute("OutputScaleFactor"), 1);
                    if (sf > 0 && sf != 1)
                    {
                        int width = (int)(imageShape.Image.Width * sf);
                        int height = (int)(imageShape.Image.Height * sf);
                        if (width > 0 && height > 0)
                        {
                            gfx.ScaleTransform(sf, sf);
                        }
                    }
                }

                if (SimulatePrint)
                {
                    // With SimulatePrint the shape's DPI is mapped to screen pixels: a 300 DPI
                    // shape on a 96 DPI screen is scaled by 96/300, or 0.32; a missing or zero DPI
                    // skips this.
                    float dpi = mShape.LookupAttributeInt("DPI", 0);
                    if (dpi > 0)
                        gfx.ScaleTransform(gfx.DpiX/dpi, gfx.DpiY/dpi);
                }
            }

            ShapePaintEventArgs args = new ShapePaintEventArgs(e, this);
            args.Selection = null;
            args.HotShape = null;
            args.HotKnobbie = null;
            mShapes.Draw(args);
        }

        protected override void OnLayout(LayoutEventArgs e)
        {
            if (mShape != null)
            {
                Rectangle rcShape = mShape.GetInvalidateRect();
                // The scroll area is the shape's invalidate rectangle plus 16 pixels each way; a
                // 100 by 40 rectangle gives a minimum of 116 by 56.
                AutoScrollMinSize = new Size(rcShape.Width + 16, rcShape.Height + 16);
            }
            if (mShapes != null)
            {
                mShapes.ContainerRectangle = Bounds;
            }

            base.OnLayout(e);
        }
        #endregion
    }
}
