/*
 * Holds the settings a document-server client is started with: host, port, connect timeout, client
 * system id and chunk length limit. A constructor sets them once, and after that they are only
 * read through getters. ToString renders every setting except the chunk limit as one line of text.
 */
using System;

namespace TalbeVia.DocumentServer.Client
{
    /// <summary>
    /// Параметры инициализации клиента сервера документов
    /// </summary>
    public struct InitParameters
    {
        /// <summary>
        /// The four-argument constructor fills this in, so a caller who gives no limit gets
        /// 1000000.
        /// </summary>
        public const int DefaultChunkLengthLimit = 1000000;
        
        /// <summary>
        /// All fields are readonly. A default(InitParameters) has a null host and zero for every
        /// number, including the timeout and the chunk limit.
        /// </summary>
        private readonly string _docServerHost;
        private readonly int _docServerPort;
        private readonly TimeSpan _connTimeout;
        private readonly int _chunkLengthLimit;
        private readonly int _clientSystemId;
        
        public string DocServerHost
        {
            get { return _docServerHost; }
        }

        public int DocServerPort
        {
            get { return _docServerPort; }
        }

        public TimeSpan ConnTimeout
        {
            get { return _connTimeout; }
        }

        public int ChunkLengthLimit
        {
            get { return _chunkLengthLimit; }
        }

        public int ClientSystemId
        {
            get { return _clientSystemId; }
        }

        public override string ToString()
        {
            return string.Format("Хост: {0}; Порт: {1}; Таймаут: {2}; CLSID: {3}",
                DocServerHost, DocServerPort, ConnTimeout, ClientSystemId);
        }

        /// <summary>
        /// Конструктор класса параметров
        /// </summary>
        /// <param name="docServerHost">Адрес сервера документов</param>
        /// <param name="docServerPort">Порт сервера документов</param>
        /// <param name="connTimeout">Таймаут коннекта</param>
        /// <param name="chunkLengthLimit">Ограничения на длину чанка (куска) передаваемых данных</param>
        /// <param name="clientSystemId">Идентификатор клиентской системы</param>
        public InitParameters(string docServerHost, int docServerPort, TimeSpan connTimeout, int clientSystemId, int chunkLengthLimit)
        {
            _docServerHost = docServerHost;
            _docServerPort = docServerPort;
            _connTimeout = connTimeout;
            
            _chunkLengthLimit = chunkLengthLimit;
            
            _clientSystemId = clientSystemId;
        }

        /// <summary>
        /// Here clientSystemId is the last argument; in the five-argument form the chunk limit
        /// follows it.
        /// </summary>
        public InitParameters(string docServerHost, int docServerPort, TimeSpan connTimeout, int clientSystemId)
            :this(docServerHost, docServerPort, connTimeout, clientSystemId, DefaultChunkLengthLimit) { }
    }
}
