/*
 * Keeps the page thumbnail strip (PreviewLW with its ImgList) and the protocol tables (Document,
 * BarCodes, Operations in protocolDataSet) in step with scanning and barcode work.
 * PrepareThumbnail fills the strip with placeholder slots that share image 0. UpdateThumbnail then
 * posts real images to the UI thread, and the insert, delete and move methods keep item captions
 * numbered 1..n. On the protocol side, InsertToProtocol and InsertBarCodeToProtocol find the
 * document row by path through DocumentInDB and then call CreateBarCode or UpdateBarCode. Each of
 * these writes through its table adapter at once and records the result with InsertOperation.
 * CheckFileDublicate and ReplaceFile settle a save onto an existing file and return a mode code to
 * the caller.
 */
using System;
using System.Drawing;
using System.Data;
using System.Windows.Forms;
using log4net;
using System.IO;
using GarroTor.Utils.Helper;
using FenreMex;
using DevExpress.XtraBars;
using GarroTor.Properties;
using DevExpress.XtraTreeList.Nodes;
using GarroTor.ProtocolWork;
using GarroTor.Logic;
using TalbeVia.Common.Interfaces;
using GarroTor.SingleImageScan.Configure;
using FenreMex.Base.Utils;
namespace GarroTor
{
    public partial class MainForm : DevExpress.XtraBars.Ribbon.RibbonForm, GarroTor.Logic.IMainForm, System.Windows.Forms.IMessageFilter, GarroTor.Logic.Interface.IForm
    {
        #region IMainForm Members

        /// <summary>
        /// Rebuilds the strip as count placeholder items captioned "1".."count", all showing image
        /// index 0. PreviewLW_SelectedIndexChanged is detached while items are cleared and added,
        /// so those changes don't run the selection handler, and it is attached again after
        /// EndUpdate. For example, count 3 gives items "1", "2" and "3", all showing the blank
        /// frame.
        /// </summary>
        public void PrepareThumbnail(Size size, int count)
        {
            PreviewLW.SelectedIndexChanged -= new System.EventHandler(this.PreviewLW_SelectedIndexChanged);
            PreviewLW.BeginUpdate();
            PreviewLW.Clear();

            ImgList.Images.Clear();
            // The list is emptied before the size is set, and every image added later is stored at
            // this size, so thumbnails passed to ChangeThumb or InsertThumbnail are shown at it.
            ImgList.ImageSize = size;
            Bitmap empty = new Bitmap(size.Width, size.Height);
            using (Graphics g = Graphics.FromImage(empty))
            {
                g.Clear(Color.White);
                // The rectangle runs to Width-1 and Height-1 so the right and bottom edges fall
                // inside the bitmap. For 100x140 it spans 0,0 to 99,139.
                g.DrawRectangle(Pens.Silver, 0, 0, size.Width - 1, size.Height - 1);
                // This is the first image after Clear, so it gets index 0, the placeholder index
                // that new items in this file are created with.
                ImgList.Images.Add(empty);
            }

            for (int z = 0; z < count; z++)
                PreviewLW.Items.Add((z + 1).ToString(), 0);

            PreviewLW.EndUpdate();
            PreviewLW.SelectedIndexChanged += new System.EventHandler(this.PreviewLW_SelectedIndexChanged);
            PreviewLW.Update();
        }

        /// <summary>
        /// Has the same signature as ChangeThumb so UpdateThumbnail can post it through BeginInvoke
        /// with the thumb and page arguments.
        /// </summary>
        private delegate void AddThumbDelegate(Bitmap thumb, int page);

        /// <summary>
        /// Appends thumb to ImgList and points the 1-based page item at it. If the strip has fewer
        /// items than page, placeholder items with the next numbers are added first. With 2 items
        /// and page 5, items "3", "4" and "5" are added and item index 4 gets the new image. The
        /// image the item showed before stays in ImgList.
        /// </summary>
        private void ChangeThumb(Bitmap thumb, int page)
        {
            // Read before Add, so idx equals the index the appended image receives.
            int idx = ImgList.Images.Count;
            ImgList.Images.Add(thumb);
            while (PreviewLW.Items.Count < page)
                PreviewLW.Items.Add((PreviewLW.Items.Count + 1).ToString(), 0);


            PreviewLW.Items[page - 1].ImageIndex = idx;
            PreviewLW.Update();
        }

        /// <summary>
        /// BeginInvoke queues ChangeThumb on the thread that owns PreviewLW's handle and returns
        /// without waiting. Calls made off the UI thread are therefore applied later, in the order
        /// they were posted. A null thumb is ignored and the slot keeps its current image.
        /// </summary>
        public void UpdateThumbnail(int page, Bitmap thumb)
        {
            if (thumb != null)
            {
                PreviewLW.BeginInvoke(new AddThumbDelegate(ChangeThumb), thumb, page);
            }
        }

