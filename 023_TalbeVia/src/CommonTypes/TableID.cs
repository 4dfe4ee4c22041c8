using System;
using System.Runtime.Serialization;

namespace TalbeVia.CommonTypes
{
    /// <summary>
    /// Таблица набора данных (имя набора и имя таблицы); ключ словаря количеств строк в ответе на запрос.
    /// Два значения равны, когда равны оба имени.
    /// </summary>
    [Serializable]
    [DataContract]
    public struct TableID
    {
        public TableID(string dataSetName, string tableName)
            : this()
        {
            DataSetName = dataSetName;
            TableName = tableName;
        }

        [DataMember]
        public string DataSetName { get; private set; }

        [DataMember]
        public string TableName { get; private set; }
    }
}
