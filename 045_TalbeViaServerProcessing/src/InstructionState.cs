namespace TalbeVia.Server.Processing
{
    /// <summary>
    /// Состояние поручения (INSTRUCTIONSTATE); значения - по WebEnumHelper.DetectMailState (059).
    /// </summary>
    public enum InstructionState
    {
        /// <summary> Активное (к исполнению), DetectMailState: 2. </summary>
        Active = 2,
        /// <summary> В работе или в контроле, DetectMailState: 3. </summary>
        InProgress = 3,
        /// <summary> Удалено, DetectMailState: 5. </summary>
        removed = 5,
        /// <summary> Код не задаёт значение этого состояния: новое, отличное от известных (1-8, 11). </summary>
        InProgressEditing = 9,
    }
}
