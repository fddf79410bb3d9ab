/*
 * Edits a shape's in, out and running animation attributes. OnDialogInit fills each list with
 * default, as-is, none and effect entries. LoadFromPropertyBag selects the entry matching each
 * stored function call, and SaveToPropertyBag writes the choices back unless a list holds the
 * as-is value. Properties buttons open an effects dialog, turn its merged bags into a
 * function-call string, store it on the matching item and refresh the preview. The preview is a
 * one-frame movie built from the root dialog's primary shape XML with the current choices applied.
 * Play animates it, Stop shows it without animation attributes, and Replay refreshes only while
 * playing.
 */
using System;
using System.Windows.Forms;
using System.Xml;
using TELTATRO.AppKit;
using TELTATRO.CoreKit;
using TELTATRO.XmlKit;
using TELTATRO.MoviePlayerKit;

namespace TELTATRO.MimicMovieEditorKit
{
  public partial class ShapeAnimationsDialogPage : Dialog
  {
    private bool DisableRevealEffect
    {
      get { return mDisableRevealEffect; }
    }

    /// <summary>
    /// With the default constructor, the Reveal and Shake entries are offered.
    /// </summary>
    public ShapeAnimationsDialogPage()
      : this(false)
    {
    }
   
    public ShapeAnimationsDialogPage(bool disableRevealEffect)
    {
      this.mDisableRevealEffect = disableRevealEffect;
      // The flag is assigned before InitializeComponent, and OnDialogInit reads it later.
      InitializeComponent();
    }

    protected override void OnDialogInit(EventArgs e)
    {
      base.OnDialogInit(e);

      // The preview starts static, so Replay does nothing until Play is pressed.
      mPreview.EnableAnimations = false;

      ClearList(mInEffect);
      AddDefaultList(mInEffect);
      AddAsIsList(mInEffect);
      AddList(mInEffect, "none", "(no effect)");
      AddList(mInEffect, "Fade()", "Fade");
      // When disabled, Reveal is dropped here and from the out list, and Shake is dropped from the
      // animation list.
      if (!DisableRevealEffect)
      {
        AddList(mInEffect, "Reveal()", "Reveal");
      }

      ClearList(mOutEffect);
      AddDefaultList(mOutEffect);
      AddAsIsList(mOutEffect);
      AddList(mOutEffect, "none", "(no effect)");
      AddList(mOutEffect, "Fade()", "Fade");
      if (!DisableRevealEffect)
      {
        AddList(mOutEffect, "Reveal()", "Reveal");
      }

      ClearList(mEffect);
      AddDefaultList(mEffect);
      AddAsIsList(mEffect);
      AddList(mEffect, "none", "(no effect)");
      AddList(mEffect, "Move()", "Move");
      if (!DisableRevealEffect)
      {
        AddList(mEffect, "Shake()", "Shake");
      }
    }

    protected override void OnDialogVisible(EventArgs e)
    {
      base.OnDialogVisible(e);
    }

    protected override void OnAcceptInput(EventArgs e)
    {
      base.OnAcceptInput(e);
    }

    protected override void OnValidateInput(System.ComponentModel.CancelEventArgs e)
    {
      base.OnValidateInput(e);
    }

