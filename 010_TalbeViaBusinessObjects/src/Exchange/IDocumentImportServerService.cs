using System;
using System.Collections.Generic;
using TalbeVia.BusinessObjects.Interfaces;

namespace TalbeVia.BusinessObjects.Exchange
{
    /// <summary>
    /// Server-side operations used by import: journal lookup, user names, registration and fetching
    /// by UID.
    /// </summary>
    public interface IDocumentImportServerService
    {
        /// <summary>
        /// Получить журналы доступные по правам в текущем состоянии репликации
        /// </summary>
        IEnumerable<IJournal> GetJournals();

        /// <summary>
        /// Получает имя пользователя по его идентификатору
        /// </summary>
        /// <param name="blockedById">Идентификатор пользователя</param>
        /// <returns>Имя пользователя</returns>
        string GetUserNameById(long blockedById);

        /// <summary>
        /// Регистрирует документ в указанном журнале, из указанного XML файла.
        /// </summary>
        /// <param name="documentContent">Поток с контентом документа</param>
        /// <param name="journalId"><see cref="IObject.ID"/> журнала регистрации</param>
        /// <returns>Зарегистрированный документ.</returns>
        IDocument RegisterDocument(string documentContent, long journalId);

        /// <summary>
        /// Гетит читаемый документ по его УИД
        /// </summary>
        /// <param name="documentUID">УИД документа</param>
        /// <param name="document">Документ. Null - если не получилось найти. Иначе - не null.</param>
        /// <returns>True - документ есть в базе и может быть прочитан. Иначе - false. </returns>
        bool TryGetDocument(Guid documentUID, out IDocument document);

        /// <summary>
        /// Гетит читаемый журнал по его УИД
        /// </summary>
        /// <param name="journalUID">УИД журнала</param>
        /// <param name="journal">Журнал. Null - если не получилось найти. Иначе - не null.</param>
        /// <returns>True - журнал есть в базе и может быть прочитан. Иначе - false.</returns>
        bool TryGetJournal(Guid journalUID, out IJournal journal);
    }
}
