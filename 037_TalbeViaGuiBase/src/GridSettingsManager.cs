/*
 * Saves the layout of a DevExpress GridView to user configuration as flat strings and rebuilds it
 * later. The layout covers column widths, visible columns with caption overrides, sort and group
 * order, locked columns and auto-filter row text. The private GridSettings struct links the two
 * sides: one constructor reads a live grid, its string properties write each part as "key=value"
 * items joined by ';', the other constructor parses those strings back, and Apply or ApplyDefault
 * puts them onto a grid. SetGridSettings saves through ConfigurationHelper.UserConfig, while
 * GetGridSettings and GetDefaultGridSettings load from user config or an application config
 * section. The Get methods return the layout as a plain object, which callers pass back to
 * ApplyGridSettings or ApplyDefaultGridSettings. When no sort order is stored, a named default
 * sorting loaded by DefaultSortingHelper can be used instead.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using DevExpress.Data;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;
using TalbeVia.BusinessObjects.Interfaces;
using log4net;
using System.Configuration;

namespace TalbeVia.GuiBase
{
    /// <summary> Сохранение и чтение настроек гридов
    /// </summary>
    public class GridSettingsManager
    {
        /// <summary>
        /// Shared logger, written to only when parsing stored settings throws inside the Get
        /// methods.
        /// </summary>
        private static ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Holds the six parts of one grid layout in read-only collections; once built, an instance
        /// is not changed, only read by the string properties and the Apply methods.
        /// </summary>
        private struct GridSettings
        {
            /// <summary>
            /// Separates items in a part, e.g. the two widths in "Name=120;Date=80".
            /// </summary>
            public const char ExternalSeparator = ';';
            /// <summary>
            /// Separates a field name from its value inside one item.
            /// </summary>
            public const char InternalSeparator = '=';

            public enum SortMode
            {
                Ascending,
                Descending
            }

            /// <summary>
            /// The concrete collection types depend on the constructor: the string constructor
            /// fills Hashtable, ArrayList and List instances, the grid constructor fills arrays, a
            /// List and a Dictionary.
            /// </summary>
            private readonly ICollection SortColumns;//порядок сортировки
            private readonly IDictionary ColumnWidths; //ширина всех колонок
            private readonly ICollection VisibleColumns; //имя и альтернативное отображение видимых колонок и порядок
            private readonly ICollection GroupColumns;//порядок группировки
            private readonly ICollection LockColumns;//закреплённые колонки
            private readonly ICollection AutoRowFilterColumns;//фильтры с автоматической строкой

            /// <summary>
            /// Each argument is one ';'-separated part; null or empty gives an empty collection.
            /// Input that does not parse throws to the caller: an item without '=' in widths,
            /// sorting, grouping or filters, a non-numeric width, an unknown sort name, or a field
            /// repeated in widths or filters. Example: widths "Name=120;Date=80" becomes {Name:120,
            /// Date:80}.
            /// </summary>
            public GridSettings(string widths, string visible, string sorting, string grouping, string locking, string filters)
            {
                string[] arr = new string[2];
                Hashtable tColumnWidths = new Hashtable();
                if (!string.IsNullOrEmpty(widths))
                    foreach (string str in widths.Split(GridSettings.ExternalSeparator))
                    {
                        arr = str.Split(InternalSeparator);
                        tColumnWidths.Add(arr[0], int.Parse(arr[1]));
                    }
                this.ColumnWidths = tColumnWidths;
                List<ColumnEntry> tVisibleColumns = new List<ColumnEntry>();
                if (!string.IsNullOrEmpty(visible))
                    foreach (string str in visible.Split(ExternalSeparator))
                    {
                        arr = str.Split(InternalSeparator);
                        // A visible item may omit the caption: "Name=Client" keeps the override
                        // "Client", while a bare "Name" gets an empty caption, so the grid's own
                        // caption stays.
                        if (arr.Length == 2)
                            tVisibleColumns.Add(new ColumnEntry(arr[0], arr[1]));
                        else
                            tVisibleColumns.Add(new ColumnEntry(arr[0]));
                    }
                this.VisibleColumns = tVisibleColumns;
                ArrayList tSortColumns = new ArrayList();
                if (!string.IsNullOrEmpty(sorting) && !string.IsNullOrEmpty(sorting))
                    foreach (string str in sorting.Split(ExternalSeparator))
                    {
                        arr = str.Split(InternalSeparator);
                        // The second half must be a ColumnSortOrder member name, as
                        // SortColumnsString writes it, e.g. "Date=Descending".
                        tSortColumns.Add(new SortEntry(arr[0], arr[1]));
                    }
                this.SortColumns = tSortColumns;
                ArrayList tGroupColumns = new ArrayList();
                if (!string.IsNullOrEmpty(grouping))
                    foreach (string str in grouping.Split(ExternalSeparator))
                    {
                        arr = str.Split(InternalSeparator);
                        // Group items use the same Field=Order form as sorting; their list order
                        // becomes the group level.
                        tGroupColumns.Add(new SortEntry(arr[0], arr[1]));
                    }
                this.GroupColumns = tGroupColumns;
                List<string> tLockColumns = new List<string>();
                if (!string.IsNullOrEmpty(locking))
                    foreach (string str in locking.Split(ExternalSeparator))
                    {
                        // Locked columns are bare field names with no '=' part.
                        tLockColumns.Add(str);
                    }
                this.LockColumns = tLockColumns;
                Hashtable tAutoRowFilterColumns = new Hashtable();
                if (!string.IsNullOrEmpty(filters))
                    foreach (string str in filters.Split(ExternalSeparator))
                    {
                        arr = str.Split(InternalSeparator);
                        // The filter text is kept unparsed and written back into the auto-filter
                        // row cell as is.
                        tAutoRowFilterColumns.Add(arr[0], arr[1]);
                    }
                this.AutoRowFilterColumns = tAutoRowFilterColumns;
            }

            /// <summary>
            /// Pairs a field name with a DevExpress sort direction; the same type serves both the
            /// sort list and the group list.
            /// </summary>
            public struct SortEntry
            {
                public readonly DevExpress.Data.ColumnSortOrder Order;
                public readonly string Field;

                public SortEntry(string field, ColumnSortOrder order)
                {
                    this.Order = order;
                    this.Field = field;
                }

                public SortEntry(string field, string order)
                {
                    // Enum.Parse throws on a name that is not a member; through the Get methods
                    // this ends as a logged error and a null result.
                    this.Order = (DevExpress.Data.ColumnSortOrder)Enum.Parse(typeof(DevExpress.Data.ColumnSortOrder), order);
                    this.Field = field;
                }
            }

            /// <summary>
            /// One visible column: its field name plus an optional caption that replaces the grid's
            /// caption on apply.
            /// </summary>
            public class ColumnEntry
            {
                public readonly string FieldName;
                public readonly string Caption; //возможно alternative caption

                /// <summary>
                /// A null, empty or whitespace caption counts as no override, so Apply leaves the
                /// column's caption alone.
                /// </summary>
                public bool IsCaptionOverlayed { get { return !string.IsNullOrWhiteSpace(this.Caption); } }

                public ColumnEntry(string fieldName)
                {
                    FieldName = fieldName;
                    Caption = string.Empty;
                }

                public ColumnEntry(string fieldName, string caption)
                {
                    FieldName = fieldName;
                    Caption = caption;
                }

                /// <summary>
                /// VisibleColumnsString uses this text through StringBuilder.Append(object), giving
                /// "Name" or "Name=Client".
                /// </summary>
                public override string ToString()
                {
                    if(string.IsNullOrWhiteSpace(Caption))
                        return FieldName;
                    else
                        return string.Concat(FieldName, InternalSeparator, Caption);
                }
            }
            /// <summary>
            /// Items come out in the dictionary's enumeration order, not the grid's column order;
            /// the parser reads them back into a map, so their order does not matter.
            /// </summary>
            public string ColumnWidthsString
            {
                get
                {
                    string result = string.Empty;
                    DictionaryEntry entry;
                    for (IDictionaryEnumerator enumerator = this.ColumnWidths.GetEnumerator(); enumerator.MoveNext(); )
                    {
                        entry = (DictionaryEntry)enumerator.Current;
                        // The separator goes only between items, so a single column gives
                        // "Name=120" with no trailing ';'.
                        if (result != string.Empty)
                            result += GridSettings.ExternalSeparator;
                        result += entry.Key.ToString() + GridSettings.InternalSeparator + entry.Value.ToString();
                    }
                    return result;
                }
            }

            /// <summary>
            /// List order is the display order, because Apply assigns VisibleIndex 0, 1, 2… in this
            /// order.
            /// </summary>
            public string VisibleColumnsString
            {
                get
                {
                    StringBuilder builder = new StringBuilder();
                    foreach (ColumnEntry entry in this.VisibleColumns)
                    {
                        if (builder.Length > 0)
                            builder.Append(GridSettings.ExternalSeparator);
                        builder.Append(entry);
                    }
                    return builder.ToString();
                }
            }

            /// <summary>
            /// E.g. "Date=Descending;Name=Ascending"; item order is sort priority, taken from the
            /// SortIndex slots in the grid constructor.
            /// </summary>
            public string SortColumnsString
            {
                get
                {
                    string result = string.Empty;
                    foreach (SortEntry entry in this.SortColumns)
                    {
                        if (result != string.Empty)
                            result += GridSettings.ExternalSeparator;
                        result += entry.Field + GridSettings.InternalSeparator + entry.Order.ToString();
                    }
                    return result;
                }
            }

            /// <summary>
            /// Same format as sorting; item order is the grouping level.
            /// </summary>
            public string GroupColumnsString
            {
                get
                {
                    string result = string.Empty;
                    foreach (SortEntry entry in this.GroupColumns)
                    {
                        if (result != string.Empty)
                            result += GridSettings.ExternalSeparator;
                        result += entry.Field + GridSettings.InternalSeparator + entry.Order.ToString();
                    }
                    return result;
                }
            }

            public string LockColumnsString
            {
                get
                {
                    string result = string.Empty;
                    foreach (string lockColumn in this.LockColumns)
                    {
                        if (result != string.Empty)
                            result += GridSettings.ExternalSeparator;
                        result += lockColumn;
                    }
                    return result;
                }
            }

            /// <summary>
            /// Each element is cast to KeyValuePair&lt;string, string&gt;, which matches the
            /// Dictionary that the grid constructor fills; SetGridSettings reads this property only
            /// from such an instance.
            /// </summary>
            public string AutoFilterRowString
            {
                get
                {
                    StringBuilder builder = new StringBuilder(string.Empty);
                    foreach (KeyValuePair<string, string> pair in this.AutoRowFilterColumns)
                    {
                        if (builder.ToString() != string.Empty)
                            builder.Append(GridSettings.ExternalSeparator);
                        builder.Append(pair.Key.ToString());
                        builder.Append(GridSettings.InternalSeparator);
                        builder.Append(pair.Value);
                    }
                    return builder.ToString();
                }
            }

            /// <summary>
            /// Walks every column once. The arrays are sized from the grid's counts and filled at
            /// each column's own index, so slot i of tVisibleColumns holds the column at
            /// VisibleIndex i, and the group and sort arrays follow GroupIndex and SortIndex the
            /// same way.
            /// </summary>
            public GridSettings(DevExpress.XtraGrid.Views.Grid.GridView grid, ISchemaProvider schema)
            {
                Hashtable tCaptionsMap = new Hashtable(grid.Columns.Count);
                Hashtable tColumnWidths = new Hashtable(grid.Columns.Count);
                ColumnEntry[] tVisibleColumns = new ColumnEntry[grid.VisibleColumns.Count];
                SortEntry[] tGroupColumns = new SortEntry[grid.GroupCount];
                SortEntry[] tSortColumns = new SortEntry[grid.SortedColumns.Count];
                List<String> tLockColumns = new List<string>();
                Dictionary<String, String> tAutoRowFilterColumns = new Dictionary<string, string>();
                foreach (GridColumn column in grid.Columns)
                {
                    tCaptionsMap.Add(column.FieldName, column.Caption);
                    tColumnWidths.Add(column.FieldName, column.Width);
                    if (grid.VisibleColumns.Contains(column)) //колонка видимая
                    {
                        // Caption defined for the field in the schema, or null when no schema is
                        // given or the schema has no such field.
                        string fieldCaption = schema == null || schema[column.FieldName] == null ? null : schema[column.FieldName].Caption;//caption поля из схемы
                        // Only a caption that differs from the schema's is kept. With schema
                        // "Client" and grid "Client", null is stored and the item saves as "Name";
                        // with grid caption "Customer" it saves as "Name=Customer". Without a
                        // schema, every non-null grid caption is kept.
                        fieldCaption = column.Caption == fieldCaption ? null : column.Caption;//если поле переопределено
                        tVisibleColumns[column.VisibleIndex] = new ColumnEntry(column.FieldName, fieldCaption);
                    }
                    // Only grouped columns are checked for AllowMove == false, so a fixed column
                    // that is not grouped is not saved as locked.
                    if (column.GroupIndex >= 0)
                    {
                        tGroupColumns[column.GroupIndex] = new SortEntry(column.FieldName, column.SortOrder);
                        if (!column.OptionsColumn.AllowMove) //не двигается
                        {
                            tLockColumns.Add(column.FieldName);
                        }
                    }
                    if (column.SortIndex >= 0)
                        tSortColumns[column.SortIndex] = new SortEntry(column.FieldName, column.SortOrder);
                    // Reads the cell of the auto-filter row; `as string` turns non-string values
                    // into null, so they are skipped along with empty text.
                    string text = grid.GetRowCellValue(GridControl.AutoFilterRowHandle, column) as string;
                    if (!string.IsNullOrEmpty(text))
                        tAutoRowFilterColumns.Add(column.FieldName, text);
                }
                this.ColumnWidths = tColumnWidths;
                this.VisibleColumns = tVisibleColumns;
                this.GroupColumns = tGroupColumns;
                this.SortColumns = tSortColumns;
                this.LockColumns = tLockColumns;
                this.AutoRowFilterColumns = tAutoRowFilterColumns;
            }

            /// <summary>
            /// Applies the saved layout in this order: widths, visibility and captions, sort order,
            /// grouping, filter text, locks. Any field that ColumnByFieldName cannot find in the
            /// grid is skipped without error.
            /// </summary>
            public void Apply(GridView grid)
            {
                foreach (GridColumn column in grid.Columns)
                {
                    // Hiding everything first means any column not in VisibleColumns stays hidden,
                    // including columns added to the grid after the layout was saved.
                    column.Visible = false;
                }
                GridColumn column2;
                foreach (DictionaryEntry entry in this.ColumnWidths)
                {
                    column2 = grid.Columns.ColumnByFieldName(entry.Key.ToString());
                    if (column2 != null) { column2.Width = (int)entry.Value; }
                }
                int index = 0;
                foreach (ColumnEntry columnEntry in this.VisibleColumns)
                {
                    column2 = grid.Columns.ColumnByFieldName(columnEntry.FieldName);
                    if (column2 != null)
                    {
                        if (columnEntry.IsCaptionOverlayed && column2.Caption != columnEntry.Caption)
                            column2.Caption = columnEntry.Caption;

                        // The index grows only for columns found, so missing fields leave no gaps:
                        // saved "A;X;B" with X gone gives A=0 and B=1.
                        column2.VisibleIndex = index++;
                    }
                }
                #region(PUH-2706)Сортировка документов
                // Sorting runs before grouping, and the group loop sets SortOrder again, so for a
                // column in both lists the group entry's order is the one left.
                this.ApplySorting(grid);
                #endregion

                index = 0;
                foreach (SortEntry groupEntry in this.GroupColumns)
                {
                    column2 = grid.Columns.ColumnByFieldName(groupEntry.Field);
                    if (column2 != null)
                    {
                        column2.GroupIndex = index++;
                        column2.SortOrder = groupEntry.Order;
                    }
                }
                foreach (DictionaryEntry filterEntry in this.AutoRowFilterColumns)
                {
                    column2 = grid.Columns.ColumnByFieldName(filterEntry.Key.ToString());
                    if (column2 != null)
                    {
                        // Puts the saved text back into the column's auto-filter row cell.
                        grid.SetRowCellValue(GridControl.AutoFilterRowHandle, column2, filterEntry.Value);
                    }
                }
                index = 0;
                foreach (string lockColumn in this.LockColumns)
                {
                    column2 = grid.Columns.ColumnByFieldName(lockColumn);
                    if (column2 != null)
                    {
                        // A locked column cannot be hidden, moved, focused or grouped by the user.
                        column2.OptionsColumn.AllowShowHide = false;
                        column2.OptionsColumn.AllowMove = false;
                        column2.OptionsColumn.AllowFocus = false;
                        column2.OptionsColumn.AllowGroup = DevExpress.Utils.DefaultBoolean.False;
                    }
                }
            }
            #region(PUH-2706)Сортировка документов
            /// <summary>
            /// Sets only SortOrder on each listed column found in the grid. Apply and
            /// ApplyDefaultSorting both use it.
            /// </summary>
            internal void ApplySorting(GridView grid)
            {
                foreach (SortEntry entry in this.SortColumns)
                {
                    GridColumn column = grid.Columns.ColumnByFieldName(entry.Field);
                    if (column != null)
                    {
                        column.SortOrder = entry.Order;
                    }
                }
            }
            #endregion
            /// <summary>
            /// Differs from Apply in four ways. It hides columns only when a visible list exists,
            /// so an empty default keeps the grid's own visibility. It sets widths before
            /// visibility. It writes no filter-row text. Locked columns keep their AllowShowHide
            /// value.
            /// </summary>
            public void ApplyDefault(GridView grid)
            {
                GridColumn column;

                foreach (DictionaryEntry entry in this.ColumnWidths)
                {
                    column = grid.Columns.ColumnByFieldName(entry.Key.ToString());
                    if (column != null) { column.Width = (int)entry.Value; }
                }
                if(this.VisibleColumns.Count != 0)
                    foreach (GridColumn column2 in grid.Columns)
                    {
                        column2.Visible = false;
                    }
                int index = 0;
                foreach (ColumnEntry columnEntry in this.VisibleColumns)
                {
                    column = grid.Columns.ColumnByFieldName(columnEntry.FieldName);
                    if (column != null)
                    {
                        if (columnEntry.IsCaptionOverlayed && column.Caption != columnEntry.Caption)
                            column.Caption = columnEntry.Caption;

                        column.VisibleIndex = index++;
                    }
                }
                foreach (SortEntry sortEntry in this.SortColumns)
                {
                    column = grid.Columns.ColumnByFieldName(sortEntry.Field);
                    if (column != null)
                    {
                        column.SortOrder = sortEntry.Order;
                    }
                }
                index = 0;
                foreach (SortEntry groupEntry in this.GroupColumns)
                {
                    column = grid.Columns.ColumnByFieldName(groupEntry.Field);
                    if (column != null)
                    {
                        column.GroupIndex = index++;
                        column.SortOrder = groupEntry.Order;
                    }
                }
                foreach (string lockColumn in this.LockColumns)
                {
                    column = grid.Columns.ColumnByFieldName(lockColumn);
                    if (column != null)
                    {
                        column.OptionsColumn.AllowMove = false;
                        column.OptionsColumn.AllowFocus = false;
                        column.OptionsColumn.AllowGroup = DevExpress.Utils.DefaultBoolean.False;
                    }
                }
            }

        }

        /// <summary>
        /// Same as the two-argument overload with no default sorting name.
        /// </summary>
        public static object GetGridSettings(string configurationNode)
        {
            return GetGridSettings(configurationNode, null);
        }

        /// <summary>
        /// True only when no sorting is stored and a subsection is named. Sorting "" with
        /// subsection "Docs" gives true; "Date=Ascending" gives false whatever the subsection.
        /// </summary>
        private static bool NeedDefaultSorting(string defaultSortingSubsection, string sorting)
        {
            return String.IsNullOrEmpty(sorting) && !String.IsNullOrEmpty(defaultSortingSubsection);
        }

        /// <summary>
        /// Widths and Visible must both be present; if either is empty, null is returned, meaning
        /// no usable saved layout. The other parts may be empty. A parse error is logged and also
        /// yields null. On success the struct is returned boxed as object, so callers never see the
        /// private type.
        /// </summary>
        public static object GetGridSettings(string configurationNode, string defaultSortingSubsection)
        {
            string widths = ConfigurationHelper.UserConfig.GetConfigurationString(configurationNode, GridSettingsManager.Widths, string.Empty);
            if (string.IsNullOrEmpty(widths))
            {
                return null;
            }

            string visible = ConfigurationHelper.UserConfig.GetConfigurationString(configurationNode, GridSettingsManager.Visible, string.Empty);
            if (string.IsNullOrEmpty(visible))
                return null;
            string sorting = ConfigurationHelper.UserConfig.GetConfigurationString(configurationNode, GridSettingsManager.Sorting, string.Empty);
            string grouping = ConfigurationHelper.UserConfig.GetConfigurationString(configurationNode, GridSettingsManager.Grouping, string.Empty);
            string locking = ConfigurationHelper.UserConfig.GetConfigurationString(configurationNode, GridSettingsManager.Locking, string.Empty);
            string autofilterrow = ConfigurationHelper.UserConfig.GetConfigurationString(configurationNode, GridSettingsManager.AutoFilterRow, string.Empty);
            // The default sorting string replaces the empty one before parsing, so it goes through
            // the same parse and error path as stored values.
            if (NeedDefaultSorting(defaultSortingSubsection, sorting))
            {
                sorting = DefaultSortingHelper.Load(defaultSortingSubsection);
            }
            try
            {
                return new GridSettings(widths, visible, sorting, grouping, locking, autofilterrow);
            }
            catch (Exception exception)
            {
                log.Error("Ошибка при чтении настроек таблицы", exception);
            }
            return null;
        }

        /// <summary>
        /// Does nothing for a null grid or for anything that is not a GridSettings, including the
        /// null that the Get methods return, so their result can be passed straight in.
        /// </summary>
        public static void ApplyGridSettings(DevExpress.XtraGrid.Views.Grid.GridView grid, object settings)
        {
            if (grid == null || !(settings is GridSettings)) { return; }
            ((GridSettings)settings).Apply(grid);
        }

        /// <summary>
        /// Same guard as ApplyGridSettings, but applies the ApplyDefault variant.
        /// </summary>
        public static void ApplyDefaultGridSettings(DevExpress.XtraGrid.Views.Grid.GridView grid, object settings)
        {
            if (grid == null || !(settings is GridSettings)) { return; }
            ((GridSettings)settings).ApplyDefault(grid);
        }

        /// <summary>
        /// Takes a snapshot of the grid and writes each part under the node with the same keys that
        /// GetGridSettings reads, so a save followed by a load restores the layout.
        /// </summary>
        public static void SetGridSettings(string configurationNode, DevExpress.XtraGrid.Views.Grid.GridView grid, ISchemaProvider schema = null)
        {
            if (grid == null) { return; }
            GridSettings tSettings = new GridSettings(grid, schema);
            ConfigurationHelper.UserConfig.SetConfigurationString(configurationNode, GridSettingsManager.Widths, tSettings.ColumnWidthsString);
            ConfigurationHelper.UserConfig.SetConfigurationString(configurationNode, GridSettingsManager.Visible, tSettings.VisibleColumnsString);
            ConfigurationHelper.UserConfig.SetConfigurationString(configurationNode, GridSettingsManager.Sorting, tSettings.SortColumnsString);
            ConfigurationHelper.UserConfig.SetConfigurationString(configurationNode, GridSettingsManager.Grouping, tSettings.GroupColumnsString);
            ConfigurationHelper.UserConfig.SetConfigurationString(configurationNode, GridSettingsManager.Locking, tSettings.LockColumnsString);
            ConfigurationHelper.UserConfig.SetConfigurationString(configurationNode, GridSettingsManager.AutoFilterRow, tSettings.AutoFilterRowString);
        }

        /// <summary>
        /// These strings are the config key names under each node; saving and loading both use
        /// these constants, so changing one leaves settings saved under the old key unread.
        /// </summary>
        private const string Widths = "Widths";
        private const string Visible = "Visible";
        private const string Sorting = "Sorting";
        private const string Grouping = "Groping";
        private const string Locking = "Locking";
        private const string AutoFilterRow = "AutoFilterRow";
        #region(PUH-2821)Настройки таблиц по умолчанию
        /// <summary>
        /// Reads the application config section "UserSettingsGroup/&lt;displayedObjectName&gt;" and
        /// returns null if there is none. Unlike GetGridSettings, no part is required, and empty
        /// parts give empty collections. Parse errors are logged and give null.
        /// </summary>
        public static object GetDefaultGridSettings(string displayedObjectName, string defaultSortingSubsection = null)
        {
            UserSettingsHelper userSettingsHelper = (UserSettingsHelper)ConfigurationManager.GetSection("UserSettingsGroup" + "/" + displayedObjectName);
            if (userSettingsHelper == null)
            {
                return null;
            }
            string grouping = userSettingsHelper.GroupingColumns;
            string locking = userSettingsHelper.LockingColumns;
            string sorting = userSettingsHelper.SortingColumns;
            string widths = userSettingsHelper.WidthsColumns;
            string visible = userSettingsHelper.VisibleColumns;
            string autofilterrow = userSettingsHelper.AutoFilterRowColumns;
            if (NeedDefaultSorting(defaultSortingSubsection, sorting))
            {
                sorting = DefaultSortingHelper.Load(defaultSortingSubsection);
            }
            try
            {

                return new GridSettings(widths, visible, sorting, grouping, locking, autofilterrow);
            }
            catch (Exception exception)
            {
                log.Error("Ошибка при чтении настроек таблицы:", exception);
            }
            return null;
        }
        #endregion
        #region(PUH-2706)Сортировка документов
        /// <summary>
        /// Loads the named sorting and applies only the sort orders, leaving every other column
        /// setting as it is; a missing or empty sorting changes nothing.
        /// </summary>
        public static void ApplyDefaultSorting(GridView grid, string sortingSubsection)
        {

            string sorting = DefaultSortingHelper.Load(sortingSubsection);
            if (string.IsNullOrEmpty(sorting))
            {
                return;
            }
            // All other parts are null, so their collections are empty. A malformed sorting string
            // throws to the caller here, because there is no catch as in the Get methods.
            GridSettings tSettings = new GridSettings(null, null, sorting, null, null, null);

            tSettings.ApplySorting(grid);

        }
        #endregion
    }
}
