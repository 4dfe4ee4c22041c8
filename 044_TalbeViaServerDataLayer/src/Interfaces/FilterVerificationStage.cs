/*
 * NotTested is the first value, so it is the default.
 */
namespace TalbeVia.Server.DataLayer.Interfaces
{
   public enum FilterVerificationStage
   {
      NotTested,
      Failed,
      Passed,
   }
}
