/*
 * Locks the files behind a set of file versions for the current user and returns the IDs of the
 * files it locked. Execute first maps the versions to their distinct documents and holds a shared
 * lock on them through LockIfFirst. Then, inside a transaction, it maps each version to its file
 * and calls DataManager.Lock on every file in ascending ID order. A failed lock throws
 * LockException unless ignoreLockErrors is set, in which case that file is left out of Response.
 * Both helpers read the VERSION entity and fail with RepositoryException if it or the reference
 * they need is missing.
 */
using TalbeVia.CommonTypes.Exceptions;
using TalbeVia.Repository;
using TalbeVia.Server.DataLayer;
using TalbeVia.Server.DataLayer.Interfaces.Locks;
using TalbeVia.Server.Repository.Constraints;
using TalbeVia.Server.Repository.Interfaces;
using log4net;
using System ;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using AccessDeniedException = TalbeVia.Common.Interfaces.Exceptions.AccessDeniedException;
using LockException = TalbeVia.Common.Interfaces.Exceptions.LockException;
using DataSetTools = TalbeVia.Common.Interfaces.CommonTypes.Utils.DataSetTools;
using AttributeConstraint = TalbeVia.Server.Repository.Constraints.AttributeConstraint;

namespace TalbeVia.Server.Processing.BusinessRequest
{
    public sealed class LockFilesForVersionsRequest : WriteRequest
    {
        /// <summary>
        /// Version IDs as the caller sent them; GetFilesForVersions returns one file per entry, in
        /// this same order.
        /// </summary>
        readonly long[] _versionIDs;
        /// <summary>
        /// When true, a file that cannot be locked is skipped instead of aborting the whole
        /// request.
        /// </summary>
        readonly bool _ignoreLockErrors;
        public LockFilesForVersionsRequest(IObjectContainer container, IUserData user, long[] versionIDs, bool ignoreLockErrors)
            : base(container, user)
        {
            _versionIDs = versionIDs;
            _ignoreLockErrors = ignoreLockErrors;
        }

        public override void Execute()
        {
            IEnumerable<long> documentIDs = GetDocumentList(_versionIDs);
            ILockServiceClient lockService = Container.DataManager.LockService;
            // The document lock is taken before the transaction is created, so on leaving the
            // block the transaction is disposed first and the lock is released last.
            using (lockService.LockIfFirst(documentIDs, LockType.Shared))
            using (var entry = Container.DataManager.CreateTransaction())
            {
                var goodFiles = new List<long>();
                long[] files = GetFilesForVersions(_versionIDs);
                // бегаем по файлам в возрастающем порядке - так мы предотвращаем потанцевальную блокировку
                long[] tmp = (long[])files.Clone();
                // Only the clone is sorted, so files keeps version order while the loop walks IDs
                // upward; for example, files [9, 4, 7] are locked as 4, 7, 9.
                Array.Sort(tmp);
                foreach (long file in tmp)
                {
                    bool lockRes = Container.DataManager.Lock(file, User.ID, entry);
                    if (!lockRes)
                    {
                        // Without ignoreLockErrors, the first failure throws, so the commit at the
                        // end of the block is never reached.
                        if (!_ignoreLockErrors)
                        {
                            throw new LockException(string.Format("Пользователь id={0} не смог заблокировать файл id={1}",
                                User.ID, file), log);
                        }
                    } else
                    { // если мы не смогли заблокировать это не значит, что мы не сможем получить этот файл
                      // ведь кроме файлов может быть запрошена метаинформация (констраинты и прочее) - она бывает актуальна и в отсуствии блокировки
                        goodFiles.Add(file);
                    }
                }
                // Response holds only the files actually locked, in ascending ID order, so it can
                // be shorter than the version list when errors are ignored.
                Response = goodFiles.ToArray();
                Container.DataManager.CommitTransaction(entry);
            }
        }

        /// <summary>
        /// Returns each distinct DocumentID referenced by the given versions; for example, versions
        /// 10 and 11 of document 5 and version 12 of document 6 yield 5 and 6.
        /// </summary>
        IEnumerable<long> GetDocumentList(long[] versionIDs)
        {
            IServerEntity versionEntity = Container.DataManager.RepositoryManager.GetEntity("VERSION");
            if (versionEntity == null)
            {
                throw new RepositoryException(log, "Сущность {0} не найдена", "VERSION");
            }
            IReadQuery versionQuery = new ReadQuery(versionEntity,
                new AttributeConstraint(ConstraintOperations.In, versionEntity.SingleModelKey, versionIDs, false, true));

            IServerReferenceAttribute docRef = versionEntity.GetReference("DocumentID");
            if (docRef == null)
            {
                throw new RepositoryException(log, "Ссылка {0} не найдена у сущности {1}", "DocumentID", versionEntity);
            }
            versionQuery.AddAttribute(docRef);
            DataTable versionTable = SimpleDataLoader.GetData(Container.DataManager, versionQuery, User).Data.Tables["VERSION"];
            // The query is deferred: Distinct over the already loaded table runs when the result
            // is enumerated, not when it is returned.
            IEnumerable<long> documentIDs = (from DataRow row in versionTable.Rows
                                                 // первичные ключи документа
                                             let docID = DataSetTools.AsLong(row, "DocumentID")
                                             select docID).Distinct();
            return documentIDs;
        }

        /// <summary>
        /// Returns the file of each version in the same order as versionIDs. Each version is
        /// matched back by key rather than by row position; for example, versionIDs [12, 10] with
        /// rows (10→A) and (12→B) give [B, A].
        /// </summary>
        long[] GetFilesForVersions(long[] versionIDs)
        {
            IServerEntity versionEntity = Container.DataManager.RepositoryManager.GetEntity("VERSION");
            if (versionEntity == null)
            {
                throw new RepositoryException(log, "Сущность {0} не найдена", "VERSION");
            }
            IReadQuery q = new ReadQuery(versionEntity,
                new AttributeConstraint(ConstraintOperations.In, versionEntity.SingleModelKey, versionIDs, false, true));
            q.AddAttribute(versionEntity.SingleModelKey);
            IServerReferenceAttribute fileRef = versionEntity.GetReference("FILE");
            if (fileRef == null)
            {
                throw new RepositoryException(log, "Ссылка {0} не найдена у сущности {1}", "FILE", versionEntity);
            }
            q.AddAttribute(fileRef);
            DataTable table = SimpleDataLoader.GetData(Container.DataManager, q, User).Data.Tables["VERSION"];
            // The row count must equal the number of requested IDs; otherwise ProcessingException
            // is thrown before any file is locked.
            if (versionIDs.Length != table.Rows.Count)
            {
                throw new ProcessingException(log, "Длина списка версий с сервера {0} не совпадает с длиной списка с клиента {1}",
                   table.Rows.Count, versionIDs.Length);
            }
            var res = (from DataRow row in table.Rows
                       let versionKey = DataSetTools.AsLong(row, versionEntity.SingleModelKey.Name)
                       let fileKey = DataSetTools.AsLong(row, fileRef.Name)
                       select new { VerID = versionKey, FileID = fileKey });
            var files = new List<long>();
            for (int i = 0; i < versionIDs.Length; i++)
            {
                long versionID = versionIDs[i];
                // res is a deferred query, so each FirstOrDefault rescans the rows; item is null
                // when no row carries this version key, which raises ProcessingException.
                var item = res.FirstOrDefault(y => y.VerID == versionID);
                if (item == null)
                {
                    throw new ProcessingException(log, "Не получена информация для версии {0}", versionID);
                }
                files.Add(item.FileID);
            }
            return files.ToArray();
        }


        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    }
}
