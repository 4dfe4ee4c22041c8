/*
 * Rewrites an existing filter and brings its stored parameters in line with the client's list, all
 * within one transaction. Execute checks the FilterData as the create path does. Unless the user
 * already holds the lock on the filter, it checks the EDITFILTER right, takes the lock, and
 * releases it again before the commit. It updates Name, IsSQL, ConditionText and Comments of the
 * FILTER record, reads the stored FILTERPARAMETER rows by the filter's InternalFilterID, and lets
 * CheckFilterParameters split the parameters into deletes, updates and creates, run in that order.
 * The filter is then removed from the DataManager's cache and the transaction committed.
 */
using System.Xml;
using log4net;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Common.Interfaces.Exceptions;
using TalbeVia.Server.Constants;
using TalbeVia.Server.DataLayer;
using TalbeVia.Server.Processing.BusinessRequest;
using TalbeVia.Server.Repository;
using TalbeVia.Server.Repository.Constraints;
using TalbeVia.Server.Repository.Interfaces;
using System;
using System.Collections.Generic;
using System.Data;
using System.Reflection;

namespace TalbeVia.Server.Processing
{
    public class UpdateFilterRequest : WriteRequest
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Keys the FILTER record, the lock and the cache entry; parameter rows are keyed by
        /// _filter.InternalFilterID instead.
        /// </summary>
        private readonly int _filterID;
        protected readonly FilterData _filter;

        /// <summary>
        /// Hands EDITFILTER and the filter ID to the base request; the same operation ID is used
        /// for the rights check and for the parameter deletes.
        /// </summary>
        public UpdateFilterRequest(IObjectContainer container, IUserData user, int filterID, FilterData filter)
            : base(container, user, OperationID.EDITFILTER, filterID)
        {
            TreatNullAsDbNull = true;
            _filterID = filterID;
            _filter = filter;
        }

