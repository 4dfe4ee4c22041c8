/*
 * Puts a typed view over the untyped SimpleObjectList for business objects of type T. Construction
 * goes straight to the base list. Enumeration, both Select overloads and the key indexer use the
 * base results and adapt them to T, either by wrapping them in IListCast or by casting them
 * directly.
 */
using System.Collections;
using System.Collections.Generic;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.BusinessObjects.Interfaces.Queries;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Repository;

namespace TalbeVia.BusinessObjects.Utils
{
    public class SimpleObjectList<T> : SimpleObjectList, IObjectList<T>

        where T : class, IBusinessObject
    {
        public SimpleObjectList(IObjectListSupplier supplier, string name, string loadMode, string type, IRepositoryManager repositoryManager)
            : base(supplier, name, loadMode, type, repositoryManager)
        {
        }

        #region INTERFACES Implementations

        public IEnumerator<T> GetEnumerator()
        {
            return new ObjectListEnumerator<T>(this);
        }

        public IList<T> Select(string query, params object[] args)
        {
            return new IListCast<IBusinessObject, T>(base.Select(query, args));
        }
		public IList<T> Select(IQueryCriteria query, ValueCompareOptions options)
		{
			return new IListCast<IBusinessObject,T>(base.Select(query, options));
		}
        #endregion INTERFACES Implementations

        #region PUBLIC
        public new T this[TalbeVia.CommonTypes.CompoundKey objectID]
        {
            get
            {
                // A null result stays null, but a stored object that is not a T throws
                // InvalidCastException.
                return (T)base[objectID];
            }
        }
        #endregion PUBLIC

    }
}
