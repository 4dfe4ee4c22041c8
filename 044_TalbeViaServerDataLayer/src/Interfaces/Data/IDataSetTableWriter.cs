using System.Data;

namespace TalbeVia.Server.DataLayer.Interfaces.Data
{
   using DataTable=System.Data.DataTable;

   // Обертка над DataTable-ом, хранящим записи. Операции записи данных в базовый DataTable буферизуются
   // и выполняются за раз, когда это определено, например, достигнут предел буфера.
   public interface IDataSetTableWriter : IDataTableWriter
   {
      // Базовый DataTable.
      DataTable Table { get; }

      /// <summary>
      /// Binds the writer to an existing DataTable.
      /// </summary>
      void Attach(DataTable table);
   }
}
