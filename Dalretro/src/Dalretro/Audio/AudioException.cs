using System;

namespace Dalretro.Audio
{
    [Serializable()]
    public class AudioException : Exception
    {
        /// <summary>
        /// Message is overridden to return this field, so the text passed here is what callers see,
        /// not the base Exception message.
        /// </summary>
        private string  _message    = "";
        /// <summary>
        /// Represents an audio exception.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        public AudioException(string message)
        {
            _message                = message;
        }
        public AudioException()
        : this("")
        { }
        /// <summary>
        /// Gets the message that describes the error.
        /// </summary>
        public override string Message
        {
            get { return _message; }
        }
    }
}
