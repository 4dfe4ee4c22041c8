/*
 * Static helpers for the offline client's local data layer. They convert strings to and from
 * SecureString and read server update times from object headers kept in local storage. They build
 * member-name lists and attribute constraints from repository entity metadata. They also pull the
 * first row or row count out of query DataSets, map instruction lists and document types to fixed
 * names, and assemble compound keys from attribute collections. Overloads taking an object type
 * name resolve it through the repository and delegate to the entity-based version. The only shared
 * state is the logger.
 */
using System;
using System.Collections.Specialized;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml;
using log4net;
using System.Reflection;
using System.Security;
using System.Data;
using System.Collections.Generic;
using Environment = System.Environment;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Client.Offline.Exceptions;
using TalbeVia.Repository;

namespace TalbeVia.Client.Offline
{
    internal static class LocalDataManagerHelper
    {
        /// <summary>
        /// Logger for the debug output in JoinMembers; it is also handed to every
        /// LocalDataException thrown here.
        /// </summary>
        private static readonly ILog _log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Copies each character into a new SecureString and seals it read-only, so callers cannot
        /// append to it later. Null in gives null out, and an empty string gives an empty sealed
        /// instance.
        /// </summary>
        internal static SecureString EncodeString(string value)
        {
            if (value == null)
            {
                return null;
            }
            SecureString result = new SecureString();
            foreach (char c in value)
            {
                result.AppendChar(c);
            }
            result.MakeReadOnly();
            return result;
        }

        /// <summary>
        /// Inverse of EncodeString. The secure contents are marshalled into an unmanaged BSTR and
        /// copied into an ordinary managed string. The finally block zeroes and frees that BSTR
        /// even if the copy throws.
        /// </summary>
        internal static string DecodeString(SecureString value)
        {
            if (value == null)
            {
                return null;
            }

            IntPtr tempPtr = Marshal.SecureStringToBSTR(value);
            try
            {
                return Marshal.PtrToStringBSTR(tempPtr);
            }
            finally
            {
                Marshal.ZeroFreeBSTR(tempPtr);
            }
        }

        /// <summary>
        /// Получение времени  последней модификации объекта.
        /// </summary>        
        /// <param name="objectType">Тип сохраненного в локальном хранилищеобъекта.</param>
        /// <param name="objectsDataSet">Результат запроса к локальному хранилищу.</param>
        /// <param name="localStorage">Локальное хранилище данных.</param>
        /// <param name="repository">Интерфейс к репозиторию сущностей.</param>
        /// <returns>Время  последней модификации объекта.</returns>
        internal static DateTime GetLastUpdateTime(string objectType, DataSet objectsDataSet, ILocalDataStorage localStorage, IRepositoryManager repository)
        {
            // The entity is resolved only to learn the column name of its single model key.
            IEntity entity = repository.GetEntity(objectType);
            DataRow objectAttributess = GetObjectAttributes(objectsDataSet);
            long objectId = -1;
            // The column check covers result sets that did not select the key column. A missing
            // row or column leaves the id at -1.
            if (objectAttributess != null && objectAttributess.Table.Columns.Contains(entity.SingleModelKey.Name))
            {
                objectId = CommonUtils.ConvertToLong(objectAttributess[entity.SingleModelKey.Name]);
            }
            DateTime lastUpdateTime = DateTime.MinValue;
            // Zero or negative ids, including the -1 default, skip the storage lookup and yield
            // DateTime.MinValue.
            if (objectId > 0)
            {
                ObjectHeader objectHeader = localStorage.GetObjectHeader(objectId);
                lastUpdateTime = GetLastUpdateTime(objectHeader);
            }
            return lastUpdateTime;
        }


        /// <summary>
        /// The Guid is turned into a long by CommonUtils, then handled by the long overload.
        /// </summary>
        internal static DateTime GetLastUpdateTime(Guid objectId, ILocalDataStorage localStorage)
        {
            return GetLastUpdateTime(CommonUtils.ConvertToLong(objectId), localStorage);
        }

