using System.Collections;

namespace TalbeVia.Server.DataLayer.Interfaces.Data
{
   /// <summary>
   /// Представляет обратный вызов для IDataTableWriter, использующийся для 
   /// для подготовки данных к записи.
   /// </summary>
   public interface IDataWriterCallback
   {
      /// <summary>
      /// Для строковой обратной связи имеет значение TRUE.
      /// </summary>
      bool IsRowWriter { get; }

      /// <summary>
      /// Called before the header is built, then OnHeaderCompleted once the header is done.
      /// </summary>
      void OnCreatingHeader(IDataTableWriter table);

      void OnHeaderCompleted(IDataTableWriter table);

      /// <summary>
      /// Обрабатывает новую строку. 
      /// </summary>
      /// <param name="table">Буфер для операции записи.</param>
      /// <param name="values">Данные для записи.</param>
      /// <returns>Признак, что запись выполняется штатным образом.</returns>
      bool OnRow(IDataTableWriter table, IList values);

      /// <summary>
      /// Обрабатывает сброс буфера при достижении определенного лимита.
      /// </summary>
      /// <param name="table">Буфер для операции записи.</param>
      /// <returns>Признак успешного выполнения операции записи.</returns>
      FlushResult OnFlushChunk(IDataTableWriter table);

      /// <summary>
      /// Обрабатывает операцию полного сброса буфера.
      /// </summary>
      /// <param name="table">Буфер для операции записи.</param>
      /// <returns>Признак успешного выполнения операции записи.</returns>
      FlushResult OnFlush(IDataTableWriter table);
   }

}
