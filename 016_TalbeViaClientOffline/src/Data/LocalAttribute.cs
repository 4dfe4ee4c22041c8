/*
 * Describes one attribute of an entity in the local offline store, with value equality and a
 * mapping from its data type to a CLR type. Equals and GetHashCode compare only EntityId, Name,
 * AttributeType, AttributeDataType, SyncMode and SourceAttributeId. AttributeId, the row and field
 * placement and the base-entity fields are ignored, so two instances from different rows can
 * compare equal.
 */
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.Helpers;
using System;

namespace TalbeVia.Client.Offline.Data
{
    internal class LocalAttribute : ILocalAttribute, ILocalBaseAttribute
    {
        #region Equals and HashCode
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // The exact type check makes an instance of any derived type compare unequal to a
            // LocalAttribute, even when every compared field matches.
            if (obj.GetType() != typeof(LocalAttribute)) return false;
            return Equals((LocalAttribute)obj);
        }

        public bool Equals(LocalAttribute other)
        {
            if (ReferenceEquals(null, other)) return false;
            if (ReferenceEquals(this, other)) return true;
            // EntityId is a long and is compared directly. Name, the enums and the nullable
            // SourceAttributeId go through equality that accepts null or empty values.
            return other.EntityId == EntityId && 
                Equals(other.Name, Name) && 
                Equals(other.AttributeType, AttributeType) && 
                Equals(other.AttributeDataType, AttributeDataType) && 
                Equals(other.SyncMode, SyncMode)&&
                other.SourceAttributeId.Equals(SourceAttributeId);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Combines the same six fields that Equals compares, so equal instances hash
                // equal. A null Name or SourceAttributeId adds 0, and unchecked lets the repeated
                // multiply by 397 wrap instead of throwing.
                int result = EntityId.GetHashCode();
                result = (result * 397) ^ (Name != null ? Name.GetHashCode() : 0);
                result = (result * 397) ^ AttributeType.GetHashCode();
                result = (result * 397) ^ AttributeDataType.GetHashCode();
                result = (result * 397) ^ SyncMode.GetHashCode();
                result = (result * 397) ^ (SourceAttributeId.HasValue ? SourceAttributeId.Value.GetHashCode() : 0);
                return result;
            }
        }

        public static bool operator ==(LocalAttribute left, LocalAttribute right)
        {
            // Both arguments are LocalAttribute, so this resolves to the static object.Equals. It
            // returns true when both are null, false when only one is, and otherwise calls the
            // override above.
            return Equals(left, right);
        }

        public static bool operator !=(LocalAttribute left, LocalAttribute right)
        {
            return !Equals(left, right);
        } 
        #endregion

        public long AttributeId { get; set; }
        public long EntityId { get; set; }
        public string Name { get; set; }
        public AttributeTypeEnum AttributeType { get; set; }
        public AttributeDataTypeEnum AttributeDataType { get; set; }
        public SyncModeEnum SyncMode { get; set; }
        public int RowNumber { get; set; }
        public string FieldName { get; set; }
        public int ListRowNumber { get; set; }
        public string ListFieldName { get; set; }
        public long? SourceAttributeId { get; set; }
        public long? BaseAttributeId { get; set; }
        public long BaseEntityId { get; set; }

        public Type ValueType
        {
            get
            {
                // Integer maps to long, not int. Blob and Text both map to object, and any other
                // enum value throws ArgumentOutOfRangeException.
                switch (AttributeDataType)
                {
                    case AttributeDataTypeEnum.Integer: return typeof (long);
                    case AttributeDataTypeEnum.String: return typeof (string);
                    case AttributeDataTypeEnum.Guid: return typeof (Guid);
                    case AttributeDataTypeEnum.DateTime: return typeof (DateTime);
                    case AttributeDataTypeEnum.Blob: return typeof (object);
                    case AttributeDataTypeEnum.Text: return typeof (object);
                        default : throw new ArgumentOutOfRangeException();
                }
            }
        }
    }
}
