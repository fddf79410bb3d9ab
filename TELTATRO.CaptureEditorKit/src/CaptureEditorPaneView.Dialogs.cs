/*
 * Builds and runs the File Properties dialog for the capture's background image, supplies the
 * condition-tag dialog page, and implements the align-and-match-size commands plus the find,
 * replace and palette entry points of the pane view. Each command handler follows one two-pass
 * pattern: in the CommandContext update pass it only sets Enabled and returns true, and otherwise
 * it performs the command. The alignment commands all measure against SelectedShape. They write X,
 * Y, Width or Height style properties onto every other selected shape inside a single started
 * Operation that is run at the end. The properties dialog works on a selection holding only the
 * background shape, which it also stores in the dialog fields before running.
 */
using System.Drawing;
using System.Windows.Forms;

using TELTATRO.CoreKit;
using TELTATRO.MoviePlayerKit;
using TELTATRO.CaptureEditorKit;
using TELTATRO.XmlKit;
using TELTATRO.AppKit;
using TELTATRO.CommonDialogsKit;
using TELTATRO.CaptureEditorApi;
using TELTATRO.XmlFormatKit;
using TELTATRO.CommonInterfacesKit;

namespace TELTATRO.CaptureEditorKit
{
    public partial class CaptureEditorPaneView
    {
        /// <summary>
        /// The update pass always enables the command; the execute pass assembles the dialog's
        /// pages, runs it and always reports the command handled.
        /// </summary>
        protected virtual bool OnFilePropertiesCommand(CommandContext cc) // virtual
        {
            if (cc.InUpdate)
            {
                cc.Enabled = true;
                return true;
            }
            // A fresh selection holding only the background shape, so the dialog edits the whole
            // image rather than whatever shapes the user has selected.
            mImageSelection = new Selection();
            mImageSelection.Add(BackgroundShape);

            PropertiesDialog d = new PropertiesDialog();
            d.InitLocalizedStrings();
            d.Text = "File Properties";
            d.HelpSystemCSHID = "File_Properties_Dialog";
            // The property bag reads from mImageSelection, so the background shape must be added
            // to it before this line.
            d.PropertyBag = new LazyPropertyBag(mImageSelection);

            d.AddPage(new BasicFilePropertyDialogPage());

            // The branded build gets a drawing-size page in place of the image page and has no
            // shadow page; both branches add drawing and edge-effect pages.
            if (Branding.Name == Brand.FlareTool)
            {
                d.AddPage(new DrawingSizeDialogPage());

                d.AddPage(new DrawingDialogPage());
                d.AddPage(new EdgeEffectsDialogPage());
            }
            else
            {
                ImageDialogPage idp = new ImageDialogPage();
                idp.SourceImage = Image;

                d.AddPage(idp);
                d.AddPage(new DrawingDialogPage());
                d.AddPage(new EdgeEffectsDialogPage());
                d.AddPage(new ShadowDialogPage(true));
            }

            // The image format page is seeded with the background's scale factor and with the
            // editor's current URL when an editor is attached. It gets the crop rectangle only
            // when cropping is enabled on the background style.
            ImageFormatDialogPage f = new ImageFormatDialogPage(false);
            SetSourceImage(f);
            f.SourceScale = BackgroundShape.Style.ImageScaleFactor;
            if (this.CaptureEditor != null)
            {
                f.SourceUrl = this.CaptureEditor.CurrentUrl;
            }
            if (BackgroundShape.Style.ImageScaleCropEnabled)
            {
                f.Crop = BackgroundShape.Style.ImageScaleCropRectangle;
            }
            d.AddPage(f);

            if (this.SupportsConnectors)
            {
                ConnectionsDialogPage cdp = new ConnectionsDialogPage();
                d.AddPage(cdp);
            }

            // u is non-null only when CaptureEditor is non-null, which is why the block below can
            // read this.CaptureEditor.CurrentUrl without its own check. The second format page is
            // added only when the returned project file exists.
            IUrl u = (this.CaptureEditor != null) ? VariableFormatter.GetTorbeTraProject(CaptureEditor.CurrentUrl) : null;
            if (u != null && u.DoesFileExist())
            {
                ImageFormatDialogPage f2 = new ImageFormatDialogPage(true);
                f2.InitLocalizedStrings();
                f2.Text = "Flare Print Format";
                SetSourceImage(f2);
                f2.SourceScale = BackgroundShape.Style.ImageScaleFactor;
                f2.SourceUrl = this.CaptureEditor.CurrentUrl;

                if (BackgroundShape.Style.ImageScaleCropEnabled)
                {
                    f2.Crop = BackgroundShape.Style.ImageScaleCropRectangle;
                }                

                d.AddPage(f2);
            }

            CopyToProfileDialogPage pd = new CopyToProfileDialogPage();
            d.AddPage(pd);

            CommonXmlLanguageDialogPage cdp3 = new CommonXmlLanguageDialogPage();
            d.AddPage(cdp3);

            VariablesDialogPage v = new VariablesDialogPage();
            d.AddPage(v);

            ConditionsDialogPage c = new ConditionsDialogPage();
            d.AddPage(c);

            XmlConditionsKit.ConditionalExpressionDialogPage cdp2 = new XmlConditionsKit.ConditionalExpressionDialogPage(ConditionTagSetFile.Name);
            // Each linked project's condition tag set file is offered alongside the file named by
            // ConditionTagSetFile.Name.
            foreach (XmlKit.ConditionTagSetFile file in LinkedProjectConditionTagSetFiles)
            {
                cdp2.ForeignFiles.Add(file);
            }
            d.AddPage(cdp2);

            ProjectDialogPage p = new ProjectDialogPage();
            d.AddPage(p);

            // The using block disposes the dialog once Run returns.
            using (d)
            {
                // Both dialog fields point at the same background-only selection while Run is in
                // progress.
                mDialogSelection = mImageSelection;
                mDialogPropertyHolder = mImageSelection;

                d.Run(this);
            }

            return true;
        }

