/*
 * Issues WS-Trust tokens for a principal whose first identity the token handlers have already
 * checked. GetScope and GetTokenLifetime fix the token's target, its encryption and its lifetime.
 * GetOutputClaimsIdentity copies the incoming claims and may change the password, depending on the
 * requested claims. Unless only authentication was asked for, it opens a session through the
 * subclass's OpenUserSessionInternal. Authentication, authorization and licence errors travel back
 * as fault claims instead of exceptions, and every identity that reaches the end gets a creation
 * time.
 */
using System;
using System.Collections.Generic;
using System.IdentityModel;
using System.IdentityModel.Configuration;
using System.IdentityModel.Protocols.WSTrust;
using System.IdentityModel.Tokens;
using System.Linq;
using System.Reflection;
using System.Security.Claims;
using System.Security.Cryptography.X509Certificates;
using log4net;
using TalbeVia.Common.Interfaces.Exceptions;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.Authorization;

namespace TalbeVia.Common.Services.WIF
{
	/// <summary>
	/// Token service of the server: issues, for an identity the token handlers have checked, a token
	/// encrypted for the server itself that carries the opened session (or the fault that prevented it).
	/// </summary>
	public abstract class SecurityTokenServiceBase : SecurityTokenService
	{
		private static readonly ILog _log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		private const string VersionClaimType = "http://schemas.microsoft.com/ws/2008/06/identity/claims/version";

		private readonly X509Certificate2 _serviceCertificate;
		private readonly TimeSpan _tokenLifeTime;
		private readonly Uri _serverEndpoint;

		protected SecurityTokenServiceBase(SecurityTokenServiceConfiguration config, X509Certificate2 serviceCertificate, TimeSpan tokenLifeTime, Uri serverEndpoint)
			: base(config)
		{
			_serviceCertificate = serviceCertificate;
			_tokenLifeTime = tokenLifeTime;
			_serverEndpoint = serverEndpoint;
		}

		/// <summary>
		/// Called at most once per issued token. Its result's session id, and its fault code,
		/// message and subcode when the code is not None, become output claims.
		/// </summary>
		protected abstract LoginResult OpenUserSessionInternal(long logicalUserId, long physicalUserId, Version clientVersion, ClaimsIdentity claimsIdentity, ClientType clientType);

		protected abstract void ChangeUserPasswordInternal(string userName, string oldPassword, string newPassword);

		/// <summary>
		/// Puts an authentication, authorization or licence error into fault claims; false for any
		/// other error.
		/// </summary>
		public static bool TranslateErrorToClaims(Exception e, List<Claim> claims)
		{
			FaultCodes code;
			// The first matching type picks the code. For example, an AccessDeniedException adds
			// FaultCode "AccessDeniedError", its message, and a subcode claim if the exception's
			// Data holds one.
			if (e is AuthenticationException) code = FaultCodes.AuthenticationError;
			else if (e is AuthorizationException) code = FaultCodes.AuthorizationError;
			else if (e is AccessDeniedException) code = FaultCodes.AccessDeniedError;
			else if (e is LicenceException) code = FaultCodes.LicenseError;
			else if (e is LicenseManagerException) code = FaultCodes.LicenseManagerError;
			else return false;

			claims.Add(new Claim(TalbeViaClaimTypes.FaultCode.OriginalString, code.ToString()));
			claims.Add(new Claim(TalbeViaClaimTypes.FaultMessage.OriginalString, e.Message));
			var subCode = e.Data[AuthorizationConstants.FaultSubCode];
			if (subCode != null)
				claims.Add(new Claim(TalbeViaClaimTypes.FaultSubCode.OriginalString, subCode.ToString()));
			return true;
		}

		protected override Scope GetScope(ClaimsPrincipal principal, RequestSecurityToken request)
		{
			// If the request names no AppliesTo address, the server endpoint given to the
			// constructor is the token's target.
			var appliesTo = request.AppliesTo != null ? request.AppliesTo.Uri : _serverEndpoint;
			var scope = new Scope(appliesTo.AbsoluteUri, SecurityTokenServiceConfiguration.SigningCredentials,
				new X509EncryptingCredentials(_serviceCertificate));
			// The token must be encrypted with the server's own certificate, so only the holder of
			// its private key can read the session claims. A symmetric key does not also have to
			// be encrypted.
			scope.TokenEncryptionRequired = true;
			scope.SymmetricKeyEncryptionRequired = false;
			return scope;
		}