    protected override bool OnControlClicked(Control c)
    {
      if (c == mInProperties)
      {
        using (InOutAnimationEffectsDialog dialog = new InOutAnimationEffectsDialog())
        {
          // The selected call string is parsed by Animation.Create. Its Name becomes the function
          // shown in the dialog, and LazyPropertyBag seeds the dialog's values.
          string function = this.GetControlString(mInEffect);
          Animation anim = Animation.Create(function);

          dialog.PropertyBag = new LazyPropertyBag(anim);
          dialog.Function = anim.Name;
          dialog.PropertyPath = new PropertyPath("attribute/InAnimation");
          dialog.PreviewMovie = this.GetPreviewMovie();
          DialogResult result = dialog.Run(this);
          if (result == DialogResult.OK)
          {
            // The original and edited properties are merged and rendered as a call on the
            // animation name. The result is then stored on the list item and applied as an
            // operation.
            PropertyBag bag = new PropertyBag();
            bag.Include(dialog.PropertyBag);
            bag.Include(dialog.NewPropertyBag);
            string id = bag.ToStringDictionary().ToFunctionCall(anim.Name);
            SetEffect(mInEffect, id);
            RunOperation(mInEffect);
            Replay();
          }
        }
        return true;
      }
      else if (c == mOutProperties)
      {
        using (InOutAnimationEffectsDialog dialog = new InOutAnimationEffectsDialog())
        {
          string function = this.GetControlString(mOutEffect);
          Animation anim = Animation.Create(function);

          dialog.PropertyBag = new LazyPropertyBag(anim);
          dialog.Function = anim.Name;
          dialog.PropertyPath = new PropertyPath("attribute/OutAnimation");
          dialog.PreviewMovie = this.GetPreviewMovie();
          DialogResult result = dialog.Run(this);
          if (result == DialogResult.OK)
          {
            PropertyBag bag = new PropertyBag();
            bag.Include(dialog.PropertyBag);
            bag.Include(dialog.NewPropertyBag);
            string id = bag.ToStringDictionary().ToFunctionCall(anim.Name);
            SetEffect(mOutEffect, id);
            RunOperation(mOutEffect);
            Replay();
          }
        }
        return true;
      }
      else if (c == mProperties)
      {
        using (AnimationEffectsDialog dialog = new AnimationEffectsDialog())
        {
          string function = this.GetControlString(mEffect);
          Animation anim = Animation.Create(function);

          dialog.PropertyBag = new LazyPropertyBag(anim);
          dialog.Function = anim.Name;
          dialog.PropertyPath = new PropertyPath("attribute/Animation");
          dialog.PreviewMovie = this.GetPreviewMovie();
          DialogResult result = dialog.Run(this);
          // Unlike the in and out branches, the animation list is updated only when at least one
          // property was changed, and RunOperation also receives the call string.
          if (result == DialogResult.OK && dialog.NewPropertyBag.Count > 0)
          {
            PropertyBag bag = new PropertyBag();
            bag.Include(dialog.PropertyBag);
            bag.Include(dialog.NewPropertyBag);
            string id = bag.ToStringDictionary().ToFunctionCall(anim.Name);
            SetEffect(mEffect, id);
            RunOperation(mEffect, id);
            Replay();
          }
        }
        return true;
      }
      else if (c == mPlay)
      {
        UpdatePreview();
        return true;
      }
      else if (c == mStop)
      {
        StopPreview();
        return true;
      }

      return base.OnControlClicked(c);
    }

    protected override void OnValueChanged(Control c)
    {
      base.OnValueChanged(c);
    }

    protected override void OnUpdateUI(Control c)
    {
      base.OnUpdateUI(c);

      // Property button is enabled if there is an effect and we aren't updating all the multiple values
      mInProperties.Enabled = !string.IsNullOrEmpty(this.GetControlString(mInEffect)) && this.GetControlString(mInEffect) != "none" && !MultiplePropertyValue.IsAsIsValue(this.GetControlString(mInEffect));
      mOutProperties.Enabled = !string.IsNullOrEmpty(this.GetControlString(mOutEffect)) && this.GetControlString(mOutEffect) != "none" && !MultiplePropertyValue.IsAsIsValue(this.GetControlString(mOutEffect));
      mProperties.Enabled = !string.IsNullOrEmpty(this.GetControlString(mEffect)) && this.GetControlString(mEffect) != "none" && !MultiplePropertyValue.IsAsIsValue(this.GetControlString(mEffect));

      // A null control means a general refresh, so only an actual control change replays the
      // preview.
      if (c != null) 
      {
        Replay();
      }
    }

    protected override void LoadFromPropertyBag(PropertyBag bag)
    {
      base.LoadFromPropertyBag(bag);

      // Values are read and written under "iattribute" paths, while the property dialogs above use
      // "attribute" paths.
      LoadEffect(bag, mInEffect, "iattribute/InAnimation");
      LoadEffect(bag, mOutEffect, "iattribute/OutAnimation");
      LoadEffect(bag, mEffect, "iattribute/Animation");
    }

    private void LoadEffect(PropertyBag bag, ListBox c, string path)
    {
      object val = bag[path];
      SetEffect(c, val);
    }

    /// <summary>
    /// A null value goes straight to SetControl. Otherwise the text before the first "(" names the
    /// function; for example, "Fade(...)" becomes "Fade". The first item starting with that name
    /// gets the full value and is selected, so its parameters stay on the item. If nothing matches,
    /// the selection is left unchanged.
    /// </summary>
    private void SetEffect(ListBox c, object val)
    {
      if (val == null)
      {
        SetControl(c, val);
        return;
      }

      string function = val.ToString();
      // A "(" at index 0, or no "(" at all, leaves the whole string as the name, as with "none".
      if (function.IndexOf("(") > 0)
      {
        function = function.Substring(0, function.IndexOf("("));
      }

      foreach(DialogItem item in c.Items)
      {
        if (item != null && item.StartsWith(function))
        {
          item.Value = val;
          c.SelectedItem = item;
          break;
        }
      }
    }

