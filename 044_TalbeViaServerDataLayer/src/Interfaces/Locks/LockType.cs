/*
 * None is first, so it is the default value.
 */
namespace TalbeVia.Server.DataLayer.Interfaces.Locks
{
   public enum LockType
   {
      None,

      Shared,

      Exclusive,
   }
}
