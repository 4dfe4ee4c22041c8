/*
 * Models a document folder that holds shortcuts to documents, document projects and subfolders.
 * Each instance copies its direct children from the shared DOCUMENTFOLDERS vocabulary into a local
 * SUBFOLDERS table when it is constructed. A request for the DOCUMENTS list is turned into one
 * request that reads SHORTCUTS and DOCUMENTPROJECTS. After data arrives, BuildDocumentsTable
 * rebuilds DOCUMENTS from a copy of SHORTCUTS. Drag-over, drop and context-menu handlers sort the
 * dragged objects by type and modifier keys and route them to folder move or copy, shortcut
 * creation, re-registration or document moves. Rights checks combine the RIGHTLISTS vocabulary
 * with the current user and that user's roles.
 */
namespace TalbeVia.BusinessObjects
{
	using System;
	using System.Collections.Generic;
	using System.Data;
	using System.Linq;
	using System.Text;
	using System.Windows.Forms;

	using log4net;

	using TalbeVia.BusinessObjects.Base;
	using TalbeVia.BusinessObjects.Interfaces;
	using TalbeVia.BusinessObjects.Interfaces.Data;
	using TalbeVia.BusinessObjects.Interfaces.Events;
	using TalbeVia.BusinessObjects.Interfaces.Queries;
	using TalbeVia.BusinessObjects.Utils;
	using TalbeVia.CommonTypes;
	using TalbeVia.CommonTypes.ClientUtils;
	using TalbeVia.CommonTypes.ServerTypes;
	using TalbeVia.CommonTypes.Utils;
	using TalbeVia.Common.Client.ApiInterfaces;
	using TalbeVia.Common.Client.Interfaces.BusinessObjectInterfaces;
	using TalbeVia.Common.Client.Interfaces.BusinessObjectInterfaces.Operators;
	using TalbeVia.Common.Client.Interfaces.BusinessObjectInterfaces.Queries;
	using TalbeVia.Common.Interfaces;
  using TalbeVia.Common.Interfaces.CommonTypes;
	using TalbeVia.Common.Interfaces.CommonTypes.Utils;
	using TalbeVia.Common.Interfaces.Exceptions;
	using TalbeVia.Common.Interfaces.EnumsServerTypes;
	using TalbeVia.GuiBase;
	using TalbeVia.Repository;
	using Library.ParallelExtensions.Extras;

	using Cursors = TalbeVia.BusinessObjects.Utils.Cursors;
	using Constraint = TalbeVia.Repository.Constraint;

	/// <summary>
	/// Binds the class to the DOCUMENTPROJECTFOLDER entity and publishes it as IDocumentFolder;
	/// IRuntimeDocumentProjectFolder gives runtime code access to otherwise private members through
	/// explicit implementations at the end of the class.
	/// </summary>
	[EntityName("DOCUMENTPROJECTFOLDER")]
	[PublicInterface(typeof(IDocumentFolder))]
	public sealed class DocumentProjectFolder : ObjectList, IDocumentFolder, IRuntimeDocumentProjectFolder
	{
		/// <summary>
		/// One logger is shared by all instances. Nearly every method writes entry and exit debug
		/// messages through it.
		/// </summary>
		private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

		#region Конструкторы

		/// <summary>
		/// The base constructor runs first, so CreateSubfolders can already read ID and add its
		/// table to Data.
		/// </summary>
		public DocumentProjectFolder(DataRow objectData)
			: base(objectData)
		{
			log.Debug("Конструктор, принимающий строку данных, вход");
			CreateSubfolders();
			log.Debug("Конструктор, принимающий строку данных, выход");
		}

		/// <summary>
		/// Takes the same path as the row constructor: the base sets up the object from the
		/// identifier, then the SUBFOLDERS table is built from the vocabulary.
		/// </summary>
		public DocumentProjectFolder(long objectID)
			: base(objectID)
		{
			log.Debug("Конструктор, принимающий идентификатор, вход");
			CreateSubfolders();
			log.Debug("Конструктор, принимающий идентификатор, выход");
		}

		#endregion

		/// <summary>
		/// Получить имя списка, который данный объект рассматривает как свойства себя.
		/// </summary>
		protected override string ListName => "DOCUMENTS";

		/// <summary>
		/// Документы проекта.
		/// </summary>
		public IModifiableList<IDocument> Documents
		{
			// Returns whatever the indexer holds under DOCUMENTS, which FillLists registers as a
			// SimpleObjectList over the DOCUMENT entity, cast to the typed list interface.
			get { return (IModifiableList<IDocument>)this[ListName]; }
		}

		#region Реализация IBusinessObjectContainer

		/// <summary>
		/// Resolves a row to a business object in two steps: the row must belong to this container,
		/// and GetObjectType must recognise it as a shortcut or a document project. If either step
		/// fails the result is null rather than an exception. Otherwise the factory builds an
		/// object of the resolved entity type.
		/// </summary>
		public override IBusinessObject this[DataRow objectData]
		{
			get
			{
				if (!Contains(objectData))
					return null;

				var objectTypeName = GetObjectType(objectData);
				if (objectTypeName == null)
					return null;

				var objectInstance = Factory.GetBusinessObject(objectData, objectTypeName);
				return objectInstance;
			}
		}

		/// <summary>
		/// A compound key is always resolved as DOCUMENTSHORTCUT, whereas the row indexer can also
		/// produce DOCUMENTPROJECT objects.
		/// </summary>
		public override IBusinessObject this[CompoundKey objectID] => Factory.GetBusinessObject(objectID, "DOCUMENTSHORTCUT");

		#endregion

		#region Переопределенные методы BusinessObjectContainer

		/// <summary>
		/// Создает строку с данными новой подпапки.
		/// </summary>
		private void CreateSubfolders()
		{
			log.Debug("Метод CreateSubfolders, вход");
			// The shared DOCUMENTFOLDERS vocabulary holds every folder row, and the ParentID
			// column links each row to its parent folder.
			var docFolders = VocabulariesLists.Instance["DOCUMENTFOLDERS"]._GetContent();

			// Only direct children are selected: rows whose ParentID equals this folder's ID.
			// Deeper levels stay in the vocabulary and come from each subfolder's own instance.
			DataRow[] selected = docFolders.SelectEqual("ParentID", ID);
			// Clone copies the column layout without rows, so SUBFOLDERS matches the vocabulary
			// schema; the loop below fills it with ImportRow, which keeps values and row state.
			DataTable newTable = docFolders.Clone();
			newTable.TableName = "SUBFOLDERS";
			// The table is added to Data under a fixed name. DataSet rejects a second table with
			// the same name, so this step runs once per instance, from the constructors.
			Data.Tables.Add(newTable);

			foreach (var selectedRow in selected)
			{
				newTable.ImportRow(selectedRow);
			}
			log.Debug("Метод CreateSubfolders, выход");
		}

		/// <summary>
		/// Заполняет коллекцию списков данного объекта.
		/// </summary>
		/// <param name="listCollection">Коллекция для заполнения</param>
		protected override void FillLists(IDictionary<string, IRuntimeObjectList> listCollection)
		{
			log.Debug("Метод FillLists, вход");
			base.FillLists(listCollection);
			// DOCUMENTS is added after the base lists, using the AllAttributes mode of the
			// DOCUMENT entity. Dictionary.Add throws if the same key is already present.
			listCollection.Add("DOCUMENTS", new SimpleObjectList(this, "DOCUMENTS", "AllAttributes", "DOCUMENT",
				SessionContext.CurrentContext.RepositoryManager));
				
			log.Debug("Метод FillLists, выход");
		}

