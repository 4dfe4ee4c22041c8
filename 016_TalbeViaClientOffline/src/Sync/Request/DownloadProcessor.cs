/*
 * Downloads every file listed in a request into local storage and registers it there. Execute
 * walks request.Files and, for each id, ProcessFileDownloading gets the server FileInfo. It skips
 * files already stored with a valid hash and otherwise calls LoadFile to fetch the file in chunks,
 * resuming from any partial temp file. When the result fails the hash check, DownloadInvalidChunks
 * compares chunk hashes with the server and fetches only the chunks that differ. Each loop checks
 * Sync.IsDisposing so a shutdown stops the work early, and the request is left in Waiting so it
 * can resume later.
 */
namespace TalbeVia.Client.Offline.Sync.Request
{
    using Talbevia.Client.CommonTypes;
    using TalbeVia.BusinessObjects.Interfaces;
    using TalbeVia.Client.Offline;
    using TalbeVia.Client.Offline.Data;
    using TalbeVia.Client.Offline.Exceptions;
    using TalbeVia.Common.Interfaces.CommonTypes.Utils;
    using TalbeVia.Offline.Common;
    using TalbeVia.Repository;
    using log4net;
    using System;
    using System.Linq;
    using System.Reflection;

    public class DownloadProcessor : AbstractProcessor, IRequestProcessor
    {
        private readonly int _chunkSize;
        private readonly ISyncPolicy _syncPolicy;
        private static readonly log4net.ILog _log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        internal DownloadProcessor(Guid sessionId, ILocalDataStorage localStorage, EventHandler<SyncMethodResult> requestCompleteEvent, IDataLayerEventSink eventSink, ILocalDataManager localDataManager, ISynchronizer sync, ISyncPolicy syncPolicy, IRepositoryManager repoManager) : base(sessionId, localStorage, requestCompleteEvent, eventSink, localDataManager, sync)
        {
            // The chunk size comes from the FileChunkSize app setting, with a default of 0x4000,
            // which is 16384 bytes per GetFileChunk call.
            this._chunkSize = AppSettingsHelper.GetAppSettingsInt("FileChunkSize", 0x4000);
            this._syncPolicy = syncPolicy;
        }

        /// <summary>
        /// Check does the same work as Execute, so polling a download request simply resumes it.
        /// </summary>
        public ExecuteStatus Check(RequestData request, IAsyncAccessServer connection, out SyncMethodResult result)
        {
            _log.InfoFormat("DownloadProcessor.Check {0}", request.ID);            
            return this.Execute(request, connection, out result);
        }

        public ExecuteStatus Execute(RequestData request, IAsyncAccessServer connection, out SyncMethodResult result)
        {
            _log.InfoFormat("DownloadProcessor.Execute вход {0}", request.ID);

            result = new SyncMethodResult { Request = request, Source = request.Source };

            // Files are processed in order. A missing server file, a null chunk or a disposal
            // stops the loop and returns Waiting with RequestCompleted false. Any other exception
            // leaves this method uncaught.
            foreach (long fileId in request.Files)
            {
                try
                {
                    this.ProcessFileDownloading(request, connection, fileId);
                }
                catch (ServerFileNullException)
                {                    
                    return this.ReturnWaitingResult(result);
                }
                catch (NullFileChunkException)
                {                    
                    return this.ReturnWaitingResult(result);
                }
                catch (DisposingException)
                {                  
                    return this.ReturnWaitingResult(result);
                }
                // A disposal noticed between files also yields Waiting. The files already
                // processed stay registered, and the next attempt skips them once their hashes
                // check out.
                if ((this.Sync != null) && this.Sync.IsDisposing)
                {                    
                    return this.ReturnWaitingResult(result);
                }
            }
            result.RequestCompleted = true;
            _log.Info("DownloadProcessor.Execute выход ");
            return ExecuteStatus.Completed;
        }

