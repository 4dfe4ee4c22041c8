/*
 * Typed layer over the non-generic ModifiableObjectList: each member calls the base implementation
 * and converts its result to T or IList<T>, so callers get one business object type without
 * casting. Two helpers sit beside it: extension methods that read a NeedsReloadEventScope value as
 * switches for list and object reload events, and a DelegateStorage variant that turns
 * UnsubscribeAfterFire on.
 */
using System;
using System.Data;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.BusinessObjects.Interfaces.Queries;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.Utils;

namespace TalbeVia.BusinessObjects.Utils
{
    public class ModifiableObjectList<T> : ModifiableObjectList, IModifiableList<T> where T : class, IBusinessObject
    {
        #region Конструктор

        /// <summary>
        /// All arguments pass unchanged to the base constructor; this class adds no state of its
        /// own.
        /// </summary>
        public ModifiableObjectList(IObjectListSupplier supplier, string name, string loadMode, string type, Repository.IRepositoryManager repositoryManager) : base(supplier, name, loadMode, type, repositoryManager)
        {
        }

        #endregion

        #region Реализация IObjectList<T>
        
        public new T CreateNewObject()
        {
            return CommonUtils.Cast<T>(base.CreateNewObject(), true);
        }
        public new T CreateNewObject(Repository.IEntity entity)
        {
            return CommonUtils.Cast<T>(base.CreateNewObject(entity), true);
        }
        /// <summary>
        /// Enumerates through ObjectListEnumerator&lt;T&gt;, which walks the rows of the list's
        /// content and asks this list for the object of each row.
        /// </summary>
        public new System.Collections.Generic.IEnumerator<T> GetEnumerator()
        {
            return new ObjectListEnumerator<T>(this);
        }
        T IObjectList<T>.this[CompoundKey objectID]
        {
            get { return (T)base[objectID]; }
        }
        /// <summary>
        /// The explicit cast throws InvalidCastException if the base Select returns something that
        /// is not an IList&lt;T&gt;.
        /// </summary>
        public new System.Collections.Generic.IList<T> Select(string query, params object[] args)
        {
            return (System.Collections.Generic.IList<T>)base.Select(query, args);
        }

        public new System.Collections.Generic.IList<T> Select(IQueryCriteria query, ValueCompareOptions options) 
        {
            return (System.Collections.Generic.IList<T>)base.Select(query, options);
        }


        #endregion Реализация IObjectList<T>
    }

    public static class NeedsReloadEventScopeExtender
    {
        /// <summary>
        /// True for every scope except None, so Object turns on both list and object events.
        /// </summary>
        public static bool IsListEventEnabled(this NeedsReloadEventScope option)
        {
            return option != NeedsReloadEventScope.None;
        }
        public static bool IsObjectEventEnabled(this NeedsReloadEventScope option)
        {
            return option == NeedsReloadEventScope.Object;
        }
    }

    public class FireOnceDelegateStorage : DelegateStorage
    {
        public FireOnceDelegateStorage() : base() { }
        public FireOnceDelegateStorage(object syncRoot) : base(syncRoot) { }

        protected override bool UnsubscribeAfterFire
        {
            get { return true; }
        }
    }
}
