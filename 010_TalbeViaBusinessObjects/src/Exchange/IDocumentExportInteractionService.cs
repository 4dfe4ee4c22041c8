/*
 * Callbacks reporting empty document content and failed content export, content save or file save.
 */
namespace TalbeVia.BusinessObjects.Exchange
{
    public interface IDocumentExportInteractionService
    {
        void OnDocumentContentEmpty();

        void OnDocumentContentExportFailed();

        void OnDocumentContentSaveFailed();

        void OnDocumentFileSaveFailed(string documentRegistrationNumber);
    }
}
