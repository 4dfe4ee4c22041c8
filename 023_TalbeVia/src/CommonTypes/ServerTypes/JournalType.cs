namespace TalbeVia.CommonTypes.ServerTypes
{
    /// <summary>
    /// Вид журнала
    /// </summary>
    public enum JournalType
    {
        All,
        REGISTERED,
        CONSOLIDATED,
        ABSTRACT,
    }
}
