/*
 * Names local database tables and columns as compile-time string constants, plus one format for
 * numbered key columns. LocalSchemaEnum gives numbered identifiers for the per-table counts of
 * typed fields.
 */
namespace TalbeVia.Client.Offline.Data
{
    /// <summary>
    /// Internal, so these names are visible only inside this assembly.
    /// </summary>
    internal static class LocalConstants
    {
        public const string ObjectHeaderTable = "ObjectHeader";
        public const string ObjectRecordTable = "ObjectRecord";
        public const string ObjectListRecordTable = "ObjectListRecord";
        public const string ObjectRecordExTable = "ObjectRecordEx";
        public const string ObjectReferenceTable = "ObjectReference";
        public const string ObjectListTable = "ObjectList";
        public const string ObjectListDetailTable = "ObjectListDetail";
        public const string MKeyObjectHeaderTable = "MKeyObjectHeader";
        public const string MKeyObjectTable = "MKeyObject";
        public const string MKeyObjectRecordExTable = "MKeyObjectRecordEx";
        public const string MKeyObjectReferenceTable = "MKeyObjectReference";
        public const string ObjectMKeyListTable = "ObjectMKeyList";
        public const string SchedulerTable = "Scheduler";
        public const string SchedulerRequestTable = "Scheduler_Request";
        public const string RequestObjectTable = "Request_Object";
        public const string EntityIdAttr = "EntityID";
        public const string EntityIdForSqlAttr = "EntityIDForSQL";
        public const string EntityIdForMapAttr = "EntityIDForMap";
        public const string ReferencedObjectIdAttr = "ReferencedObjectId";
        public const string ReferencedEntityIdForSqlAttr = "ReferencedEntityIdForSql";
        public const string AttributeIdAttr = "AttributeId";
        /// <summary>
        /// A composite format with one placeholder, so formatting it with 3 yields "ObjectID3".
        /// </summary>
        public const string MKeyObjectIdFormat = "ObjectID{0}";
    }

    /// <summary>
    /// Members are numbered explicitly from 1 to 19, each naming a count for one table and one
    /// field type, so a stored number keeps its meaning if members are reordered.
    /// </summary>
    public enum LocalSchemaEnum
    {
        ListTableCount = 1,
        ObjectRecordIntFieldsCount = 2,
        ObjectRecordStringFieldsCount = 3,
        ObjectRecordDateTimeFieldsCount = 4,
        ObjectRecordGuidFieldsCount = 5,
        ObjectListRecordIntFieldsCount = 6,
        ObjectListRecordStringFieldsCount = 7,
        ObjectListRecordDateTimeFieldsCount = 8,
        ObjectListRecordGuidFieldsCount = 9,
        MKeyIntFieldsCount = 10,
        MKeyStringFieldsCount = 11,
        MKeyDateTimeFieldsCount = 12,
        MKeyGuidFieldsCount = 13,
        ObjectListDetailIntFieldsCount = 14,
        ObjectListDetailStringFieldsCount = 15,
        ObjectListDetailDateTimeFieldsCount = 16,
        ObjectListDetailGuidFieldsCount = 17,
        /// <summary>
        /// The last two members count Blob and Text fields, the two AttributeDataTypeEnum kinds for
        /// which the other tables have no count here.
        /// </summary>
        ObjectRecordExBlobFieldsCount = 18,
        ObjectRecordExTextFieldsCount = 19
    }
}
