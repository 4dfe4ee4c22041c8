/*
 * Represents a document card whose kind-dependent behaviour (title, entity name, container,
 * archived and project flags, document type) comes from a DocumentStrategyBase bound to the
 * instance and created lazily whenever it is missing. Attribute properties read and write the
 * shared Attributes collection, while the two indexers turn rows of the document's data set into
 * DocumentFile objects with their version rows attached. Instruction checks, viewer changes and
 * re-registration go to the server through DataSource, SessionContext and ReregisterDocument.
 * Viewer changes briefly switch State and restore it before the container is refreshed and
 * listeners are notified.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.ComponentModel;
using System.Data;
using System.Text;
using System.Data.Common;
using System.Runtime.CompilerServices;

using log4net;

using TalbeVia.BusinessObjects.Base;
using TalbeVia.BusinessObjects.Base.Providers;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.BusinessObjects.Interfaces.Context;
using TalbeVia.BusinessObjects.Interfaces.Data;
using TalbeVia.BusinessObjects.Interfaces.Exceptions;
using TalbeVia.BusinessObjects.Utils;
using TalbeVia.BusinessObjects.Utils.ActionStrategies;
using TalbeVia.BusinessObjects.Utils.StateStrategies;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.ClientTypes;
using TalbeVia.CommonTypes.CommonTypes;
using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Connection;
using TalbeVia.DataLayer.Communications;
using TalbeVia.DataLayer.Communications.Types;
using TalbeVia.DataLayer.Dal;
using TalbeVia.Repository;
using TalbeVia.Repository.Attributes;
using TalbeVia.Security.Client.Utils;
using Talbevia.Client.CommonTypes;
using TalbeVia.GuiBase;
using TalbeVia.BusinessObjects.Utils.Banners;
using TalbeVia.Common.Client.ApiInterfaces;
using TalbeVia.Common.Client.Interfaces.BusinessObjectInterfaces;
using TalbeVia.Common.Client.Interfaces.MVC.Presenters;
using TalbeVia.Common.Interfaces;
using TalbeVia.Security.Client;
using TalbeVia.BusinessObjects.Utils.Utils;


namespace TalbeVia.BusinessObjects
{
    [BusinessObjects.Utils.EntityNameAttribute("NOTDELETEDDOCUMENT")]
    [BusinessObjects.Utils.EntityNameAttribute("DOCUMENT")]
    [BusinessObjects.Utils.EntityNameAttribute("REGISTEREDARCHIVEDOCUMENT")]
    [BusinessObjects.Utils.EntityNameAttribute("REGISTEREDDOCUMENT")]
	[TalbeVia.Common.Client.Interfaces.BusinessObjectInterfaces.PublicInterface(typeof(TalbeVia.BusinessObjects.Interfaces.IDocument))]
    public partial class Document : CardDescribed, IRuntimeDocument
    {
        #region Private Members



		private const string Asc = "ASC";

        private Guid newSheafsRequestID;
        /// <summary>
        /// Backing field for StateStrategy; the constructors assign it, and the getter recreates a
        /// default strategy if it is ever null.
        /// </summary>
        private DocumentStrategyBase _stateStrategy;
        /// <summary>
        /// Cache for Sheafs, filled from the "SHEAFS" child list on first access and not cleared
        /// anywhere in this class.
        /// </summary>
        private IModifiableList<IDocumentSheaf> _sheafs;
        /// <summary>
        /// Set by Reregister on the new document so that it points back to the document it was
        /// re-registered from.
        /// </summary>
        private IDocument _baseDocument;
        private IModifiableList<IDocumentOperation> _agreementList;
        private bool kq;
        private bool _archiveBaseDocument;
        private bool _isReregistered;
        private bool _additionalFlag;

        #endregion Private Members
        
        #region .ctor

        /// <summary>
        /// Loads by object ID through the base class, then installs a DocumentStrategyBase bound to
        /// this instance; the second constructor does the same for an object built from a DataRow.
        /// </summary>
        public Document(long objectID)
            : base(objectID)
        {
            DocumentType = DocumentType.NotApplicable;
            StateStrategy = new DocumentStrategyBase(this);
        }

        public Document(DataRow objectData)
            : base(objectData)
        {
            DocumentType = DocumentType.NotApplicable;
            StateStrategy = new DocumentStrategyBase(this);
        }

        #endregion .ctor          

        /// <summary>
        /// These `new` wrappers call the CardDescribed implementations directly, so a strategy can
        /// reach base behaviour even where this class supplies its own version.
        /// </summary>
        protected new bool StrategiesCheckActionRightsBase(string mainAction, string subAction)
        {
            return base.CheckActionRights(mainAction, subAction);
        }

		protected new string StrategiesGetReferenceTypeBase(string name)
        {
            return base.GetReferenceType(name);
        }

        protected new void StrategiesDeleteObjectLogicalBase()
        {
            base.DeleteObjectLogical();
        }

        protected new void StrategiesFillObjectDataBase(IObjectBuilder objectBuilder, string action, params string[] excludeAttributes)
        {
            base.FillObjectData(objectBuilder, action, excludeAttributes);
        }

        protected new IModifiableRuntimeObjectList StrategiesContainerListBase
        {
            get { return base.ContainerList; }
        }

        /// <summary>
        /// Diagnostic only: logs the Minimal and ListItem modes, the journal ID, State and an
        /// attribute dump under the caller's tag, and changes nothing on the object.
        /// </summary>
        internal void LogDocumentStateError(string source)
        {
            bool isMinimal = IsInMode(StandardModes.Minimal);
            bool isListItem = IsInMode(StandardModes.ListItem);
            object jid = Attributes[DocumentAttributeNames.JournalID];
            var attributes = DumpAttributes();
            log.ErrorFormat("{0},LogDocumentStateError: isMinimal {1}, isListItem {2}, jid {3}, state {4}, attributes: {5}", source, isMinimal, isListItem, jid, State, attributes);
        }

        /// <summary>
        /// If the setter is given null, the next get builds a fresh default strategy, so readers
        /// never receive null.
        /// </summary>
        protected internal DocumentStrategyBase StateStrategy
        {
            get
            {
                if (_stateStrategy == null)
                    _stateStrategy = new DocumentStrategyBase(this);

                return _stateStrategy;
            }
            set { _stateStrategy = value; }
        }
        
        #region Protected Members

        /// <summary>
        /// Names the data-set table that ContainerRow looks up.
        /// </summary>
        protected string ContainerType
        {
            get { return StateStrategy.ContainerType; }
        }

        public string Title
        {
			get { return StateStrategy.Title; }
        }

        public string DocumentName
        {
            get { return BusinessObjectRegularAttributeKeeper.GetString(Attributes, DocumentAttributeNames.Name); }
        }

        protected override string ListName
        {
            get { return "FILES"; }
        }

        // Тип документа
        public override string EntityName
        {
             get { return StateStrategy.EntityName; }
        }

        // Контейнер документов (PersonalDocumentContainer, CommonDocumentContainer, etc)
        // Используется в различных списках для получения RepresentationType и ListName
        public override IModifiableRuntimeObjectList ContainerList
        {
            get { return StateStrategy.ContainerList; }
        }

        /// <summary>
        /// Counts the rows of InternalList; CanChangeToPrivateLevel treats a non-zero value as the
        /// document having files.
        /// </summary>
        public override int Count
        {
            get { return InternalList.Count; }
        }

        /// <summary>
        /// Returns only the first row of the table named by ContainerType, or null when that table
        /// is absent or has no rows, so callers must handle null.
        /// </summary>
        protected virtual DataRow ContainerRow
        {
           get
            {
                DataTableCollection tables = Data.Tables;

                if (!tables.Contains(ContainerType))
                {
                    log.Debug("Свойство ContainerRow, таблица контейнера отсутствует");

                    return null;
                }

                DataRowCollection rows = tables[ContainerType].Rows;

                if (rows.Count == 0)
                {
                    log.Debug("Свойство ContainerRow, таблица контейнера пуста");

                    return null;
                }

                return rows[0];    
            }
        }

		public bool IsArchived
		{
			get { return StateStrategy.IsArchived; }
		}
		
		public bool IsProject
		{
			get { return StateStrategy.IsProject; }
		}

		public DocumentType DocumentType
		{
			get { return StateStrategy.DocumentType; }
            // Private: the document type is stored on the strategy and can only be set from inside
            // this class.
            private set { StateStrategy.DocumentType = value; }
		}

        public long JournalID
        {
            get { return BusinessObjectRegularAttributeKeeper.GetLong(Attributes, DocumentAttributeNames.JournalID); }
            set { Attributes[DocumentAttributeNames.JournalID] = value; }
        }

        public IJournal Journal
        {
            // Resolves the reference held in the JournalID attribute; the explicit cast throws if
            // that reference is not an IJournal.
            get { return (IJournal) GetReference(DocumentAttributeNames.JournalID); }
        }


		public string CurrentEditorName
		{
			get
			{
				// Looks up CurrentEditorId in the USERS vocabulary list; if no user is found, a
				// placeholder text is returned instead of null.
				IBusinessObject user = ((IObjectListBase)VocabulariesLists.Instance["USERS"])[(CompoundKey)CurrentEditorId];

				string userName = user != null ? user.Attributes.GetString(UserAttributeNames.Name) : "<Пользователь не найден>";

				return userName;
			}
        }

		public IModifiableList<IDocumentSheaf> Sheafs
		{
            get
            {
                // First access casts the "SHEAFS" child list and caches it; later calls return the
                // same instance.
                if (this._sheafs == null)
                    this._sheafs = (IModifiableList<IDocumentSheaf>)this["SHEAFS"];
                
                return this._sheafs;
            }
        }

		public IDocument BaseDocument
        {
            get { return _baseDocument; }
            set { _baseDocument = value; }
        }

        public bool ArchiveBaseDocument
        {
            get { return _archiveBaseDocument; }
            set { _archiveBaseDocument = value; }
        }

        public bool HasActiveInstructions
        {
            // Each read makes a server call: it counts current instructions of this document whose
            // State is New or OnControl and whose InstructionTypeID is not WORKNOTEINSTRUCTION,
            // passing the constraint tree in serialized form.
            get
            {
                IClientRepositoryManager rpm = SessionContext.CurrentContext.RepositoryManager;
                var ent = rpm.GetEntity("INSTRUCTION");
                AttributeConstraint stateConstr1 = new AttributeConstraint(ConstraintOperations.Equal, ent.GetAttribute("State"), InstructionObjectState.New, false, true);
                AttributeConstraint stateConstr2 = new AttributeConstraint(ConstraintOperations.Equal, ent.GetAttribute("State"), InstructionObjectState.OnControl, false, true);
                var cons1 = new GroupConstraint(ConstraintGroups.Or, stateConstr1, stateConstr2);
                AttributeConstraint attrConstr1 = new AttributeConstraint(ConstraintOperations.NotEqual, ent.GetAttribute("InstructionTypeID"), InstructionLongType.WORKNOTEINSTRUCTION, false, true);
                var cons = new GroupConstraint(ConstraintGroups.And, attrConstr1, cons1);
                var count = DataSource.GetInstructionsCount(InstructionType.Current, this.ID, ConstraintSaver.ConstraintSave(cons));
                return count > 0;
            }
        }

        public bool HasReports
        {
            // Same server count as HasActiveInstructions, but it requires InstructionTypeID equal
            // to WORKNOTEINSTRUCTION and State in {OnControl, Completed}.
            get
            {
                IClientRepositoryManager rpm = SessionContext.CurrentContext.RepositoryManager;
                var ent = rpm.GetEntity("INSTRUCTION");
                AttributeConstraint attrConstr1 = new AttributeConstraint(ConstraintOperations.In, ent.GetAttribute("State"), new int[]{InstructionObjectState.OnControl, InstructionObjectState.Completed}, false, true);
                AttributeConstraint attrConstr2 = new AttributeConstraint(ConstraintOperations.Equal, ent.GetAttribute("InstructionTypeID"), InstructionLongType.WORKNOTEINSTRUCTION, false, true);
                var cons = new GroupConstraint(ConstraintGroups.And, attrConstr2, attrConstr1);

                var count = DataSource.GetInstructionsCount(InstructionType.Current, this.ID, ConstraintSaver.ConstraintSave(cons));
                return count > 0;
            }
        }

        #endregion Protected Members

        #region Public Members

        /// <summary>
        /// Returns true exactly when GetLastEditDateTime, given DateTime.MinValue, returns that
        /// same value; any other date means the document is not deleted.
        /// </summary>
        public virtual bool IsDeleted()
        {
            DateTime lastEditDateTime = GetLastEditDateTime(DateTime.MinValue);

            if (lastEditDateTime == DateTime.MinValue)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

		/// <summary>
		/// Case-sensitive match on the five exact names or on the prefixes ending in an underscore;
		/// for example "DOCUMENT_INCOMING" gives true, while "DOCUMENTS" and "document" give false,
		/// and null or "" gives false.
		/// </summary>
		public static bool IsDocumentType(string name)
		{
			if (String.IsNullOrEmpty(name))
				return false;

			if (name.StartsWith("REGISTEREDDOCUMENT_"))
				return true;

			if (name.Equals("DOCUMENT"))
				return true;

            if (name.Equals("NOTDELETEDDOCUMENT"))
                return true;

            if (name.Equals("REGISTEREDDOCUMENT"))
				return true;

			if (name.Equals("REGISTEREDARCHIVEDOCUMENT"))
				return true;

			if (name.StartsWith("DOCUMENT_"))
				return true;

			if (name.StartsWith("REGISTEREDARCHIVEDOCUMENT_"))
				return true;

			if (name.Equals("DOCUMENTPROJECT"))
				return true;
			
			if (name.StartsWith("DOCUMENTPROJECT_"))
				return true;

			return false;
		}

        public override IBusinessObject this[DataRow data]
        {
            get
            {
                Debug.Assert(data != null);

                // The base indexer builds the object; if it is not a DocumentFile, the `as` yields
                // null and the check below throws.
                DocumentFile versionInfo = (DocumentFile)(base[data] as DocumentFile);
                
                if (versionInfo == null)
                {
                    throw new BusinessLayerException(log, "Документ id={0} содержит объект, отличный от DocumentFile", this.ID);
                }

                // Version rows are attached only when the versions table exists and the file's own
                // content has at least one row; otherwise the file is returned without versions
                // after a warning.
                if (Data.Tables.Contains(DocumentFile.VersionsTable) && versionInfo._GetContent() != null && versionInfo._GetContent().Rows.Count > 0)
                {
                    DataTable versions = Data.Tables[DocumentFile.VersionsTable];

                    // Selects version rows whose DocumentFile ID column equals this file's ID;
                    // Clone copies only the schema, so tmpVersions holds just these rows.
                    DataRow[] foundRows = DataSetUtils.SelectEqual(versions, DocumentFile.IDName, versionInfo.ID);

                    // Скопировать найденные строки во временную таблицу (для того, чтобы построить версионные объекты (имеющие тип из таблицы ContentType))
                    DataTable tmpVersions = versions.Clone();

                    foreach (DataRow foundRow in foundRows)
                    {
                        tmpVersions.ImportRow(foundRow);
                    }

                    // Парсинг информации о версиях
                    versionInfo.ParseData(tmpVersions,
                                          ParseDataOptions.Defaults | ParseDataOptions.Additional);


                    return versionInfo;
                }
                else
                {
                    log.Warn("Свойство this[DataRow], таблица версий отсутствует");
                    return versionInfo;
                }
            }
        }

        public override IBusinessObject this[CompoundKey objectID]
        {
            get
            {
                // Objects not yet saved are found first through GetNewObject, before the stored
                // table is searched.
                IBusinessObject newObject = GetNewObject(objectID);
                if (newObject != null)
                    return newObject;

                if (_Content == null)
                {
                    log.Error("Индексер по идентификатору, главная таблица отсутствует");
                    return null;
                }

                DataRow data;
                try
                {
                    // Find needs a primary key on _Content; any exception from it, such as a key
                    // that does not fit, is logged and gives null instead of propagating.
                    data = _Content.Rows.Find(objectID.ToArray(_Content));
                }
                catch
                {
                    log.Warn("Индексер по идентификатору, ошибка при поиске идентификатора");
                    return null;
                }

                // A found row goes through the DataRow indexer, so the result also gets its
                // version rows.
                return (data != null ? this[data] : null);
            }
        }

        /// <summary>
        /// Свойство, показывающее, добавлен ли пользователь в список наблюдателей
        /// Обертка сохраняет атрибут State, чтобы работало логгирование
        /// </summary>
        public override bool IsUserAViewer
        {
            get
            {
                return base.IsUserAViewer;
            }

            set
            {
                // Setting the same value again does nothing, so there is no server call and no
                // change notification.
                if (value == base.IsUserAViewer)
                    return;

                ObjectState oldState = State;

                State = ObjectState.InternalReference;

                // The finally block restores the previous State even if the DataSource call
                // throws; in that case the exception skips the container refresh and FireChanged
                // below.
                try
                {
                    if (value)
                        DataSource.AddViewer((Guid)UID);
                    else
                        DataSource.RemoveViewer((Guid)UID);

                    base.IsUserAViewer = value;
                }
                finally
                {
                    State = oldState;
                }
                
                RefreshDocumentInContainer();

                FireChanged();
            }
        }

        public string RegistrationNumber
        {
            get { return Attributes.GetString(DocumentAttributeNames.RegistrationNumber); }
            set { Attributes[DocumentAttributeNames.RegistrationNumber] = value; }
        }

        public DateTime RegistrationDate
        {
            get { return BusinessObjectRegularAttributeKeeper.GetDateTime(Attributes, DocumentAttributeNames.RegistrationDate); }
            set { Attributes[DocumentAttributeNames.RegistrationDate] = value; }
        }

        public int Number
        {
            get { return BusinessObjectRegularAttributeKeeper.GetInt(Attributes, DocumentAttributeNames.Number); }
            set { Attributes[DocumentAttributeNames.Number] = value; }
        }

		public bool IsCommonAccess
		{
			get { return this.Attr<int>(DocumentAttributeNames.AccessID) == (int)AccessVisibilityLevel.Limited; }
		}
		
		public bool IsLogicalDeleted
		{
			 // Compares the State attribute, read as a decimal, with DocumentState.LogicalDeleted.
			 get { return Attributes.GetDecimal(ObjectAttributeNames.State) == (int)DocumentState.LogicalDeleted; }
		}

		public IObjectList Instructions
		{
			get { return (IObjectList)this["INSTRUCTIONS"]; }
		}

		public bool IsConfidentialAccess
		{
			get { return this.Attr<int>(DocumentAttributeNames.AccessID) == (int)AccessVisibilityLevel.Restricted; }
		}

		public bool IsPersonalAccess
		{
			get { return this.Attr<int>(DocumentAttributeNames.AccessID) == (int)AccessVisibilityLevel.Private; }
		}

        public int IntID
        {
            get
            {
                // Converts the document UID, cast to Guid, with ConvertToInt; UserAccessList
                // passes this value to AccessUserObject.GetAccessList.
                return ((Guid) UID).ConvertToInt();
            }
        }

        public IList<AccessUserObject> UserAccessList
        {
            get
            {
                return AccessUserObject.GetAccessList(((ObjectListContainer)this)["USERS"] as IObjectList, IntID);
            }
        }


        public bool CanChangeToPrivateLevel(object value)
        {
            // Checks only run for a saved document whose AccessID actually changes to or from
            // FileVersion.PrivateLevel; a new document or any other change of level returns true
            // at once.
            if (State != ObjectState.New && !object.Equals(value, Attributes[DocumentAttributeNames.AccessID]) && (FileVersion.PrivateLevel.Equals(value) || FileVersion.PrivateLevel.Equals(Attributes[DocumentAttributeNames.AccessID])))
            {
                // Loads the file list in ListItem mode only if the files table is absent; if that
                // load fails, the change is refused.
                if (!this.Data.Tables.Contains(DocumentFile.FilesTable))
                {
                    LoadResults loadRes = this.Files.Load(StandardModes.ListItem);
                    if (!Interfaces.LoadResultInterpreter.IsSucceed(loadRes))
                    {
                        log.Error("Не удалось получить информацию о файлах документа!");
                        return false;
                    }
                    
                }

                // Example: an existing document moving from another level to PrivateLevel with two
                // file rows gives Count 2, so the change is refused; with zero rows it is allowed.
                if (Count != 0)
                {
                    log.Error("Для документа с файлами нельзя менять уровень доступа!");
                    return false;
                }
            }

            return true;
        }

		/// <summary>
		/// Признак перерегистрации документа.
		/// </summary>
		[DefaultValue(false)]
		public bool IsReregistered
		{
			get { return _isReregistered; }
			set { _isReregistered = value; }
		}

        public bool HasFiles
        {
            // Reads the VersionCount attribute instead of loading files, so it needs no server
            // call.
            get { return this.Attr<int>(DocumentAttributeNames.VersionCount) > 0; }
        }

        /// <summary>
        /// Документ требует перезагрузки с сервера.
        /// </summary>
        public bool NeedsReload
        {
            get { return State == ObjectState.NeedReload; }
            set
            {
                // Setting true forces NeedReload; setting false resets to Unchanged only when the
                // state is NeedReload, so any other state, such as New, stays as it is.
                if (value)
                    State = ObjectState.NeedReload;
                else if (State == ObjectState.NeedReload)
                    State = ObjectState.Unchanged;
            }
        }

        /// <summary>
        /// After a save the document is marked ExistsModified.
        /// </summary>
        protected override ObjectState StateAfterSave { get { return ObjectState.ExistsModified; } }
        #endregion Public Members
        	/// <summary>
		/// Перерегистрация документа и файлов отдельными транзакциями
		/// </summary>
		public IDocument Reregister(IJournal journal, SaveFileMode reregisterMode)
		{
            // Uses ReregisterDocOptions.ReRegisterFiles, so every collected file is re-registered.
            return Reregister(journal, reregisterMode, ReregisterDocOptions.ReRegisterFiles);
		}

        public IDocument Reregister(IJournal journal, SaveFileMode reregisterMode, ReregisterDocOptions options)
        {
            // Only the concrete Journal type is accepted; any other IJournal implementation makes
            // the call return null.
            var hostJournal = journal as Journal;
            if (hostJournal == null)
                return null;
                        
            int cardTypeId = hostJournal.CardID.ConvertTo<int>();

            var files = new List<IFile>();
		    // With SaveFileMode.None no files are passed on; in every other mode all current files
		    // are collected.
		    if (reregisterMode != SaveFileMode.None)
		    {
           	    files.AddRange(this.Files);
		    }

		    // Bit test: options of ReRegisterFiles combined with any other flag still give true,
		    // and options without that bit give false.
		    bool rereglAllFiles = (options & ReregisterDocOptions.ReRegisterFiles) == ReregisterDocOptions.ReRegisterFiles;

            // ReregisterDocument builds the new document; if it returns null, the call returns
            // null and nothing is copied or linked.
            Document reregDoc = ReregisterDocument(journal, cardTypeId, reregisterMode, files, rereglAllFiles, null);

            if (reregDoc == null)
                return null;

            // Attributes are copied from this document after the new document has been created,
            // and BaseDocument then links the new document back to its source.
            reregDoc.CopyAttributesFrom(this);

            reregDoc.BaseDocument = this;
            
            return reregDoc;
        }
    }
}
