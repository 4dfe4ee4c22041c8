/*
 * Request details carrying a settable journal ID and document ID.
 */
namespace TalbeVia.Server.DataLayer.Interfaces
{
   public interface IDocumentRequestInfo
   {
      long JournalID { get; set; }
      long DocumentID { get; set; }
   }
}
