/*
 * Serves reads of lists, counts and single records, each by building a read request for the
 * session's user and running it through Execute or ExecuteStreamed. Most list reads come in pairs.
 * The plain method returns the request's result as a string. Its Streamed twin builds the
 * identical request with the same arguments and passes it to ExecuteStreamed, which returns a
 * Stream. Each pair's constructor calls must be kept in step, because a change made to only one
 * twin makes the string and stream forms of the same list diverge. Counts come back as long or
 * int, depending on the method.
 */
using System;
using System.Collections.Generic;
using System.IO;
using TalbeVia.Common.Interfaces.CommonTypes;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.Server.Processing;
using TalbeVia.Server.Processing.BusinessRequest;
using TalbeVia.Server.Processing.Instructions;

namespace TalbeVia.Server
{
	/// <summary>
	/// Lists, counts and single objects: each operation runs the read request of the same name.
	/// </summary>
	public partial class DorvaDor
	{
		public virtual string GetObjectsList(Guid sessionGuid, string objectType, int startPosition, int itemCount, GroupAttributes groupAttributes, string[] members, string constraint, Dictionary<string, ChildLoadMode> childModes, GetListOptions options)
		{
			// The request gets a fixed false between constraint and childModes. The streamed twin
			// passes the same value, so a change here must be made in both places.
			return Execute<string>(sessionGuid, user => new GetObjectsListRequest(this, user, objectType, startPosition, itemCount, groupAttributes, members, constraint, false, childModes, options));
		}

		public virtual Stream GetObjectsListStreamed(Guid sessionGuid, string objectType, int startPosition, int itemCount, GroupAttributes groupAttributes, string[] members, string constraint, Dictionary<string, ChildLoadMode> childModes, GetListOptions options, StreamFormat format)
		{
			return ExecuteStreamed(sessionGuid, user => new GetObjectsListRequest(this, user, objectType, startPosition, itemCount, groupAttributes, members, constraint, false, childModes, options));
		}

		public virtual string GetJournalsList(Guid sessionGuid, JournalType journalType, GroupAttributes groupAttributes, string[] members, string constraint)
		{
			// Journals are selected by journalType alone, with no paging arguments, unlike the
			// other list reads in this file.
			return Execute<string>(sessionGuid, user => new GetJournalsListRequest(this, user, journalType, groupAttributes, members, constraint));
		}

		public virtual Stream GetJournalsListStreamed(Guid sessionGuid, JournalType journalType, GroupAttributes groupAttributes, string[] members, string constraint, StreamFormat format)
		{
			return ExecuteStreamed(sessionGuid, user => new GetJournalsListRequest(this, user, journalType, groupAttributes, members, constraint));
		}

		public virtual string GetDocumentsList(Guid sessionGuid, int journalID, int startPosition, int itemCount, bool isSearchFolder, bool skipFullTextSearch, GroupAttributes groupAttributes, string[] members, string constraint, DocumentType docType, GetListOptions options)
		{
			// journalID is an int here but a long in GetDocumentsListStreamed. Journals whose ID
			// exceeds 2147483647 can therefore be listed only through the streamed form.
			return Execute<string>(sessionGuid, user => new GetDocumentsListRequest(this, user, journalID, startPosition, itemCount, isSearchFolder, skipFullTextSearch, groupAttributes, members, constraint, docType));
		}

		public virtual Stream GetDocumentsListStreamed(Guid sessionGuid, long journalID, int startPosition, int itemCount, bool isSearchFolder, bool skipFullTextSeacrh, GroupAttributes groupAttributes, string[] members, string constraint, DocumentType docType, GetListOptions options, StreamFormat format)
		{
			return ExecuteStreamed(sessionGuid, user => new GetDocumentsListRequest(this, user, journalID, startPosition, itemCount, isSearchFolder, skipFullTextSeacrh, groupAttributes, members, constraint, docType));
		}

		public virtual string GetFolderDocumentsList(Guid sessionGuid, long folderID, int startPosition, int itemCount, GroupAttributes groupAttributes, string[] members, string constraint)
		{
			// Lists the documents of one folder, addressed by folderID, with the same paging and
			// member arguments as the journal lists.
			return Execute<string>(sessionGuid, user => new GetFolderDocumentsListRequest(this, user, folderID, startPosition, itemCount, groupAttributes, members, constraint));
		}

