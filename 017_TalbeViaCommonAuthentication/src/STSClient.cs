/*
 * Obtains a WS-Trust security token from the authorization server, using either Windows
 * credentials or a login and password, and then has a core service decrypt the token XML into a
 * LoginResult. Each public static entry point builds a private instance around a DiscoveryClient
 * and, for Login, an optional delegate for calling the core service. It then picks an endpoint
 * configuration by whether the STS endpoint is HTTP, builds request claims and issues the token
 * through a WSTrustChannelFactory. Authenticate and Login call CheckFault on the result, and Login
 * also requires a non-empty session id. If issuing fails with a message-security error, the server
 * clock is compared with the local clock before the error is rethrown.
 */
using System;
using System.Collections.Generic;
using System.IdentityModel.Protocols.WSTrust;
using System.IdentityModel.Tokens;
using System.Reflection;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Security;
using TalbeVia.Client.Core;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.Authorization;
using Talbevia.Client.CommonTypes;
using Talbevia.Client.CommonTypes.Exceptions;
using log4net;
using TalbeVia.Connection;
using TalbeVia.Common.Interfaces;
using TalbeVia.Common.Interfaces.Discovery;
using TalbeVia.Common.Interfaces.Exceptions;

namespace TalbeVia.Common.Authentication
{
	/// <summary>
	/// Помощник аутентификации
	/// </summary>
	public class STSClient
	{
		#region Поля

		/// <summary>
		/// Объект логгирования log4net
		/// </summary>
		private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
		
		/// <summary>
		/// Информация о сервере
		/// </summary>
		private readonly DiscoveryClient _discovery;

		/// <summary>
		/// Runs a given action against an ICoreServiceClient. It is null for instances built by the
		/// one-argument constructor, and then DecryptTokenOnServer and GetServerTime each open
		/// their own client per call.
		/// </summary>
		private readonly Action<Action<ICoreServiceClient>> _clientProxy;

		/// <summary>
		/// Static, so one value is shared by every instance. It is read once in the static
		/// constructor, with true passed as the fallback for the ValidateServerCertificate setting.
		/// </summary>
		private static bool validateServerCertificate;

		#endregion

		#region Констркуторы

		static STSClient()
		{
            // Runs once before the first use of the class, so changing the setting afterwards has
            // no effect until the process restarts.
            validateServerCertificate =
                AppSettingsHelper.GetAppSettingsBool("ValidateServerCertificate", true);

			log.InfoFormat("Settings: enableDnsIdentity={0}, validateServerCertificate={1}",
				WCFHelper.EnableDnsIdentity,
				validateServerCertificate);
		}

		private STSClient(DiscoveryClient discovery)
		{
			// Every instance needs discovery, because each request path starts by asking it for an
			// endpoint.
			if (discovery == null)
				throw new LoggedArgumentNullException("ctor. Параметр discovery равен null.", "discovery", log);

			_discovery = discovery;
		}

		private STSClient(DiscoveryClient discovery, Action<Action<ICoreServiceClient>> clientProxy)
			: this(discovery)
		{
			// A null clientProxy is allowed and gives the same behaviour as the one-argument
			// constructor.
			_clientProxy = clientProxy;
		}

		#endregion

		#region Public методы

		/// <summary>
		/// Chooses the flow, requests and decrypts the token, then throws through CheckFault if the
		/// decrypted result carries a fault code. Null or empty requestedRights add no role claims
		/// to the request.
		/// </summary>
		public static AuthenticationResult Authenticate(DiscoveryClient discoveryService, AuthenticationData authentication, Version clientVersion, 
			IList<long> requestedRights, ClientType clientType)
		{
			if (discoveryService == null)
				throw new LoggedArgumentNullException("Discovery service address is null", log);

			AuthenticationResult result;
			
			// A null authentication is treated as Windows authentication. The Windows path copes
			// with null data by creating an empty AuthenticationData.
			if (authentication == null || authentication.IsWindowsAuthentication)
			{
				//вызываем низкоуровневый метод GetTokenByWindowsAuth

				result = GetTokenByWindowsAuth(discoveryService, authentication, clientVersion, requestedRights, clientType);
			}
			else
			{
				//вызываем низкоуровневый метод GetTokenByUserNameAuth

				result = GetTokenByUserNameAuth(discoveryService, authentication, clientVersion, requestedRights, clientType);
			}

			// CheckFault returns quietly when LoginResult is null or its FaultCode is None, so
			// only a reported fault throws here.
			result.CheckFault();

			return result;

		}

