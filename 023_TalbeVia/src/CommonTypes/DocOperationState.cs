namespace TalbeVia.CommonTypes
{
    /// <summary>
    /// Состояние операции над документом (значения как на сервере)
    /// </summary>
    public enum DocOperationState
    {
        Executing = 1,  //На выполнении
        Signed = 2,     //Выполнено
        Marked = 3,     //Отмечено об ознакомлении
        Denied = 4,     //Отменено
        /// <summary> Выполнено (имя веб-сервиса BMService) </summary>
        Executed = Signed,
        /// <summary> Операция остается открытой, на выполнении (BMService.SaveDocumentOperation без отказа) </summary>
        Discussing = Executing,
        /// <summary> Отказ по отчету (веб-служба Instructions), как Denied у поручения с ДПО </summary>
        Rejected = Denied,
        /// <summary> Выполнено не самим получателем: операция получателя только отмечается (как у коллективного поручения) </summary>
        Completed = Marked,
        /// <summary> Выполнено самим получателем поручения </summary>
        CompletedByFunctionaryHimself = Signed
    }
}
