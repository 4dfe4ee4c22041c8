/*
 * Defines a value-type-like key made of an entity id, an attribute id and four object ids, where
 * two keys are equal exactly when all six numbers match. Equals, the == and != operators and
 * GetHashCode all rely on the same six fields, so equal keys always produce equal hash codes and
 * can be used in dictionaries and hash sets.
 */
using System.Data.SQLite;

using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.BusinessObjects.Utils;
using TalbeVia.Client.CommonTypes;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Offline.Common;
using TalbeVia.Repository;
using TalbeVia.Security;

using log4net;

using TalbeviaOfflineSchema;

using ScheduleKeyInfo = TalbeVia.Client.CommonTypes.ScheduleKeyInfo;
using InitializeArguments = TalbeVia.Client.CommonTypes.InitializeArguments;

namespace TalbeVia.Client.Offline {
  public class ScheduleKey {
    public long EntityID { get; set; }

    public long ObjectID1 { get; set; }

    public long ObjectID2 { get; set; }

    public long ObjectID3 { get; set; }

    public long ObjectID4 { get; set; }

    public long AttributeID { get; set; }

    public override bool Equals(object obj) {
      // Any object that is not a ScheduleKey, including null, is unequal; otherwise the comparison
      // is handed to the == operator.
      return (obj is ScheduleKey) && (this == (ScheduleKey)obj);
    }

    public static bool operator ==(ScheduleKey x, ScheduleKey y) {
      if (ReferenceEquals(x, y)) {
        return true;
      }
      
      // Reaching here means the two references differ, so a single null side makes the keys
      // unequal, while two nulls already returned true above.
      if (ReferenceEquals(x, null) || ReferenceEquals(y, null)) {
        return false;
      }
      
      return (x.EntityID == y.EntityID) &&
             (x.AttributeID == y.AttributeID) &&
             (x.ObjectID1 == y.ObjectID1) &&
             (x.ObjectID2 == y.ObjectID2) &&
             (x.ObjectID3 == y.ObjectID3) &&
             (x.ObjectID4 == y.ObjectID4);
    }

    public static bool operator !=(ScheduleKey x, ScheduleKey y) {
      return !(x == y);
    }

    /// <summary>
    /// Each field's hash is folded in with a multiply-by-397 and XOR, so the result depends on
    /// field order, and keys with the same ids in swapped fields usually hash differently. Because
    /// the properties are settable, changing one after a key is stored in a hash-based collection
    /// changes its hash.
    /// </summary>
    public override int GetHashCode() {
      int hashCode = 0;
      hashCode = (hashCode * 397) ^ EntityID.GetHashCode();
      hashCode = (hashCode * 397) ^ AttributeID.GetHashCode();
      hashCode = (hashCode * 397) ^ ObjectID1.GetHashCode();
      hashCode = (hashCode * 397) ^ ObjectID2.GetHashCode();
      hashCode = (hashCode * 397) ^ ObjectID3.GetHashCode();
      hashCode = (hashCode * 397) ^ ObjectID4.GetHashCode();
      return hashCode;
    }

    public override string ToString() {
      return string.Format(
          "EntityID={0}  ObjectID1={1} ObjectID2={2} ObjectID3={3} ObjectID4={4} AttributeID={5}", EntityID, ObjectID1, ObjectID2, ObjectID3, ObjectID4, AttributeID);
    }
  }  
}
