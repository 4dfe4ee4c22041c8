/*
 * Identifies a business object by its type name plus a compound key, with value equality. Two
 * instances with the same type and key compare equal and hash alike, so they can serve as
 * dictionary or set keys. Both public constructors go through Initialize, which sets the two
 * properties once. The properties have private setters, so a key does not change after
 * construction.
 */
using System;
using TalbeVia.CommonTypes;


namespace TalbeVia.BusinessObjects.Interfaces
{
   
    [Serializable]
    public sealed class BusinessObjectKey : IEquatable<BusinessObjectKey>
    {
      
        public BusinessObjectKey(string objectType, CompoundKey key)
        {
            Initialize(objectType, key);
        }

        private void Initialize(string objectType, CompoundKey key)
        {
           ObjectType = objectType;
           Key = key;
        }

        public BusinessObjectKey(IBusinessObject obj)
        {
           // The cast throws InvalidCastException when obj does not implement IMultiKeyObject, and
           // a null obj throws NullReferenceException.
           Initialize(obj.ObjectType, ((IMultiKeyObject) obj).ModelKey);
        }

        public string ObjectType { get; private set; }
        public CompoundKey Key { get; private set; }

        public override string ToString()
        {
            // For example, type "Doc" and a key whose own ToString gives "K" produce "[Doc#K]".
            return string.Format("[{0}{1}{2}]", ObjectType, '#', Key);
        }


        public override int GetHashCode()
        {
            // Combines both parts with XOR, so a null ObjectType or Key throws here.
            return ObjectType.GetHashCode() ^ Key.GetHashCode();
        }


        public override bool Equals(Object obj)
        {
            return Equals(obj as BusinessObjectKey);
        }


        public bool Equals(BusinessObjectKey other)
        {
            if (ReferenceEquals(other, this))
            {
                return true;
            }

            if (ReferenceEquals(other, null))
            {
                return false;
            }

            // Both parts must match, and the string comparison is ordinal and case-sensitive.
            return ObjectType.Equals(other.ObjectType)
                && Key.Equals(other.Key);
        }


        public static bool operator ==(BusinessObjectKey key1, BusinessObjectKey key2)
        {
            if (ReferenceEquals(key1, key2))
            {
                return true;
            }

            // Both-null was already handled above, so a null left side with a non-null right side
            // is unequal.
            if (ReferenceEquals(key1, null))
            {
                return false;
            }

            return key1.Equals(key2);
        }

        public static bool operator !=(BusinessObjectKey key1, BusinessObjectKey key2)
        {
            return !(key1 == key2);
        }
    }
}