        /// <summary>
        /// Appends thumb to ImgList and inserts a new item at the 1-based position page, while the
        /// selection handler is detached. Page 0 inserts at the front, like page 1.
        /// </summary>
        public void InsertThumbnail(int page, Bitmap thumb)
        {
            PreviewLW.SelectedIndexChanged -= new System.EventHandler(this.PreviewLW_SelectedIndexChanged);
            int idx = ImgList.Images.Count;
            ImgList.Images.Add(thumb);
            // When an item already sits at the target slot, its screen position is saved. The new
            // item is then put at that spot with AutoArrange off, so the view doesn't place it
            // elsewhere before arranging resumes. When page-1 equals the item count (appending),
            // pt stays Empty and no repositioning is done.
            if (page != 0)
            {
                Point pt = Point.Empty;
                if ((page - 1) < PreviewLW.Items.Count)
                    pt = PreviewLW.Items[page - 1].Position;

                // The caption given here is provisional, because the loop below renumbers every
                // item.
                ListViewItem newitem = PreviewLW.Items.Insert(page - 1, page.ToString(), idx);

                if (pt != Point.Empty)
                {
                    PreviewLW.AutoArrange = false;
                    newitem.Position = pt;
                    PreviewLW.AutoArrange = true;
                }
            }
            else
                PreviewLW.Items.Insert(page, page.ToString(), idx);

            // Insertion shifts every later item, so all captions are rewritten from the index.
            // Inserting at page 2 into 1,2,3 gives 1,new,2,3, which becomes 1,2,3,4.
            for (int i = 0; i < PreviewLW.Items.Count; ++i)
                PreviewLW.Items[i].Text = (i + 1).ToString();

            PreviewLW.SelectedIndexChanged += new System.EventHandler(this.PreviewLW_SelectedIndexChanged);
        }

        /// <summary>
        /// Removes the 1-based page item and renumbers the remaining captions from 1, with the
        /// selection handler detached. Its image stays in ImgList. A page outside 1..Count makes
        /// RemoveAt throw ArgumentOutOfRangeException before the handler is attached again.
        /// </summary>
        public void DeleteThumbnail(int page)
        {
            PreviewLW.SelectedIndexChanged -= new System.EventHandler(this.PreviewLW_SelectedIndexChanged);
            PreviewLW.Items.RemoveAt(page - 1);
            for (int i = 0; i < PreviewLW.Items.Count; ++i)
                PreviewLW.Items[i].Text = (i + 1).ToString();
            PreviewLW.SelectedIndexChanged += new System.EventHandler(this.PreviewLW_SelectedIndexChanged);
        }

        /// <summary>
        /// Moves the item at 1-based page to 1-based destination. Both indexes are read from the
        /// list as it is before the removal, and the selection handler is detached during the move.
        /// </summary>
        public void MoveThumbnail(int page, int destination)
        {
            PreviewLW.SelectedIndexChanged -= new System.EventHandler(this.PreviewLW_SelectedIndexChanged);
            // Both positions are captured before the removal, which changes indexes. destPt is
            // where the moved item is finally placed.
            Point destPt = PreviewLW.Items[destination - 1].Position;
            Point lastPt = PreviewLW.Items[PreviewLW.Items.Count - 1].Position;
            
            // A clone of the item is inserted, and the original instance is the one removed.
            ListViewItem item = (ListViewItem)PreviewLW.Items[page - 1].Clone();
            PreviewLW.Items.RemoveAt(page - 1);
           
            PreviewLW.AutoArrange = false;
            // After the removal Count is one less. destination-1 equal to Count means the target
            // is the end of the list, so the clone is appended.
            if ((destination - 1) == PreviewLW.Items.Count)
                PreviewLW.Items.Add(item);
            else
            {
                // Walks from the last item down to the destination index. Each item receives the
                // position held in lastPt, and its old position is carried to the next step.
                // AutoArrange stays off until the moved item is placed.
                for (int i = PreviewLW.Items.Count - 1; i >= (destination - 1); i--)
                {
                    Point tmp = PreviewLW.Items[i].Position;
                    PreviewLW.Items[i].Position = lastPt;
                    lastPt = tmp;
                }
                PreviewLW.Items.Insert(destination - 1, item);
            }
            item.Position = destPt;
            PreviewLW.AutoArrange = true;
            // Only captions between the two indexes change, because items outside that range keep
            // their index. Moving page 2 to destination 4 rewrites indexes 1 to 3 as "2" to "4".
            for (int i = Math.Min(page - 1, destination - 1); i <= Math.Max(page - 1, destination - 1); i++)
                PreviewLW.Items[i].Text = (i + 1).ToString();
            PreviewLW.SelectedIndexChanged += new System.EventHandler(this.PreviewLW_SelectedIndexChanged);
        }

        #endregion


