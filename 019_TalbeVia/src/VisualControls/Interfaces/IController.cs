namespace TalbeVia.VisualControls.Interfaces
{
    using TalbeVia.BusinessObjects.Interfaces;

    
    /// <summary>
    /// Этот класс будет предоставлять "состояние" карточки - 
    /// за загрузку данных, за проверку входящим данных, за сохранение и т.д.
    /// Это будет базовый класс к каждой из обрабатываемой информации.
    /// </summary>
    public interface IController
    {
        /// <summary>
        /// Объект, с которым работает контроллер.
        /// </summary>
        IViewableObject BusinessObject { get; set; }

        /// <summary>
        /// Авторизованный текущий пользователь.
        /// </summary>
        ICurrentUser CurrentUser { get; set; }

        /// <summary>
        /// Список справочников 
        /// </summary>
        IObjectListContainer VocabulariesList { get; set; }

        /// <summary>
        /// Доступен ли объект для редактирования.
        /// </summary>
        bool Editable { get; }

        /// <summary>
        /// Произошли ли в объекте какие-либо изменения?
        /// </summary>
        bool HasChanges { get; }

        /// <summary>
        /// Находится ли карточка в режиме редактирования.
        /// </summary>
        bool InEditMode { get; }

        /// <summary>
        /// Проверяет заполнение обязательных атрибутов.
        /// </summary>
        /// <returns> Имена не заполненных атрибутов. </returns>
        string CheckRequiredAttribute();

        /// <summary>
        ///  Сохраняет данные в объект.
        /// </summary>
        /// <returns> Сохранение прошло успешно. </returns>
        bool ApplyChanges();

        /// <summary>
        /// Начать редактирование объекта данных, который связан с контроллером
        /// </summary>
        void BeginEdit();

        /// <summary>
        /// Завершить редактирование объекта данных, который связан с контроллером
        /// </summary>
        /// <param name="applyChanges"></param>
        /// <returns>true - если все успешно</returns>
        bool EndEdit(bool applyChanges);

        /// <summary>
        /// Входной метод - содержит логику чтения файла, заполнения контролов и т.д.
        /// </summary>
        /// <param name="editMode"> Режим редакитирования. </param>
        void Initialize(bool editMode);

        /// <summary>
        /// Обновление карточки на форме - перезагружается представление.
        /// </summary>
        void RefreshCard();

        /// <summary>
        /// Метод - для работы с контроллером
        /// </summary>
        /// <param name="Name"> Атрибут </param>
        /// <returns> Значение атрибута. </returns>
        object GetControllerValueByName(string Name);

        /// <summary>
        /// Метод - для проверки нажатия кнопки "ОК" на форме просмотра карточки.
        /// </summary>
        /// <returns> True - введенные данные прошли всевозможные проверки. Иначе - false </returns>
        bool ValidateData();
    }
}
