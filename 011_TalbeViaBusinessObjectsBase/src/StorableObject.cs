using System;
using System.Collections.Generic;
using System.Data;
using System.Reflection;
using log4net;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.BusinessObjects.Interfaces.Data;
using TalbeVia.BusinessObjects.Interfaces.Exceptions;
using TalbeVia.BusinessObjects.Utils;
using TalbeVia.Common.Interfaces.CommonTypes.Batches;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.Repository;

namespace TalbeVia.BusinessObjects.Base
{
	/// <summary>
	/// Базовый класс для бизнес-объектов, которые можно сохранять и удалять:
	/// сохранение отдельным запросом (<see cref="BeginStore"/>) или в составе пакета (<see cref="JoinToBatch"/>).
	/// </summary>
	public abstract class StorableObject : BusinessObject, IStorableBusinessObject, IIdentifiableRuntimeBusinessObject, IContained
	{
		/// <summary>
		/// Имя действия запроса на сохранение.
		/// </summary>
		private const string UpdateAction = "UPDATE";

		private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		#region Конструкторы

		protected StorableObject(DataRow objectData) : base(objectData) { }

		protected StorableObject(long objectID) : base(objectID) { }

		protected StorableObject(DataRow objectData, bool initializeObject) : base(objectData, initializeObject) { }

		protected StorableObject(long objectID, bool initializeObject) : base(objectID, initializeObject) { }

		#endregion

		/// <summary>
		/// Идентификатор объекта.
		/// </summary>
		public long ID
		{
			get { return (long)ModelKey; }
		}

		/// <summary>
		/// Глобальный идентификатор объекта.
		/// </summary>
		public Guid UID
		{
			get { return (Guid)ModelKey; }
		}

		#region События

		public event ObjectSavedEventHandler ObjectSaved;

		public event ObjectDeletedEventHandler ObjectDeleted;

		#endregion

		#region Контейнер

		/// <summary>
		/// Контейнеры объекта и связи, по которым объект лежит в их списках (в порядке добавления).
		/// </summary>
		private readonly List<KeyValuePair<IObjectListContainer, IChild>> _containers =
			new List<KeyValuePair<IObjectListContainer, IChild>>();

		/// <summary>
		/// Список, в котором лежит объект (список первого добавленного контейнера); null, если объект не лежит в списке.
		/// </summary>
		public virtual IModifiableRuntimeObjectList ContainerList
		{
			get
			{
				lock (_containers)
				{
					foreach (var pair in _containers)
					{
						var list = pair.Key[pair.Value.Name] as IModifiableRuntimeObjectList;
						if (list != null)
							return list;
					}
				}
				return null;
			}
		}

		/// <summary>
		/// Добавляет контейнер, в список <paramref name="child"/> которого входит объект; повторная пара не добавляется.
		/// </summary>
		public virtual void AddContainer(IObjectListContainer container, IChild child)
		{
			if (container == null || child == null)
				return;
			var pair = new KeyValuePair<IObjectListContainer, IChild>(container, child);
			lock (_containers)
			{
				if (!_containers.Contains(pair))
					_containers.Add(pair);
			}
		}

		/// <summary>
		/// Убирает пару, добавленную <see cref="AddContainer"/>.
		/// </summary>
		public virtual void RemoveContainer(IObjectListContainer container, IChild child)
		{
			lock (_containers)
				_containers.Remove(new KeyValuePair<IObjectListContainer, IChild>(container, child));
		}

		IModifiableList IStorable.ContainerList
		{
			get { return ContainerList; }
		}

		/// <summary>
		/// Возвращает список, в который кладется объект сущности <paramref name="entityName"/> из дочернего списка <paramref name="childName"/>.
		/// </summary>
		protected virtual IModifiableRuntimeObjectList GetContainerList(string childName, string entityName)
		{
			lock (_containers)
			{
				foreach (var pair in _containers)
				{
					if (pair.Value.Name == childName)
						return pair.Key[childName] as IModifiableRuntimeObjectList;
				}
			}
			var list = ContainerList;
			return list != null && list.Name == childName ? list : null;
		}

		/// <summary>
		/// Проверяет, что объект может быть добавлен в свои контейнеры.
		/// </summary>
		/// <param name="containersCount">Число найденных контейнеров объекта.</param>
		/// <param name="canAddObject">Можно ли добавить объект по мнению вызывающего.</param>
		protected virtual bool EnsureContainerList(int containersCount, bool canAddObject)
		{
			return canAddObject && containersCount > 0;
		}