		public virtual Stream GetFolderDocumentsListStreamed(Guid sessionGuid, long folderID, int startPosition, int itemCount, GroupAttributes groupAttributes, string[] members, string constraint, StreamFormat format)
		{
			return ExecuteStreamed(sessionGuid, user => new GetFolderDocumentsListRequest(this, user, folderID, startPosition, itemCount, groupAttributes, members, constraint));
		}

		public virtual string GetDocumentsFullTextSearch(Guid sessionGuid, string text, int startPosition, int itemCount, GroupAttributes groupAttributes, string[] members, string constraint)
		{
			// The search text goes to FullTextSearchRequest together with the usual paging,
			// members and constraint. The result is a list string like the other reads.
			return Execute<string>(sessionGuid, user => new FullTextSearchRequest(this, user, text, startPosition, itemCount, groupAttributes, members, constraint));
		}

		public virtual Stream GetDocumentsFullTextSearchStreamed(Guid sessionGuid, string text, int startPosition, int itemCount, GroupAttributes groupAttributes, string[] members, string constraint, StreamFormat format)
		{
			return ExecuteStreamed(sessionGuid, user => new FullTextSearchRequest(this, user, text, startPosition, itemCount, groupAttributes, members, constraint));
		}

		public virtual string GetNamedList(Guid sessionID, CompoundKey containerID, string containerType, string listName, int skip, int count, GroupAttributes listMode, string[] additionalMembers, string listConstraint, GetListOptions options)
		{
			// The container is addressed by a CompoundKey plus its type name, and the list by
			// listName. Paging here is skip and count, and options does reach the request.
			return Execute<string>(sessionID, user => new GetNamedListRequest(this, user, containerID, containerType, listName, skip, count, listMode, additionalMembers, listConstraint, options));
		}

		public virtual Stream GetNamedListStreamed(Guid sessionID, CompoundKey containerID, string containerType, string listName, int skip, int count, GroupAttributes listMode, string[] additionalMembers, string listConstraint, GetListOptions options, StreamFormat format)
		{
			return ExecuteStreamed(sessionID, user => new GetNamedListRequest(this, user, containerID, containerType, listName, skip, count, listMode, additionalMembers, listConstraint, options));
		}

		public virtual string FindNamesBySubstring(Guid sessionGuid, string nameSubstring, string fieldType)
		{
			// The request gets two nulls ahead of the substring and the field type. This read has
			// no streamed twin.
			return Execute<string>(sessionGuid, user => new FindNamesBySubstringRequest(this, user, null, null, nameSubstring, fieldType));
		}

		public virtual string GetFiltersList(Guid sessionGuid, long journalID, long userID, GroupAttributes groupAttributes, string[] members)
		{
			// Filters are chosen by both journalID and userID, and the twin below passes the same
			// pair.
			return Execute<string>(sessionGuid, user => new GetFiltersListRequest(this, user, journalID, userID, groupAttributes, members));
		}

		public virtual Stream GetFiltersListStreamed(Guid sessionGuid, long journalID, long userID, GroupAttributes groupAttributes, string[] members, StreamFormat format)
		{
			return ExecuteStreamed(sessionGuid, user => new GetFiltersListRequest(this, user, journalID, userID, groupAttributes, members));
		}

		public virtual string GetFileSignsList(Guid sessionGuid, long fileID, GroupAttributes groupAttributes, string[] members, string constraint)
		{
			// Lists the signatures attached to one file, chosen by fileID and narrowed by
			// constraint.
			return Execute<string>(sessionGuid, user => new GetFileSignsListRequest(this, user, fileID, groupAttributes, members, constraint));
		}

		public virtual Stream GetFileSignsListStreamed(Guid sessionGuid, long fileID, GroupAttributes groupAttributes, string[] members, string constraint, StreamFormat format)
		{
			return ExecuteStreamed(sessionGuid, user => new GetFileSignsListRequest(this, user, fileID, groupAttributes, members, constraint));
		}

		public virtual string GetInstructionsList(Guid sessionGuid, InstructionType instructionType, int folderID, int startPosition, int itemCount, GroupAttributes groupAttributes, string[] members, string constraint, GetListOptions options, bool disableLogging)
		{
			// The request gets folderID followed by a fixed 0. folderID is an int here but a long
			// in the streamed twin, so large folder IDs fit only there.
			return Execute<string>(sessionGuid, user => new GetInstructionsListRequest(this, user, instructionType, folderID, 0, startPosition, itemCount, groupAttributes, members, constraint, disableLogging));
		}

