namespace TalbeVia.CommonTypes.ServerTypes
{
    /// <summary>
    /// Состояния объекта (ID состояния, как MiscConstants.StateActive ... StateLogicalDeleted).
    /// </summary>
    public enum StateName
    {
        Active = 1,
        System = 2,
        Lock = 3,
        Archived = 5,
        LogicalDeleted = 6,
    }
}