		/// <summary>
		/// Переносит данные объекта в строку списка-контейнера (после сохранения или перезагрузки).
		/// </summary>
		/// <param name="oldGuid">Ключ, под которым объект лежит в контейнере.</param>
		/// <param name="addNewRowToContainer">Добавлять ли строку, если ее нет в контейнере.</param>
		protected virtual void UpdateContainerData(CompoundKey oldGuid, bool addNewRowToContainer)
		{
			var list = ContainerList;
			if (list == null)
				return;
			if (!EnsureContainerList(1, addNewRowToContainer) && list.Content == null)
				return;
			var content = list.Content;
			if (content == null)
				return;
			DataRow row = FindRow(content, oldGuid);
			if (row == null)
			{
				if (!addNewRowToContainer)
					return;
				row = content.NewRow();
				CopyRow(AttributeRow, row);
				content.Rows.Add(row);
			}
			else
			{
				CopyRow(AttributeRow, row);
			}
			row.AcceptChanges();
			list.ListObjectChanged();
		}

		/// <summary>
		/// Заносит данные нового объекта в список-контейнер до его сохранения, чтобы объект числился в контейнере.
		/// </summary>
		public void StoreContainerNewObject()
		{
			UpdateContainerData(ModelKey, true);
		}

		private DataRow FindRow(DataTable content, CompoundKey key)
		{
			string[] keyNames = KeyNames;
			foreach (DataRow row in content.Rows)
			{
				if (row.RowState == DataRowState.Deleted)
					continue;
				var values = new object[keyNames.Length];
				for (int i = 0; i < keyNames.Length; i++)
				{
					if (!content.Columns.Contains(keyNames[i]))
						return null;
					values[i] = row[keyNames[i]];
				}
				if (new CompoundKey(values) == key)
					return row;
			}
			return null;
		}

		private static void CopyRow(DataRow source, DataRow destination)
		{
			foreach (DataColumn column in source.Table.Columns)
			{
				if (destination.Table.Columns.Contains(column.ColumnName) && !destination.Table.Columns[column.ColumnName].ReadOnly)
					destination[column.ColumnName] = source[column];
			}
		}

		/// <summary>
		/// Вызывается, когда объект-поставщик, создавший этот объект, сохранен.
		/// </summary>
		protected virtual void ProcessCreatedSupplier(IRegularBusinessObject createdSupplier)
		{
		}

		#endregion

		#region Типы операций

		/// <summary>
		/// Тип операции создания объекта.
		/// </summary>
		public virtual string OperTypeNewObject
		{
			get { return "NEW" + ObjectType; }
		}

		/// <summary>
		/// Тип операции изменения объекта.
		/// </summary>
		public virtual string OperTypeEditObject
		{
			get { return "EDIT" + ObjectType; }
		}

		/// <summary>
		/// Тип операции удаления объекта.
		/// </summary>
		public virtual string OperTypeDeleteObject
		{
			get { return "DEL" + ObjectType; }
		}

		/// <summary>
		/// Режим чтения, в котором объект перечитывается (например, при блокировке для изменения).
		/// </summary>
		protected virtual string ReloadMode
		{
			get { return GroupAttributes.Full.ToString(); }
		}

		/// <summary>
		/// Передавать ли ключ объекта при сохранении нового объекта.
		/// </summary>
		protected virtual bool SendModelKey
		{
			get { return false; }
		}

		#endregion

		/// <summary>
		/// Состояние объекта после успешного сохранения.
		/// </summary>
		protected virtual ObjectState StateAfterSave
		{
			get { return ObjectState.Unchanged; }
		}

		#region Сохранение запросом

		public virtual IAsyncResultEx BeginStore()
		{
			log.Debug("Метод BeginStore, вход");
			SaveLocally();
			RequestWrapper request;
			// Concurrent calls share one pending save request.
			lock (Requests.SyncRoot)
			{
				request = (RequestWrapper)Requests.GetRequestForAction(UpdateAction);
				if (request == null)
				{
					IRequestBuilder builder = CreateUpdateRequest(false);
					request = new RequestWrapper(this, builder.Prepare(), DataSource);
					SubscribeToWrapLightEvents(request);
					Requests.AddRequestForAction(UpdateAction, request);
				}
			}
			log.Debug("Метод BeginStore, выход");
			return request;
		}

