/*
 * Declares the operations a back end offers to offline tool requests. Most members take a session
 * Guid as their first argument and return a RequestResult, and the first Login overload is the
 * only member that produces a Guid from a login and password. Object, document, instruction, mail
 * rule, filter, report and rights calls share that shape. List queries return DataSets windowed by
 * skip and count, and GetListChunk reads further windows by requestID alone. Request bookkeeping
 * and chunked file transfer sit beside these.
 */
using System;
using System.Collections.Generic;
using System.Data;
using TalbeVia.Common.Interfaces.CommonTypes;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.Authorization;
using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.Offline.Common;

namespace TalbeVia.Offline.Tools.Requests
{
	/// <summary>
	/// Extends IDisposable, so whoever creates an implementation must call Dispose or wrap it in a
	/// using block.
	/// </summary>
	public interface IDataManager : IDisposable
	{
		/// <summary>
		/// Read-only to callers; with no setter here, readiness can change only inside the
		/// implementation.
		/// </summary>
		bool IsReadyToUse { get; }

		IDictionary<string, Guid> GetRepositoryVersion(Guid sessionGuid);

		string GetRepositoryModule(string name, Guid sessionGuid);

		/// <summary>
		/// Credential overload: two separate flags choose Windows and web Windows authentication,
		/// and the client version is a string, unlike the Version object of the other overload.
		/// </summary>
		Guid Login(string login, string password, string clientVersion, bool windowsAuthentication, bool webWindowsAuthentication);

		/// <summary>
		/// Starts from an existing Guid plus user and physical user IDs instead of a password, and
		/// returns a LoginResult rather than a bare Guid.
		/// </summary>
		LoginResult Login(Guid sessionID, Int32 userID, Int32 physicalUserID, Version clientVersion);

		/// <summary>
		/// The only member taking both a requestGuid and a sessionGuid alongside raw XML;
		/// tempFileIdsMap supplies ExtractedFileData keyed by long ID.
		/// </summary>
		RequestResult ProcessXmlRequest(Guid requestGuid, Guid sessionGuid, string requestXml, Dictionary<long, ExtractedFileData> tempFileIdsMap, ObjectDataRequest[] objectsToReturn);

		RequestResult CreateObject(Guid sessionGuid, string operationTypeName, string objectType, Int32 parentID, IDictionary<string, object> members, ObjectDataRequest[] objectsToReturn);

		RequestResult GetObjectsCount(Guid sessionGuid, string objectType, string constraint);

		RequestResult GetDocument(Guid sessionGuid, Int64 documentTypeID, Int64 documentID, DocumentType documentType, GroupAttributes groupAttributes, string[] members, bool disableLogging);

		/// <summary>
		/// Mail rule and filter calls share one shape: Get by ID, Create from a data object, Update
		/// with ID plus data, and Delete by ID, with Update and Delete also taking lastUpdateTime.
		/// </summary>
		RequestResult GetMailRule(Guid sessionGuid, Int32 mailRuleID);

		RequestResult CreateMailRule(Guid sessionGuid, MailRuleData mailRule);

		RequestResult UpdateMailRule(Guid sessionGuid, Int32 mailRuleID, MailRuleData mailRule, DateTime lastUpdateTime);

		RequestResult DeleteMailRule(Guid sessionGuid, Int32 mailRuleObjID, DateTime lastUpdateTime);

		RequestResult ExecuteMailRule(Guid sessionGuid, Int32 mailRuleID);

		RequestResult GetFilter(Guid sessionGuid, Int32 filterID);

		RequestResult CreateFilter(Guid sessionGuid, FilterData filter);

		RequestResult UpdateFilter(Guid sessionGuid, Int32 filterID, FilterData filter, DateTime lastUpdateTime);

		RequestResult DeleteFilter(Guid sessionGuid, Int32 filterObjID, DateTime lastUpdateTime);

		/// <summary>
		/// Updates from a member dictionary, while the Send, Save and Oper variants below take a
		/// whole InstructionDataSet.
		/// </summary>
		RequestResult UpdateInstruction(Guid sessionGuid, Int32 instructionID, IDictionary<string, object> members, DateTime lastUpdateTime, ObjectDataRequest[] objectsToReturn);

