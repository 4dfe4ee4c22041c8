/*
 * Returns a flag for an operation type given by name.
 */
namespace TalbeVia.Server.DataLayer
{
   public interface IOperationRightProvider
   {
      bool GetOperationRightEnabled(string operTypeName);
   }
}
