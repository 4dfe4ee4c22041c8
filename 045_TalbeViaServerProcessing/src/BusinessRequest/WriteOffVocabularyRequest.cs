/*
 * Merges duplicate correspondent records into one destination record. Execute first checks the
 * WRITEOFF right on the destination's entity and resolves its object type ID through
 * GetObjectTypeID. It then handles each source ID in turn: it calls the WriteOffPartner method of
 * the PARTNER entity, builds a log line with names read by GetNameByID, deletes the source row
 * from the OBJECT entity, and writes a journal entry when an operation type for VIEWWRITEOFFINFO
 * exists. OperTypeName resolves the logged action name lazily from the WRITEOFF action entry,
 * keyed by the ObjectID set in the constructor.
 */
using System;
using System.Reflection;
using TalbeVia.Common.Interfaces.Exceptions;
using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Repository;
using TalbeVia.Server.DataLayer;
using TalbeVia.Server.Repository.Constraints;
using TalbeVia.Server.Repository.Interfaces;
using log4net;
using AttributeConstraint = TalbeVia.Server.Repository.Constraints.AttributeConstraint;

namespace TalbeVia.Server.Processing.BusinessRequest
{
    /// <summary>
    /// Запрос на списание корреспондентов
    /// </summary>
    public class WriteOffVocabularyRequest : WriteRequest
    {
        /// <summary>
        /// Source IDs to be written off. An empty array still runs the rights check and the object
        /// type lookup, but nothing is written off. A null array makes the foreach in Execute
        /// throw.
        /// </summary>
        private long[] _sourceIDs;

        /// <summary>
        /// The record every source is merged into. It is passed as NewID and is the object each
        /// journal entry is attached to.
        /// </summary>
        private long _destinationID;

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="container">Контейнер</param>
        /// <param name="user">Пользователь, инициировавший запрос</param>
        /// <param name="doubleIDs">Идентификаторы корреспондентов, которые нужно объединить</param>
        /// <param name="destinationID">Идентификатор корреспондента, к которому нужно объединить</param>
        public WriteOffVocabularyRequest(IObjectContainer container, IUserData user, long[] doubleIDs, long destinationID)
            : base(container, user)
        {
          _sourceIDs = doubleIDs;
          _destinationID = destinationID;
          // ObjectID is the destination, so OperTypeName looks up the action entry for the
          // destination's entity.
          ObjectID = (int)destinationID;
        }

        /// <summary>
        /// Название действия для записи в лог.
        /// </summary>
        public override string OperTypeName
        {
            get
            {
                // An empty base name means the name is not resolved yet. When the entry is missing
                // or not flagged SaveToLog, the name stays empty and the lookup repeats on each
                // read.
                if (string.IsNullOrEmpty(base.OperTypeName))
                {
                    // When ObjectID has no value, -1 is passed as the object ID.
                    var cacheItem = Container.DataManager.ActionRightsProvider.GetActionOperTypeItem(
                  Request.GetObjectEntity(Container.DataManager, ObjectID.HasValue ? ObjectID.Value : -1), "WRITEOFF");

                    if (cacheItem != null && cacheItem.SaveToLog)
                        base.OperTypeName = cacheItem.OperTypeName;
                }

                return base.OperTypeName;
            }
        }

