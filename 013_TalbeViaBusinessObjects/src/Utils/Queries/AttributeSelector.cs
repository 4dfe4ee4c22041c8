/*
 * Presents the rows returned by a query builder for a fixed list of member names as a read-only
 * list of IDataRow. The query runs lazily: the first read through enumeration, Count, Contains,
 * CopyTo, IndexOf or the indexer calls Select. That result is cached until Select is called again.
 * IsReadOnly reports true.
 */
using System.Reflection;
using log4net;
using System;
using System.Collections.Generic;
using System.Linq;
using TalbeVia.BusinessObjects.Interfaces.Exceptions;
using TalbeVia.BusinessObjects.Interfaces.Queries;
using TalbeVia.Common.Client.Interfaces.BusinessObjectInterfaces.Queries;

namespace TalbeVia.BusinessObjects.Utils.Queries
{
    public class AttributeSelector : IAttributeSelector
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        IQueryBuilder _builder;
        /// <summary>
        /// Null until the first Select. It is replaced each time Select runs.
        /// </summary>
        IList<IDataRow> _table;
        string[] _members;
        /// <summary>
        /// Rejects a null or empty member list with a QueryException. The builder argument is
        /// stored without any check.
        /// </summary>
        public AttributeSelector(IQueryBuilder builder, string[] members)
        {
            if (members == null || members.Length == 0)
                throw new QueryException(log, "Список запрошенных атрибутов пуст");
            _builder = builder;
            _members = members;
        }

        /// <summary>
        /// Every read member goes through this property, so an instance that is never read never
        /// queries the builder.
        /// </summary>
        private IList<IDataRow> Table
        {
            get
            {
                if (_table == null)
                    Select();
                return _table;
            }
        }

        #region IEnumerable<IDataRow> Members

        public IEnumerator<IDataRow> GetEnumerator()
        {
            return Table.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion

        #region ICollection<IDataRow> Members

        void ICollection<IDataRow>.Add(IDataRow item)
        {
            throw new NotImplementedException();
        }

        void ICollection<IDataRow>.Clear()
        {
            throw new NotImplementedException();
        }

        bool ICollection<IDataRow>.Contains(IDataRow item)
        {
            return Table.Contains(item);
        }

        void ICollection<IDataRow>.CopyTo(IDataRow[] array, int arrayIndex)
        {
            Table.CopyTo(array, arrayIndex);
        }

        bool ICollection<IDataRow>.Remove(IDataRow item)
        {
            throw new NotImplementedException();
        }

        int ICollection<IDataRow>.Count
        {
            get { return Table.Count; }
        }

        bool ICollection<IDataRow>.IsReadOnly
        {
            // Reports read-only so collection consumers treat the selector as a fixed result set.
            get { return true; }
        }

        #endregion

        #region IList<IDataRow> Members

        int IList<IDataRow>.IndexOf(IDataRow item)
        {
            return Table.IndexOf(item);
        }

        void IList<IDataRow>.Insert(int index, IDataRow item)
        {
            throw new NotImplementedException();
        }

        void IList<IDataRow>.RemoveAt(int index)
        {
            throw new NotImplementedException();
        }

        IDataRow IList<IDataRow>.this[int index]
        {
            get
            {
                return Table[index];
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        #endregion

        #region IAttributeSelector Members

        /// <summary>
        /// Always calls SelectMembers again and replaces the cache. It returns the selector itself
        /// rather than the raw list, so callers keep the member-checked, lazily backed view.
        /// </summary>
        public IList<IDataRow> Select()
        {
            _table = _builder.SelectMembers(_members);
            return this;
        }
        #endregion
    }
}
