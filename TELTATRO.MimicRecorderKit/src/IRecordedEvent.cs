/*
 * Common contract for recorded events, each exposing the time it was recorded.
 */
using System;

namespace TELTATRO.MimicRecorderKit
{
    internal interface IRecordedEvent
    {
        DateTime Timestamp { get; }
    }
}
