/*
 * Shows the logged operations of one document in a read-only tree list and paints red every row
 * whose state value is 2. The Load handler fills the list from Protocol.mdb in the FenreMex
 * folder. The context menu exports the list to a temporary XLS file and opens it. Set DocumentId,
 * and SessionGuid for export, before showing the form, because only the Load handler reads them.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using DevExpress.XtraEditors;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Columns;
using FenreMex.Connect;
using GarroTor.Logic;
using System.Windows.Forms;
using System.Data.OleDb;
using System.Reflection;


namespace GarroTor
{
    public partial class DocumentOperationForm : DevExpress.XtraEditors.XtraForm
    {
        private int DocumentID;
        private string _sessionGuid = "";

        private static readonly log4net.ILog log =
    log4net.LogManager.GetLogger("FenreMexLogRepository", MethodBase.GetCurrentMethod().DeclaringType);

        public DocumentOperationForm()
        {
            InitializeComponent();
        }

        public int DocumentId
        {
            get { return DocumentID; }
            set { DocumentID = value; }
        }
        public string SessionGuid
        {
            get { return _sessionGuid; }
            set { _sessionGuid = value; }
        }
        private void DocumentOperationForm_Load(object sender, EventArgs e)
        {
            // A DocumentID of zero skips loading, so the list stays empty.
            if (DocumentID != 0)
            {
                string Path = FileManager.GetPath(FilePath.FenreMex);

                // A new connection is built on every load, using the Jet 4.0 OLE DB provider on
                // the Protocol.mdb file.
                OleDbConnection con = new OleDbConnection("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + System.IO.Path.Combine(Path, "Protocol.mdb"));
                this.operationsTableAdapter.Connection = con;
                // A table adapter leaves a connection open after Fill if it was already open, so
                // opening it here is why it is closed explicitly afterwards.
                if (this.operationsTableAdapter.Connection.State == ConnectionState.Closed || this.operationsTableAdapter.Connection.State == ConnectionState.Broken)
                {
                    this.operationsTableAdapter.Connection.Open();
                }
                // ClearBeforeFill is set, so rows from an earlier fill are replaced.
                this.operationsTableAdapter.Fill(this.protocolDataSet.Operations, DocumentID);
                if (this.operationsTableAdapter.Connection.State == ConnectionState.Open)
                {
                    this.operationsTableAdapter.Connection.Close();
                }
            }
        }

        /// <summary>
        /// Runs once per drawn cell and finds the node by its index among the top-level nodes.
        /// </summary>
        private void OperationsTreeList_CustomDrawNodeCell(object sender, CustomDrawNodeCellEventArgs e)
        {
            int currindex = OperationsTreeList.Nodes.IndexOf(e.Node);
            string StateID = GetStateNode(currindex);
            if (Convert.ToInt32(StateID) == 2) e.Appearance.BackColor = Color.Red;
            
        }

        /// <summary>
        /// Returns the StateID value of the top-level node at index Arow as text.
        /// </summary>
        private string GetStateNode(int Arow)
        {
            log.Info("Метод GetStateNode");

            TreeListColumn fStateID = OperationsTreeList.Columns.ColumnByFieldName("StateID");
            object S = OperationsTreeList.Nodes[Arow].GetValue(fStateID);
            string StateID = S.ToString();
            return StateID;
        }

        private void PrintExcelToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The file goes in a SessionGuid subfolder of the temp folder. A fresh GUID in its
            // name keeps each export separate, and Process.Start opens it with the program
            // associated with .XLS.
            string Path = FileManager.GetPath(FilePath.Temp);
            Path = System.IO.Path.Combine(Path, SessionGuid);
            Path = System.IO.Path.Combine(Path, Guid.NewGuid() + "Temp.XLS");
            if (File.Exists(Path)) File.Delete(Path);
            OperationsTreeList.ExportToXls(Path);
            Process.Start(Path);
        }


    }
}
