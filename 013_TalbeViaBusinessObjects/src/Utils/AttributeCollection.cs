/*
 * Presents one DataRow as a string-keyed dictionary of attributes. Reads go through typed getters
 * that map DBNull and missing columns to chosen defaults. Writes made through SetAttributeValue
 * (the indexer setter, SetValue and Restore) run under a lock on the row and pass through the
 * begin and end change callbacks given to the constructor. The value a column held before its
 * first real change is kept in modifiedAttributes until AcceptChanges clears it or Restore writes
 * it back. Add, AddChild and the child setters add columns on demand and write the row directly,
 * with no callbacks and no tracking.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.BusinessObjects.Interfaces.Exceptions;
using TalbeVia.CommonTypes.Utils;

namespace TalbeVia.BusinessObjects.Utils
{
    using System.Reflection;

    using TalbeVia.Common.Interfaces.CommonTypes.Utils;
    using TalbeVia.CommonTypes;
    using TalbeVia.Repository;

    using log4net;

    public class AttributeCollection : IAttributeCollection
    {
        /// <summary>
        /// Called before each tracked write with the name and new value; returning false makes
        /// SetAttributeValue leave without touching the row.
        /// </summary>
        private readonly BeginChangeCallback beginChangeRef;
        /// <summary>
        /// Данные
        /// </summary>
        private readonly DataRow sourceRow;

        /// <summary>
        /// Maps each column changed since the last AcceptChanges to the value it held before its
        /// first change; Restore and GetManyChildOld read from it.
        /// </summary>
        private readonly Dictionary<string, object> modifiedAttributes = new Dictionary<string, object>();
        /// <summary>
        /// Called after a write that was not vetoed and did not fail, inside the row lock, even
        /// when the value turned out unchanged.
        /// </summary>
        private readonly EndChangeCallback endChangeRef;

        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// значение NullToMinValue по умолчанию из настроек приложения
        /// </summary>
        private static readonly bool _nullToMinValueDefault = AppSettingsHelper.GetAppSettingsBool("NullToMinValue", false);

        /// <summary>
        /// Per-instance copy of the app-wide NullToMinValue setting; when true, GetInt, GetLong and
        /// GetDecimal return the type's MinValue instead of 0 for null or missing columns.
        /// </summary>
        private bool _nullToMinValue = _nullToMinValueDefault;

        public const string IDAttr = "ID";

        public AttributeCollection(DataRow source, BeginChangeCallback beginChng, EndChangeCallback endChng)
        {
            // All three arguments are required; a null one throws ArgumentNullException without a
            // parameter name.
            if (source == null || beginChng == null || endChng == null)
            {
                throw new ArgumentNullException();
            }

            beginChangeRef = beginChng;
            endChangeRef = endChng;
            sourceRow = source;
        }

        /// <summary>
        /// Исходная строка
        /// </summary>
        internal DataRow Source
        {
            get { return sourceRow; }
        }

        /// <summary>
        /// Коллбэк на событие BeginChange
        /// </summary>
        protected BeginChangeCallback BeginChange
        {
            get { return beginChangeRef; }
        }

        /// <summary>
        /// Коллбэк на событие EndChange
        /// </summary>
        protected EndChangeCallback EndChange
        {
            get { return endChangeRef; }
        }

        /// <summary>
        /// Writes one existing column and tracks the change; isReference only adds
        /// CompareTimeSpansGreaterAsNull to the options that decide whether the value counts as
        /// null.
        /// </summary>
        protected void SetAttributeValue(string name, object value, bool isReference)
        {
            log.DebugFormat("Метод SetAttributeValue: name={0}, value={1} ", name, value ?? "[null]");

            if (name == null)
            {
                throw new BusinessLayerException("Метод SetAttributeValue. На вход передано пустое значение", log);
            }

            // Unknown columns throw here instead of being added, unlike Add.
            if (!Contains(name))
            {
                throw new BusinessLayerException(log, "атрибут [{0}] отсутствует; {1}", name, sourceRow.Table.TableName);
            }

            // Holding the row lock keeps the callbacks, the edit and AcceptChanges of one write
            // together against other writers on the same row.
            lock (sourceRow)
            {
                // A veto leaves the row, modifiedAttributes and the end callback untouched.
                if (!beginChangeRef(name, value))
                {
                    log.Debug("Метод SetAttributeValue, выход без изменения!");
                    return;
                }

                try
                {
                    // BeginEdit lets the catch block roll back a half-done change with CancelEdit.
                    sourceRow.BeginEdit();
                    var oldValue = sourceRow[name];
                    bool changed = false;
                    var column = sourceRow.Table.Columns[name];
                    var options = isReference
                                      ? ValueCompareOptions.CompareStringsAsValues
                                        | ValueCompareOptions.CompareAsFValues
                                        | ValueCompareOptions.CompareTimeSpansGreaterAsNull
                                      : ValueCompareOptions.CompareStringsAsValues
                                        | ValueCompareOptions.CompareAsFValues;
                    // A value counted as null is stored as DBNull, or, for a column that rejects
                    // DBNull, as the value GetNotNullDefault gives for the column type; the
                    // changed flag compares the incoming value, not the stored one, with the old
                    // cell.
                    if (CommonUtils.CompareByValue(null, value, options))
                    {
                        if (!column.AllowDBNull)
                        {
                            sourceRow[name] = column.DataType.GetNotNullDefault();
                        }
                        else
                        {
                            sourceRow[name] = DBNull.Value;
                        }

                        if (!CommonUtils.ObjectsEqual(oldValue, value))
                        {
                            changed = true;
                        }
                    }
                    else if (value is Guid)
                    {
                        // Guids are written through the Set extension and compared with the old
                        // cell read back through GetGuid.
                        var guidValue = (Guid)value;
                        sourceRow.Set(name, guidValue);
                        if (guidValue != oldValue.GetGuid())
                        {
                            changed = true;
                        }
                    }
                    else if (!value.Equals(oldValue))
                    {
                        // Other values are written only when the incoming value's Equals says they
                        // differ. A boxed int 5 against a stored long 5 counts as different, so it
                        // is converted with ConvertToColumnType and rewritten.
                        sourceRow[name] = value.ConvertToColumnType(column);
                        if (!value.Equals(oldValue))
                        {
                            changed = true;
                        }
                    }

                    if (modifiedAttributes.ContainsKey(name))
                    {
                        // For a column already tracked, the first original is kept; the entry is
                        // dropped only when value is that very object, since == on object compares
                        // references.
                        if (modifiedAttributes[name] == value)
                        {
                            modifiedAttributes.Remove(name);
                        }
                    }
                    else if (changed)
                    {
                        // Only the first real change records an original, so later writes do not
                        // move the baseline.
                        modifiedAttributes.Add(name, oldValue);
                    }
                }
                catch (Exception ex)
                {
                    // Any failure cancels the edit and is rethrown as a BusinessLayerException
                    // with a read-only message and the original exception inside.
                    sourceRow.CancelEdit();
                    throw new BusinessLayerException("Метод SetAttributeValue. Атрибут [" + name + "] доступен только для чтения", ex, log);
                }

                // AcceptChanges also ends the edit and leaves the row unchanged in its DataRow
                // state, so pending changes are visible only through modifiedAttributes.
                sourceRow.AcceptChanges();
                endChangeRef(name, value);
            }
        }

        /// <summary>
        /// Adds a string column set to empty for this row; the column goes into the whole table, so
        /// other rows of it get DBNull. An existing column keeps its value.
        /// </summary>
        public void AddChild(string childName)
        {
            if (!Contains(childName))
            {
                sourceRow.Table.Columns.Add(childName, typeof(String));
                sourceRow[childName] = string.Empty;
            }
        }

        public void SetManyChild(string childName, IEnumerable<long> keys)
        {
            AddChild(childName);
            // Written directly, without callbacks or tracking.
            sourceRow[childName] = XmlLoader.GetManyChildString(keys);
        }

        /// <summary>
        /// На клиенте список ID связанных объектов получается только по типу Guid
        /// </summary>
        /// <param name="childName"></param>
        /// <returns></returns>
        public IList<long> GetManyChild(string childName)
        {
            string value = GetString(childName);
            return XmlLoader.GetManyGuidChildList(value);
        }

        /// <summary>
        /// Вернет список ID связанных объектов по старому значению аттрибута. Обычно нужно при обработке после сохранения контроллеров
        /// </summary>
        /// <param name="childName"> Имя контроллера </param>
        /// <returns> список Guid’ов старых связанных объектов </returns>
        public IList<long> GetManyChildOld(string childName)
        {
            // Gives null unless the column is tracked with a non-null original; the original's
            // string form is parsed the same way as in GetManyChild.
            if (modifiedAttributes.ContainsKey(childName) && modifiedAttributes[childName] != null)
            {
                string oldValue = modifiedAttributes[childName].ToString();
                return XmlLoader.GetManyGuidChildList(oldValue);
            }
            return null;
        }

        /// <summary>
        /// Stores a child as one string built by XmlLoader from the compound key of each table row
        /// plus the table's XML; a null or empty table gives null keys and empty data, and
        /// childEntity is not read then.
        /// </summary>
        public void SetOneChild(string childName, DataTable table, IEntity childEntity)
        {
            List<CompoundKey> keys = null;
            string data = "";

            if (table != null && table.Rows.Count>0)
            {
                List<string> keyFields = new List<string>();
                // For each model key, picks the first table column whose attribute is that key or
                // has the same Column and Owner, so keyFields follows model-key order with at most
                // one column per key.
                foreach (IAttribute key in childEntity.ModelKeys)
                {
                    foreach (DataColumn c in table.Columns)
                    {
                        var a = childEntity.GetAttribute(c.ColumnName);
                        if (a != null && ((object)a == key || ((ISimpleDataMember)a).Column == ((ISimpleDataMember)key).Column && (object)((IMember)a).Owner == (object)((IMember)key).Owner))
                        {
                            keyFields.Add(c.ColumnName);
                            break;
                        }
                    }

                }

                if (keyFields.Count == 0)
                {
                    log.Warn("SetOneChild() В таблице не найдена ни одна колонка, соответствующая ключу объекта дочернего списка");
                    // With no match, a column named ID is used; if the table has no such column,
                    // reading row[key] throws.
                    keyFields.Add("ID");
                }

                keys = new List<CompoundKey>();
                foreach (DataRow row in table.Rows)
                {
                    object[] rowKeys = new object[keyFields.Count];
                    for (int n = 0; n < keyFields.Count; n++)
                    {
                        string key = keyFields[n];
                        rowKeys[n] = row[key];
                    }


                    // One key per row in row order, its values ordered as in keyFields.
                    CompoundKey rowKey = new CompoundKey(rowKeys);
                    keys.Add(rowKey);
                }

                using (var stringWriter = new System.IO.StringWriter())
                {
                    // WriteXml serialises every column and row, not just the key columns.
                    table.WriteXml(stringWriter);
                    data = stringWriter.ToString();
                }
            }
            AddChild(childName);
            sourceRow[childName] = XmlLoader.GetOneChildString(keys, data);
        }

        public Type GetAttributeDataType(string name)
        {
            if (!Contains(name))
            {
                return null;
            }
            return sourceRow.Table.Columns[name].DataType;
        }

        /// <summary>
        /// Позволяет зафорсить изменение поля внутри колекции атрибутов.
        /// Например, использовать если необходимо сохранить корректное значение аттрибута
        /// </summary>
        /// <param name="childName"> имя изменяемого атрибута </param>
        public void SetModified(string childName)
        {
            // Forces a column to count as modified by recording its current value as the original;
            // unknown names and columns already tracked are left alone, so an earlier original
            // survives.
            if (!ContainsKey(childName))
            {
                return;
            }
            if (modifiedAttributes.ContainsKey(childName))
            {
                return;
            }
            modifiedAttributes.Add(childName, sourceRow[childName]);
        }

        public bool Contains(string name)
        {
            if (name == null)
            {
                log.Warn("Метод Contains, выход, пустое значение");
                return false;
            }
            return sourceRow.Table.Columns.Contains(name);
        }

        public bool ContainsValue(string name)
        {
            if (name == null)
            {
                log.Warn("Метод ContainsValue, выход, пустое значение");
                return false;
            }
            // Missing columns give false here and in IsNull, so ContainsValue is not simply the
            // negation of IsNull.
            int i = sourceRow.Table.Columns.IndexOf(name);
            if (i < 0)
            {
                return false;
            }

            return !CommonUtils.IsNullValue(sourceRow[i],
               ValueCompareOptions.CompareStringsAsValues
               | ValueCompareOptions.CompareAsFValues
               | ValueCompareOptions.CompareTimeSpansGreaterAsNull);
        }

        public bool IsNull(string name)
        {
            if (name == null)
            {
                return false;
            }
            int i = sourceRow.Table.Columns.IndexOf(name);
            if (i < 0)
            {
                return false;
            }

            return CommonUtils.IsNullValue(sourceRow[i],
               ValueCompareOptions.CompareStringsAsValues
               | ValueCompareOptions.CompareAsFValues
               | ValueCompareOptions.CompareTimeSpansGreaterAsNull);
        }

        public DateTime GetDateTime(string name)
        {
            // DateTime.MinValue is used for both null and missing columns, whatever NullToMinValue
            // says.
            return GetDateTime(name, DateTime.MinValue, DateTime.MinValue);
        }
        public DateTime GetDateTime(string name, DateTime nullValue, DateTime absentValue)
        {
            return GetTypedValue(name, nullValue, absentValue);
        }

        public decimal GetDecimal(string name)
        {
            // With NullToMinValue off, a null or missing column gives 0; with it on,
            // Decimal.MinValue, the same value in both cases.
            var min = NullToMinValue ? Decimal.MinValue : (decimal)0;
            return GetDecimal(name, min, min);
        }

        public decimal GetDecimal(string name, decimal nullValue, decimal absentValue)
        {
            return GetTypedValue(name, nullValue, absentValue);
        }

        public int GetInt(string name)
        {
            var min = NullToMinValue ? Int32.MinValue : 0;
            return GetInt(name, min, min);
        }

        public int GetInt(string name, int nullValue, int absentValue)
        {
            return GetTypedValue(name, nullValue, absentValue);
        }

        public Guid GetGuid(string name)
        {
            return GetGuid(name, Guid.Empty, Guid.Empty);
        }

        public Guid GetGuid(string name, Guid nullValue, Guid absentValue)
        {
            return GetTypedValue(name, nullValue, absentValue);
        }

        public string GetString(string name)
        {
            // The ?? keeps this form from ever returning null.
            return GetString(name, string.Empty, string.Empty) ?? string.Empty;
        }

        public string GetString(string name, string nullValue, string absentValue)
        {
            return GetTypedValue(name, nullValue, absentValue);
        }

        public long GetLong(string name)
        {
            var min = NullToMinValue ? Int64.MinValue : 0;
            return GetLong(name, min, min);
        }

        public long? GetNLong(string name)
        {
            // DBNull and missing columns both reach ConvertToLong as null.
            var value = GetTypedValue<object>(name, null, null);
            return value.ConvertToLong();
        }

        public long GetLong(string name, long nullValue, long absentValue)
        {
            return GetTypedValue<long>(name, nullValue, absentValue);
        }

        public string GetShortDateTimeString(string name)
        {
            // Goes through the indexer: a missing column logs a warning and, like any non-DateTime
            // value, yields the empty string; a null name throws.
            object value = this[name];
            if (value is DateTime)
            {
                return ((DateTime)value).ToShortDateString();
            }
            log.Warn("Метод GetShortDateTimeString, выход, неверный тип или отсутствует");
            return "";
        }        

        public void ImportReference(IReferenceAttribute importedReference, IAttributeCollection source)
        {
            DataSetUtils.ImportReference(Source, source, importedReference);
        }

        public object GetAttributeValue(string name, Type type)
        {
            // Read through the indexer, so DBNull and missing columns reach ConvertTo as null.
            return CommonUtils.ConvertTo(this[name], type);
        }

        public void SetValue(IDataMember attribute, object value)
        {
            if (attribute==null)
            {
                return;
            }
            // Reference, linked and child attributes get isReference true; a null attribute is
            // ignored silently.
            var isReference = attribute is IReferenceAttribute || attribute is ILinkedAttribute || attribute is IChild;
            SetAttributeValue(((IMember) attribute).Name, value, isReference);
        }

        public IEnumerable<string> GetModifiedAttributes()
        {
            // Returns a copy, so Restore can remove entries while iterating it.
            var keys = new string[modifiedAttributes.Count];
            modifiedAttributes.Keys.CopyTo(keys, 0);
            return keys;
        }

        public bool HasModifiedAttributes()
        {
            return modifiedAttributes.Count > 0;
        }

        public void AcceptChanges()
        {
            // Only clears tracking; each write has already accepted its row change.
            modifiedAttributes.Clear();
        }

        public void Restore()
        {
            var keys = GetModifiedAttributes();
            foreach (var key in keys)
            {
                // Each original goes back through the indexer, so the change callbacks run for it
                // before the entry is removed.
                this[key] = modifiedAttributes[key];
                modifiedAttributes.Remove(key);
            }
        }

        public void Restore(string attrName)
        {
            // Unknown or null names throw ArgumentException; a known but untracked column is a
            // no-op.
            if (!Contains(attrName))
            {
                string message = "Значение " + attrName + " отсутсвует в коллекции атрибутов";
                log.Warn(message);
                throw new ArgumentException("Значение отсутсвует в коллекции атрибутов");
            }
            if (modifiedAttributes.ContainsKey(attrName))
            {
                this[attrName] = modifiedAttributes[attrName];
                modifiedAttributes.Remove(attrName);
            }
        }

        public object this[string name]
        {
            get
            {
                if (name == null)
                {
                    throw new BusinessLayerException("Свойство this[string] get: на вход передано пустое значение", log);
                }
                // A null name throws, a missing column logs a warning and gives null, and DBNull
                // is returned as null.
                int i = sourceRow.Table.Columns.IndexOf(name);
                if (i < 0)
                {
                    log.Warn("this[string].get: выход, отсутствует атрибут " + name + "; table " + sourceRow.Table.TableName);
                    return null;
                }
                object value = sourceRow[i];
                object result = Convert.IsDBNull(value) ? null : value;

                log.DebugFormat("Свойство this[string] get: выход, name={0}, value={1} ", name, result);
                return result;
            }
            set
            {
                // The setter always passes isReference true, while SetValue decides by attribute
                // kind.
                SetAttributeValue(name, value, true);
            }
        }

        public int Count
        {
            get
            {
                // ItemArray builds a new array on each call just to count the columns.
                return sourceRow.ItemArray.Length;
            }
        }

        public ICollection<string> Keys
        {
            get
            {
                var columns = sourceRow.Table.Columns;
                var data = new string[columns.Count];
                for (int i = 0; i < columns.Count; i++)
                {
                    // Keys are column captions, which equal ColumnName only when no caption was
                    // set, while lookups use ColumnName.
                    data[i] = columns[i].Caption;
                }
                return data;
            }
        }

        public ICollection<object> Values
        {
            get
            {
                // ItemArray is a fresh copy that still holds DBNull, so changing it does not reach
                // the row.
                return sourceRow.ItemArray;
            }
        }

        public void Add(string key, object value)
        {
            string name = key;

            // A new column takes the value's type, or string for null; both branches write
            // directly without callbacks or tracking.
            if (!Contains(name))
            {
                Type type = value == null ? typeof(string) : value.GetType();
                var column = sourceRow.Table.Columns.Add(name, type);
                sourceRow[name] = value.ConvertToColumnType(column);
            }
            else
            {
                var column = sourceRow.Table.Columns[name];
                sourceRow[name] = value.ConvertToColumnType(column);
            }
        }

        public void Add(IAttribute attribute, object value)
        {
            var name = attribute.Name;
            // An existing column goes through the indexer with callbacks and tracking; a new one
            // gets its type from DataSetTools.GetColumnType and is written directly.
            if (Contains(name))
            {
                this[name] = value;
                return;
            }

            var column = sourceRow.Table.Columns.Add(name, DataSetTools.GetColumnType(attribute));
            sourceRow[name] = value.ConvertToColumnType(column);
        }

        public bool ContainsKey(string key) { return Contains(key); }

        /// <summary>
        /// Returns true for any existing column, even when its value is DBNull, which comes back as
        /// null.
        /// </summary>
        public bool TryGetValue(string key, out object value)
        {
            value = null;
            if (key == null)
            {
                return false;
            }
            var column = sourceRow.Table.Columns[key];
            if (column == null)
            {
                return false;
            }
            value = sourceRow[column];
            if (Convert.IsDBNull(value))
            {
                value = null;
            }
            return true;
        }

        bool IDictionary<string, object>.Remove(string key)
        {
            // Removal is not supported, although IsReadOnly reports false.
            throw new NotSupportedException("Метод Remove не поддерживается");
        }

        void ICollection<KeyValuePair<string, object>>.Clear()
        {
            throw new NotSupportedException("Метод Clear не поддерживается");
        }

        bool ICollection<KeyValuePair<string, object>>.IsReadOnly
        {
            get { return false; }
        }

        internal bool NullToMinValue
        {
            get { return _nullToMinValue; }
            set { _nullToMinValue = value; }
        }

        void ICollection<KeyValuePair<string, object>>.Add(KeyValuePair<string, object> item)
        {
            Add(item.Key, item.Value);
        }

        /// <summary>
        /// Compares using the stored value's Equals, with DBNull read as null, so a pair with a
        /// null value matches a DBNull cell.
        /// </summary>
        bool ICollection<KeyValuePair<string, object>>.Contains(KeyValuePair<string, object> item)
        {
            object value;
            if (!TryGetValue(item.Key, out value))
            {
                return false;
            }
            if (ReferenceEquals(value, item.Value))
            {
                return true;
            }
            if (value == null)
            {
                return false;
            }
            return value.Equals(item.Value);
        }

        void ICollection<KeyValuePair<string, object>>.CopyTo(KeyValuePair<string, object>[] array, int arrayIndex)
        {
            int columnIndex = 0;
            var columns = sourceRow.Table.Columns;
            int columnCount = columns.Count;
            // Copies only what fits and drops the rest without error: with 5 columns, an array of
            // length 4 and arrayIndex 1, columns 0 to 2 go to slots 1 to 3.
            for (int index = arrayIndex; index < array.Length && columnIndex < columnCount; ++columnIndex, ++index)
            {
                var pair = new KeyValuePair<string, object>(columns[columnIndex].ColumnName, this.sourceRow[columnIndex] == System.DBNull.Value ? null : sourceRow[columnIndex]);
                array[index] = pair;
            }
        }

        bool ICollection<KeyValuePair<string, object>>.Remove(KeyValuePair<string, object> item)
        {
            throw new NotSupportedException("Метод Remove не поддерживается");
        }

        IEnumerator<KeyValuePair<string, object>> IEnumerable<KeyValuePair<string, object>>.GetEnumerator()
        {
            return new DataRowEnumerator(this.sourceRow);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return new DataRowEnumerator(this.sourceRow);
        }

        /// <summary>
        /// Builds "name=value; " entries in column order: DBNull as null, DateTime in round-trip
        /// format followed by its offset, anything else in backticks, such as ID=`5`; it returns
        /// the StringBuilder itself.
        /// </summary>
        public object DumpAttributes()
        {
            var sb = new StringBuilder();

            foreach (DataColumn column in sourceRow.Table.Columns)
            {
                string name = column.ColumnName;
                object value = sourceRow[column];
                if (value==DBNull.Value)
                {
                    sb.Append(name).Append("=").Append("null").Append("; ");
                }
                else if (value is DateTime)
                {
                    sb.AppendFormat("{0}={1:o} {1:zzz}; ", name, (DateTime) value);
                }
                else
                {
                    sb.AppendFormat("{0}=`{1}`; ", name, value);
                }
            }
            return sb;
        }

        private T GetTypedValue<T>(string name, T nullValue, T absentValue)
        {
            // Separates missing columns (absentValue) from DBNull (nullValue); only present values
            // are converted with ConvertTo.
            int i = sourceRow.Table.Columns.IndexOf(name);
            if (i < 0)
            {
                return absentValue;
            }
            if (sourceRow.IsNull(i))
            {
                return nullValue;
            }
            return CommonUtils.ConvertTo<T>(sourceRow[i]);
        }
    }
}
