/*
 * Lets the user attach a document to the displayed instruction through the DocumentSelect box and
 * manage which of that document's files are listed with the instruction in filesTable1. Two
 * parallel stores describe the listed files: the instruction's "FILES" many-child ID attribute and
 * the DataTable cached in InstructionFiles. The add, delete and version-update methods change
 * both, then rebind the table through OnDocumentChanged, call SetDataChanged and redraw with
 * ShowFileList. Opening a file goes through an access check and DocumentFile.OpenSelectedFiles,
 * with FileEditFinished as the callback that checks in edited content; the store handlers then
 * read and clear the shared _newVersion field. Validation runs from the box's Validating event
 * into ValidateData, which can check that the document and its files still exist and resolves
 * typed text through TryToResolveDocument.
 */
#region Namespaces

using System;
using System.ComponentModel;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using TalbeVia.BusinessObjects;
using TalbeVia.BusinessObjects.Base;
using TalbeVia.BusinessObjects.Instructions;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.BusinessObjects.Interfaces.Data;

using TalbeVia.Common.Interfaces;
using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.GuiBase;
using TalbeVia.Repository;

using TalbeVia.VisualControls.InstructionSimpleControls;

using log4net;
using TalbeVia.VisualControls.InstructionSmartControls;
using TalbeVia.VisualControls.InstructionDialogs;
using TalbeVia.VisualControls.InstructionNavigateLayOutControls;
using TalbeVia.VisualControls.Interfaces;
using TalbeVia.VisualControls.Tools;
using TalbeVia.BusinessObjects.Tasks;
using TalbeVia.Security.Client;
using TalbeVia.SmartControls.Interfaces;
using TalbeVia.SmartControls.Subscriptions;
using TalbeVia.SmartControls.Extenders;
using TalbeVia.Common.Interfaces.Exceptions;
using static TalbeVia.BusinessObjects.DocumentNameRecognition;
using TalbeVia.BusinessObjects.Receipts;
#endregion

namespace TalbeVia.SmartControls.InstructionSmartControls
{
    using System.ComponentModel.Design;
    using TalbeVia.BusinessObjects.Utils;
    using TalbeVia.CommonTypes.Utils;
    using TalbeVia.Common.Interfaces.CommonTypes.Utils;

    /// <summary>
    /// Summary description for LDDocumentGroup.
    /// </summary>
    public sealed class LDDocumentGroup : LDUserControl
    {
        #region private vars

        /// <summary>
        /// One logger for the class; GetCurrentMethod runs in the static initializer, so the logger
        /// is named after LDDocumentGroup.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Key for the child list of files on both the attached document and the displayed
        /// instruction, and for the instruction's many-child ID attribute that mirrors the table
        /// rows.
        /// </summary>
        private const string ListName = "FILES";
        /// <summary>
        /// Backing delegate for DocumentSelectButtonClick; documentSelectButtonClick tests it for
        /// null to choose between raising the event and opening the default selection dialog.
        /// </summary>
        private event EventHandler _DocumentSelectButtonClick;
        /// <summary>
        /// Version returned by FileHelper.CheckInFile in FileEditFinished; the store-finished and
        /// store-canceled handlers remove it when storing fails and then set it back to null. Being
        /// a single field, it refers to the most recent check-in.
        /// </summary>
        private FileVersion _newVersion;
        /// <summary>
        /// View mode that ShowFileList applies to filesTable1; the constructor seeds it from the
        /// table's current mode so the first ShowFileList keeps that mode.
        /// </summary>
        private FilesTable.DisplayFilesType fileListType;
        /// <summary>
        /// Backing delegate for LD_FilesDoubleClick; with no subscriber, ld_FilesDoubleClick opens
        /// the selected files instead.
        /// </summary>
        private event EventHandler _LD_FilesDoubleClick;
        /// <summary>
        /// Cache behind the InstructionFiles property, filled on first read from the instruction's
        /// FILES list.
        /// </summary>
        private DataTable instructionFiles;
        private IContainer components;

        #endregion
                        
        #region public property and variable

        #region enum PropertyOfDocumentSelect

        /// <summary>
        /// Selects which property of the inner DocumentSelect box SetPropertyOfDocumentSelect
        /// applies the passed value to.
        /// </summary>
        public enum PropertyOfDocumentSelect
        {
            ReadOnly,
            Visible,
            Enabled
        }

        #endregion

        #endregion

        #region events

        /// <summary>
        /// Occurs when document select button has got clicked.
        /// </summary>
        public event EventHandler DocumentSelectButtonClick
        {
            // Explicit accessors write to the private delegate so documentSelectButtonClick can
            // tell whether anyone subscribed.
            add { _DocumentSelectButtonClick += value; }
            remove { _DocumentSelectButtonClick -= value; }
        }

        /// <summary>
        /// Raises DocumentSelectButtonClick to its subscribers; when there are none, it opens the
        /// provider's document selection dialog, so the button still selects a document by default.
        /// </summary>
        private void documentSelectButtonClick(EventArgs e)
        {
            if (_DocumentSelectButtonClick == null)
            {
                InstructionDataProvider.DocumentSelectionDialog();
                return;
            }

            _DocumentSelectButtonClick(this, e);
        }
		
        /// <summary>
        /// Mirrors the caption onto the inner group control, which is the caption the user sees;
        /// RestoreLocalizationControl relies on this by assigning Text.
        /// </summary>
        public override string Text
        {
            get { return base.Text; }
            set
            {
                base.Text = value;
                _ldGroupControl1.Text = value;
            }
        }        
        #endregion

        /// <summary>
        /// Wrapper for FileListType property
        /// </summary>
        public FilesTable.DisplayFilesType FileListType
        {
        	get { return fileListType; }
        	set 
        	{
        		// Only stores the mode; the table shows it on the next ShowFileList call, which is
        		// what SetDisplayFilesType makes right after.
        		fileListType = value;
        	
        	}
        }
		        /// <summary>
        /// Occurs when document file has been double-cliked
        /// </summary>
        public event EventHandler LD_FilesDoubleClick
        {
            add { _LD_FilesDoubleClick += value; }
            remove { _LD_FilesDoubleClick -= value; }
        }

        /// <summary>
        /// With no subscriber, activation opens the selected files, with edit or view mode taken
        /// from DocumentFile.IsEditFileOnDoubleClick.
        /// </summary>
        private void ld_FilesDoubleClick(EventArgs e)
        {
            if (_LD_FilesDoubleClick == null)
            {
                OpenSelectedFiles(DocumentFile.IsEditFileOnDoubleClick);
                return;
            }

            _LD_FilesDoubleClick(this, e);
        }


        /// <summary>
        /// Constructor
        /// </summary>
    	public LDDocumentGroup()
        {
        	

            // Must run first, because filesTable1 and DocumentSelect, which the following lines
            // use, are created inside InitializeComponent.
            InitializeComponent();
        	
            // The table's events are attached through subscription objects kept in ToDispose
            // rather than with +=; item activation leads to ld_FilesDoubleClick and finished
            // processing to ShowFileList.
            ToDispose.Add(new SelectionSourceItemActivateSubscription(filesTable1, filesTable1_ItemActivate));
            ToDispose.Add(new ProcessorViewProcessingCompletedSubscription(filesTable1, filesTable1_ProcessingCompleted));

            fileListType = filesTable1.CurDisplayType;

            // When the right side of the box is an edit button, its first button is drawn as a
            // combo arrow; the type test guards against CurrentRight being another editor.
            if (DocumentSelect.RightControlType == LDAdvancedInputBox.enumRightControlType.EditButton)
            {
                var lbe = DocumentSelect.CurrentRight as LDButtonEdit;
                if (lbe != null)
                {
                    lbe.Properties.Buttons[0].Kind = DevExpress.XtraEditors.Controls.ButtonPredefines.Combo;
                }
            }

            // Initial display call without a mode argument; later refreshes go through
            // ShowFileList and pass fileListType.
            filesTable1.SetDisplayType();

            // Starts as validated; DocumentSelect_LD_Validating sets it to false while checking
            // and back to true only when the check passes.
            DataValidated = true;
        }
        
