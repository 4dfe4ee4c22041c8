namespace Talbevia.Client.CommonTypes
{
    /// <summary>
    /// Элемент списка запросов на сервере (клиент ссылается на него под именем
    /// ServerRequestListItem); его члены пока никем не используются.
    /// </summary>
    public class RequestListItem
    {
    }
}
