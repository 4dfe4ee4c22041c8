using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.BusinessObjects.Interfaces.Queries;
using TalbeVia.BusinessObjects.Utils;
using TalbeVia.Client.Core;
using TalbeVia.Common.Client.Interfaces.BusinessObjectInterfaces.Queries;
using TalbeVia.Common.Client.Interfaces.BusinessObjectInterfaces;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.Connection;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Security.Client;
using TalbeVia.VisualControls.Interfaces;
using log4net;

namespace TalbeVia.BusinessObjects
{
    /// <summary>
    /// Реализует работу с фильтром возможных получателей
    /// Класс находится на объекта типа "Документ"
    /// поскольку фильтрация происходит по типу сообщения
    /// </summary>
    public class ListReceiversManager : IAutoSearchFilter, IReceiversList, IEnumerable<AttributeValue>, ICollection<long>, ICollection
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public event EventHandler Updated;

        private readonly string[] _receiversTypes;

        private readonly IVocabularyListEx _vocabulariesList;

        private HashSet<long> _mailReceiversAllowed;
        private HashSet<long> _mailReceiversDenied;

        private readonly Dictionary<string, Action> _filters;

        private bool _isLimited;

        private HashSet<long> _allAllowedUsers = new HashSet<long>();
        private HashSet<long> _allDeniedUsers = new HashSet<long>();
        private readonly HashSet<long> _deniedDepartments = new HashSet<long>();
        private readonly HashSet<long> _allReceiversList = new HashSet<long>();

        /// <summary>
        /// Конструктор для временного экземпляра (например при нажатии Спам в письмах),
        /// отличие лишь в том, что экземпляр не привязывается к документу
        /// </summary>
        /// <param name="mailTypeId">Идентификатор типа сообщения</param>
        /// <param name="receiversTypes">Типы получателей</param>
        public ListReceiversManager(Guid mailTypeId, string[] receiversTypes) : this(mailTypeId, receiversTypes, null) { }

        /// <summary>
        /// Конструктор экземпляра для документа
        /// </summary>
        /// <param name="mailTypeId">Идентификатор типа сообщения</param>
        /// <param name="receiversTypes">Типы получателей</param>
        /// <param name="document">Документ</param>
        public ListReceiversManager(Guid mailTypeId, string[] receiversTypes, IDocument document)
            : this(mailTypeId, receiversTypes, document, VocabulariesLists.Instance) { }

        internal ListReceiversManager(Guid mailTypeId, string[] receiversTypes, IDocument document, IVocabularyListEx vocabularies)
        {
            // With null or empty types the constructor stops before any set is created.
            // CheckReceiverTypes then makes Process do nothing and LimitType report Unlimited.
            if (receiversTypes == null || !receiversTypes.Any())
            {
                Log.InfoFormat("Нет типов-получателей для данного типа сообщения [{0}]", MailType);
                return;
            }

            MailType = mailTypeId;
            Document = document;
            // Upper-cased so that the _filters keys and the Contains checks against upper-case
            // literals match whatever case the caller used.
            _receiversTypes = Array.ConvertAll(receiversTypes, input => input.ToUpper());

            _vocabulariesList = vocabularies;

            Roles = new HashSet<long>();

            Organizations = new HashSet<long>();
            OrganizationsGroups = new HashSet<long>();
            OrganizationsByGroups = new Dictionary<long, HashSet<long>>();

            Users = new HashSet<long>();
            UsersGroups = new HashSet<long>();
            UsersByGroups = new Dictionary<long, HashSet<long>>();

            Departments = new HashSet<long>();
            DepartmentsGroups = new HashSet<long>();
            DepartmentsByGroups = new Dictionary<long, HashSet<long>>();

            Citizens = new HashSet<long>();
            CitizensGroups = new HashSet<long>();
            CitizensByGroups = new Dictionary<long, HashSet<long>>();

            // Keys must stay upper case to match _receiversTypes.
            _filters = new Dictionary<string, Action> {
                { "GROUPUSER", FilterUsersGroups },
                { "Role".ToUpper(), FilterRoles },
                { "DEPARTMENT", FilterDepartments },
                { "SENDINGGROUPDEPARTMENT", FilterDepartmentsGroups },
                { "ORGANIZATION", FilterOrganizations },
                { "SENDINGGROUPORGPARTNER", FilterOrganizationsGroups },
                { "CITIZEN", FilterCitizens },
                { "SENDINGGROUPPARTNER", FilterCitizensGroups }
            };

            _allAllowedUsers = new HashSet<long>();
            _allDeniedUsers = new HashSet<long>();
        }

        /// <summary>
        /// Документ на котором находится компонент
        /// </summary>
        public IDocument Document { get; private set; }

        /// <summary>
        /// Получает или задает тип сообщения
        /// </summary>
        /// <value>Идентификатор типа сообщения.</value>
        public Guid MailType { get; private set; }

        /// <summary>
        /// Роли (разрешенные)
        /// </summary>
        public HashSet<long> Roles { get; set; }

        /// <summary>
        /// Организации (разрешенные)
        /// </summary>
        public HashSet<long> Organizations { get; set; }

        /// <summary>
        /// Группы организаций (разрешенные) 
        /// </summary>
        public HashSet<long> OrganizationsGroups { get; set; }


        public Dictionary<long, HashSet<long>> OrganizationsByGroups { get; set; }

        /// <summary>
        /// Сотрудники (разрешенные)
        /// </summary>
        public HashSet<long> Users { get; set; }

        /// <summary>
        /// Группы сотрудников (разрешенные)
        /// </summary>
        public HashSet<long> UsersGroups { get; set; }


