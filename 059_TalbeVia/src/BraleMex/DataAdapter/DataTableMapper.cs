using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Reflection;
using TalbeVia.CommonTypes.Utils;

// ReSharper disable CheckNamespace
namespace BraleMex.DataAdapter
// ReSharper restore CheckNamespace
{
	/// <summary>
	/// Maps DataTable rows or DbDataReader records onto new T instances by column name. Each column
	/// passes through ignore checks, then name mapping, then property lookup, then conversion, then
	/// the property set, then post-processing.
	/// </summary>
	public class DataTableMapper<T> where T : class, new()
	{
		/// <summary>
		/// Shared by every closed DataTableMapper&lt;T&gt;. Entries are added and never removed, so
		/// each type is reflected over only once.
		/// </summary>
		private static Dictionary<Type, Dictionary<string,PropertyInfo>> _typesCache = new Dictionary<Type, Dictionary<string, PropertyInfo>>(); 


        /// <summary>
        /// Получить список свойств объекта
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        private static Dictionary<string, PropertyInfo> GetTypeCache(Type type)
        {
            // The dictionary is static and shared across threads, so the lookup and the insert
            // must happen under one lock. Without it, two mappers built at once could corrupt the
            // dictionary.
            lock (_typesCache)
            {
                Dictionary<string, PropertyInfo> reflectionCache;
                if (_typesCache.TryGetValue(type, out reflectionCache))
                    return reflectionCache;

                // Lookups ignore case, so a column "docid" still finds a property "DocID".
                reflectionCache = new Dictionary<string, PropertyInfo>(StringComparer.OrdinalIgnoreCase);
                // Reads properties of T, not of the type argument. This agrees only because the
                // constructor always passes typeof(T).
                PropertyInfo[] infoArray = typeof(T).GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                foreach (PropertyInfo property in infoArray)
                    reflectionCache[property.Name] = property;
                
                _typesCache[type] = reflectionCache;
                return reflectionCache;
            }
        }
        
        private readonly Dictionary<string, PropertyInfo> _propertyCache;
        /// <summary>
        /// Matched exactly and with case, unlike the mapping keys, which are lowercased.
        /// </summary>
        private readonly HashSet<string> _ignoredFields = new HashSet<string>();

        private Dictionary<string, string> _mapping;
        private ConvertDataValueDelegate _convertFunction;
        private PropertyValueSetDelegate _valueSetFunction;
	    private DataRow _currentRow;

        public DataTableMapper()
        {
            UseOnlyMappingFields = false;
            _propertyCache = GetTypeCache(typeof(T));
        }

        /// <summary>
        /// Функция пользовательского преобразования данных между полями таблицы и свойствами объекта
        /// </summary>
        public ConvertDataValueDelegate ConvertFunction
        {
            get { return _convertFunction; }
            set { _convertFunction = value; }
        }

        /// <summary>
        /// пост обработка установки значения свойства объекта
        /// </summary>
        public PropertyValueSetDelegate PropertySetPostProcessingFunction
        {
            get { return _valueSetFunction; }
            set { _valueSetFunction = value; }
        }

        /// <summary>
		/// Возвращает текущую обраюатывающую строки в режиме построчного заполнения объектов
        /// </summary>
        public DataRow CurrentRow
        {
			get { return _currentRow; }
        }
        
		/// <summary>
		/// Свойство означает что заданы имена полей данных не соответствующих именам свойств
		/// </summary>
        public bool HasMapping
        {
            get { return _mapping != null; }
        }

        /// <summary>
        /// Флаг устанавливает моде пропускания всех полей, для которых не найдено явное соответствие в маппинге
        /// </summary>
        public bool UseOnlyMappingFields { get; set; }        


        /// <summary>
        /// Получить имя свойства объекта по имени поля в таблице
        /// </summary>
        /// <param name="fieldName"></param>
        /// <returns></returns>
        public string this[string fieldName]
        {
            // Returns the property name for a table column, or null when the column must be
            // skipped. An ignored field gives null. A mapped field gives its target. With
            // UseOnlyMappingFields set, an unmapped field gives null. Otherwise the field name is
            // returned unchanged.
            get 
            {
                if (_ignoredFields.Contains(fieldName)) //заранее проверяем детально все игнорируемые поля, если вдруг что нужно будет добавить
                    return null;

                if (HasMapping && !string.IsNullOrEmpty(fieldName))
                {
                    var dataFieldName = fieldName.ToLower();

                    if (_mapping.ContainsKey(dataFieldName))
                        return _mapping[dataFieldName] ?? fieldName;

                    
                    if (UseOnlyMappingFields)
                        return null;
                }

                return fieldName;
            }
        }
		
		/// <summary>
		/// Добавить соответствие поля таблицы свойству объекта
		/// </summary>
		public void AddMapping(string dataColumnName, string objectPropertyName)
		{
            // Empty column names are dropped silently. A repeated column name, in any letter case,
            // makes Dictionary.Add throw.
            if (string.IsNullOrEmpty(dataColumnName)) 
                return;

            if (!HasMapping)
                _mapping = new Dictionary<string, string>();

            _mapping.Add(dataColumnName.ToLower(), objectPropertyName);
		}

        /// <summary>
        /// игнорировать маппинг для указанной колонки
        /// </summary>
        public void DisableMapping(string dataColumnName)
        {
            if (string.IsNullOrEmpty(dataColumnName))
                return;

            if (!HasMapping)
                _mapping = new Dictionary<string, string>();

            // An empty target makes the column match no property. Because the key is still
            // present, the column is also exempt from the UseOnlyMappingFields check.
            _mapping.Add(dataColumnName.ToLower(), "");
        }

        /// <summary>
        /// игнорировать указанное поле данных при заполнении объекта
        /// </summary>
        public void AddIgnoringField(string fieldName)
        {
            _ignoredFields.Add(fieldName);
        }

        /// <summary>
		/// Подключение словаря соответствия имен свойств и полей таблиц
        /// </summary>
        public void AddMapping(Dictionary<string, string> mapping)
        {
            foreach (var item in mapping)
                AddMapping(item.Key, item.Value);
        }

        /// <summary>
		/// Подключение словаря соответствия имен свойств и полей таблиц
        /// </summary>
        public void AddMapping(params KeyValuePair<string,string>[] mapping)
        {
            foreach (var item in mapping)
                AddMapping(item.Key, item.Value);
        }

        /// <summary>
        /// Получить свойство объекта по его имени
        /// </summary>
        /// <param name="propertyName"></param>
        /// <returns></returns>
        protected PropertyInfo GetPropertyInfo(string propertyName)
        {
            if (string.IsNullOrEmpty(propertyName))
                return null;

            PropertyInfo propertyInfo = null;
            _propertyCache.TryGetValue(propertyName, out propertyInfo);
            return propertyInfo;
        }

        /// <summary>
        /// Проставить сметод объекту по имени свойства
        /// </summary>
        /// <param name="val"></param>
        /// <returns></returns>
        protected PropertyInfo WritePropertyValue(T obj, string propertyName, object val) 
        {
            var prop = GetPropertyInfo(propertyName);
            if (prop != null)
                prop.SetValue(obj, val, null);

            return prop;
        }

        /// <summary>
        /// Установить значение поля объекта используя данные поля данных таблицы
        /// </summary>
        /// <param name="obj">объект установка поля которого требуется</param>
        /// <param name="fieldName">имя поля в таблице данных</param>
        /// <param name="val">значение</param>
        /// <returns></returns>
        protected PropertyInfo SetFieldValue2Property(T obj, string fieldName, object val)
        {
            var propName = this[fieldName];
            if (propName == null) //если поле обозначено для игнорирования возвращаемся...
                return null;

			var propInfo = GetPropertyInfo(propName);
			if (propInfo != null)
			{
			    // DB nulls and empty strings reach the converters as plain null, so converters see
			    // a single form of "no value".
			    if (CommonUtils.IsNullValue(val, ValueCompareOptions.EmptyStringIsNull | ValueCompareOptions.NullOrVoid))
			        val = null;

                //вызываем пред обработчик перед записью свойства
                if (ConvertDataValue(obj, propInfo, ref val))
                {   
                    propInfo.SetValue(obj, val, null);                    
                    //пост обработка после установки свойства у объекта
                    PropertySetPostProcessing(obj, propInfo, val);

                    return propInfo;
                }
			}

            return null;
        }

        /// <summary>
        /// создать объект на основе текущей записи объекта чтения DataReader
        /// </summary>
        /// <param name="reader"></param>
        /// <returns></returns>
        public T ReadObject(DbDataReader reader)
        {
            return ReadProps(new T(), reader);
        }

        /// <summary>
        /// заполнение свойств объекта данными из объекта DataReader
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="reader"></param>
        /// <returns></returns>
        protected T ReadProps(T obj, DbDataReader reader)
        {
            for (var i = 0; i < reader.FieldCount; i++)
                SetFieldValue2Property(obj, reader.GetName(i), reader.GetValue(i));

            return obj;
        }

        protected T ReadProps(T obj, DataRow row)
        {
            // CurrentRow is visible only for the duration of this loop, so converters can read
            // sibling columns. It is not safe to use while several threads fill objects through
            // the same mapper instance.
            _currentRow = row;

            foreach (var col in row.Table.Columns)
                SetFieldValue2Property(obj, ((DataColumn)col).ColumnName, row[(DataColumn)col]);

            _currentRow = null;
            return obj;
        }

        /// <summary>
        /// проверить возможность загрузки значения поля t,e данных в свойство объекта
        /// и произвести сама конвертацию значения
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="destinationProperty"></param>
        /// <param name="propertyValue"></param>
		/// <returns></returns>
        protected virtual bool ConvertDataValue(T obj, PropertyInfo destinationProperty, ref object propertyValue)
        {
            // With no delegate set, every value is accepted as is.
            return (_convertFunction == null) || _convertFunction(obj, destinationProperty, ref propertyValue);
        }

        protected virtual void PropertySetPostProcessing(T obj, PropertyInfo propertyInfo, object propertyValue)
        {
            if (_valueSetFunction != null)
                _valueSetFunction(obj, propertyInfo, propertyValue);
        }

        /// <summary>
        /// создание списка объектов на основе таблицы данных
        /// </summary>
        /// <param name="table"></param>
        /// <returns></returns>
        public virtual List<T> GetObjectList(DataTable table)
        {
            var list = new List<T>();
            if (table != null)
                foreach (DataRow row in table.Rows)
                    list.Add(CreateFromRow(row));
            
            return list;
        }

        public virtual T[] GetObjectArray(DataTable table)
        {
            return GetObjectList(table).ToArray();
        }

        public virtual List<T> GetObjectList(IList<DataRow> rows)
        {
            var list = new List<T>();
            if (rows != null)
            {
                foreach (DataRow row in rows)
                    list.Add(CreateFromRow(row));
            }
            return list;
        }

        public virtual T[] GetObjectArray(IList<DataRow> rows)
        {
            return GetObjectList(rows).ToArray();
        }

        public virtual T CreateFromRow(DataRow row)
        {
            // A null row yields null rather than an empty object.
            return row == null ? default(T) : ReadProps(new T(), row);
        }

        public delegate bool ConvertDataValueDelegate(object obj, PropertyInfo destinationProperty, ref object propertyValue);

        public delegate void PropertyValueSetDelegate(object obj, PropertyInfo destinationProperty, object propertyValue);
    }
}
