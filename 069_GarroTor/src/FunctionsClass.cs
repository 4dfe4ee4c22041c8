/*
 * Static helpers for the document tree list. They read a row's file path, state, id and
 * recognized-text extension from its columns, update the DOCUMENT table and add records to
 * Operations over OleDb, convert scans to PDF, and delete a document's files. Most lookups come in
 * pairs: the plain variant indexes DocumentTreeList.Selection and the Node variant indexes
 * DocumentTreeList.Nodes, so the same row number can point at different rows depending on which
 * one is called. Deletion builds the scan path, checks the state, removes the scan and its sibling
 * files, then calls the matching SetStateRow variant to store state 3 and add an Operations
 * record. Each database helper opens its adapter's connection when it is Closed or Broken, and
 * closes it after its commands, so callers never manage connections.
 */
using System;
using System.Windows.Forms;
using System.Drawing.Design;
using System.IO;
using DevExpress.XtraBars;
using GdPicture10;
using System.Net.Mail;
using FenreMex.Photo;
using DevExpress.XtraEditors;
using System.Net.Mime;
using DevExpress.XtraTreeList.Nodes;
using FenreMex.Connect;
using GarroTor;
using GarroTor.ProtocolDataSetTableAdapters;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using log4net;
using log4net.Appender;
using log4net.Core;
using log4net.Repository;
using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraTreeList;
using DevExpress.XtraEditors.Mask;
using System.Data.OleDb;
using System.ComponentModel.Design;
using DevExpress.XtraBars.Docking;
using GarroTor.Logic;

