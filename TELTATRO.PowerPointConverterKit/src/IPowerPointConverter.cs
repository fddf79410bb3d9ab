/*
 * Controller contract: set Args, call Convert, then read the resulting OutputFile.
 */
using System;
using TELTATRO.CoreKit;

namespace TELTATRO.PowerPointConverterKit
{
    public interface IPowerPointConverter : IController
    {
        PowerPointConversionArgs Args { get; set; }

        IUrl OutputFile { get; }

        void Convert();
    }
}
