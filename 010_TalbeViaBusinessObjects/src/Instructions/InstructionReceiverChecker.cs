using System;
using System.Linq;

namespace TalbeVia.BusinessObjects.Instructions
{
    /// <summary>
    /// Проверка того, что пользователь является получателем поручения: адресат поручения (ReceiverID)
    /// может быть сотрудником, департаментом, ролью или группой рассылки. Откуда берутся сведения о
    /// пользователях, департаментах и ролях, решают наследники.
    /// </summary>
    public abstract class InstructionReceiverChecker
    {
        /// <summary>Типы объектов-адресатов, как их возвращает GetObjectTypeId.</summary>
        protected const int UserObjectType = 6;
        protected const int RoleObjectType = 7;
        protected const int DepartmentObjectType = 8;
        protected const int SendingGroupObjectType = 40;

        /// <summary>
        /// A user receives the instruction if it is addressed to one of the user's versions, to a
        /// role of the user, or to a mailing group the user is in. For a department the responsible
        /// user receives it; a department without a responsible one is received by its members
        /// (with RecursiveReceiverDepartmentEnabled also by members of its sub-departments).
        /// </summary>
        public virtual bool IsUserReceiver(long userId)
        {
            long receiverId;
            if (!GetInstructionAttribute("ReceiverID", out receiverId) || receiverId <= 0)
                return false;

            switch (GetObjectTypeId(receiverId))
            {
                case UserObjectType:
                    return GetUserVersionIds(userId).Contains(receiverId);

                case RoleObjectType:
                    long[] roles = GetUserRoleIds(userId);
                    return roles != null && roles.Contains(receiverId);

                case SendingGroupObjectType:
                    return GetSendingGroupActualMemberIds(receiverId).Contains(GetActualUserId(userId));

                case DepartmentObjectType:
                    long responsibleId = GetDepartmentResponsible(receiverId);
                    if (responsibleId != 0)
                        return GetUserVersionIds(userId).Contains(responsibleId);

                    long departmentId = GetUserDepartmentId(userId);
                    if (departmentId <= 0)
                        return false;
                    if (departmentId == receiverId)
                        return true;
                    return RecursiveReceiverDepartmentEnabled && GetDepartmentTree(receiverId).Contains(departmentId);

                default:
                    return false;
            }
        }

        /// <summary>Актуальная версия пользователя.</summary>
        protected abstract long GetActualUserId(long userId);

        /// <summary>Идентификаторы всех версий пользователя.</summary>
        protected abstract long[] GetUserVersionIds(long userId);

        /// <summary>Департамент пользователя, -1 - пользователь не найден.</summary>
        protected abstract long GetUserDepartmentId(long userId);

        /// <summary>Роли пользователя; null - роли получить не удалось.</summary>
        protected abstract long[] GetUserRoleIds(long userId);

        /// <summary>Учитывать ли вложенные департаменты адресата.</summary>
        protected abstract bool RecursiveReceiverDepartmentEnabled { get; }

        /// <summary>Значение атрибута поручения; false - атрибута нет.</summary>
        protected abstract bool GetInstructionAttribute<T>(string attrName, out T value);

        /// <summary>Тип объекта-адресата (6, 7, 8, 40), 0 - неизвестен.</summary>
        protected abstract int GetObjectTypeId(long objectId);

        /// <summary>Актуальные сотрудники группы рассылки.</summary>
        protected abstract long[] GetSendingGroupActualMemberIds(long groupId);

        /// <summary>Департамент и все вложенные в него.</summary>
        protected abstract long[] GetDepartmentTree(long depatmentId);

        /// <summary>Ответственный департамента, 0 - нет.</summary>
        protected abstract long GetDepartmentResponsible(long departmentId);
    }
}