		RequestResult SendInstructionProjectToMailClient(Guid sessionGuid, InstructionDataSet instruction, DateTime lastUpdateTime, ObjectDataRequest[] objectsToReturn);

		RequestResult SendInstruction(Guid sessionGuid, InstructionDataSet instruction, DateTime lastUpdateTime, ObjectDataRequest[] objectsToReturn);

		/// <summary>
		/// Differs from the previous overload only by the InstructionEditType mode parameter;
		/// OperInstruction further adds InstructionEditTypeOptions.
		/// </summary>
		RequestResult SendInstruction(Guid sessionGuid, InstructionDataSet instruction, InstructionEditType mode, DateTime lastUpdateTime, ObjectDataRequest[] objectsToReturn);

		RequestResult SaveInstruction(Guid sessionGuid, InstructionDataSet dataSetInstr, InstructionEditType mode, DateTime lastUpdateTime, ObjectDataRequest[] objectsToReturn);

		RequestResult OperInstruction(Guid sessionGuid, InstructionDataSet dataSetInstr, InstructionEditType mode, InstructionEditTypeOptions options, DateTime lastUpdateTime, ObjectDataRequest[] objectsToReturn);

		RequestResult GetObjectTypeName(Guid sessionGuid, Int32 objectID);

		/// <summary>
		/// Three overloads select by InstructionType, by folderID, or by both; each takes
		/// startPosition and itemCount plus groupAttributes, members and a constraint string.
		/// </summary>
		RequestResult GetInstructionsList(Guid sessionGuid, InstructionType instructionType, Int32 startPosition, Int32 itemCount, GroupAttributes groupAttributes, string[] members, string constraint);

		RequestResult GetInstructionsList(Guid sessionGuid, Int32 folderID, Int32 startPosition, Int32 itemCount, GroupAttributes groupAttributes, string[] members, string constraint);

		RequestResult GetInstructionsList(Guid sessionGuid, InstructionType instructionType, Int32 folderID, Int32 startPosition, Int32 itemCount, GroupAttributes groupAttributes, string[] members, string constraint);

		/// <summary>
		/// documentID is Int64 here, while GetFolderInstructionsCount takes an Int32 folderID.
		/// </summary>
		RequestResult GetInstructionsCount(Guid sessionGuid, InstructionType instructionType, Int64 documentID, string constraint);

		RequestResult GetFolderInstructionsCount(Guid sessionGuid, Int32 folderID, string constraint);

		/// <summary>
		/// Unlike CreateObject and DeleteObject, objectType comes last here and the ID is a plain
		/// Int32 rather than a CompoundKey.
		/// </summary>
		RequestResult UpdateObject(Guid sessionGuid, string operationTypeName, Int32 objectID, IDictionary<string, object> members, DateTime lastUpdateTime, ObjectDataRequest[] objectsToReturn, string objectType);

		RequestResult DeleteObject(Guid sessionGuid, string operationTypeName, string objectType, CompoundKey objectID, DateTime lastUpdateTime, ObjectDataRequest[] objectsToReturn);

		/// <summary>
		/// Has exactly the same parameters as DeleteObject, so only the method name separates the
		/// two at a call site.
		/// </summary>
		RequestResult DeleteObjectLogical(Guid sessionGuid, string operationTypeName, string objectType, CompoundKey objectID, DateTime lastUpdateTime, ObjectDataRequest[] objectsToReturn);

		RequestResult DeleteFile(Guid sessionGuid, Int32 fileID, Int32 documentID, DateTime lastUpdateTime, ObjectDataRequest[] objectsToReturn);

		RequestResult DeleteVersion(Guid sessionGuid, Int32 versionID, Int32 documentID, DateTime lastUpdateTime, ObjectDataRequest[] objectsToReturn);

		RequestResult AddViewer(Guid sessionGuid, Int32 objectID);

		RequestResult RemoveViewer(Guid sessionGuid, Int32 objectID);

		RequestResult MoveNoticeToArchive(Guid sessionGuid, Int32 objectID, DateTime lastUpdateTime);

