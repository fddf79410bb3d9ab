using System;
using System.Runtime.InteropServices;

namespace Dalretro.Audio
{
    internal partial class WinApi
    {
        #region struct
        /// <summary>
        /// Receives the wave header pointer taken from the message LParam.
        /// </summary>
        public delegate void HeaderEventHandler(object sender, IntPtr headerPtr);
        #endregion
        #region Constants
        //Windows Declaration constant
        public const int MM_WIM_OPEN = 0x3BE;          //message Windows API
        public const int MM_WIM_CLOSE = 0x3BF;          //message Windows API
        public const int MM_WIM_DATA = 0x3C0;          //message Windows API

        public const int MAXERRORLENGTH                             = 256;   // max error text length (including NULL)
        #endregion
        #region DLL import
        /// <summary>
        /// cchErrorText is the buffer capacity in characters; the StringBuilder must have at least
        /// that capacity.
        /// </summary>
        [DllImport("winmm.dll", SetLastError = true)]
        public static extern int waveOutGetErrorText(int errvalue, System.Text.StringBuilder lpErrorText, int cchErrorText);
        #endregion
    }
}
