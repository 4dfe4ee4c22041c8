using System.Collections.Generic;
using TalbeVia.Repository;

namespace TalbeVia.BusinessObjects.Interfaces.Data
{
    #region AttributeValueSet

    /// <summary>
    /// Интерфейс набора атрибутов одного объекта
    /// </summary>
    public interface IObjectBuilder
    {
        /// <summary>
        /// Holds the keys of the objects this builder has already processed. Because the collection
        /// is a HashSet, adding the same BusinessObjectKey twice stores it only once, so membership
        /// can be tested to skip an object that was already handled. The property returns the set
        /// itself and has no setter, so callers change its contents rather than replacing the whole
        /// collection.
        /// </summary>
        HashSet<BusinessObjectKey> ProcessedObjects { get; }         

        /// <summary>
        /// Создает новый дочерний сборщик объектов и возвращает его
        /// </summary>
        IObjectBuilder CreateChild(string relationName);

        /// <summary>
        /// Создает новый дочерний сборщик объектов и возвращает его
        /// </summary>
        IObjectBuilder CreateChild(IChild child);

        /// <summary>
        /// Создает новый модельный набор, в который будет выполняться запись. 
        /// </summary>
        IObjectBuilder CreateNext();

        /// <summary>
        /// Создает новый дочерний сборщик объектов и возвращает его
        /// </summary>
        IObjectBuilder CreateReference(string relationName);

        /// <summary>
        /// Условие фильтрации
        /// </summary>
        IConstraint Constraint { get; set; }

        /// <summary>
        /// Устанавливает режим загрузки многообразия
        /// </summary>
        string LoadMode { get; set; }

        /// <summary>
        /// Указывает тип объекта (метаданные сборщика)
        /// </summary>
        string ObjectType { get; }

        /// <summary>
        /// Указывает таблицу для загрузки объекта (часть идентификатора)
        /// </summary>
        string TableName { get; set; }

        /// <summary>
        /// Устанавливает значение атрибута объекта.
        /// </summary>
        /// <param name="attributeName">Имя атрибута.</param>
        object this[string attributeName] { set; }
    }
    #endregion
}