    public override void SaveToPropertyBag(PropertyBag bag)
    {
      base.SaveToPropertyBag(bag);

      // Lists left at the as-is value write nothing, so each shape's own value stays untouched.
      if (!MultiplePropertyValue.IsAsIsValue(this.GetControl(mInEffect)))
      {
        string val = this.GetControlString(mInEffect);
        SaveToBag(mInEffect, bag, new PropertyPath("iattribute/InAnimation"), val);
      }

      if (!MultiplePropertyValue.IsAsIsValue(this.GetControl(mOutEffect)))
      {
        string val = this.GetControlString(mOutEffect);
        SaveToBag(mOutEffect, bag, new PropertyPath("iattribute/OutAnimation"), val);
      }

      if (!MultiplePropertyValue.IsAsIsValue(this.GetControl(mEffect)))
      {
        string val = this.GetControlString(mEffect);
        SaveToBag(mEffect, bag, new PropertyPath("iattribute/Animation"), val);
      }
    }

    /// <summary>
    /// Returns a movie encapsulating the primary shape
    /// </summary>
    /// <returns></returns>
    public Movie GetPreviewMovie()
    {
      // The shape's markup comes from the root dialog's bag under prop/PrimaryShapeOuterXml, and
      // the cast assumes it is a string.
      string shapeXml = (string)this.RootDialog.PropertyBag["prop", "PrimaryShapeOuterXml"];

      Movie movie = new Movie();
      XmlNode f1 = movie.Document.CreateElement("Frame");
      // A single frame with a TimeSpan of 5000 is built, and the shape XML is placed under
      // Shapes/Shapes.
      XmlNodeWrapper.SetAttribute(f1, "TimeSpan", "5000");
      XmlNode sh = XmlNodeWrapper.AquirePath(f1, "Shapes/Shapes");
      sh.InnerXml = shapeXml;
      movie.AddFrame(f1);

      // The current bag
      PropertyBag bag = new PropertyBag();
      // The root dialog's new values are included first, then this page's current selections, so
      // the preview reflects unsaved edits.
      bag.Include(this.RootDialog.NewPropertyBag);
      this.SaveToPropertyBag(bag);

      // Set animation and send through the shape
      movie.Frames[0].Shapes[0].ReadBag(bag);

      // Reposition the thing
      movie.Frames[0].Shapes[0].Normalize(5, 5);
      // The shape is normalised to (5, 5) and reinitialised after reading the bag, so the preview
      // uses the new position and settings.
      movie.Frames[0].Shapes[0].Reinit();

      return movie;
    }

    protected void UpdatePreview()
    {
      Movie movie = this.GetPreviewMovie();

      // Convert to shape anims
      movie.Frames[0].Shapes[0].SetSourceAttribute("StartTime", "0");
      // The shape's timing is set to start at 0 and end at 0.5, and ReloadNow applies these
      // attributes before the movie is loaded into the preview.
      movie.Frames[0].Shapes[0].SetSourceAttribute("EndTime", "0.5");
      movie.Frames[0].ReloadNow();

      mPreview.EnableAnimations = true;
      mPreview.ScaleToFit = false;
      mPreview.Load(movie);
    }

    protected void StopPreview()
    {
      Movie movie = this.GetPreviewMovie();

      // Stop clears the timing and all three animation attributes, so the preview shows the shape
      // without animation.
      movie.Frames[0].Shapes[0].SetSourceAttribute("StartTime", null);
      movie.Frames[0].Shapes[0].SetSourceAttribute("EndTime", null);
      movie.Frames[0].Shapes[0].SetSourceAttribute("InAnimation", null);
      movie.Frames[0].Shapes[0].SetSourceAttribute("OutAnimation", null);
      movie.Frames[0].Shapes[0].SetSourceAttribute("Animation", null);

      movie.Frames[0].ReloadNow();

      mPreview.EnableAnimations = false;
      mPreview.ScaleToFit = false;
      mPreview.Load(movie);
    }

    protected void Replay()
    {
      // Rebuilds the preview only while it is animating, that is after Play and before Stop.
      if (mPreview.EnableAnimations)
      {
        this.UpdatePreview();
      }
    }
  }
}
