/*
 * Exception type for this converter kit, with an optional message passed to Exception.
 */
using System;

namespace TELTATRO.PowerPointConverterKit
{
    public class PowerPointConverterKitException : Exception
    {
        public PowerPointConverterKitException()
        {
        }
        public PowerPointConverterKitException(string msg) : base(msg)
        {
        }
    }
}
