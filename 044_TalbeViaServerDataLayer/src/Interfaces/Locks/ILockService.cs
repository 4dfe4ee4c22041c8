/*
 * Lock returns a request ID, which Release takes back.
 */
namespace TalbeVia.Server.DataLayer.Interfaces.Locks
{
   public interface ILockService
   {
      int Lock(LockItem[] objects);
      void Release(int requestID);
   }

}
