namespace TalbeVia.Web.BusinessLogic
{
    /// <summary>
    /// Names of configuration settings, not their values. Renaming a constant's string breaks
    /// lookups of settings already deployed under the old name, so change a string only together
    /// with the configuration files.
    /// </summary>
    public static class WebConfiguration
    {
        /// <summary>
        /// User name to use for connection to server.
        /// </summary>
        public const string UserName = "ServerUserName";

        /// <summary>
        /// User password to use for connection to server.
        /// </summary>
        public const string UserPassword = "ServerPassword";

        /// <summary>
        /// Key, under which SSO security token is stored in HTTP session.
        /// </summary>
        public const string SSOKeySettingName = "SSOKey";

        /// <summary>
        /// Key, specifying whether to use single user account or pass through authentication.
        /// </summary>
        public const string SingleUserAccount = "SingleUserAccount";

        /// <summary>
        /// Key, containing url of LDService.
        /// </summary>
        public const string LDServiceKeyName = "LDService";

        /// <summary>
        /// Key, containing url of BMService(3.01).
        /// </summary>
        public const string BMService301KeyName = "BMService301";

        /// <summary>
        /// Time for first check for uploads that need to be cleaned up - used to catch all existing uploads that are ready to be cleaned.
        /// </summary>
        public const string UploadCacheFirstCheckTime = "UploadCacheFirstCheckTime";

        /// <summary>
        /// Time for checking for uploads that need to be cleaned up.
        /// </summary>
        public const string UploadCacheCheckTime = "UploadCacheCheckTime";

        /// <summary>
        /// Time at which not-completed upload should be removed from cache.
        /// </summary>
        public const string KeepUploadingFileTime = "KeepUploadingFileTime";

        /// <summary>
        /// The four timeout keys below carry no summary; only their names tell them apart, so keep
        /// each string matched to the setting name used in configuration, since they differ by a
        /// single word.
        /// </summary>
        public const string DefaultSlidingTimeout = "DefaultSlidingTimeout";

        public const string DefaultAbsoluteTimeout = "DefaultAbsoluteTimeout";

        public const string ShortSlidingTimeout = "ShortSlidingTimeout";

        public const string ShortAbsoluteTimeout = "ShortAbsoluteTimeout";
    }
}
