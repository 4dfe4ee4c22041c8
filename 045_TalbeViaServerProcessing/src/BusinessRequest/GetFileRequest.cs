/*
 * Reads a stored file version's body for a client and offers static lookups on version rows.
 * Execute first maps the version ID to its file ID through GetFileID. It checks the caller's
 * GETVERSION right on that file, and only then reads the Content column of the VERSIONBODY row
 * keyed by the version ID. ResultSerialization picks the path: ReadAsBytes puts a byte array into
 * Response, and ReadAsStream fills a HybridDoubleStream through the request context and returns
 * its read side. GetVersionInfo and ReadFileVersions are public static lookups on the VERSION
 * entity that need no request instance.
 */
namespace TalbeVia.Server.Processing.BusinessRequest {
    using System;
    using System.Data;
    using System.IO;
    using System.Reflection;
    using System.Xml.Serialization;
    using log4net;
    using TalbeVia.Common.Interfaces;
    using TalbeVia.Common.Interfaces.CommonTypes.Exceptions;
    using TalbeVia.Common.Interfaces.CommonTypes.Streaming;
    using TalbeVia.Common.Interfaces.CommonTypes.Utils;
    using TalbeVia.CommonTypes.Attributes;
    using TalbeVia.CommonTypes.Exceptions;
    using TalbeVia.CommonTypes.ServerTypes;
    using TalbeVia.CommonTypes.Streaming;
    using TalbeVia.Server.Constants;
    using TalbeVia.Server.DataLayer;
    using TalbeVia.Server.DataLayer.Data;
    using TalbeVia.Server.DataLayer.Interfaces;
    using TalbeVia.Server.Repository;
    using TalbeVia.Server.Repository.Constraints;
    using TalbeVia.Server.Repository.Interfaces;
    using TalbeVia.Repository;
    using TalbeVia.CommonTypes.Utils;
    using AttributeConstraint = TalbeVia.Server.Repository.Constraints.AttributeConstraint;
    using GroupConstraint = TalbeVia.Server.Repository.Constraints.GroupConstraint;


    public sealed class GetFileRequest: ReadRequest {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        
        /// <summary>
        /// Key of the VERSIONBODY and VERSION rows this request reads; it is also passed to the
        /// base constructor with the "GETVERSION" name.
        /// </summary>
        private readonly long _versionID;

        public GetFileRequest(IObjectContainer container, IUserData user, long versionID, int memoryStreamLimit)
            : base(container, user, "GETVERSION", versionID) {

            _versionID = versionID;
            // Passed on to HybridDoubleStream in ReadAsStream; the byte-array path does not use
            // it.
            this.MemoryStreamLimit = memoryStreamLimit;
        }

        public override void Execute() {

            var rep = this.Container.DataManager.RepositoryManager.CurrentRepository;
            
            // The right is checked per file, not per version, so the version must be resolved to
            // its file first; GetFileID throws ProcessingException when the version row is missing
            // or its FileID is 0.
            long fileID = GetFileID(this.Container.DataManager, _versionID);

            var isAllowed = this.Container.DataManager.CheckFileRight("GETVERSION", User.SessionID, fileID);
            // A denied check stops the request before any body data is read.
            if(!isAllowed)
                throw new TalbeVia.Common.Interfaces.Exceptions.AccessDeniedException(
                    log, "Доступ к файлу запрещён, id={0}", fileID
                );

            // The context lives only for this read: ReadAsStream reaches it again through
            // query.RequestContext to attach its write stream, and it is disposed once either read
            // path returns.
            using(var context = new RequestContext()) {
                context.Variables["AllowGetFileContent"] = true;
                string en1Name = "VERSIONBODY";
                IServerEntity en1 = rep.GetEntity(en1Name);
                // Selects the single VERSIONBODY row whose model key equals the version ID,
                // reading only Content and AccessDoc.
                var query1 = new ReadQuery(en1, new AttributeConstraint(ConstraintOperations.Equal, en1.SingleModelKey, _versionID, true, false), context);
                query1.AddAttribute("Content");
                query1.AddAttribute("AccessDoc");
                if(this.ResultSerialization != SerializationMode.STREAM)
                    this.ReadAsBytes(query1);
                else
                    this.ReadAsStream(query1);
            }
        }

        /// <summary>
        /// Loads the body row and stores its Content as a byte array in Response. When the loader
        /// returns a null table, Response is left as it was. With zero rows, or a Content value
        /// that is not a byte array, Response becomes null.
        /// </summary>
        private void ReadAsBytes(ReadQuery query) {
            var dt = SimpleDataLoader.GetData(this.Container.DataManager, query, User).DataTable;

            if(dt != null) {
                var content = (dt.Rows.Count == 0) ? null : (dt.Rows[0]["Content"] as byte[]);

                this.Response = content;
            }
        }

