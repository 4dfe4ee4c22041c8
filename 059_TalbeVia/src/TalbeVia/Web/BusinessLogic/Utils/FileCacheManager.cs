/*
 * Keeps uploaded file content in temporary .tmp files in one cache folder until it is passed on to
 * the server as a new file version or as a new file of a document. StartUpload issues a GUID
 * upload id and may write the first chunk. Upload writes each later chunk at its offset.
 * CompleteNewVersion or CompleteNewFile then fixes the declared length, checks the hash, streams
 * the file to the server and deletes it. Cleanup removes .tmp files whose last write is older than
 * the keep time, including those left behind when a completion call threw before its delete.
 */
using System;
using System.IO;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Common.Interfaces.CommonTypes;
using TalbeVia.Common.Interfaces.Exceptions;
using log4net;
using System.Threading;
using TalbeVia.WebServices.Server.Interfaces;
using FileInfo = System.IO.FileInfo;

namespace TalbeVia.Web.BusinessLogic.Utils
{
    /// <summary>
    /// Обеспечивает временное кеширование данных при одно
    /// - и многокомпонентных ( в разработке) загрузках файлов на сервер.
    /// </summary>
    public class FileCacheManager : IFileCacheManager
    {
        /// <summary>
        /// Logger
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Extention of temporary file
        /// </summary>
        private const string _tempFileExt = ".tmp";

        /// <summary>
        /// Folder that holds every temporary upload file; Cleanup scans it for the .tmp mask.
        /// </summary>
        private string _cacheFolder;

        /// <summary>
        /// Age limit for Cleanup, measured against each file's LastWriteTime and not its creation
        /// time.
        /// </summary>
        private TimeSpan _keepUploadedFile;
        /// <summary>
        /// Number placed in front of every temp file name, so the name depends on both this folder
        /// and the upload GUID.
        /// </summary>
        private int securePrefix;

        public FileCacheManager(string cacheFolder, TimeSpan keepUploadedFile)
        {
            log.InfoFormat("FileCacheManager. CacheFolder = [{0}], keepInCacheTime={1}", cacheFolder, keepUploadedFile);
            _cacheFolder = cacheFolder;
            _keepUploadedFile = keepUploadedFile;
            // The folder path is upper-cased before hashing, so paths that differ only in letter
            // case give the same prefix.
            securePrefix = cacheFolder.ToUpper().GetHashCode();
        }

        /// <summary>
        /// Начинает новую двух компонетную операцию загрузки.
        /// В обязательном порядке должна быть вызвана операция
        /// <see cref="CompleteNewVersion"/> или <see cref="CompleteNewFile"/>.
        /// </summary>
        /// <param name="firstChunk">Массив с первой частью файла</param>
        /// <returns>Возвращает уникальный идентификатор загрузки
        /// для использования в дальнейшем.</returns>

        public string StartUpload(byte[] firstChunk)
        {
            // The "N" format gives 32 hex digits without hyphens; GetUploadFileName parses this id
            // back into a GUID for each later call.
            var uploadId = Guid.NewGuid().ToString("N");


            // A null chunk only reserves the id, and no file exists until the first Upload. An
            // empty non-null array is passed on and rejected by Upload.
            if (firstChunk != null)
            {
                Upload(uploadId, firstChunk, 0);
            }

            return uploadId;
        }

        /// <summary>
        /// Добавляет в существующую закачку очередную порцию в диапазоне [0, maxInt] 
        /// </summary>
        /// <param name="uploadId">
        /// Уникальный идентификатор закачки.
        /// </param>
        /// <param name="content">Часть дополняемого файла в байтовом представлении</param>
        /// <param name="offset">Позиция записи в файл</param>
        public void Upload(string uploadId, byte[] content, long offset)
        {
            if (content == null || content.Length == 0)
            {
                throw new ValidationException(log, "Передано пустое содержимое. uploadID=[{0}]", uploadId);
            }

            var fileName = GetUploadFileName(uploadId);
            // OpenOrCreate keeps bytes already written, so chunks can arrive in any order.
            // FileShare.None makes a second open of the same upload fail while this write is
            // running.
            using (var fs =  File.Open(fileName, FileMode.OpenOrCreate, FileAccess.Write, FileShare.None))
            {
                // A position past the end makes the file grow: a 100-byte chunk at offset 200 on
                // an empty file leaves it 300 bytes long.
                fs.Position = offset;
                fs.Write(content, 0, content.Length);
            }
        }

