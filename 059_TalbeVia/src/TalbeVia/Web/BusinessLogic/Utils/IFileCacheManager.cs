using TalbeVia.WebServices.Server.Interfaces;

namespace TalbeVia.Web.BusinessLogic.Utils
{
    /// <summary>
    /// Contract for chunked uploads. An upload begins with StartUpload, which returns the
    /// identifier every later call must pass; chunks then go through Upload at their byte offset,
    /// and exactly one Complete method saves the result either as a new revision of an existing
    /// file or as a new file in a document. The caller reports the total length and a hash with its
    /// algorithm so the assembled bytes can be checked. Uploads left unfinished stay cached until
    /// Cleanup removes those unused for too long, so a slow client can lose its upload between
    /// chunks.
    /// </summary>
    public interface IFileCacheManager
    {
        /// <summary>
        /// Create upload and start it by transferring the initial chunk.
        /// </summary>
        /// <param name="firstChunk"></param>
        /// <returns>upload identifier</returns>
        string StartUpload(byte[] firstChunk);

        /// <summary>
        /// Transfer chunk of file.
        /// </summary>
        /// <param name="uploadId">identifier of the upload, must be one of the uploads returned by StartUpload before</param>
        /// <param name="content">content of the chunk</param>
        /// <param name="offset">offset in file to which this chunk belongs</param>
        void Upload(string uploadId, byte[] content, long offset);

        /// <summary>
        /// Save uploaded file to the server as a new revision.
        /// </summary>
        /// <param name="uploadId">identifier of the upload, must be one of the uploads returned by StartUpload before</param>
        /// <param name="fileId">identifier of the file for which new revision should be created</param>
        /// <param name="length">number of bytes uploaded in the file</param>
        /// <param name="hashAlgorithm">algorithm used to compute file hash</param>
        /// <param name="hash">file hash</param>
        /// <returns>identifier of the document in which revision should be created</returns>
        long CompleteNewVersion(ITalbeViaConnection connection, string uploadId, long fileId, long length, HashAlgorithm hashAlgorithm, byte[] hash);

        /// <summary>
        /// Save uploaded file to the server as a new file.
        /// </summary>
        /// <param name="uploadId">identifier of the upload, must be one of the uploads returned by StartUpload before</param>
        /// <param name="documentId">identifier of the document the file is to be put in</param>
        /// <param name="fileTypeId">type of the file</param>
        /// <param name="fileName">name of the file</param>
        /// <param name="length">number of bytes uploaded in the file</param>
        /// <param name="hashAlgorithm">algorithm used to compute file hash</param>
        /// <param name="hash">file hash</param>
        /// <returns>identifier of the newly created file</returns>
        long CompleteNewFile(ITalbeViaConnection connection, string uploadId, long documentId, long fileTypeId, string fileName, long length, HashAlgorithm hashAlgorithm, byte[] hash);

        /// <summary>
        /// Cleanup all uploads that are not used for too long.
        /// </summary>
        void Cleanup();
    }
}
