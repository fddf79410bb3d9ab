/*
 * A COM-visible object that script in a hosted page can call: init raises Initialized for C#
 * listeners, and isGenerator always answers true.
 */
using System;
using System.Windows.Forms;
using System.Security.Permissions;
using System.Runtime.InteropServices;

namespace TELTATRO.MimicCompilerKit
{
    [ComVisible (true)]
    public class WebBrowserScript
    {
        #region Event Initialized
        public event EventHandler Initialized;

        public void init ()
        {
            // With no subscribers the call does nothing.
            if (Initialized != null)
            {
                Initialized (this, new EventArgs ());
            }
        }
        #endregion Event Initialized

        public bool isGenerator ()
        {
            return true;
        }
    }
}
