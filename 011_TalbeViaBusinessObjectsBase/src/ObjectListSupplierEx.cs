/*
 * Keeps a registry of new child objects created in this object's lists and turns all list changes
 * into save requests. New objects are held in NewObjects under their model key until a save result
 * or a successful EndStore removes them. For each list that has changed, new, updated or deleted
 * items, the changes go out by one of two paths. FillObjectData writes them as nodes of an object
 * builder. JoinToBatch adds them as operations of a batch context. After a save, ProcessSaveResult
 * or ProcessBatchResult passes each nested result to its child object and drops that child from
 * the registry.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using log4net;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.BusinessObjects.Interfaces.Data;
using TalbeVia.BusinessObjects.Utils;
using TalbeVia.Client.Core;
using TalbeVia.Common.Interfaces.CommonTypes.Batches;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Repository;

namespace TalbeVia.BusinessObjects.Base
{
	/// <summary>
	/// Расширение поставщика списков до поставщика с возможностью редактирования.
	/// </summary>
	public abstract partial class ObjectListSupplierEx : ObjectListSupplier, IObjectListSupplierEx, IStandaloneObjectListSupplier
	{
		private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
		
		#region Поля и свойства

		/// <summary>
		/// Registry of child objects created here but not yet confirmed as saved, keyed by each
		/// object's ModelKey. The list helpers below find an entry's list by its ContainerList
		/// name, not by the key.
		/// </summary>
		protected Dictionary<CompoundKey, NewObjectInfo> NewObjects
		{
			get
			{
				return newObjectsColl;
			}
		}

		readonly Dictionary<CompoundKey, NewObjectInfo> newObjectsColl = new Dictionary<CompoundKey, NewObjectInfo>();

		/// <summary>
		/// Entry of the NewObjects registry. ObjectReference is the one field the members shown
		/// here read back.
		/// </summary>
		public struct NewObjectInfo
		{
			public readonly bool Copy;
			public readonly CompoundKey CopyFrom;
			public readonly IStorable ObjectReference;

			public NewObjectInfo(bool copyObject, CompoundKey fromID, IStorable objReference)
			{
				// CreateNewObject and CopyObject pass true and AddObject passes false.
				Copy = copyObject;
				// AddNewObject fills this with the new object's own ModelKey.
				CopyFrom = fromID;
				ObjectReference = objReference;
			}
		}

		#endregion

		#region Конструкторы

		/// <summary>
		/// Every constructor only passes its arguments to ObjectListSupplier, so the registry
		/// starts empty.
		/// </summary>
		protected ObjectListSupplierEx(IDictionary<string, IRuntimeObjectList> lists)
			: base(lists)
		{
		}

		protected ObjectListSupplierEx(DataRow objectData)
			: base(objectData)
		{
		}

		protected ObjectListSupplierEx(DataRow objectData, bool initializeObject)
			: base(objectData, initializeObject)
		{
		}

		protected ObjectListSupplierEx(long objectID)
			: base(objectID)
		{
		}

		protected ObjectListSupplierEx(long objectID, bool initializeObject)
			: base(objectID, initializeObject)
		{
		}

		#endregion

		#region Методы и функции

		/// <summary>
		/// Создает новый дочерний объект в списке listName, у которого тип объекта entity
		/// </summary>
		public IBusinessObject CreateNewObject(string listName, IEntity entity)
		{
			log.Debug("Метод CreateNewObject, вход");
			// A null result means the list is not a child of this Entity, or the entity is not a
			// successor of that child's entity. Both cases are only logged.
			if (!CanCreateObject(entity, listName))
			{
				log.WarnFormat("CreateNewObject. Cannot create document. this.Entity=[{0}] objectEntity=[{1}], listName=[{2}]", Entity, entity, listName);
				return null;
			}
			// Each model key column gets its own freshly generated ID. For example, an entity with
			// two model keys gets a compound key of two new IDs.
			var objectKey = new List<object>(entity.ModelKeys.Count);
			for (int i = 0; i < entity.ModelKeys.Count; i++)
			{
				objectKey.Add(StorableObject.GenerateNewID());
			}

			var compoundKey = new CompoundKey(objectKey.ToArray());
			DataRow newRow = CreateObjectRow(listName, compoundKey, entity);
			if (newRow == null)
			{
				log.WarnFormat("CreateNewObject. Row is not created. entity=[{0}], listName=[{1}]", entity, listName);
				return null;
			}

			// Default values are requested before the business object is built from the row.
			InitNewObjectData(listName, newRow);
			StorableObject newObj = CreateObjectInstance(listName, newRow);
			// The new object is registered, so GetNewObjects can later find it by its list name.
			AddNewObject(newObj, true);
			log.Debug("Метод CreateNewObject, выход");
			return newObj;
		}

		protected virtual bool CanCreateObject(IEntity entity, string listName)
		{
			// A listName that is not a child of this object's Entity rules out creation at once.
			IChild childToCreate = Entity.GetChild(listName);
			if (childToCreate == null)
			{
				log.InfoFormat("CanCreateObject. List name is not found. this.Entity=[{0}], list=[{1}]", Entity, listName);
				return false;
			}
			// A derived entity may go into the list, so a list of a base type can hold objects of
			// its subtypes.
			bool isSuccessor = entity.IsSuccessorOf(childToCreate.Entity);
			if (!isSuccessor)
			{
				log.InfoFormat("CanCreateObject. Entity [{0}] is not a sucсessor of [{1}]", entity, childToCreate.Entity);
				return false;
			}
			return true;
		}

		public IBusinessObject GetNewObject(DataRow data)
		{
			log.Debug("Метод GetNewObject, вход");
			// Only the "ID" column of the row is read. It is converted to a Guid and then used as
			// the lookup key.
			Guid objectID = GuidHelper.GetGuid(data["ID"]);
			log.Debug("Метод GetNewObject, выход");
			return GetNewObject((CompoundKey)objectID);
		}

		public IBusinessObject GetNewObject(CompoundKey objectID)
		{
			// Returns null when the key is not registered, for example after EndStore has cleared
			// the registry.
			return NewObjects.ContainsKey(objectID) ? NewObjects[objectID].ObjectReference : null;
		}

		#region Для сериализации

		protected void AddListObject(IObjectBuilder child, IBusinessObject objectRef, string action)
		{
			log.Debug("Метод AddListObject, вход");
			// StorableObject writes itself through FillObjectDataInternal. Any other object gets
			// its attributes copied key by key, and a null reference writes nothing.
			if (objectRef is StorableObject)
				(objectRef as StorableObject).FillObjectDataInternal(child, action);
			else if (objectRef != null)
				foreach(var attr in objectRef.Attributes)
					child[attr.Key] = attr.Value;
			log.Debug("Метод AddListObject, выход");
		}

		protected void AddNewObject(StorableObject newObject, bool copyObject)
		{
			log.Debug("Метод AddNewObject, вход");
			NewObjectInfo objInfo;
			// Locked on the dictionary itself, so concurrent callers add to it one at a time.
			lock(NewObjects)
			{
				objInfo = new NewObjectInfo(copyObject, newObject.ModelKey, newObject);
				// A key that is already registered is left alone, so the first entry for a key
				// wins.
				if (!NewObjects.ContainsKey(newObject.ModelKey))
					NewObjects.Add(newObject.ModelKey, objInfo);
			}
			log.Debug("Метод AddNewObject, выход");
		}

		/// <summary>
		/// The first item of a list opens a child node named after the list. Each later item is
		/// chained with CreateNext after the previous one.
		/// </summary>
		private IObjectBuilder CreateListFirstNode(IModifiableRuntimeObjectList list, IObjectBuilder node)
		{
			log.Debug("Метод CreateListFirstNode");
			return node.CreateChild(list.Name);
		}

		private IObjectBuilder CreateListNextNode(IModifiableRuntimeObjectList list, IObjectBuilder node)
		{
			log.Debug("Метод CreateListNextNode");
			return node.CreateNext();
		}

		protected virtual StorableObject CreateObjectInstance(string listName, DataRow data)
		{
			// The item type comes from the list of that name, so every object created for the list
			// gets the same ObjectType.
			string itemObjectType = this[listName].ItemObjectType;
			IBusinessObject obj = BusinessObject.Create(data, itemObjectType);
			return obj as StorableObject;
		}

		protected virtual DataRow CreateObjectRow(string listName, CompoundKey key, IEntity entity)
		{
			log.Debug("Метод CreateObjectRow");
			// The list's table is loaded first if the data set does not hold it yet.
			if (Data.Tables[listName] == null)
				FillTable(listName);
			// The new row lives in a table built for the given entity, not in the data set table
			// that was loaded above.
			DataTable table = BusinessObject.BuildTable(listName, entity);
			DataRow newRow = table.NewRow();
			// Key parts go in order into the entity's model key columns. Key columns that are
			// missing from the table are skipped.
			for (int i = 0; i < entity.ModelKeys.Count; i++)
			{
				IAttribute item = entity.ModelKeys[i];
				if (table.Columns.Contains(item.Name))
					DataSetTools.Set(newRow, item.Name, key.At(i));
			}

			// For a one-to-many list, the owner reference column is set to this object's ID, which
			// links the row to its parent.
			var oneChild = Entity.GetChild(listName) as IOne2ManyChild;
			if (oneChild != null)
			{
				IReferenceAttribute ownerReference = oneChild.OwnerReference;
				if (ownerReference != null && ownerReference.ReferencedModelPK != null)
					DataSetTools.Set(newRow, ownerReference.ReferencedModelPK.Name, ID);
			}
			table.Rows.Add(newRow);
			return newRow;
		}

		private void FillListNode(IObjectBuilder parent, IModifiableRuntimeObjectList list)
		{
			log.Debug("Метод FillListNode, вход");
			// Many-to-many lists are never written by this path.
			if (SessionContext.CurrentContext.RepositoryManager.GetChild(EntityName, list.Name) is IMany2ManyChild)
			{
				log.Debug("Метод FillListNode, для IMany2ManyChild логика не выполняется, выход");
				return;
			}
			IObjectBuilder child = null;
			// Objects already written under this parent are skipped. New objects are not added to
			// ProcessedObjects, so they do not stop a later UPDATE of the same object.
			foreach (IStorable obj in GetNewObjects(list.Name).Where(a => !(
				parent.ProcessedObjects.Contains(new BusinessObjectKey(a)))))
			{
				child = child == null
							? CreateListFirstNode(list, parent)
							: CreateListNextNode(list, child);
				AddListObject(child, obj, "CREATE");
			}

			// The child node is shared with the loop above, so updates continue the same chain of
			// sibling nodes after the creates.
			foreach (IStorable obj in GetChangedObjects(list).Where(a => !(
				parent.ProcessedObjects.Contains(new BusinessObjectKey(a)))))
			{
				child = child == null
							? CreateListFirstNode(list, parent)
							: CreateListNextNode(list, child);
				// Marks the object as written, so another list that holds it will not emit a
				// second UPDATE.
				parent.ProcessedObjects.Add(new BusinessObjectKey(obj));
				AddListObject(child, obj, "UPDATE");
			}

			// Deletions are never sent for the "FILTERCONDITION" list.
			if (list.HasDeletedObjects && list.Name != "FILTERCONDITION")
			{
				IEnumerable<IBusinessObject> deletedObjects = list.GetDeletedObjects();
				foreach (IBusinessObject obj in deletedObjects)
				{
					child = child == null
						? CreateListFirstNode(list, parent)
						: CreateListNextNode(list, child);
					// A deleted item writes only its key fields, one per name in KeyNames, paired
					// by position with the parts of ModelKey.
					var key = obj.ModelKey;
					for(int i = 0; i < obj.KeyNames.Length; i++)
					{
						child[obj.KeyNames[i]] = key[i];
					}
				}
			}

			log.Debug("Метод FillListNode, выход");
		}

		private void FillListNode(ObjectBatchContext context, IModifiableRuntimeObjectList list)
		{
			log.DebugFormat("FillListNode(batch), list {0}", list);
			if (SessionContext.CurrentContext.RepositoryManager.GetChild(EntityName, list.Name) is IMany2ManyChild)
			{
				log.Debug("Метод FillListNode, для IMany2ManyChild логика не выполняется, выход");
				return;
			}
			// -1 means the context has no operations yet, so no shared reference is used. 0 means
			// a reference ID is taken lazily from the context on the first new object. All new
			// objects of this list then share it.
			long commonReferenceID = context.Operations.Count == 0 ? -1 : 0;
			// Every new and changed item must be a StorableObject, or Cast throws
			// InvalidCastException.
			foreach (StorableObject obj in GetNewObjects(list.Name).Cast<StorableObject>())
			{
				if(commonReferenceID == 0)
					commonReferenceID = context.GetReferenceID();

				ObjectBatchContext childContext;
				// New objects join as child contexts tied to the shared reference. Changed objects
				// below get plain contexts.
				if (context.TryCreateChildContext(obj, out childContext, commonReferenceID))
					obj.JoinToBatch(childContext);
			}

			foreach (StorableObject obj in GetChangedObjects(list).Cast<StorableObject>())
			{
				ObjectBatchContext childContext;
				if (context.TryCreateContext(obj, out childContext))
					obj.JoinToBatch(childContext);
			}

			if (list.HasDeletedObjects && list.Name != "FILTERCONDITION")
			{
				// OfType skips any deleted item that is not a StorableObject.
				IEnumerable<StorableObject> deletedObjects = list.GetDeletedObjects().OfType<StorableObject>();
				foreach (StorableObject obj in deletedObjects)
				{
					ObjectBatchContext childContext;
					if (context.TryCreateContext(obj, out childContext))
						obj.DeleteInBatch(childContext);
				}
			}
			
			// If the list attribute itself was edited, the list is saved again as a whole from its
			// grid data. This comes after the per-object operations.
			if(Attributes.GetModifiedAttributes().Contains(list.Name))
				SaveListFromGrid(context, list);

			log.Debug("FillListNode(batch), return");
		}

		private void SaveListFromGrid(ObjectBatchContext context, IModifiableRuntimeObjectList list)
		{
			log.DebugFormat("SaveListFromGrid(batch), list {0}", list);
			// Same lazy rule as in FillListNode: -1 with an empty context, otherwise the first
			// created row takes one ID and all created rows share it.
			long commonReferenceID = context.Operations.Count == 0 ? -1 : 0;
			
			DataTable iniDataTable;
			// Parses the list attribute's string into a table. The returned key list is checked
			// only for null.
			List<CompoundKey> iniData = XmlLoader.GetOneGuidChildList(Attributes[list.Name].ToString(), out iniDataTable);
			DataTable newData = list.Content;

			var iniRows = new List<DataRow>();
			var newRows = new List<DataRow>();
			// Rows of the current list content are gathered into iniRows, and these are deleted
			// below.
			if(newData != null)
				foreach(DataRow row in newData.Rows)
					iniRows.Add(row);

			// Rows parsed from the attribute are gathered into newRows, and these are created
			// below.
			if (iniData != null)
				foreach (DataRow row in iniDataTable.Rows)
					newRows.Add(row);

			// The list must be a one-to-many child, or this cast throws.
			var listChild = (IOne2ManyChild)Entity.GetChild(list.Name);

			// Each row gets its own Delete context, and only its model key columns are filled in.
			foreach(DataRow dr in iniRows)
			{
				ObjectBatchContext childContext;
				childContext = context.CreateContext();
				childContext.OperationKind = SaveOperationType.Delete;
				DeleteOperation operation = new DeleteOperation {EntityName = listChild.Entity.Name};
				childContext.Operations.Add(operation);
				foreach (IMember member in listChild.Entity.ModelKeys)
					operation.Members[member.Name] = dr[member.Name];
			}

			// Each row gets a Create context that carries every column of the parsed table.
			foreach (DataRow dr in newRows)
			{
				ObjectBatchContext childContext;

				if (commonReferenceID == 0)
					commonReferenceID = context.GetReferenceID();

				childContext = context.CreateContext(commonReferenceID);
				childContext.OperationKind = SaveOperationType.Create;
				CreateOperation operation = new CreateOperation {EntityName = listChild.Entity.Name};
				childContext.Operations.Add(operation);
				foreach (DataColumn dataColumn in dr.Table.Columns)
					operation.Members[dataColumn.ColumnName] = dr[dataColumn];
				// Only when a positive shared reference exists is the owner reference set to a
				// local reference string instead of a real parent ID.
				if (commonReferenceID > 0)
				{
					string refStr = BatchOperation.MakeLocalRef(commonReferenceID);
					var referenceName = listChild.OwnerReference;
					operation.Members[referenceName.Name] = refStr;
				}
			}
		}

		protected internal sealed override void ProcessBatchResult(ObjectBatchResult objectResult)
		{
			// After the base handles this object, each nested result leaves the registry. Only
			// results created in this scope are passed on to their own object.
			base.ProcessBatchResult(objectResult);
			foreach (ObjectBatchResult child in objectResult.NestedResults)
			{
				RemoveSavedObject(child.OriginalKey);
				if (child.CreatedInThisScope)
					child.OriginalObject.ProcessBatchResult(child);
			}
		}
		
		protected override void FillObjectData(IObjectBuilder objectBuilder, string action, params string[] excludeAttributes)
		{
			log.Debug("Метод FillObjectData, вход");
			base.FillObjectData(objectBuilder, action, excludeAttributes);
			// List changes are written after the object's own attributes, into the same builder.
			ProcessListChanges(GetChangedLists(), objectBuilder);
			log.Debug("Метод FillObjectData, выход");
		}

		protected internal override void JoinToBatch(ObjectBatchContext context)
		{
			base.JoinToBatch(context);
			// Same order for batches: the object's own operation first, then those of its changed
			// lists.
			ProcessListChanges(context);
		}

		#endregion

		public override StoreResult EndStore(IAsyncResultEx request)
		{
			StoreResult result = base.EndStore(request);
			// The registry is cleared only after a fully successful store. On any other result,
			// new objects stay registered for the next attempt.
			if (result == StoreResult.Succeed) NewObjects.Clear();
			return result;
		}

		protected virtual object GetNewObjectAttribute(string listName, string attributeName)
		{
			log.Debug("GetNewObjectAttribute, вход");
			IChild childItem = Entity.GetChild(listName);
			if (childItem == null)
			{
				log.WarnFormat("GetNewObjectAttribute, выход, списка {0} нет в {1}", listName, Entity);
				return null;
			}
			IAttribute attrItem = childItem.Entity.GetAttribute(attributeName);
			if (attrItem == null)
			{
				log.WarnFormat("GetNewObjectAttribute, выход, атрибута {0} нет в {1} в списке {2}.{3}",
					attributeName, childItem.Entity, Entity, childItem);
				return null;
			}
			log.Debug("GetNewObjectAttribute, return");
			// Defaults per attribute type: Integer, Money and Numeric give a boxed int 0, String
			// and Lob give "", Date, DateTime and Time give the current local time, GUID gives
			// Guid.Empty, and every other type gives null.
			switch (attrItem.Type)
			{
				case DataTypes.Unknown:
					return null;
				case DataTypes.Integer:
				case DataTypes.Money:
					return 0;
				case DataTypes.String:
					return "";
				case DataTypes.Date:
					return DateTime.Now;
				case DataTypes.DateTime:
					return DateTime.Now;
				case DataTypes.Lob:
					return "";
				case DataTypes.Numeric:
					return 0;
				case DataTypes.Time:
					return DateTime.Now;
				case DataTypes.Image:
					return null;
				case DataTypes.GUID:
					return Guid.Empty;
				default:
					return null;
			}
		}

		protected virtual void InitNewObjectData(string listName, DataRow data)
		{
			log.Debug("Метод InitNewObjectData, вход");
			foreach(DataColumn column in data.Table.Columns)
			{
				// The column caption is used as the attribute name. The value returned by the call
				// is not stored here.
				GetNewObjectAttribute(listName, column.Caption);
			}
			log.Debug("Метод InitNewObjectData, выход");
		}

		protected void ImportNewObjectData(DataRow data, IBusinessObject obj)
		{
			log.Debug("ImportNewObjectData");
			//Копируем значения атрибутов в свежий объект.
			DataColumnCollection columns = data.Table.Columns;
			// Attributes without a matching column, and read-only columns, are skipped. Values go
			// through DataSetUtils.SetRowValue.
			foreach(var keyValue in obj.Attributes)
			{
				DataColumn column = columns[keyValue.Key];
				if (column != null && !column.ReadOnly)
					DataSetUtils.SetRowValue(data, column.ColumnName, keyValue.Value);
			}
			log.Debug("ImportNewObjectData, return");
		}

		protected IBusinessObject CopyObject(string listName, IBusinessObject obj)
		{
			log.Debug("CopyObject");
			// Needs an entity with a single model key, because one generated ID is used as the
			// whole key.
			long objectID = StorableObject.GenerateNewID();
			IEntity listObjEntity = this[listName].ItemEntity;
			DataRow newRow = CreateObjectRow(listName, (CompoundKey)objectID, listObjEntity);
			ImportNewObjectData(newRow, obj);
			//Вновь созданный объект добавляем в список новых.
			string primaryKeyName = listObjEntity.SingleModelKey.Name;
			DataSetTools.Set(newRow, primaryKeyName, objectID);
			StorableObject newObj = CreateObjectInstance(listName, newRow);
			AddNewObject(newObj, true);
			log.Debug("CopyObject, return");
			return newObj;
		}

		#region IObjectListContentEditor Members

		public bool AddObject(string listName, DataRow objRow)
		{
			log.Debug("Метод AddObject, вход");
			InitNewObjectData(listName, objRow);
			StorableObject newObject = CreateObjectInstance(listName, objRow);
			AddNewObject(newObject, false);
			DataTable dataTable = Data.Tables[GetListTableName(listName)];
			// The list's table is loaded before the object is added to it, if it is not loaded
			// yet.
			if (dataTable == null) FillTable(GetListTableName(listName));
			AddToList(listName, newObject);
			log.Debug("Метод AddObject, выход");
			// Always reports success. Failures inside the calls above show up only as exceptions.
			return true;
		}

		public bool RemoveObject(string listName, IBusinessObject obj)
		{
			log.Debug("Метод RemoveObject, вход");
			// A new object only leaves the registry, because nothing about it has been saved yet.
			// A saved object is deleted from the list data inside a change bracket.
			if(obj.State == ObjectState.New)
			{
				NewObjects.Remove(obj.ModelKey);
			}
			else
			{
				BeginChange();
				//Удаляем объект из списка и из набора данных подчиненного списка.
				DeleteListData(listName, obj);
				EndChange();
			}
			log.Debug("Метод RemoveObject, выход");
			return true;
		}
		#endregion

		#region Поддержка списков

		public void RemoveSavedObject(CompoundKey objectID)
		{
			NewObjects.Remove(objectID);
		}

		protected bool HasNewObjects(string listName)
		{
			// Stops at the first registered object whose container list has the given name.
			foreach(KeyValuePair<CompoundKey, NewObjectInfo> entry in NewObjects)
			{
				var obj = entry.Value.ObjectReference;
				if (obj != null && obj.ContainerList != null && obj.ContainerList.Name == listName)
					return true;
			}
			return false;
		}

		public List<IStorable> GetNewObjects(string listName)
		{
			var result = new List<IStorable>();
			foreach (KeyValuePair<CompoundKey, NewObjectInfo> entry in NewObjects)
			{
				var obj = entry.Value.ObjectReference;

				// Skips entries with no object, or whose object belongs to no list or to another
				// list.
				if (obj == null) continue;
				if (obj.ContainerList == null) continue;
				if (obj.ContainerList.Name != listName) continue;
					
				result.Add(obj);
			}
			return result;
		}

		public int CountNewObjects(string listName)
		{
			int result = 0;
			foreach (KeyValuePair<CompoundKey, NewObjectInfo> entry in NewObjects)
			{
				var obj = entry.Value.ObjectReference;
				if (obj != null && obj.ContainerList != null && obj.ContainerList.Name == listName)
					result++;
			}
			return result;
		}

		protected static bool HasChangedObjects(IObjectList list)
		{
			// A null list or a list with no content counts as unchanged.
			if (list == null || list._GetContent() == null) return false;
			string itemObjectType = list.ItemObjectType;
			foreach (DataRow row in list._GetContent().Rows)
			{
				var obj = Factory.FindBusinessObject(row, itemObjectType);
				if(obj != null && obj is IStorable)
				{
					// In a "VERSION" list, a "DOCUMENTFILE" row is judged by the object its
					// DefaultVersionID reference points to. A null reference counts as unchanged.
					if (obj.ObjectType == "DOCUMENTFILE" && itemObjectType == "VERSION")
						obj = obj.GetReference("DefaultVersionID");

					if (obj != null && obj.State == ObjectState.Changed)
						return true;
				}
			}
			return false;
		}

		public virtual List<IStorable> GetChangedObjects(IModifiableRuntimeObjectList list)
		{
			log.Debug("Метод GetChangedObjects");
			var result = new List<IStorable>();
			if (list == null || list._GetContent() == null) return result;
			string itemObjectType = list.ItemObjectType;
			foreach (DataRow row in list._GetContent().Rows)
			{
				var obj = Factory.FindBusinessObject(row, itemObjectType);
				if (obj != null && obj is IStorable)
				{
					if (obj.ObjectType == "DOCUMENTFILE" && itemObjectType == "VERSION")
						obj = obj.GetReference("DefaultVersionID");

					if (obj != null && obj.State == ObjectState.Changed)
						result.Add(obj as IStorable);
				}
			}
			return result;
		}

		/// <summary>
		/// Возвращает изменившиеся списки.
		/// </summary>
		protected virtual IEnumerable<IModifiableRuntimeObjectList> GetChangedLists()
		{
			foreach (IModifiableRuntimeObjectList list in Lists.Values)
			{
					// A lazy iterator, so lists are checked again each time the result is
					// enumerated. A list qualifies if it has changed rows, deletions or registered
					// new objects.
					if (HasChangedObjects(list) || list.HasDeletedObjects || HasNewObjects(list.Name))
						yield return list;
			}
		}

		/// <summary>
		/// Обработка изменений списков.
		/// </summary>
		protected virtual void ProcessListChanges(IEnumerable<IModifiableRuntimeObjectList> lists, IObjectBuilder request)
		{
			log.Debug("Метод ProcessListChanges, вход");
			foreach (IModifiableRuntimeObjectList list in lists)
				FillListNode(request, list);
			log.Debug("Метод ProcessListChanges, выход");
		}

		private void ProcessListChanges(IEnumerable<IModifiableRuntimeObjectList> lists, ObjectBatchContext context)
		{
			log.Debug("Метод ProcessListChanges, вход");
			foreach (IModifiableRuntimeObjectList list in lists)
				FillListNode(context, list);
			log.Debug("Метод ProcessListChanges, выход");
		}

		protected void ProcessListChanges(ObjectBatchContext context)
		{
			ProcessListChanges(GetChangedLists(), context);
		}

		internal void RefreshList(string listName, DataRow newObject)
		{
			log.Debug("Метод RefreshList, вход");
			// The list must implement IModifiableRuntimeObjectList, or the cast throws.
			var list = (IModifiableRuntimeObjectList)this[listName];
			list.BeginChange(false);
			UpdateListData(listName, newObject);
			list.EndChange(false);
			// Standalone list items are invalidated by the key taken from the row, after the list
			// data has been updated.
			InvalidateStandaloneListItems(listName, CommonTools.ExtractKey(newObject));
			log.Debug("Метод RefreshList, выход");
		}

		protected override void ProcessSaveResult(RequestWrapper requestWrap, SaveObjectResult result)
		{
			base.ProcessSaveResult(requestWrap, result);
			foreach(var list in result.Lists.Values)
			{
				ProcessNestedSaveListResult(requestWrap, list);
			}
		}

		protected virtual void ProcessNestedSaveListResult(RequestWrapper requestWrap, SaveListResult listResult)
		{
			string listName = listResult.Name;
			foreach (KeyValuePair<CompoundKey, SaveObjectResult> entry in listResult.Objects)
			{
				CompoundKey objectID = entry.Key;
				SaveObjectResult objectResult = entry.Value;
				ProcessNestedSaveObjectResult(requestWrap, objectResult, objectID, listName);
			}
		}

		protected virtual void ProcessNestedSaveObjectResult(RequestWrapper requestWrap, SaveObjectResult result, CompoundKey objectID, string listName)
		{
			// The registry is searched first, because new objects may not be found by the factory
			// under this key.
			IBusinessObject obj = GetNewObject(objectID);
			if (obj == null)
				obj = BusinessObject.Factory.FindBusinessObject(objectID, this[listName].ItemObjectType);
			// Only StorableObject instances can take a save result, so anything else is logged and
			// skipped.
			if (obj == null || !(obj is StorableObject))
			{
				log.Warn("Метод ProcessNestedSaveObjectResult, невозможно сохранить объект");
				return;
			}
			// The key is read before the result is processed, and a new object leaves the registry
			// under that key. For an object that is not new, the registry is left unchanged.
			CompoundKey oldID = (obj as StorableObject).ModelKey;
			if ((obj as StorableObject).State == ObjectState.New) RemoveSavedObject(oldID);
			(obj as StorableObject).ProcessSaveResultInternal(requestWrap, result);
		}
		#endregion
		#endregion
	}
}
