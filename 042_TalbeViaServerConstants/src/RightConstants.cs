/*
 * Two classes of constants for access rights. RightConstants names the user entity, its
 * attributes, role and right lists, three numeric right ids and the action verbs.
 * RightFiltersSchema names the elements of a rights filter layout (rights, actions, objects,
 * constraints) and the session values a filter can refer to. Both are plain classes that only hold
 * constants.
 */
using System;

namespace TalbeVia.Server.Constants
{
    public class RightConstants
    {
        public const string User = "USER";
        /// <summary>
        /// Lower-case keys, unlike the upper-case entity names around them.
        /// </summary>
        public const string Right698 = "right698";
        public const string Right952 = "right952";
        /// <summary>
        /// ID holds DatabaseID, whereas ObjectID below holds plain ID; the two differ in text.
        /// </summary>
        public const string ID = "DatabaseID";
        public const string Login = "Login";
        public const string SID = "SID";
        public const string DepartmentID = "DepartmentID";
        public const string Level = "Level";
        public const string LicTypeID = "LicTypeID";
        public const string Enabled = "Enabled";
        public const string Roles = "USERROLES";
        public const string Rights = "MEMBERRIGHTS";

        public const string RightObject = "RIGHT";
        public const string Department = "DEPARTMENT";
        public const string RightList = "RIGHTLIST";

        public const string RoleID = "RoleID";
        public const string MemberID = "MemberID";
        public const string RightID = "RightID";

        public const string ObjectID = "ID";
        public const string FilterID = "FilterID";
        public const string ResponsibleID = "ResponsibleID";
        public const string ParentID = "ParentID";
        public const string VocabularyObjID = "VocabularyObjID";

        /// <summary>
        /// Numeric right ids are int here, while MiscConstants keeps its state numbers as decimal.
        /// </summary>
        public const int ArchiveDocumentRight = 531;
        public const int MoveDocumentRight = 509;
        public const int CreateDocumentShortcutRight = 1426;
        /// <summary>
        /// Action verbs are upper-case strings; CheckDoubleAction holds CHECKDOBLE as spelled.
        /// </summary>
        public const string CreateAction = "CREATE";
        public const string EditAction = "EDIT";
        public const string DeleteAction = "DELETE";
        public const string ViewNodeAction = "VIEWNODE";
        public const string ViewAction = "VIEW";
        public const string WriteOffAction = "WRITEOFF";
        public const string FixAction = "FIX";
        public const string CloseAction = "CLOSE";
        public const string CheckDoubleAction = "CHECKDOBLE";
        public const string MergeVersionsAction = "MERGEVERSIONS";
        public const string OpenAction = "OPEN";
        public const string UnfixAction = "UNFIX";
        public const string VersionListAction = "VERSIONLIST";
        public const string ViewWriteOffInfoAction = "VIEWWRITEOFFINFO";
        public const string ViewContactInfoAction = "VIEWCONTACTINFO";

    }

    public class RightFiltersSchema
    {

        public const string Rights = "RIGHTS";

        public const string ActionList = "ACTIONS";
        public const string Action = "ACTION";
        /// <summary>
        /// Actions and objects both carry their name in an attribute called name.
        /// </summary>
        public const string ActionName = "name";


        public const string ObjectList = "OBJECTS";
        public const string Object = "OBJECT";
        public const string ObjectName = "name";

        public const string Constraints = "CONSTRAINTS";

        /// <summary>
        /// A prefix ending in a dot, kept apart from the session value names that follow.
        /// </summary>
        public const string SessionParameterPrefix = "Session.";
        /// <summary>
        /// The logical id is named UserID and the physical id PhysicalUserID; the field names
        /// differ from these strings.
        /// </summary>
        public const string LogicalUserId = "UserID";
        public const string PhysicalUserId = "PhysicalUserID";
        public const string UserAccessLevel = "AccessLevel";
        /// <summary>
        /// Each of these three values has a String twin holding the same name with String appended.
        /// </summary>
        public const string UserIdWithRoles = "UserIdWithRoles";
        public const string UserIdWithRolesString = "UserIdWithRolesString";
        public const string DepartmentID = "DepartmentID";
        public const string DepartmentWithResponsible = "DepartmentWithResponsible";
        public const string DepartmentWithResponsibleString = "DepartmentWithResponsibleString";
        /// <summary>
        /// Same text as the body of MiscConstants.UserVersionsMacro.
        /// </summary>
        public const string UserIdWithVersion = "UserIdWithVersion";
        public const string UserIdWithVersionString = "UserIdWithVersionString";

        public const string RootUserId = "RootUserID";
        public const string UserAsReceiver = "UserAsReceiver";
    }
}
