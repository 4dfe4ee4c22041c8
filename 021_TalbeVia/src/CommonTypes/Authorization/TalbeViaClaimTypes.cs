using System;

namespace TalbeVia.CommonTypes.Authorization
{
    /// <summary>
    /// Набор констант для внутренних и доверенных типов Claims
    /// </summary>
    public static class TalbeViaClaimTypes
    {
        #region Internal TalbeVia Claims

        /// <summary>
        /// Claim, который получают клиенты, делающие вход в аутентификации с принудительной сменой пароля
        /// </summary>
        public const string AuthenticateOnly = "http://schemas.talbevia.ru/ContentServer/Internal/2013-06/NoSession";

        /// <summary>
        /// Claim, который прикладывают к SecurityToken для явного запрос (или об совершении) операции смены пароля
        /// </summary>
        public const string ChangeUserPassword = "http://schemas.talbevia.ru/ContentServer/Internal/2013-06/ChangeUserPassword";

        /// <summary>
        /// Claim, который получает пользователь из Security Token Service, когда требует смену пароля принудительно
        /// </summary>
        public const string RequestedPassword = "http://schemas.talbevia.ru/ContentServer/Internal/2013-06/RequestedPassword";

        /// <summary>
        /// Claim, который передается от SCS к СТС и указывает к какому типу (WinForms, WebForms, Native, etc) относится клиент
        /// </summary>
        public const string ClientType = "http://schemas.talbevia.ru/ContentServer/Internal/2015-01/Client";

        #endregion Internal TalbeVia Claims
        
        #region TalbeVia Service Claims

        /// <summary>
        /// Service claim types are Uri instances, unlike the string constants above, so compare
        /// them as URIs rather than as strings.
        /// </summary>
        public static readonly Uri SessionID = new Uri("http://schemas.talbevia.ru/ContentServer/Claims/2011-09/SessionID");
        public static readonly Uri FaultMessage = new Uri("http://schemas.talbevia.ru/ContentServer/Claims/2013-05/FaultMessage");
        public static readonly Uri FaultCode = new Uri("http://schemas.talbevia.ru/ContentServer/Claims/2013-05/FaultCode");
        public static readonly Uri FaultSubCode = new Uri("http://schemas.talbevia.ru/ContentServer/Claims/2013-05/FaultSubCode");
        public static readonly Uri CreateDate = new Uri("http://schemas.talbevia.ru/ContentServer/Claims/2011-09/CreateDate");
        public static readonly Uri Rights = new Uri("http://schemas.talbevia.ru/ContentServer/Claims/2011-09/Rights");

        #endregion TalbeVia Service Claims

        /// <summary>
        /// The claims dialect URI from the WS-Federation authorization namespace, used when claims
        /// are requested from the token service.
        /// </summary>
        public static readonly Uri RequestSecurityTokenClaimsDialect = new Uri("http://docs.oasis-open.org/wsfed/authorization/200706/authclaims");
        
        /// <summary>
        /// Claim, который указывает, кто делегирует свои полномочия
        /// </summary>
        public static readonly Uri DelegatingUserID = new Uri("http://schemas.talbevia.ru/ContentServer/Claims/2012-09/DelegatingUserID");
    }
}
