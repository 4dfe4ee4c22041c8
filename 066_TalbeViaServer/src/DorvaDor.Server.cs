/*
 * Holds the server's lifetime, session, server-attribute and token-reading operations. Dispose
 * stops the session timer and releases the tasks, session manager and change-tracking service that
 * the operations share. ReviewSessions asks the session manager to close expired sessions and then
 * to save their activity stamps. The session operations look a session up by its Guid, and
 * ChangeUserPassword throws for an unknown one. DecryptToken turns a token from the server's token
 * service into a LoginResult built from the token's claims.
 */
using System;
using System.Collections.ObjectModel;
using System.IdentityModel.Selectors;
using System.IdentityModel.Tokens;
using System.IO;
using System.Linq;
using System.Security.Claims;
using System.Xml;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.Common.Interfaces.Exceptions;
using TalbeVia.Common.Services;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.Authorization;
using TalbeVia.Server.DataLayer;
using TalbeVia.Server.Processing;
using TalbeVia.Server.Processing.BusinessRequest;

namespace TalbeVia.Server
{
	public partial class DorvaDor : IDisposable
	{
		#region Private Fields

		/// <summary>
		/// Dispose releases and nulls this timer, so a second Dispose skips it.
		/// </summary>
		private System.Threading.Timer _sessionTimer;

		/// <summary>
		/// How often sessions are reviewed (expired ones closed) and their activity saved to the
		/// database.
		/// </summary>
		private static readonly TimeSpan _sessionReviewPeriod = AppSettingsHelper.GetAppSettingsTimeSpan(Constants.Configuration.PeriodStampSessions, TimeSpan.FromMinutes(1));

		#endregion Private Fields

		#region Cons/Des

		/// <summary>
		/// The timer is stopped before the session manager is disposed, because ReviewSessions
		/// calls that manager. Null entries in _tasks are skipped. The change-tracking service is
		/// disposed only when it implements IDisposable.
		/// </summary>
		public virtual void Dispose()
		{
			log.Info("Dispose");
			if (_sessionTimer != null)
			{
				_sessionTimer.Dispose();
				_sessionTimer = null;
			}
			foreach (var task in _tasks.Where(t => t != null))
				task.Dispose();
			_sessionManager.Dispose();
			var tracking = _changeTrackingService as IDisposable;
			if (tracking != null)
				tracking.Dispose();
		}

		#endregion Cons/Des

		private void ReviewSessions(object state)
		{
			// Any failure in either step is only logged. If the state check throws, the stamps are
			// not saved on this pass.
			try
			{
				_sessionManager.CheckSessionStates();
				_sessionManager.SaveSessionStamps();
			}
			catch (Exception ex)
			{
				log.Error("Ошибка при просмотре сессий", ex);
			}
		}

		#region Sessions

		/// <summary>
		/// Changes the password of the user in the database after checking the old one.
		/// </summary>
		public virtual void ChangeUserPasswordInternal(string userName, string oldPassword, string newPassword)
		{
			log.InfoFormat("ChangeUserPasswordInternal. User={0}", userName);
			// The old password is checked through authentication first. A false result from the
			// data manager then becomes an AuthenticationException.
			_authentication.AuthenticateUser(userName, oldPassword, false, false);
			if (!_dataManager.ChangeUserPassword(userName, oldPassword, newPassword))
			{
				throw new AuthenticationException(log, AuthenticationFaultSubCodes.None, "Пароль пользователя {0} не изменён", userName);
			}
		}

		public virtual bool Ping()
		{
			return true;
		}

		/// <summary>
		/// This is the same test GetSession makes, but it returns false instead of throwing. On
		/// success it also refreshes the session's access time.
		/// </summary>
		public virtual bool PingSession(Guid sessionGuid)
		{
			var session = _sessionManager.GetSession(sessionGuid);
			if (session == null || !session.IsValid())
				return false;
			session.UpdateAccessTime();
			return true;
		}

		public virtual bool CloseSession(Guid sessionGuid)
		{
			return _sessionManager.Close(sessionGuid);
		}

