using TELTATRO.SoundKit;
using TELTATRO.AppKit;
using TELTATRO.CoreKit;

namespace TELTATRO.SoundEditorKit
{
    public class SoundEditorChange : Change
    {
        #region Constructors

        public SoundEditorChange()
        {
        }

        /// <summary>
        /// The selection is kept as a copy, which later mouse edits of the view's selection leave
        /// alone; subclasses may change it.
        /// </summary>
        public SoundEditorChange(Selection sel)
        {
            mSelection = sel.Clone();
        }

        #endregion Constructors

        #region Fields

        protected Selection mSelection;

        #endregion Fields

        #region Properties
        public SoundView SoundView
        {
            get
            {
                // The view is taken from the operation's originator and is null when the
                // originator is not a SoundView.
                return Operation.Originator as SoundView;
            }
        }

        #endregion Properties
    }
}
