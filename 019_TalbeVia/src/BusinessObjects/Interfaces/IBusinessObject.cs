using TalbeVia.Common.Interfaces.CommonTypes;
using TalbeVia.Repository;

namespace TalbeVia.BusinessObjects.Interfaces
{
	/// <summary>
	/// Определяет базовый для всех объектов интерфейс.
	/// </summary>
    public interface IBusinessObject : ILoadable
    {
		/// <summary>
		/// Атрибуты бизнес-объекта
		/// </summary>
		IAttributeCollection Attributes { get; }

		/// <summary>
        /// Тип объекта
        /// </summary>
        string ObjectType { get; }

		/// <summary>
		/// Сущностный тип объекта
		/// </summary>
		IEntity Entity { get; }

		/// <summary>Показывает, что объект загружен у пользователя в режиме "Посмотреть".</summary>
		bool IsUserAViewer { get; set; }

		/// <summary>Определяет, находится ли данный тип объекта в иерархии от указанного.</summary>
		/// <param name="entityName">Имя сущности.</param>
		/// <returns><value>true</value>, если объект того же, или унаследованного типа.</returns>
		bool IsA(string entityName);

		/// <summary>
		/// Возвращает объект, ссылаемый по указанному имени.
		/// </summary>
		/// <param name="name"></param>
		/// <returns>Объект, ссылаемый по заданному имени.</returns>
		IIdentifiableBusinessObject GetReference(string name);

		/// <summary>
		/// Устанавливает указанный объект в качестве целевого для данной ссылки.
		/// </summary>
		/// <param name="name">Имя ссылки.</param>
		/// <param name="objRef">Объект, на который должна будет указывать ссылка.</param>
		/// <returns>
		/// <code>true</code>, если новое значение ссылки отличается от того, что было раньше, или была добавлена новая ссылка, иначе <code>false</code>.
		/// </returns>
		bool SetReference(string name, IIdentifiableBusinessObject objRef);

		/// <summary>Сбрасывает изменения в объекте.</summary>
		void Restore();

		///<summary>
		///Проверяет идентичность объектов
		///</summary>
		///<param name="another"></param>
		///<returns></returns>
		bool ReferenceEquals(IBusinessObject another);

		/// <summary>
		/// Функция создаёт подпись объекта
		/// </summary>
		/// <returns>Подпись объекта в формате UTF8</returns>
		bool CreateSign(SignFormat format, out byte[] signature);

        ///<summary>
        /// Проверяет права пользователя на создание
        /// </summary>
        /// <returns>True - если у пользователя есть нужные права</returns>
        bool CheckCreateRight();

        ///<summary>
        /// Проверяет права пользователя на чтение
        /// </summary>
        /// <returns>True - если у пользователя есть нужные права</returns>
        bool CheckReadRight();

        ///<summary>
        /// Проверяет права пользователя на обновление
        /// </summary>
        /// <returns>True - если у пользователя есть нужные права</returns>
        bool CheckUpdateRight();

        ///<summary>
        /// Проверяет права пользователя на удаление
        /// </summary>
        /// <returns>True - если у пользователя есть нужные права</returns>
        bool CheckDeleteRight();

        ///<summary>
        /// Проверяет наличие перданого права пользоватля
        /// </summary>
        /// <param name="rightID">ID Проверяемого права</param>
        /// <returns>True - если у пользователя есть нужные права</returns>
        bool HasRight(long rightID);

        /// <summary>
        /// Проверить является ли пользователь автором объекта
        /// </summary>
        /// <param name="userID">ID проверяемого пользователя</param>
        /// <returns>True - если пользователь является автором объекта</returns>
        bool IsUserCreator(long userID);
    }
}
