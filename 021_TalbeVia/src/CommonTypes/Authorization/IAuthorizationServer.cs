namespace TalbeVia.CommonTypes.Authorization
{
    /// <summary>
    /// Служба выдачи токенов безопасности (WS-Trust). Полное имя интерфейса - имя контракта,
    /// под которым служба обнаружения публикует адреса службы авторизации.
    /// </summary>
    public interface IAuthorizationServer
    {
    }
}
