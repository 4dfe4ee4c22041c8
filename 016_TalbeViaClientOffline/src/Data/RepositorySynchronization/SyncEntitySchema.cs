using System;
using System.Collections.Generic;

namespace TalbeVia.Client.Offline.Data.RepositorySynchronization
{
    /// <summary>
    /// Ties one local entity to the column layouts of its storage tables; each map is sized from
    /// counts held by the schema controller.
    /// </summary>
    internal class SyncEntitySchema : ICloneable
    {

        /// <summary>
        /// Used only by Clone, which fills every field itself.
        /// </summary>
        private SyncEntitySchema () 
        {

        }

        private LocalEntity _entity;
        /// <summary>
        /// Схема атрибутов
        /// </summary>
        private TableAttributesMap _objectAttributeMap;
        /// <summary>
        /// Схема атрибутов
        /// </summary>
        private TableAttributesMap _objectListAttributeMap;
        /// <summary>
        /// Схема атрибутов для ключа 
        /// </summary>
        private TableAttributesMap _mKeyObjectAttributeMap;
        /// <summary>
        /// Схема атрибутов для BlobOblect
        /// </summary>
        private TableAttributesMap _blobObjectAttributeMap;

        /// <summary>
        /// Схема атрибутов для ObjectListDetail для сущностей - ссылочных или встроенных.
        /// </summary>
        private Dictionary<string, TableAttributesMap> _objectListDetailAttributeMap = new Dictionary<string, TableAttributesMap>();

        /// <summary>
        /// Создает копию схемы, разделяющую с исходной сущность, атрибуты и схемы таблиц.
        /// </summary>
        public object Clone()
        {
            // Shallow copy: the maps, the attribute dictionary and the detail dictionary are the
            // same instances, so changing one through the copy changes the source too.
            var syncEntitySchema = new SyncEntitySchema()
            {
                _entity = _entity,
                _attributes = _attributes,
                _objectListAttributeMap = _objectListAttributeMap,
                _objectAttributeMap = _objectAttributeMap,
                _mKeyObjectAttributeMap = _mKeyObjectAttributeMap,
                _blobObjectAttributeMap = _blobObjectAttributeMap,
                _objectListDetailAttributeMap = _objectListDetailAttributeMap
            };
            // NeedUpdate is not copied, so a clone always starts with it false.
            return syncEntitySchema;
        }

        public SyncEntitySchema(LocalEntity entity, LocalSchemaController schems)
        {
            this._entity = entity;
            // The object table holds only int, string, guid and date-time columns, so the blob and
            // text counts are zero.
            _objectAttributeMap = new TableAttributesMap (schems.GetSchemaInfo(LocalSchemaEnum.ObjectRecordIntFieldsCount), schems.GetSchemaInfo(LocalSchemaEnum.ObjectRecordStringFieldsCount), 
                schems.GetSchemaInfo(LocalSchemaEnum.ObjectRecordGuidFieldsCount), schems.GetSchemaInfo(LocalSchemaEnum.ObjectRecordDateTimeFieldsCount), 0, 0);
            _objectListAttributeMap = new TableAttributesMap(schems.GetSchemaInfo(LocalSchemaEnum.ObjectListRecordIntFieldsCount), schems.GetSchemaInfo(LocalSchemaEnum.ObjectListRecordStringFieldsCount), 
                schems.GetSchemaInfo(LocalSchemaEnum.ObjectListRecordGuidFieldsCount), schems.GetSchemaInfo(LocalSchemaEnum.ObjectListRecordDateTimeFieldsCount), 0, 0);
            // The blob table is the reverse case: it holds only blob and text columns, so the four
            // scalar counts are zero.
            _blobObjectAttributeMap = new TableAttributesMap(0, 0, 0, 0, schems.GetSchemaInfo(LocalSchemaEnum.ObjectRecordExBlobFieldsCount), schems.GetSchemaInfo(LocalSchemaEnum.ObjectRecordExTextFieldsCount));
            // The key table uses its own MKey counts and has no blob or text columns either.
            _mKeyObjectAttributeMap = new TableAttributesMap(schems.GetSchemaInfo(LocalSchemaEnum.MKeyIntFieldsCount), schems.GetSchemaInfo(LocalSchemaEnum.MKeyStringFieldsCount), schems.GetSchemaInfo(LocalSchemaEnum.MKeyGuidFieldsCount),
                schems.GetSchemaInfo(LocalSchemaEnum.MKeyDateTimeFieldsCount), 0, 0);
        }

        /// <summary>
        ///  Схема атрибутов для blob-объекта.
        /// </summary>
        public TableAttributesMap BlobObjectAttributeMap
        {
            get { return _blobObjectAttributeMap; }
        }

        /// <summary>
        ///  Схема атрибутов для объекта типа object-list, без учета его subentity.
        /// </summary>
        public TableAttributesMap ObjectListAttributeMap
        {
            get { return _objectListAttributeMap;}
        }
        
        /// <summary>
        /// Схема атрибутов основного объекта / object-data.
        /// </summary>
        public TableAttributesMap ObjectAttributeMap
        {
            get { return _objectAttributeMap; }
        }
        /// <summary>
        /// Схема атрибутов объекта первичного ключа.
        /// </summary>
        public TableAttributesMap MKeyObjectAttributeMap
        {
            get { return _mKeyObjectAttributeMap; }
        }

        /// <summary>
        ///  Схема атрибутов объекта Details для ObjectList.
        /// </summary>
        public Dictionary<string, TableAttributesMap> DetailAttributeMap { get { return _objectListDetailAttributeMap; } }

        /// <summary>
        /// сущность   которой по схеме объекты  json соответствуют таблице BlobObject
        /// </summary>
        public LocalEntity Entity { get { return _entity; } set { _entity = value; } }

        /// <summary>
        /// An automatic property with no default, so it stays false until something sets it.
        /// </summary>
        public bool NeedUpdate { get; set; }

        /// <summary>
        /// всем  атрибутам  присвоено позиции в  таблицах объектов и указаны  имена 
        /// </summary>
        public Dictionary<string, ILocalAttribute> Attributes { get { return _attributes; } set { _attributes = value; } }

        /// <summary>
        /// Starts empty rather than null, so a new schema can be read before any attributes are
        /// assigned; the setter may still replace it with null.
        /// </summary>
        private Dictionary<string, ILocalAttribute> _attributes = new Dictionary<string, ILocalAttribute>();
    }
}
