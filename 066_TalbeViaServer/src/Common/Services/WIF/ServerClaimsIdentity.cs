using System.Collections.Generic;
using System.Security.Claims;

namespace TalbeVia.Common.Services.WIF
{
	/// <summary>
	/// Identity that the server's own token handlers issue after checking the user.
	/// </summary>
	public class ServerClaimsIdentity : ClaimsIdentity
	{
		public ServerClaimsIdentity(IEnumerable<Claim> claims, string authenticationType)
			: base(claims, authenticationType)
		{
		}
	}
}