		/// <summary>
		/// Управляемый метод заполнения схем объекта.
		/// Вызывается при создании схем в ClientContext.Schemas
		/// </summary>
		/// <param name="schemasColl">Коллекция, в которую необходимо добавлять схемы.</param>
		protected override void FillSchemas(IDictionary<string, ISchemaProvider> schemasColl)
		{
			log.Debug("Метод FillSchemas, вход");
			// The shortcut schema is registered twice: under SHORTCUTS, and under DOCUMENTS
			// further down. DOCUMENTS therefore parses with the shortcut column layout, which fits
			// BuildDocumentsTable filling it from SHORTCUTS.
			var shortcutSchema = SchemaBuilder.CreateSchema("DOCUMENTSHORTCUT", "ListItemClient", "ListItemClient",
				SessionContext.CurrentContext.RepositoryManager);
			schemasColl.Add("SHORTCUTS", new PlainSchemaProvider(shortcutSchema));

			// Document projects are described by the DOCUMENTPROJECT entity, using its list-item
			// and default-attribute modes.
			var documentFolderSchema = SchemaBuilder.CreateSchema("DOCUMENTPROJECT", "ListItemClient", "DefaultAttributesClient",
				SessionContext.CurrentContext.RepositoryManager);
			schemasColl.Add("DOCUMENTPROJECTS", new PlainSchemaProvider(documentFolderSchema));

			// The LOGS list is read with the schema of the OPERATION entity.
			var operationSchema = SchemaBuilder.CreateSchema("OPERATION", "ListItemClient", "DefaultAttributesClient",
				SessionContext.CurrentContext.RepositoryManager);
			schemasColl.Add("LOGS", new PlainSchemaProvider(operationSchema));

			schemasColl.Add(ListName, new PlainSchemaProvider(shortcutSchema));
			log.Debug("Метод FillSchemas, выход");
		}

		/// <summary>
		/// Определяет тип объекта данных по предоставленной строке.
		/// </summary>
		/// <param name="objectData">Строка данных</param>
		/// <returns></returns>
		private string GetObjectType(DataRow objectData)
		{
			log.Debug("Метод GetObjectType, вход");
			var columns = objectData.Table.Columns;

			// Checks for a shortcut first. A row with ContainerID and DocID forms the compound key
			// (ContainerID, DocID); for example, a row with this folder's UID and document G
			// matches a SHORTCUTS entry (UID, G) and yields DOCUMENTSHORTCUT. Only when that fails
			// is the ID column looked up in DOCUMENTPROJECTS.
			if (columns.Contains("ContainerID") && columns.Contains("DocID"))
			{
				var containerId = GuidHelper.GetGuid(objectData["ContainerID"]);
				var docId = GuidHelper.GetGuid(objectData["DocID"]);

				var shortcuts = this["SHORTCUTS"];
				if (shortcuts.Contains(new CompoundKey(containerId, docId)))
				{
					return "DOCUMENTSHORTCUT";
				}
			}

			if (columns.Contains("ID"))
			{
				var docId = GuidHelper.GetGuid(objectData["ID"]);
				var documentFolders = this["DOCUMENTPROJECTS"];
				if (documentFolders.Contains(docId))
				{
					log.Debug("Метод GetObjectType, выход, объект найден в списке проектов документов");
					return "DOCUMENTPROJECT";
				}
			}

			log.Debug("Метод GetObjectType, выход, объект не найден");
			// A row that fits neither list gets no type, and the row indexer then returns null.
			return null;
		}

		public override string GetListItemLoadMode(string listName, string objectLoadMode)
		{
			log.Debug("Метод GetListItemLoadMode, вход");

			// DOCUMENTS gets no item load mode, so its entries are not loaded one by one; every
			// other list uses the base rule.
			if (listName == ListName)
			{
				// Просмотр папки документов, нет режима загрузки для ярлыков.
				log.Debug("Метод GetListItemLoadMode, выход. Результат:null");
				return null;
			}

			string result = base.GetListItemLoadMode(listName, objectLoadMode);
			log.DebugFormat("Метод GetListItemLoadMode, выход. Результат:{0}", result);
			return result;
		}

		protected override IRequestBuilder CreateLoadListRequest(string listName, string loadMode, IConstraint constraint)
		{
			log.Debug("Метод CreateLoadListRequest, вход");
			// For DOCUMENTS, one request carries two read-list actions, SHORTCUTS first and then
			// DOCUMENTPROJECTS. Each action gets its base node and a relation restricted by the
			// caller's constraint. The name DOCUMENTS itself never appears in the request. Any
			// other list returns the base request directly.
			IRequestBuilder requestBuilder = CreateRequest();

			// Создаем соответствующий действия для папки документов
			if (listName == ListName)
			{
				listName = "SHORTCUTS";
				IActionBuilder readList = CreateReadListAction(requestBuilder, listName, loadMode);

				FillReadListBase(readList.ObjectNode, listName, loadMode);

				var shortcutRelation = CreateListRelation(readList.ObjectNode, listName);
				FillReadListRelation(shortcutRelation, listName, loadMode, constraint);

				listName = "DOCUMENTPROJECTS";
				readList = CreateReadListAction(requestBuilder, listName, loadMode);

				FillReadListBase(readList.ObjectNode, listName, loadMode);

				var documentRelation = CreateListRelation(readList.ObjectNode, listName);
				FillReadListRelation(documentRelation, listName, loadMode, constraint);
			}
			else
			{
				// Все остальные списки только по ярлыкам необходимо обработать базовым запросом
				return base.CreateLoadListRequest(listName, loadMode, constraint);
			}

			log.Debug("Метод CreateLoadListRequest, выход");
			return requestBuilder;
		}

		protected override void AdjustRequestOptions(IRequestBuilder requestBuilder)
		{
			// The bitwise OR adds FillImplicitAttributes and keeps every option that was already
			// set.
			requestBuilder.Options = requestBuilder.Options | RequestOptions.FillImplicitAttributes;
		}

		/// <summary>
		/// Получить схему разбора данных для конкретного списка и объекта.
		/// </summary>
		/// <param name="state"></param>
		/// <param name="result"></param>
		/// <param name="exception"></param>
		/// <returns></returns>
		protected override ParseDataSchema GetParseListDataSchema(ObjectListSupplier.ListCallbackState state, DataSet result, Exception exception)
		{
			// A successful DOCUMENTS load returns tables named SHORTCUTS and DOCUMENTPROJECTS, not
			// DOCUMENTS. The schema therefore accepts all modes and parses both with the same
			// options. Errors and other lists go to the base schema.
			if (state.List.Name == ListName && exception == null)
			{
				var parseOptions = GetParseDataOptions(state);
				return new ParseDataSchema(
					ParseDataOptions.ReceiveAllModes,
					new Dictionary<string, ParseDataOptions>()
					{
						{"SHORTCUTS", parseOptions },
						{"DOCUMENTPROJECTS", parseOptions }
					});
			}
			return base.GetParseListDataSchema(state, result, exception);
		}

		/// <summary>
		/// Метод-обработик получения данных в ответ на запрос.
		/// </summary>
		/// <param name="objectData">Переданные данные в формате DataSet.</param>
		/// <param name="exception">Исключение, возникшее при передаче данных.</param>
		/// /// <param name="options">Опции обработки полученных данных</param>
		protected override void ReceiveData(DataSet objectData, Exception exception, IRuntimeParseDataSchema options)
		{
			// Parsing, rebuilding and the change notification all run inside one scope from
			// Events, which is disposed when the using block ends.
			using (Events.OpenScope())
			{
				base.ReceiveData(objectData, exception, options);
				// DOCUMENTS is rebuilt and reported as changed only after an error-free response
				// whose child actions name SHORTCUTS or DOCUMENTPROJECTS. When ChildActions is
				// null this step is skipped.
				if (exception == null && options.ChildActions != null &&
					(options.ChildActions.ContainsKey("SHORTCUTS") || options.ChildActions.ContainsKey("DOCUMENTPROJECTS")))
				{
					BuildDocumentsTable();
					FireObjectChanged(new[] { ListName });
				}
			}
		}

		public override void Load(ILoadSchema loadSchema, IConstraint constraint, bool sync, EventHandler<AsyncLoadEventArgs> asyncCallback, object asyncState)
		{
			// Loading is routed to DefaultLoad with all arguments unchanged.
			DefaultLoad(loadSchema, constraint, sync, asyncCallback, asyncState);
		}