		/// <summary>
		/// Получение токена безопасности по UserName
		/// </summary>
		/// <param name="discoveryService">Сервис обнаружения сервера</param>
		/// <param name="authentication">Аутентификационная информация</param>
		/// <param name="clientVersion">Версия клиента</param>
		/// <param name="requestedRights">Запрашиваемы права. Если передать пустой список или null, то будут возвращены исходные права </param>
		/// <param name="clientType">Тип клиента</param>
		/// <returns></returns>
		public static AuthenticationResult GetTokenByUserNameAuth(DiscoveryClient discoveryService, AuthenticationData authentication, Version clientVersion, 
			IList<long> requestedRights, ClientType clientType)
		{
			// The new instance has no client proxy, so decryption goes through a pooled core
			// client. Unlike Authenticate, this entry point does not call CheckFault, so the
			// caller must check the result itself.
			var stsClient = new STSClient(discoveryService);
			return stsClient.GetTokenByUserNameAuth(authentication, clientVersion, requestedRights, clientType);
		}

		/// <summary>
		/// Получение токена безопасности по Windows аутентификации
		/// </summary>

		/// <param name="discoveryService">Сервис обнаружения сервера</param>
		/// <param name="data">Дополнительные аутентификационные данные</param>

		/// <param name="clientVersion">Версия клиента</param>
		/// <param name="requestedRights">Запрашиваемы права. Если передать пустой список или null, то будут возвращены исходные права </param>
		/// <param name="clientType">Тип клиента</param>
		/// <returns></returns>
		public static AuthenticationResult GetTokenByWindowsAuth(DiscoveryClient discoveryService,
		                                                         AuthenticationData data, Version clientVersion, IList<long> requestedRights,
																 ClientType clientType)
		{
			var stsClient = new STSClient(discoveryService);
			return stsClient.GetTokenByWindowsAuth(data, clientVersion, requestedRights, clientType);
		}

		public static Guid Login(DiscoveryClient discoveryService, AuthenticationData data, Version clientVersion, 
			Action<Action<ICoreServiceClient>> clientProxy, ClientType clientType)
		{
			// Checked before any network call, so an incompatible request fails at once.
			if (data != null && data.AuthenticateOnly)
				throw new LoggedArgumentException("Login. Флаг AuthenticateOnly не совместим в методом Login", log);

			var client = new STSClient(discoveryService, clientProxy);

			AuthenticationResult result;

			if (data == null || data.IsWindowsAuthentication)
			{
				// Login passes null rights, so the request carries only the version, client type
				// and optional delegation claims.
				result = client.GetTokenByWindowsAuth(data, clientVersion, null, clientType);
			}
			else
			{
				result = client.GetTokenByUserNameAuth(data, clientVersion, null, clientType);
            }

			result.CheckFault();

			// A result without a fault can still lack a session id, and Guid.Empty is treated as a
			// connection failure.
			if (result.LoginResult.OnlineSessionId == Guid.Empty)
				throw new ConnectionException("По неизвестной причине идентификатор сессии не получен", log);

			return result.LoginResult.OnlineSessionId;
		}

		public static Guid Login(DiscoveryClient discoveryService, AuthenticationData data, Version clientVersion, ClientType clientType)
		{
			// Passing a null proxy makes decryption and time checks open their own core clients.
			return Login(discoveryService, data, clientVersion, null, clientType);
		}

		public static void ChangeUserPassword(DiscoveryClient discoveryService, AuthenticationData authentication, ChangeUserPasswordData data)
		{
			log.InfoFormat("Вход в метод ChangePassword");
			// Each password change uses a fresh instance without a client proxy.
			var stsClient = new STSClient(discoveryService);
			stsClient.ChangeUserPassword(authentication, data);
		}

		#endregion

		#region Private методы

