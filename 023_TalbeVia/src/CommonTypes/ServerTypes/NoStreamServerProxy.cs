/*
 * Hands each IDorvaDor call to whatever object GetProxy returns, so callers use one object while
 * each call gets a fresh holder. Each non-abstract member follows the same path: it calls GetProxy
 * once, invokes the member of the same name on holder.Object with its own arguments in the same
 * order, returns that result unchanged, and disposes the holder through a using block whether the
 * call returns or throws. The class declares no fields, so nothing is shared between calls and
 * members need no particular call order. Exceptions from GetProxy or from the forwarded call are
 * neither caught nor retried; they reach the caller after the holder is disposed. The streamed
 * members are abstract and never pass through GetProxy here, so a subclass must implement them
 * alongside GetProxy.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using TalbeVia.CommonTypes.Authorization;
using TalbeVia.CommonTypes.Discovery;
using TalbeVia.CommonTypes.Client;
using TalbeVia.Common.Interfaces.Discovery;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.Common.Interfaces;
using TalbeVia.Common.Interfaces.CommonTypes;
using TalbeVia.Common.Interfaces.ClientTypes;
using TalbeVia.Common.Interfaces.CommonTypes.Batches;
using TalbeVia.Common.Interfaces.CommonTypes.Reports;
using TalbeVia.Common.Interfaces.CommonTypes.ServerTypes;
using System.Data;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel.Description;

namespace TalbeVia.CommonTypes.ServerTypes
{
	/// <summary>
	/// Abstract base that implements IDorvaDor by forwarding every call to a pooled server
	/// connection. Subclasses supply the pool through GetProxy and implement the streamed list
	/// queries, which this class never forwards itself.
	/// </summary>
	public abstract class NoStreamServerProxy: IDorvaDor
	{
		/// <summary>
		/// Takes the arguments of GetJournalsList plus a StreamFormat and returns a Stream instead
		/// of a string. It is abstract, so each concrete subclass chooses how the stream is
		/// produced; no member of this class calls it.
		/// </summary>
		public abstract System.IO.Stream GetJournalsListStreamed( System.Guid sessionGuid,
			JournalType journalType,
			GroupAttributes groupAttributes, string[] members,
			string constraint
			,StreamFormat format);
		/// <summary>
		/// Same parameter list as GetObjectsList with StreamFormat appended; startPosition,
		/// itemCount and childModes keep the meaning GetObjectsList gives them.
		/// </summary>
		public abstract System.IO.Stream GetObjectsListStreamed(System.Guid sessionGuid, string objectType, int startPosition, int itemCount,
			GroupAttributes groupAttributes, string[] members, string constraint, Dictionary<string, ChildLoadMode> childModes, GetListOptions options,
			 StreamFormat format);
		/// <summary>
		/// journalID is long here, while GetDocumentsList takes it as int. A subclass that
		/// delegates one to the other needs an explicit cast in the long-to-int direction, and that
		/// cast can overflow for values above int.MaxValue.
		/// </summary>
		public abstract System.IO.Stream GetDocumentsListStreamed(System.Guid sessionGuid, long journalID, int startPosition, int itemCount, bool isSearchFolder, bool skipFullTextSearch,
			GroupAttributes groupAttributes, string[] members, string constraint, DocumentType docType, GetListOptions options, StreamFormat format);
		/// <summary>
		/// Parameters match GetDocument, with StreamFormat as the last argument.
		/// </summary>
		public abstract System.IO.Stream GetDocumentStreamed(System.Guid sessionGuid, long documentTypeID, long documentID, DocumentType documentType, GroupAttributes groupAttributes, string[] members, bool disableLogging,
			StreamFormat format);
		/// <summary>
		/// Streamed form of GetFiltersList; journalID and userID are both long, as in the
		/// string-returning member.
		/// </summary>
		public abstract System.IO.Stream GetFiltersListStreamed(System.Guid sessionGuid, long journalID, long userID, GroupAttributes groupAttributes, string[] members,
			StreamFormat format);
		/// <summary>
		/// fileID is an int here, as in GetFileVersionsList, but a long in GetFileSignsListStreamed
		/// and GetFileStream.
		/// </summary>
		public abstract System.IO.Stream GetFileVersionsListStreamed(Guid sessionGuid, int fileID, GroupAttributes groupAttributes, string[] members,
			StreamFormat format);
		/// <summary>
		/// Unlike the file-versions variant, this one also takes a constraint string, matching
		/// GetFileSignsList.
		/// </summary>
		public abstract System.IO.Stream GetFileSignsListStreamed(System.Guid sessionGuid, long fileID, GroupAttributes groupAttributes, string[] members, string constraint,
			StreamFormat format);
		/// <summary>
		/// folderID is long here, while GetInstructionsList takes it as int. Conversions between
		/// the two need the same overflow care as journalID in GetDocumentsListStreamed.
		/// </summary>
		public abstract System.IO.Stream GetInstructionsListStreamed(System.Guid sessionGuid, InstructionType instructionType, long folderID, int startPosition, int itemCount,
			GroupAttributes groupAttributes, string[] members, string constraint, GetListOptions options, bool disableLogging,
			StreamFormat format);
		/// <summary>
		/// format comes before disableLogging here, whereas GetDocumentStreamed puts disableLogging
		/// before format. Positional callers must follow each signature as written.
		/// </summary>
		public abstract System.IO.Stream GetInstructionStreamed(System.Guid sessionGuid, long instructionID, GroupAttributes groupAttributes, string[] members,
			StreamFormat format, bool disableLogging);
		/// <summary>
		/// Streamed form of GetFolderDocumentsList; folderID is long in both.
		/// </summary>
		public abstract System.IO.Stream GetFolderDocumentsListStreamed(Guid sessionGuid, long folderID, int startPosition, int itemCount, GroupAttributes groupAttributes,
			string[] members, string constraint, StreamFormat format);
		/// <summary>
		/// Streamed form of GetDocumentsFullTextSearch, with the search text as the second
		/// argument.
		/// </summary>
		public abstract System.IO.Stream GetDocumentsFullTextSearchStreamed(Guid sessionGuid, string text, int startPosition, int itemCount, GroupAttributes groupAttributes,
			string[] members, string constraint, StreamFormat format);
		/// <summary>
		/// Takes a single request object and returns a result object, rather than a session Guid
		/// and argument list.
		/// </summary>
		public abstract ProcessRequestResultStreamed ProcessRequestStreamed(ProcessRequestStreamed request);
		/// <summary>
		/// Takes and returns the same types as ProcessRequestStreamed. The two are separate
		/// abstract members, so a subclass must implement each one.
		/// </summary>
		public abstract ProcessRequestResultStreamed ProcesMultiStreamedRequest(ProcessRequestStreamed request);
		/// <summary>
		/// Same arguments as GetNamedList with StreamFormat appended; skip and count keep the order
		/// and meaning they have there.
		/// </summary>
		public abstract System.IO.Stream GetNamedListStreamed(Guid sessionID, CompoundKey containerID, string containerType, string listName, int skip, int count, GroupAttributes listMode,
			string[] additionalMembers, string listConstraint, GetListOptions options, StreamFormat format);
		/// <summary>
		/// Called once per forwarded call, and always inside a using statement, so this class
		/// disposes each returned holder right after the single call made through it. An
		/// implementation must therefore hand out a holder that can be disposed after one use and
		/// whose Object is ready to receive a call. The holder type must be IDisposable for the
		/// using statements to compile.
		/// </summary>
		protected abstract IPoolableObjectHolder<IDorvaDor> GetProxy();
		#region IDorvaDor Members

		#region IRepositoryServer Members

		/// <summary>
		/// Returns the dictionary produced by the forwarded call without caching it, so repeated
		/// calls each go through GetProxy again.
		/// </summary>
		public virtual IDictionary<string, Guid> GetRepositoryVersion(Guid sessionGuid)
		{
			using (var proxyHolder = GetProxy())
				return proxyHolder.Object.GetRepositoryVersion(sessionGuid);
		}

		/// <summary>
		/// Unlike most members, name comes before sessionGuid; the arguments are passed on in that
		/// same order.
		/// </summary>
		public virtual string GetRepositoryModule(string name, Guid sessionGuid)
		{
			using (var proxyHolder = GetProxy())
				return proxyHolder.Object.GetRepositoryModule(name, sessionGuid);
		}

		#endregion

		#region IDiscovery Members

		/// <summary>
		/// Takes only the criteria object, with no session argument. The list returned by the
		/// forwarded call comes back as is.
		/// </summary>
		public virtual IList<EndpointMetadata> Find(FindCriteria criteria)
		{
			using (var proxyHolder = GetProxy())
				return proxyHolder.Object.Find(criteria);
		}

		#endregion

		#region IAuthorization Members

		/// <summary>
		/// Takes no session argument. The certificate object from the forwarded call is returned
		/// unchanged.
		/// </summary>
		public virtual X509Certificate GetSTSCertificate()
		{
			using (var proxyHolder = GetProxy())
				return proxyHolder.Object.GetSTSCertificate();
		}

		/// <summary>
		/// The caller supplies sessionId together with both user IDs, the client version and the
		/// client type. This class passes all five through and does not create or track sessions
		/// itself.
		/// </summary>
		public virtual LoginResult OpenUserSession(Guid sessionId, long userID, long physicalUserID, Version clientVersion, ClientType clientType)
		{
			using (var proxyHolder = GetProxy())
				return proxyHolder.Object.OpenUserSession(sessionId, userID, physicalUserID, clientVersion, clientType);
		}

		/// <summary>
		/// The user name and both passwords go to the forwarded call as plain string arguments. Its
		/// bool result is returned unchanged.
		/// </summary>
		public virtual bool ChangeUserPassword(Guid sessionId, string userName, string oldPassword, string newPassword)
		{
			using (var proxyHolder = GetProxy())
				return proxyHolder.Object.ChangeUserPassword(sessionId, userName, oldPassword, newPassword);
		}

		#endregion



		/// <summary>
		/// Unlike the members around it, this method is not virtual, so a subclass cannot override
		/// it and can only hide it with new.
		/// </summary>
		public LoginResult DecryptToken(string tokenXml)
		{
			using (var proxyHolder = GetProxy())
				return proxyHolder.Object.DecryptToken(tokenXml);
		}
		#region ICoreService Members

		/// <summary>
		/// Each read of this property calls GetProxy and forwards, so reading it twice costs two
		/// holder acquisitions. Callers that need the value repeatedly can keep it in a local.
		/// </summary>
		public virtual Version ProductVersion
		{
			get
			{
				using (IPoolableObjectHolder<IDorvaDor> proxyHolder = GetProxy())
					return proxyHolder.Object.ProductVersion;
			}
		}

		/// <summary>
		/// Nullable result; a null from the forwarded call reaches the caller as null.
		/// </summary>
		public virtual DateTime? LicencedDate
		{
			get
			{
				using (IPoolableObjectHolder<IDorvaDor> proxyHolder = GetProxy())
					return proxyHolder.Object.LicencedDate;
			}
		}

		/// <summary>
		/// Forwards the sessionID, paramType and value in that order and returns nothing.
		/// </summary>
		public virtual void SetSessionParams(Guid sessionID, SessionParameters paramType, string value)
		{
			using (IPoolableObjectHolder<IDorvaDor> proxyHolder = GetProxy())
				proxyHolder.Object.SetSessionParams(sessionID, paramType, value);
		}

		/// <summary>
		/// The bool from the forwarded call is returned as is; this class keeps no session state to
		/// clear.
		/// </summary>
		public virtual bool CloseSession(Guid sessionGuid)
		{
			using (IPoolableObjectHolder<IDorvaDor> proxyHolder = GetProxy())
				return proxyHolder.Object.CloseSession(sessionGuid);
		}

		/// <summary>
		/// requestID comes before sessionGuid, the reverse of the usual order here, and is passed
		/// on in that order.
		/// </summary>
		public virtual ServerResult CancelRequest(long requestID, Guid sessionGuid)
		{
			using (IPoolableObjectHolder<IDorvaDor> proxyHolder = GetProxy())
				return proxyHolder.Object.CancelRequest(requestID, sessionGuid);
		}

		/// <summary>
		/// GetProxy runs before the forwarded Ping, so if GetProxy throws, the exception leaves
		/// this method rather than becoming a false result.
		/// </summary>
		public virtual bool Ping()
		{
			using (IPoolableObjectHolder<IDorvaDor> proxyHolder = GetProxy())
				return proxyHolder.Object.Ping();
		}

		/// <summary>
		/// Same pattern as Ping, with a session argument, and the same exception behaviour for
		/// GetProxy.
		/// </summary>
		public virtual bool PingSession(Guid sessionGuid)
		{
			using (IPoolableObjectHolder<IDorvaDor> proxyHolder = GetProxy())
				return proxyHolder.Object.PingSession(sessionGuid);
		}

		/// <summary>
		/// Paging values startPosition and itemCount, the childModes dictionary and options reach
		/// the forwarded call untouched. This class does not validate or clamp them, so zero or
		/// negative counts get whatever treatment the forwarded call gives them.
		/// </summary>
		public virtual string GetObjectsList(System.Guid sessionGuid, string objectType, int startPosition, int itemCount,
			GroupAttributes groupAttributes, string[] members, string constraint, Dictionary<string, ChildLoadMode> childModes, GetListOptions options)
		{
			using (IPoolableObjectHolder<IDorvaDor> proxyHolder = GetProxy())
				return proxyHolder.Object.GetObjectsList(sessionGuid, objectType, startPosition, itemCount, groupAttributes, members, constraint, childModes, options);
		}

		/// <summary>
		/// Count query matching GetObjectsList by objectType and constraint; the result is a long.
		/// </summary>
		public virtual long GetObjectsCount(Guid sessionGuid, string objectType, string constraint)
		{
			using (IPoolableObjectHolder<IDorvaDor> proxyHolder = GetProxy())
				return proxyHolder.Object.GetObjectsCount(sessionGuid, objectType, constraint);
		}

		/// <summary>
		/// Non-streamed form of GetJournalsListStreamed; the list comes back as a string.
		/// </summary>
		public virtual string GetJournalsList(System.Guid sessionGuid, JournalType journalType,
			GroupAttributes groupAttributes, string[] members, string constraint)
		{
			using (IPoolableObjectHolder<IDorvaDor> proxyHolder = GetProxy())
				return proxyHolder.Object.GetJournalsList(sessionGuid, journalType, groupAttributes, members, constraint);
		}

		/// <summary>
		/// Takes journalID as long, while GetDocumentsList takes it as int.
		/// </summary>
		public virtual long GetDocumentsCount(Guid sessionGuid, long journalID, string constraint)
		{
			using (IPoolableObjectHolder<IDorvaDor> proxyHolder = GetProxy())
				return proxyHolder.Object.GetDocumentsCount(sessionGuid, journalID, constraint);
		}

		/// <summary>
		/// journalID is int here, unlike GetDocumentsCount and GetDocumentsListStreamed. Eleven
		/// arguments are passed through in declaration order.
		/// </summary>
		public virtual string GetDocumentsList(System.Guid sessionGuid, int journalID, int startPosition, int itemCount, bool isSearchFolder, bool skipFullTextSearch,
			GroupAttributes groupAttributes, string[] members, string constraint, DocumentType docType, GetListOptions options)
		{
			using (IPoolableObjectHolder<IDorvaDor> proxyHolder = GetProxy())
				return proxyHolder.Object.GetDocumentsList(sessionGuid, journalID, startPosition, itemCount, isSearchFolder, skipFullTextSearch,
					groupAttributes, members, constraint, docType, options);
		}

		/// <summary>
		/// disableLogging is passed through as given by the caller. GetTask, by contrast, fixes
		/// that flag itself.
		/// </summary>
		public virtual string GetDocument(Guid sessionGuid, long documentTypeID, long documentID, DocumentType documentType, GroupAttributes groupAttributes, string[] members, bool disableLogging)
		{
			using (IPoolableObjectHolder<IDorvaDor> proxyHolder = GetProxy())
				return proxyHolder.Object.GetDocument(sessionGuid, documentTypeID, documentID, documentType, groupAttributes, members, disableLogging);
		}

		/// <summary>
		/// filterID is int here and in UpdateFilter and DeleteFilter, but CreateFilter returns a
		/// long. An ID returned by CreateFilter must be cast to int before it is passed back, and
		/// that cast overflows for values above int.MaxValue.
		/// </summary>
		public virtual FilterData GetFilter(System.Guid sessionGuid, int filterID)
		{
			using (IPoolableObjectHolder<IDorvaDor> proxyHolder = GetProxy())
				return proxyHolder.Object.GetFilter(sessionGuid, filterID);
		}

		/// <summary>
		/// Returns the long produced by the forwarded call.
		/// </summary>
		public virtual long CreateFilter(Guid sessionGuid, FilterData filter)
		{
			using (IPoolableObjectHolder<IDorvaDor> proxyHolder = GetProxy())
				return proxyHolder.Object.CreateFilter(sessionGuid, filter);
		}

		/// <summary>
		/// Takes the filter ID and the new data separately and returns nothing.
		/// </summary>
		public virtual void UpdateFilter(Guid sessionGuid, int filterID, FilterData filter)
		{
			using (IPoolableObjectHolder<IDorvaDor> proxyHolder = GetProxy())
				proxyHolder.Object.UpdateFilter(sessionGuid, filterID, filter);
		}

		/// <summary>
		/// The parameter is named filterObjID here, but it is forwarded to DeleteFilter in the same
		/// position as filterID in the other filter members.
		/// </summary>
		public virtual void DeleteFilter(Guid sessionGuid, int filterObjID)
		{
			using (IPoolableObjectHolder<IDorvaDor> proxyHolder = GetProxy())
				proxyHolder.Object.DeleteFilter(sessionGuid, filterObjID);
		}

		/// <summary>
		/// Mail-rule IDs are long in every mail-rule member, so IDs returned by CreateMailRule can
		/// be passed back to the others without a cast.
		/// </summary>
		public virtual MailRuleData GetMailRule(System.Guid sessionGuid, long mailRuleID)
		{
			using (IPoolableObjectHolder<IDorvaDor> proxyHolder = GetProxy())
				return proxyHolder.Object.GetMailRule(sessionGuid, mailRuleID);
		}

		/// <summary>
		/// Returns the long produced by the forwarded call.
		/// </summary>
		public virtual long CreateMailRule(System.Guid sessionGuid, MailRuleData mailRule)
		{
			using (IPoolableObjectHolder<IDorvaDor> proxyHolder = GetProxy())
				return proxyHolder.Object.CreateMailRule(sessionGuid, mailRule);
		}

		/// <summary>
		/// Takes the rule ID and the new data separately and returns nothing.
		/// </summary>
		public virtual void UpdateMailRule(System.Guid sessionGuid, long mailRuleID, MailRuleData mailRule)
		{
			using (IPoolableObjectHolder<IDorvaDor> proxyHolder = GetProxy())
				proxyHolder.Object.UpdateMailRule(sessionGuid, mailRuleID, mailRule);
		}

		/// <summary>
		/// Removes through the forwarded call; returns nothing.
		/// </summary>
		public virtual void DeleteMailRule(Guid sessionGuid, long mailRuleID)
		{
			using (IPoolableObjectHolder<IDorvaDor> proxyHolder = GetProxy())
				proxyHolder.Object.DeleteMailRule(sessionGuid, mailRuleID);
		}

		/// <summary>
		/// Returns the bool from the forwarded call as is.
		/// </summary>
		public virtual bool ExecuteMailRule(System.Guid sessionGuid, long mailRuleID)
		{
			using (IPoolableObjectHolder<IDorvaDor> proxyHolder = GetProxy())
				return proxyHolder.Object.ExecuteMailRule(sessionGuid, mailRuleID);
		}

		/// <summary>
		/// The members dictionary is handed over as the same reference and is not read here.
		/// </summary>
		public virtual void UpdateInstruction(Guid sessionGuid, long instructionID, IDictionary<string, object> members)
		{
			using (IPoolableObjectHolder<IDorvaDor> proxyHolder = GetProxy())
				proxyHolder.Object.UpdateInstruction(sessionGuid, instructionID, members);
		}

		/// <summary>
		/// SendInstruction, SaveInstruction and OperInstruction all take an InstructionDataSet and
		/// an InstructionEditType, but each returns its own result type. OperInstruction also takes
		/// an options value.
		/// </summary>
		public virtual SendMailResult SendInstruction(System.Guid sessionGuid, InstructionDataSet instruction, InstructionEditType mode)
		{
			using (IPoolableObjectHolder<IDorvaDor> proxyHolder = GetProxy())
				return proxyHolder.Object.SendInstruction(sessionGuid, instruction, mode);
		}

		/// <summary>
		/// Takes no edit mode, unlike the neighbouring instruction members.
		/// </summary>
		public virtual bool SendInstructionProjectToMailClient(Guid sessionGuid, InstructionDataSet instruction)
		{
			using (IPoolableObjectHolder<IDorvaDor> proxyHolder = GetProxy())
				return proxyHolder.Object.SendInstructionProjectToMailClient(sessionGuid, instruction);
		}

		/// <summary>
		/// Returns a SaveMailResult, as produced by the forwarded call.
		/// </summary>
		public virtual SaveMailResult SaveInstruction(Guid sessionGuid, InstructionDataSet instruction, InstructionEditType mode)
		{
			using (IPoolableObjectHolder<IDorvaDor> proxyHolder = GetProxy())
				return proxyHolder.Object.SaveInstruction(sessionGuid, instruction, mode);
		}

		/// <summary>
		/// The only instruction member that also passes an InstructionEditTypeOptions value.
		/// </summary>
		public virtual OperMailResult OperInstruction(Guid sessionGuid, InstructionDataSet instruction, InstructionEditType mode, InstructionEditTypeOptions options)
		{
			using (IPoolableObjectHolder<IDorvaDor> proxyHolder = GetProxy())
				return proxyHolder.Object.OperInstruction(sessionGuid, instruction, mode, options);
		}

		/// <summary>
		/// The BatchRequest is passed as one object with no separate session argument. The
		/// BatchResult from the forwarded call is returned unchanged.
		/// </summary>
		public virtual BatchResult ExecuteBatch(BatchRequest request)
		{
			using (IPoolableObjectHolder<IDorvaDor> proxyHolder = GetProxy())
				return proxyHolder.Object.ExecuteBatch(request);
		}

		/// <summary>
		/// Looks up by objectID alone and returns the string from the forwarded call.
		/// </summary>
		public virtual string GetObjectTypeName(Guid sessionGuid, long objectID)
		{
			using (IPoolableObjectHolder<IDorvaDor> proxyHolder = GetProxy())
				return proxyHolder.Object.GetObjectTypeName(sessionGuid, objectID);
		}

		/// <summary>
		/// Non-streamed form of GetFiltersListStreamed.
		/// </summary>
		public virtual string GetFiltersList(System.Guid sessionGuid, long journalID, long userID,
			GroupAttributes groupAttributes, string[] members)
		{
			using (IPoolableObjectHolder<IDorvaDor> proxyHolder = GetProxy())
				return proxyHolder.Object.GetFiltersList(sessionGuid, journalID, userID, groupAttributes, members);
		}

		/// <summary>
		/// Returns the whole file as a byte array, and takes fileID as int, whereas GetFileStream
		/// takes a long.
		/// </summary>
		public virtual byte[] GetFile(Guid sessionGuid, int fileID)
		{
			using (IPoolableObjectHolder<IDorvaDor> proxyHolder = GetProxy())
				return proxyHolder.Object.GetFile(sessionGuid, fileID);
		}

		/// <summary>
		/// The using block disposes the holder when this method returns, which is before the caller
		/// reads from the returned stream.
		/// </summary>
		public virtual System.IO.Stream GetFileStream(Guid sessionGuid, long fileID)
		{
			using (IPoolableObjectHolder<IDorvaDor> proxyHolder = GetProxy())
				return proxyHolder.Object.GetFileStream(sessionGuid, fileID);
		}

		/// <summary>
		/// Returns the version list as a string; fileID is an int, as in GetFile.
		/// </summary>
		public virtual string GetFileVersionsList(Guid sessionGuid, int fileID, GroupAttributes groupAttributes,
			string[] members)
		{
			using (IPoolableObjectHolder<IDorvaDor> proxyHolder = GetProxy())
				return proxyHolder.Object.GetFileVersionsList(sessionGuid, fileID, groupAttributes, members);
		}

		/// <summary>
		/// The whole content array is passed in one call. AddFileToDocumentStreamed takes its
		/// inputs in a parameter object.
		/// </summary>
		public virtual int AddFileToDocument(Guid sessionGuid, long documentID, long fileTypeID, string name, byte[] content)
		{
			using (IPoolableObjectHolder<IDorvaDor> proxyHolder = GetProxy())
				return proxyHolder.Object.AddFileToDocument(sessionGuid, documentID, fileTypeID, name, content);
		}

		/// <summary>
		/// Returns an int from the forwarded call; content is passed as the same array reference.
		/// </summary>
		public virtual int AddVersionToFile(Guid sessionGuid, int fileID, byte[] content)
		{
			using (IPoolableObjectHolder<IDorvaDor> proxyHolder = GetProxy())
				return proxyHolder.Object.AddVersionToFile(sessionGuid, fileID, content);
		}

		/// <summary>
		/// Parameter-object form that returns an AddFileResponse; the prms object is passed
		/// unchanged.
		/// </summary>
		public virtual AddFileResponse AddFileToDocumentStreamed(AddFileToDocumentParams prms)
		{
			using (IPoolableObjectHolder<IDorvaDor> proxyHolder = GetProxy())
				return proxyHolder.Object.AddFileToDocumentStreamed(prms);
		}

		/// <summary>
		/// Parameter-object form of AddVersionToFile, also returning an AddFileResponse.
		/// </summary>
		public virtual AddFileResponse AddVersionToFileStreamed(AddVersionToFileParams prms)
		{
			using (IPoolableObjectHolder<IDorvaDor> proxyHolder = GetProxy())
				return proxyHolder.Object.AddVersionToFileStreamed(prms);
		}

		/// <summary>
		/// Returns the long produced by the forwarded call. The members dictionary is passed
		/// through without being read here.
		/// </summary>
		public virtual long RegisterDocument(Guid sessionGuid, long documentTypeID, long journalID, IDictionary<string, object> members)
		{
			using (IPoolableObjectHolder<IDorvaDor> proxyHolder = GetProxy())
				return proxyHolder.Object.RegisterDocument(sessionGuid, documentTypeID, journalID, members);
		}

		/// <summary>
		/// Takes documentType alongside documentID and returns nothing.
		/// </summary>
		public virtual void UpdateDocument(Guid sessionGuid, long documentID, DocumentType documentType, IDictionary<string, object> members)
		{
			using (IPoolableObjectHolder<IDorvaDor> proxyHolder = GetProxy())
				proxyHolder.Object.UpdateDocument(sessionGuid, documentID, documentType, members);
		}

		/// <summary>
		/// Non-streamed form of GetFileSignsListStreamed, including its constraint argument.
		/// </summary>
		public virtual string GetFileSignsList(System.Guid sessionGuid, long fileID, GroupAttributes groupAttributes,
			string[] members, string constraint)
		{
			using (IPoolableObjectHolder<IDorvaDor> proxyHolder = GetProxy())
				return proxyHolder.Object.GetFileSignsList(sessionGuid, fileID, groupAttributes, members, constraint);
		}

		/// <summary>
		/// folderID is int here, while GetInstructionsListStreamed and GetFolderInstructionsCount
		/// take it as long.
		/// </summary>
		public virtual string GetInstructionsList(System.Guid sessionGuid, InstructionType instructionType,
			int folderID, int startPosition, int itemCount, GroupAttributes groupAttributes, string[] members, string constraint,
			GetListOptions options, bool disableLogging)
		{
			using (IPoolableObjectHolder<IDorvaDor> proxyHolder = GetProxy())
				return proxyHolder.Object.GetInstructionsList(sessionGuid, instructionType, folderID, startPosition, itemCount, groupAttributes, members, constraint, options, disableLogging);
		}

		/// <summary>
		/// Returns an int count for a long folderID.
		/// </summary>
		public virtual int GetFolderInstructionsCount(System.Guid sessionGuid, long folderID, string constraint)
		{
			using (IPoolableObjectHolder<IDorvaDor> proxyHolder = GetProxy())
				return proxyHolder.Object.GetFolderInstructionsCount(sessionGuid, folderID, constraint);
		}
		/// <summary>
		/// Counts by instructionType and documentID, not by folder, and returns an int.
		/// </summary>
		public virtual int GetInstructionsCount(Guid sessionGuid, InstructionType instructionType, long documentID, string constraint)
		{
			using (IPoolableObjectHolder<IDorvaDor> proxyHolder = GetProxy())
				return proxyHolder.Object.GetInstructionsCount(sessionGuid, instructionType, documentID, constraint);
		}
		/// <summary>
		/// Unlike the two counts above, this one returns a long.
		/// </summary>
		public virtual long GetUnreadInstructionsCount(System.Guid sessionGuid, InstructionType instructionType, long folderID)
		{
			using (IPoolableObjectHolder<IDorvaDor> proxyHolder = GetProxy())
				return proxyHolder.Object.GetUnreadInstructionsCount(sessionGuid, instructionType, folderID);
		}

		/// <summary>
		/// Does not forward to a member named GetTask: it calls GetInstruction on holder.Object,
		/// passes taskID as the instruction ID and fixes disableLogging to true. Because the call
		/// goes to holder.Object and not to this.GetInstruction, overriding GetInstruction in a
		/// subclass does not change what GetTask does.
		/// </summary>
		public virtual string GetTask(System.Guid sessionGuid, long taskID, GroupAttributes groupAttributes, string[] members)
		{
			using (IPoolableObjectHolder<IDorvaDor> proxyHolder = GetProxy())
				return proxyHolder.Object.GetInstruction(sessionGuid, taskID, groupAttributes, members, true);
		}

		/// <summary>
		/// disableLogging is chosen by the caller here, unlike in GetTask.
		/// </summary>
		public virtual string GetInstruction(System.Guid sessionGuid, long instructionID, GroupAttributes groupAttributes,
			string[] members, bool disableLogging)
		{
			using (IPoolableObjectHolder<IDorvaDor> proxyHolder = GetProxy())
				return proxyHolder.Object.GetInstruction(sessionGuid, instructionID, groupAttributes, members, disableLogging);
		}


		/// <summary>
		/// Identifies the target by objectID; UpdateObjectWithType takes an objectType instead.
		/// Both take a VersionOption and a members dictionary.
		/// </summary>
		public virtual void UpdateObject(System.Guid sessionGuid, string operationTypeName, long objectID, VersionOption version, IDictionary<string, object> members)
		{
			using (IPoolableObjectHolder<IDorvaDor> proxyHolder = GetProxy())
				proxyHolder.Object.UpdateObject(sessionGuid, operationTypeName, objectID, version, members);
		}

		/// <summary>
		/// Returns the long produced by the forwarded call; parentID is passed as given.
		/// </summary>
		public virtual long CreateObject(System.Guid sessionGuid, string operationTypeName, string objectType, long parentID, IDictionary<string, object> members)
		{
			using (IPoolableObjectHolder<IDorvaDor> proxyHolder = GetProxy())
				return proxyHolder.Object.CreateObject(sessionGuid, operationTypeName, objectType, parentID, members);
		}

		/// <summary>
		/// DeleteObject and DeleteObjectLogical take identical arguments and differ only in which
		/// member of holder.Object they call.
		/// </summary>
		public virtual void DeleteObject(System.Guid sessionGuid, string operationTypeName, string objectType, CompoundKey objectID)
		{
			using (IPoolableObjectHolder<IDorvaDor> proxyHolder = GetProxy())
				proxyHolder.Object.DeleteObject(sessionGuid, operationTypeName, objectType, objectID);
		}

		/// <summary>
		/// Same arguments as DeleteObject, forwarded to DeleteObjectLogical instead.
		/// </summary>
		public virtual void DeleteObjectLogical(System.Guid sessionGuid, string operationTypeName, string objectType, CompoundKey objectID)
		{
			using (IPoolableObjectHolder<IDorvaDor> proxyHolder = GetProxy())
				proxyHolder.Object.DeleteObjectLogical(sessionGuid, operationTypeName, objectType, objectID);
		}

		/// <summary>
		/// Takes both the fileID and its documentID and returns nothing.
		/// </summary>
		public virtual void DeleteFile(Guid sessionGuid, long fileID, long documentID)
		{
			using (IPoolableObjectHolder<IDorvaDor> proxyHolder = GetProxy())
				proxyHolder.Object.DeleteFile(sessionGuid, fileID, documentID);
		}

		/// <summary>
		/// Unlike DeleteFile, this returns a long from the forwarded call.
		/// </summary>
		public virtual long DeleteVersion(Guid sessionGuid, long versionID, long documentID)
		{
			using (IPoolableObjectHolder<IDorvaDor> proxyHolder = GetProxy())
				return proxyHolder.Object.DeleteVersion(sessionGuid, versionID, documentID);
		}

		/// <summary>
		/// AddViewer and RemoveViewer each acquire their own holder. This class does not pair them
		/// or track which objects have viewers.
		/// </summary>
		public virtual void AddViewer(Guid sessionGuid, long objectID)
		{
			using (IPoolableObjectHolder<IDorvaDor> proxyHolder = GetProxy())
				proxyHolder.Object.AddViewer(sessionGuid, objectID);
		}

		public virtual void RemoveViewer(Guid sessionGuid, long objectID)
		{
			using (IPoolableObjectHolder<IDorvaDor> proxyHolder = GetProxy())
				proxyHolder.Object.RemoveViewer(sessionGuid, objectID);
		}

		/// <summary>
		/// Returns a long, while MoveDocumentToArchive returns nothing.
		/// </summary>
		public virtual long MoveNoticeToArchive(System.Guid sessionGuid, long objectID)
		{
			using (IPoolableObjectHolder<IDorvaDor> proxyHolder = GetProxy())
				return proxyHolder.Object.MoveNoticeToArchive(sessionGuid, objectID);
		}

		/// <summary>
		/// checkActiveInstruction is passed through as given; this class applies no check of its
		/// own.
		/// </summary>
		public virtual void MoveDocumentToArchive(System.Guid sessionGuid, long documentID, bool checkActiveInstruction)
		{
			using (IPoolableObjectHolder<IDorvaDor> proxyHolder = GetProxy())
				proxyHolder.Object.MoveDocumentToArchive(sessionGuid, documentID, checkActiveInstruction);
		}

		/// <summary>
		/// Takes only the document ID and returns nothing.
		/// </summary>
		public virtual void RestoreDocumentFromArchive(System.Guid sessionGuid, long documentID)
		{
			using (IPoolableObjectHolder<IDorvaDor> proxyHolder = GetProxy())
				proxyHolder.Object.RestoreDocumentFromArchive(sessionGuid, documentID);
		}

		/// <summary>
		/// The eight arguments are forwarded positionally. Swapping the parent and child key or
		/// name arguments still compiles, because the pairs share types.
		/// </summary>
		public virtual bool CheckActionRights(Guid sessionGuid, string mainAction, string subAction, CompoundKey parentGuid, string parentEntityName, CompoundKey objectGuid, string childEntityName, string childName)
		{
			using (IPoolableObjectHolder<IDorvaDor> proxyHolder = GetProxy())
				return proxyHolder.Object.CheckActionRights(sessionGuid, mainAction, subAction, parentGuid, parentEntityName, objectGuid, childEntityName, childName);
		}

		/// <summary>
		/// CreateMany2Many and DeleteMany2Many take the same arguments and each return the bool
		/// from their forwarded call.
		/// </summary>
		public virtual bool CreateMany2Many(System.Guid sessionGuid, string objectType, IDictionary<string, object> members)
		{
			using (IPoolableObjectHolder<IDorvaDor> proxyHolder = GetProxy())
				return proxyHolder.Object.CreateMany2Many(sessionGuid, objectType, members);
		}

		/// <summary>
		/// Same arguments as CreateMany2Many, forwarded to DeleteMany2Many.
		/// </summary>
		public virtual bool DeleteMany2Many(System.Guid sessionGuid, string objectType, IDictionary<string, object> members)
		{
			using (IPoolableObjectHolder<IDorvaDor> proxyHolder = GetProxy())
				return proxyHolder.Object.DeleteMany2Many(sessionGuid, objectType, members);
		}

		/// <summary>
		/// Checks a right for a given session.
		/// </summary>
		public virtual bool CheckMemberRight(Guid sessionGuid, long rightID)
		{
			using (IPoolableObjectHolder<IDorvaDor> proxyHolder = GetProxy())
				return proxyHolder.Object.CheckMemberRight(sessionGuid, rightID);
		}
		/// <summary>
		/// Takes no session argument, unlike CheckMemberRight.
		/// </summary>
		public virtual bool IsMainRightActive(long rightID)
		{
			using (IPoolableObjectHolder<IDorvaDor> proxyHolder = GetProxy())
				return proxyHolder.Object.IsMainRightActive(rightID);
		}

		/// <summary>
		/// Non-streamed form of GetFolderDocumentsListStreamed.
		/// </summary>
		public virtual string GetFolderDocumentsList(Guid sessionGuid, long folderID, int startPosition, int itemCount, GroupAttributes groupAttributes, string[] members, string constraint)
		{
			using (IPoolableObjectHolder<IDorvaDor> proxyHolder = GetProxy())
				return proxyHolder.Object.GetFolderDocumentsList(sessionGuid, folderID, startPosition, itemCount, groupAttributes, members, constraint);
		}
		/// <summary>
		/// folderID comes before documentID; both are long, so passing them in the wrong order
		/// still compiles.
		/// </summary>
		public virtual void CreateDocumentShortcut(System.Guid sessionGuid, long folderID, long documentID)
		{
			using (IPoolableObjectHolder<IDorvaDor> proxyHolder = GetProxy())
				proxyHolder.Object.CreateDocumentShortcut(sessionGuid, folderID, documentID);
		}
		/// <summary>
		/// Passes fileID, version and content in that order and returns the int from the forwarded
		/// call.
		/// </summary>
		public virtual int ReloadFileVersion(Guid sessionGuid, int fileID, int version, byte[] content)
		{
			using (IPoolableObjectHolder<IDorvaDor> proxyHolder = GetProxy())
				return proxyHolder.Object.ReloadFileVersion( sessionGuid, fileID,  version,  content);
		}
		/// <summary>
		/// Not virtual, unlike ReloadFileVersion, so subclasses cannot override this
		/// parameter-object form.
		/// </summary>
		public AddFileResponse ReloadFileVersionStreamed(ReloadFileParams prms)
		{
			using (IPoolableObjectHolder<IDorvaDor> proxyHolder = GetProxy())
				return proxyHolder.Object.ReloadFileVersionStreamed(prms);
		}
		/// <summary>
		/// Returns nothing; filterID is an int, as in the other filter members.
		/// </summary>
		public virtual void DeleteFilterParameters(Guid sessionGuid, int filterID)
		{
			using (IPoolableObjectHolder<IDorvaDor> proxyHolder = GetProxy())
				proxyHolder.Object.DeleteFilterParameters(sessionGuid, filterID);
		}
		/// <summary>
		/// documentID is a Guid here, while document IDs are long or int in the other document
		/// members.
		/// </summary>
		public virtual string ExportDocumentToXml(Guid sessionGuid, Guid documentID, XmlExportOptions options)
		{
			using (IPoolableObjectHolder<IDorvaDor> proxyHolder=GetProxy())
				return proxyHolder.Object.ExportDocumentToXml(sessionGuid, documentID, options);
		}
		/// <summary>
		/// This method does not enumerate objectIDs. A lazily built sequence is enumerated only by
		/// the forwarded call, if at all.
		/// </summary>
		public virtual string ExportVocabularyToXml(Guid sessionGuid, string objectType, IEnumerable<Guid> objectIDs, XmlExportOptions options)
		{
			using (IPoolableObjectHolder<IDorvaDor> proxyHolder = GetProxy())
				return proxyHolder.Object.ExportVocabularyToXml(sessionGuid, objectType, objectIDs, options);
		}
		/// <summary>
		/// Returns an int; journalId is a long.
		/// </summary>
		public virtual int RegisterDocumentFromXml(Guid sessionGuid, string xml, long journalId)
		{
			using (IPoolableObjectHolder<IDorvaDor> proxyHolder = GetProxy())
				return proxyHolder.Object.RegisterDocumentFromXml(sessionGuid, xml, journalId);
		}
		/// <summary>
		/// Returns an int from the forwarded call.
		/// </summary>
		public virtual int CheckFileSign(Guid sessionGuid, long fileID, long operID, long userID)
		{
			using (IPoolableObjectHolder<IDorvaDor> proxyHolder = GetProxy())
				return proxyHolder.Object.CheckFileSign(sessionGuid, fileID, operID, userID);
		}
		/// <summary>
		/// Both dictionaries and the files map are passed as the same references; none are read
		/// here.
		/// </summary>
		public virtual void SaveDocumentSign(Guid sessionGuid, string operTypeName, long objectID, byte[] operESign, Dictionary<long, byte[]> files, bool markOper, IDictionary<OperationAttribute, object> operationData, IDictionary<DocOperationAttribute, object> docOperationData)
		{
			using (IPoolableObjectHolder<IDorvaDor> proxyHolder = GetProxy())
				proxyHolder.Object.SaveDocumentSign(sessionGuid, operTypeName, objectID, operESign, files, markOper, operationData, docOperationData);
		}
		/// <summary>
		/// Passes the operation signature and the file signature as separate byte arrays.
		/// </summary>
		public virtual void SaveFileVersionSign(Guid sessionGuid, string operTypeName, byte[] operESign, long fileID, byte[] fileSign)
		{
			using (IPoolableObjectHolder<IDorvaDor> proxyHolder = GetProxy())
				proxyHolder.Object.SaveFileVersionSign(sessionGuid, operTypeName, operESign, fileID, fileSign);
		}
		/// <summary>
		/// Non-streamed form of GetDocumentsFullTextSearchStreamed.
		/// </summary>
		public virtual string GetDocumentsFullTextSearch(Guid sessionGuid, string text, int startPosition, int itemCount,
			GroupAttributes groupAttributes, string[] members, string constraint)
		{
			using (IPoolableObjectHolder<IDorvaDor> proxyHolder = GetProxy())
				return proxyHolder.Object.GetDocumentsFullTextSearch(sessionGuid, text, startPosition, itemCount, groupAttributes, members, constraint);
		}
		/// <summary>
		/// LockObject and UnlockObject each acquire their own holder, so a lock and its unlock can
		/// pass through different holders. This class keeps no record of which objects are locked.
		/// </summary>
		public virtual bool LockObject(Guid sessionGuid, long objectID)
		{
			using (IPoolableObjectHolder<IDorvaDor> proxyHolder = GetProxy())
				return proxyHolder.Object.LockObject(sessionGuid, objectID);
		}
		/// <summary>
		/// Returns the bool from the forwarded call.
		/// </summary>
		public virtual bool UnlockObject(Guid sessionGuid, long objectID)
		{
			using (IPoolableObjectHolder<IDorvaDor> proxyHolder = GetProxy())
				return proxyHolder.Object.UnlockObject(sessionGuid, objectID);
		}

		/// <summary>
		/// objectID is an int here, though most instruction IDs in this class are long.
		/// </summary>
		public virtual bool DeleteCascadeInstruction(Guid sessionGuid, int objectID)
		{
			using (IPoolableObjectHolder<IDorvaDor> proxyHolder = GetProxy())
				return proxyHolder.Object.DeleteCascadeInstruction(sessionGuid, objectID);
		}
		/// <summary>
		/// Not virtual; the instructions array is passed as the same reference.
		/// </summary>
		public string GetInstructionsTree(Guid sessionGuid, long[] instructions)
		{
			using (IPoolableObjectHolder<IDorvaDor> proxyHolder = GetProxy())
				return proxyHolder.Object.GetInstructionsTree(sessionGuid, instructions);
		}
		/// <summary>
		/// lastCheck and isLoadChangedData go to the forwarded call unchanged; this class keeps no
		/// last-check time between calls.
		/// </summary>
		public virtual string ReviewObjectChanged(Guid sessionGuid, int objectID, string objectKeyName,
			DateTime lastCheck, string entityName, GroupAttributes groupAttributes, string[] members, bool isLoadChangedData)
		{
			using (IPoolableObjectHolder<IDorvaDor> proxyHolder = GetProxy())
				return proxyHolder.Object.ReviewObjectChanged(sessionGuid, objectID, objectKeyName, lastCheck, entityName, groupAttributes, members, isLoadChangedData);
		}

		/// <summary>
		/// Eleven positional arguments, several of them long or int. Swapping two of the same type
		/// still compiles.
		/// </summary>
		public virtual long SaveDocumentOperation(Guid sessionGuid, long objectID, long docID, long operID, long subOperID, string operTypeName, long mailID, int stateID, string notes, string comments, int ordNum)
		{
			using (IPoolableObjectHolder<IDorvaDor> proxyHolder = GetProxy())
				return proxyHolder.Object.SaveDocumentOperation(sessionGuid, objectID, docID, operID, subOperID, operTypeName, mailID, stateID, notes, comments, ordNum);
		}
		/// <summary>
		/// Takes no operID, unlike SaveDocumentOperation, and adds error, text and memberID at the
		/// end.
		/// </summary>
		public virtual long NewDocumentOperation(Guid sessionGuid, long objectID, long docID, long subOperID, string operTypeName, long mailID, int stateID, string notes, string comments, int ordNum, int error, string text, long memberID)
		{
			using (IPoolableObjectHolder<IDorvaDor> proxyHolder = GetProxy())
				return proxyHolder.Object.NewDocumentOperation(sessionGuid, objectID, docID, subOperID, operTypeName, mailID, stateID, notes, comments, ordNum, error, text, memberID);
		}

		/// <summary>
		/// The ID-to-order map is passed as the same reference; this class does not check it for
		/// duplicate orders.
		/// </summary>
		public virtual void UpdateInstructionsOrder( Guid sessionGuid, IDictionary<Int64, Int32> instrWithOrders)
		{
			using (IPoolableObjectHolder<IDorvaDor> proxyHolder = GetProxy())
				proxyHolder.Object.UpdateInstructionsOrder(sessionGuid, instrWithOrders);
		}

		/// <summary>
		/// operID, objectID and error are nullable; null values reach the forwarded call as null.
		/// </summary>
		public virtual long SaveOperToLog(Guid sessionGuid, long? operID, int stateID, string operTypeName, long? objectID, int? error, string text)
		{
			using (IPoolableObjectHolder<IDorvaDor> proxyHolder = GetProxy())
				return proxyHolder.Object.SaveOperToLog(sessionGuid,operID,stateID, operTypeName, objectID,error, text);
		}
		/// <summary>
		/// Object and type IDs are decimal here, unlike the long IDs used elsewhere in this class.
		/// </summary>
		public virtual void CreateExtObjectID(Guid sessionGuid, decimal objectID, string extObjectID, decimal extObjectTypeID, string comments)
		{
			using (IPoolableObjectHolder<IDorvaDor> proxyHolder = GetProxy())
				proxyHolder.Object.CreateExtObjectID(sessionGuid, objectID, extObjectID, extObjectTypeID, comments);
		}

		/// <summary>
		/// Takes an external ID string and returns a decimal. GetObjectExtID takes a decimal and
		/// returns a string.
		/// </summary>
		public virtual decimal GetObjectID(System.Guid sessionGuid, string extObjectID, decimal extObjTypeID)
		{
			using (IPoolableObjectHolder<IDorvaDor> proxyHolder = GetProxy())
				return proxyHolder.Object.GetObjectID(sessionGuid, extObjectID, extObjTypeID);
		}

		/// <summary>
		/// Takes a decimal object ID and an external type ID and returns a string.
		/// </summary>
		public virtual string GetObjectExtID(System.Guid sessionGuid, decimal objectID, decimal extObjTypeID)
		{
			using (IPoolableObjectHolder<IDorvaDor> proxyHolder = GetProxy())
				return proxyHolder.Object.GetObjectExtID(sessionGuid, objectID, extObjTypeID);
		}

		/// <summary>
		/// Returns the decimal produced by the forwarded call; the members dictionary is passed
		/// through unread.
		/// </summary>
		public virtual decimal CreateOrUpdateExtObject(System.Guid sessionGuid, String objectType, String extObjectID, decimal extObjectTypeID, String comments, System.Collections.Generic.IDictionary<String, object> members)
		{
			using (IPoolableObjectHolder<IDorvaDor> proxyHolder = GetProxy())
				return proxyHolder.Object.CreateOrUpdateExtObject(sessionGuid,objectType, extObjectID, extObjectTypeID, comments, members);
		}
		/// <summary>
		/// Deletes by external ID and type rather than by internal ID.
		/// </summary>
		public virtual void DeleteExtObject(System.Guid sessionGuid, String objectType, String extObjectID, decimal extObjectTypeID)
		{
			using (IPoolableObjectHolder<IDorvaDor> proxyHolder = GetProxy())
				proxyHolder.Object.DeleteExtObject(sessionGuid, objectType, extObjectID, extObjectTypeID);
		}
		/// <summary>
		/// Returns the reports for one operTypeID as a string.
		/// </summary>
		public virtual String GetReports(System.Guid sessionGuid, int operTypeID)
		{
			using (IPoolableObjectHolder<IDorvaDor> proxyHolder = GetProxy())
				return proxyHolder.Object.GetReports(sessionGuid, operTypeID);
		}

		/// <summary>
		/// Returns the DataTable produced by the forwarded call. The table, field and key names are
		/// passed as strings without checks here.
		/// </summary>
		public virtual DataTable GetParameterValuesList(System.Guid sessionGuid, int reportID, int paramNum, string tableName, string infoField, string keyField, string parentField)
		{
			using (IPoolableObjectHolder<IDorvaDor> proxyHolder = GetProxy())
				return proxyHolder.Object.GetParameterValuesList(sessionGuid, reportID, paramNum, tableName, infoField, keyField, parentField);
		}


		/// <summary>
		/// Takes the same arguments as GetNewReportParameters, but only this one is virtual.
		/// </summary>
		public virtual ReportParameters GetReportParameters(Guid sessionGuid, int reportID, string languagePrefix)
		{
			using (IPoolableObjectHolder<IDorvaDor> proxyHolder = GetProxy())
				return proxyHolder.Object.GetReportParameters(sessionGuid, reportID, languagePrefix);
		}

		/// <summary>
		/// Not virtual; forwarded to a separate member from GetReportParameters.
		/// </summary>
		public ReportParameters GetNewReportParameters(Guid sessionGuid, int reportID, string languagePrefix)
		{
			using (IPoolableObjectHolder<IDorvaDor> proxyHolder = GetProxy())
				return proxyHolder.Object.GetNewReportParameters(sessionGuid, reportID, languagePrefix);
		}
		/// <summary>
		/// The using block ends as soon as the forwarded call returns its IAsyncResult, so the
		/// holder is disposed before the operation completes or the callback runs. The callback and
		/// state objects are passed through untouched.
		/// </summary>
		public IAsyncResult BeginPrepareReport(BeginPreparingReportRequest request, AsyncCallback callback, object state)
		{
			using (IPoolableObjectHolder<IDorvaDor> proxyHolder = GetProxy())
				return proxyHolder.Object.BeginPrepareReport(request, callback, state);
		}

		/// <summary>
		/// Acquires its own holder, which may differ from the one used in BeginPrepareReport. The
		/// IAsyncResult is the only value passed between the two calls.
		/// </summary>
		public ReportResponse EndPrepareReport(IAsyncResult result)
		{
			using (IPoolableObjectHolder<IDorvaDor> proxyHolder = GetProxy())
				return proxyHolder.Object.EndPrepareReport(result);
		}

		/// <summary>
		/// Identifies the report by its Guid and the session; returns nothing.
		/// </summary>
		public void CancelPrepareReport(Guid sessionGuid, Guid reportId)
		{
			using (IPoolableObjectHolder<IDorvaDor> proxyHolder = GetProxy())
				proxyHolder.Object.CancelPrepareReport(sessionGuid, reportId);
		}
		/// <summary>
		/// Returns the list from the forwarded call as is.
		/// </summary>
		public List<Guid> GetCompletedReports(Guid sessionGuid)
		{
			using (IPoolableObjectHolder<IDorvaDor> proxyHolder = GetProxy())
				return proxyHolder.Object.GetCompletedReports(sessionGuid);
		}

		/// <summary>
		/// Returns the list of ReportInfo values from the forwarded call.
		/// </summary>
		public List<ReportInfo> GetReportsState(Guid sessionGuid)
		{
			using (IPoolableObjectHolder<IDorvaDor> proxyHolder = GetProxy())
				return proxyHolder.Object.GetReportsState(sessionGuid);
		}

		/// <summary>
		/// Takes and returns objects rather than a session Guid and report ID.
		/// </summary>
		public ReportResponse CheckReportCompletion(CheckReportCompletionRequest request)
		{
			using (IPoolableObjectHolder<IDorvaDor> proxyHolder = GetProxy())
				return proxyHolder.Object.CheckReportCompletion(request);
		}

		/// <summary>
		/// Returns the string result of the check.
		/// </summary>
		public virtual String CheckReportParameters(Guid sessionGuid, int reportID, ReportParameters parameters)
		{
			using (IPoolableObjectHolder<IDorvaDor> proxyHolder = GetProxy())
				return proxyHolder.Object.CheckReportParameters(sessionGuid, reportID, parameters);
		}

		/// <summary>
		/// Returns the CreateReportResult produced by the forwarded call.
		/// </summary>
		public virtual CreateReportResult CreateReport(Guid sessionGuid, int reportID, ReportParameters parameters)
		{
			using (IPoolableObjectHolder<IDorvaDor> proxyHolder = GetProxy())
				return proxyHolder.Object.CreateReport(sessionGuid, reportID, parameters);
		}

		/// <summary>
		/// Takes only the session argument and returns a string.
		/// </summary>
		public virtual string GetReportLanguages(Guid sessionGuid)
		{
			using (IPoolableObjectHolder<IDorvaDor> proxyHolder = GetProxy())
				return proxyHolder.Object.GetReportLanguages(sessionGuid);
		}


		/// <summary>
		/// regNumber, seqNumber and renumber are passed through as given.
		/// </summary>
		public virtual void MoveDocument(Guid sessionGuid, long documentID, long journalID, string regNumber, int seqNumber, bool renumber)
		{
			using (IPoolableObjectHolder<IDorvaDor> proxyHolder = GetProxy())
				proxyHolder.Object.MoveDocument(sessionGuid, documentID, journalID, regNumber, seqNumber, renumber);
		}

		/// <summary>
		/// Not virtual. sourceFolderID and destinationFolderID are both long, so swapping them
		/// still compiles.
		/// </summary>
		public void MoveInstructionToFolder(Guid sessionGuid, long instructionID, long sourceFolderID ,long destinationFolderID)
		{
			using (var proxyHolder = GetProxy())
				proxyHolder.Object.MoveInstructionToFolder(sessionGuid, instructionID, sourceFolderID, destinationFolderID);
		}

		/// <summary>
		/// Passes the substring and field type unchanged.
		/// </summary>
		public virtual string FindNamesBySubstring(Guid sessionGuid, string nameSubstring, string fieldType)
		{
			using (IPoolableObjectHolder<IDorvaDor> proxyHolder = GetProxy())
				return proxyHolder.Object.FindNamesBySubstring(sessionGuid, nameSubstring, fieldType);
		}

		/// <summary>
		/// requestXml comes first and sessionGuid second, the reverse of most members in this
		/// class.
		/// </summary>
		public virtual ProcessRequestResult ProcessRequest(string requestXml, Guid sessionGuid, Guid requestGuid)
		{
			using (IPoolableObjectHolder<IDorvaDor> proxyHolder = GetProxy())
				return proxyHolder.Object.ProcessRequest(requestXml, sessionGuid, requestGuid);
		}

		/// <summary>
		/// documentID is int here but long in UndeleteDocument.
		/// </summary>
		public virtual bool DeleteDocument(Guid sessionGuid, int documentID)
		{
			using (IPoolableObjectHolder<IDorvaDor> proxyHolder = GetProxy())
				return proxyHolder.Object.DeleteDocument(sessionGuid, documentID);
		}

		/// <summary>
		/// Takes documentID as long and returns the bool from the forwarded call.
		/// </summary>
		public virtual bool UndeleteDocument(Guid sessionGuid, long documentID)
		{
			using (IPoolableObjectHolder<IDorvaDor> proxyHolder = GetProxy())
				return proxyHolder.Object.UndeleteDocument(sessionGuid, documentID);
		}

		/// <summary>
		/// The versionIDs array and the ignoreLockErrors flag pass through; the long array that
		/// comes back is returned as is.
		/// </summary>
		public virtual long[] LockFilesForVersions(Guid sessionID, long[] versionIDs, bool ignoreLockErrors)
		{
			using (IPoolableObjectHolder<IDorvaDor> proxyHolder = GetProxy())
				return proxyHolder.Object.LockFilesForVersions(sessionID, versionIDs, ignoreLockErrors);
		}


		/// <summary>
		/// Each call goes through GetProxy; the DateTimeOffset returned is not cached.
		/// </summary>
		public virtual DateTimeOffset GetServerTime()
		{
			using (IPoolableObjectHolder<IDorvaDor> proxyHolder = GetProxy())
				return proxyHolder.Object.GetServerTime();
		}

		/// <summary>
		/// Not virtual and takes no session argument.
		/// </summary>
		public IList<ListInfo> GetSharedRepositoryLists()
		{
			using (IPoolableObjectHolder<IDorvaDor> proxyHolder = GetProxy())
				return proxyHolder.Object.GetSharedRepositoryLists();
		}

		/// <summary>
		/// lastChangeTime is nullable and reaches the forwarded call as given.
		/// </summary>
		public virtual void SetFileVersionContent(Guid sessionID, long versionID, DateTime? lastChangeTime, byte[] content,
			long statusID)
		{
			using (IPoolableObjectHolder<IDorvaDor> proxyHolder = GetProxy())
				proxyHolder.Object.SetFileVersionContent(sessionID, versionID, lastChangeTime, content, statusID);
		}

		/// <summary>
		/// Returns the byte array produced by the forwarded call.
		/// </summary>
		public virtual byte[] CertifySignature(Guid sessionID, byte[] clientSignature)
		{
			using (IPoolableObjectHolder<IDorvaDor> proxyHolder = GetProxy())
				return proxyHolder.Object.CertifySignature(sessionID, clientSignature);
		}

		/// <summary>
		/// Like UpdateObject, but identifies the target by objectType rather than by an object ID.
		/// </summary>
		public virtual void UpdateObjectWithType(Guid sessionGuid, string operationTypeName, string objectType, VersionOption version, IDictionary<string, object> members)
		{
			using (IPoolableObjectHolder<IDorvaDor> proxyHolder = GetProxy())
				proxyHolder.Object.UpdateObjectWithType(sessionGuid, operationTypeName, objectType, version, members);
		}

		/// <summary>
		/// Non-streamed form of GetNamedListStreamed, returning a string.
		/// </summary>
		public virtual String GetNamedList(Guid sessionID, CompoundKey containerID, string containerType, string listName,
			int skip, int count, GroupAttributes listMode, string[] additionalMembers, string listConstraint, GetListOptions options)
		{
			using (IPoolableObjectHolder<IDorvaDor> proxyHolder = GetProxy())
				return proxyHolder.Object.GetNamedList(sessionID, containerID, containerType, listName, skip, count, listMode, additionalMembers, listConstraint, options);
		}

		/// <summary>
		/// Entity name, method name and argument dictionary are passed through; this class does not
		/// check the method name.
		/// </summary>
		public virtual CallMethodResult CallMethod(Guid sessionID, string entityName, string methodName, IDictionary<string, object> arguments)
		{
			using (IPoolableObjectHolder<IDorvaDor> proxyHolder = GetProxy())
				return proxyHolder.Object.CallMethod(sessionID, entityName, methodName, arguments);
		}

		/// <summary>
		/// Takes one object ID and returns nothing.
		/// </summary>
		public virtual void MergeVocabularyVersions(Guid sessionID, long objectID)
		{
			using (IPoolableObjectHolder<IDorvaDor> proxyHolder = GetProxy())
				proxyHolder.Object.MergeVocabularyVersions(sessionID, objectID);
		}

		/// <summary>
		/// The doubleIDs array and destinationID are passed through as given.
		/// </summary>
		public virtual void WriteOffPartner(Guid sessionID, long[] doubleIDs, long destinationID)
		{
			using (IPoolableObjectHolder<IDorvaDor> proxyHolder = GetProxy())
				proxyHolder.Object.WriteOffPartner(sessionID, doubleIDs, destinationID);
		}

		/// <summary>
		/// The includeOnlyOnwers list is passed as the same reference, spelled as declared.
		/// </summary>
		public virtual void CopyNotes(Guid sessionGuid, long sourceID, long destinationID, IList<long> includeOnlyOnwers)
		{
			using (IPoolableObjectHolder<IDorvaDor> proxyHolder = GetProxy())
				proxyHolder.Object.CopyNotes(sessionGuid, sourceID, destinationID, includeOnlyOnwers);
		}

		/// <summary>
		/// Returns nothing; folderID is long.
		/// </summary>
		public virtual void AutoFillDocumentFolder(Guid sessionID, long folderID)
		{
			using (IPoolableObjectHolder<IDorvaDor> proxyHolder = GetProxy())
				proxyHolder.Object.AutoFillDocumentFolder(sessionID,folderID);
		}

		/// <summary>
		/// Not virtual; declared with var, unlike most members, but it follows the same GetProxy
		/// and dispose pattern.
		/// </summary>
		public void RefreshNewInstructionLinks(System.Guid sessionGuid)
		{
			using (var proxyHolder = GetProxy())
				proxyHolder.Object.RefreshNewInstructionLinks(sessionGuid);
		}
		#endregion
	}
	#endregion
}
