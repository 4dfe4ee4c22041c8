/*
 * Decides whether a document may be sent to a list of receivers, based on the document's AccessID
 * and its access list. Validate is the only entry point. Common-access documents pass at once.
 * Documents with a custom access level compare each receiver's own AccessID against the
 * document's. All other documents sort receivers into roles, user groups and single users, and
 * find the users missing from the access list. Depending on the AllowRecieversNotFromAccessList
 * option and the current user's rights, it then shows an error, asks a question or adds those
 * users. Expanded group members are remembered in _roleShingle, keyed to the receiver they came
 * from, so that error lists can show each member's source.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.CommonTypes.Utils;
using log4net;

namespace TalbeVia.BusinessObjects.Instructions
{
    public class DocumentAccessValidator
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Priority value that marks receiver types which cannot be processed under ordinary access
        /// settings; SubjectInfoComparer.Priority gives it to departments, organizations, citizens
        /// and their sending groups.
        /// </summary>
        private const int NotProcessingReciver = 1;

        /// <summary>
        /// Resource keys handed to the helper; the ones used with ShowError name error messages and
        /// the ones used with AskQuestion name yes/no questions.
        /// </summary>
        internal const string InstructionSendSecurityDisable = "errInstructionSendSecurityDisable";
        internal const string RecieversIncorrectOnCustomAccess = "errRecieversIncorrectOnCustomAccess";
        internal const string SendInstructionWithoutRights = "qstSendInstructionWithoutRights";
        internal const string RecieverHasLessAccess = "RecieverHasLessAccess";
        internal const string IncorrectRecieversList = "errIncorrectRecieversList";
        internal const string AddReciversToAccessList = "qstAddReciversToAccessList";

        /// <summary>
        /// Builds the default ValidatorHelper from the dialog and owner window; the internal
        /// constructor accepts any IValidatorHelper instead.
        /// </summary>
        public DocumentAccessValidator(Interfaces.IDocument document, ReceiverCollection receivers, ICustomDialog dialog, Interfaces.IWindowInfo owner)
            : this(document, receivers,
                new TalbeVia.BusinessObjects.InstructionValidators.ValidatorHelper(dialog, owner))
        {
        }

        private readonly Interfaces.IDocument _document;
        /// <summary>
        /// The document's AccessID, read once in the constructor and used by
        /// DocumentHasAditionalAccess and CheckRecieverRight.
        /// </summary>
        private readonly int _documentAccess;
        private readonly ReceiverCollection _receivers;
        private readonly IValidatorHelper _helper;
        /// <summary>
        /// Copy of the receivers sorted by ascending priority, so that priority-1 types come first.
        /// </summary>
        private readonly List<SubjectInfo> _orderedRecievers;

        /// <summary>
        /// Receiver types that are containers of users and are expanded through their USERS
        /// sublist.
        /// </summary>
        private readonly HashSet<string> _allowedUserRecievers = new HashSet<string>
            {
                "GroupUser",
                "PersonalGroupUser",
                "Role"
            };
        /// <summary>
        /// Receiver types that are containers of organizations and are expanded through their
        /// ORGANIZATIONS sublist.
        /// </summary>
        private readonly HashSet<string> _allowedOrganizationRecivers = new HashSet<string>
            {
                "SendingGroupOrgPartner",
                "PrivateSendingGroupOrgPartner"
            };

        #region Internal

        #region Constructors

        internal DocumentAccessValidator(Interfaces.IDocument document, ReceiverCollection receivers, IValidatorHelper helper)
        {
            _document = document;
            // AccessID is cached here. IsCommonAccess and IsConfidentialAccess read it again
            // through document.Attributes.
            _documentAccess = _document.Attr<int>("AccessID");
            _helper = helper;
            
            _receivers = receivers;
            // The sort works on a new list, so the order of the caller's ReceiverCollection is
            // left unchanged.
            _orderedRecievers = new List<SubjectInfo>(_receivers);
            _orderedRecievers.Sort(new SubjectInfoComparer());
        }

        #endregion

        #endregion

        #region Public

        // Validation
        public bool Validate()
        {
            // AccessID 1 needs no checks at all, so the method returns before any receiver is
            // expanded.
            if (IsCommonAccess(_document))
                return true;

            // Fills _usersSet and _roleShingle from all receivers before either branch runs. This
            // way _roleShingle already maps group and role members when errors are shown later.
            CreateUsersSet();

            // Any AccessID other than 1, 999 and 1000 takes the custom-access path. Documents with
            // 999 or 1000 take the access-list path.
            if (DocumentHasAditionalAccess())
            {
                return ValidateDocumtWithAdditionalAccess();
            }

            return ProcessRecievers();
        }

        #endregion

        #region Private

        // Validate documents with usual security settings
        private bool ProcessRecievers()
        {
            var roles = new List<SubjectInfo>();
            var userGroups = new List<SubjectInfo>();
            var users = new List<SubjectInfo>();

            foreach (var recipient in _orderedRecievers)
            {
                // The dictionary indexer throws if a receiver type is missing from the Priority
                // table.
                int receiversPrioprity = SubjectInfoComparer.Priority[recipient.Type];
                // Because the list is sorted by priority, any priority-1 receiver is met first.
                // The whole send is then rejected before any role or group is examined.
                if (receiversPrioprity == NotProcessingReciver)
                {
                    log.Debug("По данному списку получателей невозможно отправить сообщение");
                    _helper.ShowError(IncorrectRecieversList);
                    return false;
                }

                if (recipient.Type == "Role")
                {
                    roles.Add(recipient);
                }
                else if (recipient.Type == "GroupUser" || recipient.Type == "PersonalGroupUser")
                {
                    userGroups.Add(recipient);
                }
                else if (recipient.Type == "User")
                {
                    users.Add(recipient);
                }
                else
                {
                    //Реагировать не на что
                }
            }

            // Each check runs even after an earlier one fails, because &= evaluates its right side
            // every time. As a result, each category can show its own dialog. All three must
            // succeed for the result to be true.
            bool result = true;
            if (roles.Count > 0)
                result &= ProcessRoles(roles);

            if (userGroups.Count > 0)
                result &= ProcessUserGroups(userGroups);

            if (users.Count > 0)
                result &= ProcessUsers(users);

            return result;
        }

        // Validate Users
        private bool ProcessUsers(IEnumerable<SubjectInfo> recievers)
        {
            // ToDictionary throws if the same user ID appears twice among the direct user
            // receivers.
            var usersSet = recievers.ToDictionary(si => si.ID, si => si);
            var inaccessibleUsers = InaccessibleUsers(usersSet);

            if (inaccessibleUsers.Count == 0)
            {
                return true;
            }

            // Users missing from the access list are allowed only when the
            // AllowRecieversNotFromAccessList option is on. If it is off, the error lists exactly
            // those users.
            bool allowReceiver = CheckAllowRecieverParameter();
            if (!allowReceiver)
            {
                log.DebugFormat("Параметр AllowRecieveNotFromAccessList не выставлен. Пользователи не имеет доступа к документу");
                _helper.ShowError(inaccessibleUsers, _roleShingle);
                return false;
            }

            // A user without the right to change the access list may still send if they answer
            // yes. No one is added to the list in that case.
            bool hasRight = HasRightChangeAccessList();
            if (!hasRight)
            {
                return _helper.AskQuestion(SendInstructionWithoutRights);
            }

            // Declining to add the users still returns true, so the instruction is sent without
            // changing the access list.
            if (!_helper.AskQuestion(AddReciversToAccessList))
                return true;

            return ProcessPredefinedAccessType(inaccessibleUsers);
        }

        // Validate Group of users
        private bool ProcessUserGroups(IEnumerable<SubjectInfo> recievers)
        {
            // Groups are expanded into their member users. Members that appear in several groups
            // are kept once, and the last expansion wins.
            var usersSet = new Dictionary<Guid, SubjectInfo>();
            foreach (var recipient in recievers)
                OpenRecieverContainers(recipient, "User", usersSet);

            var inaccessibleUsers = InaccessibleUsers(usersSet);

            if (inaccessibleUsers.Count == 0)
                return true;

            var allowReciever = CheckAllowRecieverParameter();
            if (!allowReciever)
            {
                log.DebugFormat("Параметр AllowRecieveNotFromAccessList не выставлен. В группы рассылок входят пользователи, не имеющие доступа к документу");
                _helper.ShowError(IncorrectRecieversList);
                return false;
            }

            var hasRight = HasRightChangeAccessList();
            if (!hasRight)
            {
                return _helper.AskQuestion(SendInstructionWithoutRights);
            }

            // Unlike ProcessUsers, missing group members are added without asking first.
            return ProcessPredefinedAccessType(inaccessibleUsers);
        }

        // Validate Roles
        private bool ProcessRoles(List<SubjectInfo> recievers)
        {
            // Roles need the option even when every member already has access, because the option
            // is checked before the members are expanded.
            if (!CheckAllowRecieverParameter())
            {
                log.DebugFormat("Параметр AllowRecieveNotFromAccessList не выставлен. Для роли нельзя отправить сообщение");
                _helper.ShowError(IncorrectRecieversList);
                return false;
            }

            var usersSet = new Dictionary<Guid, SubjectInfo>();
            foreach (var recipient in recievers)
                OpenRecieverContainers(recipient, "User", usersSet);

            var inaccessibleUsers = InaccessibleUsers(usersSet);
            if (inaccessibleUsers.Count == 0)
            {
                return true;
            }

            log.DebugFormat("В роль входят пользователи, не имеющие доступа к документу");
            // Roles never add users to the access list. Any member without access makes the check
            // fail, and the error shows which role each member came from.
            _helper.ShowError(inaccessibleUsers, _roleShingle);

            return false;
        }

        // Add Users to access list
        private bool ProcessPredefinedAccessType(List<SubjectInfo> inaccessibleUsers)
        {
            // A document with AccessID 1000 can take new users only when the helper reports that
            // security is enabled.
            if (IsConfidentialAccess(_document) && !_helper.SecurityEnabled())
            {
                _helper.ShowError(InstructionSendSecurityDisable);
                return false;
            }

            try
            {
                IEnumerable<SubjectInfo> users;
                // On a confidential document, users who fail the helper's check stop the whole
                // addition, and nobody is added.
                if (!VerifyConfidentions(inaccessibleUsers, out users))
                {
                    return false;
                }
                AddUsersToAccessList(users.ToList());

                return true;
            }
            catch (Exception e)
            {
                // Any exception from checking or adding users is logged and turned into a false
                // result instead of being rethrown.
                log.Warn("Validate. Во время добавления пользователей в список доступа возникла ошибка.", e);
                return false;
            }
        }

        // Validate Documnet with aditional access options
        private bool ValidateDocumtWithAdditionalAccess()
        {
            var usersSet = new Dictionary<Guid, SubjectInfo>();
            var orgSet = new Dictionary<Guid, SubjectInfo>();

            // A receiver of an unsupported type makes the list invalid, which shows a single error
            // for the whole list.
            if (!FormRecieverList(usersSet, orgSet))
            {
                _helper.ShowError(RecieversIncorrectOnCustomAccess);
                return false;
            }

            List<SubjectInfo> inaccessibleUsers = CheckRecieverRight(usersSet);
            List<SubjectInfo> inaccessibleOrganazations = CheckRecieverRight(orgSet);

            // Both users and organizations must pass. The error lists all failing subjects
            // together under the RecieverHasLessAccess message.
            var result = (inaccessibleUsers.Count == 0) && (inaccessibleOrganazations.Count == 0);
            if (!result)
            {
                _helper.ShowError(inaccessibleUsers.Concat(inaccessibleOrganazations), _roleShingle, RecieverHasLessAccess);
            }
            
            return result;
        }

        /// <summary>
        /// Returns the subjects whose own AccessID, looked up by ID in their first vocabulary list,
        /// is lower than the document's. For example, with document AccessID 5, a row with AccessID
        /// 3 is flagged and a row with 7 is not. A subject is added once for each matching row.
        /// </summary>
        private List<SubjectInfo> CheckRecieverRight(Dictionary<Guid, SubjectInfo> usersSet)
        {
            var result = new List<SubjectInfo>();
            foreach (var user in usersSet)
            {
                var userId = user.Key;
                var userList = user.Value.TypeVocabulariesLists[0];
                var rows = userList.SelectMembers("AccessID", "ID=@1", userId);

                foreach (var row in rows)
                {
                    var accessId = row.GetLong("AccessID");
                    if (accessId < _documentAccess)
                    {
                        result.Add(user.Value);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Splits receivers into a user set and an organization set, expanding allowed containers.
        /// The return value is false if any receiver fits neither group. The loop still goes on, so
        /// both sets are filled either way.
        /// </summary>
        private bool FormRecieverList(Dictionary<Guid, SubjectInfo> usersSet, Dictionary<Guid, SubjectInfo> organizationsSet)
        {
            bool result = true;

            foreach (var recipient in _orderedRecievers)
            {
                if (recipient.Type == "User")
                {
                    usersSet[recipient.ID] = recipient;
                    continue;
                }

                if (recipient.Type == "Organization")
                {
                    organizationsSet[recipient.ID] = recipient;
                    continue;
                }

                if (_allowedUserRecievers.Contains(recipient.Type))
                {
                    OpenRecieverContainers(recipient, "User", usersSet);
                    continue;
                }

                if (_allowedOrganizationRecivers.Contains(recipient.Type))
                {
                    OpenRecieverContainers(recipient, "Organization", organizationsSet);
                    continue;
                }

                result = false;
            }

            return result;
        }

        // Проверить наличие у пользователя прав на изменение списка доступа
        private bool HasRightChangeAccessList()
        {
            var currentUser = ObjectManager.Instance.CurrentUser.UserID;
            var accList = GetUserAccessList(_document);
            // The current user may change the list only when they are in the document's access
            // list themselves and their entry has HasRightsAccess set.
            var owner = accList.FirstOrDefault(acc => acc.Id == currentUser);

            return (owner != null) && owner.HasRightsAccess;
        }

        /// <summary>
        /// Collects direct users and expanded user containers into _usersSet. Organization-type
        /// receivers are skipped here.
        /// </summary>
        private void CreateUsersSet()
        {
            foreach (var reciever in _receivers)
            {
                if (reciever.Type == "User")
                {
                    _usersSet[reciever.ID] = reciever;
                    continue;
                }
                
                if (_allowedUserRecievers.Contains(reciever.Type))
                {
                    OpenRecieverContainers(reciever, "User", _usersSet);
                }
            }
        }

        // Открывает папку USERS, если получатель - группа или роль
        private void OpenRecieverContainers(SubjectInfo reciever, string type, Dictionary<Guid, SubjectInfo> usersSet)
        {
            var lists = reciever.TypeVocabulariesLists;
            foreach (IRuntimeObjectList list in lists)
            {
                // A receiver's ID may be absent from some of its vocabulary lists, or may not
                // point to a container there. Such lists are skipped.
                var container = list[reciever.ID] as IObjectListContainer;
                if (container == null)
                    continue;

                var contType = GetContainerType(type);
                // A container with no USERS or ORGANIZATIONS sublist adds nothing.
                var usersList = container[contType];
                if (usersList == null)
                    continue;

                ParseReciever(usersList, reciever, type, usersSet);
            }
        }

        /// <summary>
        /// Maps a receiver kind to the name of its container sublist. Any kind other than User or
        /// Organization is logged and throws ArgumentOutOfRangeException.
        /// </summary>
        private string GetContainerType(string type)
        {
            switch (type)
            {
                case "User":
                    return "USERS";
                case "Organization":
                    return "ORGANIZATIONS";
                default:
                    log.WarnFormat("Передан некоррентный тип объекта получателя: {0}. Может быть или сотрудник, или юр. лицо", type);
                    throw new ArgumentOutOfRangeException(type); 
            }
        }

        private readonly Dictionary<Guid, SubjectInfo> _usersSet = new Dictionary<Guid, SubjectInfo>();
        /// <summary>
        /// Maps each expanded member to the container receiver, such as a role or group, it was
        /// taken from. It is passed to the helper so error lists can show where each member came
        /// from.
        /// </summary>
        private readonly Dictionary<SubjectInfo, SubjectInfo> _roleShingle = new Dictionary<SubjectInfo, SubjectInfo>();

        // Заполняет usersSet и _roleShingle
        private void ParseReciever(IObjectList usersList, SubjectInfo role, string type, Dictionary<Guid, SubjectInfo> usersSet)
        {
            string[] attrs = new[] { "ID", "Name" };
            var rows = usersList.SelectMembers(string.Join(",", attrs));

            foreach (var row in rows)
            {
                var id = row.GetGuid("ID");
                var name = row.GetString("Name");
                var displayName = name;
                // Each member row becomes a new subject, with its display name equal to its name
                // and with the requested kind as its type.
                var subject = new SubjectInfo(id, name, displayName, type);

                // If the same member ID comes up again, the later row replaces the earlier entry
                // in usersSet, while _roleShingle gets a new key for each subject object.
                usersSet[id] = subject;
                _roleShingle[subject] = role;
            }
        }

        // Добавить пользователей в список доступа
        private void AddUsersToAccessList(List<SubjectInfo> usersToAdd)
        {
            foreach (var user in usersToAdd)
            {
                // Only user subjects go into the access list. Other types in the list are ignored.
                if ("User" != user.Type)
                    continue;

                var userId = user.ID.ConvertToInt();

                // A user is skipped when they are already in the access list or already have the
                // "+" owner flag, so no duplicate entry is written.
                if (Document.AccessUserExist(GetUserAccessList(_document), userId) ||
                    AccessUser.GetOwnerFlag(_document.ID, userId) == "+")
                {
                    continue;
                }

                AccessUser.AddAccessUser(_document.ID, userId, "+");
            }

            ((IObjectListContainer)_document)["USERS"].LoadGeneric();
        }

        // Checks if users have rights to construct confidential, if needed
        // Return true if no confedential or no error
        private bool VerifyConfidentions(List<SubjectInfo> inaccessibleUsers, out IEnumerable<SubjectInfo> verifiedUsers)
        {
            if (!IsConfidentialAccess(_document))
            {
                verifiedUsers = inaccessibleUsers;
                return true;
            }

            // The helper returns the IDs that passed the confidential check. When its count
            // matches the input count, everyone is taken as verified.
            List<int> userIds = inaccessibleUsers.Select(user => user.ID.ConvertToInt()).ToList();
            var codedUsers = _helper.CheckUsersForConfidential(userIds); 
            if (codedUsers.Count == userIds.Count)
            {
                verifiedUsers = new List<SubjectInfo>(inaccessibleUsers);
                return true;
            }

            // Collects the users whose IDs the helper did not return. These are reported with a
            // localized message read from the MessagesGroup resource.
            var unCoderedUsers = new List<SubjectInfo>();
            foreach (var inaccessibleUser in inaccessibleUsers)
            {
                var id = inaccessibleUser.ID.ConvertToInt();
                if (!codedUsers.Contains(id))
                    unCoderedUsers.Add(inaccessibleUser);
            }

            const string noCerText = "errNoCodingCert";
            const string resourceFile = @"MessagesGroup";

            var message = TalbeVia.GuiBase.TalbeViaResourceManager.Instance.GetString(resourceFile, noCerText);
            _helper.ShowError(unCoderedUsers, _roleShingle, message);

            // On failure the out value is null. Callers must check the return value before using
            // it.
            verifiedUsers = null;
            return false;
        }

        // Returns a list of users, ID of whom are not included into to access list of the Document.
        private List<SubjectInfo> InaccessibleUsers(Dictionary<Guid, SubjectInfo> users)
        {
            // Receivers are keyed by their ID converted to long, so they can be matched against
            // access-list entries. Receivers whose IDs convert to the same number collapse into
            // one. For example, recipients 7 and 9 with access list {7} leave only 9.
            Dictionary<long, SubjectInfo> usersSet = new Dictionary<long, SubjectInfo>();

            foreach (var recipient in users.Values)
            {
                usersSet[recipient.ID.ConvertToLong()] = recipient;
            }

            foreach (var factUser in GetUserAccessList(_document))
            {
                usersSet.Remove(factUser.Id);
            }

            return usersSet.Values.ToList();
        }

        private IList<AccessUserObject> GetUserAccessList(Interfaces.IDocument document)
        {
            var usersList = document["USERS"];
            return AccessUserObject.GetAccessList(usersList, document.UID.ConvertToInt());
        }

        // Проверяет параметр AllowRecieversNotFromAccessList - разрешена ли отправка сообщений всем пользователям?
        private bool CheckAllowRecieverParameter()
        {
            // The option defaults to false when it is not set.
            return Options.GetBool("AllowRecieversNotFromAccessList", false);
        }

        // Данный документ конфиденциальный?
        private bool IsConfidentialAccess(Interfaces.IDocument document)
        {
            // AccessID 1000 is what this class treats as confidential.
            return document.Attributes.GetInt("AccessID") == 1000;
        }

        // Данный документ общедоступный?
        private bool IsCommonAccess(Interfaces.IDocument document)
        {
            return document.Attributes.GetInt("AccessID") == 1;
        }

        // Документ обладает нетривиальной настройкой доступа?
        private bool DocumentHasAditionalAccess()
        {
            // AccessID values 1, 1000 and 999 are handled through the access list. Every other
            // value counts as a custom access level.
            return _documentAccess != 1 && _documentAccess != 1000 && (_documentAccess != 999);
        }

        #endregion

        /// <summary>
        /// Orders receivers by type priority, from 1 (types that cannot be sent to under ordinary
        /// access) up to 4 (single users). Type names are matched case-insensitively.
        /// </summary>
        internal class SubjectInfoComparer : IComparer<SubjectInfo>
        {
            internal static readonly Dictionary<string, int> Priority = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase)
            {
                {"Department", 1},
                {"Organization", 1},
                {"Citizen", 1},
                {"SendingGroupDepartment", 1},
                {"PrivateSendingGroupDepartment", 1},
                {"SendingGroupOrgPartner", 1},
                {"PrivateSendingGroupOrgPartner", 1},
                {"SendingGroupPartner", 1},
                {"PrivateSendingGroupPartner", 1},
                {"Role", 2},
                {"GroupUser", 3},
                {"PersonalGroupUser", 3},
                {"User", 4}
            };

            public int Compare(SubjectInfo x, SubjectInfo y)
            {
                var p1 = Priority[x.Type];
                var p2 = Priority[y.Type];

                return p1.CompareTo(p2);
            }
        }
    }
}
