#region Usings

using System;
using System.Collections.Generic;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.CommonTypes.Utils;
using System.Collections.ObjectModel;

#endregion

namespace TalbeVia.BusinessObjects
{
    /// <summary>
    /// Информация о получателе.
    /// </summary>
    public sealed class ReceiverInfo : IReceiverInfo
    {
        private static readonly ReadOnlyCollection<string> _citizenLists = Array.AsReadOnly(new[] { "CITIZENS" });
        private static readonly ReadOnlyCollection<string> _orgLists = Array.AsReadOnly(new[] { "ORGANIZATIONS" });
        private static readonly ReadOnlyCollection<string> _userLists = Array.AsReadOnly(new[] { "USERS" });
        private static readonly ReadOnlyCollection<string> _roleLists = Array.AsReadOnly(new[] { "ROLES" });
        private static readonly ReadOnlyCollection<string> _depLists = Array.AsReadOnly(new[] { "DEPARTMENTS" });

        private static readonly ReadOnlyCollection<string> _depGroupLists =
            Array.AsReadOnly(new[]
                {
                    "SENDINGDEPSGROUPS", 
                    "SENDINGDEPSGROUPSCOMMON"
                });

        private static readonly ReadOnlyCollection<string> _userGroupLists =
            Array.AsReadOnly(new[]
                {
                    "SENDINGUSERSGROUPS", 
                    "SENDINGUSERSGROUPSCOMMON"
                });

        private static readonly ReadOnlyCollection<string> _orgGroupLists =
            Array.AsReadOnly(new[]
                {
                    "SENDINGORGANIZATIONSGROUPS", 
                    "SENDINGORGANIZATIONSGROUPSCOMMON"
                });

        private static readonly ReadOnlyCollection<string> _partnerGroupLists =
            Array.AsReadOnly(new[]
                {
                    "SENDINGPARTNERGROUPS", 
                    "SENDINGPARTNERGROUPSCOMMON"
                });

        /// <summary>
        /// Ид
        /// </summary>
        public long ID { get; private set; }

        /// <summary>
        /// Имя
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// Полное имя
        /// </summary>
        public string FullName { get; private set; }

        /// <summary>
        /// Тип получателя
        /// </summary>
        public string ObjectType { get; private set; }

        /// <summary>
        /// Имена словарей, где он может быть найден.
        /// </summary>
        public IList<String> VocabularyListNames { get; private set; }

        /// <summary>
        /// Имена словарей по типу получателя.
        /// </summary>
        /// <param name="type">Тип получателя.</param>
        /// <returns>Имена словарей.</returns>
        public static IList<String> TypeToVocabularyListNames(String type)
        {
            switch (type)
            {
                case "Citizen":
                    return _citizenLists;
                case "Organization":
                    return _orgLists;
                case "User":
                    return _userLists;
                case "Role":
                    return _roleLists;
                case "Department":
                    return _depLists;
                case "GroupUser":
                case "PersonalGroupUser":
                    return _userGroupLists;
                case "SendingGroupDepartment":
                case "PrivateSendingGroupDepartment":
                    return _depGroupLists;
                case "SendingGroupOrgPartner":
                case "PrivateSendingGroupOrgPartner":
                case "OrganizationGroup":
                    return _orgGroupLists;
                case "SendingGroupPartner":
                case "PrivateSendingGroupPartner":
                    return _partnerGroupLists;
                default:
                    return new string[0];
            }
        }

        /// <summary>
        /// Конструктор.
        /// </summary>
        public ReceiverInfo(SubjectInfo key)
        {
            ID = CommonUtils.ConvertTo<long>(key.ID);
            Name = key.Name;
            FullName = key.FullName;
            ObjectType = key.Type;
            VocabularyListNames = TypeToVocabularyListNames(key.Type);
        }
    }
}
