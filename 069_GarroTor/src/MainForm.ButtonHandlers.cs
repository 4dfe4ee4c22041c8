using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraTreeList.Columns;
using GarroTor.Logic;
using GarroTor.Logic.Interface;
using GarroTor;
using DevExpress.XtraBars.Ribbon;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Docking;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraEditors;
using log4net;
using System.Drawing.Imaging;

namespace GarroTor
{
 public partial class MainForm : RibbonForm, IMainForm, IMessageFilter, IForm
 {
  /// <summary>
  /// пространство параметров класса Logic.ImageControl
  /// </summary>
  private IniParametrs ImageIniParametrs
  {
   get
   {
    return _presenter.InitParameters;
   }
  }

  /// <summary>
  /// имя (путь) файла документа
  /// </summary>
  public string OleFileName
  {
   get
   {
    return _presenter.OleFileName;
   }
   set
   {
    _presenter.OleFileName = value;
   }
  }

  /// <summary>
  /// идентификатор места расположения документа
  /// </summary>
  private int IdentityId { get; set; }

  /// <summary>
  /// Событие изменения документа
  /// </summary>
  public event OnSaveEventDelegate OnSave
  {
   add
   {
    onSaveHandlers += value;
   }
   remove
   {
    onSaveHandlers -= value;
   }
  }

  private string TempFile
  {
   get
   {
    return _presenter.TempFile;
   }
  }

  /// <summary>
  /// конструктор класса
  /// </summary>
  public MainForm() : this(0, false, "") { }

  private void FitToHeightButtonItem_ItemClick(object sender, ItemClickEventArgs e)
  {
   log.Info("Метод FitToHeightButtonItem_ItemClick");
   // Negative arguments select a zoom command rather than a percentage: -2 fits to height, -4
   // zooms out and -3 zooms in. The trackbar passes its positive value straight through.
   _presenter.OnZoomButtonClick(ZoomKind.Height);
  }

  private void ZoomOutButtonItem_ItemClick(object sender, ItemClickEventArgs e)
  {
   log.Info("Метод ZoomOutButtonItem_ItemClick");
   _presenter.OnZoomButtonClick(ZoomKind.Out);
  }

  private void ZoomInButtonItem_ItemClick(object sender, ItemClickEventArgs e)
  {
   log.Info("Метод ZoomInButtonItem_ItemClick");
   _presenter.OnZoomButtonClick(ZoomKind.In);
  }

  void EraseCheckItem_CheckedChanged(object sender, ItemClickEventArgs e)
  {
   // This handler switches the mouse to automatic zoom, not to erasing.
   _presenter.MouseMode = MouseMode.AutoZoom;
  }

  void HandCheckItem_CheckedChanged(object sender, ItemClickEventArgs e)
  {
   _presenter.MouseMode = MouseMode.Pan;
  }

  private void Savebtn_ItemClick(object sender, ItemClickEventArgs e)
  {
   log.Info("Метод Savebtn_ItemClick");
   OnSaveBtnItemClick();
  }

  /// <summary>
  /// событие щелчка курсором по кнопке - "Выравнивание изображения"
  /// </summary>
  /// <param name="sender"></param> 
  /// <param name="e"></param>
  private void UnSkewBttn_ItemClick(object sender, ItemClickEventArgs e)
  {
   log.Info("Метод UnSkewBttn_ItemClick");
   _presenter.OnDeskewPagesButtonclick();
  }
  /// <summary>
  /// событие щелчка курсором по кнопке - "Удалить артефакты"
  /// </summary>
  /// <param name="sender"></param>
  /// <param name="e"></param>
  private void ClearBttn_ItemClick(object sender, ItemClickEventArgs e)
  {
   log.Info("Метод ClearBttn_ItemClick");
   _presenter.OnClearPagesButtonclick();
  }

  /// <summary>
  /// событие щелчка курсором по кнопке - "Яркость-контрастность"
  /// </summary>
  /// <param name="sender"></param>
  /// <param name="e"></param>
  private void BrightnesBttn_ItemClick(object sender, ItemClickEventArgs e)
  {
   log.Info("Метод BrightnesBttn_ItemClick");
   _presenter.OnBrightnessContrastButtonClick();
  }

  /// <summary>
  /// событие щелчка курсором по кнопке - "Уменьшение размера файлов изображения"
  /// </summary>
  /// <param name="sender"></param>
  /// <param name="e"></param>
  private void OptimizeSizeBttn_ItemClick(object sender, ItemClickEventArgs e)
  {
   _presenter.OnOptimizeButtonClick();
  }

  /// <summary>
  /// событие щелчка курсором по кнопке - "Перемещение страниц"
  /// </summary>
  /// <param name="sender"></param>
  /// <param name="e"></param>
  private void SwapPageBBtnItem_ItemClick(object sender, ItemClickEventArgs e)
  {
   log.Info("Метод SwapPageBBtnItem_ItemClick");
   _presenter.OnMovePagesButtonclick();
  }

