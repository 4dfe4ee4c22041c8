/*
 * Names of the appSettings keys read by SettingsHelper; the list of accounts granted key access is
 * stored under the key GrantAccess.
 */
namespace TalbeVia.Setup.Certificates
{
    public class ConfigurationConstants
    {
        public const string ServerType = "ServerType";
        public const string SubjectName = "SubjectName";
        public const string StoreLocation = "StoreLocation";
        public const string Validity = "Validity";
        public const string PrivateKeyGrantAccessUserNames = "GrantAccess";
    }
}
