namespace TalbeVia.XmlOperator.Common
{
    /// <summary>
    /// Элемент списка запросов локального хранилища (LocalStorage ссылается на него под именем
    /// LocalRequestListItem); его члены пока никем не используются.
    /// </summary>
    public class RequestListItem
    {
    }
}