		/// <summary>
		/// Асинхронный (не блокирующий интерфейс) метод загрузки свойств объекта, реализующий создание запроса и передачу его
		/// диспетчеру запросов.
		/// </summary>
		/// <param name="listName">Наименование списка, для которого необходимо выполнить загрузку.</param>
		/// <param name="loadMode">Режим загрузки</param>
		/// <param name="options">Входные параметры, необходимые для выполнения загрузки.</param>
		/// <param name="dsc">Обработчик завершения операции, предоставленный вызывающим кодом.</param>
		protected override void InitLoadListAsync(string listName, GroupAttributes loadMode, ILoadOptions options, DataSetCallback dsc)
		{
			// For DOCUMENTS this asks for the folder itself, restricted by its own model key and
			// entity, and requests SHORTCUTS as a child. The child uses the caller's load mode,
			// additional members and serialized constraint. Paging comes from StartIndex and
			// Count. An object without an Entity cannot build the key constraint and throws.
			if (listName == ListName)
			{
				var entity = Entity;
				if (entity == null)
					throw new Interfaces.Exceptions.BusinessLayerException(log, "Entity is required for InitLoadObjectsListAsync in {0}", GetType());

				IConstraint constraints = Constraint.CreateModelKeyConstraint(ModelKey, entity);

				var childrenModes = new Dictionary<string, TalbeVia.Common.Interfaces.CommonTypes.ChildLoadMode>(2);
				var constraintString = ConstraintSaver.ConstraintSave(options.Constraint);
				childrenModes.Add("SHORTCUTS", TalbeVia.Common.Interfaces.CommonTypes.ChildLoadMode.Create(loadMode, options.AdditionalMembers, constraintString));

				DataSource.GetObjectsList(EntityName, options.StartIndex, options.Count,
					GroupAttributes.ListItemClient, options.AdditionalMembers.ToArray(),
					ConstraintSaver.ConstraintSave(constraints), childrenModes, dsc, options.IsSync);
				return;
			}

			base.InitLoadListAsync(listName, loadMode, options, dsc);
		}

		/// <summary>
		/// Выполняет операции, которые необходимо провести для завершения перезагрузки данных объекта.
		/// <remarks>В данном случае заполняет список, в зависимости от значений</remarks>
		/// </summary>
		/// <param name="request">Запрос, завершивший работу</param>
		protected override void RequestFinished(IAsyncResultEx request)
		{
			log.Debug("Метод RequestFinished, вход");
			// DOCUMENTS is rebuilt between BeginChange and EndChange before the base method
			// finishes the request, so base processing already sees the merged table.
			BeginChange();
			BuildDocumentsTable();
			EndChange();
			base.RequestFinished(request);
			log.Debug("Метод RequestFinished, выход");
		}

		/// <summary>
		/// Строит отдельно таблицу с документами, объединяя ярлыки и проекты документов.
		/// </summary>
		private void BuildDocumentsTable()
		{
			log.Debug("Метод BuildDocumentsTable, вход");
			// Data.BeginInit and Data.EndInit enclose the whole rebuild. On the existing DOCUMENTS
			// table, BeginLoadData suspends notifications, index upkeep and constraints while its
			// rows are cleared and refilled.
			Data.BeginInit();

			// Используем таблицу с документами
			var documents = Data.Tables[ListName];
			if (documents != null)
			{
				documents.BeginLoadData();

				// Очищаем
				documents.Rows.Clear();
			}

			// Берем таблицу с ярлыками
			var documentFolders = Data.Tables["SHORTCUTS"];
			if (documentFolders != null)
			{
				// SHORTCUTS is copied with its data, and the copy is renamed DOCUMENTS, so the
				// merge fills DOCUMENTS while SHORTCUTS itself stays unchanged.
				documentFolders = documentFolders.Copy();

				// Переименуем в представление
				documentFolders.TableName = ListName;

				// Готовимся объединять
				DataMergeHelper.AdjustExternalColumnTypes(documentFolders, Data);
				DataMergeHelper.Merge(documentFolders, Data);
			}

			if (documents != null)
			{
				documents.EndLoadData();
			}

			// Настраиваем ключ, если есть смысл
			documents = Data.Tables[ListName];
			// DOCUMENTS is looked up again rather than reusing the earlier reference, so a table
			// that was missing before the merge is still keyed and sorted if it exists now.
			if (documents != null)
			{
				// The primary key columns are found by name from the DOCUMENTSHORTCUT model keys,
				// matching the shortcut schema used for DOCUMENTS.
				var keys = GetEntity("DOCUMENTSHORTCUT").ModelKeys;
				var primaryKeys = new List<DataColumn>(keys.Count);
				foreach (var key in keys)
				{
					primaryKeys.Add(documents.Columns[key.Name]);
				}

				documents.PrimaryKey = primaryKeys.ToArray();

				// Настраиваем сортировку по дате, если есть смысл
				if (documents.DefaultView != null)
				{
					// The default view lists the newest entries first, by CreateDateTime.
					documents.DefaultView.Sort = "CreateDateTime DESC";
				}
			}

			Data.EndInit();
			// AcceptChanges marks the rebuilt rows Unchanged, so the derived table does not show
			// pending edits. It is skipped when no DOCUMENTS table exists.
			documents?.AcceptChanges();
			log.Debug("Метод BuildDocumentsTable, выход");
		}

		#endregion

		#region Методы-обертки для работы с ярлыками

		/// <summary>
		/// The checks run in order. A null document returns a None result, which callers treat as
		/// success. An auto-fill folder, meaning any non-zero FilterType, returns a warning. The
		/// List mode is loaded if needed so the duplicate check sees current data, and a duplicate
		/// returns a warning. Otherwise one shortcut is created, and a denied access becomes a
		/// warning instead of an exception.
		/// </summary>
		public IOperationResult AddDocument(IDocument document)
		{
			log.Debug("Метод CreateShortcut, вход");
			if (document == null)
				return new OperationResult(MessageType.None);

			if (Attributes.GetDecimal("FilterType") != 0)
			{
				// Нельзя создавать ярлыки в автозаполняемых папках
				return new OperationResult(MessageType.Warning, "strShortcutImpossibleCreate");
			}

			if (!IsInMode("List"))
				Load("List");

			if (ContainsDocument(document))
			{
				// Документ уже есть
				return new OperationResult(MessageType.Warning, "strShortcutAlreadyExists");
			}

			try
			{
				var result = CreateShortcuts(new IDocument[] { document });
				log.Debug("Метод CreateShortcut, выход");
				return result;
			}
			catch (AccessDeniedException e)
			{
				log.Error("Нет прав на добавление ярлыка в папку: ", e);
				return new OperationResult(MessageType.Warning, "errAddShortcutFolderCheckRights");
			}
		}

		/// <summary>
		/// Проверяет, есть ли уже в данной папке ярлык на документ или сам документ.
		/// </summary>
		/// <param name="document">Проверяемый документ или ярлык документа.</param>
		/// <returns><value>true</value> если есть, иначе <value>false</value></returns>
		internal bool ContainsDocument(IBusinessObject document)
		{
			log.Debug("Метод ContainsDocument, вход");
			var result = false;
			// A Document counts as present if it is one of this folder's projects, or if SHORTCUTS
			// holds the key made from this folder and that document. A DocumentShortcut is checked
			// by the document it refers to, so a shortcut from another folder matches one here.
			// Any other type throws ArgumentException.
			if (document is Document)
			{
				// передали документ, сначала проверим его проект
				var containerList = this["DOCUMENTPROJECTS"];
				if (containerList.Contains(document))
				{
					return true;
				}

				// поищем у себя документ
				var key = DocumentShortcut.GenerateKey(this, (Document)document);
				// Reading Shortcuts loads the SHORTCUTS list first when its Count is negative.
				result = Shortcuts.Contains(key);
				log.DebugFormat("Метод ContainsDocument, выход. Результат:{0}", result);
				return result;
			}
			else if (document is DocumentShortcut)
			{
				// передали ярлык - ищем у себя
				var key = DocumentShortcut.GenerateKey(this, ((DocumentShortcut)document).ReferencedDocument);
				result = Shortcuts.Contains(key);
				log.DebugFormat("Метод ContainsDocument, выход. Результат:{0}", result);
				return result;
			}

			log.Debug("Метод ContainsDocument, выход. неожиданный тип аргумента");
			throw new ArgumentException("DocumentExists: неожиданный тип аргумента", nameof(document));
		}

