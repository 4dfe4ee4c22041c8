using TalbeVia.Security.Client.Interfaces;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;

namespace TalbeVia.Security.Client
{
    /// <summary>
    /// Обеспечивает поставщика ресурсов по умолчанию для текущего процесса.
    /// Пытается брать этого поставщика из конфигурации, если его там нету - использует базового.
    /// Поставщик в конфигурации (AppSettings), должен поддерживать интерфейс IResourceProvider.
    /// Если тип не задан, то возвращает значение по умолчанию.
    /// </summary>
    public sealed class ResourceProvider : IResourceProvider
    {
        const string ResourceProviderTypeParameter = "SecurityResourceProviderType";

        static IResourceProvider _instance;

        #region Implementation of IResourceProvider

        /// <summary>
        /// Возаращает человечественное описание ошибки. 
        /// Потокобезопасен.
        /// </summary>
        /// <param name="errorCode">Код ошибки, для которой требуется получить описание.</param>
        public string GetMessage(SecurityResult errorCode)
        {
            // The default text is just the enum name, for example "SS_RES_OK".
            return errorCode.ToString();
        }
        #endregion
        /// <summary>
        /// Возаращает поставщика ресурсов по умолчанию для текущего процесса.
        /// </summary>
        public static IResourceProvider Instance
        {
            get
            {
                // The lazy initialisation has no lock, so two threads may both create a provider;
                // the last one written wins.
                if (_instance == null)
                {
                    _instance = AppSettingsHelper.CreateInstanceFromSettings<IResourceProvider>(ResourceProviderTypeParameter);
                    // Falls back to this class when the config names no provider type or the
                    // instance cannot be created.
                    if (_instance == null) _instance = new ResourceProvider();
                }
                return _instance;
            }
        }

    }

}
