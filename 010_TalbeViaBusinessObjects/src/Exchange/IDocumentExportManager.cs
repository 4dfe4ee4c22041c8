/*
 * Internal contract that exports one document to an XML file at the given path, using the given
 * options.
 */
using TalbeVia.CommonTypes;

namespace TalbeVia.BusinessObjects.Exchange
{
    internal interface IDocumentExportManager
    {
        bool TryExportToXml(string filePath, Document document, XmlExportOptions options);
    }
}