        /// <summary>
        /// Returns a condition-tag page whose foreign files list this view's own tag set file
        /// first, followed by each linked project's file; the help context id is cleared.
        /// </summary>
        protected virtual SelectConditionTagsDialogPage GetSelectConditionTagsDialogPage() // virtual
        {
            SelectConditionTagsDialogPage p = new SelectConditionTagsDialogPage();
            p.HelpSystemCSHID = null;
            p.ForeignFiles.Add(ConditionTagSetFile);
            foreach (XmlKit.ConditionTagSetFile file in LinkedProjectConditionTagSetFiles)
            {
                p.ForeignFiles.Add(file);
            }
            return p;
        }
        #region align text edit/ shape

        /// <summary>
        /// Copies the reference shape's X onto the others. The enable rule needs more than one
        /// selected shape, because SelectedShape serves as the reference and at least one other
        /// shape must receive its value.
        /// </summary>
        protected bool OnEditRectangleSameLeftCommand(CommandContext cc)
        {
            if (cc.InUpdate)
            {
                cc.Enabled =
                    (mMode == MouseMode.Standard) &&
                    Selection.CanSetAppearance &&
                    Selection.CanChangeRectangle &&
                    Selection.Count > 1;

                return true;
            }

            // OperationName comes from the command, so the operation is named after the command
            // that ran it.
            RunMakeSameOperation("X", null, cc.Command.OperationName);

            return true;
        }

        protected bool OnEditRectangleSameTopCommand(CommandContext cc)
        {
            if (cc.InUpdate)
            {
                cc.Enabled =
                    (mMode == MouseMode.Standard) &&
                    Selection.CanSetAppearance &&
                    Selection.CanChangeRectangle &&
                    Selection.Count > 1;
                return true;
            }

            RunMakeSameOperation("Y", null, cc.Command.OperationName);
            
            return true;
        }

