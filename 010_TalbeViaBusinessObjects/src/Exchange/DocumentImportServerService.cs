/*
 * Serves document import with lookups in the business-object layer: it lists journals from the
 * JOURNALS vocabulary, reads a user's full name from USERS, registers a document from card XML and
 * finds documents and journals by UID. Both Try methods build an equality constraint on the
 * entity's UID attribute, query the current session's data source and use only the first returned
 * row. A document is then fetched by its DatabaseID, a journal by its Name. All calls depend on
 * SessionContext.CurrentContext and the shared singletons being ready.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Reflection;

using log4net;

using TalbeVia.BusinessObjects.Base;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.ServerTypes;

using TalbeVia.Repository;

namespace TalbeVia.BusinessObjects.Exchange
{
    /// <summary>
    /// Слой между реализаторами интерфейса <see cref="IDocumentServices"/> и бизнес-объектами.
    /// </summary>
    public sealed class DocumentImportServerService : IDocumentImportServerService
    {
        private static readonly ILog _log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Возвращает все существующие журналы.
        /// </summary>
        /// <returns>Коллекция журналов.</returns>
        public IEnumerable<IJournal> GetJournals()
        {
            var journals = new List<IJournal>();
            var journalsList = VocabulariesLists.Instance["JOURNALS"];
            foreach (DataRow rw in journalsList._GetContent().Rows)
            {
                // The indexer result is cast with as, so a row whose object is not an IJournal is
                // skipped instead of throwing, and the list may be shorter than the row count.
                var journal = journalsList[rw] as IJournal;
                if (journal == null)
                {
                    continue;
                }

                journals.Add(journal);
            }

            return journals;
        }

        public string GetUserNameById(long blockedById)
        {
            var users = VocabulariesLists.Instance["USERS"];
            return (string)users[blockedById].Attributes["FullName"];
        }

        /// <summary>
        /// Осуществляет регистрацию документа с заполнением карточки и импортом файлов.
        /// </summary>
        /// <param name="documentContent">Содержимое карточки документа.</param>
        /// <param name="journalId">ID журнала, при помощи которого осуществляется регистрация документа.</param>
        /// <returns>Зарегистрированный документ.</returns>
        public IDocument RegisterDocument(string documentContent, long journalId)
        {
            int documentId = Document.RegisterDocumentFromXml(documentContent, journalId);
            var document = (IDocument)ObjectManager.Instance.GetBusinessObject(documentId, "DOCUMENT");
            ((ILoadable)document).Load("AllAttributes");
            return document;
        }

        public bool TryGetDocument(Guid documentUID, out IDocument document)
        {
            document = null;

            var entity = (IEntity)SessionContext.CurrentContext.RepositoryManager.GetEntity("DOCUMENT");

            var constraint = new AttributeConstraint(
                ConstraintOperations.Equal,
                entity.GetAttribute("UID"),
                documentUID);

            // Unlike the journal query, this one asks for AllAttributes; if several rows match,
            // only the first is used.
            DataSet ds = SessionContext.CurrentContext.DataSource.GetObjectsList("DOCUMENT", 0, 30, GroupAttributes.AllAttributes, null, ConstraintSaver.ConstraintSave(constraint), null);

            if (ds != null && ds.Tables.Count != 0 && ds.Tables[0].Rows.Count != 0)
            {
                var dataRow = ds.Tables[0].Rows[0];
                long id = DataSetTools.AsLong(dataRow, "DatabaseID");
                // The business object is obtained from ObjectManager by the row's DatabaseID, not
                // built from the row itself.
                document = (Document)ObjectManager.Instance.GetBusinessObject(id, "DOCUMENT");
            }

            return document != null;
        }

        public bool TryGetJournal(Guid journalUID, out IJournal journal)
        {
            journal = null;

            var entity = (IEntity)SessionContext.CurrentContext.RepositoryManager.GetEntity("JOURNAL");

            var constraint = new AttributeConstraint(
                ConstraintOperations.Equal,
                entity.GetAttribute("UID"),
                journalUID);

            DataSet ds = SessionContext.CurrentContext.DataSource.GetObjectsList("JOURNAL", 0, 30, GroupAttributes.DefaultAttributes, null, ConstraintSaver.ConstraintSave(constraint), null);

            string journalName = null;
            if (ds != null && ds.Tables.Count != 0 && ds.Tables[0].Rows.Count != 0)
            {
                try
                {
                    var dataRow = ds.Tables[0].Rows[0];
                    // The journal is resolved by its name, so a cast failure on Name or an error
                    // in FindJournal lands in the catch below.
                    journalName = (string)dataRow["Name"];
                    journal = Journal.FindJournal(journalName);
                }
                catch (Exception ex)
                {
                    // The error is logged and swallowed, leaving journal null so the method
                    // returns false; the literal {null} is logged when the failure came before
                    // Name was read.
                    _log.Error(string.Format("При попытке загрузки журнала по имени '{0}' произошла ошибка.", journalName ?? "{null}"), ex);
                }
            }

            return journal != null;
        }
    }
}
