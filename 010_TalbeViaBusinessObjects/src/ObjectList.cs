using System;
using System.Collections;
using System.Collections.Generic;

using TalbeVia.BusinessObjects.Base;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.BusinessObjects.Interfaces.Queries;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.Utils;

using log4net;

namespace TalbeVia.BusinessObjects
{
	/// <summary>
	/// Contains list of instances of concrete <see cref="IBusinessObject"/>.
	/// </summary>
	/// <remarks>
    /// This class contains generic <see cref="ObjectList{T}"/> class,
    /// which also implements <see cref="IObjectList{T}"/> interface that
    /// enables strong typing of returning lists,
    /// for example: <code>TalbeVia.CoreObjects.Document.DocumentManager.GetAll();</code>
    /// <para>
	/// Most of lists are filled with all values at the first use (after 
    /// connecting to server database). Some huge lists can fill only basic
    /// parameters (ID, Name, Short Name) and others as they are needed.
	/// </para>
	/// </remarks>
	public class ObjectList<T> : ObjectList, IObjectList<T> where T : class, IBusinessObject
    {
        #region Construction and initialization

		/// <summary>
		/// Should not be used, initializes a new instance of the <see cref="ObjectList&lt;T>"/>.
		/// </summary>
		/// <param name="objectData"><see cref="System.Data.DataRow"/> history record</param>
		/// <remarks>This constructor is for serialization only, it has low performance.</remarks>
		protected ObjectList(System.Data.DataRow objectData) : base(objectData)
		{
        }

		/// <summary>
		/// Should not be used, initializes a new instance of the <see cref="ObjectList&lt;T>"/>.
		/// </summary>
		/// <param name="objectData"><see cref="System.Data.DataRow"/> history record</param>
		/// <param name="initializeObject"><b>true</b> to initialize, <b>false</b> otherwise</param>
		/// <remarks>This constructor is for serialization only, it has low performance.</remarks>
		protected ObjectList(System.Data.DataRow objectData, Boolean initializeObject) : base(objectData, initializeObject)
		{
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ObjectList&lt;T>"/>.
        /// </summary>
        /// <param name="objectID">unique identifier in the database </param>
        protected ObjectList(Int64 objectID) : base(objectID)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ObjectList&lt;T>"/>.
        /// </summary>
        /// <param name="objectID">unique identifier in the database </param>
        /// <param name="initializeObject">if set to <c>true</c>, object will be initialized with server data.</param>
        protected ObjectList(Int64 objectID, bool initializeObject)
            : base(objectID, initializeObject)
        {}
        #endregion

        #region Properties

        /// <summary>
        /// Returns unique name of this object list
        /// </summary>
        protected override string ListName
		{
			// The list name is taken from the object's own Name, so two lists with the same Name
			// share one list name.
			get { return this.Name; }
		}
		#endregion

        #region methods

        /// <summary>
        /// Creates new object that can be added to this list
        /// </summary>
        /// <returns>instance of business object that can be added to this list</returns>
        public new T CreateNewObject()
        {
            // The base creates the object. An explicit cast throws InvalidCastException if the
            // base returns something that is not a T. The hiding "new" means callers through the
            // base type still get the untyped object.
            return (T)base.CreateNewObject();
        }

		/// <summary>
		/// Enumerate over list of objects
		/// </summary>
		/// <returns>Returns IEnumerator for enumerating list. This is typesafe function, returning IEnumerator&lt;T&gt;</returns>
		public new IEnumerator<T> GetEnumerator()
		{
			// This cast succeeds only if the base enumerator also implements IEnumerator<T>.
			// Otherwise it throws InvalidCastException instead of yielding an empty or partial
			// sequence.
			return (IEnumerator<T>)base.GetEnumerator();
        }

        #endregion

        #region IObjectList<T> Members

        /// <summary>
        /// Gets the specified item in list as object.
        /// </summary>
        /// <param name="objectID">ObjectID of object in list database.</param>
        /// <returns>Business Object</returns>
        public new T this[CompoundKey objectID]
        {
            // A null from the base passes through the cast unchanged. A non-null item of another
            // type throws InvalidCastException.
            get { return (T)base[objectID]; }
        }

        /// <summary>
        /// Select items from database and return them as list of items.
        /// </summary>
        /// <param name="query">Select query to database</param>
        /// <param name="args">Dynamic parameters for query to database.</param>
        /// <returns>List of items filtered by query.</returns>
        public new IList<T> Select(string query, params object[] args)
        {
            // The base result must itself implement IList<T>. A plain IList would make this cast
            // throw, not convert element by element.
            return (IList<T>)base.Select(query, args);
        }

        #endregion

        /// <summary>
        /// Filter list instance by <see cref="IQueryCriteria"/> object.
        /// </summary>
        /// <param name="query">
        /// Query criteria for filtering object list against client defined criteria.
        /// </param>
        /// <param name="options">
        /// <paramref name="query"/> comparison options. 
        /// See <see cref="ValueCompareOptions"/> remarks.
        /// </param>
        /// <returns>
        /// A subset of list that satisfy the predicate defined by Criteria clause.
        /// </returns>
        public new IList<T> Select(IQueryCriteria query, ValueCompareOptions options)
        {
            // Filtering happens in the base. This only narrows the result type, with the same cast
            // rule as the string-query overload.
            return (IList<T>) base.Select(query, options);
        }
    }
}
