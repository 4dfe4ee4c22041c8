using System;
using System.Data;

using TalbeVia.CommonTypes;

namespace TalbeVia.BusinessObjects.Interfaces
{
    /// <summary>
    /// Объект, создающий или десериализующий другие объекты.
    /// </summary>
    public interface IBusinessObjectFactory
    {
        /// <summary>
        /// Создает объект из строки данных в указанном потоке.
        /// </summary>
        /// <param name="objectData">Строка данных.</param>
        /// <param name="objectType">Тип объекта.</param>
        /// <returns>Новый бизнес-объект.</returns>
        IBusinessObject GetBusinessObject(DataRow objectData, string objectType);

        /// <summary>
        /// Создает объект из строки данных в указанном потоке.
        /// </summary>
        /// <param name="objectData">Строка данных.</param>
        /// <param name="objectType">Тип объекта.</param>
        /// <param name="isLatestData"><code>false</code>, если данные точно не являются самыми свежими с сервера</param>
        /// <returns>Новый бизнес-объект.</returns>
        IBusinessObject GetBusinessObject(DataRow objectData, string objectType, bool isLatestData);

        /// <summary>
        /// Создает объект на основе его типа и идентификатора
        /// </summary>
        /// <param name="objectID"></param>
        /// <param name="objectType"></param>
        /// <returns></returns>
        IBusinessObject GetBusinessObject(CompoundKey objectID, string objectType);

        /// <summary>
        /// Находит объект по заданной строке данных.
        /// </summary>
        /// <param name="objectData">Строка данных, по которой надо найти объект.</param>
        /// <param name="objectType">Тип объекта.</param>
        /// <returns>Найденный бизнес-объект. <code>null</code>, если объект не найден.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="objectData"/> or <paramref name="objectType"/> are
        /// <code>null</code>.</exception>
        IBusinessObject FindBusinessObject(DataRow objectData, string objectType);

        /// <summary>
        /// Находит объект по его идентификатору UID, определенному в строке данных.
        /// </summary>
        /// <param name="objectID">Ключ объекта.</param>
        /// <param name="objectType">Тип объекта.</param>
        /// <returns>Найденный бизнес-объект. <code>null</code>, если объект не найден.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="objectID"/> or <paramref name="objectType"/> are
        /// <code>null</code>.</exception>
        IBusinessObject FindBusinessObject(CompoundKey objectID, string objectType);

        /// <summary>
        /// Регистрирует объект в фабрике для последующего использования по имени и UID.
        /// </summary>
        /// <param name="obj">Бизнес-объект.</param>
        /// <exception cref="ArgumentNullException"><paramref name="obj"/> is <code>null</code>.</exception>
        /// <exception cref="ArgumentException"><paramref name="obj"/> is not the type,
        /// which <see cref="BusinessObject"/> associated with.</exception>
        /// <exception cref="ParameterOutOfRangeException"><paramref name="obj"/> unsaved (no identifier).</exception>
        void RegisterObject(IBusinessObject obj);

        /// <summary>
        /// Разрегистрирует объект из фабрики
        /// </summary>
        /// <param name="obj">Бизнес-объект</param>
        void UnregisterObject(IBusinessObject obj);

        /// <summary>
        /// Обновляет состояние объекта в фабрике
        /// </summary>
        /// <param name="obj">Обновленный бизнес-объект</param>
        /// <param name="oldId">Старый UID объекта</param>
        void ReregisterObject(IBusinessObject obj, CompoundKey oldId);


        /// <summary>
        /// Создает проект инструкции по ее типу
        /// </summary>
        /// <param name="instructionType">Тип инструкции</param>
        /// <returns>Проект инструкции</returns>
        /// <exception cref="ArgumentNullException">Входной параметр должен быть равен null</exception>
        /// <exception cref="ParameterOutOfRangeException">Входной параметр не является типом инструкции</exception>
        /// <exception cref="InvalidCastException">Тип документа не принадлежит проектам инструкций</exception>
        IProject<IInstruction> CreateInstructionProject(IBusinessObject instructionType);

        /// <summary>
        /// Создает проект уведомления по его типу
        /// </summary>
        /// <param name="notificationType">Тип уведомления</param>
        /// <returns>Проект уведомления</returns>
        /// <exception cref="ArgumentNullException">Входной параметр должен быть равен null</exception>
        /// <exception cref="ParameterOutOfRangeException">Входной параметр не является типом уведомления</exception>
        /// <exception cref="InvalidCastException">Тип документа не принадлежит проектам уведомлений</exception>
        IProject<INotification> CreateNotificationProject(IBusinessObject notificationType);

        /// <summary>
        /// Создает объект с указанным прототипом
        /// </summary>
        /// <param name="prototype">Прототип объекта</param>
        /// <returns>Объект с заданным прототипом</returns>
        IBusinessObject GetStandaloneObject(IBusinessObject prototype);

        /// <summary>
        /// Заменяет <code>old</code> на <code>current</code>
        /// </summary>
        /// <param name="old">Старый объект</param>
        /// <param name="current">Новый объект</param>
        /// <returns>true, если замена прошла успешно</returns>
        bool ReplaceObject(IBusinessObject old, IBusinessObject current);
    }
}