        /// <summary>
        /// Sets no Response. Throws ServerException for a null filter or a condition filter with no
        /// conditions, AccessDeniedException without the EDITFILTER right, LockException when
        /// locking or unlocking fails, and OperationDeniedException when new parameters would be
        /// added to a filter that IsFilterUseInAutoFillFolder reports as in use.
        /// </summary>
        public override void Execute()
        {
            if (_filter != null)
            {
                log.DebugFormat("UpdateFilterRequest, вход. Conditions {0} Parameters {1}",
                    _filter.Conditions.Count,
                    _filter.Parameters.Count);
            }
            else
            {
                log.DebugFormat("UpdateFilterRequest, вход, _filter==null");
                throw new ServerException("Нет данных для сохранения фильтра", log);
            }
            // An SQL filter may have no conditions; only a condition filter needs at least one.
            if (!_filter.IsSQL)
            {
                if (_filter.Conditions.Count < 1)
                {
                    throw new ServerException("Нет данных для сохранения фильтра. В фильтре нет ни одного условия", log);
                }
            }

            IServerRepository repository = Container.DataManager.RepositoryManager.CurrentRepository;

            // The direct updates and the nested delete, read and create requests all run with this
            // request as parent, and the commit is the final step, so any exception thrown on the
            // way leaves the transaction uncommitted.
            using (ITransactionEntry transaction = Container.DataManager.CreateTransaction())
            {
                string entityName = EntityName.FILTER;
                IServerEntity entity = repository.GetEntity(entityName);

                // A lock the user already holds is reused: no rights check, no new lock and no
                // unlock at the end, so the caller's lock survives this update.
                bool wasLocked = Container.DataManager.IsMyLock(_filterID, User.ID, entity, transaction);
                if (!wasLocked)
                {
                    // Rights are checked before locking, so a user without EDITFILTER never takes
                    // the lock.
                    if (!Container.DataManager.CheckOper(
                        OperationID.EDITFILTER,
                        User.SessionID, _filterID,
                        transaction))
                    {
                        throw new AccessDeniedException(
                            log,
                            "Пользователь с ID = {0} не имеет права выполнять операцию с ID = {1}",
                            User.ID,
                            OperationID.EDITFILTER);
                    }
                    // A failed lock aborts before anything is written.
                    if (!Container.DataManager.Lock(_filterID, User.ID, transaction))
                    {
                        throw new LockException(log, "Пользователь с ID = {0} не смог заблокировать фильтр с ID = {1}",
                            User.ID, _filterID);
                    }
                }
                // Restricts the update to the row whose single model key equals _filterID.
                var condition = new Dictionary<string, object>();
                condition.Add(entity.SingleModelKey.Name, _filterID);

                var data = new Dictionary<string, object>();
                string sqlText, conditionText;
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
                // Comments is always written, as an empty string when there is no description, so
                // an update clears an earlier comment; owner and table are not part of the update.
                data.Add("Comments", string.IsNullOrEmpty(_filter.Description) ? string.Empty : _filter.Description);
                var query = new WriteQuery(entity, null);
                BuildUpdateQuery(query, data, condition, null);
                query.SetHints(Hints);
                // Unlike the create path, the FILTER row is written directly through
                // SimpleDataLoader inside the transaction, with this request's Hints applied.
                SimpleDataLoader.UpdateData(Container.DataManager, query, transaction, User);

                // Starts empty, so when the read returns nothing there is no FILTERPARAMETER
                // table, and the check below skips all parameter changes.
                DataSet paramSet = new DataSet();
                // Example: an InternalFilterID of 7 gives <CONSTRAINTS><EQUAL field="ID"
                // value="7"/></CONSTRAINTS>, which selects every stored parameter of that filter.
                string paramConstraint =
                    String.Format("<CONSTRAINTS><EQUAL field=\"ID\" value=\"{0}\"/></CONSTRAINTS>",
                                              _filter.InternalFilterID);
                GetObjectsListRequest subRequest = new GetObjectsListRequest(
                    Container, User,
                    EntityName.FILTERPARAMETER, -1, -1, GroupAttributes.All, null, paramConstraint, false);
                subRequest.Execute(this);
                string paramResponse = (string)subRequest.Response;
                if (!String.IsNullOrEmpty(paramResponse))
                {
                    paramSet = DataSerializer.DeserializeDataSet(paramResponse);
                }
                else
                {
                    log.Warn("Не удаётся произвести чтение параметров фильтра из базы");
                }
                // When this check fails, the FILTER record is still updated, unlocked and
                // committed, with its parameters left untouched.
                if (paramSet != null && paramSet.Tables.Contains(EntityName.FILTERPARAMETER))
                {
                    List<FilterParameterInfo> parametersToCreate;
                    List<FilterParameterInfo> parametersToUpdate;
                    List<int> parametersToDelete;
                    // Matches client parameters to stored rows by Number and fills the three work
                    // lists.
                    CheckFilterParameters(_filter.Parameters, paramSet.Tables[0],
                        out parametersToCreate, out parametersToUpdate, out parametersToDelete);

                    // A filter reported as in use may have parameters changed or removed but gets
                    // no new ones; the check runs before any parameter write, though after the
                    // FILTER update in the same transaction.
                    if (DeleteFilterRequest.IsFilterUseInAutoFillFolder(Container.DataManager, Container.DataManager.RepositoryManager, _filter.InternalFilterID) && parametersToCreate.Count > 0)
                    {
                        throw new OperationDeniedException("wrnUpdateDocumentFolderFilter", log);
                    }
                    // Deletes run first, each addressing one row by the compound key of
                    // InternalFilterID and parameter Number.
                    if (parametersToDelete.Count > 0)
                    {
                        for (int i = 0; i < parametersToDelete.Count; i++)
                        {
                            CompoundKey key = new CompoundKey(_filter.InternalFilterID, parametersToDelete[i]);
                            DeleteMultikeyObjectRequest delRequest =
                                new DeleteMultikeyObjectRequest(EntityName.FILTERPARAMETER, key, Container, User,
                                    OperationID.EDITFILTER);
                            delRequest.Hints.SkipRangeCheck = true;
                            delRequest.Execute(this);
                        }
                    }
                    // Each update matches on the first two model keys of FILTERPARAMETER, filled
                    // with InternalFilterID and Number, so Number itself is never rewritten.
                    if (parametersToUpdate.Count > 0)
                    {
                        for (int i = 0; i < parametersToUpdate.Count; i++)
                        {
                            string entParamName = EntityName.FILTERPARAMETER;
                            IServerEntity prmEntity = repository.GetEntity(entParamName);
                            var paramCondition = new Dictionary<string, object>();
                            paramCondition.Add(prmEntity.ModelKeys[0].Name, _filter.InternalFilterID);
                            paramCondition.Add(prmEntity.ModelKeys[1].Name, parametersToUpdate[i].Number);
                            // DisplayLabel, ControlClass, Properties and LD3Properties are left
                            // out of the update when empty, rather than written as empty values.
                            data = new Dictionary<string, object>();
                            data.Add("Name", parametersToUpdate[i].PhysicalName);
                            if (!string.IsNullOrEmpty(parametersToUpdate[i].DisplayLabel))
                            {
                                data.Add("DisplayLabel", parametersToUpdate[i].DisplayLabel);
                            }
                            data.Add("DataTypeID", (int)(parametersToUpdate[i].TypeDatabaseID));
                            string controlClassName = GetControlClassString(parametersToUpdate[i].ControlClass);
                            if (!string.IsNullOrEmpty(controlClassName))
                            {
                                data.Add("ControlClass", controlClassName);
                            }
                            string properties, propertiesLd3;
                            BuildFilterParameterProperties(parametersToUpdate[i], out properties, out propertiesLd3);
                            if (!string.IsNullOrEmpty(properties))
                            {
                                data.Add("Properties", properties);
                            }
                            if (!string.IsNullOrEmpty(propertiesLd3))
                            {
                                data.Add("LD3Properties", propertiesLd3);
                            }
                            query = new WriteQuery(prmEntity, null);
                            BuildUpdateQuery(query, data, paramCondition, null);
                            query.SetHints(Hints);
                            SimpleDataLoader.UpdateData(Container.DataManager, query, transaction, User);
                        }
                    }
                    // New parameters are inserted last through nested requests, with ID set to
                    // InternalFilterID, the same key used by the read and the deletes.
                    if (parametersToCreate.Count > 0)
                    {
                        for (int i = 0; i < parametersToCreate.Count; i++)
                        {
                            // A new dictionary for each parameter, so keys from the previous write
                            // cannot carry over, where Dictionary.Add would throw on a repeated
                            // key.
                            data = new Dictionary<string, object>();
                            data.Add("ID", _filter.InternalFilterID);
                            data.Add("Number", parametersToCreate[i].Number);
                            data.Add("Name", parametersToCreate[i].PhysicalName);
                            if (!string.IsNullOrEmpty(parametersToCreate[i].DisplayLabel))
                            {
                                data.Add("DisplayLabel", parametersToCreate[i].DisplayLabel);
                            }
                            data.Add("DataTypeID", (int)(parametersToCreate[i].TypeDatabaseID));
                            string controlClassName = GetControlClassString(parametersToCreate[i].ControlClass);
                            if (!string.IsNullOrEmpty(controlClassName))
                            {
                                data.Add("ControlClass", controlClassName);
                            }
                            string properties, propertiesLd3;
                            BuildFilterParameterProperties(parametersToCreate[i], out properties, out propertiesLd3);
                            if (!string.IsNullOrEmpty(properties))
                            {
                                data.Add("Properties", properties);
                            }
                            if (!string.IsNullOrEmpty(propertiesLd3))
                            {
                                data.Add("LD3Properties", propertiesLd3);
                            }
                            CreateObjectRequest request = 
                                new CreateObjectRequest(EntityName.FILTERPARAMETER, Container, User, data);
                            request.Hints.NonParameterized = true;
                            request.Execute(this);
                        }
                    }
                }
                // Only a lock taken by this call is released, and this happens before the commit;
                // if the release fails, the LockException skips the commit.
                if (!wasLocked)
                {
                    if (!Container.DataManager.Unlock(_filterID, User.ID, transaction))
                    {
                        throw new LockException(log, "Пользователь с ID = {0} не смог снять блокировку с фильтра с ID = {1}",
                            User.ID, _filterID);
                    }
                }
                // clear filter cache
                Container.DataManager.RemoveFilterFromCache(_filterID);

                // The cache entry has already been removed by this point, so it is dropped even if
                // the commit itself fails.
                Container.DataManager.CommitTransaction(transaction);
            }
        }

