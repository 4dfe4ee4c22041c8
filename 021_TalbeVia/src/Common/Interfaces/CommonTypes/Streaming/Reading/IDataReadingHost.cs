/*
 * Callbacks for each stage of parsing a data set from a stream: set start, table start, each added
 * row, table end, set end and overall completion.
 */
using System.Data;

namespace TalbeVia.Common.Interfaces.CommonTypes.Streaming.Reading
{
    /// <summary>
    /// Получатель данных, разбираемых из потока (StreamParserBase)
    /// </summary>
    public interface IDataReadingHost
    {
        void OnDataSetStarted(string name, DataSet ds);

        void OnTableStarted(DataTable table);

        void OnDataRowAdded(DataTable table, DataRow row);

        void OnTableCompleted(DataTable table);

        void OnDataSetCompleted(string name, DataSet ds);

        void OnCompleted();
    }
}
