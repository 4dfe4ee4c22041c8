namespace TalbeVia.Server.DataLayer.Interfaces
{
   /// <summary>
   /// Представляет компонент, являющийся источником данных о пользователе,
   /// инициализированных при установке сессии на сервере.
   /// </summary>
   public interface IUserDataProvider
   {
      /// <summary>
      /// Формирует объект с данными о пользователе.
      /// </summary>
      /// <param name="id">Идентификатор пользователя.</param>
      IUserData GetUser(long id);

      /// <summary>
      /// Replaces the stored data for the user with fresh data.
      /// </summary>
      void SetUserData(IUserData freshData);
   }
}
