/*
 * Holds string constants for macro tokens, each wrapped in percent signs, plus the bare percent
 * sign on its own.
 */
using System;

namespace TalbeVia.Server.DataLayer
{
    /// <summary>
    /// Every token except Split both begins and ends with %, so each one can be found as literal
    /// text inside a longer string.
    /// </summary>
    internal static class MacroResolverConstants
    {
        public const string AccessLevel = "%AccessLevel%";
        public const string DepartmentID = "%DepartmentID%";
        public const string ID = "%ID%";
        public const string Name = "%Name%";
        public const string OwnerID = "%OwnerID%";
        public const string SessionID = "%SessionID%";
        /// <summary>
        /// Unlike the others, this is only the delimiter. Splitting "%ID%" on it with String.Split
        /// gives an empty string, then "ID", then another empty string.
        /// </summary>
        public const string Split = "%";
        /// <summary>
        /// Written in upper case, unlike most tokens here, so a case-sensitive ordinal search for
        /// "%Type%" would not match it.
        /// </summary>
        public const string Type = "%TYPE%";
        public const string UserID = "%UserID%";
        public const string UserIdWithRoles = "%UserIdWithRoles%";
        /// <summary>
        /// Also upper case, so "%Year%" and "%YEAR%" differ under an ordinal comparison.
        /// </summary>
        public const string Year = "%YEAR%";
        public const string DepartmentWithResponsible = "%DepartmentWithResponsible%";
        public const string UserIdWithVersion = "%UserIdWithVersion%";
        public const string ViewerEntry = "%ViewerEntry%";
        public const string PhysicalUserID = "%PhysicalUserID%";
        public const string RootUserID = "%RootUserID%";
    }
}