        /// <summary>
        /// Получаем дату последнего обновлениея объекта из локального хранилища.
        /// </summary>
        /// <param name="objectId">Уникальный идентификатор объекта.</param>
        /// <param name="localStorage">Интерфейс к локальному хранилищу.</param>
        /// <returns></returns>
        internal static DateTime GetLastUpdateTime(long objectId, ILocalDataStorage localStorage)
        {
            // A null header from storage is passed on and becomes DateTime.MinValue in the
            // overload below.
            ObjectHeader objectHeader = localStorage.GetObjectHeader(objectId);
            return GetLastUpdateTime(objectHeader);
        }

        /// <summary>
        /// Время последнего обновлениея объекта.
        /// </summary>        
        /// <param name="objectHeader">Заголовок объекта.</param>
        /// <returns>Время  последней модификации объекта.</returns>
        internal static DateTime GetLastUpdateTime(ObjectHeader objectHeader)
        {
            // Only the server-side timestamp counts. A missing header or one with no server time
            // gives DateTime.MinValue, so that value also stands for "unknown".
            if (objectHeader != null && objectHeader.ServerLastUpdateTime != null)
            {
                return objectHeader.ServerLastUpdateTime.Value;
            }
            return DateTime.MinValue;
        }

        /// <summary>
        /// Создание словаря по строке.
        /// </summary>
        /// <param name="source">Строка с данными.</param>
        /// <returns>Словарь.</returns>
        internal static Dictionary<string, string> ToDictionary(DataRow source)
        {
            // The capacity comes from ItemArray's length, which equals the column count.
            var result = new Dictionary<string, string>(source.ItemArray.Length);
            foreach (DataColumn column in source.Table.Columns)
            {
                var value = source[column];
                // Keys are column captions, not column names, and Add throws if two columns share
                // a caption. The indexer returns DBNull for empty cells, and DBNull's ToString is
                // an empty string, so those cells also map to "".
                result.Add(column.Caption, value == null ? string.Empty : value.ToString());
            }
            return result;
        }

        /// <summary>
        /// Получение списка имён членов группы сущности.
        /// </summary>
        /// <param name="entity">Сущность, для которой будут запрошены члены</param>
        /// <param name="group">Группа</param>
        /// <param name="loadKeys">флаг надо ли грузить ключи + вытащить их все имена в строковый массив</param>
        /// <returns></returns>
        internal static string[] GetGroupMembers(IEntity entity, string group, bool loadKeys)
        {
            // The result order is the group's own members first, then model keys outside the
            // group, then database keys outside the group. Each key is checked only against the
            // group, not against what was already added. A key listed in both ModelKeys and
            // DatabaseKeys can therefore appear twice.
            ICollection<IDataMember> groupMembers = entity.GetAllGroupMembers(group);
            //Если нужно получить атрибуты группы, содержащиеся в ключах..  
            if (loadKeys)
            {                
                //добавляем ключи, как наборы атрибутов, не содержащиеся в группе
                //Надо таким образом, чтобы ключи всегда были вначале
                //Т.е. модельные   
                foreach (IAttribute attribute in entity.ModelKeys)
                {
                    // The key is looked up again as a data member so that its group membership can
                    // be tested.
                    IDataMember actAttribute = entity.GetMember(attribute.Name);
                    if (!actAttribute.IsMemberOfGroup(group))
                    {
                        groupMembers.Add(actAttribute);
                    }
                }
                //...а потом и дополнительные, необходимые для фомирования ссылки 
                foreach (IAttribute attribute in entity.DatabaseKeys)
                {
                    var attr = entity.GetMember(attribute.Name);
                    if (!attr.IsMemberOfGroup(group))
                    {
                        groupMembers.Add(attr);
                    }
                }                                
            }

            //Извлекаем массив имён
            return groupMembers.Select(member => member.Name).ToArray();
        }

        /// <summary>
        /// Перегрузка для enum.Вычисление списка имен членов определенной группы ("Атрибуты", "Справочники" и т д),
        /// для определенного объекта (напр.: "Person").
        /// </summary>
        /// <param name="objectType">Тип объекта.</param>
        /// <param name="group">Имя группы</param>
        /// <param name="repository">Репозиторий</param>
        /// <param name="loadKeys">"Флаг, загружать ключи вместе с группой."</param>
        /// <returns></returns>
        internal static string[] GetGroupMembers(string objectType, GroupAttributes group, IRepositoryManager repository, bool loadKeys)
        {
            // The enum value's identifier, via ToString, serves as the group name.
            return GetGroupMembers(objectType, group.ToString(), repository, loadKeys);
        }

