/*
 * Exception for when the Flex SDK's frameworks folder is missing from the bundled resources;
 * FlexWrapper's start-info builder throws it before any compile runs. The constructors just pass
 * their arguments to Exception.
 */
using System;
using System.Runtime.Serialization;

namespace TELTATRO.FlexSdkKit
{
    public class FlexFrameworkNotFoundException : Exception
    {
        public FlexFrameworkNotFoundException()
        {
        }

        public FlexFrameworkNotFoundException(string message)
            : base(message)
        {
        }

        public FlexFrameworkNotFoundException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        public FlexFrameworkNotFoundException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
