/*
 * Receives changed object IDs with nullable times, and a token for cancelling the handling.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace TalbeVia.Server.DataLayer.Interfaces.ChangeTracking
{
   public interface IObjectChangeSubscriber
   {
      void OnObjectChange(IDictionary<long, DateTime?> changedObjects,
                          CancellationToken token);
   }
}