		/// <summary>
		/// Создает запрос на сохранение объекта в его контейнере.
		/// </summary>
		/// <param name="keepLock">Оставлять ли объект заблокированным после сохранения.</param>
		protected virtual IRequestBuilder CreateUpdateRequest(bool keepLock)
		{
			IRequestBuilder builder = CreateRequest();
			var list = ContainerList;
			var container = list == null ? null : list.Container as IBusinessObject;
			IActionBuilder action = builder.CreateUpdateAction(
				container == null ? string.Empty : container.ObjectType,
				list == null ? string.Empty : list.Name,
				ObjectType,
				container == null ? CompoundKey.Global : container.ModelKey,
				keepLock);
			FillObjectData(action.ObjectNode, UpdateAction);
			return builder;
		}

		/// <summary>
		/// Сохраняет данные объекта в локальном хранилище, если оно используется.
		/// </summary>
		protected void SaveLocally()
		{
			var list = ContainerList;
			var container = list == null ? null : list.Container as IBusinessObject;
			using (ILocalStorageConnection connection = DataSource.OpenLocalConnection(
				State == ObjectState.New ? LocalAction.Create : LocalAction.Update,
				ModelKey, ObjectType,
				container == null ? CompoundKey.Global : container.ModelKey,
				container == null ? string.Empty : container.ObjectType,
				list == null ? string.Empty : list.Name))
			{
				if (connection != null)
					connection.SaveObject(Attributes);
			}
		}

		public virtual StoreResult EndStore(IAsyncResultEx request)
		{
			log.Debug("Метод EndStore, вход");
			if (request.Target != this)
			{
				log.Error("Метод EndStore, выход, некорректный менеджер сохранения");
				throw new InvalidDataException("Некорректный менеджер сохранения", log);
			}
			request.WaitForComplete();
			log.Debug("Метод EndStore, выход");
			return request.HasErrors ? StoreResult.UnknownFailure : StoreResult.Succeed;
		}

		public virtual StoreResult Store()
		{
			log.Debug("Метод Store, вход");
			IAsyncResultEx request = BeginStore();
			request.Execute();
			log.Debug("Метод Store, выход");
			return EndStore(request);
		}

		public virtual void SaveObject()
		{
			Store();
		}

		/// <summary>
		/// Заполняет узел запроса данными объекта: ключом и измененными атрибутами
		/// (для нового объекта - всеми атрибутами).
		/// </summary>
		protected virtual void FillObjectData(IObjectBuilder objectBuilder, string action, params string[] excludeAttributes)
		{
			log.Debug("Метод FillObjectData, вход");
			objectBuilder.TableName = ObjectType;
			var excluded = new HashSet<string>(excludeAttributes ?? new string[0]);
			if (State != ObjectState.New || SendModelKey)
			{
				CompoundKey key = ModelKey;
				for (int i = 0; i < KeyNames.Length; i++)
					objectBuilder[KeyNames[i]] = key[i];
			}
			foreach (var attribute in GetStoredMembers())
			{
				if (!excluded.Contains(attribute.Key))
					objectBuilder[attribute.Key] = attribute.Value;
			}
			log.Debug("Метод FillObjectData, выход");
		}

		/// <summary>
		/// Записывает в построитель значения ключевых атрибутов объекта.
		/// </summary>
		protected void FillObjectKeys(IObjectBuilder objectBuilder)
		{
			CompoundKey key = ModelKey;
			for (int i = 0; i < KeyNames.Length; i++)
				objectBuilder[KeyNames[i]] = key[i];
		}

		/// <summary>
		/// Атрибуты для операции изменения объекта (UpdateObject): те же, что передаются при
		/// сохранении, строками; двоичные данные - в Base64.
		/// </summary>
		protected virtual System.Collections.Specialized.NameValueCollection FillObjectData()
		{
			var members = new System.Collections.Specialized.NameValueCollection();
			foreach (var attribute in GetStoredMembers())
			{
				object value = attribute.Value;
				byte[] bytes = value as byte[];
				if (bytes != null)
					members.Add(attribute.Key, Convert.ToBase64String(bytes));
				else
					members.Add(attribute.Key, value == null || value is DBNull ? null : Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture));
			}
			return members;
		}

