/*
 * Shows a document's header: the registration number, the UID and a configurable set of attribute
 * caption/value pairs. GetData follows a session check, picks UID or ID from the query string and
 * fetches the document DataSet, reporting each failure through ShowErrorMessage, which fills lErr
 * and hides ContentPanel. FillDocumentData reads the first row of table 0. It splits
 * DisplayedDocumentColumns on commas, takes each value from that row and each caption from the
 * repository entity named by the row's EntityName, and binds the resulting caption-to-value
 * dictionary to AttributeRepeater.
 */
using System;
using System.Data;
using System.Linq;
using System.Reflection;
using System.ServiceModel;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using TalbeVia.CommonTypes.Extenders;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Common.Interfaces.Exceptions;
using TalbeVia.Repository;
using log4net;

namespace TalbeVia.WebService
{
    /// <summary>
    /// Заголовок документа
    /// </summary>
    public class DocumentHeader : UserControl
    {
        /// <summary>
        /// A value type, so FillDocAttributesDictionary changes only its own copy when it replaces
        /// an empty caption.
        /// </summary>
        struct DocumentColumnData
        {
            public string FieldValue { get; set; }
            public string FieldCaption { get; set; }
        }

        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Splitting uses StringSplitOptions.None, so "A,,B" yields an empty name, which is
        /// skipped, and "A, B" looks up " B" with its space kept.
        /// </summary>
        private const string DisplayedDocColumnsSeparator = ",";

        /// <summary>
        /// While this is null or empty the dictionary stays empty and nothing is bound or filled
        /// in.
        /// </summary>
        private string _displayedDocumentColumns = null;
        /// <summary>
        /// Maps each caption to its field value, is rebuilt on every fill, and serves as the
        /// repeater's data source.
        /// </summary>
        private SyncDictionary<string, string> _docDictionary;

        protected Label lErr;
        protected Panel ContentPanel;
        protected Label lNum;
        protected Label IdLabel;
        protected Repeater AttributeRepeater;

        public DocumentHeader()
        {
            _docDictionary = new SyncDictionary<string, string>();
        }