        public Dictionary<long, HashSet<long>> UsersByGroups { get; set; }

        /// <summary>
        /// Подразделения (разрешенные)
        /// </summary>
        public HashSet<long> Departments { get; set; }

        /// <summary>
        /// Группы подразделений (разрешенные)
        /// </summary>
        public HashSet<long> DepartmentsGroups { get; set; }


        public Dictionary<long, HashSet<long>> DepartmentsByGroups { get; set; }

        /// <summary>
        /// Физические лица (разрешенные)
        /// </summary>
        public HashSet<long> Citizens { get; set; }

        /// <summary>
        /// Группы физических лиц (разрешенные)
        /// </summary>
        public HashSet<long> CitizensGroups { get; set; }


        public Dictionary<long, HashSet<long>> CitizensByGroups { get; set; }

        /// <summary>
        /// Получает результат в котором указано ограниченный ли список или нет
        /// Метод вызывается после окончательной фильтрации получателей
        /// </summary>
        /// <returns>Возвращает результат в котором указано ограниченный ли список или нет</returns>
        public ReceiversLimitType LimitType
        {
            get
            {
                // Meaningful only after Process. With no receiver types the list is always
                // reported as Unlimited.
                if (!CheckReceiverTypes())
                    return ReceiversLimitType.Unlimited;

                // Only the nine id sets are counted; the ByGroups maps are not. FullLimited
                // therefore means every one of these sets came out empty.
                var receieversCount = Users.Count + Roles.Count + Departments.Count + Organizations.Count + Citizens.Count + UsersGroups.Count + DepartmentsGroups.Count + CitizensGroups.Count + OrganizationsGroups.Count;

                if (receieversCount == 0)
                    return ReceiversLimitType.FullLimited;

                if (_isLimited)
                    return ReceiversLimitType.PartlyLimited;

                return ReceiversLimitType.Unlimited;
            }
        }

        /// <summary>
        /// Фильтрует получателей заменяет список получателей переданных в конструкторе отфильтрованными списками сотрудников, ролей, групп и т.д.
        /// </summary>
        public void Process()
        {
            if (!CheckReceiverTypes())
                return;

            // Clear comes first, so a repeated Process starts from empty sets and a reset
            // limitation flag. If LoadReceivers throws, the lists stay empty.
            Clear();

            // Загрузка настроек
            var receivers = LoadReceivers();

            // Rows with Deny "-" form the allowed list and rows with Deny "+" the denied list.
            // Each is one id set shared by every receiver kind.
            _mailReceiversAllowed = new HashSet<long>(receivers.SelectMember<long>("ReceiverID", "MailTypeId=@1 AND Deny=@2", MailType, "-"));

            _mailReceiversDenied = new HashSet<long>(receivers.SelectMember<long>("ReceiverID", "MailTypeId=@1 AND Deny=@2", MailType, "+"));

            //Все сотрудники сразу загружаются в кеш
            _vocabulariesList["USERS"].EnsureMode(GroupAttributes.Base);

            // Выполнение нарезки
            foreach (var type in _receiversTypes)
            {
                // Filters run in the order of _receiversTypes, not of _filters. The department and
                // department-group steps both add to and remove from Departments, so their
                // relative order changes the result. The same holds for organizations and citizens
                // with their groups. "USER" has no entry here; FilterUsers runs after the loop.
                if (_filters.ContainsKey(type))
                    _filters[type]();
            }

            //Для нормальной работы метода FilterUsersGroups важно получить сначала пользователей а потом группы и роли
            //В противном случае из-за кеширования запрщенные группы/роли еще не заполнены и пользователи из них приходят в списки разрешенных
            if (_receiversTypes.Contains("USER".ToUpper()))
                FilterUsers();

            CollectAllReceivers();

            // Raised only after a complete run, not when no receiver types were given or
            // LoadReceivers threw.
            if (Updated != null)
                Updated(this, null);
        }

        #region <--- Validation methods --->

        /// <summary>
        /// Проверяет полученную коллекцию получателей сообщения на соответствие отфильтрованным настройкам
        /// </summary>
        /// <param name="receivers">Получатели</param>
        /// <returns>Словарь фиктивных получателей (которые должны быть помечены как фиктивные</returns>
        public IDictionary<CompoundKey, string> ValidateReceivers(ReceiverCollection receivers)
        {
            // Returns only receivers whose id is missing from the filtered list of their kind.
            // Receivers of an unknown type are logged and left out of the result.
            HashSet<long> correctSource = null;
            var incorrectReceivers = new Dictionary<CompoundKey, string>();

            foreach (var receiver in receivers)
            {
                switch (receiver.Type)
                {
                    case "User":
                        correctSource = Users;
                        break;
                    case "Role":
                        correctSource = Roles;
                        break;
                    // Personal and private group types share the set of their common counterpart,
                    // since private groups were added there unfiltered.
                    case "GroupUser":
                    case "PersonalGroupUser":
                        correctSource = UsersGroups;
                        break;
                    case "Department":
                        correctSource = Departments;
                        break;
                    case "SendingGroupDepartment":
                    case "PrivateSendingGroupDepartment":
                        correctSource = DepartmentsGroups;
                        break;
                    case "Organization":
                        correctSource = Organizations;
                        break;
                    case "OrganizationGroup":
                    case "PrivateSendingGroupOrgPartner":
                    case "SendingGroupOrgPartner":
                        correctSource = OrganizationsGroups;
                        break;
                    case "Citizen":
                        correctSource = Citizens;
                        break;
                    case "PrivateSendingGroupPartner":
                    case "SendingGroupPartner":
                        correctSource = CitizensGroups;
                        break;
                    default:
                        Log.ErrorFormat("Метод ValidateReceivers. Неверный тип получателя: [{0}]", receiver.Type);
                        continue;
                }

                var id = receiver.ID.ConvertTo<int>();
                if (!correctSource.Contains(id))
                {
                    Log.DebugFormat("Получатель [{0} {1}] не состоит в списке возможных получателей.", id, receiver.Type);
                    incorrectReceivers.Add(receiver.ID.ConvertTo<CompoundKey>(), receiver.Type);
                }
            }

            return incorrectReceivers;
        }

