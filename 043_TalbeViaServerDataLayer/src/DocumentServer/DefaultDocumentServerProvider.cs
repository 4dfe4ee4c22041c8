/*
 * Gives the server data layer access to an external document server for file storage and full-text
 * search, by wrapping a client provider created from settings stored in the database. Each public
 * operation first goes through ObtainProvider, which builds the client once from GetServerSettings
 * and keeps it in a static lazy holder shared by every instance. Asynchronous client calls are
 * waited on synchronously. When they fail, TranslateException maps document server errors to the
 * application's exception types, and any other error is rethrown unchanged.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using log4net;
using TalbeVia.CommonTypes.Exceptions;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.Common.Interfaces.Exceptions;
using TalbeVia.DataProvider.Interface;
using TalbeVia.DocumentServer.Client;
using TalbeVia.DocumentServer.Client.Exception;
using TalbeVia.Server.DataLayer.Interfaces;
using TalbeVia.Server.DataLayer.Interfaces.x86;
using TalbeVia.Server.Repository.Interfaces;

namespace TalbeVia.Server.DataLayer.DocumentServer
{
    public class DefaultDocumentServerProvider : Interfaces.IDocumentServerProvider
    {
        #region Private props
        /// <summary>
        /// One logger for the class, shared by all instances and static methods.
        /// </summary>
        private static readonly ILog _log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        #endregion

        #region Constants
        private const string OptionEntity = "LDDOCSERVEROPTION";
        private const string OptionName = "Name";
        private const string OptionValue = "Value";
        private const int ClientSystemID = 1;
        private const string DefaultServerHost = "localhost";
        private const int DefaultServerPort = 1500;
        private const int DefaultProtocol = 0;
        private const int DefaultTimeout = 60000;
        #endregion Constants

        /// <summary>
        /// Static, so the provider, parameters and settings are shared by every instance. The
        /// default factory only throws, so a value has to come from GetObject with a factory
        /// (ObtainProvider) or be assigned directly (the test constructor).
        /// </summary>
        private static Delayed.Value<ProviderInstanceData> prov = new Delayed.Value<ProviderInstanceData>(Delayed.ThreadSafety.PublicationOnly, () => { throw new NotSupportedException("Use GetObject"); });

        /// <summary>
        /// Holds the client provider together with the parameters it was built from and the full
        /// settings read from the database.
        /// </summary>
        private class ProviderInstanceData
        {
            internal TalbeVia.DocumentServer.Client.IDocumentServerProvider Provider { get; set; }
            internal InitParameters Parameters { get; set; }
            internal DocumentServerInfo LegacyParameters { get; set; }

            internal ProviderInstanceData(TalbeVia.DocumentServer.Client.IDocumentServerProvider provider, InitParameters prms, DocumentServerInfo legacyPrms)
            {
                Provider = provider;
                Parameters = prms;
                LegacyParameters = legacyPrms;
            }
        }

        /// <summary>
        /// The factory reads the settings and builds the client. Only the host, port, receive
        /// timeout and client system ID reach InitParameters, so with the defaults the timeout
        /// becomes 60000 ms, that is 60 seconds. Protocol and send timeout are kept only in
        /// LegacyParameters.
        /// </summary>
        private static ProviderInstanceData ObtainProvider(IDataManagerEx dataManager)
        {
            return prov.GetObject(() =>
            {
                var ds = GetServerSettings(dataManager);
                var prms = new InitParameters(ds.ServerHost, ds.ServerPort, TimeSpan.FromMilliseconds(ds.ReceiveTimeout),
                    ds.ClientSystemID);
                var p = new DocumentServerProvider(prms);
                return new ProviderInstanceData(p, prms, ds);
            });
        }

        // for tests
        internal DefaultDocumentServerProvider(TalbeVia.DocumentServer.Client.IDocumentServerProvider provider, InitParameters prms,
            DocumentServerInfo info)
        {
            // Replaces the shared holder for every instance, not just this one.
            prov.Object = new ProviderInstanceData(provider, prms, info);
        }

        public DefaultDocumentServerProvider()
        {
        }
        #region IDocumentServerProvider members

        /// <summary>
        /// Starts from the constants and overrides them with rows of the option entity. Names are
        /// matched case-insensitively and unknown names are ignored. If two rows share a name, the
        /// later row wins.
        /// </summary>
        private static DocumentServerInfo GetServerSettings(IDataManagerEx dataManager)
        {
            DocumentServerInfo result = new DocumentServerInfo();

            result.ServerHost = DefaultServerHost;
            result.ServerPort = DefaultServerPort;
            result.Protocol = DefaultProtocol;
            result.SendTimeout = DefaultTimeout;
            result.ReceiveTimeout = DefaultTimeout;
            result.ClientSystemID = ClientSystemID;

            IServerEntity optionEntity = dataManager.RepositoryManager.CurrentRepository.GetEntity(OptionEntity);
            var options = SimpleDataLoader.GetData(optionEntity, new[] { OptionName, OptionValue }, dataManager);
            DataRowCollection rows = options.DataTable.Rows;

            foreach (DataRow row in rows)
            {
                try
                {
                    string val = row[OptionValue].ToString();
                    string name = row[OptionName].ToString();

                    // A value that fails to convert is logged and skipped, and the loop goes on.
                    // For example, DS_PORT = "abc" makes Convert.ToInt32 throw, which leaves the
                    // port at 1500.
                    switch (name.ToUpper())
                    {
                        case "DS_IP": result.ServerHost = val; break;
                        case "DS_PORT": result.ServerPort = Convert.ToInt32(val); break;
                        case "DS_PROTOCOL": result.Protocol = Convert.ToInt32(val); break;
                        case "DS_SENDTIMEOUT": result.SendTimeout = Convert.ToInt32(val); break;
                        case "DS_RECEIVETIMEOUT": result.ReceiveTimeout = Convert.ToInt32(val); break;
                    }
                }
                catch (Exception ex)
                {
                    _log.Error("Не удалось прочитать из базы данных значение параметра '" + row[OptionName] + "'", ex);
                }
            }
            _log.InfoFormat("Прочитаны параметры сервера документов: " +
                "serverName={0}, port={1}, protocol={2}, ClientSystemID={3}, sendTimeout={4}, receiveTimeout={5}",
                result.ServerHost, result.ServerPort, result.Protocol, result.ClientSystemID,
                result.SendTimeout, result.ReceiveTimeout);
            return result;
        }

        /// <summary>
        /// Returns a mapped exception for the caller to throw, or null when the error is not a
        /// DocumentServerProviderException, so the caller rethrows the original AggregateException.
        /// </summary>
        private static Exception TranslateException(Exception e, bool fullTextFlag)
        {
            if (e is DocumentServerProviderException)
            {
                // In full-text mode the exception is thrown here rather than returned, so the
                // caller never receives it.
                if (fullTextFlag)
                {
                    throw new FullTextSearchException("Ошибка в запросе полнотекстового поиска к серверу документов", e, _log);
                }

                return new DocServerException("Ошибка сервера документов", e, _log);
            }

            return null;
        }

        public void DeleteFileBody(IDataManagerEx dataManager, decimal dsDocumentID, decimal dsVersionID,
            decimal userID)
        {
            var p = ObtainProvider(dataManager).Provider;

            try
            {
                // The explicit decimal-to-int casts throw OverflowException for values outside the
                // int range before any request is sent. Wait() reports failures wrapped in
                // AggregateException, and only its InnerException is translated.
                p.DeleteAsync((int) dsDocumentID, (int) dsVersionID, (int) userID).Wait();
            }
            catch (AggregateException e)
            {
                var ex = TranslateException(e.InnerException, false);
                if (ex != null)
                {
                    throw ex;
                }

                throw;
            }
        }

        public void GetFileBody(IDataManagerEx dataManager, decimal dsDocumentID, decimal dsVersionID, decimal userID,
            Stream outputStream)
        {
            var p = ObtainProvider(dataManager).Provider;

            try
            {
                // The body is written into the stream supplied by the caller. This method does not
                // close or rewind it.
                p.GetAsync((int) dsDocumentID, (int) dsVersionID, (int) userID, outputStream).Wait();
            }
            catch (AggregateException e)
            {
                var ex = TranslateException(e.InnerException, false);
                if (ex != null)
                {
                    throw ex;
                }

                throw;
            }
        }

        public bool PutFileBody(IDataManagerEx dataManager, decimal dsDocumentID, decimal dsVersionID, decimal userID,
            decimal fileTypeID, System.IO.Stream fileBody)
        {
            // A file type of zero only produces a warning, and the upload still goes ahead with
            // type 0.
            if (fileTypeID == 0)
            {
                _log.WarnFormat("Тип файла не указан: docID = {0}, verID = {1}", dsDocumentID, dsVersionID);
            }

            var p = ObtainProvider(dataManager).Provider;

            try
            {
                p.PutAsync((int) dsDocumentID, (int) dsVersionID, (int) userID, (int) fileTypeID, fileBody).Wait();
            }
            catch (AggregateException e)
            {
                var ex = TranslateException(e.InnerException, false);
                if (ex != null)
                {
                    throw ex;
                }

                throw;
            }

            // Success always returns true, because failures leave the method as exceptions.
            return true;
        }

        /// <summary>
        /// These static helpers create the shared provider as a side effect if it does not exist
        /// yet.
        /// </summary>
        public static string GetServerHost(IDataManagerEx dataManager)
        {
            return ObtainProvider(dataManager).Parameters.DocServerHost;
        }

        public static int GetServerPort(IDataManagerEx dataManager)
        {
            return ObtainProvider(dataManager).Parameters.DocServerPort;
        }

        public static DocumentServerInfo GetServerInfo(IDataManagerEx dataManager)
        {
            return ObtainProvider(dataManager).LegacyParameters;
        }
        #endregion

        /// <summary>
        /// Read once when the type is initialised, with 1024 passed as the fallback value. It caps
        /// the number of results requested from the server.
        /// </summary>
        static int FullTextSearchQueryLimit = AppSettingsHelper.GetAppSettingsInt("FullTextSearchQueryLimit", 1024);
        public IEnumerable<Interfaces.DocumentFileVersion> FullTextSearchQuery(IDataManagerEx dataManager, string text, decimal userID)
        {
            var p = ObtainProvider(dataManager).Provider;
            IEnumerable<TalbeVia.DocumentServer.Client.DocumentFileVersion> searchResult = null;
            try
            {
                // Result blocks until the query completes, and its failures arrive as
                // AggregateException just like Wait().
                searchResult = p.QueryAsync(text, (int)userID, FullTextSearchQueryLimit).Result;
            }
            catch (AggregateException e)
            {
                var ex = TranslateException(e.InnerException, true);

                if (ex != null)
                {
                    throw ex;
                }

                throw;
            }

            // The Select runs lazily, so each result is converted only when the caller enumerates
            // it. FileNumberId is cast to long to fit FileVersionId.
            return searchResult.Select(x => new Interfaces.DocumentFileVersion { DocumentId = x.DocumentId, FileVersionId = (long)x.FileNumberId});
        }
    }
}