		internal void FillObjectDataInternal(IObjectBuilder objectBuilder, string action)
		{
			FillObjectData(objectBuilder, action);
		}

		/// <summary>
		/// Атрибуты, которые передаются на сервер: для нового объекта - все, иначе - измененные.
		/// </summary>
		private IDictionary<string, object> GetStoredMembers()
		{
			var members = new Dictionary<string, object>();
			var keyNames = new HashSet<string>(KeyNames);
			if (State == ObjectState.New)
			{
				foreach (var attribute in Attributes)
					if (!keyNames.Contains(attribute.Key) && !(attribute.Value is DataTable))
						members[attribute.Key] = attribute.Value;
			}
			else
			{
				foreach (string name in Attributes.GetModifiedAttributes())
					if (!keyNames.Contains(name) && !(Attributes[name] is DataTable))
						members[name] = Attributes[name];
			}
			return members;
		}

		/// <summary>
		/// Подписывает объект только на легкие данные и окончание запроса.
		/// </summary>
		protected void SubscribeToWrapLightEvents(RequestWrapper requestWrap)
		{
			requestWrap.LightDataReceived += OnLightDataReceived;
			requestWrap.PreFinished += OnRequestFinished;
		}

		/// <summary>
		/// Обрабатывает легкие данные запроса: результаты сохранения и прочую информацию.
		/// </summary>
		protected virtual void OnLightDataReceived(object sender, DataEventArgs e)
		{
			if (!ValidateRequest(e) || e.LightData == null)
				return;
			var requestWrap = (RequestWrapper)e.AsyncResult;
			ReceiveDataLight(e.LightData, requestWrap);
			foreach (var lightData in e.LightData.Values)
			{
				var saveResult = lightData as SaveObjectResult;
				if (saveResult != null && saveResult.ID == ModelKey)
					ProcessSaveResult(requestWrap, saveResult);
			}
		}

		/// <summary>
		/// Применяет к объекту результат его сохранения.
		/// </summary>
		protected virtual void ProcessSaveResult(RequestWrapper requestWrap, SaveObjectResult result)
		{
			log.Debug("Метод ProcessSaveResult, вход");
			CompoundKey oldKey = ModelKey;
			if (result.Result != SaveObjectResult.SaveResults.Success)
			{
				DataSaved(new BusinessLayerException("Объект не сохранен: " + result.Result, log), oldKey, oldKey);
				return;
			}
			AcceptSaved(result.ID);
			DataSaved(null, oldKey, ModelKey);
			log.Debug("Метод ProcessSaveResult, выход");
		}

		/// <summary>
		/// Сохранение нового объекта завершено на сервере: объект получает свой ключ.
		/// </summary>
		/// <param name="newKey">Ключ, присвоенный объекту при сохранении.</param>
		/// <param name="exception">Ошибка сохранения или null.</param>
		public virtual void NewObjectSaved(CompoundKey newKey, Exception exception)
		{
			CompoundKey oldKey = ModelKey;
			if (exception == null)
				AcceptSaved(newKey);
			DataSaved(exception, oldKey, ModelKey);
		}

		internal void ProcessSaveResultInternal(RequestWrapper requestWrap, SaveObjectResult result)
		{
			ProcessSaveResult(requestWrap, result);
		}

		/// <summary>
		/// Принимает изменения после успешного сохранения: новый ключ, состояние, строка в контейнере.
		/// </summary>
		private void AcceptSaved(CompoundKey newKey)
		{
			CompoundKey oldKey = ModelKey;
			if (newKey != null && newKey != oldKey)
			{
				for (int i = 0; i < KeyNames.Length; i++)
					AttributeRow[KeyNames[i]] = newKey[i];
			}
			bool wasNew = State == ObjectState.New;
			Data.AcceptChanges();
			State = StateAfterSave;
			UpdateContainerData(oldKey, wasNew);
		}

		/// <summary>
		/// Вызывается по окончании сохранения объекта.
		/// </summary>
		/// <param name="exception">Ошибка сохранения или null.</param>
		/// <param name="oldGuid">Ключ объекта до сохранения.</param>
		/// <param name="newGuid">Ключ объекта после сохранения.</param>
		protected virtual void DataSaved(Exception exception, CompoundKey oldGuid, CompoundKey newGuid)
		{
			if (exception != null)
			{
				log.Error("Ошибка сохранения объекта", exception);
				return;
			}
			FireObjectSaved();
		}

