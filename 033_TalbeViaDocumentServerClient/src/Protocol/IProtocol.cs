/*
 * Declares the command set one protocol version implements: Get takes a stream to write into, Put
 * takes a stream to read from, Query returns a sequence of DocumentFileVersion, and every command
 * carries a cmdId.
 */
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace TalbeVia.DocumentServer.Client.Protocol
{
    /// <summary>
    /// Команды сервера документов в одной версии протокола
    /// </summary>
    internal interface IProtocol
    {
        Task GetAsync(int cmdId, int docId, int versionId, int userId, int clsId, Stream output);
        Task DeleteAsync(int cmdId, int docId, int versionId, int userId, int clsId);
        Task PutAsync(int cmdId, int docId, int versionId, int userId, int clsId, int fileTypeId, Stream input);
        Task<IEnumerable<DocumentFileVersion>> QueryAsync(int cmdId, string query, int userId, int clsId, int maxItems);
    }
}
