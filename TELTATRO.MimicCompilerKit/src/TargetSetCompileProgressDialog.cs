/*
 * Shifts the base dialog's controls up one level for target-set compiles. The base's first status
 * box and progress bar serve as the overall ones, and its second pair serves as the main ones.
 * StatusBox2 and ProgressBar2 return null, so this dialog offers no third level.
 */
namespace TELTATRO.MimicCompilerKit
{
    using System.Windows.Forms;

    public class TargetSetCompileProgressDialog : CompileProgressDialog
    {
        public override Control StatusBoxOverall
        {
            get
            {
                return base.StatusBox;
            }
        }

        public override Control StatusBox
        {
            get
            {
                return base.StatusBox2;
            }
        }

        public override Control StatusBox2
        {
            get
            {
                return null;
            }
        }

        public override ProgressBar ProgressBarOverall
        {
            get
            {
                return base.ProgressBar;
            }
        }

        public override ProgressBar ProgressBar
        {
            get
            {
                return base.ProgressBar2;
            }
        }

        public override ProgressBar ProgressBar2
        {
            get
            {
                return null;
            }
        }
    }
}
