/*
 * Exception for when mxmlc.exe is missing from the bundled Flex SDK resources; FlexWrapper's
 * start-info builder throws it before starting any process.
 */
using System;
using System.Runtime.Serialization;

namespace TELTATRO.FlexSdkKit
{
    public class MxmlcNotFoundException : Exception
    {
        public MxmlcNotFoundException()
        {
        }

        public MxmlcNotFoundException(string message)
            : base(message)
        {
        }

        public MxmlcNotFoundException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        public MxmlcNotFoundException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