		/// <summary>
		/// Получение токена безопасности по UserName
		/// </summary>
		/// <param name="requestedRights">Запрашиваемы права. Если null, то получим все сохранённые права</param>
		/// <returns></returns>
		private AuthenticationResult GetTokenByUserNameAuth(AuthenticationData authentication, Version clientVersion, 
			IList<long> requestedRights, ClientType clientType)
		{
			// The checks run in this order: null data, then blank login, then blank password. A
			// whitespace-only value counts as blank.
			if (authentication == null)
				throw new LoggedArgumentNullException("Параметр AuthenticationData равен null.", "AuthenticationData", log);

			if (string.IsNullOrWhiteSpace(authentication.Login))
				throw new LoggedArgumentOutOfRangeException("Параметр AuthenticationData.Login пустой.", "AuthenticationData.Login", log);

			if (string.IsNullOrWhiteSpace(authentication.Password))
				throw new LoggedArgumentOutOfRangeException("Параметр AuthenticationData.Password пустой.", "AuthenticationData.Password", log);

			log.InfoFormat("Вход в метод GetTokenByUserNameAuth, входные параметры: Login — {0}, DelegatinUserID - {1}", authentication.Login, authentication.DelegatingUserID);

			// The user-name flow passes true to GetSTSServiceUri, while the Windows flow passes
			// false.
			var stsServiceUri = _discovery.GetSTSServiceUri(true);

            var endpointConfigurationName = "AuthorizationServer_NetTcp_UserName";
            // For example, an HTTP endpoint switches to the HTTP user-name configuration. Any
            // other endpoint keeps the NetTcp configuration.
            if (ServerData.IsHttp(stsServiceUri.Endpoint)) //если включен security=transport, используем другие биндинги безопасности, в остальном все одинаково
                endpointConfigurationName = "AuthorizationServer_Http_UserName";

			// The whole request, including building and closing the channel factory, is retried by
			// WCFRetry.
			var token = WCFHelper.WCFRetry(() => GetToken(endpointConfigurationName, authentication, requestedRights, stsServiceUri, clientVersion, clientType));

			// Decryption runs outside this retry but has its own retry inside
			// DecryptTokenOnServer.
			var loginResult = DecryptToken(token);

			return new AuthenticationResult(token, loginResult);
		}

		/// <summary>
		/// Получение токена безопасности по Windows аутентификации
		/// </summary>
		/// <returns></returns>
		private AuthenticationResult GetTokenByWindowsAuth(AuthenticationData data, Version clientVersion, 
			IList<long> requestedRights, ClientType clientType)
		{
			log.InfoFormat("Вход в метод GetTokenByWindowsAuth");
			var stsServiceUri = _discovery.GetSTSServiceUri(false);

            var endpointConfigurationName = "AuthorizationServer_NetTcp_Windows";
            if (ServerData.IsHttp(stsServiceUri.Endpoint)) //если настроен security=transport, используем другие настройки привязки для брокера безопасности
                endpointConfigurationName = "AuthorizationServer_Http_Windows";

			AuthenticationData authData;
			// Login and Password are cleared on the clone, or on a new instance when data is null.
			// As a result, CreateTrustChannelFactory sets null user-name credentials.
			if (data != null)
				authData = CommonTools.Cast<AuthenticationData>(data.Clone());
			else
				authData = new AuthenticationData();

			authData.Login = null;
			authData.Password = null;

			var token = WCFHelper.WCFRetry(() => GetToken(endpointConfigurationName, authData, requestedRights, stsServiceUri, clientVersion, clientType));

			LoginResult loginResult = DecryptToken(token);

			return new AuthenticationResult(token, loginResult);
		}

		/// <summary>
		/// Получение Security Token'а
		/// </summary>
		/// <param name="authentication">Аутентифицирующая информация</param>
		/// <param name="requestedRights">Запрашиваемы права. Если  null, сервер вернёт все сохранённые права</param>
		/// <param name="stsServiceUri"></param>
		/// <param name="clientVersion"></param>
		/// <param name="clientType">Тип клиента</param>
		/// <returns></returns>
		private GenericXmlSecurityToken GetToken(string endpointConfigurationName, AuthenticationData authentication, IList<long> requestedRights, 
			EndpointMetadata stsServiceUri, Version clientVersion, ClientType clientType)
		{

			log.InfoFormat("Вход в метод GetToken, входные параметры: endpointConfigurationName — {0}, AuthenticationData.Login — {1}, AuthenticationData.DelegatingUserID - {2}",
				endpointConfigurationName, authentication.Login, authentication.DelegatingUserID);

			// Null is replaced with an empty list so the loop below adds nothing. For example,
			// rights {5, 12} yield two role claims with values "5" and "12".
			if (requestedRights == null)
				requestedRights = new List<long>();

			var claims = new List<RequestClaim>();

			foreach (long right in requestedRights)
			{
				// The second argument of RequestClaim is isOptional, so each role claim is sent as
				// required.
				claims.Add(new RequestClaim("http://schemas.microsoft.com/ws/2008/06/identity/claims/role", false, right.ToString()));
			}

			// A null clientVersion is sent as an empty string rather than leaving the claim out.
			claims.Add(new RequestClaim("http://schemas.microsoft.com/ws/2008/06/identity/claims/version", false,
							clientVersion != null ? clientVersion.ToString() : String.Empty));

			// This is the only claim here sent with isOptional set to true. Its value is the enum
			// name of clientType.
			claims.Add(new RequestClaim(TalbeViaClaimTypes.ClientType, true, clientType.ToString()));

			// добавляем дополнительные claims
			if (authentication.DelegatingUserID != null)
			{
				// The delegation claim is added only when DelegatingUserID is set, and it carries
				// its ToString value.
				claims.Add(new RequestClaim(TalbeViaClaimTypes.DelegatingUserID.OriginalString, false, authentication.DelegatingUserID.ToString()));
			}

			if (authentication.AuthenticateOnly)
			{
				claims.Add(new RequestClaim(TalbeViaClaimTypes.AuthenticateOnly));
			}

			RequestSecurityTokenResponse resp;
            // The full token response is returned through resp but is not used beyond this call.
            return Issue(endpointConfigurationName, authentication, stsServiceUri, claims, out resp);
		}

