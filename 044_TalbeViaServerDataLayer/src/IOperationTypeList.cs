/*
 * Translates operation types between names and numeric IDs, gives each name's log mode, and gives
 * the text for an operation state.
 */
namespace TalbeVia.Server.DataLayer
{
   public interface IOperationTypeList
   {
      int GetLogMode(string operTypeName);
      string GetOperationStateText(
         OperationStateTypes operStateType);
      long GetOperTypeID(string operTypeName);
      string GetOperTypeName(long operTypeID);
   }

   /// <summary>
   /// Values start at 1, so default(OperationStateTypes), which is 0, matches no named state.
   /// </summary>
   public enum OperationStateTypes
   {
      Executing = 1,//выполняется
      Succeeded = 2,//выполнена
      Rejected = 3,//отвергнута
      Failed = 4,//не выполнена
      Canceled = 5,//отменена
   }

}