		public IOperationResult CreateShortcuts(IEnumerable<IIdentifiableBusinessObject> objects)
		{
			log.Debug("Метод CreateShortcuts, вход");
			// Each object becomes a Document, either directly or through a shortcut's referenced
			// document. The first result that is not None is returned at once, so shortcuts
			// created before it remain and later objects are not tried. An object of another type
			// throws part-way through. An empty sequence returns None.
			foreach (var obj in objects)
			{
				Document document;
				if (obj is Document)
				{
					document = (Document)obj;
				}
				else if (obj is DocumentShortcut)
				{
					document = ((DocumentShortcut)obj).ReferencedDocument;
				}
				else
				{
					throw new Interfaces.Exceptions.BusinessLayerException("Ошибка создания ярлыка.", log);
				}

				var result = DocumentShortcut.Create(this, document);
				if (result.InfoType != MessageType.None)
					return result;
			}

			log.Debug("Метод CreateShortcuts, выход");
			return new OperationResult(MessageType.None);
		}

		protected override DataRow CreateObjectRow(string listName, CompoundKey key, IEntity entity)
		{
			log.Debug("Метод CreateObjectRow, вход");
			// Only new DOCUMENTPROJECTS rows get defaults: a localized name, ContainerID set to
			// this folder's UID so the project belongs here, and the entity name. Rows for other
			// lists are returned as the base built them.
			var result = base.CreateObjectRow(listName, key, entity);
			if (listName != "DOCUMENTPROJECTS")
			{
				log.Debug("Метод CreateObjectRow, выход, новый объект не является проектом документа");
				return result;
			}

			result["Name"] = TalbeViaResourceManager.Instance.GetString("FormsGroup", "NewDocumentProject");

			// в создаваемом документе устанавливаем ссылку на хранилище, в котором он создается
			result["ContainerID"] = UID;
			result["EntityName"] = entity.Name;

			log.Debug("Метод CreateObjectRow, выход");
			return result;
		}

		protected override IModifiableRuntimeObjectList GetContainerList(string childName, string entityName)
		{
			log.Debug("Метод GetContainerList, вход");
			// A container list is supplied only when entityName equals this object's type. It is
			// then the shared vocabulary list named childName; for any other entity the result is
			// null.
			if (entityName != ObjectType)
				return null;

			log.Debug("Метод GetContainerList, выход");
			return VocabulariesLists.Instance[childName].Cast<IModifiableRuntimeObjectList>(true);
		}

		protected override void FillObjectData(IObjectBuilder objectBuilder, string action, params string[] excludeAttributes)
		{
			log.Debug("Метод FillObjectData, вход");
			base.FillObjectData(objectBuilder, action, excludeAttributes);

			// OWNER is written into the object data only when the OwnerID attribute is not null.
			var value = Attributes["OwnerID"];
			if (value != null)
				objectBuilder["OWNER"] = value;
			log.Debug("Метод FillObjectData, выход");
		}

		protected override IEnumerable<IModifiableRuntimeObjectList> GetChangedLists()
		{
			// The DOCUMENTS list is never reported as changed, because its rows are rebuilt from
			// SHORTCUTS. Other lists are reported when they have changed, deleted or new objects.
			// As an iterator, this runs only when enumerated.
			foreach (var list in Lists.Values)
			{
				var modifiable = (IModifiableRuntimeObjectList)list;

				if (list.Name == ListName)
					continue;

				if (HasChangedObjects(modifiable) || modifiable.HasDeletedObjects || HasNewObjects(list.Name))
				{
					yield return modifiable;
				}
			}
		}

		/// <summary>
		/// Метод, обрабатывающий новую строку с данными для списка. Добавляет ярлык/документ/проект в соответствующий список.
		/// </summary>
		/// <param name="listName">Наименование списка.</param>
		/// <param name="newObject">Данные ярлыка.</param>
		protected override void UpdateListData(string listName, DataRow newObject)
		{
			log.Debug("Метод UpdateListData, вход");
			// Updates to projects or shortcuts rebuild DOCUMENTS. A SUBFOLDERS update copies the
			// whole table that holds the new row, renames the copy DOCUMENTFOLDERS, and parses it
			// into the shared vocabulary, where Parent and GetInstance can then find the new
			// folder.
			BeginChange();
			base.UpdateListData(listName, newObject);
			if (("DOCUMENTPROJECTS" == listName) || ("SHORTCUTS" == listName))
				BuildDocumentsTable();

			if ("SUBFOLDERS" == listName)
			{
				var newTable = newObject.Table.Copy();
				newTable.TableName = "DOCUMENTFOLDERS";
				VocabulariesLists.Instance.ParseData(newTable, ParseDataOptions.Total);
			}
			EndChange();
			log.Debug("Метод UpdateListData, выход");
		}
		
		public override void AddToList(string listName, IBusinessObject listItem)
		{
			log.Debug("Метод AddToList, вход");
			base.AddToList(listName, listItem);

			// Добавляют в список документов
			if (("DOCUMENTPROJECTS" == listName) || ("SHORTCUTS" == listName))
			{
				//"Открываем" связанный список
				var parentList = GetListDirect("DOCUMENTS") as IModifiableRuntimeObjectList;
				if (parentList != null)
					parentList.BeginChange(true);
				try
				{
					BuildDocumentsTable();
					if (parentList != null) parentList.FireAddedToList(((IMultiKeyObject)listItem).ModelKey);
				}
				finally
				{
					if (parentList != null) parentList.EndChange(true);
				}
			}
			log.Debug("Метод AddToList, выход");
		}

		protected override void DeleteListData(string listName, IBusinessObject obj)
		{
			log.Debug("Метод DeleteListData, вход");
			// DOCUMENTS is rebuilt after a deletion from any list, not only from projects or
			// shortcuts.
			base.DeleteListData(listName, obj);
			BuildDocumentsTable();

			log.Debug("Метод DeleteListData, выход");
		}
		
		#endregion

		#region Операции приема

		private void CopyFolderToSubFolders(DocumentProjectFolder folder, UpdateViewHandler updateView)
		{
			log.Debug("Метод CopyFolderToSubFolders, вход");
			// The copy is a new object in SUBFOLDERS. Every attribute that both folders have is
			// copied except ID, so the copy keeps its own new identity. It is then placed under
			// this folder with this folder's owner, stored, and passed to updateView. The source
			// folder is left as it was.
			var subFoldersList = this["SUBFOLDERS"] as IModifiableList;
			var destinationFolder = subFoldersList.CreateNewObject() as IStorable;
			foreach (KeyValuePair<string, object> pair in folder.Attributes)
			{
				if (destinationFolder.Attributes.Contains(pair.Key))
				{
					if (pair.Key.ToString() == "ID")
					{
						continue;
					}
					destinationFolder.Attributes[pair.Key] = pair.Value;
				}
			}
			destinationFolder.Attributes["ParentID"] = UID;
			destinationFolder.Attributes["OwnerID"] = Attributes["OwnerID"];
			destinationFolder.Store();
			updateView((IDocumentViewDocument)destinationFolder, this);
			log.Debug("Метод CopyFolderToSubFolders, выход");
		}

