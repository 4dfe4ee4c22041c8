using System;

namespace TalbeVia.Connection
{
    /// <summary>
    /// Соединение с сервером, которое закрывается при освобождении (using).
    /// </summary>
    public interface IDisposableTalbeViaConnection : ITalbeViaConnection, IDisposable
    {
    }
}