  /// <summary>
  /// событие щелчка курсором по кнопке - "ВСТАВКА документов в другие документы"
  /// </summary>
  /// <param name="sender"></param>
  /// <param name="e"></param>
  private void MergeDocumentsBBtnItem_ItemClick(object sender, ItemClickEventArgs e)
  {
   log.Info("Метод MergeDocumentsBBtnItem_ItemClick");
   _presenter.OnInsertButtonClick();
  }

  /// <summary>
  /// событие щелчка курсором по кнопке - "ПЕРЕСКАНИРОВАТЬ выбранную страницу"
  /// </summary>
  /// <param name="sender"></param>
  /// <param name="e"></param>
  private void ReScanOnePageButtonItem_ItemClick(object sender, ItemClickEventArgs e)
  {
   log.Info("Метод ReScanOnePageButtonItem_ItemClick");
   _presenter.OnRescanOnePageButtonClick();
  }

  /// <summary>
  /// событие щелчка курсором по кнопке - "Распознать"
  /// </summary>
  /// <param name="sender"></param>
  /// <param name="e"></param>
  private void RecognizeButtnItem_ItemClick(object sender, ItemClickEventArgs e)
  {
   log.Info("Метод RecognizeButtnItem_ItemClick");
   // Recognition starts only when the unsaved changes check returns OK.
   if (CheckModifyedRecognize() == System.Windows.Forms.DialogResult.OK)
   {
    _presenter.OnRecognizeButtonClick();
   }
  }

  /// <summary>
  /// событие щелчка курсором по кнопке - "Help по команде"
  /// </summary>
  /// <param name="sender"></param>
  /// <param name="e"></param>
  private void HelpBttnItem_ItemClick(object sender, ItemClickEventArgs e)
  {
   log.Info("Метод HelpBttnItem_ItemClick");
   _presenter.OnHelpButtonClick();
  }

  private void AboutProgramBtnItem_ItemClick(object sender, ItemClickEventArgs e)
  {
   log.Info("Метод AboutProgramBtnItem_ItemClick");
   AboutProgramClick();
  }

  private void ReScanDocumentButtonItem_ItemClick(object sender, ItemClickEventArgs e)
  {
   log.Info("Метод ReScanDocumentButtonItem_ItemClick");
   _presenter.OnRescanAllButtonClick();
  }

  /// <summary>
  /// обработка щелчка по пункту меню - "Соединение с архивом документов"
  /// </summary>
  /// <param name="sender"></param>
  /// <param name="e"></param>
  private void ConnectionButtonItem_ItemClick(object sender, ItemClickEventArgs e)
  {
   log.Info("Метод ConnectionButtonItem_ItemClick");
   ConnectionToTalbeVia(true);
  }

  #region функции ZoomRepositoryComboBox
  void ZoomRepositoryComboBox_CloseUp(object sender, DevExpress.XtraEditors.Controls.CloseUpEventArgs e)
  {
   // The dashed line is a separator in the zoom list and cannot be chosen.
   if (e.Value.ToString() == "-------------------")
    e.AcceptValue = false;
  }
  #endregion

  #region функции кнопок панели меню
  /// <summary>
  /// удалить пустые страницы
  /// </summary>
  /// <param name="sender"></param>
  /// <param name="e"></param>
  private void DeleteEmptyPagesButtonItem_ItemClick(object sender, ItemClickEventArgs e)
  {
   log.Info("Метод DeleteEmptyPagesButtonItem_ItemClick");
   _presenter.OnDeleteBlankPagesButtonclick();
  }

  /// <summary>
  /// удаление страницы (ей)
  /// </summary>
  /// <param name="sender"></param>
  /// <param name="e"></param>
  private void DelPageBBtn_ItemClick(object sender, ItemClickEventArgs e)
  {
   log.Info("Метод DelPageBBtn_ItemClick");
   _presenter.OnDeletePagesButtonClick(true);
  }

  /// <summary>
  /// создание нового документа
  /// </summary>
  /// <param name="sender"></param>
  /// <param name="e"></param>
  private void NewBBtn_ItemClick(object sender, ItemClickEventArgs e)
  {
   log.Info("Метод NewBBtn_ItemClick");
      _presenter.OnNewButtonClick();
      // The barcode fields are cleared after the new document is created so they do not show the
      // barcode of the previous file.
      ClearBarCode();
   
  }

  private void MessageBBtn_ItemClick(object sender, ItemClickEventArgs e)
  {
   log.Info("Метод MessageBBtn_ItemClick");
   // Both branches send the message. For a new document the file name is read and written back to
   // the presenter before sending.
   if (_presenter.IsNew)
   {
    string FN = _presenter.FileName;
    _presenter.FileName = FN;
    OnMessageButtonClick();
   }
   else
   {
    OnMessageButtonClick();
   }
  }

  private void OnMessageButtonClick()
  {
   // Cancel and No both skip sending the message; any other answer, including a result from a
   // document with no changes, goes ahead.
   switch (CheckModifyed())
   {
    case System.Windows.Forms.DialogResult.Cancel:
     break;
    case System.Windows.Forms.DialogResult.No:
     break;
    default:
     _presenter.OnMessageButtonClick();
     break;
   }
  }

