/*
 * Obtains WS-Trust 1.3 security tokens from an authorization service for user-name/password
 * logins, Windows logins and password changes. Each public entry point first discovers the
 * authorization endpoint through a DiscoveryClient at the given server address, using scopes for
 * the transport (HTTP or net.tcp) and the authentication kind. It then picks the matching named
 * endpoint configuration. Inside TalbeViaConnectionBase.WCFRetry it builds claims, creates a
 * WSTrustChannelFactory with the caller's credentials and calls Issue over a WSTrustChannel. The
 * issued token XML is then sent to a server discovered at the same address for decryption. The
 * resulting session id and fault fields are copied onto the container returned to the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Security;
using Talbevia.Client.CommonTypes;
using Talbevia.Client.CommonTypes.Exceptions;
using TalbeVia.Client.Core;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.Authorization;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Common.Interfaces;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.Common.Interfaces.Discovery;
using Microsoft.IdentityModel.Protocols.WSTrust;
using Microsoft.IdentityModel.Protocols.WSTrust.Bindings;
using log4net;
using System.IdentityModel.Tokens;

namespace TalbeVia.Connection
{
	/// <summary>
	/// Клиент для получения и проверки токена безопасности через WCF WsTrust1.3 протокол
	/// </summary>
	public static class STSClient
	{
		#region Private Fields

		/// <summary>
		/// Names of WCF endpoint configurations handed to WSTrustChannelFactory, so each must exist
		/// in the application's configuration. The NetTcp names are the defaults, and the Http
		/// names replace them when the address is HTTP.
		/// </summary>
		private const string STSConfigUserNameEndpointName = "AuthorizationServer_NetTcp_UserName";

		private const string STSConfigWindowsEndpointName = "AuthorizationServer_NetTcp_Windows";

		private const string STSConfigHttpUserNameEndpointName = "AuthorizationServer_Http_UserName";

		private const string STSConfigHttpWindowsEndpointName = "AuthorizationServer_Http_Windows";

		private static readonly log4net.ILog _log;

        /// <summary>
        /// Read once in the static constructor from the ValidateServerCertificate app setting. When
        /// it is false, CreateTrustChannelFactory sets service certificate validation mode to None.
        /// </summary>
        private static bool validateServerCertificate;

		#endregion

		#region Constructors

		static STSClient()
		{
            // The logger is assigned first because the settings message below is written through
            // it.
            _log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
            // The second argument, true, is the value used for this setting when none is
            // configured.
            validateServerCertificate = AppSettingsHelper.GetAppSettingsBool("ValidateServerCertificate", true);
            _log.InfoFormat("Settings: enableDnsIdentity={0}, validateServerCertificate={1}", 
                WCFHelper.EnableDnsIdentity, validateServerCertificate);
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Получить токен безопасности через UsernameNamePasswor-протокол аутентификации.
		/// </summary>
		/// <param name="authentication">Данные необходимые для аутентификации.</param>
		/// <param name="dorvaDorUri">Адрес сервера TalbeVia.</param>
		/// <param name="clientVersion">Версия клиента</param>
		/// <param name="requestedRights">Запрашиваемые права</param>
		/// <returns>Токен безопасности</returns>
		public static SecurityTokenContainer GetTokenByUserNameAuth(AuthenticationData authentication, string dorvaDorUri, Version clientVersion, IList<Int64> requestedRights)
		{
			// Null data, a blank login and a blank password are each logged and rejected with
			// ArgumentException. Whitespace-only strings count as blank.
			if (authentication == null)
			{
				_log.Error("В метод GetTokenByUserNameAuth в параметр AuthenticationData передан null.");
				throw new ArgumentException("Параметр AuthenticationData равен null.", "AuthenticationData");
			}
			if (String.IsNullOrWhiteSpace(authentication.Login))
			{
				_log.Error("В метод GetTokenByUserNameAuth в параметр AuthenticationData.Login передано пустое значение.");
				throw new ArgumentException("Параметр AuthenticationData.Login пустой.", "AuthenticationData.Login");
			}
			if (String.IsNullOrWhiteSpace(authentication.Password))
			{
				_log.Error("В метод GetTokenByUserNameAuth в параметр AuthenticationData.Password передано пустое значение");
				throw new ArgumentException("Параметр AuthenticationData.Password пустой.", "AuthenticationData.Password");
			}

			_log.InfoFormat("Вход в метод GetTokenByUserNameAuth, входные параметры: Login — {0}, DelegatinUserID - {1}", authentication.Login, authentication.DelegatingUserID);

			// Passing true puts the user-name authentication scope into the discovery query.
			var metadata = GetSTSServiceUri(dorvaDorUri, true);
		  
			string configurationName = STSConfigUserNameEndpointName;

			// Автоматическое определение порта (через http или через nettcp)
			if (ServerData.IsHttp(dorvaDorUri))
			{
				configurationName = STSConfigHttpUserNameEndpointName;
			}

			// Discovery runs once and its metadata is reused on every retry of the issuing call.
			// The returned container carries the issued GenericXmlSecurityToken.
			var token = TalbeViaConnectionBase.WCFRetry(() => STSClient.GetToken(configurationName, authentication, requestedRights, metadata, clientVersion));
			// Fills the container in place with session id and fault data. It throws
			// ConnectionException if no token XML came back.
			DecryptToken(dorvaDorUri, token);
			return token;
		}

		/// <summary>
		/// Получить токен безопасности через целостный механизм WindowsAuthentication-протокол аутентификации.
		/// </summary>
		/// <param name="data">Данные необходимые для аутентификации.</param>
		/// <param name="dorvaDorUri">Адрес сервера TalbeVia.</param>
		/// <param name="clientVersion">Версия клиента</param>
		/// <param name="requestedRights">Запрашиваемые права</param>
		/// <returns>Токен безопасности</returns>
		public static SecurityTokenContainer GetTokenByWindowsAuth(AuthenticationData data, string dorvaDorUri, Version clientVersion, IList<Int64> requestedRights)
		{
			_log.InfoFormat("Вход в метод GetTokenByWindowsAuth");

			EndpointMetadata metadata = GetSTSServiceUri(dorvaDorUri, false);

			// In this path the transport is judged from the discovered endpoint address, not from
			// the input address.
			var configurationName = STSConfigWindowsEndpointName;

			// Автоматическое определение порта (через http или через nettcp)
			if (ServerData.IsHttp(metadata.Endpoint))
			{
				configurationName = STSConfigHttpWindowsEndpointName;
			}

			// A clone is cleared of login and password, so the caller's object keeps its values
			// and the factory receives null user-name credentials.
			AuthenticationData authData = data.Clone().Cast<AuthenticationData>();
			authData.Login = null;
			authData.Password = null;

			SecurityTokenContainer token = TalbeViaConnectionBase.WCFRetry(() => STSClient.GetToken(configurationName, authData, requestedRights, metadata, clientVersion));
			DecryptToken(dorvaDorUri, token);
			return token;
		}

		/// <summary>
		/// Получить токен безопасности для сброса пароля пользователя.
		/// </summary>
		/// <param name="authentication">Данные необходимые для аутентификации.</param>
		/// <param name="dorvaDorUri">Адрес сервера TalbeVia.</param>
		/// <returns>Токен безопасности</returns>
		public static SecurityTokenContainer ChangeUserPassword(AuthenticationData authentication, string dorvaDorUri, ChangePasswordData data)
		{
			_log.InfoFormat("Вход в метод ChangePassword");

			// The user-name scope and configuration are used because the server authenticates this
			// request with the login and the old password.
			var metadata = GetSTSServiceUri(dorvaDorUri, true);

			string configurationName = STSConfigUserNameEndpointName;

			// Автоматическое определение порта (через http или через nettcp)
			if (ServerData.IsHttp(metadata.Endpoint))
			{
				configurationName = STSConfigHttpUserNameEndpointName;
			}
			var token = TalbeViaConnectionBase.WCFRetry(() => STSClient.ChangeUserPassword(authentication, configurationName, metadata, data));
			DecryptToken(dorvaDorUri, token);
			return token;
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// Builds one role claim per requested right; for example, rights [5, 7] give two role
		/// claims with values "5" and "7". It adds a version claim (an empty string when
		/// clientVersion is null), plus delegating-user and authenticate-only claims when those
		/// apply. The claims go to Issue, and the out response is not used.
		/// </summary>
		private static SecurityTokenContainer GetToken(string endpointConfigurationName, AuthenticationData authentication, IList<Int64> requestedRights, EndpointMetadata stsServiceUri, Version clientVersion)
		{
			_log.InfoFormat("Вход в метод GetToken, входные параметры: endpointConfigurationName — {0}, AuthenticationData.Login — {1}, AuthenticationData.DelegatingUserID - {2}", endpointConfigurationName, authentication.Login, authentication.DelegatingUserID);

			if (requestedRights == null)
			{
				// Null rights are treated as none, so only the version claim and the optional
				// claims are sent.
				requestedRights = new List<long>();
			}

			RequestSecurityTokenResponse rstr;
			var claims = new List<RequestClaim>();
			foreach (Int64 t in requestedRights)
			{
				claims.Add(new RequestClaim("http://schemas.microsoft.com/ws/2008/06/identity/claims/role", false, t.ToString()));
			}

			//Добавляем версию клиента
			claims.Add(new RequestClaim("http://schemas.microsoft.com/ws/2008/06/identity/claims/version", false, clientVersion != null ? clientVersion.ToString() : String.Empty));

			if (authentication.DelegatingUserID != null)
			{
				claims.Add(new RequestClaim(TalbeViaClaimTypes.DelegatingUserID.OriginalString, false, authentication.DelegatingUserID.ToString()));
			}

			if (authentication.AuthenticateOnly)
			{
				//Надо запросить только ID пользователя и его токен. 
				claims.Add(new RequestClaim(TalbeViaClaimTypes.AuthenticateOnly));
			}

			//Запрашиваем токен
			return STSClient.Issue(endpointConfigurationName, authentication, stsServiceUri, claims, out rstr);
		}

        /// <summary>
        /// Requires a token with XML content and throws ConnectionException otherwise. It then asks
        /// the server to decrypt the XML and copies the session id and all three fault fields into
        /// the same container.
        /// </summary>
        private static void DecryptToken(string dorvaDorUri, SecurityTokenContainer token)
        {
            if (token == null || token.Token == null || token.Token.TokenXml == null)
                throw new ConnectionException("DecryptToken. Token is empty", _log);
            string tokenXml = token.Token.TokenXml.OuterXml;
            // This call has its own retry loop, so a transient failure here does not request a new
            // token.
            var loginResult = TalbeViaConnectionBase.WCFRetry(() => DecryptTokenOnServer(dorvaDorUri, tokenXml));

            token.SessionID = loginResult.OnlineSessionId;
            token.Fault = loginResult.FaultCode;
            token.FaultMessage = loginResult.FaultMessage;
            token.FaultSubCode = loginResult.FaultSubCode;
        }

		/// <summary>
		/// Marks the request with ChangeUserPassword and AuthenticateOnly claims and carries the
		/// new password as a claim. It authenticates with the caller's login and the old password
		/// from data. A clone keeps the caller's AuthenticationData password unchanged.
		/// </summary>
		private static SecurityTokenContainer ChangeUserPassword(AuthenticationData authentication, string endpointConfigurationName, EndpointMetadata stsServiceUri, ChangePasswordData data)
		{
			RequestSecurityTokenResponse rstr;
			var claims = new List<RequestClaim>();

			// В запросе должна быть строка ChangePassword
			claims.Add(new RequestClaim(TalbeViaClaimTypes.ChangeUserPassword));
			// В запросе должна быть строка NoSession
			claims.Add(new RequestClaim(TalbeViaClaimTypes.AuthenticateOnly));
			claims.Add(new RequestClaim(TalbeViaClaimTypes.RequestedPassword, false, data.NewPassword));

			var authDataNewUser = authentication.Clone().Cast<AuthenticationData>();
			authDataNewUser.Password = data.OldPassword;
			//Запрашиваем токен
			return STSClient.Issue(endpointConfigurationName, authDataNewUser, stsServiceUri, claims, out rstr);
		}

		/// <summary>
		/// Resolves a server name for the address through the discovery contract and takes an
		/// IDorvaDor from that name's server pool. It asks that server to decrypt the token XML,
		/// and the using block disposes the borrowed wrapper after the call.
		/// </summary>
		private static LoginResult DecryptTokenOnServer(string dorvaDorUri, string tokenXml)
		{
			EndpointMetadata endpoint = new EndpointMetadata()
			{
				Endpoint = new Uri(dorvaDorUri),
				ContractTypeName = ServerData.DiscoveryContract
			};
			string discoveryServerName = TalbeViaConnectionBase.DiscoverDorvaDor(endpoint);

			IObjectPool<IDorvaDor> serverPool = ServerPool.GetServerPool(discoveryServerName);

			using (var server = serverPool.GetDisposable())
			{
				return server.Object.DecryptToken(tokenXml);
			}
		}

		/// <summary>
		/// Queries discovery for IAuthorizationServer endpoints that exactly match both the
		/// transport scope and the authentication scope. It keeps the first result whose scopes
		/// include the transport and lets WCFHelper.ResolveEndpoint adjust it against the original
		/// address. For example, an HTTP address with user-name authentication searches the scopes
		/// {Http, UserNameAuthentication}.
		/// </summary>
		private static EndpointMetadata GetSTSServiceUri(string dorvaDorUri, bool isUserNameAuthentication)
		{
			var isHttp = ServerData.IsHttp(dorvaDorUri);

			Uri protocol = TalbeViaDiscovery.NetTcp;

			if (isHttp)
			{
				protocol = TalbeViaDiscovery.Http;
			}

			using (var dc = new DiscoveryClient(dorvaDorUri))
			{
				// Ищем сервис авторизации. Учитываем аутентификацию.
				var scopes = new List<Uri> { protocol, isUserNameAuthentication ? TalbeViaDiscovery.UserNameAuthentication : TalbeViaDiscovery.WindowsAuthentication };

				IList<EndpointMetadata> endpointMetadatas
				  = dc.Find(new FindCriteria(typeof(IAuthorizationServer).FullName, TalbeViaDiscovery.MatchByExact, scopes));

				// List.Find yields null when no result carries the transport scope, and that null
				// is what goes on to ResolveEndpoint.
				EndpointMetadata stsServiceUri = endpointMetadatas.ToList().Find(item => item.Scopes.Contains(protocol));

				stsServiceUri = WCFHelper.ResolveEndpoint(dorvaDorUri, stsServiceUri);

				return stsServiceUri;
			}

		}

		/// <summary>
		/// Sends a WS-Trust Issue request that carries the claims under the TalbeVia claims dialect
		/// and wraps the result. If the token is not a GenericXmlSecurityToken, the container's
		/// Token is null, and DecryptToken later rejects it.
		/// </summary>
		private static SecurityTokenContainer Issue(string endpointConfigurationName, AuthenticationData authentication, EndpointMetadata stsServiceUri,
		  IEnumerable<RequestClaim> claims, out RequestSecurityTokenResponse resp)
		{
			var factory = CreateTrustChannelFactory(authentication, endpointConfigurationName, stsServiceUri);

			WSTrustChannel channel = null;
			try
			{
				var trust = new RequestSecurityToken("http://docs.oasis-open.org/ws-sx/ws-trust/200512/Issue");

				trust.Claims.Dialect = TalbeViaClaimTypes.RequestSecurityTokenClaimsDialect.ToString();
				if (claims != null)
				{
					foreach (var claim in claims)
					{
						trust.Claims.Add(claim);
					}
				}
				channel = (WSTrustChannel)factory.CreateChannel();
				SecurityToken token = channel.Issue(trust, out resp);

				var gxst = token as GenericXmlSecurityToken;
				if (gxst != null)
				{
					_log.InfoFormat("GetToken() Получен токен ID={0}", gxst.ProofToken.Id);
				}
				else
				{
					_log.InfoFormat("GetToken() Получен неожиданный токен ID={0}", token.Id);
				}
				var outtoken = new SecurityTokenContainer { Token = gxst };

				((ICommunicationObject)channel).Close();
				// Nulling the channel and the factory after a normal close keeps the finally block
				// from handling them again. The block acts only when an exception left them open.
				channel = null;
				factory.Close();
				factory = null;

				return outtoken;
			}
			finally
			{
				if (channel != null)
				{
					WcfConnectionFactory.CloseChannel(channel);
				}
				if (factory != null)
				{
					WcfConnectionFactory.CloseChannel(factory);
				}
			}
		}

		/// <summary>
		/// The endpoint identity comes from WCFHelper.GetIdenity for the discovered metadata, and
		/// no address headers are added. WS-Trust 1.3 matches the 200512 Issue action used in
		/// Issue. In the Windows path the user-name credentials set here are null.
		/// </summary>
		private static WSTrustChannelFactory CreateTrustChannelFactory(AuthenticationData authentication, string endpointConfigurationName, EndpointMetadata stsServiceUri)
		{
			AddressHeader[] headers = new AddressHeader[0];

			var address = new EndpointAddress(stsServiceUri.Endpoint, WCFHelper.GetIdenity(stsServiceUri), headers);

			var factory = new WSTrustChannelFactory(endpointConfigurationName, address);
		    if (!validateServerCertificate)
		    {
                factory.Credentials.ServiceCertificate.Authentication.CertificateValidationMode = X509CertificateValidationMode.None;		        
		    }
			factory.TrustVersion = TrustVersion.WSTrust13;

			factory.Credentials.UserName.UserName = authentication.Login;
			factory.Credentials.UserName.Password = authentication.Password;

			return factory;
		}

		#endregion
		}
}
