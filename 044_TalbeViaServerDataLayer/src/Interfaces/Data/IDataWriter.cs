using System.Data;

namespace TalbeVia.Server.DataLayer.Interfaces.Data
{
   /// <summary>
   /// Представляет абстракцию для записи данных в DataSet с обертками, буферизацией и обратным вызовом.
   /// </summary>
   public interface IDataWriter
   {
      /// <summary>
      /// Наименование исходного DataSet-а.
      /// </summary>
      string DataSetName { get; }

      /// <summary>
      /// Looks up a table writer by name.
      /// </summary>
      IDataTableWriter GetTableWriter(string name);

      /// <summary>
      /// Wraps a table of an existing DataSet in a table writer.
      /// </summary>
      IDataSetTableWriter AttachToTable(DataSet data, string name);

      /// <summary>
      /// Maps a table writer name to the name of the DataTable it writes to.
      /// </summary>
      void AddWriterMapping(string tableWriterName, string dataTableName);
      /// <summary>
      /// informOnDataLoad asks for the callback to be invoked as data is loaded.
      /// </summary>
      void RegisterCallback(string tableWriterName, bool informOnDataLoad, IDataWriterCallback eventSink);
   }
}
