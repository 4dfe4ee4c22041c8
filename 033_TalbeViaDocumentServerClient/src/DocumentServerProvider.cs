using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using log4net;
using TalbeVia.DocumentServer.Client.Connection;
using TalbeVia.DocumentServer.Client.Protocol;

namespace TalbeVia.DocumentServer.Client
{
    /// <summary>
    /// Клиент сервера документов
    /// </summary>
    public class DocumentServerProvider : IDocumentServerProvider
    {
        /// <summary>
        /// Инициализация ссылок на требуемые объекты
        /// </summary>
        private struct InitializationContext
        {
            public readonly IVersionDiscoverer Version; 
            public readonly IProtocolFactory Protocols;
            public readonly int ClientSystemId;

            internal InitializationContext(IVersionDiscoverer vers, IProtocolFactory prots, int clsId)
            {
                ClientSystemId = clsId;
                Version = vers;
                Protocols = prots;
            }
        }

        #region private fields

        private Task<IProtocol> _proto = null;
        private readonly object _protocolSetupLock = new object();
        private int _cmdCounter;
        private readonly IProtocolFactory _conn;
        private readonly IVersionDiscoverer _version;
        private readonly int _clientSystemId;
        private static readonly ILog _log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        #endregion

        #region constructors

        /// <summary>
        /// Создать клиент сервера документов на основе параметров
        /// </summary>
        /// <param name="settings">Параметры конфигурации клиента, обычно читаются из файла</param>
        public DocumentServerProvider(InitParameters settings) : this(InitContext(settings))
        {
            TestConnection(settings);
        }

        /// <summary>
        /// Probes the server once at construction and only logs the outcome. A failure never stops
        /// the constructor, so an unreachable server shows up on the first command instead.
        /// </summary>
        private void TestConnection(InitParameters settings)
        {
            _log.DebugFormat("Тестируем доступность соединения с сервером документов: "+settings);
            try
            {
                // The returned task is neither awaited nor observed. The catch therefore sees only
                // exceptions thrown synchronously before the task is returned.
                _version.GetServerVersionInfo(true);
            }
            catch (System.Exception e)
            {
                _log.WarnFormat("Тест на соединение с сервером не пройден: \n {0}", e);
                return;
            }

            _log.Debug("Тест на соединение с сервером пройден");
        }

        /// <summary>
        /// Lets the discoverer and factory be supplied directly, for example in tests. No
        /// connection test runs on this path.
        /// </summary>
        internal DocumentServerProvider(IVersionDiscoverer version, IProtocolFactory protocols, int clsId) : this(InitContext(version, protocols, clsId)) { }
        #endregion


        private static InitializationContext InitContext(IVersionDiscoverer version, IProtocolFactory protocols, int clsId)
        {
            return new InitializationContext(version,protocols,clsId);
        }

        /// <summary>
        /// The version discoverer and the protocol factory share one stream factory, so both reach
        /// the same host, port and timeout.
        /// </summary>
        private static InitializationContext InitContext(InitParameters settings)
        {
            _log.InfoFormat("Инициализируется протокол общения с сервером [{0}]", settings);
            IStreamFactory _stream = new DefaultStreamFactory(settings.DocServerHost, settings.DocServerPort, settings.ConnTimeout);
            var clnt = new ProtocolVersionDiscoverer(settings, _stream);

            var proto = new ProtocolFactory(settings, _stream);
            return new InitializationContext(clnt, proto, settings.ClientSystemId);
        }

        /// <summary>
        /// All public and internal constructors funnel here through an InitializationContext, so
        /// the readonly fields are assigned in one place.
        /// </summary>
        private DocumentServerProvider(InitializationContext context)
        {
            _version = context.Version;
            _conn = context.Protocols;
            _clientSystemId = context.ClientSystemId;
        }

        /// <summary>
        /// Выполняет запрос на получение файла/версии документа
        /// </summary>
        /// <remarks>Метод идемпотентный, без побочных эффектов, может выполняться со сдвигом во времени</remarks>
        /// <param name="docId">Идентификатор документа</param>
        /// <param name="versionId">Номер запрашиваемой версии: 0 - рабочая, -1 - последняя сохранённая, >0 - конкретная версия</param>
        /// <param name="userId">Ключ пользователя, совершающего операцию</param>
        /// <param name="output">Поток, в который будет записано тело файла/версии документа</param>
        /// <returns>Задачу, которая будет выполнена тогда, когда получение файла будет выполнено</returns>
        public async Task GetAsync(int docId, int versionId, int userId, Stream output)
        {
            // The counter only tags log lines and protocol calls with a command id. The increment
            // is not atomic, so parallel calls may get the same id.
            int cmd = ++_cmdCounter;
            _log.InfoFormat("Выполняется Get: CmdID={3}; docId={0}, versionId={1}, userId={2}", docId, versionId, userId, cmd);
            var proto = await ObtainProtocol();
            // The timing starts after the protocol is obtained, so the logged duration excludes
            // the version lookup on the first call. DateTime.Now gives only an approximate figure,
            // which is why the message says "примерно".
            var stopwatch = DateTime.Now;
            await proto.GetAsync(cmd, docId, versionId, userId, _clientSystemId, output).ConfigureAwait(false);
            _log.InfoFormat("Время выполнения команды {0} CmdID={1} примерно {2} мс.", "Get", cmd, (DateTime.Now - stopwatch).TotalMilliseconds);

        }