        /// <summary>
        /// Returns -1 when AfileName doesn't exist and no prompt is shown, 0 for cancel, 1 for
        /// save-as with AfileName changed to the path the user chose, and 2 when ReplaceFile
        /// cleared the old file. ReplaceFile can also turn a replace choice into 0. Any other
        /// SaveMode from the dialog is returned unchanged.
        /// </summary>
        public int CheckFileDublicate(ref string AfileName)
        {
            log.Info("Метод CheckFileDublicate");
            int res = 0;//отмена
            if (File.Exists(AfileName))
            {
                ConfirmDuplicateFileSave f = new ConfirmDuplicateFileSave();
                f.AFileName = Path.GetFileName(AfileName);
                if (f.ShowDialog() == DialogResult.OK)
                {
                    // SaveMode 1 leads to the save-as dialog, 2 leads to ReplaceFile, and other
                    // values skip both branches.
                    res = f.SaveMode;
                    if (res == 1)
                    {
                        // сохранить как...
                        SaveFileDialog FileDialog = new SaveFileDialog();
                        string AfileExtention = Path.GetExtension(AfileName);
                        string AfilePath = Path.GetDirectoryName(AfileName);
                        string AfileNameFilter = Path.GetFileNameWithoutExtension(AfileName);
                        // Builds a one-entry filter from the extension, so "scan.tif" gives
                        // "*.tif-files|*.tif".
                        string AfileFilter = "*" + AfileExtention + "-files" + "|" + "*" + AfileExtention;
                        FileDialog.DefaultExt = AfileExtention;
                        FileDialog.AddExtension = true;
                        FileDialog.CheckFileExists = false;
                        FileDialog.CheckPathExists = true;
                        FileDialog.InitialDirectory = AfilePath;
                        FileDialog.Filter = AfileFilter;
                        FileDialog.RestoreDirectory = true;
                        FileDialog.ValidateNames = true;
                        // The suggested name is the old name with a suffix, and AddExtension with
                        // DefaultExt puts the extension back if the user leaves it off.
                        FileDialog.FileName = AfileNameFilter + "_копия";
                        FileDialog.Title = "Сохранить как";
                        if (FileDialog.ShowDialog() == DialogResult.OK)
                        {
                            // AfileName is a ref parameter, so the caller saves to the chosen
                            // path.
                            AfileName = FileDialog.FileName;
                        }
                        else
                        {
                            // вообще-то тут по идее без else делать нечего, просто AfileName не имзенится и при сохранение
                            // выскочит эксепшн, т.к. файл существует. Но мы будем считать что выбрали на вообще сохранять в
                            // файл
                            res = 0; //отмена
                        }
                    }
                    else if (res == 2)
                    {
                        // заменить файл
                        res = ReplaceFile(ref AfileName);
                    }
                }
                else
                {
                    // вообще-то тут по идее без else делать нечего, просто AfileName не имзенится и при сохранение
                    // выскочит эксепшн, т.к. файл существует. Но мы будем считать что выбрали на вообще сохранять в
                    // файл
                    res = 0; //отмена
                }
            }
            else
            {
                // -1 marks that there was no collision, which is kept apart from 0 (cancel).
                res = -1;
            }
            return res;
        }
        /// <summary>
        /// Shows the percentage in the ribbon zoom editor, so 150 becomes "150 %".
        /// </summary>
        public void ZoomChanged(int percent)
        {
            // Изменим в меню текущее значение зума
            ZoomBBtn.EditValue = percent.ToString() + " %";

        }
        /// <summary>
        /// While the pointer is over a barcode, the right-click menu of clientPanel is replaced by
        /// barCodeMenu.
        /// </summary>
        public void MouseInBarcode(GarroTor.Logic.Interface.BarcodeInfo barcode, Point position)
        {
            ribbon.SetPopupContextMenu(clientPanel, barCodeMenu);
        }
        /// <summary>
        /// Puts MainPopupMenu back as the right-click menu once the pointer leaves the barcode.
        /// </summary>
        public void MouseOutBarcode(Point position)
        {
            ribbon.SetPopupContextMenu(clientPanel, MainPopupMenu);
        }

        /// <summary>
        /// Writes the DocumentTreeList grid to filePath as an Excel (xls) file.
        /// </summary>
        public void ExportDocumentsToXls(string filePath)
        {
            DocumentTreeList.ExportToXls(filePath);
        }

        /// <summary>
        /// Clears the way for overwriting AfileName. If no protocol row matches the name (rowIndex
        /// below 0), it returns 0 and nothing is deleted. If the row state is "4", the user must
        /// confirm deleting that row's recognize file. On OK, the recognize file is deleted, the
        /// state is set to "1", the target file is deleted and the state is set to "3". Any other
        /// state skips the prompt, deletes the target and sets "3". The method returns 2 on
        /// success, and any exception is logged and turns into 0.
        /// </summary>
        private int ReplaceFile(ref string AfileName)
        {
            log.Info("Метод ReplaceFile");
            int res = 0;//отмена
            int rowIndex = 0;
            try
            {
                rowIndex = GetRowByFileName(AfileName);
                if (rowIndex >= 0)
                {
                    if (GetStateNode(rowIndex) == "4")
                    {
                        string rowFileName = GetRecognizeFileNameNode(rowIndex);
                        ConfirmDeleteRecognizeFile f = new ConfirmDeleteRecognizeFile();
                        f.AFileName = rowFileName;
                        if (f.ShowDialog() == DialogResult.OK)
                        {
                            if (File.Exists(rowFileName))
                            {
                                File.Delete(rowFileName);
                            }
                            // The state is written between the two deletions, so a failure while
                            // deleting AfileName leaves the row at "1" rather than "3".
                            SetStateRowNode("1", rowIndex, 1, "");
                            if (File.Exists(AfileName))
                            {
                                File.Delete(AfileName);
                            }
                            SetStateRowNode("3", rowIndex, 1, "");
                            res = 2;//заменить
                        }
                        else
                        {
                            // вообще-то тут по идее без else делать нечего, просто AfileName не имзенится и при сохранение
                            // выскочит эксепшн, т.к. файл существует. Но мы будем считать что выбрали на вообще сохранять в
                            // файл
                            res = 0; //отмена
                        }
                    }
                    else
                    {
                        if (File.Exists(AfileName))
                        {
                            File.Delete(AfileName);
                        }
                        SetStateRowNode("3", rowIndex, 1, "");
                        res = 2;//заменить
                    }
                }
            }
            catch (Exception e)
            {
                log.Error("",e);
                res = 0;//отмена
            }
            return res;
        }

