/*
 * A transactional unit carrying a settable Guid identifier.
 */
using System;

namespace TalbeVia.Server.DataLayer
{
   public interface ITransactionEntry : ITransactional
   {
      Guid ID { get; set; }
   }
}
