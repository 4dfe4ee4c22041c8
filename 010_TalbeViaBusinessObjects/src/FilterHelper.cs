/*
 * Builds the DataTables that a filter editor binds to, and turns filter definitions into readable
 * text. TransformConditions and TransformParameters flatten a Filter's conditions and parameters
 * into the FILTERCONDITION and FILTERPARAMETERS tables. Condition values pass through
 * TranslateInternalToDisplayedFormat, so stored dates and numbers show in the current culture, and
 * the TranslateDisplayedToInternalFormat overloads do the reverse. Small fixed lookup tables are
 * filled from localized strings of the FormsGroup resource group. Column names, table names and
 * column types are resolved through a new AbstractTable for the filter's TableID, and
 * FindVocabularyForParameter maps a view name to a vocabulary child through the session's metadata
 * vocabularies.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using TalbeVia.BusinessObjects.Base;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.BusinessObjects.Interfaces.Queries;
using TalbeVia.BusinessObjects.Utils;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.GuiBase;
using TalbeVia.Repository;
using TalbeVia.Repository.Interfaces;
using log4net;
using Talbevia.Client.CommonTypes;

namespace TalbeVia.BusinessObjects
{
    /// <summary>
    /// Almost every member is static. The only instance member is the virtual
    /// FindVocabularyForParameter, so a subclass can replace the vocabulary lookup while still
    /// using the static helpers.
    /// </summary>
    public class FilterHelper
    {
        #region Fields

        /// <summary>
        /// These are relational-operator IDs for which a condition carries no operand.
        /// CreateValueTypes returns null for either one, so no operand kind is offered.
        /// </summary>
        public const int RelOperEmpty = 7;
        public const int RelOperNotEmpty = 8;
        /// <summary>
        /// These operand-type IDs are the same numbers that CreateValueTypes uses for its property
        /// (1), value (2) and parameter (3) rows.
        /// </summary>
        public const int ValueTypeProperty = 1;
        public const int ValueTypeValue = 2;
        public const int ValueTypeParameter = 3;

        /// <summary>
        /// These are culture-independent layouts for non-parameter date values stored in
        /// conditions. Both translation directions apply them with InvariantCulture, so day 7 of
        /// month 1 is always stored as 07.01 followed by a four-digit year, whatever the user's
        /// locale.
        /// </summary>
        private const string InternalDateFormat = "dd.MM.yyyy";
        /// <summary>
        /// Only DataType.DateTime uses this longer layout, which adds a 24-hour time part such as
        /// 14:05:00. Every other date-like type uses the date-only layout.
        /// </summary>
        private const string InternalDateTimeFormat = "dd.MM.yyyy HH:mm:ss";

        private static readonly ILog log = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

        #endregion

        #region Filter Converting To DataTable

        /// <summary>
        /// Returns one row per non-null condition, in list order. A null or empty Conditions list
        /// gives the empty table with all columns defined. filter itself must not be null, because
        /// Conditions and, for value operands, TableID are read from it.
        /// </summary>
        public static DataTable TransformConditions(Filter filter)
        {
            // Define table structure
            DataTable result = new DataTable();
            result.TableName = "FILTERCONDITION";
            result.Columns.Add("TableName");
            result.Columns.Add("ColumnName");
            // Only RelOperID has a numeric type. The other columns default to string, so the ints
            // assigned to them are stored as their text.
            result.Columns.Add("RelOperID", typeof(decimal));
            result.Columns.Add("ValueType");
            result.Columns.Add("ValueData");
            result.Columns.Add("LogOperID");

            List<FilterConditionInfo> items = filter.Conditions;
            if (items == null || items.Count == 0) return result;

            for (int i = 0; i < items.Count; i++)
            {
                // Null entries are skipped, so a row's position in the table can differ from its
                // index in the list.
                if (items[i] == null) continue;

                DataRow row = result.NewRow();
                row["TableName"] = items[i].TableName;
                row["ColumnName"] = items[i].ColumnName;
                row["RelOperID"] = (int)items[i].RelOperID;
                // A value of zero or less means the operand kind is unset. The cell then stays
                // DBNull instead of holding 0.
                if ((int)items[i].ValueType > 0) row["ValueType"] = (int)items[i].ValueType;
                if (!String.IsNullOrEmpty(items[i].ValueData))
                    row["ValueData"] = TranslateInternalToDisplayedFormat(items[i].ValueData, items[i], filter);
                // A logical operator of zero or less is left as DBNull. That is the same blank
                // that the ID 0 row added by CreateLogOper represents.
                if ((int)items[i].LogOperID > 0) row["LogOperID"] = (int)items[i].LogOperID;
                result.Rows.Add(row);
            }
            return result;
        }

        /// <summary>
        /// Returns one row per non-null parameter, in list order. The FILTER column is created but
        /// never assigned, so it is DBNull in every row. Optional fields are written only when set:
        /// TableID and InfoField when non-empty, ShowFullPath and ListStyle when not negative, and
        /// KeyPressMode when AutoSearch is not Default. A null or empty list gives the empty table.
        /// </summary>
        public static DataTable TransformParameters(List<FilterParameterInfo> parameters)
        {
            // Define table structure
            DataTable result = new DataTable();
            result.TableName = "FILTERPARAMETERS";
            result.Columns.Add("FILTER");
            result.Columns.Add("FilterNumber");
            result.Columns.Add("Name");
            result.Columns.Add("DisplayLabel");
            result.Columns.Add("DataTypeID");
            result.Columns.Add("ControlClass");
            result.Columns.Add("TableID");
            result.Columns.Add("InfoField");
            result.Columns.Add("ShowFullPath");
            result.Columns.Add("KeyPressMode");
            result.Columns.Add("MultiSelect");
            result.Columns.Add("ListStyle");

            if (parameters == null || parameters.Count == 0) return result;

            for (int i = 0; i < parameters.Count; i++)
            {
                if (parameters[i] == null) continue;

                DataRow row = result.NewRow();
                row["FilterNumber"] = parameters[i].Number;
                row["Name"] = parameters[i].PhysicalName;
                row["DisplayLabel"] = parameters[i].DisplayLabel;
                row["DataTypeID"] = (int)parameters[i].TypeDatabaseID;
                // The control class is stored as its name text. Any enum value other than the five
                // known ones is written as TLDLblEdit.
                row["ControlClass"] = GetControlClassString(parameters[i].ControlClass);
                if (!String.IsNullOrEmpty(parameters[i].TableName)) row["TableID"] = parameters[i].TableName;
                if (!String.IsNullOrEmpty(parameters[i].InfoField)) row["InfoField"] = parameters[i].InfoField;
                if (parameters[i].ShowFullPath >= 0) row["ShowFullPath"] = parameters[i].ShowFullPath;
                // The Default mode leaves the cell as DBNull. Any other mode is written as its int
                // value.
                if (parameters[i].AutoSearch != FilterAutoSearchMode.Default)
                    row["KeyPressMode"] = (int)parameters[i].AutoSearch;
                // MultiSelect is written in every row, as 1 or 0, matching the two IDs that
                // CreateMultiSelect offers.
                row["MultiSelect"] = parameters[i].MultiSelect ? 1 : 0;
                if (parameters[i].ListStyle >= 0) row["ListStyle"] = parameters[i].ListStyle;

                result.Rows.Add(row);
            }
            return result;
        }

        #endregion

        #region Work with Metadata

        /// <summary>
        /// Resolves a view name to a vocabulary child in four lookups. TABLES gives the view's ID,
        /// OBJECTTYPES gives the type whose ViewTableID matches it, the repository gives the entity
        /// for that type name, and the vocabulary list gives the vocabulary for that entity. Each
        /// miss logs a warning and returns null. Any exception is logged as an error and also
        /// becomes null, so callers only need a null check.
        /// </summary>
        private static IChild FindEntityByViewName(string viewName)
        {
            #region try

            try
            {
                ISessionContext context = SessionContext.CurrentContext;

                IVocabularyListEx lstVoc = (IVocabularyListEx) context.ObjectManager.Vocabularies;

                IObjectList tableLstList = lstVoc["TABLES"];

                IAttributeSelector tablesList = Linq.Members(Linq.Eq(tableLstList, "Name", viewName), "ID");
                if (tablesList.Count == 0)
                {
                    log.WarnFormat("FindEntityByViewName: вьюха `{0}` не найдена в метаданных", viewName);
                    return null;
                }

                // If several TABLES rows share the name, the first one is used.
                long viewID = tablesList[0].GetLong("ID");

                IObjectList objTypesList = lstVoc["OBJECTTYPES"];

                IAttributeSelector objTypesName = Linq.Members(Linq.Eq(objTypesList, "ViewTableID", viewID), "ID", "Name");
                if (objTypesName.Count == 0)
                {
                    log.WarnFormat("FindEntityByViewName: для вьюхи {0} `{1}` не найден тип в {2}", viewID, viewName, "OBJECTTYPES");
                    return null;
                }

                // Several object types can point to the same view, and the first one decides the
                // entity. The full list is built only when debug logging is on, so the string work
                // is skipped otherwise.
                if (objTypesName.Count > 1 &&
                    log.IsDebugEnabled)
                {
                    var sb = new StringBuilder();
                    sb.AppendFormat("FindEntityByViewName: для вьюхи {0} `{1}` найдено {2} типов в {3}:", viewID, viewName, objTypesName.Count, "OBJECTTYPES");
                    foreach (IDataRow row in objTypesName) sb.AppendFormat(" {0} `{1}`;", row.GetLong("ID"), row.GetString("Name"));
                    log.Debug(sb);
                }

                string entityName = objTypesName[0].GetString("Name");

                // The entity is looked up by the type's Name in the session's current repository,
                // not by its ID.
                IRepository repository = context.RepositoryManager.CurrentRepository;
                IEntity entity = repository.FindEntityByType(entityName);
                if (entity == null)
                {
                    log.WarnFormat("FindEntityByViewName: по типу {0} не найдена сущность (вьюха {1} `{2}`)", entityName, viewID, viewName);
                    return null;
                }

                // Names listed in _replacedVocabularies are swapped before the child search, so
                // the USERS vocabulary is searched as _ALLUSERS.
                string vocChildName = lstVoc.GetVocabularyByEntity(entity).Name;
                if (_replacedVocabularies.ContainsKey(vocChildName))
                    vocChildName = _replacedVocabularies[vocChildName];

                // Children are matched by name, ignoring case. If none matches, FirstOrDefault
                // returns null and, unlike the earlier misses, no warning is logged.
                return lstVoc.Entity
                             .AllChilds
                             .FirstOrDefault(x => x.Name.Equals(vocChildName,
                                                                StringComparison.OrdinalIgnoreCase));
            }

            #endregion
            #region catch

            catch (Exception ex)
            {
                log.Error("FindEntityByViewName", ex);
                return null;
            }

            #endregion
        }

        /// <summary>
        /// Maps a vocabulary name to the child name that is actually searched for. Only USERS is
        /// remapped. The dictionary uses the default comparer, so the key lookup is case-sensitive
        /// even though the later child match is not.
        /// </summary>
        private static readonly IDictionary<string, string> _replacedVocabularies = new Dictionary<string, string>
        {
            {"USERS", "_ALLUSERS"}
        };

        /// <summary>
        /// Delegates to FindEntityByViewName using the parameter's TableName and returns its
        /// result, null included. On a miss it adds one warning that lists every identifying field
        /// of the parameter. parameter must not be null, because its TableName is read first.
        /// </summary>
        public virtual IChild FindVocabularyForParameter(FilterParameterInfo parameter)
        {
            // получение списка справочников оператором GetChild возвращает справочники отсортированными по порядку добавления в словарь,
            // а значит пользователям отображаются сначала системные словари, а потом настроенные. 
            // переместить функцию в AbstractTable не получается из-за разного порядка заполнения списка словарей
            IChild vocEntity = FindEntityByViewName(parameter.TableName);

            // если не нашли - пишем в лог
            if (vocEntity == null)
                log.WarnFormat("Справочник для параметра не найден: DisplayLabel `{0}`, PhysicalName {1}, TableName {2}, ControlClass {3}, TypeDatabaseID {4}, FilterDatabaseID {5}, Number {6}",
                                parameter.DisplayLabel,
                                parameter.PhysicalName,
                                parameter.TableName,
                                parameter.ControlClass,
                                parameter.TypeDatabaseID,
                                parameter.FilterDatabaseID,
                                parameter.Number);

            return vocEntity;
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Takes the content table of the LOGOPERS vocabulary and appends a row whose ID is 0. This
        /// gives a blank choice that matches the LogOperID which TransformConditions leaves as
        /// DBNull. The row is added only when ContainsEx(Guid.Empty) finds no such row already.
        /// </summary>
        public static DataTable CreateLogOper()
        {
            DataTable logOper = ((IObjectList) VocabulariesLists.Instance["LOGOPERS"])._GetContent();
            DataRow emptyOper = logOper.NewRow();
            DataSetTools.Set(emptyOper, "ID", (long) 0);
            if (!logOper.Rows.ContainsEx(Guid.Empty)) logOper.Rows.Add(emptyOper);
            return logOper;
        }

        
        /// <summary>
        /// Lists the operand kinds offered for a condition, and returns null for the empty and
        /// not-empty operators. Rows come in this order: 1 unless tableID is the Usrs table, then
        /// 2, then 3, then 4 to 6 (current date, month, year) for date-like data types, then 7
        /// (current user) when isUser is true. For example, a date column that refers to users, on
        /// any table other than Usrs, gives IDs 1 to 7.
        /// </summary>
        public static DataTable CreateValueTypes( Guid tableID, int relOperID, string dataType, bool isUser )
        {
            if (relOperID == FilterHelper.RelOperEmpty || relOperID == FilterHelper.RelOperNotEmpty) return null;

            DataTable result = new DataTable();
            result.Columns.Add("ID");
            result.Columns.Add("Name");

            DataRow row;

            // The property row (ID 1) is left out only for the Usrs table. Value and parameter are
            // always offered.
            if (tableID != GuidHelper.GetGuid(Talbevia.Client.CommonTypes.Constants.Table.Usrs))
            {
                row = result.NewRow();
                row["ID"] = 1;
                row["Name"] = TalbeViaResourceManager.Instance.GetString("FormsGroup", "textProps");
                result.Rows.Add(row);
            }

            row = result.NewRow();
            row["ID"] = 2;
            row["Name"] = TalbeViaResourceManager.Instance.GetString("FormsGroup", "textVal");
            result.Rows.Add(row);

            row = result.NewRow();
            row["ID"] = 3;
            row["Name"] = TalbeViaResourceManager.Instance.GetString("FormsGroup", "textParam");
            result.Rows.Add(row);

            // "3" and "8" are the DatabaseID values that CreateDataTypes labels textDate and
            // textDateTime. dataType is compared as text, so only these exact strings add the
            // current-period rows.
            if (dataType == "3" || (dataType == "8"))
            {
                row = result.NewRow();
                row["ID"] = 4;
                row["Name"] = TalbeViaResourceManager.Instance.GetString("FormsGroup", "textCurrentDate");
                result.Rows.Add(row);

                row = result.NewRow();
                row["ID"] = 5;
                row["Name"] = TalbeViaResourceManager.Instance.GetString("FormsGroup", "textCurrentMonth");
                result.Rows.Add(row);

                row = result.NewRow();
                row["ID"] = 6;
                row["Name"] = TalbeViaResourceManager.Instance.GetString("FormsGroup", "textCurrentYear");
                result.Rows.Add(row);
            }
            // The current-user row depends only on the caller's flag, not on the data type.
            if (isUser)
            {
                row = result.NewRow();
                row["ID"] = 7;
                row["Name"] = TalbeViaResourceManager.Instance.GetString("FormsGroup", "textCurrentUser");
                result.Rows.Add(row);
            }

            return result;
        }

        /// <summary>
        /// Returns the other properties in content that share columnName's data type, for comparing
        /// one column against another. The type comes from GetDataType, which gives String when
        /// columnName is missing. Rows are picked by DataTypeID, and the row named columnName is
        /// dropped using a culture-sensitive CompareTo. On any exception the unfiltered content is
        /// returned instead.
        /// </summary>
        public static DataTable CreatePropValues(DataTable content, string columnName)
        {
            DataType dataType = GetDataType(columnName, content);
            try
            {
                DataRow[] rows = content.SelectEqual("DataTypeID", dataType);
                // Clone copies only the schema, so the result starts empty with content's columns.
                DataTable trueContent = content.Clone();
                foreach (DataRow row in rows)
                    if (row["Name"].ToString().CompareTo(columnName) != 0)
                    {
                        DataRow tmp = trueContent.NewRow();
                        // Values are copied through ItemArray because a DataRow cannot belong to
                        // two tables.
                        tmp.ItemArray = row.ItemArray;
                        trueContent.Rows.Add(tmp);
                    }

                // AcceptChanges marks the copied rows as Unchanged, so the result does not look
                // like pending additions to code that checks row state.
                trueContent.AcceptChanges();
                return trueContent;
            }
            catch (Exception)
            {
                return content;
            }
        }

        /// <summary>
        /// A fixed list of data types keyed by DatabaseID, with no entry for 6. IDs 3 and 8 are the
        /// ones CreateValueTypes matches as text to offer current date, month and year.
        /// </summary>
        public static DataTable CreateDataTypes()
        {
            DataTable result = new DataTable();
            result.Columns.Add("DatabaseID");
            result.Columns.Add("Name");

            DataRow row = result.NewRow();
            row["DatabaseID"] = 1;
            row["Name"] = TalbeViaResourceManager.Instance.GetString("FormsGroup", "textInt");
            result.Rows.Add(row);

            row = result.NewRow();
            row["DatabaseID"] = 2;
            row["Name"] = TalbeViaResourceManager.Instance.GetString("FormsGroup", "textString");
            result.Rows.Add(row);

            row = result.NewRow();
            row["DatabaseID"] = 3;
            row["Name"] = TalbeViaResourceManager.Instance.GetString("FormsGroup", "textDate");
            result.Rows.Add(row);

            row = result.NewRow();
            row["DatabaseID"] = 4;
            row["Name"] = TalbeViaResourceManager.Instance.GetString("FormsGroup", "textTime");
            result.Rows.Add(row);

            row = result.NewRow();
            row["DatabaseID"] = 5;
            row["Name"] = TalbeViaResourceManager.Instance.GetString("FormsGroup", "textMemo");
            result.Rows.Add(row);

            row = result.NewRow();
            row["DatabaseID"] = 7;
            row["Name"] = TalbeViaResourceManager.Instance.GetString("FormsGroup", "textDouble");
            result.Rows.Add(row);

            row = result.NewRow();
            row["DatabaseID"] = 8;
            row["Name"] = TalbeViaResourceManager.Instance.GetString("FormsGroup", "textDateTime");
            result.Rows.Add(row);

            return result;
        }

        /// <summary>
        /// Each Name matches a string that GetControlClassString and GetControlClassType convert,
        /// so a selected Name maps back to the enum and back to the same text.
        /// </summary>
        public static DataTable CreateControlClassTypes()
        {
            DataTable result = new DataTable();
            result.Columns.Add("Name");
            result.Columns.Add("Caption");

            DataRow row = result.NewRow();
            row["Name"] = "TLDLblEdit";
            row["Caption"] = TalbeViaResourceManager.Instance.GetString("FormsGroup", "textEdit");
            result.Rows.Add(row);

            row = result.NewRow();
            row["Name"] = "TLDLblEditDate";
            row["Caption"] = TalbeViaResourceManager.Instance.GetString("FormsGroup", "textEditDate");
            result.Rows.Add(row);

            row = result.NewRow();
            row["Name"] = "TLDLblDateTimeEdit";
            row["Caption"] = TalbeViaResourceManager.Instance.GetString("FormsGroup", "textEditDateTime");
            result.Rows.Add(row);

            row = result.NewRow();
            row["Name"] = "TLDLblComboBox";
            row["Caption"] = TalbeViaResourceManager.Instance.GetString("FormsGroup", "textList");
            result.Rows.Add(row);

            row = result.NewRow();
            row["Name"] = "TLDLblEditBtn";
            row["Caption"] = TalbeViaResourceManager.Instance.GetString("FormsGroup", "textExtendedList");
            result.Rows.Add(row);

            return result;
        }

        /// <summary>
        /// Returns one row per child of the VOCABULARIESLIST entity, with ClassName taken from the
        /// child's own entity. When the entity is absent it returns null, not an empty table.
        /// </summary>
        public static DataTable CreateVocabularyList()
        {
            IEntity entity = SessionContext.CurrentContext.RepositoryManager.CurrentRepository.GetEntity("VOCABULARIESLIST");
            if (entity == null) return null;

            DataTable result = new DataTable();
            result.Columns.Add("Caption");
            result.Columns.Add("Name");
            result.Columns.Add("ClassName");

            foreach (IChild child in entity.Childs)
            {
                DataRow row = result.NewRow();
                row["Caption"] = child.Caption;
                row["Name"] = child.Name;
                row["ClassName"] = child.Entity.Name;
                result.Rows.Add(row);
            }
            return result;
        }

        /// <summary>
        /// Offers IDs 0 to 3. TransformParameters writes ListStyle only when it is not negative,
        /// and every ID here qualifies.
        /// </summary>
        public static DataTable CreateListStyle()
        {
            DataTable result = new DataTable();
            result.Columns.Add("ID");
            result.Columns.Add("Name");

            DataRow row = result.NewRow();
            row["ID"] = 0;
            row["Name"] = TalbeViaResourceManager.Instance.GetString("FormsGroup", "textTable");
            result.Rows.Add(row);

            row = result.NewRow();
            row["ID"] = 1;
            row["Name"] = TalbeViaResourceManager.Instance.GetString("FormsGroup", "textList");
            result.Rows.Add(row);

            row = result.NewRow();
            row["ID"] = 2;
            row["Name"] = TalbeViaResourceManager.Instance.GetString("FormsGroup", "textTree");
            result.Rows.Add(row);
            
            row = result.NewRow();
            row["ID"] = 3;
            row["Name"] = TalbeViaResourceManager.Instance.GetString("FormsGroup", "textExpandTree");
            result.Rows.Add(row);
            
            return result;
        }

        /// <summary>
        /// IDs 0 and 1 match the 0 or 1 that TransformParameters always writes to the MultiSelect
        /// column.
        /// </summary>
        public static DataTable CreateMultiSelect()
        {
            DataTable result = new DataTable();
            result.Columns.Add("ID");
            result.Columns.Add("Name");

            DataRow row = result.NewRow();
            row["ID"] = 0;
            row["Name"] = TalbeViaResourceManager.Instance.GetString("FormsGroup", "textMultiSelectDisabled");
            result.Rows.Add(row);

            row = result.NewRow();
            row["ID"] = 1;
            row["Name"] = TalbeViaResourceManager.Instance.GetString("FormsGroup", "textMultiSelectEnabled");
            result.Rows.Add(row);

            return result;
        }

        /// <summary>
        /// Rows come in the order -1, 1, 2, 0. The -1 row is labeled with the default-mode resource
        /// key, and the disconnect text is placed last even though its ID is 0.
        /// </summary>
        public static DataTable CreateAutoSearchMode()
        {
            DataTable result = new DataTable();
            result.Columns.Add("ID");
            result.Columns.Add("Name");

            DataRow row = result.NewRow();
            row = result.NewRow();
            row["ID"] = -1;
            row["Name"] = TalbeViaResourceManager.Instance.GetString("FormsGroup", "FilterAutoSearchDefaultMode");
            result.Rows.Add(row);

            row = result.NewRow();
            row["ID"] = 1;
            row["Name"] = TalbeViaResourceManager.Instance.GetString("FormsGroup", "textSymbol");
            result.Rows.Add(row);

            row = result.NewRow();
            row["ID"] = 2;
            row["Name"] = TalbeViaResourceManager.Instance.GetString("FormsGroup", "textContext");
            result.Rows.Add(row);

            row = result.NewRow();
            row["ID"] = 0;
            row["Name"] = TalbeViaResourceManager.Instance.GetString("FormsGroup", "textDisconnect");
            result.Rows.Add(row);

            return result;
        }

        /// <summary>
        /// Two choices, with 1 listed before 0.
        /// </summary>
        public static DataTable CreateShowMode()
        {
            DataTable result = new DataTable();
            result.Columns.Add("ID");
            result.Columns.Add("Name");

            DataRow row = result.NewRow();
            row["ID"] = 1;
            row["Name"] = TalbeViaResourceManager.Instance.GetString("FormsGroup", "textShow");
            result.Rows.Add(row);

            row = result.NewRow();
            row["ID"] = 0;
            row["Name"] = TalbeViaResourceManager.Instance.GetString("FormsGroup", "textNotSow");
            result.Rows.Add(row);

            return result;
        }

        #endregion
        #region Additional Methods

        /// <summary>
        /// Builds a one-line text version of a filter. It returns empty when the filter is null,
        /// when an SQL filter has no text, when Conditions is null (SQL filters included), or when
        /// a non-SQL filter has no conditions. SQL filters return SQLText unchanged. Each condition
        /// becomes the column label, the table label in parentheses, the operator and operand, then
        /// its logical operator.
        /// </summary>
        public static string GetFilterPreviewText(Filter filter)
        {
            StringBuilder filterText = new StringBuilder();

            if (filter == null
                || (filter.IsSql && string.IsNullOrEmpty(filter.SQLText))
                || filter.Conditions == null
                || (!filter.IsSql && filter.Conditions.Count == 0))
            {
                log.Debug("Невозможно получить данные о фильтре: фильтр не инициализирован или некорректен");
                return string.Empty;
            }

            if (filter.IsSql) return filter.SQLText;

            long tableID = filter.TableID;

            foreach (FilterConditionInfo condition in filter.Conditions)
            {
                // Conditions are separated by a single space, which is added only before the
                // second and later ones.
                if (filterText.Length > 0) filterText.Append(" ");
                filterText.Append(GetColumnDisplayedName(tableID, condition.TableName, condition.ColumnName));
                filterText.Append(" (");
                filterText.Append(GetTableDisplayedName(tableID, condition.TableName));
                filterText.Append(")");
                // Parameter operands show the matching parameter's label in angle brackets. For
                // example, ValueData "2" with a parameter numbered 2 labeled Period adds the
                // operator text, a colon and <Period>.
                if (condition.ValueType == OperandType.Parameter)
                {
                    filterText.Append(String.Format(" {0}: ", GetRelOperDisplayedName(condition.RelOperID)));
                    int paramNum;
                    // A non-numeric ValueData leaves paramNum at 0, as "0" does, and both are
                    // treated as malformed. The error is logged, the logical operator is appended
                    // directly, and the loop moves on, so the usual space before the operator is
                    // not added.
                    int.TryParse(condition.ValueData, out paramNum);
                    if (paramNum == 0)
                    {
                        log.Error("Фильтр имеет некорректный формат! Невозможно определить параметр для условия!");
                        filterText.Append(GetLogOperDisplayedName(condition.LogOperID));
                        continue;
                    }
                    // The first parameter with that Number is used. filter.Parameters must not be
                    // null when a parameter operand is present.
                    var parameter = filter.Parameters.FirstOrDefault(param => param.Number == paramNum);
                    if (parameter == null)
                    {
                        log.Error("Фильтр имеет некорректный формат! Не удаётся найти параметр, соответствующий текущему условию!");
                        filterText.Append(GetLogOperDisplayedName(condition.LogOperID));
                        continue;
                    }
                    filterText.Append("<");
                    filterText.Append(parameter.DisplayLabel);
                    filterText.Append(">");
                }
                else
                {
                    // Blank and NotBlank take no operand, so only the operator is shown, in
                    // parentheses after a colon.
                    if (condition.RelOperID != RelativeOperation.Blank &&
                        condition.RelOperID != RelativeOperation.NotBlank)
                    {
                        filterText.Append(String.Format(" {0}: ", GetRelOperDisplayedName(condition.RelOperID)));
                        // Value operands are re-rendered in display form. Property operands pass
                        // through unchanged, because the translation applies only to
                        // OperandType.Value.
                        string value = TranslateInternalToDisplayedFormat(condition.ValueData, condition, filter);
                        filterText.Append(value);
                    }
                    else
                    {
                        filterText.Append(": ");
                        filterText.Append(String.Format("({0})", GetRelOperDisplayedName(condition.RelOperID)));
                    }
                }
                // When the logical operator has no text, only this space is left at the end of the
                // condition.
                filterText.Append(" ");
                filterText.Append(GetLogOperDisplayedName(condition.LogOperID));
            }
            return filterText.ToString();
        }

        /// <summary>
        /// Resolves tableName to an item ID through the link table of tableID, then loads that
        /// item's columns. It returns the DisplayLabel of the first column whose Name equals
        /// columnName, or empty if there is none. Each call builds a new AbstractTable and reloads
        /// the links.
        /// </summary>
        public static string GetColumnDisplayedName(long tableID, string tableName, string columnName)
        {
            AbstractTable baseSet = new AbstractTable(tableID);
            Guid itemID = baseSet.SelectTableID(tableName, baseSet.LoadTableLinks(tableID));
            DataRow[] targetRow = baseSet.CreateColumns(itemID).Select("Name= '" + columnName + "'");
            if (targetRow.Length != 0) return targetRow[0]["DisplayLabel"].ToString();
            return string.Empty;
        }

        /// <summary>
        /// Uses the same lookup as GetColumnDisplayedName but returns the column's DataType, with
        /// String when the column is missing. Both translation overloads call it once per Value
        /// condition, so every call reloads metadata.
        /// </summary>
        public static DataType GetColumnType(long tableID, string tableName, string columnName)
        {
            AbstractTable baseSet = new AbstractTable(tableID);
            Guid itemID = baseSet.SelectTableID(tableName, baseSet.LoadTableLinks(tableID));
            return GetDataType(columnName, baseSet.CreateColumns(itemID));
        }

        /// <summary>
        /// Returns the FromTableDisplayLabel of the first link row whose FromTableName matches, or
        /// empty when none does.
        /// </summary>
        public static string GetTableDisplayedName(long tableID, string tableName)
        {
            AbstractTable baseSet = new AbstractTable(tableID);
            DataRow[] targetRow = baseSet.LoadTableLinks(tableID).Select("FromTableName= '" + tableName + "'");
            if (targetRow.Length != 0) return targetRow[0]["FromTableDisplayLabel"].ToString();
            return string.Empty;
        }

        /// <summary>
        /// Maps each of the fourteen listed operators to its localized FormsGroup text. Any other
        /// value gives an empty string.
        /// </summary>
        public static string GetRelOperDisplayedName(RelativeOperation relOper)
        {
            switch (relOper)
            {
                case RelativeOperation.Equal:
                    return TalbeViaResourceManager.Instance.GetString("FormsGroup", "RelOperationEqual");
                case RelativeOperation.Less:
                    return TalbeViaResourceManager.Instance.GetString("FormsGroup", "RelOperationLess");
                case RelativeOperation.Greater:
                    return TalbeViaResourceManager.Instance.GetString("FormsGroup", "RelOperationGreater");
                case RelativeOperation.LessOrEqual:
                    return TalbeViaResourceManager.Instance.GetString("FormsGroup", "RelOperationLessOrEqual");
                case RelativeOperation.GreaterOrEqual:
                    return TalbeViaResourceManager.Instance.GetString("FormsGroup", "RelOperationGreaterOrEqual");
                case RelativeOperation.NotEqual:
                    return TalbeViaResourceManager.Instance.GetString("FormsGroup", "RelOperationNotEqual");
                case RelativeOperation.Blank:
                    return TalbeViaResourceManager.Instance.GetString("FormsGroup", "RelOperationBlank");
                case RelativeOperation.NotBlank:
                    return TalbeViaResourceManager.Instance.GetString("FormsGroup", "RelOperationNotBlank");
                case RelativeOperation.Contains:
                    return TalbeViaResourceManager.Instance.GetString("FormsGroup", "RelOperationContains");
                case RelativeOperation.BeginsWith:
                    return TalbeViaResourceManager.Instance.GetString("FormsGroup", "RelOperationBeginsWith");
                case RelativeOperation.EndsWith:
                    return TalbeViaResourceManager.Instance.GetString("FormsGroup", "RelOperationEndsWith");
                case RelativeOperation.NotContains:
                    return TalbeViaResourceManager.Instance.GetString("FormsGroup", "RelOperationNotContains");
                case RelativeOperation.NotBeginsWith:
                    return TalbeViaResourceManager.Instance.GetString("FormsGroup", "RelOperationNotBeginsWith");
                case RelativeOperation.NotEndsWith:
                    return TalbeViaResourceManager.Instance.GetString("FormsGroup", "RelOperationNotEndsWith");
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Only And and Or have text. Anything else gives an empty string, which leaves just the
        /// separating space in a preview.
        /// </summary>
        public static string GetLogOperDisplayedName(LogicalOperation oper)
        {
            if (oper == LogicalOperation.And)
                return TalbeViaResourceManager.Instance.GetString("FormsGroup", "LogOperationAnd");
            else if (oper == LogicalOperation.Or)
                return TalbeViaResourceManager.Instance.GetString("FormsGroup", "LogOperationOr");
            else return string.Empty;
        }

        /// <summary>
        /// Converts text the user typed into the stored form. Date-like text is parsed with the
        /// current culture. For a parameter it is stored through CommonUtils.DateToString;
        /// otherwise it uses InternalDateTimeFormat for DateTime and InternalDateFormat for every
        /// other type, in InvariantCulture. Float text is stored through
        /// CommonUtils.DoubleToString. Text that fails to parse, and every other type, is returned
        /// unchanged.
        /// </summary>
        public static string TranslateDisplayedToInternalFormat(string displayedValue, DataType type, bool isParameter)
        {
            string value = displayedValue;
            switch (type)
            {
                case DataType.Date:
                case DataType.Time:
                case DataType.DateTime:
                    DateTime intDT;
                    if (DateTime.TryParse(displayedValue, out intDT))
                    {
                        // For example, in a day-month culture the DateTime input 07/01/2025 14:05
                        // becomes 07.01.2025 14:05:00 when it is not a parameter.
                        if (isParameter) value = CommonUtils.DateToString(intDT);
                        else value = intDT.ToString(
                                        (type == DataType.DateTime) ? InternalDateTimeFormat : InternalDateFormat,
                                        System.Globalization.CultureInfo.InvariantCulture);
                    }
                    break;
                case DataType.Float:
                    double intDble;
                    // The double is parsed with the current culture, so the decimal separator must
                    // be the user's own for the conversion to happen.
                    if (double.TryParse(displayedValue, out intDble)) value = CommonUtils.DoubleToString(intDble);
                    break;
            }
            return value;
        }

        /// <summary>
        /// Only Value operands are converted, using the type of the condition's column in filter's
        /// table. Property and parameter operands are returned as given, and no metadata is loaded
        /// for them.
        /// </summary>
        public static string TranslateDisplayedToInternalFormat(string displayedValue, FilterConditionInfo condition,
                                                                Filter filter)
        {
            string value = displayedValue;
            if (condition.ValueType == OperandType.Value)
            {
                DataType type = GetColumnType(filter.TableID, condition.TableName, condition.ColumnName);
                value = TranslateDisplayedToInternalFormat(displayedValue, type, false);
            }
            return value;
        }

        /// <summary>
        /// Reverses TranslateDisplayedToInternalFormat. Parameter dates are read with
        /// CommonUtils.TryStringToDate. Other dates must match the internal layout exactly, then
        /// show as short time for Time, short date for Date, and short date plus short time for
        /// DateTime. Floats are read with CommonUtils.TryStringToDouble and shown in the current
        /// culture. Anything that cannot be parsed is returned as stored.
        /// </summary>
        public static string TranslateInternalToDisplayedFormat(string internalValue, DataType type, bool isParameter)
        {
            string value = internalValue;
            Double dbleValue;
            switch (type)
            {
                case DataType.Date:
                case DataType.Time:
                case DataType.DateTime:
                    if (isParameter)
                    {
                        DateTime dt;
                        if (CommonUtils.TryStringToDate(internalValue, out dt))
                        {
                            // Parameter values are always shown with the short date pattern, so
                            // any time part is dropped whatever the type.
                            value = dt.ToString(DateTimeFormatInfo.CurrentInfo.ShortDatePattern);
                        }
                    }
                    else
                    {
                        DateTime intDT;
                        // The exact parse means a value stored in any other layout, such as one
                        // written through DateToString for a parameter, stays unconverted on this
                        // path.
                        if (DateTime.TryParseExact(internalValue,
                                                   (type == DataType.DateTime) ? InternalDateTimeFormat : InternalDateFormat,
                                                   System.Globalization.CultureInfo.InvariantCulture,
                                                   System.Globalization.DateTimeStyles.None,
                                                   out intDT))
                        {
                            string format = null;
                            switch (type)
                            {
                                case DataType.Time:
                                    format = DateTimeFormatInfo.CurrentInfo.ShortTimePattern;
                                    break;
                                case DataType.Date:
                                    format = DateTimeFormatInfo.CurrentInfo.ShortDatePattern;
                                    break;
                                case DataType.DateTime:
                                    format = DateTimeFormatInfo.CurrentInfo.ShortDatePattern +
                                             " " +
                                             DateTimeFormatInfo.CurrentInfo.ShortTimePattern;
                                    break;
                            }
                            value = intDT.ToString(format);
                        }
                    }
                    break;
                case DataType.Float:
                    // For example, a stored value that CommonUtils reads as 1.5 is shown as 1,5 in
                    // a culture with a comma as its decimal separator.
                    if (CommonUtils.TryStringToDouble(internalValue, out dbleValue)) value = dbleValue.ToString();
                    break;
            }
            return value;
        }

        /// <summary>
        /// Mirrors the other condition-based overload: only Value operands are converted, using
        /// their column's type in filter's table. Other operand kinds keep their stored text.
        /// </summary>
        public static string TranslateInternalToDisplayedFormat(string internalValue, FilterConditionInfo condition,
                                                                Filter filter)
        {
            string value = internalValue;
            if (condition.ValueType == OperandType.Value)
            {
                DataType type = GetColumnType(filter.TableID, condition.TableName, condition.ColumnName);
                value = TranslateInternalToDisplayedFormat(internalValue, type, false);
            }
            return value;
        }

        /// <summary>
        /// Maps the enum to its name. Unknown values fall back to TLDLblEdit, the same default
        /// GetControlClassType uses for unknown strings, so both directions agree.
        /// </summary>
        public static string GetControlClassString(ControlClassType ct)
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
            }

            return "TLDLblEdit";
        }

        /// <summary>
        /// Matching is case-sensitive. Null or any unlisted string gives TLDLblEdit.
        /// </summary>
        public static ControlClassType GetControlClassType(string ct)
        {
            switch (ct)
            {
                case "TLDLblEdit":
                    return ControlClassType.TLDLblEdit;
                case "TLDLblEditDate":
                    return ControlClassType.TLDLblEditDate;
                case "TLDLblComboBox":
                    return ControlClassType.TLDLblComboBox;
                case "TLDLblEditBtn":
                    return ControlClassType.TLDLblEditBtn;
                case "TLDLblDateTimeEdit":
                    return ControlClassType.TLDLblDateTimeEdit;
                default:
                    return ControlClassType.TLDLblEdit;
            }
        }

        /// <summary>
        /// Reports whether currentColumn of a list's card entity refers to USER or MEMBER. The card
        /// entity name is the item entity name, an underscore and the CardID attribute, which is 0
        /// when bo is not an IBusinessObject; for example, item entity DOC with CardID 5 gives
        /// DOC_5. The attribute is looked up by name first, then by column name.
        /// </summary>
        public static bool CheckIsUser(IDocumentViewDocument  bo, string currentColumn)
        {
            if (bo is IObjectList)
            {
                string itemEntityName = (bo as IObjectList).ItemEntity.Name;
                int cardID = bo is IBusinessObject
                                 ? Convert.ToInt32(((IDictionary<string, object>)((IBusinessObject)bo).Attributes)["CardID"])
                                 : 0;
                string cardEntityName = itemEntityName + "_" + cardID;
                IEntity entity = SessionContext.CurrentContext.RepositoryManager.CurrentRepository.GetEntity(cardEntityName);
                if (entity == null) return false;

                IAttribute attr = entity.GetAttribute(currentColumn);
                if (attr == null)
                    attr = entity.GetAttributeByColumnName(currentColumn);

                // Reference attributes are checked on their target entity, and linked attributes
                // on the entity of their source reference. Any other kind of attribute, including
                // null, gives false.
                if (attr is IReferenceAttribute)
                {
                    IReferenceAttribute attrR = attr as IReferenceAttribute;
                    if (attrR.Entity.Name == "USER" || attrR.Entity.Name == "MEMBER") return true;
                }
                else if (attr is ILinkedAttribute)
                {
                    ILinkedAttribute attrL = attr as ILinkedAttribute;
                    if (attrL.SourceReference.Entity.Name == "USER" || attrL.SourceReference.Entity.Name == "MEMBER") return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Получить тип данных выбранного атрибута
        /// </summary>
        /// <param name="columnName">название атрибута</param>
        /// <param name="tbl">таблица со свойствами атрибутов</param>
        /// <returns>тип данных(тип данных для сравнениия)</returns>
        public static DataType GetDataType(string columnName, DataTable tbl)
        {
            // Reads DataTypeID from the first row whose Name equals columnName and casts it to
            // DataType. No match, or a value Convert.ToInt32 cannot handle such as DBNull, gives
            // String.
            DataRow[] rows = tbl.Select("Name = '" + columnName + "'");
            if (rows.Length != 0)
            {
                try
                {
                    return (DataType)Convert.ToInt32(rows[0]["DataTypeID"]);
                }
                catch (Exception)
                {
                    return DataType.String;
                }
            }
            return DataType.String;
        }

        /// <summary>
        /// Returns true only when name contains none of the nine listed characters; for example,
        /// "a/b" gives false and "report" gives true. name must not be null, because Contains is
        /// called on it.
        /// </summary>
        public static bool CheckIllegalSymbols(string name)
        {
            string[] symbols = new string[] { "\\", "/", ":", "*", "?", "\"", "<", ">", "|" };
            return !symbols.Any(symbol => name.Contains(symbol));
        }

        #endregion
    }
}
