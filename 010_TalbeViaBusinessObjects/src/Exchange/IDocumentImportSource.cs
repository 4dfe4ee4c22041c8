using System;
using System.Collections.Generic;

namespace TalbeVia.BusinessObjects.Exchange
{
    /// <summary>
    /// Содержит данные о импортируемом документе
    /// </summary>
    public interface IDocumentImportSource
    {
        /// <summary>
        /// Возвращает файлы документа
        /// </summary>
        IEnumerable<string> Files { get; }

        /// <summary>
        /// Идентификатор документа
        /// </summary>
        Guid DocumentUID { get; }

        /// <summary>
        /// Проверка наличия файлов документа
        /// </summary>
        bool CheckFilesExistance();

        /// <summary>
        /// Card type of the document being imported.
        /// </summary>
        string CardType { get; }

        /// <summary>
        /// False when the source names no target journal, so the caller has to choose one.
        /// </summary>
        bool TryGetJournalUID(out Guid journalUID);

        /// <summary>
        /// Читает контент документа
        /// </summary>
        string GetContent();
    }
}
