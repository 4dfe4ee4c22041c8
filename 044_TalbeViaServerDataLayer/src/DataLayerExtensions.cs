using System;
using System.Collections.Generic;
using System.Reflection;
using TalbeVia.Repository;
using TalbeVia.Server.DataLayer.Interfaces;
using TalbeVia.Server.Repository;
using TalbeVia.Server.Repository.Interfaces;
using AttributeView = TalbeVia.Server.Repository.AttributeView;
using log4net;

namespace TalbeVia.Server.DataLayer
{
	/// <summary>
	/// Методы-расширения интерфейсов лежат здесь, в Интерфейсах
	/// </summary>
	public static class DataLayerExtensions
	{
		/// <summary>
		/// Сущность name текущего репозитория менеджера данных.
		/// </summary>
		public static IServerEntity GetEntity(this IDataManagerEx dataManager, string name)
		{
			return RepositoryManager.GetEntity(dataManager, name);
		}

		/// <summary>
		/// Проверка права на операцию над файлом вне транзакции.
		/// </summary>
		public static bool CheckFileRight(this IDataManager dataManager, string operTypeName, decimal sessionID, decimal objectID)
		{
			return dataManager.CheckFileRight(operTypeName, sessionID, objectID, null);
		}

		/// <summary>
		/// Снятие блокировки объекта вне транзакции.
		/// </summary>
		public static bool Unlock(this IDataManager dataManager, decimal objectID, decimal userID)
		{
			return dataManager.Unlock(objectID, userID, null);
		}

		/// <summary>
		/// Заблокирован ли объект этим пользователем (вне транзакции).
		/// </summary>
		public static bool IsMyLock(this IDataManagerEx dataManager, decimal objectID, decimal userID, IServerEntity entity)
		{
			return dataManager.IsMyLock(objectID, userID, entity, null);
		}

		/// <summary>
		/// Shared by all the extension methods in this class, including the query-side GetAttribute
		/// trace.
		/// </summary>
		private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		/// <summary>
		/// Получить представление для атрибута
		/// </summary>
		/// <param name="attribute"></param>
		/// <param name="original"></param>
		/// <returns></returns>
		public static IServerAttribute GetAttributeView(this IServerAttribute attribute, IServerEntity original)
		{
			// With no entity to look in, the base attribute is returned unchanged.
			if (original == null) return attribute;
			// в представлении есть такое поле
			AttributeView attributeView = original.GetAttributeView(attribute.Name) as AttributeView;
			// если есть, его и надо использовать
			if (attributeView != null)
				return attributeView;
			// если нет - используем базовый атрибут
			return attribute;
		}

		/// <summary>
		/// Shortcut for the three-argument overload that always passes -1 as the middle argument.
		/// </summary>
		public static string CreateParameter(this IParameterAllocator allocator, DataTypes parameterType, object value)
		{
			return allocator.CreateParameter(parameterType, -1, value);
		}

		/// <summary>
		/// A null attribute is ignored silently. The value is tagged as coming from the client.
		/// </summary>
		public static void AddAttribute(this IModifyingQuery query, IServerAttribute attribute, object value)
		{
			if (attribute != null)
				query.AddTrustedAttribute(attribute, SortModes.None, true, value, ValueSource.Client);
		}

		/// <summary>Добавить атрибут в запрос</summary>
		/// <param name="query"></param>
		/// <param name="attributeName">Имя атрибута</param>
		/// <param name="value"></param>
		public static void AddAttribute(this IModifyingQuery query, string attributeName, object value)
		{
			// An unknown or empty name yields null, and then nothing is added to the query.
			IServerAttribute attribute = GetAttribute(query, attributeName);
			if (attribute != null)
				AddAttribute(query, attribute, SortModes.None, true, value);
		}

		public static void AddAttribute(this IModifyingQuery query,
			IServerAttribute attribute, SortModes sortMode, bool includeInResult, object value)
		{
			query.AddTrustedAttribute(attribute, sortMode, includeInResult, value, ValueSource.Client);
		}

