using System.Data;

using Talbevia.Client.CommonTypes.Connection;

namespace Talbevia.Client.CommonTypes
{
    /// <summary>
    /// Обработчик события получения количества записей отчета.
    /// </summary>
    public delegate void CountReceived(object sender, CountReceivedEventArgs е);

    /// <summary>
    /// Обработчик события получения данных.
    /// </summary>
    public delegate void DataReceived(IRequestProcessing sender, DataSet data);
}
