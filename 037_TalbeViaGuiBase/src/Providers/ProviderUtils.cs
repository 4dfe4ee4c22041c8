using System.Windows.Forms;

using log4net;

using TalbeVia.GuiBase.Interfaces;

using TalbeVia.Common.Client.Interfaces.VisualControlInterfaces.Exceptions;

namespace TalbeVia.GuiBase.Providers
{
    /// <summary>
    /// Класс - содержит функции поиска провайдеров пользовательских элементов
    /// </summary>
    public static class ProviderUtils
    {
        private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Поиск внутри формы провайдера определенного интерфейса.
        /// </summary>
        /// <param name="control">Элемент управления, у которого ищется провайдер</param>
        /// <returns>Найденный провайдер</returns>
        /// <exception cref="GuiException">
        /// Информирует о ситуациях, когда не указан провайдер, 
        /// не поддерживается интерфейс <see cref="IServiceProviderManagement"/>,
        /// провайдер не содержит заданного типа сервиса или не найден провайдер формы
        /// </exception>
        public static T GetProvider<T>(Control control)
            where T : class
        {
            // Throws GuiException on every failure. Use the overload with throwError false to get
            // null instead.
            return GetProvider<T>(control, true);
        }

        /// <summary>
        /// Попытка найти внутри формы провайдер определенного интерфейса.
        /// </summary>
        /// <param name="control">Элемент управления, у которого ищется провайдер</param>
        /// <param name="throwError">Признак - «генерировать ошибку если запрашиваемый провайдер не найден»</param>
        /// <returns>Найденный провайдер или null если он не был найден</returns>
        /// <exception cref="GuiException">
        /// Информирует о ситуациях, когда не указан провайдер, 
        /// не поддерживается интерфейс <see cref="IServiceProviderManagement"/>,
        /// провайдер не содержит заданного типа сервиса или не найден провайдер формы
        /// </exception>
        public static T GetProvider<T>(Control control, bool throwError)
            where T : class
        {
            if (control == null)
            {
                if (throwError)
                {
                    throw new GuiException("Не указан входной элемент", log);
                }
                return null;
            }
            var serviceProvider = control as IServiceProviderManagement;
            if (serviceProvider == null)
            {
                // FindForm returns null for a control that is not yet placed on a form.
                var form = control.FindForm();
                if (form == null)
                {
                    if (throwError)
                    {
                        throw new GuiException(log, "Экземпляр формы не найден для элемента {0}", control.Name);
                    }
                    return null;
                }
                serviceProvider = form as IServiceProviderManagement;
                if (serviceProvider == null)
                {
                    if (throwError)
                    {
                        throw new GuiException(log, "Форма {0} не поддерживает интерфейс IServiceProviderManagement", form.GetType().FullName);
                    }
                    return null;
                }
            }
            // Because of the as-cast, a service registered under typeof(T) but of another type is
            // treated as missing.
            var provider = serviceProvider.GetService(typeof(T)) as T;
            if (provider == null)
            {
                if (throwError)
                {
                    throw new GuiException(log, "Форма {0} не содержит провайдера для {1}", serviceProvider.GetType().FullName, typeof(T).FullName);
                }
                return null;
            }
            return provider;
        }

        /// <summary>
        /// Поиск провайдеров через родительский провайдер сервисов
        /// </summary>
        /// <param name="serviceProvider">Провайдер, содержащий определенный провайдер сервисов</param>
        /// <returns>Найденный провайдер</returns>
        /// <exception cref="GuiException">
        /// Информирует о ситуациях, когда не указан провайдер, 
        /// не поддерживается интерфейс <see cref="IServiceProviderManagement"/>,
        /// провайдер не содержит заданного типа сервиса или не найден провайдер формы
        /// </exception>
        public static T FindProvider<T>(IServiceProviderManagement serviceProvider)
            where T : class
        {
            // Throws GuiException when the provider is null or lacks the service.
            return FindProvider<T>(serviceProvider, true);
        }

        /// <summary>
        /// Попытка поиска провайдеров через родительский провайдер сервисов
        /// </summary>
        /// <param name="serviceProvider">Провайдер, содержащий определенный провайдер сервисов</param>
        /// <param name="throwError">Признак - «генерировать ошибку если запрашиваемый провайдер не найден»</param>
        /// <returns>Найденный провайдер или <c>null</c></returns>
        /// <exception cref="GuiException">
        /// Информирует о ситуациях, когда не указан провайдер, 
        /// не поддерживается интерфейс <see cref="IServiceProviderManagement"/>,
        /// провайдер не содержит заданного типа сервиса или не найден провайдер формы
        /// </exception>
        public static T FindProvider<T>(IServiceProviderManagement serviceProvider, bool throwError)
            where T : class
        {
            if (serviceProvider == null)
            {
                if (throwError)
                {
                    throw new GuiException("Не указан провайдер сервисов", log);
                }
                return null;
            }
            var provider = serviceProvider.GetService(typeof(T)) as T;
            if (provider == null)
            {
                if (throwError)
                {
                    throw new GuiException(log, "Экземпляр класса {0} не содержит провайдера для {1}", serviceProvider.GetType().FullName, typeof(T).FullName);
                }
                return null;
            }
            return provider;
        }

        /// <summary>
        /// Returns false for a null provider instead of throwing. Otherwise it only asks
        /// ExistsService, without fetching the service or checking its type.
        /// </summary>
        public static bool CheckProvider(IServiceProviderManagement serviceProvider, System.Type providerType)
        {
            if (serviceProvider == null)
            {
                return false;
            }

            return serviceProvider.ExistsService(providerType);
        }
    }
}
