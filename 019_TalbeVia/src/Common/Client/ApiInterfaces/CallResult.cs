using System;
using System.Collections.Generic;
using System.Data;

namespace TalbeVia.Common.Client.ApiInterfaces
{
    /// <summary>
    /// Результат вызвова процедуры или запроса
    /// </summary>
    public struct CallResult
    {
        /// <summary>
        /// Возвращаемое значение
        /// </summary>
        public object ReturnValue;

        /// <summary>
        /// Словарь выходных параметров, индексированный по именам параметров
        /// </summary>
        public IDictionary<string, object> OutParameters;

        /// <summary>
        /// Возвращаемое значение, как таблица. Первая таблица, первого набора
        /// данных
        /// </summary>
        public DataTable TableResult
        {
            // Null when there is no return value; only a DataSet is accepted, and any other type
            // throws.
            get { 
                if (ReturnValue == null)
                    return null;
                // Takes only the first table; a DataSet with no tables makes Tables[0] throw.
                if (ReturnValue is DataSet)
                    return ((DataSet)ReturnValue).Tables[0];
                
                throw new InvalidOperationException("Запрошена таблица, а возвращённое значение - " + ReturnValue.GetType().FullName); 
            }
        }
    }
}
