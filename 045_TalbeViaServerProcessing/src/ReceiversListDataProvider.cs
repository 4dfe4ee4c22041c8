/*
 * Answers, for one user, which receivers they may or may not address with a given mail type, and
 * which of a list of sending groups or roles contain a given receiver. Everything is read through
 * the data manager's cache, so RegisterCacheServices must run before any instance method can find
 * entries. On a cache miss, each registered loader builds a repository query, reads a DataTable
 * through SimpleDataLoader, turns the rows into one of the private cache classes, and stores it
 * with SetItem. The instance methods only look up and combine these cached objects.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Server.DataLayer;
using TalbeVia.Server.DataLayer.Interfaces;
using TalbeVia.Server.Repository.Constraints;
using log4net;
using StringExtensions = System.StringExtensions;
namespace TalbeVia.Server.Processing
{
    /// <summary>
    /// Holds the current user so that allowed and denied lookups use that user's own id plus each
    /// of the user's role ids.
    /// </summary>
    public class ReceiversListDataProvider : IReceiversListDataProvider
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private IUserData _user;
        private IDataManagerEx _dataManager;
        private TalbeVia.Repository.IRepositoryManager _repository;
        private IUserDataProvider _userDataProvider;

        public ReceiversListDataProvider(IDataManagerEx dataManager,
            IUserDataProvider userDataProvider,
            IUserData user)
        {
            _user = user;
            _dataManager = dataManager;
            // Kept from the data manager at construction; the static loaders instead read
            // RepositoryManager from the data manager passed to them.
            _repository = dataManager.RepositoryManager;
            _userDataProvider = userDataProvider;
        }

        /// <summary>
        /// Wires four loaders into the shared cache: receiver lists keyed by Long2 (member id
        /// first, mail type id second, as FormListReceiversQuery reads them), sending groups and
        /// roles keyed by their id, and object type names keyed by type id. Every loader returns
        /// its value paired with true, even when the value is null or empty.
        /// </summary>
        public static void RegisterCacheServices(IDataManagerEx dataManager)
        {
            dataManager.Cache.RegisterCacheService<ReceiversListCache, Long2>(x => LoadReceiversList(x, dataManager), false, "OBJECT");
            dataManager.Cache.RegisterCacheService<SendingGroupCache, long>(x => LoadSendingGroup(x, dataManager), false, "OBJECT");
            dataManager.Cache.RegisterCacheService<RoleCache, long>(x => LoadRole(x, dataManager), false, "OBJECT");
            dataManager.Cache.RegisterCacheService<TypeName, long>(x => LoadTypes(x, dataManager), true, "OBJECTTYPE");
        }

        /// <summary>
        /// Keeps the ids from groupsIds whose group contains receiver, in input order; a duplicated
        /// input id appears twice in the result. Ids with no cache entry, or whose group loaded as
        /// null because it has no member rows, are skipped.
        /// </summary>
        public List<long> GetGroups(List<long> groupsIds, long receiver)
        {
            SendingGroupCache group;
            List<long> result = new List<long>();
            foreach(var id in groupsIds)
            {
                if (_dataManager.Cache.GetItem(id, out group) && group != null)
                {
                    if (group.IsMember(receiver))
                    {
                        result.Add(id);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Same filtering as GetGroups but over roles; the null check matters because LoadRole
        /// yields null for a role with no member rows or when the USERROLES entity is absent.
        /// </summary>
        public List<long> GetRoles(List<long> rolesIds, long receiver)
        {
            RoleCache role;
            List<long> result = new List<long>();
            foreach (var id in rolesIds)
            {
                var hasItem = _dataManager.Cache.GetItem(id, out role);
                if (hasItem && role!=null)
                {
                    if (role.IsMember(receiver))
                    {
                        result.Add(id);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// The user's own list is merged first and then each role's list, and GetReceivers never
        /// overwrites an existing key, so the first source to name a receiver decides its value.
        /// For example, own list {5:1} and role list {5:2, 7:3} give {5:1, 7:3}.
        /// </summary>
        public Dictionary<long, long> GetAllowedReceivers(long mailTypeId)
        {
            var result = new Dictionary<long, long>();
            GetReceivers(new[] { _user.ID }, mailTypeId, result, false);
            GetReceivers(_user.Roles, mailTypeId, result, false);
            Log.DebugFormat("Разрешенные получатели по типу сообщения [{0}] для сотрудника [{1}] и его ролей: {2}", mailTypeId,
                _user.ID, result.ToArray().GetArrayText());
            return result;
        }

        /// <summary>
        /// Built the same way as the allowed set but from the denied dictionaries; the two sets are
        /// computed independently, so a receiver can appear in both and this class does not
        /// reconcile them.
        /// </summary>
        public Dictionary<long, long> GetDeniedReceivers(long mailTypeId)
        {
            var result = new Dictionary<long, long>();
            GetReceivers(new[] { _user.ID }, mailTypeId, result, true);
            GetReceivers(_user.Roles, mailTypeId, result, true);
            Log.DebugFormat("Запрещенные получатели по типу сообщения [{0}] для сотрудника [{1}] и его ролей: {2}", mailTypeId,
                _user.ID, result.ToArray().GetArrayText());
            return result;
        }

        /// <summary>
        /// Goes straight to Request.GetObjectTypesIDs without the cache; the same call produces the
        /// dictionaries stored in each ReceiversListCache.
        /// </summary>
        public Dictionary<long, long> GetReceiversTypes(ICollection<long> receiversIds)
        {
            return Request.GetObjectTypesIDs(_dataManager, receiversIds);
        }

        /// <summary>
        /// Returns an empty string both when the lookup fails and when the type loaded as null
        /// because no OBJECTTYPE row matched; the two cases log the same message.
        /// </summary>
        public string GetReceiverTypeName(long typeId)
        {
            TypeName type;
            if (_dataManager.Cache.GetItem(typeId, out type))
            {
                if (type == null)
                {
                    Log.DebugFormat("Имя типа по идентификатору типа {0} не найдено.", typeId);
                    return string.Empty;
                }
                return type.Name;
            }
            Log.DebugFormat("Имя типа по идентификатору типа {0} не найдено.", typeId);
            return string.Empty;
        }

        /// <summary>
        /// A user with no department gives null here.
        /// </summary>
        public long? GetDepartment(long userId)
        {
            var user = _userDataProvider.GetUser(userId);
            return user.Department;
        }

        /// <summary>
        /// Merges into result in place and adds only keys not already present, so earlier ids in
        /// ids and earlier calls take priority. Missing lookups are skipped; a list with no rows is
        /// loaded as an empty ReceiversListCache rather than null, so the entry is used directly.
        /// </summary>
        private void GetReceivers(IEnumerable<long> ids, long mailTypeId, Dictionary<long, long> result, bool denied)
        {
            ReceiversListCache listCache;
            Dictionary<long, long> items;
            foreach (long id in ids)
            {
                if (_dataManager.Cache.GetItem(new Long2(id, mailTypeId), out listCache))
                {
                    items = denied ? listCache.GetDenied() : listCache.GetAllowed();
                    foreach (var item in items)
                    {
                        if (!result.ContainsKey(item.Key))
                            result.Add(item.Key, item.Value);
                    }
                }
            }
        }

        /// <summary>
        /// With no rows it returns an empty list without calling SetItem; otherwise the built list
        /// is stored under the same Long2 key before being returned.
        /// </summary>
        static KeyValuePair<ReceiversListCache, bool> LoadReceiversList(Long2 key, IDataManagerEx dataManager)
        {
            DataTable receiversData = LoadReceiversData(key, dataManager);
            if (receiversData.Rows.Count == 0)
                return new KeyValuePair<ReceiversListCache, bool>(
                    new ReceiversListCache(new Dictionary<long, long>(), new Dictionary<long, long>()), true);
            ReceiversListCache cache = BuildReceiversList(receiversData, dataManager);
            dataManager.Cache.SetItem(key, false, cache);
            return new KeyValuePair<ReceiversListCache, bool>(cache, true);
        }

        /// <summary>
        /// A row counts as denied only when DenyKey equals 1; any other value puts the receiver in
        /// the allowed set. For example, rows (10, DenyKey 1), (11, 0), (10, 0) give denied {10}
        /// and allowed {11, 10}, so one receiver can sit in both sets.
        /// </summary>
        private static ReceiversListCache BuildReceiversList(DataTable receiversData, IDataManagerEx dataManager)
        {
            HashSet<long> ids = new HashSet<long>();
            HashSet<long> deniedIds = new HashSet<long>();

            foreach (DataRow row in receiversData.Rows)
            {
                var denyKey = row.AsInt("DenyKey") == 1;
                var id = row.AsLong("ReceiverID");
                if (denyKey)
                {
                    if (!deniedIds.Contains(id))
                    {
                        deniedIds.Add(id);
                    }
                }
                else
                {
                    if (!ids.Contains(id))
                    {
                        ids.Add(id);
                    }
                }
            }

            // Each id set is turned into a dictionary by Request.GetObjectTypesIDs, and those
            // dictionaries, not the raw id sets, are what the cache entry keeps.
            var types = Request.GetObjectTypesIDs(dataManager, ids);
            var deniedTypes = Request.GetObjectTypesIDs(dataManager, deniedIds);


            return new ReceiversListCache(types, deniedTypes);
        }

        private static DataTable LoadReceiversData(Long2 key, IDataManagerEx dataManager)
        {
            IReadQuery query = FormListReceiversQuery(key, dataManager);
            SyncDataCollector result = SimpleDataLoader.GetData(dataManager, query);
            return result.DataTable;
        }

        /// <summary>
        /// Selects ReceiverID and DenyKey from LISTRECEIVER rows where MemberID equals key.First
        /// and MailTypeID equals key.Second, both conditions joined with And.
        /// </summary>
        private static IReadQuery FormListReceiversQuery(Long2 key, IDataManagerEx dataManager)
        {
            var listReceiverEntity = dataManager.RepositoryManager.GetEntity("LISTRECEIVER");
            var memberAttr = listReceiverEntity.GetAttribute("MemberID");
            var memberConstraint = new AttributeConstraint(TalbeVia.Repository.ConstraintOperations.Equal, memberAttr, key.First);
            var mailTypeAttr = listReceiverEntity.GetAttribute("MailTypeID");
            var mailTypeConstraint = new AttributeConstraint(TalbeVia.Repository.ConstraintOperations.Equal, mailTypeAttr, key.Second);
            var group = new GroupConstraint(TalbeVia.Repository.ConstraintGroups.And, memberConstraint, mailTypeConstraint);
            var query = new ReadQuery(listReceiverEntity, group);
            query.AddAttribute(listReceiverEntity.GetAttribute("ReceiverID"));
            query.AddAttribute(listReceiverEntity.GetAttribute("DenyKey"));
            return query;
        }

        /// <summary>
        /// A missing entity and an empty result both yield a null role, which GetRoles treats as
        /// "no membership".
        /// </summary>
        static KeyValuePair<RoleCache, bool> LoadRole(long roleId, IDataManagerEx dataManager)
        {
            var roleData = LoadRoleData(roleId, dataManager);
            if (roleData == null || roleData.Rows.Count == 0)
                return new KeyValuePair<RoleCache, bool>(null, true);
            RoleCache cache = BuildRoleList(roleData);
            dataManager.Cache.SetItem(roleId, false, cache);
            return new KeyValuePair<RoleCache, bool>(cache, true);
        }

        /// <summary>
        /// Reads MemberID and RoleID from USERROLES rows whose RoleID equals roleId; returns null,
        /// after logging, when the entity is not in the repository.
        /// </summary>
        private static DataTable LoadRoleData(long roleId, IDataManagerEx dataManager)
        {
            var entity = dataManager.RepositoryManager.GetEntity("USERROLES");
            if (entity == null)
            {
                Log.Debug("Сущность  [USERROLES] не найдена в репозитории.");
                return null;
            }
            var constraint = new AttributeConstraint(TalbeVia.Repository.ConstraintOperations.Equal, entity.GetAttribute("RoleID"),
                roleId);
            var query = new ReadQuery(entity, constraint);
            query.AddAttribute(entity.GetAttribute("MemberID"));
            query.AddAttribute(entity.GetAttribute("RoleID"));
            SyncDataCollector result = SimpleDataLoader.GetData(dataManager, query);
            return result.DataTable;
        }

        /// <summary>
        /// The role id comes from the first row, which is safe to index because LoadRole calls this
        /// only for a non-empty table, and every row shares that RoleID since the query filtered on
        /// it. Duplicate MemberID values collapse in the set.
        /// </summary>
        private static RoleCache BuildRoleList(DataTable roleData)
        {
            HashSet<long> ids = new HashSet<long>();
            foreach (DataRow row in roleData.Rows)
            {
                ids.Add(row["MemberID"].ConvertToLong());
            }
            var roleId = roleData.Rows[0]["RoleID"].ConvertToLong();
            var types = new RoleCache(roleId, ids);
            return types;
        }

        /// <summary>
        /// Mirrors LoadRole for sending groups: null for a missing entity or no rows, otherwise the
        /// built group is stored and returned.
        /// </summary>
        static KeyValuePair<SendingGroupCache, bool> LoadSendingGroup(long groupId, IDataManagerEx dataManager)
        {
            var groupData = LoadGroupData(groupId, dataManager);
            if (groupData == null || groupData.Rows.Count == 0)
                return new KeyValuePair<SendingGroupCache, bool>(null, true);
            SendingGroupCache cache = BuildGroupList(groupData);
            dataManager.Cache.SetItem(groupId, false, cache);
            return new KeyValuePair<SendingGroupCache, bool>(cache, true);
        }

        /// <summary>
        /// Reads MEMBER and PARENT from SYSTEMMEMBERLIST rows whose PARENT equals groupId, so each
        /// row is one member of that group.
        /// </summary>
        private static DataTable LoadGroupData(long groupId, IDataManagerEx dataManager)
        {
            var entity = dataManager.RepositoryManager.GetEntity("SYSTEMMEMBERLIST");
            if (entity == null)
            {
                Log.Debug("Сущность групп рассылки для [SYSTEMMEMBERLIST] не найдена в репозитории.");
                return null;
            }
            var constraint = new AttributeConstraint(TalbeVia.Repository.ConstraintOperations.Equal, entity.GetAttribute("PARENT"),
                groupId);
            var query = new ReadQuery(entity, constraint);
            query.AddAttribute(entity.GetAttribute("MEMBER"));
            query.AddAttribute(entity.GetAttribute("PARENT"));
            SyncDataCollector result = SimpleDataLoader.GetData(dataManager, query);
            return result.DataTable;
        }

        /// <summary>
        /// The group id is taken from the first row's PARENT, which matches groupId because of the
        /// query filter; LoadSendingGroup guarantees at least one row.
        /// </summary>
        private static SendingGroupCache BuildGroupList(DataTable groupData)
        {
            HashSet<long> ids = new HashSet<long>();
            foreach (DataRow row in groupData.Rows)
            {
                ids.Add(row["MEMBER"].ConvertToLong());
            }
            var groupId = groupData.Rows[0]["PARENT"].ConvertToLong();
            var types = new SendingGroupCache(groupId, ids);
            return types;
        }

        /// <summary>
        /// Reads the Name column for the OBJECTTYPE row whose ID equals typeId; only the first row
        /// is used, and a missing table or no rows gives a null TypeName.
        /// </summary>
        private static KeyValuePair<TypeName, bool> LoadTypes(long typeId, IDataManagerEx dataManager)
        {
            var entity = dataManager.RepositoryManager.GetEntity("OBJECTTYPE");
            var idAttr = entity.GetAttribute("ID");
            var query = new ReadQuery(entity, AttributeConstraint.Equal(idAttr, typeId));
            query.AddAttribute(entity.GetAttribute("Name"));
            var dataTable = SimpleDataLoader.GetData(dataManager, query).DataTable;

            if (dataTable==null || dataTable.Rows.Count == 0)
                return new KeyValuePair<TypeName, bool>(null, true);

            var row = dataTable.Rows[0];
            var result = new TypeName(row["Name"].ConvertTo<string>());
            dataManager.Cache.SetItem(typeId, false, result);

            return new KeyValuePair<TypeName, bool>(result, true);
        }

        /// <summary>
        /// Wraps the allowed and denied dictionaries for one member and mail type pair; both
        /// getters return the stored dictionary itself, so a change made by a caller would alter
        /// the cached entry.
        /// </summary>
        private class ReceiversListCache
        {
            private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
            private Dictionary<long, long> _allowedReceivers;
            private Dictionary<long, long> _deniedReceivers;

            public ReceiversListCache(Dictionary<long, long> allowedReceivers, Dictionary<long, long> deniedReceivers)
            {
                _allowedReceivers = allowedReceivers;
                _deniedReceivers = deniedReceivers;
            }

            public Dictionary<long, long> GetAllowed()
            {
                return _allowedReceivers;
            }

            public Dictionary<long, long> GetDenied()
            {
                return _deniedReceivers;
            }
        }

        /// <summary>
        /// Cached value for one object type id, so GetReceiverTypeName can tell a loaded type from
        /// a missing one by null.
        /// </summary>
        private class TypeName
        {
            public TypeName(string typeName)
            {
                Name = typeName;
            }

            public string Name { get; private set; }
        }

        /// <summary>
        /// Membership set for one sending group; the set passed in is kept as is and IsMember is a
        /// plain hash lookup.
        /// </summary>
        private class SendingGroupCache
        {
            public SendingGroupCache(long groupId, HashSet<long> members)
            {
                GroupID = groupId;
                _members = members;
            }

            public long GroupID { get; private set; }

            private readonly HashSet<long> _members;

            public bool IsMember(long receiverId)
            {
                return _members.Contains(receiverId);
            }
        }

        /// <summary>
        /// Membership set for one role, built from USERROLES rows; IsMember is a plain hash lookup
        /// on the stored set.
        /// </summary>
        private class RoleCache
        {
            public RoleCache(long roleId, HashSet<long> members)
            {
                RoleID = roleId;
                _members = members;
            }

            public long RoleID { get; private set; }

            private readonly HashSet<long> _members;

            public bool IsMember(long receiverId)
            {
                return _members.Contains(receiverId);
            }
        }
    }
}