		private void MoveFolderToSubFolders(IDocumentFolder sourceFolder, UpdateViewHandler updateView)
		{
			log.Debug("Метод MoveFolderToSubFolders, вход");
			var oldParent = GuidHelper.GetGuid(sourceFolder.Attributes["ParentID"]);

			// The source folder is removed from its current container list, if there is one,
			// before a new SUBFOLDERS object is filled. Unlike the copy, this includes ID, so the
			// stored folder keeps the source's identity under the new ParentID.
			var parentList = sourceFolder.ContainerList.Cast<IModifiableRuntimeObjectList>(true);
			parentList?.RemoveObject(sourceFolder);

			IModifiableList subFoldersList = this["SUBFOLDERS"] as IModifiableList;
			IStorable destinationFolder = subFoldersList.CreateNewObject() as IStorable;
			foreach (KeyValuePair<string, object> pair in sourceFolder.Attributes)
			{
				if (destinationFolder.Attributes.Contains(pair.Key))
				{
					destinationFolder.Attributes[pair.Key] = pair.Value;
				}
			}
			destinationFolder.Attributes["ParentID"] = UID;
			destinationFolder.Store();

			// создаем операцию, чтобы сразу попала на сервер
			
			Operation.Create(destinationFolder, "MOVEDOCFOLDER", GuidHelper.GetGuid(2));
			// The view update is optional (Move passes null). When it is given, sourceFolder must
			// be a DocumentProjectFolder for the cast.
			updateView?.Invoke((DocumentProjectFolder)sourceFolder, this);
			log.Debug("Метод MoveFolderToSubFolders, выход");
		}

		private static bool SelfOrParent(Guid guid, Guid test, DataTable table)
		{
			log.Debug("Метод SelfOrParent, вход");
			// Returns true when test is guid itself or any ancestor of it, following ParentID
			// through DOCUMENTFOLDERS. The table is fetched once and passed down the recursion.
			// For example, with A as parent of B and B as parent of C, SelfOrParent(C, A) goes C
			// to B to A and returns true. An empty GUID, which is the ParentID of a top folder, or
			// a missing row ends the walk with false.
			if (Guid.Empty == guid || Guid.Empty == test)
				return false;

			if (guid == test)
				return true;

			if (null == table)
				table = VocabulariesLists.Instance["DOCUMENTFOLDERS"]._GetContent();

			var row = table.Rows.FindEx(guid);
			if (null == row)
				return false;

			var parentGuid = GuidHelper.GetGuid(row["ParentID"]);
			log.Debug("Метод SelfOrParent, выход");
			return SelfOrParent(parentGuid, test, table);
		}

		public override void FillDropContextMenu(IMenuBuilder menuBuilder, DragEventArgs e, UpdateViewHandler updateView, IWindowInfo owner)
		{
			log.Debug("Метод FillDropContextMenu, вход");
			// InvalidateData returns null for an empty or mixed selection, so the first object's
			// type stands for all of them. A folder offers items only when it is dropped alone and
			// is not this folder or one of its ancestors. Document cases are split by
			// DocumentType; documents of other types add no items. The lambdas capture objects,
			// updateView and owner for later.
			var objects = InvalidateData(e.Data.GetData(DataFormats.Serializable));
			if (objects == null)
				return;

			var obj = objects[0];
			switch (obj)
			{
				case DocumentProjectFolder _:
					{
						if (objects.Length != 1)
							return;

						if (SelfOrParent(UID, obj.UID, null))
							return;

						var folder = (DocumentProjectFolder)obj;
						menuBuilder.AddItem("Переместить папку документов", () => MoveFolderToSubFolders(folder, updateView));
						menuBuilder.AddItem("Копировать папку документов", () => CopyFolderToSubFolders(folder, updateView));
						break;
					}
				case Document _ when ((Document)obj).DocumentType == DocumentType.File:
					menuBuilder.AddItem("Создать ярлык документа", () => CreateShortcuts(objects, updateView, owner));
					menuBuilder.AddItem("Открыть новый проект на основе документа", () => ReregisterDocuments(objects, updateView));
					break;
				case Document _ when ((Document)obj).DocumentType == DocumentType.DocProject:
					menuBuilder.AddItem("Переместить проект документа в папку", () => MoveDocuments(objects, updateView, owner));
					menuBuilder.AddItem("Открыть новый проект на основе существующего", () => ReregisterDocuments(objects, updateView));
					menuBuilder.AddItem("Создать новый ярлык проекта", () => CreateShortcuts(objects, updateView, owner));
					break;
				case DocumentShortcut _ when ((DocumentShortcut)obj).ReferencedDocument.DocumentType == DocumentType.File:
					menuBuilder.AddItem("Переместить ярлык документа", () => MoveDocuments(objects, updateView, owner));
					menuBuilder.AddItem("Открыть новый проект на основе документа", () => ReregisterDocuments(objects, updateView));
					menuBuilder.AddItem("Создать новый ярлык документа", () => CreateShortcuts(objects, updateView, owner));
					break;
				case DocumentShortcut _:
					menuBuilder.AddItem("Переместить ярлык проекта", () => MoveDocuments(objects, updateView, owner));
					menuBuilder.AddItem("Открыть новый проект на основе существующего", () => ReregisterDocuments(objects, updateView));
					menuBuilder.AddItem("Создать новый ярлык проекта", () => CreateShortcuts(objects, updateView, owner));
					break;
			}
			log.Debug("Метод FillDropContextMenu, выход");
		}

		public override void OnDataDragOver(DragEventArgs e, IDocumentViewDocument sourceFolder, IWindowInfo owner)
		{
			log.Debug("Метод OnDataDragOver, вход");
			// KeyState bit 8 is the Ctrl key and bit 4 is Shift. Folders: Ctrl gives Copy,
			// otherwise Move, and None for several folders or for this folder or an ancestor. File
			// documents need a document that is not logically deleted and a folder with a Parent:
			// Ctrl gives Copy, otherwise Link. Projects: Shift gives Copy before Ctrl is checked,
			// so Ctrl+Shift (KeyState 12) also gives Copy. Ctrl gives Link, otherwise Move.
			var objects = InvalidateData(e.Data.GetData(DataFormats.Serializable));
			if (objects == null)
				return;

			var obj = objects[0];
			switch (obj)
			{
				case DocumentProjectFolder _:
					if (objects.Length != 1)
					{
						e.Effect = DragDropEffects.None;
					}
					else if (SelfOrParent(UID, obj.UID, null))
					{
						e.Effect = DragDropEffects.None;
					}
					else if ((e.KeyState & 8) == 8)
					{
						e.Effect = DragDropEffects.Copy;
						Cursor.Current = Cursors.CopyFolder;
					}
					else
					{
						e.Effect = DragDropEffects.Move;
						Cursor.Current = Cursors.MoveFolder;
					}
					break;
				case Document _:
					var doc = obj as Document;
					if (doc.DocumentType == DocumentType.File)
					{
						if (!doc.IsLogicalDeleted && Parent != null)
						{
							if ((e.KeyState & 8) == 8)
							{
								e.Effect = DragDropEffects.Copy;
								Cursor.Current = Cursors.CreateProjectFromDocument;
							}
							else
							{
								e.Effect = DragDropEffects.Link;
								Cursor.Current = Cursors.CreateShortcutForDocument;
							}
						}
						else
						{
							e.Effect = DragDropEffects.None;
						}
					}
					else if (doc.DocumentType == DocumentType.DocProject)
					{
						if ((e.KeyState & 4) == 4)
						{
							e.Effect = DragDropEffects.Copy;
							Cursor.Current = Cursors.CreateProjectFromProject;
						}
						else if ((e.KeyState & 8) == 8)
						{
							e.Effect = DragDropEffects.Link;
							Cursor.Current = Cursors.CreateShortcutForProject;
						}
						else
						{
							e.Effect = DragDropEffects.Move;
							Cursor.Current = Cursors.MoveProjectToFolder;
						}
					}
					break;
				// Shortcuts are refused when this folder has no Parent. For file shortcuts, Shift
				// gives None, Ctrl gives Copy, otherwise Move. For project shortcuts, Ctrl gives
				// Copy, otherwise Move. Other document types leave Effect as it was.
				case DocumentShortcut shortcut:
					var referencedDoc = shortcut.ReferencedDocument;
					if (Parent == null)
					{
						e.Effect = DragDropEffects.None;
					}
					else if (referencedDoc.DocumentType == DocumentType.File)
					{
						if ((e.KeyState & 4) == 4)
						{
							e.Effect = DragDropEffects.None;
						}
						else if ((e.KeyState & 8) == 8)
						{
							e.Effect = DragDropEffects.Copy;
							Cursor.Current = Cursors.CopyDocumentShortcut;
						}
						else
						{
							e.Effect = DragDropEffects.Move;
							Cursor.Current = Cursors.MoveDocumentShortcut;
						}
					}
					else if (referencedDoc.DocumentType == DocumentType.DocProject)
					{
						if ((e.KeyState & 8) == 8)
						{
							e.Effect = DragDropEffects.Copy;
							Cursor.Current = Cursors.CopyProjectShortcut;
						}
						else
						{
							e.Effect = DragDropEffects.Move;
							Cursor.Current = Cursors.MoveProjectShortcut;
						}
					}
					break;
			}
			log.Debug("Метод OnDataDragOver, выход");
		}

