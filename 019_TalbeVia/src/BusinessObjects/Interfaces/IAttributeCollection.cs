using System;
using System.Collections.Generic;

using TalbeVia.CommonTypes;
using TalbeVia.Repository;

namespace TalbeVia.BusinessObjects.Interfaces
{
    ///<summary>
    /// Коллекция атрибутов объекта
    /// </summary>
    public interface IAttributeCollection : IDictionary<string, object>
    {
        /// <summary>
        /// Проверяет наличие атрибута с именем name
        /// </summary>
        /// <param name="name">Имя проверяемого атрибута</param>
        /// <returns>Флаг наличия</returns>
        bool Contains(string name);

        /// <summary>
        /// Проверяет был ли очищен атрибут
        /// </summary>
        /// <param name="name">Имя проверяемого атрибута</param>
        /// <returns>Флаг "Атрибут не установлен"</returns>
        bool IsNull(string name);

        /// <summary>
        /// Проверяет установлен ли атрибут
        /// </summary>
        /// <param name="name">Имя проверяемого атрибута</param>
        /// <returns>Флаг "Атрибут установлен"</returns>
        bool ContainsValue(string name);

        /// <summary>
        /// Тип атрибута
        /// </summary>
        /// <param name="name">Имя атрибута</param>
        /// <returns>Тип атрибута</returns>
        Type GetAttributeDataType(string name);

        /// <summary>
        /// Устанавливает ссылку множественной связи
        /// </summary>
        /// <param name="childName">Имя множественной связи без префикса Child</param>
        /// <param name="keys">Значения на которые ставится ссылка</param>
        void SetManyChild(string childName, IEnumerable<long> keys);

        /// <summary>
        /// Возвращает значения по умолчанию для множественной связи (Если атрибут установлен)
        /// </summary>
        /// <param name="childName">Имя множественной связи без префикса Child</param>
        /// <returns>Значения по умолчанию</returns>
        IList<long> GetManyChild(string childName);

        /// <summary>
        /// Возвращает старые значения для множественной связи (Если атрибут установлен)
        /// </summary>
        /// <param name="childName">Имя множественной связи без префикса Child</param>
        /// <returns>Значения по умолчанию</returns>
        IList<long> GetManyChildOld(string childName);

        /// <summary>
        /// Получает значение атрибута типа DATETIME по имени атрибута из массива 
        /// </summary>
        /// <param name="name">Имя атрибута</param>
        /// <returns>Значение атрибута</returns>
        DateTime GetDateTime(string name);

        /// <summary>
        /// Получает значение атрибута типа DATETIME по имени атрибута из массива 
        /// </summary>
        /// <param name="name">Имя атрибута</param>
        /// <param name="nullValue">Значение по умолчанию, если это необходимо при значении атрибута в объекте
        /// атрибута <code>null</code>.</param>
        /// <param name="absentValue">Значение по умолчанию, если атрибут отсутствует в объекте.</param>
        /// <returns>Значение атрибута.</returns>
        DateTime GetDateTime(string name, DateTime nullValue, DateTime absentValue);

        /// <summary>
        /// Получает значение атрибута типа DECIMAL по имени атрибута из массива атрибутов
        /// </summary>
        /// <param name="name">Имя атрибута.</param>
        /// <returns>Значение атрибута</returns>
        decimal GetDecimal(string name);

        /// <summary>
        /// Получает значение атрибута типа DECIMAL по имени атрибута из массива атрибутов
        /// </summary>
        /// <param name="name">Имя атрибута.</param>
        /// <param name="nullValue">Значение по умолчанию, если это необходимо при значении атрибута в объекте
        /// атрибута <code>null</code>.</param>
        /// <param name="absentValue">Значение по умолчанию, если атрибут отсутствует в объекте.</param>
        /// <returns>Значение атрибута</returns>
        decimal GetDecimal(string name, decimal nullValue, decimal absentValue);

        /// <summary>
        /// Получает значение атрибута типа INT по имени атрибута из массива атрибутов
        /// </summary>
        /// <param name="name">Имя атрибута.</param>
        /// <returns>Значение атрибута</returns>
        int GetInt(string name);

        /// <summary>
        /// Получает значение атрибута типа INT по имени атрибута из массива атрибутов
        /// </summary>
        /// <param name="name">Имя атрибута.</param>
        /// <param name="nullValue">Значение по умолчанию, если это необходимо при значении атрибута в объекте
        /// атрибута <code>null</code>.</param>
        /// <param name="absentValue">Значение по умолчанию, если атрибут отсутствует в объекте.</param>
        /// <returns>Значение атрибута</returns>
        int GetInt(string name, int nullValue, int absentValue);

        /// <summary>
        /// Получает значение атрибута типа GUID по имени атрибута из массива атрибутов
        /// </summary>
        /// <param name="name">Имя атрибута.</param>
        /// <returns>Значение атрибута</returns>
        Guid GetGuid(string name);