        /// <summary>
        /// Вычисление списка имен членов определенной группы ("Атрибуты", "Справочники" и т д), для определенного объекта (напр.: "Person")
        /// </summary>
        /// <param name="objectType">Тип объекта.</param>
        /// <param name="group">Имя группы</param>
        /// <param name="repository">Репозиторий</param>
        /// <param name="loadKeys">Флаг, загружать ключи вместе с группой.</param>
        /// <returns></returns>
        internal static string[] GetGroupMembers(string objectType, string group, IRepositoryManager repository, bool loadKeys)
        {
            // Resolves the type name to its entity, then defers to the entity-based overload.
            IEntity entity = repository.GetEntity(objectType);
            return GetGroupMembers(entity, group, loadKeys);
        }     

        /// <summary>
        /// Создание ограничения. 
        /// </summary>
        /// <param name="objectType">Тип объекта.</param>
        /// <param name="condition">Операция сравнения.</param>
        /// <param name="value">Значение атрибута.</param>
        /// <param name="repository">Интерфейс к репозиторию сущностей.</param>
        /// <returns>.</returns>
        internal static IConstraint CreateConstraintByKey(string objectType, ConstraintOperations condition,
            object value, IRepositoryManager repository)
        {
            // Returns null when the entity has no single model key. Otherwise the constraint
            // compares that key to the given value with the given operation.
            IEntity entity = repository.GetEntity(objectType);
            IAttribute key = entity.SingleModelKey;
            if (key != null)
            {
                return new AttributeConstraint(condition, key, value, false, false);
            }
            return null;
        }

        internal static IConstraint CreateConstraint(string objectType, ConstraintOperations condition,
            string attributeName, object value, IRepositoryManager repository)
        {
            // Same as CreateConstraintByKey, but for any named attribute. The result is null when
            // the entity returns no attribute for that name.
            IEntity entity = repository.GetEntity(objectType);
            var key = entity.GetAttribute(attributeName);
            if (key != null)
            {
                return new AttributeConstraint(condition, key, value, false, false);
            }
            return null;
        }


        /// <summary>
        /// Совмещаем заданные члены в необходимом порядке с членами сущности.
        /// </summary>
        /// <param name="objectType">Тип объекта.</param>
        /// <param name="groupAttributes">Членов какой группы мы будем выбирать.</param>
        /// <param name="membersToJoin">Члены, которые объединяем.</param>
        /// <param name="repository">Репозиторий.</param>
        /// <returns>Объединенный массив имен.</returns>
        internal static string[] JoinMembers(string objectType, GroupAttributes groupAttributes, string[] membersToJoin, IRepositoryManager repository)
        {
            _log.DebugFormat("JoinMembers objectType={0} groupAttributes={1} membersToJoin={2}", objectType, groupAttributes, membersToJoin.LogClassArray());
            var entity = repository.GetEntity(objectType);
            _log.DebugFormat("JoinMembers entity={0}", entity);
            //Члены сущности, которые будут запрошены по ключу.
            ICollection<IDataMember> entityMembers = entity.GetAllGroupMembers(groupAttributes.ToString());
        
            string[] resultMembersStr = null;
            
            // With nothing to join, the result is simply the group's member names in entity order.
            if (membersToJoin == null || membersToJoin.Length == 0)
            {
                resultMembersStr = entityMembers.Select(member => member.Name).ToArray();
            }
            else
            {
                // Rewrites the caller's array in place to the names the entity reports for each
                // member. The Contains test below can then match names exactly, and the caller
                // sees the changed array.
                MatchMembers(membersToJoin, entity);
                //Член сущности, которые будут запршены по ключу строковыми именами.
                IEnumerable<string> entityMembersStr = entityMembers.Select(member => member.Name);
                // Example: members to join {"B","X"} and group {"A","B","C"} give
                // entityMembersToAdd {"A","C"}. The result is then {"B","X","A","C"}: the
                // requested members keep their order and come first.
                var entityMembersToAdd = entityMembersStr.Where(member => !membersToJoin.Contains(member)).ToArray();
                // The result is sized for the requested members plus the group members not already
                // among them.
                resultMembersStr = new string[entityMembersToAdd.Length+membersToJoin.Length];
                Array.Copy(membersToJoin, resultMembersStr, membersToJoin.Length);
                // The remaining group members are copied in directly after the requested ones.
                Array.Copy(entityMembersToAdd, 0, resultMembersStr, membersToJoin.Length, entityMembersToAdd.Length);
            }
            return resultMembersStr;
        }