		public override DragDropEffects OnDataDragDrop(DragEventArgs e, UpdateViewHandler updateView, IWindowInfo owner)
		{
			log.Debug("Метод OnDataDragDrop, вход");
			// Folders follow the Effect chosen during drag-over: Move moves the folder, Copy
			// copies it, and anything else does nothing. File documents read KeyState again: Ctrl
			// re-registers them, otherwise shortcuts are created. Shortcuts and project documents:
			// Shift re-registers, Ctrl creates shortcuts, otherwise they are moved. The method
			// returns None in every branch.
			var objects = InvalidateData(e.Data.GetData(DataFormats.Serializable));
			if (objects == null)
			{
				log.Debug("Метод OnDataDragDrop, выход. Нет папки для перемещения.");
				return DragDropEffects.None;
			}

			var obj = objects[0];
			var doc = obj as Document;
			switch (obj)
			{
				case DocumentProjectFolder _:
					var folder = (DocumentProjectFolder)obj;
					if (e.Effect == DragDropEffects.Move)
					{
						MoveFolderToSubFolders(folder, updateView);
					}
					else if (e.Effect == DragDropEffects.Copy)
					{
						CopyFolderToSubFolders(folder, updateView);
					}
					break;
				case Document _ when doc.DocumentType == DocumentType.File:
					if ((e.KeyState & 8) == 8)
					{
						ReregisterDocuments(objects, updateView);
					}
					else
					{
						CreateShortcuts(objects, updateView, owner);
					}
					break;
				default:
				{
					if (obj is DocumentShortcut || (doc != null && doc.DocumentType == DocumentType.DocProject))
					{
						if ((e.KeyState & 4) == 4)
						{
							ReregisterDocuments(objects, updateView);
						}
						else if ((e.KeyState & 8) == 8)
						{
							CreateShortcuts(objects, updateView, owner);
						}
						else
						{
							MoveDocuments(objects, updateView, owner);
						}
					}

					break;
				}
			}
			log.Debug("Метод OnDataDragDrop, выход");
			return DragDropEffects.None;
		}

		/// <summary>
		/// Проверка корректности переносимых данных.
		/// </summary>
		/// <param name="data">Проверяемые данные</param>
		/// <returns>Проверенные данные или <value>null</value>.</returns>
		private static IIdentifiableBusinessObject[] InvalidateData(object data)
		{
			log.Debug("Метод InvalidateData, вход");
			// Accepts only a non-empty array whose elements all have exactly the runtime type of
			// the first one, so a subclass counts as a different type. For example, two Documents
			// pass, while a Document mixed with a DocumentShortcut returns null. An element that
			// is not an IIdentifiableBusinessObject fails the cast in the loop.
			Array array = data as Array;
			if (array == null || array.Length == 0)
			{
				return null;
			}

			IIdentifiableBusinessObject[] result = new IIdentifiableBusinessObject[array.Length];
			Type type = array.GetValue(0).GetType();
			int i = 0;
			foreach (IIdentifiableBusinessObject o in array)
			{
				if (o.GetType() != type)
				{
					log.Error("Работа с разнородным массивом бизнес-объектов НЕ поддерживается");
					return null;
				}
				result[i++] = (IIdentifiableBusinessObject)o;
			}
			log.Debug("Метод InvalidateData, выход");
			return result;
		}

		/// <summary>
		/// Перемещение документов
		/// </summary>
		/// <param name="objects">Перемещаемые объекты</param>
		public void MoveDocuments(IEnumerable<IBusinessObject> objects, UpdateViewHandler updateView, IWindowInfo owner)
		{
			log.Debug("Метод MoveDocuments, вход");
			// Documents are moved with MoveToFolder, and shortcuts with Move and their referenced
			// document. A duplicate or a failed shortcut move shows a message and returns at once:
			// objects moved before it stay moved, and updateView is not called. Any other type
			// throws.
			var result = new List<IDocumentViewDocument>();
			foreach (var obj in objects)
			{
				switch (obj)
				{
					case Document _:
						{
							// это объект типа документ
							var document = (Document)obj;
							if (ContainsDocument(document))
							{
								// есть уже
								BusinessLayerContext.ShowUserMessage(owner, new OperationResult(MessageType.Warning, "strShortcutAlreadyExists"));
								return;
							}

							document.MoveToFolder(this);
							result.Add(document);
							break;
						}
					case DocumentShortcut _:
						{
							// это ярлык
							var shortcut = (DocumentShortcut)obj;
							var moveResult = shortcut.Move(this);
							if (moveResult.InfoType != MessageType.None)
							{
								BusinessLayerContext.ShowUserMessage(owner, moveResult);
								return;
							}
							result.Add(shortcut.ReferencedDocument);
							break;
						}
					default:
						throw new Interfaces.Exceptions.BusinessLayerException("Попытка переместить объект неверного типа.", log);
				}
			}

			// Эмулируем событие, чтобы перегружались списки текущей папки
			updateView.Invoke(result.ToArray());
			log.Debug("Метод MoveDocuments, выход");
		}

		/// <summary>
		/// Переключение проекта на другую версию документа.
		/// </summary>
		/// <param name="objects">Изменяемые объекты.</param>
		/// <param name="updateView">Обработчик, обновляющий содержимое текущей папки.</param>
		private void ReregisterDocuments(IEnumerable<IBusinessObject> objects, UpdateViewHandler updateView)
		{
			log.Debug("Метод ReregisterDocuments, вход");
			// Each Document, or the document a shortcut refers to, is re-registered into this
			// folder. The documents that come back are collected and passed to updateView in one
			// call. An unsupported type throws before updateView is called.
			var result = new List<IDocumentViewDocument>();
			foreach (var obj in objects)
			{
				Document document;
				if (obj is Document)
				{
					document = (Document)obj;
				}
				else if (obj is DocumentShortcut)
				{
					document = ((DocumentShortcut)obj).ReferencedDocument;
				}
				else
				{
					throw new Interfaces.Exceptions.BusinessLayerException("Ошибка создания ярлыка.", log);
				}

				var document1 = document.ReregisterDocument(this);
				result.Add(document1);
			}

			// Эмулируем событие, чтобы перегружались списки текущей папки
			updateView.Invoke(result.ToArray());
			log.Debug("Метод ReregisterDocuments, выход");
		}

		/// <summary>
		/// Создание ярлыков по данным бизнес-объектов
		/// </summary>
		/// <param name="documents">Объекты-источники</param>
		/// <param name="updateView">Обработчик обновления текущей папки</param>
		/// <param name="owner">Окно, в котором произошла операция</param>
		private void CreateShortcuts(IEnumerable<IIdentifiableBusinessObject> documents, UpdateViewHandler updateView, IWindowInfo owner)
		{
			log.Debug("Метод CreateShortcuts, вход");
			// Runs the public batch overload. On success the view is refreshed with this folder;
			// otherwise the first failure is shown to the user, which requires the result to be an
			// OperationResult.
			var operationResult = CreateShortcuts(documents);
			var isSuccess = operationResult.InfoType == MessageType.None;
			if (isSuccess)
				updateView(this);
			else
				BusinessLayerContext.ShowUserMessage(owner, (OperationResult)operationResult);
			log.Debug("Метод CreateShortcuts, выход");
		}

		#endregion

		#region Реализация IIdentifiableBusinessObject

