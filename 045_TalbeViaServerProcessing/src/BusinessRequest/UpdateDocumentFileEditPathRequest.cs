/*
 * Updates attributes of a document file, such as its edit path, while holding the file's lock.
 * TranslateRequest builds the request only when the incoming members include EditPath. Execute
 * resolves the DOCUMENTFILE entity and takes the object ID from the members if none was given. It
 * locks the object unless the user already holds the lock, writes every member to the entity's
 * root table plus matching parent rows, releases only a lock it took itself, and commits. All
 * writes and lock changes share one transaction.
 */
using System.Collections.Generic;
using System.Reflection;
using TalbeVia.Common.Interfaces.Exceptions;
using TalbeVia.CommonTypes.Exceptions;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Repository;
using TalbeVia.Server.DataLayer;
using TalbeVia.Server.DataLayer.Interfaces.Locks;
using TalbeVia.Server.Repository.Interfaces;
using log4net;

namespace TalbeVia.Server.Processing.BusinessRequest
{
    public class UpdateDocumentFileEditPathRequest : WriteRequest
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private long _objectId;
        /// <summary>
        /// Attribute names mapped to client values; every entry is written, not only EditPath.
        /// </summary>
        private readonly IDictionary<string,object> _members;

        public UpdateDocumentFileEditPathRequest(IObjectContainer container, IUserData user,
            string operTypeName, long objectId, IDictionary<string,object> members)
            : base(container, user, operTypeName, objectId)
        {
            _objectId = objectId;
            _members = members;
        }

        /// <summary>
        /// Returns null when EditPath is absent; all other members pass through unchanged.
        /// </summary>
        public static Request TranslateRequest(IObjectContainer container, IUserData user,
            string operTypeName, long objectId, IDictionary<string,object> members)
        {

            //Пришли какие угодно атрибуты. Важно, чтобы был указан EditPath
            if (!members.ContainsKey("EditPath"))
                return null;

            return new UpdateDocumentFileEditPathRequest(container, user, operTypeName, objectId, members);
        }
        
        public override void Execute()
        {
            var fileEntity = GetDocFileEntity();
            if (fileEntity == null)
                throw new ProcessingException(log, "Объект с ID = {0} не является сущностью {1}", _objectId,
                    "DOCUMENTFILE");

            using (var transaction = Container.DataManager.CreateTransaction())
            {
                // An ID of 0 means the key is read from the members under the entity's single key
                // attribute name; without that entry the request fails.
                if (_objectId == 0)
                {
                    object val;
                    if (_members.TryGetValue(fileEntity.SingleModelKey.Name, out val))
                        _objectId = val.ConvertToLong();
                    else
                        throw new ProcessingException(log, "Не найден ключ '{0}' сущности '{1}'",
                            fileEntity.SingleModelKey, fileEntity);
                }

                // Takes an exclusive lock on the object ID through the lock service for the whole
                // check, lock, update and unlock sequence.
                using (Container.DataManager.LockService.LockIfFirst(_objectId, LockType.Exclusive))
                {
                    // If the user already owns the lock, it is neither taken nor released here, so
                    // an earlier lock by the same user stays in place after the update.
                    var alreadyLocked = Container.DataManager.IsMyLock((decimal)_objectId, (decimal)User.ID, fileEntity, transaction);
                    if (!alreadyLocked)
                    {
                        var lockResult = Container.DataManager.Lock((decimal)_objectId, (decimal)User.ID, transaction);
                        if (!lockResult)
                            throw new LockException(log, "Пользователь с ID = {0} не смог заблокировать объект с ID = {1}", User.ID, _objectId);
                    }
                        
                    using (var requestContext = new RequestContext())
                    {
                        var join = fileEntity.RootJoin;
                        //Правим запрос
                        var query = new WriteQuery(fileEntity, join.Table, null, requestContext);
                        // Exposes the object ID to the write query as the ObjectID variable.
                        requestContext.Variables.Add("ObjectID", _objectId);

                        foreach (var member in _members)
                        {
                            //Ищем локальный атрибут
                            var attrib = join.Owner.GetOnlyThisEntityAttribute(member.Key).Cast<IServerAttribute>(true);

                            //конвертируем значения пришедшие с клиента в корректные варианты для сервера (например датаТайм. конвертируем из строки)
                            var convValue = GetAttributeValue(attrib, member.Value.ToString());

                            //добавляем в запрос
                            query.AddAttribute(attrib, convValue);
                        }

                        // Adds write queries for the parent entities so that their rows keyed by
                        // the same ID are updated in the same call.
                        AddParentQuery(query, fileEntity);

                        query.CheckForUpdateQueryForID();
                        query.SetHints(Hints);

                        //Обновляем данные
                        SimpleDataLoader.UpdateData(Container.DataManager, query, transaction, User);
                    }

                    // Releases only a lock taken above; a failed unlock throws before the commit.
                    if (!alreadyLocked)
                    {
                        var unlockResult = Container.DataManager.Unlock((decimal)_objectId, (decimal)User.ID, transaction);
                        if(!unlockResult)
                            throw new LockException(log, "Пользователь с ID = {0} не смог снять блокировку с объекта с ID = {1}", User.ID, _objectId);
                    }

                    // Commits inside the lock service scope, so that lock is released only after
                    // the data is committed.
                    Container.DataManager.CommitTransaction(transaction);
                }
            }            
        }
        
        /// <summary>
        /// Walks the entity's parents recursively and adds one write query for each parent not
        /// already in the query, setting the parent's attribute named after this entity's key to
        /// the object ID. For DOCUMENTFILE with parent A, whose parent is B, the main query gets
        /// A's query and A's query gets B's. An entity already in the query is skipped, so it is
        /// not added twice.
        /// </summary>
        private void AddParentQuery(WriteQuery query, IServerEntity entity)
        {
            if (entity.Parents == null)
                return;

            foreach (IServerEntity parent in entity.Parents)
            {
                if (query.IsEntityInQuery(parent))
                    continue;

                var join = parent.RootJoin;
                var parentQuery = new WriteQuery(parent, join.Table, null);
                query.AddParentQuery(parentQuery);
                parentQuery.OriginalEntity = entity;

                var attribute = join.Owner.GetOnlyThisEntityAttribute(entity.SingleModelKey.Name).Cast<IServerAttribute>(true); 
                parentQuery.AddAttribute(attribute, _objectId);

                AddParentQuery(parentQuery, parent);
            }
        }
        /// <summary>
        /// Uses the repository's DOCUMENTFILE entity when it exists. Only if that lookup returns
        /// null does it check the object's own type; if that type has a different name it returns
        /// null, which makes Execute throw.
        /// </summary>
        private IServerEntity GetDocFileEntity()
        { 
            const string entityKey = "DOCUMENTFILE";
            var entity = Container.DataManager.RepositoryManager.GetEntity(entityKey);
            if (entity != null)
                return entity;

            entity = GetObjectType(_objectId);
            if (entity.Name != entityKey)
                return null;

            return entity;
        }
    }
}
