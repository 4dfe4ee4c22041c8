/*
 * Describes the metadata of a locally stored attribute. ILocalAttribute extends the row-and-field
 * location in ILocalBaseAttribute with identifiers, kind, data type, sync mode, list location and
 * optional source and base ids. The two enums below give the kinds and the data types.
 */
using System;

namespace TalbeVia.Client.Offline.Data
{
    public interface ILocalBaseAttribute
    {
        int RowNumber { get; set; }
        string FieldName { get; set; }
        string Name { get; set; }
    }
    
    public interface ILocalAttribute : ILocalBaseAttribute
    {
        long AttributeId { get; set; }
        long EntityId { get; set; }
        AttributeTypeEnum AttributeType { get; set; }
        AttributeDataTypeEnum AttributeDataType { get; set; }
        Type ValueType { get; }
        SyncModeEnum SyncMode { get; set; }
        int ListRowNumber { get; set; }
        string ListFieldName { get; set; }
        long? SourceAttributeId { get; set; }
        long? BaseAttributeId { get; set; }
        long BaseEntityId { get; set; }
    }
    
    /// <summary>
    /// Members carry explicit numbers 1 to 8, so reordering them keeps each stored number.
    /// </summary>
    public enum AttributeTypeEnum
    {
        Simple = 1,
        HasBlob = 2,
        Reference = 3,
        LinkedAttribute = 4,
        List = 5,
        MultiList = 6,
        IsKey = 7,
        KeyReference = 8,
    }

    /// <summary>
    /// Values follow declaration order from 0, so inserting a member shifts every later number.
    /// </summary>
    public enum AttributeDataTypeEnum
    {
        Integer,

        String,

        Guid,

        DateTime,

        Blob,

        Text
    }
}
