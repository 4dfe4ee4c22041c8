using System;
using System.ComponentModel;
using System.Data;
using TalbeVia.BusinessObjects.Base;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.BusinessObjects.Utils;
using TalbeVia.Common.Client.ApiInterfaces;
using TalbeVia.Common.Interfaces.Exceptions;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.CommonTypes.Utils;

namespace TalbeVia.BusinessObjects
{
    /// <summary>
    /// "Shortcut" to some document, workaround for multiple nesting
    /// (docs can be nested in scrolls and projects only, thus shortcuts are used for other purposes)
    /// This container can not have children,
    /// but have kind of reference to other object instance
    /// </summary>
    [EntityName("DOCUMENTSHORTCUT")]
    public sealed class DocumentShortcut : ViewableObject
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="shortcutData">
        /// The shortcut data
        /// </param>
        public DocumentShortcut(DataRow shortcutData) : base(shortcutData)
        {
            // The row is stamped as a shortcut before the base data is used, so later lookups and
            // deletes treat it under the DOCUMENTSHORTCUT entity whatever name the query gave it.
            shortcutData["EntityName"] = "DOCUMENTSHORTCUT";
            Data.Tables[0].TableName = "DOCUMENTSHORTCUT";
        }

        /// <summary>
        /// A shortcut is identified by the pair of folder UID and document UID, so one document can
        /// appear only once per folder; Create relies on this key to find the row it just made.
        /// </summary>
        public static CompoundKey GenerateKey(DocumentProjectFolder container, Document referencedDocument)
        {
            return new CompoundKey(container.UID, referencedDocument.UID);
        }

        public long DocumentID 
        {
            get
            {
                return Attributes.GetLong("DocID");
            }
        }

        public string DocumentEntityName
        {
            get
            {
                return Attributes.GetString("DocumentEntityName");
            }
        }

        public Guid DocumentTypeID
        {
            get
            {
                // DocumentCardID wins when set; an empty Guid there falls back to CardID, so a
                // shortcut row without the document's own card still yields a type.
                return
                  Attributes.GetGuid("DocumentCardID") == Guid.Empty
                  ? Attributes.GetGuid("CardID")
                  : Attributes.GetGuid("DocumentCardID");
            }
        }

        /// <summary>
        /// The referenced document
        /// </summary>
        public Document ReferencedDocument
        {
            get
            {
                return GetDocument(GroupAttributes.GroupA);
            }
        }

        /// <summary>
        /// gets referenced <see cref="Document"/> with given <paramref name="loadMode"/>
        /// </summary>
        public Document GetDocument(GroupAttributes loadMode)
        {
            return Document.GetDocumentById(DocumentID, loadMode);
        }

        public override void DeleteObject()
        {
            base.DeleteObject("DOCUMENTSHORTCUT");
        }

        /// <summary>
        /// Find shortcut in the table and create instance
        /// </summary>
        /// <param name="id">
        /// The shortcut key
        /// </param>
        /// <param name="loadMode">
        /// What attributes group should be loaded if there is no such instance
        /// </param>
        public static DocumentShortcut GetInstance(CompoundKey id, GroupAttributes loadMode)
        {
            return (DocumentShortcut) GetInstance(id, "DOCUMENTSHORTCUT", loadMode);
        }

