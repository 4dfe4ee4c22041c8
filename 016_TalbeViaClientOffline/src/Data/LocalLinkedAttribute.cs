namespace TalbeVia.Client.Offline.Data
{
    /// <summary>
    /// Связанный атрибут (LinkedAttribute): хранится так же, как простой атрибут.
    /// </summary>
    internal class LocalLinkedAttribute : LocalAttribute
    {
    }
}
