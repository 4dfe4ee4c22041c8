/*
 * Shows the files attached to one document as a list of numbered download links. On first load
 * GetData hides and unbinds the grid, checks the user session through a BMService client and reads
 * the document key from the query string, preferring UID over ID. It then fetches the document
 * DataSet, and DisplayDocumentFileList copies its FILES table into a three-column table bound to
 * gridDoc, turning each name cell into a HyperLink. Failures are only logged and the user sees no
 * message, so the grid simply stays hidden.
 */
using System;
using System.Data;
using System.Reflection;
using System.Web.UI;
using System.Web.UI.WebControls;
using TalbeVia.CommonTypes.Utils;
using log4net;

namespace TalbeVia.WebService
{
    /// <summary>
    /// Список файлов документв
    /// </summary>
    public class DocumentFiles : UserControl
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// GetFileLinkCtl fills {0} with the FileID cell text, so ID 42 gives ~/File.ashx?ID=42.
        /// </summary>
        private const string FileLinkUrl = @"~/File.ashx?ID={0}";
        /// <summary>
        /// Name of the first column, which holds ordinal text such as "1.".
        /// </summary>
        private const string FileNum = @"FileNum";

        protected Label InfoLabel;
        protected Panel ContainerPanel;
        protected Repeater FileRepeater;
        protected Panel GridPanel;
        /// <summary>
        /// Both methods check gridDoc for null and log an error instead of throwing.
        /// </summary>
        protected GridView gridDoc;

        protected void Page_Load(object sender, EventArgs e)
        {
            // On postback GetData is not called, so the document is not fetched again.
            if (!IsPostBack)
            {
                GetData();
            }
        }

        /// <summary>
        /// Public, so a host page can call it again to reload the list.
        /// </summary>
        public void GetData()
        {
            // Очищаем контрол
            ClearControl();

            // Stays null when no lookup runs, which leads into the not-found branch.
            DataSet docDs = null;

            try
            {
                bool hasGuid;
                string docId;
                string guidStr;

                using (var client = new BMService())
                {
                    var connected = PortalUtils.EnsureUserSession(client, Context);
                    // Without a session the method returns before reading the query string, and
                    // the grid stays hidden by ClearControl.
                    if (!connected)
                    {
                        log.Warn(@"Отсутствует соединение с сервером");
                        return;
                    }

                    // Идентификатор загружаемого документа
                    docId = PortalUtils.GetQueryStringByKey(Request, "ID");
                    guidStr = PortalUtils.GetQueryStringByKey(Request, @"UID");

                    log.InfoFormat("Метод GetData. GUID=[{0}] ID=[{1}]", guidStr, docId);

                    // With neither key there is nothing to look up, so the method returns without
                    // a message.
                    if (string.IsNullOrEmpty(docId) && string.IsNullOrEmpty(guidStr))
                    {
                        log.Debug(@"Метод GetData, идентификатор не определен");
                        return;
                    }

                    PortalUtils.EnsureRepository(Context);

                    // Выбираем данные документа
                    hasGuid = !string.IsNullOrEmpty(guidStr);
                    // A non-empty UID wins even when ID is also given, and a UID that fails
                    // GuidHelper.IsGuid leaves docDs null.
                    if (hasGuid)
                    {
                        if (GuidHelper.IsGuid(guidStr))
                            docDs = PortalUtils.GetDocumentByGuid(Context, GuidHelper.GetGuid(guidStr));
                    }
                    else
                    {
                        var i = 0;
                        CommonUtils.TryConvertTo(docId, out i);
                        // Only a positive number triggers the lookup, so "0" or "-5" are treated
                        // as not found.
                        if (i > 0)
                            docDs = PortalUtils.GetDocumentById(Context, i);
                    }
                }

                // Если документ не найден, то выводим сообщение об ошибке
                if (
                (docDs == null) || (docDs.Tables.Count == 0) ||
                (docDs.Tables[0].Rows.Count == 0)
                )
                {
                    // Пользователю выводим сообщение об ошибке
                    var errMsg = string.Format(Messages.MsgDocumentByIdNotFound, docId);

                    // Пользователю выводим сообщение об ошибке
                    if (hasGuid)
                    {
                        // When the lookup was by UID, the UID message replaces the ID one; the
                        // message is only logged.
                        errMsg = string.Format(Messages.MsgDocumentByUidNotFound, guidStr);
                    }

                    log.DebugFormat(@"Метод GetData, {0}", errMsg);
                    return;
                }
                // Выводим список файлов на экран
                DisplayDocumentFileList(docDs);
            }
            catch (Exception exc)
            {
                // Every exception, including ones raised while building the grid, is logged and
                // swallowed, so the page still renders.
                log.Error("Метод GetData", exc);
            }
        } // GetData