		protected override Lifetime GetTokenLifetime(Lifetime requestLifetime)
		{
			// The requested lifetime is ignored. With an eight-hour _tokenLifeTime, a token issued
			// now is valid from now until now plus eight hours, in UTC.
			var now = DateTime.UtcNow;
			return new Lifetime(now, now.Add(_tokenLifeTime));
		}

		protected override ClaimsIdentity GetOutputClaimsIdentity(ClaimsPrincipal principal, RequestSecurityToken request, Scope scope)
		{
			// Only the first identity is used. Its claims are copied, so the claims added below do
			// not change the principal.
			var identity = principal.Identities.First();
			var claims = identity.Claims.ToList();
			var output = new ClaimsIdentity(claims, identity.AuthenticationType);

			// A fault the token handlers put into claims goes back to the client as it is.
			if (claims.Any(c => c.Type == TalbeViaClaimTypes.FaultCode.OriginalString))
				return output;

			// A request without claims is treated as having none: no password change, a session is
			// opened, and no version or client type is passed.
			var requested = request.Claims != null ? request.Claims.ToList() : new List<RequestClaim>();
			Func<string, RequestClaim> find = type => requested.FirstOrDefault(c => c.ClaimType == type);

			var newClaims = new List<Claim>();
			try
			{
				// The password change runs before any session is opened. The bootstrap token
				// string goes in as the old password, and a missing RequestedPassword claim passes
				// null as the new one.
				if (find(TalbeViaClaimTypes.ChangeUserPassword) != null)
				{
					var bootstrap = identity.BootstrapContext as BootstrapContext;
					var newPassword = find(TalbeViaClaimTypes.RequestedPassword);
					ChangeUserPasswordInternal(WIFHelper.GetClaimValue(claims, ClaimTypes.Name),
						bootstrap != null ? bootstrap.Token : null, newPassword != null ? newPassword.Value : null);
				}

				if (find(TalbeViaClaimTypes.AuthenticateOnly) == null)
				{
					long physicalUserId = WIFHelper.GetPhysicalUserID(identity);
					long logicalUserId = WIFHelper.GetUserID(identity);
					// A non-empty DelegatingUserID replaces only the logical user; the physical
					// user stays the one who was checked. A value that is not a number makes
					// long.Parse throw, which TranslateErrorToClaims does not map, so the
					// exception is rethrown.
					var delegating = find(TalbeViaClaimTypes.DelegatingUserID.OriginalString);
					if (delegating != null && !string.IsNullOrEmpty(delegating.Value))
						logicalUserId = long.Parse(delegating.Value);

					var version = find(VersionClaimType);
					var clientType = find(TalbeViaClaimTypes.ClientType);
					// The client type is parsed ignoring case. If it is absent, the enum's default
					// is used.
					var result = OpenUserSessionInternal(logicalUserId, physicalUserId,
						version != null ? new Version(version.Value) : null, identity,
						clientType != null ? (ClientType)Enum.Parse(typeof(ClientType), clientType.Value, true) : default(ClientType));

					// The session id claim is added even when the result carries a fault code.
					newClaims.Add(new Claim(TalbeViaClaimTypes.SessionID.OriginalString, result.OnlineSessionId.ToString()));
					if (result.FaultCode != FaultCodes.None)
					{
						newClaims.Add(new Claim(TalbeViaClaimTypes.FaultCode.OriginalString, result.FaultCode.ToString()));
						newClaims.Add(new Claim(TalbeViaClaimTypes.FaultMessage.OriginalString, result.FaultMessage ?? string.Empty));
						if (result.FaultSubCode != null)
							newClaims.Add(new Claim(TalbeViaClaimTypes.FaultSubCode.OriginalString, result.FaultSubCode));
					}
				}
			}
			catch (Exception e)
			{
				_log.Error("GetOutputClaimsIdentity", e);
				// Mapped errors become claims and the token is still issued. Any other error
				// leaves this method.
				if (!TranslateErrorToClaims(e, newClaims))
					throw;
			}

			// Every identity that gets past the fault check receives this UTC creation time in
			// round-trip ("o") format, including those carrying translated errors.
			newClaims.Add(new Claim(TalbeViaClaimTypes.CreateDate.OriginalString, DateTime.UtcNow.ToString("o")));
			output.AddClaims(newClaims);
			return output;
		}
	}
}
