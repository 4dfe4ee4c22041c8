/*
 * Routes each data request through a chosen receiver before handing it to the base filter. The
 * receiver depends on the request action and the entity the query targets. Instruction and
 * instruction folder writes, and reads of instructions, versions or document children, get their
 * receiver wrapped by dedicated filters. Partner writes instead trigger a delete in the system
 * member list. Both ProcessRequest overloads share Wrap.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalbeVia.Repository;
using TalbeVia.Server.DataLayer.Interfaces;
using TalbeVia.Server.Repository;
using TalbeVia.Server.Repository.Interfaces;

namespace TalbeVia.Server.DataLayer
{
	internal sealed class PostprocessingDataRequestFilter : EmptyDataRequestFilter
	{
		private IDataManagerEx _dataManager;

		public PostprocessingDataRequestFilter(IDataManagerEx dataManager)
		{
			_dataManager = dataManager;
		}

		public sealed override void ProcessRequest(DataRequest request, IServerDataReceiver receiver, long requestID)
		{
			var filter = Wrap(request, receiver);
			// Wrap returns null for partner updates, so the original receiver is passed on
			// unchanged.
			base.ProcessRequest(request, filter ?? receiver, requestID);
		}

		public sealed override void ProcessRequest(ITransactionEntry transaction, DataRequest request, IServerDataReceiver receiver, long requestID)
		{
			var filter = Wrap(request, receiver);
			base.ProcessRequest(transaction, request, filter ?? receiver, requestID);
		}

		private IServerDataReceiver Wrap(DataRequest request, IServerDataReceiver receiver)
		{
			switch (request.Action)
			{
				case "UPDATE":
					return WrapUpdateRequest(request, receiver);

				case "READ":
					return WrapReadRequest(request, receiver);

				default:
					return receiver;
			}
		}

		/// <summary>
		/// Entity checks run in order and the first match wins, so an entity deriving from
		/// INSTRUCTION never reaches the folder or partner checks.
		/// </summary>
		private IServerDataReceiver WrapUpdateRequest(DataRequest request, IServerDataReceiver receiver)
		{
			if (!(request.Query is IWriteQuery))
			{
				return receiver;
			}

			if (request.Query.Entity.IsSuccessorOf(_dataManager.RepositoryManager.CurrentRepository.GetEntity("INSTRUCTION")))
			{
				return UpdateInstructionRequestFilter.Wrap(request, receiver, NextFilter, _dataManager.RepositoryManager.CurrentRepository, _dataManager);
			}

			if (request.Query.Entity.IsSuccessorOf(_dataManager.RepositoryManager.CurrentRepository.GetEntity("ABSTRACTINSTRUCTIONFOLDER")))
			{
				return UpdateInstructionFolderRequestFilter.Wrap(request, receiver, NextFilter, _dataManager.RepositoryManager.CurrentRepository, _dataManager);
			}

			if (request.Query.Entity.IsSuccessorOf(_dataManager.RepositoryManager.CurrentRepository.GetEntity("PARTNER")))
			{
                // The delete runs immediately as a side effect, before the update itself reaches
                // the base filter.
                RemoveClosedPartnersFromSendingGroup(request, _dataManager.RepositoryManager.CurrentRepository, _dataManager);
				return null;
			}

			return receiver;
		}

		private IServerDataReceiver WrapReadRequest(DataRequest request, IServerDataReceiver receiver)
		{
			IReadQuery query = request.Query as IReadQuery;

			if (query == null)
			{
				return receiver;
			}

			IServerDataReceiver result = receiver;
			string queryEntityName = query.Entity.Name;

			// The document wrapper is built first; for INSTRUCTION or VERSION queries it then
			// becomes the inner receiver of a second wrapper, so both filters chain.
			if (query.Child != null)
			{
				if (query.Child.Owner.IsSuccessorOf(_dataManager.RepositoryManager.CurrentRepository.GetEntity("DOCUMENT")))
				{
					result = ReadDocumentRequestFilter.Wrap(request, receiver, NextFilter, _dataManager.RepositoryManager.CurrentRepository, _dataManager);
				}
			}

			switch (queryEntityName)
			{
				case "INSTRUCTION":
					return ReadInstructionRequestFilter.Wrap(request, result, NextFilter, _dataManager.RepositoryManager.CurrentRepository);

                case "VERSION":
                    return ReadFileRequestFilter.Wrap(request, result, NextFilter, _dataManager.RepositoryManager.CurrentRepository, _dataManager);
			}

			return result;
		}

        #region private void RemoveClosedPartnersFromSendingGroup(DataRequest request, IServerRepository repository, IDataManagerEx dataManager)

        /// <summary>
        /// Looks only at attributes from the parent sequence queries, not the query's own. Nothing
        /// happens unless a StateID attribute exists and converts to 5, or if no ID attribute is
        /// found. Convert.ToInt32 throws if the StateID value is not numeric.
        /// </summary>
        private void RemoveClosedPartnersFromSendingGroup(DataRequest request, IServerRepository repository, IDataManagerEx dataManager)
        {
            // Materialized once so the recursive walk is not repeated for each lookup.
            var attributes = GetAllAttributesRecursive(((IWriteQuery)request.Query).ParentSeqQueries).ToList();
            // FirstOrDefault picks the earliest match in walk order, so a nearer parent's StateID
            // wins over an ancestor's.
            var stateIDAttribute = attributes.FirstOrDefault(a => a.Attribute.Name == "StateID");
            object state = null;
            if (stateIDAttribute != null)
            {
                state = stateIDAttribute.Value;
            }
            if (state != null && Convert.ToInt32(state) == 5)
            {
                string systemMemberListEntityName = "SYSTEMMEMBERLIST";
                var systemMemberListEntity = repository.GetEntity(systemMemberListEntityName);
                var systemMemberListMemberAttribute = systemMemberListEntity.GetAttribute("MEMBER");
                var partnerIDAttribute = attributes.FirstOrDefault(a => a.Attribute.Name == "ID");
                if (partnerIDAttribute == null)
                {
                    return;
                }

                // Builds a delete on SYSTEMMEMBERLIST with an empty constraint and MEMBER set to
                // the partner ID, then runs it directly through SimpleDataLoader.
                var partnerListDeleteQuery = new DeleteQuery(systemMemberListEntity, Constraint.EmptyConstraint);
                partnerListDeleteQuery.AddAttribute(systemMemberListMemberAttribute, partnerIDAttribute.Value);
                SimpleDataLoader.DeleteData(dataManager, partnerListDeleteQuery, null);
            }
        }

        /// <summary>
        /// Walks depth-first: each query's own attributes, then those of its parents recursively.
        /// Output is lazy, so nothing runs until it is enumerated.
        /// </summary>
        private IEnumerable<IAttributeEntry<IServerAttribute>> GetAllAttributesRecursive(IList<IModifyingQuery2> parentSeqQueries)
        {
            foreach (var parentSeqQuery in parentSeqQueries)
            {
                foreach (var attribute in parentSeqQuery.Attributes)
                {
                    yield return attribute;
                }
                foreach (var attribute in GetAllAttributesRecursive(parentSeqQuery.ParentSeqQueries))
                {
                    yield return attribute;
                }
            }
        } 

        #endregion
	}
}
