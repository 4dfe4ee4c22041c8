/*
 * Holds string keys that name per-session values such as system, user and physical user ids,
 * error, login name, OS user, host name and archive. Each key starts with "Session.".
 */
namespace TalbeVia.Server.DataLayer
{
    internal static class LD2Macros
    {
        public const string SessionSystemID = "Session.SystemID";
        public const string SessionPhysicalUserID = "Session.PhysicalUserID";
        public const string SessionUserID = "Session.UserID";
        public const string SessionError = "Session.Error";
        public const string SessionDBLoginName = "Session.DBLoginName";
        public const string SessionOSUser = "Session.OSUser";
        public const string SessionHostName = "Session.HostName";
        public const string SessionArchive = "Session.Archive";
    }
}
