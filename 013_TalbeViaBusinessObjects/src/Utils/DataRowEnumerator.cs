/*
 * Walks the columns of one DataRow and gives each one as a column-name/value pair, through both
 * the non-generic dictionary enumerator and the generic KeyValuePair enumerator. A single position
 * index drives every accessor. MoveNext advances it, and each accessor checks that it lies inside
 * the row's ItemArray before reading. DBNull cells come back as null. Reads out of range log a
 * warning and return null or a default pair.
 */
using System;
using System.Reflection;
using System.Data;
using log4net;
using System.Collections;
using System.Collections.Generic;

namespace TalbeVia.BusinessObjects.Utils
{
    public sealed class DataRowEnumerator :
        IDictionaryEnumerator,
        IEnumerator<KeyValuePair<string, object>>
    {
        /// <summary>
        /// Set once in the constructor, which rejects null, so every accessor can use it without a
        /// null check.
        /// </summary>
        readonly DataRow sourceRow;
        /// <summary>Возвращает источник</summary>
        protected DataRow Source
        {
            get
            {
                log.Debug("Свойство Source, get");
                return sourceRow;
            }
        }

        /// <summary>Конструктор</summary>
        /// <param name="source">DataRow источник</param>
        public DataRowEnumerator(DataRow source)
        {
            log.Debug("Конструктор, вход");
            if (source == null) throw new ArgumentNullException();
            sourceRow = source;
            log.Debug("Конструктор, выход");
        }

        /// <summary>
        /// A value of -1 means the enumerator is before the first column, and the valid range is 0
        /// to ItemArray.Length - 1. For example, with 3 columns MoveNext returns true as the
        /// position becomes 0, 1 and 2, and false once it reaches 3.
        /// </summary>
        int pos = -1;
        #region object IEnumerator.Current
        /// <summary>Возвращает текущий элемент</summary>
        public object Current
        {
            get
            {
                log.Debug("Свойство Current, get");
                // The column name is read from Table.Columns at the same index as the cell, so
                // names and values stay paired by column order.
                if (pos > -1 && pos < sourceRow.ItemArray.Length)
                    return new DictionaryEntry(sourceRow.Table.Columns[pos].ColumnName, sourceRow[pos] is DBNull ? null : sourceRow[pos]);
                else
                {
                    log.Warn("Выполните метод Reset, перед использованием этого метода");
                    return null;
                }
            }
        }
        #endregion

        #region KeyValuePair<string, object> IEnumerator<KeyValuePair<string, object>>.Current
        /// <summary>Возвращает текущий элемент</summary>
        KeyValuePair<string, object> IEnumerator<KeyValuePair<string, object>>.Current
        {

            get
            {
                log.Debug("Свойство Entry, get");
                if (pos > -1 && pos < sourceRow.ItemArray.Length)
                    return new KeyValuePair<string, object>(sourceRow.Table.Columns[pos].ColumnName, sourceRow[pos] is DBNull ? null : sourceRow[pos]);
                else
                {
                    log.Warn("Выполните метод Reset, перед использованием этого метода");
                    // A default KeyValuePair here has a null key and a null value.
                    return new KeyValuePair<string, object>();
                }

            }
        }

        #endregion

        #region bool IEnumerator.MoveNext()
        /// <summary>Перемещает итератор к следующему элементу коллекции</summary>
        /// <returns>В случае успеха, возвращает true</returns>
        public bool MoveNext()
        {
            log.Debug("Метод MoveNext, вход");
            // The position increments even when false is returned, so extra calls keep moving it
            // past the end, and the accessors then keep reporting out of range.
            if ((pos = pos + 1) < sourceRow.ItemArray.Length) return true;
            else return false;
        }
        #endregion

        #region void IEnumerator.Reset()
        /// <summary>Устанавливает итератор в начальное состояние</summary>
        public void Reset()
        {
            log.Debug("Метод Reset, вход");
            // This sets the position to 0, not -1, so the accessors read the first column at once
            // without a MoveNext.
            pos = 0;
        }
        #endregion
        #region IDictionaryEnumerator
        public DictionaryEntry Entry
        {
            get
            {
                log.Debug("Свойство Entry, get");
                if (pos > -1 && pos < sourceRow.ItemArray.Length)
                    return new DictionaryEntry(sourceRow.Table.Columns[pos].ColumnName, sourceRow[pos] is DBNull ? null : sourceRow[pos]);
                else
                {
                    log.Warn("Выполните метод Reset, перед использованием этого метода");
                    // A default DictionaryEntry here has a null Key and a null Value.
                    return new DictionaryEntry();
                }
            }
        }

        public object Key
        {
            get
            {
                log.Debug("Свойство Key, get");
                if (pos > -1 && pos < sourceRow.ItemArray.Length)
                    return sourceRow.Table.Columns[pos].ColumnName;
                else
                {
                    log.Warn("Выполните метод Reset, перед использованием этого метода");
                    return null;
                }
            }
        }

        public object Value
        {
            get
            {
                log.Debug("Свойство Value, get");
                if (pos > -1 && pos < sourceRow.ItemArray.Length)
                    return sourceRow[pos] is DBNull ? null : sourceRow[pos];
                else
                {
                    log.Warn("Выполните метод Reset, перед использованием этого метода");
                    return null;
                }
            }
        }
        #endregion
        public void Dispose()
        {
            // Dispose only moves the position back through Reset. The row itself is not released.
            Reset();
        }
        private static ILog log = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);
    }
}
