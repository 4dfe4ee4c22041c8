/*
 * Forwards each streamed request to a pooled IDorvaDor object. Every override follows one pattern:
 * GetProxy supplies an IPoolableObjectHolder, the same-named method is called on its Object with
 * the caller's arguments passed through unchanged and in the same order, and the result is
 * returned as received. The using block disposes the holder on every exit, including when the
 * forwarded call throws, so no override keeps a holder between calls. No override checks or
 * changes arguments or results, so null or out-of-range values reach the pooled object as given.
 */
using System;
using System.Collections.Generic;
using System.IO;
using TalbeVia.Common.Interfaces.CommonTypes;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;

namespace TalbeVia.CommonTypes.ServerTypes
{
	/// <summary>
	/// Being abstract, it is used only through a subclass; the overrides here cover the streamed
	/// calls inherited from NoStreamServerProxy.
	/// </summary>
	public abstract class ServerProxy : NoStreamServerProxy
	{
		public override Stream GetInstructionStreamed(Guid sessionGuid, long instructionID, GroupAttributes groupAttributes, string[] members, StreamFormat format, bool disableLogging)
		{
			// The holder is disposed when the return leaves the using block, after the forwarded
			// call has produced its stream and before the caller reads from it.
			using (IPoolableObjectHolder<IDorvaDor> proxy = GetProxy())
				return proxy.Object.GetInstructionStreamed(sessionGuid, instructionID, groupAttributes, members, format, disableLogging);
		}
		
		public override Stream GetJournalsListStreamed(Guid sessionGuid, JournalType journalType, GroupAttributes groupAttributes, string[] members, string constraint, StreamFormat format)
		{
			using (IPoolableObjectHolder<IDorvaDor> proxy = GetProxy())
				return proxy.Object.GetJournalsListStreamed(sessionGuid, journalType, groupAttributes, members, constraint, format);
		}
		
		/// <summary>
		/// startPosition, itemCount, the childModes dictionary and options are forwarded as
		/// received; a null childModes is not replaced here.
		/// </summary>
		public override Stream GetObjectsListStreamed(Guid sessionGuid, string objectType, int startPosition, int itemCount, GroupAttributes groupAttributes, string[] members, string constraint, Dictionary<string, ChildLoadMode> childModes, GetListOptions options, StreamFormat format)
		{
			using (IPoolableObjectHolder<IDorvaDor> proxy = GetProxy())
				return proxy.Object.GetObjectsListStreamed(sessionGuid, objectType, startPosition, itemCount, groupAttributes, members, constraint, childModes, options, format);
		}
		
		public override Stream GetDocumentsListStreamed(Guid sessionGuid, long journalID, int startPosition, int itemCount, bool isSearchFolder, bool skipFullTextSearch, GroupAttributes groupAttributes, string[] members, string constraint, DocumentType docType, GetListOptions options, StreamFormat format)
		{
			using (IPoolableObjectHolder<IDorvaDor> proxy = GetProxy())
				return proxy.Object.GetDocumentsListStreamed(sessionGuid, journalID, startPosition, itemCount, isSearchFolder, skipFullTextSearch, groupAttributes, members, constraint, docType, options, format);
		}
		
		/// <summary>
		/// Here disableLogging comes before format, unlike GetInstructionStreamed, and the
		/// forwarded call uses the same order.
		/// </summary>
		public override Stream GetInstructionsListStreamed(Guid sessionGuid, InstructionType instructionType, long folderID, int startPosition, int itemCount, GroupAttributes groupAttributes, string[] members, string constraint, GetListOptions options, bool disableLogging, StreamFormat format)
		{
			using (IPoolableObjectHolder<IDorvaDor> proxy = GetProxy())
				return proxy.Object.GetInstructionsListStreamed(sessionGuid, instructionType, folderID, startPosition, itemCount, groupAttributes, members, constraint, options, disableLogging, format);
		}

		/// <summary>
		/// Unlike the Stream-returning overrides, this returns a ProcessRequestResultStreamed
		/// object exactly as the pooled object produced it.
		/// </summary>
		public override ProcessRequestResultStreamed ProcessRequestStreamed(ProcessRequestStreamed request)
		{
			using (IPoolableObjectHolder<IDorvaDor> proxy = GetProxy())
				return proxy.Object.ProcessRequestStreamed(request);
		}

