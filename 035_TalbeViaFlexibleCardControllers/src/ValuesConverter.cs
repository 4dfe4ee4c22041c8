/*
 * Converts the rows of an object list's content table into values that choice controls can show: a
 * plain display value, a list item, a tree node with a parent id, or a set of table cells, chosen
 * by the control's interface type and the object category. The synchronous FromObjectList
 * overloads pass a query, filter and info field down to one overload, which puts the list into the
 * GroupAttrsWithAutoSearch mode and then calls FromObjectListImpl. The asynchronous overloads ask
 * for the same mode with ListLoadOptions.Async and run FromObjectListImpl inside the load
 * callback. GetColumnNames picks the key, display and auto-search columns for both
 * FromObjectListImpl and GetListMembers. GetDisplayValue repeats the same branching for the single
 * row whose key matches a given id. The class holds no mutable state: only column-name constants
 * and a logger.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using log4net;
using TalbeVia.VisualControls.Interfaces;
using TalbeVia.VisualControls.Interfaces.AttributeControlTypes;
using TalbeVia.VisualControls.Interfaces.TypeConverters;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.BusinessObjects.Interfaces.Queries;
using TalbeVia.Common.Client.Interfaces.BusinessObjectInterfaces;
using TalbeVia.Common.Client.Interfaces.BusinessObjectInterfaces.Queries;
using TalbeVia.Common.Client.Interfaces.VisualControlInterfaces.DisplayedData;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Repository;
using ListLoadOptions = TalbeVia.BusinessObjects.Utils.ListLoadOptions;
using TalbeVia.BusinessObjects.AutoSearch;
using AttributeColumn = TalbeVia.VisualControls.Interfaces.AttributeColumn;

namespace TalbeVia.FlexibleCard.Controllers
{
    /// <summary>
    /// Класс  отвечает за конвертацию значений из источников данных (таких, как Infodata, Gui, ...) 
    /// в значения, которые отображаются пользователю и в значения, которые может обработать область данных.
    /// </summary>
    public static class ValuesConverter
    {
        #region Constants

        #region Static Fields
        /// <summary>
        /// Name of the key column: each produced value is keyed by this column of the row.
        /// </summary>
        private const string PhysicalValueAttr = "ID";
        /// <summary>
        /// Default display column, used when no usable info field is given and the attribute is not
        /// linked.
        /// </summary>
        private const string DisplayValueAttr = "Name";
        /// <summary>
        /// Parent key column; a Tree category needs it, and if the table lacks it the conversion
        /// returns null.
        /// </summary>
        private const string ParentValueAttr = "ParentID";
        /// <summary>
        /// Optional object type column; when present, type names or resource names are looked up
        /// for list and tree items.
        /// </summary>
        private const string ObjectTypeIDValueAttr = "ObjectType";

        /// <summary>
        /// Logger for this class; missing tables or columns are reported here as warnings, and the
        /// methods then return null.
        /// </summary>
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        #endregion

        #endregion

        #region Functions

        /// <summary>
        /// Заплняет список базовых значений для объектного атрибута по IObjectList
        /// </summary>
        /// <param name="list">Список объектов</param>
        /// <param name="attributeChoiceView"></param>
        /// <param name="objectTypeCategory"></param>
        /// <param name="isRequired">Обязательный атрибут или нет</param>
        /// <param name="objectTypes"></param>
        public static List<AttributeValue> FromObjectList(IObjectList list,
                                                       IAttributeChoiceView attributeChoiceView,
                                                       ObjectCategory objectTypeCategory,
                                                       bool isRequired,
                                                       IObjectTypeCollection objectTypes)
        {
            // Passes a null custom filter, so the next overload falls back to the list's own query
            // from list.Where().
            return FromObjectList(list, null, attributeChoiceView, objectTypeCategory, isRequired, objectTypes);
        }

        /// <summary>
        /// Заплняет список базовых значений для объектного атрибута по IObjectList
        /// </summary>
        /// <param name="list">Список объектов</param>
        /// <param name="customFilter">Фильтр, который применяется помимо фильтра списка.
        /// Применяется только при синхронной загрузке.</param>
        /// <param name="attributeChoiceView"></param>
        /// <param name="objectTypeCategory"></param>
        /// <param name="isRequired">Обязательный атрибут или нет</param>
        /// <param name="objectTypes"></param>
        public static List<AttributeValue> FromObjectList(IObjectList list,
                                                       ICustomFilter customFilter,
                                                       IAttributeChoiceView attributeChoiceView,
                                                       ObjectCategory objectTypeCategory,
                                                       bool isRequired,
                                                       IObjectTypeCollection objectTypes)
        {
            // A custom filter builds its query from the list; without one the list's own query is
            // used.
            var query = customFilter != null ? customFilter.GetQuery(list) : list.Where();
            // Passes a null info field, so GetColumnNames shows the "Name" column unless the
            // attribute is linked or the control is a table view.
            return FromObjectList(list, attributeChoiceView, query, objectTypeCategory, isRequired, objectTypes, null);
        }

        /// <summary>
        /// Заплняет список базовых значений для объектного атрибута.
        /// </summary>
        /// <param name="list">Список объектов, содержащий данные</param>
        /// <param name="attributeChoiceView"></param>
        /// <param name="query">Запрос, по которому работает функция. Если null, то берётся список list.</param>
        /// <param name="objectTypeCategory"></param>
        /// <param name="isRequired">Обязательный атрибут или нет</param>
        /// <param name="objectTypes"></param>
        /// <param name="infoField">Поле, в котором хранится отображаемое пользователю значение</param>
        public static List<AttributeValue> FromObjectList(IObjectList list,
                                                       IAttributeChoiceView attributeChoiceView,
                                                       IQueryBuilder query,
                                                       ObjectCategory objectTypeCategory,
                                                       bool isRequired,
                                                       IObjectTypeCollection objectTypes,
                                                       string infoField)
        {
            // Puts the list into the GroupAttrsWithAutoSearch mode, synchronously, before the
            // content table is read; a null query is replaced by the list's own query.
            list.EnsureMode(GroupAttributes.GroupAttrsWithAutoSearch);
            return FromObjectListImpl(list, attributeChoiceView, query ?? list.Where(), objectTypeCategory, isRequired, objectTypes, infoField);
        }

        /// <summary>
        /// Заплняет список базовых значений для объектного атрибута по IObjectList
        /// </summary>
        public static void FromObjectListAsync(IObjectList list,
                                                       IAttributeChoiceView attributeChoiceView,
                                                       ObjectCategory objectTypeCategory,
                                                       bool isRequired,
                                                       IObjectTypeCollection objectTypes,
                                                       EventHandler<AsyncLoadEventArgs> asyncCallback,
                                                       object asyncState)
        {
            // Passes a null custom filter, so the query becomes list.Where() in the next overload.
            FromObjectListAsync(list, null, attributeChoiceView, objectTypeCategory, isRequired, objectTypes, asyncCallback, asyncState);
        }

        /// <summary>
        /// Заплняет список базовых значений для объектного атрибута по IObjectList
        /// </summary>
        /// <param name="customFilter">Фильтр, который применяется помимо фильтра списка.</param>
        public static void FromObjectListAsync(IObjectList list,
                                               ICustomFilter customFilter,
                                               IAttributeChoiceView attributeChoiceView,
                                               ObjectCategory objectTypeCategory,
                                               bool isRequired,
                                               IObjectTypeCollection objectTypes,
                                               EventHandler<AsyncLoadEventArgs> asyncCallback,
                                               object asyncState)
        {
            // Same query choice as the synchronous overload: the custom filter's query, or the
            // list's own.
            var query = customFilter != null ? customFilter.GetQuery(list) : list.Where();
            // Passes a null info field; the result is delivered through asyncCallback, not
            // returned.
            FromObjectListAsync(list, attributeChoiceView, query, objectTypeCategory, isRequired, objectTypes, null, asyncCallback, asyncState);
        }

        /// <summary>
        /// Заплняет список базовых значений для объектного атрибута.
        /// </summary>
        public static void FromObjectListAsync(IObjectList list,
                                               IAttributeChoiceView attributeChoiceView,
                                               IQueryBuilder query,
                                               ObjectCategory objectTypeCategory,
                                               bool isRequired,
                                               IObjectTypeCollection objectTypes,
                                               string infoField,
                                               EventHandler<AsyncLoadEventArgs> asyncCallback,
                                               object asyncState)
        {
            // Starts an asynchronous load into the GroupAttrsWithAutoSearch mode; the conversion
            // runs in the completion lambda, after the content is available. The query is passed
            // on as given, without the list.Where() fallback used in the synchronous path.
            list.EnsureMode(GroupAttributes.GroupAttrsWithAutoSearch, ListLoadOptions.Async,
                (s, args) =>
                    {
                        // Runs even when args.Error is set; the error is only passed on to the
                        // caller, so the values may be null or partial.
                        var values = FromObjectListImpl(list, attributeChoiceView, query, objectTypeCategory, isRequired, objectTypes, infoField);
                        if (asyncCallback != null)
                        {
                            // The converted list, possibly null, is the sender of the callback;
                            // the event args carry the caller's asyncState and the load error.
                            asyncCallback(values, new AsyncLoadEventArgs(true, asyncState, args.Error));
                        }
                    },
                asyncState);
        }

        /// <summary>
        /// Заплняет список базовых значений для объектного атрибута.
        /// </summary>
        /// <param name="list">Список объектов, содержащий данные</param>
        /// <param name="attributeChoiceView"></param>
        /// <param name="query">Запрос, по которому работает функция.</param>
        /// <param name="objectTypeCategory"></param>
        /// <param name="isRequired">Обязательный атрибут или нет</param>
        /// <param name="objectTypes"></param>
        /// <param name="infoField">Поле, в котором хранится отображаемое пользователю значение</param>
        private static List<AttributeValue> FromObjectListImpl(IObjectList list,
                                               IAttributeChoiceView attributeChoiceView,
                                               IQueryBuilder query,
                                               ObjectCategory objectTypeCategory,
                                               bool isRequired,
                                               IObjectTypeCollection objectTypes,
                                               string infoField)
        {
            // The returned list; a null result, as opposed to an empty list, means the table or a
            // required column was missing.
            var values = new List<AttributeValue>();

            // Reads the list's content table directly; it is checked for columns only, while the
            // rows come from the query below.
            var table = list._GetContent();
            if (table == null)
            {
                Log.Warn("Метод FillFromObjectList, таблица списка пуста");
                // Returns null rather than an empty list, so callers can tell "no data" apart from
                // "no rows".
                return null;
            }

            string keyColumn, displayColumn;
            List<string> autoSearchAttributes;
            // Chooses the key, display and auto-search columns; it reads the table again and fails
            // in the same case as above.
            if (!GetColumnNames(list, infoField, attributeChoiceView, out keyColumn, out displayColumn, out autoSearchAttributes))
            {
                return null;
            }

            // Both the key column and the chosen display column must exist in the table, or
            // nothing is converted.
            if ((!table.Columns.Contains(keyColumn)) || (!table.Columns.Contains(displayColumn)))
            {
                Log.WarnFormat("FillFromObjectList: таблица {0} не содержит данных о списке (столбцы {1} или {2})", table.TableName, keyColumn, displayColumn);
                return null;
            }

            // Tree values need the parent id of every row, so a Tree category without a ParentID
            // column is rejected.
            if ((objectTypeCategory == ObjectCategory.Tree) && (!table.Columns.Contains(ParentValueAttr)))
            {
                Log.Warn("Метод FillFromObjectList, таблица не содержит данных о родительском объекте");
                return null;
            }

            // A non-required attribute gets a leading entry with a null key and empty text, which
            // lets the user pick "no value".
            if (!isRequired)
            {
                values.Add(new AttributeValue(null, string.Empty));
            }
            // A set, so a column named twice is selected only once. For a table view, for example,
            // key and display are both "ID" and the set holds a single "ID".
            ICollection<string> members = new HashSet<string>();
            members.AddAll(keyColumn, displayColumn);
            var hasObjectTypeID = false;
            // The type column is optional; hasObjectTypeID decides below whether type information
            // is added to items.
            if (table.Columns.Contains(ObjectTypeIDValueAttr))
            {
                members.Add(ObjectTypeIDValueAttr);
                hasObjectTypeID = true;
            }
            if (objectTypeCategory == ObjectCategory.Tree)
            {
                members.Add(ParentValueAttr);
            }

            // For table views, each configured column that exists in the table is added to the
            // selection; missing columns are filled with placeholder text later.
            if (attributeChoiceView is ITableView && attributeChoiceView.AttributeColumns != null)
            {
                var columns = attributeChoiceView.AttributeColumns;
                foreach (AttributeColumn column in columns)
                {
                    if (table.Columns.Contains(column.Name))
                    {
                        members.Add(column.Name);
                    }
                }
            }

            // Auto-search attributes are added so that the advanced text can be built from each
            // row.
            members.AddAll(autoSearchAttributes.Where(a => !members.Contains(a)).ToList());
            // Fetches only the collected columns for each row of the query; the order of the
            // values follows the order of the rows.
            foreach (var dataRow in query.SelectMembers(members.ToArray()))
            {
                // Extra text built by GetAdvancedText from the display string and the row's
                // auto-search attributes; the list and tree branches below do not attach it, the
                // other branches do.
                var advText = dataRow.GetString(displayColumn).GetAdvancedText(autoSearchAttributes, dataRow);
                // Tree branch: a Tree category shown in any control other than a table view.
                if ((objectTypeCategory == ObjectCategory.Tree) && (!(attributeChoiceView is ITableView)))
                {
                    if (attributeChoiceView is IListBox)
                    {
                        // A list box cannot show a Tree category; the whole conversion stops with
                        // null and any values gathered so far are dropped.
                        return null;
                    }

                    // The parent id lets the control place this node under its parent; the key
                    // below is the node's own id.
                    var val = new TreeViewValue
                    {
                        DisplayedValue = dataRow.GetString(displayColumn),
                        ParentId = dataRow.GetLong(ParentValueAttr),
                        TypeCategory = objectTypeCategory,
                    };

                    // Addressee boxes get the object type's name, or an empty string when the type
                    // id is not found in objectTypes.
                    if (attributeChoiceView is IAddresseeBox)
                    {
                        if (hasObjectTypeID)
                        {
                            val.OtherInfo.Add(OtherInfoType.ObjectTypeName, GetObjectTypeData(dataRow.GetLong(ObjectTypeIDValueAttr), objectTypes));
                        }
                    }

                    // Tree views get the type's resource name instead. A control implementing both
                    // interfaces gets both entries.
                    if (attributeChoiceView is ITreeView)
                    {
                        if (hasObjectTypeID)
                        {
                            val.OtherInfo.Add(OtherInfoType.ResourceName, GetTypeResourceName(dataRow.GetLong(ObjectTypeIDValueAttr), objectTypes));
                        }
                    }

                    values.Add(new AttributeValue(dataRow.GetObject(keyColumn), val, advText));
                    continue;
                }

                // Non-tree addressee box: a list item that carries the type name and the advanced
                // text.
                if (attributeChoiceView is IAddresseeBox)
                {
                    var val = new ListViewValue
                    {
                        DisplayedValue = dataRow.GetString(displayColumn), TypeCategory = objectTypeCategory
                    };
                    if (hasObjectTypeID)
                    {
                        val.OtherInfo.Add(OtherInfoType.ObjectTypeName, GetObjectTypeData(dataRow.GetLong(ObjectTypeIDValueAttr), objectTypes));
                    }
                    
                    values.Add(new AttributeValue(dataRow.GetObject(keyColumn), val, advText));
                    continue;
                }
               
                // List boxes, and tree views showing a non-tree category, get flat list items with
                // the resource name and no advanced text.
                if (attributeChoiceView is IListBox || attributeChoiceView is ITreeView)
                {
                    var val = new ListViewValue
                    {
                        DisplayedValue = dataRow.GetString(displayColumn),
                        TypeCategory = objectTypeCategory
                    };
                    if (hasObjectTypeID)
                    {
                        val.OtherInfo.Add(OtherInfoType.ResourceName, GetTypeResourceName(dataRow.GetLong(ObjectTypeIDValueAttr), objectTypes));
                    }
                    
                    values.Add(new AttributeValue(dataRow.GetObject(keyColumn), val));
                    continue;
                }

                // Table view: one TableViewValue holding one cell per configured column.
                if (attributeChoiceView is ITableView)
                {
                    var columns = attributeChoiceView.AttributeColumns;
                    var val = new TableViewValue();
                    if (columns == null)
                    {
                        // Without configured columns the row is skipped and no value is added for
                        // it.
                        continue;
                    }
                    foreach (AttributeColumn column in columns)
                    {
                        if (table.Columns.Contains(column.Name))
                        {
                            // Column present in the table: the raw cell value is stored under the
                            // column name.
                            val.ColumnValues.Add(column.Name, dataRow.GetObject(column.Name));
                        }
                        else
                        {
                            // Column absent from the table: the cell holds the literal text "Нет
                            // прав." ("No rights.").
                            val.ColumnValues.Add(column.Name, "Нет прав.");
                        }
                    }
                    values.Add(new AttributeValue(dataRow.GetObject(keyColumn), val));
                    continue;
                }

                // Any other control gets the raw display cell as its value, together with the
                // advanced text.
                values.Add(new AttributeValue(dataRow.GetObject(keyColumn), dataRow.GetObject(displayColumn), advText));
            }

            return values;
        }

        /// <summary>
        /// Picks the key, display and auto-search column names; returns false with all three
        /// outputs null when the list has no content table.
        /// </summary>
        private static bool GetColumnNames(IObjectList list, string infoField,
                                           IAttributeChoiceView attributeChoiceView, out string keyColumn,
                                           out string displayColumn, out List<string> autoSearchAttributes)
        {
            var table = list._GetContent();
            if (table == null)
            {
                Log.Warn("Метод FillFromObjectList, таблица списка пуста");
                keyColumn = null;
                displayColumn = null;
                autoSearchAttributes = null;
                return false;
            }
            // The key column is always "ID", whatever the control or attribute.
            keyColumn = PhysicalValueAttr;
            // An info field is used only if the table has that column; for example, an info field
            // "FullName" missing from the table falls back to "Name".
            var displayColumnName = string.IsNullOrEmpty(infoField) ? DisplayValueAttr : infoField;
            if (!table.Columns.Contains(displayColumnName))
            {
                displayColumnName = DisplayValueAttr;
            }
            // For a linked attribute, the source attribute's name replaces the display column
            // chosen above, including a given info field. The existence of that column is not
            // checked here; FromObjectListImpl checks it.
            var valueColumn = attributeChoiceView.Attribute is ILinkedAttribute
                                  ? (attributeChoiceView.Attribute as ILinkedAttribute).SourceAttribute.Name
                                  : displayColumnName;
            if (attributeChoiceView is ITableView)
            {
                // Table views use the key column as their display column.
                valueColumn = keyColumn;
            }
            displayColumn = valueColumn;

            // Auto-search attributes include only those loaded in the list, minus the display
            // column itself, so the display text is not repeated in the advanced text.
            autoSearchAttributes = list.ItemEntity.AutoSearchAttributes.Where(a => !a.Name.Equals(valueColumn) &&
                                                                              list.IsMemberLoaded(a.Name))
                                                                       .Select(a => a.Name).ToList();
            return true;
        }

        /// <summary>
        /// Type name for an object type id; an unknown id gives an empty string, not null.
        /// </summary>
        private static string GetObjectTypeData(long objectTypeId, IObjectTypeCollection types)
        {
            var objectType = types.FindByID(objectTypeId);
            return objectType == null ? string.Empty : objectType.Name;
        }

        /// <summary>
        /// Resource name for an object type id; an unknown id gives an empty string.
        /// </summary>
        private static string GetTypeResourceName(long objectTypeId, IObjectTypeCollection types)
        {
            var objectType = types.FindByID(objectTypeId);
            return objectType == null ? string.Empty : objectType.ResourceName;
        }

        /// <summary>
        /// Возвращает только значение для атрибутов из IObjectList. Ищет его по таблице списка.
        /// </summary>
        /// <param name="id">values.SingleOrDefault(id).Value</param>
        /// <param name="list">Список объектов</param>
        /// <param name="attributeChoiceView"></param>
        /// <param name="objectTypeCategory"></param>
        /// <param name="isRequired">Обязательный атрибут или нет</param>
        /// <param name="objectTypes"></param>
        public static object GetDisplayValue(object id, IObjectList list, IAttributeChoiceView attributeChoiceView, ObjectCategory objectTypeCategory, bool isRequired,
                                                       IObjectTypeCollection objectTypes)
        {
            // Unlike the conversion of the whole list, this ignores info fields and custom
            // filters: the value column is "Name", the linked source attribute, or "ID" for table
            // views.
            list.EnsureMode(GroupAttributes.GroupAttrsWithAutoSearch);
            var table = list._GetContent();

            if (table == null)
            {
                Log.Warn("Метод GetDisplayValue, таблица списка пуста");
                return null;
            }
            var keyColumn = PhysicalValueAttr;
            var valueColumn = attributeChoiceView.Attribute is ILinkedAttribute
                                  ? (attributeChoiceView.Attribute as ILinkedAttribute).SourceAttribute.Name
                                  : DisplayValueAttr;

            if (attributeChoiceView is ITableView)
            {
                valueColumn = keyColumn;
            }

            // The same column checks as in the list conversion; a failure returns null, which is
            // indistinguishable from "id not found".
            if ((!table.Columns.Contains(keyColumn)) || (!table.Columns.Contains(valueColumn)))
            {
                Log.WarnFormat("GetDisplayValue: таблица {0} не содержит данных о списке (столбцы {1} или {2})", table.TableName, keyColumn, valueColumn);
                return null;
            }
            if ((objectTypeCategory == ObjectCategory.Tree) && (!table.Columns.Contains(ParentValueAttr)))
            {
                Log.Warn("Метод GetDisplayValue, таблица не содержит данных о родительском объекте");
                return null;
            }

            // Scans the list's own unfiltered query, so an id outside a custom filter can still be
            // found.
            var query = list.Where();
            ICollection<string> members = new HashSet<string>();
            members.AddAll(keyColumn, valueColumn);
            var hasObjectType = false;
            if (table.Columns.Contains(ObjectTypeIDValueAttr))
            {
                members.Add(ObjectTypeIDValueAttr);
                hasObjectType = true;
            }

            if (objectTypeCategory == ObjectCategory.Tree)
            {
                members.Add(ParentValueAttr);
            }
            
            if (attributeChoiceView is ITableView && attributeChoiceView.AttributeColumns != null)
            {
                var columns = attributeChoiceView.AttributeColumns;
                foreach (AttributeColumn column in columns)
                {
                    if (table.Columns.Contains(column.Name))
                    {
                        members.Add(column.Name);
                    }
                }
            }
            // Linear scan; the first row whose key equals id under CommonUtils.ObjectsEqual
            // decides the result.
            foreach (var dataRow in query.SelectMembers(members.ToArray()))
            {
                if (CommonUtils.ObjectsEqual(dataRow.GetObject(keyColumn), id))
                {
                    // Same branch order as FromObjectListImpl, so a single id resolves to the same
                    // kind of value that the control's list would contain.
                    if ((objectTypeCategory == ObjectCategory.Tree) && (!(attributeChoiceView is ITableView)))
                    {
                        if (attributeChoiceView is IListBox)
                        {
                            // A list box with a Tree category gives null, as in the list
                            // conversion.
                            return null;
                        }

                        var val = new TreeViewValue
                        {
                            DisplayedValue = dataRow.GetString(valueColumn),
                            ParentId = dataRow.GetLong(ParentValueAttr),
                            TypeCategory = objectTypeCategory,
                        };

                        if (attributeChoiceView is IAddresseeBox)
                        {
                            if (hasObjectType)
                            {
                                val.OtherInfo.Add(OtherInfoType.ObjectTypeName, GetObjectTypeData(dataRow.GetLong(ObjectTypeIDValueAttr), objectTypes));
                            }
                        }
                        if (attributeChoiceView is ITreeView)
                        {
                            if (hasObjectType)
                            {
                                val.OtherInfo.Add(OtherInfoType.ResourceName, GetTypeResourceName(dataRow.GetLong(ObjectTypeIDValueAttr), objectTypes));
                            }
                        }

                        // Returns the tree node itself, not wrapped in an AttributeValue.
                        return val;
                    }

                    if (attributeChoiceView is IAddresseeBox)
                    {
                        var val = new ListViewValue
                        {
                            DisplayedValue = dataRow.GetString(valueColumn),
                            TypeCategory = objectTypeCategory
                        };
                        if (hasObjectType)
                        {
                            val.OtherInfo.Add(OtherInfoType.ObjectTypeName, GetObjectTypeData(dataRow.GetLong(ObjectTypeIDValueAttr), objectTypes));
                        }
                        // Addressee box item with the type name; unlike the list conversion, no
                        // advanced text is attached.
                        return val;
                    }

                    if (attributeChoiceView is IListBox || attributeChoiceView is ITreeView)
                    {
                        var val = new ListViewValue
                        {
                            DisplayedValue = dataRow.GetString(valueColumn),
                            TypeCategory = objectTypeCategory
                        };
                        if (hasObjectType)
                        {
                            val.OtherInfo.Add(OtherInfoType.ResourceName, GetTypeResourceName(dataRow.GetLong(ObjectTypeIDValueAttr), objectTypes));
                        }
                        return val;
                    }
                    if (attributeChoiceView is ITableView)
                    {
                        var columns = attributeChoiceView.AttributeColumns;
                        var val = new TableViewValue();
                        if (columns == null)
                        {
                            // With no configured columns the matching row is skipped and the scan
                            // goes on, usually ending in null.
                            continue;
                        }
                        foreach (AttributeColumn column in columns)
                        {
                            if (table.Columns.Contains(column.Name))
                            {
                                val.ColumnValues.Add(column.Name, dataRow.GetObject(column.Name));
                            }
                            else
                            {
                                val.ColumnValues.Add(column.Name, "Нет прав.");
                            }
                        }
                        // Cells for missing columns hold the same "Нет прав." text as in the list
                        // conversion.
                        return val;
                    }
                    // Other controls get the raw value cell of the matching row.
                    return dataRow.GetObject(valueColumn);
                }
            }
            // No row matched id, or no rows at all.
            return null;
        }
        
        #region Для AutoCompleteControl и AttributeValueBinder

        /// <summary>
        /// Gives only the column names (key, display, advanced text) without converting rows; it
        /// ensures the load mode first, because GetColumnNames reads the content table and the
        /// loaded members.
        /// </summary>
        public static ValueMembersInfo GetListMembers(IObjectList list, string infoField, IAttributeChoiceView attributeChoiceView)
        {
            list.EnsureMode(GroupAttributes.GroupAttrsWithAutoSearch);
            string keyColumn, displayColumn;
            List<string> autoSearchAttributes;
            if (!GetColumnNames(list, infoField, attributeChoiceView, out keyColumn, out displayColumn, out autoSearchAttributes))
            {
                return null;
            }
            return new ValueMembersInfo
            {
                PhysicalFieldName = keyColumn,
                DisplayFieldName = displayColumn,
                AdvancedTextFields = autoSearchAttributes
            };
        }

        /// <summary>
        /// Matches the tree branch test used in both conversions. For example, a Tree category in a
        /// tree view gives true, the same category in a list box or table view gives false, and any
        /// non-tree category gives false.
        /// </summary>
        public static bool IsTreeView(IAttributeChoiceView attributeChoiceView, ObjectCategory objectTypeCategory)
        {
            if ((objectTypeCategory == ObjectCategory.Tree) && (!(attributeChoiceView is ITableView)))
            {
                if (attributeChoiceView is IListBox)
                {
                    return false;
                }
                return true;
            }
            return false;
        }
        #endregion

        #endregion
    }
}
