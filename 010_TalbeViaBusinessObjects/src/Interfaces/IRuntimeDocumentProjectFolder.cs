/*
 * Declares the contract for a runtime document project folder, which is a business object combined
 * with folder behaviour. It covers the folder tree (parent, subfolders, documents and shortcuts)
 * and a set of rights checks. It adds Windows Forms drag-and-drop hooks, named child lists that
 * can be loaded, refreshed and queried, and locking, storing and deleting. Most server operations
 * come in two forms: a blocking call, and a Begin/Cancel/End trio that shares one IAsyncResultEx
 * handle. Callers must pass the handle that a Begin method returned to the matching End or Cancel
 * method.
 */
namespace TalbeVia.BusinessObjects.Interfaces
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using TalbeVia.BusinessObjects.Interfaces.Data;
    using TalbeVia.BusinessObjects.Interfaces.Queries;
    using TalbeVia.BusinessObjects.Utils;
    using TalbeVia.CommonTypes;
    using TalbeVia.CommonTypes.ServerTypes;
    using TalbeVia.CommonTypes.Utils;
    using TalbeVia.Common.Client.Interfaces.VisualControlInterfaces;
    using TalbeVia.Common.Interfaces;
    using TalbeVia.Common.Client.Interfaces;
    using TalbeVia.Repository;
    using System.Windows.Forms;

    public interface IRuntimeDocumentProjectFolder
    {
        /// <summary>
        /// Looks up a contained business object from a raw DataRow; the overload below does the
        /// same from a CompoundKey.
        /// </summary>
        IBusinessObject this[DataRow objectData] { get; }

        IBusinessObject this[CompoundKey objectID] { get; }

        /// <summary>
        /// The parent folder has a setter, while SubFolders and Documents below only expose their
        /// lists, so callers change those lists through IModifiableList rather than by replacing
        /// them.
        /// </summary>
        IDocumentFolder Parent { get; set; }

        IModifiableList<IDocumentFolder> SubFolders { get; }

        IModifiableList<IDocument> Documents { get; }

        string FolderName { get; set; }

        IObjectList Shortcuts { get; }

        bool IsAutoFillFolder { get; }

        IObjectListContainer Container { get; }

        string Name { get; }

        ISchemaProvider Schema { get; }

        ILoadState LoadState { get; }

        string ItemObjectType { get; }

        IEntity ItemEntity { get; }

        int Count { get; }

        /// <summary>
        /// Count, IsSynchronized, SyncRoot, CopyTo(Array, int) and GetEnumerator have the same
        /// shape as the ICollection members, although this interface does not inherit ICollection.
        /// </summary>
        bool IsSynchronized { get; }

        object SyncRoot { get; }

        bool IsMyLock { get; }

        /// <summary>
        /// The object carries two identities: this Guid, which has its own GuidChanged event, and
        /// the long ID below.
        /// </summary>
        Guid UID { get; }

        long ID { get; }

        bool IsLongLiving { get; }

        /// <summary>
        /// These nullable dates sit alongside the non-nullable CreateDateTime and LastEditDateTime
        /// further down, so only these two can report a missing value.
        /// </summary>
        DateTime? CreationDate { get; }

        DateTime? LastEditDate { get; }

        IModifiableRuntimeObjectList ContainerList { get; }

        bool NewVersion { get; set; }

        long OperationTypeID { get; set; }

        string OperTypeNewObject { get; }

        string OperTypeEditObject { get; }

        string OperTypeDeleteObject { get; }

        IAttributeCollection Attributes { get; }

        string ObjectType { get; }

        DateTime CreateDateTime { get; }

        DateTime LastEditDateTime { get; }

        long CurrentEditorId { get; }

        bool IsCurrentUserEditor { get; }

        bool CanEdit { get; }

        IEntity Entity { get; }

        ObjectState State { get; set; }

        string EntityName { get; }

        bool IsUserAViewer { get; set; }

        string[] KeyNames { get; }

        /// <summary>
        /// ModelKey is a CompoundKey, the same key type used by the indexer, Contains and
        /// RefreshObjects.
        /// </summary>
        CompoundKey ModelKey { get; }

        string GetListItemLoadMode(string listName, string objectLoadMode);

        /// <summary>
        /// A single entry point serves both call styles: the bool selects synchronous loading,
        /// while the callback and asyncState are declared for the asynchronous case.
        /// </summary>
        void Load(ILoadSchema loadSchema, IConstraint constraint, bool sync, EventHandler<AsyncLoadEventArgs> asyncCallback, object asyncState);

        IOperationResult AddDocument(IDocument document);

        IOperationResult CreateShortcuts(IEnumerable<IIdentifiableBusinessObject> objects);

        void AddToList(string listName, IBusinessObject listItem);

        /// <summary>
        /// An overload further down has the same parameters except that it takes an ItemViewHandler
        /// instead of an UpdateViewHandler.
        /// </summary>
        void FillDropContextMenu(IMenuBuilder menuBuilder, DragEventArgs e, UpdateViewHandler updateView, IWindowInfo owner);

        void OnDataDragOver(DragEventArgs e, IDocumentViewDocument sourceFolder, IWindowInfo owner);

        /// <summary>
        /// Unlike OnDataDragOver, this returns the DragDropEffects value that the caller reports
        /// back to Windows Forms.
        /// </summary>
        DragDropEffects OnDataDragDrop(DragEventArgs e, UpdateViewHandler updateView, IWindowInfo owner);

        void MoveDocuments(IEnumerable<IBusinessObject> objects, UpdateViewHandler updateView, IWindowInfo owner);

        void Move(IDocumentFolder folder);

        void RemoveDocument(IDocument document);

        bool CanDeleteObjectCascade();

        void DeleteObject();

        void AutoFill();

        bool CheckViewDocFolderRights();

        bool CheckCreateAutoDocFolderRights();

        bool CheckCreateDocFolderRights();

        bool CheckModifyDocFolderRights();

        bool CheckDeleteDocFolderRights();

        bool CheckSetRightsDocFolderRights();

        bool CheckAddShortcutsToDocFolderRights();

        bool CheckDeleteShortcutsFromDocFolderRights();

        /// <summary>
        /// This check takes the concrete DocumentProjectFolder class for both ends of the move, not
        /// an interface, so callers must hold that class.
        /// </summary>
        bool CheckMoveDocFolderRights(TalbeVia.BusinessObjects.DocumentProjectFolder sourceFolder, TalbeVia.BusinessObjects.DocumentProjectFolder destinationFolder);

        bool IsMemberLoaded(string name);

        /// <summary>
        /// The params array lets callers add members to the load without building an array, for
        /// example CreateLoadOptions(true, constraint, "A", "B").
        /// </summary>
        ILoadOptions CreateLoadOptions(bool isSync, IConstraint constraint, params string[] additionalMembers);

        void RefreshObjects(params CompoundKey[] ids);

        IAsyncOperationResult<AsyncLoadEventArgs> RefreshObjectsAsync(object state, params CompoundKey[] ids);

        /// <summary>
        /// This overload names the attribute that the ids are matched against, unlike the params
        /// overload above.
        /// </summary>
        IAsyncOperationResult<AsyncLoadEventArgs> RefreshObjectsAsync(object state, CompoundKey[] ids, string idAttribute);

        IRuntimeObjectList this[string listName] { get; }

        /// <summary>
        /// Returns a handle that is passed to EndLoad to obtain the LoadResults that the blocking
        /// Load overloads return directly.
        /// </summary>
        IAsyncResultEx BeginLoad(string loadMode, IConstraint constraint);

        LoadResults Load(string loadMode, IConstraint constraint);

        void Load(GroupAttributes group, ILoadOptions options, EventHandler<AsyncLoadEventArgs> asyncCallback, object asyncState);

        LoadResults EndLoad(IAsyncResultEx handle);

        void EnsureMode(GroupAttributes group, ILoadOptions options, EventHandler<AsyncLoadEventArgs> asyncCallback, object asyncState);

        /// <summary>
        /// The query text takes positional args through params; the overload below takes a prebuilt
        /// IQueryCriteria together with ValueCompareOptions.
        /// </summary>
        IList<IBusinessObject> Select(string query, params object[] args);

        IList<IBusinessObject> Select(IQueryCriteria query, ValueCompareOptions options);

        IList<TalbeVia.BusinessObjects.Interfaces.Queries.IDataRow> SelectMembers(string[] members, IQueryCriteria query, ValueCompareOptions options);

        IList<TalbeVia.BusinessObjects.Interfaces.Queries.IDataRow> SelectMembers(string members, string query, params object[] args);

        IEnumerable<T> SelectMember<T>(string member, IQueryCriteria query, ValueCompareOptions options);

        IEnumerable<T> SelectMember<T>(string member, string query, params object[] args);

        bool Contains(IBusinessObject objectRef);

        bool Contains(DataRow objectData);

        /// <summary>
        /// BeforeRefresh and BeforeListRefresh are separate events that share the RefreshListArgs
        /// payload.
        /// </summary>
        event EventHandler<RefreshListArgs> BeforeRefresh;

        bool Contains(CompoundKey objectID);

        bool IsModeAvailable(string mode);

        void CopyTo(Array array, int index);

        System.Collections.IEnumerator GetEnumerator();

        IBusinessObject CreateNewObject();

        IBusinessObject CreateNewObject(IEntity entity);

        bool RemoveObject(IBusinessObject obj);

        bool AddObject(DataRow obj, string parentList);

        void FillDropContextMenu(IMenuBuilder menuBuilder, DragEventArgs e, ItemViewHandler updateView, IWindowInfo owner);

        IBusinessObject CreateNewObject(string listName, IEntity entity);

        IBusinessObject GetNewObject(DataRow data);

        IBusinessObject GetNewObject(CompoundKey objectID);

        /// <summary>
        /// Completes a store started by BeginStore and takes the handle that BeginStore returned.
        /// </summary>
        StoreResult EndStore(IAsyncResultEx request);

        bool AddObject(string listName, DataRow objRow);

        bool RemoveObject(string listName, IBusinessObject obj);

        void RemoveSavedObject(CompoundKey objectID);

        List<IStorable> GetNewObjects(string listName);

        int CountNewObjects(string listName);

        List<IStorable> GetChangedObjects(IModifiableRuntimeObjectList list);

        ISchemaProvider GetListSchema(string listName);

        DataTable GetListTable(string listName);

        void ImportListData(IObjectList list);

        event EventHandler<RefreshListArgs> BeforeListRefresh;

        /// <summary>
        /// IdAttribute defaults to null, so callers may omit it; the bool selects sync or async in
        /// the same way as Load.
        /// </summary>
        IAsyncOperationResult<AsyncLoadEventArgs> RefreshObjects(IModifiableRuntimeObjectList list, bool sync, object state, CompoundKey[] ids, string IdAttribute = null);

        void EnsureListMode(string listName, GroupAttributes loadMode, ILoadOptions options, EventHandler<AsyncLoadEventArgs> asyncCallback, object asyncState);

        void LoadList(string listName, GroupAttributes loadMode, ILoadOptions options, EventHandler<AsyncLoadEventArgs> asyncCallback, object asyncState);

        void LoadList(string listName, ILoadSchema loadSchema, IConstraint constraint, bool sync, EventHandler<AsyncLoadEventArgs> asyncCallback, object asyncState);

        void LoadListGeneric(string listName);

        IAsyncResultEx BeginLoadList(IObjectList list, string loadMode, IConstraint constraint);

        IAsyncResultEx BeginLoadList(string listName, string loadMode, IConstraint constraint);

        LoadResults EndLoadList(IAsyncResultEx handle);

        /// <summary>
        /// Lists created here are handed back through ReleaseStandaloneList; the LoadList and
        /// EnsureListMode overloads that take an IModifiableRuntimeObjectList accept such a list in
        /// place of a list name.
        /// </summary>
        IModifiableRuntimeObjectList CreateStandaloneList(string name);

        void ReleaseStandaloneList(IModifiableRuntimeObjectList list);

        void LoadList(IModifiableRuntimeObjectList list, ILoadSchema loadSchema, IConstraint constraint, bool sync, EventHandler<AsyncLoadEventArgs> asyncCallback, object asyncState);

        void LoadList(IModifiableRuntimeObjectList list, GroupAttributes loadMode, ILoadOptions options, EventHandler<AsyncLoadEventArgs> asyncCallback, object asyncState);

        void EnsureListMode(IModifiableRuntimeObjectList list, GroupAttributes loadMode, ILoadOptions options, EventHandler<AsyncLoadEventArgs> asyncCallback, object asyncState);

        void InvalidateListItems(string listName, params CompoundKey[] ids);

        bool Contains(IObjectList list);

        bool Contains(string listName);

        string GetListTableName(string listName);

        event ViewableEventHandler Changed;

        event ObjectChangedEventHandler ObjectChanged;

        event ViewableEventHandler Changing;

        event ViewableEventHandler Deleted;

        event ViewableEventHandler Deleting;

        event GuidChangedEventHandler GuidChanged;

        void FireDeleting();

        void FireDeleted();

        void ParseData(DataSet data, IRuntimeParseDataSchema options);

        void ParseData(DataTable data, ParseDataOptions options);

        void ParseData(DataRow data, ParseDataOptions options);

        LoadResults Load(string loadMode);

        /// <summary>
        /// BeginUpdate and EndUpdate are a pair, so each BeginUpdate needs a matching EndUpdate.
        /// </summary>
        void BeginUpdate();

        void EndUpdate();

        ITempFile CreatePrintForm(IAnaliticalReport reportTemplate);

        /// <summary>
        /// The lock has a Begin/Cancel/End trio and a blocking Lock, all yielding LockResult, plus
        /// a void LockObject; unlocking below mirrors this set.
        /// </summary>
        IAsyncResultEx BeginLock();

        void CancelLock(IAsyncResultEx request);

        LockResult EndLock(IAsyncResultEx request);

        LockResult Lock();

        void LockObject();

        void UpdateLockStatus();

        IAsyncResultEx BeginUnlock();

        void CancelUnlock(IAsyncResultEx request);

        LockResult EndUnlock(IAsyncResultEx request);

        LockResult Unlock();

        void UnlockObject();

        /// <summary>
        /// The setLock flag is part of the store request itself; the parameterless BeginStore and
        /// Store overloads further down omit it.
        /// </summary>
        IAsyncResultEx BeginStore(bool setLock);

        StoreResult Store(bool setLock);

        IAsyncResultEx BeginLoad(string loadMode, bool setLock);

        LoadResults Load(string loadMode, bool setLock);

        bool HasRight(long rightID);

        DateTime GetLastEditDateTime(DateTime lastCheck);

        bool IsChangedOnServer();

        IAsyncResultEx BeginStore();

        StoreResult Store();

        /// <summary>
        /// Accepts light data keyed by CompoundKey, together with the RequestWrapper it came with.
        /// </summary>
        void ReceiveDataLightUnchecked(IDictionary<CompoundKey, ILightData> lightData, RequestWrapper requestWrapper);

        bool Delete();

        IAsyncResultEx BeginDelete();

        event ObjectSavedEventHandler ObjectSaved;

        event ObjectDeletedEventHandler ObjectDeleted;

        void SaveObject();

        void DeleteObjectLogical();

        void BatchSave();

        /// <summary>
        /// This overload takes a sync flag and a VoidCallback; the parameterless BatchSave above
        /// takes neither.
        /// </summary>
        void BatchSave(bool sync, VoidCallback callback);

        /// <summary>
        /// Receives the key assigned to a saved new object together with an Exception, so one call
        /// reports either outcome.
        /// </summary>
        void NewObjectSaved(CompoundKey newId, Exception exception);

        /// <summary>
        /// Both container methods take the container and an IChild, so additions and removals are
        /// paired by the same two values.
        /// </summary>
        void AddContainer(IObjectListContainer container, IChild child);

        void RemoveContainer(IObjectListContainer container, IChild child);

        IAsyncResultEx BeginLoad(string loadMode);

        void LoadGeneric(GroupAttributes loadMode, params string[] additionalMembers);

        void LoadGeneric();

        void EnsureMode(GroupAttributes loadMode);

        event StateChangedEventHandler StateChanged;

        bool IsA(string entityName);

        bool IsInMode(string loadMode, params string[] extraMembers);

        IIdentifiableBusinessObject GetReference(string name);

        IIdentifiableBusinessObject GetReference(string name, GroupAttributes loadMode);

        bool ReferenceEquals(IBusinessObject another);

        bool SetReference(string referenceName, IIdentifiableBusinessObject referencedObject);

        void ParseData(DataSet data, ParseDataOptions options);

        void Restore();

        bool CheckSignature(DataRow dr, bool initializedSecurityRequired);

        /// <summary>
        /// Returns success as a bool and hands back the signature bytes through the out parameter
        /// in the requested SignFormat.
        /// </summary>
        bool CreateSign(TalbeVia.Common.Interfaces.CommonTypes.SignFormat format, out byte[] signature);

        bool IsUserCreator(long userID);

        bool CheckCreateRight();

        bool CheckReadRight();

        bool CheckUpdateRight();

        bool CheckDeleteRight();
    }
}