        /// <summary>
        /// Проверяет элемент коллекции на соответствие его одному из элементов возможных получателей
        /// </summary>
        /// <param name="listName">Имя объекта списка</param>
        /// <param name="id">Идентификатор объекта списка</param>
        /// <returns>Результат проверки <see cref="FilterResult"/></returns>
        public FilterResult Validate(string listName, long id)
        {
            HashSet<long> correctSource = null;

            // Private and common group lists map to one set; unknown list names are always
            // Illegal.
            switch (listName)
            {
                case "USERS":
                    correctSource = Users;
                    break;
                case "ROLES":
                    correctSource = Roles;
                    break;
                case "SENDINGUSERSGROUPS":
                case "SENDINGUSERSGROUPSCOMMON":
                    correctSource = UsersGroups;
                    break;
                case "DEPARTMENTS":
                    correctSource = Departments;
                    break;
                case "SENDINGDEPSGROUPS":
                case "SENDINGDEPSGROUPSCOMMON":
                    correctSource = DepartmentsGroups;
                    break;
                case "ORGANIZATIONS":
                    correctSource = Organizations;
                    break;
                case "SENDINGORGANIZATIONSGROUPS":
                case "SENDINGORGANIZATIONSGROUPSCOMMON":
                    correctSource = OrganizationsGroups;
                    break;
                case "CITIZENS":
                    correctSource = Citizens;
                    break;
                case "SENDINGPARTNERGROUPS":
                case "SENDINGPARTNERGROUPSCOMMON":
                    correctSource = CitizensGroups;
                    break;
                default:
                    Log.ErrorFormat("Метод Validate. Неверный тип получателя: [{0}]", listName);
                    return FilterResult.Reject;
            }

            return correctSource.Contains(id) ? FilterResult.Accept : FilterResult.Reject;
        }

        public void ReleaseCache() { }

        public ReceiverCollection FilterObjects(ReceiverCollection receivers, string elementType)
        {
            var result = new ReceiverCollection();

            HashSet<long> source;
            switch (elementType)
            {
                case "User":
                    source = Users;
                    break;
                case "Department":
                    source = Departments;
                    break;
                case "Organization":
                    source = Organizations;
                    break;
                case "Citizen":
                    source = Citizens;
                    break;
                default:
                    Log.ErrorFormat("Метод FilterObjects. Неверный тип получателя: [{0}]", elementType);
                    return null;
            }

            foreach (var receiver in receivers)
            {
                if (source.Contains(receiver.ID.ConvertToLong()))
                {
                    Log.DebugFormat("Получатель [{0} {1}] исключается из отправки сообщения, так как не входит в список возможных полйчателей.", receiver.ID, receiver.Type);
                    result.Add(receiver);
                }
            }

            return result;
        }

        #endregion

        #region <--- Additional methods --->

        public HashSet<long> GetAllowedDepartmentsUsers()
        {
            var result = new HashSet<long>();
            var allUsers = _vocabulariesList.GetVocabulary("USERS", false);

            var departmentsUsers = new HashSet<long>();
            foreach (var departmentId in Departments)
                departmentsUsers.AddAll(GetGroupElements(departmentId, "DEPARTMENTS", "USERS"));

            foreach (var user in allUsers)
            {
                var id = user.Attributes.GetLong("ID");
                if (departmentsUsers.Contains(id))
                    result.Add(id);
            }

            return result;
        }

        #endregion

        #region <--- IList<long> Members --->

        /// <summary>
        /// Goes straight into the combined set; the next Process clears it.
        /// </summary>
        void ICollection<long>.Add(long item)
        {
            _allReceiversList.Add(item);
        }

        /// <summary>
        /// Resets all filter lists and the limitation flag, not only the combined set.
        /// </summary>
        void ICollection<long>.Clear()
        {
            Clear();
        }

        #endregion

        #region <--- Filters --->

        private void Clear()
        {
            _isLimited = false;

            Roles.Clear();

            Organizations.Clear();
            OrganizationsGroups.Clear();
            OrganizationsByGroups.Clear();

            Users.Clear();
            UsersGroups.Clear();
            UsersByGroups.Clear();

            Departments.Clear();
            DepartmentsGroups.Clear();
            DepartmentsByGroups.Clear();

            Citizens.Clear();
            CitizensGroups.Clear();
            CitizensByGroups.Clear();

            _allReceiversList.Clear();

            _allAllowedUsers.Clear();
            _allDeniedUsers.Clear();
            _deniedDepartments.Clear();
        }