  /// <summary>
  /// сохранить как
  /// </summary>
  /// <param name="sender"></param>
  /// <param name="e"></param>
  private void SaveAsButtonItem_ItemClick(object sender, ItemClickEventArgs e)
  {
   log.Info("Метод SaveAsButtonItem_ItemClick");
      _presenter.OnSaveAsButtonClick();
  }

    /// <summary>
  /// выход из программы
  /// </summary>
  /// <param name="sender"></param>
  /// <param name="e"></param>
  private void ExitBBtn_ItemClick(object sender, ItemClickEventArgs e)
  {
   log.Info("Метод ExitBBtn_ItemClick");
   // The form closes unless the user cancels the unsaved changes prompt.
   if (CheckModifyed() != System.Windows.Forms.DialogResult.Cancel)
    this.Close();
  }

  #region функции фильтрации журнала документов
  /// <summary>
  /// выбрали пункт меню "отсканированные документы"
  /// </summary>
  /// <param name="sender"></param>
  /// <param name="e"></param> 
  private void ShowScanBbtn_CheckedChanged(object sender, ItemClickEventArgs e)
  {
   log.Info("Метод ShowScanBbtn_CheckedChanged");
   try
   {
    FilterDocumentCbx.EditValue = RepFilterDocumentCbx.Items[1];       //"Отсканированные документы";
    ShowScanDocs();
   }
   catch (Exception ex)
   {
    log.Error("", ex);
   }
  }

  /// <summary>
  /// выбрали пункт меню "Распознанные документы"
  /// </summary>
  /// <param name="sender"></param>
  /// <param name="e"></param>
  private void ShowRecognized_CheckedChanged(object sender, ItemClickEventArgs e)
  {
   log.Info("Метод ShowRecognized_CheckedChanged");
   try
   {
    FilterDocumentCbx.EditValue = RepFilterDocumentCbx.Items[2];       //"Распознанные документы";
    ShowRecognizeDocs();
   }
   catch (Exception ex)
   {
    log.Error("", ex);
   }
  }

  /// <summary>
  /// выбрали пункт меню "Документы подготовленные к экспорту в базу"
  /// </summary>
  /// <param name="sender"></param>
  /// <param name="e"></param> 
  private void ShowExport_CheckedChanged(object sender, ItemClickEventArgs e)
  {
   log.Info("Метод ShowExport_CheckedChanged");
   try
   {
    // Unlike the other menu handlers, this one does not call a Show method directly; the journal
    // is filtered only when the edit value change handler reacts to item 4.
    FilterDocumentCbx.EditValue = RepFilterDocumentCbx.Items[4];       //"Документы подготовленные к экспорту в базу документов";
   }
   catch (Exception ex)
   {
    log.Error("", ex);
   }

  }

  /// <summary>
  /// выбрали пункт меню "Документы подготовленные к удалению"
  /// </summary>
  /// <param name="sender"></param>
  /// <param name="e"></param>
  private void ShowDeleted_CheckedChanged(object sender, ItemClickEventArgs e)
  {
   log.Info("Метод ShowDeleted_CheckedChanged");
   try
   {
    FilterDocumentCbx.EditValue = RepFilterDocumentCbx.Items[3];       //"Документы подготовленные к удалению";
    ShowDeleteDocs();
   }
   catch (Exception ex)
   {
    log.Error("", ex);
   }
  }

        /// <summary>
  /// выбрали пункт меню "Все документы журнала"
  /// </summary>
  /// <param name="sender"></param>
  /// <param name="e"></param> 
  private void ShowAll_CheckedChanged(object sender, ItemClickEventArgs e)
  {
   log.Info("Метод ShowAll_CheckedChanged");
   try
   {
    FilterDocumentCbx.EditValue = RepFilterDocumentCbx.Items[0];         //"Все документы журнала";
    ShowAllDocs();
   }
   catch (Exception ex)
   {
    log.Error("", ex);
   }
      }
  #endregion

  private void FilterDocumentCbx_EditValueChanged(object sender, EventArgs e)
  {
   log.Info("Метод FilterDocumentCbx_EditValueChanged");
   // The filter combo items are in a fixed order: 0 all, 1 scanned, 2 recognised, 3 to delete, 4
   // to export. The menu handlers above pick items by these same indexes, so reordering the items
   // breaks both places.
   int F = RepFilterDocumentCbx.Items.IndexOf(FilterDocumentCbx.EditValue);
   switch (F)
   {
    case 0:
     ShowAllDocs();
     break;

    case 1:
     ShowScanDocs();
     break;
    case 2:
     ShowRecognizeDocs();
     break;
    case 3:
     ShowDeleteDocs();
     break;
    case 4:
     ShowExportDocs();
     break;
    default:
     break;
   }
  }

  #region функции кнопок панели печати
  private void PrintGridBbtn_ItemClick(object sender, ItemClickEventArgs e)
  {
   _presenter.ExportDocumentTreeListToXls();
  }
  #endregion
  #endregion