        public override void Execute()
        {
            var destEntity = Request.GetObjectEntity(Container.DataManager, _destinationID);
            #region Права на списание объекта
            // The WRITEOFF right is enforced only when the rights provider says this entity needs
            // checking. Otherwise the operation proceeds for any user.
            if (Container.DataManager.ActionRightsProvider.IsNeedToCheck(destEntity) &&
                !Container.DataManager.ActionRightsProvider.HasActionRights(destEntity, "WRITEOFF", User))
            {
                log.DebugFormat("Недостаточно прав на списание корреспондента {0}", destEntity.Name);
                throw new AccessDeniedException("Недостаточно прав на списание корреспондента", log);
            }
            #endregion

            // This runs before the loop, so a missing or ambiguous object type throws before any
            // record is changed.
            var objectEntity = GetObjectTypeID(destEntity);
            #region Сама операция
            const string baseEntityName = "PARTNER";

            // The write-off method always comes from the PARTNER entity, whatever the destination
            // entity is. The OBJECT entity below is used to delete each source row.
            var baseEntity = Container.DataManager.RepositoryManager.CurrentRepository.GetEntity(baseEntityName);
            var objectBase = Container.DataManager.RepositoryManager.CurrentRepository.GetEntity("OBJECT");
            #endregion Сама операция

            //т.к. операция дорогая, а сама не проверяет, есть ли запись в журнале, 
            // то получим заранее тип операции. И в случае пустого типа просто не будет записей или их будет меньше.
            var cacheItem = Container.DataManager.ActionRightsProvider.GetActionOperTypeItem(destEntity, "VIEWWRITEOFFINFO");

            // Steps within each iteration run in a fixed order: write-off call, log text, delete
            // from OBJECT, journal entry.
            foreach (var id in _sourceIDs)
            {
                // ObjectTypeID comes from GetObjectTypeID, NewID is the destination and OldID is
                // the current source. For sources {5, 7} and destination 9, the method is called
                // with OldID 5 and then 7, each time with NewID 9.
                var call = new CallQuery(baseEntity.GetMethod("WriteOffPartner"), 
                                         new System.Collections.Generic.Dictionary<string, object>
                                                       {
                                                           {"ObjectTypeID", objectEntity},
                                                           {"NewID", _destinationID},
                                                           {"OldID", id}
                                                       });

                SimpleDataLoader.CallMethod(Container.DataManager, call, User);

                // The text has the form "{caption} {source name}(ID={source}) ... {caption}
                // {destination name}(ID={destination})", with the destination entity's caption
                // used twice. The source name is read before the OBJECT delete below; if no row is
                // found, it is empty.
                var logMessage = string.Format("{0} {1}(ID={2}) списан на {0} {3}(ID={4})",
                                                destEntity.Caption, GetNameByID(destEntity, id), id,
                                                GetNameByID(destEntity, _destinationID), _destinationID);
                #region  LDEVELOP-1117 Необходимо не класть в историю объекты, которые мы удалили в списании.
                // Removes the source record from OBJECT with the Trusted hint. The filter uses the
                // destination entity's key attribute name together with the source ID.
                var query = new DeleteQuery(objectBase, null);
                query.Hints.Trusted();
                query.AddAttribute(destEntity.SingleModelKey, id);
                SimpleDataLoader.DeleteData(Container.DataManager, query, User);
                #endregion

                // The journal entry is written only when an operation type name was found. It is
                // written under the user's session and attached to the destination ID.
                if (cacheItem != null && !string.IsNullOrEmpty(cacheItem.OperTypeName)) //Если в опц. тип операции установлено Save
                    Container.DataManager.SaveOperToLog(User.SessionID, null, 2, cacheItem.OperTypeName,
                        _destinationID, null, logMessage, null);
            }
        }

        /// <summary>
        /// Получает идентификатор типа объекта, который списывается.
        /// </summary>
        /// <param name="entity">Сущность, описывающая списываемый объект</param>
        /// <returns>Идентификатор типа объекта</returns>
        private int GetObjectTypeID(IServerEntity entity)
        {
            // Finds the OBJECTTYPE row whose Name equals the entity's Type and returns its ID.
            const string entityName = "OBJECTTYPE";
            var objectType = Container.DataManager.RepositoryManager.CurrentRepository.GetEntity(entityName);
            var query = new ReadQuery(objectType,
                new AttributeConstraint(ConstraintOperations.Equal, objectType.GetAttribute("Name"), entity.Type, false, false));

            query.AddAttribute(objectType.GetAttribute("ID"));
            var collector = SimpleDataLoader.GetData(Container.DataManager, query);

            // Exactly one row is accepted. Zero rows, several rows, an incomplete load or a null
            // table all fall through to the exception.
            if (collector.IsCompleted && collector.DataTable != null && collector.DataTable.Rows.Count == 1)
            {
                return collector.DataTable.Rows[0]["ID"].ConvertTo<int>();
            }

            log.DebugFormat("Не удалось получить ObjectTypeID для списываемой сущности {0}", entity.Name);
            throw new InternalServerException("Не удалось получить ObjectTypeID для списываемой сущности", log);
        }

        /// <summary>
        /// Получает полное имя объекта по его идентификатору
        /// </summary>
        /// <param name="entity">Сущность объекта</param>
        /// <param name="ID">Идентификатор объекта</param>
        /// <returns>Возвращает пустую строку, если запись с таким идентификатором не найдена</returns>
        private string GetNameByID(IServerEntity entity, long ID)
        {
            // Filters on the entity's ID attribute. StartFrom 0 and Count 1 limit the read to at
            // most one row.
            var emailConstraint = new AttributeConstraint(ConstraintOperations.Equal, entity.GetAttribute("ID"), ID, true, false);
            var query = new ReadQuery(entity);
            query.AddConstraint(emailConstraint);
            query.AddAttribute("Name");
            query.StartFrom = 0;
            query.Count = 1;
            var collector = SimpleDataLoader.GetData(Container.DataManager, query);

            if (collector.DataTable == null || collector.DataTable.Rows.Count == 0)
                return String.Empty;   
            
            // A DBNull name becomes an empty string through ToString.
            return collector.DataTable.Rows[0]["Name"].ToString();           
        }

        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    }
}
