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
      /// Те же штатные результаты под именами, которыми их возвращают писатели и обработчики.
      /// </summary>
      None = OK,
      Ok = OK,
      Default = OK,
      Continue = OK,
      Success = OK,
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