		public override StoreResult Store()
		{
			log.Debug("Метод Store, вход");
			// The base store runs between BeginUpdate and EndUpdate on the shared vocabulary.
			// After that, a client-data-changed event is fired on the business context's
			// synchronization context.
			VocabulariesLists.Instance.BeginUpdate();
			var result = base.Store();
			VocabulariesLists.Instance.EndUpdate();
			log.Debug("Метод Store, выход");

			EventsPublisher.Instance.FireClientDataChanged(BusinessLayerContextProvider.BusinessContext.SynchronizationContext, this);

			return result;
		}

		#endregion

		/// <summary>
		/// Получить папку по её ID.
		/// </summary>
		/// <param name="folderID"></param>
		/// <returns></returns>
		public static DocumentProjectFolder GetInstance(Guid folderID)
		{
			// Looks the folder up in the shared vocabulary by ID. The cast throws
			// InvalidCastException if the entry is not a DocumentProjectFolder.
			return (DocumentProjectFolder)VocabulariesLists.Instance["DOCUMENTFOLDERS"][folderID];
		}

		public void Move(IDocumentFolder folder)
		{
			// Moves the given folder under this folder, with no view to update, and then raises a
			// client-data-changed event for this folder.
			if (folder == null)
				throw new ArgumentNullException("");

			MoveFolderToSubFolders(folder, null);

			EventsPublisher.Instance.FireClientDataChanged(BusinessLayerContextProvider.BusinessContext.SynchronizationContext, this);
		}

		/// <summary>
		/// Удаление ярлыка на документ
		/// </summary>
		/// <param name="document">документ</param>
		public void RemoveDocument(IDocument document)
		{
			// Deletes at most one shortcut, the first whose DocumentID equals the document's ID;
			// if none matches, nothing happens. Reading Shortcuts loads them first if needed.
			foreach (DocumentShortcut shortcut in Shortcuts)
			{
				if (shortcut.DocumentID == document.ID)
				{
					shortcut.DeleteObject();
					break;
				}
			}
		}

		#region Свойства

		/// <summary>
		/// Родительская папка
		/// </summary>
		public IDocumentFolder Parent
		{
			get
			{
				// An empty ParentID marks a top folder and gives null; any other value is looked
				// up in the shared vocabulary. The setter stores value.UID, so it needs a non-null
				// folder.
				Guid parentFolderId = Attributes.GetGuid("ParentID");
				if (parentFolderId == Guid.Empty)
					return null;
				else
					return (DocumentProjectFolder)VocabulariesLists.Instance["DOCUMENTFOLDERS"][parentFolderId];
			}
			set
			{
				Attributes["ParentID"] = value.UID;
			}
		}

		/// <summary>
		/// Субфолдеры
		/// </summary>
		public IModifiableList<IDocumentFolder> SubFolders
		{
			get
			{
				// Returns the SUBFOLDERS list, whose data the constructor filled from the
				// vocabulary.
				return (IModifiableList<IDocumentFolder>)this["SUBFOLDERS"];
			}
		}

		public string FolderName
		{
			get { return (string)Attributes.GetString("Name"); }
			set { Attributes["Name"] = value; }
		}

		/// <summary>
		/// Проверка возможности каскадного удаления папки.
		/// </summary>
		/// <returns>Каскадное удаление или просто удаление этой папки.</returns>
		public bool CanDeleteObjectCascade()
		{
			// The delete-folder right is needed on this folder and, depth-first, on every
			// subfolder; the first false stops the walk. A non-empty SHORTCUTS list also needs the
			// delete-shortcuts right, which is always false for auto-fill folders. A negative
			// Count is treated here, as in Shortcuts, as a list that must first be loaded.
			bool result = CheckDeleteDocFolderRights();
			if (!result)
				return result;

			IObjectList subFolders = this["SUBFOLDERS"];
			if (subFolders.Count < 0)
			{
				LoadListGeneric("SUBFOLDERS");
			}
			foreach (DocumentProjectFolder subFolder in subFolders)
			{
				result &= subFolder.CanDeleteObjectCascade();
				if (!result)
					return result;
			}

			IObjectList shortcuts = this["SHORTCUTS"];
			if (shortcuts.Count < 0)
			{
				LoadListGeneric("SHORTCUTS");
			}

			result &= (shortcuts.Count == 0) || CheckDeleteShortcutsFromDocFolderRights();
			if (!result)
				return result;

			return result;
		}

		/// <summary>
		/// Удаление объекта.
		/// </summary>
		public override void DeleteObject()
		{
			log.Debug("Метод DeleteObject, вход");
			// The UID is logged in its decimal form, as produced by GuidHelper.
			log.DebugFormat("Удаление папки `{0}` id={1}", FolderName, GuidHelper.ConvertToDecimal(UID));
			base.DeleteObject();

			// After the base deletion the folder is removed from the shared DOCUMENTFOLDERS
			// vocabulary, so Parent and GetInstance lookups no longer return it.
			VocabulariesLists.Instance.RemoveObject("DOCUMENTFOLDERS", this);
			log.Debug("Метод DeleteObject, выход");
		}

		/// <summary>
		/// Получить ярлыки или документы, содержащиеся в папке.
		/// </summary>
		public IObjectList Shortcuts
		{
			get
			{
				// A negative Count makes the getter load SHORTCUTS before returning it; otherwise
				// the list is returned as it is.
				IRuntimeObjectList shortcutList = this["SHORTCUTS"];
				if (shortcutList.Count < 0)
				{
					LoadListGeneric("SHORTCUTS");
				}
				return shortcutList;
			}
		}

		/// <summary>
		/// Является ли папка папкой с фильтром
		/// </summary>
		public bool IsAutoFillFolder => Attributes.GetInt("FilterType") != 0; // TYPE_FILTER

		/// <summary>
		/// Вызывает автозаполнение папки
		/// </summary>
		public void AutoFill()
		{
			// Only auto-fill folders are filled. The server fills the folder by ID, and then all
			// shortcuts are reloaded in Total mode. Errors are logged and rethrown with throw,
			// which keeps the original stack trace.
			if (IsAutoFillFolder)
			{
				try
				{
					Context.DataSource.AutoFillDocumentFolder(ID);

					// перезагрузка всех ярлыков
					((ILoadable)Shortcuts).LoadGeneric(GroupAttributes.Total);
				}
				catch (Exception ex)
				{
					log.Error("AutoFill: серверная ошибка при выполнении операции автозаполнения", ex);
					throw;
				}
			}
			else
			{
				log.Debug("AutoFill: Папка не является папкой с фильтром или хранимой процедурой");
			}
		}

		private bool CheckRight(int right)
		{
			// The user and role check runs only when CheckRightIsEnabled returns true. A right
			// with no RIGHTLISTS entry counts as enabled and is checked. Only an entry whose
			// Enabled parses as false waives the check and grants access.
			return !CheckRightIsEnabled(right) || CheckRight(right, GuidHelper.GetGuid(ObjectManager.Instance.CurrentUser.UserID));
		}

		private bool CheckRightIsEnabled(int right)
		{
			((ILoadable)VocabulariesLists.Instance["RIGHTLISTS"]).EnsureMode(GroupAttributes.ListItemClient);
			// RIGHTLISTS is ensured in ListItemClient mode, then searched for the entry whose ID
			// is the GUID form of the right code.
			IQueryBuilder queryBuilder = Linq.Eq(VocabulariesLists.Instance["RIGHTLISTS"], "ID", GuidHelper.GetGuid(right));
			if (queryBuilder.Count == 0)
				return true;

			IBusinessObject rightObject = queryBuilder.Single();
			return CommonUtils.ParseBoolean(rightObject.Attributes["Enabled"].ToString());
		}