		private LoginResult DecryptToken(GenericXmlSecurityToken token)
		{
			// A missing token or missing token XML is reported as a ConnectionException before any
			// server call.
			if (token == null || token.TokenXml == null)
				throw new ConnectionException("DecryptToken. Token is empty", log);

			var tokenXml = token.TokenXml.OuterXml;
			return DecryptTokenOnServer(tokenXml);
		}

		private LoginResult DecryptTokenOnServer(string tokenXml)
		{
            // The core server is looked up again on every decryption.
            var serverUri = _discovery.FindDorvaDor(false);

			// The default proxy takes a pooled client for one call and disposes it when the action
			// finishes.
			var clientProxy = _clientProxy ?? delegate(Action<ICoreServiceClient> action)
			                                 	{
			                                 		using (var client = CoreServiceClient.Pooled(serverUri))
			                                 		{
			                                 			action(client.Object);
			                                 		}
			                                 	};

			return WCFHelper.WCFRetry(delegate
			                              	{
			                              		// If the proxy never runs the action, null is
			                              		// returned, and CheckFault then treats that as no
			                              		// fault.
			                              		LoginResult res = null;

			                              		clientProxy(delegate(ICoreServiceClient conn) { res = conn.DecryptToken(tokenXml); });

			                              		return res;
			                              	});
		}

		private void ChangeUserPassword(AuthenticationData authentication, ChangeUserPasswordData data)
		{
			// Only the user-name flow can change a password. Windows authentication is rejected
			// before any endpoint lookup.
			if (authentication.IsWindowsAuthentication)
				throw new AccessDeniedException(log, "Change user password operation not supported for Windows authentification");

			var stsServiceUri = _discovery.GetSTSServiceUri(true);

		    var endpointConfigurationName = "AuthorizationServer_NetTcp_UserName";
            if (ServerData.IsHttp(stsServiceUri.Endpoint))
                endpointConfigurationName = "AuthorizationServer_Http_UserName";

            // The request carries the change-password marker, the authenticate-only marker and the
            // new password as a required claim.
            var claims = new List<RequestClaim>();
            claims.Add(new RequestClaim(TalbeViaClaimTypes.ChangeUserPassword));
            claims.Add(new RequestClaim(TalbeViaClaimTypes.AuthenticateOnly));
            claims.Add(new RequestClaim(TalbeViaClaimTypes.RequestedPassword, false, data.NewPassword));

			// The clone is sent with OldPassword as its password, so the server checks the current
			// password as part of the issue request.
			var authData = CommonTools.Cast<AuthenticationData>(authentication.Clone());
			authData.Password = data.OldPassword;
            
            RequestSecurityTokenResponse resp;
            // Unlike the token requests, this issue call is not wrapped in WCFRetry, so a
            // transient failure fails the change at once.
            var token = Issue(endpointConfigurationName, authData, stsServiceUri, claims, out resp);

			var authenticationResult = new AuthenticationResult(token, DecryptToken(token));

			// A fault reported by the server surfaces here as an exception, and nothing is
			// returned on success.
			authenticationResult.CheckFault();
		}

