using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.Common.Client.Interfaces.BusinessObjectInterfaces;
using TalbeVia.CommonTypes;

namespace TalbeVia.BusinessObjects
{
    /// <summary>
    /// Получатели сообщения (поручения): пользователи, роли, группы, подразделения и
    /// организации в порядке добавления.
    /// </summary>
    public class ReceiverCollection : List<SubjectInfo>
    {
        public ReceiverCollection()
        {
        }

        /// <summary>
        /// Копия коллекции получателей.
        /// </summary>
        public ReceiverCollection(IEnumerable<SubjectInfo> receivers)
            : base(receivers)
        {
        }

        /// <summary>
        /// Первый получатель (ответственный исполнитель) или null, если получателей нет.
        /// </summary>
        public SubjectInfo FirstReceiver
        {
            get { return Count > 0 ? this[0] : null; }
        }

        /// <summary>
        /// Сведения о получателях в порядке списка.
        /// </summary>
        public IROList<IReceiverInfo> ReceiversInfo
        {
            get { return new ReceiverInfoList(this); }
        }

        /// <summary>
        /// Получатель с указанным идентификатором или null.
        /// </summary>
        public SubjectInfo GetReceiverById(Guid id)
        {
            return Find(receiver => receiver.ID == id);
        }

        /// <summary>
        /// Только получатели-пользователи.
        /// </summary>
        public ReceiverCollection GetUsersOnly()
        {
            return new ReceiverCollection(this.Where(receiver => receiver.Type == "User"));
        }

        /// <summary>
        /// Добавляет получателя, если его еще нет; получатель без типа дополняется сведениями из справочника MEMBERS.
        /// </summary>
        public void AddReceiverWithExpand(SubjectInfo receiver)
        {
            if (string.IsNullOrEmpty(receiver.Type))
            {
                var member = VocabulariesLists.Instance["MEMBERS"][(CompoundKey)receiver.ID];
                if (member != null)
                    receiver = GetMemberInfo(member);
            }
            if (!Contains(receiver))
                Add(receiver);
        }

        /// <summary>
        /// Сведения о получателе по объекту справочника: тип берется из типа объекта (ObjType).
        /// </summary>
        public static SubjectInfo GetMemberInfo(IBusinessObject receiver)
        {
            var objType = ObjectManager.Instance.ObjectTypes.FindByID(receiver.Attributes.GetLong("ObjType"));
            string objectName = objType != null ? objType.Name : receiver.ObjectType;
            return new SubjectInfo(receiver.Attributes.GetGuid("ID"), receiver.Attributes.GetString("Name"), receiver.Attributes.GetString("FullName"), objectName);
        }

        /// <summary>
        /// Пользователи группы рассылки; они же добавляются в <paramref name="processed"/>.
        /// </summary>
        public ReceiverCollection AddRecieversFromUserGroup(SubjectInfo group, ReceiverCollection processed)
        {
            return AddMembers(group, "User", "USERS", processed);
        }

        /// <summary>
        /// Подразделения группы рассылки; они же добавляются в <paramref name="processed"/>.
        /// </summary>
        public ReceiverCollection AddRecieversFromDepGroup(SubjectInfo group, ReceiverCollection processed)
        {
            return AddMembers(group, "Department", "DEPARTMENTS", processed);
        }

        /// <summary>
        /// Организации группы рассылки; они же добавляются в <paramref name="processed"/>.
        /// </summary>
        public ReceiverCollection AddRecieversFromOrgGroup(SubjectInfo group, ReceiverCollection processed)
        {
            return AddMembers(group, "Organization", "ORGANIZATIONS", processed);
        }

        /// <summary>
        /// Граждане группы рассылки; они же добавляются в <paramref name="processed"/>.
        /// </summary>
        public ReceiverCollection AddRecieversFromPartnerGroup(SubjectInfo group, ReceiverCollection processed)
        {
            return AddMembers(group, "Citizen", "CITIZENS", processed);
        }

        /// <summary>
        /// Добавляет в <paramref name="target"/> пользователей роли.
        /// </summary>
        public void AddUsersFromRole(SubjectInfo role, ReceiverCollection target)
        {
            AddMembers(role, "User", "USERS", target);
        }

        /// <summary>
        /// Участники группы или роли из ее папки участников (<paramref name="memberListName"/>) в справочниках ее типа.
        /// </summary>
        private static ReceiverCollection AddMembers(SubjectInfo group, string memberType, string memberListName, ReceiverCollection target)
        {
            var members = new ReceiverCollection();
            foreach (IRuntimeObjectList list in group.TypeVocabulariesLists)
            {
                var container = list[group.ID] as IObjectListContainer;
                if (container == null)
                    continue;
                var memberList = container[memberListName];
                if (memberList == null)
                    continue;
                foreach (var row in memberList.SelectMembers("ID,Name"))
                {
                    var name = row.GetString("Name");
                    var member = new SubjectInfo(row.GetGuid("ID"), name, name, memberType);
                    if (!members.Contains(member))
                        members.Add(member);
                    if (!target.Contains(member))
                        target.Add(member);
                }
            }
            return members;
        }

        /// <summary>
        /// Сведения о получателях коллекции, читаемые при перечислении.
        /// </summary>
        private sealed class ReceiverInfoList : IROList<IReceiverInfo>
        {
            private readonly ReceiverCollection _receivers;

            public ReceiverInfoList(ReceiverCollection receivers)
            {
                _receivers = receivers;
            }

            public IEnumerator<IReceiverInfo> GetEnumerator()
            {
                return _receivers.Select(receiver => receiver.AsReceiverInfo).GetEnumerator();
            }

            IEnumerator IEnumerable.GetEnumerator()
            {
                return GetEnumerator();
            }
        }
    }
}