		/// <summary>
		/// Same as the trusted overload below, but the caller picks the value source. A null
		/// attribute is skipped.
		/// </summary>
		public static void AddTrustedAttribute(this IModifyingQuery query, IServerAttribute attribute, object value, ValueSource source)
		{
			if (attribute != null)
				query.AddTrustedAttribute(attribute, SortModes.None, true, value, source);
		}

		/// <summary>
		/// Trusted values default to ValueSource.Repository, unlike AddAttribute, which tags them
		/// as Client.
		/// </summary>
		public static void AddTrustedAttribute(this IModifyingQuery query, IServerAttribute attribute, object value)
		{
			AddTrustedAttribute(query, attribute, value, ValueSource.Repository);
		}

		/// <summary>
		/// Searches the query's entities leaf first. An entity is searched only after none of its
		/// direct children are left unsearched, so a child's attribute wins over a parent's with
		/// the same name.
		/// </summary>
		public static IServerAttribute GetAttribute(this IModifyingQuery query, string attributeName)
		{
			log.Debug("Метод GetAttribute(), вход");
			IServerAttribute result = null;
			// A null or empty name returns null without looking at any entity.
			if (!String.IsNullOrEmpty(attributeName))
			{
				// результат не обязательно в той сущности, сразу которая основная
				List<IServerEntity> unprocessedEntities = new List<IServerEntity>(query.Entities);

				// Each pass searches and removes one entity. The loop ends as soon as an attribute
				// is found or every entity has been searched.
				while (unprocessedEntities.Count > 0 && result == null)
				{
					// Example: with entities A and B, where B is a direct child of A, the first
					// pass skips A because B is still unprocessed. It searches B, then A on the
					// next pass.
					foreach (IServerEntity entity in unprocessedEntities)
					{
						bool childFound = false;
						// чтоб искать атрибуты только в конечных таблицах
						foreach (IServerEntity child in unprocessedEntities)
						{
							// В DirectChildEntities включаются и внутренние сущности, которые тоже нужно пропускать
							if (entity.DirectChildEntities.Contains(child))
							{
								// нашли потомка, поэтому просто найдем для следующей сущности
								childFound = true;
								break;
							}
						}

						if (!childFound)
						{
							// если потомок не найден, то эту сущность можно положить
							result = entity.GetOnlyThisEntityAttribute(attributeName);
							// Removing while enumerating is only allowed because the break below
							// leaves the foreach straight away.
							unprocessedEntities.Remove(entity);
							break;
						}
					}
				}
			}
			log.Debug("Метод GetAttribute(), выход");
			return result;
		}

		/// <summary>Добавить атрибут в запрос, игнорируя проверки прав доступа.</summary>
		/// <param name="query"></param>
		/// <param name="attributeName">Имя атрибута</param>
		/// <param name="value"></param>
		public static void AddTrustedAttribute(this IModifyingQuery query, string attributeName, object value)
		{
			// Unknown names add nothing. Values found by name are tagged as coming from the
			// repository.
			IServerAttribute attribute = GetAttribute(query, attributeName);
			if (attribute != null)
				query.AddTrustedAttribute(attribute, SortModes.None, true, value, ValueSource.Repository);
		}

		/// <summary>Добавить атрибут в запрос, игнорируя проверки прав доступа.</summary>
		public static void AddTrustedAttribute(this IModifyingQuery query,
			IServerAttribute attribute, SortModes sortMode, bool includeInResult, object value)
		{
			if (attribute != null)
				query.AddTrustedAttribute(attribute, sortMode, includeInResult, value, ValueSource.Repository);
		}

		public static void SetHints(this IQuery query, IQueryHints hints)
		{
			// Any null makes this a no-op. Flags are copied into the query's existing hints object
			// rather than replacing it.
			if (query == null || query.Hints == null || hints == null)
				return;

			query.Hints.Import(hints);
		}

