/*
 * Events raised while data sets are read from a stream: the start and end of each set and of each
 * table, plus received rows.
 */
using System;

namespace TalbeVia.Common.Interfaces.CommonTypes.Streaming
{
    /// <summary>
    /// События чтения наборов данных из потока
    /// </summary>
    public interface IDataStreamReader
    {
        event EventHandler<DataSetEventArgs> DataSetStarted;

        event EventHandler<DataSetEventArgs> DataSetCompleted;

        event EventHandler<DataTableEventArgs> DataTableStarted;

        event EventHandler<DataTableEventArgs> DataTableCompleted;

        event EventHandler<DataRowEventArgs> RowsReceived;
    }
}
