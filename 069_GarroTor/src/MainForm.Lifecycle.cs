/*
 * Manages the main form's lifecycle and its document grid. On load it copies the protocol database
 * into the shared FenreMex folder if it is only next to the application, and points the three
 * table adapters at one Jet OLE DB connection. It then fills the grid, hooks insert callbacks that
 * record the new identity, lets the presenter initialise, sets the scan-mode buttons from the
 * saved settings and restores saved layouts. On closing it asks about unsaved changes and saves
 * the layouts that load restores. In between, the grid is refreshed after file-state checks, TWAIN
 * window messages are routed through the form's message filter, and toolbar handlers pass save,
 * zoom, rotate and flip requests to the presenter.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Xml.Serialization;
using DevExpress.Utils;
using DevExpress.Utils.Localization;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Docking;
using DevExpress.XtraBars.Ribbon.ViewInfo;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraTreeList.Localization;
using DevExpress.XtraTreeList.Nodes;
using DevExpress.XtraTreeList.ViewInfo;
using TalbeVia.Clnt;
using TalbeVia.Common.Interfaces;
using FenreMex.Connect;
using GarroTor.Logic;
using GarroTor.Logic.Interface;
using GarroTor.Logic.Presenter;
using GarroTor.Logic_Ex;
using TwainLib;
using DataRow = System.Data.DataRow;

namespace GarroTor
{
    public partial class MainForm 
    {
        /// <summary>
        /// Runs after the barcode adapter writes each row. For inserts it reads the identity on the
        /// same connection, so IdentityId holds the key of the row just added; OnSaveBtnItemClick
        /// later passes that value to InsertOperation. Any failure is logged and IdentityId keeps
        /// its previous value.
        /// </summary>
        protected void OnRowUpdatedBarCode(object sender, OleDbRowUpdatedEventArgs args)
        {
            try
            {
                if (args.StatementType == StatementType.Insert)
                {
                    // @@IDENTITY is tracked per connection, so the query must use the adapter's
                    // own connection; on another connection it would not see this insert.
                    var sql = new OleDbCommand("SELECT @@IDENTITY", barCodesTableAdapter.Connection);
                    // ExecuteScalar returns an object, so the unboxing cast assumes an integer
                    // identity; any other type throws and ends in the catch below.
                    IdentityId = (int) sql.ExecuteScalar();
                }
            }
            catch (Exception ex)
            {
                log.Error("",ex);
            }
        }

        /// <summary>
        /// Скрываем команды главного меню
        /// </summary>
        private void EnableManeMenu()
        {
            // Sets the editing commands (page deletion, merging, swapping, clipboard, image
            // cleanup and rotation) to Never, which removes them from the ribbon. MainForm_Load
            // calls this for the read-only modes, so none of these commands can be reached there.
            DeleteEmptyPagesButtonItem.Visibility = BarItemVisibility.Never;
            DelPageBBtn.Visibility = BarItemVisibility.Never;
            DeleteEmptyPagesButtonItem.Visibility = BarItemVisibility.Never;
            MergeDocumentsBBtnItem.Visibility = BarItemVisibility.Never;
            DeleteEmptyPagesButtonItem.Visibility = BarItemVisibility.Never;
            SwapPageBBtnItem.Visibility = BarItemVisibility.Never;
            DeleteEmptyPagesButtonItem.Visibility = BarItemVisibility.Never;
            Represent.Visibility = BarItemVisibility.Never;
            DeleteEmptyPagesButtonItem.Visibility = BarItemVisibility.Never;
            CutBBtn.Visibility = BarItemVisibility.Never;
            DeleteEmptyPagesButtonItem.Visibility = BarItemVisibility.Never;
            CopyBBtn.Visibility = BarItemVisibility.Never;
            DeleteEmptyPagesButtonItem.Visibility = BarItemVisibility.Never;
            PasteBBtn.Visibility = BarItemVisibility.Never;
            DeleteEmptyPagesButtonItem.Visibility = BarItemVisibility.Never;
            UnSkewBttn.Visibility = BarItemVisibility.Never;
            DeleteEmptyPagesButtonItem.Visibility = BarItemVisibility.Never;
            ClearBttn.Visibility = BarItemVisibility.Never;
            DeleteEmptyPagesButtonItem.Visibility = BarItemVisibility.Never;
            BrightnesBttn.Visibility = BarItemVisibility.Never;
            DeleteEmptyPagesButtonItem.Visibility = BarItemVisibility.Never;
            OptimizeSizeBttn.Visibility = BarItemVisibility.Never;
            DeleteEmptyPagesButtonItem.Visibility = BarItemVisibility.Never;
            RotateBBtn.Visibility = BarItemVisibility.Never;
            DeleteEmptyPagesButtonItem.Visibility = BarItemVisibility.Never;
        }

        /// <summary>
        /// Reloads the BarCodes and Document tables and reselects a node by position, not by
        /// record. It then fills the unbound oversize-flag column. Errors are logged rather than
        /// thrown, and for OLE DB failures each provider error is logged as well.
        /// </summary>
        public void RefreshDocumentTreeList()
        {

            try
            {
                // Stays 0 unless exactly one node is selected, so with no selection or a multiple
                // selection the first node is reselected after the reload.
                var row = 0;
                if (DocumentTreeList.Selection.Count == 1)
                {
                    // Only the index among top-level nodes is kept, so after the reload whichever
                    // record now sits at that position gets selected.
                    row = DocumentTreeList.Nodes.IndexOf(DocumentTreeList.Selection[0]);
                }
                // Проверяем присутствие файлов
                CheckAllRows();
                log.Info("Обновление грида документов");
                log.Info("Строка подключения: " + documentTableAdapter.Connection.ConnectionString);
                // Both fills target protocolDataSet over the single connection assigned in
                // MainForm_Load.
                barCodesTableAdapter.Fill(protocolDataSet.BarCodes);
                documentTableAdapter.Fill(protocolDataSet.Document);
                if (DocumentTreeList.Nodes.Count > 0)
                {
                    // Example: node 4 was selected, but the reload leaves 3 nodes (indexes 0–2); 4
                    // is out of range, so the first node is used instead.
                    if (row >= DocumentTreeList.Nodes.Count)
                    {
                        row = 0;
                    }
                    //выполняем сие действие из-за бага. Если не сбросить выделение с текущей строки, а установить снова на первую, то она не выделится
                    SelectTreeNodes(false);
                    // Selection, check mark and focus are set on the same node so that it is
                    // highlighted, checked and current at once.
                    DocumentTreeList.Nodes[row].Selected = true; // Выделяем строку
                    DocumentTreeList.Nodes[row].Checked = true;
                    DocumentTreeList.SetFocusedNode(DocumentTreeList.Nodes[row]);
                }
                // Looked up by column Name rather than field name because this column has no data
                // field; its values come only from the loop below.
                TreeListColumn colControlMaxFileSize = DocumentTreeList.Columns.ColumnByName("colControlMaxFileSize");
                // A nonzero ControlMaxFileSize turns the size check on; the limit itself is
                // MaxFileSize.
                if (ImageIniParametrs.ControlMaxFileSize != 0)
                {
                   
                    colControlMaxFileSize.Visible = true;
                                                                            // Проставляем состояние превышения слишком большого размера
                    for (int i = 0; i <= DocumentTreeList.Nodes.Count-1; i++)
                    {
                         // The FileSize cell is read as text and converted. Example: with
                         // MaxFileSize 1000000, a size of 1500000 gives flag 1, while exactly
                         // 1000000 gives 0 because the comparison is strict.
                         int Size =Convert.ToInt32( GetSizeDocuments(i));
                        int ASize = 0;
                        if ( Size> ImageIniParametrs.MaxFileSize)
                        {
                            ASize = 1;
                        }
                        // Stores 0 or 1 in the node; GetStateControlFileSize reads this value back
                        // as a string for a selected node.
                        DocumentTreeList.Nodes[i].SetValue(colControlMaxFileSize, ASize);

                    }
                }
                else
                {
                    colControlMaxFileSize.Visible = false;
                }


             
            }
            catch (System.Exception ex)
            {
                log.Error("", ex);

                // Only OleDbException carries the provider's error collection; other exceptions
                // are logged just once, above.
                var exc = ex as OleDbException;

                if (exc != null)
                {
                    foreach (OleDbError err in exc.Errors)
                    {
                    
                        log.Info("Message: " + err.Message + "\n" +
                        "Native: " + err.NativeError.ToString() + "\n" +
                        "Source: " + err.Source + "\n" +
                        "SQL: " + err.SQLState + "\n");
                    }
                }
            }


        }


        /// <summary>
        ///  Проверяем присутствие файлов
        /// </summary>
        private void CheckAllRows()
        {
         
                // For every top-level node, compares the stored state with the files on disk.
                // State "1" with a missing document file becomes "3". State "4" falls back to "1"
                // when the document exists but its recognized file is gone. All other states are
                // left as they are. The recognized file is checked only when the document file
                // exists.
                for (int i = 0; i <= DocumentTreeList.Nodes.Count - 1; i++)
                {
                    string AFileName = FunctionsClass.GetCurrentFileNameNode(i, DocumentTreeList);
                    string AFileNameRecognize = GetRecognizeFileNameNode(i);
                    string State = FunctionsClass.GetStateNode(i, DocumentTreeList);
                    
                    // Обработка если проапдает текущий файл
                    if (File.Exists(AFileName)==false)
                    {
                        if (State == "1")
                        {
                            SetStateRowNode("3", i, 1, "Документ был удален из хранилища.");
                        }
                    }
                    else if ((File.Exists(AFileNameRecognize) == false))
                    {
                        // Example: a node in state "4" whose document file exists but whose
                        // recognized file is missing goes back to state "1".
                        if (State == "4")
                        {
                            SetStateRowNode("1", i, 1, "Распознанный файл был удален.");
                        }
                    }
                }
          


        }

        /// <summary>
        /// Sets the form up in a fixed order: database location, connection, grid fill, row-updated
        /// handlers, presenter start, mode-dependent menus, scan buttons, layouts, then the
        /// optional image. Any exception is logged and the remaining steps are skipped.
        /// </summary>
        private void MainForm_Load(object sender, EventArgs e)
        {
            log.Info("Метод MainForm_Load");
            string imageName = null;
            // _formParameters is opened as an image only when it names an existing file; otherwise
            // Init parses it as a parameter string.
            if (File.Exists(_formParameters))
                imageName = _formParameters;



            try
            {
                // Если перешли на ЛИ 1.7, а файл protocol.mdb уже  есть в папке Documents and Settings\All Users\Общие документы\FenreMex - то считаем, что работаем с версией 1.7 и дальше.
                // В противном случае берем файл из дирректории приложения и копируем его
                if (FileManager.Exists(FilePath.Application, FileName.ProtocolMdb) && !FileManager.Exists(FilePath.FenreMex, FileName.ProtocolMdb))
                {
                    // Makes sure the target folder exists before the database is copied into it.
                    FileManager.EnsurePath(FilePath.FenreMex);
                FileManager.CopyFile(FileManager.GetFileName(FilePath.Application, FileName.ProtocolMdb),
                                FileManager.GetFileName(FilePath.FenreMex, FileName.ProtocolMdb));
                }

                // Set before the grid is first filled, so the tree list's built-in texts appear in
                // Russian.
                TreeListLocalizer.Active = new RussianTreeListLocalizer();
                log.Info("Подключаемся к базе");
                // A single connection is shared by all three adapters. This lets the identity
                // query in OnRowUpdatedBarCode see inserts made through the barcode adapter, and
                // UpdateEditRow opens and closes this same connection.
                var con =
                    new OleDbConnection("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" +
                                           FileManager.GetFileName(FilePath.FenreMex, FileName.ProtocolMdb));
                documentTableAdapter.Connection = con;
                operationsTableAdapter.Connection = con;
                barCodesTableAdapter.Connection = con;
                


 
                // The first fill happens before the presenter's OnFormLoad, so the grid already
                // has data when the presenter starts.
                RefreshDocumentTreeList();
               


        
                // Subscribed once per load; a second subscription would run each handler twice for
                // every updated row.
                barCodesTableAdapter.Adapter.RowUpdated += new OleDbRowUpdatedEventHandler(OnRowUpdatedBarCode);
                documentTableAdapter.Adapter.RowUpdated += new OleDbRowUpdatedEventHandler(OnRowUpdatedDocument);
                
                _presenter.OnFormLoad();

                //документооборот доступен только для некоторых режимов работы
                if (_presenter.Mode == WorkModes.BatchImageReadOnly |
                    _presenter.Mode == WorkModes.ImageReadOnly)
                {
                    EnableManeMenu();
                    HandCheckItem.Checked = false;
                    AreaZoomingCheckItem.Checked = true;
                }

                // Attaches TreeViewMenu as the right-click menu of the document grid.
                MainbarManager.SetPopupContextMenu(DocumentTreeList, TreeViewMenu);
                //устанавливаем активную кнопку и фильтр для документооборота

                if (((_presenter.Mode == WorkModes.BatchImage) |
                     (_presenter.Mode == WorkModes.BatchPdf) |
                     (_presenter.Mode == WorkModes.BatchImageReadOnly)) && !_presenter.IsOle)
                {
                    PacketScanBtn.Down = false;
                    ScanAllPagesButtonItem.Down = false;
                    ScanOnePageBtn.Down = false;
                    switch (_presenter.InitParameters.ScanMode)
                    {
                        case 1:
                            ScanAllPagesButtonItem.Down = true;
                            _presenter.ScanRegim = 1;
                            break;
                        case 2:
                            ScanOnePageBtn.Down = true;
                            break;

                        case 3:
                            PacketScanBtn.Down = true;
                            break;

                    }

                    FilterDocumentCbx.EditValue = RepFilterDocumentCbx.Items[0].ToString();
                }
                else
                {
                    PacketScanBtn.Down = false;
                    ScanAllPagesButtonItem.Down = false;
                    ScanOnePageBtn.Down = false;
                    // Outside batch modes there is no packet scanning. Example: saved ScanMode 3
                    // presses the all-pages button, so UpdateScanRegim below rewrites ScanMode and
                    // ScanRegim to 1.
                    switch (_presenter.InitParameters.ScanMode)
                    {
                        case 1:
                            ScanAllPagesButtonItem.Down = true;
                            _presenter.ScanRegim = 1;
                            break;
                        case 2:
                            ScanOnePageBtn.Down = true;
                            break;

                        case 3:
                            ScanAllPagesButtonItem.Down = true;
                            break;
                    }
                }


                
                // Saved layouts are restored only when their files exist; on a first run the
                // designer layout stays in place.
                FileManager.EnsurePath(FilePath.FenreMex);
                if (FileManager.Exists(FilePath.FenreMex, FileName.FenreMexToolBarXml))
                {
                    ribbon.Toolbar.RestoreLayoutFromXml(FileManager.GetFileName(FilePath.FenreMex, FileName.FenreMexToolBarXml));
                }
                if (FileManager.Exists(FilePath.FenreMex, FileName.FenreMexDocumentGridXml))
                {
                    DocumentTreeList.RestoreLayoutFromXml(FileManager.GetFileName(FilePath.FenreMex, FileName.FenreMexDocumentGridXml));
                }


                // In OLE mode the file arrives through Init instead, so a file passed on the
                // command line is opened only outside OLE.
                if (!string.IsNullOrEmpty(imageName)&!_presenter.IsOle)
                {
                    _presenter.OpenImageFromFile(imageName);
                }
               
                // Runs after the buttons are set, so the presenter's ScanRegim and the saved
                // ScanMode match the pressed button.
                UpdateScanRegim();

                SynchronizeFormItemsWithProperties();
              
            }
            catch (Exception ex)
            {
                log.Error("", ex);
            }

            log.Info("Успешно");
        }

        /// <summary>
        /// Called after the form has closed; layouts and the unsaved-change prompt were already
        /// handled in MainForm_FormClosing.
        /// </summary>
        private void MainForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            log.Info("Метод MainForm_FormClosed");
            _presenter.OnFormClose();

        }

        private void OpenBBtn_ItemClick(object sender, ItemClickEventArgs e)
        {
            log.Info("Метод OpenBBtn_ItemClick");
            // Clears the previous barcode selection before opening, so it does not carry over to
            // the newly opened file.
            _presenter.BarCodeSelectDocument = null;
            ClearBarCode();
            _presenter.OnOpenButtonClick();
        }

        /// <summary>
        /// Writes a new file size and page count straight to the DOCUMENT row whose id sits in node
        /// Row. The dataset is not updated, so the grid shows the old values until
        /// RefreshDocumentTreeList runs. Failures, including an empty id cell, are logged.
        /// </summary>
        public void UpdateEditRow(int Row, long FileSize, int APageCount)
        {
            log.Info("Метод UpdateEditRow");
            try
            {
                var colid = DocumentTreeList.Columns.ColumnByFieldName("id");
                var id = DocumentTreeList.Nodes[Row].GetValue(colid);
                // A row with an empty id is skipped, so no update runs for it.
                var aid = id.ToString();
                if (aid != "")
                {


                    // Opens the connection only if it is Closed or Broken, and closes it again
                    // after the update.
                    if (documentTableAdapter.Connection.State == ConnectionState.Closed|documentTableAdapter.Connection.State == ConnectionState.Broken)
                    { 
                        documentTableAdapter.Connection.Open();
                    }
                    // OLE DB binds ? placeholders by position, so the three parameters must be
                    // added in the order FileSize, PageCount, id.
                    var aInsertCommand =
                        new OleDbCommand(
                            "UPDATE DOCUMENT SET FileSize = ?,PageCount = ? WHERE id = ?", documentTableAdapter.Connection);
                    // The long size is sent as a Double parameter.
                    aInsertCommand.Parameters.Add("FileSize", OleDbType.Double).Value = FileSize;
                    aInsertCommand.Parameters.Add("PageCount", OleDbType.Integer).Value = APageCount;
                    aInsertCommand.Parameters.Add("id", OleDbType.Integer).Value = id;
                    // The UPDATE returns no result set, so the scalar value is ignored; the row is
                    // changed all the same.
                    aInsertCommand.ExecuteScalar();

                    if (documentTableAdapter.Connection.State == ConnectionState.Open)
                    {
                        documentTableAdapter.Connection.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error("", ex);
            }
        }
        private void FlipVerticalButtonItem_ItemClick(object sender, ItemClickEventArgs e)
        {
            log.Info("Метод FlipVerticalButtonItem_ItemClick");
        }

        private void FlipHorizontalButtonItem_ItemClick(object sender, ItemClickEventArgs e)
        {
            log.Info("Метод FlipHorizontalButtonItem_ItemClick");
        }

        /// <summary>
        /// Maps a button tag code to a zoom action. Codes 0–2 click the fit buttons, so their own
        /// handlers run. Codes 4–11 pass a zoom percentage to the presenter. Code 3 and unknown
        /// codes do nothing. Example: tag 7 zooms to 100%.
        /// </summary>
        private void PerformZoomAction(int actionCode)
        {
            switch (actionCode)
            {
                case 0: FitToViewerBBtn.PerformClick(); break;
                case 1: FitToWidthButtonItem.PerformClick(); break;
                case 2: FitToHeightButtonItem.PerformClick(); break;
                case 4: _presenter.OnZoomButtonClick(25); break;
                case 5: _presenter.OnZoomButtonClick(50); break;
                case 6: _presenter.OnZoomButtonClick(75); break;
                case 7: _presenter.OnZoomButtonClick(100); break;
                case 8: _presenter.OnZoomButtonClick(150); break;
                case 9: _presenter.OnZoomButtonClick(200); break;
                case 10: _presenter.OnZoomButtonClick(500); break;
                case 11: _presenter.OnZoomButtonClick(1000); break;
            }
        }

        private void btnSubItemZoom_ItemClick(object sender, ItemClickEventArgs e)
        {
            log.Info("Метод btnSubItemZoom_ItemClick");
            // Only BarButtonItem senders carry a usable zoom tag; any other item is logged and
            // ignored.
            if ((e.Item as BarButtonItem) == null)
            {
                log.Warn("Команду Zoom вызывает элемент управления, не являющийся кнопкой");
            }
            else
            {
                try
                {
                    // A string tag such as "5" becomes 5, which zooms to 50%; a null tag converts
                    // to 0 and fits the image to the viewer.
                    int actionCode = Convert.ToInt32(e.Item.Tag);
                    PerformZoomAction(actionCode);
                }
                catch (InvalidCastException ex)
                {
                    log.Error("Невозможно выполнить приведение тэга кнопки к целому числу", ex);
                }
            }
        }

        private void RotateByAngleRepositorySpinEdit_EditValueChanging(object sender, ChangingEventArgs e)
        {
            log.Info("Метод RotateByAngleRepositorySpinEdit_EditValueChanging");
            // Rotates on every change of the spin value, so each step of the editor triggers a new
            // rotation.
            _presenter.RotateByAngle(Convert.ToInt32(e.NewValue));
        }

        /// <summary>
        /// Fills the status labels from the image info, or shows "-" in each label when the info is
        /// null. Size is shown height first. Example: an image 3508 high and 2480 wide shows
        /// "3508x2480". Only the horizontal resolution is displayed.
        /// </summary>
        public void UpdateImageInfo(ImageInfo? info)
        {
            log.Info("Метод UpdateImageInfo");
            if (info.HasValue)
            {
                SizeValueLbl.Text = Convert.ToString(info.Value.Dimention.Height) + "x" +
                                    Convert.ToString(info.Value.Dimention.Width);
                ResolutionValueLbl.Text = Convert.ToString(info.Value.Resolution.Width) + " DPI";
                ColorModelValueLbl.Text = info.Value.ColorSpace;
                BitDepthValueLbl.Text = Convert.ToString(info.Value.PixelDepth) + " " + "Бит";
                PageCountValueLbl.Text = Convert.ToString(info.Value.PageCount);
            }
            else
            {
                SizeValueLbl.Text = "-";
                ColorModelValueLbl.Text = "-";
                ResolutionValueLbl.Text = "-";
                BitDepthValueLbl.Text = "-";
                PageCountValueLbl.Text = "-";
            }
        }

        private void SaveButtonItem_ItemClick(object sender, ItemClickEventArgs e)
        {
            log.Info("Метод SaveButtonItem_ItemClick");
            _presenter.OnSaveAsButtonClick();
        }


        private void SaveAsPDFButtonItem_ItemClick(object sender, ItemClickEventArgs e)
        {
            log.Info("Метод SaveAsPDFButtonItem_ItemClick");
             // Releasing PDF presses TIFF, so one format stays chosen. If both buttons are down,
             // the TIFF check runs last and wins.
             if (!SaveAsPDFButtonItem.Down)
                SaveAsTiffButtonItem.Down = !SaveAsPDFButtonItem.Down;

            if (SaveAsPDFButtonItem.Down)
            
                _presenter.SaveAsType = FileType.Pdf;
            
            if (SaveAsTiffButtonItem.Down)
            
                _presenter.SaveAsType = FileType.Tiff;
            
            Savebtn.Enabled = true;
        }

        private void DeleteButtonItem_ItemClick(object sender, ItemClickEventArgs e)
        {
            log.Info("Метод DeleteButtonItem_ItemClick");
            _presenter.OnDeletePagesButtonClick(true);
        }


        private void UpdateScanRegim()
        {
            // Reset first, so ScanRegim stays 0 when no scan button is down; ScanMode keeps its
            // old value in that case.
            _presenter.ScanRegim = 0;

            // Each pressed button overwrites both values in turn; if several are down, the last
            // one checked wins (packet, then one page, then all pages).
            if (ScanAllPagesButtonItem.Down)
            {
                _presenter.InitParameters.ScanMode = 1;
                _presenter.ScanRegim = 1;
                
            }

            if (ScanOnePageBtn.Down)
            {
                _presenter.InitParameters.ScanMode = 2;
                _presenter.ScanRegim = 2;
                
            }

            if (PacketScanBtn.Down)
            {
                _presenter.InitParameters.ScanMode = 3;
                _presenter.ScanRegim = 3;
               
            }
        }



        /// <summary>
        /// Removes the form from the application's message filters once; the msgfilter flag
        /// prevents a second removal. Activate then returns focus to the form.
        /// </summary>
        void EndingSetup()
        {
            // clear MessageFilter registration
            if (msgfilter)
            {
                Application.RemoveMessageFilter(this);
                msgfilter = false;
                Activate();
            }
        }

        #region IMessageFilter Members

        /// <summary>
        /// Every window message first goes to the TWAIN wrapper. Messages it does not recognise
        /// (Not) return false and are handled normally. Close requests end the filtering and close
        /// the source. Every recognised command returns true, so it is not dispatched further;
        /// TransferReady and DeviceEvent are consumed with no action here.
        /// </summary>
        bool IMessageFilter.PreFilterMessage(ref Message m)
        {
            TwainCommand cmd = tw.PassMessage(ref m);
            if (cmd == TwainCommand.Not)
                return (false);

            switch (cmd)
            {
                case TwainCommand.CloseRequest:
                    {
                        EndingSetup();
                        tw.CloseSrc();
                        break;
                    }
                case TwainCommand.CloseOk:
                    {
                        EndingSetup();
                        tw.CloseSrc();
                        break;
                    }
                case TwainCommand.TransferReady:
                    {
                        break;
                    }
                case TwainCommand.DeviceEvent:
                    {
                        break;
                    }
            }
            return (true);
        }

        #endregion

        public bool ChangeProfileDialog(string currentProfile)
        {
            // Opens the profile dialog in choose mode, starting from the current profile.
            var changeProfile = new ChangeProfile
                                    {
                                        ChooseMode = true,
                                        ChooseProfile = "Укажите имя профиля",
                                        CaptionChangeProfile = "Выбор профиля",
                                        CurrentProfileName = currentProfile
                                    };

            // Returns true only when the dialog ends with OK; the presenter then reloads its
            // profiles under the chosen name.
            if (changeProfile.ShowDialog() == DialogResult.OK)
            {
                _presenter.RefreshProFiles(changeProfile.CurrentProfileName);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns None when nothing is modified. Otherwise it asks whether to save: Yes saves, and
        /// a failed save turns the answer into Cancel; No clears the file name text.
        /// MainForm_FormClosing keeps the form open only on Cancel.
        /// </summary>
        private DialogResult CheckModifyed()
        {
            log.Info("Метод CheckModifyed");
            var result = DialogResult.None;
            if (_presenter.IsModified)
            {
            
                    result = WindowManager.GetMessage(Logic.OCR.Message.ConfirmSaveChanges,
                                                                  _presenter.GetFileNameForSaving());
                    if ((result == DialogResult.Yes) && (!OnSaveBtnItemClick()))
                        result = DialogResult.Cancel;
                

                if (result == DialogResult.No)
                    SetFileNameText("");
            }
            return result;

        }

        /// <summary>
        /// Starts at OK, so an unmodified image passes straight through. When the image is
        /// modified, an OK answer triggers a save, and a failed save turns the result into Cancel.
        /// </summary>
        private DialogResult CheckModifyedRecognize()
        {
            log.Info("Метод CheckModifyedRecognize");
            var result = DialogResult.OK;
            if (_presenter.IsModified)
            {

                result = WindowManager.GetMessage(Logic.OCR.Message.NotSavedSuccessfully,_presenter.FileName);
                    if ((result == DialogResult.OK) && (!OnSaveBtnItemClick()))
                        result = DialogResult.Cancel;
                

            
            }
            return result;

        }


        public void CreateNewFile()
        {
            // Uses PerformClick so the same handler runs as for a user click.
            NewBBtn.PerformClick();
        }

        public void Scan()
        {

            _presenter.ProcessScan();

        }

        /// <summary>
        /// Parses _formParameters into a system id and a file name and hands both to the
        /// presenter's OLE start-up. The scan button is re-enabled here because a successful OLE
        /// save disables it.
        /// </summary>
        public void Init()
        {
            log.Info("Метод Init");
            string filename = null;
            Focus();

            ScanBBtn.Enabled = true;

                int nSysId = 0;
                ParseParametrs(_formParameters, out nSysId, out filename);

                _presenter.InitOLE(nSysId, filename);
            

        }

        /// <summary>
        /// Saves through the presenter and returns whether the save succeeded; both CheckModifyed
        /// variants rely on this result. In OLE mode the target name comes from OleFileName. A
        /// successful save of an existing document is logged as EditDocument with the current
        /// IdentityId.
        /// </summary>
        private bool OnSaveBtnItemClick()
        {
            log.Info("Метод OnSaveBtnItemClick");
            if (_presenter.HasOleFile)
            {
                    _presenter.FileName = OleFileName;
            }
            bool result = _presenter.OnSaveButtonClick();

            if (result & !_presenter.IsNew)
            {
                InsertOperation(ProtocolWork.OperationType.EditDocument,
                                ProtocolWork.OperationState.Success,
                                DateTime.Now, IdentityId, null, "");
            }

            if (result & _presenter.IsOle)
            {
                // Falls back to the presenter's OLE name when FileName is null; an empty name
                // leaves OleFileName unchanged.
                string filename = _presenter.FileName ?? _presenter.OleFileName;
                
                if (!string.IsNullOrEmpty(filename))
                {
                    OleFileName = filename;
                }

                ScanBBtn.Enabled = false;
                // ClearingView may have no subscriber, so it is invoked only when set.
                if (ClearingView != null)
                {
                    ClearingView.Invoke();
                }
            }

            return result;
        }

        
        private void Optimize()
        {
            log.Info("Метод Optimize");
            _presenter.OnOptimizeButtonClick();
        }
        private void RepresentVertBttn_ItemClick(object sender, ItemClickEventArgs e)
        {
            log.Info("Метод RepresentVertBttn_ItemClick");
            _presenter.OnFlipVerticalButtonClick();
        }

        private void RepresentHorisontal_ItemClick(object sender, ItemClickEventArgs e)
        {
            log.Info("Метод RepresentHorisontal_ItemClick");
            _presenter.OnFlipHorizontalButtonClick();
        }

        /// <summary>
        /// The form stays open only when the save prompt returns Cancel. Otherwise background
        /// thumbnail loading is stopped, both layouts are written to the FenreMex folder that
        /// MainForm_Load restores them from, and the presenter is notified.
        /// </summary>
        private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            log.Info("Метод MainForm_FormClosing");
            if (CheckModifyed() != DialogResult.Cancel)
            {

                // CancelAsync only requests cancellation; the background worker stops when it
                // checks for it.
                backgroundThumbLoader.CancelAsync();

                string path = FileManager.GetPath(FilePath.FenreMex);
                FileManager.EnsurePath(FilePath.FenreMex);
                ribbon.Toolbar.SaveLayoutToXml(Path.Combine(path, "FenreMexToolBar.xml"));
                DocumentTreeList.SaveLayoutToXml(Path.Combine(path, "FenreMexDocumentGrid.xml"));
                _presenter.FormClosing();
            }

            else
                e.Cancel = true;

        }

        private void SaveAsTiffButtonItem_ItemClick(object sender, ItemClickEventArgs e)
        {
            log.Info("Метод SaveAsTiffButtonItem_ItemClick");
            // Unlike the PDF handler, this one does not force the other button down; if both are
            // released, SaveAsType keeps its previous value.
            if (SaveAsPDFButtonItem.Down)
                _presenter.SaveAsType = FileType.Pdf;
            if (SaveAsTiffButtonItem.Down)
                _presenter.SaveAsType = FileType.Tiff;
            Savebtn.Enabled = true;
        }

        #region Работа с деревом документов

        private void DeleteItems()
        {
            log.Info("Метод DeleteItems");
            // Holds the last value returned by DeleteOneRecord and decides how each later selected
            // record is handled.
            int Result = 0;
            if (DocumentTreeList.Selection.Count > 0)
            {           
                                for (int i = 0; i <= DocumentTreeList.Selection.Count - 1; i++)
                                {
                                    // While Result is 0 or 1, each record goes to DeleteOneRecord
                                    // with false. Once it returns 2, the remaining records only
                                    // get state "3" with a cancellation message. On 3, calls pass
                                    // true. Example: with three records selected, if the first
                                    // call returns 2, the second and third are only marked.
                                    if ((Result == 0) | (Result == 1)) 
                                    Result = FunctionsClass.DeleteOneRecord(i, false, DocumentTreeList, ImageIniParametrs, documentTableAdapter, operationsTableAdapter, Environment.UserName, _presenter.FileName, this); //1-удалить все, 2-удалить 3-отмена
                                        else if (Result == 2) 
                                        FunctionsClass.SetStateRow("3", i, 3, "Операция была отменена", DocumentTreeList, ImageIniParametrs, documentTableAdapter, operationsTableAdapter, Environment.UserName);
                                else if (Result == 3) { 
                                Result = FunctionsClass.DeleteOneRecord(i, true, DocumentTreeList, ImageIniParametrs, documentTableAdapter, operationsTableAdapter, Environment.UserName, _presenter.FileName, this); //1-удалить все, 2-удалить 3-отмена

                                };
                }

                // Reloads the grid after the loop so the removed or re-marked records show their
                // new state.
                RefreshDocumentTreeList();

            }

        }


        private void DocumentTreeList_Click(object sender, EventArgs e)
        {
           
            // Updates the menu commands to match the node that was clicked.
            SetMenu();
        }


        /// <summary>
        /// The index refers to the current selection, not to the node list. A null id converts to
        /// 0.
        /// </summary>
        private int GetDocumentID(int Arow)
        {
            log.Info("Метод GetDocumentID");
            var colid = DocumentTreeList.Columns.ColumnByFieldName("id");
            var id = DocumentTreeList.Selection[Arow].GetValue(colid);
            return Convert.ToInt32(id);
        }

        /// <summary>
        /// Same as GetDocumentID, but the index refers to the top-level node list.
        /// </summary>
        private int GetNodeDocumentID(int Arow)
        {
            log.Info("Метод GetNodeDocumentID");
            var colid = DocumentTreeList.Columns.ColumnByFieldName("id");
            var id = DocumentTreeList.Nodes[Arow].GetValue(colid);
            return Convert.ToInt32(id);
        }

      
        public string GetState(int Arow, TreeList DocumentTreeList)
        {

            
            // The parameter has the same name as the form's grid field, so the grid that is passed
            // in is the one used.
            return FunctionsClass.GetState(Arow, DocumentTreeList);
          
        }

        /// <summary>
        /// Reads the 0/1 flag set by RefreshDocumentTreeList for the selected node at index Arow.
        /// </summary>
        public string GetStateControlFileSize(int Arow)
        {
            log.Info("Метод GetStateControlFileSize");
            var colid = DocumentTreeList.Columns.ColumnByName("colControlMaxFileSize");
            var id = DocumentTreeList.Selection[Arow].GetValue(colid);
            return id.ToString();
        }

     
        /// <summary>
        /// Returns the FileSize cell of a top-level node as text; RefreshDocumentTreeList converts
        /// it to an integer for the size check.
        /// </summary>
        public string GetSizeDocuments(int Arow)
        {
            log.Info("Метод GetSizeDocuments");
            var colid = DocumentTreeList.Columns.ColumnByFieldName("FileSize");
            var id = DocumentTreeList.Nodes[Arow].GetValue(colid);
            return id.ToString();
        }

        #endregion
    }
}
