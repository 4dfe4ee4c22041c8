/*
 * Handles a document that has been logically deleted. Every file operation and DeleteLogical are
 * refused: some return an error OperationResult, and the others throw. Undelete is the only action
 * that changes the document. It asks the user to confirm and checks two journal rights. For a
 * stored document it then reloads the card to make sure the document is still logically deleted
 * and not deleted outright. After that it calls the data source and refreshes the document.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Reflection;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.Common.Client.ApiInterfaces;
using TalbeVia.BusinessObjects.Base;
using TalbeVia.BusinessObjects.Interfaces;
using static TalbeVia.BusinessObjects.Interfaces.OperationResult;
using TalbeVia.BusinessObjects.Interfaces.Events;
using TalbeVia.BusinessObjects.Interfaces.Events.Document;
using TalbeVia.BusinessObjects.Interfaces.Exceptions;
using log4net;
using ILog = log4net.ILog;
using TalbeVia.CommonTypes.Enums;
using TalbeVia.BusinessObjects.Utils;


namespace TalbeVia.BusinessObjects.DocumentStrategy
{
    internal class LogicallyDeletedDocumentStrategy : Document.DocumentStrategyBase
    {
        /// <summary>
        /// The logger takes its name from the declaring type. It is passed to the exceptions thrown
        /// here and records access-denied failures during undelete.
        /// </summary>
        private readonly ILog _log = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);
        public LogicallyDeletedDocumentStrategy(Document doc)
            : base(doc)
        {
        }

        /// <summary>
        /// The getter always reports Inner and ignores whatever the setter stored through the base,
        /// so EntityName is always built from the Inner type.
        /// </summary>
        public override DocumentType DocumentType
        {
            get
            {
                return DocumentType.Inner;
            }
            set
            {
                base.DocumentType = value;
            }
        }

        public override string EntityName
        {
            get
            {
                // A document without a card uses a fixed entity name. Otherwise the name comes
                // from the Inner type and the card ID.
                if (Document.CardID == Guid.Empty)
                    return "REGISTEREDDOCUMENT";
                else
                    return Document.BuildDocumentEntityName(DocumentType,Document.CardID);
            }
        }

        public override IModifiableRuntimeObjectList ContainerList
        {
            get
            {
                // Document.Journal must be an ObjectListContainer with a "DOCUMENTS" entry, or the
                // cast fails here.
                return CommonUtils.Cast<IModifiableRuntimeObjectList>(((ObjectListContainer)Document.Journal)["DOCUMENTS"]);
            }
        }

        public override bool Undelete()
        {
            // Confirmation comes first, so declining returns false before any right check or
            // server call.
            if (!BusinessLayerContext.AskUser(new OperationResult(MessageType.Question, "documentUndelete", OperationResult.MessageButtonsType.YesNo, Document.DocumentName)))
                return false;

            // Нет прав "Администратор журнала"
            if (!Document.Journal.CheckRight(2145L))
            {
                // Both right failures show the same no-right message and return false.
                BusinessLayerContext.ShowUserMessage(new OperationResult(MessageType.Warning, "documentUndeleteNoRight", OperationResult.MessageButtonsType.OK, Document.DocumentName));
                return false;
            }
            //Нет прав "Архивариус по умолчанию"
            if (!Document.Journal.CheckRight(2147L))
            {
                BusinessLayerContext.ShowUserMessage(new OperationResult(MessageType.Warning, "documentUndeleteNoRight", OperationResult.MessageButtonsType.OK, Document.DocumentName));
                return false;
            }
            // New documents skip the reload. Stored ones reload their card attributes so the two
            // checks below use current values.
            if (Document.State != ObjectState.New)
            {
                Document.LoadGeneric(GroupAttributes.Card, new string[] { });
                
                if (Document.IsLogicalDeleted==false)
                {
                    // The message names the LastEditor taken from the reloaded attributes.
                    BusinessLayerContext.ShowUserMessage(new OperationResult(MessageType.Warning, "errUndeleteDocumentAlreadyRestored", OperationResult.MessageButtonsType.OK, Document.Attributes.GetString("LastEditor")));
                    return false;

                }
                // A document that is deleted outright, not just logically, cannot be restored this
                // way.
                if (Document.IsDeleted())
                {
                    BusinessLayerContext.ShowUserMessage(new OperationResult(MessageType.Error, "errActionDocumentDeleted", OperationResult.MessageButtonsType.OK));
                    return false;
                }
            }
            bool res;
            try
            {
                // Refresh runs only if UndeleteDocument returns without throwing. An
                // AccessDeniedException from either call becomes the no-right message and a false
                // result.
                res = DataSource.UndeleteDocument(Document.ID);
                Document.Refresh();
            }
            catch (Common.Interfaces.Exceptions.AccessDeniedException ex)
            {
                _log.Debug("AccessDeniedException", ex);
                BusinessLayerContext.ShowUserMessage(new OperationResult(MessageType.Warning, "documentUndeleteNoRight", OperationResult.MessageButtonsType.OK, Document.DocumentName));
                return false;
            }
            // A false result from the data source becomes an exception. Undelete returns false
            // only when the user declines or a check refuses.
            if (!res)
                throw new BusinessLayerException(_log, "Ошибка восстановления документа  ({0})");
            return true;
        }
        /// <summary>
        /// Unlike the other file operations, importing throws instead of returning an error result.
        /// </summary>
        public override void ImportFiles(Document srcDocument, SaveFileMode fileImportMode, List<IFile> filesToCopy)
        {
            throw new BusinessLayerException("Документ логически удален.", _log);
        }

        public override OperationResult DeleteFile(Guid fileID)
        {
            return new OperationResult(MessageType.Error, "errFileDeleteDocumentLogicalDeleted");
        }

        public override OperationResult DeleteFileVersion(Guid versionID, Guid fileID)
        {
            return new OperationResult(MessageType.Error, "errFileVersionDeleteDocumentLogicalDeleted");
        }

        public override IOperationResult AddFile(string fullName, long fileStatusID, string fileName)
        {
            return new OperationResult(MessageType.Error, "errFileAddDocumentLogicalDeleted");
        }

        public override IOperationResult AddFile(string fullName)
        {
            return new OperationResult(MessageType.Error, "errFileAddDocumentLogicalDeleted");
        }
        /// <summary>
        /// Adding files is reported as not allowed, matching the AddFile and AddFiles overloads,
        /// which all return the same error.
        /// </summary>
        public override bool CheckAllowAddFile()
        {
            return false;
        }
        public override IOperationResult AddFiles(IEnumerable<string> fileNames)
        {
            return new OperationResult(MessageType.Error, "errFileAddDocumentLogicalDeleted");
        }

        /// <summary>
        /// The document is already logically deleted, so a second logical delete throws.
        /// </summary>
        public override bool DeleteLogical()
        {
            throw new BusinessLayerException("Документ логически удален.", _log);
        }
    }
}
