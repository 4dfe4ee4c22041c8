// Stand-in for Microsoft.IdentityModel.Claims: claims identity over the framework's System.Security.Claims.
using System.Collections.Generic;
using System.Linq;
using System.Security.Principal;

namespace Microsoft.IdentityModel.Claims
{
	/// <summary>
	/// A statement about the user: its type (a URI) and value.
	/// </summary>
	public class Claim
	{
		public Claim(string claimType, string value)
		{
			ClaimType = claimType;
			Value = value;
		}

		public string ClaimType { get; private set; }

		public string Value { get; private set; }
	}

	/// <summary>
	/// The claims of an identity.
	/// </summary>
	public class ClaimCollection : List<Claim>
	{
		public ClaimCollection(IEnumerable<Claim> claims) : base(claims)
		{
		}
	}

	/// <summary>
	/// An identity that carries claims.
	/// </summary>
	public interface IClaimsIdentity : IIdentity
	{
		ClaimCollection Claims { get; }
	}

	/// <summary>
	/// The framework's claims identity seen through IClaimsIdentity.
	/// </summary>
	public class ClaimsIdentity : System.Security.Claims.ClaimsIdentity, IClaimsIdentity
	{
		public ClaimsIdentity(IEnumerable<System.Security.Claims.Claim> claims, string authenticationType) : base(claims, authenticationType)
		{
		}

		ClaimCollection IClaimsIdentity.Claims
		{
			get { return new ClaimCollection(Claims.Select(c => new Claim(c.Type, c.Value))); }
		}
	}
}