		private bool CheckRight(int right, Guid userID)
		{
			// The user's own entry is checked first, then each role of the user. Any Denied
			// returns false at once, even after a grant. At least one Granted is needed for true.
			// For example, user Granted and one role Denied gives false, and no entry at all gives
			// false. A user missing from USERS is judged on the direct check alone.
			bool result = false;
			Guid rightGuid = GuidHelper.GetGuid(right);
			RightCheckResult checkResult = CheckRightObject(rightGuid, userID);
			if (checkResult == RightCheckResult.Denied)
			{
				return false;
			}
			if (checkResult == RightCheckResult.Granted)
			{
				result = true;
			}

			// свои
			var users = VocabulariesLists.Instance["USERS"];
			if (users.Contains(userID))
			{
				var currentUser = users[userID];
				((ILoadable)currentUser).LoadGeneric(GroupAttributes.ListItemClient, "ROLES");
				// Roles are read after loading the ROLES part of the user in ListItemClient mode.
				// Each long role ID is turned into a GUID for the right lookup.
				IList<long> roles = currentUser.Attributes.GetManyChildList("Roles");
				foreach (long role in roles)
				{
					checkResult = CheckRightObject(rightGuid, GuidHelper.GetGuid(role));
					if (checkResult == RightCheckResult.Denied)
					{
						return false;
					}
					if (checkResult == RightCheckResult.Granted)
					{
						result = true;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Проверка прав на просмотр папки документов.
		/// </summary>
		/// <returns></returns>
		public bool CheckViewDocFolderRights()
		{
			// Each of these public checks passes one fixed right code to CheckRight, using the
			// code as it stands.
			return CheckRight(1418);
		}

		/// <summary>
		/// Проверка прав на создание автозаполняемой папки документов.
		/// </summary>
		/// <returns></returns>
		public bool CheckCreateAutoDocFolderRights()
		{
			return CheckRight(1419);
		}

		/// <summary>
		/// Проверка прав на создание папки документов.
		/// </summary>
		/// <returns></returns>
		public bool CheckCreateDocFolderRights()
		{
			return CheckRight(1438);
		}

		/// <summary>
		/// Проверка прав на модификацию папки документов.
		/// </summary>
		/// <returns></returns>
		public bool CheckModifyDocFolderRights()
		{
			return CheckRight(1420);
		}

		/// <summary>
		/// Проверка прав на удаление папки документов.
		/// </summary>
		/// <returns></returns>
		public bool CheckDeleteDocFolderRights()
		{
			return CheckRight(1421);
		}

		/// <summary>
		/// Проверка прав на изменение прав доступа к папке документов.
		/// </summary>
		/// <returns></returns>
		public bool CheckSetRightsDocFolderRights()
		{
			return CheckRight(1423);
		}

		/// <summary>
		/// Проверка прав на добавление ярлыков в папку документов.
		/// </summary>
		/// <returns></returns>
		public bool CheckAddShortcutsToDocFolderRights()
		{
			// Auto-fill folders refuse adding and deleting shortcuts for every user. The &&
			// returns false before any rights lookup is made.
			return !IsAutoFillFolder && CheckRight(1426);
		}

		/// <summary>
		/// Проверка прав на удаление ярлыков из папки документов.
		/// </summary>
		/// <returns></returns>
		public bool CheckDeleteShortcutsFromDocFolderRights()
		{
			return !IsAutoFillFolder && CheckRight(1427);
		}

		/// <summary>
		/// Проверка прав на перемещение папок документов.
		/// </summary>
		/// <param name="sourceFolder">Исходная папка</param>
		/// <param name="destinationFolder">Принимающая папка</param>
		/// <returns></returns>
		public bool CheckMoveDocFolderRights(DocumentProjectFolder sourceFolder, DocumentProjectFolder destinationFolder)
		{
			// Both folders must be given, or ArgumentException is thrown. The result is the
			// destination folder's create-folder right.
			bool result = false;
			log.Debug("Метод CheckMoveDocFolderRights, вход");
			if (sourceFolder == null)
			{
				log.Debug("Метод CheckMoveDocFolderRights, выход. не определена перемещаемая папка");
				throw new ArgumentException("CheckMoveDocFolderRights: не определена перемещаемая папка");
			}
			if (destinationFolder == null)
			{
				log.Debug("Метод CheckMoveDocFolderRights, выход. не определена принимающая папка");
				throw new ArgumentException("CheckMoveDocFolderRights: не определена принимающая папка");
			}
			// вместо SubFolderCreate используем FolderCreate - так папки автозаполнений тоже будут пропускаться
			result = destinationFolder.CheckCreateDocFolderRights();
			log.DebugFormat("Метод CheckMoveDocFolderRights, выход. Результат:{0}", result);
			return result;
		}

		#endregion 

		/// <summary>
		/// Сохранять ли изменения папки новой версией.
		/// </summary>
		private bool NewVersion { get; set; }

		/// <summary>
		/// Тип операции, которой сохраняется папка.
		/// </summary>
		private long OperationTypeID { get; set; }

		/// <summary>
		/// Принимает легкие данные без проверки принадлежности запроса этой папке.
		/// </summary>
		private void ReceiveDataLightUnchecked(IDictionary<CompoundKey, ILightData> lightData, RequestWrapper request)
		{
			// Forwards to ReceiveDataLight unchanged; the interface exposes it under the Unchecked
			// name.
			ReceiveDataLight(lightData, request);
		}

		#region IRuntimeDocumentProjectFolder private members accessors

		/// <summary>
		/// These explicit implementations can be reached only through an
		/// IRuntimeDocumentProjectFolder reference. They let runtime code read and set NewVersion
		/// and OperationTypeID and call protected members. Each one forwards to the member of the
		/// same name without adding any logic.
		/// </summary>
		bool IRuntimeDocumentProjectFolder.NewVersion
		{
			get => NewVersion;
			set => NewVersion = value;
		}

		long IRuntimeDocumentProjectFolder.OperationTypeID
		{
			get => OperationTypeID;
			set => OperationTypeID = value;
		}

		DateTime IRuntimeDocumentProjectFolder.CreateDateTime => CreateDateTime;

		DateTime IRuntimeDocumentProjectFolder.LastEditDateTime => LastEditDateTime;

		long IRuntimeDocumentProjectFolder.CurrentEditorId => CurrentEditorId;

		bool IRuntimeDocumentProjectFolder.IsCurrentUserEditor => IsCurrentUserEditor;

		void IRuntimeDocumentProjectFolder.RemoveSavedObject(CompoundKey modelKey) => RemoveSavedObject(modelKey);

		List<IStorable> IRuntimeDocumentProjectFolder.GetNewObjects(string listName) => GetNewObjects(listName);

		int IRuntimeDocumentProjectFolder.CountNewObjects(string listName) => CountNewObjects(listName);

		void IRuntimeDocumentProjectFolder.LoadListGeneric(string listName) => LoadListGeneric(listName);

		void IRuntimeDocumentProjectFolder.InvalidateListItems(string listName, CompoundKey[] items) =>
			InvalidateListItems(listName, items);

		string IRuntimeDocumentProjectFolder.GetListTableName(string listName) => GetListTableName(listName);

		void IRuntimeDocumentProjectFolder.FireDeleting() => FireDeleting();

		void IRuntimeDocumentProjectFolder.FireDeleted() => FireDeleted();

		DateTime IRuntimeDocumentProjectFolder.GetLastEditDateTime(DateTime baseTime) => GetLastEditDateTime(baseTime);

		void IRuntimeDocumentProjectFolder.ReceiveDataLightUnchecked(IDictionary<CompoundKey, ILightData> lightData, RequestWrapper request) =>
			ReceiveDataLightUnchecked(lightData, request);

		void IRuntimeDocumentProjectFolder.BatchSave() => BatchSave();

		void IRuntimeDocumentProjectFolder.BatchSave(bool validateForAdd, VoidCallback callback) => BatchSave(validateForAdd, callback);

		void IRuntimeDocumentProjectFolder.NewObjectSaved(CompoundKey key, Exception exception) => NewObjectSaved(key, exception);

		void IRuntimeDocumentProjectFolder.LoadGeneric() => LoadGeneric();

		IIdentifiableBusinessObject IRuntimeDocumentProjectFolder.GetReference(string listName, GroupAttributes loadMode) =>
			GetReference(listName, loadMode);

		void IRuntimeDocumentProjectFolder.ParseData(DataSet result, ParseDataOptions parseOptions) => ParseData(result, parseOptions);

		#endregion
	}
}
