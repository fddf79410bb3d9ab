using System;

namespace Dalretro.Audio
{
    [Serializable()]
    public class WaveOutException : AudioException
    {
        private int _errorCode;
        /// <summary>
        /// Represents a wave out exception.
        /// </summary>
        /// <param name="errorCode">The wave error code.</param>
        public WaveOutException(int errorCode)
        {
            _errorCode = errorCode;
        }
        /// <summary>
        /// Gets the wave error code.
        /// </summary>
        public int ErrorCode
        {
            get { return _errorCode; }
        }
        /// <summary>
        /// Gets the message that describes the error.
        /// </summary>
        public override string Message
        {
            get 
            {
                // The buffer holds MAXERRORLENGTH characters, the limit including the terminating
                // null, so any error text fits.
                int textLenght = WinApi.MAXERRORLENGTH;
                System.Text.StringBuilder textError = new System.Text.StringBuilder(textLenght);
                // The text is looked up on every read of Message, not stored at construction.
                WinApi.waveOutGetErrorText(_errorCode, textError, textLenght);
                return  textError.ToString(); 
            }
        }
    }
}
