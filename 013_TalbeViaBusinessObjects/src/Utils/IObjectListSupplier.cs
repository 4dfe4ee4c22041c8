/*
 * Declares the supplier side of object lists. A supplier both contains named lists and creates
 * standalone ones. Each list loads either from a schema and constraint or from an attribute group
 * with options, with an async callback and state. IObjectListSupplierEx adds creating, adding and
 * removing single objects per list name.
 */
using System;
using System.Collections.Generic;
using System.Data;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.BusinessObjects.Interfaces.Data;
using TalbeVia.CommonTypes;
using TalbeVia.Repository;
using TalbeVia.CommonTypes.ServerTypes;



namespace TalbeVia.BusinessObjects.Utils
{
    /// <summary>
	/// Собственно поставщик списков из репозитория. Общается с репозиторием через DataLayer, знает о репозитории
	/// </summary>
	public interface IObjectListSupplier : IObjectListContainer, IStandaloneObjectListSupplier
	{
        /// <summary>
        /// Список поставщика по имени.
        /// </summary>
        new IRuntimeObjectList this[string listName] { get; }

        /// <summary>
        /// Both Begin overloads return a handle that EndLoadList later turns into LoadResults,
        /// addressed by list name or by list object.
        /// </summary>
        IAsyncResultEx BeginLoadList (string listName, string loadMode, IConstraint constraint);
        IAsyncResultEx BeginLoadList (IObjectList list, string loadMode, IConstraint constraint);
        /// <summary>
        /// Unlike BeginLoadList, this overload takes a sync flag alongside the callback and state,
        /// so a single call covers both modes.
        /// </summary>
        void LoadList(String listName, ILoadSchema loadSchema, IConstraint constraint, bool sync, EventHandler<AsyncLoadEventArgs> asyncCallback, object asyncState);
        LoadResults EndLoadList (IAsyncResultEx handle);

        IBusinessObjectFactory Factory { get; }

        ISchemaProvider GetListSchema(String listName);
        DataTable GetListTable(String listName);

		/// <summary>
		/// EnsureListMode takes the same arguments as the group-based LoadList below.
		/// </summary>
		void EnsureListMode (String listName, GroupAttributes loadMode, ILoadOptions options, EventHandler<AsyncLoadEventArgs> asyncCallback, object asyncState);

		void LoadList (String listName, GroupAttributes loadMode, ILoadOptions options, EventHandler<AsyncLoadEventArgs> asyncCallback, object asyncState);

		IObjectList GetListDirect (String listName);

		void NullContentAccess (String listName);

		/// <summary>
		/// Проиницализировать список, добавить в кэш в сессионом контексте
		/// </summary>
		void ImportListData(IObjectList list);
		event EventHandler<RefreshListArgs> BeforeListRefresh;

		/// <summary>
		/// Takes the keys to refresh and an optional attribute name, null when omitted, and returns
		/// an async operation result carrying AsyncLoadEventArgs.
		/// </summary>
		TalbeVia.Common.Client.Interfaces.VisualControlInterfaces.IAsyncOperationResult<AsyncLoadEventArgs> RefreshObjects(IModifiableRuntimeObjectList list, bool sync, object state, CompoundKey[] ids, string idAttribute = null);

		void DiscardListData(String listName);

		ISessionContext Context { get; }
	}

	/// <summary>
	/// Creates, loads and releases lists addressed by the list object itself rather than by name,
	/// with the same two load styles as the named lists.
	/// </summary>
	public interface IStandaloneObjectListSupplier
	{
        IModifiableRuntimeObjectList CreateStandaloneList (string name);
        void ReleaseStandaloneList (IModifiableRuntimeObjectList list);

        void LoadList (IModifiableRuntimeObjectList list, ILoadSchema loadSchema, IConstraint constraint, bool sync, EventHandler<AsyncLoadEventArgs> asyncCallback, object asyncState);
        void LoadList (IModifiableRuntimeObjectList list, GroupAttributes loadMode, ILoadOptions options, EventHandler<AsyncLoadEventArgs> asyncCallback, object asyncState);
        void EnsureListMode (IModifiableRuntimeObjectList list, GroupAttributes loadMode, ILoadOptions options, EventHandler<AsyncLoadEventArgs> asyncCallback, object asyncState);
	}

	public interface IObjectListSupplierEx : IObjectListSupplier
	{
		IBusinessObject CreateNewObject(String listName, IEntity entity);
        /// <summary>
        /// The two GetNewObject overloads build an object from either a data row or a compound key.
        /// </summary>
        TalbeVia.BusinessObjects.Interfaces.IBusinessObject GetNewObject (DataRow data);
        TalbeVia.BusinessObjects.Interfaces.IBusinessObject GetNewObject (TalbeVia.CommonTypes.CompoundKey id);

		bool RemoveObject(String listName, IBusinessObject obj);
		
		bool AddObject(String listName, DataRow objRow);
	}

	/// <summary>
	/// Scope of a needed reload: nothing, a whole list or a single object.
	/// </summary>
	public enum NeedsReloadEventScope {None, List, Object};

}
