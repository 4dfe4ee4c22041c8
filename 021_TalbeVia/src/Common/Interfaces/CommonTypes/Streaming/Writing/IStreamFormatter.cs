using System;
using System.Collections.Generic;
using System.Data;

namespace TalbeVia.Common.Interfaces.CommonTypes.Streaming.Writing
{
    /// <summary>
    /// Запись наборов данных в поток: имя, заголовок набора, таблицы со строками, концы таблиц и набора
    /// </summary>
    public interface IStreamFormatter : IDisposable
    {
        void WriteName(string name);

        void WriteDatasetHeader(ITablesHolder ds);

        void WriteDataSetEnd();

        void WriteTableHeader(DataTable table, out IList<short> columnTypes);

        void WriteDataRow(IList<short> columnTypes, object[] values);

        void WriteTableEnd();
    }
}
