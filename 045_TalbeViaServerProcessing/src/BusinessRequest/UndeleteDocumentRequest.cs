/*
 * Restores a logically deleted document. It finds the document's journal among deleted documents
 * and checks two rights on that journal. It then hands the change, State set to 1, to an
 * UpdateDocumentRequest for the Deleted document kind, and that request's response becomes this
 * request's response.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.Common.Interfaces.Exceptions;
using TalbeVia.Server.DataLayer;
using log4net;

namespace TalbeVia.Server.Processing.BusinessRequest
{
    /// <summary>
    /// Класс, содержащий команду на восстановление логически удалённого документа
    /// </summary>
    public class UndeleteDocumentRequest : WriteRequest
    {
        /// <summary>
        /// Id восстанавливаемого документа
        /// </summary>
        private readonly long _documentId;

        /// <summary>
        /// Log
        /// </summary>
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        ///<summary>
        /// Конструктор запроса восстановления документа из логически удалённых
        /// </summary>
        /// <param name="container">Object container</param>
        /// <param name="user">Данные о пользователе, который выполняет запрос.</param>
        /// <param name="documentID">Номер восстанавливаемого документа.</param>
        public UndeleteDocumentRequest(IObjectContainer container, IUserData user, long documentID)
            : base(container, user, "RESTOREDOCUMENT", documentID)
        {
            _documentId = documentID;
        }

        /// <summary>
        /// Выполнить запрос.
        /// </summary>
        public override void Execute()
        {
            // Журнал удалённого документа не найден - ошибка.
            int journalId = GetJournalID(_documentId, DocumentType.Deleted);
            // A journal ID of zero or below counts as not found and ends the request with
            // InternalServerException before any transaction is opened.
            if(journalId <= 0)
            {
                throw new InternalServerException(String.Format("не удалось найти журнал документа с ИД дока={0}", _documentId), Log);
            }
            // This transaction scopes only the two right checks; it is disposed before the update
            // runs, and the update request is not given it.
            using (var innerTransaction = Container.DataManager.CreateTransaction())
            {
                // The user must first hold DELETEDDOCUMENTLIST on the journal and then this
                // request's own OperTypeName; failing either throws AccessDeniedException naming
                // the user, document and journal.
                bool hasRight = Container.DataManager.CheckOper("DELETEDDOCUMENTLIST", 
                    User.SessionID,
                    journalId, innerTransaction);
                if (!hasRight)
                {
                    throw new AccessDeniedException(String.Format("Пользователь с ИД={0} не имеет право просмотра удаленных документов. док ИД={1} в журнале ИД={2}",
                        User.ID, _documentId, journalId), Log);
                }
                hasRight = Container.DataManager.CheckOper(OperTypeName,
                    User.SessionID,
                    journalId, innerTransaction);
                if (!hasRight)
                {
                    throw new AccessDeniedException(String.Format("Пользователь с ИД={0} не имеет право восстанавливать документ ИД={1} в журнале ИД={2}",
                        User.ID, _documentId, journalId), Log);
                }
            }
            // The update runs as a separate request with the same container and user, and
            // Container is assigned again after construction through the initializer.
            var request = new UpdateDocumentRequest(Container, User, 
                                                   _documentId,
                                                   new Dictionary<string, object> {{"State",
                                                                                                1}},
                                                   DocumentType.Deleted)
                              {Container = Container};
            request.Execute();
            Response = request.Response; 
        }
    }
}