		/// <summary>
		/// When disposing managed resources, it disposes the designer container if one exists and
		/// lays out the group control before the base disposal runs.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
				_ldGroupControl1.PerformLayout();
			}
			
			base.Dispose( disposing );
		}

        /// <summary>
        /// Восстановить локализованный заголовок элемента
        /// </summary>
        public override void RestoreLocalizationControl()
        {
            // Caption is looked up in the "FormsGroup" resources by the control's Name and goes
            // through the Text override so the inner group caption changes too.
            Text = TalbeViaResourceManager.Instance.GetString("FormsGroup", Name);
        }
		
        /// <summary>
        /// Реакция на нажатие кнопки выбора документа
        /// </summary>
        /// <param name="sender">Источник события</param>
        /// <param name="e">Параметр события</param>
        private void DocumentSelect_LD_ButtonClick(object sender, EventArgs e)
        {
            documentSelectButtonClick(e);
        }

        /// <summary>
        /// Обработчик события изменения текста
        /// </summary>
        /// <param name="sender">Источник</param>
        /// <param name="e">арг</param>
        private void DocumentSelect_LD_TextChanged(object sender, EventArgs e)
        {
            // Events from senders other than the advanced input box are ignored.
            var ctrl = sender as LDAdvancedInputBox;

            if (ctrl == null) return;

            // Marks the text as typed by the user, so ValidateData will try to resolve it;
            // OnDocumentChanged(bool) clears the flag once a document is attached.
            ChangedByUser = true;
            // Emptying the box detaches the document from the instruction instead of leaving a
            // stale reference.
            if (string.IsNullOrEmpty(ctrl.RightText))
                InstructionDataProvider.ClearDocument();
        }

        /// <summary>
        /// Установить неотображаемые свойства для "внутреннего" документа
        /// </summary>
        /// <param name="property">Свойство</param>
        /// <param name="value">Значение</param>
        public void SetPropertyOfDocumentSelect(PropertyOfDocumentSelect property, object value)
        {
            // Anything that is not a boxed bool counts as false; for example, passing the string
            // "true" with ReadOnly makes the box editable.
            var isValue = value is bool ? (bool)value : false;

            switch (property)
            {
                case PropertyOfDocumentSelect.ReadOnly:
                    DocumentSelect.CurrentRightReadOnly = isValue;
                    // In read-only mode the first button of a button editor is hidden, so no new
                    // document can be picked; passing false shows it again.
                    if (DocumentSelect.CurrentRight is LDButtonEdit)
                        (DocumentSelect.CurrentRight as LDButtonEdit).Properties.Buttons[0].Visible = !isValue;
                    break;
                case PropertyOfDocumentSelect.Visible:
                    break;
                case PropertyOfDocumentSelect.Enabled:
                    break;
            }

            DocumentSelect.ValidateEditRight();
        }

        /// <summary>
        /// Устанавливает контекстное меню к внутреннему элементу управления LDAdvancedInputBox
        /// </summary>
        /// <param name="menu">Контекстное меню</param>
        public void SetContextMenu(ContextMenu menu)
        {
            DocumentSelect.SetContextMenu(menu);
        }

        /// <summary>
        /// Реакция на перерисовку элемента
        /// </summary>
        /// <param name="sender">Источник</param>
        /// <param name="e">Арг</param>
        private void DocumentSelect_Paint(object sender, PaintEventArgs e)
        {
            DocumentSelect.CurrentRight.Dock = System.Windows.Forms.DockStyle.Fill;
        }

        /// <summary>
        /// Adapter passed to DocumentFile.OpenSelectedFiles so problems in an OperationResult are
        /// displayed with this control as owner; the dialog result is handed back.
        /// </summary>
        private DialogResult DispProblems(OperationResult operationResult)
        {
            return operationResult.DisplayProblems(this);
        }



        /// <summary>
        /// True only when something is selected, a data provider is set, every selected item is a
        /// FileVersion and no parent file is in read-only mode. For example, if one of two selected
        /// items is not a FileVersion, the result is false without the other being checked.
        /// </summary>
        public bool CanEditFiles()
        {
            if (filesTable1.SelectedObjects == null || filesTable1.SelectedObjects.Count == 0 || InstructionDataProvider == null)
            {
                return false;
            }
            
            foreach (var file in filesTable1.SelectedObjects)
            {
                if (!(file is FileVersion))
                {
                    return false;
                }

                var fileVersion = file.Cast<FileVersion>();
                var parentFile = fileVersion.GetParentFile(GroupAttributes.Links);
                // A parent that is marked deleted is reloaded through the version's links and
                // fetched again, so the read-only test looks at the current parent file.
                if (parentFile.State == ObjectState.Deleted)
                {
                    fileVersion.LoadGeneric(GroupAttributes.Links);
                    parentFile = fileVersion.GetParentFile(GroupAttributes.Links);
                }
                
                // One read-only parent makes the whole selection non-editable.
                if (DocumentFile.CheckReadOnlyFileMode(parentFile))
                {
                    return false;
                }
            }
            return true;
        }


        /// <summary>
        /// Метод открывает выбранные в списке файла
        /// </summary>
        public void OpenSelectedFiles(bool editMode)
        {
            // Opens the selected files: it keeps the IFileSource items, checks access against the
            // document of the first item's parent file, lets the document adjust the list for
            // newer versions, and hands the result to DocumentFile.OpenSelectedFiles with
            // FileEditFinished as the completion callback.
            log.Debug( "метод OpenSelectedFiles, вход");

            if (filesTable1.SelectedObjects == null || filesTable1.SelectedObjects.Count == 0)
            {
                log.Debug("метод OpenSelectedFiles, нет выбранных файлов, выход");
                return;
            }

            if (InstructionDataProvider == null)
            {
                log.Debug("метод OpenSelectedFiles, нет данных поручения, выход");
                return;
            }

            // Selected items that are not IFileSource are skipped; if none are left, the method
            // returns without a message.
            IList<IFileSource> files = new List<IFileSource>();
            foreach (var source in filesTable1.SelectedObjects)
            {
                if (source is IFileSource)
                    files.Add((IFileSource)source);
            }

            if (files.Count < 1)
                return;

            // Получить родительский файл - он нам подскажет документ
            // Возможно, что выбранные файлы - принадлежат одному файлу
            // или это - актуальные версии
            var firstVersion = files.First().Cast<FileVersion>();
            // Links of the first selected version are loaded so its parent file can be found; that
            // parent decides the document used for the access check of the whole selection.
            firstVersion.LoadGeneric(GroupAttributes.Links);

            var docFile = firstVersion.GetParentFile(GroupAttributes.Links);

            if (docFile == null)
            {
                log.Error("OpenSelectedFiles: не удалось получить ссылку на файл");
                return;
            }

            // The parent file's links are loaded so its DocumentID reference resolves to the
            // owning document.
            docFile.LoadGeneric(GroupAttributes.Links);

			// Проверка прав доступа пользователя к выбранному файлу
            Document doc = docFile.GetReference("DocumentID").Cast<Document>();

            // On denied access, an error naming the document (DocName) is shown and nothing is
            // opened.
            if (!doc.CheckAccessLevel())
            {
                string msg = TalbeViaResourceManager.Instance.GetString("MessagesGroup", "errWrongAccessLevel");
                
                string strDocName = docFile.Attributes.GetString("DocName");

                msg = String.Format(msg, strDocName);

                string strCaption = TalbeViaResourceManager.Instance.GetString("MessagesGroup", "errCaption");
                ResourceMessageBox.ShowError(this, strCaption, msg);
                
                return;                
            }
          
            // The document may replace the list, for example with newer versions; the report flag
            // of the displayed instruction is passed along. An empty result ends the method.
            files = doc.CheckNewFileVersions(new WindowInfo(this), files, InstructionDataProvider.DisplayedInstructionObject.IsReport);

            if (files.Count < 1)
            {
                log.Debug("метод OpenSelectedFiles, нет выбранных файлов, выход");
                return;
            }

            // FileEditFinished runs after the external editing finishes, DispProblems shows any
            // problems, and editMode decides between editing and viewing.
            DocumentFile.OpenSelectedFiles(FindForm(), files, InstructionDataProvider.AttachedDocument,
                FileEditFinished, DispProblems, BusinessLayerContextProvider.BusinessContext.Application.ProcessAdapterFactory, editMode);

            log.Debug("метод OpenFiles, выход");
        }

        /// <summary>
        /// Реакция на нажатие клавиши в текстовом поле 'На документ'
        /// </summary>
        /// <param name="sender">Источник</param>
        /// <param name="e">Арг</param>
        private void DocumentSelect_LD_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter is marked handled and resolves the typed document name at once rather than
            // waiting for focus to leave the box.
            if (e.KeyCode == Keys.Enter)
            {
                e.Handled = true;
                TryToResolveDocument();
            }

        }

        /// <summary>
        /// Отобразить данные, для которых указан родительский документ
        /// </summary>
        /// <param name="isChange">Заменить документ</param>
        public void OnDocumentChanged(bool isChange)
        {
            // Rebinds the table to the instruction. When isChange is true and the attached
            // document has a FILES list, all of that document's file IDs replace the instruction's
            // list first.
            if (InstructionDataProvider == null)
                return;

            // Unbinding first makes the later assignment a fresh bind; with no attached document,
            // or one without a FILES list, the table stays unbound.
            filesTable1.DisplayedObject = null;

            var doc = InstructionDataProvider.AttachedDocument;

            if (doc != null)
            {

                if (doc.Contains(ListName))
                {
                    if (isChange)
                    {
                        // Copies the IDs of every file of the document; AddDocumentFiles is called
                        // with clearBefore true, so earlier rows are dropped.
                        var fileIDs = new List<long>(doc[ListName].SelectMember<long>("ID"));

                        AddDocumentFiles(fileIDs, doc, true);
                    }

                    filesTable1.DisplayedObject = InstructionDataProvider.DisplayedInstructionObject;
                }

                // Runs whenever a document is attached, even without a FILES list, so validation
                // will not try to resolve the displayed text again.
                ChangedByUser = false;
            }
        }

        /// <summary>
        /// Отобразить данные, для которых указан родительский документ
        /// </summary>
        public void OnDocumentChanged(IList<long> filelist, bool clearBefore)
        {
            // Adds the given file IDs from the attached document to the instruction and rebinds
            // the table; clearBefore decides whether existing rows are dropped first.
            const string childListName = ListName;

            if (InstructionDataProvider == null)
                return;

            var doc = InstructionDataProvider.AttachedDocument;

            if (doc == null || !doc.Contains(childListName))
                return;

            // The document is reloaded before its FILES content is read, so the IDs are matched
            // against current data.
            InstructionDataProvider.AttachedDocument.Load();

            // When the document's list has no content table, the method returns and the table
            // keeps its current binding.
            if (IObjectListExtender._GetContent(doc[childListName]) == null)
                return;

            filesTable1.DisplayedObject = null;

            AddDocumentFiles(filelist, doc, clearBefore);

            filesTable1.DisplayedObject = InstructionDataProvider.DisplayedInstructionObject;
        }



        /// <summary>
        /// Returns the table behind the instruction's FILES list, creating it on the instruction
        /// when the list has no content yet. The table is cached after the first read, and later
        /// reads return it without asking the instruction again; the setter replaces or resets the
        /// cache.
        /// </summary>
        private DataTable InstructionFiles
        {
            get
            {
                if (instructionFiles == null)
                {
                    var curInst = InstructionDataProvider.DisplayedInstructionObject;
                    bool create = IObjectListExtender._GetContent(curInst[ListName]) == null;

                    if (create)
                        curInst.CreateFileTable();

                    instructionFiles = IObjectListExtender._GetContent(curInst[ListName]);
                }

                return instructionFiles;
            }

            set { instructionFiles = value; }
        }

        /// <summary>
        /// Добавляет указанные файлы в таблицу документов и возвращает созданные строки в таблице поручения
        /// </summary>
        /// <param name="files"></param>
        private void AddDocumentFiles(IList<long> files, Document attachedDoc, bool clearBefore)
        {
            // Adds rows for the IDs that exist in the document's FILES list and writes the
            // resulting ID list back to the instruction. Example: files {5, 7, 9}, the document
            // holds 5 and 9, the instruction lists {5}, clearBefore false; 5 is skipped as a
            // duplicate, 9 is added and the list becomes {5, 9}.
            if (attachedDoc == null || files == null)
                return;

            var curInst = InstructionDataProvider.DisplayedInstructionObject;

            IList<long> newFilesIDs = new List<long>();

            // With clearBefore, the table rows are removed and the ID list starts empty; otherwise
            // it starts from the instruction's current many-child IDs.
            if (clearBefore)
            {
                InstructionFiles.Clear();
            }
            else
            {
                var idlist = curInst.Attributes.GetManyChild(ListName);

                if (idlist != null)
                    newFilesIDs = idlist;
            }

            var allFilesinDoc = attachedDoc[ListName];

            foreach (var idFile in files)
            {
                if (allFilesinDoc.Contains(idFile))
                    AddFileRow(newFilesIDs, (DocumentFile)allFilesinDoc[idFile]);
            }

            // The ID list is written back and the instruction is marked changed after all rows are
            // added.
            curInst.Attributes.SetManyChild(ListName, newFilesIDs);
            InstructionDataProvider.SetDataChanged();
        }

        /// <summary>
        /// Adds one document file to the instruction's list and table, starting from an empty list
        /// when the attribute has none; it does nothing without a displayed instruction and does
        /// not mark the data changed, which its callers do.
        /// </summary>
        private void AddOneFile(DocumentFile docFile)
        {
            var curInst = InstructionDataProvider.DisplayedInstructionObject;

            if (curInst != null)
            {
                IList<long> newFilesIDs = curInst.Attributes.GetManyChild(ListName);

                if (newFilesIDs == null)
                    newFilesIDs = new List<long>();

                AddFileRow(newFilesIDs, docFile);

                curInst.Attributes.SetManyChild(ListName, newFilesIDs);
            }
        }

        /// <summary>
        /// Добавляет файл в строку документа
        /// </summary>
        /// <param name="file">ДокумаенеФайл</param>
        private DataRow AddFileRow(IList<long> fileList, DocumentFile file)
        {
            // Returns null and changes nothing when the file's ID is already in the list;
            // otherwise it appends the ID and adds a row filled from the file's default version.
            // Only attributes whose names match table columns are copied, and other columns keep
            // their defaults.
            DataRow iRow = null;
            if (!fileList.Contains(file.ID))
            {
                fileList.Add(file.ID);

                iRow = InstructionFiles.NewRow();

                FileVersion curVersion = file.DefaultVersion;
                // Links mode is made sure of on the version before its attribute values are copied
                // into the row.
                curVersion.EnsureMode(GroupAttributes.Links);

                foreach (DataColumn column in iRow.Table.Columns)
                {
                    if (curVersion.Attributes.Contains(column.ColumnName))
                        iRow.SetField(column.ColumnName, curVersion.Attributes[column.ColumnName]);
                }

                InstructionFiles.Rows.Add(iRow);
            }

            return iRow;
        }

        /// <summary>
        /// Добавляет выбранные через диалог файлы в панель
        /// </summary>
        public void SelectAddFiles()
        {
            // The dialog offers the attached document's files; the chosen ones are added with
            // replaceOldVersions true, so an older listed version gives way to the new choice.
            var curDocumentFiles = InstructionDataProvider.WindowManagerRef.OpenChooseFilesDialog(InstructionDataProvider.AttachedDocument);
            AddFiles(curDocumentFiles, true);
        }

        /// <summary>
        /// Добавляет файлы в панель
        /// </summary>
        /// <param name="files">Выбранные файлы</param>
        /// <param name="replaceOldVersions">Заменять старые версии на актуальные</param>
        private void AddFiles(List<IDocumentViewDocument> files, bool replaceOldVersions)
        {
            // Inserts the chosen document files into the table, skipping those already present and
            // handling files that supersede a listed version; a null list leaves everything
            // unchanged.
            if (files == null)
                return;

            var curInst = InstructionDataProvider.DisplayedInstructionObject;

            // Далее - все выбранные файлы нужно вставить в таблицу. Если в выбранных документах есть дубликаты от одного документа, то добавлять только первый из них.
            // Сложность в том, что вторая или последующая версии, могут содержать в себе, документы от ранее добавленных версий.
            // Нужно сначала получить список идиков файлов, находящихся в таблице, а потом анализировать входные данные

            var currentFileIDs = new List<long>();
            // IDs of the rows already in the table; new IDs are appended in the loop, so a
            // repeated file in the input is added only the first time.
            foreach (DataRow orow in InstructionFiles.Rows)
                currentFileIDs.Add(orow.AsLong("ID"));

            curInst.Attributes.SetManyChild(ListName, InstructionFiles);


             foreach (IDocumentViewDocument file in files)
             {
                 // Items that are not DocumentFile are skipped.
                 DocumentFile dfile = file as DocumentFile;
                 if (dfile == null)
                     continue;

                 long idFile = dfile.Attributes.GetLong("ID");
                 if (currentFileIDs.Contains(idFile))
                     continue;

                 // Проверить, если версия не первая, то получить список всех вложенных версий
                 if (dfile.Attributes.GetInt("VerN") > 1)
                 {
                     // For a file whose VerN is above 1, its versions are loaded and the table is
                     // searched for a row with any of their IDs. Example: the table holds version
                     // 10, and a file with VerN 2 lists version 10; with replaceOldVersions the
                     // row for 10 is removed and the file is added, and from AddAllFiles (false)
                     // the file is skipped.
                     dfile.Versions.LoadGeneric(GroupAttributes.Links);
                     DataRow oldOne = null;

                     foreach (var dr in dfile.Versions.Where().Members("ID"))
                     {
                         oldOne = InstructionFiles.Rows.FindEx(dr.GetLong("ID"));
                         if (oldOne != null)
                             break;
                     }

                     // Если какой-то документ уже есть, то скип
                     if (oldOne != null)
                     {
                         if (replaceOldVersions == false)
                             continue;

                         InstructionFiles.Rows.Remove(oldOne);
                     }
                 }


                 AddOneFile(dfile);
                 currentFileIDs.Add(idFile);
             }


            // Commits the row changes so removed rows leave the table before it is rebound.
            InstructionFiles.AcceptChanges();

            // Rebinding with isChange false leaves the rows as built here instead of copying all
            // of the document's files.
            OnDocumentChanged(false);

            // The instruction attribute is written again from the final table.
            curInst.Attributes.SetManyChild(ListName, InstructionFiles);

            InstructionDataProvider.SetDataChanged();

            ShowFileList();
        }

        /// <summary>
        /// Проверить, есть ли у пользователей права на достум к отдельным версиям файлов поручения
        /// </summary>
        public void CheckReceiversRightsForFiles()
        {
            filesTable1.CheckReceiversFileReadRight();
        }

        /// <summary>
        /// Удаляет выбранную строку из панели
        /// </summary>
        public void DeleteSelectedFiles()
        {
            // A null selection ends the call; otherwise the selected items go to DeleteFiles.
            var selObjs = filesTable1.SelectedObjects;
            if (selObjs == null)
                return;

            DeleteFiles(selObjs);
        }

        /// <summary>
        /// Удаляет заданное множество файлов из панели
        /// </summary>
        /// <param name="selectedFiles"></param>
        private void DeleteFiles(IEnumerable<IDocumentViewDocument> selectedFiles)
        {
            // Removes the given versions from the ID list and the table; only FileVersion items
            // count. The ID attribute is read as a Guid and converted to a long to match the list,
            // and a row is removed only when that ID was in the list. Afterwards the table is
            // committed and rebound, the list is written back, the instruction is marked changed
            // and the view redrawn.
            IList<long> attrFilesIDs = InstructionDataProvider.DisplayedInstructionObject.Attributes.GetManyChild(ListName);
  
            foreach (IDocumentViewDocument iFile in selectedFiles)
            {
                if (iFile is FileVersion)
                {
                    var docId = (iFile as FileVersion).Attributes.GetGuid("ID");

                    long id = docId.ConvertToLong();
                    // When the ID is not in the list, the table is left untouched for that item.
                    if (attrFilesIDs.Remove(id))
                    {
                        //  Защита, если удаленный файл одновременно добалена и к аттрибут, таблице и в таблицу, например, при открытии поручения, в котором, для заполнения таблицы использовался ID
                        DataRow[] rows = InstructionFiles.SelectEqual("id", docId); // id - имя, определенное после загрузки реестра
                        if (rows.Length > 0)
                            InstructionFiles.Rows.Remove(rows[0]);
                    }
                }
            }

            InstructionFiles.AcceptChanges();

            OnDocumentChanged(false);

            InstructionDataProvider.DisplayedInstructionObject.Attributes.SetManyChild(ListName, attrFilesIDs);


            InstructionDataProvider.SetDataChanged();

            ShowFileList();
        }

        /// <summary>
        /// Обновляет выбранные версии файлов
        /// </summary>
        public void UpdateVersionSelectedFiles()
        {
            // For each selected version whose FileID attribute differs from its own ID, the list
            // entry is swapped from the version ID to the FileID and the row is refreshed through
            // UpdateVersion. Example: version 101 with FileID 100 turns {101} into {100}; a
            // version whose FileID equals its ID is left as it is.
            var selObjs = filesTable1.SelectedObjects;
            if (selObjs == null)
                return;

            var docFileIDs = InstructionDataProvider.DisplayedInstructionObject.Attributes.GetManyChild(ListName);

            FileVersion ifiv;
            long docFileID;

            foreach (IDocumentViewDocument iFile in selObjs)
            {
                ifiv = iFile as FileVersion;
                if (ifiv == null) continue;

                docFileID = ifiv.Attributes.GetLong("FileID");

                if (docFileID != ifiv.ID)
                {
                    docFileIDs.Remove(ifiv.ID);

                    UpdateVersion(ifiv);

                    docFileIDs.Add(docFileID);
                }
            }

            // Adds rows for the collected IDs without clearing; IDs not found in the attached
            // document's FILES list get no row.
            OnDocumentChanged(docFileIDs, false);

            InstructionDataProvider.DisplayedInstructionObject.Attributes.SetManyChild(ListName, docFileIDs);
            InstructionDataProvider.SetDataChanged();

            // The receivers control is rebuilt after the version change.
            UpdateReceivers();

            ShowFileList();
        }
        
        /// <summary>
        /// Обновляет все версии файлов
        /// </summary>
        public void UpdateVersionAllFiles()
        {
            // Every row's version object is collected first and updated afterwards, because
            // UpdateVersion removes and adds table rows, which would shift the indices of a loop
            // over the rows.
            if (InstructionFiles != null)
            {
                DataTable curTable = InstructionFiles;

                ArrayList fileVersions = new ArrayList();
                for (int i = 0; i < curTable.Rows.Count; ++i)
                {
                    FileVersion fv = InstructionDataProvider.DisplayedInstructionObject[ListName][curTable.Rows[i]] as FileVersion;
                    fileVersions.Add(fv); 
                }

                for (int i = 0; i < fileVersions.Count; ++i)
                {
                    UpdateVersion(fileVersions[i] as FileVersion);
                }
            }

            var fileIDs = InstructionDataProvider.DisplayedInstructionObject.Attributes.GetManyChild(ListName);

            // clearBefore is true, so the table is emptied and rebuilt only from IDs that exist in
            // the attached document's FILES list.
            OnDocumentChanged(fileIDs, true);

            InstructionDataProvider.DisplayedInstructionObject.Attributes.SetManyChild(ListName, fileIDs);
            InstructionDataProvider.SetDataChanged();

            UpdateReceivers();

            ShowFileList();
        }

        /// <summary>
        /// Сохраняет все выбранные файлы из панели в ОС
        /// </summary>
        public void SaveFilesInOS()
        {
            // Saves the selection to the local file system: the access check comes first, several
            // files go to the group save of the window manager, and a single file is saved through
            // a save dialog.
            var selObjs = filesTable1.SelectedObjects;
            if (selObjs == null || selObjs.Count == 0)
                return;

            var attachedDoc = InstructionDataProvider.AttachedDocument;

            // Проверка прав доступа пользователя к файлу
            if (!attachedDoc.CheckAccessLevel())
            {
                // The denial message shows the instruction's DocumentNumber.
                string regNum = InstructionDataProvider.DisplayedInstructionObject.Attributes.GetString("DocumentNumber");
                ResourceMessageBox.ShowErrorFormat(this, "errFileSaveWrongAccessLevel", regNum);
                return;
            }

            if (selObjs.Count > 1)
            {
                InstructionDataProvider.WindowManagerRef.GroupSaveFilesInOS(this, attachedDoc, selObjs.Cast<IFileSource>());
                return;
            }

            var firstFile = selObjs.First().ConvertTo<FileVersion>();

            // An incomplete version is loaded with "ListItem" before its extension and file name
            // are read.
            if (firstFile.State != ObjectState.Complete)
                firstFile.Load("ListItem");

            SaveFileDialog sfd = new SaveFileDialog();
            using (sfd)
            {
                string ext = firstFile.Extension;
                               
                // Example: for extension ".docx" this builds "<description> (*.docx)|*.docx",
                // where the description comes from FileIconExtractor; the result is placed into
                // the resource filter template.
                string curExt = String.Format("{0} (*{1})|*{1}", FileIconExtractor.GetDescription(ext), ext);
                sfd.Filter = String.Format(TalbeViaResourceManager.Instance.GetString("MessagesGroup", "strSaveFilterTemplate"), curExt);
                sfd.FilterIndex = 1;
                sfd.FileName = firstFile.GetFileNameInOS();


                if(sfd.ShowDialog(this) == DialogResult.OK)
                {
                    try
                    {
                        firstFile.Save(sfd.FileName);
                    }
                    catch (Exception exception)
                    {
                        log.ErrorFormat("Ошибка сохранения файла '{0}': \n\t{1}", sfd.FileName, exception.Message);
                        // The failure is logged with the target path and rethrown unchanged to the
                        // caller.
                        throw;
                    }
                }
            }
        }
			
        /// <summary>
        /// Removes a version's ID from the list returned by GetManyChild and, when that removal
        /// succeeds, the row found by the Guid form of the ID. It neither writes the list back nor
        /// marks the data changed; the callers of UpdateVersion do that afterwards.
        /// </summary>
        public void DeleteOneFile(FileVersion file)
        {
            if (file != null)
            {
                IList<long> attrFilesIDs = InstructionDataProvider.DisplayedInstructionObject.Attributes.GetManyChild(ListName);

                var rowIdGuid = file.Attributes.GetGuid("ID");
                bool removed = attrFilesIDs.Remove(rowIdGuid.ConvertToLong());
                if (removed)
                {
                    var row = InstructionFiles.Rows.FindEx(rowIdGuid);
                    InstructionFiles.Rows.Remove(row);
                    InstructionFiles.AcceptChanges();
                }
            }
        }

        /// <summary>
        /// Adds every file of the attached document with replaceOldVersions false, so a file
        /// superseding an already listed version is skipped.
        /// </summary>
        public void AddAllFiles()
        {
            var files = InstructionDataProvider.AttachedDocument.Files.Cast<IDocumentViewDocument>().ToList();

            AddFiles(files, false);
        }

        /// <summary>
        /// Обновить файл до актуальной версии
        /// </summary>
        /// <param name="fileVersion">Версия файла, которая была выбрана и должна быть обновлена</param>
        /// <returns>Обновлялся ли файл</returns>
        public bool UpdateVersion(FileVersion fileVersion)
        {
            // Loads the version fully, then compares its UID with its parent file's UID; when they
            // differ, the version's entry is removed and the parent file added, which brings in
            // the parent's default version. It returns false for a null parent or matching UIDs.
            fileVersion.LoadGeneric(GroupAttributes.All, "FILE");

            DocumentFile docFile = fileVersion.GetParentFile(GroupAttributes.Links);
            if (docFile != null && fileVersion.UID != docFile.UID)
            {
                DeleteOneFile(fileVersion);
                AddOneFile(docFile);

                return true;
            }

            return false;
        }


        /// <summary>
        /// Обновляет и отображает данные в панели
        /// </summary>
        public void ShowFileList()
        {
            // Applies the stored view mode before refreshing, so the table always redraws in the
            // mode chosen last.
            filesTable1.SetDisplayType(fileListType);
            filesTable1.Refresh();
        }

        /// <summary>
        /// Обновить список получателей, входящий в состав примечания
        /// </summary>
        private void UpdateReceivers()
        {
            // Builds a new collection from the instruction's receivers and hands it to the
            // provider's receivers control.
            ReceiverCollection arr = new ReceiverCollection(InstructionDataProvider.DisplayedInstructionObject.ReceiverList);

            InstructionDataProvider.RecieversControl.UpdateValues(arr);
        }

        /// <summary>
        /// Completion callback for edited files. A launch exception is logged and shown. Otherwise
        /// the DocumentFile is resolved (for a version, through its parent), its editing flag
        /// cleared, and unmodified files unlocked and reloaded, while modified content is checked
        /// in as a version. Security errors go through SecurityHelper; other errors show a generic
        /// message.
        /// </summary>
        private void FileEditFinished(IFileSource file, string path, bool modified, bool processExited, Exception exception)
        {
            try
            {
                if (exception != null) 
                {
                    log.Error("Ошибка при запуске файла " + file.ModelKey, exception);
                    ResourceMessageBox.ShowError(this, "Ошибка при запуске файла " + file.FullName);
                    return;
                }

                var docFile = file as DocumentFile;
                bool isVersion = docFile == null;
                if (isVersion)
                {
                    var fileVersion = file.Cast<FileVersion>();
                    docFile = fileVersion.GetParentFile(GroupAttributes.Links);

                    if (docFile == null)
                    {
                        log.Error("FileEditFinished: documentFile == null");
                        return;
                    }
                }

                docFile.OpenedForEditing = false;

                // Without changes the file is only unlocked and reloaded, unless it is new and so
                // was never locked on the server.
                if (!modified)
                {
                    if (docFile.State != ObjectState.New)
                    {
                        if (isVersion)
                        {
                            FileVersion version = file as FileVersion;
                            if (version != null)
                                version.UnlockObject();
                        }
                        docFile.UnlockObject();
                        docFile.Load("List"); //chagned from Load() to load all attributes.

                        // Reset file at editing path to null
                        docFile.ResetEditPath("REMEDITVERSION");
                        docFile.UpdateLockStatus();

                        // Redraws the table so the released lock is shown.
                        filesTable1.Refresh();
                    }
                    return;
                }

                bool newVersion = true;
                // Editing a version of another major line stores a version of that line instead of
                // a new one; for example, a default major of 3 and an edited major of 2 give
                // false.
                if(isVersion && docFile.DefaultVersion.MajorVersion != ((FileVersion)file).MajorVersion)
                {
                    newVersion = false;
                }

                // The returned version is kept for OnVersionStoreFinished and
                // OnVersionStoreCanceled, which remove it when storing fails.
                _newVersion = FileHelper.CheckInFile(new WindowInfo(this), docFile, path, newVersion, false, OnVersionStoreFinished, OnVersionStoreCanceled);


                // The lock is released only when it belongs to the current user; the reload and
                // lock refresh follow.
                if (docFile.IsMyLock)
                {
                    docFile.UnlockObject();
                }
                docFile.Load("List"); //chagned from Load() to load all attributes.

                // Reset file at editing path to null
                docFile.ResetEditPath("REMEDITVERSION");
                docFile.UpdateLockStatus();
            }
            catch (SecurityClientException ex)
            {
                log.Error("Ошибка при обновлении файла " + file.ModelKey, ex);
                SecurityHelper.ShowError(ex, this, null);
            }
            catch (Exception ex)
            {
                log.Error("Ошибка при обновлении файла " + file.ModelKey, ex);
                ResourceMessageBox.ShowError(this, "Ошибка при запуске файла " + file.FullName);
            }
        }

        /// <summary>
        /// Runs when storing the checked-in version finishes. A null result or a target that is not
        /// a DocumentFile returns early, leaving _newVersion and the subscriptions as they are. A
        /// failed store shows an error and removes the new version.
        /// </summary>
        private void OnVersionStoreFinished(object sender, AsyncEventArgs e)
        {
            if (e.AsyncResult == null)
                return;

            DocumentFile doc = e.AsyncResult.Target as DocumentFile;
			if(doc == null) 
				return;

			if (doc.EndStore(e.AsyncResult) != StoreResult.Succeed)
			{
                ResourceMessageBox.ShowError(this, "errFileStore");

                if (_newVersion != null)
                {
                    doc.RemoveObject(_newVersion); // remove new version if there was try to store invalid file
                }
			}

            // The attribute changes of the stored version are accepted so it no longer counts as
            // modified.
            if (_newVersion != null)
            {
                _newVersion.Attributes.AcceptChanges();
            }

            _newVersion = null;

            // Both handlers are detached so this result raises no further calls into the control.
            e.AsyncResult.Finished -= OnVersionStoreFinished;
            e.AsyncResult.Canceled -= OnVersionStoreCanceled;

            Document attachedDoc = InstructionDataProvider.AttachedDocument;
            // The reload flag is set between BeginUpdate and EndUpdate on the attached document.
            attachedDoc.BeginUpdate();
            attachedDoc.NeedsReload = true;
            attachedDoc.EndUpdate();
        }

        /// <summary>
        /// Cleanup after a cancelled store: errors are shown through DisplayAsyncResultError and a
        /// new version that failed is removed, without accepting changes or flagging the document
        /// for reload.
        /// </summary>
        private void OnVersionStoreCanceled(object sender, AsyncEventArgs e)
        {
            if (e.AsyncResult == null)
                return;

            DocumentFile doc = e.AsyncResult.Target as DocumentFile;
            if (doc == null)
                return;

            if (doc.EndStore(e.AsyncResult) != StoreResult.Succeed)
            {
                DisplayAsyncResultError(e.AsyncResult, this);

                if (_newVersion != null)
                {
                    doc.RemoveObject(_newVersion); // remove new version if there was try to store invalid file
                }
            }

            _newVersion = null;

            e.AsyncResult.Finished -= OnVersionStoreFinished;
            e.AsyncResult.Canceled -= OnVersionStoreCanceled;
        }

        /// <summary>
        /// Returns the first error of the result, or null when the result or its error array is
        /// null or the array is empty (length 0 makes Length - 1 negative).
        /// </summary>
        private static Exception GetExceptionFromAsyncResult(IAsyncResultEx asyncResultEx)
        {
            Exception exp = null;
            if (asyncResultEx == null)
                return exp;
            if (asyncResultEx.Errors == null)
                return exp;
            if (asyncResultEx.Errors.Length - 1 < 0)
                return exp;
            return asyncResultEx.Errors[0].Error;
        }

        /// <summary>
        /// Matches the exact type, so a class derived from LockException returns false.
        /// </summary>
        private static bool IsLockFault(Exception exception)
        {
            if (exception == null)
                return false;
            return exception.GetType() == typeof(LockException);
        }
        
        /// <summary>
        /// For a lock error it shows entity, object ID and the locking user's name and returns
        /// true; other errors show the generic store message and return false; with no error it
        /// shows nothing and returns false.
        /// </summary>
        private static bool DisplayAsyncResultError(IAsyncResultEx asyncResultEx, IWin32Window owner)
        {
            Exception exp = GetExceptionFromAsyncResult(asyncResultEx);
            if (exp == null)
                return false;
            if (IsLockFault(exp))
            {
                var lockException = exp as LockException;
                if (lockException != null)
                {
                    ResourceMessageBox.ShowErrorFormat(owner, "errUnableToEditUnlockedFile", lockException.EntityName, lockException.ObjectID, CurrentUser.GetUserNameById((int)lockException.UserID));
                    return true;
                }
            }
            else
                ResourceMessageBox.ShowError(owner, "errFileStore");
            return false;
        }

        /// <summary>
        /// Maps a toolbar button name to a view mode; for example, "barButtonFileViewList" gives
        /// FilesList. An unknown name returns without changing the mode or redrawing.
        /// </summary>
        public void SetDisplayFilesType(string filesTableView)
        {
            var displayFilesType = FilesTable.DisplayFilesType.Unset;
            switch (filesTableView)
            {
                case "barButtonFileViewBig":
                    displayFilesType = FilesTable.DisplayFilesType.LargeIcons;
                    break;
                case "barButtonFileViewSmall":
                    displayFilesType = FilesTable.DisplayFilesType.SmallIcons;
                    break;
                case "barButtonFileViewList":
                    displayFilesType = FilesTable.DisplayFilesType.FilesList;
                    break;
                case "barButtonFileViewTable":
                    displayFilesType = FilesTable.DisplayFilesType.FilesTable;
                    break;
                default:
                    return;
            }
            FileListType = displayFilesType;
            ShowFileList();
        }
		
        /// <summary>
        /// Открывает диалог "Свойства" файла
        /// </summary>
        public void OpenFileProperty()
        {
            // Same as the other property openers, which differ only in the tab name passed on.
            OpenFilePropertyTabs("tabPageGeneral");
        } 
		
        /// <summary>
        /// Открывает диалог "Свойства" файла на вкладке "История"
        /// </summary>
        public void OpenFileHistory()
        {
            OpenFilePropertyTabs("tabPageHistory");
        }
        
        /// <summary>
        /// Открывает диалог "Свойства" файла на вкладке "ДСП"
        /// </summary>
        public void OpenFileEDS()
        {
            OpenFilePropertyTabs("tabPageEDS");
        }
        

        /// <summary>
        /// Открывает диалог "Свойства" выделенного файла на вкладке, заданной аргументом tabName
        /// </summary>
        /// <param name="tabName">Наименование tab</param>
        private void OpenFilePropertyTabs(string tabName)
        {
            // Checks access once, using the document of the first selected file's parent, then
            // opens properties for the parent file of each selected version.
            var selObjs = filesTable1.SelectedObjects;
            if (selObjs == null || selObjs.Count == 0)
                return;

            var firstFile = selObjs.First();

            var curFile = firstFile.Cast<FileVersion>();

            var innerFile = curFile.GetParentFile(GroupAttributes.Links);

            var doc = innerFile.GetReference("DocumentID").Cast<Document>();

            // Проверка прав доступа пользователя к выбранному файлу
            if (!doc.CheckAccessLevel())
            {
                string msg = TalbeViaResourceManager.Instance.GetString("MessagesGroup", "errFilePropertiesWrongAccessLevel");

                string strDocName = innerFile.Attributes.GetString("DocName");

                msg = String.Format(msg, strDocName);

                // "errCaption" is passed as the caption key together with the formatted message.
                ResourceMessageBox.ShowError(this, "errCaption", msg);
                return;
            }

            foreach (var curObj in selObjs)
            {
                var curFileVersion = curObj.Cast<FileVersion>();

                IDocumentFile curDocumentFile = curFileVersion.GetParentFile();

                // An incomplete parent file is loaded with "ListItem" before its properties are
                // opened.
                if (curDocumentFile.State != ObjectState.Complete)
                    curDocumentFile.Load("ListItem");

                // The deleted test looks at the first file's parent for every item; the document's
                // current file is used instead, and the item is skipped when there is none or it
                // is deleted too.
                if (innerFile.State == ObjectState.Deleted)
                {
                    IDocumentFile newDocumentFile = doc.GetActualDocumentFile(curDocumentFile);
                    if (newDocumentFile == null || newDocumentFile.State == ObjectState.Deleted)
                        continue;
                    else
                        curDocumentFile = newDocumentFile;

                }

                InstructionDataProvider.WindowManagerRef.OpenPropertiesOnTab(curDocumentFile, tabName);
            }
           
        }

        