        /// <summary>
        /// Получает значение атрибута типа GUID по имени атрибута из массива атрибутов
        /// </summary>
        /// <param name="name">Имя атрибута.</param>
        /// <param name="nullValue">Значение по умолчанию, если это необходимо при значении атрибута в объекте
        /// атрибута <code>null</code>.</param>
        /// <param name="absentValue">Значение по умолчанию, если атрибут отсутствует в объекте.</param>
        /// <returns>Значение атрибута.</returns>
        Guid GetGuid(string name, Guid nullValue, Guid absentValue);

        /// <summary>
        /// Получает значение атрибута типа STR по имени атрибута из массива атрибутов
        /// </summary>
        /// <param name="name">Имя атрибута.</param>
        /// <returns>Значение атрибута</returns>
        string GetString(string name);

        /// <summary>
        /// Получает значение атрибута типа STR по имени атрибута из массива атрибутов
        /// </summary>
        /// <param name="name">Имя атрибута.</param>
        /// <param name="nullValue">Значение по умолчанию, если это необходимо при значении атрибута в объекте
        /// атрибута <code>null</code>.</param>
        /// <param name="absentValue">Значение по умолчанию, если атрибут отсутствует в объекте.</param>
        /// <returns>Значение атрибута</returns>
        string GetString(string name, string nullValue, string absentValue);

        /// <summary>
        /// Получает значение ключевого атрибута
        /// </summary>
        /// <param name="name">Имя атрибута</param>
        /// <returns>Ключевое значение поля</returns>
        long GetLong(string name);

        /// <summary>
        /// Получает значение ключевого атрибута
        /// </summary>
        /// <param name="name">Имя атрибута</param>
        /// <returns>Ключевое значение поля</returns>
        long? GetNLong(string name);

        /// <summary>
        /// Получает значение ключевого атрибута
        /// </summary>
        /// <param name="name">Имя атрибута</param>
        /// <param name="nullValue">Значение по умолчанию, если это необходимо при значении атрибута в объекте
        /// атрибута <code>null</code>.</param>
        /// <param name="absentValue">Значение по умолчанию, если атрибут отсутствует в объекте.</param>
        /// <returns>Ключевое значение поля</returns>
        long GetLong(string name, long nullValue, long absentValue);

        /// <summary>
        /// Получает значение атрибута типа DATETIME в формате YYYYMMDD по имени атрибута из массива
        /// </summary>
        /// <param name="name">Имя атрибута</param>
        /// <returns>Значение атрибута</returns>
        string GetShortDateTimeString(string name);

        /// <summary>
        /// Добавляет атрибут в коллекцию
        /// </summary>
        /// <param name="attribute">атрибут</param>
        /// <param name="value">значение атрибута</param>
        void Add(IAttribute attribute, object value);

        /// <summary>
        /// Добавляет множественную связь в колекцию
        /// </summary>
        /// <param name="childName">имя потомка</param>
        void AddChild(string childName);

		/// <summary>
		/// Обозначает изменения в коллекции атрибутов подобъекта <code>childName</code>
		/// </summary>
		/// <param name="childName">Имя подобъекта</param>
		void SetModified(string childName);

		/// <summary>
		/// Устанавливает новые значения атрибутов в текущий объект.
		/// </summary>
		/// <param name="importedReference">
		/// Атрибут, задающий атрибут базового объекта в коллекции <see cref="IAttributeCollection"/>.
		/// </param>
		/// <param name="source">
		/// Коллекция <see cref="IAttributeCollection"/>, в которой хранятся исходные данные.
		/// </param>
		void ImportReference(IReferenceAttribute importedReference, IAttributeCollection source);

        /// <summary>
        /// Возвращает значение атрибута по имени и типу.
        /// Если атрибут содержит <code>null</code>, вернет <code>null</code>.
        /// Если атрибут не был загружен, вернет значение по умолчанию для заданного типа
        /// (0 для примитивных типов, new byte[0] для бинарных данных, new T[0] для массивов,
        /// null для остальных типов)
        /// </summary>
        /// <param name="name">Имя атрибута</param>
        /// <param name="type">Тип атрибута</param>
        /// <returns>Значение атрибута</returns>
        object GetAttributeValue(string name, Type type);

        /// <summary>
        /// Устанавливает новое значение для заданного атрибута
        /// </summary>
        /// <param name="attribute">Атрибут</param>
        /// <param name="value">Новое значение</param>
        void SetValue(IDataMember attribute, object value);

		/// <summary>
		/// Возвращает имена модифицированных атрибутов.
		/// </summary>
		/// <returns>Имена атрибутов, которые были модифицированы.</returns>
		IEnumerable<string> GetModifiedAttributes();

		/// <summary>
		/// Содержит ли коллекция <see cref="IAttributeCollection"/> модифицированные атрибуты.
		/// </summary>
		/// <returns>
		///  <code>true</code>, если контейнер содержит атрибуты, в которых есть изменения, иначе <code>false</code>.
		/// </returns>
		bool HasModifiedAttributes();

        ///<summary>
        /// Фиксирует изменения в коллекции
        /// </summary>
        void AcceptChanges();

        /// <summary>
        /// Удаляет все модифицированные атрибуты
        /// </summary>
        void Restore();

        /// <summary>
        /// Удаляет указанный атрибут
        /// </summary>
        /// <param name="attrName">Имя атрибута</param>
        void Restore(string attrName);
    }
}