		/// <summary>
		/// Сообщает о сохранении объекта: <see cref="OnObjectSaved"/> и событие <see cref="ObjectSaved"/>.
		/// </summary>
		protected void FireObjectSaved()
		{
			OnObjectSaved();
			if (ObjectSaved != null)
			{
				var args = new ObjectSavedEventArgs((IMultiKeyObject)this);
				Events.Add(new Action(() => ObjectSaved(this, args)), this);
			}
		}

		/// <summary>
		/// Вызывается после успешного сохранения объекта.
		/// </summary>
		protected virtual void OnObjectSaved()
		{
		}

		#endregion

		#region Пакетное сохранение

		/// <summary>
		/// Добавляет в пакет операцию сохранения объекта (создание или изменение).
		/// </summary>
		protected internal virtual void JoinToBatch(ObjectBatchContext context)
		{
			log.DebugFormat("JoinToBatch: {0}", ModelKey);
			var members = new Dictionary<string, object>();
			FillObjectData(context, members);
			BatchOperation operation;
			if (State == ObjectState.New)
			{
				context.OperationKind = SaveOperationType.Create;
				var create = new CreateOperation { EntityName = ObjectType, OperationTypeName = OperTypeNewObject };
				foreach (var member in members)
					create.Members[member.Key] = member.Value;
				if (SendModelKey)
				{
					CompoundKey key = ModelKey;
					for (int i = 0; i < KeyNames.Length; i++)
						create.Members[KeyNames[i]] = key[i];
				}
				SetOwnerReference(context, create.Members);
				operation = create;
			}
			else if (members.Count > 0)
			{
				context.OperationKind = SaveOperationType.Update;
				var update = new UpdateOperation { EntityName = ObjectType, OperationTypeName = OperTypeEditObject };
				CompoundKey key = ModelKey;
				for (int i = 0; i < KeyNames.Length; i++)
					update.Members[KeyNames[i]] = key[i];
				foreach (var member in members)
					update.Members[member.Key] = member.Value;
				operation = update;
			}
			else
			{
				context.OperationKind = SaveOperationType.Unchanged;
				return;
			}
			context.Operations.Add(operation);
		}

		/// <summary>
		/// Ссылка нового объекта на операцию создания его контейнера в том же пакете.
		/// </summary>
		private void SetOwnerReference(ObjectBatchContext context, IDictionary<string, object> members)
		{
			if (context.ContainerOperation <= 0 || ContainerList == null)
				return;
			var container = ContainerList.Container as IBusinessObject;
			var child = container == null ? null : container.Entity.GetChild(ContainerList.Name) as IOne2ManyChild;
			if (child != null && child.OwnerReference != null)
				members[child.OwnerReference.Name] = BatchOperation.MakeLocalRef(context.ContainerOperation);
		}

		/// <summary>
		/// Заполняет значения членов объекта для пакетной операции.
		/// </summary>
		protected virtual void FillObjectData(ObjectBatchContext context, IDictionary<string, object> members)
		{
			foreach (var member in GetStoredMembers())
				members[member.Key] = member.Value;
		}

		/// <summary>
		/// Добавляет в пакет операцию удаления объекта.
		/// </summary>
		internal void DeleteInBatch(ObjectBatchContext context)
		{
			context.OperationKind = SaveOperationType.Delete;
			var operation = new DeleteOperation { EntityName = ObjectType, OperationTypeName = OperTypeDeleteObject };
			CompoundKey key = ModelKey;
			for (int i = 0; i < KeyNames.Length; i++)
				operation.Members[KeyNames[i]] = key[i];
			context.Operations.Add(operation);
		}

		/// <summary>
		/// Сохраняет объект одним пакетом и ждет ответа.
		/// </summary>
		public void BatchSave()
		{
			BatchSave(true, null);
		}

		/// <summary>
		/// Сохраняет объект (с его вложенными объектами) одним пакетом; по ответу применяет результат и вызывает <paramref name="callback"/>.
		/// </summary>
		public void BatchSave(bool sync, VoidCallback callback)
		{
			log.DebugFormat("BatchSave: {0}, sync={1}", ModelKey, sync);
			var request = new BatchRequest();
			var build = new BatchBuildContext(request);
			ObjectBatchContext context;
			build.TryCreateContext(this, out context);
			JoinToBatch(context);
			if (request.Operations.Count == 0)
			{
				if (callback != null)
					callback(null);
				return;
			}
			var results = build.Complete(this);
			DataSource.ExecuteBatch(request, build.Streams, sync, (result, exception, options) =>
			{
				if (exception == null)
					ProcessBatchResult(results.GetResult(result));
				else
					log.Error("BatchSave: ошибка сохранения", exception);
				if (callback != null)
					callback(exception);
			});
		}