		/// <summary>
		/// checkActiveInstruction is the only input beyond what RestoreDocumentFromArchive takes.
		/// </summary>
		RequestResult MoveDocumentToArchive(Guid sessionGuid, Int32 documentID, DateTime lastUpdateTime, bool checkActiveInstruction, ObjectDataRequest[] objectsToReturn);

		RequestResult RestoreDocumentFromArchive(Guid sessionGuid, Int32 documentID, DateTime lastUpdateTime, ObjectDataRequest[] objectsToReturn);

		/// <summary>
		/// sessionGuid comes last here, unlike most members; object IDs are CompoundKey values and
		/// entity names are strings.
		/// </summary>
		RequestResult CheckActionRights(string mainAction, string subAction, CompoundKey parentGuid, CompoundKey objectGuid, string parentEntityName, string childEntityName, string childName, Guid sessionGuid);

		RequestResult CreateMany2Many(Guid sessionGuid, string objectType, IDictionary<string, object> members);

		RequestResult DeleteMany2Many(Guid sessionGuid, string objectType, IDictionary<string, object> members);

		RequestResult CheckMemberRight(Guid sessionGuid, Int32 rightID);

		/// <summary>
		/// Takes no session argument, in contrast to CheckMemberRight just above.
		/// </summary>
		RequestResult CheckMainRight(Int32 rightID);

		RequestResult CreateDocumentShortcut(Guid sessionGuid, long folderID, long documentID);

		RequestResult DeleteFilterParameters(Guid sessionGuid, int filterID, DateTime lastUpdateTime);

		/// <summary>
		/// Identifies the document by Guid, not by a numeric ID; vocabulary export likewise takes a
		/// sequence of Guids under one objectType.
		/// </summary>
		RequestResult ExportDocumentToXml(Guid sessionGuid, Guid documentID, XmlExportOptions options);

		RequestResult ExportVocabularyToXml(Guid sessionGuid, string objectType, IEnumerable<Guid> objectIDs, XmlExportOptions options);

		RequestResult RegisterDocumentFromXml(Guid sessionGuid, string xml, long journalId);

		RequestResult LockObject(Guid sessionGuid, Int32 objectID, ObjectDataRequest[] objectsToReturn);

		RequestResult UnlockObject(Guid sessionGuid, Int32 objectID);

		/// <summary>
		/// objectsToReturn precedes lastUpdateTime here, the reverse of the order in other members.
		/// </summary>
		RequestResult DeleteCascadeInstruction(Guid sessionGuid, Int32 objectID, ObjectDataRequest[] objectsToReturn, DateTime lastUpdateTime);

		RequestResult ReviewObjectChanged(Guid sessionGuid, Int32 objectID, string objectKeyName, DateTime lastCheck, string entityName, GroupAttributes groupAttributes, string[] members, bool isLoadChangedData); 

		/// <summary>
		/// Many positional parameters share a type (several long, several int, several string), so
		/// a swapped argument still compiles.
		/// </summary>
		RequestResult NewDocumentOperation(Guid sessionGuid, long objectID, long docID, long subOperID, string operTypeName, long mailID, int stateID, string notes, string comments, int ordNum, int error, string text, long memberID, DateTime lastUpdateTime);

		/// <summary>
		/// Maps each instruction's long ID to an Int32 order value; being a dictionary, it cannot
		/// hold one ID twice.
		/// </summary>
		RequestResult UpdateInstructionsOrder(Guid sessionGuid, IDictionary<long, Int32> instrWithOrders);

		RequestResult GetReports(Guid sessionGuid, Int32 operTypeID);

		RequestResult GetParameterValuesList(Guid sessionGuid, Int32 reportID, Int32 paramNum, string tableName, string infoField, string keyField, string parentField);

		RequestResult GetReportParameters(Guid sessionGuid, Int32 reportID, string languagePrefix);

		RequestResult GetReportLanguages(Guid sessionGuid);

		RequestResult MoveDocument(Guid sessionGuid, Int32 documentID, Int32 journalID, string regNumber, Int32 seqNumber, bool renumber, DateTime lastUpdateTime);

		RequestResult FindNamesBySubstring(Guid sessionGuid, string nameSubstring, string fieldType);