		public virtual void SetSessionParams(Guid sessionID, SessionParameters paramType, string value)
		{
			// The request is built from the session's user data inside Execute, after the session
			// has been found.
			Execute(sessionID, user => new SetSessionParamsRequest(this, user, paramType, value));
		}

		#endregion Sessions

		#region Server attributes

		public virtual Version ProductVersion
		{
			// This reads the assembly's version from its name (AssemblyVersion), not a file
			// version.
			get { return typeof(DorvaDor).Assembly.GetName().Version; }
		}

		public virtual DateTimeOffset GetServerTime()
		{
			return DateTimeOffset.Now;
		}

		#endregion Server attributes

		#region IAuthorization

		public virtual System.Security.Cryptography.X509Certificates.X509Certificate GetSTSCertificate()
		{
			return CertificateUtil.GetSTSCertificate();
		}

		/// <summary>
		/// GetSession is called only for its check: it throws InvalidSessionException for an
		/// unknown or invalid session, and its result is unused. So the method either returns true
		/// or throws.
		/// </summary>
		public virtual bool ChangeUserPassword(Guid sessionId, string userName, string oldPassword, string newPassword)
		{
			GetSession(sessionId);
			ChangeUserPasswordInternal(userName, oldPassword, newPassword);
			return true;
		}

		/// <summary>
		/// Reads the token the server's token service issued (encrypted for the server's
		/// certificate) and returns the session or the fault it carries.
		/// </summary>
		public virtual LoginResult DecryptToken(string tokenXml)
		{
			// The token service's certificate serves twice here. It is the key the token resolver
			// decrypts with, and its thumbprint is the only issuer registered as trusted.
			var certificate = CertificateUtil.GetSTSCertificate();
			var handlers = SecurityTokenHandlerCollection.CreateDefaultSecurityTokenHandlerCollection();
			handlers.Configuration.ServiceTokenResolver = SecurityTokenResolver.CreateDefaultSecurityTokenResolver(
				new ReadOnlyCollection<SecurityToken>(new SecurityToken[] { new X509SecurityToken(certificate) }), false);
			handlers.Configuration.AudienceRestriction.AudienceMode = System.IdentityModel.Selectors.AudienceUriMode.Never;
			var issuers = new ConfigurationBasedIssuerNameRegistry();
			issuers.AddTrustedIssuer(certificate.Thumbprint, certificate.Subject);
			handlers.Configuration.IssuerNameRegistry = issuers;
			handlers.Configuration.CertificateValidator = X509CertificateValidator.None;

			SecurityToken token;
			using (var reader = XmlReader.Create(new StringReader(tokenXml)))
				token = handlers.ReadToken(reader);
			// ValidateToken yields identities; the claims of all of them are flattened into one
			// list.
			var claims = handlers.ValidateToken(token).SelectMany(i => i.Claims).ToList();

			// Fields whose claims are absent keep their defaults, and FaultCode starts at None.
			var result = new LoginResult { FaultCode = FaultCodes.None };
			var value = Common.Services.WIF.WIFHelper.GetClaimValue(claims, TalbeViaClaimTypes.SessionID.OriginalString);
			if (value != null)
				result.OnlineSessionId = new Guid(value);
			value = Common.Services.WIF.WIFHelper.GetClaimValue(claims, ClaimTypes.NameIdentifier);
			if (value != null)
				result.UserId = long.Parse(value);
			value = Common.Services.WIF.WIFHelper.GetClaimValue(claims, TalbeViaClaimTypes.FaultCode.OriginalString);
			if (value != null)
			{
				// Enum.Parse accepts either a member name or its numeric text.
				result.FaultCode = (FaultCodes)Enum.Parse(typeof(FaultCodes), value);
				result.FaultMessage = Common.Services.WIF.WIFHelper.GetClaimValue(claims, TalbeViaClaimTypes.FaultMessage.OriginalString);
				result.FaultSubCode = Common.Services.WIF.WIFHelper.GetClaimValue(claims, TalbeViaClaimTypes.FaultSubCode.OriginalString);
			}
			return result;
		}

		#endregion IAuthorization
	}
}
