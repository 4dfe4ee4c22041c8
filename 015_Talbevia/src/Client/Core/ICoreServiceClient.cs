/*
 * Declares the WCF client contract for the core server, combining the inherited ICoreService,
 * IRepositoryServer and IAuthorization contracts with list, document, instruction and file
 * operations. Members marked OperationContract with AsyncPattern form Begin/End pairs, and each
 * pair is one service operation named after the Begin method without its prefix. Unmarked members
 * are not part of the wire contract. They offer the same calls as a DataSet, a Task, or a push
 * into a DataAccumulator, and any implementing class has to supply them. Most members take a
 * session Guid as their first argument.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.ServiceModel;
using System.Threading.Tasks;

using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.Common.Interfaces;
using TalbeVia.Common.Interfaces.CommonTypes;
using TalbeVia.Common.Interfaces.CommonTypes.Batches;
using TalbeVia.Common.Interfaces.CommonTypes.ServerTypes;
using TalbeVia.Common.Interfaces.CommonTypes.Streaming.Reading;

namespace TalbeVia.Client.Core
{
	/// <summary>
	/// Name and Namespace set the contract identity seen on the wire, so the server matches this
	/// interface under that name, not ICoreServiceClient. ConfigurationName is the value that
	/// endpoint configuration must reference to bind to it.
	/// </summary>
	[ServiceContract(
		 Namespace = "http://services.jallevel.ru/talbevia",
		 Name = "IDorvaDor",
		 ConfigurationName = "TalbeVia.CommonTypes.IDorvaDor")]
	public interface ICoreServiceClient : ICoreService, IRepositoryServer, IAuthorization
	{
		#region GetObjectsList

		/// <summary>
		/// Paired with EndGetObjectsListStreamed, this forms the GetObjectsListStreamed operation.
		/// Only the arguments before callback and state are sent to the server; those last two stay
		/// with the client's async machinery.
		/// </summary>
		[OperationContract(AsyncPattern = true)]
		IAsyncResult BeginGetObjectsListStreamed(Guid sessionGuid, string objectType, int startPosition, int itemCount,
			GroupAttributes groupAttributes, string[] members, string constraint,
			Dictionary<string, ChildLoadMode> childModes, GetListOptions options,
			StreamFormat format, AsyncCallback callback, object state);

		/// <summary>
		/// Must be given the IAsyncResult returned by the matching Begin call. The caller reads the
		/// returned Stream and should close it when done so the underlying transfer ends.
		/// </summary>
		Stream EndGetObjectsListStreamed(IAsyncResult state);

		/// <summary>
		/// Not an operation: a synchronous form of the same query that returns a DataSet and takes
		/// no StreamFormat, so callers never choose the transfer format here.
		/// </summary>
		DataSet GetObjectsListData(Guid sessionGuid, string objectType, int startPosition, int itemCount,
			GroupAttributes groupAttributes, string[] members, string constraint,
			Dictionary<string, ChildLoadMode> childModes, GetListOptions options);

		/// <summary>
		/// Task-returning form for await; it shares the query arguments of the synchronous DataSet
		/// member.
		/// </summary>
		Task<DataSet> GetObjectsListAsync(Guid sessionGuid, string objectType, int startPosition, int itemCount,
			GroupAttributes groupAttributes, string[] members, string constraint,
			Dictionary<string,ChildLoadMode> childModes, GetListOptions options);
		/// <summary>
		/// Returns nothing: rows arrive through the accumulator argument, so the caller keeps a
		/// reference to it to read results.
		/// </summary>
		void GetObjectsListAsyncReader(Guid sessionGuid, string objectType, int startPosition, int itemCount,
			GroupAttributes groupAttributes, string[] members, string constraint,
			Dictionary<string,ChildLoadMode> childModes, GetListOptions options, DataAccumulator accumulator);
		#endregion

		#region GetNamedList
		/// <summary>
		/// Named list of a container identified by a CompoundKey and a type name. Paging uses skip
		/// and count here instead of startPosition and itemCount. Forms the GetNamedListStreamed
		/// operation with its End method.
		/// </summary>
		[OperationContract(AsyncPattern = true)]
		IAsyncResult BeginGetNamedListStreamed(Guid sessionID, CompoundKey containerID, string containerType, string listName,
			int skip, int count, GroupAttributes listMode, string[] additionalMembers, string listConstraint,
			GetListOptions options, StreamFormat format, AsyncCallback callback, object state);

		Stream EndGetNamedListStreamed(IAsyncResult state);

		/// <summary>
		/// The DataSet, Task and accumulator forms below repeat the named-list arguments without
		/// format, callback and state.
		/// </summary>
		DataSet GetNamedListData(Guid sessionID, CompoundKey containerID, string containerType, string listName,
			int skip, int count, GroupAttributes listMode, string[] additionalMembers, string listConstraint,
			GetListOptions options);

		Task<DataSet> GetNamedListAsync(Guid sessionID, CompoundKey containerID, string containerType, string listName,
			int skip, int count, GroupAttributes listMode, string[] additionalMembers, string listConstraint,
			GetListOptions options);
		void GetNamedListAsyncReader(Guid sessionID, CompoundKey containerID, string containerType, string listName,
			int skip, int count, GroupAttributes listMode, string[] additionalMembers, string listConstraint,
			GetListOptions options, DataAccumulator accumulator);
		#endregion

		#region File download
		/// <summary>
		/// Download keyed by file id only; it forms GetFileStream, and EndGetFileStream yields the
		/// raw content stream.
		/// </summary>
		[OperationContract(AsyncPattern = true)]
		IAsyncResult BeginGetFileStream(Guid sessionGuid, long fileID, AsyncCallback callback, object state);

		Stream EndGetFileStream(IAsyncResult state);

		/// <summary>
		/// Returns a plain Task, so the downloaded content ends up in output rather than in a
		/// result value.
		/// </summary>
		Task GetFileAsync(Guid sessionGuid, long fileID, Stream output);
		#endregion

		#region File upload
		/// <summary>
		/// Upload takes a single AddFileToDocumentParams object instead of separate arguments. The
		/// Task and synchronous forms below instead take session, document, file type, name and
		/// content individually.
		/// </summary>
		[OperationContract(AsyncPattern = true)]
		IAsyncResult BeginAddFileToDocumentStreamed(AddFileToDocumentParams prms, AsyncCallback callback, object state);

		/// <summary>
		/// Yields an AddFileResponse, while both wrapper forms return a long.
		/// </summary>
		AddFileResponse EndAddFileToDocumentStreamed(IAsyncResult state);

		Task<long> AddFileToDocumentAsync(Guid sessionGuid, long documentId, long fileTypeId, string name, Stream content);

		long AddFileToDocument(Guid sessionGuid, long documentId, long fileTypeId, string name, Stream content);
		#endregion
		
		#region Add file version
		/// <summary>
		/// Adds a version to an existing file through one AddVersionToFileParams object. The
		/// wrappers below take session, file id and content separately and return a long.
		/// </summary>
		[OperationContract(AsyncPattern = true)]
		IAsyncResult BeginAddVersionToFileStreamed(AddVersionToFileParams prms, AsyncCallback callback, object state);

		AddFileResponse EndAddVersionToFileStreamed(IAsyncResult state);

		Task<long> AddVersionToFileAsync(Guid sessionGuid, long fileId, Stream content);

		long AddVersionToFile(Guid sessionGuid, long fileId, Stream content);
		#endregion
		
		#region GetJournalsList

		/// <summary>
		/// The journal list has no paging arguments, unlike the object, document and instruction
		/// lists.
		/// </summary>
		[OperationContract(AsyncPattern = true)]
		IAsyncResult BeginGetJournalsListStreamed(Guid sessionGuid, JournalType journalType,
			GroupAttributes groupAttributes, string[] members, string constraint, StreamFormat format,
			AsyncCallback callback, object state);

		Stream EndGetJournalsListStreamed(IAsyncResult state);

		DataSet GetJournalsListData(Guid sessionGuid, JournalType journalType, GroupAttributes groupAttributes,
			string[] members, string constraint);

		Task<DataSet> GetJournalsListAsync(Guid sessionGuid, JournalType journalType,
			GroupAttributes groupAttributes, string[] members, string constraint);
		void GetJournalsListAsyncReader(Guid sessionGuid, JournalType journalType,
			GroupAttributes groupAttributes, string[] members, string constraint,
			DataAccumulator accumulator);
		#endregion
		
		#region GetInstructionsList

		/// <summary>
		/// Instruction list scoped by InstructionType and folderID. disableLogging is sent as an
		/// ordinary argument and also appears on the single-instruction calls.
		/// </summary>
		[OperationContract(AsyncPattern = true)]
		IAsyncResult BeginGetInstructionsListStreamed(Guid sessionGuid, InstructionType instructionType, long folderID,
			int startPosition, int itemCount, GroupAttributes groupAttributes,
			string[] members, string constraint, GetListOptions options, bool disableLogging,
			StreamFormat format, AsyncCallback callback, object state);

		Stream EndGetInstructionsListStreamed(IAsyncResult state);

		DataSet GetInstructionsListData(Guid sessionGuid, InstructionType instructionType, long folderID, int startPosition, int itemCount,
			GroupAttributes groupAttributes, string[] members, string constraint,
			GetListOptions options, bool disableLogging);

		Task<DataSet> GetInstructionsListAsync(Guid sessionGuid, InstructionType instructionType, long folderID, int startPosition, int itemCount,
			GroupAttributes groupAttributes, string[] members, string constraint,
			GetListOptions options, bool disableLogging);
		void GetInstructionsListAsyncReader(Guid sessionGuid, InstructionType instructionType, long folderID, int startPosition, int itemCount,
			GroupAttributes groupAttributes, string[] members, string constraint,
			GetListOptions options, bool disableLogging, DataAccumulator accumulator);
		#endregion
		
		#region CallMethod
		/// <summary>
		/// Invokes methodName on entityName with an open name-to-value map. Each value must be
		/// serializable by the contract's serializer, or the call fails before reaching the server.
		/// </summary>
		[OperationContract(AsyncPattern = true)]
		IAsyncResult BeginCallMethod(Guid sessionID, string entityName, string methodName,
			IDictionary<string, object> arguments, AsyncCallback callback, object state);

		/// <summary>
		/// Returns a CallMethodResult, the same type the Task form yields.
		/// </summary>
		CallMethodResult EndCallMethod(IAsyncResult state);

		Task<CallMethodResult> CallMethodAsync(Guid sessionID, string entityName, string methodName,
			IDictionary<string, object> arguments);
		#endregion
		
		#region GetDocumentsList

		/// <summary>
		/// Document list for journalID, paged by startPosition and itemCount. The two bool flags
		/// and docType are sent with the query, and the second flag keeps its spelling
		/// skipFullTextSeacrh in every overload.
		/// </summary>
		[OperationContract(AsyncPattern = true)]
		IAsyncResult BeginGetDocumentsListStreamed(Guid sessionGuid, long journalID, int startPosition, int itemCount,
			bool isSearchFolder, bool skipFullTextSeacrh, GroupAttributes groupAttributes, string[] members,
			string constraint, DocumentType docType, GetListOptions options, StreamFormat format, AsyncCallback callback,
			object state);

		Stream EndGetDocumentsListStreamed(IAsyncResult state);

		DataSet GetDocumentsListData(Guid sessionGuid, long journalID, int startPosition, int itemCount,
			bool isSearchFolder, bool skipFullTextSeacrh, GroupAttributes groupAttributes, string[] members,
			string constraint, DocumentType docType, GetListOptions options);

		Task<DataSet> GetDocumentsListAsync(Guid sessionGuid, long journalID, int startPosition, int itemCount,
			bool isSearchFolder, bool skipFullTextSeacrh, GroupAttributes groupAttributes, string[] members,
			string constraint, DocumentType docType, GetListOptions options);
		void GetDocumentsListAsyncReader(Guid sessionGuid, long journalID, int startPosition, int itemCount,
			bool isSearchFolder, bool skipFullTextSeacrh, GroupAttributes groupAttributes, string[] members,
			string constraint, DocumentType docType, GetListOptions options, DataAccumulator accumulator);
		#endregion
		
		#region GetInstruction
		/// <summary>
		/// Fetches one instruction by id. Unlike the list members it has no AsyncReader form, only
		/// DataSet and Task.
		/// </summary>
		[OperationContract(AsyncPattern = true)]
		IAsyncResult BeginGetInstructionStreamed(Guid sessionGuid, long instructionID, GroupAttributes groupAttributes,
			string[] members, StreamFormat format, bool disableLogging, AsyncCallback callback, object state);

		Stream EndGetInstructionStreamed(IAsyncResult state);

		DataSet GetInstructionData(Guid sessionGuid, long instructionID, GroupAttributes groupAttributes,
			string[] members, bool disableLogging);

		Task<DataSet> GetInstructionAsync(Guid sessionGuid, long instructionID, GroupAttributes groupAttributes,
			string[] members, bool disableLogging);
		#endregion
		
		#region SendInstruction
		/// <summary>
		/// Name overrides the operation name to SendInstructionByDataSetWithMode, so the wire
		/// action does not follow the Begin method name. The End method still pairs by name with
		/// BeginSendInstruction.
		/// </summary>
		[OperationContract(Name = "SendInstructionByDataSetWithMode", AsyncPattern = true)]
		IAsyncResult BeginSendInstruction(Guid sessionGuid, InstructionDataSet instruction, InstructionEditType mode,
			AsyncCallback callback, object state);

		/// <summary>
		/// The result type differs per instruction call: SendMailResult here, SaveMailResult and
		/// OperMailResult for the save and oper pairs.
		/// </summary>
		SendMailResult EndSendInstruction(IAsyncResult state);

		Task<SendMailResult> SendInstructionAsync(Guid sessionGuid, InstructionDataSet instruction,
			InstructionEditType mode);
		#endregion
		
		#region SaveInstruction

		/// <summary>
		/// Same arguments as the send call but a separate operation, SaveInstruction, with its own
		/// result type.
		/// </summary>
		[OperationContract(AsyncPattern = true)]
		IAsyncResult BeginSaveInstruction(Guid sessionGuid, InstructionDataSet instruction, InstructionEditType mode,
			AsyncCallback callback, object state);

		SaveMailResult EndSaveInstruction(IAsyncResult state);

		Task<SaveMailResult> SaveInstructionAsync(Guid sessionGuid, InstructionDataSet instruction,
			InstructionEditType mode);
		#endregion
		
		#region OperInstruction
		/// <summary>
		/// Adds InstructionEditTypeOptions after the mode; otherwise it is shaped like the send and
		/// save calls.
		/// </summary>
		[OperationContract(AsyncPattern = true)]
		IAsyncResult BeginOperInstruction(Guid sessionGuid, InstructionDataSet instruction, InstructionEditType mode,
			InstructionEditTypeOptions options, AsyncCallback callback, object state);

		OperMailResult EndOperInstruction(IAsyncResult state);

		Task<OperMailResult> OperInstructionAsync(Guid sessionGuid, InstructionDataSet instruction,
			InstructionEditType mode, InstructionEditTypeOptions options);
		#endregion
		
		#region Batch executing
		/// <summary>
		/// Takes only a BatchRequest, with no separate session Guid argument.
		/// </summary>
		[OperationContract(AsyncPattern = true)]
		IAsyncResult BeginExecuteBatch(BatchRequest request, AsyncCallback callback, object state);

		BatchResult EndExecuteBatch(IAsyncResult state);

		Task<BatchResult> ExecuteBatchAsync(BatchRequest request);
		#endregion

		/// <summary>
		/// Copies notes from sourceID to destinationID. includeOnlyOnwers is an id list sent as
		/// given, and the End method returns nothing.
		/// </summary>
		[OperationContract(AsyncPattern = true)]
		IAsyncResult BeginCopyNotes(Guid sessionID, long sourceID, long destinationID,
			IList<long> includeOnlyOnwers, AsyncCallback callback, object state);

		void EndCopyNotes(IAsyncResult state);

		Task CopyNotesAsync(Guid sessionID, long sourceID, long destinationID,
			IList<long> includeOnlyOnwers);

		/// <summary>
		/// Count of instructions in a folder matching constraint, returned as int; compare
		/// GetInstructionsCount, which is scoped by document.
		/// </summary>
		[OperationContract(AsyncPattern = true)]
		IAsyncResult BeginGetFolderInstructionsCount(Guid sessionGuid, long folderID, string constraint,
			AsyncCallback callback, object state);

		int EndGetFolderInstructionsCount(IAsyncResult state);

		Task<int> GetFolderInstructionsCountAsync(Guid sessionGuid, long folderID, string constraint);

		#region GetDocument

		/// <summary>
		/// Single document fetched by type id, document id and DocumentType. It forms
		/// GetDocumentStreamed and has DataSet and Task forms but no accumulator form.
		/// </summary>
		[OperationContract(AsyncPattern = true)]
		IAsyncResult BeginGetDocumentStreamed(Guid sessionGuid, long documentTypeID, long documentID,
			DocumentType documentType, GroupAttributes groupAttributes, string[] members, bool disableLogging,
			StreamFormat format, AsyncCallback callback, object state);

		Stream EndGetDocumentStreamed(IAsyncResult state);

		DataSet GetDocumentData(Guid sessionGuid, long documentTypeID, long documentID, DocumentType documentType,
			GroupAttributes groupAttributes, string[] members, bool disableLogging);

		Task<DataSet> GetDocumentAsync(Guid sessionGuid, long documentTypeID, long documentID,
			DocumentType documentType, GroupAttributes groupAttributes, string[] members, bool disableLogging);

		#endregion

		/// <summary>
		/// The three members below have no Begin/End or Task form; they return DataSets
		/// synchronously only.
		/// </summary>
		DataSet GetFiltersListData(Guid sessionGuid, long journalID, long userID,
			GroupAttributes groupAttributes, string[] members);

		DataSet GetFileSignsListData(Guid sessionGuid, long fileID,
			GroupAttributes groupAttributes, string[] members, string constraint);

		DataSet GetFileVersionsListData(Guid sessionGuid, int fileID,
			GroupAttributes groupAttributes, string[] members);



		#region GetFolderDocumentsList
		/// <summary>
		/// Documents in a folder, paged like the object list; forms GetFolderDocumentsListStreamed.
		/// </summary>
		[OperationContract(AsyncPattern = true)]
		IAsyncResult BeginGetFolderDocumentsListStreamed(Guid sessionGuid, long folderID, int startPosition,
			int itemCount, GroupAttributes groupAttributes, string[] members, string constraint,
			StreamFormat format, AsyncCallback callback, object state);

		Stream EndGetFolderDocumentsListStreamed(IAsyncResult state);

		DataSet GetFolderDocumentsListData(Guid sessionGuid, long folderID, int startPosition,
			int itemCount, GroupAttributes groupAttributes, string[] members, string constraint);

		Task<DataSet> GetFolderDocumentsListAsync(Guid sessionGuid, long folderID, int startPosition, int itemCount,
			GroupAttributes groupAttributes, string[] members, string constraint);
		void GetFolderDocumentsListAsyncReader(Guid sessionGuid, long folderID, int startPosition, int itemCount,
			GroupAttributes groupAttributes, string[] members, string constraint, DataAccumulator accumulator);
		#endregion

		#region Documents Full Text Search
		/// <summary>
		/// Full-text search over documents by text, with the same paging, members and constraint
		/// arguments as the list queries.
		/// </summary>
		[OperationContract(AsyncPattern = true)]
		IAsyncResult BeginGetDocumentsFullTextSearchStreamed(Guid sessionGuid, string text,
			int startPosition, int itemCount, GroupAttributes groupAttributes, string[] members,
			string constraint, StreamFormat format, AsyncCallback callback, object state);

		Stream EndGetDocumentsFullTextSearchStreamed(IAsyncResult state);

		DataSet GetDocumentsFullTextSearchData(Guid sessionGuid, string text, int startPosition,
			int itemCount, GroupAttributes groupAttributes, string[] members,
			string constraint);

		Task<DataSet> GetDocumentsFullTextSearchAsync(Guid sessionGuid, string text,
			int startPosition, int itemCount, GroupAttributes groupAttributes, string[] members,
			string constraint);
		void GetDocumentsFullTextSearchAsyncReader(Guid sessionGuid, string text, int startPosition,
			int itemCount, GroupAttributes groupAttributes, string[] members,
			string constraint, DataAccumulator accumulator);
		#endregion

		#region GetObjectsCount
		/// <summary>
		/// Count of objects of objectType matching constraint, returned as long, while the
		/// instruction counts return int.
		/// </summary>
		[OperationContract(AsyncPattern = true)]
		IAsyncResult BeginGetObjectsCount(Guid sessionGuid, string objectType, string constraint,
			AsyncCallback callback, object state);

		long EndGetObjectsCount(IAsyncResult state);

		Task<long> GetObjectsCountAsync(Guid sessionGuid, string objectType, string constraint);
		#endregion

		#region GetInstructionsCount
		/// <summary>
		/// Instruction count scoped by documentID rather than folder.
		/// </summary>
		[OperationContract(AsyncPattern = true)]
		IAsyncResult BeginGetInstructionsCount(Guid sessionGuid, InstructionType instructionType, long documentID,
			string constraint, AsyncCallback callback, object state);

		int EndGetInstructionsCount(IAsyncResult state);

		Task<int> GetInstructionsCountAsync(Guid sessionGuid, InstructionType instructionType, long documentID,
			string constraint);
		#endregion

		#region MoveNoticeToArchive
		/// <summary>
		/// Moves one notice to the archive and returns a long from the server.
		/// </summary>
		[OperationContract(AsyncPattern = true)]
		IAsyncResult BeginMoveNoticeToArchive(Guid sessionGuid, long objectID, AsyncCallback callback, object state);

		long EndMoveNoticeToArchive(IAsyncResult state);

		Task<long> MoveNoticeToArchiveAsync(Guid sessionGuid, long objectID);
		#endregion
		
		#region MoveInstructionToFolder
		/// <summary>
		/// Moves an instruction between folders; both source and destination ids are sent, and
		/// nothing is returned.
		/// </summary>
		[OperationContract(AsyncPattern = true)]
		IAsyncResult BeginMoveInstructionToFolder(Guid sessionGuid, long instructionID, long sourceFolderID,
			long destinationFolderID, AsyncCallback callback, object state);

		void EndMoveInstructionToFolder(IAsyncResult state);

		Task MoveInstructionToFolderAsync(Guid sessionGuid, long instructionID, long sourceFolderID,
			long destinationFolderID);
		#endregion
		
		#region GetDocumentsCount
		/// <summary>
		/// Document count within a journal, returned as long.
		/// </summary>
		[OperationContract(AsyncPattern = true)]
		IAsyncResult BeginGetDocumentsCount(Guid sessionGuid, long journalID, string constraint,
			AsyncCallback callback, object state);

		long EndGetDocumentsCount(IAsyncResult state);

		Task<long> GetDocumentsCountAsync(Guid sessionGuid, long journalID, string constraint);
		#endregion

		#region MoveDocument
		/// <summary>
		/// Int32 and Boolean here are the same types as int and bool in the Task form.
		/// </summary>
		[OperationContract(AsyncPattern = true)]
		IAsyncResult BeginMoveDocument(Guid sessionGuid, long documentID, long journalID, string regNumber,
			Int32 seqNumber, Boolean renumber, AsyncCallback callback, object state);

		void EndMoveDocument(IAsyncResult state);

		Task MoveDocumentAsync(Guid sessionGuid, long documentID, long journalID, string regNumber, int seqNumber,
			bool renumber);
		#endregion

		#region MoveDocumentToArchive
		/// <summary>
		/// checkActiveInstruction is sent as a flag with the document id; the call returns nothing.
		/// </summary>
		[OperationContract(AsyncPattern = true)]
		IAsyncResult BeginMoveDocumentToArchive(Guid sessionGuid, long documentID, bool checkActiveInstruction,
			AsyncCallback callback, object state);

		void EndMoveDocumentToArchive(IAsyncResult state);

		Task MoveDocumentToArchiveAsync(Guid sessionGuid, long documentID, bool checkActiveInstruction);
		#endregion

		#region RegisterDocument
		/// <summary>
		/// Registers a document of documentTypeID in journalID from a name-to-value members map and
		/// returns a long.
		/// </summary>
		[OperationContract(AsyncPattern = true)]
		IAsyncResult BeginRegisterDocument(Guid sessionGuid, long documentTypeID, long journalID,
			IDictionary<string, object> members, AsyncCallback callback, object state);

		long EndRegisterDocument(IAsyncResult state);

		Task<long> RegisterDocumentAsync(Guid sessionGuid, long documentTypeID, long journalID,
			IDictionary<string, object> members);
		#endregion
		
		#region RestoreDocumentFromArchive
		/// <summary>
		/// Restores an archived document by id; there is no result value.
		/// </summary>
		[OperationContract(AsyncPattern = true)]
		IAsyncResult BeginRestoreDocumentFromArchive(Guid sessionGuid, long documentID,
			AsyncCallback callback, object state);

		void EndRestoreDocumentFromArchive(IAsyncResult state);

		Task RestoreDocumentFromArchiveAsync(Guid sessionGuid, long documentID);
		#endregion
		
		#region UpdateDocument
		/// <summary>
		/// Updates document fields from a members map. As with CallMethod, the values must be
		/// serializable by the contract serializer.
		/// </summary>
		[OperationContract(AsyncPattern = true)]
		IAsyncResult BeginUpdateDocument(Guid sessionGuid, long documentID, DocumentType documentType,
			IDictionary<string, object> members, AsyncCallback callback, object state);

		void EndUpdateDocument(IAsyncResult state);

		Task UpdateDocumentAsync(Guid sessionGuid, long documentID, DocumentType documentType,
			IDictionary<string, object> members);
		#endregion
		
		#region UndeleteDocument
		/// <summary>
		/// Undelete reports its outcome as a bool.
		/// </summary>
		[OperationContract(AsyncPattern = true)]
		IAsyncResult BeginUndeleteDocument(Guid sessionGuid, long documentID, AsyncCallback callback, object state);

		Boolean EndUndeleteDocument(IAsyncResult state);

		Task<Boolean> UndeleteDocumentAsync(Guid sessionGuid, long documentID);
		#endregion
		
		#region CreateDocumentShortcut
		/// <summary>
		/// Creates a shortcut to documentID in folderID; nothing is returned.
		/// </summary>
		[OperationContract(AsyncPattern = true)]
		IAsyncResult BeginCreateDocumentShortcut(Guid sessionGuid, long folderID, long documentID,
			AsyncCallback callback, object state);

		void EndCreateDocumentShortcut(IAsyncResult state);

		Task CreateDocumentShortcutAsync(Guid sessionGuid, long folderID, long documentID);
		#endregion

		#region ReloadFile
		/// <summary>
		/// Streamed reload of a file version through one ReloadFileParams object. The synchronous
		/// and Task forms take session, file id, versionNumber and content and return a long.
		/// </summary>
		[OperationContract(AsyncPattern = true)]
		IAsyncResult BeginReloadFileVersionStreamed(ReloadFileParams prms, AsyncCallback callback, object state);

		AddFileResponse EndReloadFileVersionStreamed(IAsyncResult state);

		long ReloadFileVersion(Guid sessionGuid, long fileId, int versionNumber, Stream content);

		Task<long> ReloadFileVersionAsync(Guid sessionGuid, long fileId, int versionNumber, Stream content);
		#endregion

		#region LockFilesForVersions
		/// <summary>
		/// Sends an array of version ids and gets an array of longs back; ignoreLockErrors is
		/// passed as a flag.
		/// </summary>
		[OperationContract(AsyncPattern = true)]
		IAsyncResult BeginLockFilesForVersions(Guid sessionID, long[] versionIDs,
			bool ignoreLockErrors, AsyncCallback callback, object state);

		long[] EndLockFilesForVersions(IAsyncResult state);

		Task<long[]> LockFilesForVersionsAsync(Guid sessionID, long[] versionIDs,
			bool ignoreLockErrors);
		#endregion

		#region CheckFileSign
		/// <summary>
		/// Checks a file sign for a file, oper and user id and returns an int.
		/// </summary>
		[OperationContract(AsyncPattern = true)]
		IAsyncResult BeginCheckFileSign(Guid sessionGuid, long fileID, long operID, long userID,
			AsyncCallback callback, object state);

		int EndCheckFileSign(IAsyncResult state);

		Task<int> CheckFileSignAsync(Guid sessionGuid, long fileID, long operID, long userID);
		#endregion

	}
}
