using TalbeVia.BusinessObjects.Interfaces;

namespace TalbeVia.BusinessObjects.Exchange
{
    /// <summary>
    /// Imports one document and reports success through the return value rather than an exception.
    /// </summary>
    public interface IDocumentImportManager
    {
        /// <summary>
        /// Пытается импортировать документ из внешнего источника, результатом будет импортированный документ
        /// </summary>
        /// <param name="source">Источник документа</param>
        /// <param name="document">Результат попытки (null при неудаче)</param>
        /// <returns>True если удалось импортировать, иначе false</returns>
        bool TryImport(IDocumentImportSource source, out IDocument document);
    }
}