        /// <summary>
        /// Производит нарезку сотрудников
        /// </summary>
        private void FilterUsers()
        {
            var users = _vocabulariesList.GetVocabulary("USERS", true);

            //Сотрудники не заблокированы, не устаревшие и не уволенные
            var validUsers = new HashSet<long>(users.SelectMember<long>("ID", "StateID<>@1 AND Actual=@2 AND StateID<>@3", 5, "+", 2));

            //Часть нарезки для зап. получателей
            foreach (var id in validUsers)
            {
                if (_mailReceiversDenied.Contains(id))
                    _allDeniedUsers.Add(id);
            }

            if (!_mailReceiversAllowed.Any())
            {
                // From here _allAllowedUsers and validUsers are the same set. Users added below by
                // roles, groups and departments therefore also count as valid, including in the
                // final CheckLimitation. Staff added earlier in this run by FilterRoles or
                // FilterUsersGroups are dropped; only the denied staff they collected remain.
                _allAllowedUsers = validUsers;
            }
            else
            {
                //Часть с нарезкой для разр. получателей
                foreach (var id in validUsers)
                {
                    if (_mailReceiversAllowed.Contains(id))
                        _allAllowedUsers.Add(id);
                }
            }

            // When roles are not a chosen kind, FilterRoles still runs so that role members reach
            // the allowed and denied staff sets. The roles themselves are then dropped from the
            // offer. When ROLE is chosen, it already ran in the Process loop.
            if (!_receiversTypes.Contains("ROLE"))
            {
                FilterRoles();
                Roles.Clear();
            }

            // Same as for roles: groups that are not a chosen kind only feed allowed and denied
            // staff.
            if (!_receiversTypes.Contains("GROUPUSER"))
            {
                FilterUsersGroups();
                UsersGroups.Clear();
            }

            // Filled even when departments are not a chosen kind, because FilterDepartmentsGroups
            // and FilterUsersAccordingDepartments read Departments and the denied departments.
            if (!_receiversTypes.Contains("DEPARTMENT"))
                FilterDepartments();

            // Must follow FilterDepartments. It adds to and removes from Departments and collects
            // more denied departments, both of which the next step reads.
            if (!_receiversTypes.Contains("SENDINGGROUPDEPARTMENT"))
            {
                FilterDepartmentsGroups();
                DepartmentsGroups.Clear();
                DepartmentsByGroups.Clear();
            }

            //Добавляем пользователей, подразделения которых - разрешены
            FilterUsersAccordingDepartments(validUsers);

            // Cleared only after FilterUsersAccordingDepartments has used the set.
            if (!_receiversTypes.Contains("DEPARTMENT"))
                //Разрешенные подразделения заполняются, в том числе и для проверки подразделений в рассылке
                Departments.Clear();

            if (Document != null)
            {
                var accessType = Document.Attr<int>("AccessID", true);
                var limitedAccessTypeList = new[] { 999, 1000 }; // здесь список типов доступа
                // Only access types 999 and 1000, and only with the option off, restrict staff to
                // the document's own user list. A document listing no users then leaves no allowed
                // staff.
                if (limitedAccessTypeList.Contains(accessType))
                {
                    // Если не разрешена настройка AllowRecieversNotFromAccessList, то удаляем пользователей не из списка доступа
                    var allowRecieversNotFromAccessList = Options.GetBool("AllowRecieversNotFromAccessList", false);
                    if (!allowRecieversNotFromAccessList)
                    {
                        Document.Belongs["USERS"].EnsureMode(GroupAttributes.Base);
                        var accessUser = Document.Belongs["USERS"].Select(item => item.Attr<long>("ID", true));
                        _allAllowedUsers.RemoveWhere(item => !accessUser.Contains(item));
                    }
                }
            }

            //Пользователь отсутствует в запрещенных
            foreach (var id in _allAllowedUsers)
            {
                // Denial wins over every kind of allowance. A user allowed by a role, group or
                // department but denied directly, or through a denied role, group or department,
                // never reaches Users.
                if (!_allDeniedUsers.Contains(id))
                    Users.Add(id);
            }

            //Нужно дополнительно пересечь сотрудников и групп, т.к. состав групп формируется динамически в этом нет смысла
            if (_receiversTypes.Contains("GROUPUSER"))
                FilterUsersByGroups();

            //Установка ограниченности фильтра в зависимости от количества элементов отфильтрованного списка
            CheckLimitation(validUsers.Count, Users.Count);
        }

        /// <summary>
        /// Производит нарезку ролей при рассылке/поручении
        /// </summary>
        private void FilterRoles()
        {
            var allRoles = GetObjectList("ROLES");
            FilterReceivers(Roles, allRoles);

            // Members of allowed roles are added to allowed staff as they are; denied staff are
            // subtracted in FilterUsers.
            foreach (var id in Roles)
            {
                var roleUsers = GetGroupElements(id, "ROLES", "USERS");
                foreach (var userId in roleUsers)
                {
                    if (!_allAllowedUsers.Contains(userId))
                    {
                        Log.DebugFormat("Сотрудник {0} добавлен в разрешенные как состоящий в разрешенной роли {1}", userId, id);
                        _allAllowedUsers.Add(userId);
                    }
                }
            }

            // Denied roles come from all roles, not from Roles. Their members are therefore denied
            // even when roles are not a chosen kind.
            foreach (var id in allRoles)
            {
                if (!_mailReceiversDenied.Contains(id))
                    continue;

                var roleUsers = GetGroupElements(id, "ROLES", "USERS");
                foreach (var userId in roleUsers)
                {
                    if (!_allDeniedUsers.Contains(userId))
                    {
                        Log.DebugFormat("Сотрудник {0} добавлен в запрещенные как состоящий в запрещенной роли {1}", userId, id);
                        _allDeniedUsers.Add(userId);
                    }
                }
            }

            // Limitation counts only when roles are a chosen kind; otherwise this run only
            // collects staff.
            if (_receiversTypes.Contains("ROLE"))
                CheckLimitation(allRoles.Count, Roles.Count);
        }

