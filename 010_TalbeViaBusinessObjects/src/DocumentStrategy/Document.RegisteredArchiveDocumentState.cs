/*
 * Defines how a registered document behaves once it is archived. It reports the ARCHIVEJOURNAL
 * container type and takes its container list from the journal's ARCHIVEDOCUMENTS list, separate
 * from the DOCUMENTS list used for non-archived registered documents. Moving the document,
 * logically deleting it and changing its files are all refused, either by throwing or by returning
 * an error result. The only state change it supports is RestoreFromArchive. That method locks the
 * document, loads the journal list, asks the data source to restore, drops the document from the
 * list and marks it purged, and always unlocks and refreshes at the end.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Reflection;
using TalbeVia.BusinessObjects.Base;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.BusinessObjects.Interfaces.Exceptions;
using TalbeVia.BusinessObjects.Utils;
using TalbeVia.CommonTypes;
using TalbeVia.Repository;
using log4net;
using TalbeVia.BusinessObjects.Interfaces.AgreementWorkPlan;
using TalbeVia.GuiBase;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.Common.Interfaces.DocOperations;
using TalbeVia.BusinessObjects.Interfaces.DocWork;
using TalbeVia.CommonTypes.ServerTypes;

namespace TalbeVia.BusinessObjects.DocumentStrategy
{
    class RegisteredArchiveDocumentStrategy : Document.DocumentStrategyBase
    {
	    public RegisteredArchiveDocumentStrategy(Document doc) : base(doc)
	    {
	    }

	    public override string ContainerType
	    {
		    get { return "ARCHIVEJOURNAL"; }
	    }

	    public override IModifiableRuntimeObjectList ContainerList
	    {
		    get
		    {
			    // The journal is cast through AbstractJournal to ObjectListContainer and indexed
			    // by list name. A journal of another type throws InvalidCastException here.
			    return (IModifiableRuntimeObjectList) ((ObjectListContainer) (AbstractJournal) this.Document.Journal)["ARCHIVEDOCUMENTS"];
		    }
	    }

        public override string Title
        {
	        get
	        {
				string regNumber = Document.RegistrationNumber;
				DateTime regDate = Document.RegistrationDate;
				string containerName = Document.Attributes.GetString("ContainerName");
				// The resource text is used as a composite format: {0} receives the registration
				// number, {1} the registration date and {2} the ContainerName attribute.
				string format = TalbeViaResourceManager.Instance.GetString("FormsGroup", "textDocumentTitle", regNumber);			
				return string.Format(format, regNumber, regDate, containerName);
	        }
        }

        public override string EntityName
	    {
		    get
		    {
                // Without a card, a fixed entity name is used. With a card, the name is built from
                // the type and card ID, so CheckActionRights checks rights against that
                // card-specific entity.
                if (Document.CardID == Guid.Empty) return "REGISTEREDARCHIVEDOCUMENT";
                return Document.BuildDocumentEntityName(DocumentType, Document.CardID);
		    }
	    }

	    public override DocumentType DocumentType
        {
            get { return DocumentType.RegisteredArchiveDocument; }
            // The setter stores into the base, but the getter ignores the stored value and always
            // reports RegisteredArchiveDocument.
            set { base.DocumentType = value; }
        }

	    public override bool IsArchived
	    {
			get { return true; }
	    }

	    public override bool DeleteLogical()
		{
			// Logical deletion of an archived document always throws, carrying a message key.
			throw new NotImplementedException("errDelLogicalArchivedDoc");
		}

		/// <summary> Get type of document relation object. </summary>
		/// <param name="name"> Name of parameter </param>
		/// <returns>	Type of document relation object </returns>
		public override string GetReferenceType(string name)
        {
            // Only JournalID is mapped, to the archive journal type. Every other name falls
            // through to the base mapping.
            switch (name)
            {
                case "JournalID":
					return "ARCHIVEJOURNAL";
            }
            return base.GetReferenceType(name);
        }

		/// <summary>
        /// Определяет, имеет ли текущий пользователь права на выполнение определённой операции.
        /// </summary>
        /// <param name="mainAction"> Основное действие. </param>
        /// <param name="subAction"> Детализированное действие. </param>
        public override bool CheckActionRights(string mainAction, string subAction)
        {
			string valueActionOrigin = "JOURNAL";
	        // Rights are evaluated with the document's journal as the origin and scoped to the
	        // DOCUMENTS area.
	        return this.DataSource.CheckActionRights(mainAction, Document.ModelKey, EntityName, subAction, this.Document.JournalID, valueActionOrigin, "DOCUMENTS");
        }

        public override void MoveToFolder(DocumentProjectFolder folder)
        {
	        throw new NotImplementedException();
        }

        public override void MoveToArchive(bool checkActiveInstruction)
        {
			// An already archived document cannot be archived again, so this always throws.
			throw new NotSupportedException(@"Операция перемещения в архив вызвана для архивного документа");
        }

        public override void RestoreFromArchive()
        {
	        try
	        {
		        Document.LockObject();
		        // LockObject can return without the lock if another editor holds it, so ownership
		        // is checked. The finally block still runs UnlockObject and Refresh on this path.
		        if (!Document.IsMyLock) throw new BusinessLayerException(@"errRestoreDocumentFromArchiveUnableLock", log);

                // Гарантированно загружаем журнал
                var journalDocuments = ContainerList;

		        try 
		        { 
			        DataSource.RestoreDocumentFromArchive(this.Document.ID);
		        }
                catch (Exception e) 
		        { 
			        // Any failure from the data source is wrapped with the document ID, keeping
			        // the original exception as the inner one.
			        throw new BusinessLayerException(string.Format("При восстановлении документа с идентификатором [{0}] возникла ошибка.", this.Document.ID), e, log);
		        }

                // The document is removed from the loaded list and marked Purged only when that
                // list has entries.
                if (journalDocuments.Count > 0)
                {
                    journalDocuments.RemoveObject(Document);
                    this.Document.State = ObjectState.Purged;
                }
	        }
	        finally
	        {
		        Document.UnlockObject();
				// Unlocking comes before Refresh, so the reload sees the released lock.
				Document.Refresh();
	        }
        }

        public override OperationResult DeleteFile(Guid fileID)
        {
            // Like the other file operations here, this returns an error result instead of
            // throwing, so callers must inspect the result.
            return new OperationResult(Common.Client.ApiInterfaces.MessageType.Error, "errFileDeleteDocumentArchived");
        }

        public override OperationResult DeleteFileVersion(Guid versionID, Guid fileID)
        {
            return new OperationResult(Common.Client.ApiInterfaces.MessageType.Error, "errFileVersionDeleteDocumentArchived");
        }

        public override bool CheckAllowAddFile()
        {
            return false;
        }

        public override IOperationResult AddFile(string fullName, long fileStatusID, string fileName)
        {
	        // This overload returns a Warning-level result with its own key, while the other two
	        // add methods return Error.
	        return new OperationResult(Common.Client.ApiInterfaces.MessageType.Warning, "errFileAddDocumentLogicalDeleted");
        }

        public override IOperationResult AddFile(string fullName)
        {
	        return new OperationResult(Common.Client.ApiInterfaces.MessageType.Error, "errFileAddDocumentArchived");
        }

        public override IOperationResult AddFiles(IEnumerable<string> fileNames)
        {
	        return new OperationResult(Common.Client.ApiInterfaces.MessageType.Error, "errFileAddDocumentArchived");
        }

        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

	}
}
