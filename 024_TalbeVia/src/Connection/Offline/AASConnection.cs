/*
 * Keeps two cached channels to an asynchronous access server, one for foreground calls and one for
 * background calls, both built from a single ChannelFactory with the token given at login. Login
 * first closes everything, stores the deserialized token and opens a session through a short-lived
 * authorization factory; the returned session id marks the connection as logged in. Check reports
 * the state step by step: no token, no session, failed ping, session fault, server fault or
 * communication error. Close drops the factory, both channels and the session id under one lock,
 * so the next channel access builds a fresh factory with the stored token.
 */
using System;
using System.IdentityModel.Tokens;
using System.ServiceModel;
using log4net;
using Talbevia.Client.CommonTypes;
using TalbeVia.CommonTypes;
using TalbeVia.Offline.Common.Faults;

namespace TalbeVia.Connection.Offline
{
    /// <summary>
    /// Долговременные подключения к серверу асинхронного доступа (AS2) по конечной точке
    /// AsyncAccessServer и вход через его авторизацию (AAS, конечная точка AASAuthorization)
    /// с выданным токеном. Адреса берутся из ServerUrl/DorvaDorUrl, если заданы, иначе из конфигурации.
    /// </summary>
    public class AASConnection : IAASConnection
    {
        private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// This lock guards the factory, both channel fields, Login and Close. Check reads _token
        /// and SessionID without it.
        /// </summary>
        private readonly object _sync = new object();
        /// <summary>
        /// The token is set only by Login and kept by Close. After Close, a later Check therefore
        /// reports LoginRequired rather than InitRequired.
        /// </summary>
        private GenericXmlSecurityToken _token;
        private ChannelFactory<IAsyncAccessServer> _factory;
        private IAsyncAccessServer _foreground;
        private IAsyncAccessServer _background;

        /// <summary>
        /// ServerUrl is read only when the factory is built, so a change takes effect after Close
        /// clears the factory.
        /// </summary>
        public string ServerUrl { get; set; }

        /// <summary>
        /// DorvaDorUrl is read on every Login. Null means the endpoint address comes from
        /// configuration.
        /// </summary>
        public string DorvaDorUrl { get; set; }

        /// <summary>
        /// Guid.Empty means not logged in; Check returns LoginRequired for it.
        /// </summary>
        public Guid SessionID { get; private set; }

        public bool IsServerAvailable
        {
            // This runs a full foreground check without a session ping, so it may create a channel
            // and makes a network call. It is also false when there is no token or no session.
            get { return CheckForegroundConnection(false) == ConnectionCheckResult.Ok; }
        }

        public IAsyncAccessServer ForegroundConnection
        {
            // The channel is created lazily under the lock. Check sets the field to null after a
            // communication failure, so the next access builds a new channel.
            get { lock (_sync) return _foreground ?? (_foreground = CreateChannel()); }
        }

        public IAsyncAccessServer BackgroundConnection
        {
            get { lock (_sync) return _background ?? (_background = CreateChannel()); }
        }

        public void Login(byte[] token)
        {
            lock (_sync)
            {
                // Close runs first, so if deserialization or the login call throws, the old
                // session is already gone and SessionID is Guid.Empty.
                Close();
                _token = SecurityTokenSerializer.Deserialize(token);
                var factory = DorvaDorUrl == null
                    ? new ChannelFactory<IAsyncAccessAuthorization>(Constants.AASAuthorizationServerEndpoint)
                    : new ChannelFactory<IAsyncAccessAuthorization>(Constants.AASAuthorizationServerEndpoint, new EndpointAddress(DorvaDorUrl));
                try
                {
                    SessionID = factory.CreateChannelWithIssuedToken(_token).Login();
                }
                finally
                {
                    // The authorization factory is aborted whether the login succeeds or throws;
                    // only the returned session id is kept.
                    factory.Abort();
                }
            }
        }

        public ConnectionCheckResult CheckForegroundConnection(bool pingSession)
        {
            return Check(false, pingSession);
        }

        public ConnectionCheckResult CheckBackgroundConnection(bool pingSession)
        {
            return Check(true, pingSession);
        }

        public void Close()
        {
            lock (_sync)
            {
                if (_factory != null)
                    _factory.Abort();
                _factory = null;
                _foreground = null;
                _background = null;
                SessionID = Guid.Empty;
            }
        }

        public void Dispose()
        {
            Close();
        }

        private ConnectionCheckResult Check(bool background, bool pingSession)
        {
            // The token test comes before the session test, so a connection that never got a token
            // reports InitRequired.
            if (_token == null)
                return ConnectionCheckResult.InitRequired;
            if (SessionID == Guid.Empty)
                return ConnectionCheckResult.LoginRequired;
            // Reading the property may create the channel, and with it the factory.
            IAsyncAccessServer connection = background ? BackgroundConnection : ForegroundConnection;
            try
            {
                if (!connection.Ping())
                    return ConnectionCheckResult.NoConnection;
                if (pingSession)
                    connection.PingSession(SessionID);
                return ConnectionCheckResult.Ok;
            }
            catch (FaultException<AASSessionFault>)
            {
                // The session fault is caught before the general FaultException, which it derives
                // from. The channel stays cached, because only the session was lost.
                return ConnectionCheckResult.AuthorizationLost;
            }
            catch (FaultException ex)
            {
                log.Warn("Check. Ошибка сервера", ex);
                // Other faults mean the server did answer, so the channel is kept.
                return ConnectionCheckResult.ServerFailure;
            }
            catch (Exception ex)
            {
                // Канал после ошибки связи непригоден: следующий запрос создаст новый.
                log.Warn("Check. Нет связи с сервером", ex);
                // Only the channel of the checked kind is dropped; the other channel and the
                // factory stay.
                lock (_sync)
                {
                    if (background) _background = null; else _foreground = null;
                }
                // Communication and timeout errors count as no connection; any other exception
                // gives Unspecified.
                return ex is CommunicationException || ex is TimeoutException
                    ? ConnectionCheckResult.NoConnection
                    : ConnectionCheckResult.Unspecified;
            }
        }

        /// <summary>
        /// CreateChannel is called only from the two channel properties, inside the lock. It
        /// attaches the issued token when Login has set one; otherwise it creates a plain channel.
        /// </summary>
        private IAsyncAccessServer CreateChannel()
        {
            if (_factory == null)
                _factory = ServerUrl == null
                    ? new ChannelFactory<IAsyncAccessServer>(Constants.AASServerEndpoint)
                    : new ChannelFactory<IAsyncAccessServer>(Constants.AASServerEndpoint, new EndpointAddress(ServerUrl));
            return _token != null ? _factory.CreateChannelWithIssuedToken(_token) : _factory.CreateChannel();
        }
    }
}