		/// <summary>
		/// Takes an Int32 ID, while UndeleteDocument takes an Int64, so a caller holding a long
		/// must narrow it to delete.
		/// </summary>
		RequestResult DeleteDocument(Guid sessionGuid, Int32 documentID, DateTime lastUpdateTime, ObjectDataRequest[] objectsToReturn);

		RequestResult UndeleteDocument(Guid sessionGuid, Int64 documentID, DateTime lastUpdateTime, ObjectDataRequest[] objectsToReturn);

		/// <summary>
		/// operID, objectID and error are nullable and can be omitted; stateID is not.
		/// </summary>
		RequestResult SaveOperToLog(Guid sessionGuid, Int32? operID, Int32 stateID, string operationTypeName, Int32? objectID, Int32? error, string text);

		/// <summary>
		/// From here the session parameter is named sessionID rather than sessionGuid; the type is
		/// still Guid.
		/// </summary>
		RequestResult LockFilesForVersions(Guid sessionID, Int64[] versionIDs);

		RequestResult CreateReport(Guid sessionID, Int32 id, ReportParameters parameters);

		RequestResult MergeVocabularyVersions(Guid sessionID, Int64 objectID);

		RequestResult WriteOffPartner(Guid sessionID, Int64[] doubleIDs, Int64 destinationID);

		/// <summary>
		/// Returns typed ObjectData for explicit CompoundKey IDs, whereas GetObjectsList and
		/// GetNamedList return DataSets filtered by constraint and windowed by skip and count;
		/// childs maps string keys to a ChildLoadMode.
		/// </summary>
		ObjectData[] GetObjects(Guid sessionID, Guid requestID, string objectType, CompoundKey[] idList, GroupAttributes group, string[] members, Dictionary<string, ChildLoadMode> childs);

		DataSet GetObjectsList(Guid sessionID, Guid requestID, string objectType, GroupAttributes groupAttributes, string[] members, string constraint, Int32 skip, Int32 count, Int32 chunkLength, Dictionary<string, ChildLoadMode> childs);

		DataSet GetNamedList(Guid sessionID, Guid requestID, string objectType, object objectID, string listName, GroupAttributes groupAttributes, string constraint, Int32 skip, Int32 count, Int32 chunkLength);

		/// <summary>
		/// Has no object type, members or constraint, only requestID with skip and count, so
		/// requestID alone links it to a list such as one opened by GetObjectsList or GetNamedList.
		/// </summary>
		DataSet GetListChunk(Guid sessionID, Guid requestID, Int32 skip, Int32 count);

		void TryUploadFileToAppServer(Guid sessionGuid, byte[] hash, bool uploaded);

		/// <summary>
		/// Shares the Guid id with UpdateRequest and GetRequest; tofk and direction are typed
		/// object, so any value compiles and the implementation decides what it accepts.
		/// </summary>
		void SaveRequest(Guid id, object tofk, string requestType, string serializedRequest, object direction);

		void UpdateRequest(Guid id, RequestState state, string requestResult);

		/// <summary>
		/// C# requires the implementation to assign both out parameters before returning, even when
		/// the bool result is false.
		/// </summary>
		bool GetRequest(Guid id, out RequestState state, out string requestresult);

		/// <summary>
		/// GetFileInfo yields a FileInfo by session and long id; SaveFile, GetFile, CheckFile and
		/// GetFileChunkHashes take that FileInfo with no session argument.
		/// </summary>
		FileInfo GetFileInfo(Guid sessionID, long id);

		/// <summary>
		/// Writes chunk at offset; for example, a second 65536-byte chunk would go at offset 65536.
		/// </summary>
		void SaveFile(FileInfo fileInfo, long offset, byte[] chunk);

		/// <summary>
		/// Reads size bytes from offset, so offset 1000 with size 500 covers bytes 1000 through
		/// 1499.
		/// </summary>
		byte[] GetFile(FileInfo fileInfo, long offset, long size);

		FileChunkInfo[] CheckFile(FileInfo fileInfo);

		FileChunkInfo[] GetFileChunkHashes(FileInfo fileInfo);


	    /// <summary>
	    /// Takes no session and returns a bool, while PingSession checks one session Guid and
	    /// returns a ServerResult instead of a RequestResult.
	    /// </summary>
	    bool Ping();

	    ServerResult PingSession(Guid sessionGuid);
	}
}
