using System;

using log4net;

using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.BusinessObjects.Interfaces.Exceptions;

using static TalbeVia.CommonTypes.Utils.Delayed;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;

namespace TalbeVia.BusinessObjects.Base {
    /// <summary>
    /// Доступ к глобальному контексту, специфичному для текущего потока (сессии)
    /// </summary>
    public static class SessionContext {
        /// <summary>
        /// Ключ из файла конфигурации, значением которого является имя типа
        /// поставщика экземпляров контекстов
        /// <see cref="TalbeVia.BusinessObjects.Interfaces.ISessionContext"/>
        /// </summary>
        private const string PROVIDER_TYPENAME_CONFIG_KEY =
            "SessionContextProvider";

        /// <summary>
        /// Имя используемого по умолчанию поставщика контекста
        /// </summary>
        private const string DEFAULT_PROVIDER_TYPENAME =
            "TalbeVia.BusinessObjects.BusinessLayerContextProvider, " +
            "TalbeVia.BusinessObjects";

        private static readonly ILog log = LogManager.GetLogger(
            System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Создает объект поставщика контекста сессии
        /// </summary>
        /// <returns>
        /// Поставщик контекстов приложения
        /// </returns>
        private static ISessionContextProvider CreateProvider() {
            // The type named under the config key wins. If it is absent, the built-in default type
            // is tried.
            var provider =
                AppSettingsHelper.CreateInstanceFromSettings<ISessionContextProvider>
                (PROVIDER_TYPENAME_CONFIG_KEY);
            if (provider == null) {
                // With throwOnError false, a missing default assembly yields null instead of an
                // exception. The failure then surfaces later in GetCurrentProvider.
                Type type = Type.GetType(DEFAULT_PROVIDER_TYPENAME, false);
                if (type != null) {
                    provider = (ISessionContextProvider)Activator.CreateInstance(type);
                }
            }
            return provider;
        } // eof CreateProvider

        /// <summary>
        /// Текущий контекст сессии приложения
        /// </summary>
        public static ISessionContext CurrentContext {
            get {
                return GetCurrentProvider().GetCurrentContext();
            }
        }

        public static ISessionContext CreateContextInstance() {
            return GetCurrentProvider().CreateInstance();
        } // eof CreateContextInstance

        public static ISessionContext SetContext(ISessionContext context) {
            return GetCurrentProvider().SetContext(context);
        } // eof SetContext

        public static ISessionContextProvider GetCurrentProvider() {
            // The first read runs CreateProvider. Its result, even null, is what later callers see
            // until SetProvider replaces it.
            var theProvider = provider.Object;
            // No configured or default provider could be created, so every context operation fails
            // here.
            if(theProvider == null) {
                throw new BusinessLayerException(
                    "Провайдер контекста не установлен", log);
            }
            return theProvider;
        } // eof GetCurrentProvider

        public static ISessionContextProvider SetProvider(
            ISessionContextProvider newProvider) {
            // Null cannot clear the provider. It only returns the current one, which may trigger
            // its creation.
            if(newProvider == null) {
                return provider.Object;
            }
            // Returns the previous provider so a caller can restore it later, for example in
            // tests.
            var oldProvider = provider.Object;
            provider.Object = newProvider;
            return oldProvider;
        } // eof SetProvider

        private static readonly Value<ISessionContextProvider> provider =
            new Value<ISessionContextProvider>(
                ThreadSafety.Lock,
                CreateProvider);

    } // eof SessionContext
} // eof namespace TalbeVia.BusinessObjects.Base