  /// <summary>
  /// обработчик щелчка по кнопке - "Удалить документ из справочника документов"
  /// </summary>
  /// <param name="sender"></param>
  /// <param name="e"></param>
  private void DelDocumentBtn_ItemClick(object sender, ItemClickEventArgs e)
  {
   log.Info("Метод DelDocumentBtn_ItemClick");
   if (DocumentTreeList.Nodes.Count > 0)
   {
    // Message 23 asks to confirm the deletion; the menu state is refreshed whatever the answer.
    DialogResult dr = WindowManager.GetMessage(23, "", "");
    if (dr == DialogResult.Yes)
    {
     ProgressFrm.Show();
     DeleteItems();
     ProgressFrm.Hide();
    }
                
                SetMenu();
   }
  }
  /// <summary>
  /// обработчик щелчка по кнопке - "Распознать выбранные документы в группе"
  /// </summary>
  /// <param name="sender"></param>
  /// <param name="e"></param>
  private void RecognizeDocumentBtn_ItemClick(object sender, ItemClickEventArgs e)
  {
   RecognizeItems();
  }

  private void ExportDocumentBtn_ItemClick(object sender, ItemClickEventArgs e)
  {
   log.Info("Метод ExportDocumentBtn_ItemClick");
   // The connection to the document archive is opened on demand before exporting; false is passed
   // here, unlike the menu item, which passes true.
   if (!GetConnectStatus())
   {
    ConnectionToTalbeVia(false);
   }
   if (DocumentTreeList.Nodes.Count <= 0)
   {
    return;
   }
   if (DocumentTreeList.Selection.Count == 0)
   {
    WindowManager.GetMessage(30, "", "");
    return;
   }
   System.Windows.Forms.DialogResult CM = System.Windows.Forms.DialogResult.None;

   // Only when one of the selected documents is the file open in the editor is the user asked
   // about unsaved changes; Cancel then stops the export, and any other answer or no match lets it
   // proceed.
   for (int si = 0; si <= DocumentTreeList.Selection.Count - 1; si++)
   {
    string Fn = FunctionsClass.GetCurrentFileName(si, DocumentTreeList);
    if (Fn == _presenter.FileName)
    {
     CM = CheckModifyed();
    }
   }
   if (CM != System.Windows.Forms.DialogResult.Cancel)
   {
    ExportToBase();
   }

            SetMenu();
  }

  private void SelectAll_ItemClick(object sender, ItemClickEventArgs e)
  {
   // The button's image index serves as its state: 133 deselects all rows, 132 selects all, and
   // any other index does nothing.
   if (SelectAll.ImageIndex == 133)
   {
    UnSelectAllRows();
   }
   else if (SelectAll.ImageIndex == 132)
   {
    SelectAllRows();
            }
        }

  private void UnSelectAll_ItemClick(object sender, ItemClickEventArgs e)
  {
   UnSelectAllRows();
  }

  #region кнопки выбора перехода по страница документа из грида журнала документов
  /// <summary>
  /// последняя страница документа
  /// </summary>
  /// <param name="sender"></param>
  /// <param name="e"></param>
  private void LastPageDocument_ItemClick(object sender, ItemClickEventArgs e)
  {
   log.Info("Метод LastPageDocument_ItemClick");
   if (DocumentTreeList.Nodes.Count > 0)
   {
    SelectTreeNodes(false);
    // Selection is cleared first so only the last node stays selected and focused.
    DocumentTreeList.Nodes[DocumentTreeList.Nodes.Count - 1].Selected = true;
    DocumentTreeList.FocusedNode = DocumentTreeList.Nodes[DocumentTreeList.Nodes.Count - 1];
   }
            SetMenu();
  }

  /// <summary>
  /// первая страница документа
  /// </summary>
  /// <param name="sender"></param>
  /// <param name="e"></param>
  private void FirstPageDocument_ItemClick(object sender, ItemClickEventArgs e)
  {
   log.Info("Метод FirstPageDocument_ItemClick");
   if (DocumentTreeList.Nodes.Count > 0)
   {
    SelectTreeNodes(false);
    DocumentTreeList.Nodes[0].Selected = true;
    DocumentTreeList.FocusedNode = DocumentTreeList.Nodes[0];
   }
            SetMenu();
  }

  /// <summary>
  /// следующая страница
  /// </summary>
  /// <param name="sender"></param>
  /// <param name="e"></param>
  private void NextPageDocument_ItemClick(object sender, ItemClickEventArgs e)
  {
   log.Info("Метод NextPageDocument_ItemClick");
   if ((DocumentTreeList.Nodes.Count > 0) && (DocumentTreeList.Selection.Count == 1))
   {
    // Moving to the next or previous node works only with exactly one selected row; at the end of
    // the list the selection stays put.
    DevExpress.XtraTreeList.Nodes.TreeListNode CurrentNode = DocumentTreeList.Selection[0].NextNode;
    if (CurrentNode != null)
    {
     DocumentTreeList.Selection[0].Selected = false;
     CurrentNode.Selected = true;
     DocumentTreeList.FocusedNode = CurrentNode;
    }
   }
            SetMenu();
  }

