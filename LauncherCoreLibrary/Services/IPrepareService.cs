/*
 * Contract for a preparation service started by BeginPrepare or BeginUpdateStoreFiles, which
 * reports progress through a property and an event and raises Completed at the end.
 */
using LauncherCoreLibrary.Entities;
using System;

namespace LauncherCoreLibrary.Services
{
    public interface IPrepareService
    {
        UpdateProgressEventArs Progress { get; }
        event EventHandler Completed;
        event EventHandler<UpdateProgressEventArs> ProgressChanged;
        void BeginPrepare();
        void BeginUpdateStoreFiles();
    }
}
