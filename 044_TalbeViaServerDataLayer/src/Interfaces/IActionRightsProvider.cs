using TalbeVia.Repository;

namespace TalbeVia.Server.DataLayer.Interfaces
{
   /// <summary>
   /// Предоставляет доступ к механизму подсистемы прав доступа
   /// к действиям пользователя над объектами в репозитории
   /// </summary>
   public interface IActionRightsProvider
   {
      /// <summary>
      /// Определяет, проверяются ли права для объекта
      /// </summary>
      /// <param name="entityName">имя репозиториия (journal, task, document, message, mail)</param>
      bool IsNeedToCheck(string entityName);

      /// <summary>
      /// Определяет, проверяются ли права для объекта
      /// </summary>
      bool IsNeedToCheck(IEntity entity);

      /// <summary>
      /// Проверяет, обладает ли пользователь правами для entity по имени операции через EntityActionNames 
      /// </summary>
      bool HasActionRights(string entityName, string actionName,
         IUserData userData);

      /// <summary>
      /// Проверяет, обладает ли пользователь правами для entity по имени действия через EntityActionNames
      /// </summary>
      bool HasActionRights(IEntity entity,
         string actionName, IUserData userData);

      /// <summary>
      /// Проверяет, обладает ли пользователь правом на действие requestAction над объектом objectID с тек. состоянием stateID из entity.
      /// Для журнала и mail requestAction - стандартное имя для всех действий по CRUD в репозитории, для task и message requestAction - имя из EntityActionNames 
      /// </summary>
      bool HasActionRights(IEntity entity,
         long objectID, string requestAction, long stateID, IUserData userData);

      /// <summary>
      /// Maps a numeric ID to its action name.
      /// </summary>
      string GetActionByID(int id);

      /// <summary>
      /// For OperationsManager
      /// </summary>
      ActionOperTypeCacheItem GetActionOperTypeItem(IEntity entity,
         long objectID, string requestAction, long stateID);

      /// <summary>
      /// For Operation
      /// </summary>
      ActionOperTypeCacheItem GetActionOperTypeItem(IEntity entity,
         string actionName);
   }

}