        private void DownloadInvalidChunks(TalbeVia.Offline.Common.FileInfo localFileInfo, TalbeVia.Offline.Common.FileInfo serverFileInfo, IAsyncAccessServer connection, RequestData requestData)
        {
            if ((this.Sync != null) && this.Sync.IsDisposing)
            {                
                return;
            }

            // The server's chunk hashes for the whole file are the reference list. An empty or
            // null list throws, and Execute turns that into Waiting.
            FileChunkInfo[] serverChunkInfos = connection.GetFileChunkHashes(this.SessionId, requestData.ID, serverFileInfo);

            if ((serverChunkInfos == null) || (serverChunkInfos.Count<FileChunkInfo>() == 0))
            {
                throw new NullFileChunkException(_log, "DownloadProcessor.DownloadInvalidChunks: ошибка получения контрольных порций файла hash={0} с сервера.", new object[] { serverFileInfo.Hash });
            }
            if ((this.Sync != null) && this.Sync.IsDisposing)
            {                
                return;
            }
            // Local storage compares its copy against the server hashes and returns the chunks
            // that differ.
            FileChunkInfo[] invalidClientsChunkInfos = this.LocalDataStorage.GetFileChunkInfo(localFileInfo, serverChunkInfos);

            // An empty result also throws here, even though the whole-file check failed just
            // before, so the request goes back to Waiting rather than finishing.
            if ((invalidClientsChunkInfos == null) || (invalidClientsChunkInfos.Count<FileChunkInfo>() == 0))
            {
                throw new NullFileChunkException(_log, "DownloadProcessor.DownloadInvalidChunks: ошибка получения сбойных порций файла hash={0} из локального хранилища.", new object[] { localFileInfo.Hash });
            }
            foreach (FileChunkInfo info in invalidClientsChunkInfos)
            {
                if ((this.Sync != null) && this.Sync.IsDisposing)
                {                    
                    return;
                }
                // GetFileChunk takes an int length, so chunk sizes above int.MaxValue (0x7fffffff)
                // are rejected before the cast.
                if (info.Size > 0x7fffffffL)
                {
                    throw new InvalidCastException(string.Format("DownloadProcessor.DownloadInvalidChunks: ошибка размера порции файла size={0}", info.Size));
                }
                byte[] data = connection.GetFileChunk(this.SessionId, requestData.ID, serverFileInfo, info.Offset, (int) info.Size);
                this.LocalDataStorage.StoreFileChunk(localFileInfo, info.Offset, data);
            }

            // After the chunks are patched, the temp file must pass the hash check. If it fails,
            // DownloadFileException is raised, which Execute does not catch.
            if (!this.LocalDataStorage.CheckFile(localFileInfo, CheckFileFlags.IncludeTemp | CheckFileFlags.DeleteOnHashMismatch))
            {
                throw new DownloadFileException(_log, "DownloadProcessor.DownloadInvalidChunks: не удалось успешно докачать битые части файла {0}.", new object[] { localFileInfo.Hash });
            }
        }

