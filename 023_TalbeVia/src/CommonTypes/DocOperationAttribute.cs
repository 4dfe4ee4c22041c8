namespace TalbeVia.CommonTypes
{
    /// <summary>
    /// Атрибуты операции над документом
    /// </summary>
    public enum DocOperationAttribute
    {
        ID,
        InstructionID,
        HistoryOperParentID,
        Notes,
    }
}
