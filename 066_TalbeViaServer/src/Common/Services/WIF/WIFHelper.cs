using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security.Claims;
using TalbeVia.Server.DataLayer;

namespace TalbeVia.Common.Services.WIF
{
	/// <summary>
	/// The claims that carry a checked user from the token handlers to the token service.
	/// </summary>
	public static class WIFHelper
	{
		public static IEnumerable<Claim> GetClaimsFromUserData(IUserData userData)
		{
			yield return new Claim(ClaimTypes.Name, userData.Login ?? string.Empty);
			yield return new Claim(ClaimTypes.NameIdentifier, userData.ID.ToString(CultureInfo.InvariantCulture));
			yield return new Claim(ClaimTypes.PrimarySid, userData.PhysiсalUserID.ToString(CultureInfo.InvariantCulture));
		}

		/// <summary>
		/// The value of the first claim of the type, or null.
		/// </summary>
		public static string GetClaimValue(IEnumerable<Claim> claims, string claimType)
		{
			var claim = claims.FirstOrDefault(c => c.Type == claimType);
			return claim == null ? null : claim.Value;
		}

		public static long GetUserID(ClaimsIdentity identity)
		{
			return Convert.ToInt64(GetClaimValue(identity.Claims, ClaimTypes.NameIdentifier), CultureInfo.InvariantCulture);
		}

		public static long GetPhysicalUserID(ClaimsIdentity identity)
		{
			var value = GetClaimValue(identity.Claims, ClaimTypes.PrimarySid);
			return value == null ? GetUserID(identity) : Convert.ToInt64(value, CultureInfo.InvariantCulture);
		}
	}
}