  /// <summary>
  /// предыдущая страница документа
  /// </summary>
  /// <param name="sender"></param>
  /// <param name="e"></param>
  private void PreviosPageDocument_ItemClick(object sender, ItemClickEventArgs e)
  {
   log.Info("Метод PreviosPageDocument_ItemClick");
   if ((DocumentTreeList.Nodes.Count > 0) && (DocumentTreeList.Selection.Count == 1))
   {
    DevExpress.XtraTreeList.Nodes.TreeListNode CurrentNode = DocumentTreeList.Selection[0].PrevNode;
    if (CurrentNode != null)
    {
     DocumentTreeList.Selection[0].Selected = false;
     CurrentNode.Selected = true;
     DocumentTreeList.FocusedNode = CurrentNode;
    }
   }
            SetMenu();
  }
  #endregion

  private void JournalOperationBtn_ItemClick(object sender, ItemClickEventArgs e)
  {
   log.Info("Метод JournalOperationBtn_ItemClick");
   if (DocumentTreeList.Nodes.Count > 0)
   {
    ShowDocumentOperation();
   }
  }


  private void ScanBarCodeBtn_ItemClick(object sender, ItemClickEventArgs e)
  {
   _presenter.ScanBarCode();
   // Unpresses the scan button and leaves area selection mode once the scan has run.
   if (ScanBarCodeBtn.Down)
    ScanBarCodeBtn.Down = false;
   if (SelectBarCodeCheckItem.Checked)
    SelectBarCodeCheckItem.Checked = false;
  }

  void SelectBarCodeCheckItem_CheckedChanged(object sender, ItemClickEventArgs e)
  {
   log.Info("SelectBarCodeCheckItem_CheckedChanged");
   // Area mode lets the user frame a barcode on the image; focusing the viewer lets it receive
   // mouse input at once.
   _presenter.MouseMode = MouseMode.Area;
   MainGdView.Focus();
  }

  private void EditBarCodeBtn_ItemClick(object sender, ItemClickEventArgs e)
  {
   log.Info("Метод EditBarCodeBtn_ItemClick");
   BarCodeEditForm Bef = new BarCodeEditForm(BarCodeValueTE.Text, BarCodeTypeValueTE.Text);

   System.Windows.Forms.DialogResult dr = Bef.ShowDialog();
   if (dr == System.Windows.Forms.DialogResult.OK)
   {
    int ID = GetSelectIdDocument();
    // A negative id means no journal document is selected, so the edit applies to the barcode of
    // the file open in the viewer rather than to a stored row.
    if (ID < 0)
    {//выделена картинка с текущего файла
     // With no barcode shown there is nothing to edit or delete for the current file.
     if ((BarCodeValueTE.Text == string.Empty) && (BarCodeTypeValueTE.Text == string.Empty))
      return;

     if (Bef.DeleteBarCode == false)
     {
      var bcv = Bef.BarCodeValueTE.Text;
      string bct = Bef.cBoxEditBarCodeTypes.Text;
      // The presenter may rewrite the value and type through the ref arguments; the text boxes
      // take the returned values only when it accepts them.
      if (_presenter.EditBarcode(ref bcv, ref bct))
      {
       BarCodeValueTE.Text = bcv;
       BarCodeTypeValueTE.Text = bct;
      }
      else
      {
       System.Windows.Forms.MessageBox.Show("Сохранение отменено. Значение штрих-кода не соответствует ни одному из поддерживаемых Системой форматов");
      }
      return;
     }
     else
     {   //удалить выбраный штрих-код без сохранения  
      dr = DevExpress.XtraEditors.XtraMessageBox.Show("Штрих-код документа " + _presenter.FileName + " будет удален. Продолжить?", "Внимание", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Warning);
      if (dr == System.Windows.Forms.DialogResult.Yes)
      {
       // Passing null with true drops the barcode of the current file; the text boxes are cleared
       // to match.
       _presenter.SetBarCodeSelectDocument(null, true);
       BarCodeValueTE.Text = "";
       BarCodeTypeValueTE.Text = "";
      }
     }
    }
    else
    {
     int Index = documentBindingSource.Find(protocolDataSet.Document.idColumn.ColumnName, ID);
     int BarCodeID = -1;
     object o = null;
     // Find returns the row position for the document id; the value is read only when that entry
     // is a DataRowView, and BarCodeID stays -1 when the column is not an int, for example DBNull.
     if (documentBindingSource[Index] is DataRowView)
     {
      o = ((DataRowView)documentBindingSource[Index]).Row[protocolDataSet.Document.BarCodeIDColumn.ColumnName];
     }
     if (o is int)
     {
      BarCodeID = (int)o;
     }
     // A BarCodeID of -1 means the journal document has no barcode row, so nothing is edited or
     // deleted for it.
     if (BarCodeID != -1)
     {//документ имеет штрих-код   
      if (Bef.DeleteBarCode == false)
      {
       var BarCodeValue = Bef.BarCodeValueTE.Text;
       string BarCodeType = Bef.cBoxEditBarCodeTypes.Text;
       // The BarCodes row is matched by ID; when no row matches, the edit is silently dropped and
       // the grid is not refreshed.
       DataRow[] dataRows = protocolDataSet.BarCodes.Select("ID='" + BarCodeID + "'");
       if (dataRows.Length > 0)
       {
        dataRows[0][protocolDataSet.BarCodes.BarCodeValueColumn.ColumnName] = BarCodeValue;
        dataRows[0][protocolDataSet.BarCodes.BarCodeTypeColumn.ColumnName] = BarCodeType;
        barCodesTableAdapter.Update(protocolDataSet.BarCodes);
        RefreshDocumentTreeList();
        BarCodeValueTE.Text = BarCodeValue;
        BarCodeTypeValueTE.Text = BarCodeType;
       }
      }
      else
      {//удалить выбраный штрих-код              
       dr = DevExpress.XtraEditors.XtraMessageBox.Show("Штрих-код документа " + _presenter.FileName + " будет удален. Продолжить?", "Внимание", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Warning);
       if (dr == System.Windows.Forms.DialogResult.Yes)
       {
        DeleteBarCode(ID, BarCodeID);
        RefreshDocumentTreeList();
        BarCodeValueTE.Text = "";
        BarCodeTypeValueTE.Text = "";
       }
      }
     }
    }
   }
  }