        public void InsertBarCodeValueToAttribute(GarroTor.Logic.Interface.BarcodeInfo barcode)
        {
            log.Info("Метод InsertBarCodeValueToAttribute");
            // In batch mode the barcode is also recorded in the protocol for the presenter's
            // current file with this form's page count, before it is shown in the two editors.
            if (_presenter.IsBatch)
            {
                InsertBarCodeToProtocol(_presenter.FileName, this.PageCount, barcode);
            }
            BarCodeValueTE.Text = barcode.Value;
            BarCodeTypeValueTE.Text = barcode.Type;
        }
        public void ClearBarCodeAttributes() {
            BarCodeValueTE.Text = string.Empty;
            BarCodeTypeValueTE.Text = string.Empty;
        }
        /// <summary>
        /// Attaches barcode to an existing document and never creates a document row. When the
        /// presenter's BarCodeSelectDocument has a value, the document selected in the tree is used
        /// instead of the one matched by path, and the method returns if nothing is selected. If
        /// the document already has a barcode, that barcode row is overwritten. Otherwise
        /// CreateBarCode adds a barcode and links it to the document.
        /// </summary>
        public void InsertBarCodeToProtocol(string NewFileName, int pageCount, GarroTor.Logic.Interface.BarcodeInfo? barcode)
        {
            log.Info("Метод InsertToProtocol");

            string filePath = Path.GetDirectoryName(NewFileName);
            string scanExtention = Path.GetExtension(NewFileName);
            string fileName = Path.GetFileNameWithoutExtension(NewFileName);
            FileInfo f = new FileInfo(NewFileName);
            // Size is stored in whole kilobytes by integer division, so 5000 bytes gives 4. A
            // missing file gives 0.
            long fileSize = f.Exists ? f.Length / 1024 : 0;
            DateTime createDate = DateTime.Now;

            int documentId;
            // When no live document matches, documentId stays -1, Find returns -1 and the method
            // exits at the check below.
            DocumentInDB(filePath, fileName, scanExtention, out documentId);

            int DocumentRow;
            // определим текущий документ
            if (!_presenter.BarCodeSelectDocument.HasValue)
            {
                DocumentRow =
                documentBindingSource.Find(protocolDataSet.Document.idColumn.ColumnName, documentId);
            }
            else
            {
                if ((documentId = GetSelectIdDocument()) < 0)
                    return;
                DocumentRow =
                documentBindingSource.Find(protocolDataSet.Document.idColumn.ColumnName, documentId);
            }


            if (DocumentRow < 0)
                return;

            object barCodeObj =
            ((DataRowView)documentBindingSource[DocumentRow]).Row[protocolDataSet.Document.BarCodeIDColumn.ColumnName];

            // BarCodeID holds DBNull while the document has no barcode, and then a new barcode row
            // is created instead of updated.
            if (!(barCodeObj is System.DBNull))
            {
                documentId = GetSelectIdDocument();
                // Passing -1 keeps UpdateBarCode from inserting a row, so only the existing
                // barcode with this id is changed.
                UpdateBarCode(barcode, (int)barCodeObj, -1);
                RefreshDocumentTreeList();
            }
            else
            {
                CreateBarCode(barcode, filePath, fileName, scanExtention, fileSize, false, documentId, pageCount);
            }
        }
        /// <summary>
        /// Records a scanned file. If a live document with the same path, name and extension
        /// already exists and this is not a replace, the user chooses: Yes adds a new document row,
        /// No attaches the barcode to the existing document as InsertBarCodeToProtocol does, and
        /// Cancel returns with no change.
        /// </summary>
        public void InsertToProtocol(string NewFileName, int pageCount, GarroTor.Logic.Interface.BarcodeInfo? barcode, bool isReplacing)
        {
            log.Info("Метод InsertToProtocol");

            string filePath = Path.GetDirectoryName(NewFileName);
            string scanExtention = Path.GetExtension(NewFileName);
            string fileName = Path.GetFileNameWithoutExtension(NewFileName);
            FileInfo f = new FileInfo(NewFileName);
            long fileSize = f.Exists ? f.Length / 1024 : 0;
            DateTime createDate = DateTime.Now;

            int documentId;
            bool docExist = DocumentInDB(filePath, fileName, scanExtention, out documentId);

            // Starts at Yes, so a file without a matching document, or a replace, always gets a
            // new document row.
            DialogResult saveMode = DialogResult.Yes;
            if (docExist && !isReplacing)
            {
                saveMode = DevExpress.XtraEditors.XtraMessageBox.Show("Создать новый документ?", "Предупреждение",
                      MessageBoxButtons.YesNoCancel, MessageBoxIcon.Asterisk);
                if (saveMode == DialogResult.Cancel)
                    return;
            }

            if (saveMode == DialogResult.Yes)
            {
                // -1 is passed as documentId because CreateBarCode ignores it when it creates a
                // new document.
                CreateBarCode(barcode, filePath, fileName, scanExtention, fileSize, true, -1, pageCount);
            }
            else if (saveMode == DialogResult.No)
            {

                int DocumentRow;
                // определим текущий документ
                if (!_presenter.BarCodeSelectDocument.HasValue)
                {
                    DocumentRow =
                    documentBindingSource.Find(protocolDataSet.Document.idColumn.ColumnName, documentId);
                }
                else
                {
                    if ((documentId = GetSelectIdDocument()) < 0)
                        return;
                    DocumentRow =
                    documentBindingSource.Find(protocolDataSet.Document.idColumn.ColumnName, documentId);
                }

                object barCodeObj =
                ((DataRowView)documentBindingSource[DocumentRow]).Row[protocolDataSet.Document.BarCodeIDColumn.ColumnName];

                if (!(barCodeObj is System.DBNull))
                {
                    documentId = GetSelectIdDocument();
                    UpdateBarCode(barcode, (int)barCodeObj, -1);
                    RefreshDocumentTreeList();
                }
                else
                {
                    CreateBarCode(barcode, filePath, fileName, scanExtention, fileSize, false, documentId, pageCount);
                }
            }
        }

