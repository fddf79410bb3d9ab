/*
 * An exception that carries a LogEntry; the string constructors build the entry, with "Mimic
 * Compiler" as the subsystem unless one is given.
 */
using TELTATRO.CoreKit;

namespace TELTATRO.MimicCompilerKit
{
    public class MimicCompilerException: LogEntryException
    {
        public MimicCompilerException (LogEntry e)
            : base (e)
        {
        }

        public MimicCompilerException (string msg)
            : base (new LogEntry ("Mimic Compiler", msg))
        {
        }

        public MimicCompilerException (string subsystem, string msg)
            : base (new LogEntry (subsystem, msg))
        {
        }
    }
}