        /// <summary>
        /// Производит нарезку групп сотрудников
        /// </summary>
        private void FilterUsersGroups()
        {
            var commonGroups = GetObjectList("SENDINGUSERSGROUPSCOMMON");
            FilterReceivers(UsersGroups, commonGroups);

            // Only common groups' membership drives allowed and denied staff.
            var groupsLinks = GetMembersGroupsLinks(new[] { "SENDINGUSERSGROUPUSERCOMMON" }, "UserID");

            //Проверяем все общие группы на наличие сотрудников из списков разрешенных/запрещенных сотрудников
            //Сотрудников группы можно определить по подчиненной таблице SENDINGUSERSGROUPUSERCOMMON
            foreach (var groupId in UsersGroups)
            {
                if (!groupsLinks.ContainsKey(groupId))
                    continue;

                foreach (var userId in groupsLinks[groupId])
                {
                    //Запрещенные сотрудники обрабатываются отдельно и будут правильно отфильтрованы
                    if (_mailReceiversDenied.Contains(userId))
                        continue;

                    if (!_allAllowedUsers.Contains(userId))
                    {
                        Log.DebugFormat("Сотрудник {0} добавляется в разрешенные как состоящий в разрешенной группе {1}", userId, groupId);
                        _allAllowedUsers.Add(userId);
                    }
                }
            }

            //отсеиваем общие группы, в которых появился хоть 1 запрещенный сотрудник
            foreach (var groupId in commonGroups)
            {
                // Only common groups named directly in the denied list pass their members to
                // denied staff.
                if (!_mailReceiversDenied.Contains(groupId) || !groupsLinks.ContainsKey(groupId))
                    continue;

                foreach (var userId in groupsLinks[groupId])
                {
                    if (!_allDeniedUsers.Contains(userId))
                    {
                        Log.DebugFormat("Сотрудник {0} добавляется в запрещенные как состоящий в запрещенной группе {1}", userId, groupId);
                        _allDeniedUsers.Add(userId);
                    }
                }
            }

            //Добавляем личные группы
            var privateGroups = GetObjectList("SENDINGUSERSGROUPS");
            // Private groups bypass the allowed and denied lists and are counted on both sides of
            // CheckLimitation. Example: 5 common groups, 2 of them denied, plus 3 private give 8
            // against 6, which sets the limitation.
            UsersGroups.AddAll(privateGroups);

            //Установка ограниченности фильтра в зависимости от настроек типов получателей
            if (_receiversTypes.Contains("GROUPUSER"))
                CheckLimitation(commonGroups.Count + privateGroups.Count, UsersGroups.Count);
        }

        /// <summary>
        /// Производит нарезку сотрудников по группам сотрудников
        /// </summary>
        private void FilterUsersByGroups()
        {
            // Covers private and common groups. Only groups left in UsersGroups and members that
            // reached Users are kept, and a group with no such member gets no entry.
            var groupLinks = GetMembersGroupsLinks(new[] { "SENDINGUSERSGROUPUSER", "SENDINGUSERSGROUPUSERCOMMON" }, "UserID");

            foreach (var link in groupLinks)
            {
                if (!UsersGroups.Contains(link.Key))
                    continue;

                foreach (var id in link.Value)
                {
                    if (!Users.Contains(id))
                        continue;

                    if (UsersByGroups.ContainsKey(link.Key))
                        UsersByGroups[link.Key].Add(id);
                    else
                        UsersByGroups.Add(link.Key, new HashSet<long> { id });
                }
            }
        }

        /// <summary>
        /// Производит нарезку подразделений
        /// </summary>
        private void FilterDepartments()
        {
            var allDepartments = GetObjectList("DEPARTMENTS");
            FilterReceivers(Departments, allDepartments);

            // Denied departments come from all departments, so their staff are denied even when
            // departments are not a chosen kind.
            foreach (var id in allDepartments)
            {
                if (_mailReceiversDenied.Contains(id))
                    _deniedDepartments.Add(id);
            }
        }

        /// <summary>
        /// Departments inside a group named in the denied list become denied;
        /// FilterUsersAccordingDepartments turns them into denied staff.
        /// </summary>
        private void CollectDeniedDepartments(Dictionary<long, HashSet<long>> links)
        {
            foreach (var link in links)
            {
                if (_mailReceiversDenied.Contains(link.Key))
                {
                    foreach (var id in link.Value)
                    {
                        if (!_deniedDepartments.Contains(id))
                            _deniedDepartments.Add(id);
                    }
                }
            }
        }

        /// <summary>
        /// Производит нарезку групп подразделений
        /// </summary>
        private void FilterDepartmentsGroups()
        {
            var commonGroups = GetObjectList("SENDINGDEPSGROUPSCOMMON");
            FilterReceivers(DepartmentsGroups, commonGroups);

            var privateGroups = GetObjectList("SENDINGDEPSGROUPS");
            DepartmentsGroups.AddAll(privateGroups);

            var commonLinks = GetMembersGroupsLinks(new[] { "SENDINGDEPSGROUPSDEPCOMMON" }, "DEPARTMENTID");
            // Only common group membership changes Departments. Private links are merged later and
            // only fill DepartmentsByGroups.
            FilterElementsAccordingGroups(Departments, commonLinks);
            CollectDeniedDepartments(commonLinks);

            // Limitation for department groups and departments is checked only when department
            // groups are a chosen kind.
            if (_receiversTypes.Contains("SENDINGGROUPDEPARTMENT"))
            {
                CheckLimitation(commonGroups.Count + privateGroups.Count, DepartmentsGroups.Count);

                var privateLinks = GetMembersGroupsLinks(new[] { "SENDINGDEPSGROUPSDEP" }, "DEPARTMENTID");
                commonLinks.AddAll(privateLinks);

                FilterDepartmentsByGroups(commonLinks);

                var allDepartments = _vocabulariesList.GetVocabulary("DEPARTMENTS", false);
                // Measured against the whole DEPARTMENTS vocabulary.
                CheckLimitation(allDepartments.Count, Departments.Count);
            }
        }

