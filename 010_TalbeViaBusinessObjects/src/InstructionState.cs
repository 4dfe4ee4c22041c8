namespace TalbeVia.BusinessObjects
{
    /// <summary>
    /// Состояние поручения (атрибут State, INSTRUCTIONSTATE); коды состояний - как их различает WebEnumHelper.DetectMailState (059).
    /// </summary>
    public enum InstructionState
    {
        /// <summary> Проект (1). </summary>
        ProjectState = 1,
        /// <summary> Активное, к исполнению (2). </summary>
        Active = 2,
        /// <summary> В работе или в контроле (3). </summary>
        InWork = 3,
        /// <summary> Исполнено (4). </summary>
        Fulfiled = 4,
        /// <summary> Удалено (5). </summary>
        Deleted = 5,
        /// <summary> Принято (6). </summary>
        Finished = 6,
        /// <summary> Прочитано (7). </summary>
        Read = 7,
        /// <summary> Отменено (8). </summary>
        Declined = 8,
        /// <summary> Код не задаёт значение этого состояния: новое, отличное от известных (1-8). </summary>
        InProgressEditing = 9,
        /// <summary> Код не задаёт значение этого состояния: новое, отличное от известных (1-9, 11). </summary>
        Delayed = 10,
        /// <summary> Проект, отправляемый первым получателем (второй код проекта, 11). </summary>
        SendProject = 11,
        /// <summary> Код не задаёт значение этого состояния: новое, отличное от известных (1-11). </summary>
        InstructionExpired = 12,
        /// <summary> Ожидание очереди в цепочке соисполнителей (CoWorkerTreeView); value not given by any source; next free value. </summary>
        Wait = 13,
    }
}