		public virtual Stream GetInstructionsListStreamed(Guid sessionGuid, InstructionType instructionType, long folderID, int startPosition, int itemCount, GroupAttributes groupAttributes, string[] members, string constraint, GetListOptions options, bool disableLogging, StreamFormat format)
		{
			return ExecuteStreamed(sessionGuid, user => new GetInstructionsListRequest(this, user, instructionType, folderID, 0, startPosition, itemCount, groupAttributes, members, constraint, disableLogging));
		}

		public virtual string GetDocument(Guid sessionGuid, long documentTypeID, long documentID, DocumentType documentType, GroupAttributes groupAttributes, string[] members, bool disableLogging)
		{
			// documentType moves to after members in the request's argument list. Code that edits
			// this call must follow the constructor's order, not the method's.
			return Execute<string>(sessionGuid, user => new GetDocumentRequest(this, user, documentTypeID, documentID, groupAttributes, members, documentType, disableLogging));
		}

		public virtual Stream GetDocumentStreamed(Guid sessionGuid, long documentTypeID, long documentID, DocumentType documentType, GroupAttributes groupAttributes, string[] members, bool disableLogging, StreamFormat format)
		{
			return ExecuteStreamed(sessionGuid, user => new GetDocumentRequest(this, user, documentTypeID, documentID, groupAttributes, members, documentType, disableLogging));
		}

		public virtual string GetInstruction(Guid sessionGuid, long instructionID, GroupAttributes groupAttributes, string[] members, bool disableLogging)
		{
			return Execute<string>(sessionGuid, user => new GetInstructionRequest(this, user, instructionID, groupAttributes, members, disableLogging));
		}

		/// <summary>
		/// In this signature, format comes before disableLogging, the reverse of the order
		/// GetInstructionsListStreamed uses. Positional callers must watch this.
		/// </summary>
		public virtual Stream GetInstructionStreamed(Guid sessionGuid, long instructionID, GroupAttributes groupAttributes, string[] members, StreamFormat format, bool disableLogging)
		{
			return ExecuteStreamed(sessionGuid, user => new GetInstructionRequest(this, user, instructionID, groupAttributes, members, disableLogging));
		}

		public virtual string GetTask(Guid sessionGuid, long taskID, GroupAttributes groupAttributes, string[] members)
		{
			// Reads a single task by taskID and has no streamed twin.
			return Execute<string>(sessionGuid, user => new GetTaskRequest(this, user, taskID, groupAttributes, members));
		}

		public virtual string GetInstructionsTree(Guid sessionGuid, long[] instructions)
		{
			// The whole array of instruction IDs goes to one request, which returns a single
			// string for all of them.
			return Execute<string>(sessionGuid, user => new GetInstructionsTreeRequest(this, user, instructions));
		}

		public virtual string ReviewObjectChanged(Guid sessionGuid, int objectID, string objectKeyName, DateTime lastCheck, string entityName, GroupAttributes groupAttributes, string[] members, bool isLoadChangedData)
		{
			// lastCheck and isLoadChangedData go to ObjectChangedRequest along with the object's
			// key name and entity name. The other arguments shape the returned data, as in the
			// list reads.
			return Execute<string>(sessionGuid, user => new ObjectChangedRequest(this, user, objectID, objectKeyName, lastCheck, entityName, groupAttributes, members, isLoadChangedData));
		}

		public virtual long GetObjectsCount(Guid sessionGuid, string objectType, string constraint)
		{
			// Counts objects of objectType that match constraint. The count comes back as a long.
			return Execute<long>(sessionGuid, user => new GetObjectsCountRequest(this, user, objectType, constraint));
		}

		public virtual long GetDocumentsCount(Guid sessionGuid, long journalID, string constraint)
		{
			return Execute<long>(sessionGuid, user => new GetDocumentsCountRequest(this, user, journalID, constraint));
		}

		public virtual int GetInstructionsCount(Guid sessionGuid, InstructionType instructionType, long documentID, string constraint)
		{
			// The request gets 0 where GetFolderInstructionsCount passes folderID, and documentID
			// where it passes 0. For example, documentID 15 gives the arguments (type, 0, 15,
			// constraint).
			return Execute<int>(sessionGuid, user => new GetInstructionsCountRequest(this, user, instructionType, 0, documentID, constraint));
		}

		public virtual int GetFolderInstructionsCount(Guid sessionGuid, long folderID, string constraint)
		{
			// default(InstructionType) is the enum's zero value. Folder counts therefore always
			// use that type, whatever the caller might want, and the slot after folderID stays 0.
			return Execute<int>(sessionGuid, user => new GetInstructionsCountRequest(this, user, default(InstructionType), folderID, 0, constraint));
		}
	}
}
