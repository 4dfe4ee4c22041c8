/*
 * Handles writes to objects and the checks around them. Most operations wrap their arguments in a
 * business request for the session's user and pass it to Execute, which returns a typed value or
 * nothing. AddViewer, RemoveViewer, CheckMemberRight and CheckActionRights fetch the session with
 * GetSession instead and call the data manager or the right checker directly. IsMainRightActive
 * uses no session at all. CheckActionRights alone has logic of its own: it builds an action, with
 * an optional parent action, from repository entities before asking whether the user may perform
 * it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalbeVia.Common.Interfaces.CommonTypes;
using TalbeVia.Common.Interfaces.CommonTypes.Batches;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.Server.Processing;
using TalbeVia.Server.Processing.BusinessRequest;

namespace TalbeVia.Server
{
	/// <summary>
	/// Objects: creating, changing, deleting, locking, viewing, business methods and batches.
	/// </summary>
	public partial class DorvaDor
	{
		public virtual long CreateObject(Guid sessionGuid, string operationTypeName, string objectType, long parentID, IDictionary<string, object> members)
		{
			// The request's constructor takes objectType first, before the server and the user.
			// The long that Execute returns is passed straight back to the caller.
			return Execute<long>(sessionGuid, user => new CreateObjectRequest(objectType, this, user, members, operationTypeName));
		}

		public virtual void UpdateObject(Guid sessionGuid, string operationTypeName, long objectID, VersionOption version, IDictionary<string, object> members)
		{
			// Uses the UpdateVersionedObjectRequest overload that addresses the object by
			// objectID. UpdateObjectWithType below uses the overload that takes objectType.
			Execute(sessionGuid, user => new UpdateVersionedObjectRequest(this, user, operationTypeName, objectID, members, version));
		}

		public virtual void UpdateObjectWithType(Guid sessionGuid, string operationTypeName, string objectType, VersionOption version, IDictionary<string, object> members)
		{
			Execute(sessionGuid, user => new UpdateVersionedObjectRequest(this, user, operationTypeName, objectType, members, version));
		}

		public virtual bool CreateMany2Many(Guid sessionGuid, string objectType, IDictionary<string, object> members)
		{
			return Execute<bool>(sessionGuid, user => new CreateMany2ManyRequest(objectType, this, user, members));
		}

		public virtual bool DeleteMany2Many(Guid sessionGuid, string objectType, IDictionary<string, object> members)
		{
			return Execute<bool>(sessionGuid, user => new DeleteMany2ManyRequest(objectType, this, user, members));
		}

		public virtual void DeleteObject(Guid sessionGuid, string operationTypeName, string objectType, CompoundKey objectID)
		{
			// The full CompoundKey reaches the request. DeleteObjectLogical below narrows it to a
			// long first.
			Execute(sessionGuid, user => new DeleteMultikeyObjectRequest(objectType, objectID, this, user, operationTypeName));
		}

		public virtual void DeleteObjectLogical(Guid sessionGuid, string operationTypeName, string objectType, CompoundKey objectID)
		{
			// The explicit CompoundKey-to-long conversion decides the single ID that the logical
			// delete receives.
			Execute(sessionGuid, user => new DeleteObjectLogicalRequest(this, user, operationTypeName, objectType, (long)objectID));
		}

		public virtual CallMethodResult CallMethod(Guid sessionID, string entityName, string methodName, IDictionary<string, object> arguments)
		{
			return Execute<CallMethodResult>(sessionID, user => new CallRequest(entityName, methodName, arguments, this, user));
		}

		public virtual BatchResult ExecuteBatch(BatchRequest request)
		{
			// The session comes from the batch request itself, so a null request throws
			// NullReferenceException before Execute runs.
			return Execute<BatchResult>(request.SessionGuid, user => new ExecuteBatchRequest(this, user, request));
		}

		public virtual bool LockObject(Guid sessionGuid, long objectID)
		{
			return Execute<bool>(sessionGuid, user => new LockObjectRequest(this, user, objectID));
		}

		public virtual bool UnlockObject(Guid sessionGuid, long objectID)
		{
			return Execute<bool>(sessionGuid, user => new UnlockObjectRequest(this, user, objectID));
		}

		public virtual void AddViewer(Guid sessionGuid, long objectID)
		{
			// The access time is updated before the data manager is called. It is therefore
			// refreshed even if adding the viewer then fails.
			var session = GetSession(sessionGuid);
			session.UpdateAccessTime();
			// The viewer is recorded against the session's DatabaseID, with null as the third
			// argument.
			_dataManager.AddViewer(objectID, session.DatabaseID, null);
		}

		public virtual void RemoveViewer(Guid sessionGuid, long objectID)
		{
			var session = GetSession(sessionGuid);
			session.UpdateAccessTime();
			_dataManager.RemoveViewer(objectID, session.DatabaseID, null);
		}

		public virtual void CopyNotes(Guid sessionID, long sourceID, long destinationID, IList<long> includeOnlyOnwers)
		{
			Execute(sessionID, user => new CopyNotesRequest(this, user, sourceID, destinationID, includeOnlyOnwers));
		}

		public virtual void MergeVocabularyVersions(Guid sessionID, long objectID)
		{
			Execute(sessionID, user => new MergeVocabularyVersionsRequest(this, user, objectID));
		}

		public virtual void WriteOffPartner(Guid sessionID, long[] doubleIDs, long destinationID)
		{
			Execute(sessionID, user => new WriteOffVocabularyRequest(this, user, doubleIDs, destinationID));
		}

		public virtual bool IsMainRightActive(long rightID)
		{
			// No session is involved, so the answer depends only on rightID and the data manager.
			return DataLayer.Authentication.HasMainRight(_dataManager, rightID);
		}

		public virtual bool CheckMemberRight(Guid sessionGuid, long rightID)
		{
			// Both the user's ID and their Roles reach HasRight. Unlike AddViewer, this method
			// does not refresh the session's access time.
			var user = GetSession(sessionGuid).UserData;
			return DataLayer.Authentication.HasRight(_dataManager, user.ID, user.Roles, rightID);
		}

		public virtual bool CheckActionRights(Guid sessionGuid, string mainAction, string subAction, CompoundKey parentGuid, string parentEntityName, CompoundKey objectGuid, string childEntityName, string childName)
		{
			var user = GetSession(sessionGuid).UserData;
			var repository = _dataManager.RepositoryManager.CurrentRepository;
			var entity = repository.GetEntity(childEntityName);
			ActionInfo action;
			// Without a parent entity name, the action covers only the child entity and
			// objectGuid. In that case parentGuid, subAction and childName are not used.
			if (string.IsNullOrEmpty(parentEntityName))
			{
				action = new ActionInfo(mainAction, entity, objectGuid);
			}
			else
			{
				var parentEntity = repository.GetEntity(parentEntityName);
				var parentAction = new ActionInfo(mainAction, parentEntity, parentGuid);
				// The parent entity's member named childName is cast with as, so a member that is
				// not an IChild reaches ActionInfo as null.
				action = new ActionInfo(mainAction, entity, objectGuid, parentAction, parentEntity.GetMember(childName) as TalbeVia.Repository.IChild, subAction);
			}
			// The right checker gets the built action and the session's user, with null as its
			// third argument.
			return _processorManager.RightChecker.HasRights(action, user, null);
		}
	}
}