        /// <summary>
        /// Names the entity cannot resolve are left as they were.
        /// </summary>
        private static void MatchMembers(string[] members, IEntity repositoryEntity)
        {
            for (int i = 0; i < members.Length; i++)
            {
                var attr = repositoryEntity.GetMember(members[i]);
                if(attr !=null) members[i] = attr.Name;
            }
        }

        /// <summary>
        /// Returns the rows of the first table only, or null when the DataSet has no tables. A null
        /// DataSet is not checked here.
        /// </summary>
        internal static DataRowCollection GetObjectsCollection(DataSet attributesContainer)
        {
            if (attributesContainer.Tables.Count == 0)
            {
                return null;
            }
            return attributesContainer.Tables[0].Rows;
        }

        /// <summary>
        /// Получаем целочисленный идентификатор текущего пользователя.
        /// </summary>
        /// <param name="localStorage">Интерфейс к локальному хранилищу.</param>
        /// <returns>Целочисленный идентификатор текущего пользователя.</returns>
        internal static int GetCurrentUserID(ILocalDataStorage localStorage)
        {
            // Queries the CURRENTUSER list for its ID column only.
            DataSet userDataSet = localStorage.GetObjectList("CURRENTUSER",
                new[] { "ID" }, null, -1, 1);
            DataRow userRow = GetObjectAttributes(userDataSet);
            if (userRow == null)
            {
                // No user row means the local store has no current user, and this is reported as
                // an exception rather than returned as a value.
                throw new LocalDataException("Текущий пользователь не найден в локалтном хранилище", _log);
            }
            string userId = userRow["ID"].ToString();
            // The stored ID is parsed as a CompoundKey and then cast to int.
            return (int)CommonUtils.ConvertTo<CompoundKey>(userId);
        }

        /// <summary>
        /// Returns the first row of the first table, or null for a null DataSet, no tables or no
        /// rows. Later rows and tables are ignored.
        /// </summary>
        internal static DataRow GetObjectAttributes(DataSet attributesContainer)
        {
            if (attributesContainer == null || attributesContainer.Tables.Count == 0
                || attributesContainer.Tables[0].Rows.Count == 0)
            {
                return null;
            }
            return attributesContainer.Tables[0].Rows[0];
        }
        /// <summary>
        /// Counts only the first table's rows and returns 0 whenever GetObjectAttributes would
        /// return null.
        /// </summary>
        internal static int GetObjectsCount(DataSet attributesContainer)
        {
            if (attributesContainer == null || attributesContainer.Tables.Count == 0
                || attributesContainer.Tables[0].Rows.Count == 0)
            {
                return 0;
            }
            return attributesContainer.Tables[0].Rows.Count;
        }

