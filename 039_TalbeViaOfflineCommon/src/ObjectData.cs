/*
 * Serializable holder for one object's key, type name and DataSet.
 */
using System.Data;
using TalbeVia.CommonTypes;
using System;

namespace TalbeVia.Offline.Common
{
    [Serializable]
    public class ObjectData
    {
        public CompoundKey ID { get; set; }
        public string ObjectType { get; set; }
        public DataSet Data { get; set; }

        /// <summary>
        /// Example: null ID, type "Doc", non-null Data gives "ID=&lt;null&gt; ObjectType=Doc
        /// Data=&lt;some data&gt;"; the DataSet contents are never printed.
        /// </summary>
        public override string ToString()
        {
            return string.Format("ID={0} ObjectType={1} Data={2}",
                ID != null ? ID.ToString() : "<null>",
                !string.IsNullOrEmpty(ObjectType) ? ObjectType : string.Empty,
                Data != null ? "<some data>" : "<null>");
        }
    }
}
