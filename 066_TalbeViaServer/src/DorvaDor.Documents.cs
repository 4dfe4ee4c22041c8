/*
 * Implements the document, file, signature and operation calls of the DorvaDor service. Nearly
 * every method hands Execute, Execute<T> or ExecuteStreamed the session GUID and a lambda that,
 * given the session's user, builds the request type that does the work, with this server as its
 * first argument. The return type comes from the type argument, or from the streamed path for file
 * content. SaveDocumentOperation and SaveOperToLog skip requests: they resolve the session,
 * refresh its access time and call the data manager directly.
 */
using System;
using System.Collections.Generic;
using System.IO;
using TalbeVia.Common.Interfaces.CommonTypes;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.Server.Processing;
using TalbeVia.Server.Processing.BusinessRequest;

namespace TalbeVia.Server
{
	/// <summary>
	/// Documents, their files, versions, signatures and operations.
	/// </summary>
	public partial class DorvaDor
	{
		public virtual long RegisterDocument(Guid sessionGuid, long documentTypeID, long journalID, IDictionary<string, object> members)
		{
			// Members travel as a name-to-value dictionary, which the request receives as it is.
			return Execute<long>(sessionGuid, user => new RegisterDocumentRequest(this, user, documentTypeID, journalID, members));
		}

		public virtual int RegisterDocumentFromXml(Guid sessionGuid, string xml, long journalId)
		{
			return Execute<int>(sessionGuid, user => new RegisterDocumentFromXmlRequest(this, user, xml, journalId));
		}

		public virtual void UpdateDocument(Guid sessionGuid, long documentID, DocumentType documentType, IDictionary<string, object> members)
		{
			Execute(sessionGuid, user => new UpdateDocumentRequest(this, user, documentID, members, documentType));
		}

		public virtual bool DeleteDocument(Guid sessionGuid, int documentID)
		{
			// The document id arrives as int here, while the other document calls take long.
			return Execute<bool>(sessionGuid, user => new DeleteDocumentRequest(this, user, documentID));
		}

		public virtual bool UndeleteDocument(Guid sessionGuid, long documentID)
		{
			return Execute<bool>(sessionGuid, user => new UndeleteDocumentRequest(this, user, documentID));
		}

		public virtual void MoveDocument(Guid sessionGuid, long documentID, long journalID, string regNumber, int seqNumber, bool renumber)
		{
			Execute(sessionGuid, user => new MoveDocumentRequest(this, user, documentID, journalID, regNumber, seqNumber, renumber));
		}

		public virtual void MoveDocumentToArchive(Guid sessionGuid, long documentID, bool checkActiveInstruction)
		{
			Execute(sessionGuid, user => new MoveDocumentToArchiveRequest(this, user, documentID, checkActiveInstruction));
		}

		public virtual void RestoreDocumentFromArchive(Guid sessionGuid, long documentID)
		{
			Execute(sessionGuid, user => new RestoreDocumentFromArchiveRequest(this, user, documentID));
		}

		public virtual void CreateDocumentShortcut(Guid sessionGuid, long folderID, long documentID)
		{
			Execute(sessionGuid, user => new CreateShortcutRequest(this, user, folderID, documentID));
		}

		public virtual void AutoFillDocumentFolder(Guid sessionID, long folderID)
		{
			Execute(sessionID, user => new AutoFillDocumentFolderRequest(this, user, folderID));
		}

		/// <summary>
		/// The document is identified by a Guid here rather than by its numeric id.
		/// </summary>
		public virtual string ExportDocumentToXml(Guid sessionGuid, Guid documentID, XmlExportOptions options)
		{
			return Execute<string>(sessionGuid, user => new ExportDocumentToXmlRequest(this, user, documentID, options));
		}

		public virtual string ExportVocabularyToXml(Guid sessionGuid, string objectType, IEnumerable<Guid> objectIDs, XmlExportOptions options)
		{
			return Execute<string>(sessionGuid, user => new ExportVocabularyToXmlRequest(this, user, objectType, objectIDs, options));
		}

		#region Files

		public virtual byte[] GetFile(Guid sessionGuid, int fileID)
		{
			// _memoryStreamLimit goes to the request with the file id. GetFileStream builds the
			// same request type and differs only in using ExecuteStreamed, which returns the
			// content as a Stream.
			return Execute<byte[]>(sessionGuid, user => new GetFileRequest(this, user, fileID, _memoryStreamLimit));
		}

		public virtual Stream GetFileStream(Guid sessionGuid, long fileID)
		{
			return ExecuteStreamed(sessionGuid, user => new GetFileRequest(this, user, fileID, _memoryStreamLimit));
		}

		public virtual int AddFileToDocument(Guid sessionGuid, long documentID, long fileTypeID, string name, byte[] content)
		{
			return Execute<int>(sessionGuid, user => new AddFileToDocumentRequest(this, user, documentID, fileTypeID, name, content));
		}

		public virtual AddFileResponse AddFileToDocumentStreamed(AddFileToDocumentParams prms)
		{
			// The streamed variants take one parameter object that carries the session GUID, ids,
			// name and content stream. Only that object can be passed here.
			return Execute<long>(prms.SessionGuid, user => new AddFileToDocumentRequestStreamed(this, user, prms.DocumentId, prms.FileTypeId, prms.Name, prms.Content));
		}

