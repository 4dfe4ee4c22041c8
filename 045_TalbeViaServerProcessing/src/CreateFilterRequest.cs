/*
 * Saves a new filter and its parameters in one transaction and returns the new filter's ID as the
 * response. Execute checks the FilterData and turns either its SQL text or its condition list into
 * an XML ConditionText. It then creates the FILTER record through a CreateObjectRequest run as a
 * child of this request. When parameters are present and a positive RefID can be read back for the
 * new filter, it creates one FILTERPARAMETER record per parameter, keyed by that RefID, with a
 * control class name and property strings built by the helper methods. The commit is the last
 * step, so an exception in any earlier step skips it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Reflection;
using System.Xml;
using log4net;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Common.Interfaces.Exceptions;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.Server.Constants;
using TalbeVia.Server.DataLayer;
using TalbeVia.Server.DataProvider.Base;
using TalbeVia.Server.Processing.BusinessRequest;

namespace TalbeVia.Server.Processing
{
    /// <summary>
    /// Запрос, создающий условие фильтра
    /// </summary>
    public class CreateFilterRequest : WriteRequest
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// The filter to save, as given to the constructor; it may be null there, and Execute
        /// rejects that case before doing any work.
        /// </summary>
        protected readonly FilterData _filter;
        protected ArrayList Requests = new ArrayList();

        /// <summary>
        /// Конструктор требует, чтобы все входные данные уже были проверены на корректность ИМЕННО в этих терминах, но зато мы обрабатывает всё в одной транзакции
        /// </summary>
        /// <param name="container">Контейнер запросов</param>
        /// <param name="user">Пользователь, выполняющий данное действие</param>
        /// <param name="filter">Фильтр, который необходимо создать</param>
        public CreateFilterRequest(IObjectContainer container, IUserData user, FilterData filter)
            : base(container, user)
        {
            _filter = filter;
        }

        /// <summary>
        /// Sets Response to the new FILTER ID. Throws ServerException when the filter is null, or
        /// when it is a condition filter (IsSQL false) with no conditions; an SQL filter passes
        /// even with an empty condition list.
        /// </summary>
        public override void Execute()
        {
            // The null test comes first so that the debug line, which reads the condition and
            // parameter counts, never touches a null filter.
            if (_filter != null)
            {
                log.DebugFormat("CreateFilterRequest, вход. Conditions {0} Parameters {1}",
                    _filter.Conditions.Count,
                    _filter.Parameters.Count);
            }
            else
            {
                log.DebugFormat("CreateFilterRequest, вход, _filter==null");
                throw new ServerException("Нет данных для сохранения фильтра", log);
            }
            // Only condition filters must have at least one condition; for an SQL filter the
            // SQLText alone becomes the stored condition.
            if (!_filter.IsSQL)
            {
                if (_filter.Conditions.Count < 1)
                {
                    throw new ServerException("Нет данных для сохранения фильтра. В фильтре нет ни одного условия", log);
                }
            }

            // Stays 0 until the FILTER record is created, and is the value returned in Response.
            long filterId = 0;
            // The nested create and read requests all run with this request as parent, and the
            // commit is the final step inside this block, so any exception thrown before it leaves
            // the transaction uncommitted.
            using (ITransactionEntry transaction = Container.DataManager.CreateTransaction())
            {
                var data = new Dictionary<string, object>();
                string sqlText, conditionText;

                // Personal filters are tied to the current user through OwnerID; for a shared
                // filter the OwnerID key is left out of the insert entirely.
                if (_filter.IsPersonal)
                {
                    data.Add("OwnerID", User.ID);
                }

                // IsSQL is stored as 1 or 0, and ConditionText holds either the wrapped SQL text
                // or the XML built from the conditions, never both.
                if (_filter.IsSQL)
                {
                    data.Add("IsSQL", 1);
                    sqlText = BuildSQLConditionText(_filter.SQLText);
                    data.Add("ConditionText", sqlText);
                }
                else
                {
                    data.Add("IsSQL", 0);
                    conditionText = BuildConditionText(_filter.Conditions);
                    data.Add("ConditionText", conditionText);
                }
                data.Add("Name", _filter.FilterName);
                data.Add("TableID", _filter.TableID);
                // Comments is added only for a non-empty description, so an empty one leaves that
                // column out of the insert.
                if (!string.IsNullOrEmpty(_filter.Description))
                {
                    data.Add("Comments", _filter.Description);
                }
                // The FILTER record is created by a nested request; its Response is the new
                // record's ID, converted to long on the next lines.
                CreateObjectRequest request = new CreateObjectRequest(EntityName.FILTER, Container, User, data);
                request.Hints.NonParameterized = true;
                request.Execute(this);
                filterId = Convert.ToInt64(request.Response);

                // Parameter records are keyed by the filter's RefID, not by its ID, so that value
                // must be read back before any parameter is written.
                if (_filter.Parameters.Count > 0)
                {
                    int refId = 0;
                    // Example: a filterId of 42 gives <CONSTRAINTS><EQUAL field="ID"
                    // value="42"/></CONSTRAINTS>, which selects only the filter just created.
                    string refConstraint = 
                        String.Format("<CONSTRAINTS><EQUAL field=\"ID\" value=\"{0}\"/></CONSTRAINTS>",
                                                  filterId.ToString());
                    // Reads the RefID column of that filter; the response is a serialized DataSet
                    // string.
                    GetObjectsListRequest subRequest = new GetObjectsListRequest(
                        Container, User,
                        EntityName.FILTER, -1, -1, GroupAttributes.RefTable, new[] { "RefID" }, refConstraint, false);
                    subRequest.Execute(this);
                    string response = (string)subRequest.Response;
                    // An empty response, or a first table with no rows, leaves refId at 0.
                    if (!String.IsNullOrEmpty(response))
                    {
                        DataSet refSet = DataSerializer.DeserializeDataSet(response);
                        if (refSet.Tables[0].Rows.Count != 0)
                        {
                            refId = DataSetTools.AsInt(refSet.Tables[0].Rows[0], "RefID");
                        }
                    }
                    // With refId at 0 no parameter is written, yet the filter itself is still
                    // committed and its ID returned.
                    if (refId > 0)
                    {
                        for (int i = 0; i < _filter.Parameters.Count; i++)
                        {
                            // A new dictionary for each parameter, so keys from the filter record
                            // or from the previous parameter cannot reach this insert, where
                            // Dictionary.Add would throw on a repeated key.
                            data = new Dictionary<string, object>();
                            data.Add("ID", refId);
                            data.Add("Number", _filter.Parameters[i].Number);
                            data.Add("Name", _filter.Parameters[i].PhysicalName);
                            if (!string.IsNullOrEmpty(_filter.Parameters[i].DisplayLabel))
                            {
                                data.Add("DisplayLabel", _filter.Parameters[i].DisplayLabel);
                            }
                            data.Add("DataTypeID", (int)(_filter.Parameters[i].TypeDatabaseID));
                            // A control class outside the mapped ones yields an empty string, and
                            // then the ControlClass column is omitted.
                            string controlClassName = GetControlClassType(_filter.Parameters[i].ControlClass);
                            if (!string.IsNullOrEmpty(controlClassName))
                            {
                                data.Add("ControlClass", controlClassName);
                            }

                            string properties, propertiesLd3;
                            // Properties and LD3Properties are each added only when non-empty, so
                            // a parameter with all fields unset omits both columns.
                            BuildFilterParameterProperties(_filter.Parameters[i], out properties, out propertiesLd3);
                            if (!string.IsNullOrEmpty(properties))
                            {
                                data.Add("Properties", properties);
                            }
                            if (!string.IsNullOrEmpty(propertiesLd3))
                            {
                                data.Add("LD3Properties", propertiesLd3);
                            }
                            CreateObjectRequest paramRequest =
                                new CreateObjectRequest(EntityName.FILTERPARAMETER, Container, User, data);
                            paramRequest.Hints.NonParameterized = true;
                            paramRequest.Hints.SkipRangeCheck = true;
                            paramRequest.Execute(this);
                        }
                    }
                    
                }
           
                // Reached only after the filter and every parameter record were created without an
                // exception.
                Container.DataManager.CommitTransaction(transaction);
            }
            // Response is the ID of the FILTER record, not the RefID used to key its parameters.
            Response = filterId;
        }

        /// <summary>
        /// Возвращает condition - в виде элемента из TransWin, с преобразованными спец. символами
        /// </summary>
        /// <param name="conditions">См. выше</param>
        /// <returns>См. выше (condition)</returns>
        private string BuildConditionText(List<FilterConditionInfo> conditions)
        {
            // Builds a FILTER_COND root with one FilterStr child per condition, in list order;
            // attribute values are escaped by the XML serializer when OuterXml is read.
            var doc = new XmlDocument();
            var filterCond = doc.CreateElement("FILTER_COND");
            for (int i = 0; i < conditions.Count; i++)
            {
                var ss = doc.CreateElement("FilterStr");
                // A RowNumber of -1 or less counts as unset, and the list index is used instead.
                // Example: row numbers -1, 5, -1 are stored as RowNum 0, 5 and 2.
                if (conditions[i].RowNumber > -1)
                {
                    XmlUtils.AddAttribute(doc, ss, "RowNum", conditions[i].RowNumber.ToString(), log);
                }
                else
                {
                    XmlUtils.AddAttribute(doc, ss, "RowNum", i.ToString(), log);
                }
                XmlUtils.AddAttribute(doc, ss, "TableName", conditions[i].TableName, log);
                XmlUtils.AddAttribute(doc, ss, "ColumnName", conditions[i].ColumnName, log);
                XmlUtils.AddAttribute(doc, ss, "RelOperID", ((int)(conditions[i].RelOperID)).ToString(), log);
                // For Between and NotBetween, ValueType and ValueData are always written as "0",
                // and the condition's own value fields are ignored.
                if (conditions[i].RelOperID == RelativeOperation.Between || conditions[i].RelOperID == RelativeOperation.NotBetween)
                {
                    XmlUtils.AddAttribute(doc, ss, "ValueType", "0", log);
                    XmlUtils.AddAttribute(doc, ss, "ValueData", "0", log);
                }
                else
                {
                    XmlUtils.AddAttribute(doc, ss, "ValueType", ((int)(conditions[i].ValueType)).ToString(), log);
                    XmlUtils.AddAttribute(doc, ss, "ValueData", conditions[i].ValueData, log);
                }
                // LogOperID links a row to the next one, so the last row gets none; with three
                // conditions only rows 0 and 1 carry it.
                if (i != conditions.Count - 1)
                {
                    XmlUtils.AddAttribute(doc, ss, "LogOperID", ((int)(conditions[i].LogOperID)).ToString(), log);
                }
                filterCond.AppendChild(ss);
            }
            doc.AppendChild(filterCond);
            // An empty list would give only an empty FILTER_COND element, but Execute refuses that
            // case for condition filters.
            string res = doc.OuterXml;
            return res;
        }

        /// <summary>
        /// Преобразует текст SQL-фильтра в стандартный вид для хранения в БД
        /// </summary>
        /// <param name="text">См. выше</param>
        /// <returns>Текст условия фильтра для хранения в таблице FILTER</returns>
        private string BuildSQLConditionText(string text)
        {
            var doc = new XmlDocument();
            var filterCond = doc.CreateElement("FILTER_COND");
            var sqlTextElem = doc.CreateElement("SQLText");
            // Setting InnerText escapes <, > and & when OuterXml is produced, so the two Replace
            // calls below are needed to restore the comparison signs.
            sqlTextElem.InnerText = text;
            filterCond.AppendChild(sqlTextElem);
            doc.AppendChild(filterCond);
            // Only &gt; and &lt; are turned back into > and < after serialization.
            string res = doc.OuterXml.Replace("&gt;", ">").Replace("&lt;", "<"); 
            // Example: "a < 1 & b" is stored as <FILTER_COND><SQLText>a < 1 &amp;
            // b</SQLText></FILTER_COND>, with & still escaped.
            return res;
        }

        /// <summary>
        /// Builds two strings for one parameter: properties joins Key=value pairs with semicolons,
        /// one pair for each field that is set, and propertiesLd3 holds TypedParam=1 when
        /// TypedParam is true. Example: TableName "T", ListStyle 2, default AutoSearch,
        /// ShowFullPath -1, no InfoField and MultiSelect true give
        /// TableID='T';ListStyle=2;MultiSelect='Multi'.
        /// </summary>
        private void BuildFilterParameterProperties(FilterParameterInfo prm, out string properties, out string propertiesLd3)
        {
            properties = string.Empty;
            propertiesLd3 = string.Empty;

            // Becomes true after the first pair is written, so a semicolon goes between pairs but
            // never before the first one.
            bool needDelimiter = false;
            string tableID = prm.TableName;
            if (!string.IsNullOrEmpty(tableID))
            {
                properties += "TableID='" + tableID + "'";
                needDelimiter = true;
            }
            // ListStyle and ShowFullPath use -1 or less as unset; 0 and above are written as they
            // are.
            if (prm.ListStyle > -1)
            {
                if (needDelimiter)
                {
                    properties += ";";
                }
                properties += "ListStyle=" + prm.ListStyle;
                needDelimiter = true;
            }
            // AutoSearch is written under the KeyPressMode key as its integer value, and only when
            // it is not Default.
            if (prm.AutoSearch != FilterAutoSearchMode.Default)
            {
                if (needDelimiter)
                {
                    properties += ";";
                }
                properties += "KeyPressMode=" + (int)(prm.AutoSearch);
                needDelimiter = true;
            }
            if (prm.ShowFullPath > -1)
            {
                if (needDelimiter)
                {
                    properties += ";";
                }
                properties += "ShowFullPath=" + prm.ShowFullPath;
                needDelimiter = true;
            }
            if (!string.IsNullOrEmpty(prm.InfoField))
            {
                if (needDelimiter)
                {
                    properties += ";";
                }
                properties += "InfoField='" + prm.InfoField + "'";
                needDelimiter = true;
            }
            if (prm.MultiSelect)
            {
                if (needDelimiter)
                {
                    properties += ";";
                }
                properties += "MultiSelect='Multi'";
                needDelimiter = true;
            }
            //LD 3 properties
            needDelimiter = false;
            if (prm.TypedParam)
            {
                propertiesLd3 += "TypedParam=1";
                needDelimiter = true;
            }
        }

        /// <summary>
        /// Maps the five listed control classes to strings equal to their enum names; any other
        /// value returns an empty string, which Execute treats as no control class.
        /// </summary>
        private string GetControlClassType(ControlClassType ct)
        {
            switch (ct)
            {
                case ControlClassType.TLDLblEdit:
                    return "TLDLblEdit";
                case ControlClassType.TLDLblEditDate:
                    return "TLDLblEditDate";
                case ControlClassType.TLDLblComboBox:
                    return "TLDLblComboBox";
                case ControlClassType.TLDLblEditBtn:
                    return "TLDLblEditBtn";
                case ControlClassType.TLDLblDateTimeEdit:
                    return "TLDLblDateTimeEdit";
            }//switch
            return string.Empty;
        }        
        
    }
}