        /// <summary>
        /// The write side of a HybridDoubleStream is handed to the request context before the load,
        /// so the loader can write Content into it, and the read side becomes the Response. Zero
        /// rows, a null table or a Content value that is not a Stream raise
        /// OperationDeniedException naming the version ID.
        /// </summary>
        private void ReadAsStream(ReadQuery query) {

            using(var contentStream = new HybridDoubleStream(this.MemoryStreamLimit, this.Container.DataManager.PerformanceMonitor)) {

                Stream rStream = null;
                // The write stream is disposed at the end of this block, before the read side is
                // requested below.
                using(var wStream = contentStream.GetWriteStream()) {
                    var context = query.RequestContext;
                    context.SetData(wStream);

                    DataTable dt;
                    // FullTextSearchException and DocServerException pass through unchanged; every
                    // other exception is wrapped in ProcessingException whose message names this
                    // request.
                    try {
                        dt = SimpleDataLoader.GetData(this.Container.DataManager, query, User).DataTable;
                    }
                    catch(FullTextSearchException) {
                        throw;
                    }
                    catch(TalbeVia.Common.Interfaces.Exceptions.DocServerException) {
                        throw;
                    }
                    catch(Exception e) {
                        throw new ProcessingException("Возникли ошибки при получении тела файла, запрос GetFileRequest", e, log);
                    }

                    if(dt != null) {
                        // rStream is only tested for null; the Response is taken from
                        // contentStream, not from this object.
                        rStream = (dt.Rows.Count == 0) ? null : (dt.Rows[0]["Content"] as Stream);
                    }
                }

                if(rStream != null)
                    this.Response = contentStream.GetReadStream();
                else
                    throw new TalbeVia.Common.Interfaces.Exceptions.OperationDeniedException(log, "нет данных по файлу {0}.", _versionID);
            }
        }

        /// <summary>
        /// Resolves a version ID to its file ID by reading FileID from the VERSION row keyed by
        /// versionID. Load errors are wrapped in ProcessingException, and a missing row or a FileID
        /// of 0 also throws, so callers never get 0 back.
        /// </summary>
        public static long GetFileID(IDataManagerEx dataManager, long versionID) {
            var entity = dataManager.RepositoryManager.GetEntity("VERSION");
            var constraint = new AttributeConstraint(ConstraintOperations.Equal, entity.SingleModelKey, versionID, true, false);
            var query = new ReadQuery(entity, constraint);
            query.AddAttribute("FileID");

            DataTable dt;
            try {
                dt = SimpleDataLoader.GetData(dataManager, query).DataTable;
            }
            catch(Exception e) {
                throw new ProcessingException(log, e, "Возникли ошибки при чтении версии файла с ID = {0}", versionID);
            }

            if(dt.Rows.Count == 0)
                throw new ProcessingException(log, "Не найден файл (главная версия) для версии с ID = {0}", versionID);
       
            long fileId = dt.Rows[0].AsLong( "FileID");
            if(fileId == 0)
                throw new ProcessingException(log, "Пустое значение идентификатора файла для версии с ID = {0}", versionID);

            return fileId;
        }

        /// <summary>
        /// Reads one VERSION row by its ID attribute and copies the document, file, status, file
        /// number and version numbers into a VersionInfo. The ID field is set from the argument
        /// itself. A null table or no row throws ProcessingException.
        /// </summary>
        public static VersionInfo GetVersionInfo(IDataManagerEx dataManager, long versionID) {
            var rep = dataManager.RepositoryManager.CurrentRepository;

            string entityName1 = "VERSION";
            var en1 = rep.GetEntity(entityName1);

            var constraint = AttributeConstraint.Equal(en1.GetAttribute("ID"), versionID);
            var query = new ReadQuery(en1, constraint);

            query.AddAttribute("DocumentID");
            query.AddAttribute("FileID");
            query.AddAttribute("FileNumber");
            query.AddAttribute("VerN");
            query.AddAttribute("SubVerN");
            query.AddAttribute("StatusFile");

            query.Hints.Trusted();
            var dt = SimpleDataLoader.GetData(dataManager, query).DataTable;

            if(dt == null || dt.Rows.Count == 0)
                throw new ProcessingException(log, "Не удалось прочитать данные для версии id={0}", versionID);

            DataRow dr = dt.Rows[0];
            return new VersionInfo {
                ID = versionID,
                DocumentID = DataSetTools.AsLong(dr, "DocumentID"),
                FileID = DataSetTools.AsLong(dr, "FileID"),
                StatusID = DataSetTools.AsLong(dr, "StatusFile"),
                FileNumber = DataSetTools.AsInt(dr, "FileNumber"),
                VersionNumber = DataSetTools.AsInt(dr, "VerN"),
                DSVersionNumber = DataSetTools.AsInt(dr, "SubVerN"),
            };
        }

        /// <summary>
        /// Returns every VERSION row that shares the given version's DocumentID and FileNumber,
        /// requesting only the readMembers columns. For example, DocumentID 7 and FileNumber 2
        /// select each row with those two values, whatever its version numbers. An empty result
        /// throws, with version.ID in the message.
        /// </summary>
        public static DataTable ReadFileVersions(IDataManagerEx dataManager, VersionInfo version, params string[] readMembers) {
            var rep = dataManager.RepositoryManager.CurrentRepository;

            string entityName1 = "VERSION";
            var en1 = rep.GetEntity(entityName1);

            var constraint = GroupConstraint.Combine(
                AttributeConstraint.Equal(en1.GetAttribute("DocumentID"), version.DocumentID),
                AttributeConstraint.Equal(en1.GetAttribute("FileNumber"), version.FileNumber)
            );

            var query = new ReadQuery(en1, constraint);
            foreach(var c in readMembers)
                query.AddAttribute(c);

            query.Hints.Trusted();
            DataTable dt;

            dt = SimpleDataLoader.GetData(dataManager, query).DataTable;

            if(dt == null || dt.Rows.Count == 0)
                throw new ProcessingException(log, "Не удалось определить номер файла и номер версии файла с ID = {0}", version.ID);

            return dt;
        }
    }
}