        /// <summary>
        /// Creates new shortcut in database and check if it can be created
        /// </summary>
        /// <returns>
        /// <see cref="OperationResult"/> one of possible results:
        /// OK, document shortcut already exists, no rights to add shortcuts to the folder
        /// </returns>
        public static OperationResult Create(DocumentProjectFolder container, Document referencedDocument)
        {
            // Checks run in this order: an existing shortcut is reported before rights, so a user
            // without rights still learns the document is already there.
            if (container.ContainsDocument(referencedDocument))
                return new OperationResult(MessageType.Warning, "strShortcutAlreadyExists");

            if (!container.CheckAddShortcutsToDocFolderRights())
                return new OperationResult(MessageType.Warning, "errAddShortcutFolderCheckRights");

            // The server may still refuse with DocumentExistInFolder when another client added the
            // same shortcut after the local check; that case maps to the same warning, any other
            // denial propagates.
            try
            {
                DataSource.CreateDocumentShortcut(container.ID, referencedDocument.ID);
            }
            catch (OperationDeniedException e)
            {
                if (e.Reason == OperationDeniedReason.DocumentExistInFolder.ToString())
                    return new OperationResult(MessageType.Warning, "strShortcutAlreadyExists");
                throw;
            }

            // The new shortcut is loaded and added to the folder's list only after the server call
            // succeeds, so a failed create leaves the folder's content unchanged.
            DocumentShortcut shortcut = GetInstance(GenerateKey(container, referencedDocument), GroupAttributes.SimpleAttributes);

            container.AddToList(shortcut.ContainerList.Name, shortcut);

            return new OperationResult(MessageType.None);
        }
        
        
        /// <summary>
        /// Determines if data row stand for shortcut or not
        /// </summary>
        /// <returns>
        /// Returns true if given dataRow returned from database is shortcut data row
        /// </returns>
        public static bool IsShortcut(DataRow dataRow)
        {
            // Only shortcut rows carry a DocumentEntityName column, so the column's presence alone
            // decides; a plain document row never matches.
            return dataRow.Table.Columns.Contains("DocumentEntityName");
        }

        public static bool IsViewed(DataRow dataRow)
        { 
            var shortcut = (DocumentShortcut)BusinessObject.Factory.GetBusinessObject(dataRow, "DOCUMENTSHORTCUT");
            var viewFlag = shortcut.IsUserAViewer ? 1 : 0;
            // The row is written only when the stored flag differs, so unchanged rows do not gain
            // a pending change in the DataSet.
            if (dataRow["ViewFlag"].ConvertTo<int>() != viewFlag)
            {
                DataSetUtils.SetRowValue(dataRow, "ViewFlag", viewFlag);
            }
            return viewFlag != 0;
        }

        public override bool IsUserAViewer
        {
            get
            {
                // The referenced document's flag is preferred when it has a non-null ViewFlag;
                // otherwise the shortcut's own viewed state is used.
                var doc = GetDocument(GroupAttributes.GroupA);
                if (doc.Attributes.Contains("ViewFlag") &&
                    doc.Attributes["ViewFlag"] != System.DBNull.Value)
                {
                    return doc.IsUserAViewer;
                }
                else
                {
                    return base.IsUserAViewer;
                }
            }
            set
            {
                // Setting marks both the document and the shortcut so either source read by the
                // getter reports the same value.
                var doc = GetDocument(GroupAttributes.SimpleAttributes);
                doc.IsUserAViewer = value;
                base.IsUserAViewer = value;
            }
        }

        /// <summary>
        /// Moves shortcut from one container to another
        /// </summary>
        public OperationResult Move(DocumentProjectFolder folder)
        {
            // Moving into the current folder is answered with the already-exists warning and does
            // nothing.
            if (ContainerList.Container.UID == folder.UID)
                return new OperationResult(MessageType.Warning, "strShortcutAlreadyExists");
                  
            // The new shortcut is created first and this one deleted only on success, so a warning
            // or refused create keeps the document in its old folder.
            var result = Create(folder, ReferencedDocument);

            if (result.InfoType == MessageType.None) DeleteObject();  
            
            return result;
        }


        /// <summary>
        /// Loads full version of object so that Data.GetChanges will know about changes, calls UpdateContainerData
        /// </summary>
        public void RefreshShortcutInContainer()
        {
            // The full load must precede the container update so the merged row carries all
            // attributes and change tracking sees them.
            LoadGeneric();
            this.UpdateContainerData(this.ModelKey, false);
        }

        protected override void UpdateContainerData(CompoundKey oldGuid, bool addNewRowToContainer)
        {
            IObjectList ctr = ContainerList.Container as IObjectList;
            if (ctr != null)
            {
                DataTable content = ctr._GetContent();
                // A container whose content has not been loaded has nothing to merge into; the
                // base update is then skipped as well.
                if (content == null) return;
                DataMergeHelper.UpdateTable(content, AttributeRow, oldGuid, addNewRowToContainer);
            }
            base.UpdateContainerData(oldGuid, addNewRowToContainer);
        }
    }
}
