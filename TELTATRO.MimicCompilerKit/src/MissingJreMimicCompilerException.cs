/*
 * MimicCompilerException subtype that callers can catch separately; each constructor forwards its
 * arguments unchanged to the base.
 */
using TELTATRO.CoreKit;

namespace TELTATRO.MimicCompilerKit
{
	public class MissingJreMimicCompilerException : MimicCompilerException
	{
		public MissingJreMimicCompilerException(LogEntry logEntry) : base(logEntry) { }

		public MissingJreMimicCompilerException(string msg) : base(msg) { }

		public MissingJreMimicCompilerException(string subsystem, string msg) : base(subsystem, msg) { }
	}
}
