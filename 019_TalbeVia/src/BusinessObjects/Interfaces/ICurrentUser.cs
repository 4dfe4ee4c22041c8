using System.Collections.Generic;

using TalbeVia.CommonTypes;

namespace TalbeVia.BusinessObjects.Interfaces
{
    /// <summary>
    /// Определяет контейнер для текущего пользователя
    /// </summary>
    public interface ICurrentUser : IBusinessObject, IObjectListContainer
    {
        /// <summary>
        /// Пользователь
        /// </summary>
        long UserID { get; }

        /// <summary>
        /// Группа доступа
        /// </summary>
        long AccessID { get; }

        /// <summary>
        /// Роли
        /// </summary>
        IList<long> Roles { get; }

        /// <summary>
        /// Имя пользоватля
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Подразделение
        /// </summary>
        long Department { get; }

        /// <summary>
        /// SID пользователя
        /// </summary>
        string SID { get; }

        /// <summary>
        /// Проверяет права пользователя на членство
        /// </summary>
        /// <param name="rightID">Право для проверки</param>
        /// <returns>true - есть право на членство</returns>
        bool HasMemberRight(long rightID);

        /// <summary>
        /// Проверяет права пользователя на главенство в правах
        /// </summary>
        /// <param name="rightID">Право для проверки</param>
        /// <returns>true - есть право на главенство</returns>
        bool HasMainRight(long rightID);

        /// <summary>
        /// Очищает кэш полученных прав доступа на членство
        /// </summary>
        void ClearMemberRightsCache();

        /// <summary>
        /// Проверяет доступ на операцию на клиенте
        /// </summary>
        /// <param name="checkingObjectKey">Проверяемый объект</param>
        /// <param name="checkingObjectType">Тип объекта</param>
        /// <param name="rightID">Проверяемое право</param>
        /// <param name="rightsListName">Имя списка прав доступа на объект</param>
        /// <returns>True - если есть доступ</returns>
        bool CheckOperRightClient(CompoundKey checkingObjectKey, string checkingObjectType, long rightID, string rightsListName);

        /// <summary>
        /// Проверяет доступ на операцию на клиенте
        /// </summary>
        /// <param name="checkingObjectKey">Проверяемый объект</param>
        /// <param name="checkingObjectType">Тип объекта</param>
        /// <param name="rightID">Проверяемое право</param>
        /// <param name="rightsListName">Имя списка прав доступа на объект</param>
        /// <param name="userID">Id проверяемого пользователя</param>
        /// <returns>True - если есть доступ</returns>
        bool CheckOperRightClient(CompoundKey checkingObjectKey, string checkingObjectType, long rightID, long userID, string rightsListName);

        ///<summary>
        /// Проверяет существует ли у текущего пользователя связь с заданным пользователем "помощник-оригинал"
        /// </summary>
        /// <param name="userID">Идентификтор пользователя</param>
        bool IsAssistantFor(long userID);

        /// <summary>
        /// Может ли текущий пользователь заменить(быть помощником) у кого-либо?
        /// </summary>
        bool CanAssistance { get; }

        /// <summary>
        /// Идентификатор физического лица, осуществляющего подразделение текущим пользователем
        /// </summary>        
        long PhysicalUserID { get; }
    }
}
