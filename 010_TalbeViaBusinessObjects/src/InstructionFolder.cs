/*
 * Represents an instruction folder as an object list that keeps its instructions in an
 * INSTRUCTIONS table and its direct child folders in a SUBFOLDERS table copied from the shared
 * folder vocabulary list. Row creation, read-node filling, request options, the folder list and
 * the filter are delegated to a nested strategy object. That strategy is rebuilt whenever
 * FolderClass is assigned, and the class is recomputed from the FILTER, ParentID and ID values of
 * incoming data. The base instruction type is found by walking parent links up to a predefined
 * folder, and it drives table choice and drag rules. Saving, deleting and moving go through the
 * shared DataSource, while the drag-and-drop handlers pick allowed effects and context-menu items
 * from the dragged objects and the drag-over folder names and IDs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Windows.Forms;
using Talbevia.Client.CommonTypes;
using TalbeVia.BusinessObjects.Base;
using TalbeVia.BusinessObjects.InstructionFolderStrategy;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.BusinessObjects.Interfaces.Data;
using TalbeVia.BusinessObjects.Utils;
using TalbeVia.Common.Client.ApiInterfaces;
using TalbeVia.Common.Client.Interfaces.BusinessObjectInterfaces;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.Common.Interfaces.Exceptions;
using TalbeVia.CommonConstants;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.Exceptions;
using TalbeVia.CommonTypes.Extenders;
using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.GuiBase;
using TalbeVia.Repository;
using log4net;
using ILog = log4net.ILog;
using ServerTypes = TalbeVia.CommonTypes.ServerTypes;

namespace TalbeVia.BusinessObjects
{
	/// <summary>
	/// Папка поручений, набор строк под заголовком
	/// Предполагается, что невалидные папки поручений не могут попасть в данную сборку
	/// </summary>
	[EntityName("ABSTRACTINSTRUCTIONFOLDER")]
	[EntityName("INSTRUCTIONFOLDER")]
	[EntityName("CONSOLIDATEDINSTRUCTIONFOLDER")]
	[PublicInterface(typeof(IMessageFolder))]
	public class InstructionFolder : ObjectList, IAsyncLoadable, INewArchitecture, IMessageFolder, IRegularBusinessObject
	{
		#region private fields
		/// <summary>
		/// One logger is shared by every instance; it is also handed to the LoggedException and
		/// IllegalOperationException constructors used below.
		/// </summary>
		private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
		// идентификаторы корневых папок, предопределенных в системе
		private static readonly HashSet<int> _rootFoldersIDs = new HashSet<int>
			{
				InstructionConstants.RootFolders.Inbox,
                InstructionConstants.RootFolders.SentItems,
                InstructionConstants.RootFolders.Drafts,
                InstructionConstants.RootFolders.UnderControl,
                InstructionConstants.RootFolders.ExecutionControl,
                InstructionConstants.RootFolders.Initiated,
                InstructionConstants.RootFolders.Other,
                InstructionConstants.RootFolders.InboxArchive,
                InstructionConstants.RootFolders.SentItemsArchive,
                InstructionConstants.RootFolders.UnderControlArchive,
                InstructionConstants.RootFolders.ExecutionControlArchive,
                InstructionConstants.RootFolders.InitiatedArchive,
                InstructionConstants.RootFolders.OtherArchive
            };

        /// <summary>
        /// Schema provider for the INSTRUCTIONS list. It stays null until GetListSchema builds a
        /// default one or AcceptParent copies the parent list's schema.
        /// </summary>
        private ISchemaProvider providerRef;
        #endregion

        #region Методы доступа к данным

        /// <summary>
        /// The list comes from the current strategy; the base strategy returns the
        /// INSTRUCTIONFOLDERS vocabulary list. CreateSubfolders reads it, so a strategy must
        /// already exist when the constructors call CreateSubfolders.
        /// </summary>
        public IObjectList Folders()
        {
            return FolderTypeStrategy.Folders();
        }

        #endregion

        /// <summary>
        /// Starts as Undefined. The id constructor calls UpdateTypeStrategy(Undefined), which then
        /// sees no change and goes straight to building the default strategy.
        /// </summary>
        private InstructionConstants.FolderClass _folderClass = InstructionConstants.FolderClass.Undefined;
        public InstructionConstants.FolderClass FolderClass
        {
            get { return _folderClass; }
            set
            {
                // The field is assigned before UpdateTypeStrategy runs, so that call sees the new
                // class as current and goes directly to its switch. Assigning the same value again
                // still replaces the strategy with a fresh object.
                _folderClass = value;
                UpdateTypeStrategy(value);
            }
        }

        /// <summary>
        /// Cache for FolderOperTypeNames, filled on first read and returned as is afterwards.
        /// </summary>
        private List<string> _folderOperTypeNames = null;

        /// <summary>
        /// These three private wrappers let the nested strategy reach the ObjectList base
        /// implementations. The overrides below forward to the strategy, so a strategy that called
        /// the overrides instead of these wrappers would recurse back into itself.
        /// </summary>
        private DataRow StrategiesCreateObjectRowBase(string listName, CompoundKey key, IEntity entity) {
            return base.CreateObjectRow(listName, key, entity);
        }
        private void StrategiesFillReadObjectNodeBase(IObjectBuilder objectNode, string loadMode) {
            base.FillReadObjectNode(objectNode, loadMode);
        }
        private void StrategiesAdjustRequestOptionsBase(IRequestBuilder requestBuilder) {
            base.AdjustRequestOptions(requestBuilder);
        }

        /// <summary>
        /// Row creation, read-node filling and request options all go through FolderTypeStrategy,
        /// which every constructor sets before the base class can call these.
        /// </summary>
        protected override DataRow CreateObjectRow(string listName, CompoundKey key, IEntity entity) {
            return FolderTypeStrategy.CreateObjectRow(listName, key, entity);
        }
        protected override void FillReadObjectNode(IObjectBuilder objectNode, string loadMode) {
            FolderTypeStrategy.FillReadObjectNode(objectNode, loadMode);
        }
        protected override void AdjustRequestOptions(IRequestBuilder requestBuilder) {
            FolderTypeStrategy.AdjustRequestOptions(requestBuilder);
        }

        #region Свойства

        public long OwnerID {
            // Converts whatever is stored under OwnerID to long. SaveObject for a new folder does
            // not read this property; it sends the current user's ID instead.
            get { return CommonUtils.ConvertToLong(Attributes["OwnerID"]); }
            set { Attributes["OwnerID"] = value; }
        }

        /// <summary>
        /// Этот метод должен возвращать имя сущности для данного типа объектов.
        /// </summary>
        /// <returns>Строку - имя сущности. Например, "DOCUMENT"</returns>
        public override string EntityName
        {
            // The same entity name is returned whatever the folder class, although the class is
            // registered under three entity names.
            get { return "INSTRUCTIONFOLDER"; }
        }
        
        protected override string ListName {
            get {
                // GetListSchema returns its own provider only for this list name, and
                // HasChildInstructions reads the table with the same name.
                log.Debug("Свойство ListName, get");
                return "INSTRUCTIONS";
            }
        }

        protected ISchemaProvider Provider {
            get {
                log.Debug("Свойство Provider, get");
                return providerRef;
            }
            set {
                log.Debug("Свойство Provider, set");
                providerRef = value;
            }
        }
        /// <summary>
        /// 	<para>Тип папки</para>
        /// </summary>
        private InstructionType? baseInstructionFolderType;

        public InstructionType BaseFolderType {
            get {
                log.Debug("Свойство BaseFolderType, get");
                // The type is computed lazily. SetFolderType(ID) checks only the folder's own ID
                // and its root folder; if neither is predefined, the field stays empty, the getter
                // answers Incoming, and the next read searches again.
                if( !baseInstructionFolderType.HasValue )
                    SetFolderType( this.ID );

                return baseInstructionFolderType.HasValue ? baseInstructionFolderType.Value : InstructionType.Incoming;
            }
            private set {
                log.Debug("Свойство BaseFolderType, set");
                baseInstructionFolderType = value;
            }
        }

        /// <summary>
        /// Список типов папок, 
        /// содержимое которых может подгружаться в данную папку как зеркальное отражение
        /// (при перетаскивании)
        /// </summary>
        public string FolderTypeList {
            get { 
                log.Debug("Свойство FolderTypeList, get");
                // When OperTypes is missing, only that attribute of the custom group is loaded
                // before reading. The value is cast to string, so a non-string value would throw
                // here.
                if(!Attributes.Contains("OperTypes"))
                    LoadGeneric(ServerTypes.GroupAttributes.groupCustom, "OperTypes");
                return (string) Attributes["OperTypes"]; 
            }
            set { 
                log.Debug("Свойство FolderTypeList, set");
                Attributes["OperTypes"] = value; 
            }
        }

        public List<string> FolderOperTypeNames
        {
            get
            {
                log.Debug("Свойство FolderTypeList, get");
                // Built once, using omitAll = true, so the all-mail views and names that
                // ViewOperationConstants does not know are removed. Assigning FolderTypeList
                // afterwards does not rebuild this list.
                if( _folderOperTypeNames == null )
                {
                    if( !Attributes.Contains( "OperTypes" ) )
                        LoadGeneric( ServerTypes.GroupAttributes.groupCustom, "OperTypes" );

                    _folderOperTypeNames = GetOperationNames( FolderTypeList, true );
                }

                return _folderOperTypeNames;
            }
        }

        /// <summary>
        /// Имя папки, в которой находится поручение при перетаскивании.
        /// (в корневой папке поручений "Все поручения" может быть по любой заслуженной причине много дочерних папок)
        /// </summary>
        private string dragOverFolderName;
        /// <summary>
        /// Имя папки, в которой находится поручение при перетаскивании.
        /// (в корневой папке поручений "Все поручения" может быть по любой заслуженной причине много дочерних папок)
        /// </summary>
        public string DragOverFolderName {
            get {
                // Nothing in this class assigns the drag-over names or IDs. The drag handlers only
                // read them, comparing the names with each other and with SENTITEMS, DRAFTS and
                // INBOXARCHIVE.
                return dragOverFolderName;
            }
            set {
                dragOverFolderName = value;
            }
        }

        /// <summary>
        /// Имя папки, у которой находится папка поручений при перетаскивании
        /// </summary>
        private string baseDragOverFolderName;
        /// <summary>
        /// Имя папки, у которой находится папка поручений при перетаскивании
        /// </summary>
        public string BaseFolderName {
            get {
                return baseDragOverFolderName;
            }
            set {
                baseDragOverFolderName = value;
            }
        }

        /// <summary>
        /// Идентификатор папки, в которой находится папка поручений при перетаскивании
        /// </summary>
        private Guid dragOverFolderId;
        /// <summary>
        /// Идентификатор папки, в которой находится папка поручений при перетаскивании
        /// </summary>
        public Guid DragOverFolderId {
            get {
                // Compared with ParentFolderId and BaseFolderId in the drag handlers, and resolved
                // to a folder through GetInstance to check its archive and user flags.
                return dragOverFolderId;
            }
            set {
                dragOverFolderId = value;
            }
        }

        /// <summary>
        /// Идентификатор папки, у которой находится папка поручений при перетаскивании
        /// </summary>
        private Guid baseDragOverFolderId;
        /// <summary>
        /// Идентификатор папки, у которой находится папка поручений при перетаскивании
        /// </summary>
        public Guid BaseFolderId {
            get {
                return baseDragOverFolderId;
            }
            set {
                baseDragOverFolderId = value;
            }
        }

        /// <summary>
        /// Used only by OnDataDragOver: when it equals DragOverFolderId, dropping a folder is
        /// refused because the folder would stay under the same parent.
        /// </summary>
        private Guid parentDragOverFolderId;
        public Guid ParentFolderId
        {
            get
            {
                return parentDragOverFolderId;
            }
            set
            {
                parentDragOverFolderId = value;
            }
        }

        /// <summary>
        /// Признак того, что папка содержит дочерние папки
        /// </summary>
        public bool HasChildInstructionFolders {
            get {
                // Reads the SUBFOLDERS table that both public constructors add through
                // CreateSubfolders. The internal parameterless constructor does not add that
                // table.
                return Data.Tables["SUBFOLDERS"].Rows.Count > 0;
            }
        }

        /// <summary>
        /// Признак того, что папка содержит поручения
        /// </summary>
        public bool HasChildInstructions {
            get {
                try
                {
                    DataTableCollection tableCol = Data.Tables;
                    DataTable documents = tableCol["INSTRUCTIONS"];
                    // A folder whose data has no INSTRUCTIONS table yet reports no instructions
                    // rather than failing.
                    if (documents == null)
                    {
                        return false;
                    }
                    DataRowCollection rowCol = documents.Rows;
                    return rowCol.Count > 0;
                }
                catch (Exception exc)
                {                    
                    throw exc;
                }
            }
        }

        /// <summary>
        /// Идентификатор родительской папки
        /// Если возвращается Guid.Empty, значит ошибка парсинга входящей строки
        /// </summary>
        public Guid ParentID {
            get {
                // Parses the stored ParentID. Folders at the top of the tree give Guid.Empty, and
                // SelfOrParent relies on that to stop its upward walk.
                return GuidHelper.GetGuid(Attributes["ParentID"]);
            }
        }

        public bool IsRootFolder {
            get
            {
                // Only the mail root and the archive root count here. IsPredefinedFolder is a
                // separate check against the _rootFoldersIDs set.
                return (ID == InstructionConstants.RootFolders.MailRoot || ID == InstructionConstants.RootFolders.ArchiveRoot);
            }
        }

        public bool IsArchiveFolder
        {
            get
            {
                // Reading BaseFolderType can start the lazy parent search. The archive root counts
                // as an archive folder even though its type is not checked.
                return InstructionUtils.IsArchiveInstructionType(BaseFolderType) || ID == InstructionConstants.RootFolders.ArchiveRoot ;
            }
        }

        public bool IsUserFolder
        {
            get
            {                
                // User folders use the AllMail table in GetBaseFolderTableID, the waiting-form
                // path in DeleteFolder, and their own rules when instructions are dragged onto
                // them.
                return BaseFolderType == InstructionType.SendUserInstructionsFolder 
                    || BaseFolderType == InstructionType.SendUserArchiveFolder;
            }
        }

        private string VocabularyListName
        {
            get
            {
                // Picks the vocabulary list that holds this folder. UpdateListData and
                // ToVocabularyListItem depend on it, so it changes when the folder class changes.
                return FolderClass == InstructionConstants.FolderClass.Consolidated
                           ? "CONSOLIDATEDINSTRUCTIONFOLDERS"
                           : "INSTRUCTIONFOLDERS";
            }
        }

        /// <summary>
        /// Вспомогательный идентификатор папки для хранения предвариетльных фильтров на сервере.
        /// Используется только при сохранении папки на сервере.
        /// Смысл - при сохранении папки запомнить ИД временного фильтра, если это последний 
        /// список переменных далее сохраняется в БД.
        /// </summary>
        public Guid FilterID {
            // Stored as a GUID under FILTER. OnAttributeChanged reacts to that attribute name by
            // recomputing the folder class, and SaveObject reads the same attribute as a long.
            get { return Attributes.GetGuid("FILTER"); }
            set { Attributes["FILTER"] = value; }
        }

        /// <summary>
        /// Стратегия поведения папки в зависимости от её класса
        /// </summary>
        protected internal InstructionFolderStrategyBase FolderTypeStrategy { get; internal set; }

        #endregion
       
        #region Constructors

        /// <summary>
        /// Создание новой папки поручений
        /// </summary>
        /// <param name="objectData">Данные с сервера, содержащие полную информацию о папке поручений</param>
        public InstructionFolder(DataRow objectData) : base(objectData)
        {
            // In this constructor the strategy must come first: CreateSubfolders reads Folders()
            // through it.
            log.Debug("Конструктор, принимающий строку данных, вход");

            // With calledFromConstructor = true, only FILTER decides the class: empty means
            // Common, anything else means Consolidated. The class becomes Undefined when the
            // FILTER or ParentID column is missing.
            UpdateTypeStrategy(objectData, true);            

            // Copies the rows that name this folder as parent into a SUBFOLDERS table of this
            // object's data.
            CreateSubfolders();

            // Passing the row lets the type search climb parents through the rows of the same
            // table when neither this folder nor its root is predefined.
            SetFolderType( objectData, this.ID );

            log.Debug("Конструктор, принимающий строку данных, выход");
        }

        /// <summary>
        /// Инициализация по идентификатору
        /// </summary>
        /// <param name="objectID">Идентификатор папки поручений</param>
        public InstructionFolder(long objectID) : base(objectID)
        {
            log.Debug("Конструктор, принимающий идентификатор, вход");

            // FolderClass is already Undefined here, so this goes straight to the switch and
            // installs the base strategy before CreateSubfolders uses it.
            UpdateTypeStrategy(InstructionConstants.FolderClass.Undefined);

            CreateSubfolders();

            // Only the folder's own ID and its root folder are checked here; no table search is
            // possible without a data row.
            SetFolderType( this.ID );

            log.Debug("Конструктор, принимающий идентификатор, выход");
        }

        /// <summary>
        /// Создает выделенную папку поручений (например, для перетаскивания)
        /// </summary>        
        internal InstructionFolder() : base(0)
        {
            // The setter installs the base strategy. This constructor neither adds a SUBFOLDERS
            // table nor computes a folder type.
            FolderClass = InstructionConstants.FolderClass.Undefined; // while default strategy
        }
        #endregion

        protected override void ReceiveData( DataSet objectData, Exception exception, IRuntimeParseDataSchema options )
        {
            // The strategy is updated before the base class processes the data, so its calls into
            // CreateObjectRow, FillReadObjectNode and AdjustRequestOptions go through the strategy
            // that fits the new data.
            UpdateTypeStrategySafe( objectData );
            base.ReceiveData( objectData, exception, options );
        }

        protected override void ReceiveData( DataSet objectData, Guid requestID, IRuntimeParseDataSchema options )
        {
            // Same ordering as the other ReceiveData overload: the class is decided from the first
            // row before the base class parses the data.
            UpdateTypeStrategySafe( objectData );
            base.ReceiveData( objectData, requestID, options );
        }

        protected override void OnAttributeChanged(string name, object value)
        {
            // A changed FILTER can move the folder between Common and Consolidated. It is
            // re-evaluated from the current attribute row as a non-constructor call, so the
            // identity rules run as well.
            if(name == "FILTER")
                UpdateTypeStrategy(AttributeRow, false);
            base.OnAttributeChanged(name, value);
        }

        private void UpdateTypeStrategySafe( DataSet objectData )
        {
            // Null data, data with no tables and a first table with no rows all leave the current
            // strategy in place; only the last two are logged.
            if( objectData == null )
                return;

            if( objectData.Tables.Count == 0 )
            {
                log.Warn( "В данных папки отсутсвуют таблицы" );
                return;
            }

            if( objectData.Tables[ 0 ].Rows.Count == 0 )
            {
                log.Warn( "В главной таблице нет данных папки" );
                return;
            }

            // Only the first row of the first table is used to choose the class.
            DataRow data = objectData.Tables[ 0 ].Rows[ 0 ];
            UpdateTypeStrategy( data, false );
        }

        private void UpdateTypeStrategy(DataRow data, bool calledFromConstructor)
        {
            InstructionConstants.FolderClass type = InstructionConstants.FolderClass.Undefined;
            // Outside a constructor, missing FILTER or ParentID columns log an error and keep the
            // current strategy. Inside a constructor the message is built but not logged, and the
            // class falls through as Undefined.
            if (!data.Table.Columns.Contains("FILTER") || !data.Table.Columns.Contains("ParentID"))
            {
                string msg = String.Format("Не удалось определить стратегию для папки поручений, отсутсвуют минимально необходимые аттрибуты");
                if (!calledFromConstructor)
                {
                    log.Error(msg);
                    return;
                }                
            }
            else
            {
                // Only non-constructor calls apply the identity rules below, and these take
                // precedence over the FILTER rule.
                if (!calledFromConstructor)
                {
                    Guid parent = GuidHelper.GetGuid(data["ParentID"]);
                    Guid current = GuidHelper.GetGuid(data["ID"]);

                    // A row whose ID differs from this already identified object is treated as
                    // Consolidated without looking at FILTER.
                    if (UID != Guid.Empty && current != UID) //Объект уже существует и загружается 2-й раз
                    {
                        type = InstructionConstants.FolderClass.Consolidated;
                    }
                    else if (_rootFoldersIDs.Contains(current.ConvertToInt()) || _rootFoldersIDs.Contains(current.ConvertToInt()))
                        type = InstructionConstants.FolderClass.Common;
                    else
                    {
                        // The base folder is the UID of the parent's root folder, or the folder's
                        // own ID when it has no parent. For example, a row with an empty ParentID
                        // gets base_folder = current and becomes Common. A folder under a parent
                        // whose root has a different UID stays Undefined and is decided by FILTER.
                        Guid base_folder;
                        if (parent != Guid.Empty)
                        {
                            // Resolving the parent can load it from the server, and
                            // GetRootInstructionFolder may load further ancestors.
                            InstructionFolder parentFolder = InstructionFolder.GetInstance(new CompoundKey(parent));
                            base_folder = parentFolder.GetRootInstructionFolder().UID;
                        }
                        else //т.е. это не предопределенная папка?
                        {
                            base_folder = current;
                        }
                        if (base_folder == current)
                            type = InstructionConstants.FolderClass.Common;
                    }
                }
                
                if (type == InstructionConstants.FolderClass.Undefined)
                {
                    // Rule used by constructors and by any non-constructor case left Undefined: an
                    // empty filter gives Common, any other filter gives Consolidated.
                    Guid filter = GuidHelper.GetGuid(data["FILTER"]);
                    //Если непредопределенная папка не имеет фильтра => он ей не понадобиться...
                    if (filter == Guid.Empty)
                        type = InstructionConstants.FolderClass.Common;
                    else
                        type = InstructionConstants.FolderClass.Consolidated;
                }
            }

            // Goes through the property setter, so the strategy object is rebuilt even when the
            // class did not change.
            FolderClass = type;
        }

        private void UpdateTypeStrategy(InstructionConstants.FolderClass folderClass)
        {
            // When the class differs, the setter stores it and calls this method again. The second
            // call finds the classes equal and reaches the switch, so each call builds one
            // strategy.
            if (FolderClass != folderClass) 
            {
                FolderClass = folderClass;
                return;
            }

            // Undefined, and any value not listed, installs the base strategy, whose Filter is
            // null and whose folder list is INSTRUCTIONFOLDERS.
            switch (folderClass)
            {
                case InstructionConstants.FolderClass.Consolidated:
                    FolderTypeStrategy = new ConsolidatedInstructionFolderStrategy(this);                    
                    break;
                case InstructionConstants.FolderClass.Common:
                    FolderTypeStrategy = new CommonInstructionFolderStrategy(this);                    
                    break;
                case InstructionConstants.FolderClass.CommonUser:
                    FolderTypeStrategy = new CommonUserInstructionFolderStrategy(this);
                    break;
                case InstructionConstants.FolderClass.ConsolidatedUser:
                    FolderTypeStrategy = new ConsolidatedUserInstructionFolderStrategy(this);
                    break;
                default:
                    FolderTypeStrategy = new InstructionFolderStrategyBase(this);
                    break;
            }            
        }

        private void SetFolderType( DataRow objectData, long selectionFolderId )
        {
            InstructionType baseFolderType;
            // Order of checks: first the folder's own ID, then the UID of its root folder, then a
            // parent-by-parent search through the row's table. A null search result leaves the
            // type unset, and BaseFolderType then answers Incoming.
            if( InstructionUtils.DetectPredefinedFolderType( selectionFolderId, out baseFolderType ) )
                baseInstructionFolderType = baseFolderType;
            else
            {
                InstructionFolder rootFolder = GetRootInstructionFolder();
                // A root UID that converts to 0 is skipped, so the table search runs instead.
                long predefinedRootFolderId = rootFolder.UID.ConvertToLong();

                if( predefinedRootFolderId != 0 )
                    if( InstructionUtils.DetectPredefinedFolderType( predefinedRootFolderId, out baseFolderType ) )
                    {
                        baseInstructionFolderType = baseFolderType;
                        return;
                    }

                // Without a ParentID column the search could not climb, so the type is left unset.
                if( !objectData.Table.Columns.Contains( "ParentID" ) )
                    return;

                baseInstructionFolderType = GetFolderTypeRecursive( objectData, selectionFolderId, 0 );
            }
        }

        private void SetFolderType( long selectionFolderId )
        {
            // The same first two checks as the overload above, but with no table search, so a
            // folder whose type comes only from a deeper ancestor keeps no type.
            InstructionType baseFolderType;
            if( InstructionUtils.DetectPredefinedFolderType( selectionFolderId, out baseFolderType ) )
                baseInstructionFolderType = baseFolderType;
            else
            {
                InstructionFolder rootFolder = GetRootInstructionFolder();
                long predefinedRootFolderId = rootFolder.UID.ConvertToLong();

                if( predefinedRootFolderId != 0 )
                    if( InstructionUtils.DetectPredefinedFolderType( predefinedRootFolderId, out baseFolderType ) )
                        baseInstructionFolderType = baseFolderType;
            }
        }

        // Рекурсивный переход по вышестоящим папкам в поисках первой предопределенной папки. Без ограничения выглядит дорого.
        private InstructionType? GetFolderTypeRecursive( DataRow objectData, long folderId, int level )
        {
            // Each level checks the folder ID, finds its row in the table of objectData, resolves
            // the parent through GetInstance and checks the parent. For F under P under a
            // predefined Q: the call for F at level 0 finds P not predefined, and the call for P
            // at level 1 finds parent Q and returns Q's type. If P's row is not in the same table,
            // the result is null.
            log.DebugFormat( "GetFolderTypeRecursive. folder={0}, level={1}", folderId, level );

            InstructionType folderType;
            if( InstructionUtils.DetectPredefinedFolderType( folderId, out folderType ) )
            {
                log.DebugFormat( "GetFolderTypeRecursive. folder={0}, type={1}", folderId, folderType );
                return folderType;
            }

            DataRow folder = SeekById( objectData, folderId );
            if( folder == null )
                return null;

            InstructionFolder parentFolder = GetInstance( new CompoundKey( folder.AsLong( "ParentID" ) ) );
            // A parent that cannot be resolved, or has a non-positive ID, ends the search with
            // null rather than an exception.
            if( parentFolder == null || parentFolder.ID <= 0 )
            {
                log.WarnFormat( "ParentID is not valid for folder={0}", folderId );
                return null;
            }
            if( InstructionUtils.DetectPredefinedFolderType( parentFolder.ID, out folderType ) )
            {
                log.DebugFormat( "GetFolderTypeRecursive. folder={0}, type={1}", folderId, folderType );
                return folderType;
            }
            // The depth limit of 1000 stops endless recursion when parent links form a cycle.
            if( level > 1000 )
            {
                log.WarnFormat( "Possible Stack overflow for folder={0}", folderId );
                return null;
            }

            return GetFolderTypeRecursive( objectData, parentFolder.ID, level + 1 );
        }

        private static DataRow SeekById( DataRow objectData, long folderID )
        {
            // ID 0 never matches a row.
            if( folderID == 0 )
                return null;

            DataTable dataToSearch = objectData.Table;

            // When the table's primary key is exactly the ID column, the search value is first
            // converted to that column's type so the key lookup can match. Any other key layout
            // falls back to searching the ID column.
            if( dataToSearch.PrimaryKey.Length == 1
                && dataToSearch.PrimaryKey[0].ColumnName == "ID" )
            {
                object search_id = DataSetTools.ConvertToColumnType( folderID, dataToSearch.PrimaryKey[0] );
                return dataToSearch.Rows.FindEx( search_id );
            }
            else
                return dataToSearch.Find( "ID", folderID );
        }

        public static bool IsFolderOfClass(object obj, InstructionConstants.FolderClass folderClass)
        {
            // Null and any object that is not an InstructionFolder give false.
            if (!(obj is InstructionFolder)) return false;

            return ( obj as InstructionFolder ).FolderClass == folderClass;
        }

        public static bool IsInstructionFolderType(string entityName)
        {
            // The comparison is exact and case-sensitive, and entityName must not be null because
            // Equals is called on it.
            return entityName.Equals("INSTRUCTIONFOLDER") ||
                   entityName.Equals("ABSTRACTINSTRUCTIONFOLDER") ||
                   entityName.Equals("CONSOLIDATEDINSTRUCTIONFOLDER");
        }

        public Filter Filter {
            get
            {
                // Delegates to the strategy; the base strategy returns null.
                return FolderTypeStrategy.Filter;
            }
        }

        #region Переопределение методов, определяющих поведение для данного объекта

        protected override void InvalidContentAccess(string listName, ContentFailReason reason)
        {
            // Не надо пытаться загружать данные, это не скорость...
        }

        #endregion

        #region Реализации абстрактных и виртуальных методов

        /// <summary>
        /// Дополняет строковую переменную Data структурой подпапок. Функция нужна для оптимизации загрузки папок поручений с числом папок >4000
        /// Для папки поручений создавался поток, в котором шел опрос подпапок по всем их ID, в результате форма грузилась никак (или очень долго ~ несколько десятков секунд)
        /// </summary>
        private void CreateSubfolders()
        {
            // Takes the full folder list from the strategy and keeps only rows whose ParentID
            // equals this folder's ID. Clone copies the schema only.
            DataTable f = Folders()._GetContent();
            DataRow[] contentRows = f.SelectEqual( "ParentID", ID );
            DataTable subFolders = f.Clone();
            subFolders.TableName = "SUBFOLDERS";

            // The table is added to Data before rows are imported. Adding a second table named
            // SUBFOLDERS to the same DataSet would throw, so this runs once per object.
            Data.Tables.Add( subFolders );

            foreach( DataRow row in contentRows )
                subFolders.ImportRow( row );
        }

        public override ISchemaProvider GetListSchema(string listName)
        {
            log.Debug("Метод GetListSchema, вход");

            // Only the INSTRUCTIONS list gets a provider from this class; other lists use the base
            // lookup.
            if (listName != "INSTRUCTIONS")
            {
                return base.GetListSchema(listName);
            }

            // Built once on first request; after that the same provider is returned unless
            // AcceptParent replaces it.
            if (Provider == null)            
                Provider = new PlainSchemaProvider(CreateDefaultSchema());

            log.Debug("Метод GetListSchema, выход");

            return Provider;
        }

        public void AcceptParent(IObjectList parentFolder) {
            log.Debug("Метод AcceptParent, вход");

            // Replaces the provider with the parent list's schema. If this runs before the first
            // GetListSchema call, the default schema is never built.
            providerRef = parentFolder.Schema;
            log.Debug("Метод AcceptParent, выход");
        }

        private IDictionary<string, AttributeInfo> CreateDefaultSchema()
        {
            log.Debug("Метод CreateDefaultSchema, вход");
            log.Debug("Метод CreateDefaultSchema, выход");
            // Builds the schema for the INSTRUCTION entity from two named attribute groups through
            // the session's repository manager.
            return SchemaBuilder.CreateSchema("INSTRUCTION", "ListItemClient", "DefaultAttributesClient",
                                     SessionContext.CurrentContext.RepositoryManager);
        }

        private void LoadFolderData( ILoadSchema loadSchema, IConstraint loadConstraint, bool sync, int objectID,
                                     DataSetCallback dataSetCallback )
        {
            // If the load schema has an INSTRUCTIONS child, the folder contents are requested with
            // the folder's BaseFolderType, an unbounded row range (-1, -1) and the child's group
            // and members. Otherwise the given constraint is replaced by an ID equality, so only
            // the folder row itself is requested.
            if( loadSchema.ChildsByName != null && loadSchema.ChildsByName.ContainsKey( "INSTRUCTIONS" ) )
            {
                //Если загружаем содержимое папки, то грузим его специальным методом
                IChildSchema childSchema = loadSchema.ChildsByName[ "INSTRUCTIONS" ];
                DataSource.GetInstructionsList( BaseFolderType, objectID, -1, -1,             // entityType, objectId, startRow, endRow,
                                                childSchema.EntityGroup, childSchema.EntityMembersName, // entityGroup, membersList,
                                                ConstraintSaver.ConstraintSave( loadConstraint ), dataSetCallback, sync );    // constraint, dataSetCallback, requestID
            }
            else
            {
                //Иначе, загружаем по простой схеме
                loadConstraint = new AttributeConstraint( ConstraintOperations.Equal, Entity.GetAttribute( "ID" ),
                                                          objectID, false, false );
                // DataSource будет перенаправлять на нужную службу
                DataSource.GetObjectsList( ObjectType, -1, -1,
                                           loadSchema.EntityGroup, loadSchema.EntityMembersName,
                                           ConstraintSaver.ConstraintSave( loadConstraint ),
                                           null, dataSetCallback, sync );
            }
        }

        #endregion

        #region Реализация IPublicBusinessObject


        public override string OperTypeNewObject {
            // Operation type names: the new-object name is passed to CreateObject, and the edit
            // name to UpdateObjectEx.
            get { return "NEWMAILFOLDER"; }
        }

        public override string OperTypeEditObject {
            get { return "EDITMAILFOLDER"; }
        }

        public override string OperTypeDeleteObject {
            get { return "DELMAILFOLDER"; }
        }

        public override void SaveObject() {
            // A null window means the edit path of SaveObject asks for a waiting form.
            SaveObject( null );
        }

        public void SaveObject( IWindowInfo windowInfo ) {
            // Local changes are applied before either branch reads Attributes.
            SaveLocally();

            // The vocabulary lists are put into bulk update while the new folder is created and
            // registered. The update ends even when creation throws.
            if( State == ObjectState.New ) {
                ( ( IViewableObject )VocabulariesLists.Instance ).BeginUpdate();
                try {
                    NameValueCollection attributes = new NameValueCollection();
                    // The server receives only these values: Name, ParentID and ID as integers,
                    // OwnerID of the current user, FILTER only when positive, and OperTypes.
                    // Reading FolderTypeList can load that attribute first.
                    attributes.Add( "Name", ( string ) Attributes[ "Name" ] );
                    attributes[ "ParentID" ] = Attributes.GetLong( "ParentID" ).ToString();
                    long curUser = ObjectManager.Instance.CurrentUser.UserID;
                    attributes[ "OwnerID" ] = curUser.ToString( CultureInfo.InvariantCulture );
                    attributes[ "ID" ] = Attributes.GetLong( "ID" ).ToString( CultureInfo.InvariantCulture );
                    long filterID = Attributes.GetLong( "FILTER" );
                    if( filterID > 0 )
                        attributes[ "FILTER" ] = filterID.ToString( CultureInfo.InvariantCulture );
                    attributes[ "OperTypes" ] = FolderTypeList;
                    Guid new_id = Guid.Empty;
                    // An empty GUID result is treated as failure and raises LoggedException; the
                    // finally block still ends the bulk update.
                    new_id = ( Guid ) BusinessObject.DataSource.CreateObject( OperTypeNewObject, "ABSTRACTINSTRUCTIONFOLDER", attributes );                
                    if( new_id != Guid.Empty )
                        DataSaved( new_id );
                    else
                        throw new LoggedException("Ошибка при создании папки поручений", log);
                }
                finally {
                    ( ( IViewableObject )VocabulariesLists.Instance ).EndUpdate();
                }
            }
            else
            {
                // Сервер должен вернуть событие завершения асинхронной операции (она может закончиться как с ошибкой, так и удачей)
                // в котором пакетом пришла строка обновлений от сервера - данные попадают уже на обработку в ObjectsDataHandler и пока непонятно,
                // не создадим ли мы тем самым двойного обновления данных
                
                bool needWaitForm = windowInfo == null;

                // The lambda receives the sync flag and completion callback from
                // CallMethodWithWaitingForm and sends the current object data under the edit
                // operation.
                Action<bool,VoidCallback> updateInstructionFolder =
                    (s,x) => DataSource.UpdateObjectEx( UID, OperTypeEditObject, FillObjectData(), s, x );
                // Errors are logged and shown, but DataSaved(UID) runs in both outcomes, so the
                // list row is refreshed and ObjectSaved fires even after a failed update.
                VoidCallback prog = delegate(Exception e)
                {
                    if( e != null )
                    {
                        log.Warn( "Не удалось выполнить операцию над папкой поручений: folderID=" + ID, e );
                        ResourceMessageBox.ShowError( windowInfo, "errUnexpected" );
                    }
                    DataSaved( UID );
                };
                BusinessLayerContextProvider.BusinessContext.Application.CallMethodWithWaitingForm( updateInstructionFolder, needWaitForm,
                                                                       windowInfo,
                                                                       "msgWaitFormDistribInstr", prog );
            }
        }
        #endregion

        public bool LockInstructionFolder()
        {
            // Locks by UID and returns whatever DataSource reports.
            return BusinessObject.DataSource.LockObject( ( Guid ) UID );
        }

        public bool UnLockInstructionFolder()
        {
            // Counterpart of LockInstructionFolder, also by UID.
            return BusinessObject.DataSource.UnlockObject( ( Guid ) UID );
        }

        /// <summary>
        /// 	<para>После создания новой папки мы должны
        ///             1. Добавить её в список всех папок
        ///             2. Сохранить ид на сервере в свойство папки</para>
        /// </summary>
        private void DataSaved(Guid folderId)
        {
            // The container list's table is updated below, so a folder outside any container
            // cannot finish saving.
            if (ContainerList == null || ContainerList.Container == null)
            {
                throw new Exception("Метод DataSavedForNewObject, выход, не найден контейнер или родительский список");
            }

            // A new folder arrives with the server-assigned GUID. The ID attribute is swapped,
            // while the old ID is kept to find the old row and to re-register the object.
            Guid oldID = Attributes.GetGuid("ID");
            Guid newID = folderId;
            if (oldID != newID)
            {
                SetTempAttribute("ID", newID);
            }

            DataTable dt = ContainerList._GetContent();
            // The row is looked up by the old ID; if none exists, for example for a new folder, a
            // new detached row is created.
            DataRow dr = DataSetTools.FindEx(dt.Rows, oldID);
            if (dr == null)
            {
                dr = dt.NewRow();
            }

            dt.BeginLoadData();

            dr.BeginEdit();
            string key;
            object val;
            // Only attributes with a matching column whose value differs are written; null becomes
            // DBNull. A value the column cannot take is logged with its key and rethrown.
            foreach( var kvp in Attributes ) {
                key = kvp.Key.ToString();
                val = kvp.Value;
                if (kvp.Value == null)
                {
                    val = DBNull.Value;
                }
                if (dt.Columns.Contains(key) && !CommonUtils.CompareByValue(dr[key], val))
                {
                    try
                    {
                        dr[key] = val;
                    }
                    catch (Exception)
                    {
                        log.ErrorFormat("DataSaved. FolderID={0}, oldID={1}. key=[{2}], val=[{3}]", folderId, oldID, key, val);
                        throw;
                    }
                }
            }
            dr.EndEdit();
            try
            {
                // A newly created row is inserted at the top of the table. An insert failure is
                // logged and not rethrown.
                if (dr.RowState == DataRowState.Detached)
                {
                    dt.Rows.InsertAt(dr, 0);
                }
            }
            catch (Exception exc)
            {
                log.Error("Ошибка при добавлении записи в таблицу!", exc);

            }
            dt.EndLoadData();

            // Accepting the changes on both the row and the attributes leaves nothing pending,
            // matching the Unchanged state set below.
            dr.AcceptChanges();
            Attributes.AcceptChanges();

            // The factory moves the registration from the old ID to the current one.
            Factory.ReregisterObject( this, oldID );
            // The container name is passed on; UpdateListData acts only when that name is
            // SUBFOLDERS.
            UpdateListData(ContainerList.Name, AttributeRow);

            State = ObjectState.Unchanged;
            // After saving, the simple attribute group is reloaded from the server before
            // listeners are told the object was saved.
            LoadGeneric(ServerTypes.GroupAttributes.groupSimple);
            FireObjectSaved();
        }

        protected override IModifiableRuntimeObjectList GetContainerList(string childName, string entityName)
        {
            log.Debug("Метод GetContainerList");
            // Only children of this folder's own entity type get a container; the list is looked
            // up in the vocabulary lists by child name.
            if (entityName != ObjectType)
                return null;
            return VocabulariesLists.Instance[childName].Cast<IModifiableRuntimeObjectList>(true);
        }

        #region Server requests

        public bool IsPredefinedFolder()
        {
            // The numeric ID is cast to int and checked against the predefined set.
            return _rootFoldersIDs.Contains( ( int )ID );
        }

        public static bool IsPredefinedFolder(Guid folder)
        {
            // The GUID is converted to an int before the same set lookup.
            int folderId = folder.ConvertToInt();
            return _rootFoldersIDs.Contains( folderId );
        }

        public void DeleteFolder() {
            DeleteFolder( null );
        }

        public void DeleteFolder( IWindowInfo windowInfo ) {
            Action<bool, VoidCallback> removeFolder = 
                        ( s, x ) => base.DeleteObject( "ABSTRACTINSTRUCTIONFOLDER", s, x );

            // Non-user folders, and calls with no window, delete directly through the base class
            // without a waiting form or error dialog.
            if( !IsUserFolder || windowInfo == null )
            {
                base.DeleteObject( "ABSTRACTINSTRUCTIONFOLDER" );
                return;
            }

            VoidCallback prog = delegate( Exception e ) {
                if( e != null )
                {
                    log.Warn( "Не удалось выполнить операцию над папкой поручений: folderID=" + ID, e );
                    ResourceMessageBox.ShowError( windowInfo, "errUnexpected" );
                }
            };
            // For user folders the delete runs through CallMethodWithWaitingForm with false as its
            // flag, and the callback only reports errors.
            BusinessLayerContextProvider.BusinessContext.Application.CallMethodWithWaitingForm( removeFolder, false, windowInfo,
                                                                   "msgWaitFormDistribInstr", prog );
        }
        #endregion

        public override void DeleteObject()
        {
            // Predefined folders cannot be deleted. Others go to DeleteFolder(null), which always
            // takes the direct path.
            if (IsPredefinedFolder())
            {
                throw new IllegalOperationException("Запрещенная операция удаления системной папки " + FolderName, log);
            }
            DeleteFolder( null );
        }

        #region Реализация Store

        public override StoreResult Store() {
            // Returns Succeed only when SaveObject finishes; any exception is logged and rethrown,
            // so no failure result is ever returned.
            try {
                SaveObject();
                return StoreResult.Succeed;
            }
            catch( Exception ex ) {
                log.Error( "В процессе сохранения папки сообщений произошла ошибка", ex );
                throw;
            }
        }

        #endregion

        public InstructionFolder GetRootInstructionFolder()
        {
            return GetRootInstructionFolder( this );
        }

        public static InstructionFolder GetRootInstructionFolder(InstructionFolder folder)
        {
            // Walks up while the parent is neither the mail root nor the archive root, so
            // rootFolder ends as the child of that root. For folder → P → MailRoot, P is returned
            // if P is a root or predefined, otherwise the mail root folder. A folder with no
            // resolvable parent returns itself.
            InstructionFolder rootFolder = folder;
            InstructionFolder parentFolder = GetParentFolder( folder );
            if( parentFolder != null )
                while( ( parentFolder.ID != InstructionConstants.RootFolders.MailRoot ) &&
                       ( parentFolder.ID != InstructionConstants.RootFolders.ArchiveRoot ) ) {
                    rootFolder = parentFolder;
                    parentFolder = parentFolder.GetParentFolder();
                    if( parentFolder == null ) {
                        break;
                    }
                }
            // When the walk stops at a non-predefined folder, the parent it stopped on (a root, or
            // the last resolved ancestor) is used instead.
            if( !( rootFolder.IsRootFolder || IsPredefinedFolder( rootFolder.UID ) ) &&
                parentFolder != null ) rootFolder = parentFolder;
            return rootFolder;
        }

        protected InstructionFolder GetParentFolder()
        {
            return GetParentFolder(this);
        }

        protected static InstructionFolder GetParentFolder( InstructionFolder folder )
        {
            // Получить всю информацию по папке поручений
            folder.EnsureMode( ServerTypes.GroupAttributes.groupFull );

            Guid parId = folder.ParentID;
            // A parent is looked for in the common list, then in the consolidated list. A parent
            // that is in neither list and is not predefined gives null, which ends the upward walk
            // in GetRootInstructionFolder.
            if( VocabulariesLists.Instance[ "INSTRUCTIONFOLDERS" ].Contains( parId ) )
                return ( InstructionFolder ) VocabulariesLists.Instance[ "INSTRUCTIONFOLDERS" ][ parId ];
            if( VocabulariesLists.Instance[ "CONSOLIDATEDINSTRUCTIONFOLDERS" ].Contains( parId ) )
                return ( InstructionFolder ) VocabulariesLists.Instance[ "CONSOLIDATEDINSTRUCTIONFOLDERS" ][ parId ];
            if( !_rootFoldersIDs.Contains( parId.ConvertToInt() ) )
                return null;
            return GetInstance( new CompoundKey( parId ) );
        }

        /// <summary>
        /// Поиск папки поручений по идентификатору
        /// </summary>
        /// <param name="folderID">Идентификатор папки поручений</param>
        /// <returns>Найденную папку поручений</returns>
        public static InstructionFolder GetInstance(CompoundKey folderID) {
            IBusinessObject folder;
            // Lookup order: common vocabulary list, consolidated list, factory cache under each
            // entity name, and finally a full load as INSTRUCTIONFOLDER.
            folder = VocabulariesLists.Instance["INSTRUCTIONFOLDERS"][folderID];
            if (folder == null)
            {
                folder = VocabulariesLists.Instance["CONSOLIDATEDINSTRUCTIONFOLDERS"][folderID];
                if (folder == null)
                {
                    folder = Factory.FindBusinessObject(folderID, "INSTRUCTIONFOLDER");
                    if (folder == null)
                    {
                        folder = Factory.FindBusinessObject(folderID, "CONSOLIDATEDINSTRUCTIONFOLDER");
                        if (folder == null)
                        {
                            folder = GetInstance(folderID, "INSTRUCTIONFOLDER", ServerTypes.GroupAttributes.groupFull);
                        }
                    }
                }
            }
            return (InstructionFolder) folder;
        }

        /// <summary>
        /// 	<para>Возвращает значение производственной таблицы в зависимости от типа папки</para>
        /// </summary>
        /// <returns></returns>
        public Guid GetBaseFolderTableID()
        {
            Guid tableId = Guid.Empty;
            // User and root folders use the all-mail table. Otherwise Incoming and
            // IncomingDistributionInstruction both map to Inbox, Outgoing to SentItems, and every
            // other type to DOCUMENTS.
            if( IsUserFolder || IsRootFolder)
            {
                tableId = GuidHelper.GetGuid( Constants.Table.AllMail );
            }
            else
            {
                switch( BaseFolderType )
                {
                    case InstructionType.Incoming:
                        tableId = GuidHelper.GetGuid( Constants.Table.Inbox );
                        break;
                    case InstructionType.Outgoing:
                        tableId = GuidHelper.GetGuid( Constants.Table.SentItems );
                        break;
                    case InstructionType.IncomingDistributionInstruction:
                        tableId = GuidHelper.GetGuid( Constants.Table.Inbox );
                        break;
                    default:
                        tableId = GuidHelper.GetGuid( Constants.Table.DOCUMENTS );
                        break;
                }
            }
            return tableId;
        }

        /// <summary>
        /// Определяет идентификатор папки "Все поручения"" в зависимости от типа папки поручений
        /// </summary>
        /// <returns>Идентификатор папки "Все поручения"</returns>
        public int GetBaseFolderID()
        {
            // Reads BaseFolderType, so this can start the lazy type search.
            int folderID = InstructionUtils.DetermineBaseFolderID(BaseFolderType);
            return folderID;
        }

        /// <summary>
        /// Конвертирует папку к запросу соответствующего списка по стандартному списку. конструктор для простоты использования мы задействуем конструктор по умолчанию
        /// </summary>        
        public VocabularyListItem ToVocabularyListItem()
        {
            // The list name follows the folder class, so a Consolidated folder points to
            // CONSOLIDATEDINSTRUCTIONFOLDERS.
            return new VocabularyListItem { ID = ModelKey, ListName = VocabularyListName };
        }

        #region Статические резолверы папок поручений

        /// <summary>
        /// 	<para>Возвращает папку поручений. Когда грузятся дочерние папки поручений, то колличество уровней дочерних папок неограничено, н о мы не ищем папку в глубь, если не находим папку в видимом списке, попробуем загрузить её.</para>
        /// </summary>
        /// <param name="id">ID Папки поручений</param>
        /// <param name="loadMode">ServerTypes.GroupAttributes.groupFull : Как грузить папку, если будет не найдена в видимом списке</param>
        /// <returns></returns>
        public static InstructionFolder GetInstance(CompoundKey id, ServerTypes.GroupAttributes loadMode) {
            // Unlike the one-argument GetInstance, this skips the factory cache and loads with the
            // given group when neither vocabulary list has the folder.
            InstructionFolder folder = ( InstructionFolder )VocabulariesLists.Instance[ "INSTRUCTIONFOLDERS" ][ id ];
            if( folder == null )
                folder = (InstructionFolder) VocabulariesLists.Instance["CONSOLIDATEDINSTRUCTIONFOLDERS"][id];

            if( folder != null )
                return folder;

            return (InstructionFolder) GetInstance(id, "INSTRUCTIONFOLDER", loadMode);
        }

        public static InstructionFolder GetByID( Guid folderID )
        {
            InstructionFolder folder = ( InstructionFolder )ObjectManager.Instance.GetBusinessObject( folderID, "INSTRUCTIONFOLDER" );
            // A folder still in New state has no loaded data, so its basic attribute group is
            // loaded before it is returned.
            if( folder.State == ObjectState.New )
                folder.Load( new LoadSchema( ServerTypes.GroupAttributes.groupBasic, null, null ), null, true, null, null );

            return folder;
        }

        #endregion

        protected override StorableObject CreateObjectInstance(string listName, DataRow data) {
            log.Debug("Метод CreateObjectInstance");
            // A new subfolder takes its allowed operation types from the nearest predefined
            // ancestor, found by walking Parent upward. Without one it keeps the types of its row.
            if (listName == "SUBFOLDERS") {
                // The new subfolder is built by the base class first, and then its type list is
                // overwritten.
                var newfolder = (InstructionFolder) base.CreateObjectInstance(listName, data);

                InstructionFolder tfolder = this;
                // Parent resolves through GetParentFolder, which returns null for an unresolvable
                // parent; the walk then ends and the row's own type list is kept.
                while (tfolder != null && !tfolder.IsPredefinedFolder())
                    tfolder = (InstructionFolder)tfolder.Parent;

                if (tfolder != null)
                    newfolder.FolderTypeList = InstructionFolderTypesHelper.FormatTypeList((int)tfolder.ID);

                return newfolder;
            }
            return base.CreateObjectInstance(listName, data);
        }

        protected override void UpdateListData(string listName, DataRow newObject)
        {
            log.Debug("Метод UpdateListData, вход");
            if ("SUBFOLDERS" == listName)
            {
                // The copy is renamed to the vocabulary list name so that ParseData merges the row
                // into INSTRUCTIONFOLDERS or CONSOLIDATEDINSTRUCTIONFOLDERS. Other list names are
                // ignored, and the base implementation is not called.
                DataTable t = newObject.Table.Copy();
                t.TableName = VocabularyListName;
                VocabulariesLists.Instance.ParseData(t, ParseDataOptions.Default);                 
            }
            log.Debug("Метод UpdateListData, выход");
        }

// ReSharper disable InconsistentNaming
        /// <summary>
        /// 	<para>Переносит папку поручений в указанную</para>
        /// </summary>
        /// <param name="folder"></param>
        public void Move(IMessageFolder folder) {
            // The argument is the folder being moved; this folder becomes its new parent.
            if (folder == null)
            {
                ArgumentNullException error = new ArgumentNullException("Instruction Folder");
                log.Error("Не задана папка, которую нужно переместить", error);
                throw error;
            }
            // Full attributes are loaded first so the class and ID checks use current data.
            folder.LoadGeneric(ServerTypes.GroupAttributes.groupFull);
            // The predefined check applies only when the moved folder's class is Common.
            if (IsFolderOfClass(folder, InstructionConstants.FolderClass.Common))
            {
                var cfolder = (folder as InstructionFolder);
                if (cfolder.IsPredefinedFolder())
                {
                    throw new IllegalOperationException("Запрещенная операция перемещения системной папки " + cfolder.FolderName, log);
                }
            }
            // Что бы переместить папку
            //  1) поменять родителя у папки
            //  то есть
            //  1.1) сохранить новую папку

            folder.Attributes["ParentID"] = ID;
            // Moving is only a ParentID change on the moved folder followed by its own save.
            folder.SaveObject();
        }
// ReSharper restore InconsistentNaming

        /// <summary>
        /// 	<para>Загружает сообщения внутри папки</para>
        /// </summary>
        public void LoadMessages() {
            Messages.Load("Full");
        }

        #region IProfileItem memebers
        /// <summary>
        ///   <para>Представляет имя папки.</para>
        /// </summary>
        public string FolderName
        {
            get
            {
                // The Name attribute must be present; a null value would throw here.
                return Attributes[ "Name" ].ToString();
            }
            set
            {
                // Empty names are rejected before the predefined check, and predefined folders
                // cannot be renamed.
                if( string.IsNullOrEmpty( value ) ) throw new ArgumentException( "Имя папки не может быть пустым" );
                if( IsPredefinedFolder() )
                {
                    throw new IllegalOperationException( "Запрещенная операция переименования системной папки " + FolderName, log );
                }
                Attributes[ "Name" ] = value;
            }
        }

        /// <summary>
        ///   <para>Представляет родительскую папку.</para>
        /// </summary>
        public IMessageFolder Parent
        {
            // May load full attributes and may return null when the parent cannot be resolved.
            get { return GetParentFolder(); }
            set
            {
                if( value == null ) throw new ArgumentNullException( "InstructionFolder.Parent" );
                if( IsPredefinedFolder() )
                {
                    throw new IllegalOperationException( "Запрещенная операция определения родителя системной папки " + FolderName, log );
                }
                // The parent's UID is stored as ParentID, and predefined folders cannot be
                // re-parented.
                Attributes[ "ParentID" ] = value.UID;
            }
        }

        /// <summary>
        ///   <para>Представляет подпапки.</para>
        /// </summary>
        public IModifiableList<IMessageFolder> SubFolders
        {
            get
            {
                // The SUBFOLDERS child list, cast to the message-folder list interface.
                return (IModifiableList<IMessageFolder>)this["SUBFOLDERS"];
            }
        }
        #endregion

        #region Свойства реализации IMessageFolder

        /// <summary>
        ///   <para>Коллекция сообщений, содержащихся в папке.</para>
        /// </summary>
        public IObjectList<IMessage> Messages
        {
            // The internal list holding the folder's instructions, cast to the message list
            // interface.
            get { return ( IObjectList<IMessage> )InternalList; }
        } 
        #endregion

        /// <summary>
        /// 	<para>Проверяет, что объект test, является 'предком' или самим объектом для объекта guid по таблице table</para>
        /// </summary>
        /// <param name="guid"></param>
        /// <param name="test"></param>
        private bool SelfOrParent(Guid guid, Guid test, DataTable table)
        {
            // Climbs from guid through ParentID links and returns true once it meets test. In
            // OnDataDragOver, guid is the drop target and test is the dragged folder, so true
            // means the dragged folder is the target or one of its ancestors. An empty GUID, as at
            // the top of the tree, ends the climb with false.
            if (Guid.Empty == guid || Guid.Empty == test)
                return false;

            if (guid == test)
                return true;

            if (null == table)
                table = VocabulariesLists.Instance["INSTRUCTIONFOLDERS"]._GetContent();

            // Rows are searched in the given table first, then in the consolidated list. The
            // original table is passed on to each recursive call.
            DataRow row = table.Rows.FindEx(guid);
            DataTable cTable;
            if (null == row)
            {
                cTable = VocabulariesLists.Instance["CONSOLIDATEDINSTRUCTIONFOLDERS"]._GetContent();
                row = cTable.Rows.FindEx(guid); 
                if (null == row)
                    return false;
            }
            Guid parent = GuidHelper.GetGuid(row[ "ParentID" ]);

            return SelfOrParent(parent, test, table);
        }

        private static IIdentifiableBusinessObject[] ValidateData(object data)
        {
            // Returns null for non-enumerable data, for any item that is not an
            // IIdentifiableBusinessObject, for mixed types and for an empty result. Null items are
            // skipped.
            IEnumerable enm = data as IEnumerable;

            if (enm == null)
                return null;

            var list = new List<IIdentifiableBusinessObject>();
            Type type = null;
            foreach (object obj in enm)
            {
                if (obj == null)
                    continue;

                var current = obj as IIdentifiableBusinessObject;
                if (current == null)
                {
                    log.DebugFormat("ValidateData. Все объекты должны быть наследниками IIdentifiableBusinessObject: {0}", obj.GetType().FullName);
                    return null;
                }

                if (type == null)
                {
                    type = current.GetType();
                }
                else
                {
                    // Runtime types must match exactly, so a base type and a subclass in the same
                    // drag are rejected.
                    if (type != current.GetType())
                    {
                        log.WarnFormat("ValidateData. Работа с разнородным массивом бизнес-объектов НЕ поддерживается: {0} и {1}", type.FullName, current.GetType().FullName);
                        return null;
                    }
                }

                list.Add(current);
            }

            if (list.Count == 0)
                return null;

            return list.ToArray();
        }


        // Для перетаскивания элементов в список папок поручений
        public override void OnDataDragOver(DragEventArgs e, IDocumentViewDocument sourceFolder, IWindowInfo owner)
        {
            // The drag effect is left unchanged when validation fails or when no branch below
            // matches.
            IIdentifiableBusinessObject[] objs = ValidateData(e.Data.GetData(DataFormats.Serializable));
            if (objs == null)
                return;

            IIdentifiableBusinessObject primObj = objs[0];

            var instructionFolder = primObj as InstructionFolder;

            var doc = primObj as Document;
            var instr = primObj as Instruction;

            if (instructionFolder != null) {
                // Folder drags: several folders at once, a drop into the folder itself or its
                // subtree, and a drop where the folder already is are all refused.
                if (objs.Length != 1) {
                    e.Effect = DragDropEffects.None;
                }
                else if (SelfOrParent(UID, objs[0].UID, null)) {
                    e.Effect = DragDropEffects.None;
                }
                else if (ParentFolderId == DragOverFolderId) {
                    e.Effect = DragDropEffects.None;
                }
                else if ((e.KeyState & 8) == 8) {
                    e.Effect = DragDropEffects.None;
                }
                else if (ID == InstructionConstants.RootFolders.MailRoot && GetInstance(new CompoundKey(BaseFolderId)).BaseFolderType == InstructionType.SendUserInstructionsFolder ||
                           ID == InstructionConstants.RootFolders.ArchiveRoot && GetInstance(new CompoundKey(BaseFolderId)).BaseFolderType == InstructionType.SendUserArchiveFolder)
                {
                    // A drop on the mail root or archive root is allowed as Move when the base
                    // folder is the matching user instructions or user archive folder.
                    e.Effect = DragDropEffects.Move;
                    Cursor.Current = Utils.Cursors.MoveFolder;
                }
                else if (DragOverFolderName == BaseFolderName) {
                    // Папку поручений не копируют, только перемещают
                    e.Effect = DragDropEffects.Move;
                    Cursor.Current = Utils.Cursors.MoveFolder;
                }
            }
            else
            {
                // A major document that is not logically deleted can be dragged onto SENTITEMS or
                // DRAFTS to create an instruction; Copy shows the document cursor.
                if (Document.IsDocumentOfType(doc, DocumentType.MajorDocumentType) && (DragOverFolderName == "SENTITEMS" || DragOverFolderName == "DRAFTS") && !doc.IsLogicalDeleted)
                {
                    e.Effect = DragDropEffects.Copy;
                    Cursor.Current = Utils.Cursors.CreateInstructionByDocument;
                }
                else if (Document.IsDocumentOfType(doc, DocumentType.ProjectDocumentType))
                {
                    // A project document is accepted as Copy whatever the drag-over folder is.
                    e.Effect = DragDropEffects.Copy;
                    Cursor.Current = Utils.Cursors.CreateInstructionByProject;
                }
                else if (primObj is DocumentShortcut)
                {
                    e.Effect = DragDropEffects.Copy;
                    Cursor.Current = Utils.Cursors.CreateInstructionByDocument;
                }
                else if (IsFolderOfClass(sourceFolder, InstructionConstants.FolderClass.Consolidated) && instr != null)
                {
                    // Instructions dragged out of a Consolidated source folder are refused.
                    e.Effect = DragDropEffects.None;
                }
                else {
                    // For a user-folder target, the XOR is false only when the drag-over folder
                    // and the base folder are both archive or both non-archive, so instructions
                    // never cross between the two.
                    if (instr != null && IsUserFolder && BaseFolderId != DragOverFolderId) {
                        var dragoverfolder = GetInstance( new CompoundKey( DragOverFolderId.ConvertToInt() ) );
                        var basefolder = GetInstance( new CompoundKey( BaseFolderId.ConvertToInt() ) );
                        if( !( InstructionUtils.IsArchiveInstructionType(dragoverfolder.BaseFolderType) ^ InstructionUtils.IsArchiveInstructionType(basefolder.BaseFolderType) ) ) {
                            MoveInstructionToUserFolder(e, instr);
                        }
                    }
                    else if (DragOverFolderName == BaseFolderName && BaseFolderId != DragOverFolderId)
                    {
                        // For the same folder name with different IDs, Move is allowed unless an
                        // instruction is dropped on a root folder; in that case the effect is left
                        // unchanged.
                        if (instr == null || !IsRootFolder)
                        {
                            // Поручения не копируют, только перемещают
                            e.Effect = DragDropEffects.Move;
                            Cursor.Current = Utils.Cursors.MoveFolder;
                        }
                    }
                    else if( DragOverFolderName == "SENTITEMS"
                        && instr != null && (objs[0] as Instruction).IsProjectInstruction)
                    {
                        // Only project instructions can be moved onto SENTITEMS.
                        e.Effect = DragDropEffects.Move;
                        Cursor.Current = Utils.Cursors.MoveFolder;
                    }
                    else if (DragOverFolderName == "INBOXARCHIVE" && instr != null && instr.IsActive && instr.IsNotification && !instr.IsReport 
                        && instr.CurrentUserIsReceiver)
                    {                    
                        // Only active notifications that are not reports, and whose receiver is
                        // the current user, can be moved onto INBOXARCHIVE.
                        e.Effect = DragDropEffects.Move;                                      
                        Cursor.Current = Utils.Cursors.MoveFolder;
                    }
                    else if (objs[ 0 ] is Instruction) {
                        // The remaining case is an instruction leaving a user folder, checked by
                        // MoveInstructionFromUserFolder under the same archive rule.
                        var dragoverfolder = GetInstance( new CompoundKey( DragOverFolderId.ConvertToInt() ) );
                        var basefolder = GetInstance( new CompoundKey( BaseFolderId.ConvertToInt() ) );
                        if( !( InstructionUtils.IsArchiveInstructionType(dragoverfolder.BaseFolderType) ^ InstructionUtils.IsArchiveInstructionType(basefolder.BaseFolderType) ) ) {
                            MoveInstructionFromUserFolder( e, instr );
                        }
                    }
                }
            }
        }
        // Для перетаскивания элементов в список папок поручений. Действие при завершении перетаскивания
        public override DragDropEffects OnDataDragDrop(DragEventArgs e, UpdateViewHandler UpdateView, IWindowInfo owner)
        {
            // The drop reads the data as an IBusinessObject array directly instead of using
            // ValidateData, so nulls are not skipped here.
            var objs = e.Data.GetData(DataFormats.Serializable) as IBusinessObject[];            
            if (null == objs)
                return DragDropEffects.None;
            if (objs.Length == 0)
                return DragDropEffects.None;

            IBusinessObject first = objs[0];
            Type type = first.GetType();
            // Every object must have exactly the first object's runtime type, or nothing is
            // dropped.
            foreach (var obj in objs)
            {
                if (obj.GetType() != type)
                    // Если тип будет не такой как первый объект, в сообщении запретим копирование сложной структуры объектов
                    return DragDropEffects.None;
            }
            if (first is InstructionFolder)
            {
                // A folder drop keeps the Move or Copy effect decided during drag-over; any other
                // effect falls through to None.
                if (e.Effect == DragDropEffects.Move)
                    return DragDropEffects.Move;
                if (e.Effect == DragDropEffects.Copy)
                    return DragDropEffects.Copy;
            }
            else if (Document.IsDocumentOfType(first, DocumentType.MajorDocumentType))
            {
                // Major documents return Link.
                return DragDropEffects.Link;
            }
            else if (DragOverFolderName == "SENTITEMS" 
                        && type.Equals(typeof(Instruction)) && (objs[0] as Instruction).IsProjectInstruction)
            {
                return DragDropEffects.Move;
            }
            else if (objs[ 0 ] is Instruction && IsUserFolder && BaseFolderId != DragOverFolderId) {
                // None from the type check falls through to the final None.
                var result = MoveInstructionToUserFolder( e, objs[ 0 ] as Instruction );
                if( result != DragDropEffects.None )
                    return result;
            }
            else if (DragOverFolderName == "INBOXARCHIVE" && type.Equals(typeof(Instruction)) && (objs[0] as Instruction).IsActive 
                && (objs[0] as Instruction).IsNotification && !(objs[0] as Instruction).IsReport)
            {
                try
                {
                    // The first instruction is locked before asking. The prompt text depends on
                    // how many objects were dropped, but only the first instruction is moved and
                    // unlocked. A failed lock shows a message and still returns Move; an exception
                    // unlocks, shows a message and also returns Move.
                    if ((objs[0] as Instruction).LockInstruction() >= 0)
                    {
                        var rt = (objs.Count() > 1) ? "textMoveToArchive" : "textSingleMoveToArchive";
                        if (BusinessLayerContext.AskUser(owner, new OperationResult(MessageType.Information, rt,
                            OperationResult.MessageButtonsType.YesNo)))
                        {
                            (objs[0] as Instruction).MoveNoticeToArchive();
                            (objs[0] as Instruction).UnLockInstruction();
                        }
                        else
                        {
                            (objs[0] as Instruction).UnLockInstruction();
                            return DragDropEffects.None;
                        }
                    }
                    else
                    {
                        BusinessLayerContext.ShowUserMessage(owner, new OperationResult(MessageType.Information, "errorLockMoveToArchive"));
                    }
                    return DragDropEffects.Move;
                }
                catch
                {
                    (objs[0] as Instruction).UnLockInstruction();
                    BusinessLayerContext.ShowUserMessage(owner, new OperationResult(MessageType.Information, "errorMoveToArchive"));
                }
                return DragDropEffects.Move;
            }
            else if (DragOverFolderName == BaseFolderName && BaseFolderId != DragOverFolderId)
            {
                // Matches the drag-over rule: an instruction dropped on a root folder is not
                // moved.
                if(!(objs[0] is Instruction) || !IsRootFolder)
                    return DragDropEffects.Move;
            }
            else if( objs[ 0 ] is Instruction ) {
                // A null event is passed because only the returned effect is needed at drop time.
                var result = MoveInstructionFromUserFolder( null, objs[ 0 ] as Instruction );
                if( result != DragDropEffects.None )
                    return result;
            }

            return DragDropEffects.None;
        }

        public List<string> GetOperationNames( string operTypeIDs, bool omitAll )
        {
            // Parses the type IDs with InstructionFolderTypesHelper and maps each one to an
            // operation type name through the vocabulary lists.
            List<long> list = InstructionFolderTypesHelper.GetTypeList( operTypeIDs );
            List<string> result = new List<string>();
            foreach( var l in list )
            {
                var id = ( int )l;
                result.Add( VocabulariesLists.Instance.GetOperTypeNameByID( id ) );
            }

            if( omitAll )
            {
                // With omitAll, the two all-mail views are dropped along with any name
                // ViewOperationConstants does not recognise. For example, IDs mapping to
                // ALLMAILVIEW and to a recognised view name leave only the recognised name.
                result.RemoveAll( x => x == "ALLMAILVIEW" || x == "ALLARCMAILVIEW" );
                result.RemoveAll( x => !InstructionConstants.ViewOperationConstants.HasOperation( x ) );
            }

            return result;
        }

// ReSharper disable RedundantDelegateCreation
        // ReSharper disable InconsistentNaming
        private DragDropEffects MoveInstructionFromUserFolder(DragEventArgs e, Instruction instruction) {
            // This applies only when the base folder is a user folder and the drag-over folder is
            // neither a user folder nor a root folder.
            var baseFolder = GetInstance( new CompoundKey( BaseFolderId ) );
            var dragOverFolder = GetInstance( new CompoundKey( DragOverFolderId ) );
            if( baseFolder.IsUserFolder && !dragOverFolder.IsUserFolder && !dragOverFolder.IsRootFolder ) {
                var dragOverFolderTypesList = GetOperationNames( dragOverFolder.FolderTypeList, true );
                var instructionSecondaryTypes =
                    instruction.GetInstructionTypesList().Select( InstructionFolderTypesHelper.InstructionType2Operation )
                        .ToList();

                // The move is allowed when at least one operation name of the target folder
                // matches one of the instruction's types converted to an operation.
                if( dragOverFolderTypesList.Any( instructionSecondaryTypes.Contains ) ) {
                    // A null event means the call comes from the drop handler, so only the effect
                    // is returned.
                    if( e != null ) {
                        e.Effect = DragDropEffects.Move;
                        Cursor.Current = Utils.Cursors.MoveFolder;
                    }

                    return DragDropEffects.Move;
                }
            }

            return DragDropEffects.None;
        }

        private DragDropEffects MoveInstructionToUserFolder(DragEventArgs e, Instruction instruction) {
            // The same type match as MoveInstructionFromUserFolder, but against this folder's own
            // type list.
            var folderTypesList = GetOperationNames(FolderTypeList, true);
            var instructionSecondaryTypes =
                    instruction.GetInstructionTypesList().Select(InstructionFolderTypesHelper.InstructionType2Operation)
                    .ToList();

            if (folderTypesList.Any(instructionSecondaryTypes.Contains)) {
                if (e != null) {
                    e.Effect = DragDropEffects.Move;
                    Cursor.Current = Utils.Cursors.MoveFolder;
                }
                return DragDropEffects.Move;
            }
            return DragDropEffects.None;
        }

// ReSharper restore InconsistentNaming
// ReSharper restore RedundantDelegateCreation

        // Кнопки выпадают когда перетаскиваешь Документ в папку поручений или делаешь по нему 2-ой щелчок
        private void AddButtons( DataRow[] dataRows, IMenuBuilder menuBuilder, string kind, IBusinessObject[] busObjs, ItemViewHandler UpdateView ) {
            for( var i = 0; i < dataRows.Length; i++ )
            {
                // Rows flagged as reports are skipped. id and name are new locals on each pass, so
                // each menu item invokes UpdateView with its own row's ID and the full dragged
                // array.
                if( dataRows[ i ][ "ReportFlag" ].ToString() != "+" )
                {
                    var id = GuidHelper.GetGuid( dataRows[ i ][ "ID" ] );
                    var name = dataRows[ i ][ "Name" ].ToString();
                    menuBuilder.AddItem( name, () => UpdateView.Invoke( id, busObjs ) );
                }                
            }
        }

        // Если делаешь 2-ой щелчок по документу из проводника, вызывается этот метод и добавляются в контекстное меню кнопки "Создать поручение по документлу вида номер_вида"
        public override void FillDropContextMenu(IMenuBuilder menuBuilder, DragEventArgs e, ItemViewHandler itemView, IWindowInfo owner)
        {
            // Only validated drags of a major document add items; anything else leaves the menu
            // unchanged.
            IIdentifiableBusinessObject[] objs = ValidateData(e.Data.GetData(DataFormats.Serializable));
            if (objs == null)
                return;

            IIdentifiableBusinessObject primObj = objs[0];

            var doc = primObj as Document;

            if (Document.IsDocumentOfType(doc, DocumentType.MajorDocumentType)) // Уже должно проверяться на OnDataDragOver
            {
                // Дополняем контекстное меню кнопками 
                SimpleObjectList documentTypes = null;
                // Without main right 2626 all instruction types are offered. With it, member right
                // 2626 is also needed, and the INSTRUCTIONTYPERIGHTS list is used; without the
                // member right no items are added.
                if (!ObjectManager.Instance.CurrentUser.HasMainRight(2626)) {
                    documentTypes = VocabulariesLists.Instance["INSTRUCTIONTYPES"] as SimpleObjectList;
                }
                else {
                    if ( !ObjectManager.Instance.CurrentUser.HasMemberRight( 2626 ) )
                    {
                        return;
                    }
                    documentTypes = VocabulariesLists.Instance[ "INSTRUCTIONTYPERIGHTS" ] as SimpleObjectList;
                }
                // Types with UseControl '+' come first and those with '-' follow after a
                // separator; each group is sorted by name.
                DataRow[] rows1 = documentTypes._GetContent().Select( "'+' = UseControl", "Name  ASC" );
                DataRow[] rows2 = documentTypes._GetContent().Select( "'-' = UseControl", "Name  ASC" );

                if( rows1.Length > 0 ) {
                    AddButtons( rows1, menuBuilder, "'+' = UseControl", objs, itemView );
                }
                if( rows2.Length > 0 )
                {
                    menuBuilder.AddSeparator();
                    AddButtons( rows2, menuBuilder, "'-' = UseControl", objs, itemView );
                }
            }
        }

        // Если перетаскиваешь Папку из папки документов в папку поручений вызывается этот метод и добавляется в контекстное меню "Перенести папку документов...", а если перетаскиваешь папку поручений, тогда будет "Перенести папку поручений..."
        public override void FillDropContextMenu(IMenuBuilder menuBuilder, DragEventArgs e, UpdateViewHandler updateView, IWindowInfo owner)
        {
            // Adds items by resource text only, with no actions attached: move and copy for Common
            // folders, or a new-instruction item for project documents and document shortcuts.
            IIdentifiableBusinessObject[] objs = ValidateData(e.Data.GetData(DataFormats.Serializable));
            if (objs == null)
                return;

            IIdentifiableBusinessObject primObj = objs[0];
            if (IsFolderOfClass(primObj, InstructionConstants.FolderClass.Common)) {                                
                menuBuilder.AddItem(TalbeViaResourceManager.Instance.GetString("FormsGroup", "moveInstructionFolde"));                
                menuBuilder.AddItem(TalbeViaResourceManager.Instance.GetString("FormsGroup", "copyInstructionFolder"));
            }
            else if (Document.IsDocumentOfType(primObj, DocumentType.ProjectDocumentType))
            {
                menuBuilder.AddItem(TalbeViaResourceManager.Instance.GetString("FormsGroup", "openNewInstructionUndeTheProject"));
            }
            else if (primObj is DocumentShortcut)
            {
                menuBuilder.AddItem(TalbeViaResourceManager.Instance.GetString("FormsGroup", "openNewInstructionUndeTheDocument"));
            }
        }

        /// <summary>
        /// Базовая стратегия поведения папки поручений
        /// </summary>
        public class InstructionFolderStrategyBase
        {
            /// <summary>
            /// The folder the strategy acts for; it is used to reach the base-class wrappers.
            /// </summary>
            protected InstructionFolder Folder { get; private set; }

            public InstructionFolderStrategyBase(InstructionFolder folder)
            {
                Folder = folder;
            }

            /// <summary>
            /// The base strategy always uses the common folder list; derived strategies can return
            /// another list.
            /// </summary>
            public virtual IObjectList Folders()
            {
                return VocabulariesLists.Instance["INSTRUCTIONFOLDERS"];
            }

            /// <summary>
            /// No filter in the base strategy; Folder.Filter exposes this value.
            /// </summary>
            public virtual Filter Filter
            {
                get { return null; }
            }

            /// <summary>
            /// The three base methods pass straight to the folder's private wrappers, giving
            /// ObjectList's default behaviour; derived strategies override them to change it.
            /// </summary>
            public virtual DataRow CreateObjectRow(string listName, CompoundKey key, IEntity entity)
            {
                return Folder.StrategiesCreateObjectRowBase(listName, key, entity);
            }

            public virtual void FillReadObjectNode(IObjectBuilder objectNode, string loadMode)
            {
                Folder.StrategiesFillReadObjectNodeBase(objectNode, loadMode);
            }

            public virtual void AdjustRequestOptions(IRequestBuilder requestBuilder)
            {
                Folder.StrategiesAdjustRequestOptionsBase(requestBuilder);
            }
        }
    }
}