		/// <summary>
		/// Применяет к объекту результат пакетного сохранения.
		/// </summary>
		protected internal virtual void ProcessBatchResult(ObjectBatchResult objectResult)
		{
			CompoundKey oldKey = objectResult.OriginalKey;
			switch (objectResult.OperationKind)
			{
				case SaveOperationType.Delete:
					State = ObjectState.Obsolete;
					if (ObjectDeleted != null)
					{
						var deletedArgs = new ObjectDeletedEventArgs((IMultiKeyObject)this);
						Events.Add(new Action(() => ObjectDeleted(this, deletedArgs)), this);
					}
					return;
				case SaveOperationType.Create:
				case SaveOperationType.Register:
					AcceptSaved(objectResult.PrimaryOperationResult);
					break;
				case SaveOperationType.Update:
					AcceptSaved(null);
					break;
				default:
					return;
			}
			DataSaved(null, oldKey, ModelKey);
		}

		#endregion

		#region Удаление

		public virtual bool Delete()
		{
			log.Debug("Метод Delete, вход");
			var list = ContainerList;
			if (list != null)
				return list.RemoveObject(this);
			DeleteObject();
			return true;
		}

		/// <summary>
		/// Создает запрос на удаление объекта из его контейнера; запрос выполняется вызовом Execute.
		/// </summary>
		public virtual IAsyncResultEx BeginDelete()
		{
			log.Debug("Метод BeginDelete, вход");
			IRequestBuilder builder = CreateRequest();
			var list = ContainerList;
			var container = list == null ? null : list.Container as IBusinessObject;
			IActionBuilder action = builder.CreateDeleteAction(
				container == null ? string.Empty : container.ObjectType,
				list == null ? string.Empty : list.Name,
				ObjectType,
				container == null ? CompoundKey.Global : container.ModelKey,
				false);
			action.ObjectNode.TableName = ObjectType;
			CompoundKey key = ModelKey;
			for (int i = 0; i < KeyNames.Length; i++)
				action.ObjectNode[KeyNames[i]] = key[i];
			var request = new RequestWrapper(this, builder.Prepare(), DataSource);
			log.Debug("Метод BeginDelete, выход");
			return request;
		}

		public virtual void DeleteObject()
		{
			log.Debug("Метод DeleteObject, вход");
			DataSource.DeleteObject(ModelKey, ObjectType, OperTypeDeleteObject);
			FireDeleted();
		}

		/// <summary>
		/// Удаляет объект как объект указанного типа (сущности).
		/// </summary>
		protected void DeleteObject(string objectType)
		{
			DataSource.DeleteObject(ModelKey, objectType, OperTypeDeleteObject);
			FireDeleted();
		}

		/// <summary>
		/// Удаляет объект как объект указанного типа синхронно или асинхронно; по окончании вызывает <paramref name="callback"/>.
		/// </summary>
		protected void DeleteObject(string objectType, bool sync, VoidCallback callback)
		{
			DataSource.DeleteObjectEx(ModelKey, objectType, OperTypeDeleteObject, sync, delegate(Exception e)
			{
				if (e == null)
					FireDeleted();
				if (callback != null)
					callback(e);
			});
		}

		public virtual void DeleteObjectLogical()
		{
			log.Debug("Метод DeleteObjectLogical, вход");
			DataSource.DeleteObjectLogical(ModelKey, ObjectType, OperTypeDeleteObject);
			FireDeleted();
		}

		private void FireDeleted()
		{
			State = ObjectState.Obsolete;
			if (ObjectDeleted != null)
			{
				var args = new ObjectDeletedEventArgs((IMultiKeyObject)this);
				Events.Add(new Action(() => ObjectDeleted(this, args)), this);
			}
		}

		#endregion

		/// <summary>
		/// Меняет тип объекта на указанный.
		/// </summary>
		public virtual void ChangeObjectTypeTo(string newObjectTypeName)
		{
			Attributes["ObjectType"] = newObjectTypeName;
		}
	}
}
