using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Columns;

using Microsoft.Win32;
using GarroTor.Logic;
using System.Diagnostics;


namespace GarroTor
{
    /// <summary>
    /// Подготовка параметров
    /// </summary>
    public class ProgressOperationsForm : XtraForm
    {

        //***************************************
        private GarroTor.Logic.IMainForm ParentFormLI;
        //***************************************


        //Форма работает в одном из режимов
        //  - Экспорт
        //  - Распознавание
        //  - Удаление
        private int _regimForm;
        /// <summary>
        /// Mode selector read by Load for captions and by Shown for dispatch: 1 is export, 2 is
        /// recognition, 3 is deletion. Shown starts no operation for 3 or for any other value, and
        /// DeleteItems forces it to 3 itself.
        /// </summary>
        public int RegimForm
        {
            get { return _regimForm; }
            set { _regimForm = value; }
        }

        //Список идентификаторов документов, на которые нужно выполнить операцию
        public string DocumentsIDs = "";

        //Аттрубуты
        public string ConnectedUserName = "";
        /// <summary>
        /// Used only by ExportToBase, which calls ExportDocument on it without a null check, so it
        /// must be assigned before the form is shown in mode 1.
        /// </summary>
        public ITransmitter ImgTransmiter;
        /// <summary>
        /// Not read by this form; it is handed unchanged to FunctionsClass.DeleteOneRecordNode
        /// during deletion.
        /// </summary>
        public string CurrenFileName = "";

        //Параметры настройки программы
        public IniParametrs ImageIniParametrs = new IniParametrs();

        //Флаг на отмену операции
        private bool BreakeFlag = false;

        /// <summary>
        /// In-process recognition engine, filled by LoadFREngine through a ref argument and cleared
        /// by UnloadFREngine; only the RecognizeSystem 2 branch of TiffFile_To_RtfFile uses it.
        /// </summary>
        FREngine.IEngine engine;


        /// <summary>
        /// 
        /// </summary>
        public ProgressOperationsForm(GarroTor.Logic.IMainForm form)
        {
			// The parent reference is kept only to be passed on to DeleteOneRecordNode when rows
			// are deleted.
			ParentFormLI= form;
			InitializeComponent();
            
        }


