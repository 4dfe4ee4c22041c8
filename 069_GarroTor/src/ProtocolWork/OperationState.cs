namespace GarroTor.ProtocolWork
{
    /// <summary>
    /// состояние операции для отображения в протоколе
    /// </summary>
    public enum OperationState
    {
        /// <summary>
        /// успешно завершена
        /// </summary>
        Success = 1,
        /// <summary>
        /// завершена с ошибкой
        /// </summary>
        Error = 2,
        /// <summary>
        /// отменена пользователем
        /// </summary>
        Cancel = 3
    };
}
