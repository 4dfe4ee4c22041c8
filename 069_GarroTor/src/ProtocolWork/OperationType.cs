namespace GarroTor.ProtocolWork
{
    /// <summary>
    /// типы операций для отображения в протоколе
    /// </summary>
    public enum OperationType
    {
        /// <summary>
        /// сканирование документа
        /// </summary>
        ScanDocument = 1,

        /// <summary>
        /// редактирование документа
        /// </summary>
        EditDocument = 2,

        /// <summary>
        /// удаление документа
        /// </summary>
        DeleteDocument = 3,

        /// <summary>
        /// распознавание документа
        /// </summary>
        IdentificationDocument = 4,

        /// <summary>
        /// экспорт документа
        /// </summary>
        ExportDocument = 5,

        /// <summary>
        /// создание дубликата документа
        /// </summary>
        CreatDoubl = 6,

        /// <summary>
        /// удаление пометки об удалении
        /// </summary>
        DeletMarkDoubl = 7,

        /// <summary>
        /// распознование штрихкода на документе;
        /// внутренняя операция - к действиям с документом не относится
        /// </summary>
        IdentificationBarCode = 8,

        /// <summary>
        /// удаление штрихкода;
        /// внутренняя операция - к действиям с документом не относится
        /// </summary>
        DeleteBarCode = 9
    };
}
