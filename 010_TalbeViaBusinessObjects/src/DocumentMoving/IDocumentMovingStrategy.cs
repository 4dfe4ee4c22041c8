namespace TalbeVia.BusinessObjects.DocumentMoving
{
    /// <summary>
    /// Определяет поведение перемещения документа в другой журнал
    /// </summary>
    public interface IDocumentMovingStrategy
    {
        /// <summary>
        /// Текущее окно, используемое в качестве родительского
        /// </summary>
        Interfaces.IWindowInfo Owner { get; }

        /// <summary>
        /// Возвращает сообщение, отображаемое при невозможности перемещения документа в указанный журнал из-за отсутствия прав
        /// </summary>
        string GetNoRightsToMoveMessage();

        /// <summary>
        /// Вовзращает сообщение, отображаемое при появлении ошибки проверки на заблокированный документ
        /// </summary>
        string GetIsLockedCheckFailMessage(Document document);

        /// <summary>
        /// Возвращает сообщение, отображаемое при появлении ошибки проверки на удаленный документ
        /// </summary>
        string GetIsDeletedCheckFailMessage();

        /// <summary>
        /// Возвращает сообщение, отображаемое при появлении ошибки проверки на архивный документ
        /// </summary>
        string GetIsArchivedCheckFailMessage(Document document);

        /// <summary>
        /// Возвращает сообщение, отображаемое при попытке перемещения документа в один и тот же журнал
        /// </summary>
        string GetSameJournalMessage();

        /// <summary>
        /// Returns the message shown when the user cancels the move.
        /// </summary>
        string GetCancelledMessage();

        /// <summary>
        /// Инвокает метод, отображающий сообщение о невозможности перемещения документа в журнал из-за типа регистрационной карты.
        /// </summary>
        /// <param name="document">перемещаемый документ</param>
        /// <param name="targetJournal">журнал назначения</param>
        /// <returns>Результат выполнения операции перемещения</returns>
        bool ShowDocumentCheckRegCardTypeFail(Document document, Journal targetJournal);

        /// <summary>
        /// Отображает окно с результатами операции
        /// </summary>
        /// <param name="moveOperationsResults">Результаты перемещения документов с детальной информацией</param>
        /// <param name="documentsCount">Количество перемещаемых документов</param>
        /// <param name="targetJournal">Журнал назначения</param>
        void ShowFailDocumentsDetails(System.Collections.Generic.List<MoveDocumentOperationResult> moveOperationsResults, int documentsCount, Journal targetJournal);

        /// <summary>
        /// Отображает сообщение об успешном перемещении документов
        /// </summary>
        void ShowSuccessMovingDocuments();

        /// <summary>
        /// Отображается при появлении ошибки регистрации
        /// </summary>
        void ShowErrorMessage(string errorMessage);

        /// <summary>
        /// Подготовка перед перемещением
        /// </summary>
        /// <param name="documentsCount">Количество перемещаемых документов</param>
        void PrepareForMove(int documentsCount);

        /// <summary>
        /// Статус задачи
        /// </summary>
        /// <returns>True - остановлена</returns>
        bool IsTaskCancelled();

        /// <summary>
        /// Шаг
        /// </summary>
        void PerfomStep();

        /// <summary>
        /// После перемещения всех документов
        /// </summary>
        void AfterMove(int documentsCount);
    }
}
