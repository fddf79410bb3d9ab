/*
 * Value editor for a shape style: a group box holding a preview of the current shape and a button
 * that opens the shape selection dialog. The value is the shape's XML text, and setting it redraws
 * the preview. A confirmed pick replaces the preview shape and raises ValueChanged. OnLayout puts
 * the button in the lower right corner of the box and gives the preview the space above it.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using TELTATRO.XmlKit;
using TELTATRO.AppKit;
using TELTATRO.CoreKit;
using TELTATRO.DataKit;
using TELTATRO.MoviePlayerKit;

namespace TELTATRO.CapturePaletteViewerKit
{
    /// <summary>
    /// Value control that shows a shape style preview and lets the user pick another style.
    /// </summary>
    public class ShapePickStyleControl : CustomControlBase, IValueControl
    {
        #region Fields

        /// <summary>
        /// Backing delegate for ValueChanged; it is invoked only from RaiseValueChangedEvent.
        /// </summary>
        event ValueEventHandler mValueChanged;

        GroupBox mBox;
        ShapePreviewControl mPreview;
        Button mPick;

        /// <summary>
        /// Copied into the selection dialog's ShapeType each time the pick button is clicked.
        /// </summary>
        string mShapeType;

        #endregion

        #region Constructor

        public ShapePickStyleControl()
        {
            SuspendLayout();

            mBox = new GroupBox();
            mBox.Dock = DockStyle.Fill;
            Controls.Add(mBox);

            mPreview = new ShapePreviewControl();
            mBox.Controls.Add(mPreview);

            mPick = new Button();
            mPick.Text = "Pick Style...";
            mPick.Click += new EventHandler(mPick_Click);
            mBox.Controls.Add(mPick);

            ResumeLayout();
        }

        #endregion

        #region Properties

        public event ValueEventHandler ValueChanged
        {
            add { mValueChanged += value; }
            remove { mValueChanged -= value; }
        }

        public string ShapeType
        {
            get { return mShapeType; }
            set { mShapeType = value; }
        }

        public Shape Shape
        {
            get { return mPreview.Shape; }
        }

        public GroupBox GroupBox
        {
            get { return mBox; }
        }

        public ShapePreviewControl Preview
        {
            get { return mPreview; }
        }

        public Button PickButton
        {
            get { return mPick; }
        }

        public object Value
        {
            get
            {
                // With no shape the value is null; otherwise it is the outer XML of the shape's
                // source element.
                if (Shape == null)
                    return null;
                return Shape.XmlSource.OuterXml;
            }
            set
            {
                Preview.SetShape(TELTATRO.CoreKit.Value.GetStringValue(value));
            }
        }

        #endregion

        #region Methods

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        void mPick_Click(object sender, System.EventArgs e)
        {
            using (SelectShapeDialog dialog = new SelectShapeDialog())
            {
                dialog.ShapeType = mShapeType;
                DialogResult res = dialog.Run(this);
                // Cancelling leaves the preview unchanged and raises no event.
                if (res == DialogResult.Cancel)
                    return;
                // Any other result copies the chosen shape's XML into the preview, or clears the
                // preview when nothing was selected, and then notifies listeners.
                if (dialog.SelectedShape != null)
                    Preview.SetShape(dialog.SelectedShape.XmlSource.OuterXml);
                else
                    Preview.SetShape(null);
                RaiseValueChangedEvent();
            }
        }

        public void SetShapeType(string type)
        {
        }

        protected override void OnLayout(LayoutEventArgs e)
        {
            // Example: a box display area at 0,16 sized 200 by 100 shrinks by 5 on each side to
            // 5,21 sized 190 by 90; a 75 by 23 button then sits at 120,88 and the preview keeps
            // 5,21 sized 190 by 67.
            Rectangle rcGroupClient = mBox.DisplayRectangle;
            rcGroupClient.Inflate(-5, -5);
            Rectangle rcPreview = rcGroupClient;
            Rectangle rcPick = rcGroupClient;

            rcPick.Width = mPick.Width;
            rcPick.Height = mPick.Height;
            rcPick.X = rcGroupClient.X + (rcGroupClient.Width - mPick.Width);
            rcPick.Y = rcGroupClient.Y + (rcGroupClient.Height - mPick.Height);

            rcPreview.Height -= rcPick.Height;

            mPreview.Bounds = rcPreview;
            mPick.Bounds = rcPick;

            base.OnLayout(e);
        }

        public void RaiseValueChangedEvent()
        {
            if (mValueChanged != null)
            {
                EventArgs e = new EventArgs();
                mValueChanged(this, e);
            }
        }

        #endregion
    }
}
