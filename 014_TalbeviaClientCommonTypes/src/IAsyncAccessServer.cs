/*
 * A WCF service contract for an asynchronous access server, in which each data operation takes a
 * session Guid and most also take a request Guid. A client submits work through ExecuteRequest
 * under an id of its own choosing, then passes that id to GetRequestState or GetRequestStates.
 * Files move in chunks addressed by offset and size, and lists are paged through skip, count and
 * chunkLength. Each operation's FaultContract attributes name the typed faults it may return.
 */
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.Common.Interfaces.CommonTypes;
using TalbeVia.Offline.Common.Faults;
using System.Data;
using System;
using System.Collections.Generic;
using System.ServiceModel;
using TalbeVia.Offline.Common;

namespace Talbevia.Client.CommonTypes
{
    /// <summary>
    /// Client and server must declare the same contract namespace, because WCF builds message
    /// actions from it and calls will not match otherwise.
    /// </summary>
    [ServiceContract(Namespace = "http://services.jallevel.ru/talbevia")]
    public interface IAsyncAccessServer
    {
        /// <summary>
        /// Only AASInnerFault is declared here, so any other server exception reaches the client as
        /// an untyped fault.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(AASInnerFault))]
        Version Version();

        /// <summary>
        /// Unlike most operations below, the session Guid comes last here and in
        /// GetRepositoryModule.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(AASFromDorvaDorFault))]
        [FaultContract(typeof(AASNotFoundDorvaDorFault))]
        [FaultContract(typeof(AASSessionFault))]
        IDictionary<string, Guid> GetRepositoryVersion(Guid sessionGuid);

        [OperationContract]
        [FaultContract(typeof(AASSessionFault))]
        [FaultContract(typeof(AASFromDorvaDorFault))]
        [FaultContract(typeof(AASNotFoundDorvaDorFault))]
        String GetRepositoryModule(String name, Guid sessionGuid);

        /// <summary>
        /// The request arrives as raw bytes, which is why AASSerializerFault is declared; the
        /// caller-chosen id is the key that the state queries later take.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(AASInnerFault))]
        [FaultContract(typeof(AASFromDorvaDorFault))]
        [FaultContract(typeof(AASNotFoundDorvaDorFault))]
        [FaultContract(typeof(AASSerializerFault))]
        [FaultContract(typeof(AASSessionFault))]
        [FaultContract(typeof(AASFileRegisterFault))]
        [FaultContract(typeof(AASCheckedRequestExecutionFault))]
        RequestResult ExecuteRequest(Guid sessionID, Guid id, byte[] request, long[] contains, long[] depends);

        /// <summary>
        /// This takes a single request id, while GetRequestStates below takes an array of ids in
        /// one call.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(AASInnerFault))]
        [FaultContract(typeof(AASSessionFault))]
        [FaultContract(typeof(AASSerializerFault))]
        RequestResult GetRequestState(Guid sessionID, Guid id);

        /// <summary>
        /// получить состояния запросов
        /// </summary>
        /// <param name="sessionID"></param>
        /// <param name="idList"></param>
        /// <returns></returns>
        [OperationContract]
        [FaultContract(typeof(AASInnerFault))]
        [FaultContract(typeof(AASSessionFault))]
        [FaultContract(typeof(AASSerializerFault))]

        RequestResult[] GetRequestStates(Guid sessionID, Guid[] idList);

        /// <summary>
        /// The offset is a long and the size an int, so a file can go past Int32 range while each
        /// chunk cannot. FileInfo here is not System.IO.FileInfo, since System.IO is not imported.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(AASFileNotFoundFault))]
        [FaultContract(typeof(AASFileOperationFault))]
        [FaultContract(typeof(AASInnerFault))]
        [FaultContract(typeof(AASSessionFault))]
        byte[] GetFileChunk(Guid sessionID, Guid requestID, FileInfo fileInfo, long offset, int size);

        /// <summary>
        /// This returns FileChunkInfo entries for a file in the scope of a request, with no offset
        /// or size.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(AASSessionFault))]
        [FaultContract(typeof(AASFileNotFoundFault))]
        [FaultContract(typeof(AASFileOperationFault))]
        FileChunkInfo[] GetFileChunkHashes(Guid sessionID, Guid requestID, FileInfo fileInfo);

