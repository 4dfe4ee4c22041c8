/*
 * Wraps a data row as a lockable task type whose read-only Name comes from the row's attributes
 * under the "Name" key.
 */
using System;
using System.Data;

using TalbeVia.Common.Client.Interfaces.BusinessObjectInterfaces;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.BusinessObjects.Base;
using TalbeVia.BusinessObjects.Utils;

namespace TalbeVia.BusinessObjects
{
   [EntityName ("TASKTYPE")]
   [PublicInterface (typeof (IRegularBusinessObject))]
   public sealed class TaskType : LockableObject, IRuntimeTaskType
   {
      /// <summary>
      /// Key that Name uses to look up its value in Attributes.
      /// </summary>
      public const string Attr_Name                                     = "Name";

      #region TaskType implementation

      public string   Name
      {
         get { return Attributes.GetString (Attr_Name)  ; }
      }

      #endregion

      public TaskType (DataRow dataRow) : base (dataRow)
      {
      }

      public int GetNameMaxLength ()
      {
         // Reports no practical length limit for Name, so any caller checking against it accepts
         // any length.
         return Int32.MaxValue;
      }

   }
}