        /// <summary>
        /// Выполняет запрос на удаление файла/версии документа
        /// </summary>
        /// <remarks>Семантика этого метода зависит от контекста. При docId=0, удаляется всё (файлы, версии, индексы и.т.д),
        /// при versionId = 0, удаляется запрошенная версия если она существует.</remarks>
        /// <param name="docId">Идентификатор документа</param>
        /// <param name="versionId">Номер запрашиваемой версии: 0 - рабочая, -1 - последняя сохранённая, >0 - конкретная версия</param>
        /// <param name="userId">Ключ пользователя, совершающего операцию</param>
        /// <returns>Задачу, которая будет выполнена тогда, когда удаление файла будет выполнено</returns>
        public async Task DeleteAsync(int docId, int versionId, int userId)
        {
            int cmd = ++_cmdCounter;
            _log.InfoFormat("Выполняется Delete: CmdID={3}; docId={0}, versionId={1}, userId={2}", docId, versionId, userId, cmd);
            var proto = await ObtainProtocol();
            var stopwatch = DateTime.Now;
            await proto.DeleteAsync(cmd, docId, versionId, userId, _clientSystemId).ConfigureAwait(false);
            _log.InfoFormat("Время выполнения команды {0} CmdID={1} примерно {2} мс.", "Delete", cmd, (DateTime.Now - stopwatch).TotalMilliseconds);
        }

        /// <summary>
        /// Выполняет запрос на сохранение новой версии документа
        /// </summary>
        /// <remarks>Метод не идемпотентный. Является безопасным по отношению к сети</remarks>
        /// <param name="docId">Идентификатор документа</param>
        /// <param name="versionId">Номер запрашиваемой версии: 0 - рабочая, -1 - последняя, >0 - конкретная версия</param>
        /// <param name="userId">Ключ пользователя, совершающего операцию</param>
        /// <param name="fileTypeId">Идентификатор типа файла</param>
        /// <param name="input">Поток, с исходными данными для создаваемой версии</param>
        /// <returns>Задачу, которая будет выполнена тогда, когда сохранение новой версии будет выполнено</returns>
        public async Task PutAsync(int docId, int versionId, int userId, int fileTypeId, Stream input)
        {
            int cmd = ++_cmdCounter;
            _log.InfoFormat("Выполняется Put: CmdID={3}; docId={0}, versionId={1}, userId={2}", docId, versionId, userId, cmd);
            var proto = await ObtainProtocol();
            var stopwatch = DateTime.Now;
            await proto.PutAsync(cmd, docId, versionId, userId, _clientSystemId, fileTypeId, input).ConfigureAwait(false);
            _log.InfoFormat("Время выполнения команды {0} CmdID={1} примерно {2} мс.", "Put", cmd, (DateTime.Now - stopwatch).TotalMilliseconds);
        }

        /// <summary>
        /// Выполняет поисковый запрос по версиям документов
        /// Задача разрешается в значение - максимум maxItems найденных документов по запросу
        /// </summary>
        /// <remarks>Безопаснен по отношению к сети, можно пытаться выполнять повторно.</remarks>
        /// <returns>Список запрашиваемых версий</returns>
        /// <param name="query">текст поискового запроса</param>
        /// <param name="userId">Ключ пользователя, совершающего операцию</param>
        /// <param name="maxItems">ограничение на количество возвращаемых версий</param>
        public async Task<IEnumerable<DocumentFileVersion>> QueryAsync(string query, int userId, int maxItems)
        {
            int cmd = ++_cmdCounter;
            _log.InfoFormat("Выполняется Query: CmdID={3}; query={0}, userId={1}, maxItems={2}", query, userId, maxItems, cmd);
            var proto = await ObtainProtocol();
            var stopwatch = DateTime.Now;
            // Returns the protocol's result unchanged. The maxItems limit is passed to the
            // protocol, not enforced here.
            var result = await proto.QueryAsync(cmd, query, userId, _clientSystemId, maxItems).ConfigureAwait(false);
            _log.InfoFormat("Время выполнения команды {0} CmdID={1} примерно {2} мс.", "Query", cmd, (DateTime.Now - stopwatch).TotalMilliseconds);
            return result;
        }

        /// <summary>
        /// Asks the server for its version and builds the protocol for that major/minor pair. Any
        /// exception ends up in the returned task, which makes ObtainProtocol retry later.
        /// </summary>
        private async Task<IProtocol> InitProtocolAsync()
        {
            _log.Debug("Получаем версию протокола с сервера");
            var prot = await _version.GetServerVersionInfo(true).ConfigureAwait(false);
            _log.InfoFormat("Сервер документов использует версию {0}", prot);
            return _conn.GetProtocol(prot.Major, prot.Minor);
        }

        /// <summary>
        /// Shares one protocol-setup task among all callers, so the server version is asked at most
        /// once while that task is pending or has succeeded. A faulted task is replaced on the next
        /// call, so a failed version lookup is retried instead of being cached forever.
        /// </summary>
        internal Task<IProtocol> ObtainProtocol()
        {
            // Fast path without the lock. A task that is still running is returned as is, so
            // concurrent callers await the same setup instead of starting another one.
            if (_proto != null && !_proto.IsFaulted)
                return _proto;

            // Re-checked under the lock, so two callers that both saw a null or faulted task start
            // only one new setup.
            lock (_protocolSetupLock)
                if (_proto == null || _proto != null && _proto.IsFaulted)
                {
                   _log.DebugFormat("Инициализируем протокол общения с сервером.");
                    _proto = InitProtocolAsync();
                }

            return _proto;
        }
    }
}
