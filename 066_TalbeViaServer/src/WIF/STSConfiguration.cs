/*
 * Configures a WIF security token service whose issued service is an AuthorizationServer. The
 * constructor passes the address and signing credentials to the base class. It then gathers the
 * service certificate, a token lifetime from the SecurityTokenLifetime app setting, and a server
 * endpoint derived from the DorvaDor instance. Each CreateSecurityTokenService call builds a new
 * AuthorizationServer from these stored values.
 */
using System;
using System.IdentityModel;
using System.IdentityModel.Configuration;
using System.IdentityModel.Protocols.WSTrust;
using System.IdentityModel.Selectors;
using System.Security.Cryptography.X509Certificates;

using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.Common.Services;
using TalbeVia.Server.Processing;

namespace TalbeVia.Server.WIF
{
    public class STSConfiguration : SecurityTokenServiceConfiguration
    {
        #region Poles

        private readonly DorvaDor _appServer;
        private readonly X509Certificate2 _serviceCertificate;
        private readonly TimeSpan _tokenLifeTime;
        private readonly Uri _serverEndpoint;

        #endregion

        #region Construction

        public STSConfiguration(string stsAddressWindows, System.IdentityModel.Tokens.SigningCredentials signingCredentials, DorvaDor appServer) :
            base(stsAddressWindows, signingCredentials)
        {
            _appServer = appServer;
            _serviceCertificate = new X509Certificate2(TalbeVia.Common.Services.CertificateUtil.GetSTSCertificate());
            // The base class DefaultTokenLifetime is passed as the default value for the
            // SecurityTokenLifetime setting.
            _tokenLifeTime = AppSettingsHelper.GetAppSettingsTimeSpan("SecurityTokenLifetime", DefaultTokenLifetime);
            _serverEndpoint = AuthorizationServer.GetServerEndpoint(_appServer);
        }

        #endregion

        #region Service token creation

        /// <summary>
        /// A new service object is built on each call, but every one shares the same read-only
        /// certificate, lifetime and endpoint captured in the constructor.
        /// </summary>
        public override SecurityTokenService CreateSecurityTokenService()
        {
            return CreateAuthService();
        }

        private SecurityTokenService CreateAuthService()
        {
            return new AuthorizationServer(this, _appServer, _serviceCertificate, _tokenLifeTime, _serverEndpoint);
        }

        #endregion
    }
}
