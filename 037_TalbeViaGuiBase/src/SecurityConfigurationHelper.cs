using System.Reflection;
using log4net;

namespace TalbeVia.GuiBase
{
    /// <summary>
    /// Импорт настроек безопасности пользователя (секции SecurityConfiguration{ID} файла настроек
    /// пользователя). В многопользовательском режиме файл настроек лежит в папке пользователя и
    /// известен только после входа, поэтому при импорте копированием он импортируется после входа
    /// (SecurityImportAction), а не вместе с остальными настройками.
    /// </summary>
    internal sealed class SecurityConfigurationHelper
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public void ReadImportOptions(SettingsImportOptions importSettings)
        {
            if (importSettings.Mode != SettingsImportOptions.Modes.Copy || !ConfigurationHelper.MultiUser)
                return;

            importSettings.SecurityImportRequired = true;
            importSettings.SecurityImportAction = () => ImportUserSettings(importSettings);
        }

        /// <summary>
        /// If the user is already known, the deferred import runs now instead of after login.
        /// </summary>
        public void Import(SettingsImportOptions importSettings)
        {
            if (!importSettings.SecurityImportRequired || string.IsNullOrEmpty(ConfigurationHelper.CurrentUserUID))
                return;

            ImportUserSettings(importSettings);
            importSettings.SecurityImportAction = null;
        }

        private static void ImportUserSettings(SettingsImportOptions importSettings)
        {
            string userSettingsPath = ConfigurationHelper.GetUserSettingsConfigPath();
            log.InfoFormat("ImportUserSettings: {0}", userSettingsPath);
            ConfigurationHelper.ImportFile(userSettingsPath, importSettings.StartingFrom, importSettings.DefaultPath, true, true);
            ConfigurationHelper.ReloadUserConfig();
        }
    }
}