        private TalbeVia.Offline.Common.FileInfo LoadFile(TalbeVia.Offline.Common.FileInfo fileInfo, IAsyncAccessServer connection, RequestData request)
        {
            // A temp file from an earlier attempt lets the download resume. Nothing is fetched
            // when the temp file is already at least the server size.
            TalbeVia.Offline.Common.FileInfo info = this.LocalDataStorage.GetTempFileInfo(fileInfo);
            if ((info == null) || (info.Size < fileInfo.Size))
            {
                int chunkSize = this._chunkSize;
                long offset = 0L;
                // With a partial temp file, writing continues after its last byte. With none, the
                // server FileInfo itself serves as the storage target, starting at offset 0.
                if (info != null)
                {
                    offset = info.Size;
                }
                else
                {
                    info = fileInfo;
                }
                byte[] chunkBytes = null;
                while (true)
                {
                    if ((this.Sync != null) && this.Sync.IsDisposing)
                    {
                        throw new DisposingException("При диспоузинге загрузка файла не должна быть", _log);
                    }
                    // The last chunk is trimmed to what remains. For example, a 40000-byte file
                    // with no temp file is read at offsets 0, 16384 and 32768, and the last read
                    // asks for 7232 bytes, after which sizeLeft is 0.
                    long sizeLeft = fileInfo.Size - offset;
                    if (sizeLeft == 0L)
                    {
                        return info;
                    }
                    if (chunkSize > sizeLeft)
                    {
                        chunkSize = (int)sizeLeft;
                    }
                    chunkBytes = connection.GetFileChunk(this.SessionId, request.ID, fileInfo, offset, chunkSize);
                    if (chunkBytes == null)
                    {
                        throw new NullFileChunkException(_log, "При загрузке кусочка файла сервер вернул null. \r\n                            Идентификатор запроса - {0}.\r\n                            Хеш файла - {1}\r\n                            количество пропущеных байтов - {2} \r\n                            длина кусочка - {3}", new object[] { request.ID, fileInfo.Hash, offset, chunkSize });
                    }
                    this.LocalDataStorage.StoreFileChunk(info, offset, chunkBytes);
                    // The offset advances by the bytes actually received, not by the size
                    // requested. An empty chunk ends the loop early and returns whatever has been
                    // stored so far.
                    offset += chunkBytes.Count<byte>();
                    if (chunkBytes.Count<byte>() <= 0)
                    {
                        break;
                    }
                }
            }
            return info;
        }

        private void ProcessFileDownloading(RequestData request, IAsyncAccessServer connection, long id)
        {
            // A null FileInfo means the server has no such file, and Execute maps this to Waiting.
            TalbeVia.Offline.Common.FileInfo serverFileInfo = connection.GetFileInfo(this.SessionId, request.ID, id);
            if (serverFileInfo == null)
            {
                throw new ServerFileNullException("FileInfo с сервера вернул null", _log);
            }

            if (this.LocalDataStorage.ExistsFile(serverFileInfo.Hash))
            {
                // A stored file is checked again only when the sync policy asks for it. A failed
                // check deletes the main copy because of DeleteOnHashMismatch, and the file is
                // then fetched again like a missing one.
                if (this._syncPolicy.CheckHashOnFileSync && !this.LocalDataStorage.CheckFile(serverFileInfo, CheckFileFlags.IncludeMain | CheckFileFlags.DeleteOnHashMismatch))
                {
                    // файл битый, загружаем заново и при ошибке докачиваем сбойные порции
                    if ((this.Sync != null) && this.Sync.IsDisposing)
                    {
                        // Returning here skips AddFile, so the file id is not registered until a
                        // later run.
                        return;
                    }

                    // LoadFile throws DisposingException if a shutdown begins mid-download, so a
                    // failed check is not followed by a full download.
                    TalbeVia.Offline.Common.FileInfo file = this.LoadFile(serverFileInfo, connection, request);
                    
                    if (!this.LocalDataStorage.CheckFile(file, CheckFileFlags.IncludeTemp | CheckFileFlags.DeleteOnHashMismatch))
                    {
                        this.DownloadInvalidChunks(file, serverFileInfo, connection, request);
                    }
                }
            }
            else
            {
                // файла нет, тогда грузим ..                

                TalbeVia.Offline.Common.FileInfo file = this.LoadFile(serverFileInfo, connection, request);
                
                if (!this.LocalDataStorage.CheckFile(file, CheckFileFlags.IncludeTemp | CheckFileFlags.DeleteOnHashMismatch))
                {
                    this.DownloadInvalidChunks(file, serverFileInfo, connection, request);
                }
            }            
            // The file id is linked to its server FileInfo only after a download or verification
            // has succeeded. When the hash policy is off, an existing file is linked without a
            // check.
            this.LocalDataStorage.AddFile(id, serverFileInfo);            
        }

        /// <summary>
        /// Marks the result as not completed and returns Waiting, so the caller retries the
        /// request.
        /// </summary>
        private ExecuteStatus ReturnWaitingResult(SyncMethodResult result)
        {
            result.RequestCompleted = false;
            return ExecuteStatus.Waiting;
        }
    }
}