        protected bool OnEditRectangleSameWidthCommand(CommandContext cc)
        {
            if (cc.InUpdate)
            {
                cc.Enabled =
                    (mMode == MouseMode.Standard) &&
                    Selection.CanSetAppearance &&
                    Selection.CanChangeRectangle &&
                    Selection.Count > 1;
                return true;
            }

            RunMakeSameOperation("Width", null, cc.Command.OperationName);

            return true;
        }

        protected bool OnEditRectangleSameHeightCommand(CommandContext cc)
        {
            if (cc.InUpdate)
            {
                cc.Enabled =
                    (mMode == MouseMode.Standard) &&
                    Selection.CanSetAppearance &&
                    Selection.CanChangeRectangle &&
                    Selection.Count > 1;
                return true;
            }

            RunMakeSameOperation("Height", null, cc.Command.OperationName);

            return true;
        }

        protected bool OnEditRectangleSameSizeCommand(CommandContext cc)
        {
            if (cc.InUpdate)
            {
                cc.Enabled =
                    (mMode == MouseMode.Standard) &&
                    Selection.CanSetAppearance &&
                    Selection.CanChangeRectangle &&
                    Selection.Count > 1;
                return true;
            }

            // Same-size copies both Width and Height in one pass by passing a second property
            // name.
            RunMakeSameOperation("Width", "Height", cc.Command.OperationName);

            return true;
        }

        /// <summary>
        /// Copies one or two style properties from SelectedShape to every other shape in Selection.
        /// The values are read once, as strings, before the loop; a property the reference shape
        /// lacks reads as "0" and is written as such. SelectedShape is dereferenced
        /// unconditionally, so it must be set when this runs.
        /// </summary>
        protected void RunMakeSameOperation(string prop, string prop2, string pretty)
        {
            string v = SelectedShape.GetStyleProperty(prop, "0");
            string v2 = null;
            if (prop2 != null)
            {
                v2 = SelectedShape.GetStyleProperty(prop2, "0");
            }

            // The per-shape calls pass null for their name, so pretty given here is the only name.
            // op.Run at the end executes what was issued between this call and it.
            Operation op = StartOperation(pretty);
            foreach (Shape s in Selection)
            {
                // The reference shape is skipped, and so is any shape whose defining rectangle is
                // empty, so shapes without a box are left untouched.
                if (s != SelectedShape)
                {
                    if (!s.DefiningRectangle.IsEmpty)
                    {
                        RunSetShapePropertyOperation(s, prop, v, null);
                        if (prop2 != null)
                        {
                            RunSetShapePropertyOperation(s, prop2, v2, null);
                        }
                    }
                }
            }

            op.Run();
        }

        protected bool OnEditRectangleSameRightCommand(CommandContext cc)
        {
            if (cc.InUpdate)
            {
                cc.Enabled =
                    (mMode == MouseMode.Standard) &&
                    Selection.CanSetAppearance &&
                    Selection.CanChangeRectangle &&
                    Selection.Count > 1;
                return true;
            }

            // Aligns right edges: each other shape gets X = truncated reference Right minus its
            // own width. Example: a reference at X 10.5 and 100 wide has Right 110.5, truncated to
            // 110; a shape 40 wide gets X "70".
            RectangleF prim = SelectedShape.DefiningRectangle;

            Operation op = StartOperation(cc.Command.OperationName);
            foreach (Shape s in Selection)
            {
                if (s != SelectedShape)
                {
                    if (!s.DefiningRectangle.IsEmpty)
                    {
                        string v = ((int)prim.Right - s.DefiningRectangle.Width).ToString();
                        RunSetShapePropertyOperation(s, "X", v, null);
                    }
                }
            }

            op.Run();

            return true;
        }

