namespace TalbeVia.Server.DataLayer.Interfaces.Locks
{
   /// <summary>
   /// None means no lock; Shared and Exclusive are the two lock modes.
   /// </summary>
   public enum LockType
   {
      None,

      Shared,

      Exclusive,

      // те же блокировки под именами, которыми их читают обработчики запросов
      NONE = None,
      READ = Shared,
      Read = Shared,
      ReadLock = Shared,
      WRITE = Exclusive,
      Write = Exclusive,
      WriteLock = Exclusive,
      // сущность без блокировки не блокируется; остальные виды служба блокировок знает только как исключительные
      Default = None,
      Entity = Exclusive,
      LockLow = Exclusive,
      LockConsistency = Exclusive,
      READ_WRITE = Exclusive
   }
}
