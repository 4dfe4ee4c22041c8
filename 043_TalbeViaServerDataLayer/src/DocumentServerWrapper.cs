/*
 * Routes document-server file operations through one provider chosen when the type is first used.
 * The provider is an instance named by the DocumentServerProviderType app setting, or
 * DefaultDocumentServerProvider when that setting yields none. Each public static method passes
 * its arguments straight to that provider and returns its result, so deleting, reading and writing
 * bodies, and full-text search, all share the same instance.
 */
namespace TalbeVia.Server.DataLayer {
    using System.Collections.Generic;
    using System.IO;

    using TalbeVia.CommonTypes;
    using TalbeVia.DocumentServer.Client;
    using TalbeVia.Server.DataLayer.DocumentServer;
    using TalbeVia.Server.DataLayer.Interfaces;
    using IDocumentServerProvider = TalbeVia.Server.DataLayer.Interfaces.IDocumentServerProvider;
    using DocumentFileVersion = TalbeVia.Server.DataLayer.Interfaces.DocumentFileVersion;
    using TalbeVia.Repository;
    using TalbeVia.Common.Interfaces.CommonTypes.Utils;
    using TalbeVia.Server.Repository;

    using log4net;
    using TalbeVia.Server.Repository.Constraints;
    using TalbeVia.Server.Repository.Interfaces;
    using TalbeVia.Common.Extensibility;
    using System.Collections;

    using TalbeVia.Common.Interfaces.Exceptions;

    public class DocumentServerWrapper {
        #region Logging

        private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        #endregion Logging

        private static IDocumentServerProvider GetProvider() {

            // The instance from the setting is used whenever it is non-null, and its
            // assembly-qualified type name is logged at Fatal level.
            var providerType = AppSettingsHelper.CreateInstanceFromSettings<IDocumentServerProvider>("DocumentServerProviderType");
            if (providerType != null) {
                log.FatalFormat("Провайдер сервера документов: {0}", providerType.GetType().AssemblyQualifiedName);
                return providerType;
            }

            return new DefaultDocumentServerProvider();
        }

        #region Server methods

        /// <summary>
        /// Initialized once with the type; the field is not readonly, so code in the same assembly
        /// can replace the provider used by every method below.
        /// </summary>
        internal static IDocumentServerProvider provider = GetProvider();

        /// <summary>
        /// Удалить тело файла с сервера документов.
        /// </summary>
        /// <param name="dsDocumentID">Внешний код документа.</param>
        /// <param name="dsVersionID">Версия документа.</param>
        public static void DeleteFileBody(IDataManagerEx dataManager, decimal dsDocumentID, decimal dsVersionID, decimal userID) {
            provider.DeleteFileBody(dataManager, dsDocumentID, dsVersionID, userID);
        }

        /// <summary>
        /// Получить тело файла с сервера документов.
        /// </summary>
        /// <param name="dsDocumentID">Внешний код документа.</param>
        /// <param name="dsVersionID">Версия документа.</param>
        /// <param name="outStream">Поток для получения тела файла.</param>
        public static void GetFileBody(IDataManagerEx dataManager, decimal dsDocumentID, decimal dsVersionID, decimal userID, Stream outStream) {
            // The provider writes the body into outStream, and this method returns nothing.
            provider.GetFileBody(dataManager, dsDocumentID, dsVersionID, userID, outStream);
        }

        /// <summary>
        /// Запись тела файла на сервер документов.
        /// </summary>
        /// <param name="dsDocumentID">ID документа.</param>
        /// <param name="dsVersionID">Версия документа.</param>
        /// <returns>Признак успешной записи.</returns>
        public static bool PutFileBody(IDataManagerEx dataManager, decimal dsDocumentID, decimal dsVersionID, decimal userID, decimal fileTypeID, Stream fileBody) {
            // The provider's result is returned as is; the put receiver in
            // DocServerDataRequestFilter throws when it is false.
            return provider.PutFileBody(dataManager, dsDocumentID, dsVersionID, userID, fileTypeID, fileBody);
        }

        public static IEnumerable<DocumentFileVersion> FullTextSearchQuery(IDataManagerEx dataManager, string text, decimal userID) {
            return provider.FullTextSearchQuery(dataManager, text, userID);
        }

        #endregion Server methods
    }
}