		public virtual int AddVersionToFile(Guid sessionGuid, int fileID, byte[] content)
		{
			return Execute<int>(sessionGuid, user => new AddVersionToFileRequest(this, user, fileID, content));
		}

		public virtual AddFileResponse AddVersionToFileStreamed(AddVersionToFileParams prms)
		{
			return Execute<long>(prms.SessionGuid, user => new AddVersionToFileRequestStreamed(this, user, prms.FileId, prms.Content));
		}

		public virtual int ReloadFileVersion(Guid sessionGuid, int fileID, int version, byte[] content)
		{
			// Targets an existing version number of the file and gives it new content.
			// AddVersionToFile instead adds a version.
			return Execute<int>(sessionGuid, user => new ReloadVersionRequest(this, user, fileID, version, content));
		}

		public virtual AddFileResponse ReloadFileVersionStreamed(ReloadFileParams prms)
		{
			return Execute<long>(prms.SessionGuid, user => new ReloadVersionRequestStreamed(this, user, prms.FileId, prms.VersionNumber, prms.Content));
		}

		public virtual void SetFileVersionContent(Guid sessionID, long versionID, DateTime? lastChangeTime, byte[] content, long statusID)
		{
			// lastChangeTime and statusID go to the request with the new content for the version.
			Execute(sessionID, user => new SetFileVersionContentRequest(this, user, versionID, lastChangeTime, content, statusID));
		}

		public virtual void DeleteFile(Guid sessionGuid, long fileID, long documentID)
		{
			Execute(sessionGuid, user => new DeleteFileRequest(this, user, fileID));
		}

		public virtual long DeleteVersion(Guid sessionGuid, long versionID, long documentID)
		{
			return Execute<long>(sessionGuid, user => new DeleteVersionRequest(this, user, versionID));
		}

		public virtual long[] LockFilesForVersions(Guid sessionID, long[] versionIDs, bool ignoreLockErrors)
		{
			// ignoreLockErrors goes to the request with the version ids; the ids the request
			// produces come back as an array.
			return Execute<long[]>(sessionID, user => new LockFilesForVersionsRequest(this, user, versionIDs, ignoreLockErrors));
		}

		#endregion Files

		#region Signatures and operations

		public virtual byte[] CertifySignature(Guid sessionID, byte[] clientSignature)
		{
			return Execute<byte[]>(sessionID, user => new CertifySignatureRequest(this, user, clientSignature));
		}

		public virtual int CheckFileSign(Guid sessionGuid, long fileID, long operID, long userID)
		{
			// Uses the same _memoryStreamLimit as GetFile when the request reads the file.
			return Execute<int>(sessionGuid, user => new CheckFileSignRequest(this, user, fileID, operID, userID, _memoryStreamLimit));
		}

		public virtual void SaveDocumentSign(Guid sessionGuid, string operTypeName, long objectID, byte[] operESign, Dictionary<long, byte[]> files, bool markOper, IDictionary<OperationAttribute, object> operationData, IDictionary<DocOperationAttribute, object> docOperationData)
		{
			// markOper picks the request. When it is true, MarkOperationSignedRequest records the
			// signature for objectID and operTypeName is not used. When it is false,
			// SignDocumentRequest gets the operation type name as well.
			if (markOper)
				Execute(sessionGuid, user => new MarkOperationSignedRequest(this, user, objectID, operESign, files, operationData, docOperationData));
			else
				Execute(sessionGuid, user => new SignDocumentRequest(this, user, operTypeName, objectID, operESign, files, operationData, docOperationData));
		}

		public virtual void SaveFileVersionSign(Guid sessionGuid, string operTypeName, byte[] operESign, long fileID, byte[] fileSign)
		{
			Execute(sessionGuid, user => new SignFileVersionRequest(this, user, operTypeName, operESign, fileID, fileSign));
		}

		public virtual long NewDocumentOperation(Guid sessionGuid, long objectID, long docID, long subOperID, string operTypeName, long mailID, int stateID, string notes, string comments, int ordNum, int error, string text, long memberID)
		{
			// The request receives 0 in the place where SaveDocumentOperation passes an existing
			// operID.
			return Execute<long>(sessionGuid, user => new NewDocumentOperationRequest(this, user, objectID, docID, 0, subOperID, operTypeName, mailID, stateID, notes, comments, ordNum, memberID));
		}

		public virtual long SaveDocumentOperation(Guid sessionGuid, long objectID, long docID, long operID, long subOperID, string operTypeName, long mailID, int stateID, string notes, string comments, int ordNum)
		{
			// Runs outside the request path. GetSession resolves the session, its access time is
			// refreshed, and the data manager's result is cast to long.
			var session = GetSession(sessionGuid);
			session.UpdateAccessTime();
			var user = session.UserData;
			// The user's SessionID and ID both come from the session's user data, not from the
			// caller.
			return (long)_dataManager.NeVisaItem(objectID, user.SessionID, docID, user.ID, operID, subOperID, operTypeName, mailID, stateID, notes, comments, ordNum, null);
		}

		public virtual long SaveOperToLog(Guid sessionGuid, long? operID, int stateID, string operTypeName, long? objectID, int? error, string text)
		{
			var session = GetSession(sessionGuid);
			session.UpdateAccessTime();
			// Logs against session.DatabaseID, the id that CreateSession returned when the session
			// was opened.
			return _dataManager.SaveOperToLog(session.DatabaseID, operID, stateID, operTypeName, objectID, error, text, null);
		}

		#endregion Signatures and operations
	}
}
