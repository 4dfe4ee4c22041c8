using TalbeVia.Server.DataLayer.Interfaces;

namespace TalbeVia.Server.DataLayer
{
    /// <summary>
    /// Класс содержит статическую информацию о запросе на поиск документа
    /// </summary>
    public class DocumentRequestInfo : IDocumentRequestInfo
    {
        /// <summary>
        /// Идентификатор запроса
        /// </summary>
        public long JournalID
        {
            // Идентификатор записи журнала, к которой относится запрос.
            get;
            set;
        }

        /// <summary>
        /// Идентификатор документа
        /// </summary>
        public long DocumentID
        {
            // Идентификатор искомого документа.
            get;
            set;
        }
    }
}
