using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Security.Claims;
using System.Security.Cryptography.X509Certificates;
using TalbeVia.Common.Services.WIF;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.Authorization;
using log4net;

namespace TalbeVia.Server
{
	/// <summary>
	/// Token service whose session opening and password changes are handed on to the main server
	/// given at construction.
	/// </summary>
	public class AuthorizationServer : SecurityTokenServiceBase , IAuthorizationServer
	{
		#region Private Fields

		private static readonly ILog _log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType) ;

		private DorvaDor _dorvaDor;

		#endregion Private Fields

		#region Cons/Des

		public AuthorizationServer(System.IdentityModel.Configuration.SecurityTokenServiceConfiguration config, DorvaDor dorvaDor, X509Certificate2  serviceCertificate,TimeSpan tokenLifeTime, Uri serverEndpoint)
			: base(config,serviceCertificate,tokenLifeTime,serverEndpoint)
		{
			_log.Info("ctor(SecurityTokenServiceConfiguration, DorvaDor)") ;
			// Every override calls into _dorvaDor, so a null here would only surface later on
			// the first login or password change.
			if(dorvaDor == null)
			{
				throw new ArgumentNullException("dorvaDor") ;
			}
			_dorvaDor = dorvaDor ;
		}

		#endregion Cons/Des

		#region SecurityTokenServiceBase

		/// <summary>
		/// The claims identity is not passed on; only the two user ids, client version and client
		/// type reach the server.
		/// </summary>
		protected override LoginResult OpenUserSessionInternal(long logicalUserId, long physicalUserId, Version clientVersion, ClaimsIdentity claimsIdentity, ClientType clientType)
		{
			return _dorvaDor.OpenUserSessionInternal(logicalUserId,physicalUserId, clientVersion, clientType) ;
		}

		protected override void ChangeUserPasswordInternal(string userName, string oldPassword, string newPassword)
		{
			_dorvaDor.ChangeUserPasswordInternal(userName,oldPassword, newPassword) ;
		}

		#endregion SecurityTokenServiceBase


		#region Static methods
		/// <summary>
		/// Picks the first endpoint the server reports for IDorvaDor over net.tcp with an
		/// exact match. First() throws InvalidOperationException when none is found, so the server
		/// must already be discoverable before this is called.
		/// </summary>
		public static Uri GetServerEndpoint(DorvaDor dorvaDor)
		{
			var findCriteria = new Common.Interfaces.Discovery.FindCriteria(
				contractTypeName: typeof(IDorvaDor).FullName,
				scopeMatchBy:Common.Interfaces.Discovery.TalbeViaDiscovery.MatchByExact,
				scopes: new List<Uri>()
				{
					Common.Interfaces.Discovery.TalbeViaDiscovery.NetTcp
				}) ;
			var endpoints = dorvaDor.Find(findCriteria) ;
			var uri = endpoints.First().Endpoint;
			return uri ;
		}

		#endregion Static methods
	}
}
