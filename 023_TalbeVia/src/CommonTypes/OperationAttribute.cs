namespace TalbeVia.CommonTypes
{
    /// <summary>
    /// Атрибуты операции над поручением
    /// </summary>
    public enum OperationAttribute
    {
        ID,
        InstructionID,
        ParentOperID,
    }
}