        /// <summary>
        /// Добавляет разрешенных пользователей в зависимости от нарезки подразделений для согласования
        /// </summary>
        /// <param name="validUsers"></param>
        private void FilterUsersAccordingDepartments(HashSet<long> validUsers)
        {
            //Пользователь присутствует в разрешенных если он состоит в подразделении,
            //входящем в разрешенный список
            foreach (var id in Departments)
            {
                var depUsers = GetGroupElements(id, "DEPARTMENTS", "USERS");
                foreach (var userId in depUsers)
                {
                    // Staff of allowed departments must be valid users. Staff of denied
                    // departments are denied without that check.
                    if (!validUsers.Contains(userId))
                        continue;

                    if (!_allAllowedUsers.Contains(userId))
                    {
                        Log.DebugFormat("Сотрудник {0} добавлен в разрешенные как состоящий в разрешенном подразделении {1}", userId, id);
                        _allAllowedUsers.Add(userId);
                    }
                }
            }

            foreach (var id in _deniedDepartments)
            {
                var depUsers = GetGroupElements(id, "DEPARTMENTS", "USERS");
                foreach (var userId in depUsers)
                {
                    if (!_allDeniedUsers.Contains(userId))
                    {
                        Log.DebugFormat("Сотрудник {0} добавлен в запрещенные как состоящий в запрещенном подразделении {1}", userId, id);
                        _allDeniedUsers.Add(userId);
                    }
                }
            }
        }

        /// <summary>
        /// Производит нарезку подразделений по группам подразделений
        /// </summary>
        private void FilterDepartmentsByGroups(Dictionary<long, HashSet<long>> links)
        {
            foreach (var link in links)
            {
                if (!DepartmentsGroups.Contains(link.Key))
                    continue;

                foreach (var id in link.Value)
                {
                    if (!Departments.Contains(id))
                        continue;

                    if (DepartmentsByGroups.ContainsKey(link.Key))
                        DepartmentsByGroups[link.Key].Add(id);
                    else
                        DepartmentsByGroups.Add(link.Key, new HashSet<long> { id });
                }
            }
        }

        /// <summary>
        /// Производит нарезку организаций
        /// </summary>
        private void FilterOrganizations()
        {
            var organizations = GetObjectList("ORGANIZATIONS");
            FilterReceivers(Organizations, organizations);
        }

        /// <summary>
        /// Reached only from the Process loop, so its limitation checks need no type test. Only
        /// common group membership changes Organizations; private links only fill
        /// OrganizationsByGroups.
        /// </summary>
        private void FilterOrganizationsGroups()
        {
            var commonGroups = GetObjectList("SENDINGORGANIZATIONSGROUPSCOMMON");
            FilterReceivers(OrganizationsGroups, commonGroups);

            var privateGroups = GetObjectList("SENDINGORGANIZATIONSGROUPS");
            OrganizationsGroups.AddAll(privateGroups);

            CheckLimitation(commonGroups.Count + privateGroups.Count, OrganizationsGroups.Count);

            var commonLinks = GetMembersGroupsLinks(new[] { "SENDINGORGGROUPORGCOMMON" }, "OrganizationID");
            FilterElementsAccordingGroups(Organizations, commonLinks);

            var privateLinks = GetMembersGroupsLinks(new[] { "SENDINGORGGROUPORGPRIVATE" }, "OrganizationID");
            commonLinks.AddAll(privateLinks);

            FilterOrganizationsByGroups(commonLinks);

            //Установка ограниченности фильтра в зависимости от настроек типов получателей
            var allOrganizations = _vocabulariesList.GetVocabulary("ORGANIZATIONS", false);
            CheckLimitation(allOrganizations.Count, Organizations.Count);
        }

        private void FilterOrganizationsByGroups(Dictionary<long, HashSet<long>> links)
        {
            foreach (var link in links)
            {
                if (!OrganizationsGroups.Contains(link.Key))
                    continue;

                foreach (var id in link.Value)
                {
                    if (!Organizations.Contains(id))
                        continue;

                    if (OrganizationsByGroups.ContainsKey(link.Key))
                        OrganizationsByGroups[link.Key].Add(id);
                    else
                        OrganizationsByGroups.Add(link.Key, new HashSet<long> { id });
                }
            }
        }

        /// <summary>
        /// Производит нарезку физ.лиц
        /// </summary>
        private void FilterCitizens()
        {
            var citizens = GetObjectList("CITIZENS");
            FilterReceivers(Citizens, citizens);
        }

        /// <summary>
        /// Same scheme as organization groups: only common membership changes Citizens, and private
        /// links only fill CitizensByGroups.
        /// </summary>
        private void FilterCitizensGroups()
        {
            var commonGroups = GetObjectList("SENDINGPARTNERGROUPSCOMMON");
            FilterReceivers(CitizensGroups, commonGroups);

            var privateGroups = GetObjectList("SENDINGPARTNERGROUPS");
            CitizensGroups.AddAll(privateGroups);

            CheckLimitation(commonGroups.Count + privateGroups.Count, CitizensGroups.Count);

            var commonLinks = GetMembersGroupsLinks(new[] { "SENDINGPARTNERGROUPPARTNERSCOMMON" }, "CitizenID");
            FilterElementsAccordingGroups(Citizens, commonLinks);

            var privateLinks = GetMembersGroupsLinks(new[] { "SENDINGPARTNERGROUPPARTNERS" }, "CitizenID");
            commonLinks.AddAll(privateLinks);

            FilterCitizensByGroups(commonLinks);

            //Установка ограниченности фильтра в зависимости от настроек типов получателей
            var allCitizens = _vocabulariesList.GetVocabulary("CITIZENS", false);
            CheckLimitation(allCitizens.Count, Citizens.Count);
        }

