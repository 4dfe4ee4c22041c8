/*
 * Collects the settings an external exchange component needs and forwards export and import
 * requests to the data manager's external data subsystem. GetExchangeInfo fills one ExchangeInfo
 * object from constants, application settings, the static database connection and the document
 * server provider. Each other method is a static pass-through that needs a live IDataManagerEx and
 * returns only the subsystem's main result. No state is shared between calls apart from the
 * logger.
 */
using System;
using TalbeVia.CommonTypes;
using TalbeVia.Server.DataLayer.Interfaces;
using TalbeVia.Server.DataLayer.DocumentServer;
using TalbeVia.Server.Repository;

namespace TalbeVia.Server.DataLayer
{
    /// <summary>
    /// Обертка, вызываемная из x86 dll
    /// </summary>
    public class ExchangeWrapper
    {

        private const int ClientSystemID = 1;
        private const int LogLevel = 2;

        /// <summary>
        /// The logger is named after this class and is written to only by GetExchangeInfo.
        /// </summary>
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        public static Interfaces.x86.ExchangeInfo GetExchangeInfo(IDataManagerEx dataManager)
        {
            var res = new Interfaces.x86.ExchangeInfo();

            res.ClientSystem = ClientSystemID;
            // The flag is true only for levels 1 and 2; with the constant at 2 it is always true
            // here.
            res.LogLevel = LogLevel == 1 || LogLevel == 2;

            var logFile = TalbeVia.Common.Interfaces.CommonTypes.Utils.AppSettingsHelper.GetAppSettingsString("ExchangeLogFile", "");
            var baseDirectory = AppDomain.CurrentDomain.SetupInformation.ApplicationBase;
            // Relative setting values are resolved against the application base directory; an
            // absolute value is kept by Path.Combine as it is.
            logFile = System.IO.Path.Combine(baseDirectory, logFile);
            
            res.LogFile = logFile;

            // Database settings are copied from the static DataBaseConnection, so they reflect
            // whatever that class holds at call time.
            res.DBType = DataBaseConnection.SqlType;
            res.DBAlias = DataBaseConnection.Database;
            res.DBLogin = DataBaseConnection.ServerLogin;
            res.DBPassword = DataBaseConnection.ServerPassword;

            // The document server host and port are resolved through the given data manager, so it
            // must be usable before this call.
            res.DSName = DefaultDocumentServerProvider.GetServerHost(dataManager);
            res.DSPort = DefaultDocumentServerProvider.GetServerPort(dataManager);

            res.EnableSecurity = false;


            var fileLocation = TalbeVia.Common.Interfaces.CommonTypes.Utils.AppSettingsHelper.GetAppSettingsString("ExchangeFileLocation", "");
            
            fileLocation = System.IO.Path.Combine(baseDirectory, fileLocation);
            
            res.FileLocation = fileLocation;
            res.SecuritySystem = "1";

            // Logs the two resolved paths.
            log.InfoFormat("FileLocation {0}, LogFile {1}", res.FileLocation, res.LogFile);
            return res;
        }

        /// <summary>
        /// Выгрузка справочника из базы по id объекта. (типа объекта)
        /// </summary>
        public static String ExportVocabulary(IDataManagerEx dataManager, String ObjectTypeID, int exportOption)
        {
            var exportedXml  = dataManager.ExternalDataSubsystem.ExportManuals(exportOption, ObjectTypeID);

            return exportedXml;
        }


        /// <summary>
        /// Выгрузка отдельного экземпляра справочника из базы по Id объекта
        /// </summary>
        /// <returns>возвращает xml</returns>
        public static String ExportVocabularyElem(IDataManagerEx dataManager, int ObjectID, int exportOption)
        {
            string exportFileListXml;

            // Only the object XML is returned; the file-list output is not passed back to the
            // caller.
            var exportedXml = dataManager.ExternalDataSubsystem.ExportObject(exportOption, ObjectID, out exportFileListXml);

            return exportedXml;
        }

        /// <summary>
        /// Выгрузка отдельных экземпляра справочника по  Id объектов
        /// </summary>
        /// <returns>возвращает xml</returns>
        public static String ExportVocabulariesElems(IDataManagerEx dataManager, string VocabularyObjectIDs, int exportOption)
        {
            var exportedXml = dataManager.ExternalDataSubsystem.ExportObjects(exportOption, VocabularyObjectIDs);

            return exportedXml;
        }

        /// <summary>
        /// Экспорт документа
        /// </summary>
        public static String ExportDocument(IDataManagerEx dataManager, int DocID, int exportOption)
        {
            string exportFileListXml;

            string attachedDocumentsExportData;

            // Only the call's return value goes back; the file list and attached-document data
            // stay inside this method.
            var exportedDocumentIds = dataManager.ExternalDataSubsystem.ExportDocument(exportOption, DocID, out exportFileListXml, out attachedDocumentsExportData);

            return exportedDocumentIds;
        }

        /// <summary>
        /// Импорт документа
        /// </summary>
        public static Int32 ImportDocument(IDataManagerEx dataManager, string xml, int journalId, ImportDocumentOptions options)
        {
            // Returns the identifier the subsystem gives to the imported document.
            var importDocId = dataManager.ExternalDataSubsystem.ImportDocument(xml, journalId, options);

            return importDocId;
        }
    }
}
