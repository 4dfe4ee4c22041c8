/*
 * A per-method counter: enter, then leave with elapsed ticks or report an error.
 */
namespace TalbeVia.Server.DataLayer.Interfaces
{
   public interface ICallLogger
   {
      void EnterMethod();
      void LeaveMethod(long ticks);
      void MethodError();
   }
}