        private void FilterCitizensByGroups(Dictionary<long, HashSet<long>> links)
        {
            foreach (var link in links)
            {
                if (!CitizensGroups.Contains(link.Key))
                    continue;

                foreach (var id in link.Value)
                {
                    if (!Citizens.Contains(id))
                        continue;

                    if (CitizensByGroups.ContainsKey(link.Key))
                        CitizensByGroups[link.Key].Add(id);
                    else
                        CitizensByGroups.Add(link.Key, new HashSet<long> { id });
                }
            }
        }

        #endregion

        #region <--- Filter helpers --->

        /// <summary>
        /// Group ids are checked against the raw allowed and denied lists, not against the filtered
        /// group sets. A member denied directly is never added. A member of both an allowed and a
        /// denied group ends up as whichever of the two is visited last leaves it.
        /// </summary>
        private void FilterElementsAccordingGroups(HashSet<long> targetList, Dictionary<long, HashSet<long>> links)
        {
            foreach (var link in links)
            {
                if (_mailReceiversAllowed.Contains(link.Key))
                {
                    foreach (var member in link.Value)
                    {
                        if (_mailReceiversDenied.Contains(member))
                            continue;

                        if (!targetList.Contains(member))
                        {
                            Log.DebugFormat("Получатель {0} добавлен в разрешенные как состоящий в разрешенной группе {1}.", member, link.Key);
                            targetList.Add(member);
                        }
                    }
                }

                if (_mailReceiversDenied.Contains(link.Key))
                {
                    foreach (var member in link.Value)
                    {
                        if (targetList.Contains(member))
                        {
                            Log.DebugFormat("Получатель {0} добавлен в запрещенные как состоящий в запрещенной группе {1}.", member, link.Key);
                            targetList.Remove(member);
                        }
                    }
                }
            }
        }

        private void FilterGroups(HashSet<long> targetList, Dictionary<long, HashSet<long>> links)
        {
            var filteredGroups = new HashSet<long>();

            //Пустые группы от фильтрации не страдают
            foreach (var groupId in targetList)
            {
                if (!links.ContainsKey(groupId))
                    filteredGroups.Add(groupId);
            }

            foreach (var link in links)
            {
                if (!targetList.Contains(link.Key))
                    continue;

                foreach (var member in link.Value)
                {
                    if (_mailReceiversDenied.Contains(member))
                        continue;

                    if (!filteredGroups.Contains(link.Key))
                    {
                        Log.DebugFormat("Группа {0} не запрещена как содержащая незапрещенный элемент {1}.", link.Key, member);
                        filteredGroups.Add(link.Key);
                        break;
                    }
                }
            }

            targetList.Clear();
            targetList.AddAll(filteredGroups);
        }

        private void FilterReceivers(HashSet<long> receivers, HashSet<long> rawReceivers)
        {
            // Any entry in the allowed list, of whatever kind, puts every kind into allow-list
            // mode. Allowed {3, 7}, raw {1, 3, 5} and denied {3} give an empty result. With no
            // allowed entries, raw {1, 3, 5} and denied {5} give {1, 3}. The target set is added
            // to, never replaced, so ids it already held stay unless denied.
            if (_mailReceiversAllowed.Count > 0)
            {
                foreach (var id in _mailReceiversAllowed)
                {
                    if (rawReceivers.Contains(id))
                    {
                        Log.DebugFormat("Получатель {0} разрешен как состоящий в разрешенном списке.", id);
                        receivers.Add(id);
                    }
                }
            }
            else
            {
                receivers.AddAll(rawReceivers);
            }

            if (_mailReceiversDenied.Count > 0)
            {
                foreach (var id in _mailReceiversDenied)
                {
                    if (receivers.Contains(id))
                    {
                        Log.DebugFormat("Получатель {0} запрещен как состоящий в запрещенном списке.", id);
                        receivers.Remove(id);
                    }
                }
            }
        }

        /// <summary>
        /// An unknown group id triggers one reload with Base attributes and a retry. If it is still
        /// missing, the group yields an empty set instead of failing.
        /// </summary>
        private HashSet<long> GetGroupElements(long groupId, string groupList, string elementsList)
        {
            var groups = _vocabulariesList.GetVocabulary(groupList, true);
            var group = groups[groupId];

            if (group == null)
            {
                groups.LoadGeneric(GroupAttributes.Base);
                group = groups[groupId];

                if (group == null)
                {
                    Log.DebugFormat("Oбъект с идентификатором [{0}] не найден в списке [{1}].", groupId, groupList);
                    return new HashSet<long>();
                }
            }

            var key = group.Cast<IObjectListSupplier>();
            Log.DebugFormat("Supplier: {0}. Hash={1}", key, key.GetHashCode());
            var groupElements = key[elementsList];
            groupElements.EnsureMode(GroupAttributes.Type);
            return new HashSet<long>(groupElements.SelectMember<long>("ID"));
        }

