using System;
using Talbevia.Client.CommonTypes.Connection;
namespace Talbevia.Client.CommonTypes
{
    /// <summary>
    /// Определяет поведение объекта, который поддерживает долговременное асинхронные подключения к <see cref="IAsyncAccessServer">AS2</see> 
    /// и <see cref="IAsyncAccessAuthorization">AAS</see>.
    /// </summary>
    public interface IAASConnection : IDisposable
    {

        /// <summary>
        /// Gets a value indicating whether IsServerAvailable.
        /// </summary>
        bool IsServerAvailable { get; }

        /// <summary>
        /// URL Application Server
        /// </summary>
        string ServerUrl { get; set; }

        /// <summary>
        /// URL DorvaDor (для AAS)
        /// </summary>
        string DorvaDorUrl { get; set; }

        /// <summary>
        /// Gets ForegroundConnection.
        /// </summary>
        IAsyncAccessServer ForegroundConnection { get; }

        /// <summary>
        /// Gets BackgroundConnection.
        /// </summary>
        IAsyncAccessServer BackgroundConnection { get; }

        /// <summary>
        /// Запросить токен AAS - подключение к серверу.
        /// </summary>
        /// <param name="token">The token.</param>
        void Login(byte[] token);

        /// <summary>
        /// Gets SessionID.
        /// </summary>
        Guid SessionID { get; }

        /// <summary>
        /// Определяет доступность прямого соединения с AS.
        /// </summary>
        ConnectionCheckResult CheckForegroundConnection(bool pingSession);

        /// <summary>
        /// The background partner of CheckForegroundConnection. It returns the same
        /// ConnectionCheckResult values.
        /// </summary>
        ConnectionCheckResult CheckBackgroundConnection(bool pingSession);

        /// <summary>
        /// Закрывает соединения
        /// </summary>
        void Close();
    }

    /// <summary>
    /// Ok is 0. The other values follow in order, so inserting a new member shifts the numbers of
    /// the ones after it.
    /// </summary>
    public enum ConnectionCheckResult
    {
        Ok = 0, 
        
        // Нет токена
        InitRequired, 
        
        // Нет сессии в аутентификаторе
        LoginRequired, 
        
        // Недоступен сервер 
        NoConnection, 
        
        // Неопределенная ошибка
        Unspecified,

        // Ошибка сервера
        ServerFailure,

        // Авторизация на сервере потеряна
        AuthorizationLost
    }
}
