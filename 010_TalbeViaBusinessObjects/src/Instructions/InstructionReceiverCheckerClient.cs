/*
 * Decides whether a user is a receiver of one instruction, given as a data row, by supplying the
 * base checker with data from the session's vocabularies: users and their versions and roles,
 * departments and their subtrees, and sending groups. IsUserReceiver first asks the shared cache
 * about the pair of instruction ID and user ID, runs the base check only when the cache has no
 * answer, and then stores the outcome. The protected overrides provide the data the base check
 * asks for. When a lookup finds nothing, they log a warning and return a fallback (the given ID,
 * -1, 0, an empty array, null or false) instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using TalbeVia.BusinessObjects.Base;
using TalbeVia.BusinessObjects.Interfaces;
using static TalbeVia.BusinessObjects.Interfaces.Linq;
using TalbeVia.Common.Client.Interfaces.BusinessObjectInterfaces.Queries;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.BusinessObjects.Interfaces.Queries;
using log4net;
using System.Reflection;

namespace TalbeVia.BusinessObjects.Instructions
{
    /// <summary>
    /// Класс для проверки поручения на то, что пользователь входит в какую-то группу, либо отдельный сотрудник, 
    /// либо входит в группу рассылки.
    /// </summary>
    public class InstructionReceiverCheckerClient : InstructionReceiverChecker
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Кэш по которому будет проверяться наличие получателя (пользователя) в поручении или нет.
        /// </summary>
        private IInstructionCache _cache;
        /// <summary> Контекст с помощью которого буду получаться данные о пользователях, департаментах, ролях и т.п.
        /// </summary>
        private ISessionContext _sessionContext;

        /// <summary>
        /// Row of the instruction being checked; its ID column keys the cache and its columns back
        /// GetInstructionAttribute.
        /// </summary>
        private DataRow _instructionData;

        public InstructionReceiverCheckerClient(ISessionContext sessionContext, DataRow instructionRow, IInstructionCache cache)
        {
            _sessionContext = sessionContext;
            _instructionData = instructionRow;
            _cache = cache;
        }

        #region InstructionReceiverChecker Members

        /// <summary>
        /// Метод, который проверяет, является ли пользователь получателем поручения или нет. 
        /// Данный метод как раз и проверяет то, что пользователь является получателем одним из способов.
        /// </summary>
        /// <param name="userId">ID пользователя, котоырй проверяется</param>
        /// <returns>Получатель или нет</returns>
        public override bool IsUserReceiver(long userId)
        {
            long instructionId = _instructionData.AsLong("ID");

            // A cached true or false ends the check at once; null means this pair has not been
            // checked yet.
            bool? r = _cache.IsUserReceiver(instructionId, userId);
            if (r.HasValue)
                return r.Value;

            // On a miss the full base check runs, and its result, false as well as true, is cached
            // so that later calls for the same pair skip it.
            bool result = base.IsUserReceiver(userId);
            _cache.SetReceiverCheck(instructionId, userId, result);
            return result;
        }

        protected override long GetActualUserId(long userId)
        {
            long actualUserId = Instruction.GetActualUserId(userId);
            // A negative result means no actual version was found, so the given ID is used as is:
            // if user 42 yields -1, 42 is returned.
            if (actualUserId < 0)
            {
                log.WarnFormat("GetActualUserId. Не найдена актуальная версия пользователя id={0}", userId);
                return userId;
            }

            return actualUserId;
        }

        protected override long[] GetUserVersionIds(long userId)
        {
            IRuntimeObjectList versionList = GetVersionList(userId);

            // With no user, no supplier or no VERSIONS list, the user counts as its own single
            // version, so the caller never gets an empty array here.
            if (versionList == null)
                return new long[] { userId };

            return versionList.SelectMember<long>("ID").ToArray();
        }

        protected override long GetUserDepartmentId(long userId)
        {
            IBusinessObject user = GetUser(userId);
            // -1 marks a missing user; GetDepartmentResponsible returns 0 for such an ID without a
            // lookup.
            return user == null ? -1 : user.Attributes.GetLong("DepartmentID");
        }

        protected override long[] GetUserRoleIds(long userId)
        {
            IBusinessObject user = GetUser(userId);
            // A missing user gives an empty array, but a user that is not an ObjectListSupplier,
            // or one with no ROLES list, gives null, so callers see two different results.
            if (user == null)
                return new long[0];

            ObjectListSupplier lst = user as ObjectListSupplier;
            if (lst == null)
            {
                log.Warn("GetUserRoleIds. Пользователь не Supplier?");
                return null;
            }

            // ROLES
            var rolesList = lst["ROLES"];
            if (rolesList == null)
            {
                log.Warn("GetUserRoleIds. Не удалось подгрузить список ролей пользователя.");
                return null;
            }
            // The list is switched to Working2 mode before its ID members are read.
            rolesList.EnsureMode(GroupAttributes.Working2);
            return rolesList.SelectMembers("ID").Select(x => x.GetLong("ID")).ToArray();
        }

        protected override bool RecursiveReceiverDepartmentEnabled
        {
            get
            {
                return Options.GetBool("RecursiveReceiverDepartment");
            }
        }

        protected override bool GetInstructionAttribute<T>(string attrName, out T value)
        {
            // A column that is absent from the row gives default(T) and false instead of an
            // exception.
            if (!_instructionData.Table.Columns.Contains(attrName))
            {
                value = default(T);
                return false;
            }

            value = _instructionData[attrName].ConvertTo<T>();
            return true;
        }

        protected override int GetObjectTypeId(long objectId)
        {
            // Vocabularies are probed in a fixed order: users, departments, roles, then sending
            // groups. An ID found in several of them gets the code of the first match, and 0 means
            // that none has it.
            if (_sessionContext.ObjectManager.Vocabularies["_ALLUSERS"].Where("ID", objectId).Members("ID").Any())
                return 6; // пользователь
            if (_sessionContext.ObjectManager.Vocabularies["DEPARTMENTS"].Where("ID", objectId).Members("ID").Any())
                return 8; // департамент
            if (_sessionContext.ObjectManager.Vocabularies["ROLES"].Where("ID", objectId).Members("ID").Any())
                return 7; // роль
            if (_sessionContext.ObjectManager.Vocabularies["SENDINGUSERSGROUPSCOMMON"].Where("ID", objectId).Members("ID").Any())
                return 40; // группа рассылки

            log.WarnFormat("Неизвестный тип для объекта: ID={0}", objectId);
            return 0;
        }

        protected override long[] GetSendingGroupActualMemberIds(long groupId)
        {
            var bo = _sessionContext.ObjectManager.Vocabularies["SENDINGUSERSGROUPSCOMMON"][groupId];
            // An unknown group logs a warning and yields no members, not null.
            if (bo == null)
            {
                log.WarnFormat("Группа рассылки сотрудников не найдена: ID={0}", groupId);
                return new long[0];
            }

            // The group object must expose a USERS list; that list is put into Working2 mode
            // before member IDs are read.
            IObjectListContainer c = bo.Cast<IObjectListContainer>();
            var lst = c["USERS"];
            lst.EnsureMode(GroupAttributes.Working2);
            return lst.SelectMember<long>("ID").ToArray();
        }

        protected override long[] GetDepartmentTree(long depatmentId)
        {
            HashSet<long> list = new HashSet<long>();
            // The start department is always in the result, even when DEPARTMENTS has no row for
            // it.
            list.Add(depatmentId);
            var data = _sessionContext.ObjectManager.Vocabularies["DEPARTMENTS"].SelectMembers(new[] { "ID", "ParentID" }, null, // criteria
                   ValueCompareOptions.ExcludeFuzzySearch); //options

            // Each pass scans the whole ID/ParentID table and adds every row whose parent is
            // already in the set, and passes repeat until one adds nothing. Example: rows 2→1 then
            // 3→2 with start 1: the first pass adds 2 and then 3, and the second pass adds nothing
            // and ends the loop.
            int iterations = 0;
            bool cont = true;
            while (cont)
            {
                // After 100 passes the set gathered so far is returned; a pass that adds something
                // adds at least one department, so only very deep trees or badly ordered data
                // reach the cap.
                if (++iterations > 100)
                {
                    // на всякий случай, чтобы бесконечного цикла не было.
                    log.Warn("GetDepartmentTree. Слишком много итераций.");
                    return list.ToArray();
                }

                cont = false;
                // проходим по всей таблице в поисках расширений списка.
                // если нашли - догоняем, и запускаем процесс еще раз.
                foreach (var row in data)
                {
                    long parent = row.GetLong("ParentID");
                    long my = row.GetLong("ID");
                    // Skipping children already in the set means cycles and repeated rows cannot
                    // set cont again, so the loop ends.
                    if (!list.Contains(my) && list.Contains(parent))
                    {
                        cont = true;
                        list.Add(my);
                    }
                }
            }

            return list.ToArray();
        }

        protected override long GetDepartmentResponsible(long departmentId)
        {
            // Non-positive IDs, such as the -1 that GetUserDepartmentId returns for a missing
            // user, return 0 without touching the vocabulary.
            if (departmentId <= 0)
            {
                log.WarnFormat("GetDepartmentResponsible. Идентификатор департамента некорректный: ID={0}", departmentId);
                return 0;
            }

            IBusinessObject department = _sessionContext.ObjectManager.Vocabularies["DEPARTMENTS"][departmentId];
            if (department == null)
            {
                log.WarnFormat("GetDepartmentResponsible. Департамент не найден: ID={0}", departmentId);
                return 0;
            }

            // The department is switched to Working2 mode before ResponsibleID is read.
            department.EnsureMode(GroupAttributes.Working2);
            return department.Attributes.GetLong("ResponsibleID");
        }

        #endregion

        /// <summary>
        /// Получает бизнес-обьект пользователя по userId.
        /// </summary>
        private IBusinessObject GetUser(long userId)
        {
            IObjectList users = _sessionContext.ObjectManager.Vocabularies["USERS"];
            // The filter binds userId to @1, and only the first matching user is used.
            IBusinessObject boUser = users.Select("ID = @1", userId).FirstOrDefault();

            if (boUser == null)
            {
                log.Warn("GetUser. Не найден пользователь.");
                return null;
            }

            return boUser;
        }

        /// <summary>
        /// Получает бизнес-обьект VERSIONS пользователя по userId.
        /// </summary>
        private IRuntimeObjectList GetVersionList(long userId)
        {
            // Does the same user lookup as GetUser, then follows the user to its VERSIONS list.
            // Any missing step logs a warning and returns null, which GetUserVersionIds turns into
            // the user alone.
            IObjectList users = _sessionContext.ObjectManager.Vocabularies["USERS"];
            IBusinessObject boUser = users.Select("ID = @1", userId).FirstOrDefault();

            if (boUser == null)
            {
                log.Warn("GetVersionList. Не найден пользователь.");
                return null;
            }

            ObjectListSupplier lst = boUser as ObjectListSupplier;
            if (lst == null)
            {
                log.Warn("GetVersionList. Не удалось получить список версий пользователей.");
                return null;
            }

            // VERSIONS
            IRuntimeObjectList versionList = lst["VERSIONS"];
            if (versionList == null)
            {
                log.Warn("GetVersionList. Не удалось подгрузить список версий пользователей.");
                return null;
            }
            // The versions list is switched to Working2 mode before it is returned, so callers
            // read IDs from it directly.
            versionList.EnsureMode(GroupAttributes.Working2);
            return versionList;
        }
    }
}