        /// <summary>
        /// Проверка ограниченности списка
        /// </summary>
        /// <param name="fullCount"></param>
        /// <param name="limitedCount"></param>
        private void CheckLimitation(long fullCount, long limitedCount)
        {
            // Once set, the flag stays until Clear, so one list that lost an entry makes the whole
            // result PartlyLimited. Example: fullCount 10 and limitedCount 8 set it; 10 and 10, or
            // 8 and 10, leave it unchanged.
            if (!_isLimited)
                _isLimited = fullCount > limitedCount;
        }

        private bool CheckReceiverTypes()
        {
            if (_receiversTypes == null || !_receiversTypes.Any())
            {
                return false;
            }

            return true;
        }

        #endregion

        #region <--- Vocabulary list helpers --->

        private HashSet<long> GetObjectList(string listName)
        {
            var list = _vocabulariesList.GetVocabulary(listName, true);
            return new HashSet<long>(list.SelectMember<long>("ID"));
        }

        private HashSet<long> GetObjectList(string[] listsNames)
        {
            var result = new HashSet<long>();

            foreach (var listName in listsNames)
            {
                var ids = GetObjectList(listName);
                result.AddAll(ids);
            }

            return result;
        }

        /// <summary>
        /// Maps each ParentID to its element ids across all named link lists. A group with no link
        /// rows is absent, and callers skip it.
        /// </summary>
        private Dictionary<long, HashSet<long>> GetMembersGroupsLinks(IEnumerable<string> listsNames, string elementIdAttr)
        {
            var result = new Dictionary<long, HashSet<long>>();

            foreach (var listName in listsNames)
            {
                var elementsList = _vocabulariesList.GetVocabulary(listName, true);

                var rows = elementsList.Where().Members("ParentID", elementIdAttr);
                foreach (var row in rows)
                {
                    var parentId = row.GetLong("ParentID");
                    var elementId = row.GetLong(elementIdAttr);

                    if (result.ContainsKey(parentId))
                        result[parentId].Add(elementId);
                    else
                        result.Add(parentId, new HashSet<long> { elementId });
                }
            }

            return result;
        }

        /// <summary>
        /// Загружает набор записей для текущего сообщение
        /// </summary>
        private IObjectList LoadReceivers()
        {
            // An unknown message type triggers one reload and a retry, then an ArgumentException
            // that Process does not catch.
            var instructions = _vocabulariesList.GetVocabulary("INSTRUCTIONTYPES", true);
            var instruction = instructions[MailType];

            if (instruction == null)
            {
                instructions.LoadGeneric(GroupAttributes.Base);
                instruction = instructions[MailType];

                if (instruction == null)
                {
                    var error = string.Format("Тип сообщения с идентификатором {0} не найден.", MailType);
                    Log.Error(error);
                    throw new ArgumentException(error);
                }
            }

            var key = instruction.Cast<IObjectListSupplier>();

            var receivers = key["LISTRECEIVERS"];
            receivers.EnsureMode(GroupAttributes.Type);

            return receivers;
        }

        #endregion

        #region <-- Collect all receivers -->

        /// <summary>
        /// Ids of every kind share one set, so equal ids of different kinds collapse. Count may be
        /// below the sum of the lists, and Contains does not say which kind matched.
        /// </summary>
        private void CollectAllReceivers()
        {
            if (_allReceiversList.Count > 0)
                _allReceiversList.Clear();

            if (Users.Count > 0)
                _allReceiversList.AddAll(Users);

            if (UsersGroups.Count > 0)
                _allReceiversList.AddAll(UsersGroups);

            if (Roles.Count > 0)
                _allReceiversList.AddAll(Roles);

            if (Departments.Count > 0)
                _allReceiversList.AddAll(Departments);

            if (DepartmentsGroups.Count > 0)
                _allReceiversList.AddAll(DepartmentsGroups);

            if (Citizens.Count > 0)
                _allReceiversList.AddAll(Citizens);

            if (CitizensGroups.Count > 0)
                _allReceiversList.AddAll(CitizensGroups);

            if (Organizations.Count > 0)
                _allReceiversList.AddAll(Organizations);

            if (OrganizationsGroups.Count > 0)
                _allReceiversList.AddAll(OrganizationsGroups);
        }

        #endregion

        #region <-- IEnumerable<long>, ICollection<long> members -->

        IEnumerator<long> IEnumerable<long>.GetEnumerator()
        {
            return _allReceiversList.GetEnumerator();
        }

        public IEnumerator<AttributeValue> GetEnumerator()
        {
            return _allReceiversList.Select(x => new AttributeValue(x, null)).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public void CopyTo(long[] array, int arrayIndex)
        {
            throw new NotSupportedException();
        }

        public bool Remove(long item)
        {
            throw new NotSupportedException();
        }

        void ICollection.CopyTo(Array array, int index)
        {
            foreach (var item in _allReceiversList)
            {
                array.SetValue(item, index++);
            }
        }

        public int Count { get { return _allReceiversList.Count; } }
        object ICollection.SyncRoot { get { return this; } }
        bool ICollection.IsSynchronized { get { return false; } }
        public bool IsReadOnly { get { return false; } }

        public bool Contains(long id)
        {
            return _allReceiversList.Contains(id);
        }

        public bool Contains(Guid id)
        {
            return _allReceiversList.Contains(id.ConvertToLong());
        }

        public bool Contains(IBusinessObject receiver)
        {
            // A null receiver is logged and never counted as contained.
            if (receiver == null)
            {
                Log.Warn("Contains: переданный для проверки IBusinessObject равен null.");
                return false;
            }

            return _allReceiversList.Contains(receiver.Attributes.GetLong("ID"));
        }

        #endregion
    }
}
