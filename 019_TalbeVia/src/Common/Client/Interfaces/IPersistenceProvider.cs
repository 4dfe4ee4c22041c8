/*
 * Raises load and save events carrying PersistenceEventArgs through generic EventHandler.
 */
using System;

namespace TalbeVia.Common.Client.Interfaces
{
    public interface IPersistenceProvider
    {
        event EventHandler<PersistenceEventArgs> OnLoad;
        event EventHandler<PersistenceEventArgs> OnSave;
    }
}
