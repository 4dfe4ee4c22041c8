using System.Collections.Generic;
using System.Data;

namespace TalbeVia.Common.Interfaces.CommonTypes.Streaming.Writing
{
    /// <summary>
    /// Набор таблиц, записываемый в поток: имя и пространство имён набора и его таблицы
    /// </summary>
    public interface ITablesHolder
    {
        string DataSetName { get; }

        string Namespace { get; }

        IList<DataTable> Tables { get; }
    }
}
