/*
 * Reads and writes named child lists of objects in the local SQLite store as part of the
 * LocalStorage class. ReadEntity builds a typed DataTable for an entity and fills it from a
 * reader, and GetNamedList resolves a parent's child list, fetches its rows through GetObjectList
 * and stamps the parent's LastAccessTime. SaveNamedList groups incoming rows by child entity. For
 * each row it makes sure a header exists through CheckExistsObjectHeader and writes the row
 * through PutObject, then links the keys to the parent with AddToList. Links go to ObjectList for
 * one-part keys and to ObjectMKeyList for multi-part keys padded to four parts, while
 * DeleteFromList removes only ObjectList links. Each write method runs inside OpenTransactionScope
 * and calls Complete only after all its statements have run.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.BusinessObjects.Utils;
using TalbeVia.Client.Offline.Exceptions;
using TalbeVia.Common.Interfaces.Exceptions;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.Extenders;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Repository;
using log4net;
using System.Collections;
using Talbevia.Client.CommonTypes;
using TalbeVia.Client.Offline.Tools;
using System.Data.SQLite;
using TalbeVia.CommonTypes.TransportLayer;
using TalbeVia.Client.Offline.Schedule;

namespace TalbeVia.Client.Offline.Data
{
	/// <summary>
	/// Локальное хранилище
	/// </summary>
	public partial class LocalStorage : ILocalDataStorage, ISchedulerDataStorage, IDisposable
	{
		/// <summary>
		/// Прочитать данные сущности
		/// </summary>
		/// <param name="entity">Сущность</param>
		/// <param name="cmd">Команда выборки</param>
		/// <param name="columns">Колонки</param>
		/// <returns>Набор данных с прочитанными строками</returns>
		private DataSet ReadEntity(IEntity entity, IDbCommand cmd, string[] columns)
		{
			// The table is named after the entity, and its columns follow the order of the columns
			// array, which must match the reader's field order because values are copied by index
			// below.
			var table = new DataTable(entity.Name);
			foreach (string column in columns)
			{
				var attribute = entity.GetAttribute(column);
				Type systemType;
				// The column type is chosen in this order: the entity's own attribute, then a
				// system header attribute with its known type, otherwise a plain untyped column.
				// Casting to object makes this a reference null check that bypasses any overloaded
				// equality operator.
				if ((object)attribute != null)
					DataSetUtils.AddMemberColumn(table, (ISimpleDataMember)attribute, false);
				else if (Attributes.SystemHeaderAttributes.TryGetValue(column, out systemType))
					table.Columns.Add(column, systemType);
				else
					table.Columns.Add(column);
			}

			try
			{
				using (var reader = cmd.ExecuteReader())
				{
					// The buffer is sized to the requested columns and reused for every row, and
					// GetValues overwrites it on each read.
					var values = new object[columns.Length];
					while (reader.Read())
					{
						var row = table.NewRow();
						reader.GetValues(values);
						for (int i = 0; i < values.Length; i++)
						{
							// The i-th reader value goes to the column named columns[i], and
							// SetRowValue does the conversion into that column.
							DataSetUtils.SetRowValue(row, columns[i], values[i]);
						}
						table.Rows.Add(row);
					}
				}
			}
			catch (SQLiteException ex)
			{
				// Only SQLiteException is caught. The SQL text and parameters are logged before
				// the wrap so the failing statement can be seen, and any other exception passes
				// through unchanged.
				LogCommandError(cmd);
				throw new LocalStorageException(Log, ex, "Ошибка чтения данных локального хранилища; тип {0}", entity);
			}

			// The result is always a DataSet with exactly this one table, even when no rows were
			// read.
			return new DataSet { Tables = { table } };
		}

		/// <summary>
		/// Записать в лог текст команды и её параметры
		/// </summary>
		/// <param name="cmd">Команда</param>
		private void LogCommandError(IDbCommand cmd)
		{
			// Each parameter is logged as a name=value pair on its own line after the SQL text.
			Log.Error(cmd.CommandText);
			foreach (IDbDataParameter parameter in cmd.Parameters)
			{
				Log.ErrorFormat("{0}={1}", parameter.ParameterName, parameter.Value);
			}
		}

		/// <summary>
		/// Получить дочерний список объекта
		/// </summary>
		/// <param name="objectId">Объекта</param>
		/// <param name="objectType">Тип объекта</param>
		/// <param name="listName">Имя списка</param>
		/// <param name="listConstraint">Условие</param>
		/// <param name="members">Аттрибуты объектов списка (будут выбраны все обязательные, если пустой массив)</param>
		/// <returns>Дочерний список</returns>
		public DataSet GetNamedList(CompoundKey objectId, string objectType, string listName,
			IConstraint listConstraint, params string[] members)
		{
			Log.Debug("LocalStorage.GetNamedList: вход в метод");

			// Both checks reject null as well as empty strings, so a missing type or list name
			// fails before any lookup.
			if (string.IsNullOrEmpty(objectType)) throw new LoggedArgumentNullException("Не задан обязательный параметр", "objectType", Log);
			if (string.IsNullOrEmpty(listName)) throw new LoggedArgumentNullException("Не задан обязательный параметр", "listName", Log);

			var entityT = Entities.GetEntity(objectType);
			// When an entity has IsMKey equal to 2, whatever key the caller passes, the list of
			// key 0 is read and the header of key 0 gets the LastAccessTime update.
			if (entityT.IsMKey == 2) objectId = new CompoundKey(0);//для Child-сущностей, игнорируется переданный объект

			// A list name that the parent type does not declare as a child raises an out-of-range
			// exception instead of returning an empty set.
			var childT = RepositoryManager.GetChild(objectType, listName);
			if (childT == null)
				throw new LoggedArgumentOutOfRangeException(Log,
					"в сущности {0} отсутствуют дочерние списки с таким именем {1}", objectType, listName);
      
			IEntity childEntityT = childT.Entity;

			// The child entity name passed to GetObjectList is taken from the local Entities
			// controller, not from the repository entity.
			EntityController entityC = Entities;
			var childEntityC = entityC.GetEntity(childEntityT.Name);
			string childEntityName = childEntityC.Name;
      
			// Only a null members array falls back to the child's ListItem group. A params call
			// with no members gives an empty array, which is passed on as is.
			string[] listMembers = members ?? childEntityT.GetAllGroupMembers("ListItem").Select(a => a.Name).ToArray();

			// The read is filtered by listConstraint and scoped to the parent key and the list
			// attribute of the parent type.
			var existingList = GetObjectList(childEntityName, listMembers, listConstraint, -1, -1,
				new BusinessObjectKey(objectType, objectId),
				Attributes.GetAttribute(objectType, listName), false);

			// The access time is written after the read, formatted with DB_DATETIME_FORMAT, so a
			// failed read leaves it unchanged.
			UpdateHeader(new BusinessObjectKey(objectType, objectId),
				new Dictionary<string, string> { { "LastAccessTime", DateTime.Now.ToString(DB_DATETIME_FORMAT) } });

			// The table is renamed to the list name because SaveNamedList takes the list name from
			// TableName, so a list read here can be saved back unchanged.
			existingList.Tables[0].TableName = listName;

			Log.Debug("LocalStorage.GetNamedList: выход из метода");
			return existingList;
		}

		/// <summary>
		/// Добавить объекты в список
		/// </summary>
		/// <param name="objectId">Объект/документ, список которого</param>
		/// <param name="objectType">Тип объекта</param>
		/// <param name="listName">Имя списка</param>
		/// <param name="list">ID добавляемых объектов (для сущтностей без ключа не учитывается)</param>
		/// <param name="clearBefore">очищать список перед добавлением</param>
		/// <remarks>Update</remarks>
		/// <remarks>Upsert</remarks>
		internal void AddToList(CompoundKey objectId, string objectType, string listName, IEnumerable<CompoundKey> list,
			bool clearBefore)
		{
			Log.DebugFormat(
				"LocalStorage.AddToList: добавление объектов в список '{0}' сущности '{1}'",
				listName, objectType);

			// All statements share one command and one scope. Parameters are added once and
			// reused, since every SQL text below uses the same parameter names.
			using (var scope = OpenTransactionScope())
			{
				using (var command = scope.Connection.CreateCommand())
				{
					command.AddParameter("@objectId", CommonUtils.ConvertToLong(objectId));
					command.AddParameter("@entityId", Entities.GetEntity(objectType).EntityIdForSql);

					//атрибут
					var listT = RepositoryManager.GetChild(objectType, listName);
					var listE = Attributes.GetAttribute(objectType, listName);

					command.AddParameter("@attributeId", listE.AttributeId);

					// Clearing removes the parent's links in both tables. If the attribute has a
					// base attribute, rows stored under either attribute id are removed.
					if (clearBefore)
					{
						//запрос
						if (listE.BaseAttributeId != null)
						{
							command.AddParameter("@baseAttributeId", listE.BaseAttributeId.Value);
							command.CommandText =
								"DELETE FROM ObjectList WHERE ObjectID=@objectId AND EntityIDForSQL=@entityId AND (AttributeID=@attributeId OR AttributeID=@baseAttributeId);" +
								"DELETE FROM ObjectMKeyList WHERE ObjectID=@objectId AND EntityIDForSQL=@entityId AND (AttributeID=@attributeId OR AttributeID=@baseAttributeId);";
						}
						else
						{
							command.CommandText =
								"DELETE FROM ObjectList WHERE ObjectID=@objectId AND EntityIDForSQL=@entityId AND AttributeID=@attributeId;" +
								"DELETE FROM ObjectMKeyList WHERE ObjectID=@objectId AND EntityIDForSQL=@entityId AND AttributeID=@attributeId;";
						}

						command.ExecuteNonQuery();
					}

					//простой ключ
					var insertSql = "INSERT INTO ObjectList VALUES(@objectId, @entityId, @attributeId, @referenceId, @referenceEntityId);";
					// Checking before inserting makes the add idempotent: a key that is already
					// linked, or repeated in the list, is inserted only once.
					var existsSql = "SELECT COUNT(*) FROM ObjectList " +
					                "WHERE [ObjectID]=@objectId " +
					                  "AND [EntityIDForSQL]=@entityId " +
                              "AND [AttributeID]=@attributeId " + 
                              "AND [ReferencedObjectID]=@referenceId " +
					                  "AND [ReferencedEntityIDForSQL]=@referenceEntityId;";

					var targetEntityT = Entities.GetEntity(listT.Entity.Name);

					// This one parameter is reused for every single-part key, and its value is
					// replaced on each pass.
					var refIdParam = command.AddParameter("@referenceId", 0);
					var refEntityIdSqlParam = command.AddParameter("@referenceEntityId", targetEntityT.EntityIdForSql);
					// Only one-part keys are stored in ObjectList. Longer keys are handled in the
					// next block.
					foreach (var k in (list.Where(k => (k.Length == 1))))
					{
						refIdParam.Value = CommonUtils.ConvertToLong(k);

						//проверить наличие записи
						command.CommandText = existsSql;
						if (Convert.ToInt64(command.ExecuteScalar()) == 0)	//запись не найдена
						{
							//insert
							command.CommandText = insertSql;
							command.ExecuteNonQuery();
						}
					}

					//составной ключ
					var listKeys = list.Where(k => (k.Length > 1)).ToList();
					// The multi-part branch is skipped when no key has more than one part, so the
					// command keeps its single-key parameters.
					if (listKeys.Count > 0)
					{
						insertSql = "INSERT INTO ObjectMKeyList VALUES(@objectId, @entityId, @attributeId, @referenceId1,@referenceId2,@referenceId3,@referenceId4, @referenceEntityId);";
						existsSql = "SELECT COUNT(*) FROM ObjectMKeyList " +
					              "WHERE [ObjectID]=@objectId " +
					                "AND [EntityIDForSQL]=@entityId " +
                            "AND [AttributeID]=@attributeId " + 
                            "AND [ReferencedObjectID1]=@referenceId1 " +
                            "AND [ReferencedObjectID2]=@referenceId2 " +
                            "AND [ReferencedObjectID3]=@referenceId3 " +
                            "AND [ReferencedObjectID4]=@referenceId4 " +
                            "AND [ReferencedEntityID]=@referenceEntityId;";

						refEntityIdSqlParam.Value = targetEntityT.EntityId;	//В таблице ObjectMKeyList поле ReferencedEntityIDforSQL устанавливается равным EntityID для совместимости с ms sql

						//Установка параметров составного ключа
						command.Parameters.Remove(refIdParam);
						// The single reference parameter is replaced by four numbered ones that
						// match the four ReferencedObjectID columns of ObjectMKeyList.
						IDbDataParameter[] refIdParams = new IDbDataParameter[4];
						for (int i = 0; i < 4; i++)
						{
							refIdParams[i] = command.AddParameter("@referenceId" + (i + 1), 0);
						}
						command.Prepare();

						foreach (var k in listKeys)
						{
							for (int i = 0; i < k.Length; i++)
							{
								refIdParams[i].Value = CommonUtils.ConvertToLong(k[i]);
							}
							// Unused parts are set to zero. For example, key (5,7) binds 5, 7, 0,
							// 0, and a shorter key never keeps values from a previous longer key.
							for (int i = k.Length; i < 4; i++)//Для различных составных ключей, один должен включать другой
							{
								refIdParams[i].Value = 0;
							}
							//проверить наличие записи
							command.CommandText = existsSql;
							if (Convert.ToInt64(command.ExecuteScalar()) == 0)	//запись не найдена
							{
								//insert
								command.CommandText = insertSql;
								command.ExecuteNonQuery();
							}
						}
					}
				}

				// Complete is reached only if every delete, check and insert above ran without an
				// exception.
				scope.Complete();
			}
			Log.Debug("LocalStorage.AddToList: выход из метода");
		}

		/// <summary>
		/// Добавить объекты в дочерний список
		/// </summary>
		/// <param name="objectId">Объект, список которого</param>
		/// <param name="objectType">Тип объекта</param>
		/// <param name="listName">Имя списка</param>
		/// <param name="list">Объекты, которые необходимо добавить в список</param>
		public void AddToList(CompoundKey objectId, string objectType, string listName, params CompoundKey[] list)
		{
			// The public overload never clears the list, so it only adds links that are missing.
			AddToList(objectId, objectType, listName, list, false);
		}

		/// <summary>
		/// Удалить объекты из списка
		/// </summary>
		/// <param name="objectId">Объект, список которого</param>
		/// <param name="objectType">Тип объекта</param>
		/// <param name="listName">Имя списка</param>
		/// <param name="list">Удаляемые объекты</param>
		public void DeleteFromList(CompoundKey objectId, string objectType, string listName, params CompoundKey[] list)
		{
			Log.Debug("LocalStorage.DeleteFromList: вход в метод");

			using (var scope = OpenTransactionScope())
			{
				// The list attribute is looked up by type and name. Its optional base attribute
				// widens the match the same way as the clearing step in AddToList.
				var listE = Attributes.GetAttribute(objectType, listName);

				using (var command = scope.Connection.CreateCommand())
				{
					//запрос
					if (listE.BaseAttributeId != null)
					{
						command.CommandText = "DELETE FROM ObjectList WHERE ObjectID=@objectId AND EntityIDForSQL=@entityId AND ReferencedObjectID=@referenceId AND ReferencedEntityIDForSQL=@referenceEntityId AND (AttributeID=@attributeId OR AttributeID=@baseAttributeId);";
						command.AddParameter("@baseAttributeId", listE.BaseAttributeId.Value);
					}
					else
					{
						command.CommandText = "DELETE FROM ObjectList WHERE ObjectID=@objectId AND EntityIDForSQL=@entityId AND AttributeID=@attributeId AND ReferencedObjectID=@referenceId AND ReferencedEntityIDForSQL=@referenceEntityId;";
					}

					command.AddParameter("@objectId", CommonUtils.ConvertToLong(objectId));
					command.AddParameter("@entityId", Entities.GetEntity(objectType).EntityIdForSql);
					command.AddParameter("@attributeId", listE.AttributeId);
					var refIdParam = command.AddParameter("@referenceId", 0);
					// @referenceEntityId is the list target entity's EntityIdForSql, so only rows stored
					// with that ReferencedEntityIDForSQL match. Rows in ObjectMKeyList are not touched.
					command.AddParameter("@referenceEntityId", Entities.GetEntity(RepositoryManager.GetChild(objectType, listName).Entity.Name).EntityIdForSql);

					// Each key is reduced to one long and deleted by a separate statement. A key
					// with no stored link deletes nothing, and an empty list runs no statement but
					// still completes the scope.
					foreach (var k in list)
					{
						refIdParam.Value = CommonUtils.ConvertToLong(k);
						command.ExecuteNonQuery();
					}
				}

				scope.Complete();
			}
			Log.Debug("LocalStorage.DeleteFromList: выход из метода");
		}

		/// <summary>
		/// Сохранить дочерний список объекта
		/// </summary>
		public void SaveNamedList(CompoundKey objectId, string objectType, DataTable list, bool merge)
		{
			//извлечение имени списка из набора
			Log.Debug("SaveNamedList");
			// The list name comes from the table name, matching the renaming done in GetNamedList.
			string listName = list.TableName;

			var parentChild = RepositoryManager.GetChild(objectType, listName);
			if (parentChild == null)
				throw new LoggedArgumentOutOfRangeException(Log,
					"В сущности {0} отсутствует список с именем {1}", objectType, listName);
			var parent = Entities.GetEntity(objectType);
			var parentAttribute = Attributes.GetAttribute(parent.EntityId, listName);
 
			
			var childEntityT = parentChild.Entity;
			var childEntityName = childEntityT.Name;
			var childTypeNames = new List<string>{childEntityName};
			var rows = list.Rows.Cast<DataRow>().ToList();

			// A list whose child type derives from DOCUMENT may mix several document types. Each
			// row must then name its type in EntityName, and the distinct names become groups, so
			// rows A, B, A give the groups [A, B].
			if (childEntityT.IsSuccessorOf("DOCUMENT"))
			{
				if (list.Columns.Contains("EntityName"))
				{
					childTypeNames = rows.Select(row => (string)row["EntityName"]).Distinct().ToList();
				}
				else
				{
					throw new LocalStorageException(Log, "Невозможно установить принадлежности сущностям для элементов дочернего списка");
				}
			}

			using (var scope = OpenTransactionScope())
			{
				using (var command = scope.Connection.CreateCommand())
				{
					// Each group ends with an AddToList call. When merge is false, clearing
					// applies only to the first group, so with groups [A, B], A clears the list
					// and inserts its keys while B only inserts and does not erase A's links.
					foreach (string childTypeName in childTypeNames)
					{
            LocalEntity childEntity = Entities.GetEntity(childTypeName);
            // Item keys are built from the IsKey and KeyReference attributes in schema order,
            // taking each row's value under the attribute's name.
            var listKeyAttributes = Attributes.GetAttributeSchema(childEntity.EntityId)
							.Where(a => a.AttributeType == AttributeTypeEnum.IsKey || a.AttributeType == AttributeTypeEnum.KeyReference)
							.ToArray();

						// With a single type, every row is used without reading EntityName.
						// Otherwise only the rows of this type are taken, and objectKeys stays
						// aligned with itemRows by index.
						var itemRows = (childTypeNames.Count <= 1) ? rows : rows.Where(a => (string)a["EntityName"] == childTypeName).ToList();
						var objectKeys = itemRows
							.Select(child => new CompoundKey(listKeyAttributes.Select(a => child[a.Name]).ToArray()))
							.ToArray();

						// This is the same rule as in GetNamedList: for a parent with IsMKey equal
						// to 2, links are stored under key 0.
						if (parent.IsMKey == 2) objectId = new CompoundKey(0);
						var childAttributesC = Attributes.GetAttributeSchema(childEntity.EntityId);

						//параметры
						var objectIdParams = new Dictionary<string, IDbDataParameter>
						{
							{ "ObjectID", command.CreateParameter("@objectId", CommonUtils.ConvertToLong(objectId)) },
							{ "EntityIDForSQL", command.CreateParameter("@entityIdForSql", parent.EntityIdForSql) },
							{ "AttributeId", command.CreateParameter("@attributeId", parentAttribute.AttributeId) },
							{ "ReferencedObjectId", command.CreateParameter("@referencedObjectId", 0) },
							{ "ReferencedEntityIdForSql", command.CreateParameter("@referencedEntityIdForSql", childEntity.EntityIdForSql) }
						};
						// Detail attributes belong to the list attribute itself. Their values are
						// stored per link in ObjectListDetail through objectIdParams.
						var listDetailAttributes = Attributes.GetDetailAttributeSchema(parentAttribute.AttributeId);

						// добавление записей
						for (int i = 0; i < itemRows.Count; i++)
						{
							// The row becomes an attribute dictionary without system header
							// columns. It is then checked against the child schema before the
							// header is ensured and the row is written.
							var row = itemRows[i];

							//преобразуем строку в словарь
							var changes = new AttributeCollection(row, (a,v) => true, (c,v) => { })
								.Where(kvp => !Attributes.SystemHeaderAttributes.ContainsKey(kvp.Key))
								.ToDictionary(kvp => kvp.Key, kvp => kvp.Value);

							//проверка атрибутов
							Attributes.CheckMembers(childAttributesC, changes.Keys.ToArray());

							//существует ли заголовок объекта
							//если заголовока нет, его необходимо добавить
							var createHeaderParams = CheckExistsObjectHeader(objectKeys[i], childEntity);

							//идентификатор объекта
							PutObject(childEntity.IsMKey == 1 ? "MKeyObject" : "ObjectListRecord",
								createHeaderParams, childAttributesC
									.Where(a => (a.ListRowNumber > 0) && !(a.AttributeType == AttributeTypeEnum.HasBlob)).Cast<ILocalBaseAttribute>(), changes, true);

							// сохранение дочерних элементов дочерних списков
							if (listDetailAttributes.Length > 0)
							{
								// Only the referenced object id changes from row to row. The
								// parent id, entity, attribute and child entity stay fixed for the
								// whole group.
								objectIdParams["ReferencedObjectId"].Value = CommonUtils.ConvertToLong(objectKeys[i]);
								// Detail values are read from the row columns named after the
								// detail attributes.
								var key = listDetailAttributes.ToDictionary(attribute => attribute.Name, attribute => row[attribute.Name]);

								PutObject("ObjectListDetail", objectIdParams,
									listDetailAttributes, key);
							}
						}

						// сохранение связей в списке на объект
						AddToList(objectId, objectType, parentAttribute.Name, objectKeys, !merge && childTypeName == childTypeNames[0]);
					}
				}

				scope.Complete();
			}
			Log.Debug("SaveNamedList, return");
		}

		/// <summary>
		/// Проверить наличие заголовка объекта
		/// </summary>
		/// <param name="id">Идентификатор</param>
		/// <param name="entity">Сущность</param>
		/// <returns>Параметры для создания заголовка объекта</returns>
		internal Dictionary<string, IDbDataParameter> CheckExistsObjectHeader(CompoundKey id, LocalEntity entity)
		{
			Log.Debug("LocalStorage.CheckExistsObjectHeader: вход в метод");
			// The dictionary maps header column names to the command's parameters. It serves both
			// the SQL below and the caller, which passes it to PutObject as the object's key.
			var result = new Dictionary<string, IDbDataParameter>();

			using (var scope = OpenTransactionScope())
			{
				using (var command = scope.Connection.CreateCommand())
				{
					// A multi-key entity (IsMKey equal to 1) uses four ObjectID columns padded
					// with zero and its EntityId. For example, key (3,9) gives ObjectID1=3,
					// ObjectID2=9, ObjectID3=0 and ObjectID4=0.
					if (entity.IsMKey == 1)
					{
						for (int i = 0; i < id.Length; i++)
						{
							result.Add("ObjectID" + (i + 1), command.AddParameter("@objectid" + (i + 1), GuidHelper.ConvertToLong(id[i])));
						}

						for (int i = id.Length; i < 4; i++)
						{
							result.Add("ObjectID" + (i + 1), command.AddParameter("@objectid" + (i + 1), 0));
						}

						result.Add("EntityID", command.AddParameter("@entityIdForSql", entity.EntityId));
					}
					else
					{
						// A simple entity uses only the first key part together with its
						// EntityIdForSql.
						result.Add("ObjectID", command.AddParameter("@objectid", GuidHelper.ConvertToLong(id[0])));
						result.Add("EntityIDForSQL", command.AddParameter("@entityIdForSql", entity.EntityIdForSql));
					}
					command.AddParameter("@date", DateTime.Now);

					// The insert runs only when no header has the same key columns, so calling it
					// for an existing object changes nothing. Both the WHERE clause and the value
					// list are built from result, and a simple entity also gets its EntityId after
					// the key values.
					command.CommandText = string.Format("INSERT INTO {0} SELECT {2},0,0,date('now','local'),null,null WHERE NOT EXISTS (SELECT 1 FROM {0} WHERE {1});"
						, entity.IsMKey == 1 ? "MKeyObjectHeader" : "ObjectHeader"
						, string.Join(" AND ", result.Select(keyParam => string.Format("{0}={1}", keyParam.Key, keyParam.Value.ParameterName)).ToArray())
						, string.Join(",", result.Select(k => k.Value.ParameterName).ToArray()) + (entity.IsMKey != 1 ? (string.Format(",{0}", entity.EntityId)) : "")
						);

					command.ExecuteNonQuery();
				}

				scope.Complete();
			}
			Log.Debug("LocalStorage.CheckExistsObjectHeader: выход из метода");

			// The parameters are returned whether the header was inserted or already existed.
			return result;
		}
	}
}
