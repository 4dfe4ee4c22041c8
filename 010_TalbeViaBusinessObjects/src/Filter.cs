/*
 * Represents a stored search filter as a business object whose conditions, parameters, name, SQL
 * text, table and owner live in a FilterData instance read from and written back through
 * DataSource. The constructors start with an empty FilterData so the property getters work before
 * loading. Load replaces it from the server for existing objects, and SaveObject either updates or
 * creates the record depending on the object state. Helpers turn server rows into condition and
 * parameter descriptors, link parameter-valued conditions to parameters by number, and query the
 * FILTER entity for name uniqueness and default-name numbering.
 */
using System;
using System.Collections.Generic;
using TalbeVia.BusinessObjects.Base;
using System.Linq;
using TalbeVia.BusinessObjects.Utils;
using System.Data;
using System.IO;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.Common.Client.ApiInterfaces;
using TalbeVia.Common.Interfaces.Exceptions;
using TalbeVia.GuiBase;
using TalbeVia.Common.Interfaces.CommonTypes;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.Repository;
using static TalbeVia.DataLayer.DataManager;
using TalbeVia.Common.Interfaces;

namespace TalbeVia.BusinessObjects
{
    [EntityName("FILTER")]
    public class Filter : ObjectList, INewArchitecture
    {
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        public enum ImportFilterResult
        {
            OkFilter,
            ErrFilterFormat,
            WrnFilterChanged
        }
        /// <summary>
        /// Holds all filter content. The getters below read through it and fall back to null, empty
        /// string, false or 0 when it is null.
        /// </summary>
        private FilterData _filterData;        
        public Filter(DataRow objectData): base(objectData)
        {
            log.Debug("Конструктор, принимающий строку данных");
            // Both constructors run this after the base constructor, so a new Filter holds an
            // empty FilterData rather than null until Load fetches the stored one.
            InitializeFilter();
        }
        
        public Filter(long objectID) : base(objectID) 
        {
            log.Debug("Конструктор, принимающий идентификатор GUID");
            InitializeFilter();
        }
        
        protected override IModifiableRuntimeObjectList GetContainerList(string childName, string entityName)
        {
            log.Debug(" GetContainerList");
            // Only requests for this object's own entity type are served. For any other entity,
            // null is returned to the base class as "no container list".
            if (entityName != ObjectType)
                return null;

            return VocabulariesLists.Instance[childName].Cast<IModifiableRuntimeObjectList>(true);
        }

        protected override string ListName
        {
            // Child list name that the ObjectList base works with for this entity.
            get { return "FILTERPARAMETERS"; }
        }

        private bool _isNeedStoring = false;
        public bool IsNeedStoring
        {
            set { _isNeedStoring = value; }
            get { return _isNeedStoring; }
        }
        
        public List<FilterConditionInfo> Conditions
        {
            get
            {
                // Conditions and Parameters return null, not an empty list, when no FilterData is
                // held.
                if (_filterData != null)
                    return _filterData.Conditions;
                else
                    return null;
            }
        }
        
        public List<FilterParameterInfo> Parameters
        {
            get
            {
                if (_filterData != null)
                    return _filterData.Parameters;
                else
                    return null;
            }
        }
        
        public long FilterID
        {
            get
            {
                if (_filterData != null)
                    return _filterData.ID;
                else
                    return 0;
            }
        }
        
        public string DisplayedName
        {
            get
            {
                // Null and empty names both come back as String.Empty, so this getter never yields
                // null.
                if (_filterData != null)
                    return (String.IsNullOrEmpty(_filterData.FilterName)) ? String.Empty : _filterData.FilterName;
                else
                    return String.Empty;
            }
            set
            {
                _filterData.FilterName = value;
            }
        }
        
        public bool IsSql
        {
            get
            {
                if (_filterData != null)
                    return _filterData.IsSQL;
                else
                    return false;
            }
            set
            {
                _filterData.IsSQL = value;
            }
        }
        
        public bool IsPersonal
        {
            get
            {
                if (_filterData != null)
                    return _filterData.IsPersonal;
                else
                    return false;
            }
            set
            {
                _filterData.IsPersonal = value;
            }
        }
        
        public long OwnerID
        {
            get
            {
                if (_filterData != null)
                    return _filterData.OwnerID;
                else
                    return 0;
            }
            set
            {
                _filterData.OwnerID = value;
            }
        }
        
        public string Description
        {
            get
            {
                if (_filterData != null)
                    return (String.IsNullOrEmpty(_filterData.Description)) ? String.Empty : _filterData.Description;
                else
                    return String.Empty;
            }
            set
            {
                _filterData.Description = value;
            }
        }
        
        public string SQLText
        {
            get
            {
                if (_filterData != null)
                    return (String.IsNullOrEmpty(_filterData.SQLText)) ? String.Empty : _filterData.SQLText;
                else
                    return String.Empty;
            }
            set
            {
                _filterData.SQLText = value;
            }
        }
        
