/*
 * Merges the versions of a vocabulary object by calling the VOCABULARY entity's MergeVersions
 * method with the object's ID. Before that it checks the user's MERGEVERSIONS action right, but
 * only when the object's entity requires rights checks. The operation type name used for logging
 * is resolved lazily from the same action.
 */
using System.Collections.Generic;
using System.Reflection;
using TalbeVia.Common.Interfaces.Exceptions;
using TalbeVia.CommonTypes;
using TalbeVia.Repository;
using TalbeVia.Server.DataLayer;
using TalbeVia.Server.DataLayer.Interfaces;
using log4net;

namespace TalbeVia.Server.Processing.BusinessRequest
{
    public class MergeVocabularyVersionsRequest : WriteRequest
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private long _objectID;

        public MergeVocabularyVersionsRequest(IObjectContainer container, IUserData user, long objectID)
            : base(container, user)
        {
            _objectID = objectID;
            ObjectID = objectID;
        }

        /// <summary>
        /// Resolved on first read by looking up the MERGEVERSIONS action for the object's entity.
        /// Its operation type name is kept only when that action is marked to be saved to the log;
        /// otherwise the base value stays empty and the lookup repeats on every read.
        /// </summary>
        public override string OperTypeName
        {
            get
            {
                if (string.IsNullOrEmpty(base.OperTypeName))
                {
                    var operTypeItem = this.Container.DataManager.ActionRightsProvider.GetActionOperTypeItem(Request.GetObjectEntity(Container.DataManager, _objectID), "MERGEVERSIONS");
                    if (operTypeItem != null && operTypeItem.SaveToLog)
                    {
                        base.OperTypeName = operTypeItem.OperTypeName;
                    }
                }
                return base.OperTypeName;
            }
        }
        public override void Execute()
        {
            var objectEntity = Request.GetObjectEntity(Container.DataManager, _objectID);
            // Entities that need no check go straight to the merge; otherwise a missing right
            // throws AccessDeniedException before the method is called.
            if (this.Container.DataManager.ActionRightsProvider.IsNeedToCheck(objectEntity))
            {
                if (!this.Container.DataManager.ActionRightsProvider.HasActionRights(objectEntity, "MERGEVERSIONS", this.User))
                {
                    log.DebugFormat("Недостаточно прав на объединение версий объекта {0}", objectEntity.Name);
                    throw new AccessDeniedException("Недостаточно прав на объединение версий объекта", log);
                }
            }
            const string EntityKey = "VOCABULARY";

            IEntity vocabulary = Container.DataManager.RepositoryManager.CurrentRepository.GetEntity(EntityKey);
            // The method's ID parameter carries the vocabulary object's ID.
            CallQuery query = new CallQuery(vocabulary.GetMethod("MergeVersions"), new Dictionary<string, object>() { {"ID", _objectID } });
            SimpleDataLoader.CallMethod(Container.DataManager, query, User);
        }
    }
}