		/// <summary>
		/// Полностью скопировать подсказки из source в target
		/// </summary>
		/// <param name="targetHints">Куда копируем</param>
		/// <param name="sourceHints">Откуда копируем</param>
		public static void Import(this IQueryHints targetHints, IQueryHints sourceHints)
		{
			// Every flag is copied, including false ones, so anything set on the target earlier is
			// overwritten. A new hint property must also be added here, or it will not carry over.
			// Both arguments must be non-null.
			targetHints.SerialNumber = sourceHints.SerialNumber;
			targetHints.NonParameterized = sourceHints.NonParameterized;
			targetHints.UpdateKeys = sourceHints.UpdateKeys;

			targetHints.SkipRightConstraintsCheck = sourceHints.SkipRightConstraintsCheck;
			targetHints.SkipRangeCheck = sourceHints.SkipRangeCheck;
			targetHints.ForceRangeCheck = sourceHints.ForceRangeCheck;
			targetHints.ForceRightConstraints = sourceHints.ForceRightConstraints;
			targetHints.SkipRightConstraintsApply = sourceHints.SkipRightConstraintsApply;

			targetHints.ReadViaTempTable = sourceHints.ReadViaTempTable;
			targetHints.SkipObjectConstraint = sourceHints.SkipObjectConstraint;
			targetHints.TranslateCallResultToID = sourceHints.TranslateCallResultToID;
			targetHints.SkipReceiversListCheck = sourceHints.SkipReceiversListCheck;
			targetHints.CountDistinct = sourceHints.CountDistinct;
			targetHints.SkipFullTextSearch = sourceHints.SkipFullTextSearch;
			targetHints.SkipSqlFilterVerification = sourceHints.SkipSqlFilterVerification;
			targetHints.ForceStrictInheritance = sourceHints.ForceStrictInheritance;
		}

		/// <summary>
		/// Настроить подсказки так, чтобы в запрос не добавлялись системные ограничения
		/// </summary>
		/// <param name="hints"></param>
		public static void Trusted(this IQueryHints hints)
		{
			// Null hints are ignored.
			if (hints == null)
				return;
			// Skip flags are set and Force flags cleared together, so the hints never ask to both
			// skip and force a check.
			hints.SkipRangeCheck = true;
			hints.SkipRightConstraintsCheck = true;
			hints.ForceRangeCheck = false;
			hints.ForceRightConstraints = false;
		}

		/// <summary>
		/// Настроить подсказки так, чтобы в запрос добавлялись системные ограничения
		/// </summary>
		/// <param name="hints"></param>
		public static void Mistrusted(this IQueryHints hints)
		{
			if (hints == null)
				return;
			// Mirror of Trusted: the Skip flags are cleared and the Force flags set.
			hints.SkipRangeCheck = false;
			hints.SkipRightConstraintsCheck = false;
			hints.ForceRangeCheck = true;
			hints.ForceRightConstraints = true;
		}

		/// <summary>
		/// Проверка системного пользователя
		/// </summary>
		/// <param name="userData">Пользователь</param>
		/// <returns>Признак "Является системным пользователем"</returns>
		public static bool IsSystem(this IUserData userData)
		{
			// A null user counts as not the system user.
			return userData != null && userData.IsSystem;
		}

		/// <summary>
		/// Получить объект, соответствующий сущности. Если не найден, вернуть null.
		/// </summary>
		public static IServerEntity GetEntity(this IServerRepositoryManager repository, string entityName)
		{
			// Always looks in the current repository.
			return repository.CurrentRepository.GetEntity(entityName);
		}

		public static IServerAttribute GetAttribute(this IServerRepositoryManager repository, string entityName, string attributeName)
		{
			IServerEntity entity = repository.CurrentRepository.GetEntity(entityName);
			if (entity == null)
			{
				// A missing entity is only logged at Info level and reported as null, not thrown.
				log.InfoFormat("GetAttribute. Enity [{0}] is not found", entityName);
				return null;
			}
			return entity.GetAttribute(attributeName);
		}
	}
}