        public long TableID
        {
            get
            {
                if (_filterData != null)
                {
                    // A positive TableID in FilterData wins. Otherwise the value is taken from the
                    // object's TableID attribute and cached into FilterData, so later reads and
                    // SaveObject see it. Without FilterData the attribute is read each time and
                    // nothing is cached.
                    if (_filterData.TableID > 0)
                        return _filterData.TableID;
                    else
                    {
                        //Backward-compatibility issue
                        _filterData.TableID = Attributes.GetLong("TableID");
                        return _filterData.TableID;
                    }
                }
                else
                    return Attributes.GetLong("TableID");
            }
            set
            {
                _filterData.TableID = value;
            }
        }
        
        /// <summary>
        /// Свойство возвращает номер N для названия фильтра по умолчанию "Новый фильтр N", 
        /// где N - число фильтров, соответствующих условиям выборки 
        /// и существующих в текущем разделе, увеличенное на единицу.
        /// </summary>
        public string CurrentFilterNumber
        {
            get
            {
                // Builds an AND group: the name must be LIKE the localized new-filter prefix
                // followed by a space and anything, and, when this filter has a table, TableID
                // must equal it. The group is serialized and sent to GetObjectsList for FILTER.
                var gr = new GroupConstraint(ConstraintGroups.And);
                IEntity e = GetEntity("FILTER");
                IAttribute at = e.GetAttribute("Name");

                // Получить все фильтры с именем "Новый фильтр..."
                var cond = new AttributeConstraint(ConstraintOperations.Like, at, TalbeViaResourceManager.Instance.GetString("FormsGroup", "NewFilter") + " %",   true);

                gr.AddSubConstraint(cond);

                decimal currentTableID = TableID;
                // Without a positive TableID no table condition is added, so the count spans
                // default-named filters of every table.
                if (currentTableID > 0)
                {
                    IAttribute atT = e.GetAttribute("TableID");
                    var condT = new AttributeConstraint(ConstraintOperations.Equal, atT, currentTableID,   true);
                    gr.AddSubConstraint(condT);
                }

                string cond1 = ConstraintSaver.ConstraintSave(gr);
                var dht = BusinessObject.DataSource.GetObjectsList("FILTER", -1, -1, GroupAttributes.Main, null, cond1, null);

                if (dht.Tables[0] != null)
                {
                    // Example: three stored filters match, so the result is "4". This filter
                    // itself is counted too if it is already stored under such a name.
                    int nextInSheafNumber = dht.Tables[0].Rows.Count + 1;
                    string nextInSheaf = nextInSheafNumber.ToString();
                    return nextInSheaf;
                }
                return "1"; //на случай совсем внештатной ситуации, чтобы не возвращать NULL
            }
        }

        public override void Load(ILoadSchema loadSchema, IConstraint constraint, bool sync, EventHandler<AsyncLoadEventArgs> asyncCallback, object asyncState)
        {
            // A New object has no server record yet, so loading is skipped with a warning and the
            // current FilterData is kept.
            if (State == ObjectState.New)
            {
                log.WarnFormat(" Load(ILoadSchema loadSchema, IConstraint constraint, bool sync): вызвана загрузка для нового объекта. id={0}, entity {1}", ModelKey, EntityName);
            }
            else
            {
                base.Load(loadSchema, constraint, sync, asyncCallback, asyncState);
                // FilterData is fetched by ID after the base load and replaces whatever instance
                // was held before.
                _filterData = DataSource.GetFilter(ID);
            }
        }

        public void Load()
        {
            // Does nothing when the object is already in Tree mode. Otherwise it loads the Tree
            // attribute group synchronously, with no constraint and no callback.
            if (IsInMode(GroupAttributes.Tree.ToString()))
                return;

            LoadSchema loadSchema = new LoadSchema(GroupAttributes.Tree);
            Load(loadSchema, null, true, null, null);
        }

        public override void SaveObject()
        {
            try
            {
                // Existing filters are updated by ID. New ones are created, and a positive ID
                // returned by the server is stored as a temporary ID attribute.
                if (State != ObjectState.New)
                {
                    DataSource.UpdateFilter(ID, _filterData);
                }
                else
                {
                    long newID = DataSource.CreateFilter(_filterData);
                    if (newID > 0)
                        SetTempAttribute("ID", newID);
                }
                // State becomes Unchanged only after the server call succeeds. On failure the
                // exception is logged and rethrown, leaving the state as it was.
                State = ObjectState.Unchanged;
            }
            catch (Exception e)
            {
                log.Error("Ошибка при сохранении фильтра: ", e);
                throw;
            }
        }