namespace GarroTor
{
    public static class FunctionsClass
    {
        /// <summary>
        /// Logger from the named log4net repository, keyed by this class's type; every helper's
        /// Info call at entry traces which one ran.
        /// </summary>
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger("FenreMexLogRepository", System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Returns true when an existing file cannot be opened for appending, for example because
        /// another process holds it. A missing file returns false, since nothing is opened. Opening
        /// with append: true and disposing at once writes no bytes, so the file's contents stay as
        /// they were.
        /// </summary>
        public static bool CheckFileOccup(string AFileName)
        {
            bool result = false;
            try
            {
                // The existence check keeps StreamWriter from creating an empty file under a name
                // that was not there.
                if (File.Exists(AFileName))
                    using (StreamWriter w = new StreamWriter(AFileName, append: true)) { }
            }
            catch (IOException ioex)
            {
                log.Error("",ioex);
                // Any failure, IO or otherwise, is logged and reported as occupied.
                result = true;
            }
            catch (Exception ex)
            {
                log.Error("", ex);
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Метод получения имени файла документа
        /// </summary>
        /// <param name="Arow">Индекс строки документа</param>
        /// <param name="DocumentTreeList">Список документов</param>
        public static string GetCurrentFileNameNode(int Arow, TreeList DocumentTreeList)
        {
            // Builds FilePath + FileName + ScanExtention from the node at position Arow in
            // DocumentTreeList.Nodes. For example, FilePath C:\Scans, FileName doc1 and
            // ScanExtention .TIF give C:\Scans\doc1.TIF. The extension is appended with no
            // separator, so the column must hold its leading dot.
            log.Info("Метод GetCurrentFileNameNode");

            TreeListColumn LColumn;
            TreeListColumn PathColumn;
            TreeListColumn ScanExtColumn;

            LColumn = DocumentTreeList.Columns.ColumnByFieldName("FileName");

            PathColumn = DocumentTreeList.Columns.ColumnByFieldName("FilePath");
            // ColumnByFieldName finds columns by their bound field names, so these strings must
            // match the tree list's data fields exactly.
            ScanExtColumn = DocumentTreeList.Columns.ColumnByFieldName("ScanExtention");

            // A DBNull cell turns into an empty string through ToString, but a null cell throws a
            // NullReferenceException.
            object ColumnValue = DocumentTreeList.Nodes[Arow].GetValue(LColumn);
            string Value = ColumnValue.ToString();

            object PathColumnValue = DocumentTreeList.Nodes[Arow].GetValue(PathColumn);
            string PathValue = PathColumnValue.ToString();

            object ExtColumnValue = DocumentTreeList.Nodes[Arow].GetValue(ScanExtColumn);
            string ExtValue = ExtColumnValue.ToString();

            return Path.Combine(PathValue, Value + ExtValue);
        }

        /// <summary>
        /// Метод установки состояния документа
        /// </summary>
        /// <param name="Row">Индекс строки документа</param>
        /// <param name="DocumentTreeList">Список документов</param>
        public static void SetStateRow(string StateId, int Row, int StateOp, string Comments,
            TreeList DocumentTreeList, IniParametrs ImageIniParametrs,
            DocumentTableAdapter documentTableAdapter,
            OperationsTableAdapter operationsTableAdapter, string ConnectUserName)
        {
            // Writes a state for the Row-th selected row into DOCUMENT, then adds a matching
            // Operations record. DeleteOneRecord passes StateOp 1 after the files were removed,
            // and 2 with the exception message when removal failed. Exceptions are not caught here
            // and go to the caller.
            log.Info("Метод SetStateRow");

            TreeListColumn IdColumn;
            object ColumnValue;
            string Id;
            IdColumn = DocumentTreeList.Columns.ColumnByFieldName("id");
            // The id comes from Selection, not Nodes, so Row counts among the selected rows.
            ColumnValue = DocumentTreeList.Selection[Row].GetValue(IdColumn);
            Id = ColumnValue.ToString();

            string OldState = GetState(Row, DocumentTreeList);
            string NewStateSql = "";
            // Only StateOp 1 changes the stored state. For example, StateId "3", StateOp 2 and
            // current state "1" write 1 back to DOCUMENT, while Operations still gets OperTypeID 3
            // and StateID 2.
            if (StateOp == 1)
                NewStateSql = StateId;
            else
                NewStateSql = OldState;
            // An empty id, such as one from a DBNull cell, skips both the update and the insert.
            if (Id != "")
            {
                string RecExtion = "";
                // For state "4" or StateOp 1, the extension comes from RecognizedFileFormat (0
                // gives .DOCX, 1 gives .RTF, 2 gives .PDF, any other value an empty string).
                // Otherwise the row's current RecognizeExtention is written back.
                if ((StateId == "4")|(StateOp==1))
                {
                    if (ImageIniParametrs.RecognizedFileFormat == 1)
                        RecExtion = ".RTF";
                    if (ImageIniParametrs.RecognizedFileFormat == 0)
                        RecExtion = ".DOCX";
                    if (ImageIniParametrs.RecognizedFileFormat == 2)
                        RecExtion = ".PDF";
                }
                else
                {
                    TreeListColumn RecExtColumn;
                    RecExtColumn = DocumentTreeList.Columns.ColumnByFieldName("RecognizeExtention");
                    ColumnValue = DocumentTreeList.Selection[Row].GetValue(RecExtColumn);
                    RecExtion = ColumnValue.ToString();
                }
                //обнавляем запись

                if (documentTableAdapter.Connection.State == System.Data.ConnectionState.Closed
                    | documentTableAdapter.Connection.State == System.Data.ConnectionState.Broken)
                    documentTableAdapter.Connection.Open();

                // OleDb binds parameters by position, not by name, so the Add calls must follow
                // the order of the placeholders in the SQL text.
                string strSql = "UPDATE DOCUMENT SET StateID = @SID,RecognizeExtention = @RE WHERE id=@ID";
                OleDbCommand CommandDoc = new OleDbCommand(strSql, documentTableAdapter.Connection);
                // Convert.ToInt32 throws FormatException for a non-numeric state, such as the
                // empty string from a DBNull StateID cell.
                CommandDoc.Parameters.Add("@SID", System.Data.OleDb.OleDbType.Integer).Value = Convert.ToInt32(NewStateSql);
                CommandDoc.Parameters.Add("@RE", System.Data.OleDb.OleDbType.WChar).Value = RecExtion;
                CommandDoc.Parameters.Add("@ID", System.Data.OleDb.OleDbType.Integer).Value = Convert.ToInt32(Id);
                CommandDoc.ExecuteScalar();

                // Each adapter's connection is open only around its own command; the DOCUMENT and
                // Operations connections are opened and closed separately.
                if (documentTableAdapter.Connection.State == System.Data.ConnectionState.Open)
                documentTableAdapter.Connection.Close();

                ////добавляем операцию
                if (operationsTableAdapter.Connection.State == System.Data.ConnectionState.Closed
                    | operationsTableAdapter.Connection.State == System.Data.ConnectionState.Broken)
                    operationsTableAdapter.Connection.Open();
             
                string strSqlOper = "";
                // OperTypeID gets the requested StateId and StateID gets the StateOp code. This
                // way the record keeps the attempted state and its outcome even when DOCUMENT kept
                // its old state.
                strSqlOper = "INSERT INTO Operations (DocumentID, OperTypeID,StateID,Comments,ExecutorName) values (@DID, @OT, @SID, @C, @EN)";
                OleDbCommand Command2 = new OleDbCommand(strSqlOper, operationsTableAdapter.Connection);
                Command2.Parameters.Add("@DID", System.Data.OleDb.OleDbType.Integer).Value = Convert.ToInt32(Id);
                Command2.Parameters.Add("@OT", System.Data.OleDb.OleDbType.Integer).Value =Convert.ToInt32(StateId);
                Command2.Parameters.Add("@SID", System.Data.OleDb.OleDbType.Integer).Value = StateOp;
                Command2.Parameters.Add("@C", System.Data.OleDb.OleDbType.WChar).Value = Comments;
                // ConnectUserName is stored as ExecutorName.
                Command2.Parameters.Add("@EN", System.Data.OleDb.OleDbType.WChar).Value = ConnectUserName;
                Command2.ExecuteScalar();

                if (operationsTableAdapter.Connection.State == System.Data.ConnectionState.Open)
                operationsTableAdapter.Connection.Close();
            }
        }


        /// <summary>
        /// Метод получения состояния документа
        /// </summary>
        /// <param name="Arow">Индекс строки документа</param>
        /// <param name="DocumentTreeList">Список документов</param>
        public static string GetState(int Arow, TreeList DocumentTreeList)
        {
            // Returns the StateID of the Arow-th selected row as text. The delete helpers compare
            // it to "3", and SetStateRow checks its StateId argument against "4".
            log.Info("Метод GetState");

            TreeListColumn StateIDColumn;
            object ColumnValue;
            string StateValue;

            StateIDColumn = DocumentTreeList.Columns.ColumnByFieldName("StateID");
            // A DBNull StateID becomes an empty string here.
            ColumnValue = DocumentTreeList.Selection[Arow].GetValue(StateIDColumn);
            StateValue = ColumnValue.ToString();

            return StateValue;
        }


        /// <summary>
        /// Метод преобразования файла в pdf
        /// </summary>
        /// <param name="AFileName">Имя файла</param>
        /// <returns> Результат преобразования</returns>
        public static bool ConvertToPdf(ref string AFileName)
        {
            // Turns a non-PDF scan into a PDF beside it with the same base name, for example
            // C:\Scans\doc1.tif into C:\Scans\doc1.PDF. It loads the scan as a multipage TIFF and
            // writes a PDF from it. On success AFileName is replaced with the PDF path and true is
            // returned. A false result leaves AFileName unchanged.
            bool result = true;
            string NewFileName = "";
            int GdId = 0;
            string Extension = Path.GetExtension(AFileName);

            GdPictureImaging GdObject = new GdPictureImaging();
            GdObject.SetLicenseNumber("YOUR-GDPICTURE-LICENSE-KEY");


            // The compare ignores case, so .pdf and .Pdf files skip conversion and count as
            // success if they exist.
            if (String.Compare(Extension, ".PDF", true) != 0)
            {
                NewFileName = Path.Combine(Path.GetDirectoryName(AFileName), Path.GetFileNameWithoutExtension(AFileName) + ".PDF");
                GdObject.TiffOpenMultiPageForWrite(false);
                if (File.Exists(AFileName))
                {
                    GdId = GdObject.TiffCreateMultiPageFromFile(AFileName);
                    // A zero image id skips PDF creation. The result then depends only on whether
                    // a PDF already exists at the target path, so an older PDF there still counts
                    // as success.
                    if (GdId != 0)
                    {
                        GdObject.PdfCreateFromMultipageTIFF(GdId, NewFileName, false, "", "", "", "", "");
                        // The loaded image is released once the PDF has been written.
                        GdObject.ReleaseGdPictureImage(GdId);
                    }
                }
            }
            else
                NewFileName = AFileName;

            // The final check on the target file alone decides the result, whether or not a
            // conversion ran.
            if (!File.Exists(NewFileName))
                result = false;
            else
                AFileName = NewFileName;

            return result;
        }


        /// <summary>
        /// Метод получения расширения распознанного файла
        /// </summary>
        /// <param name="Arow">Индекс строки документа</param>
        /// <param name="DocumentTreeList">Список документов</param>
        public static string GetRecognitionExt(int Arow, TreeList DocumentTreeList)
        {
            // Reads RecognizeExtention of the Arow-th selected row. DeleteOneRecord appends it
            // straight to a base name, so the value is expected to include the dot, such as .DOCX.
            log.Info("Метод GetRecognitionExt");

            TreeListColumn StateIDColumn;
            object ColumnValue;
            string RecognizeValue;

            StateIDColumn = DocumentTreeList.Columns.ColumnByFieldName("RecognizeExtention");
            ColumnValue = DocumentTreeList.Selection[Arow].GetValue(StateIDColumn);
            RecognizeValue = ColumnValue.ToString();

            return RecognizeValue;
        }


        /// <summary>
        /// Метод получения расширения распознанного файла для узла
        /// </summary>
        /// <param name="Arow">Индекс строки документа</param>
        /// <param name="DocumentTreeList">Список документов</param>
        public static string GetRecognitionExtNode(int Arow, TreeList DocumentTreeList)
        {
            // Nodes counterpart of GetRecognitionExt, used by DeleteOneRecordNode to build sibling
            // file names.
            log.Info("Метод GetRecognitionExtNode");

            TreeListColumn StateIDColumn;
            object ColumnValue;
            string RecognizeValue;

            StateIDColumn = DocumentTreeList.Columns.ColumnByFieldName("RecognizeExtention");
            ColumnValue = DocumentTreeList.Nodes[Arow].GetValue(StateIDColumn);
            RecognizeValue = ColumnValue.ToString();

            return RecognizeValue;
        }


        /// <summary>
        /// Метод получения сообщения при экспорте
        /// </summary>
        /// <param name="StateID">Состояние документа</param>
        /// <param name="ScanFileName">Имя скана документа</param>
        /// <param name="RecognizeFileName">Имя файла документа</param>
        public static string GetExportMess(string StateID, string ScanFileName, string RecognizeFileName)
        {
            // Returns an error text only for state "4"; any other state gives an empty string. If
            // both files exist the result is empty. If the recognized file is missing, its message
            // is returned even when the scan is missing too. Only when the recognized file exists
            // and the scan does not is the scan message returned.
            string result = "";
            if (StateID == "4")
            {
                // Non-short-circuit & checks both files every time.
                if (File.Exists(RecognizeFileName) & File.Exists(ScanFileName))
                    result = "";
                else if (!File.Exists(RecognizeFileName))
                     result ="Ошибка экспорта. Файл распознанного текста не найден, экспортирован только файл отсканированного образа документа.";
                else if (!File.Exists(ScanFileName))
                     result = "Ошибка экспорта. Файл графического образа не найден, экспортирован только файл распознанного текста.";
                
            }
            return result;
        }


        /// <summary>
        /// Метод обновления после экспорта
        /// </summary>
        /// <param name="DocumentID">DocD документа</param>
        /// <param name="INTLDRID">IDLDR документа</param>
        /// <param name="JournalID">JournalID документа</param>
        public static void UpdateRowAfterExport(long DocumentID, long INTLDRID, long JournalID, int Row,
            TreeList DocumentTreeList, DocumentTableAdapter documentTableAdapter)
        {
            // Stores three identifiers from an export (LDDocumentID, LDRID, LDJournalID) in the
            // row's DOCUMENT record, using three separate UPDATEs over one open connection. Any
            // exception, including a failed open or an id conversion error, is logged and not
            // passed on to the caller.
            try
            {
            log.Info("Метод UpdateRowAfterExport");
            
            TreeListColumn IdColumn;
            object ColumnValue;
            string Id;
            IdColumn = DocumentTreeList.Columns.ColumnByFieldName("id");
            // Row indexes Nodes here, like the Node helpers, not Selection.
            ColumnValue = DocumentTreeList.Nodes[Row].GetValue(IdColumn);
            Id = ColumnValue.ToString();
            if (Id != "")
            {
                if (documentTableAdapter.Connection.State == System.Data.ConnectionState.Closed
                    | documentTableAdapter.Connection.State == System.Data.ConnectionState.Broken)
                    documentTableAdapter.Connection.Open();
                    
                    if (documentTableAdapter.Connection.State == System.Data.ConnectionState.Closed
                    | documentTableAdapter.Connection.State == System.Data.ConnectionState.Broken)
                    documentTableAdapter.Connection.Open();

                // The long value is written into the SQL text as a number, while the row id stays
                // a positional parameter. For example, DocumentID 125 gives UPDATE DOCUMENT SET
                // LDDocumentID = 125 WHERE id=@ID.
                string strSql2 = "UPDATE DOCUMENT SET LDDocumentID = " + DocumentID
                    + " WHERE id=@ID";
                OleDbCommand CommandDoc2 = new OleDbCommand(strSql2, documentTableAdapter.Connection);
                CommandDoc2.Parameters.Add("@ID", System.Data.OleDb.OleDbType.Integer).Value = Convert.ToInt32(Id);
                CommandDoc2.ExecuteScalar();

                string strSql3 = "UPDATE DOCUMENT SET LDRID = " + INTLDRID
                  + " WHERE id=@ID";
                OleDbCommand CommandDoc3 = new OleDbCommand(strSql3, documentTableAdapter.Connection);
                CommandDoc3.Parameters.Add("@ID", System.Data.OleDb.OleDbType.Integer).Value = Convert.ToInt32(Id);
                CommandDoc3.ExecuteScalar();

                string strSql4 = "UPDATE DOCUMENT SET LDJournalID = " + JournalID
                + " WHERE id=@ID";
                OleDbCommand CommandDoc4 = new OleDbCommand(strSql4, documentTableAdapter.Connection);
                CommandDoc4.Parameters.Add("@ID", System.Data.OleDb.OleDbType.Integer).Value = Convert.ToInt32(Id);
                CommandDoc4.ExecuteScalar();

                        
                // The connection is closed only if it actually opened, so a state other than Open
                // is left alone.
                if (documentTableAdapter.Connection.State == System.Data.ConnectionState.Open)
                    documentTableAdapter.Connection.Close();
                

            }
            }
            catch (Exception ex)
            {
                log.Error("", ex);
            }
        }


        /// <summary>
        /// Метод удаления записи
        /// </summary>
        public static int DeleteOneRecord(int ARecord, bool IgnorMess,
            TreeList DocumentTreeList, IniParametrs ImageIniParametrs,
    
            DocumentTableAdapter documentTableAdapter,
            OperationsTableAdapter operationsTableAdapter,
            string ConnectUserName, string CurrentFileName, IMainForm form)
        {
            // Deletes the scan of the ARecord-th selected row and its derived files, then marks
            // the row as state 3. Returns 0 when the row was already in state 3 or deletion went
            // through. Returns 1 when an exception escapes the inner block, and 3 when file
            // deletion failed with IgnorMess set. Otherwise the result is
            // ConfirmDeletingFile.ResultDialog after the user answers.
            int result = 0;
            try
            {
            // The path is built before the state check. A null path cell therefore throws and
            // returns 1 even for a row already in state 3.
            string FileName = GetCurrentFileName(ARecord, DocumentTreeList);


            log.Info("Метод DeleteOneRecord");

            //  Если документ  уже удалён, то выходим
            if (GetState(ARecord, DocumentTreeList) == "3")
            {
                // State 3 marks an already deleted row, so nothing is touched and 0 is returned.
                return result = 0;
            }

            if (File.Exists(FileName))
            {
                // Siblings share the scan's folder and base name. For C:\Scans\doc1.TIF with
                // RecognizeExtention .DOCX they are doc1.DOCX, doc1_R.DOCX and doc1.PDF.
                string InputRecogFileName = Path.Combine(Path.GetDirectoryName(FileName), Path.GetFileNameWithoutExtension(FileName) + GetRecognitionExt(ARecord, DocumentTreeList));
                string OutputRecogFileName = Path.Combine(Path.GetDirectoryName(FileName), Path.GetFileNameWithoutExtension(FileName) + "_R" + GetRecognitionExt(ARecord, DocumentTreeList));
                string InputRecogFileNameFroPdf = Path.Combine(Path.GetDirectoryName(FileName), Path.GetFileNameWithoutExtension(FileName) + ".PDF");

                try
                {
                    // Siblings are removed only if present. The scan is deleted last and without a
                    // check, since the enclosing branch already saw it exist.
                    if (File.Exists(InputRecogFileName))
                        File.Delete(InputRecogFileName);

                    if (File.Exists(OutputRecogFileName))
                        File.Delete(OutputRecogFileName);

                    if (File.Exists(InputRecogFileNameFroPdf))
                        File.Delete(InputRecogFileNameFroPdf);

                    File.Delete(FileName);

                    // If the deleted scan is the document open in the main form, the form closes
                    // it before the state is written.
                    if (FileName == CurrentFileName)
                    {
                        form.CloseDocument();
                    }
                    // StateOp 1 writes state 3 to DOCUMENT. An exception from SetStateRow also
                    // lands in the catch below and is handled like a file error.
                    SetStateRow("3", ARecord, 1, "",
            DocumentTreeList, ImageIniParametrs,
            documentTableAdapter,
                    operationsTableAdapter, ConnectUserName);
                }
                catch (Exception ex)
                {
                    // With IgnorMess false the user answers ConfirmDeletingFile. It runs in single
                    // mode when exactly one row is selected and in multiple mode otherwise. With
                    // IgnorMess true no dialog appears and 3 is returned.
                    if (!IgnorMess)
                    {
                        ConfirmDeletingFile Frm = new ConfirmDeletingFile();
                        if (DocumentTreeList.Selection.Count == 1)
                        {
                            Frm.IsMany = false;
                            Frm.IsFullRegim = false;
                        }
                        else
                        {
                            Frm.IsMany = true;
                            Frm.IsFullRegim = true;
                        }
                        Frm.FileName = Path.GetFileName(FileName);
                        Frm.ShowDialog();
                        result = Frm.ResultDialog;
                    }
                    else
                        result = 3;

                    // StateOp 2 leaves DOCUMENT's StateID as it was and records the attempt with
                    // the exception message as its comment. If this call throws too, the outer
                    // catch returns 1.
                    SetStateRow("3", ARecord, 2, ex.Message, DocumentTreeList, ImageIniParametrs,
                        documentTableAdapter,
                    operationsTableAdapter, ConnectUserName);
                    log.Error("", ex);
                    return result;
                }

            }

            else
            {
                // A missing scan is not an error: the row is still marked state 3, and the current
                // document is closed if it matches.
                if (FileName == CurrentFileName)
                {
                    form.CloseDocument();
                }
                SetStateRow("3", ARecord, 1, "", DocumentTreeList, ImageIniParametrs,
                    documentTableAdapter,
                    operationsTableAdapter, ConnectUserName);

            }
            }
            catch (Exception ex)
            {
                log.Error("", ex);
                // Exceptions from reading the row, or from SetStateRow in the missing-file branch,
                // end here with result 1.
                return result = 1;
            }
            return result;
        }


        /// <summary>
        /// Метод удаления записи для узла
        /// </summary>
        public static int DeleteOneRecordNode(int ARecord, bool IgnorMess,
            TreeList DocumentTreeList, IniParametrs ImageIniParametrs,
            DocumentTableAdapter documentTableAdapter,
            OperationsTableAdapter operationsTableAdapter,
            string ConnectUserName, string CurrentFileName, IMainForm form)
        {
            // Same flow as DeleteOneRecord, except that the row is read from
            // DocumentTreeList.Nodes and state is written through SetStateRowNode.
            int result = 0;
            try
            {
            string FileName = GetCurrentFileNameNode(ARecord, DocumentTreeList);


            log.Info("Метод DeleteOneRecordNode");

            //  Если документ  уже удалён, то выходим
            if (GetStateNode(ARecord, DocumentTreeList) == "3")
            {
                return result = 0;
            }

            if (File.Exists(FileName))
            {
                string InputRecogFileName = Path.Combine(Path.GetDirectoryName(FileName), Path.GetFileNameWithoutExtension(FileName) + GetRecognitionExtNode(ARecord, DocumentTreeList));
                string OutputRecogFileName = Path.Combine(Path.GetDirectoryName(FileName), Path.GetFileNameWithoutExtension(FileName) + "_R" + GetRecognitionExtNode(ARecord, DocumentTreeList));
                string InputRecogFileNameFroPdf = Path.Combine(Path.GetDirectoryName(FileName), Path.GetFileNameWithoutExtension(FileName) + ".PDF");

                try
                {
                    if (File.Exists(InputRecogFileName))
                        File.Delete(InputRecogFileName);

                    if (File.Exists(OutputRecogFileName))
                        File.Delete(OutputRecogFileName);

                    if (File.Exists(InputRecogFileNameFroPdf))
                        File.Delete(InputRecogFileNameFroPdf);

                    File.Delete(FileName);

                    if (FileName == CurrentFileName)
                    {
                        form.CloseDocument();
                    }
                    // SetStateRowNode logs and swallows its own exceptions. A database failure
                    // here therefore never reaches the catch below, and 0 is still returned.
                    SetStateRowNode("3", ARecord, 1, "",
            DocumentTreeList, ImageIniParametrs,
            documentTableAdapter,
                    operationsTableAdapter, ConnectUserName);
                }
                catch (Exception ex)
                {
                    if (!IgnorMess)
                    {
                        ConfirmDeletingFile Frm = new ConfirmDeletingFile();
                        // The dialog mode still follows Selection.Count, even though the row
                        // itself came from Nodes.
                        if (DocumentTreeList.Selection.Count == 1)
                        {
                            Frm.IsMany = false;
                            Frm.IsFullRegim = false;
                        }
                        else
                        {
                            Frm.IsMany = true;
                            Frm.IsFullRegim = true;
                        }
                        Frm.FileName = Path.GetFileName(FileName);
                        Frm.ShowDialog();
                        result = Frm.ResultDialog;
                    }
                    else
                        result = 3;

                    // StateOp 2 keeps the node's StateID and records the exception message in
                    // Operations.
                    SetStateRowNode("3", ARecord, 2, ex.Message, DocumentTreeList, ImageIniParametrs, 
                        documentTableAdapter,
                    operationsTableAdapter, ConnectUserName);
                    log.Error("", ex);
                    return result;
                }

            }

            else
            {
                if (FileName == CurrentFileName)
                {
                    form.CloseDocument();
                }
                SetStateRowNode("3", ARecord, 1, "", DocumentTreeList, ImageIniParametrs,
                    documentTableAdapter,
                    operationsTableAdapter, ConnectUserName);

            }
            }
            catch (Exception ex)
            {
                log.Error("", ex);
                // Errors reading the node's path or state end here with result 1.
                return result = 1;
            }
            return result;
        }



        /// <summary>
        /// Метод получения имени файла документа
        /// </summary>
        /// <param name="Arow">Индекс строки документа</param>
        /// <param name="DocumentTreeList">Список документов</param>
        public static string GetCurrentFileName(int Arow, TreeList DocumentTreeList)
        {
            // Selection counterpart of GetCurrentFileNameNode, with the same path + name +
            // extension rule.
            log.Info("Метод GetCurrentFileName");

            TreeListColumn LColumn;
            TreeListColumn PathColumn;
            TreeListColumn ScanExtColumn;

            LColumn = DocumentTreeList.Columns.ColumnByFieldName("FileName");

            PathColumn = DocumentTreeList.Columns.ColumnByFieldName("FilePath");
            ScanExtColumn = DocumentTreeList.Columns.ColumnByFieldName("ScanExtention");

            // Arow indexes the selected rows, not the top-level nodes.
            object ColumnValue = DocumentTreeList.Selection[Arow].GetValue(LColumn);
            string Value = ColumnValue.ToString();

            object PathColumnValue = DocumentTreeList.Selection[Arow].GetValue(PathColumn);
            string PathValue = PathColumnValue.ToString();

            object ExtColumnValue = DocumentTreeList.Selection[Arow].GetValue(ScanExtColumn);
            string ExtValue = ExtColumnValue.ToString();

            return Path.Combine(PathValue, Value + ExtValue);
        }




        /// <summary>
        /// Метод установки состояния документа для узла
        /// </summary>
        /// <param name="Row">Индекс строки документа</param>
        /// <param name="DocumentTreeList">Список документов</param>
        public static void SetStateRowNode(string StateId, int Row, int StateOp, string Comments,
            TreeList DocumentTreeList, IniParametrs ImageIniParametrs,
            DocumentTableAdapter documentTableAdapter,
            OperationsTableAdapter operationsTableAdapter, string ConnectUserName)
        {
            // Nodes counterpart of SetStateRow, with two differences. RecognizeExtention is always
            // set from RecognizedFileFormat, whatever StateId and StateOp are. Every exception is
            // logged here instead of reaching the caller.
            try
            {
            log.Info("Метод SetStateRowNode");

            TreeListColumn IdColumn;
            object ColumnValue;
            string Id;
            IdColumn = DocumentTreeList.Columns.ColumnByFieldName("id");
            ColumnValue = DocumentTreeList.Nodes[Row].GetValue(IdColumn);
            Id = ColumnValue.ToString();

            string OldState = GetStateNode(Row, DocumentTreeList);
            string NewStateSql = "";
            // For example, StateOp 1 with StateId "3" writes 3; any other StateOp writes the
            // node's current StateID back unchanged.
            if (StateOp == 1)
                NewStateSql = StateId;
            else
                NewStateSql = OldState;
            if (Id != "")
            {
                string RecExtion = "";

                // 0 gives .DOCX, 1 gives .RTF, 2 gives .PDF; any other value writes an empty
                // extension.
                if (ImageIniParametrs.RecognizedFileFormat == 1)
                    RecExtion = ".RTF";
                if (ImageIniParametrs.RecognizedFileFormat == 0)
                    RecExtion = ".DOCX";
                if (ImageIniParametrs.RecognizedFileFormat == 2)
                    RecExtion = ".PDF";

                //обнавляем запись

                if (documentTableAdapter.Connection.State == System.Data.ConnectionState.Closed
                    | documentTableAdapter.Connection.State == System.Data.ConnectionState.Broken)
                    documentTableAdapter.Connection.Open();

                // Parameters are positional under OleDb, so their Add order must match the
                // placeholders.
                string strSql = "UPDATE DOCUMENT SET StateID = @SID,RecognizeExtention = @RE WHERE id=@ID";
                OleDbCommand CommandDoc = new OleDbCommand(strSql, documentTableAdapter.Connection);
                CommandDoc.Parameters.Add("@SID", System.Data.OleDb.OleDbType.Integer).Value = Convert.ToInt32(NewStateSql);
                CommandDoc.Parameters.Add("@RE", System.Data.OleDb.OleDbType.WChar).Value = RecExtion;
                CommandDoc.Parameters.Add("@ID", System.Data.OleDb.OleDbType.Integer).Value = Convert.ToInt32(Id);
                CommandDoc.ExecuteScalar();

                if (documentTableAdapter.Connection.State == System.Data.ConnectionState.Open)
                documentTableAdapter.Connection.Close();

                ////добавляем операцию
                if (operationsTableAdapter.Connection.State == System.Data.ConnectionState.Closed
                    | operationsTableAdapter.Connection.State == System.Data.ConnectionState.Broken)
                    operationsTableAdapter.Connection.Open();
             
                string strSqlOper = "";
                strSqlOper = "INSERT INTO Operations (DocumentID, OperTypeID,StateID,Comments,ExecutorName) values (@DID, @OT, @SID, @C, @EN)";
                OleDbCommand Command2 = new OleDbCommand(strSqlOper, operationsTableAdapter.Connection);
                Command2.Parameters.Add("@DID", System.Data.OleDb.OleDbType.Integer).Value = Convert.ToInt32(Id);
                Command2.Parameters.Add("@OT", System.Data.OleDb.OleDbType.Integer).Value =Convert.ToInt32(StateId);
                Command2.Parameters.Add("@SID", System.Data.OleDb.OleDbType.Integer).Value = StateOp;
                Command2.Parameters.Add("@C", System.Data.OleDb.OleDbType.WChar).Value = Comments;
                Command2.Parameters.Add("@EN", System.Data.OleDb.OleDbType.WChar).Value = ConnectUserName;
                Command2.ExecuteScalar();

                if (operationsTableAdapter.Connection.State == System.Data.ConnectionState.Open)
                operationsTableAdapter.Connection.Close();
            }
            }
            catch (Exception ex)
            {
                log.Error("", ex);
            }
        }



        /// <summary>
        /// Метод получения состояния документа
        /// </summary>
        /// <param name="Arow">Индекс строки документа</param>
        /// <param name="DocumentTreeList">Список документов</param>
        public static string GetStateNode(int Arow, TreeList DocumentTreeList)
        {
            // Nodes counterpart of GetState; DeleteOneRecordNode compares its result with "3".
            log.Info("Метод GetStateNode");

            TreeListColumn StateIDColumn;
            object ColumnValue;
            string StateValue;

            StateIDColumn = DocumentTreeList.Columns.ColumnByFieldName("StateID");
            ColumnValue = DocumentTreeList.Nodes[Arow].GetValue(StateIDColumn);
            StateValue = ColumnValue.ToString();

            return StateValue;
        }


        /// <summary>
        /// Метод получения id документа
        /// </summary>
        /// <param name="Arow">Индекс строки документа</param>
        /// <param name="DocumentTreeList">Список документов</param>
        public static string GetIDNode(int Arow, TreeList DocumentTreeList)
        {
            // Returns the id cell of the Arow-th top-level node as text. A DBNull id gives an
            // empty string, which SetStateRow treats as "skip".
            log.Info("Метод GetIDNode");

            TreeListColumn StateIDColumn;
            object ColumnValue;
            string StateValue;

            StateIDColumn = DocumentTreeList.Columns.ColumnByFieldName("id");
            ColumnValue = DocumentTreeList.Nodes[Arow].GetValue(StateIDColumn);
            StateValue = ColumnValue.ToString();

            return StateValue;
        }


        /// <summary>
        /// Метод для копирования файла
        /// </summary>
        /// <param name="FilePath1">Имя исходного файла</param>
        /// <param name="FilePath2">Имя копируемого файла</param>
        /// <returns>результат</returns>
        public static bool CopyFile(string FilePath1, string FilePath2)
        {
            // Copies FilePath1 to FilePath2 and returns true only if the source existed and the
            // target exists afterwards. A missing source returns false without touching the
            // target.
            log.Info("Метод CopyFile");
            bool result = false;

            try
            {
                if (File.Exists(FilePath1))
                {
                    // Overwrite is on, so an existing target is replaced instead of causing an
                    // exception.
                    File.Copy(FilePath1, FilePath2, true);

                    if (File.Exists(FilePath2))
                    {
                        result = true;
                    }
                }
                else
                    result = false;
            }
            catch (Exception ex)
            {
                // Copy errors such as a missing target folder, a locked file or denied access are
                // logged and give false.
                log.Error("", ex);
                result = false;
            }
            return result;
        }
    }
}
