namespace TalbeVia.CommonConstants
{
    /// <summary>
    /// Константы для работы с фильтрами
    /// </summary>
    public static class FilterConstants
    {
        /// <summary>
        /// тег условия фильтра
        /// </summary>
        public const string FilterCond = "FILTER_COND";

        /// <summary>
        /// FilterCond - начало записи
        /// </summary>
        public const string TagFilterCondBegin = "<" + FilterCond + ">";
        /// <summary>
        /// FilterCond - конец записи
        /// </summary>
        public const string TagFilterCondFinal = "</" + FilterCond + ">";

        /// <summary>
        /// условие фильтра (старый форммат)
        /// </summary>
        public const string FilterStr = "FilterStr";

        /// <summary>
        /// условие в виде SQL-запроса
        /// </summary>
        public const string SQLText = "SQLText";

        /// <summary>
        /// SQLText - начало записи
        /// </summary>
        public const string TagFilterSQLBegin = "<" + SQLText + ">";
        /// <summary>
        /// SQLText - конец записи
        /// </summary>
        public const string TagFilterSQLFinal = "</" + SQLText + ">";

        /// <summary>
        /// SQLText - экранированный апостроф
        /// </summary>
        public const string TagFilterSQLApostroph = "&apos;";

        /// <summary>
        /// SQLText - экранированная кавычка
        /// </summary>
        public const string TagFilterSQLQuote = "&quot;";

        /// <summary>
        /// Номер строки
        /// </summary>
        public const string RowNum = "RowNum";

        /// <summary>
        /// Имя таблицы
        /// </summary>
        public const string TableName = "TableName";

        /// <summary>
        /// Имя колонки
        /// </summary>
        public const string ColumnName = "ColumnName";

        /// <summary>
        /// Идентификатор относительного оператора сравнения
        /// </summary>
        public const string RelOperID = "RelOperID";

        /// <summary>
        /// Тип данных условия
        /// </summary>
        public const string ValueType = "ValueType";

        /// <summary>
        /// Значение условия
        /// </summary>
        public const string ValueData = "ValueData";

        /// <summary>
        /// Идентификатор логического оператора сравнения
        /// </summary>
        public const string LogOperID = "LogOperID";

        /// <summary>
        /// Идентификатор таблицы элемента фильтра
        /// </summary>
        public const string TableID = "TableID";


        /// <summary>
        /// Стиль отображения справочника
        /// </summary>
        public const string ListStyle = "ListStyle";

        /// <summary>
        /// Стиль выбора данных из справочника (подобно выпадающему)
        /// </summary>
        public const string KeyPressMode = "KeyPressMode";

        /// <summary>
        /// В каком виде отображать значения при выборе из списка: с полным путем расположения или без
        /// </summary>
        public const string ShowFullPath = "ShowFullPath";

        /// <summary>
        /// Код дополнительного поля из которого выбирается значение.
        /// </summary>
        public const string InfoField = "InfoField";

        /// <summary>
        /// Множественный выбор
        /// </summary>
        public const string MultiSelect = "MultiSelect";

        /// <summary>
        /// The multi select multi.
        /// </summary>
        public const string MultiSelectMulti = "Multi";

        /// <summary>
        /// Типизированные входные параметры
        /// </summary>
        public const string TypedParams = "TypedParam";

        /// <summary>
        /// Типизированные входные параметры включены
        /// </summary>
        public const string TypedParamsEnabled = "1";

       /// <summary>
       /// Полнотекстовый поиск
       /// </summary>
        public const string FullTextSearch = "FullTextSearch";

        /// <summary>
        /// имя реквизита нумератора
        /// </summary>
        public const string AttributeName = "AttributeName";

        /// <summary>
        /// Идентификатор
        /// </summary>
        public const string IDAttr = "ID";

        /// <summary>
        /// ссылка для фильтра из базы данных
        /// </summary>
        public const string FilterRefID = "RefID";
        /// <summary>
        /// название фильтра
        /// </summary>
        public const string FilterName = "Name";
        /// <summary>
        /// описание 
        /// </summary>
        public const string FilterDescription = "Comments";
        /// <summary>
        /// строковое обозначение таблицы, к которой относится фильтр
        /// </summary>
        public const string FilterTableRef = "TableID";
        /// <summary>
        /// числовое значение таблицы, к которой относится фильтр
        /// </summary>
        public const string FilterNumericTableRef = "NumericTableID";
        /// <summary>
        /// ссылка на документ/каталог, которому принадлежит фильтр
        /// </summary>
        public const string FilterOwnerRef = "OwnerID";
        /// <summary>
        /// является ли фильтр sql-фильтром
        /// </summary>
        public const string FilterIsSQL = "IsSQL";
        /// <summary>
        /// условие фильтра (строка в файле)
        /// </summary>
        public const string FilterConditionTextForLD3 = "LD3ConditionText";
        /// <summary>
        /// условие фильтра (строка в файле)
        /// </summary>
        public const string FilterConditionText = "ConditionText"; 
        /// <summary>
        /// Ссылка на родительский фильтр для настройки условий, оборажаемых в окне со странцами
        /// </summary>
        public const string FilterParamFilterRef = "ID";
        /// <summary>
        /// Номер входного парааметра
        /// </summary>
        public const string FilterParamNumber = "Number";
        /// <summary>
        /// Имя входного парааметра
        /// </summary>
        public const string FilterParamName = "Name";
        /// <summary>
        /// Заголовок входного парааметра
        /// </summary>
        public const string FilterParamDisplayLabel = "DisplayLabel";
        /// <summary>
        /// Тип входного парааметра
        /// </summary>
        public const string FilterParamDataTypeID = "DataTypeID";
        /// <summary>
        /// Класс контрола входного парааметра
        /// </summary>
        public const string FilterParamControlClass = "ControlClass";

        /// <summary>
        /// Дополнительные настройки входного параметра  для ЛД2.ХХ(1.ХХ версии класса FilterParam)
        /// </summary>
        public const string FilterParamProperties = "Properties";

        /// <summary>
        /// Дополнительные настройки входного параметра  для ЛД3.0 (ХХ версии класса FilterParam)
        /// </summary>
        public const string FilterParamPropertiesLd3 = "LD3Properties";

        /// <summary>
        /// Класс контрола входного параметра - поле ввода
        /// </summary>
        public const string TLDLblEdit = "TLDLblEdit";
        /// <summary>
        /// Класс контрола входного параметра - поле ввода даты
        /// </summary>
        public const string TLDLblEditDate = "TLDLblEditDate";
        /// <summary>
        /// Класс контрола входного параметра - комобобокс
        /// </summary>
        public const string TLDLblComboBox = "TLDLblComboBox";
        /// <summary>
        /// Класс контрола входного параметра - поле ввода ссылки на документ/заявку/каталог
        /// </summary>
        public const string TLDLblEditBtn = "TLDLblEditBtn";
        /// <summary>
        /// Класс контрола входного параметра - поле ввода даты и времени
        /// </summary>
        public const string TLDLblDateTimeEdit = "TLDLblDateTimeEdit";

   }
}