        /// <summary>
        /// Builds one Operations row from the enum values cast to int, the document id, the time,
        /// the Windows user name and a comment built by the presenter. It writes the row through
        /// the adapter at once, so every call is its own save.
        /// </summary>
        public void InsertOperation(ProtocolWork.OperationType operationType, OperationState operationState, DateTime dt, int documentID, GarroTor.Logic.Interface.BarcodeInfo? barcode, string error)
       {
            log.Info("Метод InsertOperation");
            DataRow dr = protocolDataSet.Operations.NewRow();
            dr[protocolDataSet.Operations.OperTypeIDColumn.ColumnName] = (int)operationType;
            dr[protocolDataSet.Operations.StateIDColumn.ColumnName] = (int)operationState;
            dr[protocolDataSet.Operations.DocumentIDColumn.ColumnName] = documentID;
            dr[protocolDataSet.Operations.DateTimeColumn.ColumnName] = dt;
            dr[protocolDataSet.Operations.ExecutorNameColumn.ColumnName] = Environment.UserName;
            dr[protocolDataSet.Operations.CommentsColumn.ColumnName] = _presenter.GetBarCodeOperationCommentMessage(operationState, operationType, barcode, error);
            protocolDataSet.Operations.Rows.Add(dr);
            operationsTableAdapter.Update(protocolDataSet.Operations);
        }
        

        /// <summary>
        /// Rebuilds a BarcodeInfo from the BarCodes row with this id, or returns null when
        /// barCodesBindingSource has no such row. DBNull columns read as 0.
        /// </summary>
        public GarroTor.Logic.Interface.BarcodeInfo? GetBarCodeByID(int barCodeId)
        {
            log.Info("Метод GetBarCodeByID");
            GarroTor.Logic.Interface.BarcodeInfo? barCode = null;
            int barCodeRow =
                barCodesBindingSource.Find(protocolDataSet.BarCodes.IDColumn.ColumnName, barCodeId);
            if (barCodeRow >= 0)
            {
                GarroTor.Logic.Interface.BarcodeInfo b = new GarroTor.Logic.Interface.BarcodeInfo();
                b.Type = ((DataRowView)barCodesBindingSource[barCodeRow]).Row[protocolDataSet.BarCodes.BarCodeTypeColumn.ColumnName].ToString();
                b.Value = ((DataRowView)barCodesBindingSource[barCodeRow]).Row[protocolDataSet.BarCodes.BarCodeValueColumn.ColumnName].ToString();
                b.PageNumber = ConvertToInt(((DataRowView)barCodesBindingSource[barCodeRow]).Row[protocolDataSet.BarCodes.PageColumn.ColumnName]);
                
                int x = ConvertToInt(((DataRowView)barCodesBindingSource[barCodeRow]).Row[protocolDataSet.BarCodes.X1Column.ColumnName]);
                int y = ConvertToInt(((DataRowView)barCodesBindingSource[barCodeRow]).Row[protocolDataSet.BarCodes.Y1Column.ColumnName]);

                int w = ConvertToInt(((DataRowView)barCodesBindingSource[barCodeRow]).Row[protocolDataSet.BarCodes.WidthColumn.ColumnName]);
                int h = ConvertToInt(((DataRowView)barCodesBindingSource[barCodeRow]).Row[protocolDataSet.BarCodes.HeightColumn.ColumnName]);

                double a = ConvertToDouble(((DataRowView)barCodesBindingSource[barCodeRow]).Row[protocolDataSet.BarCodes.AngleColumn.ColumnName].ToString());
                
                b.Angle = a;
                
                // The corners come from the stored X1, Y1, Width and Height as an axis-aligned
                // box, and the angle is kept only in Angle. x=10, y=20, w=100, h=30 gives TopRight
                // 110,20, BottomLeft 10,50 and BottomRight 110,50.
                b.TopLeft.X = x;
                b.TopLeft.Y = y;

                b.TopRight.X = x + w;
                b.TopRight.Y = y;

                b.BottomLeft.X = x;
                b.BottomLeft.Y = y + h;

                b.BottomRight.X = x + w;
                b.BottomRight.Y = y + h;
                barCode = b; 
            }
            return barCode;
        }