        /// <summary>
        /// Needs a table named FILES with ID, Name and Extension columns, and returns without
        /// showing the grid when it is absent.
        /// </summary>
        private void DisplayDocumentFileList(DataSet docDs)
        {
            if (gridDoc == null)
            {
                log.Error(@"DisplayDocumentFileList. GetData is not intialized");
                return;
            }

            var numFile = 0;

            if (docDs == null)
            {
                return;
            }

            if ((docDs.Tables.Count < 1) || (docDs.Tables[@"FILES"] == null))
            {
                return;
            }

            // Таблица со спиком файлов
            var fileds = new DataSet();
            // Columns are added in the order FileNum, FileID, FileName, and both the newRow
            // indexes and Cells[1]/Cells[2] below rely on these positions.
            var fileTable = fileds.Tables.Add();

            // Колонка с номерами файлов
            var col = fileTable.Columns.Add();
            col.ColumnName = FileNum;

            // Колонка с Id файлов
            col = fileTable.Columns.Add();
            col.ColumnName = @"FileID";
            // A repeated ID in FILES makes Rows.Add throw, which GetData catches and logs.
            col.Unique = true;

            // Колонка с названиями файлов
            col = fileTable.Columns.Add();
            col.ColumnName = @"FileName";



            foreach (DataRow row in docDs.Tables[@"FILES"].Rows)
            {
                numFile++;

                DataRow newRow = fileTable.NewRow();
                // The third file row gets "3.".
                newRow[0] = string.Format("{0}.", numFile);
                newRow[1] = row[@"ID"];
                // Name "report" with Extension "pdf" gives "report.pdf".
                newRow[2] = string.Format("{0}.{1}", row[@"Name"], row[@"Extension"]);

                fileTable.Rows.Add(newRow);
            }

            fileds.AcceptChanges();

            // Выводим
            gridDoc.DataSource = fileds;
            // The cell indexes used below assume the grid shows the table's columns in table
            // order.
            gridDoc.DataBind();

            // Не показыввать заголовок
            if (gridDoc.HeaderRow != null)
            {
                gridDoc.HeaderRow.Visible = false;
            }

            // Each row's visible ID cell text is read before the cell is hidden, and the name
            // cell's text is cleared so that only the link shows.
            foreach (GridViewRow row in gridDoc.Rows)
            {
                // Идентификатор файла
                string fileId = row.Cells[1].Text;
                // Скрываем колонку с идентификатором
                row.Cells[1].Visible = false;
                // Наименование файла
                string fileName = row.Cells[2].Text;
                // Удаляем имя файла
                row.Cells[2].Text = @"";
                // Добавляем ссылку
                row.Cells[2].Controls.Add(GetFileLinkCtl(fileId, fileName));
            }
            // The grid becomes visible only on this path.
            gridDoc.Visible = true;

        } // DisplayDocumentFileList

        /// <summary>
        /// Очистка компонента
        /// </summary>
        private void ClearControl()
        {
            if (gridDoc == null)
            {
                log.Error(@"ClearControl. gridDoc is not intialized");
                return;
            }

            try
            {
                // Unbinding and hiding the grid first means a failed or empty fetch leaves no list
                // from earlier in view.
                gridDoc.DataSource = null;
                gridDoc.DataBind();
                gridDoc.Visible = false;
                return;
            }
            catch (Exception e)
            {
                log.Error("ClearControl", e);
            }
        }

        /// <summary>
        /// Builds a link whose text is the file name and whose target is the FileLinkUrl handler
        /// for that file ID.
        /// </summary>
        private static HyperLink GetFileLinkCtl(string fileId, string fileName)
        {
            var hlnk = new HyperLink
            {
                Text = fileName,
                NavigateUrl = string.Format(FileLinkUrl, fileId)
            };

            return hlnk;
        }

    }
}
