/*
 * Reads the current user's identity facts from the claims on Thread.CurrentPrincipal, whose
 * identity must be an IClaimsIdentity. Each property runs a fresh claim lookup on every read, with
 * no caching, so results follow whichever principal the calling thread carries at that moment.
 * Single-valued properties take the first claim of a type and parse its text into an int, Guid,
 * Uri or Version. Rights gathers every claim of the rights type. Deputy mode is found by comparing
 * the logged-on user id with the delegating-user id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Microsoft.IdentityModel.Claims;
using TalbeVia.CommonTypes.Authorization;

namespace TalbeVia.Offline.Common
{
	public static class UserContext
	{
		#region Current user info

		/// <summary>
		/// Id of user who is logged on.
		/// </summary>
		public static int CurrentUserID
		{
			get
			{
				var userIdClaim = GetClaim("http://schemas.xmlsoap.org/ws/2005/05/identity/claims/nameidentifier");
				// A missing claim makes GetClaim return null and this line throw; non-numeric text
				// makes int.Parse throw.
				return int.Parse(userIdClaim.Value);
			}
		}

		/// <summary>
		/// Name of user who is logged on.
		/// </summary>
		public static string CurrentUserName
		{
			get
			{
				var userNameClaim = GetClaim("http://schemas.xmlsoap.org/ws/2005/05/identity/claims/name");
				return userNameClaim.Value;
			}
		}

		/// <summary>
		/// Id of the current session.
		/// </summary>
		public static Guid SessionID
		{
			get
			{
				var sessionIDClaim = GetClaim(TalbeViaClaimTypes.SessionID);
				return new Guid(sessionIDClaim.Value);
			}
		}

		/// <summary>
		/// List of rights of user who is logged on.
		/// </summary>
		public static IList<int> Rights
		{
			get
			{
				// Every rights claim is parsed, so duplicates stay in the list and one non-numeric
				// value throws for the whole read.
				var userRightClaims = from c in GetClaims(TalbeViaClaimTypes.Rights)
									  select c;
				var rights = new List<int>();
				foreach (var userRightClaim in userRightClaims)
				{
					rights.Add(int.Parse(userRightClaim.Value));
				}
				return rights;
			}
		}

		/// <summary>
		/// Checks whether current user has the right to perform some action.
		/// </summary>
		/// <param name="right">Right code.</param>
		public static bool IsUserHasRight(int right)
		{
			// Rebuilds the full Rights list on every call before searching it.
			return (from r in Rights where r == right select r).Any();
		}

        public static Guid TokenID
        {
            get
            {
                var claim = GetClaim("http://schemas.xmlsoap.org/ws/2005/05/identity/claims/thumbprint");
                return new Guid(claim.Value);
            }
        }

        public static bool IsDeputyMode
        {
            get
            {
                // Example: user claim "42" with delegating claim "7" gives true; a blank
                // delegating value makes both ids equal, so false.
                return (CurrentUserID != PhysicalUserID);
            }
        }

        public static int PhysicalUserID
        {
            get
            {
                var physicalUserIDClaim = GetClaim(TalbeViaClaimTypes.DelegatingUserID);
                // Whitespace-only or empty text counts as no delegation; a missing claim still
                // throws on Value.
                if (!String.IsNullOrWhiteSpace(physicalUserIDClaim.Value))
                {
                    return int.Parse(physicalUserIDClaim.Value);
                }
                else
                {
                    return CurrentUserID;
                }
            }
        }

		#endregion Current user info

		public static Uri Uri
		{
			get
			{
				var userNameClaim = GetClaim("http://schemas.xmlsoap.org/ws/2005/05/identity/claims/uri");
				return new Uri(userNameClaim.Value);
			}
		}

		public static Version ClientVersion
		{
			get
			{
				Claim claim = GetClaim("http://schemas.microsoft.com/ws/2008/06/identity/claims/version");
				// An empty value yields null instead of throwing; malformed text still throws from
				// the Version constructor.
				if (!string.IsNullOrEmpty(claim.Value))
					return new Version(claim.Value);
				return null;
			}
		}

		/// <summary>
		/// Matches on OriginalString, so the claim type must equal the URI text exactly as written.
		/// </summary>
		private static Claim GetClaim(Uri claimTypeUri)
		{
			return GetClaim(claimTypeUri.OriginalString);
		}

		private static Claim GetClaim(string claimType)
		{
			// The cast throws when the thread's identity is not an IClaimsIdentity; with several
			// matches, only the first is used.
			return (from claim in ((IClaimsIdentity)Thread.CurrentPrincipal.Identity).Claims.FindAll(claim => (claim.ClaimType == claimType))
								   select claim).FirstOrDefault();
		}

		private static ICollection<Claim> GetClaims(Uri claimTypeUri)
		{
			return GetClaims(claimTypeUri.OriginalString);
		}

		private static ICollection<Claim> GetClaims(string claimType)
		{
			return ((IClaimsIdentity)Thread.CurrentPrincipal.Identity).Claims.FindAll(claim => (claim.ClaimType == claimType));
		}
	}
}