        /// <summary>
        /// Возвращает condition - в виде элемента из TransWin, с преобразованными спец. символами
        /// </summary>
        /// <param name="conditions">См. выше</param>
        /// <returns>См. выше (condition)</returns>
        private string BuildConditionText(List<FilterConditionInfo> conditions)
        {
            // Same XML layout as CreateFilterRequest.BuildConditionText, except that RowNum is
            // always the list index.
            var doc = new XmlDocument();
            var filterCond = doc.CreateElement("FILTER_COND");
            for (int i = 0; i < conditions.Count; i++)
            {
                var ss = doc.CreateElement("FilterStr");
                // Example: conditions whose RowNumber values are 5, 2 and 9 are stored as RowNum
                // 0, 1 and 2.
                XmlUtils.AddAttribute(doc, ss, "RowNum", i.ToString(), log);
                XmlUtils.AddAttribute(doc, ss, "TableName", conditions[i].TableName, log);
                XmlUtils.AddAttribute(doc, ss, "ColumnName", conditions[i].ColumnName, log);
                XmlUtils.AddAttribute(doc, ss, "RelOperID", ((int)(conditions[i].RelOperID)).ToString(), log);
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
                // The last row gets no LogOperID because there is no following row to link to.
                if (i != conditions.Count - 1)
                {
                    XmlUtils.AddAttribute(doc, ss, "LogOperID", ((int)(conditions[i].LogOperID)).ToString(), log);
                }
                filterCond.AppendChild(ss);
            }
            doc.AppendChild(filterCond);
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
            // InnerText escapes <, > and &; since only the first two are turned back, & stays
            // stored as &amp;.
            sqlTextElem.InnerText = text;
            filterCond.AppendChild(sqlTextElem);
            doc.AppendChild(filterCond);
            // Only &gt; and &lt; are turned back into > and <. Example: "a > 1" is stored as
            // <FILTER_COND><SQLText>a > 1</SQLText></FILTER_COND>.
            string res = doc.OuterXml.Replace("&gt;", ">").Replace("&lt;", "<"); 
            return res;
        }
   

      
        /// <summary>
        /// Сравнивает входные параметры с параметрами, которые уже есть в БД.
        /// Формирует три списка параметров: для добавления, обновления и удаления в БД
        /// </summary>
        /// <param name="paramsFromClient">Входные параметры (передаются с клиента)</param>
        /// <param name="paramsFromDatabase">Параметры от базы данных (запись в таблице FILTERPARAM)</param>
        /// <param name="paramsToCreate">Параметры для создания</param>
        /// <param name="paramsToUpdate">Параметры для обновления</param>
        /// <param name="paramsToDelete">Параметры для удаления</param>
        private void CheckFilterParameters(List<FilterParameterInfo> paramsFromClient, 
            DataTable paramsFromDatabase,
            out List<FilterParameterInfo> paramsToCreate,
            out List<FilterParameterInfo> paramsToUpdate,
            out List<int> paramsToDelete)
        {
            // All three lists are created before the early return, so the caller always gets
            // non-null lists, possibly empty.
            paramsToCreate = new List<FilterParameterInfo>();
            paramsToUpdate = new List<FilterParameterInfo>();
            paramsToDelete = new List<int>();
            // Nothing to compare when both sides are empty.
            if ((paramsFromClient.Count == 0) && (paramsFromDatabase.Rows.Count == 0))
            {
                return;
            }
            // A working copy: each client parameter matched to a stored row is removed from it,
            // and whatever remains at the end goes to the create list, while the caller's list
            // stays unchanged.
            List<FilterParameterInfo> paramsStage = new List<FilterParameterInfo>(paramsFromClient);
            foreach (DataRow rowFromDatabase in paramsFromDatabase.Rows)
            {
                int numParam = 0;
                // A Number stored as a Guid is turned into the int used for matching through
                // GuidHelper.ConvertToInt; any other value goes through Convert.ToInt32.
                if (rowFromDatabase["Number"] is Guid)
                {
                    numParam = GuidHelper.ConvertToInt((Guid)rowFromDatabase["Number"]);
                }
                else
                {
                    numParam = Convert.ToInt32(rowFromDatabase["Number"]);
                }
                // Stored rows with no Number or no Name are ignored, neither updated nor deleted.
                if ((rowFromDatabase["Number"] != DBNull.Value) 
                    && (rowFromDatabase["Name"] != DBNull.Value))
                {
                    // Once every client parameter has been matched, each remaining stored row goes
                    // straight to the delete list.
                    if (paramsStage.Count == 0)
                    {
                        paramsToDelete.Add(numParam);
                        continue;
                    }
                    bool flagPresent = false;
                    // The first client parameter with the same Number wins; a duplicate Number on
                    // the client side stays in paramsStage and ends up in the create list.
                    for (int i = 0; i < paramsStage.Count; i++)
                    {
                        if (paramsStage[i].Number == numParam)
                        {
                            paramsToUpdate.Add(paramsStage[i]);
                            flagPresent = true;
                            break;
                        }
                    }
                    if (!flagPresent)
                    {
                        paramsToDelete.Add(numParam);
                    }
                    else
                    {
                        // Removes the parameter just added to paramsToUpdate, which is the one
                        // matched in this pass.
                        paramsStage.Remove(paramsToUpdate[paramsToUpdate.Count - 1]);
                    }
                }
            }//foreach (DataRow rowFromDatabase in paramsFromDatabase.Rows)
            // Example: stored Numbers 1 and 2 against client Numbers 2 and 3 give update [2],
            // delete [1] and create [3].
            foreach (FilterParameterInfo param in paramsStage)
            {
                paramsToCreate.Add(param);
            }
        } // CheckFilterParameters

        /// <summary>
        /// Builds the same two strings as the create path: semicolon-separated pairs for each field
        /// that is set, and TypedParam=1 in propertiesLd3. Example: only InfoField "Code" plus a
        /// non-default AutoSearch whose integer value is 1 give KeyPressMode=1;InfoField='Code'.
        /// </summary>
        private void BuildFilterParameterProperties(FilterParameterInfo prm, out string properties, out string propertiesLd3)
        {
            properties = string.Empty;
            propertiesLd3 = string.Empty;

            bool needDelimiter = false;
            string tableID = prm.TableName;
            if (!string.IsNullOrEmpty(tableID))
            {
                properties += "TableID='" + tableID + "'";
                needDelimiter = true;
            }
            // ListStyle and ShowFullPath use -1 or less as unset; 0 and above are written.
            if (prm.ListStyle > -1)
            {
                if (needDelimiter)
                {
                    properties += ";";
                }
                properties += "ListStyle=" + prm.ListStyle;
                needDelimiter = true;
            }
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
        /// Five control classes map to strings equal to their enum names; any other value yields an
        /// empty string, and then the ControlClass column is omitted.
        /// </summary>
        private string GetControlClassString(ControlClassType ct)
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
