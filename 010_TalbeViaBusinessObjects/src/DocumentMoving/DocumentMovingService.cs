/*
 * Moves a set of documents into a target journal and delegates messages, progress, cancellation
 * and result display to an IDocumentMovingStrategy. MoveDocuments loads the first document's
 * journal list, restricted to the given IDs. It then runs journal-level checks and confirms that
 * all documents share one journal. Next it optionally sorts by number and checks and moves each
 * document in turn. At the end it reports either the failures or success. Access-denied errors
 * surface as a rights message, and any other exception surfaces in a message box.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using log4net;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.BusinessObjects.Interfaces.Exceptions;
using TalbeVia.BusinessObjects.Utils;
using TalbeVia.Repository;
using System.Windows.Forms;
using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.CommonTypes.ServerTypes.ObjectsCriterion;
using TalbeVia.GuiBase;
using TalbeVia.BusinessObjects.Base;
using TalbeVia.Common.Interfaces.Exceptions;

namespace TalbeVia.BusinessObjects.DocumentMoving
{
    /// <summary>
    /// Сервис перемещения документа между журналами
    /// </summary>
    public class DocumentMovingService
    {
        private static readonly ILog log = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Перемещает документы в выбранный журнал
        /// </summary>
        /// <param name="documents">Список перемещаемых документов</param>
        /// <param name="targetJournal">Журнал в который нужно переместить документы из выбранного плана</param>
        /// <param name="documentMovingStrategy">Стратегия перемещения документа. Содержит дополнительные интерфейсные функции.</param>
        /// <param name="renumber">Флаг о необходимости перенумерации документов</param>
        public void MoveDocuments(List<Document> documents, Journal targetJournal,
            IDocumentMovingStrategy documentMovingStrategy, bool renumber)
        {
            // One ID-equality constraint per document, ORed together. For an empty list, the First
            // call below throws, and the generic catch shows that error.
            var constraint = new GroupConstraint(ConstraintGroups.Or,
                documents.Select(d => AttributeConstraint.Equal("ID", d.ID)).ToArray());

            try
            {
                // Loads the source journal's DOCUMENTS list limited to these IDs, passing
                // "CurEditorID" in the options, before any check reads document state.
                Journal journal = documents.First().Journal as Journal;
                ((Journal) journal).LoadList("DOCUMENTS", GroupAttributes.Main, new ListLoadOptions(true, true, constraint, "CurEditorID"));

                // A false result means the strategy has already shown its message, so the method
                // just returns.
                if (!MainChecks(targetJournal, documentMovingStrategy, documents.First()))
                {
                    return;
                }

                if (!CheckDocumentsAreInOneJournal(documents, documentMovingStrategy))
                {
                    return;
                }

                // Moves, and any renumbering inside Document.Move, then happen in ascending number
                // order.
                if (renumber)
                    documents = documents.OrderBy(d => d.Number).ToList();

                // PrepareForMove, one PerfomStep per processed document, and AfterMove bracket the
                // loop with the same total count.
                documentMovingStrategy.PrepareForMove(documents.Count());

                var result = MoveDocumentsInternal(documents, targetJournal, documentMovingStrategy, renumber);

                documentMovingStrategy.AfterMove(documents.Count());

                // There are fewer results than documents when the loop stopped on cancellation or
                // on an exception.
                if (result.Any(mor => !mor.IsSuccess) || result.Count < documents.Count)
                {
                    // Example: with 5 documents, cancellation after 3, and 1 of those locked, the
                    // 2 unprocessed documents get UserCancelled results. The 3 failures are then
                    // passed on together with the total of 5.
                    var docsWithoutResults = documents.Except(result.Select(mor => mor.Document));
                    var itens = docsWithoutResults.Select(d => new MoveDocumentOperationResult(d,
                        documentMovingStrategy.GetCancelledMessage(), MoveOperationResultType.UserCancelled));

                    result = result.Concat(itens).Where(mor => !mor.IsSuccess).ToList();
                    documentMovingStrategy.ShowFailDocumentsDetails(result, documents.Count, targetJournal);
                    return;
                }
                documentMovingStrategy.ShowSuccessMovingDocuments();
            }
            catch (AccessDeniedException acEx)
            {
                log.Error("Ошибка при перемещении документа", acEx);
                BusinessLayerContext.ShowUserMessage(documentMovingStrategy.Owner,
                    new OperationResult(TalbeVia.Common.Client.ApiInterfaces.MessageType.Error, "errMoveDocRights"));
            }
            catch (Exception ex)
            {
                log.Error("Ошибка при перемещении документа", ex);
                ResourceMessageBox.ShowError(documentMovingStrategy.Owner, ex.Message);
            }
        }

        private bool CheckDocumentsAreInOneJournal(List<Document> documents, IDocumentMovingStrategy documentMovingStrategy)
        {
            string message;
            // Every document's JournalID is compared with the first document's.
            if (documents.Any(d => d.JournalID != documents.First().JournalID))
            {
                message = TalbeViaResourceManager.Instance.GetString("MessagesGroup", "errDocumentsAreNotInOneJournal");
                documentMovingStrategy.ShowErrorMessage(message);
                return false;
            }
            return true;
        } 

        private List<MoveDocumentOperationResult> MoveDocumentsInternal(List<Document> documents, Journal targetJournal,
                                                    IDocumentMovingStrategy documentMovingStrategy, bool renumber)
        {
            var moveResults = new List<MoveDocumentOperationResult>();
            try
            {
                foreach (var currentDocument in documents)
                {
                    // Cancellation is checked before each document; breaking leaves the remaining
                    // documents without a result.
                    if (documentMovingStrategy.IsTaskCancelled())
                    {
                        break;
                    }

                    // The move is attempted only when the per-document checks pass; otherwise the
                    // failing check result is recorded as is.
                    MoveDocumentOperationResult moveResult = CheckDocumentRights(currentDocument, targetJournal, documentMovingStrategy);

                    if (moveResult.IsSuccess)
                    {
                        MoveDocument(currentDocument, targetJournal, renumber, documentMovingStrategy, ref moveResult);
                    }

                    moveResults.Add(moveResult);

                    documentMovingStrategy.PerfomStep();
                }
            }
            catch (Exception ex)
            {
                log.Error("Ошибка при перемещении документа", ex);
                ResourceMessageBox.ShowError(documentMovingStrategy.Owner, ex.Message);
            }
            return moveResults;
        }

        private void MoveDocument(Document document, Journal targetJournal, bool renumber, IDocumentMovingStrategy documentMovingStrategy,
                                    ref MoveDocumentOperationResult moveResult)
        {
            // moveResult stays the Success result passed in unless a lock failure replaces it.
            try
            {
                document.Move(targetJournal, renumber);
            }
            catch (BusinessLayerException blEx)
            {
                log.Error("Ошибка при перемещении документа", blEx);
                // Only a LockException wrapped in a BusinessLayerException becomes an IsLocked
                // result after refreshing the lock status. Anything else is rethrown to
                // MoveDocumentsInternal's catch, which stops the whole loop.
                if (blEx.InnerException != null && blEx.InnerException is LockException)
                {
                    document.UpdateLockStatus();
                    moveResult = new MoveDocumentOperationResult(document, documentMovingStrategy.GetIsLockedCheckFailMessage(document),
                                                    MoveOperationResultType.IsLocked);
                }
                else
                {
                    throw;
                }
            }
        } 

        private bool MainChecks(Journal targetJournal, IDocumentMovingStrategy documentMovingStrategy, Document document)
        {
            string error = null;
            bool successFlag = true;

            // Both journals' rights and the current user's roles are loaded before CheckRight
            // reads them.
            document.Journal["RIGHTS"].Load(GroupAttributes.All.ToString()); // Права на Исходный журнал
            targetJournal["RIGHTS"].Load(GroupAttributes.All.ToString());
            ObjectManager.Instance.CurrentUser["ROLES"].Load(GroupAttributes.All.ToString());   // Набор ролей пользователя

            // Проверка права на перемещение в исходном и целевом журналах
            if (!targetJournal.CheckRight(509L) || !document.Journal.CheckRight(509L))
            {
                // A rights failure takes precedence over the same-journal check.
                error = documentMovingStrategy.GetNoRightsToMoveMessage();
                successFlag = false;
            }
            else if (document.JournalID == targetJournal.ID)
            {
                error = documentMovingStrategy.GetSameJournalMessage();
                successFlag = false;
            }

            if (!successFlag)
            {
                documentMovingStrategy.ShowErrorMessage(error);
                return false;
            }

            // A card type mismatch is not a hard error, because the strategy's return value
            // decides whether moving continues.
            if (document.CardID != targetJournal.CardID)
            {
                return documentMovingStrategy.ShowDocumentCheckRegCardTypeFail(document, targetJournal);
            }

            return true;
        } 

        private MoveDocumentOperationResult CheckDocumentRights(Document document, Journal targetJournal, IDocumentMovingStrategy documentMovingStrategy)
        {
            // Checks run in order (locked by another editor, then deleted, then archived), and the
            // first match wins. With no match the result is Success with an empty message.
            string error = "";
            MoveOperationResultType resultType = MoveOperationResultType.Success;

            // A nonzero CurrentEditorId counts as locked only when the current user is not that
            // editor.
            if (document.CurrentEditorId != 0 && !document.IsCurrentUserEditor)
            {
                error = documentMovingStrategy.GetIsLockedCheckFailMessage(document);
                resultType = MoveOperationResultType.IsLocked;
            }
            else if (document.IsLogicalDeleted || document.IsDeleted())
            {
                error = documentMovingStrategy.GetIsDeletedCheckFailMessage();
                resultType = MoveOperationResultType.IsDeleted;
            }
            else if (document.IsArchived)
            {
                error = documentMovingStrategy.GetIsArchivedCheckFailMessage(document);
                resultType = MoveOperationResultType.IsArchieved;
            }

            return new MoveDocumentOperationResult(document, error, resultType);
        } 
    }
}
