// Stand-in for Microsoft.IdentityModel.Protocols.WSTrust and .Tokens: the WIF 3.5 client types, handing the work to the framework's WIF.
using System.IdentityModel.Tokens;
using System.ServiceModel;

namespace Microsoft.IdentityModel.Protocols.WSTrust
{
	/// <summary>
	/// A claim asked for in a token request.
	/// </summary>
	public class RequestClaim : System.IdentityModel.Protocols.WSTrust.RequestClaim
	{
		public RequestClaim(string claimType) : base(claimType)
		{
		}

		public RequestClaim(string claimType, bool isOptional, string value) : base(claimType, isOptional, value)
		{
		}
	}

	/// <summary>
	/// A request to the token service.
	/// </summary>
	public class RequestSecurityToken : System.IdentityModel.Protocols.WSTrust.RequestSecurityToken
	{
		public RequestSecurityToken(string requestType) : base(requestType)
		{
		}
	}

	/// <summary>
	/// The token service's answer to a request.
	/// </summary>
	public class RequestSecurityTokenResponse
	{
		internal RequestSecurityTokenResponse(System.IdentityModel.Protocols.WSTrust.RequestSecurityTokenResponse response)
		{
			Response = response;
		}

		public System.IdentityModel.Protocols.WSTrust.RequestSecurityTokenResponse Response { get; private set; }
	}

	/// <summary>
	/// Token requests on the framework's WS-Trust channel (the channel and its factory are the
	/// framework's System.ServiceModel.Security.WSTrustChannel and WSTrustChannelFactory).
	/// </summary>
	public static class WSTrustChannelExtensions
	{
		public static SecurityToken Issue(this System.ServiceModel.Security.WSTrustChannel channel, RequestSecurityToken rst, out RequestSecurityTokenResponse rstr)
		{
			System.IdentityModel.Protocols.WSTrust.RequestSecurityTokenResponse response;
			SecurityToken token = channel.Issue(rst, out response);
			rstr = new RequestSecurityTokenResponse(response);
			return token;
		}
	}
}

namespace Microsoft.IdentityModel.Protocols.WSTrust.Bindings
{
	/// <summary>
	/// Binding to a token service with user name credentials (the namespace the client imports).
	/// </summary>
	public class UserNameWSTrustBinding : WS2007HttpBinding
	{
	}
}

namespace Microsoft.IdentityModel.Tokens
{
	/// <summary>
	/// Resolves the issuer's keys while tokens are read.
	/// </summary>
	public class IssuerTokenResolver : System.IdentityModel.Tokens.IssuerTokenResolver
	{
	}
}
