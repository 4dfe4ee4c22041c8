/*
 * Serializable value holders that describe a saved filter, with no behaviour of their own.
 * FilterData carries identity, name, owner, target table, an optional SQL text flagged by IsSQL,
 * and lists of conditions and parameters. Each FilterConditionInfo is one condition row joined by
 * a logical operation. Each FilterParameterInfo describes one parameter and its input control. The
 * two structs are simple name/value pairs used for group work with filters.
 */
using System.Collections.Generic;
using TalbeVia.Common.Interfaces.CommonTypes.Definitions;

namespace TalbeVia.CommonTypes
{
    [System.Serializable]
    public sealed class FilterData
    {
        public FilterData()
        {
            // Both lists start empty rather than null, so new instances can be added to or
            // enumerated at once. The public setters still allow null to be assigned.
            Conditions = new List<FilterConditionInfo>();
            Parameters = new List<FilterParameterInfo>();
        }

        public long ID { get; set; }
        public long InternalFilterID { get; set; }
        public string FilterName { get; set; }
        /// <summary>
        /// IsSQL and SQLText sit beside the Conditions list, and this class enforces no consistency
        /// between them.
        /// </summary>
        public bool IsSQL { get; set; }

        public string SQLText { get; set; }

        public string Description { get; set; }
        public bool IsPersonal { get; set; }
        public long OwnerID { get; set; }
        public long TableID { get; set; }

        public List<FilterConditionInfo> Conditions { get; set; }
        public List<FilterParameterInfo> Parameters { get; set; }
    }

    [System.Serializable]
    public sealed class FilterConditionInfo
    {
        /// <summary>
        /// Starting at -1 rather than 0 marks a row number that has not been assigned.
        /// </summary>
        private int _rowNumber = -1;
        public int RowNumber
        {
            get { return _rowNumber; }
            set { _rowNumber = value; }
        }
        public string TableName { get; set; }
        public string ColumnName { get; set; }
        public RelativeOperation RelOperID { get; set; }
        public OperandType ValueType { get; set; }
        /// <summary>
        /// The operand is held as text whatever ValueType says.
        /// </summary>
        public string ValueData { get; set; }
        /// <see cref="TalbeVia.Common.Interfaces.CommonTypes.Definitions.LogicalOperation.LogOperID"/>
        public LogicalOperation LogOperID { get; set; }
    }

    [System.Serializable]
    public sealed class FilterParameterInfo
    {
        /// <summary>
        /// This is a decimal, while FilterData.ID is a long.
        /// </summary>
        public decimal FilterDatabaseID { get; set; }
        /// <summary>
        /// _number, _listStyle and _showFullPath start at -1, and the string fields start empty, so
        /// a new instance reads as "not set" rather than 0 or null. The bool fields and
        /// _autoSearchMode keep their default values.
        /// </summary>
        private int _number = -1; // Номер параметра
        private string _tableName = string.Empty; // Имя таблицы из которой нужно брать данные для табличной кнопки

        private string _infoField = string.Empty; // Поле, из данных которого формируется текст параметра
        private int _listStyle = -1;

        private FilterAutoSearchMode _autoSearchMode;

        private int _showFullPath = -1;

        private bool _multiSelect;

        private bool _typedParam; //типизированный параметр

        private bool _fullTextSearch; //параметр, содержащий тескт, введенный для полнотекстового поиска

        private string _attributeName = string.Empty; // Имя, дающее возможность среди параметров найти нужный

        #region public свойства

        public int Number
        {
            get { return _number; }
            set { _number = value; }
        }
        /// <summary>
        /// These auto-properties start as null, unlike TableName, InfoField and AttributeName,
        /// which start as empty strings.
        /// </summary>
        public string PhysicalName { get; set; }
        public string DisplayLabel { get; set; }
        public DataType TypeDatabaseID { get; set; }

        public ControlClassType ControlClass { get; set; }

        public string TableName
        {
            get { return _tableName; }
            set { _tableName = value; }
        }

        public string InfoField
        {
            get { return _infoField; }
            set { _infoField = value; }
        }

        public int ListStyle
        {
            get { return _listStyle; }
            set { _listStyle = value; }
        }

        public FilterAutoSearchMode AutoSearch
        {
            get { return _autoSearchMode; }
            set { _autoSearchMode = value; }
        }
        /// <summary>
        /// This is an int rather than a bool, so -1 can mean "not set" alongside real values.
        /// </summary>
        public int ShowFullPath
        {
            get { return _showFullPath; }
            set { _showFullPath = value; }
        }

        public bool MultiSelect
        {
            get { return _multiSelect; }
            set { _multiSelect = value; }
        }
        public bool TypedParam
        {
            get { return _typedParam; }
            set { _typedParam = value; }
        }
        public bool FullTextSearch
        {
            get { return _fullTextSearch; }
            set { _fullTextSearch = value; }
        }

        public string AttributeName
        {
            get { return _attributeName; }
            set { _attributeName = value; }
        }
        #endregion
    }

    /// <summary>
    /// структура для отображения информации в назначении групповой работы с фильтрами
    /// </summary>
    public struct FilterSimpleStructure
    {
        /// <summary>
        /// The id is decimal, which matches FilterParameterInfo.FilterDatabaseID rather than the
        /// long FilterData.ID.
        /// </summary>
        public decimal FilterID;
        public string FilterName;

        public FilterSimpleStructure(decimal filterID, string filterName)
        {
            FilterID = filterID;
            FilterName = filterName;
        }
    }

    /// <summary>
    /// структура для отображения информации и значений параметров в назначении групповой работы с фильтрами
    /// </summary>
    public struct FilterParameterStructure
    {
        /// <summary>
        /// Both members are strings, so any typed parameter value is carried in text form.
        /// </summary>
        public string ParameterName;
        public string ParameterValue;

        public FilterParameterStructure(string parameterName, string parameterValue)
        {
            ParameterName = parameterName;
            ParameterValue = parameterValue;
        }
    }
}
