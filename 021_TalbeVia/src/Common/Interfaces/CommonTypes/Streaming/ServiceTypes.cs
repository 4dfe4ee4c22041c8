/*
 * Event argument types carrying a named DataSet, a single DataTable, or an array of DataRows, each
 * as settable properties.
 */
using System;
using System.Data;


namespace TalbeVia.Common.Interfaces.CommonTypes.Streaming
{
    public class DataSetEventArgs : EventArgs
    {
        public string Name { get; set; }
        public DataSet Data { get; set; }
    }

    public class DataTableEventArgs : EventArgs
    {
        public DataTable Table { get; set; }
    }

    public class DataRowEventArgs : EventArgs
    {
        public DataRow[] Rows { get; set; }
    }

}
