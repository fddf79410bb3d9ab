using System;

namespace Dalretro.Audio
{
    /// <summary>
    /// Provides data for the FormatTag event.
    /// </summary>
    [System.ComponentModel.Description("Provides data for the FormatTag event.")]
    [CLSCompliant(true)]
    public class FormatTagEventArgs : EventArgs
    {
        private FormatTagDetails _FormatTagDetails;
        private bool _Proceed;
        /// <summary>
        /// Details are fixed here. Proceed starts at the given value and is the only member
        /// handlers can change; setting it false stops enumeration.
        /// </summary>
        public FormatTagEventArgs(FormatTagDetails formatTagDetails, bool proceed)
        {
            _FormatTagDetails = formatTagDetails;
            _Proceed          = proceed;
        }
        /// <summary>
        /// Gets format tag details.
        /// </summary>
        [System.ComponentModel.Description("Gets format tag details.")]
        public FormatTagDetails FormatTagDetails
        {
            get { return _FormatTagDetails; }
        }
        /// <summary>
        /// Sets true to continue enumeration or false to stop enumeration.
        /// </summary>
        [System.ComponentModel.Description("Sets true to continue enumeration or false to stop enumeration.")]
        public bool Proceed
        {
            get { return _Proceed; }
            set { _Proceed = value; }
        }
    }
}
