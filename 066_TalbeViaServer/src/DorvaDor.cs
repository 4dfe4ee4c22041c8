using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Reflection;
using System.ServiceModel;
using System.ServiceModel.Configuration;
using log4net;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.Common.Interfaces.Discovery;
using TalbeVia.Common.Interfaces.Exceptions;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Server.DataLayer;
using TalbeVia.Server.DataLayer.Interfaces;
using TalbeVia.Server.DataLayer.Interfaces.ChangeTracking;
using TalbeVia.Server.Interfaces;
using TalbeVia.Server.Processing;
using TalbeVia.Server.Processing.Batches;

namespace TalbeVia.Server
{
	/// <summary>
	/// The application server: one instance behind the WCF host. Every operation finds the
	/// caller's session and hands the work to the request, processing and data-layer classes.
	/// </summary>
	[ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
	public partial class DorvaDor : IObjectContainer
	{
		#region Private Fields

		private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		private IDataManagerEx _dataManager;
		private IAuthentication _authentication;
		private IUserDataProvider _userDataProvider;
		private IProcessorManager _processorManager;
		private IBusinessRequestManager _businessRequestManager;
		private IChangeTrackingService _changeTrackingService;
		private IBatchProcessorFactory _batchProcessorFactory;
		private ISessionManager _sessionManager;

		private static readonly int _memoryStreamLimit = AppSettingsHelper.GetAppSettingsInt(Constants.Configuration.MemoryStreamLimit, 65536);

		#endregion Private Fields

		#region Static

		/// <summary>
		/// Version of the server build, written to the log with every start and every fatal error.
		/// </summary>
		public static readonly string BuildVersion = CommonUtils.GetAssemblyBuildVersion(typeof(DorvaDor).Assembly);

		/// <summary>
		/// Whether the service starts the token service (STS) beside the main host.
		/// </summary>
		public static bool RunSTSService
		{
			get { return AppSettingsHelper.GetAppSettingsBool("RunSTSService", true); }
		}

		#endregion Static

		#region IObjectContainer

		/// <summary>
		/// What requests, processors and token handlers take their services from.
		/// </summary>
		public IObjectContainer ObjectContainer
		{
			get { return this; }
		}

		public IDataManagerEx DataManager
		{
			get { return _dataManager; }
		}

		public IProcessorManager ProcessorManager
		{
			get { return _processorManager; }
		}

		public IAuthentication Authentication
		{
			get { return _authentication; }
		}

		public IBusinessRequestManager BusinessRequestManager
		{
			get { return _businessRequestManager; }
		}

		public IChangeTrackingService ChangeTrackingService
		{
			get { return _changeTrackingService; }
		}

		public IUserDataProvider UserDataProvider
		{
			get { return _userDataProvider; }
		}

		public IBatchProcessorFactory BatchProcessorFactory
		{
			get { return _batchProcessorFactory; }
		}

		#endregion IObjectContainer

		#region Sessions

		/// <summary>
		/// The caller's session; InvalidSessionException when the server does not know it.
		/// </summary>
		protected ISession GetSession(Guid sessionGuid)
		{
			var session = _sessionManager.GetSession(sessionGuid);
			if (session == null || !session.IsValid())
			{
				throw new InvalidSessionException("Сессия " + sessionGuid + " не найдена или время её жизни истекло", log);
			}
			return session;
		}

		/// <summary>
		/// Runs a business request in the caller's session and returns its response.
		/// </summary>
		protected T Execute<T>(Guid sessionGuid, Func<IUserData, IRequest> createRequest)
		{
			var session = GetSession(sessionGuid);
			var response = session.ExecuteRequest(createRequest(session.UserData));
			return response is T || response == null ? (T)response : (T)Convert.ChangeType(response, typeof(T));
		}

		/// <summary>
		/// Runs a read request in the caller's session with its result as a stream.
		/// </summary>
		protected Stream ExecuteStreamed(Guid sessionGuid, Func<IUserData, ReadRequest> createRequest)
		{
			return Execute<Stream>(sessionGuid, user =>
			{
				var request = createRequest(user);
				request.ResultSerialization = SerializationMode.STREAM;
				request.MemoryStreamLimit = _memoryStreamLimit;
				return request;
			});
		}

		/// <summary>
		/// Runs a business request in the caller's session and returns the request, for what it
		/// gathered besides its response.
		/// </summary>
		protected TRequest Run<TRequest>(Guid sessionGuid, Func<IUserData, TRequest> createRequest) where TRequest : IRequest
		{
			var session = GetSession(sessionGuid);
			var request = createRequest(session.UserData);
			session.ExecuteRequest(request);
			return request;
		}

		protected void Execute(Guid sessionGuid, Func<IUserData, IRequest> createRequest)
		{
			var session = GetSession(sessionGuid);
			session.ExecuteRequest(createRequest(session.UserData));
		}

		#endregion Sessions

		#region IDiscovery

		/// <summary>
		/// The endpoints of the server's .config (system.serviceModel/services) whose contract is the
		/// one asked for and whose scopes (transport; secured or not) match the criteria; for
		/// IAuthorizationServer, the token service's endpoints.
		/// </summary>
		public virtual IList<EndpointMetadata> Find(FindCriteria criteria)
		{
			var result = new List<EndpointMetadata>();
			var section = (ServicesSection)ConfigurationManager.GetSection("system.serviceModel/services");
			if (section == null)
				return result;

			foreach (ServiceElement service in section.Services)
			{
				foreach (ServiceEndpointElement endpoint in service.Endpoints)
				{
					if (endpoint.Contract != criteria.ContractTypeName)
						continue;

					var address = endpoint.Address;
					if (!address.IsAbsoluteUri && service.Host.BaseAddresses.Count > 0)
						address = new Uri(new Uri(service.Host.BaseAddresses[0].BaseAddress), address);

					var scopes = new List<Uri>
					{
						endpoint.Binding == "netTcpBinding" ? TalbeViaDiscovery.NetTcp : TalbeViaDiscovery.Http,
						IsSecured(endpoint) ? TalbeViaDiscovery.Secured : TalbeViaDiscovery.NotSecured
					};
					if (!ScopesMatch(criteria, scopes))
						continue;

					result.Add(new EndpointMetadata
					{
						ContractTypeName = endpoint.Contract,
						Endpoint = address,
						Scopes = scopes,
						Options = new Dictionary<Uri, string>()
					});
				}
			}
			// The token service's endpoints are built in code (the service's STS host), from these settings.
			if (RunSTSService && criteria.ContractTypeName == typeof(CommonTypes.Authorization.IAuthorizationServer).FullName)
			{
				AddStsEndpoint(result, criteria, "AuthorizationServerUserNameUri", TalbeViaDiscovery.UserNameAuthentication);
				AddStsEndpoint(result, criteria, "AuthorizationServerWindowsUri", TalbeViaDiscovery.WindowsAuthentication);
			}
			return result;
		}

		private static void AddStsEndpoint(List<EndpointMetadata> result, FindCriteria criteria, string setting, Uri authentication)
		{
			var address = new Uri(AppSettingsHelper.GetAppSettingsString(setting, null, true));
			var scopes = new List<Uri>
			{
				address.Scheme == Uri.UriSchemeNetTcp ? TalbeViaDiscovery.NetTcp : TalbeViaDiscovery.Http,
				authentication,
				TalbeViaDiscovery.Secured
			};
			if (ScopesMatch(criteria, scopes))
				result.Add(new EndpointMetadata { ContractTypeName = criteria.ContractTypeName, Endpoint = address, Scopes = scopes, Options = new Dictionary<Uri, string>() });
		}

		/// <summary>
		/// Whether the endpoint's binding (its bindingConfiguration, else the binding's default) has
		/// a security mode other than None.
		/// </summary>
		private static bool IsSecured(ServiceEndpointElement endpoint)
		{
			var bindings = (BindingsSection)ConfigurationManager.GetSection("system.serviceModel/bindings");
			var configured = bindings == null ? null : bindings[endpoint.Binding].ConfiguredBindings.FirstOrDefault(b => b.Name == endpoint.BindingConfiguration);
			var tcp = configured as NetTcpBindingElement;
			if (tcp != null)
				return tcp.Security.Mode != SecurityMode.None;
			var http = configured as BasicHttpBindingElement;
			if (http != null)
				return http.Security.Mode != BasicHttpSecurityMode.None;
			return endpoint.Binding == "netTcpBinding";
		}

		private static bool ScopesMatch(FindCriteria criteria, IList<Uri> scopes)
		{
			if (criteria.Scopes == null)
				return true;
			if (criteria.ScopeMatchBy == TalbeViaDiscovery.MatchByPrefix)
				return criteria.Scopes.All(c => scopes.Any(s => s.ToString().StartsWith(c.ToString(), StringComparison.OrdinalIgnoreCase)));
			return criteria.Scopes.All(scopes.Contains);
		}

		#endregion IDiscovery
	}
}