        public void DeleteFilter()
        {
            try
            {
                DataSource.DeleteFilter(ID);
            }
            catch (OperationDeniedException e)
            {
                // The user sees the text after the first period of the server message: "Denied.
                // Filter is in use" becomes "Filter is in use". With no period, IndexOf gives -1
                // and the whole message is shown. Denied deletions end here without rethrowing,
                // while other errors propagate.
                int from = e.Message.IndexOf(".");
                string userMessage = e.Message.Substring(from + 1).Trim();
                BusinessLayerContext.ShowUserMessage(null, new OperationResult(MessageType.Information, userMessage, OperationResult.MessageButtonsType.OK));
            }
            catch (Exception e)
            {
                log.Error("Ошибка при удалении фильтра: ", e);
                throw;
            }
        }

        /// <summary>
        /// Метод связан с текущим конструктором: вызывая конструктор, нужно сразу инициализировать класс Filter
        /// </summary>
        private void InitializeFilter()
        {
            _filterData = new FilterData();
        }

        /// <summary>
        /// Метод из строки данных создает класс FilterConditionInfo - описание условия фильтра. 
        /// </summary>
        /// <param name="rowNum">Номер записи в таблице FILTERCONDITIONS. Нумерация записей должна начинаться с единицы</param>
        /// <param name="row">строка данных, пришедшая с сервера</param>
        public FilterConditionInfo CreateCondition(int rowNum, DataRow row)
        {
            FilterConditionInfo condition = new FilterConditionInfo();
            condition.RowNumber = rowNum;
            // An empty string counts as missing, like DBNull. A missing TableName keeps the
            // default. A missing ColumnName or RelOperID is only logged, and the condition is
            // still returned.
            if (row["TableName"] != DBNull.Value && !String.IsNullOrEmpty(row["TableName"].ToString()))
                condition.TableName = row["TableName"].ToString();
            if (row["ColumnName"] != DBNull.Value && !String.IsNullOrEmpty(row["ColumnName"].ToString()))
                condition.ColumnName = row["ColumnName"].ToString();
            else
                log.Error("Попытка сохранить условие фильтра с незаполненным поисковым реквизитом!");
            if (row["RelOperID"] != DBNull.Value && !String.IsNullOrEmpty(row["RelOperID"].ToString()))
                condition.RelOperID = (RelativeOperation)Convert.ToInt32(row["RelOperID"]);
            else
                log.Error("Попытка сохранить условие фильтра с незаполненным типом условия!");
            // Blank and NotBlank take no operand, so the row's ValueType and ValueData are ignored
            // and forced to Value and an empty string.
            if (condition.RelOperID == RelativeOperation.Blank || condition.RelOperID == RelativeOperation.NotBlank)
            {
                condition.ValueType = OperandType.Value;
                condition.ValueData = String.Empty;
            }
            else
            {
                if (row["ValueType"] != DBNull.Value && !String.IsNullOrEmpty(row["ValueType"].ToString()))
                    condition.ValueType = (OperandType)Convert.ToInt32(row["ValueType"]);
                else condition.ValueType = OperandType.Value;
                if (row["ValueData"] != DBNull.Value && !String.IsNullOrEmpty(row["ValueData"].ToString()))
                    condition.ValueData = FilterHelper.TranslateDisplayedToInternalFormat(row["ValueData"].ToString(), condition, this);
                else condition.ValueData = String.Empty;
            }
            // A missing logical connector becomes None.
            if (row["LogOperID"] != DBNull.Value && !String.IsNullOrEmpty(row["LogOperID"].ToString()))
                condition.LogOperID = (LogicalOperation)Convert.ToInt32(row["LogOperID"]);
            else
                condition.LogOperID = LogicalOperation.None;
            return condition;
        }
        
