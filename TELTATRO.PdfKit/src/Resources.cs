/*
 * Declares a public Resources class whose Entries and Inventory regions are empty.
 */
using TELTATRO.CoreKit;
using TELTATRO.CssKit;

namespace TELTATRO.PdfKit
{
    public class Resources
    {
        #region Entries
        #endregion

        #region Inventory list
        #endregion
    }
}