  private void DelteBarCodeBtn_ItemClick(object sender, ItemClickEventArgs e)
  {
   log.Info("Метод DelteBarCodeBtn_ItemClick");

   if (_presenter.IsBatch)
   {
    int ID = GetSelectIdDocument();
    if (ID < 0)
     return;
    int Index = documentBindingSource.Find(protocolDataSet.Document.idColumn.ColumnName, ID);

    // The cast assumes the found row is a DataRowView; a document without an integer BarCodeID
    // has no barcode to delete.
    object oBarCodeID = ((DataRowView)documentBindingSource[Index]).Row[protocolDataSet.Document.BarCodeIDColumn.ColumnName];
    if (!(oBarCodeID is int))
     return;
    int BarCodeID = (int)oBarCodeID;

    DialogResult dr = DevExpress.XtraEditors.XtraMessageBox.Show("Штрих-код документа " + _presenter.FileName + " будет удален. Продолжить?", "Внимание", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Warning);
    if (dr == System.Windows.Forms.DialogResult.Yes)
    {
     DeleteBarCode(ID, BarCodeID);
     RefreshDocumentTreeList();
     ClearBarCode();
    }
   }
   else
   {
    ClearBarCode();
    _presenter.BarCodeSelectDocument = null;
   }
  }

  private void DelteBarCodeAreaBtn_ItemClick(object sender, ItemClickEventArgs e)
  {
   log.Info("Метод DelteBarCodeAreaBtn_ItemClick");

   if (_presenter.IsBatch)
   {
    int ID = GetSelectIdDocument();
    if (ID < 0)
     return;
    int Index = documentBindingSource.Find(protocolDataSet.Document.idColumn.ColumnName, ID);

    // The same assumption as in the delete handler: the selected document's BarCodeID must be a
    // non-null integer for this cast to succeed.
    object oBarCodeID = ((DataRowView)documentBindingSource[Index]).Row[protocolDataSet.Document.BarCodeIDColumn.ColumnName];
    if (!(oBarCodeID is int))
     return;
    int BarCodeID = (int)oBarCodeID;
    DataRow[] dataRows = protocolDataSet.BarCodes.Select("ID='" + BarCodeID + "'");
    if (dataRows.Length > 0)
    {
     // Clearing the position, size, page and angle to DBNull forgets where the barcode was found
     // while keeping its value and type in the BarCodes row.
     dataRows[0][protocolDataSet.BarCodes.X1Column.ColumnName] = DBNull.Value;
     dataRows[0][protocolDataSet.BarCodes.Y1Column.ColumnName] = DBNull.Value;
     dataRows[0][protocolDataSet.BarCodes.WidthColumn.ColumnName] = DBNull.Value;
     dataRows[0][protocolDataSet.BarCodes.HeightColumn.ColumnName] = DBNull.Value;
     dataRows[0][protocolDataSet.BarCodes.PageColumn.ColumnName] = DBNull.Value;
     dataRows[0][protocolDataSet.BarCodes.AngleColumn.ColumnName] = DBNull.Value;
     barCodesTableAdapter.Update(protocolDataSet.BarCodes);
     RefreshDocumentTreeList();
    }
   }
   else
   {
    // Outside batch mode the barcode lives only in the presenter; an empty selection leaves
    // nothing to clear.
    BarcodeInfo? selectedBarCode = _presenter.BarCodeSelectDocument;
    if (!selectedBarCode.HasValue)
     return;
    // BarcodeInfo is held as a nullable value, so the zeroed corners and angle only take effect
    // once the modified copy is assigned back to the presenter.
    BarcodeInfo ActiveBarCode = selectedBarCode.Value;
    ActiveBarCode.Angle = 0;
    ActiveBarCode.TopLeft.X = 0;
    ActiveBarCode.TopLeft.Y = 0;
    ActiveBarCode.TopRight.X = 0;
    ActiveBarCode.TopRight.Y = 0;
    ActiveBarCode.BottomLeft.X = 0;
    ActiveBarCode.BottomLeft.Y = 0;
    ActiveBarCode.BottomRight.X = 0;
    ActiveBarCode.BottomRight.Y = 0;

    _presenter.BarCodeSelectDocument = ActiveBarCode;

   }
  }


