/*
 * Decides whether an id may be used at a given access level. The constructor checks the level and,
 * for levels above 1, fills a set once from vocabulary lists. The set holds users and
 * organizations whose AccessID is at least the level, sending groups that contain at least one
 * such member, and every role. Validate then only checks set membership. Level 1 accepts every id
 * without building the set, and ReleaseCache does nothing, so the set lives as long as the filter.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.Common.Interfaces.Exceptions;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.CommonTypes.Utils;
using ServerTypes = TalbeVia.CommonTypes.ServerTypes;

namespace TalbeVia.BusinessObjects
{
	public class AccessLevelFilter : IAutoSearchFilter
	{
		private long _accessLevel;

		/// <summary>
		/// Идентификаторы допущенные к привязке к данному уровню доступу. 
		/// </summary>
		private HashSet<long> _ids = new HashSet<long>();

		public AccessLevelFilter(long accessLevel)
		{
			// Values outside 1–998 throw before any state is set; for example, 0 or 999 are
			// refused.
			if (accessLevel < 1 || accessLevel > 998)
				throw new LoggedArgumentOutOfRangeException(log, "Уровень доступа быть в диапазоне 1-998. Текущий: {0}", accessLevel);

			_accessLevel = accessLevel;

			// Level 1 is accepted wholesale in Validate, so the lists are never queried for it.
			if (_accessLevel > 1)
				Initialize();
		}

		public FilterResult Validate(string vocabularyListName, long id)
		{
			if (_accessLevel == 1)
				return FilterResult.Accept;

			// The list name is not consulted: an id from any loaded source is accepted for every
			// list.
			return _ids.Contains(id) ? FilterResult.Accept : FilterResult.Reject;
		}

		public void ReleaseCache() 
		{ 
		}

		/// <summary>
		/// Выполняет инициализацию списка идентификаторов.
		/// Фильтр будет отдавать положительные результаты только для этих идентификаторов.
		/// </summary>
		private void Initialize()
		{
			// пользователи
			var users1 = VocabulariesLists.Instance["USERS"];
			users1.EnsureMode(ServerTypes.GroupAttributes.All);

			// Keeps IDs whose AccessID is at or above the level; at level 3, users with AccessID 3
			// or 5 pass, but 2 does not.
			var ids = users1.SelectMember<long>("ID", "AccessID>=@1", _accessLevel);
			_ids.AddAll(ids);

			// подразделения
			var orgs1 = VocabulariesLists.Instance["ORGANIZATIONS"];
			orgs1.EnsureMode(ServerTypes.GroupAttributes.Commons);

			ids = orgs1.SelectMember<long>("ID", "AccessID>=@1", _accessLevel);
			_ids.AddAll(ids);

			// сформируем пользователей которым можно посылать на КС
			var users = GetObjectsList(new List<string> { "SENDINGUSERSGROUPS", "SENDINGUSERSGROUPSCOMMON" });
			FilterGroups(users, "USERS");

			// сформируем подразделения которым можно посылать на КС
			var orgs = GetObjectsList(new List<string> { "SENDINGORGANIZATIONSGROUPS", "SENDINGORGANIZATIONSGROUPSCOMMON" });
			FilterGroups(orgs, "ORGANIZATIONS");

			// роли
			var roles = VocabulariesLists.Instance["ROLES"];
			roles.EnsureMode(ServerTypes.GroupAttributes.All);

			// An empty condition selects every role, so roles pass regardless of the level.
			ids = roles.SelectMember<long>("ID", string.Empty);
			_ids.AddAll(ids);
		}

		/// <summary>
		/// Adds a group's own ID when at least one member of its childName sublist meets the level;
		/// the members themselves are not added here.
		/// </summary>
		private void FilterGroups(IEnumerable<IBusinessObject> groups, string childName)
		{
			foreach (var group in groups)
			{
				// подгружаем состав группы
				var childrens = group.Cast<IObjectListContainer>()[childName];
				childrens.EnsureMode(ServerTypes.GroupAttributes.Commons);

				// проверяем есть ли участники списка с достаточным уровнем доступа
				var ids = childrens.Select("AccessID>=@1", _accessLevel);

				// A single qualifying member is enough to accept the group.
				if (ids.Count() > 0)
					_ids.Add(group.Attributes.GetLong("ID"));
			}
		}

		/// <summary>
		/// Concatenates the items of the named lists in order; an ID reached through both lists is
		/// stored once, because _ids is a set.
		/// </summary>
		private static IEnumerable<IBusinessObject> GetObjectsList(IEnumerable<string> listsNames)
		{
			var resultList = new List<IBusinessObject>();

			foreach (var name in listsNames)
			{
				var list = VocabulariesLists.Instance[name];
				resultList.AddRange(list);
			}

			return resultList;

		}


		private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
	}
}
