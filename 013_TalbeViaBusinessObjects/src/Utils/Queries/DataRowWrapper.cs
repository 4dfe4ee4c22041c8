/*
 * Wraps a DataRow so that callers can read only the members that were requested for it. Each typed
 * getter first checks the name against the requested set and then converts the cell through an As…
 * extension. The optional entity supplies the name that an IObjectManager uses to find or build a
 * business object for the row. Equality and hashing follow the wrapped DataRow instance.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Reflection;
using log4net;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.BusinessObjects.Interfaces.Exceptions;
using TalbeVia.BusinessObjects.Interfaces.Queries;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.CommonTypes;
using TalbeVia.Repository;

namespace TalbeVia.BusinessObjects.Utils.Queries
{
    public class DataRowWrapper : IDataRow
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private DataRow _row;
        /// <summary>
        /// The set is stored by reference, so any later change the owner makes to it also changes
        /// what Check allows.
        /// </summary>
        private HashSet<string> _members;
        private IEntity _entity;
        /// <summary>
        /// Leaves _entity null. FindBusinessObject and GetBusinessObject need the three-argument
        /// constructor.
        /// </summary>
        public DataRowWrapper(DataRow row, HashSet<string> members)
        {
            _row = row;
            _members = members;
        }
        /// <summary>
        /// Для создания объекта доступа
        /// </summary>
        public DataRowWrapper(DataRow row, HashSet<string> members, IEntity entity)
            : this(row, members)
        {
            _entity = entity;
        }

        public object GetObject(string member)
        {
            // The check runs before any read, so asking for a member that was not requested throws
            // QueryException even when the column exists in the row.
            Check(member);
            return _row.AsObject(member);
        }
        public string GetString(string member)
        {
            Check(member);
            return _row.AsString(member);
        }
        public byte[] GetBytes(string member)
        {
            Check(member);
            return _row.AsBytes(member);
        }
        public int GetInt(string member)
        {
            Check(member);
            return _row.AsInt(member);
        }
        public DateTime GetDate(string member)
        {
            Check(member);
            return _row.AsDate(member);
        }
        public Guid GetGuid(string member)
        {
            Check(member);
            return _row.AsGuid(member);
        }
        public long GetLong(string member)
        {
            Check(member);
            return _row.AsLong(member);
        }
        /// <summary>
        /// Hands the wrapped row and the entity name to the manager. What happens when no object
        /// exists is decided by the manager.
        /// </summary>
        public IBusinessObject FindBusinessObject(IObjectManager manager)
        {
            return manager.FindBusinessObject(_row, _entity.Name);
        }
        public IBusinessObject GetBusinessObject(IObjectManager manager)
        {
            return manager.GetBusinessObject(_row, _entity.Name);
        }
        private void Check(string member)
        {
            if (!_members.Contains(member))
                throw new QueryException(log, "Атрибут [{0}] не был запрошен", member);
        }

        public override bool Equals(object obj)
        {
            // Two wrappers are equal when they wrap the same DataRow instance, whatever their
            // member sets or entities.
            if (obj as DataRowWrapper == null)
                return false;
            return ReferenceEquals(_row, (obj as DataRowWrapper)._row);
        }


        public override int GetHashCode()
        {
            // Uses the row's own hash, which stays consistent with the reference-based Equals.
            return _row.GetHashCode();
        }
        
        public CompoundKey GetPrimaryKey()
        {
            // A detached row belongs to no table and so has no key to extract, which is why it
            // returns null.
            if (_row.RowState == DataRowState.Detached)
                return null;
            return _row.ExtractKey();
        }
    }
}
