namespace TalbeVia.Server.Processing
{
    /// <summary>
    /// Тип связки поручений (идентификатор INSTRUCTIONSHEAFTYPE), как его называют запросы связок.
    /// </summary>
    public enum SheafType
    {
        /// <summary> Связка соисполнителя: MailSheafType.Execute (4). </summary>
        CoWorker = 4,
        /// <summary> Связь поручения с порожденными им поручениями: InstructionsSheafType.Children (016) (8). </summary>
        ParentChildInstruction = 8,
        /// <summary> Код не задаёт значение этого типа связки: новое, отличное от известных (4, 8, 9). </summary>
        Instruction = 10,
    }
}