		private GenericXmlSecurityToken Issue(string endpointConfigurationName, AuthenticationData authentication,
			EndpointMetadata stsServiceUri, IEnumerable<RequestClaim> claims, out RequestSecurityTokenResponse resp)
		{
			// The factory is created outside the try block, so an error while building it leaves
			// nothing to close.
			var channelFactory = CreateTrustChannelFactory(authentication, endpointConfigurationName, stsServiceUri);
			WSTrustChannel trustChannel = null;

            try
            {
                var rst = new RequestSecurityToken(RequestTypes.Issue);
                // The dialect is set before the claims are added, and it applies to all of them.
                rst.Claims.Dialect = TalbeViaClaimTypes.RequestSecurityTokenClaimsDialect.ToString();

                if (claims != null)
                {
                    foreach (var claim in claims)
                    {
                        rst.Claims.Add(claim);
                    }
                }

                trustChannel = (WSTrustChannel) channelFactory.CreateChannel();

                SecurityToken tokenObj;
                try
                {
                    // Issue sends the request and returns the token, filling resp with the
                    // server's full response.
                    tokenObj = trustChannel.Issue(rst, out resp);
                }
                catch(MessageSecurityException)
                {
                    // Clock skew is a common reason for message-security failures, so the time
                    // difference is logged. The original exception is then rethrown unchanged,
                    // because DiagnoseTimeDifference absorbs its own errors.
                    DiagnoseTimeDifference();
                    throw;
                }

                // Other token types are only logged here. The final conversion is left to
                // CommonTools.Cast.
                var token = tokenObj as GenericXmlSecurityToken;
                if (token != null)
                {
                    log.InfoFormat("Issue: ProofToken.Id {0}", token.ProofToken.Id);
                }
                else
                {
                    log.WarnFormat("Issue: Получен неожиданный токен ID={0}", tokenObj.Id);
                }

                return CommonTools.Cast<GenericXmlSecurityToken>(tokenObj);
            }
            finally
		    { 
                // The channel is closed before its factory, and both are closed on success and on
                // failure.
                if (trustChannel != null)
                    WCFHelper.CloseChannel(trustChannel);

                WCFHelper.CloseChannel(channelFactory);
		    }
		}

		
		private static WSTrustChannelFactory CreateTrustChannelFactory(AuthenticationData authentication, string endpointConfigurationName, EndpointMetadata stsServiceUri)
		{
			// The endpoint address carries the identity that WCFHelper derives from the endpoint
			// metadata.
			var address = new EndpointAddress(stsServiceUri.Endpoint, WCFHelper.GetIdenity(stsServiceUri));
			var channelFactory = new WSTrustChannelFactory(endpointConfigurationName: endpointConfigurationName, remoteAddress: address);

			// When the setting is false, the service certificate is not validated. Otherwise the
			// factory keeps its configured validation mode.
			if (!validateServerCertificate)
				channelFactory.Credentials.ServiceCertificate.Authentication.CertificateValidationMode = X509CertificateValidationMode.None;

			channelFactory.TrustVersion = TrustVersion.WSTrust13;
			// These values are null in the Windows flow because that flow clears them first.
			channelFactory.Credentials.UserName.UserName = authentication.Login;
			channelFactory.Credentials.UserName.Password = authentication.Password;
			return channelFactory;
		}

		/// <summary>
		/// Only logs its findings: any error, including one while fetching the server time, is
		/// logged and swallowed.
		/// </summary>
		private void DiagnoseTimeDifference()
		{
			try
			{
				var utcNow = DateTimeOffset.UtcNow;
				var serverTime = GetServerTime();
				var localNow = DateTimeOffset.Now;
				log.InfoFormat("DiagnoseTimeDifference: server time {0:o}, now {1:o}, local {2:o}", serverTime, utcNow, localNow);
				// For example, with server time 12:00 UTC and the client at 12:06 UTC, the
				// 6-minute gap is over 5 minutes and an error is logged. Duration makes the check
				// work whichever clock is ahead.
				var timeOffset = new TimeSpan(hours:0, minutes:5, seconds:0);
                if ((utcNow - serverTime).Duration() > timeOffset || (localNow - serverTime).Duration() > timeOffset)
					log.ErrorFormat("DiagnoseTimeDifference: server time {0:o}, now {1:o}, local {2:o}; разница во времени между клиентом и сервером должна быть не более 5 минут!", serverTime, utcNow, localNow);
			}
			catch (Exception exc)
			{
				log.Error("Не удалось продиагностировать разницу во времени с сервером", exc);
			}
		}

		private DateTimeOffset GetServerTime()
		{
            var serverUri = _discovery.FindDorvaDor(false);

            var clientProxy = _clientProxy ?? delegate(Action<ICoreServiceClient> action)
                                             {
                                                 // Uses a wrapped client rather than the pooled one
                                                 // used for decryption, disposed after the call.
                                                 using (var client = CoreServiceClient.Wrapped(serverUri))
                                                 {
                                                     action(client.Object);
                                                 }
                                             };

            return WCFHelper.WCFRetry(delegate
                                      {
                                          // If the proxy never runs the action, MinValue is
                                          // returned, which is far outside the 5-minute window and
                                          // so is logged as a mismatch.
                                          var res = DateTimeOffset.MinValue;

                                          clientProxy(delegate(ICoreServiceClient conn) { res = conn.GetServerTime(); });

                                          return res;
                                      });
		}

		#endregion
	}
}
