using System;
using System.Collections.Generic;
using System.Text;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.BusinessObjects.Utils;
using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.CommonTypes.Utils;

namespace TalbeVia.BusinessObjects.BackgroundTasks
{
    /// <summary>
    /// Операция фоновой загрузки: список ListName поставщика Supplier, загружаемый в режиме LoadMode,
    /// и имена вложенных списков, которые загружаются после него.
    /// </summary>
    public sealed class Job
    {
        private readonly IObjectListSupplier _supplier;
        private readonly string _listName;
        private readonly ICollection<string> _childLists;

        public Job(IObjectListSupplier supplier, string listName, params string[] childLists)
        {
            _supplier = supplier;
            _listName = listName;
            _childLists = Array.AsReadOnly(childLists ?? new string[0]);
        }

        public IObjectListSupplier Supplier
        {
            get { return _supplier; }
        }

        public string ListName
        {
            get { return _listName; }
        }

        public ICollection<string> ChildLists
        {
            get { return _childLists; }
        }

        /// <summary>
        /// Jobs load lists in Minimal mode; only such lists get their nested lists queued.
        /// </summary>
        public GroupAttributes LoadMode
        {
            get { return GroupAttributes.Minimal; }
        }

        /// <summary>
        /// The supplier's list, or null if the supplier has no list of that name.
        /// </summary>
        public IObjectList GetObjectList()
        {
            return _supplier.GetListDirect(_listName);
        }

        /// <summary>
        /// Same key as JobInfo: supplier id plus a case-insensitive list name.
        /// </summary>
        public override int GetHashCode()
        {
            return _supplier.UID.GetHashCode() ^ StringComparer.OrdinalIgnoreCase.GetHashCode(_listName);
        }

        public override bool Equals(object obj)
        {
            Job that = obj as Job;
            if (that == null)
                return false;
            return _supplier.UID == that._supplier.UID && StringComparer.OrdinalIgnoreCase.Compare(_listName, that._listName) == 0;
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder(128);
            ToString(sb);
            return sb.ToString();
        }

        /// <summary>
        /// Writes the job as JobInfo does, e.g. "[VOCABULARIESLIST,Cities]" or "[DOCUMENT/12,Files]".
        /// </summary>
        public void ToString(StringBuilder sb)
        {
            string entity = CommonUtils.Cast<IBusinessObject>(_supplier).ObjectType;
            sb.Append("[");
            sb.Append(entity);
            if (entity != "VOCABULARIESLIST")
            {
                sb.Append('/');
                sb.Append(CommonUtils.ConvertToLong(_supplier.UID));
            }
            sb.Append(",");
            sb.Append(_listName);
            sb.Append("]");
        }
    }
}
