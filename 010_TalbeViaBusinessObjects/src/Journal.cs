/*
 * Models a journal that creates and stamps the documents of its lists and accepts dragged
 * documents by re-registering them into itself. When the Documents list asks for a new row,
 * CreateObjectRow swaps in the card-specific document entity and writes the journal, container,
 * entity-name and card values. CreateObjectInstance then presets the registration number and card
 * on the built document. The drag-over, drop-menu and drop handlers inspect the first dragged
 * object and route documents or shortcut targets through ReregisterDocuments, which refreshes the
 * view once. Static helpers create a typed document in any list and look up a journal by name.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Reflection;
using System.Windows.Forms;

using log4net;

using Talbevia.Client.CommonTypes;

using TalbeVia.BusinessObjects.Base;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.BusinessObjects.Interfaces.Data;
using TalbeVia.BusinessObjects.Interfaces.Exceptions;

using TalbeVia.BusinessObjects.DocumentStrategy;
using TalbeVia.BusinessObjects.Utils;
using TalbeVia.Common.Client.Interfaces.BusinessObjectInterfaces;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.GuiBase;
using TalbeVia.GuiBase.DocumentListView;
using TalbeVia.Repository;

namespace TalbeVia.BusinessObjects
{
    /// <summary>
    /// Журнал
    /// </summary>
    [EntityName(ConstEntityNames.Journal)]
    [PublicInterface(typeof(IJournal))]
    public class Journal : AbstractJournal, ILoadable, INewArchitecture
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Конструктор, принимающий строку данных
        /// </summary>
        /// <param name="objectData">Строка данных</param>
        public Journal(DataRow objectData)
            : base(objectData)
        {
            log.Debug("Конструктор, принимающий строку данных");
        }

        /// <summary>
        /// Конструктор, принимающий идентификатор
        /// </summary>
        /// <param name="objectID">Идентификатор</param>
        public Journal(long objectID)
            : base(objectID)
        {
            log.Debug("Конструктор, принимающий идентификатор");
        }

        /// <summary>
        /// Метод возвращает тип журнала,
        /// который используется при помощи фабрики журналов для создания экземпляра журнала
        /// </summary>
        public override DocumentType DocumentType 
        { 
            get 
            { 
                return DocumentType.RegisteredDocument; 
            } 
        }

        /// <summary>
        /// Journals live in the global "JOURNALS" vocabulary list; the direct cast throws if that
        /// entry is not modifiable.
        /// </summary>
        public override IModifiableRuntimeObjectList ContainerList
        {
            get { return (IModifiableRuntimeObjectList)VocabulariesLists.Instance["JOURNALS"]; }
        }

        #region Обработка атрибутов

        /// <summary>
        /// For the Documents list, creates the document through Create using the row's EntityName,
        /// then presets its registration number from the journal's number template converted to GUI
        /// form. It also attaches the card found in the "CARDS" vocabulary by CardID. Other lists
        /// fall through to the base implementation.
        /// </summary>
        protected override StorableObject CreateObjectInstance(string listName, DataRow data)
        {
            log.Debug("Метод CreateObjectInstance");
            switch (listName)
            {
                case ConstRepositoryListNames.Documents:
                    Document document = (Document)Create(data, data["EntityName"].ToString());
                    document.RegistrationNumber = RegisteredDocumentStrategy.LDTemplateToGuiTemplate(NumberTemplate);
                    document.Card = (IFlexibleCardInfo)((IObjectListBase)VocabulariesLists.Instance["CARDS"])[(CompoundKey)GuidHelper.ConvertToInt(CardID)];
                    return document;
                default:
                    return base.CreateObjectInstance(listName, data);
            }
        }

        /// <summary>
        /// Order matters: the entity is swapped before the base builds the row, so a new document
        /// row gets the card-specific columns.
        /// </summary>
        protected override DataRow CreateObjectRow(string listName, CompoundKey key, Repository.IEntity entity)
        {
            log.InfoFormat("CreateObjectRow: listName {0}, key {1}, entity {2}", listName, key, entity);
            // The list's default item entity is replaced by the card-specific document entity only
            // in this case; EnsureMode loads the common data group before CardIntID is read.
            if (listName == ConstRepositoryListNames.Documents && entity == Documents.ItemEntity)
            {
                EnsureMode(GroupAttributes.CommonData);
                entity = GetDocumentEntity(Documents, CardIntID);
            }

            DataRow row = base.CreateObjectRow(listName, key, entity);
            if (row == null)
                return null;    // Важное условие. Выход

            // Rows of the Numbers list are returned as the base built them; a row for any other
            // list is stamped with this journal's ID, the card-typed entity name and the CardID.
            if (listName != ConstRepositoryListNames.Numbers)
            {
                row.Set(ConstAttributeNames.ContainerID, ID);

                row.Set(ConstAttributeNames.JournalID, ID); // наследуемые папки журнала могут перебить ContainerID 

                //пишем наименование типового журнала в тип ссылки на документ
                string typeSuffix = Attributes.GetString("TypeSuffix");
                // For example, a TypeSuffix of "4" gives RegisteredDocument + "_4", the same name
                // FlexibleCard.ParseSchema builds for its schema.
                row["EntityName"] = ConstEntityNames.RegisteredDocument + "_" + typeSuffix;

                //пишем идентификатор карточки в документ
                row.SetRowValue(ConstAttributeNames.CardID, CardID);
            }
            log.Debug("Метод CreateObjectRow, выход");
            return row;
        }
        #endregion Обработка атрибутов

        /// <summary>
        /// Returns null for any entity other than this journal's own type.
        /// </summary>
        protected override IModifiableRuntimeObjectList GetContainerList(string childName, string entityName)
        {
            log.Debug("Метод GetContainerList");
            if (entityName != ObjectType)
                return null;

            return CommonUtils.Cast<IModifiableRuntimeObjectList>(VocabulariesLists.Instance[childName]);
        }

        /// <summary>
        /// Both overloads test the same right code through CheckRight; the second checks it for a
        /// given user after converting the GUID to a long.
        /// </summary>
        public bool CheckCreateFileRight()
        {
            return CheckRight(838);
        }

        public bool CheckCreateFileRight(Guid userID)
        {
            return CheckRight(838, userID.ConvertToLong());
        }

        /// <summary>
        /// Only the first dragged object decides which menu item is offered; for a shortcut, the
        /// check uses its referenced document. The chosen action then acts on the whole dragged
        /// selection. Registered documents dragged directly add no item.
        /// </summary>
        public override void FillDropContextMenu(IMenuBuilder menuBuilder, DragEventArgs e, UpdateViewHandler updateView, IWindowInfo owner)
        {
            IBusinessObject[] objects = e.Data.GetData(DataFormats.Serializable).InvalidateData();
            if (objects == null)
                return;

            var dragObject = objects[0];
            if (dragObject is Document)
            {
                Document doc = dragObject as Document;
                if (doc.DocumentType == DocumentType.RegisteredDocument)
                {
                }
                else if (doc.DocumentType == DocumentType.Project)
                {
                    menuBuilder.AddItem(TalbeViaResourceManager.Instance.GetString(ResourcesConstants.ToolbarsGroup, ResourcesConstants.barButtonRegDocumentOnProject), () =>
                                                                                                                                                                                            {
                                                                                                                                                                                                ReregisterDocuments(objects, updateView);
                                                                                                                                                                                            });
                }
            }
            else if (dragObject is DocumentShortcut)
            {
                DocumentShortcut shortcut = dragObject as DocumentShortcut;
                Document doc = shortcut.ReferencedDocument;
                if (doc.DocumentType == DocumentType.RegisteredDocument)
                {
                    menuBuilder.AddItem(TalbeViaResourceManager.Instance.GetString(ResourcesConstants.ToolbarsGroup, ResourcesConstants.barButtonDocumentReregisterHint), () =>
                                                                                                                                                                                                    {
                                                                                                                                                                                                        // Shortcuts are resolved to their documents before
                                                                                                                                                                                                        // re-registering, so GetDocsByShortcuts needs every
                                                                                                                                                                                                        // dragged object to be a DocumentShortcut.
                                                                                                                                                                                                        ReregisterDocuments(GetDocsByShortcuts(objects), updateView);
                                                                                                                                                                                                    });
                }
                else if (doc.DocumentType == DocumentType.Project)
                {
                    menuBuilder.AddItem(TalbeViaResourceManager.Instance.GetString(ResourcesConstants.ToolbarsGroup, ResourcesConstants.barButtonRegDocumentOnProject), () =>
                                                                                                                                                                                            {
                                                                                                                                                                                                ReregisterDocuments(GetDocsByShortcuts(objects), updateView);
                                                                                                                                                                                            });
                }
            }
        }

        /// <summary>
        /// Sets the drop effect from the first dragged object: a project document allows Copy and
        /// shows the create-from-project cursor, while registered documents and shortcuts show no
        /// effect.
        /// </summary>
        public override void OnDataDragOver(DragEventArgs e, IDocumentViewDocument sourceFolder, IWindowInfo owner)
        {
            var objects = e.Data.GetData(DataFormats.Serializable).InvalidateData();
            if (objects == null)
                return;

            var dragObject = objects[0];
            if (dragObject is Document)
            {
                Document doc = dragObject as Document;
                if(doc.DocumentType == DocumentType.RegisteredDocument)
                {
                    if(doc.IsLogicalDeleted)
                        e.Effect = DragDropEffects.None;
                    else
                        e.Effect = DragDropEffects.None;
                }
                else if(doc.DocumentType == DocumentType.Project)
                {
                    e.Effect = DragDropEffects.Copy;
                    Cursor.Current = Utils.Cursors.CreateDocumentFromProject;
                }
            }
            else if(dragObject is DocumentShortcut)
                e.Effect = DragDropEffects.None;
        }

        /// <summary>
        /// Performs the drop and always reports None to the caller. A project document does nothing
        /// here, and shortcuts are resolved and re-registered without any key check.
        /// </summary>
        public override DragDropEffects OnDataDragDrop(DragEventArgs e, UpdateViewHandler updateView, IWindowInfo owner)
        {
            IBusinessObject[] objects = e.Data.GetData(DataFormats.Serializable).InvalidateData();
            if (objects == null)
                return DragDropEffects.None;

            var dragObject = objects[0];
            if (dragObject is Document)
            {
                Document doc = dragObject as Document;
                if (doc.DocumentType == DocumentType.RegisteredDocument)
                {
                    // Bit 8 of DragEventArgs.KeyState is the Ctrl key; without Ctrl, a dropped
                    // registered document is left alone.
                    if ((e.KeyState & 8) == 8)
                    {
                        ReregisterDocuments(objects, updateView);
                    }
                }
                else if (doc.DocumentType == DocumentType.Project)
                {
                }
            }
            else if (dragObject is DocumentShortcut)
            {
                var docs = GetDocsByShortcuts(objects);
                ReregisterDocuments(docs, updateView);
            }

            return DragDropEffects.None;
        }

        /// <summary>
        /// Each item is cast to Document in the foreach and re-registered into this journal. The
        /// resulting documents are passed to updateView once, in drop order.
        /// </summary>
        private void ReregisterDocuments(IEnumerable<IBusinessObject> documents, UpdateViewHandler updateView)
        {
            var docsList = new List<IDocumentViewDocument>();
            foreach (Document doc in documents)
            {
                var regDoc = doc.ReregisterDocument(this);

                docsList.Add(regDoc);
            }
            updateView(docsList.ToArray());
        }

        /// <summary>
        /// The result has the same length and order as the input; an object that is not a
        /// DocumentShortcut makes the cast throw InvalidCastException.
        /// </summary>
        private static IBusinessObject[] GetDocsByShortcuts(IBusinessObject[] objects)
        {
            IBusinessObject[] docs = new IBusinessObject[objects.Length];
            for (int i = 0; i < objects.Length; i++)
            {
                docs[i] = ((DocumentShortcut)objects[i]).ReferencedDocument;
            }
            return docs;
        }

        /// <summary>
        /// Chooses the prefix from the list's container: a DocumentProjectFolder gives
        /// DocumentProject, and anything else gives RegisteredDocument, joined to the card type by
        /// an underscore. For example, cardType 12 in a plain folder gives RegisteredDocument +
        /// "_12".
        /// </summary>
        public static Repository.IEntity GetDocumentEntity(IObjectListBase parentList, int cardType)
        {
            string documentType = parentList.Container is DocumentProjectFolder 
                ? ConstEntityNames.DocumentProject 
                : ConstEntityNames.RegisteredDocument;
            
            string entityName = string.Concat(documentType, "_", cardType);
            return SessionContext.CurrentContext.RepositoryManager.GetEntity(entityName);
        }
        
        /// <summary>
        /// Creates the object through the list, then checks it, applies the journal's number
        /// template when the list belongs to a Journal, and attaches the card.
        /// </summary>
        public static Document CreateDocument(IModifiableList parentList, int cardType)
        {
            var entity = GetDocumentEntity(parentList, cardType);
            var typeName = entity.Name;

            var obj = parentList.CreateNewObject(entity);

            var doc = obj as Document;
            // Separates a list that created nothing from one that created a non-document, with a
            // different message for each.
            if (doc == null)
            {
                if (obj == null)
                    throw new BusinessLayerException(log, "Не создан объект для entity=[{0}] через список [{1}]", typeName, parentList);
                else
                    throw new BusinessLayerException(log, "Создан не документ: [{0}], entity=[{1}]", obj, typeName);
            }
            // Project documents skip the create-right check; any other document without the right
            // aborts with AccessDeniedException before the number and card are set.
            if (!doc.IsProject && !doc.CheckCreateRight())
            {
                throw new TalbeVia.Common.Interfaces.Exceptions.AccessDeniedException(log, "Нет прав на создание документа {0}", typeName);
            }

            var journal = parentList.Container as Journal;
            if (journal != null)
            {
                var docNumberTemplate = journal.NumberTemplate;
                doc.RegistrationNumber = RegisteredDocumentStrategy.LDTemplateToGuiTemplate(docNumberTemplate);
            }
            // The card is looked up in the "CARDS" vocabulary by the GUID derived from cardType.
            doc.Card = (IFlexibleCardInfo)((IObjectListBase)VocabulariesLists.Instance["CARDS"])[(CompoundKey)GuidHelper.GetGuid(cardType)];
            return doc;
        }

        /// <summary>
        /// Scans the journals vocabulary in order and returns the first journal whose Name
        /// attribute equals journalName under ordinal, case-sensitive string equality. Throws
        /// LoggedException when none matches, so it never returns null.
        /// </summary>
        public static Journal FindJournal(string journalName)
        {
            var journals = VocabulariesLists.Instance[ConstRepositoryListNames.Journals];
            foreach (var journal in journals)
            {
                string name = (string)journal.Attributes["Name"];
                if (name == journalName)
                {
                    return (Journal) journal;
                }
            }
            throw new TalbeVia.Common.Interfaces.Exceptions.LoggedException("Журнал не найден " + journalName, log);
        }

        /// <summary>
        /// Adds the NoDocuments flag with a bitwise OR, keeping whatever request options were
        /// already set.
        /// </summary>
        protected override void AdjustRequestOptions(IRequestBuilder requestBuilder)
        {
            requestBuilder.Options |= RequestOptions.NoDocuments;
        }
    }
}