        /// <summary>
        /// This is the upload direction: it takes no request id, and the chunk is placed by offset
        /// within the file that FileInfo describes.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(AASFileOperationFault))]
        [FaultContract(typeof(AASInnerFault))]
        [FaultContract(typeof(AASSessionFault))]
        void StoreFileChunk(Guid sessionID, FileInfo fileInfo, long offset, byte[] chunk);

        /// <summary>
        /// This resolves a long id within a request to the FileInfo that the chunk operations take.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(AASSessionFault))]
        [FaultContract(typeof(AASFileOperationFault))]
        [FaultContract(typeof(AASFileNotFoundFault))]
        [FaultContract(typeof(AASInnerFault))]
        [FaultContract(typeof(AASFromDorvaDorFault))]
        FileInfo GetFileInfo(Guid sessionID, Guid requestID, long id);

        /// <summary>
        /// This takes only the session and FileInfo, like StoreFileChunk, and it alone declares
        /// AASFileIntegrityFault.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(AASFileRegisterFault))]
        [FaultContract(typeof(AASSessionFault))]
        [FaultContract(typeof(AASFileIntegrityFault))]
        [FaultContract(typeof(AASNotFoundDorvaDorFault))]
        [FaultContract(typeof(AASFileNotFoundFault))]
        [FaultContract(typeof(AASInnerFault))]
        void CheckFile(Guid sessionID, FileInfo fileInfo);

        /// <summary>
        /// This takes skip and count for paging, plus chunkLength and the child load modes.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(AASSessionFault))]
        [FaultContract(typeof(AASNotFoundDorvaDorFault))]
        [FaultContract(typeof(AASListOperationFault))]
        [FaultContract(typeof(AASFromDorvaDorFault))]
        DataSet GetObjectList(Guid sessionID, Guid requestID, String objectType, GroupAttributes groupAttributes,
                              String[] members, String constraint, Int32 skip, Int32 count, 
                              Int32 chunkLength, Dictionary<string, ChildLoadMode> childs);

        /// <summary>
        /// The list is named within the object that objectType and the CompoundKey objectID
        /// identify.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(AASSessionFault))]
        [FaultContract(typeof(AASFromDorvaDorFault))]
        [FaultContract(typeof(AASNotFoundDorvaDorFault))]
        [FaultContract(typeof(AASListOperationFault))]
        DataSet GetNamedList(System.Guid sessionID, System.Guid requestID, string objectType, CompoundKey objectID, String listName,
            GroupAttributes groupAttributes, String constraint, int skip, int count, int chunkLength);

        /// <summary>
        /// Further rows are read by requestID with skip and count alone, without repeating the list
        /// parameters.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(AASSessionFault))]
        [FaultContract(typeof(AASNotFoundDorvaDorFault))]
        [FaultContract(typeof(AASListOperationFault))]
        DataSet GetListChunk(System.Guid sessionID, System.Guid requestID, Int32 skip, Int32 count);

        /// <summary>
        /// This fetches objects by an array of keys rather than by paging.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(AASFromDorvaDorFault))]
        [FaultContract(typeof(AASNotFoundDorvaDorFault))]
        [FaultContract(typeof(AASSessionFault))]
        ObjectData[] GetObjects(Guid sessionID, Guid requestID, String objectType, CompoundKey[] idList,
                                 GroupAttributes group, String[] members, Dictionary<string, ChildLoadMode> childs);
        /// <summary>
        /// This needs no session and declares no faults.
        /// </summary>
        [OperationContract]
        Boolean Ping();

        /// <summary>
        /// This is the only operation declaring LoginFailureFault and AASSessionExpiredFault.
        /// </summary>
        [OperationContract] 
        [FaultContract(typeof(LoginFailureFault))]
        [FaultContract(typeof(AASFromDorvaDorFault))]
        [FaultContract(typeof(AASNotFoundDorvaDorFault))]
        [FaultContract(typeof(AASSessionExpiredFault))]
        void PingSession(Guid sessionID);
    }
}
