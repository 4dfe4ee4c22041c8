using TalbeVia.CommonTypes.Utils;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.Security.Client.Interfaces;

// ReSharper disable once CheckNamespace
namespace TalbeVia.GuiBase
{
    /// <summary>
    /// Провайдер параметров конфигурации механизма обеспечения безопасности.
    /// </summary>
    public sealed class SecurityConfigurationProvider : ISecurityConfigurationProvider
    {
        /// <summary>
        /// Умолчательное значение включения/выключения механизма разграничения доступа к данным.
        /// </summary>
        private const bool SecurityEnabledDefault = false;
        /// <summary>
        /// Имя умолчательного контейнера базы.
        /// </summary>
        private const string DefaultContainerName = "";
        /// <summary>
        /// Умолчательный префикс для имени контейнера базы.
        /// </summary>
        private const string DefaultContainerPrefix = "";
        /// <summary>
        /// Секция конфигурации, в которой хранятся настройки безопасности.
        /// </summary>
        private string _securitySection = "SecurityConfiguration";
        /// <summary>
        /// Имя параметра конфигурации для хранения пароля.
        /// </summary>
        private const string ContainerPasswordParameter = "ContainerPassword";
        /// <summary>
        /// Умолчательное значение пароля.
        /// </summary>
        private const string DefaultContainerPassword = null;
        /// <summary>
        /// Получить/установить имя контейнера.
        /// </summary>
        public string Container
        {
            // Value is read from the section of the current user, so it changes once
            // CurrentUserInfo is set.
            get
            {
                return GetString("ContainerName", DefaultContainerName);
            }
            set
            {
                SetString("ContainerName", value);
            }
        }
        /// <summary>
        /// Получить/установить префикс контейнера.
        /// </summary>
        public string Prefix
        {
            get
            {
                return GetString("ContainerPrefix", DefaultContainerPrefix);
            }
            set
            {
                SetString("ContainerPrefix", value);
            }
        }
        /// <summary>
        /// Получить пароль контейнера.
        /// </summary>
        public string Password
        {
            // Returns null when the parameter is absent, unlike the name and prefix, which fall
            // back to their defaults.
            get { return GetString(ContainerPasswordParameter, DefaultContainerPassword); }
        }
        /// <summary>
        /// Информация о текущем пользователе.
        /// </summary>
        public IUserInfo CurrentUserInfo
        {
            // Settings are kept per user; for example a user with ID 5 reads and writes section
            // SecurityConfiguration5, and null returns to the shared section.
            set 
            {
                if (value == null)
                {
                    _securitySection = "SecurityConfiguration";
                }
                else
                {
                    _securitySection = "SecurityConfiguration" + value.ID;
                }
            }
        }

        /// <summary>
        /// Секция конфигурации, соответсвующая текущему пользователю, с хранением настроек механизма обеспечения безопасности.
        /// </summary>
        private string SecuritySection
        {
            get { return _securitySection; }
        }

        /// <summary>
        /// Получить строковое значение параметра из конфигурации.
        /// </summary>
        /// <param name="attribute">Имя параметра.</param>
        /// <param name="defaultValue">Значение по умолчанию.</param>
        /// <returns>Значение параметра.</returns>
        private string GetString(string attribute, string defaultValue)
        {
            // Container, prefix and password come from the user configuration, while Enabled and
            // the directory use the application configuration.
            return ConfigurationHelper.UserConfig.GetConfigurationString(SecuritySection, attribute, defaultValue);
        }

        /// <summary>
        /// Установить строковое значение параметра конфигурации.
        /// </summary>
        /// <param name="attribute">Имя параметра.</param>
        /// <param name="value">Значение параметра.</param>
        private void SetString(string attribute, string value)
        {
            ConfigurationHelper.UserConfig.SetConfigurationString(SecuritySection, attribute, value);
        }

        /// <summary>
        /// Включен ли механизм обеспечения безопасности.
        /// </summary>
        public bool Enabled
        {
            get
            {
                // The per-section value takes precedence; only when it is missing or empty is the
                // appSettings key used, then the false default.
                var v = ConfigurationHelper.AppConfig.GetConfigurationString(SecuritySection, "SecurityEnabled", null);
                if (!string.IsNullOrEmpty(v))
                {
                    // A non-empty value that cannot be converted is handed to ConvertTo, and its
                    // failure is not caught here.
                    return CommonUtils.ConvertTo<bool>(v);
                }
                else
                {
                    return AppSettingsHelper.GetAppSettingsBool("SecurityEnabled", SecurityEnabledDefault);
                }
            }
            set
            {
                ConfigurationHelper.AppConfig.SetConfigurationBool(SecuritySection, "SecurityEnabled", value);
            }
        }

        /// <summary>
        /// Системый каталог, где помещены системные модули безопасности (e.Safe).
        /// </summary>
        public string SecuritySystemDirectory
        {
            get
            {
                // Same lookup order as Enabled, with the application base directory as the last
                // fallback.
                var v = ConfigurationHelper.AppConfig.GetConfigurationString(SecuritySection, "SecuritySystemDirectory", null);

                if (!string.IsNullOrEmpty(v))
                {
                    return v;
                }
                return AppSettingsHelper.GetAppSettingsString("SecuritySystemDirectory", 
                    System.AppDomain.CurrentDomain.BaseDirectory, true);
            }
            set
            {
                ConfigurationHelper.AppConfig.SetConfigurationString(SecuritySection, "SecuritySystemDirectory", value);
            }
        }
    }
}
