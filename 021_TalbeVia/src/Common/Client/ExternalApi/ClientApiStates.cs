namespace TalbeVia.Common.Client.ExternalApi
{
    ///<summary>
    /// Состояния клиента, в которых можно запускать API
    ///</summary>
    public enum ClientApiStates
    {
        /// <summary>
        /// Default value of the enum; no known state has been set.
        /// </summary>
        Undefined,

        ///<summary>
        /// Авторизация (экран авторизации)
        ///</summary>
        Authorization,

        ///<summary>
        /// Обычное состояние (интерфейс программы)
        ///</summary>
        Normal,

        ///<summary>
        /// Служебное состояние (открыт Admin)
        ///</summary>
        Service,

        ///<summary>
        /// Одномоментно несколько приложений запущено (несколько приложений в состояниях ClientApiStates.Normal и ClientApiStates.Service)
        ///</summary>
        Combined,

        ///<summary>
        /// Выход из приложения
        ///</summary>
        Closing,

        ///<summary>
        /// Нет связи с клиентом
        ///</summary>
        CommunicationFailed,

        ///<summary>
        /// Подключение без авторизации разрешено
        ///</summary>
        PublicConnection,

        ///<summary>
        /// Подключение запрещено
        ///</summary>
        ForbidConnection,

        ///<summary>
        /// Клиент запущен без интерфейса
        ///</summary>
        NoUi,

        ///<summary>
        /// Состояние еще определяется
        ///</summary>
        CalcPending
    }
}
