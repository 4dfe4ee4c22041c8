/*
 * A disposable unit of work that is ended by Complete or Rollback.
 */
using System;

namespace TalbeVia.Server.DataLayer
{
   public interface ITransactional : IDisposable
   {
      void Complete();
      void Rollback();
   }
}
