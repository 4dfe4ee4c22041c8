using System.Collections.Generic;

namespace TalbeVia.Server.DataLayer.Interfaces.Data
{
   /// <summary>
   /// Представляет обертку над DataTable-ом, который хранит записи данных. Операции записи данных 
   /// в базовый DataTable буферизуются и выполняются за одну операцию, когда это определено, например, достигнут предел буфера.
   /// </summary>
   public interface IDataTableWriter
   {
      /// <summary>
      /// Указывает на IDataSetTableWriter.
      /// </summary>
      IDataWriter Owner { get; }
      /// <summary>
      /// Наименование базовой таблицы данных.
      /// </summary>
      string DataTableName { get; }

      /// <summary>
      /// The header is built with AddColumn, RemoveColumn, SetTempColumn and SetPrimaryKey, then
      /// CompleteHeader is called before rows are loaded.
      /// </summary>
      void AddColumn(string name, System.Type toType);
      void RemoveColumn(string name);
      /// <summary>
      /// Marks a column as temporary.
      /// </summary>
      void SetTempColumn(string name);
      void SetPrimaryKey(IList<string> keyColumns);
      void CompleteHeader();

      int ColumnsCount { get; }
      bool ContainsColumn(string name);
      int GetColumnIndex(string columnName);
      System.Type GetColumnType(int index);
      string GetColumnName(int index);

      /// <summary>
      /// Values must follow the column order of the header.
      /// </summary>
      void LoadDataRow(object[] row);

      /// <summary>
      /// Writes the buffered rows. Blocked means a conflicting operation prevented the write.
      /// </summary>
      FlushResult FlushChunk();

      /// <summary>
      /// Writes the remaining rows after the last row has been loaded.
      /// </summary>
      FlushResult FinalFlush();
   }

}
