namespace TalbeVia.Server.DataLayer.Interfaces
{
   /// <summary>
   /// Представляет службу, требующую инициализации.
   /// </summary>
   public interface IInitializableDataService
   {
      /// <summary>
      /// Выполняет инициализацию службы.
      /// </summary>
      /// <param name="dataManager">Ссфлка на объект, предоставляющий базовыне функции.</param>
      void Init(IDataManagerEx dataManager);
   }
}