        /// <summary>
        /// Добавляет новую версию к существующему файлу
        /// </summary>
        public long CompleteNewVersion(ITalbeViaConnection connection, string uploadId, long fileId,
            long length, HashAlgorithm hashAlgorithm, byte[] hash)
        {
            var fileName = GetUploadFileName(uploadId);
            // FileMode.Open throws if no chunk was ever uploaded for this id. ReadWrite is needed
            // because SetLength may truncate or extend the file.
            using (var stream = File.Open(fileName, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
            {
                // The length is fixed before hashing, so the hash covers exactly the bytes that
                // will be sent.
                SetLength(uploadId, stream, length);
                CheckHash(uploadId, stream, hash, hashAlgorithm);

                // CheckHash leaves the position at the end of the stream, so it is rewound before
                // the content is sent.
                stream.Position = 0;
                using (var request = new AddVersionToFileParams
                {
                    FileId = fileId,
                    SessionGuid = connection.SessionID,
                    Content = stream
                })
                {
                    var response = connection.Server.AddVersionToFileStreamed(request);
                    // The handle is closed here because it was opened with FileShare.None, and
                    // deleting the file while it is still open would fail.
                    stream.Close();

                    // A failed delete is only logged. If the server call throws, this line is
                    // never reached and the file stays for Cleanup.
                    TryToDelete(fileName);

                    return response.ID;
                }
            }
        }

        /// <summary>
        /// Добавляет новый файл к существующему документу
        /// </summary>
        public long CompleteNewFile(ITalbeViaConnection connection, string uploadId,  
            long documentId, long fileTypeId, string sourceFileName, 
            long length, HashAlgorithm hashAlgorithm, byte[] hash)
        {
            var fileName = GetUploadFileName(uploadId);
            // Same steps as CompleteNewVersion: open the file, fix its length, check the hash,
            // rewind, send, close, then delete.
            using (var stream = File.Open(fileName, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
            {
                SetLength(uploadId, stream, length);
                CheckHash(uploadId, stream, hash, hashAlgorithm);

                stream.Position = 0;
                using (var request = new AddFileToDocumentParams
                {
                    SessionGuid = connection.SessionID,
                    DocumentId = documentId,
                    FileTypeId = fileTypeId,
                    Name = sourceFileName,
                    Content = stream
                })
                {
                    var response = connection.Server.AddFileToDocumentStreamed(request);
                    stream.Close();

                    TryToDelete(fileName);

                    return response.ID;
                }
            }
        }

        /// <summary>
        /// Проверяет Cache на устаревшие файлы и
        /// удаляет их.
        /// </summary>
        public void Cleanup()
        {
            log.Info("Cleanup. Вход");

            var di = new DirectoryInfo(_cacheFolder);
            var mask = string.Concat("*", _tempFileExt);
            log.DebugFormat("Cleanup. Dir=[{0}], mask=[{1}]", _cacheFolder, mask); 

            FileInfo[] allFiles = null;
            int attempt;
            // Up to three tries to list the folder. After each failed try, including the third,
            // the thread sleeps 10 seconds, so an unreadable folder blocks this call for about 30
            // seconds.
            for (attempt = 0; attempt < 3; attempt++)
            {
                try
                {
                    allFiles = di.GetFiles(mask);
                    break;
                }
                catch (Exception e)
                {
                    log.Info("Cleanup. GetFiles", e); 
                }

                log.DebugFormat("Cleanup. Slep for 10 sec");
                Thread.Sleep(TimeSpan.FromSeconds(10));
            }

          

            // Null means all three listings failed, so nothing is deleted in this run.
            if (allFiles == null)
            {
                log.Warn("Cleanup. Files are not enumerated");
                return;
            }

            if (allFiles.Length == 0)
            {
                return;
            }

            // With a keep time of 1 hour and a current time of 12:00, the cutoff is 11:00, and
            // files last written before 11:00 are deleted.
            var lastAccessTime = DateTime.Now.Subtract(_keepUploadedFile);
            log.DebugFormat("Cleanup. Keep time: {0}. Try to delete all before {1:g}",
                _keepUploadedFile, lastAccessTime);

            foreach (var file in allFiles)
            {
                // An upload that is still receiving chunks keeps getting new write times, so it
                // survives. The mask matches every .tmp file in the folder, whatever its prefix.
                if(file.LastWriteTime >= lastAccessTime)
                    continue;//Файл обновлялся недавно и нет смысла его стирать.
            
                TryToDelete(file);
            }
        }

        /// <summary>
        /// Throws ValidationException when GuidHelper does not report the id as a GUID, so a
        /// malformed id never reaches a file path.
        /// </summary>
        private string GetUploadFileName(string uploadId)
        {
            bool isGuid;
            var guid = GuidHelper.TryGetGuid(uploadId, false, out isGuid);
            if (!isGuid)
            {
                throw new ValidationException(log, "Переданный идентификатор имеет неправильный формат: [{0}]", uploadId);
            }

            // For example, prefix 12345 and a GUID give "12345" followed by 32 hex digits and
            // ".tmp".
            var tempFileName = string.Format("{0}{1:N}{2}", securePrefix, guid, _tempFileExt);


            var fileName = Path.Combine(_cacheFolder, tempFileName);
            return fileName;
        }

        /// <summary>
        /// A length of zero or less leaves the file as it is. Otherwise the file is truncated or
        /// extended: a 300-byte file with length 250 becomes 250 bytes.
        /// </summary>
        private static void SetLength(string uploadID, FileStream stream, long length)
        {
            if (length > 0 && stream.Length != length)
            {
                log.WarnFormat("SetLength. uploadID=[{0}] form {1} to {2}", uploadID, stream.Length, length); 
                stream.SetLength(length);
            }
        }
        /// <summary>
        /// Skips the check when the algorithm is None. Otherwise a hash must be supplied, and the
        /// method throws ValidationException on a length mismatch or on the first differing byte.
        /// </summary>
        private void CheckHash(string uploadID, Stream stream, byte[] hash, HashAlgorithm hashAlgorithm)
        {
            if (hashAlgorithm == HashAlgorithm.None)
            {
                return;
            }
            if (hash == null || hash.Length == 0)
            {
                throw new ValidationException(log, "CheckHash. Не передан требуемый хэш. UploadID=[{0}]", uploadID);
            }

            using (var alg = FileHelper.GetHashAlgorithm(hashAlgorithm))
            {
                // The hash is computed over the whole file from the start, whatever the current
                // position is.
                stream.Position = 0;
                var calcHash = alg.ComputeHash(stream);

                if (calcHash.Length != hash.Length)
                {
                    throw new ValidationException(log, "CheckHash. Не совпадает длина хэша. UploadID=[{0}]", uploadID);
                }
                for (int i = 0; i < calcHash.Length; i++)
                {
                    if (calcHash[i] != hash[i])
                    {
                        throw new ValidationException(log, "CheckHash. Не совпадает хэш. UploadID=[{0}]", uploadID);
                    }
                }
            }
        }
        /// <summary>
        /// Пытается стереть устаревший файл.
        /// </summary>
        private void TryToDelete(FileInfo fileInfo)
        {
            log.DebugFormat("TryToDelete: {0}", fileInfo.Name);
            // Up to three delete attempts. After each failure, including the last, there is a
            // 5-second sleep, and only the third failure is logged as a warning. A success breaks
            // out of the loop with no sleep.
            for (int retry = 0; retry < 3; retry++)
            {
                try
                {
                    fileInfo.Delete();
                    log.InfoFormat("TryToDelete. Устаревшая загрузка удалена. {0}",  fileInfo.Name);
                    break;
                }
                catch (Exception e)
                {
                    if (retry == 2)
                    {
                        log.WarnFormat("Fail to delete {0}: {1}", fileInfo.Name, e);
                    }
                }

                Thread.Sleep(TimeSpan.FromSeconds(5));
            }
        }
        /// <summary>
        /// A single attempt. Any exception is logged and swallowed, so a completed upload still
        /// returns its server id even if its temp file cannot be removed.
        /// </summary>
        private void TryToDelete(string fileName)
        {
            log.DebugFormat("TryToDelete: {0}", fileName);
            try
            {
                File.Delete(fileName);
                log.DebugFormat("TryToDelete. Успешная загрузка удалена. {0}", fileName);
            }
            catch (Exception e)
            {
                log.WarnFormat("Fail to delete {0}: {1}", fileName, e);
            }
        }
    }
}
