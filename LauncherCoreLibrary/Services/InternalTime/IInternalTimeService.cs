/*
 * Contract for a time source that exposes one read-only DateTime, FixedNow.
 */
using System;

namespace LauncherCoreLibrary.Services.InternalTime
{
    public interface IInternalTimeService
    {
        DateTime FixedNow { get; }
    }
}
