/*
 * Contract of the local store. It extends ISchedulerDataStorage and IDisposable with database
 * opening and transactions, and with reads and writes of objects and named lists. It adds a queue
 * of requests addressed by Guid and file storage addressed by hash, with chunked transfer. It also
 * answers size and sync-mode queries.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.BusinessObjects.Interfaces.Data;
using TalbeVia.Client.Offline.Data;
using TalbeVia.CommonTypes;
using TalbeVia.Repository;

using Talbevia.Client.CommonTypes;
using FileInfo=TalbeVia.Offline.Common.FileInfo;

namespace TalbeVia.Client.Offline
{
    /// <summary>
    /// Any parameterless call returning T fits this delegate.
    /// </summary>
    public delegate T LocalStorageMethodCall<T>();

    public interface ILocalDataStorage : ISchedulerDataStorage, IDisposable
    {
        void OpenDatabase(string address, string login);
        
        /// <summary>
        /// The caller owns the returned scope and must dispose it; Complete is its only extra
        /// member.
        /// </summary>
        ITransactionScope OpenTransactionScope();
        void SaveServerData(ServerDataOffline data);
        ServerDataOffline GetServerData();
        void SynchronizeRepository(IClientRepositoryManager repositoryManager);

        string RepositoryUpdatePath { get; }
        string TempPath { get; }

        void Start();

        // Работа с данными

        long NewID();

        void ExecuteRequest(CreateRequestData request);
        /// <summary>
        /// skip and count default to -1, the value passed when no paging is asked for.
        /// </summary>
        DataSet GetObjectList(string objectType, string[] members, IConstraint constraint, int skip = -1, int count = -1);
        /// <summary>
        /// members is a params array, so column names can follow listConstraint directly or be
        /// omitted.
        /// </summary>
        DataSet GetNamedList(CompoundKey objectId, string objectType, string listName, IConstraint listConstraint, params string[] members);
        /// <summary>
        /// Keys are params, so one call can add one key, several keys or none.
        /// </summary>
        void AddToList(CompoundKey objectId, string objectType, string listName, params CompoundKey[] list);
        void DeleteFromList(CompoundKey objectId, string objectType, string listName, params CompoundKey[] list);
        void SaveObject(CompoundKey id, string type, IAttributeCollection data);
        void SaveObject(CompoundKey id, string type, DataRow data);
        /// <summary>
        /// Unlike SaveObject, the list arrives as a whole DataTable together with a merge flag.
        /// </summary>
        void SaveNamedList(CompoundKey objectId, string objectType, DataTable list, bool merge);
        void ReceiveId(CompoundKey oldId, CompoundKey newId, string objectType);
        void UpdateObject(CompoundKey objectId, string objectType, IDictionary<string, string> members);
        bool UpdateObjectHeader(long objectId, IDictionary<string, string> members);
        bool UpdateHeader(BusinessObjectKey key, IDictionary<string, string> members);
        void SetLocalStatus(CompoundKey objectId, string objectType, LocalObjectState localStatus);

        /// <summary>
        /// states is an array, so one call can match several LocalRequestState values; skip and
        /// count page the result and includeData is chosen per call.
        /// </summary>
        RequestData[] GetRequests(LocalRequestState[] states, int skip, int count, bool includeData);
        void DeleteRequest(Guid id);
        void ReplaceRequest(Guid id, byte[] request, BusinessObjectKey[] contains, BusinessObjectKey[] depends, BusinessObjectKey mainObjectId);
        void MoveBefore(Guid id, Guid origin);
        void SetRequestState(Guid id, LocalRequestState state);

        /// <summary>
        /// From here on, file methods take either the offline FileInfo or a byte-array hash; chunks
        /// are addressed by a long offset and, on reads, an int size.
        /// </summary>
        FileInfo ImportFile(Stream stream);
        FileInfo MoveFileToStorage(string filePath);
        bool SetLocalFileName(FileInfo fileInfo, string fileName );
        TalbeVia.Offline.Common.FileInfo GetFileInfo(long id);
        void StoreFileChunk(TalbeVia.Offline.Common.FileInfo fileInfo, long offset, byte[] chunk);
        byte[] GetFileChunk(TalbeVia.Offline.Common.FileInfo fileInfo, long offset, int size);
        TalbeVia.Offline.Common.FileInfo GetTempFileInfo(TalbeVia.Offline.Common.FileInfo fileInfo);
        TalbeVia.Offline.Common.FileChunkInfo[] GetFileChunkInfo(TalbeVia.Offline.Common.FileInfo fileInfo, TalbeVia.Offline.Common.FileChunkInfo[] originalChunks);
        /// <summary>
        /// flags is a CheckFileFlags bit set, e.g. IncludeMain | ThrowOnHashMismatch, which is
        /// 0x09.
        /// </summary>
        bool CheckFile(TalbeVia.Offline.Common.FileInfo fileInfo, CheckFileFlags flags);
        void AddFile(long id, FileInfo fileInfo);
        Stream OpenFile(byte[] hash);
        void DeleteFile(byte[] hash);
        bool ExistsFile(byte[] hash);
        LocalFileInfo[] GetOldFileList(int count);

        void Check();
        long DatabaseSize();
        long FileStorageSize();
        ObjectHeader GetObjectHeader(long id);
        ObjectHeader GetHeader(BusinessObjectKey key);
        bool SetEntitySyncMode(string entityName, string attributeName, int mode);
        int GetEntitySyncMode(string entityName, string attributeName);
        bool DeleteObject(CompoundKey id, string entityName, bool keepReferencies);

        RequestData[] GetDependentRequests(Guid requestId, bool newIdOnly, bool recursive, bool includeData);
        byte[] GetRequestResult(Guid requestId);
        bool SetRequestResult(Guid requestId, byte[] result);
        bool ChangeRequestState(Guid requestId, LocalRequestState[] oldStates, LocalRequestState newState);
        bool IsObjectReferenced(BusinessObjectKey key);
    }


    
}