  private void ScanBarCodeSeveralDocumentBtn_ItemClick(object sender, ItemClickEventArgs e)
  {

   log.Info("Метод ScanBarCodeSeveralDocumentBtn_ItemClick");
   if (DocumentTreeList.Selection.Count > 0)
   {
    Dictionary<int, string> listDocument = new Dictionary<int, string>();
    bool trueForAll = false;
    bool cancelForAll = false;
    for (int SI = 0; SI < DocumentTreeList.Selection.Count; SI++)
    {
     listDocument[SI] = FunctionsClass.GetCurrentFileName(SI, DocumentTreeList);
    }
    ProgressForm progressForm = new ProgressForm()
    {
     WorkItems = listDocument,
     WorkFunc = item =>
                     {
                      // Each work item is a (selection index, file name) pair built above; the key
                      // indexes DocumentTreeList.Selection, so the selection must not change while
                      // the progress form runs.
                      var id = (KeyValuePair<int, string>)item;
                      // Once the user ticks "for all" in the confirmation window, later documents
                      // are processed without asking again.
                      if (cancelForAll)
                       return null;
                      if (!trueForAll)
                      {
                       BarCodeAcceptScan wdwnd = new BarCodeAcceptScan(id.Value);
                       var acceptResult = wdwnd.ShowDialog();
                       trueForAll = wdwnd.ForAll;
                       if (acceptResult == System.Windows.Forms.DialogResult.Cancel)
                       {
                        // Result 3 logs a single cancelled document; cancelling with "for all"
                        // returns null, which writes no log entry for this or later documents.
                        if (!trueForAll)
                        {
                         return new ProgressForm.LogInfo
                         {
                          Date = DateTime.Now,
                          Document = id.Value,
                          Result = 3 //Отмена
                         };
                        }
                        cancelForAll = true;
                        return null;
                       }
                      }
                      int BarCodeId = 0;
                      int DocId = 0;
                      object oBarCodeId = DocumentTreeList.Selection[id.Key].GetValue(DocumentTreeList.Columns.ColumnByFieldName("BarCodeID"));
                      object oDocId = DocumentTreeList.Selection[id.Key].GetValue(DocumentTreeList.Columns.ColumnByFieldName("id"));
                      // A BarCodeID or id that does not parse leaves the value at 0.
                      int.TryParse(oBarCodeId.ToString(), out BarCodeId);
                      int.TryParse(oDocId.ToString(), out DocId);
                      bool updateBarCode = UpdateBarCode(_presenter.ScanBarcode(id.Value), BarCodeId, DocId);
                      return new ProgressForm.LogInfo
                      {
                       Date = DateTime.Now,
                       Document = id.Value,

                       Result = (updateBarCode) ? 1 : 2,
                       Finished = "100%"
                      };
                     }

    };
    progressForm.ShowDialog();
    // The journal is refreshed once after the whole batch, not after each document.
    RefreshDocumentTreeList();
   }
  }

  /// <summary>
  /// событие щелчка курсором по иконке в трэе
  /// </summary>
  /// <param name="sender"></param>
  /// <param name="e"></param>
  private void notifyIcon_DoubleClick(object sender, EventArgs e)
  {
   this.WindowState = FormWindowState.Normal;
  }

  /// <summary>
  /// событие щелчка с выводом контекстного меню для иконки в трэе
  /// </summary>
  /// <param name="sender"></param>
  /// <param name="e"></param>
  private void notifyIcon_Click(object sender, EventArgs e)
  {
   notifyIconContextMenu.Show(System.Windows.Forms.Cursor.Position);
   // AutoClose makes the tray menu close when it loses focus.
   this.notifyIconContextMenu.AutoClose = true;
  }

  /// <summary>
  /// обрабодка щелчка по пункту меню контекстного меню "закрыть программу"
  /// </summary>
  /// <param name="sender"></param>
  /// <param name="e"></param>
  private void closeProgramMenuItem_Click(object sender, EventArgs e)
  {
   log.Info("Метод closeProgramMenuItem_Click");
   if (CheckModifyed() != System.Windows.Forms.DialogResult.Cancel)
    this.Close();
  }

  private void configMenuItem_Click(object sender, EventArgs e)
  {
   _presenter.OnPropertiesButtonClick();
   RefreshDocumentTreeList();
   log.Info("Успешно");
  }

  /// <summary>
  /// обрабодка щелчка по пункту меню контекстного меню "сканировать"
  /// </summary>
  /// <param name="sender"></param>
  /// <param name="e"></param>
  private void scanMenuItem_Click(object sender, EventArgs e)
  {
   _presenter.ProcessScan();
  }

  /// <summary>
  /// обрабодка щелчка по пункту меню контекстного меню "открыть GarroTor"
  /// </summary>
  /// <param name="sender"></param>
  /// <param name="e"></param>
  private void openFenreMexMenuItem_Click(object sender, EventArgs e)
  {
   this.WindowState = FormWindowState.Normal;
  }

  /// <summary>
  /// обрабодка щелчка по пункту меню контекстного меню "просмотреть изображения"
  /// </summary>
  /// <param name="sender"></param>
  /// <param name="e"></param>
  private void viewImageMenuItem_Click(object sender, EventArgs e)
  {
  }