        protected bool OnEditRectangleSameBottomCommand(CommandContext cc)
        {
            if (cc.InUpdate)
            {
                cc.Enabled =
                    (mMode == MouseMode.Standard) &&
                    Selection.CanSetAppearance &&
                    Selection.CanChangeRectangle &&
                    Selection.Count > 1;
                return true;
            }

            RectangleF prim = SelectedShape.DefiningRectangle;

            Operation op = StartOperation(cc.Command.OperationName);
            foreach (Shape s in Selection)
            {
                if (s != SelectedShape)
                {
                    if (!s.DefiningRectangle.IsEmpty)
                    {
                        // Mirrors same-right on the vertical axis: Y = truncated reference Bottom
                        // minus the shape's height.
                        string v = ((int)prim.Bottom - s.DefiningRectangle.Height).ToString();
                        RunSetShapePropertyOperation(s, "Y", v, null);
                    }
                }
            }

            op.Run();

            return true;
        }

        protected bool OnEditRectangleSameHorizontalCenterCommand(CommandContext cc)
        {
            if (cc.InUpdate)
            {
                cc.Enabled =
                    (mMode == MouseMode.Standard) &&
                    Selection.CanSetAppearance &&
                    Selection.CanChangeRectangle &&
                    Selection.Count > 1;
                return true;
            }

            RectangleF prim = SelectedShape.DefiningRectangle;

            Operation op = StartOperation(cc.Command.OperationName);
            foreach (Shape s in Selection)
            {
                if (s != SelectedShape)
                {
                    if (!s.DefiningRectangle.IsEmpty)
                    {
                        // Only prim.Left is truncated here, so the result can be fractional.
                        // Example: Left 10.7, Width 101 and a shape width of 40 give 10 + 50.5 -
                        // 20 = 40.5, written with the current culture's decimal separator.
                        string v = ((int)prim.Left + prim.Width / 2F - s.DefiningRectangle.Width / 2F).ToString();
                        RunSetShapePropertyOperation(s, "X", v, null);
                    }
                }
            }

            op.Run();

            return true;
        }

        protected bool OnEditRectangleSameVerticalCenterCommand(CommandContext cc)
        {
            if (cc.InUpdate)
            {
                cc.Enabled =
                    (mMode == MouseMode.Standard) &&
                    Selection.CanSetAppearance &&
                    Selection.CanChangeRectangle &&
                    Selection.Count > 1;
                return true;
            }

            RectangleF prim = SelectedShape.DefiningRectangle;

            Operation op = StartOperation(cc.Command.OperationName);
            foreach (Shape s in Selection)
            {
                if (s != SelectedShape)
                {
                    if (!s.DefiningRectangle.IsEmpty)
                    {
                        // The vertical centre uses the same formula with Top and Height, again
                        // truncating only prim.Top.
                        string v = ((int)prim.Top + prim.Height / 2F - s.DefiningRectangle.Height / 2F).ToString();
                        RunSetShapePropertyOperation(s, "Y", v, null);
                    }
                }
            }

            op.Run();

            return true;
        }
        #endregion

        #region find / spell check

        /// <summary>
        /// Replace is offered only when the view is not read-only.
        /// </summary>
        public bool SupportsReplace
        {
            get { return !ReadOnly; }
        }

        public IFindAndReplaceable NextFindAndReplaceable
        {
            get;
            set;
        }

        public FindSelection GetCurrentFindSelection()
        {
            return null;
        }

        public void SetStartFindSelection()
        {
        }

        public FindSelection Find(FindAndReplaceContext fc)
        {
            return null;
        }

        public void Replace(FindAndReplaceContext fc)
        {
        }

        public bool OpenForFullTextSearch()
        {
            return false;
        }

        public int ReplaceAll(FindAndReplaceContext fc)
        {
            return 0;
        }

        #endregion

        /// <summary>
        /// Inserts palette XML at the fixed point 20,20 under the operation name "Add From
        /// Palette"; the view takes focus first.
        /// </summary>
        public void AddFromPalette(string xml)
        {
            string pretty = "Add From Palette";
            base.Focus();
            PasteAt(xml, new Point(20, 20), pretty, true);
        }
    }
}