        public FilterParameterInfo CreateParameter(DataRow paramRow)
        {
            FilterParameterInfo rez = new FilterParameterInfo();

            // A new filter has no database ID yet, so its parameters get -1 instead of FilterID.
            if (State != ObjectState.New)
                rez.FilterDatabaseID = FilterID;
            else
                rez.FilterDatabaseID = -1;

            // Each column is copied only when it is not DBNull. Absent columns leave
            // FilterParameterInfo's defaults in place.
            if (paramRow["FilterNumber"] != DBNull.Value)
                rez.Number = Convert.ToInt32(paramRow["FilterNumber"]);
            if (paramRow["Name"] != DBNull.Value)
                rez.PhysicalName = paramRow["Name"].ToString();
            if (paramRow["DisplayLabel"] != DBNull.Value)
                rez.DisplayLabel = paramRow["DisplayLabel"].ToString();
            if (paramRow["DataTypeID"] != DBNull.Value)
                rez.TypeDatabaseID = (DataType)Convert.ToInt32(paramRow["DataTypeID"]);
            if (paramRow["ControlClass"] != DBNull.Value)
            {
                // The ControlClass text is resolved to a control type by FilterHelper.
                rez.ControlClass = FilterHelper.GetControlClassType(paramRow["ControlClass"].ToString());
            }
            // The TableID column is kept as its string form in TableName.
            if (paramRow["TableID"] != DBNull.Value)
                rez.TableName = paramRow["TableID"].ToString();
            if (paramRow["ShowFullPath"] != DBNull.Value)
                rez.ShowFullPath = Convert.ToInt32(paramRow["ShowFullPath"]);
            if (paramRow["KeyPressMode"] != DBNull.Value)
                rez.AutoSearch = (FilterAutoSearchMode)paramRow.AsInt("KeyPressMode");
            // Any positive MultiSelect value turns multi-select on. Zero or a negative value
            // leaves it off.
            if (paramRow["MultiSelect"] != DBNull.Value)
                rez.MultiSelect = paramRow.AsInt("MultiSelect") > 0;
            if (paramRow["ListStyle"] != DBNull.Value)
                rez.ListStyle = Convert.ToInt32(paramRow["ListStyle"]);
            if (paramRow["InfoField"] != DBNull.Value)
                rez.InfoField = paramRow["InfoField"].ToString();
            rez.TypedParam = true;
            return rez;
        }
        
        public bool CheckForSheafs()
        {
            bool rez = false;
            if (_filterData == null || _filterData.Conditions == null)
                return false;

            // Returns true as soon as a Parameter-valued condition refers to an existing parameter
            // by number. ValueData is parsed as an integer; text that fails to parse yields 0 and
            // is skipped, like an explicit 0. Example: ValueData "2" with a parameter whose Number
            // is 2 gives true.
            foreach (FilterConditionInfo cond in _filterData.Conditions)
            {
                if (cond.ValueType != OperandType.Parameter)
                    continue;
                int paramNum;
                Int32.TryParse(cond.ValueData, out paramNum);
                if (paramNum != 0)
                {
                    rez = _filterData.Parameters.Any(param => param.Number == paramNum);
                    if (rez) break;
                }
            }
            return rez;
        }
        
        public bool IsLoaded()
        {
            return _filterData != null;
        }
        
        public void ExportInXML(StreamWriter sw)
        {
            Data.WriteXml(sw);
        }
        
        public ImportFilterResult ImportFromXML(StreamReader sr, bool checkChanges)
        {
            return ImportFilterResult.OkFilter;
        }

        /// <summary>
        /// Метод проверяет есть ли фильтр с данным именем в таблице FILTER
        /// </summary>
        /// <param name="name">Имя фильтра (поле NAME в таблице FILTER)</param>
        /// <returns>True если фильтра с таким именем нет (в данном разделе)</returns>
        public bool IsSameName(string name, int newOwnerId)
        {
            IEntity ent = SessionContext.CurrentContext.RepositoryManager.CurrentRepository.GetEntity("FILTER");
            IAttribute atId = ent.GetAttribute("ID");
            IAttribute atTable = ent.GetAttribute("TableID");
            IAttribute atName = ent.GetAttribute("Name");
            IAttribute atOwner = ent.GetAttribute("OwnerID");

            // Counts FILTER rows that are not this object (by UID), have this exact name, the same
            // TableID and the given owner. A zero owner id switches the owner test to matching a
            // null OwnerID instead of equality.
            AttributeConstraint ac1 = new AttributeConstraint(ConstraintOperations.NotEqual, atId, UID, true, true);//не этот фильтр
            AttributeConstraint ac2 = new AttributeConstraint(ConstraintOperations.Equal, atName, name, false, true);//только с таким именем
            AttributeConstraint ac3 = new AttributeConstraint(ConstraintOperations.Equal, atTable, TableID, true, true);//только для данного раздела
            AttributeConstraint ac4 = new AttributeConstraint(newOwnerId == 0 ? ConstraintOperations.IsNull : ConstraintOperations.Equal, atOwner, newOwnerId, true, true);//только его владельца

            GroupConstraint gc = new GroupConstraint(ConstraintGroups.And, ac1, ac2, ac3, ac4); //потому что только если повтор

            int cnt = SessionContext.CurrentContext.DataSource.GetObjectsCount(ent.Name, ConstraintSaver.ConstraintSave(gc));
            // Zero matches means the name is free, so the result is true. Any duplicate gives
            // false.
            return cnt == 0;
        }
        
        public List<FilterConditionInfo> SelectedConditions(int paramNumber)
        {
            // Selects conditions whose ValueType is Parameter and whose ValueData equals the
            // number's decimal text exactly, so 3 matches "3" but not "03". Unlike CheckForSheafs,
            // no integer parsing is done here.
            return _filterData.Conditions.Where(cond => cond.ValueType == OperandType.Parameter && cond.ValueData == paramNumber.ToString()).ToList();
        }
    }
}
