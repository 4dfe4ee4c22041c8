/*
 * Serves security settings from the application's AppSettings through AppSettingsHelper. Each
 * getter reads the setting again on every call and falls back to the defaults declared here when a
 * key is missing. Every setter except CurrentUserInfo's throws NotSupportedException, so these
 * values can only be changed in configuration.
 */
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.Security.Client.Interfaces;
using System;

namespace TalbeVia.Security.Client
{
    /// <summary>
    /// Провайдер конфигурации, который работает с файлом app.config.
    /// </summary>
    public sealed class ConfigurationProvider : ISecurityConfigurationProvider
    {
        const string SecuritySystemDirectoryParameter = "SecuritySystemDirectory";
        const string SecurityEnabledParameter = "SecurityEnabled";
        /// <summary>
        /// Security stays off unless the SecurityEnabled setting turns it on.
        /// </summary>
        const bool DefaultSecurityEnabled = false;

        const string ContainerParameter = "SecurityContainer";
        const string DefaultContainer = "";

        const string PrefixParameter = "SecurityPrefix";
        const string DefaultPrefix = "";

        const string PasswordParameter = "SecurityPassword";
        const string DefaultPassword = "";



        public string Container
        {
            get { return AppSettingsHelper.GetAppSettingsString(ContainerParameter, DefaultContainer, true); }
            set { throw new NotSupportedException(); }
        }

        public string Prefix
        {
            get { return AppSettingsHelper.GetAppSettingsString(PrefixParameter, DefaultPrefix); }
            set { throw new NotSupportedException(); }
        }

        public string Password
        {
            get { return AppSettingsHelper.GetAppSettingsString(PasswordParameter, DefaultPassword); }
        }

        public IUserInfo CurrentUserInfo
        {
            // Accepts and discards any value, including null; nothing in this class stores the
            // current user.
            set{}
        }

        public bool Enabled
        {
            get { return AppSettingsHelper.GetAppSettingsBool(SecurityEnabledParameter, DefaultSecurityEnabled); }
            set { throw new NotSupportedException(); }
        }

        public string SecuritySystemDirectory
        {
            // When SecuritySystemDirectory is not configured, the application domain's base
            // directory is used instead.
            get { return AppSettingsHelper.GetAppSettingsString(SecuritySystemDirectoryParameter, AppDomain.CurrentDomain.BaseDirectory, true); }
            set { throw new NotSupportedException(); }
        }
    }
}
