namespace TalbeVia.CommonTypes
{
    /// <summary>
    /// Создавать ли новую версию объекта при сохранении
    /// </summary>
    public enum VersionOption
    {
        None,
        NotUsed,
        NewVersion,
        Default,
    }
}
