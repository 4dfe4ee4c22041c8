/*
 * Validates session security tokens and, for Windows logins, replaces the identity with one that
 * carries this server's user claims. After base validation only the first identity is examined.
 * Identities that already hold a fault-code claim or the user-name authentication marker are
 * returned unchanged, so identities built by the user-name handler pass through. Otherwise the
 * identity must be an authenticated WindowsIdentity whose Name claim matches its account name,
 * ignoring case. The user is then authenticated through the container's IAuthentication as a
 * trusted Windows source, and a marker claim plus the user's claims form a new
 * ServerClaimsIdentity.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IdentityModel.Tokens;
using System.Linq;
using System.Reflection;
using System.Security.Claims;
using System.Security.Principal;

using log4net;

using TalbeVia.Common.Interfaces;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.Common.Interfaces.Discovery;
using TalbeVia.Common.Interfaces.Exceptions;
using TalbeVia.Common.Services;
using TalbeVia.Common.Services.WIF;
using TalbeVia.CommonTypes.Authorization;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Server.Constants;
using TalbeVia.Server.DataLayer;
using TalbeVia.Server.DataLayer.Interfaces;
using TalbeVia.Server.Processing;
using TalbeVia.Server.Repository;
using TalbeVia.Server.Security;

using Microsoft.Practices.Unity;

namespace TalbeVia.Server.WIF
{
    public class TalbeViaSessionSecurityTokenHandler : SessionSecurityTokenHandler
    {
        #region Poles

        private const string AuthenticationType = "TalbeViaSessionSecurityTokenHandler";
        private static readonly ILog _log = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Source of the IAuthentication object; it is read again on every login, so a missing
        /// object is detected per request.
        /// </summary>
        private readonly IObjectContainer _container;
        #endregion

        #region Construction

        public TalbeViaSessionSecurityTokenHandler(IObjectContainer container)
        {
            _container = container;
        }

        #endregion

        #region Обработчики

        public override ReadOnlyCollection<ClaimsIdentity> ValidateToken(SecurityToken token)
        {
            _log.Info("ValidateToken (windows)");
            try
            {
                // Base validation runs first; only the first identity of its result is used and
                // any others are dropped.
                ReadOnlyCollection<ClaimsIdentity> result = base.ValidateToken(token);

                ClaimsIdentity sourceIdentity = result.FirstOrDefault();
                // An empty base result leaves nothing to authenticate and is treated as a failure.
                if (sourceIdentity == null)
                {
                    throw new AuthenticationException("Нет данных для аутентификации пользователя.", _log);
                }

                _log.DebugFormat("ValidateToken. result hash={0}, type={1}", sourceIdentity.GetHashCode(), sourceIdentity.GetType());

                // ignore Fault redirect.
                if (sourceIdentity.Claims.Any(c => c.Type == TalbeViaClaimTypes.FaultCode.OriginalString))
                {
                    // The token already carries an error, and returning it unchanged keeps those
                    // fault claims for the caller.
                    _log.DebugFormat("ValidateToken. Fault redirect");
                    return result;
                }

                // ignore UserNameAuthentication
                if (sourceIdentity.Claims.Any(c => c.Type == TalbeViaDiscovery.UserNameAuthentication.ToString()))
                {
                    // The user-name handler adds this marker after checking the password, so no
                    // Windows check is applied to such identities.
                    _log.DebugFormat("ValidateToken. Skip");
                    return result;
                }

                // Only Windows identities are expected past the two pass-through checks above.
                var windowsIdentity = CommonUtils.Cast<WindowsIdentity>(sourceIdentity);

                var newClaims = new List<Claim>();

                // Failures in this block may be converted into claims by TranslateErrorToClaims,
                // so the caller still receives an identity that describes the error; anything it
                // does not translate is rethrown.
                try
                {
                    if (!windowsIdentity.IsAuthenticated)
                    {
                        throw new AuthenticationException(_log, "Source claim identity is not authenticated");
                    }

                    Claim claimName = sourceIdentity.Claims.FirstOrDefault(c => c.Type == ClaimTypes.Name);
                    if (claimName == null)
                    {
                        throw new AuthenticationException(_log, "Claims don't contain Name claim");
                    }
                    if (string.Compare(claimName.Value, windowsIdentity.Name, StringComparison.OrdinalIgnoreCase) != 0)
                    {
                        throw new AuthenticationException(_log, "Requested [{0}] and confirmed [{1}] names do not match",
                            claimName.Value, windowsIdentity.Name);
                    }

                    // Only the account name is sent. The password is empty and the source is
                    // marked trusted, because the Windows identity was checked as authenticated
                    // above.
                    IUserData userdata = AuthenticateUser(windowsIdentity.Name);
                    // The Windows marker claim, with an empty value, is added before the user
                    // claims and records the login path.
                    newClaims.Add(new Claim(TalbeViaDiscovery.WindowsAuthentication.ToString(), string.Empty));
                    newClaims.AddRange(WIFHelper.GetClaimsFromUserData(userdata));
                }
                catch (Exception e)
                {
                    if (!TalbeVia.Common.Services.WIF.SecurityTokenServiceBase.TranslateErrorToClaims(e, newClaims))
                    {
                        throw;
                    }
                }

                // The new identity replaces the source one completely, so no claims from the
                // original Windows token are carried over.
                var newIdentity = new ServerClaimsIdentity(newClaims, AuthenticationType);
                return new ReadOnlyCollection<ClaimsIdentity>(new[] { newIdentity });
            }
            catch (Exception ex)
            {
                // Failures are logged here and rethrown unchanged, so the inner AuthenticateUser
                // errors appear in the log twice.
                _log.Error("ValidateToken", ex);
                throw;
            }
        }

        private IUserData AuthenticateUser(string userName)
        {
            _log.InfoFormat("AuthenticateUser, userName(windows) = [{0}]", userName);
            try
            {
                IAuthentication authentication = null;
                // A null authentication object becomes a ServerException, which the catch below
                // logs and rethrows.
                authentication = _container.Authentication;
                if (authentication == null)
                {
                    throw new ServerException("Не удалось соединиться с объектом, управляющим аутентификацией.", _log);
                }
                IUserData userData = authentication.AuthenticateUser(userName, string.Empty, windowsAuthentication: true, trustedSource: true);
                return userData;
            }
            catch (Exception ex)
            {
                _log.Error("AuthenticateUser", ex);
                throw;
            }
        }

        #endregion
    }
}
