/*
 * Combines identity, viewable events and the document view role; BeginUpdate and EndUpdate form a
 * call pair, and CreatePrintForm returns an ITempFile for a report template.
 */
using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.CommonTypes;
using TalbeVia.Repository;
using TalbeVia.Security;
using TalbeVia.Common.Client.ApiInterfaces;

namespace TalbeVia.BusinessObjects.Interfaces
{
    public interface IViewableObject : IIdentifiableBusinessObject, IViewable, IDocumentViewDocument
    {
        void BeginUpdate();
        void EndUpdate();
        ITempFile CreatePrintForm(IAnaliticalReport reportTemplate);
    }
}
