/*
 * Implements version 1 of the command exchange. Every public command opens its own stream through
 * the stream factory and sends the command name and properties via Send. It then reads the reply
 * properties via ReceiveResponse, and only after that moves file data or query results. The stream
 * is disposed when the command ends or throws. A non-zero error code in the reply aborts the
 * command with ProtocolException before any data is read.
 */
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using log4net;
using TalbeVia.DocumentServer.Client.Connection;
using TalbeVia.DocumentServer.Client.Exception;
using TalbeVia.DocumentServer.Client.Utils;

namespace TalbeVia.DocumentServer.Client.Protocol
{
    /// <summary>
    /// Протокол версии 1: каждая команда идёт по своему соединению - имя команды, свойства,
    /// данные (для Put), затем ответные свойства и данные (для Get и Query)
    /// </summary>
    internal class ProtocolV1 : IProtocol
    {
        private static readonly ILog _log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Each command name carries a trailing CR LF as part of the text passed to StartCommand.
        /// </summary>
        internal const string GetCommandName = "Get\r\n";
        internal const string PutCommandName = "Put\r\n";
        internal const string DeleteCommandName = "Delete\r\n";
        internal const string QueryCommandName = "Query\r\n";

        private readonly IProtocolLayer _comm;
        private readonly CommandPropertiesFactory _cmdProps;
        private readonly IStreamFactory _streamFactory;
        private readonly int _chunkLength;

        internal ProtocolV1(IProtocolLayer comm, CommandPropertiesFactory cmdProps, IStreamFactory streamFactory, int chunkLength)
        {
            _comm = comm;
            _cmdProps = cmdProps;
            _streamFactory = streamFactory;
            _chunkLength = chunkLength;
        }

        public async Task GetAsync(int cmdId, int docId, int versionId, int userId, int clsId, Stream output)
        {
            using (var conn = await _streamFactory.CreateStream(cmdId).ConfigureAwait(false))
            {
                await Send(conn, cmdId, GetCommandName, _cmdProps.CreateGetProperties(docId, versionId, userId, clsId)).ConfigureAwait(false);
                await ReceiveResponse(conn, cmdId).ConfigureAwait(false);
                // Data is read only after the reply properties, so a server error stops the
                // command before anything is written into output.
                await _comm.ReceiveData(conn, cmdId, output).ConfigureAwait(false);
            }
        }

        public async Task DeleteAsync(int cmdId, int docId, int versionId, int userId, int clsId)
        {
            using (var conn = await _streamFactory.CreateStream(cmdId).ConfigureAwait(false))
            {
                await Send(conn, cmdId, DeleteCommandName, _cmdProps.CreateDeleteProperties(docId, versionId, userId, clsId)).ConfigureAwait(false);
                await ReceiveResponse(conn, cmdId).ConfigureAwait(false);
            }
        }

        public async Task PutAsync(int cmdId, int docId, int versionId, int userId, int clsId, int fileTypeId, Stream input)
        {
            using (var conn = await _streamFactory.CreateStream(cmdId).ConfigureAwait(false))
            {
                await Send(conn, cmdId, PutCommandName, _cmdProps.CreatePutProperties(docId, versionId, userId, clsId, fileTypeId)).ConfigureAwait(false);

                // Only the bytes from the current position to the end are sent, so the stream must
                // support Length and Position; for example, Length 10000 at Position 2000 gives
                // total 8000.
                long total = input.Length - input.Position;
                long remained = total;
                var buf = new byte[_chunkLength];
                // The do-while sends at least one chunk: an empty input reads 0 bytes, passes the
                // check because remained is 0, and sends one zero-length chunk.
                do
                {
                    // With a chunk length of 4096, 8000 bytes go as 4096 and then 3904 if each
                    // read fills its request; shorter reads just add passes.
                    var read = await input.ReadAsync(buf, 0, (int)System.Math.Min(buf.Length, remained)).ConfigureAwait(false);
                    if (read == 0 && remained > 0)
                        throw new ProtocolException(_log, "Поток с данными файла закончился раньше своей длины: CmdID={0}", cmdId);
                    // SendData receives the total and the count still unsent before this chunk,
                    // for example 8000 and then 3904.
                    await _comm.SendData(conn, cmdId, total, remained, buf, 0, read).ConfigureAwait(false);
                    remained -= read;
                } while (remained > 0);

                await ReceiveResponse(conn, cmdId).ConfigureAwait(false);
            }
        }

        public async Task<IEnumerable<DocumentFileVersion>> QueryAsync(int cmdId, string query, int userId, int clsId, int maxItems)
        {
            using (var conn = await _streamFactory.CreateStream(cmdId).ConfigureAwait(false))
            {
                var props = _cmdProps.CreateQueryProperties(query, userId, maxItems, clsId);
                props.SetStringValue(CommandPropertiesFactory.Properties.QueryString, query);
                await Send(conn, cmdId, QueryCommandName, props).ConfigureAwait(false);
                var response = await ReceiveResponse(conn, cmdId).ConfigureAwait(false);
                // A reply without a results count is treated as zero hits.
                var hits = response.GetIntValue(CommandPropertiesFactory.Properties.QueryResultsCount) ?? 0;
                return await _comm.ReceiveQueryResult(conn, hits, cmdId).ConfigureAwait(false);
            }
        }

        private async Task Send(Stream conn, int cmdId, string commandName, CommandProperties props)
        {
            await _comm.StartCommand(conn, cmdId, commandName).ConfigureAwait(false);
            await _comm.SendProperties(conn, cmdId, props).ConfigureAwait(false);
        }

        /// <summary>
        /// Читает ответные свойства; ненулевой код ошибки сервера становится исключением
        /// </summary>
        private async Task<CommandProperties> ReceiveResponse(Stream conn, int cmdId)
        {
            // A reply without an error code counts as success, as does code 0.
            var response = await _comm.ReceiveProperties(conn, cmdId).ConfigureAwait(false);
            var error = response.GetIntValue(CommandPropertiesFactory.Properties.ErrorCode);
            if (error.HasValue && error.Value != 0)
                throw new ProtocolException(_log, "Сервер документов вернул код ошибки {0}: CmdID={1}", error.Value, cmdId);
            return response;
        }
    }
}
