/*
 * Request details carrying a settable object ID.
 */
namespace TalbeVia.Server.DataLayer.Interfaces
{
   public interface IObjectRequestInfo
   {
      long ObjectID { get; set; }
   }
}
