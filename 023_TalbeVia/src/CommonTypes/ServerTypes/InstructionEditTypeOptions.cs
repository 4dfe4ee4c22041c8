namespace TalbeVia.CommonTypes.ServerTypes
{
    /// <summary>
    /// Дополнительные признаки операции над поручением
    /// </summary>
    [System.Flags]
    public enum InstructionEditTypeOptions
    {
        None = 0,
        AsForward = 1,
        HasActiveCoExecutor = 2,
        InstructionGroupReport = 4,
        GetIgnore = 8,
    }
}
