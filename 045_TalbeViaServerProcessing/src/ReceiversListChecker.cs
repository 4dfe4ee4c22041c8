/*
 * Decides which receivers may not get a message of one type, using allowed and denied lists
 * fetched from IReceiversListDataProvider. Check loads both lists, resolves each target id to a
 * receiver type, and sends users, roles, departments, organizations and citizens to per-kind
 * checks that append to one result. Each check climbs the same ladder: the kind must be among the
 * permitted type names, then any denial rejects (a direct listing or a denied group or role).
 * After that, an empty allowed list accepts; otherwise the receiver must be listed or belong to an
 * allowed group. Users can also be settled by their department.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TalbeVia.CommonConstants;
using log4net;

namespace TalbeVia.Server.Processing
{
    /// <summary>
    /// Выполняет проверку списков получателей
    /// </summary>
    public class ReceiversListChecker
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private IReceiversListDataProvider _dataProvider = null;
        private List<Int64> _targetReceivers = null;
        /// <summary>
        /// Permitted receiver type names. CheckPossibleType uppercases its argument before
        /// matching, so these must be stored in uppercase to match.
        /// </summary>
        private String[] _possibleReceiversTypes = null;
        private long _mailTypeId;
        private InstructionConstants.MailSendingTypeValues _sendType;
        /// <summary>
        /// Both lists map a receiver id to its receiver type code. Membership checks use the id
        /// alone, while GetGroups filters by the code. Both stay null until LoadReceiversList runs
        /// inside Check.
        /// </summary>
        private Dictionary<long, long> _allowedReceivers = null;
        private Dictionary<long, long> _deniedReceivers = null;
        /// <summary>
        /// Конструктор класса
        /// </summary>
        /// <param name="receivers">Список получателей</param>
        /// <param name="mailTypeId">Тип сообщения</param>
        /// <param name="possibleReceiversTypes">Разрешенные типы доставки</param>
        /// <param name="dataProvider">DataProvider</param>
        public ReceiversListChecker(List<Int64> receivers, long mailTypeId, String[] possibleReceiversTypes, IReceiversListDataProvider dataProvider)
        {
            // Only stores references; nothing is validated or fetched until Check runs.
            _targetReceivers = receivers;
            _mailTypeId = mailTypeId;
            _possibleReceiversTypes = possibleReceiversTypes;
            _dataProvider = dataProvider;
        }

        /// <summary>
        /// Проверяет список получателей.
        /// Возвращает словарь с недопустимыми получателями.
        /// Ключ - id нарушителя, значение - тип нарушителя.
        /// Если возвращается пустой словарь - проверка пройдена, ошибок нет.
        /// </summary>
        /// <returns></returns>
        public Dictionary<Int64, String> Check()
        {
            // Maps each rejected id to its receiver type name. If the same id is rejected twice
            // (because it appears twice in the target list), Add throws ArgumentException.
            Dictionary<Int64, String> invalidReceivers = new Dictionary<Int64, String>();
            // Every target id must have an entry here, because the loop below reads it with the
            // indexer, which throws KeyNotFoundException on a miss.
            Dictionary<long, long> receiversTypes = _dataProvider.GetReceiversTypes(_targetReceivers);
            // The lists are reloaded on every Check call, and all the Check helpers rely on them
            // being non-null.
            LoadReceiversList();

            #region Начало проверки рабочих списков
            // With no allowed and no denied entries, everything passes before the permitted-types
            // check is even reached.
            if (IsReceiversListEmpty())
                return invalidReceivers;

            // With no permitted types, every resolved receiver is rejected and named by its type.
            if (_possibleReceiversTypes == null || !_possibleReceiversTypes.Any())
            {
                Log.ErrorFormat("Отсутствуют типы получателей для типа сообщения {0} и типа отправки сообщения {1}", _mailTypeId, _sendType);
                foreach (var receiver in receiversTypes)
                {
                    invalidReceivers.Add(receiver.Key, _dataProvider.GetReceiverTypeName(receiver.Value));
                }
                return invalidReceivers;
            }
            #endregion

            foreach (var id in _targetReceivers)
            {
                // The stored code is cast to ReceiverType. Kinds other than the five handled
                // cases, such as group codes, fall through the switch unchecked and are never
                // reported.
                ReceiverType receiverType = (ReceiverType)receiversTypes[id];
                switch (receiverType)
                {
                    case ReceiverType.User:
                        CheckUser(id, invalidReceivers);
                        break;
                    case ReceiverType.Role:
                        CheckRole(id, invalidReceivers);
                        break;
                    case ReceiverType.Department:
                        CheckElement(id, (long)receiverType, ReceiverGroupType.SendingDepartmentsGroups, invalidReceivers);
                        break;
                    case ReceiverType.Organization:
                        CheckElement(id, (long)receiverType, ReceiverGroupType.SendingOrganizationsGroups, invalidReceivers);
                        break;
                    case ReceiverType.Citizen:
                        CheckElement(id, (long)receiverType, ReceiverGroupType.SendingCitizensGroups, invalidReceivers);
                        break;
                }
            }

            return invalidReceivers;
        }

        /// <summary>
        /// Проверяет одного пользователя и 
        /// добавляет его в список invalidReceivers в случае не прохождения проверки
        /// </summary>
        /// <param name="id">id проверяемого пользователя</param>
        /// <param name="invalidReceivers"></param>
        private void CheckUser(long id, Dictionary<long, String> invalidReceivers)
        {
            // Either USER or GROUPUSER in the permitted types is enough for a user to pass this
            // first step.
            if (!CheckPossibleType("USER") && !CheckPossibleType("GROUPUSER"))
            {
                Log.ErrorFormat("Тип [USER] и [GROUPUSER] не может получать сообщение типа {0} и типа отправки {1} ", _mailTypeId, _sendType);
                invalidReceivers.Add(id, _dataProvider.GetReceiverTypeName((long)ReceiverType.User));
                return;
            }
            if (_deniedReceivers.ContainsKey(id))  //нельзя отправлять
            {
                Log.ErrorFormat("Сотрудник {0} запрещен: состоит в запрещенном списке получателей для типа сообщения {1}", id, _mailTypeId);
                invalidReceivers.Add(id, _dataProvider.GetReceiverTypeName((long)ReceiverType.User));
                return;
            }
            // Denial checks run before any allowance, so a denial always wins. A non-empty result
            // from the provider is treated as membership.
            var deniedRoles = GetDeniedGroups(ReceiverGroupType.Roles);
            var receiverRoles = _dataProvider.GetRoles(deniedRoles, id);
            if (receiverRoles.Any())
            {
                Log.ErrorFormat("Сотрудник [{0}] запрещен: состоит в запрещенной роли [{1}] для типа сообщения [{2}]", id, receiverRoles.ToArray().GetArrayText(), _mailTypeId);
                invalidReceivers.Add(id, _dataProvider.GetReceiverTypeName((long)ReceiverType.User));
                return;
            }
            var deniedGroups = GetDeniedGroups(ReceiverGroupType.SendingUsersGroups);
            var groups = _dataProvider.GetGroups(deniedGroups, id);
            if (groups.Any())
            {
                Log.ErrorFormat("Сотрудник [{0}] запрещен: состоит в запрещенных группах рассылки [{1}] для типа сообщения [{2}]", id, groups.ToArray().GetArrayText(), _mailTypeId);
                invalidReceivers.Add(id, _dataProvider.GetReceiverTypeName((long)ReceiverType.User));
                return;
            }
            // A user without a department skips this step. Example: with allowed = {7:
            // Department}, user 42 in department 7 makes CheckUserDepartment(7) return
            // ExplicitlyAllowed, so the user passes without being listed; if 7 were in a denied
            // department group, the user would be rejected.
            var userDepartment = _dataProvider.GetDepartment(id);
            if (userDepartment != null)
            {
                var departmentState = CheckUserDepartment(userDepartment.Value);
                if (departmentState == DepartmentState.ExplicitlyDenied)
                {
                    Log.ErrorFormat("Сотрудник [{0}] запрещен: состоит в запрещенном подразделении [{1}] для типа сообщения [{2}]", id, userDepartment.Value, _mailTypeId);
                    invalidReceivers.Add(id, _dataProvider.GetReceiverTypeName((long)ReceiverType.User));
                    return;
                }
                // Undefined falls through to the user's own allowed checks.
                if (departmentState == DepartmentState.ExplicitlyAllowed)
                    return;
            }
            // An empty allowed list means only denials restrict sending, so a user who got this
            // far passes.
            if (!_allowedReceivers.Any())
                return;
            if (_allowedReceivers.ContainsKey(id))
                return;
            // Allowed roles and user groups are consulted only when the user is not listed
            // directly; membership in either is enough.
            var allowedRoles = GetAllowedGroups(ReceiverGroupType.Roles);
            receiverRoles = _dataProvider.GetRoles(allowedRoles, id);
            if (receiverRoles.Any())
                return;
            var allowedGroups = GetAllowedGroups(ReceiverGroupType.SendingUsersGroups);
            groups = _dataProvider.GetGroups(allowedGroups, id);
            if (groups.Any())
                return;
            Log.ErrorFormat("Сотрудник {0} запрещен: не состоит в списках при наличии разрешенного списка для типа сообщения {1}", id, _mailTypeId);
            invalidReceivers.Add(id, _dataProvider.GetReceiverTypeName((long)ReceiverType.User));
        }
        /// <summary>
        /// Проверяет одну роль и 
        /// добавляет её в список invalidReceivers в случае не прохождения проверки
        /// </summary>
        /// <param name="id">id проверяемой роли</param>
        /// <param name="invalidReceivers"></param>
        private void CheckRole(long id, Dictionary<long, String> invalidReceivers)
        {
            // Roles have no group membership, so only the type permission and the direct denied
            // and allowed listings apply.
            if (!CheckPossibleType("ROLE"))
            {
                Log.ErrorFormat("Тип [ROLE] не может получать сообщение типа {0} и типа отправки {1} ", _mailTypeId, _sendType);
                invalidReceivers.Add(id, _dataProvider.GetReceiverTypeName((long)ReceiverType.Role));
                return;
            }
            if (_deniedReceivers.ContainsKey(id))  //нельзя отправлять
            {
                Log.ErrorFormat("Роль {0} запрещена: состоит в запрещенном списке получателей для типа сообщения {1}", id, _mailTypeId);
                invalidReceivers.Add(id, _dataProvider.GetReceiverTypeName((long)ReceiverType.Role));
                return;
            }
            if (!_allowedReceivers.Any())
                return;
            if (_allowedReceivers.ContainsKey(id))               //можно отправлять
                return;
            Log.ErrorFormat("Роль {0} запрещена: не состоит в списках при наличии разрешенного списка для типа сообщения {1}", id, _mailTypeId);
            invalidReceivers.Add(id, _dataProvider.GetReceiverTypeName((long)ReceiverType.Role));
        }
        /// <summary>
        /// Проверяет одного получателя и 
        /// добавляет его в список ошибок в случае не прохождения проверки
        /// </summary>
        /// <param name="id">id проверяемого получателя</param>
        /// <param name="receiverType">Тип проверяемого получателя</param>
        /// <param name="groupsType">Тип групп рассылки получателя</param>
        /// <param name="invalidReceivers">Список ошибок</param>
        private void CheckElement(long id, long receiverType, ReceiverGroupType groupsType, Dictionary<long, String> invalidReceivers)
        {
            // Maps the group kind to both a group type name and an element type name, e.g.
            // SendingDepartmentsGroups gives SendingGroupDepartment and Department. Permission for
            // either one lets the element continue.
            var groupTypeName = GetGroupTypeName(groupsType);
            var groupElementTypeName = GetGroupElementTypeName(groupsType);
            if (!CheckPossibleType(groupTypeName) && !CheckPossibleType(groupElementTypeName))
            {
                Log.ErrorFormat("Тип [{0}] и [{1}] не может получать сообщение типа {2} и типа отправки {3}.", groupTypeName, groupElementTypeName, _mailTypeId, _sendType);
                invalidReceivers.Add(id, _dataProvider.GetReceiverTypeName(receiverType));
                return;
            }
            if (_deniedReceivers.ContainsKey(id))  //нельзя отправлять
            {
                Log.ErrorFormat("Получатель {0} запрещен: состоит в запрещенном списке получателей для типа сообщения {1}", id, _mailTypeId);
                invalidReceivers.Add(id, _dataProvider.GetReceiverTypeName(receiverType));
                return;
            }
            // Only groups of the matching kind go to the provider, e.g. for a citizen only denied
            // entries coded SendingGroupPartner.
            var deniedGroups = GetDeniedGroups(groupsType);
            var groups = _dataProvider.GetGroups(deniedGroups, id);
            if (groups.Any())
            {
                Log.ErrorFormat("Получатель [{0}] запрещен: состоит в запрещенной группе рассылки [{1}] для типа сообщения [{2}]", id, groups.ToArray().GetArrayText(), _mailTypeId);
                invalidReceivers.Add(id, _dataProvider.GetReceiverTypeName(receiverType));
                return;
            }

            // From here the element is not denied. With an empty allowed list it passes; otherwise
            // it must be listed or be in an allowed group of its kind.
            if (!_allowedReceivers.Any())
                return;
            if (_allowedReceivers.ContainsKey(id))                // можно отправлять
                return;

            var allowedGroups = GetAllowedGroups(groupsType);
            groups = _dataProvider.GetGroups(allowedGroups, id);
            if (groups.Any())
                return;
            Log.ErrorFormat("Получатель {0} запрещен: не состоит в списках при наличии разрешенного списка для типа сообщения {1}", id, _mailTypeId);
            invalidReceivers.Add(id, _dataProvider.GetReceiverTypeName(receiverType));
        }
        /// <summary>
        /// Both lists are fetched by message type only.
        /// </summary>
        private void LoadReceiversList()
        {
            _allowedReceivers = _dataProvider.GetAllowedReceivers(_mailTypeId);
            _deniedReceivers = _dataProvider.GetDeniedReceivers(_mailTypeId);
        }
        /// <summary>
        /// Определяет, пустые ли списки получателей
        /// </summary>
        /// <returns>true - списки пусты, false - списки не пусты</returns>
        private bool IsReceiversListEmpty()
        {
            // True only when both lists are empty; a list holding only denials still leads to the
            // full checks.
            return (!_allowedReceivers.Any()) && (!_deniedReceivers.Any());
        }
        /// <summary>
        /// Returns ExplicitlyDenied if the department is listed as denied or is in a denied
        /// department group. Returns ExplicitlyAllowed if the allowed list is empty, lists the
        /// department, or holds one of its groups. Otherwise returns Undefined, which CheckUser
        /// treats as no decision.
        /// </summary>
        private DepartmentState CheckUserDepartment(long departmentId)
        {
            if (_deniedReceivers.ContainsKey(departmentId))  //нельзя отправлять
            {
                Log.DebugFormat("Подразделение {0} запрещено, так как находится в зпрещенном списке.", departmentId);
                return DepartmentState.ExplicitlyDenied;
            }
            var deniedGroups = GetDeniedGroups(ReceiverGroupType.SendingDepartmentsGroups);
            var departmentGroups = _dataProvider.GetGroups(deniedGroups, departmentId);

            if (departmentGroups.Any())
            {
                Log.DebugFormat("Подразделение {0} запрещено, так как состоит в запрещенных группах {1}.", departmentId, departmentGroups.ToArray().GetArrayText());
                return DepartmentState.ExplicitlyDenied;
            }
            if (!_allowedReceivers.Any())
                return DepartmentState.ExplicitlyAllowed;
            if (_allowedReceivers.ContainsKey(departmentId))
                return DepartmentState.ExplicitlyAllowed;
            var allowedGroups = GetAllowedGroups(ReceiverGroupType.SendingDepartmentsGroups);
            departmentGroups = _dataProvider.GetGroups(allowedGroups, departmentId);
            if (departmentGroups.Any())
                return DepartmentState.ExplicitlyAllowed;
            // This is logged as an error but reported only as Undefined, so the user may still
            // pass through their own allowed entries.
            Log.ErrorFormat("Подразделние {0} запрещено: не состоит в списках при наличии разрешенного списка для типа сообщения {1}", departmentId, _mailTypeId);
            return DepartmentState.Undefined;
        }
        private List<long> GetDeniedGroups(ReceiverGroupType groupType)
        {
            return GetGroups(groupType, true);
        }
        private List<long> GetAllowedGroups(ReceiverGroupType groupType)
        {
            return GetGroups(groupType, false);
        }
        /// <summary>
        /// The names returned here are compared by CheckPossibleType after uppercasing, e.g.
        /// "SendingGroupOrgPartner" is matched as "SENDINGGROUPORGPARTNER".
        /// </summary>
        private string GetGroupTypeName(ReceiverGroupType groupType)
        {
            switch (groupType)
            {
                case ReceiverGroupType.SendingUsersGroups: return "GroupUser";
                case ReceiverGroupType.SendingDepartmentsGroups: return "SendingGroupDepartment";
                case ReceiverGroupType.SendingOrganizationsGroups: return "SendingGroupOrgPartner";
                case ReceiverGroupType.SendingCitizensGroups: return "SendingGroupPartner";
                default:
                    Log.ErrorFormat("Неверный тип группы: {0}.", Enum.GetName(typeof(ReceiverGroupType), groupType));
                    return String.Empty;
            }
        }
        /// <summary>
        /// Element names pair with GetGroupTypeName for the same group kind. The Roles kind has a
        /// case in neither method and is logged as invalid.
        /// </summary>
        private string GetGroupElementTypeName(ReceiverGroupType groupType)
        {
            switch (groupType)
            {
                case ReceiverGroupType.SendingUsersGroups: return "User";
                case ReceiverGroupType.SendingDepartmentsGroups: return "Department";
                case ReceiverGroupType.SendingOrganizationsGroups: return "Organization";
                case ReceiverGroupType.SendingCitizensGroups: return "Citizen";
                default:
                    Log.ErrorFormat("Неверный тип группы: {0}.", Enum.GetName(typeof(ReceiverGroupType), groupType));
                    return String.Empty;
            }
        }
        /// <summary>
        /// Возвращает список групп из списка получателей определенного типа эти групп
        /// </summary>
        /// <param name="groupType">Тип групп получателей</param>
        /// <param name="isDenied">На основе запрещенного списка или разрешенного</param>
        /// <returns></returns>
        private List<long> GetGroups(ReceiverGroupType groupType, bool isDenied)
        {
            List<long> result = new List<long>();
            Dictionary<long,long> receiversList = isDenied ? _deniedReceivers : _allowedReceivers;
            switch (groupType)
            {
                case ReceiverGroupType.Roles:
                    foreach (KeyValuePair<long, long> receiver in receiversList)
                    {
                        if (receiver.Value == (long)ReceiverType.Role)
                            result.Add(receiver.Key);
                    }
                    break;
                case ReceiverGroupType.SendingUsersGroups:
                    foreach (KeyValuePair<long, long> receiver in receiversList)
                    {
                        if (receiver.Value == (long)ReceiverType.GroupUser)
                            result.Add(receiver.Key);
                    }
                    break;
                case ReceiverGroupType.SendingDepartmentsGroups:
                    foreach (KeyValuePair<long, long> receiver in receiversList)
                    {
                        if (receiver.Value == (long)ReceiverType.SendingGroupDepartment)
                            result.Add(receiver.Key);
                    }
                    break;
                case ReceiverGroupType.SendingCitizensGroups:
                    foreach (KeyValuePair<long, long> receiver in receiversList)
                    {
                        if (receiver.Value == (long)ReceiverType.SendingGroupPartner)
                            result.Add(receiver.Key);
                    }
                    break;
                case ReceiverGroupType.SendingOrganizationsGroups:
                    foreach (KeyValuePair<long, long> receiver in receiversList)
                    {
                        if (receiver.Value == (long)ReceiverType.SendingGroupOrgPartner)
                            result.Add(receiver.Key);
                    }
                    break;
                default:
                    Log.ErrorFormat("Сущность групп рассылки для [{0}] не найдена в репозитории.", Enum.GetName(typeof(ReceiverGroupType), groupType));
                    break;
            }
            return result;
        }
        private bool CheckPossibleType(string type)
        {
            // Null or empty permitted types reject every kind, though Check already returns before
            // the per-kind checks in that case.
            if (_possibleReceiversTypes == null || !_possibleReceiversTypes.Any())
                return false;

            // Only the argument is uppercased; matching against the stored strings is exact and
            // case-sensitive.
            return _possibleReceiversTypes.Contains(type.ToUpper());
        }

        /// <summary>
        /// Outcome of CheckUserDepartment; only ExplicitlyDenied and ExplicitlyAllowed end
        /// CheckUser early.
        /// </summary>
        private enum DepartmentState
        {
            ExplicitlyAllowed = 0,
            ExplicitlyDenied = 1,
            Undefined = 2
        }
    }

}
