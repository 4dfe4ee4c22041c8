namespace TalbeVia.VisualControls.Interfaces
{
    using System;
    using System.Collections.Generic;


    /// <summary>
    /// Форма-составной компонент, способста к данной группе атрибутов, дополняя ее (изменяя) код
    /// 
    /// Форма помещается в форму выбора - SelectForm
    /// 
    /// Дополняются 2 группы: 
    ///     тип конечного отображения, 
    ///     дополнительные (исходные) опции загрузки, 
    ///     выбираемые значения, 
    ///     недоступные к выбору значения,
    ///     способ отображения дерева корреспондентов (плоский или дерево)
    /// </summary>
    public interface ISelectionForm:IDisposable
    {
        #region Common

        /// <summary>
        /// Дополнительные опции атрибута для загрузки данных.
        /// </summary>
        LoadModeStruct LoadMode { get; set; }

        /// <summary>
        /// Отображение в режиме иерархических справчоников
        /// </summary>
        bool LoadTreeViewMode { get; set; }
        
        /// <summary>
        /// Свойство отвечает за выбор нескольких объектов на форме построения иерархии.
        /// </summary>
        bool LoadMultiSelectMode { get; set; }

        /// <summary>
        /// Режим выбора типа Документ/Статья/
        /// </summary>
        bool LoadSelectTypeMode { get; set; }
        #endregion

        #region Methods

        /// <summary>
        /// Перезагружает список объектов, отображаемых в форме выбора.
        /// </summary>
        void RefreshForm();

        /// <summary>
        /// Устанавливает доступность объектов для выбора.
        /// </summary>
        /// <param name="objects"> Недоступные объекты. </param>
        /// <returns> Метод выполнен успешно. </returns>
        bool SetEnabledObjects(IEnumerable<AttributeValue> objects);

        /// <summary>
        /// Кэширует выбранные идентификаторы.
        /// </summary>
        /// <param name="SelectID">Идентификатор выбранного объекта. </param>
        /// <param name="selectObjects">Список выбранных объектов. Может содержать несколько идентификаторов.</param>
        void SetSelection(string SelectID, IEnumerable<AttributeValue> selectObjects);

        /// <summary>
        /// Возвращает выбранные и кэшированные ранее индексы записей таблицы, отображенной на форме.
        /// </summary>
        /// <returns>Список выбранных индексов.</returns> 
        IList<object> GetSelectedObjectsIndexes();

        /// <summary>
        /// Возвращает кэшированные ранее выбранные идентификаторы.
        /// </summary>
        /// <returns> Идентификатор выбранной записи таблицы. </returns>
        string GetSelectedID();

        /// <summary>
        /// Получает текст выделенной записи
        /// </summary>
        /// <returns> Текст выделенной записи </returns>
        string GetSelectedText();

        /// <summary>
        /// Применить список типов - используется только для выбора корреспондентов
        /// </summary>
        void ShowSelectTypeCombo();

        /// <summary>
        /// Дополнительные типы
        /// </summary>
        /// <param name="addresatTypeList"> Список типов </param>
        void SetSelectTypeList(IEnumerable<SelectTypeStruct> addresatTypeList);

        /// <summary>
        /// Выбранный тип в комбобоксе - получить, задать
        /// </summary>
        string SelectedTypeCombo { get; set; }
        #endregion
    }

    /// <summary>
    /// Тип отображения выбора
    /// </summary>
    public enum ListDisplayingType
    {
        /// <summary>
        ///  Отображение по свойствам репозитариев.
        /// </summary>
        UsingRepository,

        /// <summary>
        /// Отображение в виде списка ListView. 
        /// </summary>
        List,
    }

    
    /// <summary>
    /// Дополнительные опции атрибута для загрузки данных.
    /// </summary>
    public struct LoadModeStruct
    {
        /// <summary>
        /// Отображение в режиме иерархических справчоников
        /// </summary>
        public bool TreeViewMode;

        /// <summary>
        /// Свойство отвечает за выбор нескольких объектов на форме построения иерархии.
        /// </summary>
        public bool MultiSelectMode;

        /// <summary>
        /// Режим выбора типа Документ/Статья/
        /// </summary>
        public bool SelectTypeMode;
    }
}
