namespace TalbeVia.Server.DataLayer.Interfaces.Data
{
   /// <summary>
   /// Результат выполнения операции записи данных в поток.
   /// </summary>
   public enum FlushResult
   {
      /// <summary>
      /// Запись данных прошла штатно (или буфер не был инициализирован).
      /// </summary>
      OK,
      /// <summary>
      /// Попытка записи данных закончилась неудачей из-за конфликтующей операции.
      /// </summary>
      Blocked,
      /// <summary>
      /// Получатель прекратил чтение: остальные строки не передаются.
      /// </summary>
      FinishReader,
      /// <summary>
      /// Данные записаны не полностью (таблицы нет), чтение прекращается.
      /// </summary>
      PartialFlushed
   }

}
