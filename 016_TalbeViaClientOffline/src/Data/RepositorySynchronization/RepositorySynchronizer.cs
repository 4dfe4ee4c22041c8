/*
 * Brings the local SQLite storage's entity and attribute metadata into line with a repository
 * model loaded from the storage's update folder. Synchronize loads that model and compares each
 * module's version with the RepositoryModule table. If any module is missing or differs, it
 * rebuilds the per-name SyncEntitySchema cache and, inside one transaction scope, runs these steps
 * in order: insert missing entities, link document entities to shared map ids, recompute key
 * kinds, add simple, then reference and linked, then child attributes, reset object status for
 * changed entities, rewrite module versions and copy the XML files. The cache in _syncEntitySchems
 * is the state every step shares, and later steps read source attribute ids and NeedUpdate flags
 * that earlier steps wrote, so the order of the steps matters.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Reflection;
using Talbevia.Client.CommonTypes;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.Client.Offline.Exceptions;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.Extenders;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Repository;
using TalbeVia.Repository.Interfaces;
using log4net;

namespace TalbeVia.Client.Offline.Data.RepositorySynchronization
{
    /// <summary>Класс для синхронизации параметров локального хранилища и версии репозитория.</summary>
    internal class RepositorySynchronizer
    {
        /// <summary>
        /// Logger shared by every instance; Synchronize logs failures here before rethrowing.
        /// </summary>
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Storage whose entity, attribute and header tables are read and rewritten; it also
        /// supplies the update and repository folder paths.
        /// </summary>
        private readonly LocalStorage _storage;
        /// <summary>
        /// Cache keyed by entity name. InitSchemaCache and AddEntityToLocalStore fill it,
        /// FillSimpleAttributes may replace entries with clones, and ResetUpdatedObjects reads the
        /// NeedUpdate flags set along the way.
        /// </summary>
        private readonly Dictionary<String, SyncEntitySchema> _syncEntitySchems = new Dictionary<String, SyncEntitySchema>();
        /// <summary>
        /// Repository model being applied; Synchronize sets it before any other method runs, and
        /// every private method assumes it is set.
        /// </summary>
        private IRepository _repositiory;

        public RepositorySynchronizer(LocalStorage storage)
        {
            _storage = storage;
        }

        /// <summary>
        /// Replaces every cache entry with a schema built from the storage's current entity list
        /// and that entity's stored attributes. Dictionary.Add throws if two entities share a name
        /// or one entity has two attributes with the same name.
        /// </summary>
        private void InitSchemaCache()
        {
            _syncEntitySchems.Clear();
            foreach (var entity in _storage.Entities.All.Values)
            {
                var schemeItem = new SyncEntitySchema(entity, _storage.Schema);
                foreach(var attribute in _storage.Attributes.FetchEntityAttributes(entity.EntityId))
                    schemeItem.Attributes.Add(attribute.Name, attribute);

                _syncEntitySchems.Add(entity.Name, schemeItem);
            }
        }

        /// <summary>
        /// Returns true as soon as one repository module is absent from the table or its stored
        /// Guid differs from GuidHelper.GetGuid(VersionID). Modules stored locally but absent from
        /// the repository never trigger it. For example, a table holding only module A with a
        /// matching version, against a repository with A and B, gives true because B is missing; a
        /// repository with no modules gives false.
        /// </summary>
        private Boolean NeedSynchronize()
        {
            var needSynchronize = false;
            var repositoryModuleVersions = GetRepositoryModuleVersions();
            foreach (var module in _repositiory.Modules)
            {
                Guid version;
                if (!repositoryModuleVersions.TryGetValue(module.Name, out version) || version != GuidHelper.GetGuid(module.VersionID))
                {
                    needSynchronize = true;
                    break;
                }
            }

            return needSynchronize;
        }

        /// <summary>
        /// Rewrites the version table in its own transaction scope, and Complete runs only after
        /// every insert. The value stored is module.VersionID as given, which NeedSynchronize later
        /// compares through GuidHelper.GetGuid.
        /// </summary>
        private void UpdateModuleVersion()
        {
            using (var scope = _storage.OpenTransactionScope())
            {
                using (var cmd = scope.Connection.CreateCommand())
                {
                    // Clearing first keeps modules dropped from the repository from lingering and
                    // stops re-inserted modules from being duplicated.
                    cmd.CommandText = "DELETE FROM RepositoryModule;";
                    cmd.ExecuteNonQuery();

                    cmd.CommandText = "INSERT INTO RepositoryModule VALUES(@moduleName, @version);";
                    // Both parameters are created once with placeholder values; the loop only
                    // reassigns their values and re-executes the same command.
                    var moduleName = cmd.AddParameter("@moduleName", String.Empty);
                    var moduleVersion = cmd.AddParameter("@version", Guid.Empty);

                    foreach (var module in _repositiory.Modules)
                    {
                        moduleName.Value = module.Name;
                        moduleVersion.Value = module.VersionID;
                        cmd.ExecuteNonQuery();
                    }
                }

                scope.Complete();
            }


        }

        /// <summary>
        /// Reads rows by column position, name first and Guid second. A duplicate module name makes
        /// Add throw an ArgumentException, which is not caught here. An empty table gives an empty
        /// dictionary, so every module counts as changed.
        /// </summary>
        private Dictionary<String, Guid> GetRepositoryModuleVersions()
        {
            var repositoryModuleVersions = new Dictionary<String, Guid>();
            try
            {
                using (var scope = _storage.OpenConnectionScope())
                {
                    using (var command = scope.Connection.CreateCommand())
                    {
                        command.CommandText = "SELECT * FROM RepositoryModule";
                        using (var rdr = command.ExecuteReader())
                        {
                            while (rdr.Read())
                            {
                                repositoryModuleVersions.Add(rdr.GetString(0), rdr.GetGuid(1));
                            }
                        }
                    }
                }
            }
            catch (SQLiteException ex)
            {
                // Only SQLite errors are wrapped, and they are logged through the storage's own
                // logger rather than this class's.
                throw new LocalStorageException(LocalStorage.Log, "Не удалось считать данные о версиях используемых модулей репозитория из локального хранилища", ex);
            }

            return repositoryModuleVersions;
        }


        /// <summary> Синхронизировать версию репозитория с версией локального хранилища. </summary>
        /// <remarks> Обновить метаданные для локального хранилища. </remarks>
        public void Synchronize()
        {
            // Any exception from loading, comparing or rewriting is logged and rethrown unchanged.
            try
            {
                // The model is read from RepositoryUpdatePath; its XML files reach RepositoryPath
                // only through UpdateFiles at the end.
                var repositoryManager = new ClientRepositoryManager();
                repositoryManager.LoadFrom(_storage.RepositoryUpdatePath);
                _repositiory = repositoryManager.CurrentRepository;

                // Returning here leaves the cache empty and the storage untouched.
                if (!NeedSynchronize()) return;

                // The cache must exist before FillEntities, because AddEntityToLocalStore skips
                // any name already cached.
                InitSchemaCache();

                // All steps share this scope; if one throws, Complete is never reached.
                using (var scope = _storage.OpenTransactionScope())
                {
                    // Entities come first because every attribute step looks up schemas by entity
                    // name and writes attributes under the entity's EntityIdForMap.
                    FillEntities();
                    FillAttributes();

                    // Runs after attributes because both UpdateEntityStatus and SaveAttribute set
                    // the NeedUpdate flags it reads.
                    ResetUpdatedObjects();
                    UpdateModuleVersion();
                    // Files are copied last, after all database steps have run without throwing.
                    UpdateFiles();

                    scope.Complete();
                }
            }
            catch (Exception ex)
            {
                Log.Error("Synchronize: ", ex);
                throw;
            }
        }

        /// <summary>
        /// Copies every *.xml file from the update folder into RepositoryPath, overwriting existing
        /// files, then has the storage reload its repository manager. The target is built by plain
        /// concatenation, so for example RepositoryPath "...\repo\" plus "model.xml" gives
        /// "...\repo\model.xml"; the path must already end with a separator.
        /// </summary>
        private void UpdateFiles()
        {
            var directoryInfo = new DirectoryInfo(_storage.RepositoryUpdatePath);
            foreach (var fileInfo in directoryInfo.GetFiles("*.xml"))
                fileInfo.CopyTo(_storage.RepositoryPath + fileInfo.Name, true);

            _storage.RefreshRepositoryManager();
        }

        /// <summary>
        /// For each entity whose schema was flagged NeedUpdate, sets LocalStatus to Unchanged on
        /// all its header rows. IsMKey 1 selects MKeyObjectHeader filtered by EntityID; any other
        /// value selects ObjectHeader filtered by EntityIDForSQL.
        /// </summary>
        private void ResetUpdatedObjects()
        {
            using (var scope = _storage.OpenTransactionScope())
            using (var command = scope.Connection.CreateCommand())
            {
                // Parameters are added once; only the command text and the @entityId value change
                // per entity, and the initial 0 is a placeholder.
                command.AddParameter("@localStatus", LocalObjectState.Unchanged);
                command.AddParameter("@entityId", 0);
                foreach (var schemaItem in _syncEntitySchems.Values.Where(si => si.NeedUpdate))
                {
                    var entity = schemaItem.Entity;
                    command.CommandText = String.Format(
                        "UPDATE {0} SET LocalStatus=@localStatus WHERE {1}=@entityId", 
                        entity.IsMKey == 1 ? "MKeyObjectHeader" : "ObjectHeader",
                        entity.IsMKey == 1 ? "EntityID" : "EntityIDForSQL");
                    ((IDataParameter)command.Parameters["@entityId"]).Value = entity.EntityId;
                    command.ExecuteNonQuery();
                }
                scope.Complete();
            }
        }

        /// <summary>
        /// The order is: insert missing entities, assign map ids, recompute key kinds (which
        /// rebuilds the cache from storage), then make sure the required header rows exist.
        /// </summary>
        private void FillEntities()
        {
            InitFillEntities();
            FillEntityIdForMaps();
            UpdateEntityStatus();
            InitContainerEntity();
            InitBaseRecords();
        }

        /// <summary>
        /// Entities with IsMKey 2, meaning no model keys, each get a header whose compound key is
        /// one element of value 0.
        /// </summary>
        private void InitContainerEntity()
        {
            foreach (var entity in _syncEntitySchems.Values.Select(l=>l.Entity).Where(e=>e.IsMKey == 2))
            {
                _storage.CheckExistsObjectHeader(new CompoundKey(new Int64[1]), entity);
            }
        }

        private void InitBaseRecords()
        {
            // Single throws InvalidOperationException if no cached entity is named CURRENTUSER.
            _storage.CheckExistsObjectHeader(new CompoundKey(new Int64[1]), _syncEntitySchems.Values.Select(l => l.Entity).Single(e => e.Name == "CURRENTUSER"));
        }

        /// <summary>
        /// Walks every repository entity; AddEntityToLocalStore inserts parents first and skips
        /// names already cached.
        /// </summary>
        private void InitFillEntities()
        {
            foreach (var repositoryEntity in _repositiory.Entities)
                AddEntityToLocalStore(repositoryEntity);
        }

        /// <summary>
        /// For each entity named DOCUMENT_&lt;n&gt; with a numeric suffix, takes the id of
        /// REGISTEREDDOCUMENT_&lt;n&gt; and sets it as EntityIdForMap on every entity whose name
        /// contains DOCUMENT and ends with _&lt;n&gt;. For example, if REGISTEREDDOCUMENT_12 has id
        /// 57, then both DOCUMENT_12 and REGISTEREDDOCUMENT_12 get EntityIdForMap 57. A missing
        /// REGISTEREDDOCUMENT_&lt;n&gt; makes the indexer throw KeyNotFoundException.
        /// </summary>
        private void FillEntityIdForMaps()
        {
            const String templateDocument = "REGISTEREDDOCUMENT_{0}";
            foreach (var repositoryDocumentEvery in _repositiory.Entities.Where(e => e.Name.StartsWith("DOCUMENT_")))
            {
                Int32 docNumber;
                // Substring(9) drops the nine characters of "DOCUMENT_"; names with a non-numeric
                // suffix are skipped.
                if (!Int32.TryParse(repositoryDocumentEvery.Name.Substring(9), out docNumber))
                    continue;

                Int64 entityIdForMap = _syncEntitySchems[String.Format(templateDocument, docNumber)].Entity.EntityId;
                foreach (var repositotyDoc in 
                    _repositiory.Entities.Where(e => 
                        e.Name.Contains(@"DOCUMENT") && 
                        e.Name.EndsWith(String.Format("_{0}", docNumber))))
                {
                    var localEntity = _syncEntitySchems[repositotyDoc.Name].Entity;
                    localEntity.EntityIdForMap = entityIdForMap;
                    _storage.Entities.Update(localEntity);
                }
            }

            // DOCUMENTFILE is mapped onto VERSION's id, so both entities must be cached.
            var localDocFile = _syncEntitySchems["DOCUMENTFILE"].Entity;
            localDocFile.EntityIdForMap = _syncEntitySchems["VERSION"].Entity.EntityId;
            _storage.Entities.Update(localDocFile);
        }

        /// <summary>
        /// Rebuilds the cache from storage, which clears all NeedUpdate flags, then recomputes
        /// IsMKey from the model keys: no keys gives 2, more than one gives 1, exactly one gives 0.
        /// Entities whose value changed are saved and flagged, so ResetUpdatedObjects later resets
        /// their headers.
        /// </summary>
        private void UpdateEntityStatus()
        {
            InitSchemaCache();

            foreach (var repositoryEntity in _repositiory.Entities)
            {
                SyncEntitySchema schema;
                if (!_syncEntitySchems.TryGetValue(repositoryEntity.Name, out schema))
                    continue;

                var localEntity = schema.Entity;
                var isMKeyNewValue = repositoryEntity.ModelKeys.Count == 0 ? 2 : repositoryEntity.ModelKeys.Count > 1 ? 1 : 0;
                if (localEntity.IsMKey != isMKeyNewValue)
                {
                    localEntity.IsMKey = isMKeyNewValue;
                    _storage.Entities.Update(localEntity);
                    schema.NeedUpdate = true;
                }
            }
        }

        /// <summary>
        /// Recurses into parents before inserting, so parent rows always exist before their
        /// descendants. The name check also stops entities reached again through a shared parent
        /// from being inserted twice. A new entity gets EntityIdForSql 0 if it descends from OBJECT
        /// and -1 otherwise, starts with EntityIdForMap -1, and is cached with no attributes.
        /// </summary>
        private void AddEntityToLocalStore(IEntity repositoryEntity)
        {
            SyncEntitySchema schema;
            var isMKey = repositoryEntity.ModelKeys.Count == 0 ? 2 : repositoryEntity.ModelKeys.Count > 1 ? 1 : 0;
            Int64 objectIdForSQL = repositoryEntity.IsSuccessorOf("OBJECT") ? 0 : -1;
            if (_syncEntitySchems.TryGetValue(repositoryEntity.Name, out schema))
                return;

            if (repositoryEntity.Parents != null)
                foreach (var entityParent in repositoryEntity.Parents)
                    AddEntityToLocalStore(entityParent);
            
            var localEntity = new LocalEntity
            {
                Name = repositoryEntity.Name,
                EntityIdForMap = -1L,
                EntityIdForSql = objectIdForSQL,
                SyncMode = SyncModeEnum.None,
                IsMKey = isMKey
            };
            _storage.Entities.InsertEntity(localEntity);

            schema = new SyncEntitySchema(localEntity, _storage.Schema);
            _syncEntitySchems.Add(localEntity.Name, schema);
        }

        
        /// <summary>
        /// Collapses repository types into five storage data types; any other type throws
        /// ArgumentOutOfRangeException, which aborts Synchronize. Text and LONGTEXT map to Text
        /// here, although AddToLocalStore classes them as HasBlob attributes.
        /// </summary>
        private static AttributeDataTypeEnum GetDataType(DataTypes repositoryType)
        {
            switch (repositoryType)
            {
                case DataTypes.Integer:
                case DataTypes.ID:
                case DataTypes.Int:
                    return AttributeDataTypeEnum.Integer;

                case DataTypes.String:
                case DataTypes.Chr:
                    return AttributeDataTypeEnum.String;

                case DataTypes.Date:
                case DataTypes.DateTime:
                case DataTypes.Time:
                    return AttributeDataTypeEnum.DateTime;

                case DataTypes.BLOB:
                case DataTypes.Lob:
                case DataTypes.ByteArray:
                case DataTypes.File:
                    return AttributeDataTypeEnum.Blob;

                case DataTypes.Text:
                case DataTypes.LONGTEXT:
                    return AttributeDataTypeEnum.Text;

                case DataTypes.GUID:
                    return AttributeDataTypeEnum.Guid;

                default:
                    throw new ArgumentOutOfRangeException("repositoryType");
            }
        }

        /// <summary>
        /// Simple attributes go first because reference, linked and child attributes look up the
        /// ids of the attributes they point at.
        /// </summary>
        private void FillAttributes()
        {
            FillSimpleAttributes();
            FillReferenceAttributes();
            FillChildAttributes();
        }

        private void FillSimpleAttributes()
        {
            foreach (var repositoryEntity in _repositiory.Entities)
                FillSimpleAttributes(repositoryEntity);
        }

        /// <summary>
        /// Visits parents first so their attributes are stored before the child looks at them. When
        /// an entity's EntityIdForMap names another entity, its cache entry becomes a clone of that
        /// entity's schema but keeps its own Entity, so it allocates fields from the mapped
        /// entity's maps. The maps are then advanced past the first parent's positions. Attributes
        /// already present in schema.Attributes, including inherited ones added earlier, are
        /// skipped.
        /// </summary>
        private void FillSimpleAttributes(IEntity entity)
        {
            if(entity.Parents != null)
                foreach (var parentEntity in entity.Parents)
                    FillSimpleAttributes(parentEntity);

            var schema = _syncEntitySchems[entity.Name];
            var localEntity = schema.Entity;
            if (localEntity.EntityId != localEntity.EntityIdForMap)
            {
                schema = (SyncEntitySchema)_syncEntitySchems[_storage.Entities.GetEntity(localEntity.EntityIdForMap).Name].Clone();
                _syncEntitySchems[entity.Name] = schema;
                schema.Entity = localEntity;
            }

            if (entity.Parents != null)
            {
                // Only the first parent's maps are used to advance positions.
                var parentEntity = entity.Parents[0];
                var parentSchema = _syncEntitySchems[parentEntity.Name];

                LeadIn(schema.ObjectAttributeMap, parentSchema.ObjectAttributeMap);
                LeadIn(schema.ObjectListAttributeMap, parentSchema.ObjectListAttributeMap);
                LeadIn(schema.MKeyObjectAttributeMap, parentSchema.MKeyObjectAttributeMap);
                LeadIn(schema.BlobObjectAttributeMap, parentSchema.BlobObjectAttributeMap);
            }

            var attributes = 
                entity.AllAttributes.Where(
                a => !(a is IReferenceAttribute) && !(a is ILinkedAttribute) && !schema.Attributes.ContainsKey(a.Name));

            foreach (var repositoryAttribute in attributes)
                AddToLocalStore(entity, repositoryAttribute);
        }

        /// <summary>
        /// Moves the i-th path of the child's map forward until it reaches the parent's i-th path,
        /// so new fields start after the ones the parent uses. If the parent's path is at row 2 and
        /// the child's at row 0, Next is called until the child reaches row 2. Then, if the
        /// parent's field index is 5 and the child's is 1, four more Next calls follow. A child
        /// already at or past the parent is not moved.
        /// </summary>
        private void LeadIn(TableAttributesMap attributesMap, TableAttributesMap parentAttributesMap)
        {
            var i = 0;
            foreach (var path in attributesMap.PathList)
            {
                var parentPath = parentAttributesMap.PathList[i];
                while(parentPath.Row > path.Row) path.Next(); 
                var diff = parentPath.FieldIndex - path.FieldIndex;
                while(diff-- > 0) path.Next();

                i++;
            }
        }

        private void FillReferenceAttributes()
        {
            foreach (var entity in _repositiory.Entities)
                FillEntityReferenceAttributes(entity);
        }

        /// <summary>
        /// Visits parents first. For each reference or linked attribute, it first makes sure the
        /// attribute it points at is stored in its owner's schema, recursing into the owner if not.
        /// Simple attributes already exist after the first pass, so this recursion covers a source
        /// that is itself a reference or linked attribute. Repeated visits reach AddToLocalStore
        /// again, which returns without writing when the stored attribute is unchanged.
        /// </summary>
        private void FillEntityReferenceAttributes(IEntity entity)
        {
            if(entity.Parents != null)
                foreach (var entityParent in entity.Parents)
                    FillEntityReferenceAttributes(entityParent);

            foreach (var repositoryAttribute in entity.AllReferencies)
            {
                var sourceAttribute = repositoryAttribute.ReferencedModelPK.SourceAttribute;
                if (!_syncEntitySchems[sourceAttribute.Owner.Name].Attributes.ContainsKey(sourceAttribute.Name))
                    FillEntityReferenceAttributes(sourceAttribute.Owner);

                AddToLocalStore(entity, (IAttribute)repositoryAttribute);
            }

            foreach (var repositoryAttribute in entity.AllAttributes.Where(a => a is ILinkedAttribute))
            {
                var sourceAttribute = ((ILinkedAttribute)repositoryAttribute).SourceAttribute;
                if (!_syncEntitySchems[sourceAttribute.Owner.Name].Attributes.ContainsKey(sourceAttribute.Name))
                    FillEntityReferenceAttributes(sourceAttribute.Owner);

                AddToLocalStore(entity, repositoryAttribute);
            }
        }

        /// <summary>
        /// Runs last, because each list attribute needs the child entity's first key attribute to
        /// be stored already.
        /// </summary>
        private void FillChildAttributes()
        {
            foreach (var repositoryEntity in _repositiory.Entities)
                FillChildAttributes(repositoryEntity);
        }

        private void FillChildAttributes(IEntity entity)
        {
            if (entity.Parents != null)
                foreach (var entityParent in entity.Parents)
                    FillChildAttributes(entityParent);

            foreach (var repositoryChild in entity.AllChilds)
                AddToLocalStore(entity, repositoryChild);
        }

        /// <summary>
        /// Sends children to the list overload; any other member is cast to IAttribute, and the
        /// cast throws for a member that is neither.
        /// </summary>
        private void AddToLocalStore(IEntity entity, IMember member)
        {
            var child = member as IChild;
            if (child != null)
                AddToLocalStore(entity, child);
            else
                AddToLocalStore(entity, (IAttribute)member);
        }

        /// <summary>
        /// Linked is checked before reference, and blob-like or text types become HasBlob; anything
        /// else is Simple. A reference that is a model primary key becomes KeyReference, and a
        /// plain primary key becomes IsKey; a linked attribute never becomes a key.
        /// </summary>
        private void AddToLocalStore(IEntity entity, IAttribute repositoryAttribute)
        {
            var attributeType = repositoryAttribute is ILinkedAttribute ? AttributeTypeEnum.LinkedAttribute :
                repositoryAttribute is IReferenceAttribute ? AttributeTypeEnum.Reference : 
                (repositoryAttribute.Type == DataTypes.BLOB || 
                 repositoryAttribute.Type == DataTypes.ByteArray || 
                 repositoryAttribute.Type == DataTypes.File || 
                 repositoryAttribute.Type == DataTypes.Lob || 
                 repositoryAttribute.Type == DataTypes.Text ||
                 repositoryAttribute.Type == DataTypes.LONGTEXT
                    ) ? AttributeTypeEnum.HasBlob : AttributeTypeEnum.Simple;

            var attributeName = repositoryAttribute.Name;
            long? sourceAttributeId = null;

            var schema = _syncEntitySchems[entity.Name];

            if (attributeType == AttributeTypeEnum.LinkedAttribute)
            {
                var linkedAttribute = ((ILinkedAttribute) repositoryAttribute);
                var sourceAttribute = linkedAttribute.SourceAttribute;
                // The source's owner must already hold the source attribute, otherwise the indexer
                // throws KeyNotFoundException; FillEntityReferenceAttributes arranges this
                // beforehand.
                sourceAttributeId = _syncEntitySchems[sourceAttribute.Owner.Name].Attributes[sourceAttribute.Name].AttributeId;

            } else if (attributeType == AttributeTypeEnum.Reference)
            {
                var referenceAttribute = (IReferenceAttribute) repositoryAttribute;
                // The lookup uses the referenced entity's schema and the name of its primary key's
                // source attribute.
                sourceAttributeId = _syncEntitySchems[referenceAttribute.Entity.Name].Attributes[referenceAttribute.ReferencedModelPK.SourceAttribute.Name].AttributeId;
                if (repositoryAttribute.ModelPrimaryKey)
                    attributeType =  AttributeTypeEnum.KeyReference;
            }
            else if (repositoryAttribute.ModelPrimaryKey)
                attributeType = AttributeTypeEnum.IsKey;

            var attributeDataType = GetDataType(repositoryAttribute.Type);
            // The attribute is stored under EntityIdForMap, so entities mapped onto one id share
            // one attribute set.
            var localAttribute = new LocalAttribute
            {
                EntityId = schema.Entity.EntityIdForMap,
                AttributeDataType = attributeDataType,
                AttributeType = attributeType,
                Name = attributeName,
                SyncMode = SyncModeEnum.None,
                SourceAttributeId = sourceAttributeId,
                BaseAttributeId = GetBaseMemeberId(entity, repositoryAttribute)
            };

            ILocalAttribute exists;

            // The stored id is copied onto the new object so that a following update targets the
            // existing row; an unchanged attribute returns without writing.
            var attributeAlredyExists = schema.Attributes.TryGetValue(localAttribute.Name, out exists);
            if (attributeAlredyExists)
                localAttribute.AttributeId = exists.AttributeId;
            var attributeAlreadyValid = attributeAlredyExists && exists.Equals(localAttribute);

            //действительные поля не заменяем
            if (attributeAlredyExists && attributeAlreadyValid)
                return;

            // A changed or new simple or blob attribute gets field positions here. It reuses its
            // first parent's positions only when the parent's stored attribute is Simple with the
            // same data type; otherwise it takes a fresh slot, even when it already existed.
            if (attributeType == AttributeTypeEnum.Simple || attributeType == AttributeTypeEnum.HasBlob)
            {
                //копируем пути из базового объекта
                if (entity.Parents != null)
                {
                    var entityParent = entity.Parents[0];
                    var parentAttribute = entityParent.GetAttribute(attributeName);
                    if (parentAttribute != null)
                    {
                        var parentLocalAttribute = _syncEntitySchems[entityParent.Name].Attributes.GetByKey(parentAttribute.Name);
                        if (parentLocalAttribute != null 
                            && parentLocalAttribute.AttributeType == AttributeTypeEnum.Simple 
                            && parentLocalAttribute.AttributeDataType == attributeDataType)
                        {
                            localAttribute.FieldName = parentLocalAttribute.FieldName;
                            localAttribute.RowNumber = parentLocalAttribute.RowNumber;
                            localAttribute.ListFieldName = parentLocalAttribute.ListFieldName;
                            localAttribute.ListRowNumber = parentLocalAttribute.ListRowNumber;
                        }
                    }
                }

                if(localAttribute.FieldName == null)
                {
                    // Simple attributes of entities with more than one model key use the MKey map,
                    // other simple attributes the object map, and HasBlob attributes the blob map.
                    // Next is called before reading, so a path's current position is always the
                    // last slot handed out.
                    var path = attributeType == AttributeTypeEnum.Simple
                               ? entity.ModelKeys.Count > 1
                                     ? schema.MKeyObjectAttributeMap[attributeType, attributeDataType]
                                     : schema.ObjectAttributeMap[attributeType, attributeDataType]
                               : schema.BlobObjectAttributeMap[attributeType, attributeDataType];
                    path.Next();
                    localAttribute.FieldName = path.FieldName;
                    localAttribute.RowNumber = path.Row;
                }

                // Members of the ListItem group also get a slot in the list map, unless one was
                // copied from the parent.
                if (localAttribute.ListFieldName == null && repositoryAttribute.IsMemberOfGroup("ListItem"))
                {
                    var path = schema.ObjectListAttributeMap[attributeType, attributeDataType];
                    path.Next();
                    localAttribute.ListFieldName = path.FieldName;
                    localAttribute.ListRowNumber = path.Row;
                }

            }
            else if (attributeType == AttributeTypeEnum.IsKey || attributeType == AttributeTypeEnum.KeyReference)
            {
                var modelKeys = repositoryAttribute.Owner.ModelKeys.ToList();
                // A single key maps to "ObjectID"; with several keys each maps to ObjectID plus
                // its one-based position in the owner's keys, so the third key becomes
                // "ObjectID3".
                localAttribute.FieldName = modelKeys.Count == 1 ? "ObjectID" : String.Format("ObjectID{0}", modelKeys.IndexOf(repositoryAttribute) + 1);
            }

            SaveAttribute(schema, localAttribute, attributeAlredyExists);
        }

        /// <summary>
        /// Saves a child as a List attribute, or as a MultiList when it is many-to-many, pointing
        /// at the first key attribute of the child entity. A child entity with no keys throws
        /// LocalStorageException. When the attribute already exists, its id and detail attributes
        /// are carried over, and it is saved only if new or changed. For many-to-many children,
        /// each detail attribute then takes the next slot of its data type and is inserted or
        /// updated.
        /// </summary>
        private void AddToLocalStore(IEntity entity, IChild child)
        {
            var schema = _syncEntitySchems[entity.Name];
            var many2ManyChild = child as IMany2ManyChild;

            var attributeType = many2ManyChild == null ? AttributeTypeEnum.List : AttributeTypeEnum.MultiList;
            var childEntity = child.Entity;
            
            if (childEntity.ModelKeys.Count == 0)
                throw new LocalStorageException(Log, "У сущности {0} списка {1}.{2} нет ключей", childEntity, entity, child);

            // The child entity's key attribute was stored in the simple pass; a missing one makes
            // the indexer throw.
            var sourceAttributeId = _syncEntitySchems[childEntity.Name].Attributes[childEntity.ModelKeys[0].Name].AttributeId;

            var listAttribute = new LocalListAttribute
            {
                EntityId = schema.Entity.EntityIdForMap,
                AttributeDataType = AttributeDataTypeEnum.Integer,
                AttributeType = attributeType,
                Name = child.Name,
                RowNumber = 0,
                FieldName = null,
                ListFieldName = null,
                ListRowNumber = 0,
                SyncMode = SyncModeEnum.None,
                SourceAttributeId = sourceAttributeId,
                BaseAttributeId = GetBaseMemeberId(entity, child)
            };


            ILocalAttribute exists;

            var attributeAlredyExists = schema.Attributes.TryGetValue(listAttribute.Name, out exists);
            if (attributeAlredyExists)
            {
                listAttribute.AttributeId = exists.AttributeId;
                var existsList = exists as LocalListAttribute;
                if (existsList != null)
                    foreach (var detail in existsList.DetailAttributes)
                        listAttribute.DetailAttributes.Add(detail);
            }

            var attributeAlreadyValid = attributeAlredyExists && exists.Equals(listAttribute);

            //действительные поля не заменяем
            if (!attributeAlredyExists || !attributeAlreadyValid)
                SaveAttribute(schema, listAttribute, attributeAlredyExists);

            if (many2ManyChild != null)
            {
                TableAttributesMap childAttributeMap;
                if (!schema.DetailAttributeMap.TryGetValue(child.Name, out childAttributeMap))
                    childAttributeMap = new TableAttributesMap(2, 2, 2, 2, 0, 0);

                foreach (var detailRepoAttribute in many2ManyChild.DetailAttributes)
                {
                    var path = childAttributeMap[AttributeTypeEnum.Simple, GetDataType(detailRepoAttribute.Type)];
                    path.Next();

                    // ListAttributeId is read after the possible SaveAttribute call, so it holds
                    // the list attribute's id when that call assigned one.
                    var detailAttribute = new LocalDetailAttribute
                    {
                        ListAttributeId = listAttribute.AttributeId,
                        FieldName = path.FieldName,
                        RowNumber = path.Row,
                        Name = detailRepoAttribute.Name
                    };


                    SaveDetailAttribute(schema, listAttribute, detailAttribute);
                }
            }
        }

        /// <summary>
        /// A new attribute is inserted and added to the cache, where Add throws on a duplicate
        /// name. An existing one is updated, replaced in the cache and flags the entity for a
        /// header status reset.
        /// </summary>
        private void SaveAttribute(SyncEntitySchema syncEntitySchema, ILocalAttribute attribute, Boolean update)
        {
            if (!update)
            {
                _storage.Attributes.InsertAttribute(attribute);
                syncEntitySchema.Attributes.Add(attribute.Name, attribute);
            }
            else
            {
                _storage.Attributes.UpdateAttribute(attribute);
                syncEntitySchema.Attributes[attribute.Name] = attribute;
                syncEntitySchema.NeedUpdate = true;
            }
        }

        /// <summary>
        /// Matches detail attributes by name; SingleOrDefault throws if the list already holds two
        /// with the same name. A match is replaced both in storage and in the list, and flags the
        /// entity.
        /// </summary>
        private void SaveDetailAttribute(SyncEntitySchema syncEntitySchema, LocalListAttribute listAttribute, LocalDetailAttribute attribute)
        {
            var update = listAttribute.DetailAttributes.SingleOrDefault(da => da.Name == attribute.Name);

            if (update == null)
            {
                _storage.Attributes.InsertDetailAttribute(attribute);
                listAttribute.DetailAttributes.Add(attribute);
            }
            else
            {
                _storage.Attributes.UpdateDetailAttribute(attribute);
                listAttribute.DetailAttributes.Remove(update);
                listAttribute.DetailAttributes.Add(attribute);
                syncEntitySchema.NeedUpdate = true;
            }
        }

        /// <summary>
        /// For an inherited member, whose owner is a different entity object than the one being
        /// filled, returns the id already stored for it in its owner's schema; for the entity's own
        /// members it returns null. Because parents are processed first, the owner's entry is
        /// normally present.
        /// </summary>
        private Int64? GetBaseMemeberId(IEntity entity, IMember member)
        {
            var one = ((member.Owner == entity) ? null : member);
            return (one != null)
                       ? _syncEntitySchems[one.Owner.Name].Attributes[one.Name].AttributeId
                       : (Int64?)null;
        }
    }
}
