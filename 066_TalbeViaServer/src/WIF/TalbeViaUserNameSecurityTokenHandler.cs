/*
 * Validates user-name/password tokens by authenticating the credentials through the container's
 * IAuthentication and returning a single ServerClaimsIdentity. The identity starts with a
 * user-name marker claim followed by the user's claims, and the session handler recognises that
 * marker and passes such identities through unchanged. Authentication failures may be translated
 * into claims instead of thrown. The supplied password is kept as the identity's bootstrap
 * context.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IdentityModel.Tokens;
using System.Reflection;
using System.Security.Claims;
using System.Security.Principal;

using log4net;

using TalbeVia.Common.Interfaces;
using TalbeVia.Common.Interfaces.Discovery;
using TalbeVia.Common.Interfaces.Exceptions;
using TalbeVia.Common.Services;
using TalbeVia.Common.Services.WIF;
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
    public class TalbeViaUserNameSecurityTokenHandler : UserNameSecurityTokenHandler
    {
        #region Poles

        private const string AuthenticationType = "TalbeViaUserNameSecurityTokenHandler";
        private static readonly ILog _log = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);
        private readonly IObjectContainer _container;
        #endregion

        #region Construction

        public TalbeViaUserNameSecurityTokenHandler(IObjectContainer container)
        {
            _container = container;
        }

        #endregion

        #region Обработчики

        public override ReadOnlyCollection<ClaimsIdentity> ValidateToken(SecurityToken token)
        {
            _log.Info("Вход в ValidateToken");
            try
            {
                // The token is treated as a UserNameSecurityToken, and its user name and password
                // are the only inputs used.
                var unsToken = CommonUtils.Cast<UserNameSecurityToken>(token);

                var newClaims = new List<Claim>();
                try
                {
                    // Unlike the Windows path in the session handler, the caller is not treated as
                    // trusted here, so the supplied password is passed on instead of an empty
                    // string.
                    IUserData userdata = AuthenticateUser(unsToken.UserName, unsToken.Password);
                    newClaims.Add(new Claim(TalbeViaDiscovery.UserNameAuthentication.ToString(), string.Empty));
                    newClaims.AddRange(WIFHelper.GetClaimsFromUserData(userdata));
                }
                catch (Exception e)
                {
                    // If the error cannot be expressed as claims it is rethrown; otherwise the
                    // identity below carries the error claims instead of user claims.
                    if (!TalbeVia.Common.Services.WIF.SecurityTokenServiceBase.TranslateErrorToClaims(e, newClaims))
                    {
                        throw;
                    }
                }

                // The password is stored in BootstrapContext even when authentication failed and
                // only error claims are present.
                var newIdentity = new ServerClaimsIdentity(newClaims, AuthenticationType)
                {
                    BootstrapContext = new BootstrapContext(unsToken.Password)
                };
                return new ReadOnlyCollection<ClaimsIdentity>(new[] { newIdentity });
            }
            catch (Exception ex)
            {
                _log.Error("ValidateToken", ex);
                throw;
            }
        }

        private IUserData AuthenticateUser(string userName, string password)
        {
            _log.InfoFormat("AuthenticateUser userName = [{0}]", userName);
            try
            {
                IAuthentication authentication = null;
                // The authentication object is resolved from the container on every call, and a
                // null value raises a ServerException.
                authentication = _container.Authentication;
                if (authentication == null)
                {
                    throw new ServerException("Не удалось соединиться с объектом, управляющим аутентификацией.", _log);
                }
                IUserData userData = authentication.AuthenticateUser(userName, password, windowsAuthentication: false, trustedSource: false);
                return userData;
            }
            catch (Exception ex)
            {
                _log.Error("AuthenticateUser", ex);
                throw;
            }
        }

        /// <summary>
        /// Returning true declares that this handler validates tokens, so its ValidateToken
        /// override is used for user-name tokens.
        /// </summary>
        public override bool CanValidateToken { get { return true; } }

        #endregion
    }
}