        /// <summary>
        /// Each listed instruction type maps to a list name spelled like the enum member. Any other
        /// value gives an empty string.
        /// </summary>
        internal static string DefineInstructionListName(TalbeVia.CommonTypes.ServerTypes.InstructionType instructionType)
        {
            switch (instructionType)
            {
                case TalbeVia.CommonTypes.ServerTypes.InstructionType.INBOX:
                    return "INBOX";
                case TalbeVia.CommonTypes.ServerTypes.InstructionType.DRAFTS:
                    return "DRAFTS";
                case TalbeVia.CommonTypes.ServerTypes.InstructionType.SENTITEMS:
                    return "SENTITEMS";
                case TalbeVia.CommonTypes.ServerTypes.InstructionType.UNDERCONTROL:
                    return "UNDERCONTROL";
                case TalbeVia.CommonTypes.ServerTypes.InstructionType.EXECUTIONCONTROL:
                    return "EXECUTIONCONTROL";
                case TalbeVia.CommonTypes.ServerTypes.InstructionType.INBOXARCHIVE:
                    return "INBOXARCHIVE";
                case TalbeVia.CommonTypes.ServerTypes.InstructionType.SENTITEMSARCHIVE:
                    return "SENTITEMSARCHIVE";
                case TalbeVia.CommonTypes.ServerTypes.InstructionType.CONTROLDISABLED:
                    return "CONTROLDISABLED";
                case TalbeVia.CommonTypes.ServerTypes.InstructionType.EXECUTIONCONTROLARCHIVE:
                    return "EXECUTIONCONTROLARCHIVE";
                default:
                    break;
            }
            return string.Empty;
        }
        /// <summary>
        /// Only single-part keys are mapped, and a multi-part key returns null. Unlike the enum
        /// overload, an unmatched id returns null, not an empty string.
        /// </summary>
        internal static string DefineInstructionListName(CompoundKey id)
        {
            if (id.Length > 1)
            {
                return null;
            }
            int iid = (int)CommonUtils.ConvertTo<int>(id);
            switch (iid)
            {
                case 1999:
                    return "INBOX";
                case 2101:
                    return "SENTITEMS";
                case 2102:
                    return "DRAFTS";
                case 2103:
                    return "UNDERCONTROL";
                case 2104:
                    return "EXECUTIONCONTROL";
                case 2110:
                    return "EXECUTIONCONTROLARCHIVE";                
                case 2107:
                    return "INBOXARCHIVE";                
                case 2108:
                    return "SENTITEMSARCHIVE";                
                case 2109:
                    return "CONTROLDISABLED";
                default:
                    return null;
            }
        }

        /// <summary>
        /// Uses only the first REQUEST element in document order and returns all of its child
        /// nodes. A document with no REQUEST element, or with an empty one, throws.
        /// </summary>
        internal static XmlNodeList GetActionNodes(XmlDocument document)
        {
            var requestCollection = document.GetElementsByTagName("REQUEST");
            if (requestCollection.Count == 0)
            {
                throw new LocalDataException(String.Format("Не найден элемент верхнего уровня в запросе"), _log);
            }
            if (!requestCollection[0].HasChildNodes)
            {
                throw new LocalDataException(String.Format("Не найден элемент верхнего уровня в запросе"), _log);
            }
            return requestCollection[0].ChildNodes;
        }


        /// <summary>
        /// Appends the card id to the base entity name. For example, REGISTEREDDOCUMENT with card
        /// 12 gives "REGISTEREDDOCUMENT_12", and any unlisted type gives "DOCUMENT_12".
        /// </summary>
        internal static string GetDocumentEntityName(DocumentType documentType, int cardID)
        {
            string documentName = GetDocumentEntityName(documentType);
            documentName += "_" + cardID;
            return documentName;
        }
        /// <summary>
        /// Three document types map to their own names; every other type falls back to "DOCUMENT".
        /// </summary>
        internal static string GetDocumentEntityName(DocumentType documentType)
        {
            switch (documentType)
            {
                case DocumentType.REGISTEREDDOCUMENT:
                    return "REGISTEREDDOCUMENT";
                case DocumentType.REGISTEREDARCHIVEDOCUMENT:
                    return "REGISTEREDARCHIVEDOCUMENT";
                case DocumentType.DOCUMENTPROJECT:
                    return "DOCUMENTPROJECT";
                default:
                    break;
            }
            return "DOCUMENT";
        }


        /// <summary>
        /// Key parts follow the order of ModelKeys. Keys missing from the attributes are skipped,
        /// so the key can have fewer parts than ModelKeys. Null is returned when there are no model
        /// keys or when none of them matched.
        /// </summary>
        internal static CompoundKey FormKey(IEntity entity, NameValueCollection attributes)
        {
            //Возьмем только ключевые атрибуты
            if (entity.ModelKeys == null)
            {
                return null;
            }
            IList<object> keyValues = new List<object>();
            foreach (var key in entity.ModelKeys)
            {
                if (attributes.AllKeys.Contains(key.Name))
                {
                    keyValues.Add(attributes[key.Name]);
                }
            }

            if (keyValues.Count != 0)
            {
                return new CompoundKey(keyValues.ToArray());
            }
            return null;
        }
    }
}
