namespace TalbeVia.BusinessObjects.Interfaces
{
    /// <summary>
    /// Интерфейс указывает, какие методы следует реализовать трейсеру, чтобы трейсинг фоновых запросов производился корректно.
    /// </summary>
    public interface IBackgroundLoadTracer
    {
        /// <summary>
        /// Установка текущего статуса на обновление
        /// </summary>
        /// <param name="stateId">
        /// Идентификатор состояния для установки.
        /// </param>
        /// <param name="strategy">
        ///  Стратегия для получения обновлений.
        /// </param>
        /// <remarks>
        /// Статус должен быть описан следующим способом:
        /// Id = идентификатор сущности, которая обновляется.
        /// StateId = установленный параметр stateId.
        /// Некоторые сущности могут не указывать Id.
        /// BackgroundResolveDescriptionKey = техническое описание, которое будет преобразовано в локализованное.
        /// UpdateType = strategy.
        /// </remarks>
        void FireSetStatus(long stateId, LoadStrategies strategy);

        /// <summary>
        /// Указывает, что статус обновления для указанного идентификатора [<see cref="stateId"/>] должен быть
        /// удален.
        /// </summary>
        /// <param name="stateId">
        /// Идентификатор состояния для удаления.
        /// </param>
        void FireRemoveStatus(long stateId);
    }
}