#region Инициализация контрола

        /// <summary>
        /// Builds the layout: the group control fills this control, DocumentSelect is docked at the
        /// top and bound to the instruction's document ID while showing its number, and filesTable1
        /// fills the rest. DocumentSelect's events are wired here, while the table's are subscribed
        /// in the constructor.
        /// </summary>
        private void InitializeComponent()
        {
            var resources = new ComponentResourceManager(typeof(LDDocumentGroup));
            _ldGroupControl1 = new TalbeVia.VisualControls.InstructionNavigateLayOutControls.LDGroupControl();
            filesTable1 = new FilesTable();
            DocumentSelect = new LDAdvancedInputBox();
            ((System.ComponentModel.ISupportInitialize)(this._ldGroupControl1)).BeginInit();
            this._ldGroupControl1.SuspendLayout();
            this.SuspendLayout();
            // 
            // _ldGroupControl1
            // 
            this._ldGroupControl1.AppearanceCaption.Options.UseTextOptions = true;
            this._ldGroupControl1.AppearanceCaption.TextOptions.Trimming = DevExpress.Utils.Trimming.EllipsisCharacter;
            this._ldGroupControl1.Controls.Add(this.filesTable1);
            this._ldGroupControl1.Controls.Add(this.DocumentSelect);
            this._ldGroupControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this._ldGroupControl1.Location = new System.Drawing.Point(0, 0);
            this._ldGroupControl1.Name = "_ldGroupControl1";
            this._ldGroupControl1.Size = new System.Drawing.Size(276, 178);
            this._ldGroupControl1.TabIndex = 0;
            this._ldGroupControl1.Text = "ldGroupControl1";
            // 
            // filesTable1
            // 
            this.filesTable1.BlankView = null;
            this.filesTable1.DelaySelection = true;
            this.filesTable1.DisplayedObject = null;
            this.filesTable1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.filesTable1.FileTableConfigurationNode = "INSTRUCTIONFILEGRIDDISPLAY";
            this.filesTable1.HasBlank = true;
            this.filesTable1.Location = new System.Drawing.Point(2, 47);
            this.filesTable1.Name = "filesTable1";
            this.filesTable1.Size = new System.Drawing.Size(272, 129);
            this.filesTable1.TabIndex = 0;
            this.filesTable1.TabStop = false;
            // 
            // DocumentSelect
            // 
            this.DocumentSelect.Appearance.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(235)))), ((int)(((byte)(236)))), ((int)(((byte)(239)))));
            this.DocumentSelect.Appearance.Options.UseBackColor = true;
            this.DocumentSelect.AutoSearchEnabled = false;
            this.DocumentSelect.BindingAttrName = LDAdvancedInputBox.enumAttributeName.InstructionDocumentIDAttr;
            this.DocumentSelect.CurrentRightBorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.Default;
            this.DocumentSelect.CurrentRightReadOnly = false;
            this.DocumentSelect.DisplayedAttrName = LDAdvancedInputBox.enumAttributeName.InstructionDocumentNumberAttr;
            this.DocumentSelect.Dock = System.Windows.Forms.DockStyle.Top;
            this.DocumentSelect.HAlignLeftImageControl = DevExpress.Utils.HorzAlignment.Near;
            this.DocumentSelect.HAlignLeftTextControl = DevExpress.Utils.HorzAlignment.Near;
            this.DocumentSelect.HyperLinkFunctionEnabled = true;
            this.DocumentSelect.LeftControlType = LDAdvancedInputBox.enumLeftControlType.Label;
            this.DocumentSelect.LeftImageControlEnabled = true;
            this.DocumentSelect.LeftImageLocalizationName = "SymbolInformation";
            this.DocumentSelect.LeftImageType = LDAdvancedInputBox.enumImageControlType.None;
            this.DocumentSelect.LocalizationName = "";
            this.DocumentSelect.Location = new System.Drawing.Point(2, 21);
            this.DocumentSelect.MaxLength = 0;
            this.DocumentSelect.MinimumSize = new System.Drawing.Size(0, 26);
            this.DocumentSelect.Name = "DocumentSelect";
            this.DocumentSelect.NeedValidate = true;
            this.DocumentSelect.NoTextChanged = false;
            this.DocumentSelect.ResourceName = "";
            this.DocumentSelect.RightControlType = LDAdvancedInputBox.enumRightControlType.EditButton;
            this.DocumentSelect.RightText = "";
            this.DocumentSelect.RightValue = null;
            this.DocumentSelect.Size = new System.Drawing.Size(272, 26);
            this.DocumentSelect.SizeImageAs = LDAdvancedInputBox.enumSizeImageAs.Left;
            this.DocumentSelect.SpaceToLeftBound = -1;
            this.DocumentSelect.SpaceToRightBound = -1;
            this.DocumentSelect.TabIndex = 2;
            this.DocumentSelect.ToolTip = "";
            this.DocumentSelect.ToolTipLeftImageControl = "";
            this.DocumentSelect.ToolTipRight = "";
            this.DocumentSelect.ToolTipTitleLeftImageControl = "";
            this.DocumentSelect.LD_ButtonClick += DocumentSelect_LD_ButtonClick;
            this.DocumentSelect.LD_TextChanged += DocumentSelect_LD_TextChanged;
            this.DocumentSelect.LD_Validating += DocumentSelect_LD_Validating;
            this.DocumentSelect.LD_KeyDown += DocumentSelect_LD_KeyDown;
            this.DocumentSelect.Paint += DocumentSelect_Paint;
            // 
            // LDDocumentGroup
            // 
            this.Controls.Add(this._ldGroupControl1);
            this.Name = "LDDocumentGroup";
            this.Size = new System.Drawing.Size(276, 178);
            ((System.ComponentModel.ISupportInitialize)(this._ldGroupControl1)).EndInit();
            this._ldGroupControl1.ResumeLayout(false);
            this.ResumeLayout(false);

        }


        public TalbeVia.VisualControls.InstructionNavigateLayOutControls.LDGroupControl _ldGroupControl1;
        public FilesTable filesTable1;
        public LDAdvancedInputBox DocumentSelect;
        #endregion

        /// <summary>
        /// Item activation runs the double-click logic: subscribers, or the default open of the
        /// selected files.
        /// </summary>
        private void filesTable1_ItemActivate(object sender, System.EventArgs e)
        {
            ld_FilesDoubleClick(e);
        }

        /// <summary>
        /// Redraws the list after the table finishes processing.
        /// </summary>
        private void filesTable1_ProcessingCompleted(object sender, ProcessingEventArgs e)
        {
            ShowFileList();
        }

        /// <summary>
        /// Проверка коректности введенных данных
        /// </summary>
        public override bool ValidateData()
        {
            // Plain validation without the existence checks; the Validating handler uses this
            // overload.
            return ValidateData(false);
        }

        /// <summary>
        /// Воронка, через которую проходит вся проверка введенных данных
        /// </summary>
        /// <param name="checkExistence"></param>
        /// <returns></returns>
        public bool ValidateData(bool checkExistence)
        {
            // Returns true at once when validation is off. With checkExistence, a selected
            // document missing from storage is cleared, and the user may pick another (returns
            // false) or go on without one (returns true). Next, files gone from the document are
            // removed and reported. Finally, text typed by the user must resolve to a document.
            if (!NeedValidate) return true;
            // Если была проверка до отправки поручения, то нужно проверить еще раз на существование объекта(ассоциированного документа, хранящихся файлов)

            if (checkExistence)
            {
                // A Guid.Empty value means no document is chosen, so the existence test is
                // skipped.
                if (TalbeVia.CommonTypes.Utils.GuidHelper.GetGuid(DocumentSelect.RightValue) != System.Guid.Empty && !SelectedDocumentExists()) // если есть документ, но его уже нет в базе
                {
                    bool addNewDoc = ResourceMessageBox.Show(this, "wrnDocNotExistsWasDeleted", "TalbeVia", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes;
                    InstructionDataProvider.ClearDocument();
                    if (addNewDoc)
                    {
                        instructionDataProvider.DocumentSelectionDialog();
                        return false;
                    }
                    else
                    {
                        return true;
                    }
                }

                FileVersion[] missedFiles;
                if (!SelectedFilesExist(out missedFiles)) // проверка на экземпляре файлов (т.к. для его добавления нужно проверить поручение)
                {
                    // The missing files are removed before the prompt, so the instruction is
                    // already consistent whatever the user answers.
                    DeleteFiles(missedFiles);
                    // Example: missing files A.doc and B.doc give "A.doc", "B.doc" (each quoted),
                    // which is inserted into the warning text.
                    string missedFilesString = string.Join(", ", missedFiles.Select(x => string.Format(@"""{0}""", x.Attributes.GetString("Name"))));
                    string msgtext = TalbeViaResourceManager.Instance.GetString("MessagesGroup", "wrnDocFilesWereRemoved");
                    string msg = string.Format(msgtext, missedFilesString);
                    if (ResourceMessageBox.Show(this, msg, "TalbeVia", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes)
                    {
                        SelectAddFiles(); // если отсутсвует хотя бы один документ, вывести какой отсутсвует, предложить выбрать заново (все по-новой, т.к. пути дальше)
                    }
                }
            }

            // Only text changed by the user and not empty is resolved, and the resolution result
            // becomes the validation result.
            if( ChangedByUser && !string.IsNullOrEmpty(DocumentSelect.RightText) )
                return TryToResolveDocument();

            return true;
        }

        #region Проверка существования документа и файлов

        /// <summary>
        /// True when no document is chosen or when the user lacks access to it; false when the
        /// instruction has no Document attachment. Otherwise the data source counts DOCUMENT
        /// objects with the chosen ID, and a count of 0 gives false.
        /// </summary>
        public bool SelectedDocumentExists()
        {
            if (TalbeVia.CommonTypes.Utils.GuidHelper.GetGuid(DocumentSelect.RightValue) == System.Guid.Empty)
            {
                log.Debug("Нет документа");
                return true;
            }

            // The box value is converted to the long ID used in the constraint.
            long docId = DocumentSelect.RightValue.ConvertTo<long>();
            Document attDoc = instructionDataProvider.DisplayedInstructionObject.Attachment as Document;
            if (attDoc == null)
            {
                return false;
            }
             
             if (!attDoc.CheckAccessLevel())
             {
                 return true; 
             }


            IEntity docEntity = ((IRepositoryManager)SessionContext.CurrentContext.RepositoryManager).CurrentRepository.GetEntity("DOCUMENT");

            var idAttr = docEntity.GetAttribute("ID");

            AttributeConstraint docConstr = new AttributeConstraint(ConstraintOperations.Equal, idAttr, docId, false, true);

            if (SessionContext.CurrentContext.DataSource.GetObjectsCount("DOCUMENT", ConstraintSaver.ConstraintSave(docConstr)) == 0) // если такого документа уже нет, то нет и файлов. if (doc == null) - не проверяет, т.к. документ еще как бы есть (берется из локальной ватрибутной коллекции) 
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Reports instruction files whose IDs are no longer among the document's versions. It
        /// returns true with an empty array when no document is chosen, the document is not found
        /// or access is denied. Example: instruction IDs {11, 12} and versions {11, 13} give
        /// missedFiles with the entry for 12 and false.
        /// </summary>
        bool SelectedFilesExist(out FileVersion[] missedFiles)
        {
            missedFiles = new FileVersion[0];

            long docId = GuidHelper.GetGuid(DocumentSelect.RightValue).ConvertTo<long>();
            if (docId == 0)
            {
                return true;
            }

            Document doc = Document.GetInstance(docId);

            if (doc == null || !doc.CheckAccessLevel()) // если такого документа уже нет, то нет и файлов
            {
                return true;
            }

            // The versions are loaded into a standalone list, and the list is released in the
            // finally block even when loading throws.
            IModifiableRuntimeObjectList docVers = doc.CreateStandaloneList("VERSIONS");
            try 
            { 
                docVers.LoadGeneric(GroupAttributes.Full); }
            finally { doc.ReleaseStandaloneList(docVers); }
            IEnumerable<long> existingIds = docVers.SelectMember<long>("ID", "");

            // если хоть один документ из имеющихся в поручении уже отсутствует по данному пути, функция false
            IEnumerable<long> verIDsFromInstructionFiles = (IEnumerable<long>)instructionDataProvider.DisplayedInstructionObject[ListName].SelectMember<long>("ID", "");
            IEnumerable<long> missedIds = verIDsFromInstructionFiles.Where(x => !existingIds.Contains(x));
            if (missedIds.Any())
            {
                var files = instructionDataProvider.DisplayedInstructionObject[ListName];
                missedFiles = files.Where(x => missedIds.Contains(x.Attributes.GetLong("ID"))).Select(y=>y as FileVersion).ToArray();

                return false;
            }

            return true;
        }
        #endregion

        /// <summary>
        /// Обработчие, проверяющий можно ли распознать документы по введенному тексту
        /// </summary>
        /// <returns></returns>
        private bool TryToResolveDocument()
        {
            // ErrorDocumentExist fails at once; NotFound asks whether to pick a document, and the
            // dialog's result decides; any other result counts as resolved.
            DocNameRecognizeResult result = InstructionDataProvider.RecognizeDocumentName(DocumentSelect.RightText);
            if (result == DocNameRecognizeResult.ErrorDocumentExist)
            {    
                return false;
            }            
            else if (result == DocNameRecognizeResult.NotFound)
            {
                DialogResult dr = ResourceMessageBox.Show(this, "msgDocNameNotRecognized", "TalbeVia", MessageBoxButtons.YesNo, MessageBoxIcon.Warning);

                if (dr == DialogResult.Yes)
                {
                    return InstructionDataProvider.DocumentSelectionDialog() ? (true) : (false);                        
                }
                else
                {
                    return false;
                }
            }

            return true;
        }


        /// <summary>
        /// Callback validation function of the control
        /// </summary>
        private void DocumentSelect_LD_Validating(object sender, CancelEventArgs e)
        {
            // Cleared during the check, so the flag reads true only after validation passes; on
            // failure, cancelling keeps focus and the box text is selected for correction.
            DataValidated = false;

            e.Cancel = !ValidateData();

            if (e.Cancel)
            {
                DocumentSelect.RightCtlSelectText();
                return;
            }

            DataValidated = true;
        }

    }
}
