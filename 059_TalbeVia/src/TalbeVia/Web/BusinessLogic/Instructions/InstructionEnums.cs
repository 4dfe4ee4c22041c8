namespace TalbeVia.Web.BusinessLogic.Instructions
{
    /// <summary>
    /// Идентификаторы типа рассылки (F_SendTypeID), как их читает SendTypeBuilder
    /// </summary>
    public enum AsfSendType
    {
        /// <summary> Цепочка (SendTypeBuilder: 4 - MailSendingTypes.Chain) </summary>
        ChainType = 4,
    }

    /// <summary>
    /// Тип рассылки строки отчета (F_SendTypeID). Значение сервера в коде не найдено: принято 1.
    /// </summary>
    public enum TaskType
    {
        /// <summary> Формирование отчета </summary>
        ReportFormation = 1,
    }

    /// <summary>
    /// Результат исполнения поручения (F_INSTRUCTIONRESULT). Значение сервера в коде не найдено: принято 1.
    /// </summary>
    public enum AsfTaskExecutionResults
    {
        /// <summary> Исполнено </summary>
        Success = 1,
    }

    /// <summary>
    /// Приоритет поручения (F_INSTRUCTIONPRIORITY), идентификаторы как Constants.InstructionPriority*Id клиента
    /// </summary>
    public enum InstructionPriority
    {
        /// <summary> Обычный (InstructionPriorityNormalId, им же сервер отправляет свои уведомления) </summary>
        Performance = 2,
    }

    /// <summary>
    /// Виды поручений (InstructionTypeID) маршрутов. Значение сервера в коде не найдено: принято 1.
    /// </summary>
    public enum WorkFlowTypes
    {
        /// <summary> Песочница </summary>
        Sandbox = 1,
    }

    /// <summary>
    /// Версия формата подписи операций (SignatureVersion). Значение сервера в коде не найдено: принято 1.
    /// </summary>
    public enum AdobeSignatureVersion
    {
        /// <summary> Текущая версия </summary>
        SIGNATURE_CURRENT_VERSION = 1,
    }

    /// <summary>
    /// Состояние, которое веб-службы записывают в операцию над документом (State, значения
    /// DocOperationState); по имени не печатается, поэтому два имени могут нести одно значение.
    /// </summary>
    public enum DocOperationSaveState
    {
        /// <summary> Операция остается на выполнении (BMService.SaveDocumentOperation без отказа) </summary>
        Discussing = 1,
        /// <summary> Выполнено (BMService) </summary>
        Executed = 2,
        /// <summary> Выполнено самим получателем поручения </summary>
        CompletedByFunctionaryHimself = 2,
        /// <summary> Выполнено не самим получателем: операция только отмечается </summary>
        Completed = 3,
        /// <summary> Отказ по отчету </summary>
        Rejected = 4,
    }
}
