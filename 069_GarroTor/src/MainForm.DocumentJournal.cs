/*
 * Drives the document journal panel of the main form. It is a tree list bound to the Document
 * table through documentTableAdapter. The filter handlers and Show* methods replace that adapter's
 * query text, and RefreshDocumentTreeList then reloads the rows. For export or recognition, the
 * selected rows' ids are joined into a comma list and handed to ProgressOperationsForm. Opening a
 * row passes its file to the presenter, and OnFileOpened then copies the row's barcode into the
 * presenter and the text boxes. SetMenu has to follow any change of rows or selection, because
 * VisibleGridMenu and EnableGridMenu derive the button state from them. The rest implements the
 * IForm side: preview thumbnails and page selection, saving and restoring the window and dock
 * layout through IniParametrs, and the open and save file dialogs.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Data;
using System.Data.OleDb;
using System.Windows.Forms;
using System.IO;
using System.Linq;

using DevExpress.XtraPrinting;

using stdole;
using System.Drawing;

using DevExpress.XtraBars;
using DevExpress.XtraTreeList.Nodes;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Columns;

using log4net;

using GarroTor;
using GarroTor.Logic;

using System.Xml.Serialization;
using FenreMex.ImageTransmitter;


using System;
using Outlook = Microsoft.Office.Interop.Outlook;
using System.Net.Mime;
using System.Net.Mail;
using ParallelExtensionsExtras.Tasks;

namespace GarroTor
{
    public partial class MainForm : DevExpress.XtraBars.Ribbon.RibbonForm, IMainForm, IMessageFilter, Logic.Interface.IForm
    {
        #region Logic

        //Экспорт в базу
        private void ExportToBase()
        {
            // Sends the selected documents to the server. It needs a live connection; otherwise
            // only message 19 is shown. Any exception is logged and swallowed, so the caller never
            // sees a failure.
            log.Info("Метод ExportToBase");
            try
            {
                if (_presenter.ConnectFlag)
                {
                    // Outside dossier mode the warning dialog is shown first, and any result other
                    // than OK returns at once. The transfer branch below runs only in dossier
                    // mode.
                    if (!_presenter.CheckDossierMode())
                    {
                        ExportWarningDialog ExportWarningDlg = new ExportWarningDialog(ImageIniParametrs, _presenter.ImageTransmiter);
                        DialogResult result = ExportWarningDlg.ShowDialog(this);

                        if (result != DialogResult.OK)
                        {
                            return;
                        }
                    }

                    //Подключен к серверу
                    if (_presenter.CheckDossierMode())
                    {
                        //Режим - досье
                        string stringDocIDs = "";

                        // Builds a comma-separated id list in selection order. For example, ids 7
                        // and 12 give "7,12". With no selection the string stays empty.
                        for (int i = 0; i <= DocumentTreeList.Selection.Count - 1; i++)
                        {
                            TreeListColumn col = DocumentTreeList.Columns.ColumnByFieldName("id");
                            object colValue = DocumentTreeList.Selection[i].GetValue(col);
                            string docID = colValue.ToString();
                            if (stringDocIDs == "")
                            {
                                stringDocIDs = docID;
                            }
                            else
                            {
                                stringDocIDs = stringDocIDs + "," + docID;
                            }
                        }

                        // RecognizeItems builds the same dialog with RegimForm 2; here the value
                        // is 1. The dialog is modal, so the tree is reloaded only after it closes.
                        ProgressOperationsForm ProgressOpFrm = new ProgressOperationsForm(this)
                        {
                            ImgTransmiter = _presenter.ImageTransmiter,
                            ImageIniParametrs = ImageIniParametrs,
                            CurrenFileName = _presenter.FileName,
                            ConnectedUserName = Environment.UserName,
                            DocumentsIDs = stringDocIDs,
                            RegimForm = 1
                        };

                        ProgressOpFrm.ShowDialog();
                        RefreshDocumentTreeList();
                    }
                }
                else
                {
                    WindowManager.GetMessage(19, "", "");
                }
            }
            catch (Exception exc)
            {
                log.Error("", exc);
            }
        }

        //Отмечено Показать все
        private void AllRbtn_Click(object sender, EventArgs e)
        {
            // Only the radio button that became checked acts. It replaces the adapter's query text
            // so the next refresh loads every Document row. Unlike ShowAllDocs, this query has no
            // BarCodes join.
            log.Info("Метод AllRbtn_Click");
            if (AllRbtn.Checked)
            {
                this.documentTableAdapter.Adapter.SelectCommand.CommandText = "SELECT * FROM Document";
                RefreshDocumentTreeList();
            }
        }

        //Отмечено показать результаты распознавания
        private void ExportRBtn_Click(object sender, EventArgs e)
        {
            // Filters on StateID 5, the rows the code's own comment calls recognition results.
            if (ExportRBtn.Checked)
            {
                this.documentTableAdapter.Adapter.SelectCommand.CommandText = "SELECT * FROM Document WHERE StateID = 5";
                RefreshDocumentTreeList();
            }
        }

        //Отмечено показать удаленные
        private void DelRBtn_Click(object sender, EventArgs e)
        {
            // Filters on StateID 3, the state the rest of this code treats as deleted: greyed out,
            // not openable, and removed by ClearOperationJournal.
            log.Info("Метод DelRBtn_Click");
            if (DelRBtn.Checked)
            {
                this.documentTableAdapter.Adapter.SelectCommand.CommandText = "SELECT * FROM Document WHERE StateID = 3";
                RefreshDocumentTreeList();
            }
        }

        //Отмечено показать распознанные
        private void RecognizeRBtn_Click(object sender, EventArgs e)
        {
            // Filters on StateID 4, the recognized state that DocumentTreeList_DoubleClick checks
            // before launching a result file.
            log.Info("Метод RecognizeRBtn_Click");
            if (RecognizeRBtn.Checked)
            {
                this.documentTableAdapter.Adapter.SelectCommand.CommandText = "SELECT * FROM Document WHERE StateID = 4";
                RefreshDocumentTreeList();
            }
        }

        //Двойной щелчок по документу - Открыть
        private void DocumentTreeList_DoubleClick(object sender, EventArgs e)
        {
            // Opens the focused row. Nothing happens on an empty tree. If CheckModifyed returns
            // Cancel, the method stops before the current image is replaced.
            log.Info("Метод DocumentTreeList_DoubleClick");

            if (DocumentTreeList.Nodes.Count <= 0)
            {
                return;
            }

            DialogResult DlgSaveDocument = DialogResult.None;

            DlgSaveDocument = CheckModifyed();

            if (DlgSaveDocument == DialogResult.Cancel)
            {
                return;
            }

            //Запустить связанную программу

            if (DocumentTreeList.FocusedColumn == DocumentTreeList.Columns.ColumnByFieldName("StateID"))
            {
                // A click on the StateID column of a recognized row launches its recognition
                // output through the shell with the associated program, instead of loading it into
                // the viewer.
                string State = FunctionsClass.GetState(0, this.DocumentTreeList);

                if (State == "4") //распознан
                {
                    string filename = GetRecognizeFileName(0);

                    if (File.Exists(filename))
                    {
                        Process.Start(filename);
                    }
                    else
                    {
                        WindowManager.GetMessage(18, filename, "");
                    }
                }
            }
            else
            {             
                // Any other column loads the scanned image into the viewer. It is skipped when the
                // row is in state 3 or the file is missing. When CheckFileOccup reports the file
                // in use, the method returns before OnFileOpened.
                string filename = FunctionsClass.GetCurrentFileName(0, DocumentTreeList); // Полный путь к файлу в папке сканированных

                if (FunctionsClass.GetState(0, DocumentTreeList) != "3")
                {
                    if (File.Exists(filename))
                    {
                        if (FunctionsClass.CheckFileOccup(filename))
                        {
                            WindowManager.GetMessage(32, filename, "");
                            return;
                        }

                        _presenter.OpenImageFromFile(filename);

                        // Opening from the colControlMaxFileSize column, when the size-control
                        // value is "1", also runs Optimize on the freshly opened image.
                        if (DocumentTreeList.FocusedColumn == DocumentTreeList.Columns.ColumnByName("colControlMaxFileSize") && GetStateControlFileSize(0) == "1")
                        {
                            Optimize();
                        }
                    }
                    else
                    {
                        WindowManager.GetMessage(18, filename, "");
                    }
                }
                else
                {
                    WindowManager.GetMessage(18, filename, "");
                }
            }
            
            // Reached on every path except the early returns, including when only a not-found
            // message was shown.
            OnFileOpened();
        }

        private void OnFileOpened()
        {
            // Copies the selected document's barcode into the presenter and the two text boxes. A
            // negative id means nothing is selected and leaves everything unchanged.
            var id = GetSelectIdDocument();
            if(id<0)
                return;
            // The row is found through the binding source by id rather than by tree position, so
            // the tree's sort order does not matter.
            var index = documentBindingSource.Find(protocolDataSet.Document.idColumn.ColumnName, id);
            DataRow row = ((DataRowView)documentBindingSource[index]).Row;
            // A null BarCodeID clears the presenter's barcode; otherwise GetBarCodeByID resolves
            // it. If no value results, both text boxes are emptied.
            if (!row.IsNull(protocolDataSet.Document.BarCodeIDColumn))
            {
                var barcodeid = (int)row[protocolDataSet.Document.BarCodeIDColumn];
                _presenter.BarCodeSelectDocument = GetBarCodeByID(barcodeid);
            }
            else
                _presenter.BarCodeSelectDocument = null;

            if (_presenter.BarCodeSelectDocument.HasValue)
            {
                // Of the queries set in this file, only ShowAllDocs selects BarCodeValue and
                // BarCodeType, through its BarCodes join.
                BarCodeValueTE.Text = row[protocolDataSet.Document.BarCodeValueColumn].ToString();
                BarCodeTypeValueTE.Text = row[protocolDataSet.Document.BarCodeTypeColumn].ToString();
            }
            else
            {
                BarCodeValueTE.Text = "";
                BarCodeTypeValueTE.Text = "";
            }
        }

        private void RepFilterDocumentCbx_EditValueChanged(object sender, EventArgs e)
        {

        }

        //Показать все документы
        private void ShowAllDocs()
        {
            // Lists the columns explicitly and LEFT OUTER JOINs BarCodes. Documents without a
            // barcode therefore still appear, with null BarCodeValue and BarCodeType.
            log.Info("Метод ShowAllDocs");
            this.documentTableAdapter.Adapter.SelectCommand.CommandText = "SELECT Document.id, Document.ParentID, Document.FilePath, Document.FileName, Document.ScanExtention, " +
              "Document.RecognizeExtention, Document.FileSize, Document.PageCount, Document.[Note], Document.LDRID, Document.LDDocumentID, " +
              "Document.Duplex, Document.LDJournalID, Document.StateID, Document.BarCodeID, Document.CreateDateTime, Document.ResolutionFirstPage, " +
              "BarCodes.BarCodeValue, BarCodes.BarCodeType " +
              "FROM  (Document LEFT OUTER JOIN " +
              "BarCodes ON Document.BarCodeID = BarCodes.ID)";
            // Reloads the rows, then runs SetMenu to recompute the buttons for them, then forces
            // the tree to finish initializing. The four Show* methods below repeat this sequence
            // with a StateID filter.
            RefreshDocumentTreeList();
            SetMenu();
            DocumentTreeList.ForceInitialize();
        }

        //Показать отсканированные документы
        private void ShowScanDocs()
        {
            log.Info("Метод ShowScanDocs");
            this.documentTableAdapter.Adapter.SelectCommand.CommandText = "SELECT * FROM Document WHERE StateID = 1";
            RefreshDocumentTreeList();
            SetMenu();
            DocumentTreeList.ForceInitialize();
        }

        //Показать распознанные документы
        private void ShowRecognizeDocs()
        {
            log.Info("Метод ShowRecognizeDocs");
            this.documentTableAdapter.Adapter.SelectCommand.CommandText = "SELECT * FROM Document WHERE StateID = 4";
            RefreshDocumentTreeList();
            SetMenu();
            DocumentTreeList.ForceInitialize();
        }

        //Показать удаленные документы
        private void ShowDeleteDocs()
        {
            log.Info("Метод ShowDeleteDocs");
            this.documentTableAdapter.Adapter.SelectCommand.CommandText = "SELECT * FROM Document WHERE StateID = 3";
            RefreshDocumentTreeList();
            SetMenu();
            DocumentTreeList.ForceInitialize();
        }

        //Показать сконвертированные документы
        private void ShowExportDocs()
        {
            log.Info("Метод ShowExportDocs");
            this.documentTableAdapter.Adapter.SelectCommand.CommandText = "SELECT * FROM Document WHERE StateID = 5";
            RefreshDocumentTreeList();
            SetMenu();
            DocumentTreeList.ForceInitialize();
        }

        //Видимость кнопок для меню сетки
        private void VisibleGridMenu()
        {
            // A null filter value leaves both buttons as they were. The "Удаленные" item swaps
            // Open for Clear, so the journal clear command is offered only under that filter.
            if (FilterDocumentCbx.EditValue != null)
            {
                if (FilterDocumentCbx.EditValue.ToString() == "Удаленные")
                {
                    ClearBbtn.Visibility = BarItemVisibility.Always;
                    OpenDocBbtn.Visibility = BarItemVisibility.Never;
                }
                else
                {

                    ClearBbtn.Visibility = BarItemVisibility.Never;
                    OpenDocBbtn.Visibility = BarItemVisibility.Always;
                }
            }
        }

        //Активность кнопок для меню сетки
        private void EnableGridMenu()
        {
            // With exactly one selected row, the navigation buttons depend on whether it is the
            // first or last root node. A single-node tree matches the first test, so Next and Last
            // stay enabled.
            if (this.DocumentTreeList.Nodes.Count > 0)
            {
                if (DocumentTreeList.Selection.Count == 1)
                {
                    if (DocumentTreeList.Selection[0] == DocumentTreeList.Nodes[0])
                    {
                        FirstPageDocument.Enabled = false;
                        PreviosPageDocument.Enabled = false;
                        NextPageDocument.Enabled = true;
                        LastPageDocument.Enabled = true;
                    }
                    else if (DocumentTreeList.Selection[0] == DocumentTreeList.Nodes[DocumentTreeList.Nodes.Count - 1])
                    {
                        NextPageDocument.Enabled = false;
                        LastPageDocument.Enabled = false;
                        FirstPageDocument.Enabled = true;
                        PreviosPageDocument.Enabled = true;
                    }
                    else
                    {
                        NextPageDocument.Enabled = true;
                        LastPageDocument.Enabled = true;
                        FirstPageDocument.Enabled = true;
                        PreviosPageDocument.Enabled = true;
                    }

                    // GetState(0) reads the one selected row. A row in state 3 can be neither
                    // deleted again nor opened.
                    if (FunctionsClass.GetState(0, DocumentTreeList) == "3")
                    {
                        DelDocumentBtn.Enabled = false;
                        OpenDocBbtn.Enabled = false;
                    }
                    else
                    {
                        DelDocumentBtn.Enabled = true;
                        OpenDocBbtn.Enabled = true;
                    }
                }
                else
                {
                    // This branch handles several selected rows, and also zero selected rows in a
                    // non-empty tree. All navigation is enabled and Open is disabled.
                    NextPageDocument.Enabled = true;
                    LastPageDocument.Enabled = true;
                    FirstPageDocument.Enabled = true;
                    PreviosPageDocument.Enabled = true;

                    bool EnableFlag = false;

                    // Delete stays enabled if any selected row is not in state 3, and the loop
                    // stops at the first such row. For example, three rows with one deleted enable
                    // it; three deleted rows disable it.
                    for (int i = 0; i <= DocumentTreeList.Selection.Count - 1; i++)
                    {
                        if (FunctionsClass.GetState(i, DocumentTreeList) != "3")
                        {
                            EnableFlag = true;
                        }

                        if (EnableFlag)
                        {
                            break;
                        }
                    }

                    if (EnableFlag)
                    {
                        DelDocumentBtn.Enabled = true;
                    }
                    else
                    {
                        DelDocumentBtn.Enabled = false;
                    }

                    OpenDocBbtn.Enabled = false;
                }

                // The SelectAll image reflects whether every root node is selected. The button is
                // enabled either way.
                if (DocumentTreeList.Selection.Count == DocumentTreeList.Nodes.Count)
                {
                    SelectAll.ImageIndex = 133;
                    SelectAll.Enabled = true;
                }
                else
                {
                    SelectAll.ImageIndex = 132;
                    SelectAll.Enabled = true;
                }

                // These commands depend only on rows existing, not on the selection.
                RecognizeDocumentBtn.Enabled = true;
                ExportDocumentBtn.Enabled = true;
                ClearBbtn.Enabled = true;
                JournalOperationBtn.Enabled = true;
                ShowDeletedBtn.Enabled = true;
                ShowRecognizedBtn.Enabled = true;
                ShowScanBbtn.Enabled = true;
                ShowExportBtn.Enabled = true;
                ShowAllBtn.Enabled = true;
                MoveBBtn.Enabled = true;
            }
            else //Не выбрана не одна строка
            {
                // The Show* buttons are not changed here, so on an empty tree they keep whatever
                // state they had.
                OpenDocBbtn.Enabled = false;
                FirstPageDocument.Enabled = false;
                PreviosPageDocument.Enabled = false;
                NextPageDocument.Enabled = false;
                LastPageDocument.Enabled = false;
                SelectAll.Enabled = false;
                RecognizeDocumentBtn.Enabled = false;
                ExportDocumentBtn.Enabled = false;
                DelDocumentBtn.Enabled = false;
                ClearBbtn.Enabled = false;
                JournalOperationBtn.Enabled = false;
                MoveBBtn.Enabled = false;
            }
        }

        //Распознать страницы
        private void RecognizeItems()
        {
            // CheckModifyed is asked only if the image open in the presenter is among the selected
            // files. This lets unsaved edits be saved before recognition reads that file.
            log.Info("Метод RecognizeItems");
            if (this.DocumentTreeList.Nodes.Count <= 0)
            {
                return;
            }

            DialogResult DlgSaveDocument = DialogResult.None;

            for (int i = 0; i <= DocumentTreeList.Selection.Count - 1; i++)
            {
                string filename = FunctionsClass.GetCurrentFileName(i, DocumentTreeList);
               
                if (filename == _presenter.FileName)
                {
                    DlgSaveDocument = CheckModifyed();
                }
            }

            // On Cancel the batch is skipped, but SetMenu below still runs. The id list and the
            // dialog mirror ExportToBase, with RegimForm 2.
            if (DlgSaveDocument != DialogResult.Cancel)
            {
                string stringDocIDs = "";

                for (int i = 0; i <= DocumentTreeList.Selection.Count - 1; i++)
                {
                    TreeListColumn col = DocumentTreeList.Columns.ColumnByFieldName("id");
                    object colValue = DocumentTreeList.Selection[i].GetValue(col);
                    string docID = colValue.ToString();
                    if (stringDocIDs == "")
                    {
                        stringDocIDs = docID;
                    }
                    else
                    {
                        stringDocIDs = stringDocIDs + "," + docID;
                    }
                }

                ProgressOperationsForm ProgressOpFrm = new ProgressOperationsForm(this)
                {
                    ImgTransmiter = _presenter.ImageTransmiter,
                    CurrenFileName = _presenter.FileName,
                    ImageIniParametrs = ImageIniParametrs,
                    ConnectedUserName = Environment.UserName,
                    DocumentsIDs = stringDocIDs,
                    RegimForm = 2
                };

                ProgressOpFrm.ShowDialog();
                RefreshDocumentTreeList();
            }

            SetMenu();
        }

        //Выделить все строки
        private void SelectAllRows()
        {
            // Does nothing on an empty tree; otherwise it selects every root node and recomputes
            // the buttons.
            log.Info("Метод SelectAllRows");
            if (this.DocumentTreeList.Nodes.Count <= 0)
            {
                return;
            }

            SelectTreeNodes(true);
            SetMenu();           
        }

        #region TipAndTreeListDocuments

        private void SetMenu()
        {
            VisibleGridMenu();
            EnableGridMenu();
        }

        //Выделение узлов дерева
        private void SelectTreeNodes(bool ASelect)
        {
            // Sets both Selected and Checked on root-level nodes only; child nodes keep their
            // state. Setting both keeps checkbox and selection consistent with the syncing in
            // AfterCheckNode and SelectionChanged.
            log.Info("Метод SelectTreeNodes");
            for (int i = 0; i <= DocumentTreeList.Nodes.Count - 1; i++)
            {
                DocumentTreeList.Nodes[i].Selected = ASelect;
                DocumentTreeList.Nodes[i].Checked = ASelect;
            }    
        }

        //Отменить выделение всех строк
        private void UnSelectAllRows()
        {
            // The counterpart of SelectAllRows. It clears selection and checks on root nodes and
            // then recomputes the buttons.
            log.Info("Метод UnSelectAllRows");
            if (this.DocumentTreeList.Nodes.Count <= 0)
            {
                return;
            }

            SelectTreeNodes(false);
            SetMenu();
        }

        #endregion

        //Показать журнал операций
        private void ShowDocumentOperation()
        {
            log.Info("Метод ShowDocumentOperation");

            // The operations dialog opens only when exactly one row is selected. With none or
            // several, nothing happens.
            if (this.DocumentTreeList.Selection.Count == 1)
            {
                DocumentOperationForm OpFrom = new DocumentOperationForm()
                {
                    DocumentId = GetDocumentID(0),
                    SessionGuid = ImageIniParametrs.SessionGuid
                };

                OpFrom.ShowDialog();
            }
        }
        #endregion

        #region Button Click Handlers
 
        //Кнопка очистить журнал операций
        private void ClearBbtn_ItemClick(object sender, ItemClickEventArgs e)
        {
            // Needs a non-empty tree and a Yes answer to message 24. ProgressFrm is visible while
            // the journal is cleared, and the buttons are recomputed afterwards in every case.
            log.Info("Метод ClearBbtn_ItemClick");

            if (this.DocumentTreeList.Nodes.Count <= 0)
            {
                return;
            }

            if (WindowManager.GetMessage(24, "", "") == DialogResult.Yes)
            {
                ProgressFrm.Show();
                ClearOperationJournal();
                ProgressFrm.Hide();
            }

            SetMenu();
        }

        //Очистка журнала операций
        private void ClearOperationJournal()
        {
            // Walks all root nodes, not just the selection. For each row in state 3, it
            // permanently deletes first the Operations rows and then the Document row, using
            // parameterized OleDb commands.
            log.Info("Метод ClearOperationJournal");

            int stateDoc = 0;
            if (DocumentTreeList.Nodes.Count > 0)
            {
                for (int i = 0; i <= DocumentTreeList.Nodes.Count - 1; i++)
                {
                    if (FunctionsClass.GetStateNode(i, DocumentTreeList) == "3")
                    {
                        stateDoc = GetNodeDocumentID(i);

                        // Each adapter's connection is opened only when closed or broken, and
                        // closed again after its command. No connection stays open between rows.
                        if (this.operationsTableAdapter.Connection.State == ConnectionState.Closed | this.operationsTableAdapter.Connection.State == ConnectionState.Broken)
                        {
                            this.operationsTableAdapter.Connection.Open();
                        }

                        string cmdstring = "";
                        cmdstring = "DELETE FROM Operations WHERE DocumentID = ?";
                        OleDbCommand cmdex = new OleDbCommand(cmdstring, this.operationsTableAdapter.Connection);
                        cmdex.Parameters.AddWithValue("DocumentID", stateDoc);
                        // ExecuteScalar runs the DELETE; its return value is ignored.
                        cmdex.ExecuteScalar();

                        if (this.operationsTableAdapter.Connection.State == ConnectionState.Open)
                        {
                            this.operationsTableAdapter.Connection.Close();
                        }

                        if (this.documentTableAdapter.Connection.State == ConnectionState.Closed | this.documentTableAdapter.Connection.State == ConnectionState.Broken)
                        {
                            this.documentTableAdapter.Connection.Open();
                        }

                        string cmdstring1 = "";
                        cmdstring1 = "DELETE FROM Document WHERE id = ?";
                        OleDbCommand cmdex1 = new OleDbCommand(cmdstring1, this.documentTableAdapter.Connection);
                        cmdex1.Parameters.AddWithValue("id", stateDoc);
                        cmdex1.ExecuteScalar();

                        if (this.documentTableAdapter.Connection.State == ConnectionState.Open)
                        {
                            this.documentTableAdapter.Connection.Close();
                        }
                    }
                }
            }

            // Reloads so the removed documents disappear from the tree.
            RefreshDocumentTreeList();
        }
        #endregion

        #region Update GUI
        private void DocumentTreeList_CustomDrawNodeCell(object sender, CustomDrawNodeCellEventArgs e)
        {
            // Reads state and file name by the node's root-level index. Rows in state 3, and rows
            // whose scanned file no longer exists, are drawn in gray 8pt Arial; other rows keep
            // the default appearance.
            int i = DocumentTreeList.Nodes.IndexOf(e.Node);
            string NodeState = GetStateNode(i);

            if (NodeState == "3")
            {
                System.Drawing.Font s = new System.Drawing.Font("Arial", 8f, System.Drawing.FontStyle.Regular,
                    System.Drawing.GraphicsUnit.Point, ((byte)(0)));
                e.Appearance.ForeColor = System.Drawing.Color.Gray;
                e.Appearance.Font = s;
            }
            else
            {
                string filename = FunctionsClass.GetCurrentFileNameNode(i, DocumentTreeList);

                if (!File.Exists(filename))
                {
                    System.Drawing.Font s = new System.Drawing.Font("Arial", 8f, System.Drawing.FontStyle.Regular,
                    System.Drawing.GraphicsUnit.Point, ((byte)(0)));
                    e.Appearance.ForeColor = System.Drawing.Color.Gray;
                    e.Appearance.Font = s;
                }
            }
        }
        #endregion

        private void TopMostCheckItm_CheckedChanged(object sender, ItemClickEventArgs e)
        {
            // Keeps the form's TopMost flag equal to the check item.
            if (TopMostCheckItm.Checked)
            {
                TopMost = true;
            }
            else
            {
                TopMost = false;
            }
        }

        private void OpenDocBbtn_ItemClick(object sender, ItemClickEventArgs e)
        {
            // Follows the same checks as the double-click path for the first selected row, without
            // the launch and Optimize branches. OnFileOpened also runs after the not-found
            // messages.
            string filename = FunctionsClass.GetCurrentFileName(0, DocumentTreeList); // Полный путь к файлу в папке сканированных

            if (FunctionsClass.GetState(0, DocumentTreeList) != "3")
            {
                if (File.Exists(filename))
                {
                    if (FunctionsClass.CheckFileOccup(filename))
                    {
                        WindowManager.GetMessage(32, filename, "");
                        return;
                    }

                    _presenter.OpenImageFromFile(filename);
                }
                else
                {
                    WindowManager.GetMessage(18, filename, "");
                }
            }
            else
            {
                WindowManager.GetMessage(18, filename, "");
            }

            OnFileOpened();
        }

        private void FieldsBbtn_ItemClick(object sender, ItemClickEventArgs e)
        {
            DocumentTreeList.ColumnsCustomization();
        }

        private void DocumentTreeList_AfterCheckNode(object sender, NodeEventArgs e)
        {
            // Checking a node selects it and unchecking deselects it. SelectionChanged does the
            // reverse, so checkbox and selection stay in step.
            if (e.Node.Checked)
            {
                e.Node.Selected = true;
            }
            else
            {
                e.Node.Selected = false;
            }
        }

        private void DocumentTreeList_SelectionChanged(object sender, EventArgs e)
        {
            // Rewrites every root node's checkbox from its selection state.
            for (int i = 0; i <= DocumentTreeList.Nodes.Count - 1; i++)
            {                
                if (DocumentTreeList.Nodes[i].Selected)
                {
                    DocumentTreeList.Nodes[i].Checked = true;
                }
                else
                {
                    DocumentTreeList.Nodes[i].Checked = false;
                }
            }
        }

        private void FreeDrawingBbtn_ItemClick(object sender, ItemClickEventArgs e)
        {
            // Returns the viewer's mouse to default mode.
            _presenter.MouseMode = Logic.Interface.MouseMode.Default;
        }

        #region PreviewPages

        //обработчик выбора страницы
        private void PreviewLW_SelectedIndexChanged(object sender, EventArgs e)
        {
            log.Info("Метод PreviewLW_SelectedIndexChanged");
            // Acts only when the focused item is also selected. Its 0-based index becomes a
            // 1-based page number, so item 0 selects page 1.
            if ((PreviewLW.FocusedItem != null) && (PreviewLW.FocusedItem.Selected))
            {
                _presenter.OnSelectCurrentPage(PreviewLW.FocusedItem.Index+1);
            }
        }

        //Преобразоватиние документа в растровую картинку
        private System.Drawing.Bitmap CreateBitmap(StdPicture pict)
        {
            // Returns null for a null picture. Otherwise it builds a Bitmap from the picture's
            // bitmap and palette handles.
            if (pict == null)
                return null;
            return System.Drawing.Image.FromHbitmap((IntPtr)pict.Handle, (IntPtr)pict.hPal);
        }

        //Добавление в лист предпросмотра элемента
        private void AddThumb(System.Drawing.Bitmap bmp, int tid)
        {
            // Thumbnails from a stale load are dropped when tid differs from currentThreadId. The
            // image added at position n is shown by preview item n-1: with two images already in
            // ImgList, the new one lands at 2 and goes to item 1. An image added at position 0 is
            // given to no item.
            if (currentThreadId == tid && bmp!=null)
            {
                int index = ImgList.Images.Count;
                ImgList.Images.Add("", bmp);
                if (index > 0 && index <= PreviewLW.Items.Count)
                    PreviewLW.Items[index - 1].ImageIndex = index;
            }
        }

        //Указание выделенных изображений
        public int[] SelectedPages
        {
            get
            {
                // Returns the 1-based page numbers of the selected items in list order. For
                // example, items 0 and 2 selected give {1, 3}; with no selection the array is
                // empty.
                List<int> selectIndexList = new List<int>();

                for (int i = 0; i < PreviewLW.Items.Count; i++)
                {
                    if (PreviewLW.Items[i].Selected)
                    {
                        selectIndexList.Add(i + 1);
                    }
                }

                return selectIndexList.ToArray();
            }
            set
            {
                // Ignored on an empty list. The handler is detached while items are reselected, so
                // setting pages does not call back into the presenter through OnSelectCurrentPage.
                if (PreviewLW.Items.Count == 0)
                    return;

                PreviewLW.SelectedIndexChanged -= PreviewLW_SelectedIndexChanged;
                
                for (int i = 0; i < PreviewLW.Items.Count; i++) 
                {
                    // Each item is selected exactly when its 1-based number appears in value; all
                    // others are deselected.
                    PreviewLW.Items[i].Selected = Array.IndexOf(value, i + 1) != -1;
                }

                // A single positive page also updates the page editor and scrolls to it: {3} sets
                // the editor to 3 and makes item 2 visible. Several pages or a 0 skip this.
                if (value.Length == 1 && value[0] > 0)
                {
                    SetCurPageButtonItem.EditValue = value[0];
                    PreviewLW.EnsureVisible(value[0]-1);
                }

                PreviewLW.SelectedIndexChanged += PreviewLW_SelectedIndexChanged;
            }
        }
        #endregion

        #region IForm

        //Установка размеров окна и состояния(закреплено, скрыто) панелей  
        public void SetFormParameters(IniParametrs parameters)
        {
            // Restores the window and dock layout. A stored X or Y outside the primary screen's
            // width or height resets to 0 and is written back into parameters. For example, X 2500
            // on a 1920-wide screen becomes 0.
            Size = new System.Drawing.Size(parameters.Sizewidth, parameters.Sizeheight);

            if (parameters.Locationx >= System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width | parameters.Locationx < 0)
                parameters.Locationx = 0;

            if (parameters.Locationy >= System.Windows.Forms.Screen.PrimaryScreen.Bounds.Height | parameters.Locationy < 0)
                parameters.Locationy = 0; 

            Location = new System.Drawing.Point(parameters.Locationx, parameters.Locationy);

            // Docking styles are applied first, then the control panel's stored location and size.
            ControldockPanel.Dock = parameters.DocumDockingStyle;
            NavigatordockPanel.Dock = parameters.NavigatorDockingStyle;
            PreviewDockPanel.Dock = parameters.PagePreviewDockingStyle;

            ControldockPanel.Location = parameters.DocPanelLocation;
            ControldockPanel.Size = parameters.DocPanelSize;

            if (parameters.NavigatorVisible)
            {
                NavigatordockPanel.Visibility = DevExpress.XtraBars.Docking.DockVisibility.Visible;
            }
            else
            {
                NavigatordockPanel.Visibility = DevExpress.XtraBars.Docking.DockVisibility.Hidden;
            }

            if (parameters.PreviewPageVisible)
            {
                PreviewDockPanel.Visibility = DevExpress.XtraBars.Docking.DockVisibility.Visible;
            }
            else
            {
                PreviewDockPanel.Visibility = DevExpress.XtraBars.Docking.DockVisibility.Hidden;
            }
            // TopMost is restored only in read-only mode. GetFormParameters likewise saves it only
            // in the two read-only work modes.
            if (_presenter.IsReadonly)
            {
                TopMost = parameters.TopMost;
                TopMostCheckItm.Checked = parameters.TopMost;
            }

            // WorkRegim 1 selects the hand tool and 2 selects area zooming. Any other value leaves
            // both items unchanged.
            if (parameters.WorkRegim == 1)
            {
                HandCheckItem.Checked = true;
                AreaZoomingCheckItem.Checked = false;  
            }
            else if (parameters.WorkRegim == 2)
            {
                HandCheckItem.Checked = false;
                AreaZoomingCheckItem.Checked = true;  
            }

            // Only the exact string "yes" hides the settings button; nothing here shows it again.
            if (parameters.HideSettings == "yes")
            {
                PropertiesBtn.Visibility = BarItemVisibility.Never;
            }
        }

        public void GetFormParameters(IniParametrs parameters)
        {
            // Writes the current layout back into the same fields that SetFormParameters reads.
            parameters.Sizewidth = Size.Width;
            parameters.Sizeheight = Size.Height;
            parameters.Locationx = Location.X;
            parameters.Locationy = Location.Y;

            parameters.DocumDockingStyle = ControldockPanel.Dock;
            parameters.NavigatorDockingStyle = NavigatordockPanel.Dock;
            parameters.PagePreviewDockingStyle = PreviewDockPanel.Dock;

            parameters.DocPanelLocation = ControldockPanel.Location;
            parameters.DocPanelSize = ControldockPanel.Size;

            // Visibility states other than Visible and Hidden, such as auto-hide, leave the stored
            // flag unchanged.
            if (NavigatordockPanel.Visibility == DevExpress.XtraBars.Docking.DockVisibility.Visible)
            {
                parameters.NavigatorVisible = true;
            }
            else if (NavigatordockPanel.Visibility == DevExpress.XtraBars.Docking.DockVisibility.Hidden)
            {
                parameters.NavigatorVisible = false;
            }

            if (PreviewDockPanel.Visibility == DevExpress.XtraBars.Docking.DockVisibility.Visible)
            {
                parameters.PreviewPageVisible = true;
            }
            else if (PreviewDockPanel.Visibility == DevExpress.XtraBars.Docking.DockVisibility.Hidden)
            {
                parameters.PreviewPageVisible = false;
            }

            if (_presenter.Mode == WorkModes.BatchImageReadOnly || _presenter.Mode == WorkModes.ImageReadOnly)
            {
                parameters.TopMost = TopMost;
            }

            // Area zooming wins if both items are checked. With neither checked, WorkRegim keeps
            // its previous value.
            if (AreaZoomingCheckItem.Checked)
            {
                parameters.WorkRegim = 2;
            }
            else if (HandCheckItem.Checked)
            {
                parameters.WorkRegim = 1;
            }
        }

        public IntPtr WindowHandle
        {

            get
            {
                // Returns IntPtr.Zero before the window exists, because reading Handle would
                // otherwise force the handle to be created.
                if (!IsHandleCreated)
                {
                    return IntPtr.Zero;
                }
                return Handle;
            }
        }

        //Установка значений на контролы на форме MainForm
        public void SetProperties(MainFormControlProperties properties)
        {
            SetControlsProperties(properties);
        }

        string Logic.Interface.IForm.OpenFileDialog(string filter, string defaultExt, string initDirectory)
        {
            log.Info("Метод IForm.OpenFileDialog");
            // Returns the chosen path, or null when the dialog is not confirmed. Both the file and
            // its path must exist.
            OpenFileDialog ofd = new OpenFileDialog();
            ofd.Filter = filter;
            ofd.DefaultExt = defaultExt;
            ofd.InitialDirectory = initDirectory;

            ofd.AddExtension = true;
            ofd.CheckFileExists = true;
            ofd.CheckPathExists = true;
            ofd.ValidateNames = true;
            ofd.Title = "Открыть файл";

            if (ofd.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                return null;
            return ofd.FileName;
        }

        string Logic.Interface.IForm.OpenSaveDialog(string filter, string defaultExt, int selectedExt, string fileName)
        {
            log.Info("Метод IForm.OpenSaveDialog");
            // Starts in the directory of fileName, with the name stripped of its extension;
            // AddExtension then appends the chosen filter's extension. selectedExt is the filter
            // index, which WinForms counts from 1. Returns null on cancel.
            SaveFileDialog sfd = new SaveFileDialog();
            sfd.FileName = Path.GetFileNameWithoutExtension(fileName);
            sfd.AddExtension = true;
            sfd.CheckFileExists = false;
            sfd.CheckPathExists = true; ;
            sfd.InitialDirectory = Path.GetDirectoryName(fileName); ;

            sfd.Filter = filter;
            sfd.FilterIndex = selectedExt;
            sfd.ValidateNames = true;
            sfd.Title = "Сохранить как";

            if (sfd.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                return null;

            return sfd.FileName;
        }
        #endregion
    }    
}
