using System.Collections.Generic;
using System.Data;
using TalbeVia.VisualControls;
using TalbeVia.VisualControls.Interfaces;
using TalbeVia.Common.Client.Interfaces.BusinessObjectInterfaces;
using TalbeVia.Common.Client.Interfaces.VisualControlInterfaces;
using TalbeVia.Repository;

namespace TalbeVia.SmartControls.Interfaces
{
    /// <summary>
    ///     Интерфейс поставщика форм для выбора объекта и поиска по документам
    /// </summary>
    public interface IFlexibleCardFormProvider
    {
        /// <summary>
        ///     Поставщик формы выбора объекта по условию отбора
        /// </summary>
        /// <param name="objectTypes">
        ///     Список отображаемых видов объекта
        ///     null - доступны все виды объектов
        /// </param>
        /// <param name="quickFilterName">
        ///     Название фильтра быстрого поиска
        ///     пустая строка - фильтр по умолчанию
        /// </param>
        /// <param name="customFilter">Доп. заданный пользователем фильтр</param>
        /// <param name="title">Заголовок формы</param>
        /// <param name="captionDictionary">
        ///     Доп. отображаемые колонки в списке по y ключу идет доп. фильтрация используются колонки из tablemetadata поэтому
        ///     важно первым параметром указывать метаданные
        /// </param>
        /// <param name="multiSelect">Режим длительного выбора</param>
        /// <param name="workgroupUid">Учитывать ли права доступа группе пользователей (для базовых видов - разрешения)</param>
        /// <returns></returns>
        ISelectObjectsForm GetSelectObjectsForm(string[] objectTypes, string quickFilterName,
            string customFilter, string title, Dictionary<DataRow, string> captionDictionary, bool multiSelect,
            System.Guid workgroupUid);

        /// <summary>
        ///     Поставщик формы выбора объекта по условию отбора
        /// </summary>
        /// <param name="objectTypes">
        ///     Словарь типов отображаемых объектов ключ - виды отображаемых объектов,
        ///     значнение - дополнительные фильтры на этот вид
        ///     null - доступны все виды объектов
        /// </param>
        /// <param name="quickFilterName">
        ///     Название фильтра быстрого поиска
        ///     пустая строка - фильтр по умолчанию
        /// </param>
        /// <param name="customFilter">Доп. заданный пользователем фильтр</param>
        /// <param name="title">Заголовок формы</param>
        /// <param name="captionDictionary">
        ///     Доп. отображаемые колонки в списке по y ключу идет доп. фильтрация используются колонки из tablemetadata поэтому
        ///     важно первым параметром указывать метаданные
        /// </param>
        /// <param name="multiSelect">Режим длительного выбора</param>
        /// <param name="workgroupUid">Учитывать ли права доступа группе пользователей (для базовых видов - разрешения)</param>
        /// <returns></returns>
        ISelectObjectsForm GetSelectObjectsForm(IDictionary<string, IConstraint> objectTypes, string quickFilterName,
                                                string customFilter, string title, Dictionary<DataRow, string> captionDictionary,
                                                bool multiSelect, System.Guid workgroupUid);

        /// <summary>
        ///     Поставщик формы редактирования пользовательского фильтра
        /// </summary>
        /// <param name="customFilter">Заданный пользователем фильтр</param>
        /// <param name="entity">Тип объекта для отбора</param>
        /// <returns>Форма редактирования пользовательского фильтра</returns>
        ICustomFilterEditForm GetCustomFilterEditForm(ICustomFilter customFilter, IEntity entity);


        /// <summary>
        /// Получение формы выбора сущности определенного типа
        /// </summary>
        /// <param name="objectType">Задает тип сущности для отображения в форме</param>
        /// <returns>Форма выбора сущности</returns>
        ISelectionForm GetSelectionForm(string objectType);
    }
}
