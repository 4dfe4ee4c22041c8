/*
 * Represents a search folder (filter) whose Name, FILTER, OwnerID and SearchFolderTypeID
 * attributes are exposed as properties. Load first runs a synchronous base load. If the folder
 * then exists, it loads the folder data through LoadFolderData with ProcessData as the result
 * handler; otherwise it only invokes the callback. LoadFolderData fetches either the document
 * list, when the schema has a DOCUMENTS child, or the folder's own row constrained by ID.
 * ProcessData gives the NOTDELETEDDOCUMENT table the list's name before passing the data set to
 * ReceiveData.
 */
using log4net;
using System.Reflection;
using System;
using TalbeVia.BusinessObjects.Base;
using TalbeVia.BusinessObjects.Interfaces;
using System.Data;
using TalbeVia.Repository;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.BusinessObjects.Utils;

namespace TalbeVia.BusinessObjects
{
	/// <summary>
	/// Класс поисковых папок (фильтров).
	/// </summary>
	[EntityName("ABSTRACTSEARCHFOLDER")]
	public class AbstractSearchFolder : ObjectList, INewArchitecture
	{
		/// <summary>
		///  Логгер.
		/// </summary>
		private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
		/// <summary>
		/// Конструктор, принимающий строку данных.
		/// </summary>
		public AbstractSearchFolder(DataRow objectData)
			: base(objectData)
		{
			log.Debug("Конструктор, принимающий строку данных");
		}


		/// <summary>
		/// Конструктор, принимающий идентификатор.
		/// </summary>
		public AbstractSearchFolder(long objectID)
			: base(objectID)
		{
			log.Debug("Конструктор, принимающий идентификатор");
		}

		protected override string ListName
		{
			get { return "DOCUMENTS"; }
		}

		public string FolderName
		{
			get { return Attributes.GetString("Name"); }
			set { Attributes["Name"] = value; }
		}

		public long FilterID
		{
			// The stored FILTER value is converted with ConvertToLong on each read.
			get { return Attributes["FILTER"].ConvertToLong(); }
			set { Attributes["FILTER"] = value; }
		}
		public long OwnerID
		{
			get { return Attributes["OwnerID"].ConvertToLong(); }
			set { Attributes["OwnerID"] = value; }
		}

		public int TypeID
		{
			get { return Attributes.GetInt("SearchFolderTypeID"); }
			set { Attributes["SearchFolderTypeID"] = value; }
		}

		protected override void UpdateContainerData(CompoundKey oldGuid, bool addNewRowToContainer)
		{
			// The caller's addNewRowToContainer is ignored: the base is always called with true.
			base.UpdateContainerData(oldGuid, true);
		}

		public override void Load(ILoadSchema loadSchema, IConstraint constraint, bool sync, EventHandler<AsyncLoadEventArgs> asyncCallback, object asyncState)
		{
			// The base load runs synchronously with no callback, so State can be checked right
			// after it.
			base.Load(loadSchema, constraint, true, null, null);
			if (State == ObjectState.Exists)
			{
				// ID is captured in a local before the deferred load lambda, which passes it on to
				// LoadFolderData.
				var objectID = ID;
				LoadAsync(sync, c => LoadFolderData(loadSchema, constraint, sync, objectID, c), ProcessData, asyncCallback, asyncState);
			}
			else
			{
				CallAsync(asyncCallback, asyncState);
			}
		}

		protected void LoadFolderData(ILoadSchema loadSchema, IConstraint loadConstraint, bool sync, long objectID, DataSetCallback dataSetCallback)
		{
			// loadSchema must be non-null. Example: a DOCUMENTS child fetches complex documents
			// with that child's group and members and the caller's constraint; without it the
			// constraint is replaced by ID equal to objectID.
			if (loadSchema.ChildsByName != null && loadSchema.ChildsByName.ContainsKey("DOCUMENTS"))
			{
				DataSource.GetDocumentList(DocumentType.ComplexDocument, -1, -1, -1, true, false,
					loadSchema.ChildsByName["DOCUMENTS"].EntityGroup,
					loadSchema.ChildsByName["DOCUMENTS"].EntityMembersName, loadConstraint.ConstraintSave(),
					dataSetCallback, sync);
			}
			else
			{
				loadConstraint = new AttributeConstraint(ConstraintOperations.Equal, Entity.GetAttribute("ID"), objectID, false, false);
				DataSource.GetObjectsList(ObjectType, -1, -1, loadSchema.EntityGroup, loadSchema.EntityMembersName, loadConstraint.ConstraintSave(), null, dataSetCallback, sync);
			}
		}

		protected void ProcessData(DataSet objectData, Exception exception, ParseDataOptions options = 0)
		{
			if (exception == null)
			{
				// The table is renamed only on success; errors and a missing table still reach
				// ReceiveData unchanged.
				if (objectData.Tables.Contains("NOTDELETEDDOCUMENT"))
					objectData.Tables["NOTDELETEDDOCUMENT"].TableName = ListName;
				else
				{
					log.Debug("ProcessData: датасет не содержит таблицы NotDeletedDocument");
				}
			}
			ReceiveData(objectData, exception, options);
		}
	}
}