        /// <summary>
        /// Must be set before GetData runs; it holds comma-separated column names of the document's
        /// first table.
        /// </summary>
        public string DisplayedDocumentColumns
        {
            get
            {
                return _displayedDocumentColumns;
            }
            set
            {
                _displayedDocumentColumns = value;
            }
        }


        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                GetData();
            }
        }

        /// <summary>
        /// Hides any earlier error, shows the panel and clears the labels before fetching, so only
        /// the outcome of this call is visible.
        /// </summary>
        public void GetData()
        {
            // Сброс ошибки
            if (lErr != null)
            {
                lErr.Visible = false;
            }

            // Показываем основную панель
            if (ContentPanel != null)
            {
                ContentPanel.Visible = true;
            }

            // Очищаем контрол
            ClearControl();

            DataSet docDs = null;

            try
            {
                bool hasGuid;
                string docId;
                string guidStr;

                using (var client = new BMService())
                {
                    var connected = PortalUtils.EnsureUserSession(client, Context);
                    if (!connected)
                    {
                        log.Warn(@"Отсутствует соединение с сервером");
                        ShowErrorMessage(Messages.MsgNotServerConnection);
                        // Besides the visible message, an error status is also set on the
                        // response.
                        PortalUtils.SetErrorStatus(Response, "Отсутствует соединение с сервером");
                        return;
                    }

                    // Идентификатор загружаемого документа
                    docId = PortalUtils.GetQueryStringByKey(Request, "ID");
                    guidStr = PortalUtils.GetQueryStringByKey(Request, @"UID");

                    log.InfoFormat("Метод GetData. GUID=[{0}] ID=[{1}]", guidStr, docId);

                    // A request with no key clears the labels and shows no error.
                    if (string.IsNullOrEmpty(docId) && string.IsNullOrEmpty(guidStr))
                    {
                        ClearControl();
                        return;
                    }

                    PortalUtils.EnsureRepository(Context);

                    // Выбираем данные документа
                    hasGuid = !string.IsNullOrEmpty(guidStr);
                    if (hasGuid)
                    {
                        if (GuidHelper.IsGuid(guidStr))
                            docDs = PortalUtils.GetDocumentByGuid(Context, GuidHelper.GetGuid(guidStr));
                    }
                    else
                    {
                        int i = 0;
                        CommonUtils.TryConvertTo(docId, out i);
                        // Only a positive ID triggers the lookup, and anything else falls into the
                        // not-found message.
                        if (i > 0)
                            docDs = PortalUtils.GetDocumentById(Context, i);
                    }

                }
                // Если документ не получен, то выводим сообщение об ошибке
                if (
                    (docDs == null) || (docDs.Tables.Count == 0) ||
                    (docDs.Tables[0].Rows.Count == 0)
                   )
                {
                    ClearControl();
                    // Пользователю выводим сообщение об ошибке
                    string errMsg = string.Format(Messages.MsgDocumentByIdNotFound, HttpUtility.HtmlEncode(docId));

                    if (hasGuid)
                    {
                        errMsg = string.Format(Messages.MsgDocumentByUidNotFound, HttpUtility.HtmlEncode(guidStr));
                    }

                    ShowErrorMessage(errMsg);
                    return;
                }
                // Выводим документ на экран
                FillDocumentData(docDs);

            }
            catch (LicenceException licExc)
            {
                log.Error("Метод GetData", licExc);
                ShowErrorMessage(Messages.ErrNotDocumentViewRight);
            }
            catch (EndpointNotFoundException endpointExc)
            {
                log.Error("Метод GetData", endpointExc);
                ShowErrorMessage(Messages.ErrServerConnection);
            }
            catch (Exception exc)
            {
                log.Error("Метод GetData", exc);
                ShowErrorMessage(Messages.ErrCommonMessage);
            }
        } // GetData

        private void FillDocumentData(DataSet docDs)
        {
            // Получаем список колонок, которые надо вывести в шапке и формируем словарь
            FillDocAttributesDictionary(docDs);

            // An empty dictionary returns before lNum and IdLabel are filled, so the number and
            // UID stay blank when no columns are configured.
            if (_docDictionary.Count() == 0)
            {
                return;
            }

            // Данные о документе
            AttributeRepeater.DataSource = _docDictionary;
            AttributeRepeater.DataBind();

            if ((lNum == null) || (IdLabel == null))
            {
                return;
            }

            // Регистрационный номер
            lNum.Text = GetDocumentColumnValue(docDs, @"RegistrationNumber");
            // Идентификатор документа
            IdLabel.Text = GetDocumentColumnValue(docDs, @"UID");
        } // FillDocumentData


        private void FillDocAttributesDictionary(DataSet docDs)
        {
            var attrSeparator = new string[] { DisplayedDocColumnsSeparator };
            // A new dictionary each time keeps attributes from an earlier call from lingering.
            _docDictionary = new SyncDictionary<string, string>();

            if (string.IsNullOrEmpty(_displayedDocumentColumns))
            {
                return;
            }

            string[] strDocColumns =
                _displayedDocumentColumns.Split(attrSeparator, StringSplitOptions.None);

            foreach (string strAttrName in strDocColumns)
            {
                DocumentColumnData docColumnData = GetDocumentAttrData(docDs, strAttrName);

                // When the repository gives no caption, the raw column name becomes the caption.
                if (docColumnData.FieldCaption == String.Empty)
                    docColumnData.FieldCaption = strAttrName;

                // An empty name such as the one from "A,,B" fails the column lookup, ends with
                // both fields empty and is skipped here.
                if (string.IsNullOrEmpty(docColumnData.FieldValue) && string.IsNullOrEmpty(docColumnData.FieldCaption))
                    continue;

                // When two columns share a caption, only the first one is kept.
                if (!_docDictionary.ContainsKey(docColumnData.FieldCaption))
                    _docDictionary.Add(docColumnData.FieldCaption, docColumnData.FieldValue);
            }
        } // FillDocAttributesDictionary

        /// <summary>
        /// Returns empty strings for a null DataSet or a missing table 0, and whatever it has
        /// gathered so far when an exception occurs.
        /// </summary>
        private static DocumentColumnData GetDocumentAttrData(DataSet docDs, string attrName)
        {
            DocumentColumnData result = new DocumentColumnData
            {
                FieldCaption = "",
                FieldValue = ""
            };

            var entName = "";

            if (docDs == null)
                return result;

            if ((docDs.Tables.Count < 1) || (docDs.Tables[0] == null) || (docDs.Tables[0].Rows == null))
                return result;

            try
            {
                DataRow docRow = DataSetExtension.FirstRow(docDs.Tables[0]);

                if (docRow != null)
                {
                    // A DBNull field becomes "" through ToString, and an unknown attrName throws,
                    // so the catch returns both fields empty.
                    result.FieldValue = docRow[attrName].ToString();
                    // If the row has no EntityName column, the exception comes after FieldValue is
                    // set, so the value is returned with an empty caption.
                    entName = docRow["EntityName"].ToString();
                }                

                // если имя сущности для полученного документа найдено, то получаем для него описание сущности
                // и выполняем попытку получения описания для атрибута документа
                if (entName != String.Empty)
                {
                    // The entity is looked up in the repository again for every configured column.
                    var entity = WebRepositoryManager.Instance.CurrentRepository.GetEntity(entName);
                    if (entity != null)
                    {
                        var attr = entity.GetAttribute(attrName);
                        result.FieldCaption = attr.Caption;
                    }
                }

                return result;
            }
            catch (Exception e)
            {
                log.Error("Метод GetDocumentAttrData", e);
                return result;
            }
        } // GetDocumentAttrData


        /// <summary>
        /// Returns only the value, though the repository caption lookup still runs.
        /// </summary>
        private static string GetDocumentColumnValue(DataSet docDs, string fieldName)
        {
            return GetDocumentAttrData(docDs, fieldName).FieldValue;
        }

        /// <summary>
        /// Очистка компонента
        /// </summary>
        private void ClearControl()
        {
            // Only the two labels are reset; the repeater keeps its last binding.
            if ((IdLabel == null) || (lNum == null))
            {
                return;
            }

            IdLabel.Text = @"";
            lNum.Text = @"";
        }

        /// <summary>
        /// Вывод сообщения об ошибке
        /// </summary>
        /// <param name="message">Текст сообщения</param>
        private void ShowErrorMessage(string message)
        {
            // Without lErr no message appears and ContentPanel stays visible.
            if (lErr == null)
            {
                return;
            }

            lErr.Text = message;
            lErr.Visible = true;

            if (ContentPanel == null)
            {
                return;
            }

            // GetData makes the panel visible again at the start of the next load.
            ContentPanel.Visible = false;

        } // ShowErrorMessage

    }
}
