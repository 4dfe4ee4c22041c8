namespace TalbeVia.SmartControls
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Drawing;
    using System.Linq;
    using System.Reflection;
    using System.Windows.Forms;

    using DevExpress.Utils.Drawing;
    using DevExpress.XtraBars;
    using DevExpress.XtraGrid.Views.Grid.ViewInfo;

    using log4net;

    using TalbeVia.BusinessObjects;
    using TalbeVia.BusinessObjects.Base;
    using TalbeVia.BusinessObjects.Interfaces;
    using TalbeVia.BusinessObjects.Interfaces.Queries;
    using TalbeVia.BusinessObjects.Interfaces.RoleEditor;
    using TalbeVia.BusinessObjects.Port;
    using TalbeVia.Common.Interfaces.CommonTypes.Utils;
    using TalbeVia.CommonTypes;
    using TalbeVia.CommonTypes.ServerTypes;
    using TalbeVia.CommonTypes.Utils;
    using TalbeVia.GuiBase;
    using TalbeVia.GuiBase.Providers;
    using TalbeVia.GuiBase.Subscribers;
    using TalbeVia.SmartControls.ObjectListAdapter;
    using TalbeVia.SmartControls.Interfaces;
    using TalbeVia.VisualControls;
    using TalbeVia.VisualControls.Interfaces;

    /// <summary>
    /// Таблица файлов.
    /// </summary>
    public sealed partial class FilesTable : ObjectListView
    {
        /// <summary>
        /// Имя атрибута Имя в таблице файлов.
        /// </summary>
        private string NameAttribute = "Name";

        /// <summary>
        /// Имя атрибута Расширение в таблице файлов.
        /// </summary>
        private string ExtensionAttribute = "Extension";

        /// <summary>
        /// Имя атрибута с идентификатором версии(файла) в таблице файлов. (Таблицы версии и ознакомления отличаются)
        /// </summary>
        private string FileIDAttribute = "ID";

        /// <summary>
        /// Тип отображения списка файлов.
        /// </summary>
        public enum DisplayFilesType
        {
            /// <summary>
            /// Большие значки
            /// </summary>
            LargeIcons,

            /// <summary>
            /// Маленькие значки
            /// </summary>
            SmallIcons,

            /// <summary>
            /// Файлы списком
            /// </summary>
            FilesList,

            /// <summary>
            /// Файлы таблицей
            /// </summary>
            FilesTable,

            /// <summary>
            /// Свойства файлов
            /// </summary>
            FilesProperties,

            /// <summary>
            /// Отображение задано не в явном виде (одно из значений перечисления FilesDisplayType)
            /// </summary>
            Unset
        }


        #region static loggers

        /// <summary>
        /// Логгер класса
        /// </summary>
        private static readonly ILog log =
                LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        #endregion static loggers

        #region .ctor and related methods

        /// <summary>
        /// Конструктор.
        /// </summary>
        public FilesTable()
        {
            // The designer must run first, because every field used below is created there.
            InitializeComponent();

            // The list view uses the shared image lists, so the ImageIndex values from
            // ImageManager point into them.
            listViewFiles.LargeImageList = ImageManager.Instance.LargeImageList;
            listViewFiles.SmallImageList = ImageManager.Instance.SmallImageList;
            gridViewFiles.ExtensionColumn = "Extension";
            gridViewFiles.NameColumn = "Name";

            // Handlers are attached only after the controls exist; CreateNewTable builds its
            // columns from resource strings.
            Subscribe();
            CreateNewTable();
        }

        private void listViewFiles_MouseMove(object sender, MouseEventArgs e)
        {
            //Проверяется нажатие левой кнопки
            if (e.Button == MouseButtons.Left)
            {
                // проверяется, выделен ли элемент в ListView, не public
                ListView.SelectedListViewItemCollection selItems = 
                    (sender as ListView).SelectedItems;
                // заполняется список выделенных объектов
                List<IBusinessObject> selDocuments = new List<IBusinessObject>();

                // в цикле for проверяются все выделенные элементы
                foreach (Object o in selItems)
                {
                    ListViewItem i = (ListViewItem)o;
                    long itemID = Convert.ToInt64(i.Tag);

                    // Each selected item is looked up as a "DOCUMENTFILE" object by its Tag, and
                    // the drag carries these objects in selection order.
                    selDocuments.Add(ObjectManager.Instance.GetBusinessObject((CompoundKey)itemID, "DOCUMENTFILE"));

                    // An obsolete object is only logged; it still goes into the drag data.
                    if (selDocuments[selDocuments.Count - 1].State == ObjectState.Obsolete)
                    {
                        log.Warn("listViewFiles_MouseMove: obsolete, id " + itemID);
                    }
                }

                // создается объект с набором выбранных элементов
                IDataObject dataObject = DataObjectManager.CreateDataObject(selDocuments.ToArray());
                
                // выполняется начало перетаскивания
                DoDragDrop(dataObject, DragDropEffects.Copy | DragDropEffects.Move | DragDropEffects.Link);
            }
        }

        /// <summary>
        /// Подписать на события.
        /// </summary>
        private void Subscribe()
        {
            gridViewFiles.ItemActivate += OnItemActivate;
            listViewFiles.ItemActivate += OnItemActivate;

            gridViewFiles.SelectedObjectChanged += OnSelectionChanged;
            listViewFiles.SelectedIndexChanged += OnSelectionChanged;

            gridViewFiles.SelectionChanged += OnSelectionChanged;

            // Key-down and mouse-move go through ToDispose subscriptions, so UnSubscribe does not
            // detach them.
            ToDispose.Add(new ControlKeyDownSubscription(listViewFiles, listViewFiles_KeyDown));
            ToDispose.Add(new ControlMouseMoveSubscription(listViewFiles, listViewFiles_MouseMove));
        }

        /// <summary>
        /// Отписаться от событий.
        /// </summary>
        private void UnSubscribe()
        {
            // This must mirror Subscribe exactly, or a disposed control keeps receiving grid and
            // list events.
            gridViewFiles.ItemActivate -= OnItemActivate;
            listViewFiles.ItemActivate -= OnItemActivate;

            gridViewFiles.SelectedObjectChanged -= OnSelectionChanged;
            listViewFiles.SelectedIndexChanged -= OnSelectionChanged;

            gridViewFiles.SelectionChanged -= OnSelectionChanged;
        }

        /// <summary>
        /// Связать с отображаемым объектом.
        /// </summary>
        /// <param name="displayedObject">
        /// Отображаемый объект.
        /// </param>
        protected override void Connect(IDocumentViewDocument displayedObject)
        {
            base.Connect(displayedObject);
        }

        /// <summary>
        /// Отсоединиться от отображаемого объекта.
        /// </summary>
        /// <param name="displayedObject">
        /// Отображаемый объект.
        /// </param>
        protected override void Disconnect(IDocumentViewDocument displayedObject)
        {
            base.Disconnect(displayedObject);
            // Once detached, the visible data is hidden so the old object's files do not stay on
            // screen.
            HideData();
        }
        #endregion .ctor and related methods

        #region Overrided members

        /// <summary>
        /// Вывести данные
        /// </summary>
        protected override void DisplayData()
        {
            // With no displayed object, both views are emptied before the base class draws its own
            // state.
            if (DisplayedObject == null)
            {
                ClearList(listViewFiles);
                gridViewFiles.DisplayedObject = null;
                base.DisplayData();
                return;
            }

            // The list is filled before the grid, and the stub check comes last so it sees the
            // final item count.
            FillFilesList();
            FillFilesTable();
            base.DisplayData();

            // The "no files" stub applies only when the control is configured with a blank
            // (HasBlank).
            if (!HasBlank)
            {
                return;
            }

            ShowNoFilesStub();
        }

        #endregion Overrided members

        /// <summary>
        /// Обновить ключ файла.
        /// </summary>
        /// <param name="oldKey">
        /// Старый файл.
        /// </param>
        /// <param name="newKey">
        /// Новый файл.
        /// </param>
        public void UpdateFileKey(CompoundKey oldKey, CompoundKey newKey)
        {
            // Every list item holding the old key is retagged; the grid is not touched here.
            CompoundKey oldItemKey;
            foreach (ListViewItem i in listViewFiles.Items)
            {
                oldItemKey = (CompoundKey)i.Tag;
                if (oldItemKey == oldKey)
                {
                    i.Tag = newKey;
                }
            }
        }

        /// <summary>
        /// Заполнить список файлов
        /// </summary>
        private void FillFilesList()
        {
            if (DisplayedList == null)
            {
                return;
            }

            // сохраняем выделенный объект для повторного выделения после обновления списка
            IIdentifiable oldSelected = SelectedObject;

            ListViewItem itemToSel = null;
            listViewFiles.BeginUpdate();
            listViewFiles.Items.Clear();

            // Instruction rows use different column names, so the three attribute names are
            // switched before the rows are read.
            bool isInstruction = ((IBusinessObject)DisplayedObject).IsA("INSTRUCTION");
            if (isInstruction)
            {
                NameAttribute = "FileName";
                ExtensionAttribute = "FileExtension";
                FileIDAttribute = "FileID";
            }

            ObjectList list = CommonUtils.Cast<ObjectList>(DisplayedObject);
            if (list._GetContent() != null)
            {
                // FileIDAttribute is used to restore the selection, while "ID" becomes the item's
                // Tag and the key into DisplayedList.
                IAttributeSelector sel = Linq.Members(list.Where(), FileIDAttribute, NameAttribute, ExtensionAttribute, "ID");
                if (sel != null && sel.Count > 0)
                {
                    string fileName, ext;
                    ListViewItem item;
                    foreach (IDataRow obj in sel)
                    {
                        fileName = obj.GetString(NameAttribute);
                        ext = obj.GetString(ExtensionAttribute);
                        // The shown text is name plus extension, and CheckReceiversFileReadRight
                        // later splits this text back apart to find the row.
                        fileName = StringUtils.AppendExtension(fileName, ext);
                        item = new ListViewItem
                        {
                            Text = fileName,
                            ImageIndex = ImageManager.Instance["FileGroup", ext],
                            Tag = new CompoundKey(obj.GetObject("ID"))
                        };

                        listViewFiles.Items.Add(item);
                        // The old selection is matched by file ID against the previous object's
                        // UID, so it survives a full reload.
                        if (oldSelected != null && obj.GetGuid(FileIDAttribute) == oldSelected.UID)
                        {
                            itemToSel = item;
                        }
                    }
                }
            }

            // Column width is computed while updates are suspended, so the list redraws only once.
            ResizeFilesList();
            listViewFiles.EndUpdate();

            // Если инструкция, проверяем права получателей на открытие файлов
            if (isInstruction)
            {
                // The rights check runs after the items exist, because it replaces their icons and
                // tooltips.
                CheckReceiversFileReadRight();
            }

            // If the previous selection is gone, the first item is selected so a non-empty list
            // always has one.
            if (itemToSel != null)
            {
                itemToSel.Selected = true;
                itemToSel.Focused = true;
            }
            else if (listViewFiles.Items.Count > 0)
            {
                listViewFiles.Items[0].Selected = true;
                listViewFiles.Items[0].Focused = true;
            }

            log.InfoFormat("в списке {0} файлов", listViewFiles.Items.Count);
        }

        /// <summary>
        /// Проверить права получателей сообщения на открытие файлов, в случае недостаточных прав на открытие менять иконку файла
        /// </summary>
        public void CheckReceiversFileReadRight()
        {
            log.Debug("Метод CheckReceiversFileReadRight: вход");

            if (DisplayedList == null || DisplayedObject == null)
            {
                return;
            }

            // Nothing is marked when the content table is missing or has no rows.
            DataTable filesList = ((IObjectList)DisplayedObject)._GetContent();
            if (filesList == null || filesList.Rows.Count == 0)
            {
                log.Debug("Метод CheckReceiversFileReadRight: у сообщения нет прикреплённых файлов, либо список файлов недоступен, выход");
                return;
            }

            // The receiver list is copied only when present; a null list means only the current
            // user's right is checked.
            ReceiverCollection tmpReceivers = ((TalbeVia.BusinessObjects.Instruction)DisplayedObject).ReceiverList;
            ReceiverCollection receivers = null;
            if(tmpReceivers != null)
            {
                receivers = new ReceiverCollection(((TalbeVia.BusinessObjects.Instruction)DisplayedObject).ReceiverList);           
            }

            IDocument attachment = ((TalbeVia.BusinessObjects.Instruction)DisplayedObject).Attachment;
            if(attachment == null)
            {
                return;
            }
            ((ILoadable)((IObjectListContainer)attachment)["FILES"]).EnsureMode(GroupAttributes.Branches);

            for (int i = 0; i < listViewFiles.Items.Count; i++)
            {
                ListViewItem curListViewItem = listViewFiles.Items[i];
                string fileName = curListViewItem.Text;
                // The row is found by name and extension taken from the item text, so the first
                // row with the same full name wins.
                DataRow curDocFile = filesList.Select(GetFilterText(fileName, NameAttribute, ExtensionAttribute)).FirstOrDefault();

                if (curDocFile == null)
                {
                    log.DebugFormat("Метод CheckReceiversFileReadRight: в сообщении не найдена версия файла с именем '{0}'", fileName);
                    continue;
                }

                DocumentFile curDocumentFile = CommonUtils.Cast<DocumentFile>(
                    ((IObjectListBase)((IObjectListContainer)attachment)["FILES"])[(CompoundKey)curDocFile.AsGuid("FileID")], true);
           
                if (curDocumentFile == null)
                {
                    log.DebugFormat("Метод CheckReceiversFileReadRight: не найден файл для прикреплённой к сообщению версии, имя файла - {0}", fileName);
                    continue;
                }

                // проверяем, есть ли у получателей доступ по чтениб этого файла
                List<string> receiverNames = new List<string>();

                // Only receivers of type User or Role are checked, and any state other than
                // Granted counts as denied.
                if (receivers != null && receivers.Count > 0)
                {
                    AccessState as_;
                    foreach (SubjectInfo curReceiver in receivers)
                    {
                        if (NeedCheckFileRights(curReceiver))
                        {
                            as_ = curDocumentFile.GetReadAccessState(curReceiver.ID);

                            if (as_ != AccessState.Granted)
                            {
                                receiverNames.Add(curReceiver.Name);
                            }
                        }
                    }
                }

                // если есть получатели, у которых нет доступа на чтение, делаем пометку во всплывающей подсказке и меняем иконку
                AccessState curReadAccessState = curDocumentFile.GetReadAccessState(ObjectManager.Instance.CurrentUser.UID);
                // The normal icon and a plain-name tooltip come back only when every checked
                // receiver and the current user have Granted.
                if (receiverNames.Count == 0 && curReadAccessState == AccessState.Granted)
                {
                    curListViewItem.ImageIndex = ImageManager.Instance["FileGroup", curDocFile.AsString(ExtensionAttribute)];
                    curListViewItem.ToolTipText = curListViewItem.Text;
                }
                else
                {
                    curListViewItem.ImageIndex = ImageManager.Instance["FormsGroup", "FileDenied2"];
                    // If the current user is denied, that tooltip is shown and the receiver names
                    // are not listed.
                    if (curReadAccessState != AccessState.Granted)
                    {
                        curListViewItem.ToolTipText = TalbeViaResourceManager.Instance.GetString("MessagesGroup", "FileDeniedCurrentUserToolTip");
                    }
                    else
                    {
                        // Denied receivers are joined with commas into the resource format, for
                        // example "Ivanov,Petrov".
                        curListViewItem.ToolTipText = string.Format(TalbeViaResourceManager.Instance.GetString("MessagesGroup", "FileDeniedToolTip"), string.Join(",", receiverNames));
                    }
                }
            }

            log.Debug("Метод CheckReceiversFileReadRight: выход");
        }

        internal static string GetFilterText(string fileName, string nameAttribute, string extensionAttribute)
        {
            // An empty name yields a filter that matches empty name and extension.
            if (string.IsNullOrEmpty(fileName))
            {
                return string.Format("{0} = '' and {1} = ''", nameAttribute, extensionAttribute);
            }

            // The text is split at the last dot, and single quotes are doubled for
            // DataTable.Select syntax: "O'Neil.v2.doc" gives Name = 'O''Neil.v2' and Extension =
            // 'doc'. Text without a dot makes LastIndexOf return -1 and Substring throw
            // ArgumentOutOfRangeException.
            string result = string.Format("{0} = '{1}' and {2} = '{3}'",
                nameAttribute,
                fileName.Substring(0, fileName.LastIndexOf(".")).Replace("'", "''"),
                extensionAttribute,
                fileName.Substring(fileName.LastIndexOf(".") + 1).Replace("'", "''"));

            return result;
        }

        /// <summary>
        /// Нужно ли контролировать права файла для получателя
        /// </summary>
        /// <param name="receiver">Получатель</param>
        /// <returns></returns>
        private bool NeedCheckFileRights(SubjectInfo receiver)
        {
            // The type is compared without regard to case, so "user" and "ROLE" also match.
            return string.Equals(receiver.Type, "User", StringComparison.OrdinalIgnoreCase) ||
            string.Equals(receiver.Type, "Role", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Заполнить таблицу файлов
        /// </summary>
        private void FillFilesTable()
        {
            gridViewFiles.DisplayedObject = DisplayedList;
        }
        
        /// <summary>
        /// Очистить список.
        /// </summary>
        /// <param name="list">
        /// Список.
        /// </param>
        private void ClearList(ListView list)
        {
            list.BeginUpdate();
            list.Items.Clear();
            list.EndUpdate();
        }

        /// <summary>
        /// Создание новой таблицы.
        /// </summary>
        private void CreateNewTable()
        {
            newFilesTable = new DataTable();
            newFilesTable.Columns.Add(TalbeViaResourceManager.Instance.GetString("FormsGroup", "colName"));
            newFilesTable.Columns.Add(TalbeViaResourceManager.Instance.GetString("FormsGroup", "lblPath"));
            newFilesTable.Columns.Add(TalbeViaResourceManager.Instance.GetString("FormsGroup", "colType"));
            newFilesTable.Columns.Add(TalbeViaResourceManager.Instance.GetString("FormsGroup", "colSize"));
        }

        /// <summary>
        /// Установить способ отображения спика файлов в зависимости от насроек (была вызвана при открытии соотв.карточки)
        /// </summary>
        public void SetDisplayType()
        {
            // Without a configuration node there is nothing saved to read, and the current view is
            // left as it is.
            if (!string.IsNullOrEmpty(FileTableConfigurationNode))
            {
                const DisplayFilesType defaultDisplayType = DisplayFilesType.Unset;
                // The current type is reset to Unset so the guard in SetDisplayType(type) cannot
                // skip the restore.
                currentDisplayType = DisplayFilesType.Unset;
                // устанавливаем способ отображения в в зависимости от сохраненнных настроек
                SetDisplayType((DisplayFilesType)ConfigurationHelper.UserConfig.GetConfigurationInt(FileTableConfigurationNode, "FilesDisplayType", (int)defaultDisplayType));
            }
        }

        /// <summary>
        /// Установить способ отображения спика файлов
        /// </summary>
        /// <param name="displayFilesType">Способ отображения файлов в списке</param>
        public void SetDisplayType(DisplayFilesType displayFilesType)
        {
            // если нужно установить тот же тип отображения, что и стоял, и не нужно перечитывать таблицу, выходим
            if (currentDisplayType == displayFilesType && currentDisplayType != DisplayFilesType.Unset && ((ILoadable)DisplayedObject).State != ObjectState.Loading)
            {
                return;
            }

            switch (displayFilesType)
            {
                case DisplayFilesType.FilesTable:
                    {
                        ShowTableFiles();
                        break;
                    }
                // Unset is shown as large icons, but ShowList stores Unset, so the next call is
                // never skipped.
                case DisplayFilesType.Unset:
                case DisplayFilesType.LargeIcons:
                    {
                        ShowList(View.LargeIcon, displayFilesType);
                        break;
                    }
                case DisplayFilesType.SmallIcons:
                    {
                        ResizeFilesList();
                        
                        ShowList(View.SmallIcon, displayFilesType);
                        break;
                    }
                case DisplayFilesType.FilesList:
                    {
                        ShowList(View.List, displayFilesType);
                        ResizeFilesList();
                        break;
                    }
                // FilesProperties has no view of its own here and uses large icons.
                case DisplayFilesType.FilesProperties:
                    {
                        ShowList(View.LargeIcon, displayFilesType);
                        ResizeFilesList();
                        break;
                    }
            }

            // After any switch the stub is checked again, because the new view may leave it
            // hidden.
            if(DisplayedList == null || DisplayedList._GetContent() == null || DisplayedList._GetContent().Rows.Count == 0)
            {
                ShowNoFilesStub();
            }
        }

        /// <summary>
        /// Изменить размер списка файлов
        /// </summary>
        public void ResizeFilesList()
        {
            // With no items the width stays 0.
            int maxLength = 0;
            for (int i = 0; i < listViewFiles.Items.Count; i++)
            {
                if (listViewFiles.Items[i].Text.Length > maxLength)
                {
                    maxLength = listViewFiles.Items[i].Text.Length;
                }
            }

            if (listViewFiles.Columns.Count > 0)
            {
                // колонкам задаются значения максимальной ширины
                listViewFiles.Columns[0].Width = maxLength * 8;
            }
        }

        /// <summary>
        /// Показать список файлов отдельным видом
        /// </summary>
        /// <param name="view">Режим отоборажения файлов</param>
        private void ShowList(View view, DisplayFilesType type)
        {
            // если таблица списка файлов уже отображается"
            if (listViewFiles.Visible)
            {
                // Changing only the View keeps the list's items and selection.
                if (listViewFiles.View != view)
                {
                    listViewFiles.View = view;
                }
            }
            else
            {
                //отображается таблица файлов
                gridViewFiles.Visible = false;
                // The grid is hidden and sent back so the list gets the whole panel and the focus.
                gridViewFiles.SendToBack();
                listViewFiles.BringToFront();
                listViewFiles.Visible = true;
                listViewFiles.View = view;

                // The label covers an empty list only when a blank is configured.
                if (HasBlank && listViewFiles.Items.Count == 0)
                {
                    lblNoFiles.BringToFront();
                    lblNoFiles.Visible = true;
                }
            }

            if (!listViewFiles.Focused)
            {
                listViewFiles.Focus();
            }

            // The chosen type is saved to the user config each time, so the next card opens in it.
            currentDisplayType = type;
            // сохраняется тип отображения
            ConfigurationHelper.UserConfig.SetConfigurationInt(FileTableConfigurationNode, "FilesDisplayType",
                (int)currentDisplayType);

        }

        /// <summary>
        /// Показать доступные файлы таблицей
        /// </summary>
        private void ShowTableFiles()
        {
            // если таблица файлов еще не отображается"
            // если файлы отображаются не в виде таблицы
            if (!gridViewFiles.Visible)
            {
                listViewFiles.Visible = false;
                listViewFiles.SendToBack();

                // The grid shows its own empty stub, so the list's label is hidden here.
                if (HasBlank && lblNoFiles.Visible)
                {
                    lblNoFiles.SendToBack();
                    lblNoFiles.Visible = false;
                }

                //отображается таблица файлов
                gridViewFiles.BringToFront();
                gridViewFiles.Visible = true;
                // Grouping is applied each time the grid is shown, so a later change to
                // FilesGridAllowGrouping takes effect on the next switch.
                gridViewFiles.AllowGrouping = FilesGridAllowGrouping;
            }

            if (!gridViewFiles.Focused)
            {
                gridViewFiles.Focus();
            }

            currentDisplayType = DisplayFilesType.FilesTable;
            // сохраняется тип отображения
            ConfigurationHelper.UserConfig.SetConfigurationInt(FileTableConfigurationNode, "FilesDisplayType",
                (int)DisplayFilesType.FilesTable);
        }

        public bool FilesGridAllowGrouping
        {
            get;
            set;
        }

        /// <summary>
        /// Отобразить сообщение "Нет файлов" - показываем, если нет файлов и таблица пустая - показываем сообщение "Нет файлов"
        /// </summary>
        private void ShowNoFilesStub()
        {
            // In grid mode the grid's own stub gets the label's text, and the label stays hidden.
            if (listViewFiles.Items.Count > 0 || currentDisplayType == DisplayFilesType.FilesTable)
            {
                lblNoFiles.SendToBack();
                lblNoFiles.Visible = false;
                gridViewFiles.NoElementsStub.Text = lblNoFiles.Text;
                FireSelectedObjectChanged();
            }
            else
            {
                // The label accepts drops, so files can still be dropped when it covers an empty
                // list.
                lblNoFiles.AllowDrop = true;
                lblNoFiles.BringToFront();
                lblNoFiles.Visible = true;
            }
        }

        #region FilesTable events

        /// <summary>
        /// Обработать событие активации элемента.
        /// </summary>
        /// <param name="sender">
        /// Объект, сгенерировавший событие.
        /// </param>
        /// <param name="e">
        /// Параметры события.
        /// </param>
        private void OnItemActivate(object sender, EventArgs e)
        {
            FireItemActivate();
        }

        /// <summary>
        /// Обработать событие измнения выделения.
        /// </summary>
        /// <param name="sender">
        /// Объект, сгенерировавший событие.
        /// </param>
        /// <param name="e">
        /// Параметры события.
        /// </param>
        private void OnSelectionChanged(object sender, EventArgs e)
        {
            FireSelectedObjectChanged();
        }

        #endregion FilesTable events

        /// <summary>
        /// Получить объект.
        /// </summary>
        /// <param name="index">
        /// Индекс объекта.
        /// </param>
        /// <typeparam name="T">
        /// Тип снимающего объекта.
        /// </typeparam>
        /// <returns>
        /// Документ целиком.
        /// </returns>
        private T ListFilesObject<T>(int index) where T : class, IDocumentViewDocument
        {
            // The index must be valid. A Tag that is not a CompoundKey gives null, and an object
            // that is not T throws InvalidCastException.
            ListViewItem selItem = listViewFiles.Items[index];
            CompoundKey key = selItem.Tag as CompoundKey;
            if (key == null || DisplayedList == null)
            {
                return null;
            }
            return (T)DisplayedList[key];
        }

        /// <summary>
        /// The base class loads the displayed object in this mode.
        /// </summary>
        protected override string LoadMode
        {
            get 
            {
                log.Debug("Свойство LoadMode, get");
                return "List"; 
            }
        }

        protected override void EndChanging()
        {
            base.EndChanging();
            // This EndUpdate matches the BeginUpdate in BeginChanging; TerminateChanging ends it
            // too, so every started change releases the list.
            listViewFiles.EndUpdate();
            gridViewFiles.DisplayedObject = DisplayedList;
            DisplayData();
            FillFilesList();
        }

        protected override void BeginChanging()
        {
            base.BeginChanging();
            listViewFiles.BeginUpdate();
            // The base display is refreshed when the change begins, before the list is refilled in
            // EndChanging.
            base.DisplayData();
        }

        protected override void TerminateChanging()
        {
            base.TerminateChanging();
            listViewFiles.EndUpdate();
        }

        /// <summary>
        /// Контрол, содержащий данные списка
        /// </summary>
        protected override Control ListDataControl
        {
            get 
            {
                log.Debug("Свойство ControlsPanel, get");
                // The base class treats the whole panel, holding the label, grid and list, as the
                // data control.
                return pnlHolder;
            }
        }

        /// <summary>
        /// Получить объект, предоставляющий данные грида для экспорта в Excel
        /// </summary>
        /// <returns></returns>
        public IExportableListAdapter GetFileListExportAdapter()
        {
            // The export always comes from the grid, whatever view is shown.
            return gridViewFiles.GetExportableAdapter();
        }

        public void SetPopupMenu(IBarManagerSafe barManager, PopupMenu menu)
        {
            // The same menu is attached to all three controls, so it appears over the stub too.
            barManager.SetBarPopupMenu(listViewFiles, menu);
            barManager.SetBarPopupMenu(gridViewFiles, menu);
            barManager.SetBarPopupMenu(lblNoFiles, menu);
            menu.BeforePopup += menu_BeforePopup;
        }

        void menu_BeforePopup(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // In list modes the menu is never cancelled here; in grid mode it opens only over a
            // row, a cell or the empty area below the rows.
            if (gridViewFiles.Visible)
            {
                // меню показывается только при табличном представлении файлов - если это не так, показывать меню не надо
                Point point = gridViewFiles.Grid.GridControl.PointToClient(Cursor.Position);
                GridHitInfo hitInfo = gridViewFiles.Grid.CalcHitInfo(point);

                //атрибут InRow не срабатывает при наведении на нижнюю с незаполненными строками область
                if (!hitInfo.InRow && !hitInfo.InRowCell && hitInfo.HitTest != GridHitTest.EmptyRow)
                {
                    e.Cancel = true;
                    return;
                }
            }
        }

        private void listViewFiles_KeyDown(object sender, KeyEventArgs e)
        {
            //необходимо для лучшего UX - если нажать ctrl A, заново включим мультивыделение и выделим все записи
            if (e.KeyData == (Keys.A | Keys.Control))
            {
                listViewFiles.MultiSelect = true;
                foreach (ListViewItem item in listViewFiles.Items)
                {
                    item.Selected = true;
                }
            }
        }


        /// <summary>
        /// Выделить строки
        /// </summary>
        /// <param name="keys"></param>
        /// <param name="clearSelection"></param>
        public void SelectRows(ICollection<CompoundKey> keys, bool clearSelection)
        {
            // In list mode clearSelection is ignored: items whose key is in keys are selected and
            // all others are deselected.
            if (ViewFileTable)
            {
                gridViewFiles.SelectRows(keys, clearSelection, false);
                return;
            }
            foreach (ListViewItem item in listViewFiles.Items)
            {
                var compoundKey = item.Tag as CompoundKey;
                item.Selected = keys.Any(k => k == compoundKey);
            }
        }

        /// <summary>
        /// Основной объект, для которого отображается список файлов (ИД, имя и расширение)
        /// </summary>
        public override IDocumentViewDocument SelectedObject
        {
            get
            {
                if (ViewFileTable)
                {
                    return gridViewFiles.SelectedObject;
                }

                // In list mode only the first selected item is returned.
                if (listViewFiles.SelectedItems.Count <= 0)
                {
                    return null;
                }

                return ListFilesObject<IDocumentViewDocument>(listViewFiles.SelectedItems[0].Index);
            }
        }

        /// <summary>
        /// Основные объекты, для которых отображается список файлов (ИД, имя и расширение)
        /// </summary>
        public List<IDocumentViewDocument> SelectedObjects
        {
            get
            {
                if (ViewFileTable)
                {
                    return gridViewFiles.SelectedObjects;
                }

                // With nothing selected the result is null, not an empty list.
                if (listViewFiles.SelectedItems.Count <= 0)
                {
                    return null;
                }

                List<IDocumentViewDocument> selObjects = new List<IDocumentViewDocument>();

                foreach (ListViewItem curDocItemSign in listViewFiles.SelectedItems)
                {
                    // Instruction items hold FileVersion objects and others hold DocumentFile; the
                    // cast throws if the stored object is another type.
                    if (((IBusinessObject)DisplayedObject).IsA("INSTRUCTION"))
                    {
                        selObjects.Add(ListFilesObject<FileVersion>(curDocItemSign.Index));
                    }
                    else
                    {
                        selObjects.Add(ListFilesObject<DocumentFile>(curDocItemSign.Index));
                    }
                }

                return selObjects;
            }
        }

        /// <summary>
        /// Возвращает выделенные в FilesTable объект (or NULL)
        /// </summary>
        public override IViewableObject[] FullSelection
        {
            get
            {
                List<IViewableObject> selection = new List<IViewableObject>();
                if (ViewFileTable)
                {
                    return gridViewFiles.FullSelection;
                }

                if (listViewFiles.SelectedItems.Count == 0)
                {
                    return null;
                }

                DocumentFile file = null;
                foreach (ListViewItem curDocItemSign in listViewFiles.SelectedItems)
                {
                    // Items whose Tag gives no object are skipped, and an empty result comes back
                    // as null.
                    file = ListFilesObject<DocumentFile>(listViewFiles.Items.IndexOf(curDocItemSign));
                    if (file != null)
                    {
                        selection.Add(file);
                    }
                }

                return selection.Count > 0 ? selection.ToArray() : null;
            }
        }

        /// <summary>
        /// Количество выделенных объектов
        /// </summary>
        public override int SelectedCount
        {
            get
            {
                if (ViewFileTable)
                {
                    return gridViewFiles.SelectedCount;
                }
                return listViewFiles.SelectedItems.Count;
            }
        }

        /// <summary>
        /// Отображается ли FilesTable
        /// </summary>
        private bool ViewFileTable
        {
            // The mode comes from the saved type, not from which control is visible.
            get { return currentDisplayType == DisplayFilesType.FilesTable; }
        }

        /// <summary>
        /// Текущий тип отображения FilesTable
        /// </summary>
        public DisplayFilesType CurDisplayType
        {
            get { return currentDisplayType; }
        }

        /// <summary>
        /// Надпись для пустой прувьюшки и файлтейбла
        /// </summary>
        public string NoElements
        {
            set 
            {
                lblNoFiles.Text = value;
                // The grid's stub is kept in step with the label so both views show the same text.
                gridViewFiles.NoElementsStub.Text = lblNoFiles.Text;
            }
        }

        /// <summary>
        /// Ключ секции конфига, который надо искать у объекта уровнем выше
        /// </summary>
        public string FileTableConfigurationNode
        {
            // The configuration node lives on the grid and is also the key under which the display
            // type is saved.
            get { return gridViewFiles.ConfigurationNode; }
            set { gridViewFiles.ConfigurationNode = value; }
        }

        public override bool CanDisplayObject(IDocumentViewDocument objectToDisplay)
        {
            // Only business objects of type DOCUMENT or INSTRUCTION are shown.
            return (objectToDisplay != null &&
                   (objectToDisplay is IBusinessObject &&
                    ((objectToDisplay as IBusinessObject).IsA("DOCUMENT") ||
                     (objectToDisplay as IBusinessObject).IsA("INSTRUCTION"))));
        }

        /// <summary>
        /// Текущий тип отображения списка файлов.
        /// </summary>
        private DisplayFilesType currentDisplayType;

        /// <summary>
        /// Таблица для списка файлов
        /// </summary>
        private DataTable newFilesTable;
    }
}