  /// <summary>
  /// событие "перемотки" ползунка масштабирования 
  /// </summary>
  /// <param name="sender"></param>
  /// <param name="e"></param>
  void ZoomRepositoryTrackBar_EditValueChanging(object sender, DevExpress.XtraEditors.Controls.ChangingEventArgs e)
  {
   log.Info("Метод ZoomRepositoryTrackBar_EditValueChanging");
   // The zoom is applied while the slider is still moving, not only when it is released.
   _presenter.OnZoomButtonClick((int)e.NewValue);
  }

  /// <summary>
  /// событие щелчка по кнопке "Просмотр"
  /// </summary>
  /// <param name="sender"></param>
  /// <param name="e"></param>
  private void PreviewPageBbtn_ItemClick(object sender, ItemClickEventArgs e)
  {
   log.Info("Метод PreviewPageBbtn_ItemClick");
   if (this.PreviewDockPanel.Visibility == DockVisibility.Visible)
   {
    this.PreviewDockPanel.Visibility = DockVisibility.Hidden;
   }
   else
   {
    this.PreviewDockPanel.Visibility = DockVisibility.Visible;
   }
  }

  /// <summary>
  /// событие щелчка по кнопке "Список"
  /// </summary>
  /// <param name="sender"></param>
  /// <param name="e"></param>
  private void NavigatorBBtn_ItemClick(object sender, ItemClickEventArgs e)
  {
   log.Info("Метод NavigatorBBtn_ItemClick");
   if (this.NavigatordockPanel.Visibility == DockVisibility.Visible)
   {
    this.NavigatordockPanel.Visibility = DockVisibility.Hidden;
   }
   else
   {
    this.NavigatordockPanel.Visibility = DockVisibility.Visible;
   }
  }

  /// <summary>
  /// событие "перемотки" ползунка масштабирования 
  /// </summary>
  /// <param name="sender"></param>
  /// <param name="e"></param>
  private void ZoomRepositoryTrackBar_EditValueChanged(object sender, EventArgs e)
  {

  }

  private void ZoomButtonItem_ItemClick(object sender, ItemClickEventArgs e)
  {
  }

  /// <summary>
  /// событие щелчка по кнопке "Операции"
  /// </summary>
  /// <param name="sender"></param>
  /// <param name="e"></param>
  private void ControlBBtn_ItemClick(object sender, ItemClickEventArgs e)
  {
   log.Info("Метод ControlBBtn_ItemClick");
   if (this.ControldockPanel.Visibility == DockVisibility.Visible)
   {
    this.ControldockPanel.Visibility = DockVisibility.Hidden;
   }
   else
   {
    this.ControldockPanel.Visibility = DockVisibility.Visible;
   }
  }
    #region кнопки панели OLEDocumentViewer 

  #region кнопки выбора перехода по страница документа из контрола GdOleDocumentViewer
  /// <summary>
  /// первая страница документа
  /// </summary>
  /// <param name="sender"></param>
  /// <param name="e"></param>
  private void FirstButtonItem_ItemClick(object sender, ItemClickEventArgs e)
  {
   log.Info("Метод FirstButtonItem_ItemClick");
   _presenter.OnFirstPageButtonClick();
  }

  /// <summary>
  /// предыдущая страница
  /// </summary>
  /// <param name="sender"></param>
  /// <param name="e"></param>
  private void PreviewButtonItem_ItemClick(object sender, ItemClickEventArgs e)
  {
   log.Info("Метод PreviewButtonItem_ItemClick");
   _presenter.OnPrevPageButtonClick();
  }


  /// <summary>
  /// последняя страница
  /// </summary>
  /// <param name="sender"></param>
  /// <param name="e"></param>
  private void LastButtonItem_ItemClick(object sender, ItemClickEventArgs e)
  {
   log.Info("Метод LastButtonItem_ItemClick");
   _presenter.OnLastPageButtonClick();
  }
       /// <summary>
  /// следующая страница
  /// </summary>
  /// <param name="sender"></param>
  /// <param name="e"></param>
  private void NextButtonItem_ItemClick(object sender, ItemClickEventArgs e)
  {
   log.Info("Метод NextButtonItem_ItemClick");
   _presenter.OnNextPageButtonClick();
  }
  #endregion

  /// <summary>
  /// обработчик события смены номера страницы на величину nNewPage 
  /// </summary>
  /// <param name="sender"></param>
  /// <param name="e"></param>
  void SetCurPageRepositorySpinEdit_EditValueChanging(object sender, DevExpress.XtraEditors.Controls.ChangingEventArgs e)
  {
   log.Info("Метод SetCurPageRepositorySpinEdit_EditValueChanging");
   int Sb;
   // Cancels the page change unless the new value parses as an integer from 1 to PageCount, so a
   // typed 0, a blank, text or a number past the last page never reaches the presenter and the
   // spinner keeps its old value.
   e.Cancel = !int.TryParse(Convert.ToString(e.NewValue), out Sb) || (Sb < 1) || (Sb > _presenter.PageCount);

   if (!e.Cancel)
   {
    _presenter.OnSelectCurrentPage(Sb);
   }
  }
  #endregion
 }
}