        /// <summary>
        /// Looks for a Document row with exactly this path, name and extension whose StateID is not
        /// '3'. The sort is id DESC, so when there are several matches the highest id is returned.
        /// Returns false with documentId -1 when none match.
        /// </summary>
        public bool DocumentInDB(string filePath, string fileName, string scanExtention, out int documentId)
        {
            log.Info("Метод DocumentInDB");
            documentId = -1;
            DataSet ds = (DataSet)documentBindingSource.DataSource;
            DataTable docTable = ds.Tables["Document"];
            DataRow[] documentRow = docTable.Select("FilePath='" + EscapeFilterValue(filePath) + "' and FileName='" + EscapeFilterValue(fileName) + "' and ScanExtention='"
                                                    + EscapeFilterValue(scanExtention) + "' and StateID<> '3'", "id DESC");
            if (documentRow.Length > 0)
            {
                documentId = (int)documentRow[0]["id"];
                return true;
            }
            return false;
        }

        /// <summary>
        /// Doubles single quotes so a value can sit inside a quoted DataTable.Select literal, so
        /// d'oc becomes d''oc. Null is returned as null.
        /// </summary>
        private static string EscapeFilterValue(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Returns the BarCodeID of the first selected top-level node that has one, or -1. It reads
        /// the row at the same index in documentBindingSource, so it relies on node i matching
        /// binding item i. A selected document without a barcode is skipped and the scan goes on.
        /// </summary>
        public int GetSelectIdBarCode()
        {
            log.Info("Метод GetSelectIdBarCode");
            for (int i = 0; i <= (DocumentTreeList.Nodes.Count - 1); i++)
            {
                if (DocumentTreeList.Nodes[i].Selected)
                {
                    DataRow selectedRow = ((DataRowView)documentBindingSource[i]).Row;

                    if (!selectedRow.IsNull(protocolDataSet.Document.BarCodeIDColumn))
                    {
                        return (int)selectedRow[protocolDataSet.Document.BarCodeIDColumn];
                    }
                }
            }
            return -1;
        }

        /// <summary>
        /// Returns the "id" cell of the first selected top-level node when it holds an int,
        /// otherwise -1. Child nodes are not searched.
        /// </summary>
        public int GetSelectIdDocument()
        {
            log.Info("Метод GetSelectIdDocument");
            for (int i = 0; i <= (DocumentTreeList.Nodes.Count - 1); i++)
            {
                if (DocumentTreeList.Nodes[i].Selected)
                {
                    DevExpress.XtraTreeList.Columns.TreeListColumn col = DocumentTreeList.Columns.ColumnByFieldName("id");
                    object o = DocumentTreeList.Nodes[i].GetValue(col);
                    if (o != null && o is int)
                    {
                        return (int)o;
                    }
                }
            }
            return -1;
        }

        /// <summary>
        /// Clears the document's BarCodeID and saves it before deleting the barcode row, so the
        /// document no longer refers to that barcode when the row goes. Success and failure are
        /// each recorded as a DeleteBarCode operation. Any exception returns false after the error
        /// operation is written.
        /// </summary>
        public bool DeleteBarCode(int documentId, int barCodeId)
        {
            log.Info("Метод DeleteBarCode");
            try
            {
                DataRow[] documentRow = protocolDataSet.Document.Select("ID='" + documentId + "'");
                if (documentRow.Length > 0)
                {
                    documentRow[0][protocolDataSet.Document.BarCodeIDColumn.ColumnName] = DBNull.Value;
                    documentTableAdapter.Update(protocolDataSet.Document);
                }

                barCodesTableAdapter.Delete(barCodeId);
                
                InsertOperation(ProtocolWork.OperationType.DeleteBarCode, OperationState.Success, DateTime.Now, IdentityId, GetBarCodeByID(barCodeId), "");
            }
            catch (Exception ex)
            {
                log.Error(ex.Message, ex);
                InsertOperation(ProtocolWork.OperationType.DeleteBarCode, OperationState.Error, DateTime.Now, IdentityId, GetBarCodeByID(barCodeId), ex.Message);
                return false;
            }
            return true;
        }


        /// <summary>
        /// Optionally stores a barcode and then either adds a new Document row (newDocumnet true)
        /// or sets BarCodeID on the existing row with documentId. Every table is saved as it is
        /// changed. Operations are then recorded: ScanDocument for a new document and
        /// IdentificationBarCode when a barcode was given. On an exception an error operation is
        /// written only when a barcode was given, and the method returns false.
        /// </summary>
        public bool CreateBarCode(GarroTor.Logic.Interface.BarcodeInfo? barcode, string filePath, string fileName,
                                  string fileExt, long fileSize, bool newDocumnet, int documentId, int pageCount)
        {
            log.Info("Метод CreateBarCode");
            try
            {
                //определили id штрихкода, который создастся
                int? barCodeID = null;

                if (barcode != null)
                {
                    BarCodeValueTE.Text = barcode.Value.Value;
                    BarCodeTypeValueTE.Text = barcode.Value.Type;

                    DataRow br = protocolDataSet.BarCodes.NewRow();
                    br[protocolDataSet.BarCodes.BarCodeValueColumn.ColumnName] = barcode.Value.Value;
                    br[protocolDataSet.BarCodes.BarCodeTypeColumn.ColumnName] = barcode.Value.Type;
                    br[protocolDataSet.BarCodes.X1Column.ColumnName] = barcode.Value.Rect.X;
                    br[protocolDataSet.BarCodes.Y1Column.ColumnName] = barcode.Value.Rect.Y;
                    br[protocolDataSet.BarCodes.WidthColumn.ColumnName] = barcode.Value.Rect.Width;
                    br[protocolDataSet.BarCodes.HeightColumn.ColumnName] = barcode.Value.Rect.Height;
            br[protocolDataSet.BarCodes.PageColumn.ColumnName] = barcode.Value.PageNumber;
                    
                    br[protocolDataSet.BarCodes.AngleColumn.ColumnName] = barcode.Value.Angle;
                    protocolDataSet.BarCodes.Rows.Add(br);
                    barCodesTableAdapter.Update(protocolDataSet.BarCodes);
                   
                    // The new barcode id is taken from IdentityId right after the BarCodes insert,
                    // before any other table is written.
                    barCodeID = IdentityId;
                }
                else
                {
                    BarCodeValueTE.Text = string.Empty;
                    BarCodeTypeValueTE.Text = string.Empty;
                }

                if (newDocumnet)
                {
                    DataRow dr = protocolDataSet.Document.NewRow();
                    dr[protocolDataSet.Document.FilePathColumn.ColumnName] = filePath;
                    dr[protocolDataSet.Document.DuplexColumn.ColumnName] = _presenter.InitParameters.Duplex;
                    dr[protocolDataSet.Document.FileNameColumn.ColumnName] = fileName;
                    dr[protocolDataSet.Document.NoteColumn.ColumnName] = "";
                    dr[protocolDataSet.Document.ScanExtentionColumn.ColumnName] = fileExt;
                    dr[protocolDataSet.Document.FileSizeColumn.ColumnName] = fileSize;
                    // New documents start with StateID 1, which DocumentInDB's filter on '3' does
                    // not exclude.
                    dr[protocolDataSet.Document.StateIDColumn.ColumnName] = 1;
                    dr[protocolDataSet.Document.PageCountColumn.ColumnName] = pageCount;
                    if (barCodeID != null)
                        dr[protocolDataSet.Document.BarCodeIDColumn.ColumnName] = barCodeID;
                    else
                        dr[protocolDataSet.Document.BarCodeIDColumn.ColumnName] = DBNull.Value;

                    dr[protocolDataSet.Document.CreateDateTimeColumn.ColumnName] = DateTime.Now;

                    protocolDataSet.Document.Rows.Add(dr);

                }
                else
                {
                    DataRow[] documentRow = protocolDataSet.Document.Select("ID='" + documentId + "'");

                    if (documentRow.Length > 0)
                    {
                        documentRow[0][protocolDataSet.Document.BarCodeIDColumn.ColumnName] = barCodeID;
                    }
                }
                documentTableAdapter.Update(protocolDataSet.Document);

                // The ScanDocument operation reads IdentityId after the Document save, so it
                // follows that insert.
                if (newDocumnet)
                    InsertOperation(ProtocolWork.OperationType.ScanDocument, OperationState.Success, DateTime.Now, IdentityId, barcode, "");
                
                if (barcode != null)
                    InsertOperation(ProtocolWork.OperationType.IdentificationBarCode, OperationState.Success, DateTime.Now, IdentityId, barcode, "");
                
                RefreshDocumentTreeList();
                return true;
            }
            catch (Exception ex)
            {
                log.Error(ex.Message, ex);
                if (barcode != null)
                    InsertOperation(ProtocolWork.OperationType.IdentificationBarCode, OperationState.Error, DateTime.Now, IdentityId, barcode, ex.Message);
                return false;
            }
        }

        /// <summary>
        /// If a barcode row with barCodeId exists, every field is overwritten from barcode, and a
        /// null barcode leaves it unchanged. If no row exists, a new row is inserted and linked to
        /// the document through IdentityId, but only when barcode is non-null and documentId is
        /// above 0. The calls in this file pass -1. It returns false only when a save throws.
        /// </summary>
        public bool UpdateBarCode(GarroTor.Logic.Interface.BarcodeInfo? barcode, int barCodeId, int documentId = -1)
        {
            log.Info("Метод UpdateBarCode");
            DataRow[] barCodeRow = protocolDataSet.BarCodes.Select("ID='" + barCodeId + "'");
            
            if (barCodeRow.Length > 0)
            {
                if (barcode != null)
                {

                    try
                    {
                        barCodeRow[0][protocolDataSet.BarCodes.BarCodeValueColumn.ColumnName] = barcode.Value.Value;
                        barCodeRow[0][protocolDataSet.BarCodes.BarCodeTypeColumn.ColumnName] = barcode.Value.Type;
                        barCodeRow[0][protocolDataSet.BarCodes.X1Column.ColumnName] = barcode.Value.Rect.X;
                        barCodeRow[0][protocolDataSet.BarCodes.Y1Column.ColumnName] = barcode.Value.Rect.Y;
                        barCodeRow[0][protocolDataSet.BarCodes.WidthColumn.ColumnName] = barcode.Value.Rect.Width;
                        barCodeRow[0][protocolDataSet.BarCodes.HeightColumn.ColumnName] = barcode.Value.Rect.Height;
                        barCodeRow[0][protocolDataSet.BarCodes.PageColumn.ColumnName] = barcode.Value.PageNumber;
                        barCodeRow[0][protocolDataSet.BarCodes.AngleColumn.ColumnName] = barcode.Value.Angle;
                        barCodesTableAdapter.Update(protocolDataSet.BarCodes);
                    }
                    catch (Exception e)
                    {
                        log.Error("",e);
                        return false;
                    }
                }
            }
            else if (barcode != null && documentId > 0)
            {
                try
                {
                    DataRow newBarCodeRow = protocolDataSet.BarCodes.NewRow();
                    newBarCodeRow[protocolDataSet.BarCodes.BarCodeValueColumn.ColumnName] = barcode.Value.Value;
                    newBarCodeRow[protocolDataSet.BarCodes.BarCodeTypeColumn.ColumnName] = barcode.Value.Type;
                    newBarCodeRow[protocolDataSet.BarCodes.X1Column.ColumnName] = barcode.Value.Rect.X;
                    newBarCodeRow[protocolDataSet.BarCodes.Y1Column.ColumnName] = barcode.Value.Rect.Y;
                    newBarCodeRow[protocolDataSet.BarCodes.WidthColumn.ColumnName] = barcode.Value.Rect.Width;
                    newBarCodeRow[protocolDataSet.BarCodes.HeightColumn.ColumnName] = barcode.Value.Rect.Height;
                    newBarCodeRow[protocolDataSet.BarCodes.PageColumn.ColumnName] = barcode.Value.PageNumber;
                    newBarCodeRow[protocolDataSet.BarCodes.AngleColumn.ColumnName] = barcode.Value.Angle;
                    protocolDataSet.BarCodes.Rows.Add(newBarCodeRow);
                    barCodesTableAdapter.Update(protocolDataSet.BarCodes);

                    // FindByid returns null for an unknown id, and the resulting exception is
                    // caught below and returns false.
                    ProtocolDataSet.DocumentRow docRow = protocolDataSet.Document.FindByid(documentId);
                    docRow[protocolDataSet.Document.BarCodeIDColumn.ColumnName] = IdentityId;
                    documentTableAdapter.Update(protocolDataSet.Document);
                }
                catch (Exception e)
                {
                    log.Error("", e);
                    return false;
                }
            }
            return true;
        }

        public void ClearBarCode()
        {
            BarCodeValueTE.Text = "";
            BarCodeTypeValueTE.Text = "";
        }

        /// <summary>
        /// DBNull becomes 0. Any other value is unboxed straight to int, so a boxed value of
        /// another type, such as a long, throws InvalidCastException.
        /// </summary>
        public int ConvertToInt(object obj)
        {
            if (!(obj is System.DBNull))
            {
                return (int)obj;
            }
            return 0;
        }

        /// <summary>
        /// Parses the text with the current culture, so "1,5" reads as 1.5 where comma is the
        /// decimal separator. DBNull or text that doesn't parse gives 0.0.
        /// </summary>
        public double ConvertToDouble(object obj)
        {
            double r;
            if (!(obj is System.DBNull) && Double.TryParse(obj.ToString(),out r))
            {
                return r;
            }
            return 0.0;
        }

        #region Event Handlers

        private void viewModeStatusBar_SizeChanged(object sender, EventArgs e)
        {
            // Half of whatever the status bar width exceeds 390 goes to the left padding, so a
            // width of 790 gives 200.
            viewModeStatusLeftPadding.Width = (viewModeStatusBar.Width - 390) / 2;
        }

        

        #endregion

        

        public void EscSelectBarCodeArea()
        {
            // Unchecking the ribbon item ends barcode-area selection mode in the UI.
            SelectBarCodeCheckItem.Checked = false;
        }

        private void MainGdView_KeyUpControl(object sender, KeyEventArgs e)
        {
            // KeyData includes modifier keys, so only Escape pressed on its own reaches the
            // presenter.
            if (e.KeyData == Keys.Escape)
            {
                _presenter.OnEscSelectScanArea();
            }
        }

        protected override void Dispose(bool disposing)
        {
            // components is disposed only on an explicit Dispose and not from the finalizer path,
            // and the base form is disposed in both cases.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }


}