        //Форма загружена
        private void ProgressOperationsForm_Load(object sender, EventArgs e)
        {
            // Only the caption and status text depend on the mode here; a value other than 1, 2 or
            // 3 keeps the designer defaults, which are the export texts.
            if (RegimForm == 1)
            {
                Text = "Экспорт документов в систему TalbeVia";
                InfoLbl.Text = "Выполняется экспорт документов...";
            }
            else if (RegimForm == 2)
            {
                Text = "Распознавание документов";
                InfoLbl.Text = "Выполняется распознавание документов...";
            }
            else if (RegimForm == 3)
            {
                Text = "Удаление документов";
                InfoLbl.Text = "Выполняется удаление документов...";
            }

            // Подключаемся к базе протокола

            string RootPath = GarroTor.Logic.FileManager.GetPath(GarroTor.Logic.FilePath.FenreMex);
            // Both adapters share this one connection, so the Document and Operations tables
            // written by SetStateRowNode live in the same Protocol.mdb under the FenreMex root
            // path.
            OleDbConnection Connect2 = new OleDbConnection("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + Path.Combine(RootPath, "Protocol.mdb") + "");

            operationsTableAdapter.Connection = Connect2;
            documentTableAdapter.Connection = Connect2;
            // This Fill still uses the adapter's existing select command; the id filter set on the
            // next line takes effect only from the Fill inside RefreshDocumentTreeList.
            documentTableAdapter.Fill(this.protocolDataSet.Document);

            // Ids are spliced into the SQL text, so they pass through FilterIds first and only
            // integers reach the query. If no part of DocumentsIDs parses, the clause becomes
            // "IN()".
            documentTableAdapter.Adapter.SelectCommand.CommandText = "SELECT * FROM Document WHERE id IN(" + FilterIds(DocumentsIDs) + ")";

            RefreshDocumentTreeList();

        }

        //Оставляет в списке только числовые идентификаторы
        private static string FilterIds(string ids)
        {
            // Splits on commas, trims each part and keeps only those that parse as a long,
            // rewritten by ToString. Example: " 12, abc,007 ,-3" gives "12,7,-3"; null or empty
            // input gives an empty string.
            List<string> result = new List<string>();
            foreach (string part in (ids ?? "").Split(','))
            {
                long id;
                if (long.TryParse(part.Trim(), out id))
                {
                    // Re-emitting the parsed number rather than the raw text drops leading zeros
                    // and a leading plus sign, so "+5" and "005" both become "5".
                    result.Add(id.ToString());
                }
            }
            return string.Join(",", result.ToArray());
        }

        //Обновить дерево документов
        public void RefreshDocumentTreeList()
        {
            // Reloads the rows with the filtered select command; the designer sets
            // ClearBeforeFill, so the table is replaced rather than appended. ForceInitialize
            // makes the tree build its nodes now so the loop below sees the full count.
            documentTableAdapter.Fill(this.protocolDataSet.Document);
            DocumentTreeList.ForceInitialize();

            // Resets every row to the in-progress look: current time, "1%" and state 4. The
            // designer binds colDate, colProgress and colOperationState to the CreateDateTime,
            // Note and LDRID fields, so these SetValue calls land in those fields of the bound
            // rows.
            for (int i = 0; i <= (DocumentTreeList.Nodes.Count - 1); i++)
            {
                TreeListColumn NodeDate = DocumentTreeList.Columns.ColumnByName("colDate");
                NodeDate.Visible = true;

                TreeListColumn NodeProgress = DocumentTreeList.Columns.ColumnByName("colProgress");
                NodeProgress.Visible = true;

                TreeListColumn NodeOperationState = DocumentTreeList.Columns.ColumnByName("colOperationState");
                NodeOperationState.Visible = true;

                int Progress = 1;
                // Value 4 is the in-progress marker used at the start of every loop iteration;
                // ImageRepCbx defines items only for 1, 2 and 3.
                int OperationState = 4;

                DocumentTreeList.Nodes[i].SetValue(NodeDate, System.DateTime.Now);
                DocumentTreeList.Nodes[i].SetValue(NodeProgress, Progress.ToString() + "%");
                DocumentTreeList.Nodes[i].SetValue(NodeOperationState, OperationState);
            }
        }

        //Устанавливает значения свойств ячейки таблицы документов (Прогресс/ОперСтат)
        public void SetPropsToGrid(int Row, int Progress, int OS)
        {
            // Row is a zero-based node index and OS is a result code as mapped by ImageRepCbx (1
            // success, 2 error, 3 cancelled), plus 4 for in progress. Progress is shown as text
            // with a percent sign, e.g. 100 becomes "100%".
            TreeListColumn NodeDate = DocumentTreeList.Columns.ColumnByName("colDate");
            NodeDate.Visible = true;
            TreeListColumn NodeProgress = DocumentTreeList.Columns.ColumnByName("colProgress");
            NodeProgress.Visible = true;
            TreeListColumn NodeOperationState = DocumentTreeList.Columns.ColumnByName("colOperationState");
            NodeOperationState.Visible = true;

            DocumentTreeList.Nodes[Row].SetValue(NodeDate, System.DateTime.Now);

            DocumentTreeList.Nodes[Row].SetValue(NodeProgress, Progress.ToString() + "%");
            DocumentTreeList.Nodes[Row].SetValue(NodeOperationState, OS);

            // Reaching 100 counts the row as finished. The count is derived from the row position,
            // not tallied: with 5 nodes, finishing Row 2 shows "3 of 5" and a bar of 60, which
            // holds because every loop here processes nodes in index order.
            if (Progress == 100)
            {
                SetLabelFinishedDco(Row + 1, DocumentTreeList.Nodes.Count);
                DocumentTreeList.Nodes[Row].Selected = false;
            }
        }




        //Процедура экспорта документов
        public void ExportToBase()
        {
            // Remembered answer of the oversize dialog: 4 skips every later oversized file
            // silently, 3 exports them without asking again, and 2 skips only the current one.
            int AExportErrorType = 0;
            // Remembered answer of the export-failure dialog: 2 makes every later document be
            // marked cancelled without an attempt, and 3 stops the dialog from appearing again.
            int AExportErrorMessage = 0;

            // The cancel question is asked at most once: after a Yes this turns false and
            // BreakeFlag stays set, so each remaining document is marked cancelled without asking.
            bool IsQuestion = true;


            // Per document the checks run in this order: cancel request, file locked by another
            // process, earlier "stop" answer, deleted state, optional PDF conversion, pairing with
            // the recognized file, already exported, size limit, and only then the transfer.
            for (int i = 0; i <= (DocumentTreeList.Nodes.Count - 1); i++)
            {
                DocumentTreeList.Nodes[i].Selected = true;
                // Установка свойства ячейки
                SetPropsToGrid(i, 1, 4);

                // BreakeFlag is set by CancelBtn_Click and is seen here only because DoEvents
                // calls in this loop and in SetLabelFinishedDco pump the button click. The count
                // in the question includes the current document: with 10 nodes at i = 3 it reads
                // 7.
                if (BreakeFlag == true)
                {
                    string str = "Не OperName1 документов: CountDocument. Вы действительно хотите отменить OperName2?";
                    string str1 = str.Replace("CountDocument", (DocumentTreeList.Nodes.Count - i).ToString());
                    string str2 = str1.Replace("OperName1", "Экспортировано".ToLower());
                    string str3 = str2.Replace("OperName2", "Экспорт");

                    if (IsQuestion)
                    {
                        // Yes marks this document cancelled and moves on; No clears BreakeFlag and
                        // continues the current document normally.
                        if (DialogResult.Yes == MessageBox.Show(str3, "Подтверждение", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1))
                        {
                            // The first argument is the operation code written with the result:
                            // "5" for export here, "4" in RecognizeItems and "3" in DeleteItems,
                            // the same codes GetStateNode reports for exported, recognized and
                            // deleted documents. Result 3 means cancelled.
                            FunctionsClass.SetStateRowNode("5", i, 3, "Операция была отменена", DocumentTreeList, ImageIniParametrs, documentTableAdapter, operationsTableAdapter, ConnectedUserName);
                            SetPropsToGrid(i, 100, 3);

                            IsQuestion = false;
                            continue;
                        }
                        else
                        {
                            BreakeFlag = false;
                        }
                    }
                    else
                    {
                        FunctionsClass.SetStateRowNode("5", i, 3, "Операция была отменена", DocumentTreeList, ImageIniParametrs, documentTableAdapter, operationsTableAdapter, ConnectedUserName);
                        SetPropsToGrid(i, 100, 3);
                        continue;
                    }
                }

                // Columns are looked up by data field name, so these lookups depend on the
                // designer field names id, FileSize, LDDocumentID, LDJournalID, PageCount and
                // LDRID.
                TreeListColumn ColumnByFieldId = DocumentTreeList.Columns.ColumnByFieldName("id");
                TreeListColumn ColumnFileSize = DocumentTreeList.Columns.ColumnByFieldName("FileSize");
                TreeListColumn ColumnLDDoc = DocumentTreeList.Columns.ColumnByFieldName("LDDocumentID");
                TreeListColumn ColumnLDJour = DocumentTreeList.Columns.ColumnByFieldName("LDJournalID");
                TreeListColumn ColumnPageCount = DocumentTreeList.Columns.ColumnByFieldName("PageCount");
                TreeListColumn ColumnLDRID = DocumentTreeList.Columns.ColumnByFieldName("LDRID");

                object Node = DocumentTreeList.Nodes[i].GetValue(ColumnByFieldId);
                string DocID = Node.ToString();

                object NodeFileSize = DocumentTreeList.Nodes[i].GetValue(ColumnFileSize);
                string FileSize = NodeFileSize.ToString();

                object NodeUploadDoc = DocumentTreeList.Nodes[i].GetValue(ColumnLDDoc);
                string UploadDocID = NodeUploadDoc.ToString();

                object NodeUploadJour = DocumentTreeList.Nodes[i].GetValue(ColumnLDJour);
                string UploadJourID = NodeUploadJour.ToString();

                object NodeCountPage = DocumentTreeList.Nodes[i].GetValue(ColumnPageCount);
                string CountPage = NodeCountPage.ToString();

                object NodeRID = DocumentTreeList.Nodes[i].GetValue(ColumnLDRID);
                string RID = NodeRID.ToString();

                long country;
                // PageCount and FileSize must hold integer text; an empty value makes
                // Convert.ToInt64 throw, and nothing in this method catches it.
                long CountPage1 = Convert.ToInt64(CountPage);
                string FilePath = FunctionsClass.GetCurrentFileNameNode(i, DocumentTreeList);

                string FilePath1 = FilePath;
                long i1 = ImageIniParametrs.DefRid;
                long i2 = ImageIniParametrs.Parametrs;
                long i3 = ImageIniParametrs.DefJournalId;
                long UploadDoc = 0;
                long UploadJour = 0;
                // The stored size is compared with MaxFileSize in the same unit as the value
                // computed after PDF conversion, which divides bytes by 1024.
                long FileSize1 = Convert.ToInt64(FileSize); // Размер файла
                string NewFilePath = "";
                

                // An empty LDDocumentID means the document has no upload id yet and starts from 0;
                // the value is in any case replaced by the out parameter of ExportDocument.
                if (NodeUploadDoc.ToString() != "")
                {
                    UploadDoc = Convert.ToInt64(UploadDocID);
                }
                else
                {
                    UploadDoc = 0;
                }
                // UploadJour and country are seeded from the ini defaults, but ExportDocument
                // overwrites both through out parameters before they are read.
                UploadJour = i3;
                country = i2;
                bool IsFullReg = true;
                
                // Файл уже открыт  - предварительная проверка
                if (FunctionsClass.CheckFileOccup(FilePath1))
                {
                    //Файл занят другим приложением
                    if (DocumentTreeList.Nodes.Count == 1)
                    {
                        // With a single document the user gets message 33 and the method returns
                        // at once, so DelFileAfterExport processing is not reached; with several
                        // documents the row is marked cancelled and the loop continues.
                        Logic.WindowManager.GetMessage(33, "", "");
                        FunctionsClass.SetStateRowNode("5", i, 3, "Отмена экспорта. Документ занят другим приложением", DocumentTreeList, ImageIniParametrs, documentTableAdapter, operationsTableAdapter, ConnectedUserName);
                        SetPropsToGrid(i, 100, 3);

                        InfoLbl.Text = "Экспорт документов завершен";
                        return;
                    }
                    else
                    {
                        FunctionsClass.SetStateRowNode("5", i, 3, "Отмена экспорта. Документ занят другим приложением", DocumentTreeList, ImageIniParametrs, documentTableAdapter, operationsTableAdapter, ConnectedUserName);
                        SetPropsToGrid(i, 100, 3);
                    }
                }
                else
                {
                    // Set to 2 by the export-failure dialog; once that happens every remaining
                    // document lands here and is marked cancelled without a transfer attempt.
                    if (AExportErrorMessage == 2)
                    {
                        FunctionsClass.SetStateRowNode("5", i, 3, "Операция была отменена", DocumentTreeList, ImageIniParametrs, documentTableAdapter, operationsTableAdapter, ConnectedUserName);
                        SetPropsToGrid(i, 100, 3);
                    }
                    else
                    {
                        // GetStateNode returns the document's state code as text: "3" deleted, "4"
                        // recognized, "5" exported, per the checks that follow.
                        string AStateNode = FunctionsClass.GetStateNode(i, DocumentTreeList);

                        //Документ был предварительно УДАЛЕН
                        if (AStateNode == "3")
                        {
                            // A single deleted document ends the run with message 29; in a batch
                            // only this row is marked cancelled.
                            if (DocumentTreeList.Nodes.Count == 1)
                            {
                                Logic.WindowManager.GetMessage(29, "", "");
                                FunctionsClass.SetStateRowNode("5", i, 3, "Отмена экспорта. Документ был ранее удален.", DocumentTreeList, ImageIniParametrs, documentTableAdapter, operationsTableAdapter, ConnectedUserName);
                                SetPropsToGrid(i, 100, 3);

                                InfoLbl.Text = "Экспорт документов завершен";
                                return;
                            }
                            else
                            {
                                FunctionsClass.SetStateRowNode("5", i, 3, "Отмена экспорта. Документ был ранее удален.", DocumentTreeList, ImageIniParametrs, documentTableAdapter, operationsTableAdapter, ConnectedUserName);
                                SetPropsToGrid(i, 100, 3);
                            }
                        }
                        else
                        {
                            // Pumps pending window messages so the Cancel button and the grid
                            // repaint stay responsive between documents.
                            Application.DoEvents();

                            // When enabled, ConvertToPdf replaces the name through ref and every
                            // later step uses the PDF; the size is recomputed in kilobytes by
                            // integer division, e.g. 2,500,000 bytes gives 2441. A failed
                            // conversion cancels this document only.
                            if (ImageIniParametrs.ConvertToPdfBeforExport)
                            {
                                string ANewFileName = FilePath;
                                if (FunctionsClass.ConvertToPdf(ref ANewFileName))
                                {
                                    FileInfo f = new FileInfo(ANewFileName);

                                    FilePath = ANewFileName;
                                    FilePath1 = ANewFileName;
                                    FileSize1 = f.Length / 1024;
                                }
                                else
                                {
                                    FunctionsClass.SetStateRowNode("5", i, 3, "Операция была отменена", DocumentTreeList, ImageIniParametrs, documentTableAdapter, operationsTableAdapter, ConnectedUserName);
                                    SetPropsToGrid(i, 100, 3);
                                    continue;
                                }
                            }


                            //Документ был РАСПОЗНАН
                            if (AStateNode == "4")
                            {
                                // Looks for the recognition output beside the image: same folder
                                // and base name plus the node's recognition extension, then the
                                // "_R" form written by TiffFile_To_RtfFile and ProcessFRImage.
                                // Example for C:\a\doc1.tif and ".RTF": C:\a\doc1.RTF, then
                                // C:\a\doc1_R.RTF.
                                NewFilePath = Path.Combine(Path.GetDirectoryName(FilePath), Path.GetFileNameWithoutExtension(FilePath) + FunctionsClass.GetRecognitionExtNode(i, DocumentTreeList));

                                if (!File.Exists(NewFilePath))
                                {
                                    NewFilePath = Path.Combine(Path.GetDirectoryName(FilePath), Path.GetFileNameWithoutExtension(FilePath) + "_R" + FunctionsClass.GetRecognitionExtNode(i, DocumentTreeList));
                                }


                                // Both files present gives "image;recognized" as one
                                // semicolon-joined path for ExportDocument; only one present sends
                                // just that one; neither present cancels the document.
                                if ((File.Exists(NewFilePath) & File.Exists(FilePath1)))
                                {
                                    FilePath = FilePath1 + ";" + NewFilePath;
                                }
                                else if ((File.Exists(NewFilePath)) == false)
                                {
                                    FilePath = FilePath1;
                                }
                                else if ((File.Exists(FilePath1)) == false)
                                {
                                    FilePath = NewFilePath;
                                }
                                else
                                {
                                    FunctionsClass.SetStateRowNode("5", i, 3, "Операция была отменена", DocumentTreeList, ImageIniParametrs, documentTableAdapter, operationsTableAdapter, ConnectedUserName);
                                    SetPropsToGrid(i, 100, 3);
                                    continue;
                                }
                            }
                            else
                            {
                                // Documents in any state other than recognized need the image file
                                // itself to exist.
                                if ((File.Exists(FilePath1) == false))
                                {
                                    FunctionsClass.SetStateRowNode("5", i, 3, "Операция была отменена", DocumentTreeList, ImageIniParametrs, documentTableAdapter, operationsTableAdapter, ConnectedUserName);
                                    SetPropsToGrid(i, 100, 3);
                                    continue;
                                }
                            }

                            //Документ был ранее ЭКСПОРТИРОВАН
                            if (AStateNode == "5")
                            {
                                // An already exported single document ends the run with message
                                // 22; in a batch the row is marked cancelled and the loop moves
                                // on.
                                if (DocumentTreeList.Nodes.Count == 1)
                                {
                                    Logic.WindowManager.GetMessage(22, "", "");
                                    FunctionsClass.SetStateRowNode("5", i, 3, "Отмена экспорта. Документ был ранее экспортирован", DocumentTreeList, ImageIniParametrs, documentTableAdapter, operationsTableAdapter, ConnectedUserName);
                                    SetPropsToGrid(i, 100, 3);
                                    InfoLbl.Text = "Экспорт документов завершен";
                                    return;

                                }
                                else
                                {
                                    FunctionsClass.SetStateRowNode("5", i, 3, "Отмена экспорта. Документ был ранее экспортирован", DocumentTreeList, ImageIniParametrs, documentTableAdapter, operationsTableAdapter, ConnectedUserName);
                                    SetPropsToGrid(i, 100, 3);
                                }
                            }
                            else
                            {
                                //Проверка на размер файла
                                if (ImageIniParametrs.ControlMaxFileSize == 1)
                                {
                                    // Mode 1 is a hard limit: any file larger than MaxFileSize is
                                    // marked cancelled without asking.
                                    if (FileSize1 > ImageIniParametrs.MaxFileSize)
                                    {
                                        FunctionsClass.SetStateRowNode("5", i, 3, "Отмена экспорта. Размер файла документа превышает максимально допустимый размер", DocumentTreeList, ImageIniParametrs, documentTableAdapter, operationsTableAdapter, ConnectedUserName);
                                        SetPropsToGrid(i, 100, 3);
                                        continue;
                                    }
                                }
                                else if (ImageIniParametrs.ControlMaxFileSize == 2)
                                {
                                    // Mode 2 asks the user about oversized files, and the
                                    // remembered answer in AExportErrorType decides later
                                    // oversized files without another dialog.
                                    if ((FileSize1 > ImageIniParametrs.MaxFileSize))
                                    {
                                        // After the "skip all" answer, oversized files are passed
                                        // over without writing a result row.
                                        if (AExportErrorType == 4)
                                        {
                                            continue;
                                        }

                                        else if (AExportErrorType != 3)
                                        {
                                            // IsFullRegim is false for a single document and true
                                            // for a batch, so the dialog can offer batch-wide
                                            // choices only when there is more than one file.
                                            ConfirmExportWithCheckMaxFileSizeForm f1 = new ConfirmExportWithCheckMaxFileSizeForm();
                                            if (DocumentTreeList.Nodes.Count == 1) { f1.IsFullRegim = false; }
                                            else { f1.IsFullRegim = true; }
                                            f1.FileName = Path.GetFileName(FilePath1);
                                            f1.ShowDialog();
                                            AExportErrorType = f1.ResultDialog;

                                            // Answers 2 and 4 skip this file; 3 and any other
                                            // answer fall through to the export.
                                            if ((AExportErrorType == 2 | AExportErrorType == 4))
                                            {
                                                continue;
                                            }
                                        }
                                    }
                                }

                                Application.DoEvents();

                                // Sends the file or the joined pair; the out parameters return the
                                // journal id, country, uploaded document id, page count and an
                                // error code in i2. The size argument is the value stored in the
                                // row, not FileSize1, so a PDF conversion affects only the limit
                                // check.
                                ImgTransmiter.ExportDocument(FilePath, out UploadJour, out country, out UploadDoc, out CountPage1, out i2/*Error_Code*/, DateTime.Now, IsFullReg, Convert.ToInt64(FileSize));

                                // The returned code is offset by 10000: a raw 10005 becomes 5 and
                                // counts as success, while a raw 9896 becomes -104.
                                i2 = i2 - 10000;

                                // Success is written only when the code is non-negative and a
                                // positive journal id came back; a non-negative code with journal
                                // id 0 records nothing for this row.
                                if (i2 >= 0)
                                {
                                    if (UploadJour > 0)
                                    {
                                        string resultmes = FunctionsClass.GetExportMess(AStateNode, FilePath1, NewFilePath);
                                        FunctionsClass.UpdateRowAfterExport(UploadJour, country, UploadDoc, i, DocumentTreeList, documentTableAdapter);
                                        FunctionsClass.SetStateRowNode("5", i, 1, resultmes, DocumentTreeList, ImageIniParametrs, documentTableAdapter, operationsTableAdapter, ConnectedUserName);
                                        SetPropsToGrid(i, 100, 1);
                                    }
                                }
                                else
                                {
                                    // Code -104 gets its own server-error text; every other
                                    // negative code is written with its number.
                                    if (i2 == -104)
                                    {
                                        FunctionsClass.SetStateRowNode("5", i, 3, "Ошбика на сервере документов. Код ошибки TalbeVia:" + i2 + "", DocumentTreeList, ImageIniParametrs, documentTableAdapter, operationsTableAdapter, ConnectedUserName);
                                    }
                                    else
                                    {
                                        FunctionsClass.SetStateRowNode("5", i, 3, "Код ошибки TalbeVia:" + i2 + "", DocumentTreeList, ImageIniParametrs, documentTableAdapter, operationsTableAdapter, ConnectedUserName);
                                    }
                                    SetPropsToGrid(i, 100, 3);

                                    // After any failed transfer the user is asked how to go on
                                    // unless a previous answer was 3; answer 2 skips the rest of
                                    // this iteration and, via the check near the top, cancels all
                                    // remaining documents.
                                    if (AExportErrorMessage != 3)
                                    {
                                        ConfirmExportFrm F1 = new ConfirmExportFrm();
                                        if (DocumentTreeList.Nodes.Count == 1)
                                        {
                                            F1.IsFullRegim = false;
                                            F1.IsMany = false;
                                        }
                                        else
                                        {
                                            F1.IsFullRegim = true;
                                            F1.IsMany = true;
                                        }
                                        F1.FileName = Path.GetFileName(FilePath1);
                                        F1.ShowDialog();
                                        AExportErrorMessage = F1.ResultDialog;

                                        if (AExportErrorMessage == 2)
                                        {
                                            continue;
                                        }
                                    }
                                }

                                //Снимаем выделени
                                DocumentTreeList.Nodes[i].Selected = false;
                            }

                        }
                    }
                }//End_else (file occupied)
            }//End_for

            // Удаление после экспорта
            if (ImageIniParametrs.DelFileAfterExport)
            {
                // DeleteItems reloads the rows from the database first, so it sees the states just
                // written and deletes only documents now in the exported state.
                DeleteItems();
            }

            //Завершение
            InfoLbl.Text = "Экспорт документов завершен";
        }

        

        //Печать выбранных документов
        private void PrintBtn_Click(object sender, EventArgs e)
        {
            // Writes the grid to a uniquely named XLS file in a per-session temp folder, creating
            // the folder on first use, and opens it with the program associated with that file
            // type.
            string dirpath = FileManager.GetPath(FilePath.Temp);
            dirpath = Path.Combine(dirpath, ImageIniParametrs.SessionGuid);
            if (!Directory.Exists(dirpath))
            {
                Directory.CreateDirectory(dirpath);
            }

            dirpath = Path.Combine(dirpath, System.Guid.NewGuid().ToString()+ "Temp.XLS");
            if (System.IO.File.Exists(dirpath))
            {
                System.IO.File.Delete(dirpath);
            }

            DocumentTreeList.ExportToXls(dirpath);
            // Process.Start with a file path hands the file to the shell, so the printing program
            // is whatever is registered for .XLS on the machine.
            Process.Start(dirpath);
        }




        //Форма показана
        private void ProgressOperationsForm_Shown(object sender, EventArgs e)
        {
            // The whole operation runs synchronously inside Shown, after the form is visible; the
            // dialog stays responsive only through the DoEvents calls in the loops. After export
            // the delete button appears for a follow-up deletion.
            if (RegimForm == 1)
            {
                ExportToBase();
                DeleteBtn.Visible = true;
            }
            else if (RegimForm == 2)
            {
                RecognizeItems();
            }

            // Once the run returns, printing is allowed and OK replaces Cancel; OkBtn carries
            // DialogResult.OK, so it closes the modal dialog.
            PrintBtn.Enabled = true;
            OkBtn.Visible = true;
            CancelBtn.Visible = false;

        }

        //Установка значения метки с количеством экспортированных документов
        private void SetLabelFinishedDco(int CountFinished, int CountAll)
        {
            // The text is built by replacing placeholder words in a template. Percent is
            // CountFinished / CountAll * 100 rounded with decimal Math.Round, which rounds halves
            // to even: 3 of 7 gives 43, 1 of 8 gives 12. CountAll 0 avoids a division by zero and
            // sets the bar to 0.
            string str = "Обработано документов CountFinished из AllCount";
            string str1 = str.Replace("CountFinished", CountFinished.ToString());
            CountFinishedDocLbl.Text = str1.Replace("AllCount", CountAll.ToString());
            if (CountAll > 0)
            {
                AllDocProgressBar.Value = Convert.ToInt16(Math.Round((decimal)CountFinished / (decimal)CountAll * 100));
            }
            else
            {
                AllDocProgressBar.Value = 0;
            }
            // Repaints after each finished row and is another place where a Cancel click gets
            // processed.
            Application.DoEvents();
        }

        //Кнопка отмены
        private void CancelBtn_Click(object sender, EventArgs e)
        {
            // Only raises the flag; the loops check it at the start of each document, so the
            // current document always finishes first.
            BreakeFlag = true;
        }

        //Распознавание документов
        private void RecognizeItems()
        {
            // Same per-document loop as ExportToBase with recognition rules: ask about already
            // recognized files, reject deleted ones, recognize existing image files and record the
            // result with operation code "4".
            log.Info("Метод RecognizeItems");
            SetLabelFinishedDco(0, DocumentTreeList.Nodes.Count);
            // IsQuestion is never changed in this method, so TiffFile_To_RtfFile always receives
            // true for AVisible.
            bool IsQuestion = true;
            // Remembered answer of the recognition-failure dialog: 2 stops the whole run, 3 stops
            // further dialogs.
            int AErrorType = 0;
            // Remembered answer of the already-recognized dialog: 2 skips the document without
            // recording anything, 3 stops asking and re-recognizes the rest.
            int AExportErrorMessage = 0;
            // Cancel confirmation is asked at most once, as in ExportToBase.
            bool IsQuestion1 = true;

            for (int i = 0; i <= (DocumentTreeList.Nodes.Count - 1); i++)
            {
                Application.DoEvents();

                DocumentTreeList.Nodes[i].Selected = true;
                SetPropsToGrid(i, 1, 4);


                if (BreakeFlag == true)
                {
                    string str = "Не OperName1 документов: CountDocument. Вы действительно хотите отменить OperName2?";
                    string str1 = str.Replace("CountDocument", (DocumentTreeList.Nodes.Count - i).ToString());
                    string str2 = str1.Replace("OperName1", "Распознано".ToLower());
                    string str3 = str2.Replace("OperName2", "Распознавание");

                    if (IsQuestion1)
                    {
                        if (DialogResult.Yes == MessageBox.Show(str3, "Подтверждение", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1))
                        {
                            FunctionsClass.SetStateRowNode("4", i, 3, "Операция была отменена", DocumentTreeList, ImageIniParametrs, documentTableAdapter, operationsTableAdapter, ConnectedUserName);
                            SetPropsToGrid(i, 100, 3);

                            IsQuestion1 = false;
                            continue;
                        }
                        else
                        {
                            BreakeFlag = false;
                        }
                    }
                    else
                    {
                        FunctionsClass.SetStateRowNode("4", i, 3, "Операция была отменена", DocumentTreeList, ImageIniParametrs, documentTableAdapter, operationsTableAdapter, ConnectedUserName);
                        SetPropsToGrid(i, 100, 3);
                        continue;
                    }
                }
                string FileName = FunctionsClass.GetCurrentFileNameNode(i, DocumentTreeList);
                string DocState = FunctionsClass.GetStateNode(i, DocumentTreeList);

                //Документ был РАСПОЗНАН 
                if (DocState == "4")
                {
                    if (AExportErrorMessage != 3)
                    {
                        ConfirmRecognitionItemIfRecognized f = new ConfirmRecognitionItemIfRecognized();
                        f.FileName = FileName;
                        f.ShowDialog();
                        AExportErrorMessage = f.ResultDialog;
                        if (AExportErrorMessage == 2)
                        {  
                            continue;
                        }
                    }
                }
                //Документ был ранее УДАЛЕН
                if (DocState == "3")
                {
                    // A single deleted document ends the run with message 28 and an error row; in
                    // a batch only the row is marked and the loop continues.
                    if (DocumentTreeList.Nodes.Count == 1)
                    {
                        Logic.WindowManager.GetMessage(28, "", "");
                        FunctionsClass.SetStateRowNode("4", i, 3, "Ошибка распознавания документа. Не найден графический образ документа", DocumentTreeList, ImageIniParametrs, documentTableAdapter, operationsTableAdapter, ConnectedUserName);
                        SetPropsToGrid(i, 100, 3); 

                        InfoLbl.Text = "Распознавание документов завершено";
                        return;
                    }
                    else
                    {
                        FunctionsClass.SetStateRowNode("4", i, 3, "Ошибка распознавания документа. Не найден графический образ документа", DocumentTreeList, ImageIniParametrs, documentTableAdapter, operationsTableAdapter, ConnectedUserName);
                        SetPropsToGrid(i, 100, 3); 
                    }
                }
                else
                {
                        if (File.Exists(FileName))
                        {
                            Exception AErrorEx = null;
                            // Success writes result 1 with an empty message. On failure AErrorEx
                            // carries the caught exception, or stays null when recognition failed
                            // without one, such as a missing engine folder.
                            if (this.TiffFile_To_RtfFile(ref FileName, IsQuestion, ref AErrorEx))
                            {
                            FunctionsClass.SetStateRowNode("4", i, 1, "", DocumentTreeList, ImageIniParametrs, documentTableAdapter, operationsTableAdapter, ConnectedUserName);
                            SetPropsToGrid(i, 100, 1);
                            }
                            else
                            {
                            // Answer 2 records the error and ends the whole run with return; any
                            // other answer records the error and continues with the next document.
                            if (AErrorType != 3)
                            {
                                ConfirmRecognizeFile f = new ConfirmRecognizeFile();
                                f.FileName = Path.GetFileName(FileName);
                                if (DocumentTreeList.Nodes.Count == 1)
                                {
                                    f.IsMany = false;
                                    f.IsFullRegim = false;
                                 }
                                else
                                {
                                    f.IsMany = true;
                                    f.IsFullRegim = true;
                                }
                                f.ShowDialog();
                                AErrorType = f.ResultDialog;

                                 if (AErrorType == 2)
                                {
                                    string mess0 = "";
                                    if (AErrorEx != null)
                                    {
                                        mess0 = AErrorEx.Message;
                                    }

                                    FunctionsClass.SetStateRowNode("4", i, 3, mess0, DocumentTreeList, ImageIniParametrs, documentTableAdapter, operationsTableAdapter, ConnectedUserName);
                                    SetPropsToGrid(i, 100, 3); 

                                    InfoLbl.Text = "Распознавание документов завершено";
                                    return;
                                 }
                            }

                            // The exception text becomes the stored message; without an exception
                            // the message is empty.
                            string mess1 = "";
                            if (AErrorEx != null)
                            {
                                mess1 = AErrorEx.Message;
                            }

                            FunctionsClass.SetStateRowNode("4", i, 3, mess1, DocumentTreeList, ImageIniParametrs, documentTableAdapter, operationsTableAdapter, ConnectedUserName);
                            SetPropsToGrid(i, 100, 3);
                            }
                        }
                }
            }//End_for_if


            InfoLbl.Text = "Распознавание документов завершено";
        }



        //Распознает документ
        private bool TiffFile_To_RtfFile(ref string FileName, bool AVisible, ref Exception errorEx)
        {
            // Copies the image into a per-session TempFR folder as tmp.tif and recognizes it with
            // the system chosen by RecognizeSystem: 0 or 1 drive a batch COM server, 9999 another
            // COM interface, 2 the in-process FREngine. A RecognizeSystem value outside these runs
            // no recognition and still returns true. Returns false when the file is missing, a
            // server cannot be created or any step throws.
            errorEx = null;
            log.Info("Метод TiffFile_To_RtfFile");

            bool result = true;
            // errorType is passed as the format argument of the export calls, errorType1 as a
            // further export argument, and lw as the key argument of AddHotKey.
            int errorType = 1;
            int errorType1 = 0;
            int lw = 27;

            string path = FileManager.GetPath(FilePath.Temp);
            path=Path.Combine(path, ImageIniParametrs.SessionGuid);
            path = Path.Combine(path,"TempFR");
            
            try
            {
                if (!System.IO.File.Exists(FileName))
                {
                    // This and the other early returns leave the method before the temp folder
                    // cleanup at the end runs.
                    return result = false;
                }
                Application.DoEvents();
                if (!System.IO.Directory.Exists(path))
                {
                    System.IO.Directory.CreateDirectory(path);  
                }

                string FilePath = System.IO.Path.Combine(path, "tmp.tif");
                // Output is written beside the source image: C:\scan\doc1.tif gives
                // C:\scan\doc1_R.RTF, the fallback name ExportToBase looks for.
                string NewFileName = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(FileName),System.IO.Path.GetFileNameWithoutExtension(FileName) + "_R" + ".RTF");

                // The OCR servers work on the temp copy, never on the source image.
                FunctionsClass.CopyFile(FileName, FilePath);

                object ocrApplication = null;
                object batchOcrApplication = null;

                if (ImageIniParametrs.RecognizeSystem == 0|ImageIniParametrs.RecognizeSystem == 1)
                {
                    try
                    {
                        if (ImageIniParametrs.RecognizeSystem == 0)
                        {
                            // Late binding through the ProgID avoids a compile-time reference; if
                            // the ProgID is not registered GetTypeFromProgID returns null and
                            // CreateInstance throws, which the catch turns into a false result.
                            ocrApplication = Activator.CreateInstance(Type.GetTypeFromProgID("FineReader6.Application"));
                        }
                        else if (ImageIniParametrs.RecognizeSystem == 1)
                        {
                            ocrApplication = Activator.CreateInstance(Type.GetTypeFromProgID("FineReader7.Application"));
                        }
                    }
                    catch (Exception ex)
                    {
                        log.Error("", ex);
                        errorEx = ex;
                        result = false;
                        return result;
                    }

                    // Начинаем работу
                    try
                    {
                        // All members are reached through InvokeMember. The server is hidden and
                        // its messages and errors turned off so the batch runs without prompts.
                        ocrApplication.GetType().InvokeMember("Visible", System.Reflection.BindingFlags.SetProperty, null, ocrApplication, new object[] { false });
                        ocrApplication.GetType().InvokeMember("ShowMessages", System.Reflection.BindingFlags.SetProperty, null, ocrApplication, new object[] { false });
                        ocrApplication.GetType().InvokeMember("ShowErrors", System.Reflection.BindingFlags.SetProperty, null, ocrApplication, new object[] { false });
                        object BatchDocument = ocrApplication.GetType().InvokeMember("Batch", System.Reflection.BindingFlags.GetProperty, null, ocrApplication, null);
                        // The temp folder becomes a batch: it is created as one when the server
                        // does not recognise it as a batch folder, then opened.
                        object IsBatchFolder = ocrApplication.GetType().InvokeMember("IsBatchFolder", System.Reflection.BindingFlags.InvokeMethod, null, ocrApplication, new object[] { path});
                       
                        if (!Convert.ToBoolean(IsBatchFolder))
                        {
                            BatchDocument.GetType().InvokeMember("Create", System.Reflection.BindingFlags.InvokeMethod, null, BatchDocument, new object[] { path, 0 });
                        }
                        BatchDocument.GetType().InvokeMember("Open", System.Reflection.BindingFlags.InvokeMethod, null, BatchDocument, new object[] { path });
                        object BatchPages = BatchDocument.GetType().InvokeMember("Pages", System.Reflection.BindingFlags.GetProperty, null, BatchDocument, null);
                        object ArecognizedPagesCollection = ocrApplication.GetType().InvokeMember("CreateBatchPagesCollection", System.Reflection.BindingFlags.InvokeMethod, null, ocrApplication, null);

                        object ApageCount = BatchPages.GetType().InvokeMember("Count", System.Reflection.BindingFlags.GetProperty, null, BatchPages, null);
                        for (int i = 0; i <= Convert.ToInt32(ApageCount) - 1; i++)
                        {
                            object AuRecPage = BatchPages.GetType().InvokeMember("Item", System.Reflection.BindingFlags.InvokeMethod, null, BatchPages, new object[] { i });
                            ArecognizedPagesCollection.GetType().InvokeMember("Add", System.Reflection.BindingFlags.InvokeMethod, null, ArecognizedPagesCollection, new object[] { AuRecPage});
                        }
                        object page = BatchPages.GetType().InvokeMember("Count", System.Reflection.BindingFlags.GetProperty, null, BatchPages, null);
                        int pageCount3 = Convert.ToInt32(page);
                        ArecognizedPagesCollection = null;

                        object BatchFilesCollection = ocrApplication.GetType().InvokeMember("CreateStringsCollection", System.Reflection.BindingFlags.InvokeMethod, null, ocrApplication, null);
                        // The temp copy is added as the batch images and every page not yet
                        // recognized is processed.
                        BatchFilesCollection.GetType().InvokeMember("Add", System.Reflection.BindingFlags.InvokeMethod, null, BatchFilesCollection, new object[] { FilePath });
                        BatchDocument.GetType().InvokeMember("AddImages", System.Reflection.BindingFlags.InvokeMethod, null, BatchDocument, new object[] {  BatchFilesCollection });

                        BatchDocument.GetType().InvokeMember("RecognizeAllUnrecognizedPages", System.Reflection.BindingFlags.InvokeMethod, null, BatchDocument, null);

                        // After recognition every page in the batch is collected again and that
                        // collection is exported to NewFileName.
                        ArecognizedPagesCollection = ocrApplication.GetType().InvokeMember("CreateBatchPagesCollection", System.Reflection.BindingFlags.InvokeMethod, null, ocrApplication, null);

                        object ApageCount2 = BatchPages.GetType().InvokeMember("Count", System.Reflection.BindingFlags.GetProperty, null, BatchPages, null);
                        for (int i = 0; i <= Convert.ToInt32(ApageCount2) - 1; i++)
                        {
                            object AuRecPage = BatchPages.GetType().InvokeMember("Item", System.Reflection.BindingFlags.InvokeMethod, null, BatchPages, new object[] { i });
                            ArecognizedPagesCollection.GetType().InvokeMember("Add", System.Reflection.BindingFlags.InvokeMethod, null, ArecognizedPagesCollection, new object[] { AuRecPage });
                        }

                        // An older output file is deleted first so the export writes a fresh file.
                        if (System.IO.File.Exists(NewFileName))
                        {
                            System.IO.File.Delete(NewFileName);
                        }
                        BatchDocument.GetType().InvokeMember("ExportPagesToFile", System.Reflection.BindingFlags.InvokeMethod, null, BatchDocument, new object[] { ArecognizedPagesCollection, errorType, NewFileName });
                    }
                    finally
                    {
                        // Quit runs even when a step throws, so the server process is told to
                        // exit; the exception still reaches the outer catch, which logs it and
                        // returns false.
                        ocrApplication.GetType().InvokeMember("Quit", System.Reflection.BindingFlags.InvokeMethod, null, ocrApplication, null);
                    }
                }
                if (ImageIniParametrs.RecognizeSystem == 9999)
                {
                    try
                    {
                        try
                        {
                            batchOcrApplication = Activator.CreateInstance(Type.GetTypeFromProgID("FineReader.Application.4"));
                        }
                        catch (Exception ex)
                        {
                            log.Error("", ex);
                            errorEx = ex;
                            return result = false;
                        }

                        // The server must be initialized with this string before any other call.
                        batchOcrApplication.GetType().InvokeMember("Initialize", System.Reflection.BindingFlags.InvokeMethod, null, batchOcrApplication, new object[] { "FINEREADER_SERIAL_NUMBER" });
                        Application.DoEvents();

                        object AWinHandle = batchOcrApplication.GetType().InvokeMember("hWnd", System.Reflection.BindingFlags.GetProperty, null, batchOcrApplication, null);
                        int WinHandle1 = Convert.ToInt32(AWinHandle);
                        batchOcrApplication.GetType().InvokeMember("AddHotKey", System.Reflection.BindingFlags.InvokeMethod, null, batchOcrApplication, new object[] { WinHandle1, lw, false, false, false });
                        
                        // Unlike the 0 and 1 branches this server runs visible, interactive and
                        // with messages on, and its caption carries the source file name.
                        batchOcrApplication.GetType().InvokeMember("Visible", System.Reflection.BindingFlags.SetProperty, null, batchOcrApplication, new object[] { AVisible });
                        batchOcrApplication.GetType().InvokeMember("ShowMessages", System.Reflection.BindingFlags.SetProperty, null, batchOcrApplication, new object[] { true });
                        batchOcrApplication.GetType().InvokeMember("Interactive", System.Reflection.BindingFlags.SetProperty, null, batchOcrApplication, new object[] { true });
                        batchOcrApplication.GetType().InvokeMember("Caption", System.Reflection.BindingFlags.SetProperty, null, batchOcrApplication, new object[] { "Batch Recognize" + FileName });

                       
                        object ABatchDocument = batchOcrApplication.GetType().InvokeMember("BatchDocument", System.Reflection.BindingFlags.GetProperty, null, batchOcrApplication, null);
                        object APages = ABatchDocument.GetType().InvokeMember("Pages", System.Reflection.BindingFlags.GetProperty, null, ABatchDocument, null);
                        
                        // Loads the temp copy, reads all pages, builds a selection of every page
                        // number and exports that selection to NewFileName.
                        APages.GetType().InvokeMember("Add", System.Reflection.BindingFlags.InvokeMethod, null, APages, new object[] { FilePath , true });
                        ABatchDocument.GetType().InvokeMember("ReadAll", System.Reflection.BindingFlags.InvokeMethod, null, ABatchDocument, null);
                        object AnewCollection = APages.GetType().InvokeMember("CreateEmptySelection", System.Reflection.BindingFlags.InvokeMethod, null, APages , null);

                        object ApageCount = APages.GetType().InvokeMember("Count", System.Reflection.BindingFlags.GetProperty, null, APages, null);
                        for (int i = 0; i <= Convert.ToInt32(ApageCount) - 1; i++)
                        {
                            object APagenum = APages.GetType().InvokeMember("PageNumber", System.Reflection.BindingFlags.InvokeMethod, null, APages, new object[] { i });
                            AnewCollection.GetType().InvokeMember("Add", System.Reflection.BindingFlags.InvokeMethod, null, AnewCollection, new object[] { APagenum });
                            Application.DoEvents();
                        }

                        object ADocPgNum = batchOcrApplication.GetType().InvokeMember("PageNumber", System.Reflection.BindingFlags.GetProperty, null, batchOcrApplication, null);
                        ADocPgNum.GetType().InvokeMember("SetSelection", System.Reflection.BindingFlags.InvokeMethod, null, ADocPgNum, new object[] { AnewCollection });

                        ABatchDocument.GetType().InvokeMember("ExportToFile", System.Reflection.BindingFlags.InvokeMethod, null, ABatchDocument, new object[] { NewFileName, errorType, errorType1, false, AnewCollection }); 
                    }
                    finally
                    {
                        // The null check is needed because a failed creation returns from inside
                        // this try, and this finally then runs with no server object.
                        if (batchOcrApplication != null)
                        {
                            batchOcrApplication.GetType().InvokeMember("Quit", System.Reflection.BindingFlags.InvokeMethod, null, batchOcrApplication, null);
                        }
                    }
                }
                // The engine folder comes from the DllFolder registry value under HKLM, else from
                // a fixed install folder; without FREngine.dll in either place the method returns
                // false without an exception.
                if (ImageIniParametrs.RecognizeSystem == 2)
                {
                    try
                    {
                        string AFREngFilePath = "";
                        string path9 = @"SOFTWARE\ABBYY\FREngine\9.0\Samples";
                        RegistryKey hive = Registry.LocalMachine.OpenSubKey(path9, false);
                        string DllDir9 = "";
                        if (hive != null)
                        {
                            string RegDir = (string)hive.GetValue("DllFolder");
                            if (RegDir != null)
                            {
                                DllDir9 = RegDir;
                            }
                        }

                        // When the registry value is absent DllDir9 is empty, so Path.Combine
                        // yields just "FREngine.dll" and the check looks in the current directory.
                        if (System.IO.File.Exists(System.IO.Path.Combine(DllDir9, "FREngine.dll")))
                        {
                            AFREngFilePath = DllDir9;
                        }
                        else if (System.IO.File.Exists(System.IO.Path.Combine(@"C:\Program Files\ABBYY FineReader Engine 9.0\Bin", "FREngine.dll")))
                        {
                            AFREngFilePath = @"C:\Program Files\ABBYY FineReader Engine 9.0\Bin";
                        }

                        string APath1 = "";

                        if (AFREngFilePath != "")
                        {
                            // The process current directory is switched to the engine folder while
                            // the engine is loaded and used, and the saved directory is put back
                            // after unloading.
                            APath1 = System.Environment.CurrentDirectory;

                            System.Environment.CurrentDirectory = AFREngFilePath;

                            this.LoadFREngine("XXXX-XXXX-XXXX-XXXX-XXXX");

                            engine.ParentWindow = this.Handle.ToInt32();
                            engine.ApplicationTitle = "TalbeVia: Пакетное сканирование документов";
                            // Unlike the COM branches, the engine reads the original image rather
                            // than the temp copy, and the output format comes from
                            // RecognizedFileFormat.
                            this.ProcessFRImage(FileName, ImageIniParametrs.RecognizedFileFormat);

                            this.UnloadFREngine();
                            System.Environment.CurrentDirectory = APath1;
                        }
                        else
                        {
                            return result = false;
                        }
                    }
                    catch (Exception ex)
                    {
                        log.Error("", ex);
                        // UnloadFREngine is also called when loading itself failed; it only nulls
                        // the field before deinitializing.
                        this.UnloadFREngine();
                        errorEx = ex;
                        return result = false;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception escaping the branches lands here and is logged, then the method
                // continues to clean up the temp folder and returns false.
                log.Error("", ex);
                errorEx = ex;
                result = false;
            }

            // Deletes the temp files and then the TempFR folder itself, so every successful call
            // starts with an empty folder.
            string[] files = Directory.GetFiles(path);
            foreach (string file in files)
            {
                System.IO.File.Delete(file);
            }
            if (System.IO.Directory.Exists(path))
            {
                System.IO.Directory.Delete(path, true);
            }

            return result;
        }
        

        //Функции и процедуры при рабтое с Fine
        private void LoadFREngine(string AbbyDevelopperSN)
        {
            // Dashes are stripped before the call, e.g. "AB12-CD34" becomes "AB12CD34".
            // GetEngineObject fills the engine field through ref and returns an HRESULT;
            // ThrowExceptionForHR throws for a failure code and does nothing for success.
            log.Info("Метод LoadFREngine");
            string SN = AbbyDevelopperSN.Replace("-", "");
            int HR = FRTransmitter.GetEngineObject(SN, null, null,ref engine);
            System.Runtime.InteropServices.Marshal.ThrowExceptionForHR(HR);
        }

        private void UnloadFREngine()
        {
            // The engine reference is dropped and a collection with a finalizer wait runs before
            // DeinitializeEngine, so the dropped reference has already been collected when the
            // engine is shut down.
            log.Info("Метод UnloadFREngine");
            engine = null;
            GC.Collect();
            GC.WaitForPendingFinalizers();
            FRTransmitter.DeinitializeEngine();
        }

        private void ProcessFRImage(string AFileName, int SaveFormat)
        {
            // Loads the image, sets Russian as the recognition language, processes all pages and
            // exports beside the source with the "_R" suffix. SaveFormat 1 gives RTF, 0 DOCX and 2
            // PDF; any other value recognizes without exporting a file.
            log.Info("Метод ProcessFRImage");

            FREngine.FRDocument document = engine.CreateFRDocumentFromImage(AFileName, null);
            FREngine.PageProcessingParams ProcLanParams = engine.CreatePageProcessingParams();
            ProcLanParams.RecognizerParams.SetPredefinedTextLanguage("Russian");

            document.Process(ProcLanParams, null, null);

            if (SaveFormat == 1) //SaveFormat=1 -> RTF
            {
                string exportFilePath = Path.Combine(Path.GetDirectoryName(AFileName), Path.GetFileNameWithoutExtension(AFileName) + "_R" + ".RTF");
                document.Export(exportFilePath, FREngine.FileExportFormatEnum.FEF_RTF, null);
            }
            else if (SaveFormat == 0)      //SaveFormat=0 -> DOCX
            {
                string exportFilePath = Path.Combine(Path.GetDirectoryName(AFileName), Path.GetFileNameWithoutExtension(AFileName) + "_R" + ".DOCX");
                document.Export(exportFilePath, FREngine.FileExportFormatEnum.FEF_DOCX, null);
            }
            else if (SaveFormat == 2)      //SaveFormat=2 -> PDF
            {
                string exportFilePath = Path.Combine(Path.GetDirectoryName(AFileName), Path.GetFileNameWithoutExtension(AFileName) + "_R" + ".PDF");
                document.Export(exportFilePath, FREngine.FileExportFormatEnum.FEF_PDF, null);
            }
        }

        //Удаление всех файлов документов
        private void DeleteBtn_Click(object sender, EventArgs e)
        {
            // Cancel replaces OK while deletion runs so the user can stop it, and the delete
            // button is disabled afterwards, so this path runs at most once per form.
            if (DialogResult.Yes == MessageBox.Show("Удалить все экспортированные файлы?", "Внимание!", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1))
            {
                OkBtn.Visible = false;
                CancelBtn.Visible = true;

                RegimForm = 3;

                DeleteItems();

                CancelBtn.Visible = false;
                OkBtn.Visible = true;
                DeleteBtn.Enabled = false;
            }
        }

        private void DeleteItems()
        {
            // Reloading resets every row to the in-progress marks and picks up the states written
            // by the preceding export.
            RefreshDocumentTreeList();
            RegimForm = 3;
            InfoLbl.Text = "Выполняется удаление документов...";
            Text = "Удаление документов";

            SetLabelFinishedDco(0, DocumentTreeList.Nodes.Count);
            // BreakeFlag is cleared only when the user answers No, so a cancel confirmed during
            // export is still set here and the first document asks again.
            bool IsQuestion = true;

            for (int i = 0; i <= (DocumentTreeList.Nodes.Count - 1); i++)
            {
                DocumentTreeList.Nodes[i].Selected = true;
                SetPropsToGrid(i, 1, 4);

                if (BreakeFlag == true)
                {
                    string str = "Не OperName1 документов: CountDocument. Вы действительно хотите отменить OperName2?";
                    string str1 = str.Replace("CountDocument", (DocumentTreeList.Nodes.Count - i).ToString());
                    string str2 = str1.Replace("OperName1", "Удалено".ToLower());
                    string str3 = str2.Replace("OperName2", "Удаление");

                    if (IsQuestion)
                    {
                        if (DialogResult.Yes == MessageBox.Show(str3, "Подтверждение", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1))
                        {
                            FunctionsClass.SetStateRowNode("3", i, 3, "Операция была отменена", DocumentTreeList, ImageIniParametrs, documentTableAdapter, operationsTableAdapter, ConnectedUserName);
                            SetPropsToGrid(i, 100, 3);

                            IsQuestion = false;
                            continue;
                        }
                        else
                        {
                            BreakeFlag = false;
                        }
                    }
                    else
                    {
                        FunctionsClass.SetStateRowNode("3", i, 3, "Операция была отменена", DocumentTreeList, ImageIniParametrs, documentTableAdapter, operationsTableAdapter, ConnectedUserName);
                        SetPropsToGrid(i, 100, 3);
                        continue;
                    }
                }
                // Only documents in the exported state are deleted; every other row is marked
                // cancelled, so running deletion right after export removes just the successful
                // exports.
                string CheckIfExport = FunctionsClass.GetStateNode(i, DocumentTreeList);

                //Удаляем файл если он был ЭКСПОРТИРОВАН
                if (CheckIfExport == "5")
                {
                    // The second argument true and the parent form are passed straight to
                    // DeleteOneRecordNode, which performs the removal and its recording.
                    FunctionsClass.DeleteOneRecordNode(i, true, DocumentTreeList, ImageIniParametrs, documentTableAdapter, operationsTableAdapter, ConnectedUserName, CurrenFileName, ParentFormLI);
                    SetPropsToGrid(i, 100, 1);
                }
                else
                {
                    FunctionsClass.SetStateRowNode("3", i, 3, "Операция была отменена", DocumentTreeList, ImageIniParametrs, documentTableAdapter, operationsTableAdapter, ConnectedUserName);
                    SetPropsToGrid(i, 100, 3);
                }


            }//End_for
            InfoLbl.Text = "Удаление файлов документов завершено";
        }
        /// <summary>
        /// Очистка используемых ресурсов.
        /// </summary>
        /// <param name="disposing">истина, если управляемый ресурс должен быть удален; иначе ложь.</param>
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger("FenreMexLogRepository", System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Disposes the designer component container only when called from Dispose, not from a
        /// finalizer.
        /// </summary>
        protected override void Dispose (bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Код, автоматически созданный конструктором форм Windows

        /// <summary>
        /// Обязательный метод для поддержки конструктора - не изменяйте
        /// содержимое данного метода при помощи редактора кода.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ProgressOperationsForm));
            this.protocolDataSet = new GarroTor.ProtocolDataSet();
            this.imageCollection1 = new DevExpress.Utils.ImageCollection(this.components);
            this.InfoLbl = new DevExpress.XtraEditors.LabelControl();
            this.operationsBindingSource = new System.Windows.Forms.BindingSource(this.components);
            this.operationsTableAdapter = new GarroTor.ProtocolDataSetTableAdapters.OperationsTableAdapter();
            this.DocumentTreeList = new DevExpress.XtraTreeList.TreeList();
            this.colid = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.colFilePath = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.colFileName = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.colScanExtention = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.colRecognizeExtention = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.colFileSize = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.colPageCount = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.colNote = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.colLDDocumentID = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.colDuplex = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.colLDJournalID = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.colStateID = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.colBarCodeID = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.colCreateDateTime = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.colResolutionFirstPage = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.colLDRID = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.colDate = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.colProgress = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.TextEditRep = new DevExpress.XtraEditors.Repository.RepositoryItemTextEdit();
            this.colOperationState = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.ImageRepCbx = new DevExpress.XtraEditors.Repository.RepositoryItemImageComboBox();
            this.documentBindingSource = new System.Windows.Forms.BindingSource(this.components);
            this.ProgresRep = new DevExpress.XtraEditors.Repository.RepositoryItemProgressBar();
            this.documentTableAdapter = new GarroTor.ProtocolDataSetTableAdapters.DocumentTableAdapter();
            this.CountFinishedDocLbl = new DevExpress.XtraEditors.LabelControl();
            this.AllDocProgressBar = new System.Windows.Forms.ProgressBar();
            this.PrintBtn = new System.Windows.Forms.Button();
            this.CancelBtn = new System.Windows.Forms.Button();
            this.OkBtn = new System.Windows.Forms.Button();
            this.DeleteBtn = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.protocolDataSet)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.imageCollection1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.operationsBindingSource)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.DocumentTreeList)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.TextEditRep)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ImageRepCbx)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.documentBindingSource)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ProgresRep)).BeginInit();
            this.SuspendLayout();
            // 
            // protocolDataSet
            // 
            this.protocolDataSet.DataSetName = "ProtocolDataSet";
            this.protocolDataSet.SchemaSerializationMode = System.Data.SchemaSerializationMode.IncludeSchema;
            // 
            // imageCollection1
            // 
            this.imageCollection1.ImageStream = ((DevExpress.Utils.ImageCollectionStreamer)(resources.GetObject("imageCollection1.ImageStream")));
            this.imageCollection1.Images.SetKeyName(0, "zoom_out.png");
            this.imageCollection1.Images.SetKeyName(1, "copy.png");
            this.imageCollection1.Images.SetKeyName(2, "cut.png");
            this.imageCollection1.Images.SetKeyName(3, "db-first-2.png");
            this.imageCollection1.Images.SetKeyName(4, "db-last-2.png");
            this.imageCollection1.Images.SetKeyName(5, "db-Next-2.png");
            this.imageCollection1.Images.SetKeyName(6, "db-Previous-2.png");
            this.imageCollection1.Images.SetKeyName(7, "Debug-Breakpoint.png");
            this.imageCollection1.Images.SetKeyName(8, "erase.png");
            this.imageCollection1.Images.SetKeyName(9, "zoom_in.png");
            this.imageCollection1.Images.SetKeyName(10, "new.gif");
            this.imageCollection1.Images.SetKeyName(11, "1.gif");
            this.imageCollection1.Images.SetKeyName(12, "3.gif");
            this.imageCollection1.Images.SetKeyName(13, "high.png");
            this.imageCollection1.Images.SetKeyName(14, "colorscm.png");
            this.imageCollection1.Images.SetKeyName(15, "documents.png");
            this.imageCollection1.Images.SetKeyName(16, "save.png");
            this.imageCollection1.Images.SetKeyName(17, "file_cabcel.png");
            this.imageCollection1.Images.SetKeyName(18, "FlipHorizontalHS.png");
            this.imageCollection1.Images.SetKeyName(19, "FlipVerticalHS.png");
            this.imageCollection1.Images.SetKeyName(20, "layer-rotate.png");
            this.imageCollection1.Images.SetKeyName(21, "layer-rotate-left.png");
            this.imageCollection1.Images.SetKeyName(22, "new.png");
            this.imageCollection1.Images.SetKeyName(23, "PasteHS.png");
            this.imageCollection1.Images.SetKeyName(24, "EditBrightContrastHS.bmp");
            this.imageCollection1.Images.SetKeyName(25, "export.png");
            this.imageCollection1.Images.SetKeyName(26, "flipvertical.png");
            this.imageCollection1.Images.SetKeyName(27, "FlipHorizontal.png");
            this.imageCollection1.Images.SetKeyName(28, "layer-rotate180.png");
            this.imageCollection1.Images.SetKeyName(29, "redo.png");
            this.imageCollection1.Images.SetKeyName(30, "email.png");
            this.imageCollection1.Images.SetKeyName(31, "printer.png");
            this.imageCollection1.Images.SetKeyName(32, "folder.png");
            this.imageCollection1.Images.SetKeyName(33, "RepeatHS.png");
            this.imageCollection1.Images.SetKeyName(34, "Debug-Breakpoint.png");
            this.imageCollection1.Images.SetKeyName(35, "Selection.png");
            this.imageCollection1.Images.SetKeyName(36, "1259084057_image_vertical.png");
            this.imageCollection1.Images.SetKeyName(37, "1259084771_disk_multiple.png");
            this.imageCollection1.Images.SetKeyName(38, "save.png");
            this.imageCollection1.Images.SetKeyName(39, "Undo.png");
            this.imageCollection1.Images.SetKeyName(40, "chkdBox.PNG");
            this.imageCollection1.Images.SetKeyName(41, "unChkdBox.PNG");
            this.imageCollection1.Images.SetKeyName(42, "1259080482_page_white_acrobat.png");
            this.imageCollection1.Images.SetKeyName(43, "word.bmp");
            this.imageCollection1.Images.SetKeyName(44, "1259143483_report_word_min.png");
            this.imageCollection1.Images.SetKeyName(45, "1259568731_document.png");
            this.imageCollection1.Images.SetKeyName(46, "1259568523_documents_stack.png");
            this.imageCollection1.Images.SetKeyName(47, "1259580418_package_utilities.png");
            this.imageCollection1.Images.SetKeyName(48, "layer-rotate180.png");
            this.imageCollection1.Images.SetKeyName(49, "1259679571_page_save.png");
            this.imageCollection1.Images.SetKeyName(50, "1259679443_page_white_acrobat.png");
            this.imageCollection1.Images.SetKeyName(51, "1263542666_magnifier-zoom-fit.png");
            this.imageCollection1.Images.SetKeyName(52, "scan correct angle.png");
            this.imageCollection1.Images.SetKeyName(53, "zoom_out.png");
            this.imageCollection1.Images.SetKeyName(54, "copy.png");
            this.imageCollection1.Images.SetKeyName(55, "cut.png");
            this.imageCollection1.Images.SetKeyName(56, "delete2.png");
            this.imageCollection1.Images.SetKeyName(57, "disk_blue.png");
            this.imageCollection1.Images.SetKeyName(58, "document_add.png");
            this.imageCollection1.Images.SetKeyName(59, "document_delete.png");
            this.imageCollection1.Images.SetKeyName(60, "document_plain.png");
            this.imageCollection1.Images.SetKeyName(61, "documents.png");
            this.imageCollection1.Images.SetKeyName(62, "folder.png");
            this.imageCollection1.Images.SetKeyName(63, "navigate_left2.png");
            this.imageCollection1.Images.SetKeyName(64, "navigate_left.png");
            this.imageCollection1.Images.SetKeyName(65, "navigate_right2.png");
            this.imageCollection1.Images.SetKeyName(66, "navigate_right.png");
            this.imageCollection1.Images.SetKeyName(67, "paste.png");
            this.imageCollection1.Images.SetKeyName(68, "printer2.png");
            this.imageCollection1.Images.SetKeyName(69, "printer.png");
            this.imageCollection1.Images.SetKeyName(70, "redo.png");
            this.imageCollection1.Images.SetKeyName(71, "save_as.png");
            this.imageCollection1.Images.SetKeyName(72, "undo.png");
            this.imageCollection1.Images.SetKeyName(73, "view.png");
            this.imageCollection1.Images.SetKeyName(74, "zoom_in.png");
            this.imageCollection1.Images.SetKeyName(75, "bright_16.png");
            this.imageCollection1.Images.SetKeyName(76, "tiff_save_16.png");
            this.imageCollection1.Images.SetKeyName(77, "adobe_save_16.png");
            this.imageCollection1.Images.SetKeyName(78, "mail_16.png");
            this.imageCollection1.Images.SetKeyName(79, "about.png");
            this.imageCollection1.Images.SetKeyName(80, "angle_16.png");
            this.imageCollection1.Images.SetKeyName(81, "arrow_right_green.png");
            this.imageCollection1.Images.SetKeyName(82, "bright_16.png");
            this.imageCollection1.Images.SetKeyName(83, "colorscm.png");
            this.imageCollection1.Images.SetKeyName(84, "copy.png");
            this.imageCollection1.Images.SetKeyName(85, "cut.png");
            this.imageCollection1.Images.SetKeyName(86, "delete_16.png");
            this.imageCollection1.Images.SetKeyName(87, "disk_blue_error.png");
            this.imageCollection1.Images.SetKeyName(88, "disk_blue_ok.png");
            this.imageCollection1.Images.SetKeyName(89, "disk_blue_warning.png");
            this.imageCollection1.Images.SetKeyName(90, "document_new.png");
            this.imageCollection1.Images.SetKeyName(91, "eraser_16.png");
            this.imageCollection1.Images.SetKeyName(92, "find_text_16.png");
            this.imageCollection1.Images.SetKeyName(93, "fit_to_height.png");
            this.imageCollection1.Images.SetKeyName(94, "fit_to_page.png");
            this.imageCollection1.Images.SetKeyName(95, "fit_to_widht.png");
            this.imageCollection1.Images.SetKeyName(96, "folder_document.png");
            this.imageCollection1.Images.SetKeyName(97, "hand_tool.png");
            this.imageCollection1.Images.SetKeyName(98, "help.png");
            this.imageCollection1.Images.SetKeyName(99, "many_16.png");
            this.imageCollection1.Images.SetKeyName(100, "one_16.png");
            this.imageCollection1.Images.SetKeyName(101, "paperclip_16.png");
            this.imageCollection1.Images.SetKeyName(102, "paste_16.png");
            this.imageCollection1.Images.SetKeyName(103, "printer_16.png");
            this.imageCollection1.Images.SetKeyName(104, "redo_16.png");
            this.imageCollection1.Images.SetKeyName(105, "rotate_180_16_v2.png");
            this.imageCollection1.Images.SetKeyName(106, "rotate_left_16.png");
            this.imageCollection1.Images.SetKeyName(107, "rotate_right16_v3.png");
            this.imageCollection1.Images.SetKeyName(108, "save_16.png");
            this.imageCollection1.Images.SetKeyName(109, "save_as_16.png");
            this.imageCollection1.Images.SetKeyName(110, "scanner_16.png");
            this.imageCollection1.Images.SetKeyName(111, "settings_16.png");
            this.imageCollection1.Images.SetKeyName(112, "undo_16.png");
            this.imageCollection1.Images.SetKeyName(113, "view_16.png");
            this.imageCollection1.Images.SetKeyName(114, "zoom_in_16.png");
            this.imageCollection1.Images.SetKeyName(115, "zoom_out_16.png");
            this.imageCollection1.Images.SetKeyName(116, "exit.png");
            this.imageCollection1.Images.SetKeyName(117, "del_many.png");
            this.imageCollection1.Images.SetKeyName(118, "del_one.png");
            this.imageCollection1.Images.SetKeyName(119, "documentcopy.png");
            this.imageCollection1.Images.SetKeyName(120, "one2.png");
            this.imageCollection1.Images.SetKeyName(121, "rotate3.png");
            this.imageCollection1.Images.SetKeyName(122, "gear3.png");
            this.imageCollection1.Images.SetKeyName(123, "edit.png");
            this.imageCollection1.Images.SetKeyName(124, "help.png");
            this.imageCollection1.Images.SetKeyName(125, "info.png");
            this.imageCollection1.Images.SetKeyName(126, "rescan_one.png");
            this.imageCollection1.Images.SetKeyName(127, "scanner_ref.png");
            this.imageCollection1.Images.SetKeyName(128, "scanner_select.png");
            this.imageCollection1.Images.SetKeyName(129, "rescan_many.png");
            this.imageCollection1.Images.SetKeyName(130, "journal.png");
            this.imageCollection1.Images.SetKeyName(131, "export.png");
            this.imageCollection1.Images.SetKeyName(132, "check.png");
            this.imageCollection1.Images.SetKeyName(133, "uncheck.png");
            this.imageCollection1.Images.SetKeyName(134, "del_file.png");
            this.imageCollection1.Images.SetKeyName(135, "state_delete.png");
            this.imageCollection1.Images.SetKeyName(136, "state_export.png");
            this.imageCollection1.Images.SetKeyName(137, "state_recognize.png");
            this.imageCollection1.Images.SetKeyName(138, "state_scanner.png");
            this.imageCollection1.Images.SetKeyName(139, "cancel.png");
            this.imageCollection1.Images.SetKeyName(140, "error2.png");
            this.imageCollection1.Images.SetKeyName(141, "error.png");
            this.imageCollection1.Images.SetKeyName(142, "ок.png");
            this.imageCollection1.Images.SetKeyName(143, "error3.png");
            // 
            // InfoLbl
            // 
            this.InfoLbl.Appearance.Font = new System.Drawing.Font("Tahoma", 9F);
            this.InfoLbl.Appearance.Options.UseFont = true;
            this.InfoLbl.Location = new System.Drawing.Point(21, 10);
            this.InfoLbl.Name = "InfoLbl";
            this.InfoLbl.Size = new System.Drawing.Size(208, 14);
            this.InfoLbl.TabIndex = 18;
            this.InfoLbl.Text = "Выполняется экспорт документов...";
            // 
            // operationsBindingSource
            // 
            this.operationsBindingSource.DataMember = "Operations";
            this.operationsBindingSource.DataSource = this.protocolDataSet;
            // 
            // operationsTableAdapter
            // 
            this.operationsTableAdapter.ClearBeforeFill = true;
            // 
            // DocumentTreeList
            // 
            this.DocumentTreeList.Columns.AddRange(new DevExpress.XtraTreeList.Columns.TreeListColumn[] {
            this.colid,
            this.colFilePath,
            this.colFileName,
            this.colScanExtention,
            this.colRecognizeExtention,
            this.colFileSize,
            this.colPageCount,
            this.colNote,
            this.colLDDocumentID,
            this.colDuplex,
            this.colLDJournalID,
            this.colStateID,
            this.colBarCodeID,
            this.colCreateDateTime,
            this.colResolutionFirstPage,
            this.colLDRID,
            this.colDate,
            this.colProgress,
            this.colOperationState});
            this.DocumentTreeList.Cursor = System.Windows.Forms.Cursors.Arrow;
            this.DocumentTreeList.DataSource = this.documentBindingSource;
            this.DocumentTreeList.Location = new System.Drawing.Point(21, 35);
            this.DocumentTreeList.Name = "DocumentTreeList";
            this.DocumentTreeList.OptionsBehavior.Editable = false;
            this.DocumentTreeList.OptionsMenu.EnableColumnMenu = false;
            this.DocumentTreeList.OptionsMenu.EnableFooterMenu = false;
            this.DocumentTreeList.OptionsSelection.MultiSelect = true;
            this.DocumentTreeList.OptionsView.ShowButtons = false;
            this.DocumentTreeList.OptionsView.ShowIndicator = false;
            this.DocumentTreeList.OptionsView.ShowRoot = false;
            this.DocumentTreeList.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            this.ProgresRep,
            this.ImageRepCbx,
            this.TextEditRep});
            this.DocumentTreeList.ShowButtonMode = DevExpress.XtraTreeList.ShowButtonModeEnum.ShowOnlyInEditor;
            this.DocumentTreeList.Size = new System.Drawing.Size(599, 200);
            this.DocumentTreeList.TabIndex = 20;
            // 
            // colid
            // 
            this.colid.FieldName = "id";
            this.colid.Format.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.colid.Name = "colid";
            this.colid.Width = 23;
            // 
            // colFilePath
            // 
            this.colFilePath.FieldName = "FilePath";
            this.colFilePath.Name = "colFilePath";
            this.colFilePath.Width = 23;
            // 
            // colFileName
            // 
            this.colFileName.Caption = "Документ";
            this.colFileName.FieldName = "FileName";
            this.colFileName.Name = "colFileName";
            this.colFileName.Visible = true;
            this.colFileName.VisibleIndex = 0;
            this.colFileName.Width = 23;
            // 
            // colScanExtention
            // 
            this.colScanExtention.FieldName = "ScanExtention";
            this.colScanExtention.Name = "colScanExtention";
            this.colScanExtention.Width = 23;
            // 
            // colRecognizeExtention
            // 
            this.colRecognizeExtention.FieldName = "RecognizeExtention";
            this.colRecognizeExtention.Name = "colRecognizeExtention";
            this.colRecognizeExtention.Width = 23;
            // 
            // colFileSize
            // 
            this.colFileSize.FieldName = "FileSize";
            this.colFileSize.Format.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.colFileSize.Name = "colFileSize";
            this.colFileSize.Width = 24;
            // 
            // colPageCount
            // 
            this.colPageCount.FieldName = "PageCount";
            this.colPageCount.Format.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.colPageCount.Name = "colPageCount";
            this.colPageCount.Width = 24;
            // 
            // colNote
            // 
            this.colNote.FieldName = "Note";
            this.colNote.Name = "colNote";
            this.colNote.Width = 24;
            // 
            // colLDDocumentID
            // 
            this.colLDDocumentID.FieldName = "LDDocumentID";
            this.colLDDocumentID.Format.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.colLDDocumentID.Name = "colLDDocumentID";
            this.colLDDocumentID.Width = 24;
            // 
            // colDuplex
            // 
            this.colDuplex.FieldName = "Duplex";
            this.colDuplex.Name = "colDuplex";
            this.colDuplex.Width = 24;
            // 
            // colLDJournalID
            // 
            this.colLDJournalID.FieldName = "LDJournalID";
            this.colLDJournalID.Format.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.colLDJournalID.Name = "colLDJournalID";
            this.colLDJournalID.Width = 24;
            // 
            // colStateID
            // 
            this.colStateID.FieldName = "StateID";
            this.colStateID.Format.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.colStateID.Name = "colStateID";
            this.colStateID.Width = 24;
            // 
            // colBarCodeID
            // 
            this.colBarCodeID.FieldName = "BarCodeID";
            this.colBarCodeID.Format.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.colBarCodeID.Name = "colBarCodeID";
            this.colBarCodeID.Width = 24;
            // 
            // colCreateDateTime
            // 
            this.colCreateDateTime.FieldName = "CreateDateTime";
            this.colCreateDateTime.Format.FormatString = "d";
            this.colCreateDateTime.Format.FormatType = DevExpress.Utils.FormatType.DateTime;
            this.colCreateDateTime.Name = "colCreateDateTime";
            this.colCreateDateTime.Width = 24;
            // 
            // colResolutionFirstPage
            // 
            this.colResolutionFirstPage.FieldName = "ResolutionFirstPage";
            this.colResolutionFirstPage.Name = "colResolutionFirstPage";
            this.colResolutionFirstPage.Width = 24;
            // 
            // colLDRID
            // 
            this.colLDRID.FieldName = "LDRID";
            this.colLDRID.Format.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.colLDRID.Name = "colLDRID";
            this.colLDRID.Width = 24;
            // 
            // colDate
            // 
            this.colDate.Caption = "Дата";
            this.colDate.FieldName = "CreateDateTime";
            this.colDate.Format.FormatString = "d";
            this.colDate.Format.FormatType = DevExpress.Utils.FormatType.DateTime;
            this.colDate.Name = "colDate";
            this.colDate.Visible = true;
            this.colDate.VisibleIndex = 1;
            // 
            // colProgress
            // 
            this.colProgress.Caption = "Завершено";
            this.colProgress.ColumnEdit = this.TextEditRep;
            this.colProgress.FieldName = "Note";
            this.colProgress.Name = "colProgress";
            this.colProgress.Visible = true;
            this.colProgress.VisibleIndex = 2;
            // 
            // TextEditRep
            // 
            this.TextEditRep.AutoHeight = false;
            this.TextEditRep.Name = "TextEditRep";
            // 
            // colOperationState
            // 
            this.colOperationState.Caption = "Результат";
            this.colOperationState.ColumnEdit = this.ImageRepCbx;
            this.colOperationState.FieldName = "LDRID";
            this.colOperationState.Format.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.colOperationState.Name = "colOperationState";
            this.colOperationState.Visible = true;
            this.colOperationState.VisibleIndex = 3;
            // 
            // ImageRepCbx
            // 
            this.ImageRepCbx.AutoHeight = false;
            this.ImageRepCbx.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.ImageRepCbx.Items.AddRange(new DevExpress.XtraEditors.Controls.ImageComboBoxItem[] {
            new DevExpress.XtraEditors.Controls.ImageComboBoxItem("Успешно", 1, 142),
            new DevExpress.XtraEditors.Controls.ImageComboBoxItem("Ошибка", 2, 140),
            new DevExpress.XtraEditors.Controls.ImageComboBoxItem("Отменена", 3, 139)});
            this.ImageRepCbx.LargeImages = this.imageCollection1;
            this.ImageRepCbx.Name = "ImageRepCbx";
            // 
            // documentBindingSource
            // 
            this.documentBindingSource.DataMember = "Document";
            this.documentBindingSource.DataSource = this.protocolDataSet;
            // 
            // ProgresRep
            // 
            this.ProgresRep.AllowFocused = false;
            this.ProgresRep.Name = "ProgresRep";
            this.ProgresRep.Step = 1;
            // 
            // documentTableAdapter
            // 
            this.documentTableAdapter.ClearBeforeFill = true;
            // 
            // CountFinishedDocLbl
            // 
            this.CountFinishedDocLbl.Appearance.Font = new System.Drawing.Font("Tahoma", 9F);
            this.CountFinishedDocLbl.Appearance.Options.UseFont = true;
            this.CountFinishedDocLbl.Location = new System.Drawing.Point(21, 241);
            this.CountFinishedDocLbl.Name = "CountFinishedDocLbl";
            this.CountFinishedDocLbl.Size = new System.Drawing.Size(0, 14);
            this.CountFinishedDocLbl.TabIndex = 21;
            // 
            // AllDocProgressBar
            // 
            this.AllDocProgressBar.Location = new System.Drawing.Point(21, 268);
            this.AllDocProgressBar.Name = "AllDocProgressBar";
            this.AllDocProgressBar.Size = new System.Drawing.Size(599, 23);
            this.AllDocProgressBar.Step = 1;
            this.AllDocProgressBar.TabIndex = 22;
            this.AllDocProgressBar.UseWaitCursor = true;
            // 
            // PrintBtn
            // 
            this.PrintBtn.Enabled = false;
            this.PrintBtn.Location = new System.Drawing.Point(410, 300);
            this.PrintBtn.Name = "PrintBtn";
            this.PrintBtn.Size = new System.Drawing.Size(100, 23);
            this.PrintBtn.TabIndex = 23;
            this.PrintBtn.Text = "Печать";
            this.PrintBtn.UseVisualStyleBackColor = true;
            this.PrintBtn.Click += new System.EventHandler(this.PrintBtn_Click);
            // 
            // CancelBtn
            // 
            this.CancelBtn.Location = new System.Drawing.Point(520, 300);
            this.CancelBtn.Name = "CancelBtn";
            this.CancelBtn.Size = new System.Drawing.Size(100, 23);
            this.CancelBtn.TabIndex = 24;
            this.CancelBtn.Text = "Отмена";
            this.CancelBtn.UseVisualStyleBackColor = true;
            this.CancelBtn.Click += new System.EventHandler(this.CancelBtn_Click);
            // 
            // OkBtn
            // 
            this.OkBtn.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.OkBtn.Location = new System.Drawing.Point(520, 300);
            this.OkBtn.Name = "OkBtn";
            this.OkBtn.Size = new System.Drawing.Size(100, 23);
            this.OkBtn.TabIndex = 25;
            this.OkBtn.Text = "ОК";
            this.OkBtn.UseVisualStyleBackColor = true;
            this.OkBtn.Visible = false;
            // 
            // DeleteBtn
            // 
            this.DeleteBtn.Location = new System.Drawing.Point(300, 300);
            this.DeleteBtn.Name = "DeleteBtn";
            this.DeleteBtn.Size = new System.Drawing.Size(100, 23);
            this.DeleteBtn.TabIndex = 26;
            this.DeleteBtn.Text = "Удалить файлы";
            this.DeleteBtn.UseVisualStyleBackColor = true;
            this.DeleteBtn.Visible = false;
            this.DeleteBtn.Click += new System.EventHandler(this.DeleteBtn_Click);
            // 
            // ProgressOperationsForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(642, 333);
            this.Controls.Add(this.DeleteBtn);
            this.Controls.Add(this.OkBtn);
            this.Controls.Add(this.CancelBtn);
            this.Controls.Add(this.PrintBtn);
            this.Controls.Add(this.AllDocProgressBar);
            this.Controls.Add(this.CountFinishedDocLbl);
            this.Controls.Add(this.DocumentTreeList);
            this.Controls.Add(this.InfoLbl);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximumSize = new System.Drawing.Size(650, 365);
            this.MinimumSize = new System.Drawing.Size(650, 358);
            this.Name = "ProgressOperationsForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Экспорт документов в систему TalbeVia";
            this.Load += new System.EventHandler(this.ProgressOperationsForm_Load);
            this.Shown += new System.EventHandler(this.ProgressOperationsForm_Shown);
            ((System.ComponentModel.ISupportInitialize)(this.protocolDataSet)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.imageCollection1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.operationsBindingSource)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.DocumentTreeList)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.TextEditRep)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ImageRepCbx)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.documentBindingSource)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ProgresRep)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        /// <summary>
        /// Container that owns the designer components created with it, such as the image
        /// collection and binding sources, and is disposed in Dispose.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private ProtocolDataSet protocolDataSet;
        private DevExpress.XtraEditors.LabelControl InfoLbl;
        private DevExpress.Utils.ImageCollection imageCollection1;
        private System.Windows.Forms.BindingSource operationsBindingSource;
        private GarroTor.ProtocolDataSetTableAdapters.OperationsTableAdapter operationsTableAdapter;
        /// <summary>
        /// Bound through documentBindingSource to the Document table; the operation loops address
        /// its nodes by zero-based index, in display order.
        /// </summary>
        private DevExpress.XtraTreeList.TreeList DocumentTreeList;
        private System.Windows.Forms.BindingSource documentBindingSource;
        /// <summary>
        /// Its select command is replaced in Load with the id filter, and every later Fill reuses
        /// that filtered command.
        /// </summary>
        private GarroTor.ProtocolDataSetTableAdapters.DocumentTableAdapter documentTableAdapter;
        private DevExpress.XtraTreeList.Columns.TreeListColumn colid;
        private DevExpress.XtraTreeList.Columns.TreeListColumn colFilePath;
        private DevExpress.XtraTreeList.Columns.TreeListColumn colFileName;
        private DevExpress.XtraTreeList.Columns.TreeListColumn colScanExtention;
        private DevExpress.XtraTreeList.Columns.TreeListColumn colRecognizeExtention;
        private DevExpress.XtraTreeList.Columns.TreeListColumn colFileSize;
        private DevExpress.XtraTreeList.Columns.TreeListColumn colPageCount;
        private DevExpress.XtraTreeList.Columns.TreeListColumn colNote;
        private DevExpress.XtraTreeList.Columns.TreeListColumn colLDDocumentID;
        private DevExpress.XtraTreeList.Columns.TreeListColumn colDuplex;
        private DevExpress.XtraTreeList.Columns.TreeListColumn colLDJournalID;
        private DevExpress.XtraTreeList.Columns.TreeListColumn colStateID;
        private DevExpress.XtraTreeList.Columns.TreeListColumn colBarCodeID;
        private DevExpress.XtraTreeList.Columns.TreeListColumn colCreateDateTime;
        private DevExpress.XtraTreeList.Columns.TreeListColumn colResolutionFirstPage;
        private DevExpress.XtraTreeList.Columns.TreeListColumn colLDRID;
        /// <summary>
        /// Bound to the CreateDateTime field, so the time written by SetPropsToGrid goes into that
        /// field of the row.
        /// </summary>
        private DevExpress.XtraTreeList.Columns.TreeListColumn colDate;
        /// <summary>
        /// Bound to the Note field and shown through a plain text editor, which is why progress is
        /// written as text such as "1%".
        /// </summary>
        private DevExpress.XtraTreeList.Columns.TreeListColumn colProgress;
        /// <summary>
        /// Bound to the LDRID field and displayed through ImageRepCbx, which turns the codes into
        /// icons.
        /// </summary>
        private DevExpress.XtraTreeList.Columns.TreeListColumn colOperationState;
        /// <summary>
        /// Maps result codes to captions and icons: 1 success, 2 error, 3 cancelled, using images
        /// 142, 140 and 139 of imageCollection1.
        /// </summary>
        private DevExpress.XtraEditors.Repository.RepositoryItemImageComboBox ImageRepCbx;
        private DevExpress.XtraEditors.LabelControl CountFinishedDocLbl;
        /// <summary>
        /// No range is set in the designer, so it keeps the default 0 to 100 that matches the
        /// percentage written by SetLabelFinishedDco.
        /// </summary>
        private System.Windows.Forms.ProgressBar AllDocProgressBar;
        private System.Windows.Forms.Button PrintBtn;
        private System.Windows.Forms.Button CancelBtn;
        private System.Windows.Forms.Button OkBtn;
        /// <summary>
        /// Hidden until an export finishes; it then starts a deletion of the exported files.
        /// </summary>
        private System.Windows.Forms.Button DeleteBtn;
        public DevExpress.XtraEditors.Repository.RepositoryItemProgressBar ProgresRep;
        private DevExpress.XtraEditors.Repository.RepositoryItemTextEdit TextEditRep;
    }
}