		/// <summary>
		/// Same forwarding as ProcessRequestStreamed, but to the pooled object's
		/// ProcesMultiStreamedRequest.
		/// </summary>
		public override ProcessRequestResultStreamed ProcesMultiStreamedRequest(ProcessRequestStreamed request)
		{
			using (IPoolableObjectHolder<IDorvaDor> proxy = GetProxy())
				return proxy.Object.ProcesMultiStreamedRequest(request);
		}

		/// <summary>
		/// The parameter names differ from the other list calls (skip, count, listMode,
		/// additionalMembers, listConstraint), but each is forwarded positionally in declared
		/// order.
		/// </summary>
		public override Stream GetNamedListStreamed(Guid sessionID, CompoundKey containerID, string containerType, string listName, int skip, int count, 
										GroupAttributes listMode, string[] additionalMembers, string listConstraint, GetListOptions options, StreamFormat format)
		{
			using (IPoolableObjectHolder<IDorvaDor> proxy = GetProxy())
				return proxy.Object.GetNamedListStreamed(sessionID, containerID, containerType, listName, skip, count, listMode, additionalMembers, listConstraint, options, format);
		}
		
		public override Stream GetDocumentStreamed(Guid sessionGuid, long documentTypeID, long documentID, DocumentType documentType, GroupAttributes groupAttributes, string[] members, bool disableLogging, StreamFormat format)
		{
			using (IPoolableObjectHolder<IDorvaDor> proxy = GetProxy())
				return proxy.Object.GetDocumentStreamed(sessionGuid, documentTypeID, documentID, documentType, groupAttributes, members, disableLogging, format);
		}
		
		public override Stream GetFiltersListStreamed(Guid sessionGuid, long journalID, long userID, GroupAttributes groupAttributes, string[] members, StreamFormat format)
		{
			using (IPoolableObjectHolder<IDorvaDor> proxy = GetProxy())
				return proxy.Object.GetFiltersListStreamed(sessionGuid, journalID, userID, groupAttributes, members, format);
		}
		
		/// <summary>
		/// fileID is an int here while GetFileSignsListStreamed takes a long; each is forwarded
		/// with its own type.
		/// </summary>
		public override Stream GetFileVersionsListStreamed(Guid sessionGuid, int fileID, GroupAttributes groupAttributes, string[] members, StreamFormat format)
		{
			using (IPoolableObjectHolder<IDorvaDor> proxy = GetProxy())
				return proxy.Object.GetFileVersionsListStreamed(sessionGuid, fileID, groupAttributes, members, format);
		}
		
		public override Stream GetFileSignsListStreamed(Guid sessionGuid, long fileID, GroupAttributes groupAttributes, string[] members, string constraint, StreamFormat format)
		{
			using (IPoolableObjectHolder<IDorvaDor> proxy = GetProxy())
				return proxy.Object.GetFileSignsListStreamed(sessionGuid, fileID, groupAttributes, members, constraint, format);
		}
		
		public override Stream GetFolderDocumentsListStreamed(Guid sessionGuid, long folderID, int startPosition, int itemCount, GroupAttributes groupAttributes, string[] members, string constraint, StreamFormat format)
		{
			using (IPoolableObjectHolder<IDorvaDor> proxy = GetProxy())
				return proxy.Object.GetFolderDocumentsListStreamed(sessionGuid, folderID, startPosition, itemCount, groupAttributes, members, constraint, format);
		}
		
		/// <summary>
		/// The search text gets no trimming or empty check, so an empty string goes to the pooled
		/// object as is.
		/// </summary>
		public override Stream GetDocumentsFullTextSearchStreamed(Guid sessionGuid, string text, int startPosition, int itemCount, GroupAttributes groupAttributes, string[] members, string constraint, StreamFormat format)
		{
			using (IPoolableObjectHolder<IDorvaDor> proxy = GetProxy())
				return proxy.Object.GetDocumentsFullTextSearchStreamed(sessionGuid, text, startPosition, itemCount, groupAttributes, members, constraint, format);
		}
	}
}
