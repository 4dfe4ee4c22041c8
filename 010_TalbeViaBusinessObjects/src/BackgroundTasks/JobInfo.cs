/*
 * Holds a Job as plain values: supplier UID, supplier object type, list name and child lists.
 * GetJob later rebuilds a Job from them against an object manager. Equals and GetHashCode use only
 * the supplier UID and the list name, with case ignored. So two infos that differ only in child
 * lists or letter case are equal. ToString renders a compact "[entity/id,list]" form.
 */
using System;
using System.Collections.Generic;
using TalbeVia.BusinessObjects.Interfaces;
using log4net;
using System.Reflection;
using System.Text;
using System.Linq;
using TalbeVia.BusinessObjects.Utils;
using TalbeVia.CommonTypes.Utils;

namespace TalbeVia.BusinessObjects.BackgroundTasks
{

    /// <summary>
    /// Сведения об операции.
    /// </summary>
    public sealed class JobInfo
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private readonly Guid _supplierId;
        private readonly string _supplierEntity;
        private string _listName;
        private readonly ICollection<string> _childLists;

        public JobInfo(Job job)
        {
            _supplierId = job.Supplier.UID;
            _supplierEntity = CommonUtils.Cast<IBusinessObject>(job.Supplier).ObjectType;
            _listName = job.ListName;
            _childLists = job.ChildLists;
        }

        public Guid SupplierId
        {
            get { return _supplierId; }
        }

        public string SupplierEntityName
        {
            get { return _supplierEntity; }
        }

        public string ListName
        {
            get { return _listName; }
        }

        public ICollection<string> ChildLists
        {
            get { return _childLists; }
        }


        public Job GetJob(IObjectManager manager)
        {
            IObjectListSupplier supplier;
            // The vocabularies supplier is taken directly from the manager rather than looked up
            // by key.
            if (SupplierEntityName == "VOCABULARIESLIST")
                supplier = CommonUtils.Cast<IObjectListSupplier>(manager.Vocabularies);
            else
            {
                try
                {
                    // Other suppliers are loaded by a compound key made from the UID. Any failure
                    // is logged and GetJob returns null, so callers must handle a null job.
                    supplier = CommonUtils.Cast<IObjectListSupplier>(manager.GetBusinessObject((CommonTypes.CompoundKey)SupplierId, SupplierEntityName));
                }
                catch (Exception ex)
                {
                    log.Warn("Faile", ex);
                    return null;
                }
            }

            // Child lists are passed only when there are some; otherwise the two-argument Job
            // constructor is used.
            if (ChildLists.Count > 0)
                return new Job(supplier, ListName, ChildLists.ToArray());
            else
                return new Job(supplier, ListName);
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder(128);
            ToString(sb);
            return sb.ToString();
        }

        public override int GetHashCode()
        {
            // XOR of the supplier hash and a case-insensitive hash of the list name. This matches
            // Equals, so equal infos hash alike.
            return SupplierId.GetHashCode() ^ StringComparer.OrdinalIgnoreCase.GetHashCode(ListName);
        }

        public override bool Equals(object obj)
        {
            JobInfo that = obj as JobInfo;
            if (that == null)
                return false;
            else
                return SupplierId == that.SupplierId && StringComparer.OrdinalIgnoreCase.Compare(ListName, that.ListName) == 0;
        }

        /// <summary>
        /// Example: the vocabularies supplier with list "Cities" gives "[VOCABULARIESLIST,Cities]".
        /// Other suppliers add "/" and the UID converted to a long before the comma.
        /// </summary>
        public void ToString(StringBuilder sb)
        {
            sb.Append("[");
            sb.Append(SupplierEntityName);
            if (SupplierEntityName != "VOCABULARIESLIST")
            {
                sb.Append('/');
                sb.Append(CommonUtils.ConvertToLong(SupplierId));
            }
            sb.Append(",");
            sb.Append(ListName);
            sb.Append("]");
        }
    }
}
