/*
 * The four actions, numbered 0 to 3 starting from Create.
 */
namespace TalbeVia.Server.DataLayer.Interfaces
{
   public enum DataAction
   {
      Create = 0,
      Read,
      Update,
      Delete
   }
}
